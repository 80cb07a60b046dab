/*
 * A camera-facing billboard that turns only about the vertical axis and hides when behind the
 * camera, and a rigidbody board steered by mouse, pushed forward every physics step and damped per
 * local axis.
 */
using UnityEngine;

public class BillboardLaub : MonoBehaviour {
	Transform mainCamTransform;
	Transform cachedTransform;

	void Start(){
		mainCamTransform=Camera.main.transform;
		cachedTransform=transform;
	}

	void Update(){
		if (mainCamTransform.InverseTransformPoint(cachedTransform.position).z>=0) {
			Vector3 cp=mainCamTransform.position-cachedTransform.position;
			// Only the height difference remains, so the look target is the camera at this
			// object's height.
			cp.x=cp.z=0;

			cachedTransform.LookAt(mainCamTransform.position-cp);	
			GetComponent<Renderer>().enabled=true;
		} else GetComponent<Renderer>().enabled=false;
	}
}

public class Snowboard : MonoBehaviour {

	[SerializeField] 
	private Vector3 localFrict = Vector3.one;
	[SerializeField] 
	private float forwardForce = 1;
	[SerializeField] 
	private float steerX = 0.2f;
	[SerializeField] 
	private float steerY = 0.4f;
	[SerializeField] 
	private float steerZ = 0.2f;

	private Transform tf;
	private Rigidbody rb;

	private void Awake(){
		tf = transform;
		rb = GetComponent<Rigidbody> ();
	}

	private void Update(){
		Vector2 mouseDelta = new Vector2 (Input.GetAxis("Mouse X"),Input.GetAxis("Mouse Y"));

		if (Input.GetMouseButton (1)) Cursor.lockState = CursorLockMode.Locked;
		else Cursor.lockState=CursorLockMode.None;

		if (Input.GetMouseButton (1)) {
			float newZ = mouseDelta.x*Time.deltaTime*steerZ;
			tf.Rotate(0,0,-newZ);

			float newX = mouseDelta.y*Time.deltaTime*steerX;
			tf.Rotate(-newX,0,0);


		} else {
			// Yaw follows the cursor's offset from screen centre: on an 800-wide screen, x=500
			// gives 100*deltaTime*steerY.
			float newY = (Input.mousePosition.x-Screen.width/2f)*Time.deltaTime*steerY;
			tf.Rotate(0,newY,0);
		}
	}
		
	private void FixedUpdate(){
		rb.AddForce(tf.forward * forwardForce,ForceMode.Acceleration);

		// Friction
		Vector3 lV = tf.InverseTransformVector(rb.velocity);

		// Each local velocity component is scaled by its localFrict factor, so 1 keeps it and 0
		// removes it.
		rb.velocity = tf.TransformVector(new Vector3(lV.x*localFrict.x,lV.y*localFrict.y,lV.z*localFrict.z));
	}
}
