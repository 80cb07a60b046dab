using UnityEngine;
using System.Collections.Generic;
using Exploder;

namespace Zalritor {
/// <summary>
/// Drives one player entity as car, boat or jet according to carType. Input is read in Update and
/// LateUpdate; forces are applied in FixedUpdate.
/// </summary>
public class mgCar : PlayerEntity {
	
	[Header("Car")]
	public float stickToGroundMag = 10f;
	
	bool pressingRoll = false;
	[Header("Roll Stunt")]
	public bool rollStuntEnabled = true;
	public float finishRollForce = 3f;
	public float rollForceMag = 40f;
	public float rollTorqueMag = 8f;
	float timePressedRoll = 0f;
	Vector3 rollAxis;
	Vector3 rollDir;
	public bool isStuntRolling { get; private set; }
	public bool reachedRollTorqueGoal { get; private set; }
	public Vector3 rollForwardDir { get; private set; }
	public float airborneThrottleCoef = 1.0f;
	[Space(20)]
	public float throttleJuiceCost = 0f;
	
	[Space(25)]
	public bool applyForces = true;
	public float speedometerCoef = 1f;
	

	[SerializeField]
	MeshRenderer[] colorRenderers;
	[SerializeField]
	Material blueMat;
	[SerializeField]
	Material redMat;
	
	public Transform debugDummy;
	
	
	public CarType carType = CarType.Car;
	

	[System.NonSerialized]
	public JetParams jetParams;
	

	
	
	public bool canSteerInAir = false;
	
	[Space(20)]
	[Header("Steering")]
	public float steerCoef = 0.1f;
	[SerializeField]
	float xtraDownForceOnSteer = 4f;
	[SerializeField]
	float minSteerThrottle = 0.1f;
	[SerializeField]
	float steerDampCoef = 0.9f;
	[SerializeField]
	float maxAngVel = 8f;
	[SerializeField]
	float airUprightSpringCoef = 0.01f;
	public float airSteerFrict = 0.9f;
	[Space(20)]
	
	public bool isTank = false;
	public bool scaleWithDist = false;
	public float scaleWithDistCoef = 4.0f;
	public float scaleWithDistMax = 2f;
	public float heightFromGround = 3.5f;
	[System.NonSerialized]
	public float wheelGraphicPosLerpCoef = 1f;	// probably should only be used when bots are in freeze mode
	
	public Collider netSphereCol;
	
	// Exploder:
	GameObject exploderObj = null;
	Vector3 exploderObjOffset;
	Exploder.ExploderObject exploder = null;
	Quaternion exploderMeshOrientation;
	Vector3 exploderOrigWorldScale = Vector3.one;
	
	[System.NonSerialized]
	public float bank = 0;
	[System.NonSerialized]
	public bool isUniCar=false;
	[System.NonSerialized]
	public bool dbMode = false;		// "database mode" which simply means that the player is just viewing a car in all it's glory -- not racing it!

	
	public RaycastHit groundHit { get; private set; }
	
	[Header("Friction")]
	public float groundFrict = 0.97f;
	public float waterFrict = 0.93f;
	public float airFrict = 0.99f;
	public float wheelSlipCoef = 1f;
	public bool jumpEnabled=true;
	public float jumpForce=1f;
	public float jumpInitForce = 300f;
	public int maxJumpFrames = 10;
	private int cFramesSinceCol = 9999;
	
	[System.NonSerialized]
	public bool insideLoop = false;
	Transform prevRespawnTF;
	
	[System.NonSerialized]
	public bool dbCar;		// set to true if in database car editor

	

	[Header("Water")]
	public bool hasFloatTires=true;
	[SerializeField]
	float waterUprightSpringCoef = 0.1f;
	[SerializeField]
	float waterRotStabilizeZ = 20f;
	[SerializeField]
	float waterDampY = 0.93f;
	[SerializeField]
	float waterDepthAngDamp = 0.1f;
	[SerializeField]
	float waterBankingX = 0.1f;
	[SerializeField]
	float waterBankingZ = 0.1f;
	[SerializeField]
	float waterDmg = 30f;

	[Space(15)]
	public float colliderDamageCoef = 0.01f;
	public float blastObjRndForce = 4000f;
	
	[System.NonSerialized]
	public float steer = 0f;
	[System.NonSerialized]
	public float prevSteerDir = 0f;
	[System.NonSerialized]
	public float throttle = 0f;
	[System.NonSerialized]
	public bool isBraking;			// if throttle is pressed in the opposite direction that the player is currently heading
	[System.NonSerialized]
	public bool isOffroad;
	

	SkinnedMeshRenderer colorSkinnedRenderer;

	

	
	public GameObject fx_splash;
	public GameObject fx_spark;
	public GameObject fx_grass;
	public GameObject fx_explode;
	public GameObject[] blastObjs;
	
	GameObject antennae;
	
	GameObject wakeSprayL;
	GameObject wakeSprayR;
	GameObject wakeSprayLB;
	GameObject wakeSprayRB;
	
	Light tailLightL;
	Light tailLightR;
	
	public bool botTurboAlwaysOn = false;
	
	GameObject turboFX;
	Vector2 addMouseOffsetPan = Vector2.zero;
	
	[System.NonSerialized]
	public bool pressingTurbo;		//Also covers the standard thrusting button (for flying vehicles)
	[System.NonSerialized]
	public bool turboActive;
	[System.NonSerialized]
	public bool superTurboActive;
	[System.NonSerialized]
	public bool muTurboActive;		//Set remotely by the server according to Actors and AI
	[System.NonSerialized]
	public float curSpeedFactor;
	

	float[] engineForceValues;
    float[] gearSpeeds;
	int currentGear = 0;
	[System.NonSerialized]
	public Vector3 relativeVelocity;
	

	[System.NonSerialized]
	public CarSound carSound;
	
	[System.NonSerialized]
	public Transform cockpit;
	[System.NonSerialized]
	public Transform cockpitCamPos;

	[System.NonSerialized]
	public float curSpeed = 0f;
	[System.NonSerialized]
	public float recordSpeed = 0f;
	
	
	// internal variables:
	[System.NonSerialized]
	public bool isFloating = false;
	[System.NonSerialized]
	public int cOnWater = 0;		// amt of frames that the car has been floating on water
	[System.NonSerialized]
	public bool isInLake=false;
	[System.NonSerialized]
	public float underwaterDepth;		// if greater than 0, then we are underwater to that value; else it is a negative value representing how high you are above the water line
	[SerializeField]
	float floatOffsetY = 0f;
	[SerializeField]
	GameObject wakeSeg;
	Vector3 prevWakeSegPos = Vector3.zero;
	int shiftFPS;
	
	bool pushUprightIfFlipped = false;
	[System.NonSerialized]
	public float engineThrottle = 0f;
	
	[Header("Jump")]
	public GameObject jumpTurboFX;
	bool pressingJump;
	[System.NonSerialized]
	public int cJumpFrames;
	int cJumpLock = 0;
	
	[Space(20)]
	AudioSource snd;
	AudioSource sndBoost;
	
	public bool isRaceBot=false;
	[System.NonSerialized]
	public int rankWon=0;
	[System.NonSerialized]
	public double rankWonElapsedTime = 0f;
	[System.NonSerialized]
	public bool useRayCol=false;		// if true, then place in state perverse gravity field

	
	[System.NonSerialized]
	public NetCar netcar;
	
	private bool turboDesired = false;
	private bool insideAllowCutting=false;
	[System.NonSerialized]
	public Transform inGravZone=null;
	public bool turboEnabled = true;
	[System.NonSerialized]
	public float turboJuice = 100f;
	protected float freezeThrottle;
	[System.NonSerialized]
	public bool isEscapeVehicle=false;	// is this a helicopter (or such) that is convoying victims in inside it?
	public int maxPassengers=1;
	public List<Player> passengers;
	public Transform passengerHoldZone;
	public GameObject pasZoneExplodeOnEntry;
	public bool addPassenger(Player passenger) {
		// Rejects when full or when the player is already aboard, so mass is never added twice.
		if(passengers.Count == maxPassengers || passengers.Contains(passenger))
			return false;
		
		// Check to see if something is parked on the passenger zone,
		// .. and allow this to explode it if we are very close to it (as if we ran it over):
		if(pasZoneExplodeOnEntry) {
			// Within about 14.1 units (squared 200).
			if((pasZoneExplodeOnEntry.transform.position-tf.position).sqrMagnitude < 200f)
				pasZoneExplodeOnEntry.SendMessage("explode");
		}
		
		passengers.Add(passenger);
		// Passenger mass is carried by the rigidbody. removePassenger subtracts the same amount,
		// so the passenger's mass must not change while aboard.
		rb.mass += passenger.curEntity.rb.mass;

		// A full pickup bot leaves at once.
		if(isPickUp && passengers.Count == maxPassengers && botBrain) {
			botBrain.intendFlyAway();
		}

		return true;
	}
	public bool removePassenger(Player passenger) {
		print("removePassenger:"+passenger.actorID);
		if(passengers.Count == 0 || !passengers.Contains(passenger)) {
			print("Cannot find passenger!");
			return false;
		}
		passengers.Remove(passenger);	
		rb.mass -= passenger.curEntity.rb.mass;
		print("REMOVED!");
		return true;
	}
	float emptyMass;


	//////// Wheel-related variables ////////
	[Header("Wheels")]
	SuperWheel[] superWheels;
	JointSpring spr;
	[System.NonSerialized]
	public WheelFrictionCurve frictCurve;
	
	public int wheelsOnGround;	// updated each FixedUpdate to a value 0 to 4
	
