/*
 * Acts as the scene-wide hub of a Unity car and combat game. A single Game component, reachable
 * through the static s, gathers the scene's managers, flags, bases, audio sources, HUD text and
 * player list in Awake. It also holds many static settings that other code reads without a
 * reference. Start sets up a local player for play-test levels, and setGameState is the state
 * machine that startGameState, startFirstRound, endRound and resetFlagRound all feed. Team scores
 * live in instance fields and, on the master client of a multiplayer room, are copied into Photon
 * room custom properties by updateTeamStats. Update counts frames, keeps a rolling FPS average and
 * handles the Escape and mute keys.
 */
using System;
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI;
using System.Linq; 
using CodeStage.AntiCheat.Detectors;
using UnityEngine.SceneManagement;
using Terrax;

namespace Zalritor {
    /// <summary>
    /// Awake fetches GameManager, BotManager, DebriManager, mgChat, MainMenu, phpLogin and
    /// GameAudio with GetComponent, so those components are expected on this same GameObject.
    /// </summary>
    public class Game : MonoBehaviour
    {
        public static string title;
        public static string gameVersion;
        public static string displayVersion;
        /// <summary>
        /// Set in Awake to whichever Game woke last. The static helpers setCursor and
        /// setCursorHover test it before reading its fields.
        /// </summary>
        public static Game s;
        
        public bool startInEditorTestMapMode;
        public static bool isWebBuild = false;
        /// <summary>
        /// Starts as an empty lambda so setGameState can invoke it without a null check. Listeners
        /// attach with +=.
        /// </summary>
        public static Action<GameState> onStateChange = a => { };
        public static bool inEditorTestMapMode = false;
        public static bool isSinglePlayer = false;
        /// <summary>
        /// Default that Awake replaces with the phpFolder value from GameData settings.
        /// </summary>
        public static string phpFolder = "php";
        public static string returnToLobbyState = "";
       
        // Words considered profane to be denied from use in chat and username creation.
        public static string badWords = "(hitl|hiti|hltl|hlti|bitch|bich|asshole|fag|niger|niga|fucku|fcku|fucky|fcky|fuck|dick|cunt)";
        public static string badWordsRemovePortion = "(hitl|hiti|hltl|hlti|bitch|bich|asshole|fag|nig|fuk|fuck|dick|cunt)";
        
        public static int netVersion = 2;
        public static float xpCoef = 1f;
        public static bool chatEnabled = true;
        public static bool carPickupEnabled = false;
        public static int curMapLevelNum = 0;
        public static bool showMenu = false;

        /// <summary>
        /// Serialized backing value for targetFrameRate. Outside the editor, Awake applies a
        /// positive value as the frame cap and treats zero or below as uncapped (-1).
        /// </summary>
        [Space(10)]
        public int _targetFrameRate = 60;
        /// <summary>
        /// Last value pushed through the property. OnValidate compares against it to notice
        /// Inspector edits of _targetFrameRate.
        /// </summary>
        private int prevTargetFrameRate;
        /// <summary>
        /// The setter writes the backing field, the tracker and Application.targetFrameRate
        /// together, so a new value takes effect at once.
        /// </summary>
        public int targetFrameRate
        {
            get { return (_targetFrameRate); }
            set
            {
                _targetFrameRate = value;
                prevTargetFrameRate = value;
                Application.targetFrameRate = _targetFrameRate;
            }
        }

        /// <summary>
        /// Unity calls this in the editor when a serialized value changes. Routing a changed
        /// _targetFrameRate through the property pushes it to Application.targetFrameRate and keeps
        /// the tracker in step.
        /// </summary>
        private void OnValidate()
        {
            if (_targetFrameRate != prevTargetFrameRate)
            {
                targetFrameRate = _targetFrameRate;
                prevTargetFrameRate = targetFrameRate;
            }
        }

        public static string login = "";
        public static int curRank = 0;

        public static int totalRacers = 6;
        public bool playerResetEnabled = false;
        public bool hasSculptableTerrain = false;
        /// <summary>
        /// Filled by InitScreenResolutions with the display's 16:9 modes, or with every mode when
        /// none match. It is indexed by playerPreferredScreenResolutionIndexPlusOne minus one.
        /// </summary>
        public Resolution[] screenResolutions;

        /// <summary>
        /// Water-level marker. When it is active, Awake reads its local Y scale as the water radius
        /// on planet worlds, or its world Y position otherwise.
        /// </summary>
        public Transform assignWaterY;
        /// <summary>
        /// Start sets this true for play levels that contain a UniCraft map maker or an active
        /// object tagged Player.
        /// </summary>
        public static bool netOff = false;

        /// <summary>
        /// This and the manager fields below are filled in Awake by GetComponent on this
        /// GameObject.
        /// </summary>
        [HideInInspector]
        public GameManager gameManager;
        [HideInInspector]
        public BotManager botManager;
        [HideInInspector]
        public CarManager carManager;
        [HideInInspector]
        public DebriManager debriManager;
        [HideInInspector]
        public mgChat chat;
        [HideInInspector]
        public MainMenu mainMenu;
        [HideInInspector]
        public phpLogin _phpLogin;
        /// <summary>
        /// Set in the Results state to the winning team's base object, or null on a tie. Its
        /// Fireworks child is then activated.
        /// </summary>
        [HideInInspector]
        public GameObject winningBase;
        [HideInInspector]
        public bool isInGarage;
        [HideInInspector]
        public bool isInLobby;
        [HideInInspector]
        public bool autoReportHackOff;

        public static bool upgradesEnabled = true;

        //-------------------------
        [HideInInspector]
        public Vector2 screenCenter;
        public static int maxUpgradeLevelPerStat = 8;

        public bool isSlowerOffroad = false;
        public bool jetsCanGrabFlag = false;
        public float assignMaxDistToTrack;
        public bool worldHasWater = false;
        /// <summary>
        /// Persisted to PlayerPrefs under CarChoiceNum by setChosenCarNum, and passed to
        /// Player.init when Start adopts a pre-placed player.
        /// </summary>
        public static int chosenCarNum = 0;
        public static string chosenMapName = "";
        public static int curPlayerLevel = 0;
        public static float playerOptimizeDist = 0;
        public static int qualityLevel = 5;

        /// <summary>
        /// Compared with the kPhase constants. kPhaseFreeRoam clears the clock and hides the rank
        /// text when Racing begins.
        /// </summary>
        public static int chosenPhase = 1;
        /// <summary>
        /// Reassigned in Awake to 2 when hasGarage is set and 1 otherwise, then subtracted from the
        /// loaded scene index to give curMapLevelNum.
        /// </summary>
        public static int offsetLevelNum = 2;
        public static int mainMenuNum = 1;
        public static int speedometerVers = 0;
        public bool skidmarksEnabled = true;
        public float topSpeedCoef = 1;
        public float superTurboCoef = 1.2f;
        public float carHandlingCoef = 1;
        public float slowerOffroadCoef = 0.995f;
        public static float maxDistToTrack = 250f; 
        public static float flagWinBonusCoef = 500f;
        public static float distBetweenBasesFlagWinBonusCoef = 0.0005f;
        public static float xpEarnedForKillingFlagHolderCoef = 2.5f;
        public bool carsCanGrabFlag = true;
        /// <summary>
        /// Read by flagCaptured. When true, a capture drops both flags; when false, only the
        /// capturer's attached flag is dropped.
        /// </summary>
        public bool flagCapturesDropBothFlags = true;
        
        /// <summary>
        /// Awake applies this as Physics.gravity along world Y, so -20 gives a downward
        /// acceleration of 20 units per second squared.
        /// </summary>
        public float assignGravity = -20f;
        public float spawnProtectionSecs = 5f;
        public bool resetCarOnRoadOnly = true;
         
        /// <summary>
        /// Advanced by one in every Update call, while cFrameFixed advances once per FixedUpdate.
        /// </summary>
        public int cFrame;
        public int cFrameFixed;
        /// <summary>
        /// When this is null, setCursor uses the system cursor and never applies a reticle texture.
        /// </summary>
        public Texture2D cursorReticle;
        public Texture2D cursorHover;
        [HideInInspector]
        public float distBetweenBases = 0;
        /// <summary>
        /// Records the last asDefault value given to setCursor.
        /// </summary>
        public static bool cursorIsDefault = true;

