using UnityEngine;

namespace Zalritor
{
    public class mgPlanet : MonoBehaviour
    {
        [HideInInspector]
        public Transform tf;
        public float radius = 100f;
        public float waterRadius;
        public float playerFrict = 1f;

        public void addRigidbody(Rigidbody rb)
        {
        }

        public void removeRigidbody(Rigidbody rb)
        {
        }

        public void assignPlayerRB(Rigidbody rb)
        {
        }
    }
}
