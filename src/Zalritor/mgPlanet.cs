/*
 * Pulls each registered rigidbody toward this transform's position every physics step, replacing
 * Unity's built-in gravity for it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// A round world: the rigidbodies added here fall toward its centre instead of down, with the
    /// strength of Physics.gravity.
    /// </summary>
    public class mgPlanet : MonoBehaviour
    {
        [HideInInspector]
        public Transform tf;
        public float radius = 100f;
        public float waterRadius;
        public float playerFrict = 1f;
        List<Rigidbody> rbs = new List<Rigidbody>();

        void Awake()
        {
            tf = transform;
        }

        public void addRigidbody(Rigidbody rb)
        {
            // Null or already-listed bodies are ignored, so no body is pulled twice.
            if (rb == null || rbs.Contains(rb))
                return;
            // Turned off so the pull toward the centre is the only gravity.
            rb.useGravity = false;
            rbs.Add(rb);
        }

        public void removeRigidbody(Rigidbody rb)
        {
            rbs.Remove(rb);
        }

        public void assignPlayerRB(Rigidbody rb)
        {
            addRigidbody(rb);
        }

        void FixedUpdate()
        {
            // Destroyed bodies compare equal to null and are dropped before forces apply.
            rbs.RemoveAll(rb => rb == null);
            foreach (Rigidbody rb in rbs)
                rb.AddForce((tf.position - rb.position).normalized * Physics.gravity.magnitude, ForceMode.Acceleration);
        }
    }
}
