/*
 * Draws a 22-pixel icon above this object's screen position in the immediate-mode GUI while the
 * game is active, but only for objects that are far from the camera and in front of it.
 */
using UnityEngine;

namespace Zalritor {
	internal class Flagtag : MonoBehaviour {
		private Transform tf ;
		private Vector2 screenPos;
		public Texture icon;
		float yOffset = 0.04f;
		
		void Awake() {
			tf = transform;
		}

		void OnGUI() {
			if (!Game.s.gameActive)
				return;
			float distFromCam = Vector3.Distance(tf.position, Camera.main.transform.position);
			// Objects closer than 30 world units times worldScaleCoef get no icon.
			if (distFromCam<30*GameData.s.settings.worldScaleCoef) {
				return;				
			}
			if (Camera.main.transform.InverseTransformPoint(tf.position).z>0) { // in front of camera
				// The lift grows with distance, 0.04 units per unit away, so at 50 units the icon
				// sits 2 units higher; y is flipped because GUI coordinates start at the top.
				screenPos = Camera.main.WorldToScreenPoint(tf.position + Vector3.up*yOffset*distFromCam);
				GUI.DrawTexture(new Rect(screenPos.x, Screen.height-screenPos.y, 22,22), icon);
			}
		}


	}
}
