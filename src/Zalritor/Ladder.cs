/*
 * Tracks whether the local client's soldier body is inside this ladder's trigger and, while it is,
 * moves the soldier vertically each frame. Trigger enter and exit flip onLadder, which also writes
 * the flag onto the client soldier. Update then records the soldier's height above pivotTF,
 * adjusts the rigidbody velocity through ClampY0 and translates the soldier by camera pitch times
 * vertical input. The named sub-trigger events only print messages.
 */
using UnityEngine;

namespace Zalritor
{
    public class Ladder : MonoBehaviour
    {
        public Transform pivotTF;
        public float climbSpeed = 5f;

        bool _onLadder;
        /// <summary>
        /// The setter mirrors every change onto Game.s.client.soldier, so the soldier's flag always
        /// matches this ladder's.
        /// </summary>
        bool onLadder
        {
            get { return _onLadder; }
            set
            {
                _onLadder = value;
                Game.s.client.soldier.onLadder = value;
            }
        }



        void OnTriggerEnter(Collider other)
        {
            if (!isClientBody(other)) return;
            onLadder = true;
        }
        void OnTriggerExit(Collider other)
        {
            // An exit is ignored unless this ladder had already set the flag.
            if (!onLadder) return;

            if (!isClientBody(other)) return;
            onLadder = false;
        }

        public void triggerEventEnter(TriggerEvent e)
        {
            if (!isClientBody(e.otherCol)) return;

            if (e.name == "Base")
            {
                print("Reached Base");
            }
            else if (e.name == "Top")
            {
                print("Reached Top");
            }
        }
        public void triggerEventExit(TriggerEvent e)
        {
            if (!isClientBody(e.otherCol)) return;

            if (e.name == "Base")
            {
                print("Exit Base");
            }
            else if (e.name == "Top")
            {
                print("Exit Top");
            }
        }

        bool isClientBody(Collider col)
        {
            // hasClient is tested first, so no client soldier is dereferenced when there is no
            // client.
            return (Game.s.hasClient && col == Game.s.client.soldier.character.bodyCol);
        }
        void Update()
        {
            if (onLadder)
            {
                mgSoldier soldier = Game.s.client.soldier;
                soldier.onLadderHeight =
                    soldier.tf.position.y - pivotTF.position.y;
                soldier.rb.velocity = soldier.rb.velocity.ClampY0();
                float camY = Camera.main.transform.forward.y;
                // Camera forward y sets the direction and the absolute vertical input sets the
                // amount, so either movement key climbs toward where the camera looks. Example:
                // camY 0.5, input 1 and climbSpeed 5 give 2.5 units per second upward.
                soldier.tf.Translate(0, camY * Mathf.Abs(soldier.character.inputVertical) * climbSpeed * Time.deltaTime, 0, Space.World);
            }
        }

    }
}
