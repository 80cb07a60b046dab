using UnityEngine;

namespace Zalritor
{
    public class FinishBox : MonoBehaviour
    {
        public void activate()
        {
        }

        public void reset()
        {
        }
    }
}
