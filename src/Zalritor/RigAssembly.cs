using UnityEngine;

namespace Zalritor
{
    public class RigAssembly : MonoBehaviour
    {
        public Transform[] joints = new Transform[0];

        /// <summary>
        /// The index of the joint, or -1 when it is not one of them.
        /// </summary>
        public int getID(Transform joint)
        {
            return System.Array.IndexOf(joints, joint);
        }
    }
}
