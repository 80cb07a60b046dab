/*
 * Exposes one serialized GameSettings through a static reference set in Awake, so nothing should
 * read GameData.s before that Awake has run. If several GameData objects wake, the last one wins.
 * GameSettings groups the tunable values under inspector headers: identity and web service, round
 * timing, XP and money, upgrade strength, entity prefabs and requirements, and HUD colours and
 * scales.
 */
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// The game's constants, read everywhere as GameData.s.settings. The scene holds one on the Game
    /// object; prefabs and clips are assigned there.
    /// </summary>
    public class GameData : MonoBehaviour
    {
        public static GameData s;
        /// <summary>
        /// These initializers are only defaults: the values saved on the scene's component replace
        /// them when it loads.
        /// </summary>
        public GameSettings settings = new GameSettings();

        void Awake()
        {
            s = this;
        }
    }

    /// <summary>
    /// Serializable, so Unity shows and saves the nested settings inside GameData's inspector.
    /// </summary>
    [System.Serializable]
    public class GameSettings
    {
        [Header("Identity")]
        public string title = "Zalritor";
        public string displayTitle = "Zalritor Arena";
        public string gameVersion = "1.0";
        public string displayVersion = "1.0";
        public string phpFolder = "php";
        /// <summary>The game's web service; the stand-in in stubs/PhpServer listens here.</summary>
        public string host = "http://127.0.0.1:8093";
        public string sponsor = "";

        [Header("Rounds")]
        public int maxPlayersPerRoom = 10;
        public float totalTimePerRound = 300f;
        public float editorTimePerRound = 120f;
        public int waitBetweenRounds = 10;
        public float respawnDelay = 5f;
        public bool isSoccarGame = false;
        public bool hideBotNames = false;
        public float teleportPosThreshold = 20f;

        [Header("XP and bucks")]
        public float calcLevelDivider = 10f;
        public int costForUpgradeCoef = 100;
        public int startCash = 500;
        public int bucksPerLevel = 100;
        public float earnXPcoef = 1f;
        public int xpEarnedForGoal = 100;

        [Header("Upgrades")]
        public float speedUpgradeInfluence = 0.1f;
        public float armorUpgradeInfluence = 0.05f;
        public float armorRechargeUpgradeInfluence = 0.5f;
        public float turboInfluence = 1f;
        public float turboRechargeInfluence = 1f;

        [Header("Entities")]
        public GameObject[] carPrefabs = new GameObject[0];
        public int[] reqLevelCars = new int[0];
        public int[] reqRankCars = new int[0];
        public GunController[] soldierGuns = new GunController[0];
        public float soldierRespawnArea = 10f;
        public float carMinRespawnPointDist = 30f;
        public float jetHeightLimit = 400f;

        /// <summary>
        /// Colours are RGB floats from 0 to 1 with alpha 1. For example, the red team's (1, 0.3,
        /// 0.3) is a light red.
        /// </summary>
        [Header("HUD")]
        public Color colorTeamRed = new Color(1f, 0.3f, 0.3f);
        public Color colorTeamBlue = new Color(0.3f, 0.4f, 1f);
        public float dmgInfoTxtScale = 1f;
        public float healthBarScale = 1f;
        public float worldScaleCoef = 1f;
        public bool arrowPointerEnabled = false;
        public bool showArrowOnlyFirstLevel = true;
        public AudioClip startBattleSnd;
    }
}
