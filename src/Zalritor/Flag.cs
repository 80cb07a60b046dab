/*
 * Moves a flag between its resting pose and a carrier. attachTo reparents it under the carrier and
 * disables its collider while it is carried. drop restores the parent and pose saved by
 * updateStartPos and re-enables the collider. Awake saves that pose, so a flag moved afterwards
 * needs updateStartPos called again.
 */
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// A team's flag: carried by the enemy who grabs it (a child of the carrier at its flagPos), and
    /// back at its start when dropped.
    /// </summary>
    public class Flag : MonoBehaviour
    {
        public string teamNameTxt = "";
        [HideInInspector]
        public PlayerEntity ownerPentity;

        Vector3 startPos;
        Quaternion startRot;
        Transform startParent;
        Collider col;

        void Awake()
        {
            col = GetComponent<Collider>();
            updateStartPos();
        }

        public void attachTo(PlayerEntity pentity)
        {
            // When a flag passes from one carrier to another, the old carrier's reference is
            // cleared so that carrier no longer points at it.
            if (ownerPentity && ownerPentity != pentity)
                ownerPentity.flagAttached = null;
            ownerPentity = pentity;
            // With worldPositionStays false, flagPos is read in the carrier's local space. For
            // example, flagPos (0,2,0) puts the flag two local units above the carrier's origin.
            transform.SetParent(pentity.tf, false);
            transform.localPosition = pentity.flagPos;
            transform.localRotation = Quaternion.identity;
            if (col) col.enabled = false;
        }

        public void drop()
        {
            if (ownerPentity)
            {
                if (ownerPentity.flagAttached == this)
                    ownerPentity.flagAttached = null;
                Player owner = ownerPentity.player;
                // Only a drop by the local client, made while inside a Photon room, is written to
                // the room properties.
                if (owner && owner.isClient && owner.netPlayer && PhotonNetwork.room != null)
                    owner.netPlayer.updateRoomPropFlagOwner(teamNameTxt, null);
            }
            ownerPentity = null;
            // The parent is restored first and the world pose set afterwards, so startPos and
            // startRot apply exactly wherever the parent now is.
            transform.SetParent(startParent, false);
            transform.position = startPos;
            transform.rotation = startRot;
            if (col) col.enabled = true;
        }

        public void updateStartPos()
        {
            startParent = transform.parent;
            startPos = transform.position;
            startRot = transform.rotation;
        }
    }
}
