/*
 * Keeps the state of one player-controlled or bot entity: health, alive or dead, spawn placement,
 * respawn, flag carrying in arena play, freeze mode, upgrades and the XP paid for killing it.
 * Awake caches components and hides the floating health bar. init runs once to find the gun,
 * colliders and brain and to register the rigidbody with the planet. insertPlayer then binds a
 * Player and marks the entity alive, and initPos moves it to a spawn point. All health changes
 * pass through addHealth; a drop to zero calls explode, which schedules revive with Invoke.
 * FixedUpdate and Update share health, isAlive and player.cFreezeMode with these methods.
 */
namespace Zalritor
{
	using UnityEngine;
	
	public class PlayerEntity : MonoBehaviour 
	{

		/// <summary>
		/// explode stores the cause in recentDeathCause. Suicide lets a bot respawn without asking
		/// BotManager to count the spawn.
		/// </summary>
		public enum InjuryCause
		{
			None,
			Suicide,
			Projectile
		}

		/// <summary>
		/// getXPEarnedForKill spawns RoundToInt(xpEarnedForDeath * coef) orbs, so 100 * 0.03 gives
		/// 3 orbs.
		/// </summary>
		public float deathOrbCountCoef=0.03f;
		public int typeNum = 1;
		public bool canGrabFlag = true;
		public float baseShootDelay = 0.13f;
		public float shootingRangeAngle = 90f;
		public float rotSpeedToVelCoef = 1;

		public float trackingPlayerStartDist;
		public Vector3 trackingPlayerStartPos;
		public float startTrackingPlayerTime;

		private bool _isTrackingPlayer = true;
		/// <summary>
		/// Every assignment records the client's position, this entity's distance to the client and
		/// the current time, even if the value does not change. This happens only when a client
		/// exists, and the stored position belongs to the client, not to this entity.
		/// </summary>
		public bool isTrackingPlayer
		{
			get
			{
				return _isTrackingPlayer;
			}
			set
			{	
				_isTrackingPlayer = value;
				
				if (g.hasClient)
				{
					trackingPlayerStartPos = g.client.transform.position;
					trackingPlayerStartDist = (tf.position-g.client.tf.position).magnitude;
					startTrackingPlayerTime = Time.time;
				}
				
			}
		}


		public bool isSpawnProtectable=true;

		//special attributes
		[Header("Special Attributes")]
		public int xpEarnedForDeath = 100;
		/// <summary>
		/// assignUpgrades multiplies this by speed upgrades.
		/// </summary>
		public float throttleCoef = 2f; 
		public float turboThrottleCoef = 1.5f; 
		/// <summary>
		/// Shield upgrades lower this, but never below 0.4. Update also widens the floating health
		/// bar by (1/armorCoef)*0.5, so stronger armor gives a longer bar.
		/// </summary>
		public float armorCoef = 1f; 
		
		public float turboJuiceBurnRate=30;
		public float turboJuiceRechargeRate = 5f;
		public float turboJuiceRechargeRateBot = 5f;

		[HideInInspector]
		public float health = 100;
		[HideInInspector]
		public bool isAlive = true;
		[HideInInspector]
		public float distToCam = 999999;
		[Space(10)]
		
		public Vector3 flagPos = new Vector3(0,2,2);

		//dynamic values
		[HideInInspector]
		public float damageUpgrade = 0;
		[HideInInspector]
		public float gunRechargeUpgrade = 0;
		[HideInInspector]
		public Transform tf;
		[HideInInspector]
		public Rigidbody rb;
		[HideInInspector]
		public Player player;
		[HideInInspector]
		public mgGun gun;
		[HideInInspector]
		public Victim victim;
		public CarCam carCam { 
			get;
			set;
		}
		[HideInInspector]
		public Flag targetFlag;
		[HideInInspector]
		public GameObject homeBase;

		[HideInInspector]
		public bool isBuilt;
		[HideInInspector]
		public bool isInFront;
		[HideInInspector]
		public float curVelocityMag;
		


