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

        public void rankWon()
        {
        }

        public void rankWonBot(int botPhotonID)
        {
        }
    }
}
