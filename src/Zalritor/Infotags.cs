/*
 * Shows player nicknames in two fixed sets of Text slots, one per team, taken from the children of
 * panelRedTeam and panelBlueTeam. Players are registered with addTag and unregistered with
 * removeTag. The first addTag runs init, which collects the slots, adds a hidden flag icon under
 * each slot in capture-the-flag, and starts a once-per-second updateUI. updateUI rebuilds every
 * slot from the tag list in order, so slots follow list order and players beyond the slot count
 * are not shown; changes to a tag's nickname or showFlag appear on the next refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Zalritor {
	public class Infotags : MonoBehaviour {
		List<Infotag> playerInfoTags;
		public Text[] playerInfoTxtsRed;
		public Text[] playerInfoTxtsBlue;
		int cInfoTxtRed = 0;
		int cInfoTxtBlue = 0;

		public Transform panelRedTeam;
		public Transform panelBlueTeam;
		bool inited=false;

		//=============>

		public void Start() {
			// Blanks every slot at startup, before any tag exists.
			for (int i=0; i<panelRedTeam.childCount; ++i) 
				panelRedTeam.GetChild(i).GetComponent<Text>().text = "";
			for (int i=0; i<panelBlueTeam.childCount; ++i) 
				panelBlueTeam.GetChild(i).GetComponent<Text>().text = "";
		}
		
		public void init() {
			inited = true;
			playerInfoTags = new List<Infotag>();
			playerInfoTxtsRed = new Text[panelRedTeam.childCount];
			for (int i=0; i<panelRedTeam.childCount; ++i) {
				playerInfoTxtsRed[i] = panelRedTeam.GetChild(i).GetComponent<Text>();
				playerInfoTxtsRed[i].text = "";
				if (Game.arenaMode == ArenaMode.CaptureTheFlag) {
					// Red slots get the blue flag prefab and blue slots the red one.
					GameObject flagIcon = Instantiate(CanvasGame.s.flagIconBluePrefab);
					// Passing false keeps the icon's local layout relative to its slot.
					flagIcon.transform.SetParent(playerInfoTxtsRed[i].transform, false);
					flagIcon.SetActive(false);
				}
			}
			
			playerInfoTxtsBlue = new Text[panelBlueTeam.childCount];
			for (int i=0; i<panelBlueTeam.childCount; ++i) {
				playerInfoTxtsBlue[i] = panelBlueTeam.GetChild(i).GetComponent<Text>();
				playerInfoTxtsBlue[i].text = "";
				if (Game.arenaMode == ArenaMode.CaptureTheFlag) {
					GameObject flagIcon = Instantiate(CanvasGame.s.flagIconRedPrefab);
					flagIcon.transform.SetParent(playerInfoTxtsBlue[i].transform, false);
					flagIcon.SetActive(false);
				}
			}
			InvokeRepeating("updateUI",0,1); // every 1 sec

		}


		//=============>

		public Infotag addTag(string _teamName, bool isClient) {
			// Because init is lazy, the slot arrays and the refresh only exist after the first
			// player is added.
			if (!inited)
				init();
			Infotag infotag;
			// Any team name other than "red" is treated as blue. The counters bumped here are
			// reset and recounted by updateUI, so they do not pick the slot.
			if (_teamName=="red") {
				cInfoTxtRed++;
				infotag = new Infotag();
			} else {
				cInfoTxtBlue++;
				infotag = new Infotag();
			}
		
			infotag.teamName = _teamName;
			infotag.isClient = isClient;
			playerInfoTags.Add(infotag);
			return infotag;
		}

		public void removeTag(Infotag _playerInfoTag) {
			// showFlag is cleared before removal; after removal the slots are wiped and redrawn so
			// the remaining players move up to fill the gap.
			_playerInfoTag.showFlag = false;
			updateUI();
			playerInfoTags.Remove(_playerInfoTag);
			clearUI();
			updateUI();
		}


		//=============>

		void clearUI() {
			foreach (Text playerInfoTxt in playerInfoTxtsRed) {
				if (playerInfoTxt) {
					playerInfoTxt.text = "";
					if (playerInfoTxt.transform.childCount>0) // flag
						playerInfoTxt.transform.GetChild(0).gameObject.SetActive(false);
				}
			}
			foreach (Text playerInfoTxt in playerInfoTxtsBlue) {
				if (playerInfoTxt) {
					playerInfoTxt.text = "";
					if (playerInfoTxt.transform.childCount>0) // flag
						playerInfoTxt.transform.GetChild(0).gameObject.SetActive(false);
				}
			}
		}

		void updateUI() {
			clearUI();
			cInfoTxtRed = 0;
			cInfoTxtBlue = 0;
			// Each tag takes the next slot of its team: the third red tag goes to
			// playerInfoTxtsRed[2], and with four red slots a fifth red tag is counted but not
			// drawn.
			foreach(Infotag infotag in playerInfoTags) {
				if (infotag!=null) {
					if (infotag.teamName=="red") {
						cInfoTxtRed++;
						if (cInfoTxtRed<=playerInfoTxtsRed.Length && 
					    	playerInfoTxtsRed[cInfoTxtRed-1]!=null) {
							if (Game.arenaMode == ArenaMode.CaptureTheFlag) {
								// The flag icon is taken to be the slot's first child, as created
								// in init.
								GameObject flagIcon = playerInfoTxtsRed[cInfoTxtRed-1].transform.GetChild(0).gameObject;
								flagIcon.SetActive(false);
								if (infotag.showFlag) 
									flagIcon.SetActive(true);
							}
							playerInfoTxtsRed[cInfoTxtRed-1].text = infotag.nickname;
							Color clr = GameData.s.settings.colorTeamRed;
							// The local player's name uses the team colour with every channel
							// doubled, alpha included, e.g. (0.4, 0.1, 0.1) becomes (0.8, 0.2,
							// 0.2).
							if (infotag.isClient) 
								playerInfoTxtsRed[cInfoTxtRed-1].color = clr*2;
							else
								playerInfoTxtsRed[cInfoTxtRed-1].color = clr;
						}
					} else {
						cInfoTxtBlue++;
						if (cInfoTxtBlue<=playerInfoTxtsBlue.Length &&
						    playerInfoTxtsBlue[cInfoTxtBlue-1]!=null) {
							if (Game.arenaMode == ArenaMode.CaptureTheFlag) {
								GameObject flagIcon = playerInfoTxtsBlue[cInfoTxtBlue-1].transform.GetChild(0).gameObject;
								flagIcon.SetActive(false);
								if (infotag.showFlag) 
									flagIcon.SetActive(true);
							}
							playerInfoTxtsBlue[cInfoTxtBlue-1].text = infotag.nickname;
							Color clr = GameData.s.settings.colorTeamBlue;
							if (infotag.isClient) 
								playerInfoTxtsBlue[cInfoTxtBlue-1].color = clr*2;
							else
								playerInfoTxtsBlue[cInfoTxtBlue-1].color = clr;
						}
					}
				}
			}
		}

	}
}