        /// <summary>
        /// Keeps this very low default unless Awake finds an active assignWaterY. On planet worlds
        /// it then holds a radius rather than a height.
        /// </summary>
        public float waterY = -999999f;
        public float bulletWaterDepth = 1f;

        /// <summary>
        /// playMode and arenaMode are static copies of the Inspector's assignPlayMode and
        /// assignArenaMode, made in Awake so static code can read the mode.
        /// </summary>
        public static PlayMode playMode;
        public PlayMode assignPlayMode;
        public static ArenaMode arenaMode;
        public ArenaMode assignArenaMode;
        [HideInInspector]
        public GameState gameState = GameState.nil;

        /// <summary>
        /// When true, Start adopts an active Player-tagged object as the local client, and the M
        /// key may toggle audio. When false, Start only shows the default cursor.
        /// </summary>
        public bool isPlayLevel = false;
        public bool dbFinish = false;
        public bool inAuthoring = false;
        public bool generateMarkers = false;
        [HideInInspector]
        public int trackNum;
        [HideInInspector]
        public int unlockLevel;

        //Player
        public bool hasClient { get; set; }
        private Player _client;
        /// <summary>
        /// Setting client keeps hasClient in step with whether a player is assigned. setGameState
        /// polls hasClient before doing any per-state work.
        /// </summary>
        public Player client
        {
            get { return _client; }
            set { _client = value; hasClient = _client != null; }
        }

        /// <summary>
        /// getAllPlayers combines this list with client. Bots may be in it, since the ID lookups
        /// skip entries with isBot set.
        /// </summary>
        [HideInInspector]
        public List<Player> otherPlayers;

        [HideInInspector]
        public GameObject water;
        public FinishBox finishBox;

        [HideInInspector]
        public bool paused = false;
        /// <summary>
        /// Reset to zero each time the Racing state starts.
        /// </summary>
        [HideInInspector]
        public static int rankCount = 0;
        [HideInInspector]
        private GameObject screen_bg;
        [HideInInspector]
        private GameObject screen_Continue;
        private GameObject screen_finish;
        private GameObject screen_finish_completed;
        public static bool optionsMenuVisible = false;
        public static bool fullscreenBtnEnabled = false;
        public GameObject screen_inst;

        public string groundType = "Mud";  //Mud or Soccar.
        
        //HUD
        [HideInInspector]
        public GameObject speedometer;
        /// <summary>
        /// Awake finds this as a child named infoTxt of the main camera. inform and informDmg clone
        /// it for every message.
        /// </summary>
        [HideInInspector]
        public TextMesh infoTxt;
        [HideInInspector]
        public TextMesh infoTxtBottom; //Used for tutorials & prompts
        [HideInInspector]
        public TextMesh txt_rank;
        [HideInInspector]
        public double lapTime;
        [HideInInspector]
        public double startTime;
        [HideInInspector]
        public double startTimeRaceCountdown;
        [HideInInspector]
        public double elapsedTime;
        [HideInInspector]
        public double curTimeLeft;
        [HideInInspector]
        public double prevTimeLeft;
        /// <summary>
        /// startFirstRound sets this to editorTimePerRound inside the editor and to
        /// totalTimePerRound elsewhere, both from GameData settings.
        /// </summary>
        [HideInInspector]
        public double beganTimeLeft;
        public Paths paths;
        [HideInInspector]
        public CarCam cam;

        //SFX
        private AudioSource src_music;
        /// <summary>
        /// src_music and src_ambient are created in Awake only when their clips are assigned, so
        /// either may stay null. The later uses in this class test them first.
        /// </summary>
        private AudioSource src_ambient;

        public AudioClip snd_music;
        public AudioClip snd_ambient;
        /// <summary>
        /// When false, Awake creates no music source while running in the editor.
        /// </summary>
        public bool allowMusicInEditor = true;
        [HideInInspector]
        public string winningTeam = "";

        /// <summary>
        /// Awake overwrites both volumes with the musicVol and sfxVol PlayerPrefs values. sfxVol
        /// sets the ambient loop's volume.
        /// </summary>
        public float musicVol = 1f;
        public float sfxVol = 1f;

        public bool loopMusic = true;
        
        //Score       
        [HideInInspector]
        public bool gameActive = false;
        /// <summary>
        /// Per-round team counters. updateTeamStats copies them into room properties,
        /// beginNextRound zeroes them, and Results compares flags, then goals, then kills to choose
        /// a winner.
        /// </summary>
        [HideInInspector]
        public int teamRedKills = 0;
        [HideInInspector]
        public int teamRedFlags = 0;
        [HideInInspector]
        public int teamBlueKills = 0;
        [HideInInspector]
        public int teamBlueFlags = 0;
        [HideInInspector]
        public int teamRedGoals = 0;
        [HideInInspector]
        public int teamBlueGoals = 0;

        //Flags
        [HideInInspector]
        public Flag flagRed;
        /// <summary>
        /// flagBlue and flagRed are looked up in Awake only when an object named flag-blue exists.
        /// dropAllFlags and getFlagNamed read both without checking.
        /// </summary>
        [HideInInspector]
        public Flag flagBlue;

        /// <summary>
        /// Found in Awake by the names BaseTeam-blue and BaseTeam-red. distBetweenBases is the
        /// distance between them, and stays 0 when the blue base is absent.
        /// </summary>
        [HideInInspector]
        public GameObject baseRed;
        [HideInInspector]
        public GameObject baseBlue;
        [HideInInspector]
        public Vector3 baseTrigBluePos;
        [HideInInspector]
        public Vector3 baseTrigRedPos;

        [HideInInspector]
        public int countdownToNextRound;
        [HideInInspector]
        public GameObject turboMeter;
        [HideInInspector]
        public Camera weaponCam;
        [HideInInspector]
        public Transform infantryCam;
        [HideInInspector]
        public Transform ragCam;
        /// <summary>
        /// Holds the scene's mgPlanet, if any; hasPlanet caches whether one was found.
        /// </summary>
        [HideInInspector]
        public mgPlanet planet;
        [HideInInspector]
        public bool hasPlanet;
        public bool hasGarage = true;

        [HideInInspector]
        public GameAudio gaudio;

        /// <summary>
        /// One-based choice into screenResolutions, so a stored 0 can mean unset.
        /// InitScreenResolutions limits it to the list length.
        /// </summary>
        [HideInInspector]
        public int playerPreferredScreenResolutionIndexPlusOne;

        /// <summary>
        /// Takes one of three paths. With no reticle texture, the system cursor is unlocked. A
        /// non-default request either locks the cursor or shows the reticle. A default request
        /// restores the unlocked system cursor. Visibility is decided at the end from the lock
        /// state.
        /// </summary>
        public static void setCursor(bool asDefault)
        {
            cursorIsDefault = asDefault;
            // With s null and asDefault false, no branch changes the cursor, and only the centered
            // reticle and visibility lines at the end run.
            if (s && s.cursorReticle == null)
            {
                Cursor.visible = asDefault;
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                Cursor.lockState = CursorLockMode.None;
            }
            else if (!asDefault)
            {
                if (s)
                {
                    // A client whose soldier is not in a car gets a locked cursor. Otherwise the
                    // reticle texture replaces the cursor, with its hotspot at 16,16 pixels.
                    if (s.client && s.client.soldier && !s.client.isInCar)
                    {
                        Cursor.lockState = CursorLockMode.Locked;
                    }
                    else
                    {
                        Cursor.lockState = CursorLockMode.None;
                        Cursor.SetCursor(s.cursorReticle, Vector2.one * 16f, CursorMode.Auto);
                    }
                }
            }
            else
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                Cursor.lockState = CursorLockMode.None;
            }

            // The centered reticle object is shown only while the cursor is locked, standing in
            // for the hidden pointer.
            if (CanvasGame.s && CanvasGame.s.centeredReticle)
            {
                CanvasGame.s.centeredReticle.SetActive(Cursor.lockState == CursorLockMode.Locked);
            }
            // Runs last on every path, so a locked cursor is hidden and an unlocked one shown,
            // whatever Cursor.visible was set to earlier.
            Cursor.visible = Cursor.lockState != CursorLockMode.Locked;
        }

