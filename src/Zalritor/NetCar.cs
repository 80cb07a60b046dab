using UnityEngine;

namespace Zalritor
{
    public class NetCar : MonoBehaviour
    {
        [HideInInspector]
        public int drivingCarID;

        public void enterCar(mgCar car)
        {
        }

        public void exitCar(mgCar car)
        {
        }

        public void rankWon()
        {
        }

        public void rankWonBot(int botPhotonID)
        {
        }
    }
}