	float forwardStiffnessVelRatio = 0f;
	[System.NonSerialized]
	public float maxForwardStiffness = 0f;
	
	

	///// Initialization /////
	public override void init() {
		// Resets speeds and throttle, then finds the Exploder, centre of mass, lights and wheels
		// by child name.
		base.init();
		reachedRollTorqueGoal = true;
		throttle = 0;
		engineThrottle = 0;
		curSpeed = 0;
		recordSpeed = 0;

		isVehicle = true;
		
		// Mass before any passengers.
		emptyMass = rb.mass;
		rb.maxAngularVelocity = maxAngVel;
		
		// grab jetParams if 'jet'
		if(carType == CarType.Jet)
			jetParams = this.GetComponent<JetParams>();
		
		// get exploder component:
		superWheels = this.gameObject.GetComponentsInChildren<SuperWheel>();
		Transform exploderTF = tf.Find("Exploder");
		if(exploderTF) {
			exploder = exploderTF.GetComponent<ExploderObject>();
			// The first child of the Exploder object is the mesh that gets exploded.
			exploderObj = exploder.transform.GetChild(0).gameObject;
			exploderOrigWorldScale = exploderObj.transform.lossyScale;
			
			exploderObj.tag = "Exploder";
			
			exploderMeshOrientation = exploderObj.transform.localRotation;
			// Stored as a world-space offset at init and reapplied at deathPos without rotating
			// it.
			exploderObjOffset = exploderObj.transform.position - tf.position;
		}
		
		// assign custom center of mass:
		if(rb && tf.Find("CenterOfMass")) {
			// The scene marker overrides the rigidbody's computed centre of mass.
			rb.centerOfMass = tf.Find("CenterOfMass").localPosition;
		}
		else {
			// This branch also runs when a rigidbody exists but the marker is missing. It then
			// creates a marker at the computed centre.
			rb = this.GetComponent<Rigidbody>();
			if(rb == null) {
				rb = this.gameObject.AddComponent<Rigidbody>();
				rb.mass = 100f;
				print("TEMP assume mass 100");
			}
			Transform cmTF = new GameObject("CenterOfMass").transform;
			cmTF.parent = tf;
			cmTF.localPosition = rb.centerOfMass;
		}
		
		throttleCoef *= g.topSpeedCoef;
		
		netcar = this.GetComponent<NetCar>();
		
		// assign the lights: (optional)
		if(tf.Find("Body")) {
			if(tf.Find("Body").Find("Lights") && tf.Find("Body").Find("Lights").Find("TailLightL")) {
				tailLightL = tf.Find("Body").Find("Lights").Find("TailLightL").GetComponent<Light>();
				tailLightR = tf.Find("Body").Find("Lights").Find("TailLightR").GetComponent<Light>();
			}
			if(tf.Find("Body").Find("TurboFX")!=null)
				turboFX = tf.Find("Body").Find("TurboFX").gameObject;
		}
		
		if(tf.Find("Antennae") != null) {
			antennae = tf.Find("Antennae").gameObject;
		}
		
		if(isPickUp) {
			this.gameObject.tag = "PickUpCar";
		}
		if(superWheels.Length > 0) {
			frictCurve = superWheels[0].wheelCol.forwardFriction;
			maxForwardStiffness = frictCurve.stiffness;
		}
		
		if(isUniCar)
			rb.isKinematic = false;
		
		// Get sound effects object:
		carSound = transform.GetComponent<CarSound>();

		if(tf.Find("Body"))
			cockpit = tf.Find("Body").Find("Cockpit");
		if(cockpit)
			cockpitCamPos = cockpit.Find("CockpitCamPos");

		if(carType == CarType.Jet) {
			// Jets have special configuration for loading into the game:
			if(g.isPlayLevel && !isPickUp) {
				// Jets in a play level start at full throttle.
				throttle = 1f;
				engineThrottle = 1f;
			}
			else if(turboFX)
				turboFX.SetActive(false);
		}
		else {
			spr = new JointSpring();
		}
	}
	
	private void jump(bool fromGround) {
		// Ground jumps multiply by 100 times jumpInitForce; held boosts by 100 only. Mass 100,
		// jumpForce 1 and jumpInitForce 300 give 3,000,000 once against 10,000 per boost step.
		float xtraCoef = 100f;
		if(fromGround) {
			xtraCoef *= jumpInitForce;
			cJumpFrames = 0;
			carSound.jump();
			// Spin is cleared so the jump goes straight along the car's up axis.
			rb.angularVelocity = new Vector3(0, 0, 0);
			// Counted down once per FixedUpdate, so ground jumps are 50 physics steps apart.
			cJumpLock = 50;
		}
		rb.AddForce(tf.up * jumpForce * rb.mass * xtraCoef);		
	}


	public override void insertPlayer(Player driverPlayer) {
		base.insertPlayer(driverPlayer);
		
		// Make the player's soldier invisible while driving (in third person, we don't use it):
		if(driverPlayer.soldier)
			driverPlayer.soldier.toggleIsDriving(true);

		player.curEntity = this;
		player.drivingCar = this;
		player.isInCar = true;
		// Bots and the local player get the upright assist; jets never do.
		if(player.isBot || player.isClient) {
			if(carType != CarType.Jet)
				pushUprightIfFlipped = true;
		}
		
		if(g.hasPlanet)
			g.planet.assignPlayerRB(rb);

		if(carSound != null) {
			carSound.init();
			snd = this.gameObject.AddComponent<AudioSource>();
			sndBoost = this.gameObject.AddComponent<AudioSource>();


		}
		
		
		// load last-saved PlayerPrefs color choice
		if(player.isClient || g.isInGarage) {
			// 0 means no saved colour; saved values start at 1 and map to index value minus one.
			int colorNum = PlayerPrefs.GetInt(phpLogin.formLogin+"-carColor"+typeNum, 0);
			if(colorNum > 0) {
				// Since we just need the base colors (for now), just manually instantiate the MainMenu singleton only:
				GameObject.FindObjectOfType(typeof(MainMenu));
				MainMenu.carColorChoice = MainMenu.carColorChoices[colorNum-1];
				assignColor(MainMenu.carColorChoice);
			}
		}
	}
	
	public void ejectPlayer() {
		print("ejectPlayer");
		if(!player.canExitCar) {
			print("WARNING: ejectPlayer() called but player.canExitCar==false!  (ABORT)");
			return;
		}

		player.soldier.toggleIsDriving(false);
		
		carCam.enabled = false;
		
		player = null;
		hasPlayer = false;
		
		isPickUp = true;
		gun.isEnabled = false;
		
		turnOffEngine();
	}
	
	public void turnOffEngine() {	// happens when player is ejected (or exits)
		throttle = 0;
		engineThrottle = 0;
		turboActive = false;
		superTurboActive = false;
		steer = 0;
		if(carSound)
			carSound.stopTurbo();
		if(turboFX)
			turboFX.SetActive(false);
	}
	
	public override void showDamageBlast(PlayerEntity fromEntity, Vector3 pos, int weaponNum=0) {
		// Damage blast index 0 is for Blue shooters, 1 for all others.
		int i = fromEntity.player.teamNameEnum == TeamName.Blue ? 0 : 1;
		GameObject go = Instantiate(gun.weapons[weaponNum].projectilePrefab.GetComponent<mgProjectile>().damageBlasts[i]);
		// 60% of the way from the hit point toward the car centre.
		go.transform.position = Vector3.Lerp(pos, tf.position, 0.6f);
		go.AddComponent<InheritVelocity>().init(rb.velocity, 0.99f);
	}


	public void allPassengersJumpOut(bool alsoDestroyObj=false) {
		if(passengers.Count == 0)
			return;
		foreach(Player passenger in passengers) {
			rb.mass -= passenger.curEntity.rb.mass;
			IPassenger passSoldier = passenger.GetComponent<IPassenger>();
			passSoldier.jumpOutOfHoldZone(false);
			if(alsoDestroyObj) {
				print("Destroying: "+passenger.nickname);
				Destroy (passenger.gameObject);
			}
		}
		// Cleared after the loop, since removing during foreach would throw.
		passengers = new List<Player>();
	}
	
