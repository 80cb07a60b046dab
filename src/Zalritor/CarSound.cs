using UnityEngine;

namespace Zalritor
{
    public class CarSound : MonoBehaviour
    {
        public void init()
        {
        }

        public void jump()
        {
        }

        public void stopJump()
        {
        }

        public void startTurbo()
        {
        }

        public void stopTurbo()
        {
        }

        public void splash()
        {
        }

        public void explode()
        {
        }

        public void playRunwaySnd(AudioClip clip)
        {
        }
    }
}
