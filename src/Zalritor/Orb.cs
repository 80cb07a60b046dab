using UnityEngine;

namespace Zalritor
{
    public class Orb : MonoBehaviour
    {
        public float replenishHealth = 10f;
        public float replenishTurbo = 10f;
    }
}
