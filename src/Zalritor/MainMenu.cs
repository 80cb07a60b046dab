/*
 * Keeps the menu's choices in static fields, which outlive the scene change that loadLevel
 * triggers. Also draws the garage car's name in the top-left corner.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zalritor
{
    public class MainMenu : MonoBehaviour
    {
        public static MainMenu s;
        public static string chosenRoomName;
        public static bool chosenRoomIsPrivate;
        public static bool pIsHost;
        public static int pLevelReq;
        public static Color carColorChoice = Color.white;
        public static Color[] carColorChoices = { Color.white };
        /// <summary>The garage car's name, set by its Cosmetic and shown in the garage.</summary>
        public string carName = "";

        void Awake()
        {
            s = this;
        }

        void OnGUI()
        {
            // OnGUI can run several times per frame; an empty name draws nothing.
            if (carName.Length > 0) GUI.Label(new Rect(10, 10, 300, 30), carName);
        }

        public void loadLevel(string levelName)
        {
            SceneManager.LoadScene(levelName);
        }
    }
}
