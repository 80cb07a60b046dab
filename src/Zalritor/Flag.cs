using UnityEngine;

namespace Zalritor
{
    public class Flag : MonoBehaviour
    {
        public string teamNameTxt = "";
        [HideInInspector]
        public PlayerEntity ownerPentity;

        public void attachTo(PlayerEntity pentity)
        {
        }

        public void drop()
        {
        }

        public void updateStartPos()
        {
        }
    }
}
