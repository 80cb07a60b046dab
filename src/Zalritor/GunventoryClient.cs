using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor
{
    public class GunventoryClient : Gunventory
    {
        [Header("UI Components")]
        public Image iconImg;
        public Text totalAmmoText;
        public Text ammoLeftText;
        public Text currentGunText;

        [Header("Client Only")]
        [SerializeField]
        private bool switchWeaponOnGrenadeThrow = true;

        [SerializeField]
        private string camChildGunHolderName = "Gunventory-Client-List";


        bool lockGunChange = false;


        void Start()
        {
            // The Client Gunventory gun prefabs are instantiated along
            // the tree: "MAIN CAM >> Gunventory-Client-List". The gun
            // prefabs can then be found in the 'Gunventory-Client-List'
            // child-transform

            Transform camGunHolderList = Camera.main.transform.Find(camChildGunHolderName).transform;

            instantiateGunPrefabs(camGunHolderList);

            // Display the first gun
            currentGunID = -1; // start at -1 so that changeGun(0) will actually work
            changeGun(0); // default to pistol
        }

        public override void changeGun(int num)
        {
            // Ignoring a repeat of the current gun avoids redundant UI refreshes and network
            // calls; Start sets currentGunID to -1 so the first changeGun(0) still runs.
            if (currentGunID == num) return;
            
            base.changeGun(num);

            // Update the UI panel with the new ammo values
            iconImg.sprite = currentGun.iconSprite;
            currentGunText.text = currentGun.name;
            totalAmmoText.text = currentGun.clipSize.ToString();
            ammoLeftText.text = currentGun.currentAmmo.ToString();

            // Update the client's appearance to reflect this change
            // so that other players can see this too
            if (!Game.isSinglePlayer)
            Game.s.client.netPlayer.changeGun(num);
        }

        /// <summary>
        /// Blocks manual switching while the grenade sequence plays, then restores the previous
        /// gun.
        /// </summary>
        IEnumerator revertGun(int gunID, float delay)
        {
            lockGunChange = true;
            yield return new WaitForSeconds(delay);
            lockGunChange = false;
            changeGun(gunID);
        }


        public bool preparingToThrow { get; set; }
        void clientThrowGrenade()
        {
            preparingToThrow = false;

            if (currentGun.canThrowGrenade)
                currentGun.throwGrenade();

        }

        void Update()
        {
            if (!Game.s.client.curEntity.isAlive) return;

            // Refreshed every frame, before the chat and lock checks, so the count stays current
            // even while input is ignored.
            ammoLeftText.text = currentGun.currentAmmo.ToString();

            if (lockGunChange || mgChat.s.isFocused) return;


            int gID = -1;
            if (Input.anyKeyDown)
            {

                if (!switchWeaponOnGrenadeThrow)
                {
                    if (Input.GetKeyDown(KeyCode.G))
                        clientThrowGrenade();
                }
                else if (!preparingToThrow && !currentGun.isGrenadeReloading
                    && Input.GetKeyDown(KeyCode.G))
                {

                    preparingToThrow = true;

                    int curGunID = currentGunID;
                    // The last gun in the list is used as the grenade launcher.
                    int grenLauncherID = guns.Length - 1;
                    float delay = 0f;
                    if (curGunID != grenLauncherID)
                    {
                        // The throw waits 0.9s for the switch to the launcher, and the previous
                        // gun returns 1.8s after that (2.7s total).
                        delay = 0.9f;
                        changeGun(grenLauncherID);

                        StartCoroutine(revertGun(curGunID, 0.9f + 1.8f));
                    }

                    Invoke("clientThrowGrenade", delay);
                }
                else
                {

                    // Checks the number keys 1 up to the smaller of the gun count and 9, the
                    // highest number key.
                    for (int n = 1;
                             n <= mgExtensions.Min(guns.Length, 9);
                             ++n)
                    {
                        if (Input.GetKeyDown("" + n))
                            gID = n - 1;
                    }
                }
            }
            else
            {
                // _NO_ key pressed
                // but maybe we still scrolled a wheel
                float scroll = Input.GetAxis("Mouse ScrollWheel");
                if (scroll != 0f)
                {
                    // Scrolling clamps at both ends rather than wrapping, so scrolling up on the
                    // last gun changes nothing.
                    gID = scroll > 0 ? Mathf.Clamp(currentGunID + 1, 0, guns.Length - 1)
                        : Mathf.Clamp(currentGunID - 1, 0, guns.Length - 1);
                }
            }


            if (gID >= 0 && gID < guns.Length)
                changeGun(gID);
        }



    }
}