	Quaternion deathRot;
	protected override void explode(PlayerEntity.InjuryCause deathCause) {
		if(tf == null) return;

		// Captured before base.explode so respawn and debris use the live pose.
		deathPos = tf.position;
		deathRot = tf.rotation;
		base.explode(deathCause);
		
		allPassengersJumpOut(false);
		turnOffEngine();
		
		if(carSound != null)
			carSound.explode();
		
		if(jetParams != null) {
			jetParams.explode();
		}
		
		
		// Explosion:
		GameObject go=null;
		if(fx_explode) {
			go = Instantiate(fx_explode, deathPos, Quaternion.identity);

			if(deathCause == InjuryCause.Projectile && recentHitInfo != null && recentHitInfo.velocity != Vector3.zero) {
				// Blast direction is the average of the hit and death velocities, scaled to 40%.
				Vector3 vel = Vector3.Lerp(recentHitInfo.velocity, rbDeathVel, .50f);
				Explosion expl = go.GetComponent<Explosion>();
				expl.init(expl.force, expl.playerForceCoef, expl.radius, expl.damageCoef, vel * .4f);
			}

			foreach(Rigidbody rbCh in go.transform.GetComponentsInChildren<Rigidbody>()) {
				rbCh.velocity += rbDeathVel*0.5f;
			}
		}
		
		// blast objects (like flying tires):
		if(!optimized && blastObjs != null && blastObjs.Length > 0) {
			int i = 0;
			foreach(GameObject blastObj in blastObjs) {
				Vector3 pos = deathPos + new Vector3(0, 1, 0) + Random.onUnitSphere * 2f;
				// Tyre blast objects take the wheel at the same index, so there must be at least
				// as many wheels as blast objects up to the last tyre.
				if(blastObj.tag == "BlastTire") 
					pos = superWheels[i].transform.position + new Vector3(0,1,0);

				GameObject go2 = Instantiate(blastObj, pos, Quaternion.identity);
				if(blastObjRndForce != 0) {
					go2.GetComponent<Rigidbody>().AddForce((go2.transform.position - base.transform.position).normalized * blastObjRndForce);
					go2.GetComponent<Rigidbody>().AddForce(Random.onUnitSphere * blastObjRndForce);
				}
				go2.GetComponent<Rigidbody>().velocity += rbDeathVel;
				i++;
			}
		}

		
		// Player has died: (clear this player as driving this car until recreate() is called):
		if(player.isClient) {
			Player driver = player;	// leaving the car clears its player
			if(g && player.drivingCar && player.canExitCar) {
				player.soldier.driver.clientExitCar();
			}
			if (gun) gun.reset();
			
			if(driver.curEntity.health > 0f)
				driver.curEntity.updateHealth(0f,deathCause);
		}
		
		// Wheel exploder effect?
		if(exploder && exploderObj) {
			exploderObj.SetActive(true);
			exploderObj.transform.parent = null;
			
			// It is unparented above, so the scale read at init is restored as local scale.
			exploderObj.transform.localScale = exploderOrigWorldScale;
			exploderObj.transform.position = deathPos + exploderObjOffset;
			exploderObj.transform.rotation = deathRot;
			exploderObj.transform.Rotate(exploderMeshOrientation.eulerAngles);
			
			// Inherits the death velocity plus a lift of a third of the exploder force.
			exploderObj.GetComponent<Rigidbody>().velocity = rbDeathVel + Vector3.up * (exploder.Force/3f);
			
			exploder.ExplodeObject(exploderObj);
		}
		
	}
	
	Collider teamForceFieldCol;
	public void setActive(bool b) {
		base.setAlive(b);
		if(antennae != null)
			showChildren(antennae,b);
	}

	public void beginNextSoccarRound() {
		revive();

		int cTeamPlayers;
		int order = player.getTeamPositionIndex(out cTeamPlayers);
		// Spreads team members 8 apart around centre. Four players get -16, -8, 0 and 8.
		float xOffset = (-(cTeamPlayers/2f) + order) * 8;
		tf.Translate(xOffset, 0f, 0f);
		// Faces the world origin at its own height.
		tf.LookAt(Vector3.zero + Vector3.up * tf.position.y);
	}

	protected override void revive() {

		// Race bots stay dead from the kill-all phase on.
		if(isRaceBot && Game.chosenPhase >= Game.kPhaseKillAll) {
			print("Game.chosenPhase="+Game.chosenPhase+" so, ignoring revive()");
			return;
		}
		base.revive();
		
		turboJuice = 100;
		
		throttle = 0;
		engineThrottle = 0;
		cOnWater = 0;
		isInLake = false;
		
		gotoCheckpoint(deathPos);
		
		if(carType == CarType.Jet && jetParams.aircraftCarrier) {
			jetParams.aircraftCarrier.init(this);	// reassign jet to aircraft carrier
		}
		
	}
	
	/// <summary>
	/// Puts car back on the last checkpoint player drove through, or on the spawn point if
	/// the player hasn't reached his/her first checkpoint yet.
	/// </summary>
	public void gotoCheckpoint(Vector3 relativePos) {	//Originally, this function was there to find the closest PATH CONTROLPOINT... but now it's not..

		// Kept in step with revive: no respawn for race bots once kill-all starts.
		if(isRaceBot && Game.chosenPhase >= Game.kPhaseKillAll) {
			print("Game.chosenPhase="+Game.chosenPhase+" so, ignoring gotoCheckpoint()");
			return;
		}
		if(rb != null) {
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}
		
		if(player.isBot)
			botBrain.cStuckframes = 0;
	
		if(Game.playMode == PlayMode.FreeRoam) {
			print("No play mode, so push car high up into air");
			// Free roam just lifts the car 500 units and drops it.
			tf.position = new Vector3(tf.position.x, tf.position.y + 500, tf.position.z);
		}
		else {
			Transform resetTF = null;
			float minDist = 999999f;
			
			// Find spawn's zone GameObject (if no other spawn zone avail, continue to use player's origin spawn path):
			Transform spawnZones = null;
			if(GameObject.Find("spawns")) {
				spawnZones = GameObject.Find("spawns").transform;
			}
			
			if(spawnZones != null) {	// Classic Spawn Mode: (earlier it was only used by snow levels for some reason)
				if(player.isClient || player.isBot) {
					// TELEPORT CAR TO RESPAWN LOCATION:
					if(spawnZones!=null) {

						Vector3 genOffset = Vector3.zero;
						
						if(GameData.s.settings.isSoccarGame) {
							resetTF = player.teamNameEnum == TeamName.Blue ? spawnZones.Find("spawnPos_blue") : spawnZones.Find("spawnPos_red");
						} else {
							// FIND CLOSEST RESPAWN LOCATION THAT ISN'T TOO CLOSE:
							foreach(Transform t in spawnZones) {
								if(!t) break;
								if(t == prevRespawnTF) continue;
								float distX = Vector3.Distance(relativePos, t.position);
								// The chosen point must be farther than carMinRespawnPointDist yet
								// the closest such point. The previous respawn point is skipped,
								// so two deaths in a row use different points.
								if(distX > GameData.s.settings.carMinRespawnPointDist && distX < minDist) {
									minDist = distX;
									resetTF = t;
								}
							}
							
							float distToSpawn = Vector3.Distance(relativePos, spawnTF.position);
							// Falls back to the origin spawn when no point qualified, or when the
							// nearest one is more than 1.5x the distance to it. With spawn 100
							// away, a point 160 away loses. Otherwise the car is raised 15 and
							// shifted up to 10 sideways so close respawns do not stack.
							if(resetTF == null || minDist > distToSpawn*1.5f) {
								// Back to origin spawn:
								resetTF = spawnTF;
							} else {
								// Offset close spawns a little bit:
								genOffset = Vector3.up*15f + tf.right * Random.Range(-10f, 10f);
							}
						}
						
						if(resetTF!=null) {
							tf.position = resetTF.transform.position + genOffset;
							tf.rotation = resetTF.transform.rotation;
							prevRespawnTF = resetTF;
							tf.rotation = resetTF.transform.rotation;	// just incase genOffset is used..
						}
						// Any client or bot reaching this branch returns here, skipping the track
						// reset below.
						return;
					}
				}
			}
	
			if(g.gameState == GameState.Racing) {
				resetToTrack();
			}
			else if(spawnTF!=null) {
				tf.position = this.spawnTF.position;
				tf.rotation = this.spawnTF.rotation;
			}
		}
	}
	
	/// <summary>
	/// Shared by players and bots: snaps to a path point behind the current one, zeroing velocity
	/// first.
	/// </summary>
	public void resetToTrack() {	// used by both players AND bots
		print("resetToTrack()");
		if(rb) {
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}
		
		if(isRaceBot)
			botBrain.cStuckframes = 0;
		
		// Begin a few steps back to ensure we don't respawn on the finish line cube and cause immediate finishLine():
		curPathNum--;
		// Index 0 is never used as a respawn point.
		if(curPathNum<1) curPathNum = 1;
		
		if(g.resetCarOnRoadOnly && g.worldHasWater) {
			int waterInARow=0;
			// Walks backwards at most 999 points, stopping at point 1. The counter counts
			// consecutive road hits more than 1 unit above the water. Passing 10 stops the walk,
			// any other hit resets it, and a ray that hits nothing leaves it unchanged.
			for(int i=1; i<1000; i++) {
				curPathNum--;
				if(curPathNum<1) {
					curPathNum = 1;
					break;
				}
				
				RaycastHit hit;
				if(Physics.Raycast(g.paths.points[curPathNum].position+Vector3.up*10f, -Vector3.up, out hit, float.PositiveInfinity)) {
					if(hit.transform.name == "Collider_Road" || hit.transform.name == "road") {
						if(hit.point.y > g.water.transform.position.y+1f) {
							// Search next one:
							waterInARow++;
							if(waterInARow > 10) break;
							continue;
						}
					}
					waterInARow = 0;
				}
			}
		}
		
		// 2 units up so the wheels start above the path point.
		tf.position = this.g.paths.points[curPathNum].position + Vector3.up * 2;
		tf.rotation = this.g.paths.points[curPathNum].rotation;
	}
	
