using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Defend: every enemy the client kills is counted on the canvas and earns bucks; a bot that
    /// kills the client takes some away (ClientData.Bucks keeps them).
    /// </summary>
    public class GameManagerDefend : MonoBehaviour
    {
        public static GameManagerDefend s;
        public CanvasDefend canvas;
        public int bucksPerKill = 100;
        public int bucksLostPerDeath = 50;

        void Awake()
        {
            s = this;
        }

        public void startGame()
        {
            canvas.newBucks(ClientData.s.Bucks, 0);
            incrementTotalEnemiesKIlled(0);
        }

        public void botKill(Player bot, Player playerKilled)
        {
            if (playerKilled.isClient) ClientData.s.Bucks = Mathf.Max(0, ClientData.s.Bucks - bucksLostPerDeath);
        }

        public void incrementTotalEnemiesKIlled(int totalEnemiesKilled)
        {
            canvas.txtEnemiesKilled.text = "Enemies Killed: " + totalEnemiesKilled;
            if (totalEnemiesKilled > 0) ClientData.s.Bucks += bucksPerKill;
        }
    }
}
