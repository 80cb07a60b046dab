using UnityEngine;

namespace Zalritor
{
    public class TriggerEvent : MonoBehaviour
    {
        [HideInInspector]
        public Collider otherCol;
    }
}
