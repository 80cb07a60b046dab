using UnityEngine;

namespace Zalritor
{
    public class GameManagerDefend : MonoBehaviour
    {
        public static GameManagerDefend s;
        public CanvasDefend canvas;

        void Awake()
        {
            s = this;
        }

        public void startGame()
        {
        }

        public void botKill(Player bot, Player playerKilled)
        {
        }

        public void incrementTotalEnemiesKIlled(int totalEnemiesKilled)
        {
        }
    }
}
