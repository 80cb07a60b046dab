/*
 * Represents one participant in a match: the local client, a remote human, or a bot. It holds
 * team, score and network state, and drives a separate PlayerEntity (curEntity) that does the
 * actual moving and taking damage. init registers the player in the static players list, marks the
 * local client, attaches a nametag, creates or finds the entity and inserts itself into it. Damage
 * goes through doDamage: bot targets are resolved locally, while human targets are sent as an RPC.
 * The damage per attacker that recordDamageThisLife collects is used by selfDestruct to credit a
 * kill. Equality, hashing and CompareTo all use actorID, while PlayerCompareID orders by photonID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Zalritor
{
    public class Player : MonoBehaviour, IComparable<Player>
    {
        //vehicles
        public GameObject startCarPrefab;

        [HideInInspector]
        public bool isClient;

        [HideInInspector]
        public bool canExitCar;
        /// <summary>
        /// Shared by every Player. Entries are added in init and removed in OnDestroy, and
        /// getTeamPositionIndex re-sorts the list in place.
        /// </summary>
        public static List<Player> players = new List<Player>();

        //player attributes
        [HideInInspector]
        public mgNetPlayer netPlayer;
        [HideInInspector]
        public mgSoldier soldier;
        [HideInInspector]
        public mgCar drivingCar;
        [HideInInspector]
        public PlayerEntity curEntity;
        [HideInInspector]
        public bool isAlive = true;
        [HideInInspector]
        public Transform tf;
        public string teamName = "";
        public string enemyTeamName = "";
        [HideInInspector]
        public bool reported;
        /// <summary>
        /// Starts high so a fresh player does not count as just killed. revive sets it to 0, and
        /// FixedUpdate advances it.
        /// </summary>
        [HideInInspector]
        public float secsSinceKilled = 100;
        [HideInInspector]
        public float fallDamageProtection = 100;                
        [HideInInspector]
        public bool isInCar;
        [HideInInspector]        
        public string nickname = "Unnamed";
        [HideInInspector]
        public int netID;        
        [HideInInspector]
        public bool isBot;
        [HideInInspector]
        public bool isEnemy;

        bool _isOutOfBounds;
        [HideInInspector]
        public bool isOutOfBounds {
            get { return _isOutOfBounds; }
            // The message only appears on transitions. false→true shows the warning and true→false
            // clears it, while setting the same value again shows nothing.
            set {                
                if (!_isOutOfBounds && value != false) {
                    Game.s.informBottom("Get Back to Battle!", 2);
                } else if (_isOutOfBounds && value == false) {
                    Game.s.informBottom("", 2);
                }

                _isOutOfBounds = value;
            }
        }
        
        //kills, points
        [HideInInspector]
        public float timeOfLastActivity;
        /// <summary>
        /// xpEarned counts this match only, while curXP is the running total that curLevel is
        /// derived from. addXPearned raises both.
        /// </summary>
        public int xpEarned = 0;
        [HideInInspector]
        public int flagsWon = 0;
        [HideInInspector]
        public int killsWon = 0;
        [HideInInspector]
        public int goalsWon = 0;        
        [HideInInspector]
        public bool savedClientXP;

        [HideInInspector]
        public int cFreezeMode;
        
        [HideInInspector]
        public int curXP = 0; //get from server
        [HideInInspector]
        public int curLevel = 0;

        /// <summary>
        /// Damage values are negative, so doDamage negates them and this accumulates a positive
        /// total.
        /// </summary>
        [HideInInspector]
        public float dmgLocalPlayerCaused;

        [HideInInspector]
        public float damageICausedSinceCapture;

        //graphics
        [HideInInspector]
        public Nametag nametag;

        //teams
        public TeamName teamNameEnum;
        public TeamName enemyTeamNameEnum;

        [HideInInspector]
        public bool killedHoldingFlag;

        //network
        public int photonID;
        public int actorID;

        [HideInInspector]
        public int rankWon;
        [HideInInspector]
        public double rankWonElapsedTime;        
        [HideInInspector]
        public bool countdownFreeroamActive;

        [HideInInspector]
        public Transform startposT;

        [HideInInspector]
        public bool botIsFinished;

        //private
        Game g;
        float prevSuicideTime;
        /// <summary>
        /// Seconds left on a reset countdown, where 0 means idle. Update starts it and FixedUpdate
        /// drains it.
        /// </summary>
        float cCommitingSuicide;

        //Anti-Teamkill
        public Dictionary<int, float> damageRecord;

        //====RUNTIME FUNCTIONS====
        public int getTeamPositionIndex(out int totalTeammates)
        {
            // The index is the number of same-team players sorted ahead of this one, by photonID
            // from highest to lowest. For sorted players 9 blue, 7 red, 5 blue (this), 3 blue, it
            // returns 1 with totalTeammates 3.
            int teammateNum = 0;
            int playerTeamPosIndex = 0; //which place in the team order this player is in, in terms of highest to lowest rank

            //NOTE!!!  Must sort because list is *random* due to constantly adding/removing players!
            players.Sort(new PlayerCompareID());

            foreach (Player p in players)
            {
                if (p == this)
                {
                    playerTeamPosIndex = teammateNum;
                }
                if (p.teamNameEnum == this.teamNameEnum)
                {
                    teammateNum++;
                }
            }
            totalTeammates = teammateNum;

            return playerTeamPosIndex;
        }

        void Awake()
        {
            // Cached here, and again in init, because init can run from Instantiate callers before
            // other Start methods.
            g = Game.s;
            tf = transform;
            netPlayer = GetComponent<mgNetPlayer>();            
        }

        /// <summary>
        /// Two Player components with the same actorID are equal. Because of this, players.Contains
        /// in init and players.Remove in OnDestroy match by actorID rather than by object.
        /// </summary>
        public override bool Equals(System.Object p)
        {
            // If parameter is null return false.
            Player otherPlayer = p as Player;
            if (otherPlayer == null)
            {
                return false;
            }

            // Return true if the fields match:
            return GetHashCode() == otherPlayer.GetHashCode();            
        }

        public override int GetHashCode()
        {            
            return actorID;
        }

        /// <summary>
        /// A null other sorts as equal instead of first or last.
        /// </summary>
        public int CompareTo (Player other)
        {
            if (other == null)
            {
                return 0;
            }
            return GetHashCode().CompareTo(other.GetHashCode());
        }

        /// <summary>
        /// Lets a Player be ordered directly against a raw actorID.
        /// </summary>
        public int CompareTo(int other)
        {            
            return GetHashCode().CompareTo(other);
        }

        void OnDestroy()
        {
            if (nametag)
                Destroy(nametag.gameObject);

            players.Remove(this);
        }

        /// <summary>
        /// The steps run in order: register, set g.client, add a nametag, obtain curEntity, then
        /// init the entity before inserting this player into it. _chosenEntityNum is 1-based, and
        /// values above the prefab count are clamped. For example, 5 with 3 prefabs becomes 3 and
        /// instantiates carPrefabs[2]. With netOff the first PlayerEntity in the scene is used, and
        /// bots use the PlayerEntity on their own gameObject.
        /// </summary>
        public void init(bool _isClient, int _photonID, int _actorID, int _chosenEntityNum=1, bool _isBot = false)
        {
            g = Game.s;
            if (!players.Contains(this))
            {
                players.Add(this);
            }

            isClient = _isClient;
            if (isClient)
            {
                g.client = this;
                print("ASSIGN g.client=" + this);
            }

            isBot = _isBot;

            photonID = _photonID;
            actorID = _actorID;

            //NetPlayer.cs also makes name tag for other players; just simpler than reconstructing it here, so was too lazy to merge
            //Only do if is zombie too, since there is a singular prefab with Nametag.cs on in the actual game
            if (!isBot || !GameData.s.settings.hideBotNames)
            {
                nametag = GetComponent<Nametag>();
                if (nametag == null)
                {                    
                    nametag = gameObject.AddComponent<Nametag>();
                }
            }

            //only if not a bot-puppet, because botbrain makes the curEntity as inactive child of this gameObject
            if (!isBot)
            {
                if (Game.netOff)
                {
                    curEntity = (FindObjectOfType(typeof(PlayerEntity)) as PlayerEntity);
                }
                else
                {
                    print("_chosenEntityNum=" + _chosenEntityNum);
                    if (_chosenEntityNum > GameData.s.settings.carPrefabs.Length)
                    {
                        _chosenEntityNum = GameData.s.settings.carPrefabs.Length;
                        print("OOPS! This player chose a car this version of the game does not yet have, so defaulting to: " + _chosenEntityNum);
                    }
                    GameObject newPersonalCar = Instantiate(GameData.s.settings.carPrefabs[_chosenEntityNum - 1], tf.position, tf.rotation);
                    curEntity = newPersonalCar.GetComponent<PlayerEntity>();
                }
            }
            else
            {
                curEntity = gameObject.GetComponent<PlayerEntity>();
            }

            curEntity.init();
            curEntity.insertPlayer(this);            

            if (isClient)
            {
                if (Game.isSinglePlayer)
                {
                    nickname = "You";
                }
                else
                {
                    nickname = phpLogin.formNickname;
                }
            }
        }

        /// <summary>
        /// Clearing damageRecord means kill credit in selfDestruct only counts damage taken during
        /// the new life.
        /// </summary>
        public void revive()
        {
            curEntity.health = 100;
            killedHoldingFlag = false;
            secsSinceKilled = 0;
            this.damageRecord = null;
        }

        /// <summary>
        /// The local client is added only when this player is a bot, then every opposing entry of
        /// otherPlayers is added. A withinRadius of 0 returns all of them. Any other radius filters
        /// by distance and requires fromPos, because reading Value on a null fromPos throws.
        /// </summary>
        public List<Player> getTeamEnemies(float withinRadius=0, Vector3? fromPos = null)
        {
            List<Player> enemyPlayers = new List<Player>();
            if (isBot && g.hasClient)
            {
                if (g.client.teamNameEnum != this.teamNameEnum)
                    enemyPlayers.Add(g.client);
            }

            foreach (Player thisPlayer in g.otherPlayers)
            {
                if (thisPlayer.teamNameEnum != this.teamNameEnum)
                {
                    enemyPlayers.Add(thisPlayer);
                }
            }

            if (withinRadius == 0)
                return enemyPlayers;
            else
            {
                List<Player> nearbyEnemyPlayers = new List<Player>();
                foreach (Player thisPlayer in enemyPlayers)
                {
                    if ((thisPlayer.tf.position - fromPos.Value).magnitude <= withinRadius)
                        nearbyEnemyPlayers.Add(thisPlayer);
                }
                return nearbyEnemyPlayers;
            }
        }

        public void assignTeam(TeamName newTeamNameEnum, bool showTeammateProtected=true)
        {
            // The enum name is lowercased, so TeamName.Blue becomes "blue" for the string
            // overload.
            assignTeam(newTeamNameEnum.ToString().ToLower(), showTeammateProtected);
        }

        //showTeammateProtected - shows the shield
        public void assignTeam(string newTeamName, bool showTeammateProtected=true)
        {
            curEntity.showTeammateProtected = showTeammateProtected;

            teamName = newTeamName;
            // Any name other than "blue", including "neutral", gets the red enum, red base and the
            // blue flag as target, while teamName keeps the given string.
            if (newTeamName == "blue")
            {
                teamNameEnum = TeamName.Blue;
                enemyTeamName = "red";
                enemyTeamNameEnum = TeamName.Red;
                curEntity.targetFlag = g.flagRed;
                curEntity.homeBase = g.baseBlue;
            }
            else
            {
                teamNameEnum = TeamName.Red;
                enemyTeamName = "blue";
                enemyTeamNameEnum = TeamName.Blue;
                curEntity.targetFlag = g.flagBlue;
                curEntity.homeBase = g.baseRed;
            }

            //isEnemy
            if (g.hasClient)
            {
                // assignIsEnemy reads g.client, so it is only called once a client exists.
                assignIsEnemy();       
            }

            if (this.drivingCar)
            {
                this.drivingCar.assignTeam(teamName);
            }

            //team colors
            if (nametag)
            {
                nametag.assignTeam(teamName, curEntity);
            }
        }

        //"kills"
        public void resetXPearned()
        {
            xpEarned = 0;
        }

        public int getXPearned()
        {
            return xpEarned;
        }

        public void addXPearned (int amount)
        {
            // Both counters rise together, and the level is recomputed from the total. Only the
            // local client publishes the values, as strings, through custom properties.
            xpEarned += amount;
            curXP += amount;
            print("addXPearned: " + amount + "  curXP=" + curXP);

            //store it as custom property if its not a bot
            curLevel = Game.calcLevel(curXP);
            if (isClient)
            {
                g.gameManager.setMyCustomProp("xp", "" + curXP);
                g.gameManager.setMyCustomProp("xpEarned", "" + xpEarned);
            }
        }

        public void assignLevel(int xp)
        {
            // Sets the total and its level without touching this match's xpEarned.
            this.curXP = xp;
            this.curLevel = Game.calcLevel(curXP);
        }

        public void assignXPearned(int curXPearned)
        {
            this.xpEarned = curXPearned;
        }

        public void assignIsEnemy() {
            // The result is true when the team strings differ or either side is "neutral". So two
            // neutral players are enemies, and a neutral client treats everyone as an enemy.
            this.isEnemy = teamName != g.client.teamName || teamName == "neutral" || g.client.teamName == "neutral";
        }

        /// <summary>
        /// Health is only lowered if the entity is still alive. The network step runs only for the
        /// local client while driving in multiplayer. It first credits the top damager with a kill
        /// through RPCnewKill sent to all, then tells the others with RPCselfDestruct.
        /// </summary>
        public void selfDestruct(string msg)
        {
            //suicide:  damage self to 0
            if (curEntity.health > 0)
                curEntity.addHealth(-100, PlayerEntity.InjuryCause.None);

            if (this.drivingCar && this.isClient)
            {
                //if not a BOT:   RPC to destroy locally that is always done regardless
                if (!Game.isSinglePlayer)                
                {
                    //Anti-Teamkill:  instead of killing this player, kill the ENEMY who did the most damage while this player was alive, if exists
                    int enemyPhotonID = this.getGreatestEnemyID();

                    if (g.hasClient)
                    {
                        if (enemyPhotonID != -1)
                        {
                            this.netPlayer.photonView.RPC("RPCnewKill", PhotonTargets.All, enemyPhotonID, g.client.photonID);
                        }

                        netPlayer.photonView.RPC("RPCselfDestruct", PhotonTargets.Others, g.client.photonID, msg);
                    }
                }
            }
        }

        public void recordDamageThisLife(int enemyPhotonID, float dmg)
        {
            // The sign is dropped, so totals grow the same way for negative or positive damage.
            // Two hits of -10 and -15 from ID 4 store 25 for that ID.
            dmg = Mathf.Abs(dmg);
            if (this.damageRecord == null)
                this.damageRecord = new Dictionary<int, float>();
            if (!damageRecord.ContainsKey(enemyPhotonID))
                damageRecord.Add(enemyPhotonID, dmg);
            else
                damageRecord[enemyPhotonID] += dmg;
        }

        int getGreatestEnemyID()
        {
            // Returns -1 when nothing was recorded or every total is 0. Because the comparison is
            // strict, ties keep the first key found.
            if (this.damageRecord == null)
                return -1;
            float maxDmg = 0;
            int enemyID = -1;
            foreach (int key in damageRecord.Keys)
            {
                if (damageRecord[key] > maxDmg)
                {
                    maxDmg = damageRecord[key];
                    enemyID = key;
                }
            }
            return enemyID;
        }

        /// <summary>
        /// The return is 0 for a target that is already dead. Otherwise it is the damage after
        /// scaling by the target's armor, for example -20 with armorCoef 0.5 returns -10. That
        /// scaled value is returned whether it was applied locally, sent by RPC, or neither when
        /// there is no client.
        /// </summary>
        public float doDamage(Player damagedPlayer, float dmg, Vector3 relativePos)
        {
            //do not lower if they are already dead
            if (damagedPlayer.curEntity.health <= 0)
            {
                return 0;
            }

            //Armor coef
            dmg *= damagedPlayer.curEntity.armorCoef;

            //then lower it manually here
            if (this.isClient)
            {
                // When this is the client, g.client is this player, so this accumulates the
                // player's own total.
                g.client.damageICausedSinceCapture += -dmg;

                //count the local player for "self-defense" achievement
                damagedPlayer.dmgLocalPlayerCaused += -dmg;
            }

            if (this.isBot || damagedPlayer.isBot)
            {
                //bot damages bot
                if (damagedPlayer.isBot)
                {
                    // The bot brain is told who hit it before the health change is applied.
                    damagedPlayer.curEntity.botBrain.dmgByPlayer(this, dmg);
                }

                damagedPlayer.curEntity.addHealth(dmg, PlayerEntity.InjuryCause.Projectile);

                // Checked after addHealth, so the hit that lowers health to 0 or below counts as
                // the kill.
                if (damagedPlayer.curEntity.health <= 0)
                {
                    if (isClient)
                    {
                        botKilledByLocalPlayer(damagedPlayer.curEntity);
                    }
                    else
                    {
                        BotManager.s.botKillWon(this, damagedPlayer);
                    }
                }                
            }

            //multiplayer network game sends RPC with new health to others
            else if (!damagedPlayer.isBot && g.hasClient)
            {
                // Only human targets reach here. Every peer, including this one, receives the new
                // damage through RPCdoDamage.
                netPlayer.photonView.RPC("RPCdoDamage", PhotonTargets.All, g.client.photonID, damagedPlayer.photonID, dmg, relativePos);
            }
            return dmg;
        }

        public void valentineKill()
        {
            // A fixed award. The amount shown is scaled by Game.xpCoef and floored, while the
            // unscaled amount is what gets added.
            const int curKillXP = 50;
            addXPearned(curKillXP);
            g.gameManager.informXPEarned(Mathf.FloorToInt(curKillXP * Game.xpCoef), "Valentine");
        }

        void bugKill()
        {
            // Same pattern as valentineKill, with twice the XP and a "Kill" label.
            const int curKillXP = 100;
            addXPearned(curKillXP);
            g.gameManager.informXPEarned(Mathf.FloorToInt(curKillXP * Game.xpCoef), "Kill");            
        }

        /// <summary>
        /// Called only from doDamage when the local client's hit drops a bot to 0. The kill is
        /// counted, published in online mode, rewarded with XP from the bot's entity, and added to
        /// the team score.
        /// </summary>
        void botKilledByLocalPlayer(PlayerEntity botEntity)
        {                                    
            killsWon++;

            //inform gamemanager
            g.gameManager.playerKilledEnemy(this);

            // MultiPlayer - Online Mode:  save the XP
            if (!Game.isSinglePlayer && isClient)
            {
                g.gameManager.setMyCustomProp("killsWon", "" + g.client.killsWon);
            }

            int curKillXP = botEntity.getXPEarnedForKill(this.curEntity);
            addXPearned(curKillXP);
            g.gameManager.informXPEarned(Mathf.FloorToInt(curKillXP * Game.xpCoef), "Kill");

            //localboard
            g.addTeamKill(teamNameEnum);
        }

        void Update()
        {          
            //if in remote mode
            if (curEntity != null)
            {                
                //set this fake to the real
                try
                {
                    // The Player object mirrors its entity every frame, so other code can read tf
                    // as the entity's pose. If this throws, the entity is moved back to its spawn
                    // point, or the player goes to the origin when there is none.
                    tf.position = curEntity.tf.position;
                    tf.rotation = curEntity.tf.rotation;
                }
                catch
                {
                    print("OOPS!  Physics went bonkers!  Reseting!");
                    if (curEntity && curEntity.spawnTF)
                    {
                        curEntity.tf.position = curEntity.spawnTF.position;
                        tf.position = curEntity.spawnTF.position;
                    }
                    else
                    {
                        tf.position = Vector3.zero;
                    }
                }
            }

            //self-destruct (dev)
            if (isClient && !mgChat.s.isFocused && g.playerResetEnabled
                && cCommitingSuicide == 0 && g.gameState != GameState.Countdown)
            {
                // Holding X or R only counts while chat is unfocused, resets are enabled, no
                // countdown is running and the game is not in Countdown.
                bool resetKeyHeld = false;
                //if keyboard down
                if (Input.GetKey(KeyCode.X) || Input.GetKey(KeyCode.R))
                {
                    resetKeyHeld = true;
                }

                //use a manual bool here because checking Game.s.hasChatOpen would always be true if submitted with ENTER
                if (resetKeyHeld)
                {
                    //check how long since the prev suicide (prevent spam)
                    float elapTimeSincePrevSuicide = Time.time - prevSuicideTime;
                    // The cooldown is 10 s, or 1 s in the editor. With netOff it is 2 s, which
                    // wins over the editor value because it is checked last. Pressing 3.2 s after
                    // the last reset with the 10 s cooldown shows 7 seconds, the ceiling of 6.8.
                    float maxTimePrevSuicide = 10;
                    if (Application.isEditor)
                        maxTimePrevSuicide = 1; //less lag
                    if (Game.netOff)
                        maxTimePrevSuicide = 2;
                    if (elapTimeSincePrevSuicide > maxTimePrevSuicide)
                    {
                        // Starts a 3-second countdown for FixedUpdate. While it is nonzero, the
                        // gate above blocks another trigger.
                        cCommitingSuicide = 3;
                        g.inform("..RESETING..");
                        prevSuicideTime = Time.time;
                    }
                    else
                    {
                        g.inform("[You cannot Reset for " + Mathf.CeilToInt(maxTimePrevSuicide - elapTimeSincePrevSuicide) + " seconds]");
                    }
                }
            }
        }

        /// <summary>
        /// Inside FixedUpdate Unity's Time.deltaTime returns the fixed step, so both timers advance
        /// by physics time.
        /// </summary>
        void FixedUpdate()
        {
            secsSinceKilled += Time.deltaTime;

            //commiting suicide commits suiciding in regards to server
            if (isClient && cCommitingSuicide > 0)
            {
                cCommitingSuicide -= Time.deltaTime;
                // Health drops by 1 per physics step but never below 2. When the countdown crosses
                // zero, selfDestruct deals the final 100.
                if (curEntity.health > 2)
                {
                    curEntity.addHealth(-1, PlayerEntity.InjuryCause.Suicide);
                }
                if (cCommitingSuicide < 0)
                {
                    this.selfDestruct("");
                    cCommitingSuicide = 0;
                }
            }
        }

        /// <summary>
        /// Subtracting X from Y puts higher photonIDs first. Comparing photonID 3 with 9 returns 6,
        /// so the player with 9 sorts ahead.
        /// </summary>
        public class PlayerCompareID : Comparer<Player>
        {
            /// <summary>
            /// Sorts highest photonID first. Equal IDs return 0.
            /// </summary>
            public override int Compare(Player playerX, Player playerY)
            {
                int intX = playerX.photonID;
                int intY = playerY.photonID;
                return intY - intX;
            }
        }       
    }
}