		public BotBrain botBrain {
			get;
			set;
		}



		
		[HideInInspector]
		public bool   optimized;
		[HideInInspector]
		public HitInfo recentHitInfo;
		[HideInInspector]
		public Flag   flagAttached;
		[HideInInspector]
		public Transform  spawnTF;
		[HideInInspector]
		public Transform  startposT;

		[HideInInspector]
		public Transform  startTrans;
		

		[HideInInspector]
		public int netID;
		
		[HideInInspector]
		public InjuryCause recentDeathCause=InjuryCause.None;

		[HideInInspector]
		public int curPathNum=0;
		[HideInInspector]
		public int cPathsMetCurLap = 0;
		[HideInInspector]
		public int curLap = 1;
		[HideInInspector]
		public int goalPathNum = 5;

		[HideInInspector]
		public Collider[] colliders;

		[HideInInspector]
		public float distToPlanet;
		[HideInInspector]
		public float distToPlanetSeaLevel;
		[HideInInspector]
		public Vector3 localPlanetUp = Vector3.up;
		[HideInInspector]
		public bool showTeammateProtected = true;
		
		[HideInInspector]
		public bool hasPlayer;
		protected RadarSystem radar;

		protected Game g;
		public GameObject[] enableIfClient;
		public GameObject[] enableIfNotClient;
		public MonoBehaviour[] enableCompsIfClient;
		public GameObject[] activateOnInitObjs;
		public GameObject[] deactivateOnDeathObjs;
		public GameObject deathOrbPrefab;
		public bool isPickUp = false;
		public bool ignoreBulletForce = false;
		public bool isVehicle;
		public bool insideUnderwaterTunnel;

		public float distToPlayer;
		public float altitude;

		public float healthbarDistToCamCoef = 0.1f;
		public float healthBarYPosCoef = 0.1f;
		public float healthBarMinSize = 3f;
		public float healthRegenRate = 1f;

		protected Transform healthBarGreenTF;
		protected GameObject healthBarObj; 
		
		protected float cShowHealth = 0; //c short for countdown
		protected bool inited;

		[HideInInspector]
		public Vector3 deathPos;
		
		/// <summary>
		/// Holds the displacement over one FixedUpdate, not a speed per second. It is zeroed while
		/// frozen and after any jump over 100 units, such as a respawn teleport.
		/// </summary>
		public Vector3 apparentVel {
			get;
			private set;
		}

		protected Vector3 rbDeathVel = Vector3.zero;
		
		public GameObject target; // for follow and other actions
		public Transform targetTF; // for follow and other actions
        protected RigAssembly rigAssembly;

		/// <summary>
		/// The bar is found by child names. Its renderers start hidden and show only after damage.
		/// </summary>
		protected void Awake()
		{
			g = Game.s;
			tf = transform;
			rb = GetComponent<Rigidbody>();
			radar = tf.GetComponentInChildren<RadarSystem>();
			rigAssembly = GetComponent<RigAssembly>();
			if (tf.Find ("HealthBar")!=null)
			{
				healthBarObj = tf.Find("HealthBar").gameObject;
				healthBarGreenTF = healthBarObj.transform.Find("HealthGreen");
			}

			if (healthBarObj!=null) showChildren(healthBarObj.transform, false);
		}

		protected Vector3 freezeAngVel = Vector3.zero ;
		protected Vector3 freezeVel = Vector3.zero;

		protected Vector3 freezePos = Vector3.zero;
		
		protected Quaternion freezeRot = Quaternion.identity;

		/// <summary>
		/// The squared distance lets the victim compare distances without a square root.
		/// </summary>
		public virtual void assignTarget(GameObject newTargetObj)
		{
			target = newTargetObj;
			if (target)
			{
				targetTF = target.transform;
				if (victim)
				{
					victim.sqrDistToHomeTarget = (tf.position-target.transform.position).sqrMagnitude;
				}
			}
			else
			{
				targetTF=null;
			}
		}
		
