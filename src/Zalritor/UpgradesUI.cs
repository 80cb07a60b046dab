/*
 * Garage upgrade screen for the chosen car. Each stat's level is read from PlayerPrefs under a key
 * of login, car number and stat number, e.g. "login.3.2" for car 3, stat 2. updateView draws dots,
 * cost and plus/minus buttons per stat; UpgradeBtn buttons call change with their row index, which
 * buys or refunds one level against phpLogin.curMotorBucks and then redraws.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	public class UpgradeBtn : Button {
		void Start () {
			onClick.AddListener(() =>
			{
				// The row is the parent's sibling index, so each button must sit directly under
				// its row object.
				UpgradesUI.s.change(this, transform.parent.GetSiblingIndex());
			});
		}
		
		/// <summary>
		/// Overriding OnSelect without calling the base keeps the button from entering a selected
		/// state after a click.
		/// </summary>
		public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
		{
			return;
		}
	}
	
	public class UpgradesUI : MonoBehaviour {
		public static UpgradesUI s;
		public AudioClip upgradeSnd;
		
		// UI
		[SerializeField]
		Text totalBucks;
		[SerializeField]
		Sprite[] dotsImgs;
		[SerializeField]
		GameObject plusMinusPanel;
		[SerializeField]
		GameObject costsPanel; 
		[SerializeField]
		GameObject dotsPanel; 
		
		void Awake() {
			s = this;

		}
		void Start() {
			Invoke("updateView",0); // one game cycle
		}
		public void updateView () {
			totalBucks.text = "$" + phpLogin.curMotorBucks.commas();
			
			int [] upgradeLevels = new int [Game.totalUpgrades];
			for (int i=1; i<=Game.totalUpgrades; i++) {
				string key = phpLogin.formLogin + "."+Game.chosenCarNum.ToString()+ "."+i;
				upgradeLevels[i-1] = PlayerPrefs.GetInt(key);
			}
			
			for (int i=1; i<=Game.totalUpgrades; i++) {
				string key = phpLogin.formLogin + "."+Game.chosenCarNum.ToString()+ "."+i;
				int curPoints = upgradeLevels[i-1];
				// dotsImgs is indexed by level, so it needs one sprite for every level from 0 up
				// to the highest stored level.
				dotsPanel.transform.GetChild(i-1).GetComponent<Image>().sprite = dotsImgs[curPoints];
				
				int curCost = Game.costForUpgrade(curPoints);
				int lastCost = 0; //not used yet
				if (curPoints>0)
					lastCost = Game.costForUpgrade(curPoints-1);
				string txtCost = "$"+curCost;
				if (curPoints>=Game.maxUpgradeLevelPerStat)
					txtCost= "Maxed";
				costsPanel.transform.GetChild(i-1).GetComponent<Text>().text = txtCost;
				// Child 0 shows when there is a level to remove; child 1 shows only when the
				// player can afford the next level and the stat is below the maximum.
				plusMinusPanel.transform.GetChild(i-1).GetChild(0).gameObject.SetActive((curPoints>0));
				plusMinusPanel.transform.GetChild(i-1).GetChild(1).gameObject.SetActive(phpLogin.curMotorBucks>=curCost && curPoints < Game.maxUpgradeLevelPerStat);
				
			}
		}
		
		public void change(Button btn, int index) {
			index++; // index from Transform.GetSiblingIndex == 0 to n-1
			
			bool isMinus = false; bool isPlus = false;
			if (btn) {
				// The action comes from the button's name: a name containing "minus" refunds and
				// one containing "plus" buys, case ignored.
				isMinus = btn.name.ToLower().Contains("minus"); isPlus = btn.name.ToLower().Contains("plus");
			}
			
			int [] upgradeLevels = new int [Game.totalUpgrades];
			for (int i=1; i<=Game.totalUpgrades; i++) {
				string key = phpLogin.formLogin + "."+Game.chosenCarNum.ToString()+ "."+i;
				upgradeLevels[i-1] = PlayerPrefs.GetInt(key);
			}
			
			string keyCur = phpLogin.formLogin + "."+Game.chosenCarNum.ToString()+ "."+index; // index!
			int curPoints = upgradeLevels[index-1];
			int curCost = Game.costForUpgrade(curPoints);
			int lastCost = 0;
			if (curPoints>0)
				lastCost = Game.costForUpgrade(curPoints-1);
			// A refund returns the cost of the level below, e.g. going from level 2 to 1 gives
			// back costForUpgrade(1), the price of buying level 2 from level 1.
			if (curPoints>0 && isMinus) { // points checked as a validation
				
				PlayerPrefs.SetInt(keyCur, curPoints-1);
				phpLogin.curMotorBucks+= lastCost;
				AudioSource.PlayClipAtPoint(upgradeSnd,Camera.main.transform.position);
				
			}
			
			// The buy check uses curPoints as read before any refund in this call.
			if (phpLogin.curMotorBucks >= curCost && curPoints < Game.maxUpgradeLevelPerStat) {
				if (isPlus) {
					PlayerPrefs.SetInt(keyCur, curPoints+1);
					phpLogin.curMotorBucks-= curCost;
					AudioSource.PlayClipAtPoint(upgradeSnd,Camera.main.transform.position);
				}
			}
			
			// Redrawing reads the new levels back from PlayerPrefs, so the view matches what was
			// stored.
			updateView();
		}
		
		
		
	}
}
