/*
 * Runs a match scene on Photon rooms. Start either sets up an offline Arena or Defend game, or
 * makes or joins the chosen room, then OnJoinedRoom sends the player through team choice into
 * startClient. startClient publishes the player's properties, spawns the player, and either starts
 * the round clock as master or copies the score and clock from the room. Clock, inactivity and
 * countdown coroutines use the shared Game instance g and room properties until the round ends and
 * the results screen runs. LeaveRoom, OnLeftRoom and Reconnect save earned XP, wait while
 * savingData is true, then load the Splash scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Networking;
using System;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Zalritor {
	
	public class GameManager : Photon.MonoBehaviour {

		/// <summary>
		/// When true, doShowResults forces a blue win with a fixed message, and showResults waits
		/// ten times as long and does not start the next round.
		/// </summary>
		public bool dbResultsScreen = false;

		[HideInInspector]
		public string sceneName = "";
		 

		/// <summary>
		/// Shared static colours; showResults uses the first two pairs for the winner message and
		/// the rows, and the third blue is not read in this class.
		/// </summary>
		public static Color clr_brightRed = new Color(1,0.4f,0.4f);
		public static Color clr_brightRed2 = new Color(1,0.4f,0.4f);
		public static Color clr_brightBlue= new Color(.4f,.4f,1);
		public static Color clr_brightBlue2 = new Color(.4f,.4f,1);
		public static Color clr_brightBlue3 = new Color(.7f,.7f,1);


		//MAPS
		[UnityEngine.Space(10)]
		public GameObject[] mapManagers ;

		/// <summary>
		/// Spawned by name through PhotonNetwork.Instantiate in startClient, so its name must match
		/// a prefab Photon can load.
		/// </summary>
		public GameObject playerPrefab;

		/// <summary>
		/// Team used when there is no network room, in both doStart and startGame.
		/// </summary>
		public TeamName singlePlayerTeam = TeamName.Red;

		/// <summary>
		/// When true, the chosen team decides the car: blue gets car 1 and red gets car 2.
		/// </summary>
		public bool assignEntityChoiceByTeamChoice = false;

		[UnityEngine.Space(10)]
		[SerializeField] AudioClip sndCountGetReady;
		[SerializeField] float sndCountGetReadyVol = .2f;

		/// <summary>
		/// The Game singleton, cached in doAwake; almost every method reads or changes match state
		/// through it.
		/// </summary>
		internal Game g;
		/// <summary>
		/// Singleton set in Awake; other scripts reach this manager through it.
		/// </summary>
		public static GameManager s;
		/// <summary>
		/// True while XP is being saved; OnLeftRoom and Reconnect wait on it before loading Splash.
		/// </summary>
		bool savingData=false;
		string curInformType = "Kill";

		[HideInInspector]
		public bool leavingRoom = false;

		[HideInInspector]
		public mgCar car;

		[HideInInspector]
		public BotManager botManager;

		internal GameObject photon;
		/// <summary>
		/// The local player's Photon properties, created in startClient and re-sent whole by
		/// setMyCustomProp and resetMyBattleProps.
		/// </summary>
		internal Hashtable myProps;

		public GUISkin customSkin;
		public GUISkin customSkinChooseTeamBlue;
		public GUISkin customSkinChooseTeamRed;
		public Texture flagIconRed;
		public Texture flagIconBlue;
		public Texture bgChooseTeam;
		public Texture informKillTextureMap;

		public virtual void updateCarInfo(PlayerEntity _car){}
		public int curInformXP = 0;
		/// <summary>
		/// Seconds left for the XP popup drawn in OnGUI; informXPEarned sets it to 3.5.
		/// </summary>
		internal float cInformXP;

		/// <summary>
		/// Seconds without activity before slowPhotonUpdate starts its 10-second logout countdown.
		/// </summary>
		internal float inactivityLogout = 200;
		internal float logoutCountdown = 10;
		internal float prevLogoutCountdown = 0;

		internal Player[] sortedPlayerList;

		[System.NonSerialized]
		public static string winningTeam = "";

		/// <summary>
		/// Base position index read from the room in startGame; 0 means the bases stay where the
		/// scene puts them.
		/// </summary>
		internal int basePosNum_red = 0;
		internal int basePosNum_blue = 0;

		internal int totalBots = 5;


		/// <summary>
		/// One table per ranked player, filled by sortThePlayerList and read by showResults, with
		/// string values except isClient.
		/// </summary>
		internal Hashtable[] sortedPlayerListResults;

		internal PauseMenu pauseMenu;


		[HideInInspector]
		public int totalEnemiesKilled=0;
		/// <summary>
		/// Counts this client's kills and, in Defend mode, passes the new total on to
		/// GameManagerDefend.
		/// </summary>
		public void playerKilledEnemy(Player enemyKilled){

			totalEnemiesKilled++;


			if(Game.playMode == PlayMode.Defend){
				GameManagerDefend.s.incrementTotalEnemiesKIlled (totalEnemiesKilled);
			}
		}

	
		/// <summary>
		/// Counts the teams of the other players from their teamName properties. If the counts are
		/// equal, it shows the team chooser with startClient as the callback. If not, it joins the
		/// smaller team at once. Example: 2 red and 1 blue gives "blue". The byte counts are
		/// promoted to int before subtraction, so Abs works.
		/// </summary>
		void startChooseTeam(){
			byte redCount = 0;
			byte blueCount = 0;
			string smallerTeam = "";

			Game.setCursor (true);

			foreach( PhotonPlayer pp in PhotonNetwork.otherPlayers){
				string teamCh = (string)pp.CustomProperties["teamName"];
				if(teamCh == "red"){
					redCount ++;
				}else if (teamCh == "blue"){
					blueCount ++;
				}
			}


			if (Mathf.Abs (redCount - blueCount) == 0) {
				CanvasGame.s.showChooseTeam (new CanvasGame.onChooseTeam(startClient));
			}else{
				smallerTeam = (redCount < blueCount)?"red":"blue";
				startClient (smallerTeam);
			}
		}

		#region Photon Methods
		public virtual void OnConnectedToMaster(){
			Debug.Log("OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room.");
		}

		public virtual void OnJoinedLobby(){
			Debug.Log("OnJoinedLobby(). This client is connected and does get a room-list, which gets stored as PhotonNetwork.GetRoomList().");
		}


		/// <summary>
		/// Photon callback. It starts the game only on a play level while not leaving, and leaves
		/// the room in any other case so that the scene is reloaded.
		/// </summary>
		void OnJoinedRoom(){
			if (!enabled)
				return;

			print("GameManager:OnJoinedRoom() : "+PhotonNetwork.room);

			if (Game.isSinglePlayer) {
				print ("WARNING: OnJoinedRoom() > Game.isSinglePlayer=" + Game.isSinglePlayer);
				return;
			}

			if (leavingRoom) {
				print ("WARNING: OnJoinedRoom() : already leaving!");
				LeaveRoom ();
				return;
			}
			if (Application.isEditor) {
				print (PhotonNetwork.room.CustomProperties);
			}

			// Clears the flag that makes OnGUI draw the connecting message.
			attemptingRoomConnection = false;
			if (g.isPlayLevel) {
				startGame ();
		
				// Race mode skips team choice, so startClient is not called from here.
				if (Game.playMode != PlayMode.Race)
					startChooseTeam ();

			} else {
				print ("WARNING: is NOT PlayLevel .. so Leaving Room to try again...!");

				LeaveRoom ();
			}
		
		}
		/// <summary>
		/// Photon callback run as a coroutine. It saves XP unless a save is already running, waits
		/// until savingData clears, resets leavingRoom so a later LeaveRoom works, and returns to
		/// Splash.
		/// </summary>
		IEnumerator OnLeftRoom() {
			print ("LEFT ROOM!");

			g.hasClient = false;

			if (!enabled)
				yield break;
			if(!savingData)
				saveClientXP ();
			print ("OnLeftRoom:savingData...");
			while (savingData)
				yield return null;
			print ("DONE SAVING");

			leavingRoom = false;

			if (Application.loadedLevelName != "Splash") {
				SceneManager.LoadScene ("Splash");
			}
		}


		#endregion
		internal double prevRankTime = 999999;
		/// <summary>
		/// Sets the singleton before anything else so that other Awake or Start code can use
		/// GameManager.s.
		/// </summary>
		void Awake(){
			s = this;

			doAwake ();
		}
		protected void doAwake(){

			g = Game.s;

			// Audio stays paused on play levels; nothing in this class unpauses it.
			if (g.isPlayLevel) {
				AudioListener.pause = true;
			}
		}

		void Start () {
			doStart ();
		}

		void returnToLobby(){
			SceneManager.LoadScene ("Splash");
		}
		/// <summary>
		/// Chooses the start path. Players who are not logged in and online are sent back to the
		/// lobby. The map manager is made from chosenMapID, which counts from 1, so ID 1 gives
		/// element 0. Offline Arena or Defend starts without a room. Anything else needs a room
		/// name and a scene other than Splash before it connects.
		/// </summary>
		public virtual void doStart(){

			if (!phpLogin.logged && !Game.netOff && !Game.isSinglePlayer && !Game.inEditorTestMapMode) {
				print("Game.inEditorTestMapMode="+Game.inEditorTestMapMode);
				Invoke ("returnToLobby", 0.5f);
				return;			
			}	
				

			if (mapManagers.Length > 0)			
				Instantiate(mapManagers[ClientData.chosenMapID-1]);


			pauseMenu = PauseMenu.s;
			botManager = BotManager.s;

			// In the bot manager's dbMode, no game or room is started here.
			if (botManager && botManager.dbMode)
				return;



			if (g.isPlayLevel && g.client) {
				if (Game.netOff || Game.isSinglePlayer) {
					if (Game.playMode == PlayMode.Arena || Game.playMode == PlayMode.Defend) { 

						// Editor test maps spawn bots and start the round at once; normal offline
						// play only assigns the team.
						if (Game.inEditorTestMapMode) {
							if (botManager)
								botManager.startSpawnBots ();
							g.startFirstRound ();

						}else{
							g.client.assignTeam (singlePlayerTeam, true);
						}

						if (g.client.drivingCar && g.client.drivingCar.carType == CarType.Jet) {
							g.client.drivingCar.jetParams.aircraftCarrier.init (g.client.drivingCar);
						}
					}

				// Offline play returns here on any play mode, so connectToRoom is never reached.
				return;

				}
			} 



			// Outside the editor, a missing room name sends the player back to Splash; in the
			// editor, startup goes on.
			if (MainMenu.chosenRoomName == null && !Application.isEditor) {
				print("WARNING: MainMenu.pRoomName is null!");
				if (Application.loadedLevelName != "Splash") {
					SceneManager.LoadScene ("Splash");
					return;
				}
			}
			sceneName = Application.loadedLevelName;
			if (sceneName == "Splash") {
				print ("We are still in lobby!  Aborting!");
				return;
			}
				
			// Removes this player from the lobby list before the room connection starts.
			mgChat.s.startRemoveLobbyPlayer ();
			StartCoroutine(connectToRoom ());


		}

		internal float attemptingRoomConnectionSecs = 0 ;
		internal float attemptingRoomConnectionTimeout = 20;
		internal bool attemptingRoomConnection = false;
		/// <summary>
		/// Coroutine that retries the connection every 3 seconds and gives up after
		/// attemptingRoomConnectionTimeout seconds. The host builds the room options once, with
		/// zeroed score, flag and clock keys that later code reads by cast. Joiners just call
		/// JoinRoom again on each pass. Progress is shown in tInfoCenter.
		/// </summary>
		internal IEnumerator connectToRoom(){

			attemptingRoomConnection = true;


			float startTime = Time.time;
			RoomOptions options = null;
			if (MainMenu.pIsHost) {
				int roomSize = GameData.s.settings.maxPlayersPerRoom;

				string roomNicknames = "";
				string roomLogins = "";
				Hashtable roomProps = new Hashtable();
				roomProps.Add ("roomNicknames", roomNicknames);		
				roomProps.Add ("roomLogins", roomLogins);		
				roomProps.Add ("levelName", sceneName);
				roomProps.Add ("levelReq", MainMenu.pLevelReq);

				// Private rooms get the fixed netVersion 999999 in place of Game.netVersion.
				if(MainMenu.chosenRoomIsPrivate){
					print ("MainMenu.chosenRoomIsPrivate!!!");
					roomProps.Add ("netVersion", 999999);
				}else{
					roomProps.Add ("netVersion", Game.netVersion);
				}
				roomProps.Add("blueKills", 0);
				roomProps.Add("redKills", 0);
				if (GameData.s.settings.isSoccarGame) {
					roomProps.Add ("blueGoals", 0);
					roomProps.Add ("redGoals", 0);
				}
				roomProps.Add("blueFlags", 0);
				roomProps.Add("redFlags", 0);

				roomProps.Add ("flagOwner_red", "");
				roomProps.Add ("flagOwner_blue", "");
				roomProps.Add ("curTimeLeft", 0.0);
				roomProps.Add("curGameState", 0);

				roomProps.Add ("createdByLevel", phpLogin.curLevel); 
				if (uSky.uSkyTimeManager.s) {
					roomProps.Add ("timeOfDay", uSky.uSkyTimeManager.s.getTime ());
				}
				roomProps.Add ("flagCapturesDropBothFlags", g.flagCapturesDropBothFlags);



				// The basePos object holds red and blue children, so half its child count is the
				// count for each colour. Example: 6 children gives 3, and Random.Range(1, 4) picks
				// 1, 2 or 3, because the int upper bound is exclusive. Both teams get the same
				// number.
				int totalBasePosesPerColor = 0;
				GameObject basePos = GameObject.Find ("basePos");
				if (basePos) {
					totalBasePosesPerColor = basePos.transform.childCount / 2;
					print ("totalBasePosesPerColor="+totalBasePosesPerColor);
				}
				int basePosNum = UnityEngine.Random.Range (1, totalBasePosesPerColor + 1);
				roomProps.Add ("basePosNum_red", basePosNum);
				roomProps.Add ("basePosNum_blue", basePosNum);

				if (GameData.s.settings.isSoccarGame)
					roomProps.Add ("SoccarBallToucher", 0);

				// Only these keys are listed as visible in the lobby; the score and clock keys are
				// seen only inside the room.
				List<string> expectedProps = new List<string>();
				expectedProps.Add ("levelName");
				expectedProps.Add ("roomNicknames");
				expectedProps.Add ("roomLogins");

				expectedProps.Add ("levelReq");
				expectedProps.Add ("netVersion");
				expectedProps.Add ("curGameState");
				expectedProps.Add ("createdByLevel");


				if (uSky.uSkyTimeManager.s)
					expectedProps.Add ("timeOfDay");

				string[] roomPropsInLobby = expectedProps.ToArray ();

				options = new RoomOptions ();
				options.CustomRoomProperties = roomProps;
				options.CustomRoomPropertiesForLobby = roomPropsInLobby;
				options.MaxPlayers = (byte)roomSize;
			}
			while(PhotonNetwork.room == null){
				attemptingRoomConnectionSecs = Time.time - startTime;
				CanvasGame.s.tInfoCenter.text = "" + PhotonNetwork.connectionStateDetailed;
				if (Time.time - startTime > attemptingRoomConnectionTimeout) {
					CanvasGame.s.tInfoCenter.text = "Unable to connect";
					LeaveRoom ();
					yield break;
				}

				// Reconnects to Photon and waits for the next pass instead of trying to create or
				// join the room.
				if (PhotonNetwork.connected == false) {
					print("Not Connected...");
					PhotonNetwork.ConnectUsingSettings (Game.gameVersion);
					CanvasGame.s.tInfoCenter.text += ("Reconnecting to Photon...");
				} else {
					if (MainMenu.pIsHost) {					
						bool hostRoomResult = PhotonNetwork.CreateRoom (MainMenu.chosenRoomName, options, TypedLobby.Default);
						print ("CreateRoom result=" + hostRoomResult);
						// A true result only means the create request was sent; the loop ends here
						// while the room may still be null.
						if (hostRoomResult == true) {
							break;

						}
					} else {
						PhotonNetwork.JoinRoom (MainMenu.chosenRoomName);
					}
				}

				yield return new WaitForSeconds(3);
			}


			CanvasGame.s.tInfoCenter.text = "";


		}
		bool masterClientIsReady = false;
		/// <summary>
		/// Sets up the local player after the team is known. The car number is chosen first and
		/// stored in the player's properties. Then the player is spawned, its team is assigned, the
		/// camera is started, and, when online, round time and scores are set up. The master sets
		/// the clock, while joiners copy time, scores, time of day and game state from the room
		/// properties. Bots are spawned when this player is alone in the room.
		/// </summary>
		public virtual void startClient(string chooseTeamName){

			// Example: with no garage and no car chosen, team "blue" gives car 1; otherwise
			// PlayerPrefs is used, never below 1.
			if (assignEntityChoiceByTeamChoice || (!g.hasGarage && Game.chosenCarNum == 0)) {
				Game.chosenCarNum = (chooseTeamName.ToLower () == "blue") ? 1 : 2;
			}
			if (Game.chosenCarNum == 0)
				Game.chosenCarNum = Mathf.Max (1, PlayerPrefs.GetInt ("CarChoiceNum"));
			chooseTeamName = chooseTeamName.ToLower ();
			print("startClient()  chooseTeamName="+chooseTeamName);
			myProps = new Hashtable ();

			// All values are strings, and other code parses them back, for example
			// roomNicknames_updateForLobby parses "xp" as an int.
			myProps.Add("teamName", chooseTeamName);
			myProps.Add("xpEarned", "0");
			myProps.Add("killsWon", "0");
			if (GameData.s.settings.isSoccarGame)
				myProps.Add("goalsWon", "0");
			myProps.Add("flagsWon", "0");
			myProps.Add("xp", ""+phpLogin.curXP);
			myProps.Add("login", phpLogin.formLogin??"" );
			myProps.Add("nickname", phpLogin.formNickname??"");
			myProps.Add("upgrades", phpLogin.getUpgradesTxt() );
			myProps.Add("drivingCarID", "0" );
			myProps.Add("chosenCarNum", ""+Game.chosenCarNum );
			print("Add prop chosenCarNum="+Game.chosenCarNum);
			myProps.Add("isBot", "0" );

			if (MTAvatar.prefName.Length > 0) {
				myProps.Add("avatarConfig", PlayerPrefs.GetString(MTAvatar.prefName ));
			}
		

			if (!Game.isSinglePlayer) {
				PhotonNetwork.player.SetCustomProperties (myProps);

				// Spawns the networked player 20 units behind and 20 units above the main camera,
				// using the camera's rotation.
				PhotonNetwork.Instantiate (this.playerPrefab.name, Camera.main.transform.position -
					Camera.main.transform.forward * 20 + Camera.main.transform.up * 20, 
					Camera.main.transform.rotation, 0);
			}
				

			if (CanvasGame.s)
				CanvasGame.s.init (null);

			g.client.assignTeam (chooseTeamName, true);
			car = g.client.drivingCar;

			if (Game.isSinglePlayer) {
				//IS GuestPlayer Entity !!!
				Transform spawnTF = new GameObject ("spawnTF").transform;

				spawnTF.position = g.client.curEntity.tf.position;
				spawnTF.rotation = g.client.curEntity.tf.rotation;

				g.client.curEntity.initPos (spawnTF);
			} else {
				g.client.curEntity.initPos (null);
			}

			if (car && car.carType == CarType.Jet) {
				car.jetParams.aircraftCarrier.init (car);
			}
			g.client.curEntity.stopFreezeMode ();


			g.showChildren (g.speedometer, g.client.isInCar);

			assignEnemiesOfLocalPlayer ();

			g.startTime = Time.time;


			// Makes and starts the car camera only when it is missing or has not been set up yet.
			if (!g.client.curEntity.carCam || !g.client.curEntity.carCam.inited) {
				g.client.curEntity.carCam = g.client.curEntity.tf.GetComponent<CarCam> ();
				g.client.curEntity.carCam.init ();
				g.client.curEntity.carCam.startCam ();
			}

			if (Game.isSinglePlayer) {
				return;
			}

			// The master starts the round from the full round time, which is the editor time in
			// the editor, and publishes it; startCountdown then counts down from that value.
			if (PhotonNetwork.isMasterClient) {
				g.curTimeLeft = (Application.isEditor) ? GameData.s.settings.editorTimePerRound : GameData.s.settings.totalTimePerRound;	
				g.beganTimeLeft = (Application.isEditor) ? GameData.s.settings.editorTimePerRound : GameData.s.settings.totalTimePerRound;	
				PhotonNetwork.room.CustomProperties ["curTimeLeft"] = g.curTimeLeft;

				PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.CustomProperties);
				startClock ();
			} else {

				// FETCH VARS FROM PHOTON
				if (PhotonNetwork.room.CustomProperties ["curTimeLeft"] != null)
					g.beganTimeLeft = (double)PhotonNetwork.room.CustomProperties ["curTimeLeft"];
				else
					g.beganTimeLeft = (Application.isEditor) ? GameData.s.settings.editorTimePerRound : GameData.s.settings.totalTimePerRound;

				g.curTimeLeft = g.beganTimeLeft;
				g.teamBlueKills = (int)PhotonNetwork.room.CustomProperties ["blueKills"];
				g.teamRedKills = (int)PhotonNetwork.room.CustomProperties ["redKills"];
				if (GameData.s.settings.isSoccarGame) {
					g.teamBlueGoals = (int)PhotonNetwork.room.CustomProperties ["blueGoals"];
					g.teamRedGoals = (int)PhotonNetwork.room.CustomProperties ["redGoals"];
				}
				g.teamBlueFlags = (int)PhotonNetwork.room.CustomProperties ["blueFlags"];
				g.teamRedFlags = (int)PhotonNetwork.room.CustomProperties ["redFlags"];

				if (uSky.uSkyTimeManager.s) {
					uSky.uSkyTimeManager.s.setTime ((float)PhotonNetwork.room.CustomProperties["timeOfDay"]);
				}
				g.updateTeamStats ();
				print("JOING MODE: room CustomProperties: GameState: "+(GameState)PhotonNetwork.room.CustomProperties["curGameState"]);
				// A joiner runs the clock only when the room is in Battle. A room in state None
				// makes the joiner leave. Any other state is applied, and Results also builds the
				// ranked list.
				if ((GameState)PhotonNetwork.room.CustomProperties ["curGameState"] == GameState.Battle) {
					startClock ();

				} else {
					GameState curRoomMode = (GameState)PhotonNetwork.room.CustomProperties ["curGameState"];
					print ("curRoomMode=" + curRoomMode);

					if (curRoomMode == GameState.None) {		
						print ("WARNING ROOM MODE IS NOTHING!");
						LeaveRoom ();
					} else {
						StartCoroutine (g.setGameState ((GameState)PhotonNetwork.room.CustomProperties ["curGameState"]));

						if (g.gameState == GameState.Results)
							sortThePlayerList ();
					}

				}

			}		
			
			print ("PhotonNetwork.room.PlayerCount=" + PhotonNetwork.room.PlayerCount);
			if (botManager && PhotonNetwork.room.PlayerCount <= 1) {
				print ("startClient() > PhotonNetwork.room.PlayerCount<=1 so spawnBots()");
				botManager.startSpawnBots ();
			}
		}


		/// <summary>
		/// Marks every spawned entity's player, other than the local client, as an enemy of the
		/// local player.
		/// </summary>
		void assignEnemiesOfLocalPlayer(){
			PlayerEntity[] entities = FindObjectsOfType<PlayerEntity> ();
			foreach (PlayerEntity pe in entities) {
				Player player = pe.player;
				if (player && player != g.client)
					player.assignIsEnemy ();
			}
		}

		/// <summary>
		/// Runs on every player when entering the scene. Offline, it calls startClient itself. Only
		/// Arena continues past the optimizer, reading the flag rule and base positions from the
		/// room, placing both bases and flags, and caching the base trigger positions.
		/// </summary>
		public virtual void startGame(){
			//Run for EVERY PLAYER upon entering scene

			print ("GameManager:StartGame");

			if(Game.playMode == PlayMode.Defend){
				GameManagerDefend.s.startGame ();
			}

			if (Game.isSinglePlayer)
				startClient (singlePlayerTeam.ToString());		
			
			assignEnemiesOfLocalPlayer ();

			Optimizer opt = GetComponent<Optimizer> ();
			// The optimizer gets the terrain stored at Vector3.zero in MapManager's terrain map,
			// or null when there is no MapManager.
			if (opt)
				opt.startOptimizer (MapManager.s ? MapManager.s.terrains [Vector3.zero].terrain : null);

			if (Game.playMode != PlayMode.Arena)
				return;


			
			//BASE POSITIONS ARE SELECTED IN PhotonNetwork.CreateRoom
			if (!Game.isSinglePlayer && PhotonNetwork.room.CustomProperties ["flagCapturesDropBothFlags"] != null)
				g.flagCapturesDropBothFlags = (bool)PhotonNetwork.room.CustomProperties ["flagCapturesDropBothFlags"];
				
			// The room's base number is used only if the scene has a first blue base marker.
			if (!Game.isSinglePlayer && PhotonNetwork.room.CustomProperties ["basePosNum_red"] != null && GameObject.Find ("BaseTeam-blue-pos1") != null) {
				basePosNum_red = (int)PhotonNetwork.room.CustomProperties ["basePosNum_red"];
				basePosNum_blue = (int)PhotonNetwork.room.CustomProperties ["basePosNum_blue"];
			}

			if(basePosNum_red>0 || basePosNum_blue > 0){
				print ("basePosNum="+basePosNum_red+":"+basePosNum_blue);
				// Both base lookups use basePosNum_blue; the host writes the same number to both
				// keys.
				g.baseBlue.transform.position = GameObject.Find ("BaseTeam-blue-pos" + basePosNum_blue).transform.position;
				g.baseBlue.transform.rotation = GameObject.Find ("BaseTeam-blue-pos" + basePosNum_blue).transform.rotation;

				g.baseRed.transform.position = GameObject.Find ("BaseTeam-red-pos" + basePosNum_blue).transform.position;
				g.baseRed.transform.rotation = GameObject.Find ("BaseTeam-red-pos" + basePosNum_blue).transform.rotation;

			}

			if (Game.arenaMode == ArenaMode.CaptureTheFlag) {
				g.flagRed.updateStartPos ();
				g.flagBlue.updateStartPos ();
			}
			if (g.baseBlue) {
				g.baseTrigBluePos = g.baseBlue.transform.Find ("baseTrig-blue").position;
				g.baseTrigRedPos = g.baseRed.transform.Find ("baseTrig-red").position;
			}

			if (Game.isSinglePlayer) {
				g.startFirstRound ();

			}

		}

		/// <summary>
		/// Starts the round clock and the once-per-second inactivity check; both stop when the
		/// connection or the room is gone.
		/// </summary>
		public void startClock(){

			StartCoroutine (startCountdown ());
			StartCoroutine (slowPhotonUpdate ());
		}

		/// <summary>
		/// Checks inactivity once a second during Battle. Example: after 203.4 idle seconds the
		/// countdown is ceil(200 + 10 − 203.4) = 7. Each new value is shown once, and the room is
		/// left when it reaches 0, which is at 210 idle seconds. When the connection ends, the room
		/// is left if it is gone.
		/// </summary>
		private IEnumerator slowPhotonUpdate(){

			while(PhotonNetwork.connected == true){

				if (g.gameState == GameState.Battle) {
					if (PhotonNetwork.room != null) {

						//INACTIVITY LOGOUT
						if (g.client && Time.time - g.client.timeOfLastActivity > inactivityLogout) {
							logoutCountdown = Mathf.CeilToInt (inactivityLogout + 10 - (Time.time - g.client.timeOfLastActivity));

							if (logoutCountdown != prevLogoutCountdown) {
								if (logoutCountdown > 0) {
									g.informBottom ("[INACTIVE] You will be logged out in:" + logoutCountdown, 2);
								} else {
									LeaveRoom ();
								}

								prevLogoutCountdown = logoutCountdown;
							}
						}

					} else {
						db.p ("WARNING:  PhotonNetwork.room is NULL!");
					}
				}
				yield return new WaitForSeconds (1f);

			}

			if (PhotonNetwork.room == null) {
				print ("WARNING:  PhotonNetwork.room is NULL!");
				LeaveRoom ();
			}
		}


		internal double prevTimeLeft = 0;
		public bool countingToNextRound{ get; private set; }
		public void startCountdownToNextCarRound(){
			StartCoroutine (countdownToNextCarRound());
		}

		/// <summary>
		/// Waits until a client exists, freezes its car, and counts 3, 2, 1 at one-second steps. It
		/// then switches to Battle if needed and unfreezes the client's car and every bot's car.
		/// countingToNextRound is true for the whole countdown.
		/// </summary>
		private IEnumerator countdownToNextCarRound(){
			print ("countdownToNextCarRound");
			countingToNextRound = true;

			while (!g.hasClient) {
				yield return new WaitForSeconds (1);
			}
			g.client.drivingCar.startFreezeMode ();

			g.cam.moveCamToCar ();

			int cCountdown = 3;
			Audio.Play (sndCountGetReady, sndCountGetReadyVol);
			while (cCountdown>0) {		
				CanvasGame.s.tInfoCenter.text = ""+cCountdown;
				yield return new WaitForSeconds (1);
				cCountdown--;
			}


			countingToNextRound = false;			
			CanvasGame.s.tInfoCenter.text = "";
			if (g.gameState != GameState.Battle) {			
				g.startGameState (GameState.Battle); 
			}
			g.client.drivingCar.stopFreezeMode ();

			foreach (Player pl in BotManager.s.bots) {
				pl.drivingCar.stopFreezeMode ();
			}
		}

		/// <summary>
		/// Waits for the client, starts the first round, then ticks once a second while connected
		/// and in a room. The master computes curTimeLeft = beganTimeLeft − elapsed, for example
		/// 300 − 45 = 255, and writes it to the room. Other clients read that value. When time is
		/// at or below zero after masterClientIsReady was set, the round ends and the coroutine
		/// stops.
		/// </summary>
		private IEnumerator startCountdown(){

			while (!Game.s.hasClient) {			
				db.p ("waiting for client..");
				yield return new WaitForSeconds (0.5f);
			}

			g.startFirstRound ();
				
			if (g.client.isInCar) {
				g.cam.moveCamToCar ();
			}


			while (PhotonNetwork.connected == true && PhotonNetwork.room != null) {
			
				if (PhotonNetwork.isMasterClient) {
					

					masterClientIsReady = true;
					g.elapsedTime = Time.time - g.startTime;
					g.curTimeLeft = g.beganTimeLeft - g.elapsedTime;

					PhotonNetwork.room.CustomProperties ["curTimeLeft"] = g.curTimeLeft;

					if (uSky.uSkyTimeManager.s)
						PhotonNetwork.room.CustomProperties ["timeOfDay"] = uSky.uSkyTimeManager.s.getTime ();
					
					PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.CustomProperties);
				} else {
					// A missing clock key is written back as 0.0 so the double cast below has a
					// value.
					if (PhotonNetwork.room.CustomProperties ["curTimeLeft"] == null) {

						print ("WARNING: CustomProperties[curTimeLeft]==null !!!  (RESETING to 0.0)");
						PhotonNetwork.room.CustomProperties ["curTimeLeft"] = 0.0;	
						PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.CustomProperties);
					}		
						
					g.curTimeLeft = (double)PhotonNetwork.room.CustomProperties ["curTimeLeft"];



					// Counts consecutive ticks with an unchanged clock. After 101 such ticks,
					// about 101 seconds, the room gets netVersion 999999 and is left.
					if (g.curTimeLeft == g.prevTimeLeft) {	
						clockStuckTime++;
						if (clockStuckTime > 100) {
							PhotonNetwork.room.CustomProperties ["netVersion"] = 999999;		
							PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.CustomProperties);
						
							print ("WARNING: Host seems to be not updating the clock, therefore De-List Room and Leave!  (TEMP FIX)");
							LeaveRoom ();
							yield break;
						}
					} else {
						clockStuckTime = 0;	
					}



					// A joiner treats the master as ready only after it has seen a positive time,
					// so an early 0 from the room does not end the round.
					if (g.curTimeLeft > 0) {
						masterClientIsReady = true;
					}
				}



				if (masterClientIsReady && g.curTimeLeft <= 0) {

					CanvasGame.s.txtClock.text = "";
					g.curTimeLeft = 0;
					g.endRound ();
					masterClientIsReady = false;
					yield break;
				}

				if (g.curTimeLeft <= 0) {

					CanvasGame.s.txtClock.text = "";

				} else {
					CanvasGame.s.txtClock.text = Game.getClockTxt ((float)g.curTimeLeft);
				}

				g.prevTimeLeft = g.curTimeLeft;

				yield return new WaitForSeconds (1f);
			}

		}



		int clockStuckTime=0;



		/// <summary>
		/// RPC handled only by the master. It rebuilds the lobby-visible lists from every player's
		/// properties as comma-terminated text, for example "Name  [level],", with the level
		/// computed from the xp string. LeaveRoom calls it on the master when a non-master leaves.
		/// </summary>
		[PunRPC]
		public void roomNicknames_updateForLobby()
		{

			if (PhotonNetwork.isMasterClient) {

				string roomNicknames = "";
				string roomLogins = "";
				for (int i = 0; i < PhotonNetwork.playerList.Count(); i++) {		
					PhotonPlayer player = PhotonNetwork.playerList [i];

					if (player.CustomProperties ["nickname"] != null) {
						int level = 0;
						if (player.CustomProperties ["xp"] != null)
							level = Game.calcLevel (int.Parse ((string)player.CustomProperties ["xp"]));

						roomNicknames += player.CustomProperties ["nickname"] + "  [" + level + "],";
					}
					if (player.CustomProperties ["login"] != null)
						roomLogins += player.CustomProperties ["login"] + ",";
				
				}			
				PhotonNetwork.room.CustomProperties["roomNicknames"] = roomNicknames;		
				PhotonNetwork.room.CustomProperties ["roomLogins"] = roomLogins;

				PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.CustomProperties);
			}

		}


		/// <summary>
		/// Decides how XP is saved and keeps savingData true only while a save is running. Offline
		/// XP goes to PlayerPrefs. Guests are told to log in. Online players start savePlayerData
		/// only when curXP is above initXP. Every other branch clears the flag at once.
		/// </summary>
		public void startSavePlayerData(){

			print ("startSavePlayerData() .. phpLogin.isGuest=" + phpLogin.isGuest);
			savingData = true;

			if (Game.isSinglePlayer) {
				print ("isSinglePlayer: curXP="+phpLogin.curXP);
				PlayerPrefs.SetInt ("xp", phpLogin.curXP);
				savingData = false;
				return;
			}

			if (phpLogin.isGuest) {
				print ("WARNING: phpLogin Failed to login with IP, so unable to save data!");

				g.informBottom ("You must Login to save XP!", 2f);
				savingData = false;
				return;
			}	
			print ("phpLogin.curXP="+phpLogin.curXP + "   phpLogin.initXP="+phpLogin.initXP);
			if (phpLogin.curXP > phpLogin.initXP) {
				StartCoroutine (savePlayerData ());
			} else {
				g.informBottom ("...Please Wait...", 2f);
				print ("No XP Earned");
				savingData = false;
			}


		}

		/// <summary>
		/// Posts login, nickname, XP and a check string to the player update URL. A save succeeds
		/// only when there is no error and the response is exactly "success". Success sets initXP
		/// to curXP, so the next startSavePlayerData skips saving until more XP is earned.
		/// savingData is cleared whatever the result.
		/// </summary>
		IEnumerator savePlayerData(){
			if (phpLogin.isGuest) {
				yield break;
			}
			savingData = true;

			g.informBottom ("..Saving Data..", 2f);

			WWWForm form = new WWWForm ();


			string hashXP = ""+phpLogin.curXP;
			// Adding an int to a string concatenates them. Example: curXP 10 and initXP 5 give
			// "10" + "25" = "1025", and each digit of that string adds one character from the
			// table to the XP text.
			string hashStr = phpLogin.curXP + (phpLogin.initXP + phpLogin.curXP * 2).ToString ();
			char[] hashGrab = hashStr.ToCharArray ();	
			char[] hashChars = "HASH_CHARS_PLACEHOLDER".ToCharArray ();
			// Each step adds the digit, seven times the previous digit, small adjustments for high
			// previous digits and low digits, and 13 times the digit. The result is then brought
			// within the table length by repeated subtraction.
			int hashPos = int.Parse(hashGrab [0].ToString ()); 		
			int prevH = hashPos;			
			foreach(char h in hashGrab){
				int curH = int.Parse(h.ToString ()); 

				hashPos = hashPos + curH;
				hashPos += prevH * 7;
				if (prevH > 5)
					hashPos++;
				if (curH < 5)
					hashPos += 3;
				
				hashPos += curH * 13;

				while (hashPos >= hashChars.Length) {
					hashPos -= hashChars.Length;
				}	

				hashXP += hashChars [hashPos];
				prevH = curH;

			}
			hashChars = null;


			form.AddField ("hash", hashXP);	

			// Uses the IP-based login when one is set, and the form login otherwise.
			if (phpLogin.loggedWithIP.Length > 0) {
				form.AddField ("login", phpLogin.loggedWithIP);					
			} else {
				form.AddField ("login", phpLogin.formLogin);
			}

			form.AddField ("nickname", phpLogin.formNickname);								
			form.AddField ("xp", phpLogin.curXP);
			UnityWebRequest www = UnityWebRequest.Post (phpLogin.URL_playerUpdate, form);
			www.chunkedTransfer = false;
			www.useHttpContinue = false;
			yield return www.SendWebRequest ();

			if(www.hasError() || www.text() != "success") { 
				g.informBottom ("** ERROR: Save Failed! **", 2f);
				print ("savePlayerData DB ERROR:" + www.error+":"+www.text());

			} else {
				phpLogin.initXP = phpLogin.curXP;
				g.informBottom ("...Please Wait...", 2f);
			}
			www.Dispose ();
			savingData = false;
			print ("DONE!  savingData="+savingData);
		}



		/// <summary>
		/// Bot kills are acted on only in Defend mode, by passing them to GameManagerDefend.
		/// </summary>
		public void botKill(Player bot, Player playerKilled){
			print ("GameManager: botKill: " + bot.name + ":" + playerKilled.name);

			if(Game.playMode == PlayMode.Defend){
				GameManagerDefend.s.botKill (bot, playerKilled);
			}
		}
		/// <summary>
		/// Starts the popup drawn in OnGUI for 3.5 seconds; any type other than "Kill" is shown
		/// before the amount.
		/// </summary>
		public void informXPEarned(int xp, string informType){
			cInformXP = 3.5f;

			curInformXP = xp;

			curInformType = informType;
		}

		/// <summary>
		/// Base version gives no rank points; saveClientXP adds this value in Race mode.
		/// </summary>
		public virtual int getMyRankPointsEarned(int rankWon){
			return 0;
		}
		/// <summary>
		/// Reads the final properties of the remote players, sorts all players by XP earned with
		/// the highest first, and stores one string table per player for showResults. Winners' XP
		/// is doubled and then scaled. Example: 40 earned by a winner becomes 80, and with xpCoef
		/// 1.5 it becomes 120, stored as "+120".
		/// </summary>
		public virtual void sortThePlayerList(){
			
			readAllPlayerBattleProps ();
			sortedPlayerList = g.getAllPlayers ().ToArray();		
			winningTeam = g.winningTeam;

			Array.Sort (sortedPlayerList, new PlayerCompare ());	

			sortedPlayerListResults = new Hashtable[sortedPlayerList.Length];

			int p = 0;
			foreach (Player player in sortedPlayerList) {

				if (sortedPlayerListResults [p] == null) {
					string name = player.nickname;
					int curXP = player.curXP;
					int xpEarned = player.getXPearned ();
					if (player.teamName == g.winningTeam) {
						xpEarned *= 2;
					}

					int xpEarnedScaled = Mathf.FloorToInt (xpEarned * Game.xpCoef);

					string flagsWon = ""+player.flagsWon;
					string killsWon = ""+player.killsWon;
					string goalsWon = ""+player.goalsWon;
					string xpEarned_txt = "+" + xpEarnedScaled;

					string totalXP = ""+curXP;
					string levelTxt = ""+Game.calcLevel(curXP);

					sortedPlayerListResults [p] = new Hashtable ();
					sortedPlayerListResults[p]["name"] = name;
					sortedPlayerListResults[p]["flags"] = flagsWon;
					sortedPlayerListResults[p]["kills"] = killsWon;
					sortedPlayerListResults[p]["goals"] = goalsWon;
					sortedPlayerListResults[p]["xp"] = xpEarned_txt;
					sortedPlayerListResults[p]["total"] = totalXP;
					sortedPlayerListResults[p]["level"] = levelTxt;
					sortedPlayerListResults[p]["teamName"] = player.teamName;
					sortedPlayerListResults[p]["isClient"] = (player && player.isClient);

				}
				p++;

			}
		}

		/// <summary>
		/// Works out and saves the client's XP at most once per round; savedClientXP blocks repeat
		/// calls until resetMyBattleProps clears it. Members of the winning team get their earned
		/// XP added again as a bonus on top of curXP before startSavePlayerData runs.
		/// </summary>
		public void saveClientXP(){
			print ("saveClientXP: " + g.client);

			if (g.client == null) {
				print ("WARNING: g.player was never created, probably because room was NULL (empty or full)");
				return;
			}

			if (g.client.savedClientXP) {		
				print ("ERROR:  saveClientXP must only be called once!  ABORT!!");
				return;
			}

			if (Game.playMode == PlayMode.Race) {
				print ("car.rankWon=" + car.player.rankWon);

				g.client.addXPearned (getMyRankPointsEarned (g.client.rankWon));

				print ("-- RACE MODE -->>> saveClientXP  client.xpEarned:" + g.client.getXPearned ());

			}

			int xpEarnedFromWinningTeam = 0;
		
			if (g.winningTeam.Length>0 && g.client.teamName == g.winningTeam) {
				xpEarnedFromWinningTeam = g.client.getXPearned ();
			}

			phpLogin.curXP = g.client.curXP + xpEarnedFromWinningTeam;
			g.client.savedClientXP = true;
			phpLogin.updateXPstats ();
			startSavePlayerData ();	
		}

		/// <summary>
		/// Runs at most once until OnLeftRoom clears leavingRoom. It saves XP, removes the client's
		/// entity, and asks the master to refresh the lobby lists, which happens only when this
		/// client is not the master. It then leaves the room, stops any stream bundle, and lets
		/// Reconnect load Splash after saving ends.
		/// </summary>
		public void LeaveRoom(){
			if (!enabled)
				return;

			if (leavingRoom)
				return;
				
			print ("gameManager.LeaveRoom()");

			leavingRoom = true;

			if (g.client != null) {
				saveClientXP ();
			}

			if (PhotonNetwork.room != null) {		
				if (g.client) {
					g.client.selfDestruct("Departed!");
				}
					
				if (!PhotonNetwork.isMasterClient) {
					this.photonView.RPC ("roomNicknames_updateForLobby", PhotonTargets.MasterClient, new object[0]);
				}

				PhotonNetwork.LeaveRoom ();
			}
			// Clears the Photon message targets so that no more Photon callbacks are sent to this
			// scene's objects.
			PhotonNetwork.SendMonoMessageTargets = null;
			print ("RESETING SendMonoMessageTargets to NULL");


			if (GameObject.Find ("StreamBundle"))
				GameObject.Find ("StreamBundle").GetComponent<StreamBundle> ().kill ();
			
			StartCoroutine (Reconnect ());
		}

		/// <summary>
		/// Loads Splash only after any XP save has finished.
		/// </summary>
		private IEnumerator Reconnect(){
			print ("savingData...");
			while (savingData)
				yield return null;




			print ("RELOADING SPLASH..");
			SceneManager.LoadScene ("Splash");
		}

		void OnDisconnectedFromPhoton(){
			print ("OnDisconnectedFromPhoton");
			LeaveRoom ();
			PhotonNetwork.SendMonoMessageTargets = null;
			print ("RESETING SendMonoMessageTargets to NULL");


		}
		/// <summary>
		/// Leaves any room still held after a failed connect; it does not go through LeaveRoom, so
		/// XP is not saved here.
		/// </summary>
		void OnFailedToConnectToPhoton(){
			if (PhotonNetwork.room != null) {			
				print ("LEAVING Room because we are disconnected!");

				PhotonNetwork.LeaveRoom ();
			}
		}
		/// <summary>
		/// myProps is created in startClient, so this relies on startClient having run. The whole
		/// table is sent again each time, not only the changed key.
		/// </summary>
		public void setMyCustomProp(string propName, string propValue){
			if (!enabled)
				return;
			
			if (Game.isSinglePlayer)
				return;


			myProps [propName] = propValue;
			PhotonNetwork.player.SetCustomProperties (myProps);

			print (PhotonNetwork.player + " - "+"setMyCustomProp: " + propName + " = " + propValue );
			print (PhotonNetwork.player.CustomProperties.ToStringFull());
		}

		/// <summary>
		/// Copies each remote player's network result properties into its Player before sorting;
		/// the local client's values are already local.
		/// </summary>
		public void readAllPlayerBattleProps(){
			foreach(Player pl in g.getAllPlayers()){
				if (!pl.isClient && pl.netPlayer) {
					pl.netPlayer.readBattleResultProps ();
				}
			}
		}

		public void resetAllPlayerBattleProps(){
			foreach(Player pl in g.getAllPlayers()){
				resetMyBattleProps (pl);
			}

		}

		/// <summary>
		/// Clears round scores on every player, but only the local client pushes zeroed properties
		/// to Photon and re-enables saveClientXP.
		/// </summary>
		private void resetMyBattleProps(Player player){
			player.resetXPearned ();
			player.killsWon = 0;
			player.flagsWon = 0;
			player.goalsWon = 0;

		
			if (player.isClient) {
				player.savedClientXP = false;		
				myProps ["xpEarned"] = "0";
				myProps ["killsWon"] = "0";
				if(GameData.s.settings.isSoccarGame)
					myProps ["goalsWon"] = "0";
				myProps ["flagsWon"] = "0";
				PhotonNetwork.player.SetCustomProperties (myProps);

				print ("*** resetMyProps ***");
			}


		}

		/// <summary>
		/// Each overload sends the room properties only when the value changed. The existing value
		/// must already have the matching type, or the cast fails.
		/// </summary>
		public void setMyRoomProp(string propName, string propValue){

			if ((string)PhotonNetwork.room.CustomProperties [propName] != propValue) {

				PhotonNetwork.room.CustomProperties [propName] = propValue;
				PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.CustomProperties);
			}
		}
		public void setMyRoomProp(string propName, int propValue){

			if ((int)PhotonNetwork.room.CustomProperties [propName] != propValue) {
				PhotonNetwork.room.CustomProperties [propName] = propValue;
				PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.CustomProperties);
			}
		}
		public void setMyRoomProp(string propName, float propValue){

			if ((float)PhotonNetwork.room.CustomProperties [propName] != propValue) {
				PhotonNetwork.room.CustomProperties [propName] = propValue;
				PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.CustomProperties);
			}
		}

		public void setMyRoomProp(string propName, double propValue){

			if ((double)PhotonNetwork.room.CustomProperties [propName] != propValue) {
				PhotonNetwork.room.CustomProperties [propName] = propValue;
				PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.CustomProperties);
			}
		}

		#region GUI
		/// <summary>
		/// While a room connection is pending, only a label is drawn, and only from 3 seconds
		/// before the timeout (17 s with the default 20). Otherwise the XP popup is drawn three
		/// times with offsets: a dark shadow, a red outline and green text on top.
		/// </summary>
		void OnGUI(){

			if (attemptingRoomConnection && PhotonNetwork.room==null) {			
				Rect lblAutoRec = new Rect (Screen.width * 0.5f-60, Screen.height*0.3f, 150, 50);				
					
				if (attemptingRoomConnectionSecs >= (attemptingRoomConnectionTimeout-3)) {
					GUI.Label (lblAutoRec, "Room is Unavailable!");
				}
				return;
			}

			if (cInformXP > 0) {
				GUI.skin = customSkin;
				cInformXP -= Time.deltaTime;

				string textToInform = "+" + curInformXP+"xp";
				if (curInformType != "Kill") {
					textToInform = curInformType + " " + textToInform;
				}

				GUIStyle gsty = GUI.skin.GetStyle ("huge");

				float x = 0;
				float y = Screen.height * 0.25f;

				Rect rec = new Rect (x+4, y+4, Screen.width, Screen.height);				
				gsty.normal.textColor = new Color (.1f, .15f, .1f);
				GUI.Label (rec, textToInform, gsty);

				Rect rec3 = new Rect (x-2, y-2, Screen.width, Screen.height);								
				gsty.normal.textColor = new Color (.5f, 0, 0);
				GUI.Label (rec3, textToInform, gsty);


				Rect rec2 = new Rect (x, y, Screen.width, Screen.height);				
				gsty.normal.textColor = new Color (.4f, 1, .4f);
				GUI.Label (rec2, textToInform, gsty);

			}
		}
		#endregion
		/// <summary>
		/// doShowResults starts the showResults coroutine, first forcing a blue win when
		/// dbResultsScreen is set.
		/// </summary>
		public void doShowResults(string resultsMsg){

			if (dbResultsScreen) {
				g.winningTeam = "blue";
				resultsMsg = "BLUE Won most Kills! (x2 XP)";
			}


			StartCoroutine (showResults (resultsMsg));
		}
		/// <summary>
		/// Builds one results row per entry of sortedPlayerListResults and does nothing before
		/// sortThePlayerList has run. Rows use the team colours and the local player's row pulses.
		/// Offline, it stops here and waits for the player. Online, it counts down
		/// waitBetweenRounds, clears the panel, and begins the next round.
		/// </summary>
		public IEnumerator showResults(string resultsMsg){
			
			if (sortedPlayerListResults == null)
				yield break;


			ResultsScreen.s.mainPanel.SetActive (true);

			if (string.Equals (g.winningTeam, "red")) {
				ResultsScreen.s.resultsMsgTxt.color = clr_brightRed;
			} else if (string.Equals (g.winningTeam, "blue")) {
				ResultsScreen.s.resultsMsgTxt.color = clr_brightBlue;
			} else {			
				ResultsScreen.s.resultsMsgTxt.color = Color.white;
			}

			ResultsScreen.s.resultsMsgTxt.text = resultsMsg;

			int p = 0;
			for (p = 0; p < sortedPlayerListResults.Length; p++) {
				string name = (string)sortedPlayerListResults [p] ["name"];
				string flags = (string)sortedPlayerListResults [p] ["flags"];
				string kills = (string)sortedPlayerListResults [p] ["kills"];
				string goals = (string)sortedPlayerListResults [p] ["goals"];
				string xp = (string)sortedPlayerListResults [p] ["xp"];
				// Shows total XP in thousands. Example: "12345" with xpCoef 1 gives 12.345, which
				// rounds to "12 k".
				string xpTotal = Mathf.RoundToInt (int.Parse(((string)sortedPlayerListResults [p] ["total"])) * 0.001f * Game.xpCoef) + " k";
				string level = (string)sortedPlayerListResults [p] ["level"];
				string teamName = (string)sortedPlayerListResults [p] ["teamName"];
				bool isClient = (bool)sortedPlayerListResults [p] ["isClient"];

				if (Game.arenaMode != ArenaMode.CaptureTheFlag)
					flags = "";
							

				Color curTeamColor = (teamName == "red") ? clr_brightRed2 : clr_brightBlue2;

				Sprite flagSpr = null;


				GameObject curPlayer = Instantiate (ResultsScreen.s.playerResultPrefab);

				if (flagSpr != null) {
					curPlayer.transform.Find ("Image_Flag").GetComponent<Image> ().sprite = flagSpr;
				}

				curPlayer.transform.Find ("Text_Rank").GetComponent<Text> ().text = (p + 1) + ".";
				curPlayer.transform.Find ("Text_Rank").GetComponent<Text> ().color = curTeamColor;

				curPlayer.transform.Find ("Text_Name").GetComponent<Text> ().text = name;
				curPlayer.transform.Find ("Text_Name").GetComponent<Text> ().color = curTeamColor;

				if (Game.arenaMode == ArenaMode.CaptureTheFlag) {
					curPlayer.transform.Find ("Text_Flags").GetComponent<Text> ().text = flags;
					curPlayer.transform.Find ("Text_Flags").GetComponent<Text> ().color = curTeamColor;
				}else if(GameData.s.settings.isSoccarGame){
					curPlayer.transform.Find ("Text_Goals").GetComponent<Text> ().text = goals;
					curPlayer.transform.Find ("Text_Goals").GetComponent<Text> ().color = curTeamColor;
				}

				curPlayer.transform.Find ("Text_Kills").GetComponent<Text> ().text = kills;
				curPlayer.transform.Find ("Text_Kills").GetComponent<Text> ().color = curTeamColor;

				// int.Parse accepts the leading plus in strings such as "+120".
				int xpWon = Mathf.FloorToInt (int.Parse (xp));
				curPlayer.transform.Find ("Text_XP").GetComponent<Text> ().text = xpWon.commas();
				curPlayer.transform.Find ("Text_XP").GetComponent<Text> ().color = curTeamColor;

				curPlayer.transform.Find ("Text_XPTotal").GetComponent<Text> ().text = xpTotal;
				curPlayer.transform.Find ("Text_XPTotal").GetComponent<Text> ().color = curTeamColor;

				curPlayer.transform.Find ("Text_Level").GetComponent<Text> ().text = level;
				curPlayer.transform.Find ("Text_Level").GetComponent<Text> ().color = curTeamColor;

				curPlayer.transform.SetParent (ResultsScreen.s.playerResultsParentTF, false);
				if(isClient)
					curPlayer.AddComponent<PulseImageColor> ();
			}

			if (Game.isSinglePlayer && !dbResultsScreen) {
				print ("SINGLEPLAYER: ignoring countdown, waiting for player continue");
				yield break;
			}

			// Counts down in whole seconds from the settings value, showing it once a second.
			float countdownToNextRound = GameData.s.settings.waitBetweenRounds;

			if (dbResultsScreen) {
				countdownToNextRound *= 10;
			}

			while (countdownToNextRound > 0) {			
				ResultsScreen.s.countdownTxt.text = "Next Round In: " + countdownToNextRound + " seconds...";			
				yield return new WaitForSeconds (1);
				countdownToNextRound--;
			}


			ResultsScreen.s.countdownTxt.text = "";
			if (g.winningBase) {
				g.winningBase.transform.Find ("Fireworks").GetComponent<FinishBox> ().reset ();
			}
			 

			mgExtensions.DestroyChildren (ResultsScreen.s.playerResultsParentTF);
			ResultsScreen.s.mainPanel.SetActive (false);

			if (!dbResultsScreen) {
				g.beginNextRound ();
			}
		}
		public virtual void finish(){}

		/// <summary>
		/// Orders players by XP earned, highest first. Example: X earned 30 and Y earned 50 gives
		/// 50 − 30 = 20, so X sorts after Y. Equal XP returns 0.
		/// </summary>
		public class PlayerCompare : Comparer<Player> {
			public override int Compare(Player playerX, Player playerY){
				int diff = playerY.getXPearned () - playerX.getXPearned ();
				if (diff == 0)
					return 0;
				return diff;
			}
		}
	}
}
