/*
 * Turns the effects on or off together by setting each direct child active or inactive and
 * recording the state in activated. Deeper children follow their parent.
 */
using UnityEngine;

namespace Zalritor
{
    /// <summary>Fireworks: its children (the effects) show while it is active.</summary>
    public class FinishBox : MonoBehaviour
    {
        [HideInInspector]
        public bool activated;

        public void activate()
        {
            show(true);
        }

        public void reset()
        {
            show(false);
        }

        void show(bool b)
        {
            activated = b;
            foreach (Transform child in transform)
                child.gameObject.SetActive(b);
        }
    }
}
