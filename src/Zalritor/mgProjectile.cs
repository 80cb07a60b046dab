using UnityEngine;

namespace Zalritor
{
    public class mgProjectile : MonoBehaviour
    {
        [HideInInspector]
        public Player player;
        public GameObject[] damageBlasts = new GameObject[2];

        public void causeDamage(PlayerEntity shooter, PlayerEntity victim, int dmg, Vector3 relativePos)
        {
        }
    }
}
