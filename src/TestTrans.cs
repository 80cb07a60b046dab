/*
 * Each frame passes db.lineFollow a line along localDir transformed into world space.
 */
using UnityEngine;

public class TestTrans : MonoBehaviour {

	public Vector3 localDir;

	private void Update(){
		db.lineFollow (1, transform.position, transform.position + transform.TransformVector(localDir), 0.1f, "", default(Color));
	}
}
