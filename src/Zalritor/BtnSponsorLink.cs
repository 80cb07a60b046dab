/*
 * A clickable 3D button that, on mouse release, opens an HTTPS link to a site whose host comes
 * from the game settings when one is set. Awake picks the host and removes the button in levels
 * past Game.offsetLevelNum when a settings host exists. Start and the mouse handlers swap the
 * renderer texture or change its brightness to show hover.
 */
using UnityEngine;

namespace Zalritor {
	internal class BtnSponsorLink : MonoBehaviour {
		
		string parentSiteURL = "sponsor-site.example";
		
		Game g;
		public Texture btnTexture ;
		public Texture btnTextureOV ;
		public string levelToLoad;

		public AudioClip soundhover;
		public AudioClip beep ;	// sound when clicking button
		public bool QuitButton;

		bool isEnabled = true;
		public float br = 0.5f; // brightness when not hovering over

		//-------->
		void Awake(){
			Game.setCursor(true);
			// An empty settings value keeps the built-in host and also keeps the button in every
			// level, since the destroy check sits inside this branch.
			if (GameData.s.settings.sponsor.Length>0) {
				parentSiteURL =  GameData.s.settings.sponsor;
			
				if (Application.loadedLevel>Game.offsetLevelNum) {
					Object.Destroy(this.gameObject); 	
				}
			}
		}

		//=====>
		void Start () {
			if (btnTexture)
				GetComponent<Renderer>().material.mainTexture = btnTexture ;
			g = Game.s;
			// Without a hover texture, hover is shown by brightness alone: the idle colour is br
			// in each channel, 0.5 by default, and OnMouseEnter raises it to white.
			if (!btnTextureOV)
			if (GetComponent<Renderer>() != null)
				GetComponent<Renderer>().material.color = new Color (br,br,br);
		}
		
		void OnMouseEnter () {
			if (!isEnabled) return;
			if (soundhover!=null)
				GetComponent<AudioSource>().PlayOneShot(soundhover) ;

			if (btnTextureOV)
				GetComponent<Renderer>().material.mainTexture = btnTextureOV ;
			else
				GetComponent<Renderer>().material.color = new Color (1,1,1);
		}
		
		void OnMouseExit () {
			if (btnTexture)
				GetComponent<Renderer>().material.mainTexture = btnTexture ;
			GetComponent<Renderer>().material.color = new Color (br,br,br);
		}
		
		void OnMouseUp () { //follows normal button, and won't enable url till actually taking selection to curSel (OnMouseUp)
			if (!isEnabled) return;
			if (beep)
				GetComponent<AudioSource>().PlayOneShot(beep);
			
			if (btnTexture)
				GetComponent<Renderer>().material.mainTexture = btnTexture ;
			// The scheme is prefixed here, so the stored host must not carry one of its own.
			Application.OpenURL("https://"+parentSiteURL);
		}


	}
}
