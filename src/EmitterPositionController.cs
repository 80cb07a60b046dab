using UnityEngine;

/// <summary>
/// Only position is copied, not rotation. An unassigned target leaves the emitter where it is.
/// </summary>
public class EmitterPositionController : MonoBehaviour {

	//Assigning the player to the Player variable
	public Transform PlayerOrCamera;

	//Start function
	void Start(){

		//if the player is not assigned, a warning is logged
		if (PlayerOrCamera == null)
			Debug.Log ("You should attach player object or camera parent object to EmitterPositionController script.");
	}

	//Update
	void Update(){

		//if the player is not null, then the emmiter follows the player
		if (PlayerOrCamera != null)
			transform.position = PlayerOrCamera.position;
	}
}
