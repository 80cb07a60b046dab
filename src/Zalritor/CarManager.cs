using UnityEngine;

namespace Zalritor
{
    public class CarManager : MonoBehaviour
    {
        public static CarManager s;

        void Awake()
        {
            s = this;
        }

        public bool insertPlayer(int netID, int playerViewID)
        {
            return false;
        }

        public bool exitPlayer(int netID, int playerViewID)
        {
            return false;
        }
    }
}
