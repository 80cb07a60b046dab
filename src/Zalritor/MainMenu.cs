using UnityEngine;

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
        public string carName = "";

        void Awake()
        {
            s = this;
        }

        public void loadLevel(string levelName)
        {
        }
    }
}
