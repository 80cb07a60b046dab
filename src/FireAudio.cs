using UnityEngine;

public class FireAudio : MonoBehaviour {

	// Update is called once per frame
	void Update () {
	
		// An AudioSource volume cannot go above 1, so any alpha from 0.5 up gives full volume.
		GetComponent<AudioSource>().volume = GetComponent<ParticleSystem>().startColor.a * 2;
	}
}
