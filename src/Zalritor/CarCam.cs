using UnityEngine;

namespace Zalritor
{
    public class CarCam : MonoBehaviour
    {
        public static Transform camHealthBarGreenTF;
        public static bool viewModeCockpit;
        [HideInInspector]
        public Camera cam;
        [HideInInspector]
        public Transform carTF;
        public GameObject healthBar;
        public GameObject arrowPointer;
        [HideInInspector]
        public bool inited;

        public void init()
        {
            inited = true;
            cam = Camera.main;
            carTF = transform;
            Game.s.cam = this;
        }

        public void startCam()
        {
        }

        public void moveCamToCar()
        {
        }

        public void restoreFOV()
        {
        }

        public void beginNextRound()
        {
        }
    }
}
