using UnityEngine;

namespace Zalritor
{
    public class SuperWheel : MonoBehaviour
    {
        public WheelCollider wheelCol;
        [HideInInspector]
        public bool onGround;
    }
}
