using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Carries the object along a velocity that fades by damp each physics step.
    /// </summary>
    public class InheritVelocity : MonoBehaviour
    {
        Vector3 vel;
        float damp;

        public void init(Vector3 vel, float damp)
        {
            this.vel = vel;
            this.damp = damp;
        }

        void FixedUpdate()
        {
            transform.position += vel * Time.fixedDeltaTime;
            vel *= damp;
        }
    }
}
