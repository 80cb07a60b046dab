using UnityEngine;

namespace Zalritor
{
    public class mgMouseLook
    {
        public void Init(Transform character, Transform camera)
        {
        }

        public void LookRotation(Transform character, Transform camera)
        {
        }
    }
}