	public void assignTeam(string newTeamName) {
		
		newTeamName = newTeamName.ToLower();
		
		if(player.isClient && GameObject.FindGameObjectWithTag("ForceField-"+player.enemyTeamName)!=null) {
			GameObject ff = GameObject.FindGameObjectWithTag("ForceField-"+player.enemyTeamName).gameObject;
			ff.layer = LayerMask.NameToLayer("ForceField-on");
			ff.SendMessage("setOrigAlpha",0.2f);
		}
		else if(player.teamName.Length > 0 && GameObject.FindGameObjectWithTag("ForceField-"+player.teamName)!=null) {
			teamForceFieldCol = GameObject.FindGameObjectWithTag("ForceField-"+player.teamName).GetComponent<Collider>();
			
			// Prevent hitting own forcefield:
			foreach(Collider c in tf.root.GetComponentsInChildren<Collider>()) {
				// Wheel colliders still collide with the own-team force field.
				if(c.GetComponent<WheelCollider>() == null) {	// Allow wheel cols only..	This should be non-hardcodable but setting the ignore layers are a pain right now thanks to tagged MountPoints and dynamically spawned Trigger cols
					Physics.IgnoreCollision(c, teamForceFieldCol);
				}
			}
			Collider rootCol = tf.root.GetComponent<Collider>();
			if(rootCol != null) {
				print ("rootCol="+rootCol+"  IGNORE:"+teamForceFieldCol);
				Physics.IgnoreCollision(rootCol, teamForceFieldCol);
			}
		}
		
		// assign name
		base.SendMessage("setNameColor",player.teamName,SendMessageOptions.DontRequireReceiver);
		if(colorSkinnedRenderer != null)
			colorSkinnedRenderer.gameObject.SendMessage("setNameColor",player.teamName,SendMessageOptions.DontRequireReceiver);
		
		// Assign base color:
		{
			if(player.teamName == "blue") {
				assignColor(new Color(0.5f, 0.5f, 0.9f));
			} else if(player.teamName == "red") {
				assignColor(new Color(0.9f, 0.5f, 0.5f));
			} else {
				assignColor(Color.white);
			}
		}
		
		// change team color material (only if that part isn't an actual color):
		if(colorRenderers!=null) {
			foreach(MeshRenderer renderer in colorRenderers) {
				// Only materials whose name starts with ColorMe keep their tint; others take the
				// team material. Names shorter than seven characters throw.
				if(renderer.material.name.Substring(0,7) != "ColorMe") {
					renderer.material = newTeamName == "blue" ? blueMat : redMat;
				}
			}
		}

		if(carType == CarType.Jet) {
			if(newTeamName == "blue") {
				jetParams.assignTeam(TeamName.Blue);
			} else if(newTeamName == "red") {
				jetParams.assignTeam(TeamName.Red);
			}
		}
		
		if(!player.isClient && g.client!=null) {
			player.assignIsEnemy();
		}
	}
	public void assignColor(Color newColor) {
		int i = 0;
		if(colorRenderers==null)
			return;
		foreach(MeshRenderer renderer in colorRenderers) {
			foreach(Material mat in renderer.materials) {
				i++;
				// Tints only ColorMe materials, so the team materials from assignTeam are left
				// alone.
				if(mat.name.Substring(0,7) == "ColorMe") {
					mat.color = newColor;
				}
			}
		}
	}
	void OnTriggerExit(Collider col) {
		// Cars of disconnected players skip trigger handling.
		if(player == null) return;	// if car belonged to disconnected player, it is then scheduled to this collision event should not occur.
		
		if(player.isClient || player.isBot) {
			if(col.name == "AllowCutting") {
				insideAllowCutting = false;
				return;
			}
			else if(col.name == "GravZone") {
				inGravZone = null;
			}
		}
	}

	protected override void OnTriggerEnter(Collider col) {
		base.OnTriggerEnter(col);
		
		if(player == null) return;	// if car belonged to disconnected player, it is then scheduled to this collision event should not occur.
		
		if(player.isClient || player.isBot) {
			if(Game.playMode == PlayMode.Race) {
				// WRONG WAY! WRONG WAY!
				if(col.name == "ResetCube") {
					wrongWay();
				}
				else if(col.name == "AllowCutting") {
					insideAllowCutting = true;
				}
			}
			
			if(player.isClient&&passengers.Count>0) {
				// ENTER Victim Escape Zone
				if(col.name == "VictimEscapeZone") {
					foreach(Player pass in passengers) {
						rb.mass -= pass.curEntity.rb.mass;
						pass.GetComponent<Victim>().enterEscapeZone(false);
					}
					passengers = new List<Player>();
				}
			}
		}
	
		// Touching this collider kills the car at once.
		if(col.name == "Collider_Road_Bot") {
			print("HIT Collider_Road_Bot !!!");
			addHealth(-100f,InjuryCause.Suicide);
			return;
		}

		if(col.name == "Decal_Speed") {
			superTurboActive = true;
			turboJuice = 100f;
		}
	
		// A lap counts only after more than half the path points were met this lap. With 40 points
		// the count must reach 21.
		if(col.name == "FinishBox") {
			// FINISHED A LAP! Maybe.. (can't really tell -- this is done elsewhere)
			if(cPathsMetCurLap>Paths.s.points.Count/2)
				newLap();
		}
		else if(col.name == "CubeLoop_enter") {
			insideLoop = true;
		}
		else if(col.name == "CubeLoop_exit") {
			insideLoop = false;
		}
		else if(col.name == "GravZone") {
			inGravZone = col.transform;
			
		}
	}
	private void newLap() {
		int totalLaps = GameManagerRace.s.totalLaps;
		
		curLap ++;
		print (this.gameObject+": newLap: "+curLap);
		cPathsMetCurLap = 0;
		curPathNum = 0;
		// The race ends when curLap passes totalLaps.
		if(curLap > totalLaps) {
			finishLine();
		}
		else {
			// Lap messages only show in multi-lap races.
			if(player.isClient && totalLaps>1) {

				if(curLap==totalLaps)
					g.inform("Final Lap!");
				else
					g.inform("Lap "+curLap+" of "+totalLaps);
			}
		}
	}
	
	// Server-Side method unless the call for player at the end of the race: finishLine()
	public void finishLine() {	// Only applicable when Game.playMode==PlayMode.Race
		print("finishLine()");
		turnOffEngine();
		
		if(player.isClient) {
			StartCoroutine(g.setGameState(GameState.FinishRace));
			
			if(Game.isSinglePlayer) {
				GameManagerRace.s.saveClientXP();
			} else {
				print("IGNORING saveClientXP() .. is this really what we want to do here??");
			}
		}
		else if(isRaceBot && !player.botIsFinished) {
			netcar.rankWonBot(player.photonID); // this is a huge function of the mission/quest system: collects rank awards and exp to send back to client when client dies or at the end of race
			
			// Bot should remain finished throughout the race, or until map is changed:
			player.botIsFinished = true;
		}
	}
	
	public void updatePathPos() {						// Triggers BEFORE camera to allow soccar override
		if(Game.s.paths == null) return;

		int totalPaths = Paths.s.points.Count;
		int newPathNum = getPathNum ();
		if(curPathNum != newPathNum) {
			// Look-ahead wraps for multi-lap races and clamps to the last point otherwise. With 50
			// points, current 48 and look-ahead 5: 53 becomes 3, or 49 in a single-lap race.
			goalPathNum = curPathNum+GameManagerRace.s.numBotLookAheadPathPoints;
			if(goalPathNum >= totalPaths) {
				if(GameManagerRace.s.totalLaps > 1) {
					goalPathNum -= totalPaths;
				} else {
					goalPathNum = totalPaths-1;
				}
			}
			// A one-point advance adds 1 to cPathsMetCurLap. A jump from 10 to 13 adds 3.
			// FinishBox compares this count against half the point count.
			if(newPathNum > curPathNum) {
				cPathsMetCurLap += newPathNum - curPathNum;	// in case player skips ahead from heavy frame loss
			}
		}
		
		curPathNum = newPathNum;
	}
	private int getPathNum() {
		if(dbMode)
			return 0;
		
		int newPathNum = curPathNum;
		// Outside cut zones the path index moves at most one point per call, toward whichever
		// neighbour is nearer than the current point.
		if(newPathNum + 1 < Paths.s.points.Count) {	// not end of track
			if(insideAllowCutting) {	// inside cut zone.. find CLOSEST point ahead of curPath (assuming track bounces around a little here)
				return getClosestNextPointNum(100);
			}
			
			float distToCurPoint = Vector3.Distance(tf.position, Paths.s.points[newPathNum].position);
			
			float distToNextPoint = Vector3.Distance(tf.position, Paths.s.points[newPathNum+1].position);
			
			// Leaving the track by more than maxDistToTrack kills the local player outside free
			// roam.
			if(player.isClient && Game.chosenPhase != Game.kPhaseFreeRoam && distToCurPoint > Game.maxDistToTrack && distToNextPoint > Game.maxDistToTrack) {
				print("Too Far From Track!  Wrong Way!   distToCurPoint:"+distToCurPoint+"    isPlayer="+player.isClient);
				wrongWay();
			}
			
			
			float distToPreviousPoint;
			if(newPathNum >= 1) {
				distToPreviousPoint = Vector3.Distance(tf.position, Paths.s.points[newPathNum-1].position);
			} else {	// cannot go past this anyway..
				// Sentinel so point 0 is never stepped back from.
				distToPreviousPoint = 999999f;
			}
			
			if(distToCurPoint > distToNextPoint) {
				newPathNum ++;	// Going forward
			}
			else if(distToCurPoint > distToPreviousPoint) {
				newPathNum --;
				if(newPathNum < 0) newPathNum = 0;
			}
		}
		else if(GameManagerRace.s.totalLaps > 1) {
			print ("NEW LAP!");
			newPathNum = 0;
		}
		
		return newPathNum;
	}
	
	private int getClosestNextPointNum(int numAhead) {
		float closestDist = 999999;
		int closestNum = 0;
		// Scans at most numAhead points from curPathNum. Returns 0 if no point is nearer than
		// 999999.
		for(int i=curPathNum; i<Paths.s.points.Count; i++) {
			float distNext = Vector3.Distance(tf.position, Paths.s.points[i].position);
			if(distNext < closestDist) {
				closestNum = i;
				closestDist = distNext;
			}
			if(--numAhead <= 0)
				break;
		}
		return closestNum;
	}
	
