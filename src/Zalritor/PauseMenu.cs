/*
 * Exposes a static instance and a static isVisible flag shared by all code.
 */
using UnityEngine;

namespace Zalritor
{
    public class PauseMenu : MonoBehaviour
    {
        public static PauseMenu s;
        public static bool isVisible;

        void Awake()
        {
            s = this;
        }
    }
}