		/// <summary>
		/// The inited guard stops a second call from registering the rigidbody with the planet
		/// again. rb comes from Awake, so init needs Awake to have run first.
		/// </summary>
		public virtual void init()
		{			
			if (inited) return;
			inited = true;
			
			g = Game.s;
			tf = transform;
			botBrain = GetComponent<BotBrain>();
			victim =GetComponent<Victim>();



			if (g.hasPlanet)
			{
                g.planet.addRigidbody(rb);				
			}

		
			gun = gameObject.GetComponentInChildren<mgGun>();			
			
			
			colliders = gameObject.GetComponentsInChildren<Collider>();
		}

		/// <summary>
		/// The gun is found in init, so the gun.init call runs only if init came first. The tag and
		/// the three enable lists all depend on whether this player is the local client.
		/// </summary>
		public virtual void insertPlayer(Player _player)
		{
			hasPlayer = true;

			isPickUp = false;

            player = _player;
			player.curEntity = this;
			player.drivingCar = null;
			player.isInCar = false;

			if (player.isClient) gameObject.tag = "Player";
			else gameObject.tag = "Enemy";
			for (int i=0;i<enableIfClient.Length;i++) enableIfClient[i].SetActive(player.isClient);
			for (int i=0;i<enableIfNotClient.Length;i++) enableIfNotClient[i].SetActive(!player.isClient);
			for (int i=0;i<enableCompsIfClient.Length;i++) enableCompsIfClient[i].enabled = player.isClient;
			if (gun!=null) gun.init();
			setAlive(true);
		}

		public void assignRecentHitInfo(Vector3 pos, Vector3 vel) {

			recentHitInfo = new HitInfo(pos,vel);
		}

		/// <summary>
		/// A spawn transform passed in wins. Otherwise the mode decides: Arena uses the team's
		/// spawn object or a fallback, Race asks GameManagerRace, and other modes use the object
		/// named "spawnPos_". The Arena path reads player.teamName, so insertPlayer must run first.
		/// </summary>
		public void initPos(Transform assignSpawnTF = null)
		{
			if (assignSpawnTF!=null) 
			{
				spawnTF = assignSpawnTF;
			}
			
			else
			{
                // A fresh transform is created even when a scene spawn is found later, in which
                // case it is replaced and destroyed below.
                spawnTF = new GameObject("spawnPos"+tf.name).transform;   
                Transform freshSpawnTF = spawnTF;
				
				if (Game.playMode==PlayMode.Arena)
				{
					if (GameObject.Find ("spawnPos_"+player.teamName)==null)
					{
						print ("initPos:WARNING:  no spawnPos_"+player.teamName +" found!");
						if (player.isBot)
						{
							// A bot with no team spawn is put ahead of the client: 20 units plus 3
							// per Enemy-tagged object, and 10 units up. With 4 enemies that is 32
							// units forward.
							spawnTF.position = g.client.tf.position + g.client.tf.forward * (20f+GameObject.FindGameObjectsWithTag("Enemy").Length*3)+Vector3.up*10;
							
							spawnTF.localRotation = g.client.tf.localRotation;
						}
						else 
						{
							spawnTF.position = tf.position;
							spawnTF.localRotation = tf.localRotation;
						}
					}
					else
					{			
						spawnTF = GameObject.Find ("spawnPos_"+player.teamName).transform;
					}
				}			
				else if (Game.playMode == PlayMode.Race)
				{
					spawnTF = GameManagerRace.s.getStartTF();
				}
				
				else 
				{
					spawnTF = GameObject.Find("spawnPos_").transform;
				}
				// The temporary transform is destroyed only when a scene transform replaced it, so
				// scene spawn objects are never destroyed here.
				if (spawnTF != freshSpawnTF) Destroy(freshSpawnTF.gameObject);
			}
			
			
			
			tf.position = spawnTF.position;
			tf.rotation = spawnTF.rotation;
			
			
			// Records the starting pose after the move, so it matches the spawn point.
			startTrans = Game.dupTrans(tf);
			
			for (int i=0;i<activateOnInitObjs.Length;i++)
				activateOnInitObjs[i].SetActive (true);    
		}


		
		/// <summary>
		/// Turbo is refilled only while the player drives a car, and it is capped at 100. Health
		/// goes through addHealth, so a full or dead entity gains nothing.
		/// </summary>
		public void suckOrb(Orb orb)
		{
			addHealth(orb.replenishHealth);
			if (player.drivingCar)
			{
				player.drivingCar.turboJuice += orb.replenishTurbo;
				CarDash.s.highlightTurbo();
				
				
				if (player.drivingCar.turboJuice>100) player.drivingCar.turboJuice=100;
		}
		}
		
