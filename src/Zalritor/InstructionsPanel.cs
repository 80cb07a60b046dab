/*
 * Hides the instructions panel with a shrink animation once the countdown begins or the player
 * presses W, S, Left Shift or the left mouse button.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Zalritor {
	public class InstructionsPanel : MonoBehaviour {
		float scaleOut;
		RectTransform rectTF;

		//------------>

		void Start () {
			rectTF = GetComponent<RectTransform>();
		}
		
		void Update () {
			// scaleOut doubles as state: 0 means still waiting, and any positive value means
			// shrinking.
			if (scaleOut==0) { // not leaving
				if (Game.s.gameState==GameState.Countdown || 
				    Input.GetKeyDown(KeyCode.W) || 
				    Input.GetKeyDown(KeyCode.S) || 
				    Input.GetKeyDown(KeyCode.LeftShift)|| 
				    Input.GetMouseButtonDown(0)) {
					scaleOut=1;
				}
			} else { 
				// Scale falls by 2 per second, so the panel shrinks from 1 to 0 in about half a
				// second and then deactivates.
				scaleOut-= Time.deltaTime*2;
				if (scaleOut>0) {
					rectTF.localScale = new Vector3(scaleOut,scaleOut,scaleOut);
				} else {
					gameObject.SetActive(false);
				}
			}
		}
	}
}
