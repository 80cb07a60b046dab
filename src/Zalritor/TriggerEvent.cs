using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Tells its parent (triggerEventEnter / triggerEventExit) when a collider enters or leaves this trigger.
    /// </summary>
    public class TriggerEvent : MonoBehaviour
    {
        [HideInInspector]
        public Collider otherCol;

        void OnTriggerEnter(Collider col)
        {
            otherCol = col;
            transform.parent.SendMessage("triggerEventEnter", this, SendMessageOptions.DontRequireReceiver);
        }

        void OnTriggerExit(Collider col)
        {
            otherCol = col;
            transform.parent.SendMessage("triggerEventExit", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