		/// <summary>
		/// Returns without change outside a play level, for a gain at full health, and for a dead,
		/// finished or frozen entity. Damage to an enemy shows its nametag. Damage to a non-client
		/// entity shows the floating bar for 3 seconds, which Update counts down.
		/// </summary>
		public void addHealth(float amount, InjuryCause injuryCause = InjuryCause.None)
		{
			
			if (!g.isPlayLevel) return;
			if (amount>0 && health>=100) return;
			if (!isAlive || health <= 0 || player.botIsFinished || player.cFreezeMode!=0) return;

            if (player.nametag!=null && player.isEnemy && amount<0) player.nametag.showEnemyTag();

            health += amount;
		 
			if (!player.isClient && healthBarObj!=null && amount<0)
			{
                cShowHealth = 3;
				showChildren(healthBarObj,true);
			}
		  
			// Reaching zero hides the bar and calls explode once; later calls stop at the health
			// <= 0 guard.
			if (health <= 0)
			{
			  
			  cShowHealth=0;
			  showChildren(healthBarObj,false);
			  explode(injuryCause);
			}
		}
		

		/// <summary>
		/// Turns an absolute value into a change so that every addHealth guard applies. For
		/// example, health 80 and new value 50 calls addHealth(-30).
		/// </summary>
		public void updateHealth(float newHealth, InjuryCause injuryCause = InjuryCause.None)
		{

			if (newHealth != health) addHealth(newHealth - health, injuryCause);
			
		}
		
		public virtual void showDamageBlast(PlayerEntity fromEntity, Vector3 pos, int weaponNum = 0)
		{
		}
		

		/// <summary>
		/// The flag is dropped before death, and killedHoldingFlag later scales the XP for the
		/// kill.
		/// </summary>
		protected virtual void explode(InjuryCause injuryCause)
		{
            recentDeathCause = injuryCause;
			
            if (Game.playMode==PlayMode.Arena && flagAttached!=null) {
				flagAttached.drop();
				player.killedHoldingFlag=true;

			}
			
			// The velocity is read before setAlive(false) makes the bodies kinematic.
			if (rb)rbDeathVel = rb.velocity;


			if (tf==null) return;
			    deathPos = tf.position;
            
			
			if (botBrain) botBrain.explode();
			else if (victim) victim.resetPos();
			

			// The isAlive check means only the first explode after a revive schedules a revive.
			if (isAlive)
			{
                setAlive(false);
				// A bot respawns after its own delay if it killed itself or if BotManager accepts
				// one more spawn; otherwise it stays dead. Non-bot entities use the global respawn
				// delay.
				if (player.isBot && botBrain!=null) 
				{
					if (injuryCause==InjuryCause.Suicide)
					{
						Invoke("revive",botBrain.respawnDelay);
					}
					else if (BotManager.s.countEnemySpawn(player)) 
					{
						Invoke("revive",botBrain.respawnDelay);
					}
					else
					{
						print ("revive:ABORT - ALL Bots have Spawned!");
					}
				}
				else
				{
				    Invoke("revive",GameData.s.settings.respawnDelay);
				}

			}
		}

		/// <summary>
		/// When dead, the root collider is off, the rigidbodies are kinematic, the listed objects
		/// are hidden, and the client's camera health bar is hidden. Reviving reverses all of
		/// these.
		/// </summary>
		protected virtual void setAlive(bool b)
		{
			isAlive = b;
			player.isAlive = b;
			if (tf.root.GetComponent<Collider>()!=null)
            	tf.root.GetComponent<Collider>().enabled = b;
			
			if (tf!=null)
            foreach (var rb in tf.GetComponents<Rigidbody>()) rb.isKinematic = !b;
			
			foreach (var obj in deactivateOnDeathObjs) if (obj!=null) obj.SetActive(b);

			if (g.cam && player.isClient && g.cam.healthBar != null) g.cam.healthBar.SetActive(b);
			
		}

