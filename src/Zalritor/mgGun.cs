using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Fires the current GunController at aimPos: the local client by the left mouse button at what
    /// the screen centre (or the cursor) points to, a bot by fire(). Others' shots are only shown.
    /// </summary>
    public class mgGun : MonoBehaviour
    {
        [HideInInspector]
        public Vector3 aimPos;
        [HideInInspector]
        public GunController curGunController;
        public GunController[] weapons = new GunController[0];
        public float projectileSpeed = 150f;
        public float aimDist = 1000f;
        [HideInInspector]
        public bool isEnabled = true;
        [HideInInspector]
        public bool isPanning;
        [HideInInspector]
        public float timeOfLastShot = -999f;
        [HideInInspector]
        public float timeOfLastShowFire = -999f;
        [HideInInspector]
        public PlayerEntity entity;

        public void init()
        {
            entity = GetComponentInParent<PlayerEntity>();
            isEnabled = true;
            foreach (GunController w in weapons) w.assign_mgGun(this);
            if (curGunController == null && weapons.Length > 0) curGunController = weapons[0];
        }

        public void reset()
        {
            isPanning = false;
            timeOfLastShot = -999f;
        }

        void Update()
        {
            if (entity == null || entity.player == null || !entity.player.isClient) return;
            if (entity.player.curEntity != entity || !entity.isAlive) return;

            Camera cam = Camera.main;
            Vector3 screenPos = Cursor.lockState == CursorLockMode.Locked ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0) : Input.mousePosition;
            Ray ray = cam.ScreenPointToRay(screenPos);
            RaycastHit hit;
            aimPos = firstHit(ray.origin, ray.direction, aimDist, out hit) ? hit.point : ray.GetPoint(aimDist);

            isPanning = isEnabled && Input.GetMouseButton(0) && !Game.optionsMenuVisible && !mgChat.s.isFocused;
            if (isPanning) fire();
        }

        /// <summary>One shot at aimPos when the gun is ready; reloads an empty clip.</summary>
        public bool fire()
        {
            GunController gc = curGunController;
            if (!isEnabled || gc == null || gc.isReloading || entity.player.cFreezeMode > 0) return false;
            float delay = entity.baseShootDelay / (1f + entity.gunRechargeUpgrade * 0.01f);
            if (Time.time - timeOfLastShot < delay) return false;
            if (gc.currentAmmo <= 0)
            {
                gc.reload(this);
                return false;
            }
            gc.currentAmmo--;
            timeOfLastShot = Time.time;
            Vector3 dir = (aimPos - muzzle()).normalized;
            showFire(aimPos, dir);
            if (entity.player.isClient && entity.player.netPlayer) entity.player.netPlayer.showFireAim(aimPos, dir);
            return true;
        }

        /// <summary>Shows a shot toward aimPos; it hurts only when this gun's player is the client or a bot.</summary>
        public void showFire(Vector3 aimPos, Vector3? dir)
        {
            timeOfLastShowFire = Time.time;
            if (curGunController == null) return;
            Vector3 from = muzzle();
            launch(curGunController.projectilePrefab, from, (dir ?? (aimPos - from).normalized) * projectileSpeed);
        }

        public void launch(GameObject prefab, Vector3 from, Vector3 velocity)
        {
            mgProjectile p = Instantiate(prefab, from, Quaternion.LookRotation(velocity)).GetComponent<mgProjectile>();
            p.player = entity.player;
            p.velocity = velocity;
        }

        Vector3 muzzle()
        {
            return curGunController.transform.position;
        }

        /// <summary>The nearest solid collider (or hit box) along the ray that is not this gun's own entity.</summary>
        public bool firstHit(Vector3 from, Vector3 dir, float dist, out RaycastHit found)
        {
            // soldiers' bodies are on the Player layer: a shot passes them and meets their hit boxes
            foreach (RaycastHit h in Physics.RaycastAll(new Ray(from, dir), dist, Physics.DefaultRaycastLayers & ~LayerMask.GetMask("Player")))
            {
                if (h.collider.transform.root == entity.tf.root) continue;
                if (h.collider.isTrigger && h.collider.GetComponent<HitBox>() == null) continue;
                found = h;
                return true;
            }
            found = default(RaycastHit);
            return false;
        }
    }
}
