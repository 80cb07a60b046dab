/*
 * The on-foot soldier entity. insertPlayer links it to its Player, chooses the client or the
 * networked gunventory, enables the nav components for bots and sets up the client camera. For the
 * client, Update smooths the camera over jumps, crouches and steps, fits the body capsule to the
 * camera height, and handles cursor lock, scroll zoom between the near and far camera points, aim
 * mode and manual reload. FixedUpdate holds dead bodies still and runs the death camera, or turns
 * bots. explode spawns a ragdoll, and revive respawns by parachute 50 units up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.AI;

namespace Zalritor
{
    public class mgSoldier : PlayerEntity
    {
        [Header("Soldier ------------------------------------------")]



        [Header("Animation")]
        public bool isReloadController;
        public Animator animHands;
        public string animReload_Name = "Reload_b";
        public string animSelectWeapon_Name = "WeaponType_int";
        public UnityEvent OnEnterFirstPerson;
        public UnityEvent OnEnterThirdPerson;
        public GameObject bodyMesh;

        [Space(10)]
        public Transform camAimPosTF;
        /// <summary>
        /// Cached in Awake; both Update and LateUpdate skip aim repositioning when it is false.
        /// </summary>
        bool hasCamAimPos;
        public Transform camJumpPosTF;
        public Transform camCrouchPosTF;
        public Transform camPosNearTF;
        public Transform camPosFarTF;

        [Space(10)]
        public GameObject hideHeadObj;

        [Header("Cam")]
        public bool allowThirdPersonMode = true;
        public float smoothVerticalCam = 0.25f;
        public bool startCamInFirstPerson = true;
        public float camPosScrollSensitivity = 1f;
        public float hideHeadPerc = 0.7f;

        [Header("While Driving")]
        public MonoBehaviour[] offWhileDrivingComps;
        public GameObject[] offWhileDrivingObjs;
        public Collider[] offWhileDrivingCols;

        [Space(15)]
        public GameObject animDeathBodyObj;
        public GameObject ragdollObj;



        [HideInInspector]
        public bool isOnWater;
        [HideInInspector]
        public bool isClimbing;
        [HideInInspector]
        public mgThirdPersonCharacterSimple character;
        [HideInInspector]
        public Driver driver;

        /// <summary>
        /// Main camera transform, set lazily by resetClientCam. The client branches of Update and
        /// FixedUpdate dereference it, so resetClientCam must have run first.
        /// </summary>
        Transform camTF;
        bool isDriving;
        bool isAiming;


        /// <summary>
        /// Zoom fraction between camPosNearTF (0) and camPosFarTF (1), always kept within 0..1.
        /// </summary>
        float camInterpolatePos = 0f;

        // The Soldier's gunventory differs from the
        // other limited vehicle players in that
        // the Soldier's player must support both
        // one person local game AND the ability to
        // broadcast equipment ability to the Client
        // and Bots that are also being rendered
        //
        // This shouldn't be move into a separate
        // gunventory child class because then we
        // would need to create 3 more child classes
        // for each of the main vehicles (Flying,
        // Ground, and Water) -or- add even more
        // complicated logic to the main gunventory.
        // It's much easier to make use of "late
        // static typing"...
        // otherwise known as the baby developer's
        // nightmare when it comes to bugs! ;-)
        public GunventoryClient gunventoryClient;
        [SerializeField]
        private Gunventory gunventoryNet;
        /// <summary>
        /// Points to exactly one of the two gunventories, chosen in insertPlayer by isClient; it is
        /// null until then.
        /// </summary>
        public Gunventory gunventory { get; private set; }

        /// <summary>
        /// Camera world position at the end of the previous client Update, used for the dy step.
        /// resetClientCam and teleport reseed it so that a jump in position is not read as motion.
        /// </summary>
        Vector3 prevCamPos;
        Transform deadBodyTF;

        public bool onLadder { get; set; }
        public float onLadderHeight { get; set; }

        // Use this for initialization
        new protected void Awake()
        {
            base.Awake();

            // Zeroing x and z leaves only the y and w parts, a rotation about the vertical axis,
            // so the soldier starts upright.
            Quaternion q = transform.rotation;
            q.x = 0;
            q.z = 0;
            transform.rotation = q;

            hasCamAimPos = camAimPosTF != null;
        }


        void OnDestroy()
        {
            // We've deleted the original client player entity
            // that controlled mgSoldier
            OnEnterFirstPerson.RemoveAllListeners();
            OnEnterThirdPerson.RemoveAllListeners();
        }

        public override void insertPlayer(Player _player)
        {
            base.insertPlayer(_player);
            _player.soldier = this;
            _player.canExitCar = true;

            // The client gets a Driver component, and every other player is moved to the "Player"
            // layer.
            if (_player.isClient)
            {
                driver = gameObject.AddComponent<Driver>();

            }
            else
            {
                gameObject.layer = LayerMask.NameToLayer("Player");
            }
            character = GetComponent<mgThirdPersonCharacterSimple>();


            if (_player.isClient)
            {
                resetClientCam();
            }
            resetAnim();


            // Exactly one gunventory object stays active, matching the one gunventory now refers
            // to.
            if (_player.isClient)
            {
                gunventory = gunventoryClient;
                gunventoryClient.gameObject.SetActive(true);
                gunventoryNet.gameObject.SetActive(false);
            }
            else
            {
                gunventory = gunventoryNet;
                gunventoryNet.gameObject.SetActive(true);
                gunventoryClient.gameObject.SetActive(false);
            }

            // do any bots
            GetComponent<NavMeshController>().enabled = _player.isBot;
            GetComponent<NavMeshAgent>().enabled = _player.isBot;
        }



        void resetAnim()
        {
            if (animHands)
                animHands.SetInteger(animSelectWeapon_Name, 1); // pistol default
        }


        /// <summary>
        /// While driving, every listed component, object and collider is switched off, with null
        /// entries skipped, and the rigidbody becomes kinematic. On leaving the car, control
        /// returns to this entity and the client camera and animator are reset.
        /// </summary>
        public void toggleIsDriving(bool b)
        {
            print("soldier toggleIsDriving: " + b);
            isDriving = b;
            player.isInCar = isDriving;

            foreach (MonoBehaviour comp in offWhileDrivingComps)
                if (comp) comp.enabled = !isDriving;

            foreach (GameObject obj in offWhileDrivingObjs)
                if (obj) obj.SetActive(!isDriving);

            foreach (Collider col in offWhileDrivingCols)
                if (col) col.enabled = !isDriving;

            GetComponent<Rigidbody>().isKinematic = isDriving;

            if (!isDriving)
            { // just got out the car
                player.curEntity = this;
                player.drivingCar = null;

                if (player.isClient)
                    resetClientCam();


                resetAnim();
            }

        }
        /// <summary>
        /// The carCam steps must come first. setFirstPersonMode(true) or doMouseScroll(-1) then
        /// sets the view mode; from zoom 0, the scroll of -1 switches to third person and pushes
        /// camInterpolatePos to 1. After that the camera is parented under "CamHolder", placed at
        /// camPosNearTF's local offset and given identity rotation.
        /// </summary>
        void resetClientCam()
        {
            if (!camTF) camTF = Camera.main.transform;
            prevCamPos = camTF.position;

            if (!carCam) carCam = tf.GetComponent<CarCam>();
            carCam.enabled = true; // must call these methods
            carCam.init();  // explicitly since they are
            carCam.startCam(); // usually activated through Player's update()

            if (startCamInFirstPerson)
                setFirstPersonMode(true);
            else
                doMouseScroll(-1f);

            camTF.parent = tf.Find("CamHolder");
            camTF.localPosition = camPosNearTF.localPosition;
            print("camTF.localPosition=" + camTF.localPosition);
            camTF.localRotation = Quaternion.identity;
        }


        public override void startFreezeMode()
        {
            base.startFreezeMode();
        }
        public override void stopFreezeMode()
        {
            base.stopFreezeMode();
            // Leaving freeze mode hides the cursor again once the base class has finished.
            Game.setCursor(false);
        }


        /// <summary>
        /// Sets the reload flag, and stopReloadAnim clears it one second later.
        /// </summary>
        public void reloadGunAnim()
        {
            if (animHands)
            {
                animHands.SetBool(animReload_Name, true);
                Invoke("stopReloadAnim", 1.0f);
            }
        }
        void stopReloadAnim()
        {
            if (animHands) animHands.SetBool(animReload_Name, false);
        }

        // Update is called once per frame
        protected override void Update()
        {
            // Server-side player might be null
            if (player == null) return;
            // are we still alive?
            if (!isAlive) return;


            // base.Update runs for every living player; all the code below it runs only for the
            // client while on foot.
            base.Update();
            if (!player.isClient) return;
            if (player.isInCar) return;

            // Apply Smooth Dynamic Camera Movement
            Vector3 camChildEndPos = Vector3.zero;
            if (!character.isGrounded)
                camChildEndPos = camJumpPosTF.localPosition;
            else if (character.inputIsCrouching)
                camChildEndPos = camCrouchPosTF.localPosition;

            // dy is how far the camera rose or fell since the last frame; a move of more than 1
            // unit is treated as a cut and snaps the holder.
            float dy = (camTF.position.y - prevCamPos.y); // elevator effect base value
            if (Mathf.Abs(dy) > 1f)
            {
                // camera must have switched target vehicle, dont smooth
                camTF.parent.localPosition = camChildEndPos;
            }
            else
            { // yes smooth camera action
                // The lerp factor is deltaTime*3, so at 60 fps the holder covers about 5% of the
                // remaining gap each frame.
                Vector3 pos = Vector3.Lerp(camTF.parent.localPosition,
                            camChildEndPos,
                            Time.deltaTime * 3f);

                // elevator effect (dy)
                if (!character.curJumping && character.isGrounded)
                    pos.y -= dy * (1f - Mathf.Clamp01(Time.deltaTime * smoothVerticalCam));

                // When grounded and not jumping, most of this frame's rise is subtracted: with
                // smoothVerticalCam 0.25 at 60 fps the clamp is about 0.004, so about 99.6% of dy
                // is cancelled and the camera eases after steps instead of snapping.
                camTF.parent.localPosition = pos;
            }


            
            //---- Make the character look lower if you are close to the ground
            character.bodyCol.height = Mathf.Clamp(camTF.position.y - tf.position.y,
                        character.capsuleColStartHeight*0.01f,
                        character.capsuleColStartHeight);
            // The capsule height was just clamped to between 1% and 100% of its starting height,
            // based on the camera's height above the feet. Centring it at half that height keeps
            // its bottom at the feet.
            character.bodyCol.center = Vector3.up * character.bodyCol.height / 2f;


            // A left click re-locks the cursor only when the options menu is closed and the cursor
            // is not already locked.
            if (Input.anyKey
                && Input.GetMouseButtonDown(0)
                && !Game.optionsMenuVisible
                && Cursor.lockState != CursorLockMode.Locked)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Game.setCursor(false);
            }

            var scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0f)
            {
                doMouseScroll(scroll);
            }

            // The entry steps run only on the frame aim starts, because isAiming latches: first
            // person is forced, the camera moves to the aim point, and an ArmControllerScript gun
            // sets the aimed FOV.
            if (Input.GetMouseButton(1))
            {
                // ENABLE AIM MODE
                if (!isAiming)
                {
                    isAiming = true;

                    setFirstPersonMode(true);

                    if (hasCamAimPos)
                        camTF.position = camAimPosTF.position;

                    // zoom camera in if player will be using a sniper rifle
                    if (gun
                        && gun.curGunController.GetType() == typeof(ArmControllerScript))
                    {
                        // GetType() == typeof requires the exact type, so a subclass of
                        // ArmControllerScript does not get the aimed FOV.
                        g.cam.cam.fieldOfView = ((ArmControllerScript)gun.curGunController).ShootSettings.aimedFOV;
                    }
                }
            }
            else
            {
                // On release, FOV is restored and doMouseScroll(1) runs. From any zoom with
                // sensitivity 1, that drives camInterpolatePos to 0 and the camera to the near
                // point.
                if (isAiming)
                {
                    // DISABLE AIM MODE
                    isAiming = false;
                    g.cam.restoreFOV();

                    setFirstPersonMode(true);

                    doMouseScroll(1);
                }
            }

            // Reload Gun Manual Input
            // - Arm Units
            if (isReloadController && Input.GetKeyDown(KeyCode.R))
            {
                // Manual reload applies only to weapons[0], and only on soldiers flagged
                // isReloadController.
                gun.weapons[0].reload(gun);
            }

            prevCamPos = camTF.position;
        }

        /// <summary>
        /// While the right button is held, this runs after Update has moved the camera holder and
        /// pins the camera back onto the aim point every frame.
        /// </summary>
        void LateUpdate()
        {
            if (!hasCamAimPos) return;
            if (player == null || !player.isClient) return;
            if (Input.GetMouseButton(1))
            {
                camTF.position = camAimPosTF.position;
            }
        }

        public bool inFirstPersonMode { get; private set; }
        /// <summary>
        /// Third person is refused when it is not allowed, and an unchanged mode returns early, so
        /// the enter events fire only on a real change.
        /// </summary>
        private void setFirstPersonMode(bool b)
        {
            if (!allowThirdPersonMode && !b)
            {
                print("Oops!  Trying to set ThirdPerson Mode but allowThirdPersonMode==" + allowThirdPersonMode);
                return;
            }

            if (inFirstPersonMode == b) return;


            // The flag is set before doMouseScroll(1), so the nested setFirstPersonMode(true) that
            // call makes returns at the equality check.
            inFirstPersonMode = b;

            if (inFirstPersonMode)
            {
                doMouseScroll(1);

                if (hideHeadObj)
                    hideHeadObj.SetActive(false);
                OnEnterFirstPerson.Invoke();
            }
            else
            {
                if (hideHeadObj)
                    hideHeadObj.SetActive(true);
                OnEnterThirdPerson.Invoke();
            }
        }
        /// <summary>
        /// A positive scroll zooms in, because the offset is negated. Example with sensitivity 1
        /// and hideHeadPerc 0.7: from 0, a scroll of -0.1 sets third person and gives 0.1, which
        /// jumps to 0.7. From 0.7, a scroll of +0.1 gives 0.6, which snaps to 0 and switches to
        /// first person. Nothing here runs when third person is disallowed.
        /// </summary>
        private void doMouseScroll(float mouseScroll)
        {
            if (!allowThirdPersonMode) return;

            if (mouseScroll < 0f)
                setFirstPersonMode(false);

            float camDirectedOffset = -mouseScroll * camPosScrollSensitivity;

            camInterpolatePos += camDirectedOffset;
            camInterpolatePos = Mathf.Clamp01(camInterpolatePos);

            // Go all the way below the hide head threshold?
            // Or at least from not so low?
            if (camDirectedOffset < 0 && camInterpolatePos < hideHeadPerc)
            {
                camInterpolatePos = 0f;
                setFirstPersonMode(true);
            }
            else if (camDirectedOffset > 0 && camInterpolatePos < hideHeadPerc)
            {
                camInterpolatePos = hideHeadPerc;
            }

            // The camera's world position is placed along the line from the near point to the far
            // point.
            camTF.position = Vector3.Lerp(camPosNearTF.position, camPosFarTF.position, camInterpolatePos);
        }

        protected override void FixedUpdate()
        {
            if (player == null) return;
            // While dead or frozen the body is held still. Dead, not frozen, the client camera
            // detaches, backs off and slowly rises over the ragdoll.
            if (!isAlive)
            {
                rb.velocity = Vector3.zero;

                if (player.isClient && player.cFreezeMode == 0)
                {
                    // y is captured first, so the last line overrides any height change from
                    // LookAt and Translate; the camera rises 1.5 units per second.
                    float y = camTF.position.y;
                    float moveUpSpeed = 1.5f;

                    if (camTF.parent != null)
                    {
                        // This runs on the first dead step only, while the camera is still
                        // parented: it moves 6 units along its own forward axis, then detaches.
                        camTF.Translate(0, 0, 6);
                        camTF.parent = null;
                    }
                    if (deadBodyTF)
                    {
                        // The camera looks at a point 1 unit above the ragdoll root and backs away
                        // from it at 4 units per second.
                        camTF.LookAt(deadBodyTF.position + Vector3.up);
                        camTF.Translate(0, 0, -4 * Time.fixedDeltaTime);
                    }

                    camTF.position = camTF.position.newY(y + (Time.fixedDeltaTime * moveUpSpeed));
                }

                return;
            }


            base.FixedUpdate();

            // The soldier counts as on water whenever it is at or below the water level.
            if (tf.position.y <= Game.s.waterY)
                isOnWater = true;
            else
                isOnWater = false;


            if (player.isBot)
                FixedUpdateBot();
        }
        /// <summary>
        /// Within 15 units of the client (225 is 15 squared), or within 3 s of its last shot, a bot
        /// that is also within 2 vertical units of the client turns toward the client on the
        /// horizontal plane. The turn speed triples to 9 if it shot within the last 2 s. Otherwise
        /// the bot turns toward its apparent velocity. Read inside FixedUpdate, Time.deltaTime is
        /// the fixed step, so with a 0.02 s step a speed of 3 slerps 6% of the way each step.
        /// </summary>
        private void FixedUpdateBot()
        {
            float sqrDistFromClient = Vector3.SqrMagnitude(tf.position - g.client.tf.position);
            float timeSinceShot = Time.time - gun.timeOfLastShot;


            float overallTurnSpeed = 3f;

            if (sqrDistFromClient < 225f
                    || timeSinceShot < 3f)
            { // face client

                if (Mathf.Abs(tf.position.y - g.client.tf.position.y) < 2f)
                {
                    if (timeSinceShot < 2f)
                        overallTurnSpeed *= 3f; // turn as quick as possible

                    Quaternion frontRot = tf.localRotation;
                    tf.LookAt(new Vector3(g.client.tf.position.x, tf.position.y, g.client.tf.position.z));
                    tf.localRotation = Quaternion.Slerp(frontRot, tf.localRotation,
                        overallTurnSpeed * Time.deltaTime);
                    return;
                }
            }



            // face current direction
            var curRot = tf.localRotation;

            // newY keeps the target at the bot's own height, so only its yaw changes.
            tf.LookAt((tf.position + apparentVel).newY(tf.position.y));
            tf.localRotation = Quaternion.Slerp(curRot, tf.localRotation, overallTurnSpeed * Time.deltaTime);

        }




        protected override void explode(InjuryCause deathCause)
        {
            base.explode(deathCause);
            // The rest is skipped when tf is null once base.explode has run.
            if (tf == null) return;

            // The ragdoll root gets four times rbDeathVel. The limb recorded in lastImpact gets
            // the impact impulse at hitPoint, offset from that limb's position; a negative index
            // means no limb was recorded.
            RigAssembly obj = Instantiate(ragdollObj, tf.position, tf.localRotation).GetComponent<RigAssembly>();
            deadBodyTF = obj.joints[0];
            obj.joints[0].GetComponent<Rigidbody>().velocity = rbDeathVel * 4;



            if (lastImpact.rigAssemblyIndex >= 0)
            {
                Rigidbody rb = obj.joints[lastImpact.rigAssemblyIndex].GetComponent<Rigidbody>();
                rb.AddForceAtPosition(lastImpact.impactDir, rb.position + lastImpact.hitPoint, ForceMode.Impulse);
            }

            // The current gun and the client's reticle stay hidden until revive shows them again.
            gunventory.currentGun.gameObject.SetActive(false);
            if (player.isClient) CanvasGame.s.centeredReticle.SetActive(false);

        }
        public void beginNextRound()
        {
            revive();
        }
        protected override void revive()
        {
            base.revive();


            // Only client and bot soldiers parachute back in; after that the client camera and
            // hand animator are reset, and the gun is shown.
            if (player.isClient || player.isBot)
            {
                parachuteSpawn();
            }
            if (player.isClient)
            {
                resetClientCam();
            }

            resetAnim();


            gunventory.currentGun.gameObject.SetActive(true);
            if (player.isClient) CanvasGame.s.centeredReticle.SetActive(true);
        }

        public void parachuteSpawn()
        {
            Vector3 newPos = Vector3.zero;

            // Without spawnTF the base is the world origin. A bot spawns around the client's
            // position whenever a client exists.
            if (spawnTF)
            {
                newPos = spawnTF.position.ClampY0();
            }

            if (g.hasClient && player.isBot)
                newPos = g.client.tf.position;

            // A random offset from mgExtensions.rnd over soldierRespawnArea is added, plus 50
            // units of height for the parachute drop.
            newPos += mgExtensions.rnd(Vector3.one, GameData.s.settings.soldierRespawnArea, true) + Vector3.up * 50f;
            teleport(newPos);
        }

        void teleport(Vector3 newPos)
        {
            tf.position = newPos;

            // Bots are snapped onto the nearest NavMesh point when they have a NavMeshController.
            if (player.isBot)
            {
                NavMeshController navMeshController = GetComponent<NavMeshController>();
                if (navMeshController)
                    navMeshController.placeOnNearestNavMeshPoint();
            }

            if (player.isClient)
            {
                // The camera is a child and moved with the soldier, so reseeding prevCamPos keeps
                // the teleport out of the next frame's dy.
                prevCamPos = camTF.position;
            }
        }

    }
}
