/*
 * Networks one player object over Photon. When the object is created, it reads the owner's custom
 * properties to set up the car number, team, stats, flag carrying, upgrades and avatar, and it
 * registers the object for Photon callbacks. At runtime, local actions such as grabbing flags,
 * scoring goals, touching the ball, firing, throwing, finishing a race or entering a car are sent
 * as RPCs. Receiving peers update the shared `Game` state (`g`), the room properties
 * (`flagOwner_<team>`, `curGameState`) and the static `Game.rankCount`. State updates go through
 * `OnPhotonSerializeView` into the `correct*` fields. `updateNetPlayer` applies velocities and
 * inputs as soon as an update arrives, and `FixedUpdate` eases a remote player's position and
 * rotation toward the last received values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Debug = UnityEngine.Debug;

namespace Zalritor
{
	public class mgNetPlayer:Photon.MonoBehaviour
	{
		private Player player;						// gets assigned in Awake
		private Game g;

		/// <summary>
		/// Static, so one counter would be shared by every instance.
		/// </summary>
		private static int soloFlagCaptures;
		/// <summary>
		/// `Time.time` of the last accepted `RPCflagWon`. The value 0 means none has arrived yet,
		/// and that exempts the first message from the 4-second throttle.
		/// </summary>
		private float timeOfLastRPCflagWon;
		/// <summary>
		/// Photon send timestamp of the newest accepted `RPCTouchBall`. A message stamped earlier
		/// is dropped, so a late packet cannot rewind the ball.
		/// </summary>
		private double prevTouchBallTime;
		/// <summary>
		/// Kept separate from `prevTouchBallTime`, so master corrections and peer touches are each
		/// ordered only against their own kind.
		/// </summary>
		private double prevMasterTouchTime;

		/// <summary>
		/// Last received driving controls of a remote car. `OnPhotonSerializeView` writes them and
		/// `updateNetPlayer` copies them onto the car.
		/// </summary>
		private float correctThrottle;
		private float correctEngineThrottle;
		private float correctSteer;
		private bool correctTurboActive;
		/// <summary>
		/// Last received on-foot inputs of a remote soldier, applied to its character only while
		/// its rigidbody is not kinematic.
		/// </summary>
		private float correctInputVertical;
		private float correctInputSideways;
		private bool correctInputIsSprinting;
		private bool correctInputIsJumping;
		private bool correctInputIsCrouching;

		private Vector3 correctPlayerPos = Vector3.zero;			// Used to smoothly interpolate to this position
		private Vector3 prevCorrectPlayerPos = Vector3.zero;	//To compute vel
		
		private Quaternion correctPlayerRot = Quaternion.identity;	// Used to smoothly interpolate to this orientation
		
		/// <summary>
		/// Copied straight onto the remote rigidbody on each update, so physics carries the body
		/// forward between the sparse network samples.
		/// </summary>
		private Vector3 correctPlayerVel = Vector3.zero;		//rb.velocity
		private Vector3 correctPlayerAngularVel = Vector3.zero;	//rb.angularVelocity
		private Quaternion prevCorrectPlayerRot = Quaternion.identity;	//To compute angularVel	
		
		/// <summary>
		/// Received aim point. `updateNetPlayer` writes it to the remote gun on every update, so
		/// remote shots and grenades point where the owner aims.
		/// </summary>
		[HideInInspector] public Vector3 correctAimPos = Vector3.zero;				// PLAYER PARAMS
		
		
		//===============================================================
		public bool currentlyNetworked { get {return PhotonNetwork.room != null || !Game.isSinglePlayer || !Game.netOff || (PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount > 1);} }
		//===============================================================

		private void Awake()
		{
			// Caches the `Game` singleton. Nearly every method below reads the match state through
			// `g`.
			g = Game.s;

			// These rates are global to `PhotonNetwork`, so every instance sets the same values.
			// At 5 per second a remote sample arrives about every 200 ms, and `FixedUpdate` fills
			// the gap by easing.
			PhotonNetwork.sendRate = 5;				  // # of times/sec data is sent over the network
			PhotonNetwork.sendRateOnSerialize = 5;   // # of times/sec update messages are sent

			player = GetComponent<Player>();
		}

		/// <summary>
		/// Photon calls this when the networked object is created on this peer, for both the local
		/// and remote copies. The order matters: `player.init` must run before any property reads,
		/// and the method bails to the Splash scene before registering when no game manager exists.
		/// </summary>
		private void OnPhotonInstantiate(PhotonMessageInfo info)
		{
			print ("OnPhotonInstantiate:"+info.ToString());
			print ("info.sender.ID="+info.sender.ID);
			print ("photonView.owner.ID="+photonView.owner.ID);


			print ("chosenCarNum="+(string)photonView.owner.CustomProperties["chosenCarNum"]);

			// All owner properties are stored as strings. `int.Parse` throws if `chosenCarNum` is
			// absent, so the owner must set it before instantiating.
			int chosenCarNum = int.Parse((string)photonView.owner.CustomProperties["chosenCarNum"]);
			bool isBot = false;

			PhotonView iview = Extensions.GetPhotonView(gameObject);
			
			// At least two instantiation entries override the property: element 1, for example a
			// boxed 3, becomes the car number. The cast throws if that entry is not an `int`.
			if (iview.instantiationData != null && iview.instantiationData.Length>=2)
			{
				chosenCarNum = (int)iview.instantiationData[1];
			}
			
			// Only remote arrivals are reported to the bot manager. The local player's own
			// instantiation does not count as someone joining.
			if(BotManager.s && BotManager.s.isActive && !photonView.isMine)
			{
				BotManager.s.otherPlayerJoinedRoom();
			}

			// `isBot` is always false on this path.
			player.init(photonView.isMine, photonView.viewID, photonView.owner.ID, chosenCarNum, isBot);

			
			// Without a game manager the player cannot be set up. The method leaves the room,
			// returns to Splash and skips all later steps, so the object is never registered for
			// callbacks.
			if(g.gameManager==null)
			{
				print ("WARNING: g.gameManager==null .. trying PhotonNetwork.LeaveRoom() and LoadLevel(Splash) ");
				if(PhotonNetwork.room!=null)PhotonNetwork.LeaveRoom();
				
				if(Application.loadedLevelName != "Splash")SceneManager.LoadScene( "Splash" );
				return;
			}
//===========================================

			if(PhotonNetwork.SendMonoMessageTargets==null)
			{
				// Created lazily. `HashSet.Add` ignores a second add of the same object.
				PhotonNetwork.SendMonoMessageTargets = new HashSet<GameObject>();
			}

			print("SendMonoMessageTargets ADD: "+gameObject+"COUNT="+PhotonNetwork.SendMonoMessageTargets.Count);
			// Objects in this set receive Photon's mono-message callbacks, such as
			// `OnPhotonPlayerDisconnected` and `OnPhotonInstantiate`.
			PhotonNetwork.SendMonoMessageTargets.Add(gameObject);

//=============================================		

			readInitPlayerProps();


			// In Arena play, a remote player gets its team, its enemy flag relative to the local
			// client, and its car seat. A `car.netcar.drivingCarID` of "7" parses to 7 and
			// registers this view as the driver of car 7. The value 0 means the player is on foot.
			if(Game.playMode==PlayMode.Arena && !photonView.isMine)
			{
				string tName = player.teamName;
				print ("assignTeam teamName="+tName);
				player.assignTeam(tName);
				if(g.hasClient)player.assignIsEnemy();
				if(photonView.owner.CustomProperties["car.netcar.drivingCarID"]!=null)
				{
					player.drivingCar.netcar.drivingCarID = int.Parse((string)photonView.owner.CustomProperties["car.netcar.drivingCarID"]);
					if(player.drivingCar.netcar.drivingCarID>0)
					{
						CarManager.s.insertPlayer(player.drivingCar.netcar.drivingCarID, photonView.viewID);
					}
				}

			}

//=============================================		

//==============
			if(!player.isClient)
			{
				// Only remote players join `g`'s list of other players. The local client is
				// tracked separately as `g.client`.
				print ("OnPhotonInstantiate() > addOtherPlayer: "+player.nickname+":"+player.actorID);
				g.addOtherPlayer(player);
			}
//==============


			gameObject.name += photonView.viewID;

			//As i enter room, i could be the second player in a CAPTURE game and be grabbing the flag as i spawn in!
//============================
			string roomFlagOwnerEnemy = (string)PhotonNetwork.room.CustomProperties["flagOwner_"+player.enemyTeamName];

			// The room property holds the carrier's `photonID` as a string, and an empty string
			// means nobody carries the flag. If the enemy flag's owner reads "1001" and this
			// player's `photonID` is 1001, the flag is reattached on arrival.
			if(roomFlagOwnerEnemy!=null && roomFlagOwnerEnemy.Length > 0 && roomFlagOwnerEnemy == ""+player.photonID)
			{
				Flag flag = g.getFlagNamed(player.enemyTeamName);

				flag.attachTo(player.curEntity);
				player.curEntity.flagAttached = flag;
				print ("As i enter room, i see the enemy flag attached to :"+player.nickname);
			}
//=============================
			if(Game.upgradesEnabled)
			{
				if(photonView.owner.CustomProperties["upgrades"]!=null)
				{
					// Upgrades travel as one string property, which `phpLogin.getUpgradesList`
					// turns into a list.
					player.curEntity.assignUpgrades( phpLogin.getUpgradesList((string)photonView.owner.CustomProperties["upgrades"]) );
				}
			}

//========= Avatar:
			MTAvatar avatar = player.curEntity.GetComponentInChildren<MTAvatar>();

			// The local player uses its own saved avatar, a remote player uses its published
			// `avatarConfig`, and a random avatar fills in when that property is missing.
			if(avatar)
			{
				if(photonView.isMine)
				{
					avatar.avatarConfig = avatar.getLocalAvatarConfig();
				}else if(photonView.owner.CustomProperties["avatarConfig"]!=null)
				{
					avatar.avatarConfig = (string)photonView.owner.CustomProperties["avatarConfig"];
				}
				else
				{
					avatar.avatarConfig = MTAvatar.getRndAvatarConfig();
				}
			}
//=========

			if(PhotonNetwork.isMasterClient)g.gameManager.roomNicknames_updateForLobby();

		}

		/// <summary>
		/// Reads the owner's published profile. Nickname and team are read for every player. Level,
		/// kills, flags, goals and earned XP are parsed only for remote players, because the local
		/// player takes its level from `phpLogin.curXP`. Each parsed property must be present or
		/// `int.Parse` throws.
		/// </summary>
		private void readInitPlayerProps(){

			player.nickname = (string)photonView.owner.CustomProperties["nickname"];

			print (player +"read nickname: "+player.nickname);

			player.teamName = (string)photonView.owner.CustomProperties["teamName"];

		
		//this is the OWNER:
		
			if(!player.isClient)
			{
				// Holds the XP total used for the level. Despite its name, it is read from `xp`
				// when present and from `honorPoints` otherwise.
				int playerHP=0;
				
				if(photonView.owner.CustomProperties["xp"]!=null)
				{
					playerHP = int.Parse((string)photonView.owner.CustomProperties["xp"]);
				}else{
					playerHP = int.Parse((string)photonView.owner.CustomProperties["honorPoints"]);
				}
				
				player.assignLevel( playerHP );
				player.killsWon = int.Parse((string)photonView.owner.CustomProperties["killsWon"]);
				// `goalsWon` is read only in soccar games, so owners need to publish it only
				// there.
				if(GameData.s.settings.isSoccarGame)
				{
					player.goalsWon = int.Parse((string)photonView.owner.CustomProperties["goalsWon"]);
				}
				player.flagsWon = int.Parse((string)photonView.owner.CustomProperties["flagsWon"]);
				
				//earned props should always be sent:
				player.addXPearned( int.Parse((string)photonView.owner.CustomProperties["xpEarned"])  );

			}else{
				
				// The local player's level comes from the login data rather than from the room
				// properties.
				player.assignLevel(phpLogin.curXP);
			}

		}

		
		/// <summary>
		/// Runs on every peer when someone leaves. If the leaver carried a flag, the flag owner is
		/// cleared first. Then the object is unregistered, the entity is killed so that kill XP can
		/// be computed, the player is removed, and the car and entity are cleaned up.
		/// </summary>
		private void OnPhotonPlayerDisconnected(PhotonPlayer _photonPlayer)
		{
			// Returns null for an actor with no tracked player, and then only the bot check below
			// runs.
			Player removedPlayer = g.getPlayerWithActorID(_photonPlayer.ID);
			
			if(removedPlayer != null)
			{
				if(removedPlayer.curEntity.flagAttached)
				{
					print (	"EXITING player was carrying flag, so we must now cleanup the flag for him!");
					// Clears the leaver's enemy-flag owner property, so later arrivals do not
					// reattach the flag to a destroyed entity.
					updateRoomPropFlagOwner(removedPlayer.enemyTeamName, null);
				}
				
				PhotonNetwork.SendMonoMessageTargets.Remove(removedPlayer.gameObject);
				
				print("REMOVED: SendMonoMessageTargets: "+removedPlayer.gameObject+"COUNT="+PhotonNetwork.SendMonoMessageTargets.Count);
				
				//kill the car to trigger anyone in the cabin out of the cabin:
				removedPlayer.curEntity.addHealth(-100, PlayerEntity.InjuryCause.Suicide);
				
				//So the killer can extract xp properly, we remove the player AFTER we kill him!
				g.removeOtherPlayer(removedPlayer);
				
				// A car the player can leave is kept by ejecting the player. Otherwise the car
				// object is destroyed with them.
				if(removedPlayer.drivingCar != null)
				{
					if(removedPlayer.canExitCar)
					{
						removedPlayer.drivingCar.ejectPlayer();
					}else{
						Destroy(removedPlayer.drivingCar.gameObject);
					}
				}
				
				Destroy(removedPlayer.curEntity.gameObject);
				
				
				if(PhotonNetwork.isMasterClient)g.gameManager.roomNicknames_updateForLobby();
			}
			
			// When the local client is the only human left, the bot manager is told that all
			// players have left.
			if(BotManager.s && g.hasClient)
			{
				if(g.otherPlayers.Count==0)
				{
					BotManager.s.allPlayersLeftRoom();
				}
			}
		}

		/// <summary>
		/// Only the master client writes `curGameState`. `FlagCaptured` and `GoalWon` are filtered
		/// out, so the room property keeps its previous state through those moments.
		/// </summary>
		public void updateGameStateRoomProp(GameState newGameState){
			if(PhotonNetwork.isMasterClient)
			{
				if(newGameState == GameState.FlagCaptured || newGameState == GameState.GoalWon)
				{
					//Do not allow FlagCaptured,GoalWon
				}else{
					g.gameManager.setMyRoomProp("curGameState", (int)newGameState);
				}
			}
		}
		
		/// <summary>
		/// Re-reads the owner's level and earned XP after a battle, with the same fallback from
		/// `xp` to `honorPoints`. It calls `assignXPearned` where `readInitPlayerProps` calls
		/// `addXPearned`.
		/// </summary>
		public void readBattleResultProps(){
			
			int playerHP=0;
			
			
			if(photonView.owner.CustomProperties["xp"]!=null)
			{
				playerHP = int.Parse((string)photonView.owner.CustomProperties["xp"]);
			}else{
				playerHP = int.Parse((string)photonView.owner.CustomProperties["honorPoints"]);
			}
			
			player.assignLevel(playerHP);
			player.assignXPearned( int.Parse( (string)photonView.owner.CustomProperties["xpEarned"] ) );
		}

		/// <summary>
		/// Writes `flagOwner_&lt;flagName&gt;` as the grabber's `photonID` string, or as an empty
		/// string when `grabPlayer` is null. It then pushes the whole room table, so peers that
		/// join later can see who holds each flag.
		/// </summary>
		public void updateRoomPropFlagOwner(string flagName, Player grabPlayer){
			print (flagName+" updateFlagOwner: "+grabPlayer);
			if(grabPlayer){
				print ("grabPlayer: "+grabPlayer.nickname+":"+grabPlayer.photonID);
				PhotonNetwork.room.CustomProperties["flagOwner_"+flagName] = ""+grabPlayer.photonID;
			}else{
				PhotonNetwork.room.CustomProperties["flagOwner_"+flagName] = "";
			}
			PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);
		}

		public void flagGrab(){

			// A grab outside Battle is ignored entirely. No message, room property or RPC is sent.
			if(g.gameState != GameState.Battle)
			{
				print ("OOPS! flagGrab() called but we are not in Battle mode yet!");
				return;
			}

			string msg = g.client.nickname + " grabbed "+ g.client.enemyTeamName+" flag!";
			g.inform(msg, 1);
			
			// In multiplayer, the room property is set before the RPC, so a player joining in
			// between still sees the carrier in `OnPhotonInstantiate`.
			if(!Game.isSinglePlayer)
			{
				print("(localPlayer) flagGrab: updateRoomPropFlagOwner!");
				updateRoomPropFlagOwner(g.client.enemyTeamName, g.client);
				print ("flagGrab() inform others I grabbed flag.. g.player.photonID="+g.client.photonID);
				photonView.RPC("RPCflagGrab", PhotonTargets.Others, g.client.photonID, msg);
			}
		}
		
		float timeOfLastFlagWon = 0;
		/// <summary>
		/// Called on the capturing client. It throttles repeats within 4 seconds, tells others
		/// through `RPCflagWon`, updates local team scores, publishes `flagsWon` and awards the
		/// capture XP.
		/// </summary>
		public void flagWon(){
			if(g.gameState == GameState.Results)return;
			
			if(Time.time - timeOfLastFlagWon < 4){
				print ("!!!!!!!!!!!!!!   CHEATER   !!!!!!!!!!!!!!!!!!!");
				return;
			}
			
			timeOfLastFlagWon = Time.time;
			
			string msg = g.client.nickname + " captured the flag! +1 "+ g.client.teamName +" Team!";
			
			// The RPC goes to Others only. The capturer applies its own result below, and
			// `RPCflagWon` on other peers then skips a winner who is the local client.
			photonView.RPC("RPCflagWon", PhotonTargets.Others, g.client.photonID, msg);
			
			g.inform(msg, 5);
			g.winningTeam = g.client.teamName;
			g.flagCaptured(g.client.curEntity);

			// Only the team names "red" and "blue" are counted. Any other value changes neither
			// counter.
			if(g.winningTeam == "red")
			{
				g.teamRedFlags++;
			}else if(g.winningTeam == "blue"){
				g.teamBlueFlags++;
			}
			g.updateTeamStats();
		
			g.gameManager.setMyCustomProp("flagsWon", ""+g.client.flagsWon);
			
			int teamEnemyCount = g.getTeamEnemies(g.client).Length;
			if(BotManager.s && BotManager.s.bots.Count > 0)
			{
				print ("numEnemies="+teamEnemyCount);
				// With bots present, the enemy count used for the bonus is clamped to at most half
				// the bots (rounded down) and at least 1. For example, 5 enemies with 4 bots
				// becomes 2.
				teamEnemyCount = Mathf.Clamp(teamEnemyCount, 1, Mathf.FloorToInt(BotManager.s.bots.Count / 2f));
				print ("BOT Adjusted numEnemies="+teamEnemyCount);
			}
			
			// The bonus is floor(`flagWinBonusCoef` × (enemies + 1)), scaled by the distance
			// factor and then by `earnXPcoef`, rounding at each step. With a coefficient of 10 and
			// 2 enemies that gives 30, then 45 if the distance product is 1.5, then 90 if
			// `earnXPcoef` is 2.
			int flagWinBonus = Mathf.FloorToInt(Game.flagWinBonusCoef * (teamEnemyCount + 1));
			flagWinBonus = Mathf.RoundToInt(flagWinBonus * Game.distBetweenBasesFlagWinBonusCoef * g.distBetweenBases);
			flagWinBonus = Mathf.RoundToInt(flagWinBonus * GameData.s.settings.earnXPcoef);
			
			g.client.addXPearned(flagWinBonus);
			
			// The HUD shows the bonus times `xpCoef`, floored, while `addXPearned` receives the
			// unscaled value.
			g.gameManager.informXPEarned(Mathf.FloorToInt(flagWinBonus * Game.xpCoef), "Flag");
			
			// Resets the damage counter that `RPCflagWon` uses on teammates' peers to pay capture
			// assists.
			g.client.damageICausedSinceCapture = 0;
		}
		
		
		//=================================================================================
		//RPCflagGrab
		//=================================================================================
		[PunRPC] private void RPCflagGrab(int carPhotonID, string msg){
		
			// The message is shown only during Battle. `object.Equals` on two boxed enums compares
			// their values.
			if(object.Equals(g.gameState, GameState.Battle))g.inform(msg, 1);
			
			Player grabPlayer = g.getPlayerWithPhotonID(carPhotonID);
			
			print ("another player informs me: RPCflagGrab>grabPlayer="+grabPlayer+"  ID="+carPhotonID);
			
			// The flag is found by object name `flag-<enemyTeam>`, so a flag object with exactly
			// that name must exist.
			if(grabPlayer)
			{
				Flag flag = GameObject.Find("flag-"+grabPlayer.enemyTeamName).GetComponent<Flag>();
				
				// If this component's player held the same flag locally, it drops the flag first,
				// so only the grabber ends up carrying it.
				if(player.curEntity.flagAttached == flag)
				{
					print ("OOPS! I thought I had this flag! "+player.curEntity.flagAttached.name+" == "+flag.name);
					player.curEntity.flagAttached.drop();
				}
				
				flag.attachTo(grabPlayer.curEntity);
				grabPlayer.curEntity.flagAttached = flag;

			}else{
				Debug.LogError("OOPS! flag grabber photonID is missing!");
			}
		}

		/// <summary>
		/// Applies another peer's capture: it throttles repeats within 4 seconds, ignores a capture
		/// by the local client, updates the winner and team counters, and pays the local client an
		/// assist when they share the winning team.
		/// </summary>
		[PunRPC] private void RPCflagWon(int winningCarPhotonID, string msg){
			
			if(timeOfLastRPCflagWon!=0)
			{
				if(Time.time - timeOfLastRPCflagWon < 4){
					print ("This might be a CHEATER! (IGNORING)");
					return;
				}
			}
			timeOfLastRPCflagWon = Time.time;
			PlayerEntity winnerEnt = g.getPlayerWithPhotonID(winningCarPhotonID).curEntity;
			
			
			// The capturer already applied everything in `flagWon`, so this avoids counting the
			// same capture twice.
			if(g.hasClient && winnerEnt.player.isClient)
			{
				print ("WARNING: receiving RPCflagWon, but i am the winner!  ABORTing");
				return;
			}
			
			
			g.inform(msg, 5);
			g.winningTeam = winnerEnt.player.teamName;
			g.flagCaptured(winnerEnt);
			
			if(g.hasClient && g.winningTeam==g.client.teamName)
			{
				
				// Assist XP is twice the damage dealt since the last capture, capped at half the
				// raw capture bonus without `earnXPcoef`, and paid only when it reaches 10. With
				// 30 damage this gives 60. With a coefficient of 10, 3 enemies and a distance
				// factor of 1, the cap is floor(10 × 4 × 0.5) = 20, so 20 is paid.
				int captureAssistXP = Mathf.FloorToInt(g.client.damageICausedSinceCapture * 2);

				print ("--->g.player.damageICausedSinceCapture="+g.client.damageICausedSinceCapture);
				print ("--->xpShareFlagBonus>>>captureAssistXP="+captureAssistXP);

				int capBonus = Mathf.FloorToInt(Game.flagWinBonusCoef * (g.getTeamEnemies(g.client).Length + 1) * 0.5f);	
				capBonus = Mathf.RoundToInt(capBonus * Game.distBetweenBasesFlagWinBonusCoef * g.distBetweenBases);

				if(captureAssistXP > capBonus)
				{
					print ("--->captureAssistXP is bigger than half the winner's earning.  Clamping to:"+capBonus);
					captureAssistXP = capBonus;
				}
				if(captureAssistXP >= 10){

					g.client.addXPearned(captureAssistXP);
					g.gameManager.informXPEarned(Mathf.FloorToInt(captureAssistXP * Game.xpCoef), "Flag");
				}
			}
			
			// Every peer with a local client resets the counter at each capture, winners and
			// losers alike.
			if(g.hasClient)g.client.damageICausedSinceCapture=0;
			
			if(g.winningTeam == "red")
			{
				g.teamRedFlags++;
			}else if(g.winningTeam == "blue"){
				g.teamBlueFlags++;
			}
			g.updateTeamStats();
		}

		
		/// <summary>
		/// Runs on the peer that arbitrates finishing times. If a reported time is more than 3 s
		/// below its own clock, it is raised to that clock. The result must also fall strictly
		/// below `prevRankTime`, or it is forced to `prevRankTime` − 0.1. For example, clock 60 and
		/// report 55 gives 60, and with a `prevRankTime` of 58 this becomes 57.9.
		/// </summary>
		[PunRPC] private void RPCrankWon(int rankWonCarPhotonID, double elapsedTime){
			print ("MasterClient=> RPCrankWon: "+rankWonCarPhotonID+" ... elapsedTime:"+elapsedTime);
			
			if(elapsedTime < g.elapsedTime){ //Happens if a player has a high ping
				print ("WARNING! cheater? MasterClient=> RPCrankWon: time discrepancy="+(g.elapsedTime - elapsedTime));
				
				if(g.elapsedTime - elapsedTime > 3){ //only if significant cheating is detected
					elapsedTime = g.elapsedTime;
				}
			}
			
			if(g.gameManager.prevRankTime <= elapsedTime){
				print ("RPCrankWon=> WARNING: prevRankTime<elapsedTime for this player! (ADJUSTING) "+rankWonCarPhotonID);
				
				elapsedTime = g.gameManager.prevRankTime - 0.1;
			}

			// The rank is taken from this peer's counter and sent to All, so every peer, including
			// this one, runs `RPCrankWonInform` with the same rank.
			Game.rankCount++;
			
			photonView.RPC("RPCrankWonInform", PhotonTargets.All, rankWonCarPhotonID, Game.rankCount, elapsedTime);

			print ("XXXX CALL:RPCrankWonInform: "+ rankWonCarPhotonID+":  Game.rankCount="+Game.rankCount+":"+elapsedTime);
		}
	
		/// <summary>
		/// Applies an arbitrated finish on every peer. The counter only ever rises to the announced
		/// rank, so peers that missed earlier ranks catch up.
		/// </summary>
		[PunRPC] private void RPCrankWonInform(int rankWonCarPhotonID, int rankNum, double elapsedTime){
			
			print ("XXXX RPCrankWonInform:"+rankWonCarPhotonID+":"+rankNum+":"+elapsedTime);
			
			if(rankNum > Game.rankCount)
			{
				Game.rankCount = rankNum;
				
				print ("Synced Game.rankCount="+Game.rankCount);
			}
			
			mgCar rankPlayerCar = g.getPlayerWithPhotonID(rankWonCarPhotonID).drivingCar;
			
			rankPlayerCar.rankWon = rankPlayerCar.player.rankWon = rankNum;
			rankPlayerCar.rankWonElapsedTime = elapsedTime;
			
			print ("---RPCrankWonInform-----------");
			print ("rankWonCarPhotonID:"+rankWonCarPhotonID);
			print ("rankWon:"+rankPlayerCar.rankWon);
			print ("rankWonElapsedTime:"+rankPlayerCar.rankWonElapsedTime);
			
			// The finisher publishes its rank and time and saves its XP while still active.
			// Everyone else sees an announcement.
			if(g.hasClient && rankPlayerCar.player.isClient)
			{
				g.gameManager.setMyCustomProp("rankWonElapsedTime", ""+elapsedTime);
				g.gameManager.setMyCustomProp("rankWon", ""+rankNum);
				
				//this has to be done before removal!!! Player has to be active:
				g.gameManager.saveClientXP();

				print ("-- ADDED HONOR POINTS --");
				print ("TODO: update the player's clock display to the now adjusted, authoritated elapsed time");
			}else{
				string rankNumStr="";
				// Picks an ordinal suffix: 1 gives "1st", 2 gives "2nd", 3 gives "3rd", and any
				// other value gives "th", so 4 gives "4th".
				switch(rankNum){
				case 1:
					rankNumStr = 1+"st";
					break;
				case 2:
					rankNumStr = 2+"nd";
					break;
				case 3:
					rankNumStr = 3+"rd";
					break;
				default:
					rankNumStr = rankNum+"th";
					break;
				}
				
				string rankMsg = rankPlayerCar.player.nickname + " finished "+rankNumStr+" place!";
				
				g.inform(rankMsg, 4);
			}
			
			g.gameManager.sortThePlayerList();

		}

		/// <summary>
		/// The cast throws unless the current game manager is a `GameManagerRace`.
		/// </summary>
		[PunRPC] private void RPCstartRace(){
		
			print ("RPCstartRace()");
			
			((GameManagerRace)g.gameManager).StartRace();

		}
		
		public void changeGun(int gunID){
			
			// Skipped when not networked. Only other peers receive the gun change.
			if(currentlyNetworked)
			{
				photonView.RPC("RPCchangeGun", PhotonTargets.Others, gunID);
			}
		}
		//RPCchangeGun
		[PunRPC] private void RPCchangeGun(int gunID){
			print ("Recieved RPCchangeGun: "+gunID);
			// Applies the sender's gun choice to this remote soldier's inventory.
			player.soldier.gunventory.changeGun(gunID);
		}
		
		//////////////////////////////////////////////////////////////////////////
		
		public void clientShowThrowGrenade(){
			
			// Sends the local aim point with the throw, so remote copies throw toward it.
			if(currentlyNetworked)
			{
				photonView.RPC("RPCshowThrowGrenade", PhotonTargets.Others, g.client.photonID, g.client.curEntity.gun.aimPos);
			}
			
		}
		

		/// <summary>
		/// Sets the aim before throwing, because the grenade controller throws toward `gun.aimPos`.
		/// </summary>
		[PunRPC] private void RPCshowThrowGrenade(int playerThrowing_photonID, Vector3 _aimPos){
			
			
			Player plyr = g.getPlayerWithPhotonID(playerThrowing_photonID);
			
			plyr.curEntity.gun.aimPos = _aimPos;
			
			plyr.curEntity.gun.curGunController.throwGrenade();
		}	
		
		public void showFireAim(Vector3 _aimPos, Vector3 dir){
			
			if(currentlyNetworked)
			{
				//local player doesn't get this call:
				photonView.RPC("RPCshowFireAim", PhotonTargets.Others, g.client.photonID, _aimPos, dir);
				
			}
		}
		
		/// <summary>
		/// The two-argument form forwards with no direction.
		/// </summary>
		[PunRPC] private void RPCshowFireAim(int playerFiring_photonID, Vector3 _aimPos){
			RPCshowFireAim(playerFiring_photonID, _aimPos, null);
		}
		
		/// <summary>
		/// Decides whether to draw a remote shot, thinning out distant and poorly aimed shots. The
		/// distance is measured from the shooter to the camera, doubled for teammates, and shots at
		/// 6000 or more are never shown. Outside soccar, shots at distances over 250 must wait a
		/// minimum interval since the last shown shot: camDist × 0.0006 s when aimed away (dot &lt;
		/// 0.1), × 0.0004 when the dot is below 0.3, and × 0.0002 otherwise. At 1000 these waits
		/// are 0.6, 0.4 and 0.2 s.
		/// </summary>
		[PunRPC] private void RPCshowFireAim(int playerFiring_photonID, Vector3 _aimPos, Vector3? dir){
			
			bool debugging = false;
			
			
			Player plyr = g.getPlayerWithPhotonID(playerFiring_photonID);
			
			if(plyr == null)return;													//NEEDED FOR DRIVE-BY
			
			PlayerEntity playerEnt = plyr.curEntity;
			
			float camDist = playerEnt.distToCam;
			
			// Stays 0 when there is no local client, so the throttle then treats every shot as
			// aimed away.
			float aimDot = 0.0f;
			
			
			if(g.hasClient)
			{
				if(debugging)db.lineFollow(1, playerEnt.tf.position, playerEnt.gun.aimPos, 0.1f);
				
				Vector3 aimDir1 = (playerEnt.gun.aimPos - playerEnt.tf.position).normalized;
				
				Vector3 aimDir2 = (g.client.tf.position - playerEnt.tf.position).normalized;
				aimDot = Vector3.Dot(aimDir1, aimDir2);
				
				if(debugging)print ("angle="+aimDot);
				
				if(playerEnt.player.teamName == g.client.teamName)
				{
					// Doubling the distance makes teammates' shots get thinned as if they were
					// twice as far away.
					camDist *= 2;
				}
			}
			
			
			if(camDist < 6000)
			{
				if(!GameData.s.settings.isSoccarGame)
				{
					if(camDist>250)
					{
						if(aimDot < 0.1f && Time.time - playerEnt.gun.timeOfLastShowFire < camDist*0.0006f)
						{
							return;
						}
						
						if(aimDot < 0.3f)
						{
							if(debugging)print("BAD AIM!");
							
							if(Time.time - playerEnt.gun.timeOfLastShowFire < camDist*0.0004f)
							{
								return;
							}
						}else{
							if(debugging)print("GOOD AIM!");
							
							if(Time.time - playerEnt.gun.timeOfLastShowFire < camDist*0.0002f)
							{
								return;
							}
						}
					}else{
						
						// Within 250, a shot is dropped only when it points clearly away from the
						// client (dot < −0.1) and is beyond 100. Anything nearer is always drawn.
						if(aimDot < -0.1f && camDist > 100)
						{
							if(debugging)print("VERY close, but TERRIBLE shot!");
							
							return;
						}
						if(debugging)print("VERY CLOSE! Show Bullet! "+camDist);
					}
				}
				if(debugging)print("RPCshowFire:"+playerEnt.name);
				
				
				playerEnt.gun.showFire(_aimPos, dir);
			}else{
				if(debugging)print("RPCShowFIre:"+playerEnt.name+" ignoring distance:"+camDist);
			}
			
		}

		
		/// <summary>
		/// Every peer receives the hit, but only the target's authority applies it. The local
		/// client handles damage to itself, and the master client handles damage to bots. That peer
		/// then broadcasts the new health and, at zero or below, a kill. Self-hits, missing players
		/// or entities, and dead targets are ignored.
		/// </summary>
		[PunRPC] private void RPCdoDamage(int carPhotonID1, int carPhotonID2, float dmg, Vector3 relativePos, PhotonMessageInfo info){

			if(carPhotonID1 == carPhotonID2)
			{
				return;
			}
			
			Player plyr1 = g.getPlayerWithPhotonID(carPhotonID1);			//Shooter
			Player plyr2 = g.getPlayerWithPhotonID(carPhotonID2);
			
			if(!plyr1 || !plyr2)
			{
				Debug.Log("Warning:  a Player is missing! -> "+plyr1+"  ID:"+carPhotonID1+"  [][][]  "+plyr2+"   ID:"+carPhotonID2);
				return;
			}
			
			PlayerEntity entity1 = plyr1.curEntity;
			PlayerEntity entity2 = plyr2.curEntity;
			
			if(!entity1 || !entity2)
			{
				Debug.Log("Warning:  a PlayerEntity is missing! -> "+entity1+":"+entity2);
				return;
			}
			
			if(!entity2.isAlive)return;
			

			if(g.hasClient && entity2.player.isClient && g.client.isAlive)
			{
				entity2.addHealth(dmg, PlayerEntity.InjuryCause.Projectile);
				g.client.recordDamageThisLife(carPhotonID1, dmg);
					
				g.informDmg(Mathf.FloorToInt(dmg),entity2.tf.position, entity2.rb.velocity);
				entity2.showDamageBlast(entity1, entity2.player.tf.position + relativePos, 0);
				float playerEntHealth = g.client.curEntity.health;
				
				// While the client drives, the car's health is reported instead of the soldier's,
				// and that value decides the kill.
				if(g.client.drivingCar)
				{					
					playerEntHealth = g.client.drivingCar.health;
				}
				
				photonView.RPC("RPCnewHealth", PhotonTargets.All, g.client.photonID, playerEntHealth);
				if(playerEntHealth <= 0)
				{
					photonView.RPC("RPCnewKill", PhotonTargets.All, entity1.player.photonID, entity2.player.photonID);
				}
			}else if( entity2.player.isBot && entity2.isAlive && PhotonNetwork.isMasterClient){
				
				entity2.addHealth(dmg, PlayerEntity.InjuryCause.Projectile);
				
				photonView.RPC("RPCnewHealth", PhotonTargets.All, entity2.player.photonID, entity2.health);
				if(entity2.health <= 0)
				{
					photonView.RPC("RPCnewKill", PhotonTargets.All, entity1.player.photonID, entity2.player.photonID);
				}
			}
		}
		
		/// <summary>
		/// Shows "&lt;nickname&gt; &lt;msg&gt;" during Battle or Racing, then sets the player's
		/// health to 0.
		/// </summary>
		[PunRPC] private void RPCselfDestruct(int carPhotonID, string msg){
			Player plyr = g.getPlayerWithPhotonID(carPhotonID);
			
			if(plyr == null)return;
			msg = plyr.nickname + " " + msg;
			if(g.gameState == GameState.Battle || g.gameState == GameState.Racing)g.inform(msg, 1);
			plyr.curEntity.updateHealth(0, PlayerEntity.InjuryCause.Suicide);
		}

		/// <summary>
		/// Runs on every peer. Each peer bumps the killer's count locally, the killer also
		/// publishes `killsWon`, and each member of the killer's team gets kill XP, labelled "Kill"
		/// for the killer and "Assist" for teammates.
		/// </summary>
		[PunRPC] private void RPCnewKill(int carPhotonIDKiller, int carPhotonIDKilled)
		{
			Player plyrKiller = g.getPlayerWithPhotonID(carPhotonIDKiller);
			Player plyrKilled = g.getPlayerWithPhotonID(carPhotonIDKilled);
			
			if(plyrKiller==null || plyrKilled==null)
			{
				print ("RPCnewKiller:"+carPhotonIDKiller+" KILLED:"+carPhotonIDKilled);
				
				Debug.Log("RPCnewKill:Warning:  a car is missing! -> playerKiller="+plyrKiller);
				Debug.Log("RPCnewKill:Warning:  a car is missing! -> playerKilled="+plyrKilled);
				return;
			}

			PlayerEntity killer = plyrKiller.curEntity;
			PlayerEntity killed = plyrKilled.curEntity;
		
			killer.player.killsWon++;
			
			if(plyrKiller == g.client)
			{
				g.gameManager.setMyCustomProp("killsWon", ""+g.client.killsWon);
			}
			
			g.addTeamKill(plyrKiller.teamNameEnum);
		//===============================================
			if(g.hasClient && killer.player.teamName == g.client.teamName)
			{
				// `getXPEarnedForKill` decides the amount, and zero or less pays nothing.
				int killXP = killed.getXPEarnedForKill(killer);
				if(killXP > 0)
				{
					g.client.addXPearned( killXP );
					
					string infoSrc = "Kill";
					if(!killer.player.isClient)infoSrc = "Assist";
					
					g.gameManager.informXPEarned(Mathf.FloorToInt(killXP * Game.xpCoef), infoSrc);
				}

				
			}
		//===================
		//INFORMING HUD
		
		killed.player.dmgLocalPlayerCaused = 0;
		
		killed.player.secsSinceKilled = 0;
		
		killed.player.killedHoldingFlag = false;

		// A victim nicknamed exactly "You" gets "were", so the line reads "You were killed by …".
		string verb = killed.player.nickname=="You"?"were":"was";

		string msg = killed.player.nickname + " " + verb + " killed by " + killer.player.nickname+"!  +1 "+killer.player.teamName+" Team!";
		
		if(g.gameState == GameState.Battle)g.inform(msg, 2);
			
		}
		
		/// <summary>
		/// Mirrors an owner's authoritative health. The local client skips its own updates, since
		/// it applied the damage first in `RPCdoDamage`.
		/// </summary>
		[PunRPC] private void RPCnewHealth(int playerPhotonID, float newHealth)
		{
			Player plyr = g.getPlayerWithPhotonID(playerPhotonID);
			
			if(plyr == null)
			{
				Debug.Log("RPCnewHealth:Warning:  a player is missing! -> "+plyr);
				return;
			}

			if(g.hasClient && plyr.isClient)return;			//I own the actual player so I don't need this update
			
			// A driving player's health belongs to the car, matching what `RPCdoDamage`
			// broadcasts.
			if(plyr.drivingCar != null)
			{
				plyr.drivingCar.updateHealth(newHealth, PlayerEntity.InjuryCause.Projectile);
			}else{
				plyr.curEntity.updateHealth(newHealth, PlayerEntity.InjuryCause.Projectile);
			}
		}
		
	//================================================| Goal
	
	
		public void goalWon()
		{
			// Sent before the local counters change, with the ball position used for the goal
			// effect on other peers.
			photonView.RPC("RPCGoalWon", PhotonTargets.Others, g.client.photonID, SoccarBall.s.tf.position);
			
			g.client.goalsWon++;
			g.gameManager.setMyCustomProp("goalsWon", ""+g.client.goalsWon);

			g.addTeamGoal(g.client.teamNameEnum, g.client);
			
			int teamEnemyCount = g.getTeamEnemies(g.client).Length;
			// XP is paid only when there are enemies: floor(`xpEarnedForGoal` × (enemies + 1)),
			// then scaled by `earnXPcoef`, then cut to a tenth when bots exist. For example, 20
			// with 2 enemies gives 60, and 6 with bots.
			if(teamEnemyCount>0)
			{
				int goalWinBonus = Mathf.FloorToInt(GameData.s.settings.xpEarnedForGoal * (teamEnemyCount+1));
				goalWinBonus = Mathf.RoundToInt(goalWinBonus * GameData.s.settings.earnXPcoef);
		
				if(BotManager.s && BotManager.s.bots.Count > 0)
				{
					goalWinBonus = Mathf.RoundToInt(goalWinBonus * 0.1f);
				}
				
				g.client.addXPearned(goalWinBonus);
				
				g.gameManager.informXPEarned(Mathf.FloorToInt(goalWinBonus * Game.xpCoef), "Goal");
			}
		}
	
	
		/// <summary>
		/// An own goal only credits the enemy team. No XP or player counter changes, and other
		/// peers credit the same team in `RPCGoalLose`.
		/// </summary>
		public void goalLose(){
			//Lose is just adding to enemy team
			
			g.addTeamGoal(g.client.enemyTeamNameEnum, null);
			
			photonView.RPC("RPCGoalLose", PhotonTargets.Others, g.client.photonID, SoccarBall.s.tf.position);
		}
	
		/// <summary>
		/// With a known scorer, this peer plays the goal for the scorer's opposing team and credits
		/// that team. With an unknown scorer, it only nudges the ball into the nearest goal if no
		/// goal is playing yet.
		/// </summary>
		[PunRPC] private void RPCGoalLose(int photonID, Vector3 goalPos)
		{
			Player plyr = g.getPlayerWithPhotonID(photonID);
			
			print ("RPCGoalLose");
			
			if(plyr==null)
			{
				Debug.Log("RPCGoalLose:Warning:  a car is missing: "+photonID);
				
				if(!SoccarBall.s.inGoalMode)SoccarBall.s.hitClosestGoal();				//Maybe this is a player entering the room at the end of a match, so they don't have a car yet
				return;
			}else{
				
				SoccarBall.s.hitGoal(plyr.teamNameEnum == TeamName.Red ? TeamName.Blue : TeamName.Red, goalPos);
				g.addTeamGoal(plyr.enemyTeamNameEnum, null);
			}
		}
	
		/// <summary>
		/// Credits the scorer and their team on this peer. The ball's goal sequence starts only if
		/// one is not already running.
		/// </summary>
		[PunRPC] private void RPCGoalWon(int photonID, Vector3 goalPos)
		{
			Player plyr = g.getPlayerWithPhotonID(photonID);
			print ("RPCGoalWon");
			
			if(plyr==null)
			{
				Debug.Log("RPCGoalWon:Warning:  a car is missing: "+photonID);
				
				if(!SoccarBall.s.inGoalMode)SoccarBall.s.hitClosestGoal();				//Maybe this is a player entering the room at the end of a match, so they don't have a car yet
				return;
			}
			
			SoccarBall.s.assignToucher(plyr);
			
			print ("SoccarBall.s.inGoalMode="+SoccarBall.s.inGoalMode);
			if(!SoccarBall.s.inGoalMode)
			{
				print ("plyr.teamNameEnum: "+plyr.teamNameEnum);
				
				// The team mapping is Red to Red, and every other team to Blue.
				SoccarBall.s.hitGoal(plyr.teamNameEnum == TeamName.Red ? TeamName.Red : TeamName.Blue, goalPos);
			}
			
			plyr.goalsWon++;
			g.addTeamGoal(plyr.teamNameEnum, plyr);
		}
	
	//////////////////
		//SYNC THE BALL:        A collision has happened.. they yield to me, the player closest to the ball
		//The new velocity, angular veloctiy and position now.
		public void touchBall(Vector3 vel, Vector3 angVel, Vector3 pos){
			// Called by the client that handled the collision. Peers adopt its velocity, spin and
			// position.
			photonView.RPC("RPCTouchBall", PhotonTargets.Others, g.client.photonID, vel, angVel, pos);
		}
		
		/// <summary>
		/// Out-of-order touches are dropped by send timestamp. The rest pass the elapsed travel
		/// time so the ball can be advanced, for example a message sent at 100.25 and received at
		/// 100.40 gives a latency of 0.15 s.
		/// </summary>
		[PunRPC] private void RPCTouchBall(int photonID, Vector3 vel, Vector3 angVel, Vector3 pos, PhotonMessageInfo info)
		{
			if(prevTouchBallTime > info.timestamp)
			{
				return;
			}
			prevTouchBallTime=info.timestamp;
			
			Player toucher = g.getPlayerWithPhotonID(photonID);
			
			if(toucher==null)
			{
				Debug.Log("RPC:Warning:  a car is missing: "+photonID);
				
				return;
			}
			
			SoccarBall.s.assignToucher(toucher);

			float latency = (float)(PhotonNetwork.time - info.timestamp); //re: lag

			SoccarBall.s.updatePhysics(vel,angVel,pos, latency);
		}
	
		/// <summary>
		/// Applies a ball state from the master toucher, with its own ordering timestamp and the
		/// same latency handling.
		/// </summary>
		[PunRPC] private void RPCUpdateBallAccordingToMasterToucher(Vector3 vel, Vector3 angVel, Vector3 pos, PhotonMessageInfo info)
		{
			if(prevMasterTouchTime > info.timestamp)
			{
				db.p("OOPS!  This message is old:  "+(prevMasterTouchTime - info.timestamp));
				return;
				
			}
			prevMasterTouchTime=info.timestamp;

			float latency = (float)(PhotonNetwork.time - info.timestamp); //re: lag

			SoccarBall.s.updatePhysics(vel,angVel,pos, latency);
		}
		//=================================================================================
		//internal PhotonView(s):   RPCenterCar, RPCexitCar
		//=================================================================================
		[PunRPC] private void RPCenterCar(int _netID, int _playerViewID){
			// The peer that receives this acts as the arbiter. It relays the seat to others only
			// when `insertPlayer` accepted it.
			print ("EnterCar Step 2 - 1/2");
			
			if(CarManager.s.insertPlayer(_netID, _playerViewID))		//registers who is currently in the car
			{
				print (">>>>>>>>>>>>>>>>>>>> SUCCESS!!!");
				print ("EnterCar Step 2 - 2/2 MasterClient:RPCenterCar:netID="+_netID+"  _playerViewID="+_playerViewID);
				photonView.RPC("RPCmasterInsertPlayer", PhotonTargets.Others, _netID, _playerViewID);
				
			}else{
				print (">>>>>>>>>>>>>>>>>>>> FAILURE!!!");
			}
		
		}
		
		/// <summary>
		/// Applies the arbiter's seat decision. If it gave the local client's car to someone else,
		/// the local client leaves that car before the registry is updated.
		/// </summary>
		[PunRPC] private void RPCmasterInsertPlayer(int _netID, int _playerViewID){
			print ("RPCmasterInsertPlayer:"+_netID+":"+_playerViewID);
			
			if(g.hasClient && (_playerViewID!=g.client.photonID) && g.client.drivingCar!=null && g.client.drivingCar.netID==_netID)
			{
				print ("PROBLEM!  Another player has got to the car we are driving FIRST!  EJECT!!");
				g.client.soldier.driver.clientExitCar();
			}
			
			CarManager.s.insertPlayer(_netID, _playerViewID);
		}
		
		//Exiting is simpler because there is no seat allocation specified, just playerViewIDs leaving cars
		[PunRPC] private void RPCexitCar(int _netID, int _playerViewID){
			
			// Like entering: the exit is relayed only when the arbiter's registry accepted it.
			if(CarManager.s.exitPlayer(_netID, _playerViewID))
			{
				print ("MasterClient:RPCexitCar:netID="+_netID+"  _playerViewID="+_playerViewID);
				photonView.RPC("RPCmasterExitPlayer", PhotonTargets.Others, _netID, _playerViewID);
			}
		}
		[PunRPC] private void RPCmasterExitPlayer(int _netID, int _playerViewID){
			print ("RPCmasterExitPlayer:"+_netID+":"+_playerViewID);
			// Applies the arbiter's exit on this peer.
			CarManager.s.exitPlayer(_netID, _playerViewID);
		}
	//========================================================

		[PunRPC]
		private void SendChatMessage(string text, PhotonMessageInfo info)
		{
			// Passes incoming chat text to the chat singleton.
			mgChat.s.AddMessage(text);
		}
		
		/// <summary>
		/// The write and read sides must match field for field. Both send five shared values
		/// (position, rotation, angular velocity, velocity, aim), then either four car fields or
		/// five soldier input fields. The reader picks its branch by its own `player.isInCar`, so
		/// both peers must agree on the car state when an update is sent.
		/// </summary>
		void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			// During a soccar goal sequence, remote cars are held still and the stream is neither
			// written nor read.
			if(GameData.s.settings.isSoccarGame && SoccarBall.s.inGoalMode && !player.isClient){		//Control player pos while in goalCam mode
				player.drivingCar.rb.velocity = Vector3.zero;
				player.drivingCar.rb.angularVelocity = Vector3.zero;
				return;
			}
			
			if (stream.isWriting)
			{
				if(player.isInCar)
				{
					mgCar curCarInterpol = player.drivingCar;
					
					// Send data to server
					stream.SendNext(curCarInterpol.tf.position);
					stream.SendNext(curCarInterpol.tf.rotation);
					
					stream.SendNext(curCarInterpol.rb.angularVelocity);
					stream.SendNext(curCarInterpol.rb.velocity);
					stream.SendNext(curCarInterpol.gun.aimPos);
					
					stream.SendNext(curCarInterpol.throttle);
					stream.SendNext(curCarInterpol.engineThrottle);
					stream.SendNext(curCarInterpol.steer);
					stream.SendNext(curCarInterpol.turboActive);
				}else{
					stream.SendNext(player.curEntity.tf.position);
					stream.SendNext(player.curEntity.tf.rotation);
					
					stream.SendNext(player.curEntity.rb.angularVelocity);
					stream.SendNext(player.curEntity.rb.velocity);
					stream.SendNext(player.curEntity.gun.aimPos);
					
					stream.SendNext(player.soldier.character.inputVertical);
					stream.SendNext(player.soldier.character.inputSideways);
					stream.SendNext(player.soldier.character.inputIsSprinting);
					stream.SendNext(player.soldier.character.inputIsJumping);
					stream.SendNext(player.soldier.character.inputIsCrouching);
				}
			}
			else
			{
				correctPlayerPos = (Vector3)stream.ReceiveNext();
				correctPlayerRot = (Quaternion)stream.ReceiveNext();
				correctPlayerAngularVel = (Vector3)stream.ReceiveNext();
				correctPlayerVel = (Vector3)stream.ReceiveNext();
				
				correctAimPos = (Vector3)stream.ReceiveNext();
				
				if(player.isInCar)
				{
					correctThrottle = (float)stream.ReceiveNext();
					correctEngineThrottle = (float)stream.ReceiveNext();
					correctSteer = (float)stream.ReceiveNext();
					correctTurboActive = (bool)stream.ReceiveNext();
					
				}else{
					correctInputVertical = (float)stream.ReceiveNext();
					correctInputSideways = (float)stream.ReceiveNext();
					correctInputIsSprinting = (bool)stream.ReceiveNext();
					correctInputIsJumping = (bool)stream.ReceiveNext();
					correctInputIsCrouching = (bool)stream.ReceiveNext();
				}
				// Each received sample is applied at once. `FixedUpdate` then eases toward it.
				updateNetPlayer();
			}
		}
		
		/// <summary>
		/// Applies received velocities, aim and controls to a remote, non-bot player in
		/// multiplayer. It returns for single player, bots and the peer's own view.
		/// </summary>
		void updateNetPlayer()
		{

			if(Game.isSinglePlayer || player.isBot)return;
			
			
			if(photonView == null || photonView.isMine)
			{
				return;
			}
			
			if(player.isInCar && !player.drivingCar.isAlive)
			{
				// A dead car's target position is set to 1000 units below the origin, so
				// `FixedUpdate` moves it out of view. The 1000-unit gap exceeds small snap
				// thresholds, so it usually teleports.
				correctPlayerPos = Vector3.down * 1000;		//If the car is dead, we move the corrected position Way under ground to prepare for death
			}
			
			player.curEntity.gun.aimPos = correctAimPos;
			
			if(player.isInCar)
			{
				mgCar netcar = player.drivingCar;
	
				// Velocities are not written to a kinematic rigidbody. Car controls are applied
				// either way, but soldier inputs are also skipped while kinematic.
				if(!netcar.rb.isKinematic){
					netcar.rb.velocity = correctPlayerVel;
					netcar.rb.angularVelocity = correctPlayerAngularVel;
				}
				netcar.throttle = correctThrottle;
				netcar.engineThrottle = correctEngineThrottle;
				netcar.muTurboActive = correctTurboActive;
				netcar.steer = correctSteer;

			}else{
				if(!player.curEntity.rb.isKinematic){
					player.curEntity.rb.velocity = correctPlayerVel;
					player.curEntity.rb.angularVelocity = correctPlayerAngularVel;
					player.soldier.character.inputVertical = correctInputVertical;
					player.soldier.character.inputSideways = correctInputSideways;
					player.soldier.character.inputIsSprinting = correctInputIsSprinting;
					player.soldier.character.inputIsJumping = correctInputIsJumping;
					player.soldier.character.inputIsCrouching = correctInputIsCrouching;
				}
			}
		}
		/// <summary>
		/// Corrects only remote humans, since the local client and bots are simulated on this peer.
		/// </summary>
		private void FixedUpdate()
		{
			if(player.isClient || player.isBot)return;

			PlayerEntity playerEnt = player.curEntity;
			
			float teleportDist = 0;
			
			// If the entity or transform is gone, for example after being destroyed, this step is
			// skipped.
			try
			{
				teleportDist = Vector3.Distance(playerEnt.tf.position, correctPlayerPos);
			}catch{
				return;
			}
						
			
			if(teleportDist < GameData.s.settings.teleportPosThreshold)
			{
				
				// Inside the snap threshold, the position moves a fraction of the gap each physics
				// step. With a 0.02 s step, that is 20% for a soldier (factor 10) and 2% for a car
				// (factor 1), which relies more on the velocity set in `updateNetPlayer`. Beyond
				// the threshold it jumps straight to the target.
				float easeCoef = player.isInCar ? 1:10;
				
				playerEnt.tf.position = Vector3.Lerp(playerEnt.tf.position, correctPlayerPos, Time.deltaTime * easeCoef);
				
			}
			else
			{
				playerEnt.tf.position = correctPlayerPos;
			}
		
		
			// Under 45° the rotation eases at `deltaTime` × 2, which is 4% per 0.02 s step. Larger
			// errors snap at once.
			if(Quaternion.Angle(playerEnt.tf.rotation, correctPlayerRot) < 45)
			{
				
				playerEnt.tf.rotation = Quaternion.Lerp(playerEnt.tf.rotation, correctPlayerRot, Time.deltaTime * 2);
				
			}
			else
			{
				playerEnt.tf.rotation = correctPlayerRot;
			}
		}
		
	}
}
