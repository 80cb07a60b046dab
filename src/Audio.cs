/*
 * Plays a clip through a new temporary AudioSource object, giving its WaitForDestroy component the
 * clip's length as lifeTime.
 */
using UnityEngine;

public class Audio : MonoBehaviour {
	
	//	Statics
	public static void Play( AudioClip clip, float vol = 1f ) {
		GameObject g = new GameObject("AudioObj");
		AudioSource src = g.AddComponent<AudioSource>();
		src.PlayOneShot( clip, vol );

		g.AddComponent<WaitForDestroy>().lifeTime=clip.length;
	}

}