        private void OnDestroy()
        {
			// g is set by init; an entity never inited was never added to the planet.
			if (g && g.hasPlanet)
			{
				g.planet.removeRigidbody(rb);
			}
        }

		/// <summary>
		/// Stores the last hit so subclasses can read lastImpact.
		/// </summary>
		public struct ProjectileImpact {
			public Vector3 impactDir;
			public Vector3 hitPoint;
			public int rigAssemblyIndex;

			public ProjectileImpact(Vector3 impactDir, Vector3 hitPoint, int rigAssemblyID) {
				this.impactDir = impactDir;
				this.hitPoint = hitPoint;
				this.rigAssemblyIndex = rigAssemblyID;
			}
		}
		
		protected ProjectileImpact lastImpact;

		/// <summary>
		/// The hit collider is mapped to its index in the RigAssembly, so the entity needs that
		/// component. The impulse is applied at the hit point, which can also add spin.
		/// </summary>
		public void bulletForce(Vector3 impactDir, Vector3 hitPoint, Collider rigCollider)
        {
			int rigID = rigAssembly.getID(rigCollider.transform);
			lastImpact = new ProjectileImpact(impactDir, hitPoint, rigID);
			if (!ignoreBulletForce) rb.AddForceAtPosition(impactDir, hitPoint, ForceMode.Impulse);
        }

		/// <summary>
		/// Health is set straight to 100, so the addHealth(100) call after it stops at the
		/// full-health check. Only a client still marked as in a car gets its camera moved back to
		/// the car.
		/// </summary>
		protected virtual void revive()
		{
			setAlive(true);

			health=100;
            addHealth(100, InjuryCause.None);
			if (healthBarObj) showChildren(healthBarObj,false);
			player.revive();
			if (botBrain) botBrain.revive();
			
			if (player.isClient)
			{	
				if (player.isInCar) carCam.moveCamToCar();
			}
		}
		
		// when Actual Upgrades:
		bool uAssigned=false;
		/// <summary>
		/// Runs once per entity; later calls only print a warning. Upgrade levels are read by Game
		/// index constants, and a level of 0 keeps the default. For example, gun recharge level 3
		/// gives 30, and turbo level 2 with an influence of 1 adds 0.13.
		/// </summary>
		public void assignUpgrades(int[] upgrades)
		{
			if (uAssigned) 
			{
				print ("WARNING: upgrades are already Assigned!!!");
				return;
			}
			uAssigned=true;
			
			if (upgrades[Game.kSpeed]>0)		throttleCoef*=1+(upgrades[Game.kSpeed]*GameData.s.settings.speedUpgradeInfluence);
			if (upgrades[Game.kGunDamage]>0)	damageUpgrade=upgrades[Game.kGunDamage];
			if (upgrades[Game.kGunRecharge]>0)  gunRechargeUpgrade=upgrades[Game.kGunRecharge]*10f;
			if (upgrades[Game.kShield]>0)		
			{
				armorCoef-=GameData.s.settings.armorUpgradeInfluence*upgrades[Game.kShield];
				if (armorCoef<0.4f) 
				{
					print ("WARNING:  armorCoef<0.4  ABORT!!");
					armorCoef=0.4f;
				}
			}
			
			if (upgrades[Game.kShieldRecharge]>0) healthRegenRate+=GameData.s.settings.armorRechargeUpgradeInfluence*upgrades[Game.kShieldRecharge];
			
			if (upgrades[Game.kTurbo]>0) turboThrottleCoef+=upgrades[Game.kTurbo]*0.065f*GameData.s.settings.turboInfluence;
			if (upgrades[Game.kTurboRecharge]>0) turboJuiceRechargeRate += upgrades[Game.kTurboRecharge]*GameData.s.settings.turboRechargeInfluence;
		}
		
