using UnityEngine;
using Exploder.Utils;

public class QuickStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The object explodes on its first frame, as soon as it is enabled.
		ExploderSingleton.ExploderInstance.ExplodeObject(this.gameObject);
	}
}
