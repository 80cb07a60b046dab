/*
 * Swaps the system cursor to a hover image and whitens a child Text while the pointer is over a UI
 * element, restoring both on exit and, when cursorOffOnClick is set, on click. The cursor texture
 * and isHovering are static, so every instance shares them and the last one to load or change them
 * wins.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	public class ButtonHover : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, 
	UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IPointerClickHandler {

		public bool cursorOffOnClick = true; // for continuing forms, after they submit, keep hand cursor

		public static Texture2D cursorHover; // set in Resources
		public static bool isHovering;
		private Selectable btn;
		private Text txt;
		private Color txtClr;


		// Use this for initialization
		void Start () {
			btn = GetComponent<Selectable>();
			txt = GetComponentInChildren<Text>();
			if (txt)
				txtClr = txt.color;
			cursorHover = (Texture2D)Resources.Load("Cursor-Hover");
		}
		
		public void OnPointerEnter (UnityEngine.EventSystems.PointerEventData eventData) {
			// A missing Selectable counts as interactable; a non-interactable one gets no hover
			// feedback, and its exit and click are likewise skipped.
			if (btn==null || btn.IsInteractable()) {
				isHovering = true;
				setCursorHover(true);
				if (txt) 
					txt.color = Color.white;
			}
		}

		public void OnPointerExit (UnityEngine.EventSystems.PointerEventData eventData) {
			if (btn==null || btn.IsInteractable()) {
				isHovering = false;
				setCursorHover(false);
				if (txt) 
					txt.color = txtClr;
			}
		}

		public static void setCursorHover(bool isHovering) {
			if (isHovering) 
				Cursor.SetCursor(cursorHover, Vector2.zero, CursorMode.Auto);
			else
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		}

		public void OnPointerClick (UnityEngine.EventSystems.PointerEventData eventData ){
			if (cursorOffOnClick)
			if (btn==null || btn.IsInteractable()) {
				setCursorHover(false);
				if (txt) 
					txt.color = txtClr;
			}
		}
	}
}
