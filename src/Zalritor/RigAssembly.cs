using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// The joints of a body, in the same order on the soldier and on its ragdoll. A ragdoll
    /// (lifeTime above 0) is removed after lifeTime seconds.
    /// </summary>
    public class RigAssembly : MonoBehaviour
    {
        public Transform[] joints = new Transform[0];
        public float lifeTime;

        void Start()
        {
            if (lifeTime > 0) Destroy(gameObject, lifeTime);
        }

        /// <summary>
        /// The index of the joint, or -1 when it is not one of them.
        /// </summary>
        public int getID(Transform joint)
        {
            return System.Array.IndexOf(joints, joint);
        }
    }
}
