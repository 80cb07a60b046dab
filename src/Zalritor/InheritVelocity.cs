using UnityEngine;

namespace Zalritor
{
    public class InheritVelocity : MonoBehaviour
    {
        public void init(Vector3 vel, float damp)
        {
        }
    }
}