	private void wrongWay() {
		
		// Inform player that he's going the wrong way:
		if(player.isClient) {
			string s = "WRONG WAY!";
			
			// The message is not repeated while it is still the last one shown.
			if(g.lastInformMsg != s)
				g.StartCoroutine(g.inform(s,0.5f,Color.red,false));
		}
		
		// Cause instant suicide:
		addHealth(-100f,InjuryCause.Suicide);
	}
	
	public override void startFreezeMode() {
		base.startFreezeMode();
		// Saved so stopFreezeMode can restore it.
		freezeThrottle = throttle;
		if(tailLightL!=null) {
			tailLightL.enabled = true;
			tailLightR.enabled = true;
		}
		
		if(turboActive) {
			carSound.stopTurbo();
			if(turboFX)
				turboFX.SetActive(false);
			
			turboActive = false;
			superTurboActive = false;
		}
		pressingTurbo = false;
		
		throttle = 0;
		steer = 0;
	}
	public override void stopFreezeMode() {
		base.stopFreezeMode();
		throttle = freezeThrottle;
	}

	private void checkRollStatus () {
		
		// Landing is only checked one second after the roll press, and needs at least two wheels
		// down. Until then no new roll or button jump is taken.
		timeSinceRoll = Time.time - timePressedRoll;
		
		if(!hasLandedSinceRoll){
			if(timeSinceRoll > 1f) {
				hasLandedSinceRoll = wheelsOnGround>=2;
			}
		}
		
		if(!hasLandedSinceRoll)
			return;
		if(Input.GetMouseButtonDown(1)) {
			if((player.cFreezeMode == 0)) {
				// With no steer and no throttle the button jumps instead of rolling, under the
				// same lock and ground rules as the Space jump.
				if(steer == 0f && throttle == 0f) {
					if(jumpEnabled && player.cFreezeMode==0 && cJumpLock==0) {
						if(wheelsOnGround>0 || isFloating) {
							jump(true);
						}
					}
					return;
				}
				
				isStuntRolling = true;	// new way to block steering
				rollForwardDir = this.tf.forward;
				
				pressingRoll = true;
				hasLandedSinceRoll = false;
				reachedRollTorqueGoal = false;
				rolledAngle = 0;
				timePressedRoll = Time.time;
				
				rollAxis = Vector3.zero;
				rollDir = Vector3.zero;	// new force to add in eventual direction of roll
				
				rb.angularVelocity = Vector3.zero;
				carSound.jump();
				
				// Left steer rolls about +forward, right about -forward. Throttle alone rolls
				// about right axes. Steer plus throttle keeps the side roll and blends forward or
				// back into the push.
				if(steer < 0) {
					rollAxis = Vector3.forward;
					rollDir = -Vector3.right;
				} else if(steer > 0) {
					rollAxis = -Vector3.forward;
					rollDir = Vector3.right;
				}
				if(throttle < 0) {
					if(steer == 0) {
						rollAxis = -Vector3.right;
						rollDir = -Vector3.forward;
					} else {
						rollDir += -Vector3.forward;
						rollDir = rollDir.normalized;
					}
				} else if(throttle > 0) {
					if(steer == 0) {
						rollAxis = Vector3.right;
						rollDir = Vector3.forward;
					} else {
						rollDir += Vector3.forward;
						rollDir = rollDir.normalized;
					}
				}
				
				// A diagonal roll direction was normalized to 1, so sideways rolls end up at
				// length 1.15.
				if(steer != 0) rollDir *= 1.15f;
			}
		}
	}
	
	/// <summary>
	/// The client's input is read here. The roll force waits for the next FixedUpdate through
	/// pressingRoll.
	/// </summary>
	void LateUpdate() {
		if(rollStuntEnabled && player != null && player.isClient) {
			checkRollStatus();
		}
	}
	
	private void updateRollStunt() {
		if(player.cFreezeMode == 0 && pressingRoll) {
			
			if(rollDir.z!=0) {
				// Slow down throttle in any significantly forward (or backwards) direction so it doesn't look like teleporting
				// This also helps to avoid player from hitting the very first rolled upside-down:
				Vector3 relVel = tf.InverseTransformDirection(rb.velocity);
				// Velocity components opposing the roll direction are zeroed before the kick so it
				// does not fight existing motion.
				if(Mathf.Sign(relVel.z) != Mathf.Sign(rollDir.z)) relVel.z = 0;
				if(Mathf.Sign(relVel.x) != Mathf.Sign(rollDir.x)) relVel.x = 0;
				rb.velocity = tf.TransformDirection(relVel);
			}
			
			// VelocityChange ignores mass, so every vehicle gets the same roll kick.
			rb.AddRelativeForce(rollDir * rollForceMag, ForceMode.VelocityChange);
			
			pressingRoll = false;
		}
		else {
			if(Time.time > 1f) {
				if(!reachedRollTorqueGoal) {
					// The roll is driven kinematically in fixed steps of rollTorqueMag degrees
					// until 330. With 8 that takes 42 steps (336 degrees), then a single torque
					// impulse hands the spin to physics.
					if(rolledAngle < 330f) {
						rolledAngle += rollTorqueMag;
						tf.Rotate(rollAxis*rollTorqueMag, Space.Self);
					}
					else {
						rb.AddRelativeTorque(rollAxis*rollTorqueMag, ForceMode.VelocityChange);
						reachedRollTorqueGoal = true;
						// Ends after 2 s, or earlier once two wheels touch down.
						cFinishRoll = 2f; // seconds until roll stabilization ends (unless we have landed before that)
					}
				}
				else if(isStuntRolling)
				{
					cFinishRoll -= Time.fixedDeltaTime;
					if(cFinishRoll <= 0f || wheelsOnGround >= 2) {
						isStuntRolling = false;
					}
					else if(steer == 0f) {	// roll flipping
						Quaternion prevTFRotRoll = tf.rotation;
						
						// Slowly rotate back towards forward (if you're not trying to move left or right):
						tf.LookAt(tf.position+rollForwardDir);
		
						// This code keeps car from drifting directly after rolling:
						Quaternion newRot = tf.rotation;
						// Partial blend back toward rollForwardDir each step. At 0.02 s steps and
						// finishRollForce 3 that is 6% per step.
						tf.rotation = Quaternion.Lerp(prevTFRotRoll, newRot, Time.fixedDeltaTime * finishRollForce);
					}
				}
			}
		}
	}
	
	private float cFinishRoll;
	private float rolledAngle = 0f;
	private float timeSinceRoll = 0;
	bool hasLandedSinceRoll = false;

