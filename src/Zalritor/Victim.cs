/*
 * Awake saves the start pose once; resetPos puts the object back and zeroes any rigidbody's
 * velocity, while the escape-zone flag and squared distance are stored for other code to set and
 * read.
 */
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// A unit to rescue: remembers where it started, goes back there on resetPos.
    /// </summary>
    public class Victim : MonoBehaviour
    {
        [HideInInspector]
        public float sqrDistToHomeTarget;
        [HideInInspector]
        public bool inEscapeZone;

        Vector3 startPos;
        Quaternion startRot;

        void Awake()
        {
            startPos = transform.position;
            startRot = transform.rotation;
        }

        public void enterEscapeZone(bool b)
        {
            inEscapeZone = b;
        }

        public void resetPos()
        {
            transform.position = startPos;
            transform.rotation = startRot;
            Rigidbody rb = GetComponent<Rigidbody>();
            // Angular velocity is left as it was.
            if (rb) rb.velocity = Vector3.zero;
        }
    }
}
