/*
 * Instantiates each soldier gun prefab from the game settings under a parent transform, then makes
 * one of them current by equipping it, unequipping the rest and handing it to the shared mgGun.
 * Start must fill guns before it calls changeGun(0), because changeGun indexes straight into that
 * array.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Zalritor
{
    public class Gunventory : MonoBehaviour
    {

        [SerializeField]
        private mgGun mgGun;

        public GunController[] guns;
        public GunController currentGun { get; private set; }
        public int currentGunID { get; protected set; }

        void Start()
        {
            instantiateGunPrefabs(transform);
            // Starting at -1 lets a subclass that ignores requests for the already-current ID
            // still perform this first change to gun 0.
            currentGunID = -1;
            changeGun(0);
        }

        protected void instantiateGunPrefabs(Transform gunsParent)
        {
            GunController[] gunPrefabs = GameData.s.settings.soldierGuns;
            // With no prefabs configured, guns keeps whatever value it already had.
            if (gunPrefabs.Length == 0) return;

            guns = new GunController[gunPrefabs.Length];
            for (int g = 0; g < gunPrefabs.Length; ++g)
            {
                GunController gunPrefab = gunPrefabs[g];
                guns[g] = Instantiate(gunPrefab);
                guns[g].transform.parent = gunsParent;
                // The prefab's local pose is reapplied after parenting, so each copy sits under
                // gunsParent as the prefab was authored, at unit scale.
                guns[g].transform.localPosition = gunPrefab.transform.localPosition;
                guns[g].transform.localRotation = gunPrefab.transform.localRotation;
                guns[g].transform.localScale = Vector3.one;
                // Every instance is given the same mgGun.
                guns[g].assign_mgGun(mgGun);
            }
        }
        public virtual void changeGun(int num)
        {
            // num must lie in 0..guns.Length-1.
            currentGun = guns[num];
            currentGunID = num;
            for (int g = 0; g < guns.Length; g++)
            {
                if (g == num)
                    guns[g].equip(true);
                else
                    guns[g].equip(false);
            }
            // mgGun is pointed at the new gun only after every equip call has run.
            mgGun.curGunController = currentGun;
        }



    }
}
