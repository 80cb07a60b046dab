/*
 * Tracks one gun's ammunition and timers, and throws projectiles through the mgGun set by
 * assign_mgGun. That assignment must happen before throwGrenade or reload run. Both the reload and
 * the grenade cooldown run on Invoke, so they follow scaled game time and are lost if the object
 * is destroyed.
 */
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// One gun: its clip, its projectile, shown while equipped. A gun that canThrowGrenade lobs its
    /// projectile toward the aim point and must reload before the next throw.
    /// </summary>
    public class GunController : MonoBehaviour
    {
        public Sprite iconSprite;
        public int clipSize = 12;
        [HideInInspector]
        public int currentAmmo;
        public float reloadTime = 1.5f;
        public bool canThrowGrenade;
        public float grenadeReloadTime = 3f;
        public float grenadeThrowSpeed = 25f;
        [HideInInspector]
        public bool isGrenadeReloading;
        [HideInInspector]
        public bool isReloading;
        public GameObject projectilePrefab;

        protected mgGun gun;

        void Awake()
        {
            currentAmmo = clipSize;
        }

        public void assign_mgGun(mgGun gun)
        {
            this.gun = gun;
            // Instantiate appends "(Clone)" to the name; removing it gives back the prefab's name.
            name = name.Replace("(Clone)", "");
        }

        public void equip(bool b)
        {
            gameObject.SetActive(b);
        }

        public void throwGrenade()
        {
            if (isGrenadeReloading) return;
            // An empty clip starts a reload and throws nothing on this call. A throw can happen
            // only after reloaded has refilled the clip.
            if (currentAmmo <= 0)
            {
                reload(gun);
                return;
            }
            currentAmmo--;
            isGrenadeReloading = true;
            Invoke("grenadeReloaded", grenadeReloadTime);

            Vector3 from = transform.position;
            // Adds 0.3 upward to the unit aim direction and then normalises again. For example, a
            // level aim of (1,0,0) becomes about 17° upward at grenadeThrowSpeed.
            Vector3 dir = (gun.aimPos - from).normalized + Vector3.up * 0.3f;
            gun.launch(projectilePrefab, from, dir.normalized * grenadeThrowSpeed);

            if (gun.entity.player.isClient && gun.entity.player.netPlayer)
                gun.entity.player.netPlayer.clientShowThrowGrenade();
        }

        void grenadeReloaded()
        {
            isGrenadeReloading = false;
        }

        public void reload(mgGun gun)
        {
            // Calls made while a reload is pending are ignored, so the animation and the timer
            // start only once.
            if (isReloading) return;
            isReloading = true;
            if (gun.entity is mgSoldier) ((mgSoldier)gun.entity).reloadGunAnim();
            Invoke("reloaded", reloadTime);
        }

        void reloaded()
        {
            isReloading = false;
            currentAmmo = clipSize;
        }
    }
}
