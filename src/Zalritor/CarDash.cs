using UnityEngine;

namespace Zalritor
{
    public class CarDash : MonoBehaviour
    {
        public static CarDash s;

        void Awake()
        {
            s = this;
        }

        public void highlightTurbo()
        {
        }
    }
}