	protected override void Update() {
		if(player == null) return;
		base.Update();
		
		if(player.cFreezeMode > 0) {
			steer = 0f;
			throttle = 0f;
			engineThrottle = 0f;
		} else {
			if(player.isClient) {
				turboDesired = false;
				
				if(Input.anyKey)
					player.timeOfLastActivity = Time.time;
				
				// While typing in chat, cars stop but jets keep their throttle.
				if(mgChat.s.isFocused) {
					steer = 0f;
					if(carType != CarType.Jet) {
						throttle = 0f;
					}

					if(pressingJump) {
						pressingJump = false;
						carSound.stopJump();
					}
				}
				else {
					if(Input.GetKey(KeyCode.Q)) {	// full left
						steer = -1f;
					} else {
						steer = Input.GetAxisRaw("Horizontal");
					}

					float throttleTarg = 0f;
				    if(carType == CarType.Jet) {	// slower throttle change for jets
					    throttleTarg = Input.GetAxisRaw("Vertical");
						if(throttleTarg==0 && Input.GetKey(KeyCode.Z)) {
							throttleTarg = 1f;
						}
					    // Jet throttle integrates over time and stays within 0..1; cars take the
					    // axis value directly.
					    throttle += throttleTarg*jetParams.jetThrottleRate*Time.deltaTime;
						throttle = Mathf.Clamp01(throttle);
				    }
				    else {	// one hundred percent throttle for non-jets:
						throttleTarg = Input.GetAxisRaw("Vertical");
						if(throttleTarg==0 && Input.GetKey(KeyCode.Z)) {
							throttleTarg = 1f;
						}
					    throttle = throttleTarg;
				    }
				
					if(carType == CarType.Car || carType == CarType.Boat) {
						if(Input.GetKey(KeyCode.Space) && jumpEnabled && player.cFreezeMode==0) {
							pressingJump = true;
						}
						else {
							if(pressingJump) {
								pressingJump = false;
								carSound.stopJump();
							}
						}
					}
					else if(carType == CarType.Jet && jumpEnabled) {
							if(Input.GetKey(KeyCode.R) || Input.GetKey(KeyCode.Space)) {
								// Jet climb and descent change velocity directly along the jet's
								// up axis.
								rb.velocity += tf.up * jumpForce * Time.deltaTime;
							}
							if(Input.GetKey(KeyCode.F)) {
								rb.velocity -= tf.up * jumpForce * Time.deltaTime;
							}
					}
				}
			}
		}
			
		if(this.tailLightL != null) {
			tailLightL.gameObject.SetActive(throttle < 0 || isBraking);
			// The right light follows the left.
			tailLightR.gameObject.SetActive(tailLightL.gameObject.GetActive());
		}

		// (does not apply to Bandits)
		if(!player.isBot && turboJuice > 0 && throttleJuiceCost > 0) {
			// Throttle draws juice for non-bots when throttleJuiceCost is positive.
			turboJuice -= Time.deltaTime*turboJuiceBurnRate*throttleJuiceCost*Mathf.Abs(throttle);
		}
		
		// Update turbo on/off status:
		if(isAlive && turboEnabled) {
			
			// Determine turbo desire:
			if(player.isClient) {
				// - Player's used the standard turbo key
				// -	Forward key is pressed (applies to cars only, jets use their special autopilot takeoff)
				// -	Desired to take off ASAP
				if(turboEnabled && !mgChat.s.isFocused) {
					if(carType == CarType.Jet) {
						if(jetParams.autoTurboOnRunway && jetParams.isOnRunway) {
							turboDesired = true;
						} else if(Input.GetAxisRaw("Vertical") > 0f || Input.GetKey(KeyCode.Z)) {
							turboDesired = true;
						}
					}
					else if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || (isTank && Input.GetKey(KeyCode.Space))) {
						turboDesired = true;
					}
				}
			}
			else if(Game.isSinglePlayer) {
				// Bots:
				if(player.isBot) {
					if(botTurboAlwaysOn)
						turboDesired = true;
					else if(carType == CarType.Jet || wheelsOnGround>=2) {
						// Bots only start turbo with juice above 90. Once on, they keep it while
						// juice stays above 10 and steering is under 0.05.
						if(turboJuice > 90f || turboDesired) {	// activate turbo immediately at beginning of race
							if(turboJuice > 10f && Mathf.Abs(steer) < .05f) {
								turboDesired = true;
							} else {
								turboDesired = false;
							}
						} else {
							turboDesired = false;
						}
					}
				}
			} else {
				// Net Players:
				turboDesired = muTurboActive;
			}
			
			if(superTurboActive)
				turboDesired = true;
				
			if(turboDesired) {
				if(turboJuice > 0) {
					if(turboActive) {
						turboJuice -= Time.deltaTime*turboJuiceBurnRate;
						if(superTurboActive)
							turboJuice -= Time.deltaTime*turboJuiceBurnRate;
					}

					// Super turbo burns at double rate and drops out below 20 juice.
					if(superTurboActive && turboJuice < 20f) {
						superTurboActive = false;
					}

					if(turboJuice < 0f) {
						turboJuice = 0;
						if(turboActive)
							carSound.stopTurbo();
					}
				}
				
				// Starting needs more than 20 juice while running continues down to 0. The gap
				// stops turbo flickering on and off near empty.
				if(!turboActive && turboJuice > 20f) {
					carSound.startTurbo();
					pressingTurbo = true;	//used for bots too, to know whether they are pressing turbo or shift-to-drift or gunPanning
					turboActive = true;
				}
				pressingTurbo = true;	
			}
			else {
				if(pressingTurbo && turboActive)
					carSound.stopTurbo();
				turboActive = false;
				superTurboActive = false;
			}
			
			// Recharge turbo:
			if(!turboActive && turboJuice < 100f) {
				if(player.isBot)
					turboJuice += Time.deltaTime*turboJuiceRechargeRateBot; 
				else
					turboJuice += Time.deltaTime*turboJuiceRechargeRate;
			}

			if(turboJuice <= 0f) {
				if(turboActive)
					carSound.stopTurbo();
				turboActive = false;
				superTurboActive = false;
			}
			
			// Update thrust if on turbo:
			if(carType != CarType.Jet && turboActive)
				throttle = 1;
			
			// Update Turbo FX:
			if(turboFX) {
				turboFX.SetActive(turboActive);
			}
		}
	}
	
	void OnCollisionStay (Collision col) {
		if(player == null) return;
		if(!player.isClient) {
			return;
		}
		// Runway contact does no damage.
		if(carType == CarType.Jet && jetParams.isOnRunway) {
			return;
		}
		
		if(health <= 0) {
			return ;
		}
		// Reset each contact frame.
		cFramesSinceCol = 0;
		if(col.collider == teamForceFieldCol) {
			print (tf.name+":"+col.transform.name);
			print ("is forcefield collision!");
		}
		
		// Contact damage grows with impact speed and time in contact. Relative speed 20 with coef
		// 0.01 costs 0.2 health per second.
		float damage = -(col.relativeVelocity.magnitude * colliderDamageCoef * Time.deltaTime);
		addHealth(damage,InjuryCause.Suicide);
		
		if(health <= 0) {	// suicide
			player.selfDestruct("Committed Suicide!");
		}
	}
	