        /// <summary>
        /// Swaps to the hover texture with its hotspot at the top-left corner, or back to the
        /// system cursor. Lock state and visibility are left as they are.
        /// </summary>
        public static void setCursorHover(bool isHovering)
        {
            if (isHovering)
            {
                if (s) Cursor.SetCursor(s.cursorHover, Vector2.zero, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
        }

        /// <summary>
        /// s is assigned first so later code in this method, and anything it triggers, can reach
        /// Game.s. ClientData is constructed before GameData.s is read.
        /// </summary>
        private void Awake()
        {
            s = this;

            //Import Game constants (from GameData) into game
            new ClientData();
            title = GameData.s.settings.title;
            gameVersion = GameData.s.settings.gameVersion;
            displayVersion = GameData.s.settings.displayVersion;
            phpFolder = GameData.s.settings.phpFolder;
            print("GameData>> " + title + " : " + gameVersion + " : " + displayVersion + " : " + phpFolder);

            // Seeds the 20-slot FPS ring buffer with 60, so fpsAvg starts at 60 and moves
            // gradually as real samples replace the seeds.
            fpsHistory = new float[20];
            for (int i = 0; i < fpsHistory.Length; i++)
            {
                fpsHistory[i] = 60;
            }

            // Turns off the anti-cheat library's SpeedHackDetector each time this component wakes.
            SpeedHackDetector.StopDetection();

            // The editor always runs uncapped (-1). Builds cap at a positive _targetFrameRate and
            // run uncapped at zero or below.
            if (Application.isEditor)
            {
                Application.targetFrameRate = -1;
            }
            else
            {
                if (_targetFrameRate > 0) Application.targetFrameRate = _targetFrameRate;
                else Application.targetFrameRate = -1;
                print("targetFrameRate=" + Application.targetFrameRate);
            }
            // Syncing the tracker stops OnValidate from treating the serialized value as a fresh
            // edit.
            prevTargetFrameRate = _targetFrameRate;

            // Both flags come from the active scene's name: Garage marks the garage and Splash
            // marks the lobby.
            isInGarage = SceneManager.GetActiveScene().name == "Garage";
            isInLobby = SceneManager.GetActiveScene().name == "Splash";

            if (CanvasGame.s) CanvasGame.s.gameObject.SetActive(true);
            gaudio = GetComponent<GameAudio>();
            
            // FindObjectOfType searches the whole scene, so the result is cached once in planet
            // and hasPlanet.
            planet = FindObjectOfType<mgPlanet>();
            hasPlanet = planet != null;


            water = GameObject.FindGameObjectWithTag("Water");
            // A missing or inactive marker leaves worldHasWater as serialized and waterY at its
            // default. On planet worlds the marker's local Y scale becomes the water radius and is
            // pushed straight into the planet.
            if (assignWaterY != null && assignWaterY.gameObject.activeSelf)
            {
                worldHasWater = true;
                if (hasPlanet)
                {
                    waterY = assignWaterY.localScale.y;
                    planet.waterRadius = waterY;
                }
                else
                waterY = assignWaterY.position.y;
            }

            // Both text meshes are optional children of the main camera. A missing child leaves
            // its field unchanged.
            if (Camera.main.transform.Find("infoTxt"))
                infoTxt = Camera.main.transform.Find("infoTxt").GetComponent<TextMesh>();
            if (Camera.main.transform.Find("infoTxtBottom"))
                infoTxtBottom = Camera.main.transform.Find("infoTxtBottom").GetComponent<TextMesh>();

            gameManager = GetComponent<GameManager>();
            botManager = GetComponent<BotManager>();
            debriManager = GetComponent<DebriManager>();
            chat = GetComponent<mgChat>();
            mainMenu = GetComponent<MainMenu>();
            _phpLogin = GetComponent<phpLogin>();

            otherPlayers = new List<Player>();

            // Physics.gravity is global, so each scene's Game overwrites whatever the previous
            // scene set.
            Physics.gravity = Vector3.up * assignGravity;

            playMode = assignPlayMode;
            arenaMode = assignArenaMode;

           

            // Only flag-blue is tested, and flag-red is then fetched without a check. The bases
            // below follow the same pattern with BaseTeam-blue.
            if (GameObject.Find("flag-blue"))
            {
                flagBlue = GameObject.Find("flag-blue").GetComponent<Flag>();
                flagRed = GameObject.Find("flag-red").GetComponent<Flag>();
            }

            if (GameObject.Find("BaseTeam-blue"))
            {
                baseBlue = GameObject.Find("BaseTeam-blue").gameObject;
                baseRed = GameObject.Find("BaseTeam-red").gameObject;
                // Example: bases at (0,0,0) and (300,0,400) give a distance of 500.
                distBetweenBases = Vector3.Distance(baseBlue.transform.position, baseRed.transform.position);
            }


            // Saved PlayerPrefs volumes take priority, and the serialized values act as the
            // fallback when nothing has been saved.
            musicVol = PlayerPrefs.GetFloat("musicVol", musicVol);
            sfxVol = PlayerPrefs.GetFloat("sfxVol", sfxVol);
            if (snd_music)
            {
                if (!Application.isEditor || allowMusicInEditor)
                {
                    // The music source sits on this GameObject. The ambient source gets its own
                    // child object named Ambient, parented here so it follows this transform.
                    src_music = this.gameObject.AddComponent<AudioSource>();
                    src_music.GetComponent<AudioSource>().clip = snd_music;
                    src_music.GetComponent<AudioSource>().volume = musicVol;
                    src_music.loop = loopMusic;
                    src_music.GetComponent<AudioSource>().Play();
                }
            }
            if (snd_ambient)
            {
                src_ambient = new GameObject("Ambient").AddComponent<AudioSource>();
                src_ambient.transform.parent = transform;
                src_ambient.clip = snd_ambient;
                src_ambient.volume = sfxVol;
                src_ambient.loop = true;
                src_ambient.Play();
            }


            // With a garage scene, two scenes precede the first map in the build; without it, one
            // does.
            if (hasGarage)
                offsetLevelNum = 2;
            else
                offsetLevelNum = 1;
            
            // Application.loadedLevel is the current scene's build index. Example: index 4 with
            // hasGarage gives 4 - 2 = 2.
            curMapLevelNum = Application.loadedLevel - offsetLevelNum;
            
            // Runs after title is set, because the saved resolution key includes the title.
            InitScreenResolutions();
        }



        // Use this for initialization
        void Start()
        {
            // Starting the FPS clock here makes the first sample in Update measure from Start
            // rather than from application launch.
            lastFPSTime = Time.realtimeSinceStartup;


            // In a play level, a UniCraft map maker in the scene forces offline single-player
            // mode.
            if (isPlayLevel)
            {
                UniCraft mapMaker = FindObjectOfType<UniCraft>();
                if (mapMaker)
                {
                    netOff = true;
                    print("ASSIGN NET OFF = TRUE");
                    isSinglePlayer = true;

                    print("TEMP: Assuming singleplayer while UniCraft has no implementation for multiplayer yet!");
                }

                // An active pre-placed object tagged Player is adopted as the local client. A
                // spawnPos_ object records where it stood, networking is turned off, and a Player
                // component is added and initialised with chosenCarNum.
                GameObject existingPlayer = GameObject.FindGameObjectWithTag("Player");
                if (existingPlayer != null && existingPlayer.gameObject.GetActive())
                {
                    GameObject spawnPos = new GameObject("spawnPos_");
                    spawnPos.transform.position = existingPlayer.transform.position;
                    netOff = true;
                    isSinglePlayer = true;
                    client = existingPlayer.AddComponent<Player>();
                    client.init(true, 0, 0, chosenCarNum, false/*needs to be false otherwise weird bugs*/);
                    // With the road editor active, the car's rigidbody is made kinematic and the
                    // camera component is disabled, so the player stays in place while editing.
                    if (RoadEditor.isActive)
                    {
                        print("EDIT MODE!  (Freeze Player)");
                        client.drivingCar.rb.isKinematic = true;
                        cam.enabled = false;
                    }

                    // If the entity has no car camera, or its camera was never initialised, the
                    // CarCam on the entity's transform is taken, initialised and started.
                    if (client.curEntity.carCam == null || !client.curEntity.carCam.inited)
                    {
                        client.curEntity.carCam = client.curEntity.tf.GetComponent<CarCam>();

                        client.curEntity.carCam.init();
                        client.curEntity.carCam.startCam();
                    }
                    // The entity enters freeze mode before gameManager.startGame runs.
                    client.curEntity.startFreezeMode();
                    gameManager.startGame();
                }
            }
            else
            {
                // Outside play levels the cursor starts as the system default.
                setCursor(true);
            }

        }

        /// <summary>
        /// Builds screenResolutions from the display's modes and restores the player's saved choice
        /// from PlayerPrefs.
        /// </summary>
        void InitScreenResolutions()
        {
            // re-filter our full screen options for only 16:9
            var resolutions = new List<Resolution>();

            // 1.777777 is 16 / 9. A mode passes when width / height lies within 0.001 of it, so
            // 1920x1080 (1.7778) passes and 1920x1200 (1.6) fails.
            foreach (var resolution in Screen.resolutions)
            {
                // checking with tolerance level
                if (Mathf.Abs(((float)resolution.width) / resolution.height - 1.777777f) < 0.001f)
                    resolutions.Add(resolution);
            }
            screenResolutions = resolutions.ToArray();
            // A display with no 16:9 modes offers all of its modes.
            if (screenResolutions.Length == 0) screenResolutions = Screen.resolutions;

            // The key ends with the game title, so builds with different titles keep separate
            // saved choices.
            int playerPrefRes = PlayerPrefs.GetInt("ScreenResIndexPlusOne" + title);
            // A stored 0 means nothing is saved yet, since PlayerPrefs.GetInt returns 0 for a
            // missing key. The default is then the last filtered entry: with 4 resolutions the
            // stored value is 4, which is index 3. A choice saved on a display with more modes
            // takes this display's last one, and stays saved.
            if (playerPrefRes == 0) setPlayerPreferredScreenResolutionIndex(screenResolutions.Length);
            else playerPreferredScreenResolutionIndexPlusOne = Mathf.Min(playerPrefRes, screenResolutions.Length);
        }

        /// <summary>
        /// Stores a one-based index both in the field and in PlayerPrefs. Callers pass the array
        /// index plus one, because a stored 0 reads back as unset.
        /// </summary>
        public void setPlayerPreferredScreenResolutionIndex(int resIndexPlusOne)
        {
            playerPreferredScreenResolutionIndexPlusOne = resIndexPlusOne;
            PlayerPrefs.SetInt("ScreenResIndexPlusOne" + title, resIndexPlusOne);
        }

        public void applyPlayerPreferredScreenResolutionToFullScreen()
        {
            // Converts the stored one-based choice back to an array index, so a stored 3 selects
            // screenResolutions[2]. InitScreenResolutions keeps it between 1 and the list's length.
            Screen.SetResolution(s.screenResolutions[playerPreferredScreenResolutionIndexPlusOne - 1].width, s.screenResolutions[playerPreferredScreenResolutionIndexPlusOne - 1].height, true);
        }


        /// <summary>
        /// Splits on newline and strips carriage returns, so CRLF and LF text give the same lines.
        /// A trailing newline yields a final empty string.
        /// </summary>
        List<string> getListForTxt(TextAsset txtAsset)
        {
            List<string> txtArr = new List<string>(txtAsset.text.Split('\n'));
            for (int i = 0; i < txtArr.Count; i++)
            {
                txtArr[i] = txtArr[i].Replace("\r", "");
            }
            return txtArr;
        }

        /// <summary>
        /// Compares the name with each flag's teamNameTxt, blue first, and returns null when
        /// neither matches.
        /// </summary>
        public Flag getFlagNamed(string name)
        {
            if (name == flagBlue.teamNameTxt) return flagBlue;
            if (name == flagRed.teamNameTxt) return flagRed;
            return null;
        }

        /// <summary>
        /// Clears the text after dur seconds through Invoke by method name, so clearInfoTxt must
        /// keep that name. A pending clear from an earlier call still fires and can blank a newer
        /// message early.
        /// </summary>
        public void showInfoTxt(string txt, float dur)
        {
            infoTxt.text = txt;
            Invoke("clearInfoTxt", dur);
        }
        public void clearInfoTxt()
        {
            infoTxt.text = "";
        }


        public void updateQualityLevel(int newLevel)
        {
            qualityLevel = newLevel;
        }

        /// <summary>
        /// Level grows with the square root of XP. With calcLevelDivider 10, 2500 XP gives sqrt 50
        /// / 10 = 5. Zero or negative XP returns 0 before Sqrt runs.
        /// </summary>
        public static int calcLevel(int _xp)
        {
            if (_xp <= 0) return 0;
            return Mathf.FloorToInt(Mathf.Sqrt(_xp) / GameData.s.settings.calcLevelDivider);
        }

        /// <summary>
        /// Takes the logged-in XP from phpLogin.xp, finds its level, and returns the XP threshold
        /// of the next level.
        /// </summary>
        public static int calcXPNeededForNextLevel()
        {
             return Game.calcXPNeededForLevel(calcLevel(phpLogin.xp) + 1);
        }

        /// <summary>
        /// The inverse of calcLevel. With divider 10, level 6 needs (6 * 10)^2 = 3600 XP, and
        /// calcLevel(3600) returns 6 again.
        /// </summary>
        public static int calcXPNeededForLevel(int _level)
        {
            //xp = (level * crateUpgradeCoef)^2;
            return Mathf.FloorToInt(Mathf.Pow((_level * GameData.s.settings.calcLevelDivider), 2));
        }

        /// <summary>
        /// Saves the choice to PlayerPrefs under CarChoiceNum, then asks phpLogin to refresh the XP
        /// stats.
        /// </summary>
        public void setChosenCarNum(int curChosenNum)
        {
            print("setChosenCarNum=" + curChosenNum);
            chosenCarNum = curChosenNum;
            PlayerPrefs.SetInt("CarChoiceNum", chosenCarNum);
            phpLogin.updateXPstats();
        }

        /// <summary>
        /// Cost is coef * (2^(level+1) - 1). With coef 100, level 0 costs 100, level 1 costs 300
        /// and level 2 costs 700, so each step roughly doubles.
        /// </summary>
        public static int costForUpgrade(int upgradeLevel)
        {
            return (GameData.s.settings.costForUpgradeCoef * Mathf.FloorToInt(Mathf.Pow(2, (upgradeLevel + 1))) - GameData.s.settings.costForUpgradeCoef);
        }

            /// <summary>
            /// Indices 0 to 6 for the upgrade stats, with totalUpgrades as their count.
            /// </summary>
            public static int kSpeed = 0;
        public static int kGunDamage = 1;
        public static int kGunRecharge = 2;
        public static int kShield = 3;
        public static int kShieldRecharge = 4;
        public static int kTurbo = 5;
        public static int kTurboRecharge = 6;
        public static int totalUpgrades = 7;

        /// <summary>
        /// Values that chosenPhase is compared against, numbered from 1.
        /// </summary>
        public static int kPhaseFinishFirst = 1;
        public static int kPhaseKillAll = 2;
        public static int kPhaseKillBoss = 3;
        public static int kPhaseFreeRoam = 4;

        public static bool curChoiceLocked = false;

        public static bool hasPressedJump = false;

        /// <summary>
        /// Text of the inform message now on screen, or empty. The same text is ignored until the
        /// current message finishes.
        /// </summary>
        public string lastInformMsg = "";

        //-----------------------INFORM-----------------
        public IEnumerator inform(string txt, float dur, Color clr, bool informBottom)
        {

            if (gameState == GameState.FinishRace)
            { //OnEnter(FinishBox.cs) called informBottom during FinishRace state!
                yield break;
            }

            // Repeated text is dropped while an identical message is still showing.
            if (lastInformMsg == txt) yield break;
            lastInformMsg = txt;

            // Every earlier message clone carries the informTxt tag, so destroying them leaves
            // only the new message on screen.
            for (int i = 0; i < GameObject.FindGameObjectsWithTag("informTxt").Length; i++)
            {
                GameObject eachInfoMsg = GameObject.FindGameObjectsWithTag("informTxt")[i];
                Destroy(eachInfoMsg);
            }
            //Dup InfoTxt
            float levelOffset = 0.3f;
            TextMesh informTxt;
            // The clone copies the bottom or top template and is moved 0.3 units down before being
            // parented under infoTxt's parent. Setting parent this way keeps its world position.
            if (informBottom) informTxt = Instantiate(infoTxtBottom, infoTxtBottom.transform.position, infoTxtBottom.transform.rotation);
            else informTxt = Instantiate(infoTxt, infoTxt.transform.position, infoTxt.transform.rotation);

            Vector3 infoPos = informTxt.transform.localPosition;
            infoPos.y -= levelOffset;
            informTxt.transform.localPosition = infoPos;

            informTxt.transform.parent = infoTxt.transform.parent;
            informTxt.gameObject.SetActive(true);

            Color curClr = informTxt.GetComponent<Renderer>().material.color;
            curClr.a = 100;
            informTxt.GetComponent<Renderer>().material.color = curClr;

            informTxt.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            informTxt.text = txt;
            // The requested colour is set after the alpha change above, so the alpha of clr is
            // what shows.
            informTxt.GetComponent<Renderer>().material.color = clr;

            informTxt.tag = "informTxt";

            // Hold phase: each pass adds five times the frame's deltaTime, then waits 0.1 s. At 60
            // fps a pass adds about 0.083, so dur 2 holds for roughly 2.4 s. FinishRace ends the
            // hold early.
            float timeElapsed = 0;
            while (true)
            {
                timeElapsed += Time.deltaTime * 5;
                if (timeElapsed > dur || gameState == GameState.FinishRace) break;
                yield return new WaitForSeconds(0.1f);
            }
            // Fade phase: every 0.02 s, alpha and scale shrink by 10 percent until the scale
            // magnitude is 0.1 or less. From 0.5 on each axis (magnitude about 0.87), that takes
            // 21 steps.
            while (true)
            {
                if (gameState == GameState.FinishRace) break;
                // The clone can be destroyed from outside, for example by a newer inform call
                // clearing tagged messages, and the coroutine then stops at once.
                if (informTxt == null) yield break;

                if (informTxt.GetComponent<Renderer>().material.color.a > 0)
                {
                    Color informTxtColor = informTxt.GetComponent<Renderer>().material.color;
                    informTxtColor.a *= 0.9f;
                    informTxt.GetComponent<Renderer>().material.color = informTxtColor;
                }
                if (informTxt.transform.localScale.magnitude > 0.1f)
                {
                    informTxt.transform.localScale *= 0.9f;
                    yield return new WaitForSeconds(0.02f);
                }
                else break;
            }
            // Destroying the clone and clearing lastInformMsg lets the same text be shown again.
            if (informTxt) Destroy(informTxt.gameObject);

            lastInformMsg = "";
        }
        /// <summary>
        /// These overloads start the coroutine on this component with white text. informBottom uses
        /// the bottom template, and the one-argument inform holds for dur 2.
        /// </summary>
        public void inform(string txt, float dur)
        {
            
            this.StartCoroutine(inform(txt, dur, Color.white, false));
        }
        public void inform(string txt)
        {
           
            this.StartCoroutine(inform(txt, 2, Color.white, false));
        }
        public void informBottom(string txt, float dur = 2f)
        {
            
            this.StartCoroutine(inform(txt, dur, Color.white, true));
        }

        //-----------------------INFORM DAMAGE-----------------
        public void informDmg(int dmg, Vector3 pos, Vector3 vel)
        {
              this.StartCoroutine(informDmgThread(dmg, pos, vel));
        }
        /// <summary>
        /// Spawns a floating damage number 2 units above pos. It rises and is destroyed once 0.4 s
        /// of frame time has passed.
        /// </summary>
        public IEnumerator informDmgThread(int dmg, Vector3 pos, Vector3 vel)
        {
            // Without a client there is no team to colour the number by, so nothing is shown.
            if(client == null)
            {
                yield break;
            }
            
            //Dup InfoTxt
            string dmgTxt = "-" + Mathf.Abs(dmg);
            TextMesh informTxt = Instantiate(infoTxt, infoTxt.transform.position, infoTxt.transform.rotation);

            // A non-zero velocity is passed to InheritVelocity along with 0.98, so the number
            // drifts with the object that was hit.
            if (vel != Vector3.zero) informTxt.gameObject.AddComponent<InheritVelocity>().init(vel, 0.98f);
            informTxt.transform.position = pos + Vector3.up * 2f;
            informTxt.transform.rotation = infoTxt.transform.parent.rotation;
            informTxt.gameObject.SetActive(true);

            Color curClr = informTxt.GetComponent<Renderer>().material.color;
            curClr.a = 100;
            informTxt.GetComponent<Renderer>().material.color = curClr;
            informTxt.gameObject.layer = LayerMask.NameToLayer("Default");
            // The colour depends on the local client's team: orange for blue, light blue
            // otherwise.
            if (client.teamName == "blue")
            {
                informTxt.GetComponent<Renderer>().material.color = new Color(1f, 0.7f, 0.3f);
            }
            else
            {
                informTxt.GetComponent<Renderer>().material.color = new Color(0.3f, 0.7f, 1f);
            }

            // Scale grows with distance from the camera's car. With dmgInfoTxtScale 1, a number 40
            // units away starts at 1 + 40 * 0.05 = 3, and 100 damage multiplies that by 1.2 to
            // give 3.6. The value -999999 shows (TeamMate) and gets no damage boost.
            float sc = GameData.s.settings.dmgInfoTxtScale + (Vector3.Distance(cam.carTF.position, informTxt.transform.position) * 0.05f);
            if (dmg == -999999)
            {
                dmgTxt = "(TeamMate)";
            }
            else
                sc *= 1f + (Mathf.Abs(dmg) * 0.002f);
            sc *= GameData.s.settings.dmgInfoTxtScale;

            informTxt.transform.localScale = new Vector3(sc, sc, sc);
            informTxt.text = dmgTxt;
            // Lifts the text by 0.4 of its scale along its own up axis.
            informTxt.transform.Translate(0, sc * 0.4f, 0);
            // cTime counts down from 0.4 s of frame time. Each 0.02 s step raises the text by
            // cTime * sc * 0.25, so the rise slows as cTime nears zero.
            float cTime = 0.4f;
            
            while (true)
            {
                Vector3 infoPos = informTxt.transform.localPosition;
                infoPos.y += cTime * sc * 0.25f;
                informTxt.transform.localPosition = infoPos;
                cTime -= Time.deltaTime;

                if (cTime <= 0)
                {
                    Destroy(informTxt.gameObject);
                    break;
                }
                yield return new WaitForSeconds(0.02f);
            }
        }
        //-----------------------
        public void addTeamGoal(TeamName winningTeamNameEnum, Player playerStriker = null)
        {
            // With a striker, the message names that player and their team. Otherwise it uses the
            // enum name.
            string informMsg = "";
            if (playerStriker != null)
            {
                informMsg = playerStriker.nickname+" Scored!  +1 "+playerStriker.teamName+" Team!";
            }
            else informMsg = winningTeamNameEnum.ToString()+" Scored!  +1 "+ winningTeamNameEnum.ToString() +" Team!";
            
            inform(informMsg, 2f);

            // winningTeam holds the lowercase enum name, such as blue, matching the BaseTeam- and
            // flag- object names used elsewhere.
            winningTeam = winningTeamNameEnum.ToString().ToLower();
            if (winningTeamNameEnum == TeamName.Blue)
            {
                teamBlueGoals += 1;
            }
            else if (winningTeamNameEnum == TeamName.Red)
            {
                teamRedGoals += 1;
            }
            // Scores are published before entering GoalWon, whose state case does nothing. The
            // ball is then told to start its goal-round reset.
            updateTeamStats();
            startGameState(GameState.GoalWon);

            SoccarBall.s.startInvokeResetGoalRound();
        }
        /// <summary>
        /// Adds one kill for Blue or Red on the shared instance. Any other enum value changes no
        /// count but still refreshes the stats.
        /// </summary>
        public void addTeamKill(TeamName teamNameEnum)
        {
            if (teamNameEnum == TeamName.Blue)
            {
                s.teamBlueKills += 1;
            }
            else if (teamNameEnum == TeamName.Red)
            {
                s.teamRedKills += 1;
            }
            s.updateTeamStats();
        }
        /// <summary>
        /// Refreshes the HUD first. Then, only on the master client of a multiplayer room, it
        /// writes the counters into the room's custom properties, with goals only in soccer games.
        /// </summary>
        public void updateTeamStats()
        {
            if (CanvasGame.s)
            {
                CanvasGame.s.updateStats();
            }

            // Only the master client publishes, so each room has a single writer for the score.
            if (!isSinglePlayer && PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.room.CustomProperties["blueKills"] = teamBlueKills;
                PhotonNetwork.room.CustomProperties["redKills"] = teamRedKills;

                if (GameData.s.settings.isSoccarGame)
                {
                    PhotonNetwork.room.CustomProperties["blueGoals"] = teamBlueGoals;
                    PhotonNetwork.room.CustomProperties["redGoals"] = teamRedGoals;
                }

                PhotonNetwork.room.CustomProperties["blueFlags"] = teamBlueFlags;
                PhotonNetwork.room.CustomProperties["redFlags"] = teamRedFlags;
                
                // The room's own hashtable is edited in place and passed back whole, so every key
                // it holds is resent, not only the ones written here.
                PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.CustomProperties);
            }
        }

        /// <summary>
        /// Wraps setGameState in a coroutine so callers need not start one themselves.
        /// </summary>
        public void startGameState(GameState newState)
        {
            StartCoroutine(setGameState(newState));
        }

        /// <summary>
        /// Credits the capturing player, enters FlagCaptured, then drops flags if the capturer
        /// carries one. flagCapturesDropBothFlags decides between both flags and just that one.
        /// </summary>
        public void flagCaptured(PlayerEntity winPlayerEntity)
        {
            winPlayerEntity.player.flagsWon += 1;
            StartCoroutine(setGameState(GameState.FlagCaptured));

           

            if (winPlayerEntity != null)
            {
               
                if (winPlayerEntity.flagAttached != null)
                {
                    if (!flagCapturesDropBothFlags) winPlayerEntity.flagAttached.drop();
                    else
                    {
                        dropAllFlags();
                        print("flagCaptured:dropAllFlags()");
                    }
                } 
            }
        }

        /// <summary>
        /// Drops blue, then red. Both flag fields must have been set in Awake.
        /// </summary>
        public void dropAllFlags()
        {
            flagBlue.drop();
            flagRed.drop();
        }

        // Sound types for random soundtype selection
        public void playRandomSoundtype(SoundType type, AudioSource audioSrc)
        {

            // Only HitBlast is handled: a random clip from sndHitBlasts at full volume, layered
            // with one from sndHitBlastMix at quarter volume. Integer Random.Range excludes its
            // upper bound, so indices stay in range, but an empty array would fail.
            if (type == SoundType.HitBlast)
            {
                audioSrc.PlayOneShot(sndHitBlasts[UnityEngine.Random.Range(0, sndHitBlasts.Length)]);
                audioSrc.PlayOneShot(sndHitBlastMix[UnityEngine.Random.Range(0, sndHitBlastMix.Length)], 0.25f);
            }
        }

        //-----------------------setGameState--------------------
        public IEnumerator setGameState(GameState newGameState)
        {
            // The state and its listeners update first, and paused and gameActive reset, before
            // any waiting. The new state is therefore visible at once even if the client is not
            // ready.
            gameState = newGameState;
            onStateChange(newGameState);

            paused = false;
            gameActive = false;

            print("<<<<<<<<<<<<<<<<<<<<<< NEW GameState: " + gameState + " >>>>>>>>>>>>>>>>>>>>>>>");

            // Polls every half second until a local client exists. The switch below reads the
            // field gameState, not newGameState, so a state set by another call during the wait is
            // the one handled.
            while (!Game.s.hasClient)
            {
                db.p("waiting for client..");
                yield return new WaitForSeconds(0.5f);
            }

            if (client)
            {
                client.timeOfLastActivity = Time.time;
            }

            // In multiplayer, the new state is also written to the room through the client's
            // network player.
            if (!isSinglePlayer)
            {
                client.netPlayer.updateGameStateRoomProp(newGameState);
            }

            switch (gameState)
            {
                // Countdown shows the system cursor and hides an MGlogo child of the camera if one
                // exists.
                case GameState.Countdown:
                    setCursor(true);
                    if(cam.transform.Find("MGlogo")) cam.transform.Find("MGlogo").gameObject.SetActive(false);
                    break;
                // Battle marks play active and switches to the game cursor. It hides the
                // background and more-games panel, plays the start sound, shows the health bar and
                // team panel, and restarts music that had stopped.
                case GameState.Battle:
                    gameActive = true;
                    setCursor(false);
                    showChildren(screen_bg, false);
                    CanvasGame.s.panelMoreGames.SetActive(false);

                  
                    if (GameData.s.settings.startBattleSnd)
                        Camera.main.transform.GetComponent<AudioSource>().PlayOneShot(GameData.s.settings.startBattleSnd);

                    if (cam != null)
                    {
                        if (cam.healthBar) cam.healthBar.SetActive(true);
                    }
                    else
                    {
                        print("WARNING: cam does not exist yet!");
                    }

                    if (CanvasGame.s)
                    {
                        CanvasGame.s.showPanelTeamInfo(true);
                    }

                    if (src_music && !src_music.isPlaying)
                    {
                        src_music.volume = musicVol;
                        src_music.loop = loopMusic;
                        src_music.Play();
                    }

                    
                   
                    break;

                // Racing resets rankCount and starts play. Free roam clears the clock and hides
                // the rank. Other phases show rank, health bar, optional arrow pointer and music,
                // and hide the team panel.
                case GameState.Racing:
                    rankCount = 0;
                    gameActive = true;
                    setCursor(false);
                    showChildren(speedometer, true);
                    CanvasGame.s.panelMoreGames.SetActive(false);

                    if (chosenPhase == kPhaseFreeRoam )
                    {
                        CanvasGame.s.txtClock.text = "";
                        if (txt_rank)
                        {
                            showChildren(txt_rank.gameObject, false);
                        }
                    }
                    else
                    {
                        if (txt_rank)
                        {
                            showChildren(txt_rank.gameObject, true);
                        }
                        showChildren(screen_bg, false);
                        cam.healthBar.SetActive(true);
                        if (cam.arrowPointer)
                        {
                            cam.arrowPointer.SetActive(GameData.s.settings.arrowPointerEnabled);
                        }
                        CanvasGame.s.showPanelTeamInfo(false);
                        if (src_music && !src_music.isPlaying)
                        {
                            src_music.volume = musicVol;
                            src_music.loop = loopMusic;
                            src_music.Play();
                        }
                    }
                    break;
                // In first-person mode, the soldier's body mesh is shown during the 1.5 s capture
                // pause, then hidden again.
                case GameState.FlagCaptured:
              
                    if (client.soldier && client.soldier.inFirstPersonMode)
                    {
                        client.soldier.bodyMesh.SetActive(true);
                    }

                    yield return new WaitForSeconds(1.5f);

                    if (client.soldier && client.soldier.inFirstPersonMode)
                    {
                        client.soldier.bodyMesh.SetActive(false);
                    }

                    if (gameState == GameState.FlagCaptured)    // Verify if the state has not changed during point makers
                    {
                        // resetFlagRound enters Battle, which ends the capture pause.
                        s.resetFlagRound();
                    }
                    else
                    {
                        print("After the flagCaptured freezeMode, we are now in:"+ gameState+" mode, so we abort calling nextRound()");
                    }
                    break;
                // Results freezes the client, shows the cursor and background screen, and hides
                // the team panel and health bar.
                case GameState.Results:
                    if (client && client.curEntity)
                    {
                        client.curEntity.startFreezeMode();
                    }

                    setCursor(true);
                    showChildren(screen_bg, true);
                    CanvasGame.s.showPanelTeamInfo(false);
                    CanvasGame.s.panelMoreGames.SetActive(true);
                    cam.healthBar.SetActive(false);


                    string battleResults = "";

                    if (arenaMode == ArenaMode.CaptureTheFlag)
                    {
                        dropAllFlags();
                    }

                    // Flags decide first, then goals, then kills. For example, red with one flag
                    // beats blue with none even with fewer kills. Equal counts in all three give a
                    // tie and an empty winningTeam.
                    if (teamRedFlags > teamBlueFlags)
                    {
                        winningTeam = "red";
                        battleResults = "Team RED Wins! (x2 XP)";
                    }
                    else if (teamBlueFlags > teamRedFlags)
                    {
                        winningTeam = "blue";
                        battleResults = "Team BLUE Wins! (x2 XP)";
                    }
                    else if (teamBlueGoals > teamRedGoals)
                    {
                        winningTeam = "blue";
                        battleResults = "Team BLUE Wins! (x2 XP)";
                    }
                    else if (teamRedGoals > teamBlueGoals)
                    {
                        winningTeam = "red";
                        battleResults = "Team RED Wins! (x2 XP)";
                    }
                    else if (teamBlueKills > teamRedKills)
                    {
                        winningTeam = "blue";
                        battleResults = "BLUE Won most Kills! (x2 XP)";
                    }
                    else if (teamRedKills > teamBlueKills)
                    {
                        winningTeam = "red";
                        battleResults = "RED Won most Kills! (x2 XP)";
                    }
                    else
                    {
                        winningTeam = "";
                        battleResults = "It's a TIE!";
                    }

                    // An empty winningTeam skips the base lookup. A found base must have a
                    // Fireworks child carrying a FinishBox.
                    if (winningTeam.Length > 0)
                    {
                        winningBase = GameObject.Find("BaseTeam-" + winningTeam);
                    }
                    else winningBase = null;

                    if (winningBase)
                    {
                        winningBase.transform.Find("Fireworks").GetComponent<FinishBox>().activate();
                    }

                    // XP is saved before the player list is sorted and the results are shown with
                    // the banner text.
                    gameManager.saveClientXP();
                    gameManager.sortThePlayerList();
                    gameManager.doShowResults(battleResults);
                    break;
                // FinishRace freezes the client, reports the car's rank through its network car,
                // and shows results without banner text.
                case GameState.FinishRace:

                    setCursor(true);
                    if (cam.arrowPointer)
                    {
                        cam.arrowPointer.SetActive(false);
                    }
                    client.curEntity.startFreezeMode();
                    client.drivingCar.netcar.rankWon();
                    cam.healthBar.SetActive(false);
                    CanvasGame.s.panelMoreGames.SetActive(true);
                    gameManager.doShowResults("");

                    break;
                // GoalWon has no work of its own; addTeamGoal and the ball handle the goal reset.
                case GameState.GoalWon:
                    break;
            }
        }

        ///-----------------------
        public void startFirstRound()
        {
            // Starts the round timer and sets up the arrow pointer, then enters Battle. A call
            // made while already in Battle returns before changing state, after the timer has been
            // reset.
            print("startFirstRound");
            //This will be called the first time a player spawns in
            startTime = Time.time;

            if (Application.isEditor) { beganTimeLeft = GameData.s.settings.editorTimePerRound; } else { beganTimeLeft = GameData.s.settings.totalTimePerRound; }
            //Don't reset kills and flags, first round after loaded.  Just the timer.

            if (cam && cam.arrowPointer)
            {
                cam.arrowPointer.SetActive(false);
                if (GameData.s.settings.arrowPointerEnabled)
                {
                    // The arrow shows when it is enabled and either not limited to the first
                    // level, or the player's level is below 1.
                    if (!GameData.s.settings.showArrowOnlyFirstLevel || phpLogin.curLevel < 1)
                        cam.arrowPointer.SetActive(true);
                }
            }
            if (gameState == GameState.Battle)
            {
                print("WARNING: startBattle() called while battle is current mode!  ABORTing");
                return;
            }

            // Soccer games reset the ball's goal round before the battle state begins.
            if (GameData.s.settings.isSoccarGame)
            {
                SoccarBall.s.resetGoalRound();
            }
            StartCoroutine(setGameState(GameState.Battle));
        }
        /// <summary>
        /// Refuses to re-enter Results, which would save XP and show the results a second time.
        /// </summary>
        public void endRound()
        {
            if (gameState == GameState.Results)
            {
                print("WARNING:resetRound() called while round is already current mode!  ABORTing");
                return;
            }
            StartCoroutine(setGameState(GameState.Results));
        }

        /// <summary>
        /// Unfreezes the client. Except in Defend mode, it then zeroes all team counters locally
        /// and in the room, resets every player's battle props and the camera, and restarts the
        /// clock. gameState itself is not changed here.
        /// </summary>
        public void beginNextRound()
        {
            print("NEXT ROUND!!! beginNextRound() ");
            winningTeam = "";
            if (client)
            {
                client.curEntity.stopFreezeMode();

                if (client.soldier)
                {
                    client.soldier.beginNextRound();
                }
            }
            // Defend mode returns right after unfreezing, so scores, flags and the clock are left
            // as they are.
            if (playMode == PlayMode.Defend)
            {
                print("Defend game: beginNextRound!");
                return;
            }


            if (arenaMode == ArenaMode.CaptureTheFlag)
            {
                s.dropAllFlags();
                if (arenaMode == ArenaMode.TeamDeathMatch)
                {
                    CanvasGame.s.showPanelTeamInfo(true);
                }
            }

            gameManager.sortedPlayerList = null;

            teamBlueKills = 0;
            teamRedKills = 0;
            teamBlueFlags = 0;
            teamRedFlags = 0;
            teamBlueGoals = 0;
            teamRedGoals = 0;
            // These room writes happen on every client, but only updateTeamStats below, on the
            // master client, sends them with SetCustomProperties.
            PhotonNetwork.room.CustomProperties["blueKills"] = 0;
            PhotonNetwork.room.CustomProperties["redKills"] = 0;
            if (GameData.s.settings.isSoccarGame)
            {
                PhotonNetwork.room.CustomProperties["blueGoals"] = 0;
                PhotonNetwork.room.CustomProperties["redGoals"] = 0;
            }
            PhotonNetwork.room.CustomProperties["blueFlags"] = 0;
            PhotonNetwork.room.CustomProperties["redFlags"] = 0;
            
            updateTeamStats();

            

            gameManager.resetAllPlayerBattleProps();

            if (cam)
            {
                cam.beginNextRound();
            }
            gameManager.startClock();
        }

        ///-----------------------------------------TIME-----------------------
        public static string getClockTxt(float secs, bool showHundredths = false)
        {
            float timeF = secs;
            int hundredths = 0;
            if (showHundredths)
            {
                // This holds hundredths of a second. 83.456 secs gives 8345 %
                // 100 = 45.
                hundredths = Mathf.FloorToInt(timeF * 100f) % 100;
            }
            // Seconds are floored before the split, so 83.9 reads as 01:23. With showHundredths it
            // reads "01:23:90". Minutes are not capped at 59, so 6000 secs reads "100:00".
            int timeI = Mathf.FloorToInt(timeF);
            // Minutes and seconds come from integer division and remainder, so 83 gives 1 and 23.
            // Negative input is not clamped: -5 reads 00:-5.
            int minutes = timeI / 60;
            int sec = timeI % 60;

            string minTxt, secTxt;
            minTxt = "" + Mathf.FloorToInt(minutes);
            secTxt = "" + Mathf.FloorToInt(sec);

            // Single digits are padded to two, so 65 secs gives 01:05.
            if (minTxt.Length < 2) minTxt = "0" + minTxt;
            if (secTxt.Length < 2) secTxt = "0" + secTxt;

            if (!showHundredths)
            {
                return (minTxt + ":" + secTxt);
            }
            // Hundredths are padded the same way, so 0.05 of a second reads 05.
            string hundredthsTxt = "" + Mathf.FloorToInt(hundredths);
            if (hundredthsTxt.Length < 2) hundredthsTxt = "0" + hundredthsTxt;

            return (minTxt + ":" + secTxt + ":" + hundredthsTxt);
        }

        /// <summary>
        /// Checks the client first, then scans otherPlayers in order, skipping bots. The first
        /// match wins, and no match returns null.
        /// </summary>
        public Player getPlayerWithPhotonID(int _photonID)
        {
            if (client != null && _photonID == client.photonID) return client;
            for (int i = 0; i < otherPlayers.Count; i++)
            {
                Player eachRemotePlayer = otherPlayers[i];
                if (!eachRemotePlayer.isBot && eachRemotePlayer.photonID == _photonID)
                {
                    return eachRemotePlayer;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as getPlayerWithPhotonID, keyed on actorID.
        /// </summary>
        public Player getPlayerWithActorID(int _actorID)
        {
            if (client != null && _actorID == client.actorID) return client;
            for (int i = 0; i < otherPlayers.Count; i++)
            {
                Player eachRemotePlayer = otherPlayers[i];
                if (!eachRemotePlayer.isBot && eachRemotePlayer.actorID == _actorID)
                {
                    return eachRemotePlayer;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a fresh list that callers may change without touching otherPlayers. The client,
        /// when present, is appended last.
        /// </summary>
        public List<Player> getAllPlayers()
        {
            List<Player> retPlayers = getOtherPlayersAndBots();
            if (client) retPlayers.Add(client);
            return retPlayers;
        }

        /// <summary>
        /// ToList copies the list itself; the Player objects inside are shared.
        /// </summary>
        public List<Player> getOtherPlayersAndBots()
        {
            return otherPlayers.AsEnumerable().ToList();
        }

        /// <summary>
        /// There is no duplicate check: adding a player twice lists it twice, and Remove takes out
        /// only the first copy.
        /// </summary>
        public void addOtherPlayer(Player addPlayer)
        {
            otherPlayers.Add(addPlayer);
        }
        public void removeOtherPlayer(Player removePlayer)
        {
            otherPlayers.Remove(removePlayer);
        }

        ///-----------------------------------------FLAG-----------------------
        public void resetFlagRound()
        {
            // Refuses when already in Battle so a second call cannot restart it. Otherwise it
            // drops flags in capture-the-flag, republishes the scores unchanged and enters Battle.
            if (gameState == global::GameState.Battle)
            {
                print("WARNING:resetRound() called while round has already been reset (ABORT)");
                return;
            }

            if (arenaMode == ArenaMode.CaptureTheFlag)
            {
                s.dropAllFlags();
            }
            updateTeamStats();
            StartCoroutine(setGameState(GameState.Battle));
        }

        /// <summary>
        /// Forwards the transform's GameObject to the other overload; a null transform does
        /// nothing.
        /// </summary>
        public void showChildren(Transform t, bool _show)
        {
            if (t && t.gameObject)
            {
                showChildren(t.gameObject, _show);
            }
        }

        /// <summary>
        /// Toggles the object's own renderer and collider, then the renderers of its children and
        /// grandchildren. Deeper levels and child colliders are left alone, and every child and
        /// grandchild is expected to have a Renderer.
        /// </summary>
        public void showChildren(GameObject obj, bool _show)
        {
            if (obj == null)
            {
                return;
            }
            if (obj.GetComponent<Renderer>())
            {
                obj.GetComponent<Renderer>().enabled = _show;
            }
            if (obj.GetComponent<Collider>())
            {
                obj.GetComponent<Collider>().enabled = _show;
            }
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                Transform letterObj = obj.transform.GetChild(i);
                letterObj.GetComponent<Renderer>().enabled = _show;
                for (int j = 0; j < letterObj.transform.childCount; j++)
                {
                    letterObj.transform.GetChild(j).GetComponent<Renderer>().enabled = _show;
                }
            }

        }

        /// <summary>
        /// Returns the entries of otherPlayers whose teamName differs from the given player's, bots
        /// included, as a new array.
        /// </summary>
        public Player[] getTeamEnemies(Player _player)
        {
            List<Player> players = new List<Player>();

            for (int i = 0; i < otherPlayers.Count; i++)
            {
                Player eachPlayer = otherPlayers[i];
                if (eachPlayer.teamName != _player.teamName)
                {
                    players.Add(eachPlayer);
                }
            }
            return players.ToArray();
        }

        /// <summary>
        /// Finds the object named flag- plus the team name, such as flag-red, and returns whoever
        /// holds that flag. The object must exist.
        /// </summary>
        public PlayerEntity getTeamFlagger(string teamName)
        {
            return GameObject.Find("flag-" + teamName).GetComponent<Flag>().ownerPentity;
        }

        /// <summary>
        /// Saves the volume to PlayerPrefs and updates the live music source when one was created.
        /// </summary>
        public void setMusicVol(float newVol)
        {
            musicVol = newVol;
            PlayerPrefs.SetFloat("musicVol", musicVol);
            if (src_music)
            {
                src_music.GetComponent<AudioSource>().volume = musicVol;
            }
        }
        /// <summary>
        /// Saves the volume to PlayerPrefs and updates the ambient loop when one was created.
        /// </summary>
        public void setSfxVol(float newVol)
        {
            sfxVol = newVol;
            PlayerPrefs.SetFloat("sfxVol", sfxVol);
            if (src_ambient)
            {
                src_ambient.GetComponent<AudioSource>().volume = sfxVol;
            }
        }

        /// <summary>
        /// Each axis is uniform between -sc and sc. The overload below scales only the Y range by
        /// yCoef, so sc 2 with yCoef 0.5 keeps Y within -1 to 1.
        /// </summary>
        public static Vector3 getRndVector(float sc)
        {
            return new Vector3(UnityEngine.Random.Range(-sc, sc), UnityEngine.Random.Range(-sc, sc), UnityEngine.Random.Range(-sc, sc));
        }
        public static Vector3 getRndVector(float sc, float yCoef)
        {
            return new Vector3(UnityEngine.Random.Range(-sc, sc), UnityEngine.Random.Range(-sc * yCoef, sc * yCoef), UnityEngine.Random.Range(-sc, sc));
        }
        /// <summary>
        /// Creates a new empty GameObject named dupTrans at the same world position and rotation,
        /// without copying scale or parent. Nothing here destroys it.
        /// </summary>
        public static Transform dupTrans(Transform origTF)
        {
            Transform dupTF = new GameObject("dupTrans").transform;
            dupTF.position = origTF.position;
            dupTF.rotation = origTF.rotation;
            return dupTF;
        }

        private void FixedUpdate()
        {
            cFrameFixed++;
        }

        //FPS TRACKER
        private float[] fpsHistory;
        /// <summary>
        /// lastFPSTime and frames measure one sample per updateInterval. cfpsHistory is the next
        /// write slot in fpsHistory.
        /// </summary>
        float lastFPSTime;
        private int frames;
        private int cfpsHistory;
        float fps = 60;
        [HideInInspector]
        public float fpsAvg = 60;
        /// <summary>
        /// Seconds of real time between FPS samples.
        /// </summary>
        float updateInterval = 1;
        [HideInInspector]
        public bool displayFps = true;
        // Update is called once per frame
        private void Update()
        {
           
            cFrame++;
            // Recomputed each frame so it follows window resizes.
            screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);

            if (displayFps)
            {
                ++frames;
                float timeFPS = Time.realtimeSinceStartup;
                // Once more than updateInterval seconds of real time have passed, fps becomes
                // frames divided by elapsed time, truncated. For example, 61 frames over 1.02 s
                // gives 59.
                if (timeFPS > lastFPSTime + updateInterval)
                {
                    fps = (int)((frames) / (timeFPS - lastFPSTime));
                    frames = 0;
                    lastFPSTime = timeFPS;

                    // The write slot wraps to 0 after slot 19, so fpsAvg is the mean of the latest
                    // 20 samples, with the seeded 60s counted until they are replaced.
                    if (cfpsHistory >= fpsHistory.Length)
                    {
                        cfpsHistory = 0;
                    }
                    fpsHistory[cfpsHistory] = fps;
                    cfpsHistory++;
                    fpsAvg = fpsHistory.Average();
                }
            }

            // Keys are ignored while chat has focus, so typing does not trigger them. Escape is
            // forwarded to CanvasGame by message name, and a missing receiver is allowed.
            if (!(mgChat.s.isFocused))
            {
                if (Input.GetKeyDown(KeyCode.Escape) && CanvasGame.s)
                {
                    CanvasGame.s.SendMessage("userPressedEsc", SendMessageOptions.DontRequireReceiver);
                }
                // In play levels, M toggles all audio through the global listener volume. Any
                // non-zero volume counts as on and is muted.
                if (isPlayLevel && Input.GetKeyDown(KeyCode.M))
                {
                    

                    if(AudioListener.volume == 0)
                    {
                        AudioListener.volume = 1;
                        s.inform("Audio On");
                    }    
                    else
                    {
                        AudioListener.volume = 0;
                        s.inform("Audio Off");
                    }
                    
                }
            }
        }

        /// <summary>
        /// Clip pools for playRandomSoundtype; both must be non-empty when a HitBlast plays.
        /// </summary>
        public AudioClip[] sndHitBlasts;
        public AudioClip[] sndHitBlastMix;

        int curAudioSrc = 0;
    }
}
