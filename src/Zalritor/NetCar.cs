using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Tells the room which map vehicle the local player drives: the master client registers the
    /// seat (mgNetPlayer.RPCenterCar, RPCexitCar) and late joiners read drivingCarID.
    /// </summary>
    public class NetCar : MonoBehaviour
    {
        [HideInInspector]
        public int drivingCarID;

        public void enterCar(mgCar car)
        {
            drivingCarID = car.netID;
            tellMaster("RPCenterCar", car);
        }

        public void exitCar(mgCar car)
        {
            drivingCarID = 0;
            tellMaster("RPCexitCar", car);
        }

        void tellMaster(string rpc, mgCar car)
        {
            mgNetPlayer net = car.player.netPlayer;
            if (Game.isSinglePlayer || !net) return;
            Game.s.gameManager.setMyCustomProp("car.netcar.drivingCarID", "" + drivingCarID);
            net.photonView.RPC(rpc, PhotonTargets.MasterClient, car.netID, net.photonView.viewID);
        }

        /// <summary>The client crossed the finish line: the master client gives it its place (mgNetPlayer.RPCrankWon).</summary>
        public void rankWon()
        {
            Player p = GetComponent<mgCar>().player;
            p.netPlayer.photonView.RPC("RPCrankWon", PhotonTargets.MasterClient, p.photonID, Time.time - Game.s.startTime);
        }

        /// <summary>A bot (on the master client) crossed the finish line: the next place.</summary>
        public void rankWonBot(int botPhotonID)
        {
            Player bot = Game.s.otherPlayers.Find(p => p.photonID == botPhotonID);
            bot.rankWon = bot.drivingCar.rankWon = ++Game.rankCount;
            Game.s.inform(bot.nickname + " finished #" + bot.rankWon + "!", 4);
        }
    }
}