	void FixedUpdate() {
		
		if(player == null) return;
		base.FixedUpdate();
			
		// Frozen or dead cars skip all driving physics.
		if(player.cFreezeMode > 0 || !isAlive) {
			return;
		}
		
		cFramesSinceCol ++;

		relativeVelocity = tf.InverseTransformDirection(rb.velocity);
		// Horizontal speed in the car's own frame; vertical motion is excluded.
		curSpeed = new Vector3(relativeVelocity.x,0f,relativeVelocity.z).magnitude*speedometerCoef;
		if(curSpeed > recordSpeed)
			recordSpeed = curSpeed;
			
		// 50 units per second forward or backward gives 1.0.
		curSpeedFactor = Mathf.Abs(relativeVelocity.z/50f);
		
		if(!isVehicle) return;

		if(g.gameState == GameState.Racing)
			updatePathPos();
		
		isBraking = false;
		// Braking means throttle held back while moving forward or stopped.
		if(throttle < 0 && relativeVelocity.z >= 0) {
			isBraking = true;
		}

		if(rollStuntEnabled) {
			updateRollStunt();
		}
		
		// sticktoGround
		if(stickToGroundMag > 0f && player.isClient && reachedRollTorqueGoal) {
			// Layer index to bit mask for the raycast.
			int layerMask = 1 << LayerMask.NameToLayer("Ground");
			RaycastHit hit;
			if(Physics.Raycast(new Ray(tf.position, -tf.up), out hit, 10, layerMask)) {
				groundHit = hit;
				Vector3 dif = tf.position - hit.point;
				// Pulls down only within 3 units of ground and when the car's up axis has a world
				// y of 0.1 or less, i.e. tipped past about 84 degrees or upside down.
				if(dif.sqrMagnitude < 3*3 && tf.up.y <= 0.1f) {
					rb.AddRelativeForce(Vector3.down * stickToGroundMag * curVelocityMag, ForceMode.VelocityChange);
				}
			}
		}
		
		// jump
		bool isJumping = false;
		if(jumpEnabled && player.cFreezeMode==0 && pressingJump && (carType == CarType.Car || carType == CarType.Boat)) {
			if(cJumpLock==0 && (wheelsOnGround>0 || isFloating)) {
				jump(true);
				isJumping = true;
			}
			else if(turboJuice > 0) {
				// Post-increment: after a ground jump resets the count to 0, frames 0 through
				// maxJumpFrames get boosted. With 10 that is 11 boost steps, each costing twice
				// the turbo burn rate.
				if(cJumpFrames++ <= maxJumpFrames) {
					jump(false);
					turboJuice -= Time.deltaTime*turboJuiceBurnRate*2f;
					if(turboJuice <= 0) {
						carSound.stopTurbo();
					}
					isJumping = true;
				}
			}
		}

		if(jumpTurboFX && jumpTurboFX.GetActive() != isJumping) {
			jumpTurboFX.SetActive(isJumping);
		}
		
		// update underwater/floating status:
		if(g.hasPlanet) {
			underwaterDepth = Game.s.waterY + floatOffsetY - distToPlanet;
		} else {
			underwaterDepth = Game.s.waterY + floatOffsetY - tf.position.y;
		}
		if(insideUnderwaterTunnel || underwaterDepth <= 0) {
			cOnWater = 0;
			isFloating = false;
		} else {
			// under water this frame (must wait 2 frames to start floating):
			cOnWater ++;		// # of frames car has been floating, used to cutoff initial floating (but allow for emptying)
			isFloating = hasFloatTires;
			
			// Only the first frame in water can splash, and only when falling faster than 10. On a
			// planet this is measured in the planet's frame.
			if(cOnWater == 1) {
				if((!g.hasPlanet && rb.velocity.y < -10) || (g.hasPlanet && g.planet.tf.InverseTransformVector(rb.velocity).y < -10)) {
					carSound.splash();
					if(fx_splash)
						Instantiate(fx_splash, tf.position, Quaternion.identity);
				}
			}
			Vector3 newVel = rb.velocity;
			newVel *= waterFrict;
			// The multiply above already scaled y, so y is damped twice. With 0.93 that is about
			// 0.865 per step vertically against 0.93 horizontally.
			newVel.y *= waterFrict;
			
			// The velocity write is guarded and falls back to zero on an exception.
			try {
				rb.velocity = newVel;
			}
			catch {
				print("OOPS! Physics went bonkers!  Reseting!");
				rb.velocity = Vector3.zero;
			}
			rb.angularVelocity *= waterFrict;
			
			if(isAlive && waterDmg > 0) {
				if(player.isClient || player.isBot) {
					// Water damage grows with speed and has a floor. waterDmg 30 costs 60 per
					// second at rest and 300 at speed 8.
					addHealth(-waterDmg*(curVelocityMag+2f)*Time.deltaTime, InjuryCause.Suicide);
					if(health <= 0) {
						player.selfDestruct("Drowned!");
					}
				}
			}
		}
		
		if(isFloating&&cOnWater>0) {	// floating:
			// Water thrust uses the horizontal forward direction, so pitch does not push the boat
			// up or down.
			rb.AddForce(mgExtensions.ClampY0(tf.forward) * throttle * throttleCoef * rb.mass * 30);
			if(underwaterDepth > 0) {
				// Vertical damping happens twice here. The second factor is 1 - 2*clamp01(depth):
				// depth 0.25 halves vertical speed, depth 0.5 zeroes it, and depth 1 or more gives
				// -1, reversing it.
				rb.velocity = rb.velocity.newY(rb.velocity.y * waterDampY * 0.99f);
				
				// dampen bouncing:
				rb.velocity = rb.velocity.newY(rb.velocity.y * (1f - Mathf.Clamp01(underwaterDepth)*2));
				
				tf.Rotate(-Vector3.right * relativeVelocity.magnitude*waterBankingX);
				tf.Rotate(-Vector3.forward * mgExtensions.ClampY0(relativeVelocity).magnitude * rb.angularVelocity.y * waterBankingZ);
				// Buoyancy is proportional to depth: 0.5 under gives 20 times mass.
				rb.AddForce(localPlanetUp * (underwaterDepth * rb.mass * 40));
				
				Quaternion prevTFRot = tf.rotation;
				Vector3 lookAtPos = tf.position + tf.forward;
				lookAtPos.y = tf.position.y;
				tf.LookAt(lookAtPos, localPlanetUp);
				// Eases toward level by waterUprightSpringCoef each step.
				tf.rotation = Quaternion.Slerp(prevTFRot, tf.rotation, waterUprightSpringCoef);
				
				// Depth damps pitch and roll spin while yaw spin is kept, so boats still turn.
				float initRotY = rb.angularVelocity.y;
				rb.angularVelocity *= (1f - Mathf.Clamp01(underwaterDepth*waterDepthAngDamp));
				
				rb.angularVelocity = mgExtensions.newY(rb.angularVelocity,initRotY);
			}

		}
		
		// Keeps the counter above 0 while in a lake even when above the water line.
		if(isInLake) cOnWater++;	// make sure isInLake implies cOnWater > 0 ..
		
		if(!optimized && wakeSeg != null) {
			updateBoatGraphics(relativeVelocity);
		}
		
		if(scaleWithDist && !player.isClient) {
			// Remote cars grow with camera distance, capped at scaleWithDistMax. At distance 2500
			// with coef 4 the scale is 2.
			float distScaleF = distToCam * 0.0001f * scaleWithDistCoef;
			float distScale = Mathf.Clamp(1f+distScaleF, 1f, scaleWithDistMax);
			tf.localScale = new Vector3(distScale, distScale, distScale);
		}
		
		if(carType == CarType.Jet && isAlive) {
			calculateJetForces();
			
			if(player.isClient) {
				// Handle runway logic:
				if(jetParams.isOnRunway) {
					throttle = 1f;	// engage jet turbo automatically while on runway
					jetParams.timeSinceRunway = 0f;
					// Refreshed every runway frame so the blend above starts from the exact exit
					// pose.
					jetParams.exitRunwayRot = tf.localRotation;
					// sanity check: reset if huge distance..
					if(Vector3.Distance(tf.position, jetParams.aircraftCarrier.transform.position) > 600f) {
						jetParams.isOnRunway = false;
						print("WARNING: Player is faraway from its runway, yet still thinks we are on runway! (FIXING)");
					}
				} else {
					jetParams.timeSinceRunway += Time.deltaTime;
					float rampTime = 1.2f;
					if(jetParams.timeSinceRunway < rampTime) {
						// Over 1.2 s after leaving the runway, rotation blends from the last
						// runway rotation and vertical speed ramps up from 0. This avoids a pitch
						// snap at the ramp end.
						tf.localRotation = Quaternion.Lerp(jetParams.exitRunwayRot, tf.localRotation, jetParams.timeSinceRunway/rampTime);
						rb.velocity = new Vector3(rb.velocity.x, Mathf.Lerp(0, rb.velocity.y, jetParams.timeSinceRunway/rampTime), rb.velocity.z);
					}
				}
			}
			
			
			if(player.isClient||player.isBot) {
				Vector3 aimedLookPos;
				Ray goalRay = new Ray(tf.position, tf.forward);
				Vector2 mousePos = Input.mousePosition;
				Vector2 offsetMousePos = Vector2.zero;
				float mousePercentX = 0;
				float mousePercentY = 0;
				if(player.isClient) {
					if(jetParams.isOnRunway) {
						// Position mouse towards runway:
						mousePos = new Vector2(Screen.width/2f, Screen.height*0.6f);
					} else if(PauseMenu.isVisible) {
						// Position mouse towards forward when in menu (doesn't look cool to bank the opposite way!)
						mousePos = new Vector2(Screen.width/2f, Screen.height/2f);
					}
					// Clamped to the screen, then shifted so the centre is 0: range -0.5 to +0.5.
					mousePercentX = Mathf.Clamp(mousePos.x, 0, Screen.width) / Screen.width  - .5f;// range is -.5 to +.5
					mousePercentY = Mathf.Clamp(mousePos.y, 0, Screen.height) / Screen.height - .5f;// range is -.5 to +.5
					if(PauseMenu.isVisible && !CarCam.viewModeCockpit) {
						// Position mouse upwards when in cockpit view to increase visibility of being outside the cockpit:
						mousePercentY = .02f;
					}
					// Half of 1920 by 1080, so a cursor at the screen edge maps to the same offset
					// at any resolution.
					offsetMousePos.x = 960f * mousePercentX;
					offsetMousePos.y = 540f * mousePercentY;	// This assumes 1920x1080 as the resolution
					goalRay = Camera.main.ScreenPointToRay(g.screenCenter+offsetMousePos);
					aimedLookPos = goalRay.GetPoint(1000);
				} else {	// NetCar or BotCar:
					offsetMousePos = botBrain.getSteerVector();
					mousePercentX = offsetMousePos.x;
					mousePercentY = offsetMousePos.y;
					aimedLookPos = tf.position + tf.forward * 100f;
				}
				Quaternion aimedRot = Quaternion.LookRotation(aimedLookPos-tf.position, localPlanetUp);
				
				// Position player to mouse cursor:
				bank = 0;
				// Banking only applies with no wheels down, so a taxiing jet stays level.
				if(wheelsOnGround == 0) {
					bank = -mousePercentX * jetParams.mouseSensitivity.x;
					bank = Mathf.Clamp(bank, -jetParams.bankingClamp.x, jetParams.bankingClamp.x);	// bot force turn around should be much quicker/closer than player, because bots need to readjust before hitting ground
				}
				float pitch = Mathf.Clamp(-mousePercentY*jetParams.mouseSensitivity.y, -jetParams.bankingClamp.y, jetParams.bankingClamp.y);
				aimedRot.eulerAngles = new Vector3(pitch, aimedRot.eulerAngles.y, aimedRot.eulerAngles.z);
				
				// Speed up rotation while airborne:
				float jetRotSpeed = jetParams.jetRotSpeed;
				
				// (may need to place underwater check here)
				if(cOnWater > 0) {
					jetRotSpeed *= jetParams.underwaterSteerFrict;
					bank *= jetParams.underwaterSteerFrict;
					rb.velocity *= jetParams.underwaterFrict;
				}
				
				// Rotation slows with forward speed but never below 0.1.
				jetRotSpeed -= Mathf.Abs(relativeVelocity.z) * 0.0001f * jetParams.rotSpeedToVelCoef;
				if(jetRotSpeed < 0.1f) {
					jetRotSpeed = 0.1f;
				}
				
				// Do actual lerping of rotation (more slowly if gun is panning):
				if(gun && gun.isPanning) {
					if(CarCam.viewModeCockpit) {
						tf.Rotate(-mousePercentY*jetRotSpeed*0.18f*Time.deltaTime, 0, 0);
						tf.Rotate(0, 0, -mousePercentX*jetRotSpeed*0.12f*Time.deltaTime);
					} else {
						// Clamps the quaternion's raw x component, not an angle.
						aimedRot = new Quaternion(Mathf.Clamp(aimedRot.x, -.3f, .2f), aimedRot.y, aimedRot.z, aimedRot.w);
						tf.localRotation = Quaternion.Lerp(tf.rotation, aimedRot, jetParams.jetRotSpeed * Time.deltaTime);
					}
				} else {	// regular operation:
					tf.localRotation = Quaternion.Lerp(tf.rotation, aimedRot, jetRotSpeed * Time.deltaTime);
					if(bank != 0) {
						tf.RotateAround(tf.position, tf.forward, (bank*jetParams.jetBankZCoef)*jetRotSpeed*.75f);
						tf.RotateAround(tf.position, tf.right, -(Mathf.Abs(bank*jetParams.jetBankXCoef)*jetRotSpeed*.75f));	// nose darts into bank
					}
				}
			}
		}
		
		isOffroad = false;
		int nOnGround = 0;
		if(superWheels != null) {
			foreach(SuperWheel wheel in superWheels) {
				if(wheel.onGround) {
					// Set whenever any wheel reports onGround, whatever the surface.
					isOffroad = true;
					nOnGround ++;
				}
			}
		}
		if(isOffroad && g.isSlowerOffroad) {
			// The coefficient is applied once per grounded wheel, so the slowdown compounds. 0.99
			// with four wheels gives about 0.961 of horizontal speed per step.
			for(int i=1; i<=nOnGround; i++) {
				rb.velocity = new Vector3(rb.velocity.x*g.slowerOffroadCoef, rb.velocity.y, rb.velocity.z*g.slowerOffroadCoef);
			}
		}
		
		// jumpLock update
		if(cJumpLock>0) cJumpLock--;
		
		
		// << ALL FRICTION (VEHICLE MOVEMENT) >>
		//wheelFrict
		if(reachedRollTorqueGoal && applyForces)
		{
			if(steer != 0 && carType == CarType.Jet) {
				if(wheelsOnGround>0) {
					// Jet steering
					if(Mathf.Abs(throttle) < minSteerThrottle) {
						// Unity's Mathf.Sign returns 1 for 0, so a zero throttle becomes
						// +minSteerThrottle, never negative.
						throttle = Mathf.Sign(throttle) * minSteerThrottle;	// can turn but we should still throttle a little to steer
					}
					// Steer torque scales with mass so heavier jets turn at the same rate.
					float steerTorque = steer * rb.mass * steerCoef;
					float jetRotSpeed = 1f;

					// (May need to place underwater check here)
					if(cOnWater > 0) {
						jetRotSpeed *= waterFrict;
					}

					jetRotSpeed -= Mathf.Abs(relativeVelocity.z) * 0.0001f * rotSpeedToVelCoef;
					if(jetRotSpeed < 0.1f) {
						jetRotSpeed = 0.1f;
					}

					rb.AddRelativeTorque(0f, steerTorque * jetRotSpeed, 0f);
				}
				else {	// trim while airborne
					rb.AddRelativeTorque(0f, steer * rb.mass * steerCoef * 0.4f, 0f);
				}
				
				// Add xtra downforce on steability..
				rb.AddForce(-tf.up * rb.mass * Mathf.Abs(tf.InverseTransformVector(rb.angularVelocity).y) * xtraDownForceOnSteer);
			} else {
				// Slow down angular velocity on any kind of vehicle, when there is no steering going on
				Vector3 velAng = rb.angularVelocity;
				// Without steering, yaw spin keeps steerDampCoef of itself each step: 0.9 loses
				// 10%.
				velAng.y *= steerDampCoef;
				rb.angularVelocity = velAng;
			}
		}
		
		//wheelFrict
		if(carType == CarType.Jet && applyForces) {
			// << JET >>
			if(throttle != 0)
			{
				// Slowly take off if at full throttle:
				Vector3 throttleToAdd = tf.forward * rb.mass * throttle * throttleCoef;
				rb.AddForce(throttleToAdd);
			}
		}
		else {
			// << CAR BODY & JETS WHEN NOT ON THROTTLE >>
			// while on ground+forward+hitting the brake, slow faster: (car body only..?)
			if(wheelsOnGround > 0) {
				// Throttle against the current direction on the ground decays engine force and
				// bleeds 5% speed per step.
				if(relativeVelocity.z > 0 && engineThrottle < 0) {
					engineThrottle *= 0.9f;
					if(applyForces)
						rb.velocity *= 0.95f;
				} else if(relativeVelocity.z < 0 && engineThrottle > 0) {
					engineThrottle *= 0.9f;
					if(applyForces)
						rb.velocity *= 0.95f;
				}
			}
			
			// engineThrottle settles where growth equals decay: e = 0.97*t*c/0.03. Throttle 1 with
			// coef 1 converges toward about 32.3.
			engineThrottle += throttle * throttleCoef;
			engineThrottle *= 0.97f;
		}
		
		if(turboActive) {
			if(carType != CarType.Jet) {
				engineThrottle += throttle * turboThrottleCoef;
				if(superTurboActive)
					engineThrottle += throttle * g.superTurboCoef;
			}
			// Give turbo beef while airborne:
			if(applyForces && wheelsOnGround == 0) {
				Vector3 throttleToAdd = tf.forward * rb.mass * turboThrottleCoef*airborneThrottleCoef;
				// Airborne turbo push scales with remaining juice: 100 gives twice the base force,
				// 50 gives 1x.
				throttleToAdd *= (turboJuice/50);
				rb.AddForce(throttleToAdd);
			}
		}
		
		// Allow to flip a car right side up again:
		if(applyForces && pushUprightIfFlipped && reachedRollTorqueGoal) {	// <-- fails when car reestablishes itself anyway
			Quaternion prevTFRot = tf.rotation;

			if(!g.hasPlanet) {

				Vector3 fwd = tf.forward;
				Vector3 side = tf.right;
				Vector3 eulerAngs = tf.localEulerAngles;

				if(wheelsOnGround < 4) {	// on hill (or flipped) cars just don't look right
					Vector3 upDirTarg = Vector3.up;
					
					if(wheelsOnGround == 0) {	// airborn
						// slowly keep cars facing forwards while airborne
						Vector3 lookAtPos = tf.position + tf.forward;
						lookAtPos.y = tf.position.y;
						tf.LookAt(lookAtPos, localPlanetUp);	// |. note: dangerous.. consider rigidbody LookRotation and MoveRotation instead
						// Airborne cars ease toward level heading by airUprightSpringCoef each
						// step.
						tf.rotation = Quaternion.Slerp(prevTFRot, tf.rotation, airUprightSpringCoef);
					}
				}
			
			
				// push steering wheels down while airborne
				if(maxForwardStiffness > 0) {
					// Clamped to 0..1 as WheelFrictionCurve stiffness.
					frictCurve.stiffness = Mathf.Clamp01(maxForwardStiffness - (relativeVelocity.z * forwardStiffnessVelRatio));
				}
			}
		}
		
		//wheelToScrewFrict
		if(applyForces && reachedRollTorqueGoal && wheelsOnGround > 0) {
			Vector3 relVel = tf.InverseTransformVector(rb.velocity);
			// Sideways slip kill scales inversely with squared speed. With wheelSlipCoef 1, a
			// speed of 10 gives 1/100 = 0.01, so 99% of sideways velocity stays. Below speed 1 the
			// ratio passes 1 and sideways velocity is zeroed. At zero speed with a positive
			// coefficient, float division yields infinity, which also takes the zeroing branch.
			float wallAmt = (wheelSlipCoef / relVel.sqrMagnitude);
			if(wallAmt > 1) {
				wallAmt = 1f;
				relVel.x = 0;
			} else {
				relVel.x *= (1f-wallAmt);
			}
			
			rb.velocity = tf.TransformVector(relVel); 
		}
	}
	