		/// <summary>
		/// Saves velocity and pose. The very large cFreezeMode makes FixedUpdate pin the body to
		/// freezePos every step and makes addHealth ignore all changes.
		/// </summary>
		public virtual void startFreezeMode()
		{
			freezeVel = rb.velocity;
			freezeAngVel = rb.angularVelocity;
			freezePos = tf.position;
			freezeRot=tf.localRotation;
			
			isAlive		   = false;
			player.cFreezeMode=999999;
			if (gun) gun.reset();
			if (radar) radar.isVisible = false;
		}
		
		/// <summary>
		/// Only the saved velocities are restored. The position stays where freeze mode pinned it.
		/// </summary>
		public virtual void stopFreezeMode()
		{
			rb.velocity				= freezeVel;
			rb.angularVelocity		= freezeAngVel;
            isAlive					= true;
			player.cFreezeMode		= 0;
			if (radar) radar.isVisible = true;
			
		}
		
		/// <summary>
		/// Call this on the dead entity. As a side effect it also spawns death orbs at deathPos.
		/// Worked example with upgrades off and a client killer: base 100, plus 2 kills won gives
		/// 300, killed 50 seconds after the last death gives 150, a bot gives 38, then earnXPcoef
		/// scales the result.
		/// </summary>
		public int getXPEarnedForKill(PlayerEntity pentityKiller)
		{
			PlayerEntity pentityDead = this;
            int XPearned=0;
            XPearned= pentityDead.xpEarnedForDeath;

			if (deathOrbPrefab)
			{
				for (int i=0;i<Mathf.RoundToInt(XPearned*deathOrbCountCoef);i++)
				Instantiate(deathOrbPrefab,deathPos,Quaternion.identity);
			}

			if (Game.upgradesEnabled)
			{
				XPearned+=pentityDead.player.curLevel*4;
				int levelDiff = (g.client.curLevel-pentityDead.player.curLevel);

				// A client of higher level loses 1 XP per level of difference; a client of lower
				// level gains 5 per level.
				if (levelDiff>0) {
					XPearned -= levelDiff;
				}
				else if (levelDiff<0) {
					XPearned += -levelDiff*5;
				}
			}

			// Adds 100 per kill the dead player has won, capped at 1000.
			int bonusPoint = (int)Mathf.Clamp(pentityDead.player.killsWon*100f,0,1000);
			XPearned+=bonusPoint;


			if (Game.arenaMode == ArenaMode.CaptureTheFlag)
			{
				PlayerEntity enemyFlagger = g.getTeamFlagger(g.client.enemyTeamName);


				if (enemyFlagger != null && !enemyFlagger.player.isClient)
				{
					float distToObjective = Vector3.Distance(pentityDead.tf.position, enemyFlagger.tf.position);

					if (distToObjective<3000)
					{
						// Killed 1000 units from the enemy flagger gives floor(2000 * 0.2) = 400,
						// plus twice the XP so far.
						int bonusForObjectiveProximity = Mathf.FloorToInt((3000-distToObjective)*0.2f);
						bonusForObjectiveProximity+=Mathf.FloorToInt(XPearned*2);
						if (pentityKiller.player.isClient)
							g.inform("Flagger Assist Bonus: +"+bonusForObjectiveProximity+"XP");

						XPearned+=bonusForObjectiveProximity;
					}

				}
			}


			// Killing someone who died less than 100 seconds ago pays that many percent: 30
			// seconds pays 30%.
			if (XPearned>0 && pentityDead.player.secsSinceKilled<100)
				XPearned=(int)((XPearned)*(pentityDead.player.secsSinceKilled*0.01));

			// The floor of 10 is applied before the flag-holder multiplier and the later
			// reductions, so the final value can still drop below 10.
			if (XPearned<10) XPearned=10;


			if (pentityDead.player.killedHoldingFlag) 
			{
				XPearned = Mathf.RoundToInt(XPearned*Game.xpEarnedForKillingFlagHolderCoef);
			}

			// With a non-client killer, the client gets a share set by dmgLocalPlayerCaused read
			// as a percent. For example, 200 XP with 25 gives 50. A share of 10 or less returns 0.
			if (!pentityKiller.player.isClient)
			{
				int clientShare =  Mathf.FloorToInt(XPearned*pentityDead.player.dmgLocalPlayerCaused*0.01f);

				if (clientShare>XPearned) clientShare=XPearned;

				XPearned=clientShare;
				if (XPearned<=10) return 0;
			}

			
			if (pentityDead.player.isBot) XPearned = Mathf.RoundToInt(XPearned/4f);
			
			XPearned = Mathf.RoundToInt(XPearned * GameData.s.settings.earnXPcoef);
			return XPearned;
			
		}
		
