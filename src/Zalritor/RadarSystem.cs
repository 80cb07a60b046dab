/*
 * A component carrying one visibility flag, true by default and hidden in the inspector.
 */
using UnityEngine;

namespace Zalritor
{
    public class RadarSystem : MonoBehaviour
    {
        [HideInInspector]
        public bool isVisible = true;
    }
}
