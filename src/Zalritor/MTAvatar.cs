/*
 * Holds an avatar config string per instance and a static prefName shared by all instances; both
 * getters return an empty string.
 */
using UnityEngine;

namespace Zalritor
{
    public class MTAvatar : MonoBehaviour
    {
        public static string prefName = "";
        [HideInInspector]
        public string avatarConfig = "";

        public string getLocalAvatarConfig()
        {
            return "";
        }

        public static string getRndAvatarConfig()
        {
            return "";
        }
    }
}