		/// <summary>
		/// Triggers count only on the client and on bots, which this instance also drives. Touching
		/// the collider named after the enemy team's flag grabs it. Entering the own team's base
		/// trigger while holding a flag reports a capture.
		/// </summary>
		protected virtual void OnTriggerEnter(Collider col)
		{

			if (player==null) return;
			if (player.isClient || player.isBot) {	//not Just Client, but they are the "Host" for AI too.
                if (!isPickUp)
                {
                    if (Game.playMode == PlayMode.Arena && isAlive && canGrabFlag)
                    {
                        if (col.name == "flag-"+player.enemyTeamName)
                        {
                            grabFlag(col.gameObject.GetComponent<Flag>());
                        }
                    }

                    if (col.name == "baseTrig-" + player.teamName && flagAttached!=null )
                    {
                        if (player.isBot)
                        {
                            BotManager.s.flagWon(this);
                        }
                        else if (player.netPlayer != null)
                        {
                            player.netPlayer.flagWon();
                        }
                        else
                        {
                            print("TODO:  Need flagWon implementation for single player!");
                        }
                    }
                }
			}
		}
		
		/// <summary>
		/// Grabbing works only during Battle and only when no flag is held. In multiplayer the grab
		/// is reported through BotManager or netPlayer.
		/// </summary>
		private void grabFlag(Flag flag)
		{

            if (g.gameState != GameState.Battle)
            {
                print("IGNORING grabFlag:  because g.gameState!=GameState.Battle!");
                return;
            }
            if (flagAttached == null)
			{
				print ("i have no flag attached, therefore i am grabbing "+player.enemyTeamName);
				flag.attachTo(player.curEntity);
				flagAttached=flag;
				if (!Game.isSinglePlayer)
				{
					if (player.isBot)
					{
						BotManager.s.flagGrab(flag,this);
					}
					else 
					{
						player.netPlayer.flagGrab();
					}
				}
				
				
				
			}
			
		}

		Vector3 prevPos;

        /// <summary>
        /// A frozen entity is pinned each step, and health, distances and the optimized flag are
        /// left as they were. Regeneration goes through addHealth, so its guards apply. Altitude is
        /// sampled from the terrain only every 30th frame.
        /// </summary>
        protected virtual void FixedUpdate() {
            if (player == null) return;
            if (player.cFreezeMode > 0) {
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                tf.position = freezePos;
                tf.localRotation = freezeRot;
                apparentVel = Vector3.zero;
                return;
            }

            apparentVel = tf.position - prevPos;
            if (apparentVel.magnitude > 100f) apparentVel = Vector3.zero;
            prevPos = tf.position;

            addHealth(healthRegenRate*Time.deltaTime);

            if (Camera.main.transform.InverseTransformPoint(tf.position).z > 0) isInFront = true;
            else isInFront = false;

            distToCam = Vector3.Distance(tf.position, Camera.main.transform.position);

            if (!g.hasClient || tf == null || g.client.tf == null) return;

            distToPlayer = 0;
            if (!player.isClient) distToPlayer = Vector3.Distance(tf.position, g.client.tf.position);

            if (MapManager.s) {
                if (Game.s.cFrame % 30 == 0) {
                    TerrainManager tm = MapManager.s.getTerrainManagerAtWorldPos(tf.position);
                    if (tm) altitude = tf.position.y - tm.getHeightAt(tf.position);
                }
            }
            else {
				altitude = tf.position.y;
            }

            if (g.hasPlanet) {
                localPlanetUp = tf.position - g.planet.tf.position;
                distToPlanet = (tf.position - g.planet.tf.position).magnitude;
                distToPlanetSeaLevel = distToPlanet - g.planet.radius;
                localPlanetUp.Normalize();
            }
            if (rb) curVelocityMag = rb.velocity.magnitude;

            if (!player.isBot) {

                // Human players other than the client are marked optimized when off screen or far
                // away, except on every 40th frame. At 60 average fps the fps limit is 300 units,
                // which is tighter than the 500 limit.
                if (!player.isClient && (!isInFront || distToCam > 500f || distToCam > g.fpsAvg * 5) && Game.s.cFrame % 40 != 0) {
                    optimized = true;
                    return;
                }
            }
            optimized = false;

        }

