using UnityEngine;

namespace Zalritor
{
    public class GameManagerRace : GameManager
    {
        new public static GameManagerRace s;
        public int totalLaps = 3;
        public int numBotLookAheadPathPoints = 5;

        void Awake()
        {
            s = this;
            GameManager.s = this;
            doAwake();
        }

        public Transform getStartTF()
        {
            return null;
        }

        public void StartRace()
        {
        }
    }
}
