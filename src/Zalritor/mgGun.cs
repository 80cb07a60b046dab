using UnityEngine;

namespace Zalritor
{
    public class mgGun : MonoBehaviour
    {
        [HideInInspector]
        public Vector3 aimPos;
        [HideInInspector]
        public GunController curGunController;
        public GunController[] weapons = new GunController[0];
        [HideInInspector]
        public bool isEnabled = true;
        [HideInInspector]
        public bool isPanning;
        [HideInInspector]
        public float timeOfLastShot = -999f;
        [HideInInspector]
        public float timeOfLastShowFire = -999f;

        public void init()
        {
        }

        public void reset()
        {
        }

        public void showFire(Vector3 aimPos, Vector3? dir)
        {
        }
    }
}