		/// <summary>
		/// When the player has moved to another entity, this one follows its pose. The client's
		/// camera bar length is health * 0.02.
		/// </summary>
		protected virtual void Update() {
			if (player == null) return;
			if (player.curEntity != this) {
				tf.position = player.curEntity.tf.position;
				tf.rotation = player.curEntity.tf.rotation;
			}
			if (player.isClient && CarCam.camHealthBarGreenTF != null) {

				Vector3 s = CarCam.camHealthBarGreenTF.localScale;
				s.z = health * 0.02f;
				CarCam.camHealthBarGreenTF.localScale = s;
        }
			
			if (cShowHealth>0) {
				float h2 = health * 0.02f;
				healthBarGreenTF.localScale = new Vector3(0.25f,0.25f,h2);
				
				float healthBarSize = Vector3.Distance(Camera.main.transform.position,tf.position)*healthbarDistToCamCoef;
				// The bar grows with distance: min size 3, distance 100, coefficient 0.1 and scale
				// 1 give 3 + 10 = 13.
				h2=healthBarMinSize * GameData.s.settings.healthBarScale +healthBarSize * GameData.s.settings.healthBarScale ;
				Vector3 healthObjScale = new Vector3(h2,h2*0.7f,h2);
				healthObjScale.z+= ( 1f/armorCoef)*0.5f*GameData.s.settings.healthBarScale;
				
				Transform ht = healthBarObj.transform;
				ht.localScale = healthObjScale;
				
				// With the default coefficient of 0.1 and h2 = 13, the bar sits 1 + 1.3 = 2.3
				// units above the player.
				ht.position = player.tf.position+Vector3.up*(10f*healthBarYPosCoef+h2*healthBarYPosCoef);
				
				ht.LookAt(Camera.main.transform.position,Vector3.up);
				// LookAt points the bar's local z axis, its length, at the camera. Turning it 90
				// degrees lays that length across the view.
				ht.Rotate(new Vector3(0,-90,0));
				cShowHealth-=Time.deltaTime;
				if (cShowHealth<=0) {
					cShowHealth=0;
					if (healthBarObj) showChildren(healthBarObj,false);
				}
			}
		}
		
		/// <summary>
		/// Null objects are ignored.
		/// </summary>
		public void showChildren(GameObject obj, bool _show)
		{
			if (obj==null) return;
			showChildren(obj.transform,_show);
		}
		
		/// <summary>
		/// Toggles the Renderer on the object and on descendants up to three levels below it.
		/// Deeper renderers are left as they are.
		/// </summary>
		public void showChildren(Transform obj, bool _show)
		{
			if (obj==null) return;
			
				if (obj.GetComponent<Renderer>()) obj.GetComponent<Renderer>().enabled = _show;
				
				for (int i=0;i<obj.transform.childCount;i++)
				{
					
					Transform tf = obj.transform.GetChild(i);
					if (tf.GetComponent<Renderer>()) tf.GetComponent<Renderer>().enabled = _show;
					for (int ii=0;ii<tf.transform.childCount;ii++)
					{
						Transform tf2 = tf.transform.GetChild(ii);
						if (tf2.GetComponent<Renderer>()) tf2.GetComponent<Renderer>().enabled = _show;
						for (int iii=0;iii<tf2.transform.childCount;iii++)
						{
							Transform tf3 = tf2.transform.GetChild(iii);
							if (tf3.GetComponent<Renderer>()) tf3.GetComponent<Renderer>().enabled = _show;
						}
					}
				}

		}
	}
}
