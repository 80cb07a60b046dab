using UnityEngine;

public class TweenFragment : MonoBehaviour {

	public Transform TargetPos;
	public float LerpTime;

	private Vector3 initPos;
	private float time;

	// Use this for initialization
	void Start () {
		initPos = transform.position;
		time = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		// The random factor from 0 to 2 makes progress jitter. Lerp clamps at 1, so the fragment
		// stays on TargetPos once time reaches LerpTime.
		time+= Time.deltaTime * Random.value * 2.0f;
		transform.position = Vector3.Lerp(initPos, TargetPos.position, time/LerpTime);
	}
}
