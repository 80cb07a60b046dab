using UnityEngine;

namespace Zalritor
{
    public class SplashUI : MonoBehaviour
    {
        public virtual void init()
        {
        }

        public virtual void showLobby()
        {
        }

        public virtual void updateUI()
        {
        }
    }
}
