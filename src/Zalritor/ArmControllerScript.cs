/*
 * A GunController that adds serialized shoot settings, which hold only the aimed field of view (40
 * by default).
 */
using UnityEngine;

namespace Zalritor
{
    public class ArmControllerScript : GunController
    {
        public ShootSettingsData ShootSettings = new ShootSettingsData();

        [System.Serializable]
        public class ShootSettingsData
        {
            public float aimedFOV = 40f;
        }
    }
}
