using System.Collections;
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Race: no team choice; racers take the starting grid (startPositions' children) in turn. The
    /// master client starts the race in the room (RPCstartRace): everyone frozen through a 3-2-1
    /// countdown, then Racing, where mgCar counts path points and laps up to its finish line.
    /// </summary>
    public class GameManagerRace : GameManager
    {
        new public static GameManagerRace s;
        public int totalLaps = 3;
        public int numBotLookAheadPathPoints = 5;
        public Transform startPositions;
        public int xpPerRankPlace = 100;
        int cStart;

        void Awake()
        {
            s = this;
            GameManager.s = this;
            doAwake();
        }

        public Transform getStartTF()
        {
            return startPositions.GetChild(cStart++ % startPositions.childCount);
        }

        public override void startGame()
        {
            base.startGame();
            if (Game.isSinglePlayer) StartRace();
            else
            {
                startClient(singlePlayerTeam.ToString());
                if (PhotonNetwork.isMasterClient) g.client.netPlayer.photonView.RPC("RPCstartRace", PhotonTargets.All);
            }
        }

        /// <summary>XP for the place: first of Game.totalRacers gets the most.</summary>
        public override int getMyRankPointsEarned(int rankWon)
        {
            return rankWon > 0 ? Mathf.Max(0, Game.totalRacers + 1 - rankWon) * xpPerRankPlace : 0;
        }

        public void StartRace()
        {
            StartCoroutine(countdownToRace());
        }

        IEnumerator countdownToRace()
        {
            freezeRacers(true);
            for (int c = 3; c > 0; c--)
            {
                CanvasGame.s.tInfoCenter.text = "" + c;
                yield return new WaitForSeconds(1);
            }
            CanvasGame.s.tInfoCenter.text = "";
            g.startTime = Time.time;
            g.startGameState(GameState.Racing);
            freezeRacers(false);
        }

        void freezeRacers(bool freeze)
        {
            foreach (Player p in g.getAllPlayers())
            {
                if (p.drivingCar) p.drivingCar.isRaceBot = p.isBot;
                if (freeze) p.curEntity.startFreezeMode();
                else p.curEntity.stopFreezeMode();
            }
        }
    }
}
