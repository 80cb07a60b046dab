using UnityEngine;

namespace Zalritor
{
    public class BotBrain : MonoBehaviour
    {
        public float respawnDelay = 5f;
        [HideInInspector]
        public int cStuckframes;

        public void dmgByPlayer(Player attacker, float dmg)
        {
        }

        public void explode()
        {
        }

        public void revive()
        {
        }

        public Vector2 getSteerVector()
        {
            return Vector2.zero;
        }

        public void intendFlyAway()
        {
        }
    }
}
