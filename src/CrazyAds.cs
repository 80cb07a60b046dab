using UnityEngine;
using Zalritor;

#if !UNITY_EDITOR && UNITY_WEBGL
#endif

public class CrazyAds : MonoBehaviour {

	public static CrazyAds s;	
	public bool showAdBetweenRounds;	
	public float minTimePassForAd = 3*60;

	public GameObject activeDuringAdObj;
	public GameObject[] disableOnAwake;
	private enum CurAdContext{
		None,
		LoadChosenMap,
	}

	private CurAdContext curAdContext;

	private float timeOfLastAd;

	private bool _isRunningAd;
	public bool isRunningAd {
		get {
			return _isRunningAd;
		}
		set {
			_isRunningAd = value;
			if (activeDuringAdObj) {
				activeDuringAdObj.SetActive (_isRunningAd);
			}
		}
	}


	// Use this for initialization
	void Awake () {
	}
	

	void doRequestAd(){
		// prevent spamming CrazyAds
		if (Time.time - timeOfLastAd < minTimePassForAd) {
			print ("CrazyAds: aborting ad request because last request was only " + (Time.time - timeOfLastAd) + " seconds ago.");
			completedAdRequest ();
			return;
		}

		print ("Requesting CrazyAd..");

		isRunningAd = true;
		CrazySDK.Instance.RequestAd(CrazyAdType.midgame);
	}

	public void loadChosenMap(){
		curAdContext = CurAdContext.LoadChosenMap;
		doRequestAd ();		
	}

	public void waitingForNextRound(){
		doRequestAd ();
	}

	public void completedAdRequest(){
		unMuteMusic ();
		isRunningAd = false;

		if (curAdContext == CurAdContext.LoadChosenMap) {
			MainMenu.s.loadLevel(Zalritor.Game.chosenMapName);
		}
		curAdContext = CurAdContext.None;
	}

	void AdError(){
		Debug.Log ("Ad Error");
		completedAdRequest ();
	}

	void AdFinished(){
		Debug.Log ("AdFinished");
		completedAdRequest ();
	}

	void AdStarted(){
		Debug.Log ("Ad Started");
		muteMusic ();

		isRunningAd = true;

		timeOfLastAd = Time.time;
	}

	void muteMusic(){
		Debug.Log ("Muting music");
		AudioListener.volume = 0;
	}

	void unMuteMusic(){
		Debug.Log ("Unmuting music");
		AudioListener.volume = 1;
	}
}
