using UnityEngine;

namespace Zalritor
{
    public class GunController : MonoBehaviour
    {
        public Sprite iconSprite;
        public int clipSize = 12;
        [HideInInspector]
        public int currentAmmo;
        public bool canThrowGrenade;
        [HideInInspector]
        public bool isGrenadeReloading;
        public GameObject projectilePrefab;

        public void assign_mgGun(mgGun gun)
        {
        }

        public void equip(bool b)
        {
        }

        public void throwGrenade()
        {
        }

        public void reload(mgGun gun)
        {
        }
    }
}
