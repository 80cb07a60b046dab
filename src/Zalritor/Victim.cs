using UnityEngine;

namespace Zalritor
{
    public class Victim : MonoBehaviour
    {
        [HideInInspector]
        public float sqrDistToHomeTarget;

        public void enterEscapeZone(bool b)
        {
        }

        public void resetPos()
        {
        }
    }
}
