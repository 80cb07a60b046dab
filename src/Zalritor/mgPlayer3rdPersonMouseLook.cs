/*
 * Turns the client's own entity and the main camera with mgMouseLook; on any other player's entity
 * it removes itself in Start. Looking is skipped while the cursor is in its default state, while
 * the options menu is open or while the entity is dead.
 */
using UnityEngine;

namespace Zalritor
{
    [RequireComponent(typeof(PlayerEntity))]
    public class mgPlayer3rdPersonMouseLook : MonoBehaviour
    {
        public mgMouseLook mouseLook = new mgMouseLook();
        PlayerEntity entity;

        // Use this for initialization
        void Awake()
        {
            cam = Camera.main;
            entity = GetComponent<PlayerEntity>();
        }
        void Start()
        {
            if (entity.player != Game.s.client)
            {
                Destroy(this);
                return;
            }

            // The camera is aligned to the entity before Init, so the look state starts from the
            // entity's heading.
            cam.transform.rotation = entity.tf.rotation;
            mouseLook.Init(transform, cam.transform);
        }



        Camera cam;
        void Update()
        {
            lookRot();
        }



        private void lookRot()
        {
            if (Game.cursorIsDefault || Game.optionsMenuVisible || !entity.isAlive)
                return;

            mouseLook.LookRotation(transform, cam.transform);
        }




    }
}
