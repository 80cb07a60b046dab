using UnityEngine;

namespace Zalritor.UI
{
    public class BuyMapsPanel : MonoBehaviour
    {
        public static BuyMapsPanel s;

        void Awake()
        {
            s = this;
        }

        public void updateBucks()
        {
        }
    }
}
