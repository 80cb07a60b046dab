using UnityEngine;

namespace Zalritor
{
    ///<summary>Weapons just have to check the collider to see if it
    ///    is a HitBox. They don't need to know the identity of the
    ///    a PlayerEntity that has gotten injured.</summary>
    public class HitBox : MonoBehaviour
    {
        public float maxDamage = 10f;
        PlayerEntity hitPlayerEntity;

        void Start()
        {
            // Assumes the PlayerEntity sits on the root of the hierarchy that owns this collider.
            hitPlayerEntity = transform.root.GetComponent<PlayerEntity>();
        }

        ///<param name="damage">Range 0-1</param>
        public void applyDamage(float damage, mgProjectile mgProj)
        {
            // The 0.5 factor halves the zone's damage: a full hit (damage 1) with maxDamage 10
            // deals 5, passed as -5 because causeDamage takes a signed health change.
            int intDamage = Mathf.RoundToInt(damage * maxDamage * 0.5f);
            mgProj.causeDamage(mgProj.player.curEntity,
                        hitPlayerEntity,
                        -intDamage,
                        transform.position - hitPlayerEntity.player.tf.position);
        }
    }
}
