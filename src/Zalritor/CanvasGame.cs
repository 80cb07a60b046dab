/*
 * Drives the in-game HUD: team score texts, clock, version, FPS, the fullscreen button, and the
 * instructions and team-choice panels. Awake registers the static instance and hides the
 * instructions panel. init, called later with an optional GameManager, shows that panel again,
 * fills the version text, wires the fullscreen button, moves the kill counters into the flag slots
 * in team deathmatch, and starts a once-per-second refresh. updateStats copies the team totals
 * from Game.s into the texts, choosing goals, kills or flags by game type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	public class CanvasGame : MonoBehaviour {
		public static CanvasGame s;
		Game g;
		[HideInInspector]
		public Infotags infotags;
		public GameObject panelBlackCover;
		public GameObject centeredReticle;
		public GameObject panelMoreGames;
		public GameObject panelTeamInfo;
		GameObject panelInst;
		public Button bFullscreen ;
		public GameObject flagIconBluePrefab;
		public GameObject flagIconRedPrefab;
		public Text ammoTxt ;
		public Text txtFlagsRed;
		public Text txtFlagsBlue;
		public Text txtKillsRed;
		public Text txtKillsBlue;
		public Text txtGoalsRed;
		public Text txtGoalsBlue;
		public Text txtClock;
		public Text tVersion;
		public Text tFPS;
		public Text tInfoCenter;
		GameManager gman;


		public GameObject chooseTeamPanel;
		public delegate void onChooseTeam(string teamName);
		onChooseTeam onChooseTeamCallback;
		
		//---------------------->


		void Awake () { 
			s = this;
			g = Game.s;

			// The search includes inactive children, so the panel is found even when it starts
			// disabled.
			InstructionsPanel instPanel = gameObject.GetComponentInChildren(typeof(InstructionsPanel),true)as InstructionsPanel;
			if (instPanel) 
				panelInst = instPanel.gameObject;
			if (panelInst)
				panelInst.SetActive(false);
			infotags = GetComponent<Infotags>();
			if (!Game.fullscreenBtnEnabled)
				bFullscreen.gameObject.SetActive (false);
		}


		public void init(GameManager gameManager = null) {
			gman = gameManager;
			s = this;
			g = Game.s;
			if (panelInst)
				panelInst.SetActive(true);
			
			if (tVersion)
				tVersion.text = "v"+Game.displayVersion;
			txtClock.text = "";
			
			// The listener is attached here rather than in Awake, so the button does nothing until
			// init has run.
			bFullscreen.onClick.AddListener(() => {
				setFullScreen ();});
			if (!Game.fullscreenBtnEnabled || Screen.fullScreen)
				bFullscreen.gameObject.SetActive(false);
			
			// The kill texts take over the flag texts' screen positions and the flag texts are
			// hidden, so no empty flag slots remain on screen.
			if (Game.arenaMode==ArenaMode.TeamDeathMatch) { // kills replace flags
				txtKillsRed.gameObject.transform.position = txtFlagsRed.gameObject.transform.position;
				txtKillsBlue.gameObject.transform.position = txtFlagsBlue.gameObject.transform.position;
				txtFlagsRed.gameObject.SetActive(false);
				txtFlagsBlue.gameObject.SetActive(false);
			}

			// Runs slowUpdate at once and then every second.
			InvokeRepeating("slowUpdate",0,1);

		}
		/// <summary>
		/// The callback is stored until chooseTeam hides the panel and passes the chosen name on.
		/// </summary>
		public void showChooseTeam(onChooseTeam onChooseTeamCallback) {
			chooseTeamPanel.SetActive(true);
			this.onChooseTeamCallback = onChooseTeamCallback;
		}
		
		public void chooseTeam(string teamName) {
			print("chooseTeam: " + teamName);
			chooseTeamPanel.SetActive(false);
			onChooseTeamCallback(teamName);
		}

		void slowUpdate() {
			// Brings the fullscreen button back whenever the game is windowed, since setFullScreen
			// hides it after switching.
			if (Game.fullscreenBtnEnabled && !Screen.fullScreen)
				bFullscreen.gameObject.SetActive(true);
			// The average FPS is rounded to a whole number, e.g. 59.6 shows as 60.
			tFPS.text = ""+Mathf.RoundToInt(Game.s.fpsAvg);
		}


		//---------------->

		public void setFullScreen() {
			g.applyPlayerPreferredScreenResolutionToFullScreen();
			bFullscreen.gameObject.SetActive(false);
		}

		public void userPressedEsc() {
			// Unlocks and shows the cursor so menus can be used after Esc.
			Cursor.lockState = CursorLockMode.None;
			Game.setCursor(true);	
		}
		
		public void showPanelTeamInfo(bool _show) {
			panelTeamInfo.SetActive(_show);
		}


		public virtual void updateStats() {
			// When isSoccarGame is set only goals are updated; otherwise kills always update and
			// flag counts only in capture-the-flag.
			if (GameData.s.settings.isSoccarGame) {
				txtGoalsRed.text = ""+g.teamRedGoals; 
				txtGoalsBlue.text = ""+g.teamBlueGoals;
			} else {
				txtKillsRed.text = ""+g.teamRedKills; 
				txtKillsBlue.text = ""+g.teamBlueKills;
				if (Game.arenaMode == ArenaMode.CaptureTheFlag) {
					txtFlagsRed.text = ""+g.teamRedFlags; 
					txtFlagsBlue.text = ""+g.teamBlueFlags;
				}
			}
		}
		
	}
}