	private void updateBoatGraphics(Vector3 relativeVelocity) {
		if(!g.worldHasWater) return;

		if(cOnWater > 0) {
			// Wake segments go down every 3.4 to 4.2 units, sitting 0.2 above the water surface.
			if(Vector3.Distance(prevWakeSegPos, tf.position) > 3f+Random.Range(1f,3f)*0.4f) {
				// Place down wake segment:
				GameObject wakeSegGO = Instantiate(wakeSeg, tf.position, tf.rotation);
				wakeSegGO.GetComponent<WakeSeg>().setParent(this);
				wakeSegGO.transform.position = new Vector3(tf.position.x, g.water.transform.position.y+0.2f, tf.position.z);
				wakeSegGO.transform.localEulerAngles = new Vector3(-90, tf.localEulerAngles.y, 0);
				prevWakeSegPos = tf.position;
			}
		}
		
	}
	
	private void calculateJetForces() {
		if(g.hasPlanet) {
			if(g.planet.playerFrict == 0) {
				// A planet with zero playerFrict disables all jet forces, not just lift.
				return;	// no jet movement in atmosphere
			}
		}
		if(!player.isClient && jetParams.isOnRunway) {
			print(this.netID.ToString() +" isOnRunway!");
		}
		if(jetParams.isOnRunway) {
			// While on the runway vertical velocity is held at 0 and no lift or drag is applied.
			rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
			return;
		}
		Vector3 relVel = tf.InverseTransformDirection(rb.velocity);
		// Only forward motion produces lift. Reversing or sliding backwards gives 0.
		float forwardSpeed = Mathf.Max(0f, relVel.z);
		// Calculate jet lift:
		float aerodynamic = 0f;
		if(forwardSpeed > 0) {
			aerodynamic = Vector3.Dot(base.transform.forward, rb.velocity.normalized);
			// Squared alignment: flying 45 degrees off the nose gives 0.5, sideways gives 0.
			aerodynamic *= aerodynamic;
			
			float aerodynAmt = jetParams.aerodynamicEffect;
			if(g.hasPlanet) {
				aerodynAmt *= g.planet.playerFrict;
			}
			// Velocity is pulled toward the nose direction by how well it already lines up.
			// Vector3.Lerp clamps the factor to 0..1, so large speeds just snap fully.
			rb.velocity = Vector3.Lerp(rb.velocity, base.transform.forward * forwardSpeed, aerodynamic * forwardSpeed * aerodynAmt * Time.deltaTime);
			
		}
		
		Vector3 lift = relVel.z * tf.forward;
		if(wheelsOnGround > 0 || cOnWater > 0) {
			// Wheels or water add extra upward lift with forward speed for take-off.
			lift.y += relVel.z * jetParams.groundedLiftCoef;
		}
		
		if(g.hasPlanet) {
			lift *= g.planet.playerFrict;
		}
		
		rb.AddForce(lift * jetParams.jetLiftCoef);
		
		// Pylon:
		if(GameData.s.settings.jetHeightLimit > 0 && rb.position.y > GameData.s.settings.jetHeightLimit) {
			// Spring pushing down in proportion to height above the limit: 10 units over gives 10
			// times mass.
			rb.AddForce(-Vector3.up * (rb.position.y - GameData.s.settings.jetHeightLimit) * rb.mass);
		}
		
		
		//other drag
		Vector3 newVel = rb.velocity;
		newVel.x *= airFrict;
		
		// Vertical drag applies only without gravity; otherwise y keeps its speed.
		if(!rb.useGravity)	// hack for dealing with aircraft carrier and pickups
			newVel.y *= airFrict;
				
		newVel.z *= airFrict;
		rb.velocity = newVel;
	}
	
}
}
