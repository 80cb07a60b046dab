/*
 * Keeps a static reference to the last panel to awake and writes the client's bucks, formatted by
 * commas(), after a "$".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor.UI
{
    public class BuyMapsPanel : MonoBehaviour
    {
        public static BuyMapsPanel s;
        public Text txtBucks;

        void Awake()
        {
            s = this;
        }

        public void updateBucks()
        {
            txtBucks.text = "$" + ClientData.s.Bucks.commas();
        }
    }
}
