using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// A shot in flight: moves each physics step and stops at the first collider on its way. A hit
    /// box takes the damage (applyDamage), a vehicle without hit boxes takes entityDamage; with an
    /// explosionPrefab it blows up where it stops.
    /// </summary>
    public class mgProjectile : MonoBehaviour
    {
        [HideInInspector]
        public Player player;
        [HideInInspector]
        public Vector3 velocity;
        public GameObject[] damageBlasts = new GameObject[2];
        public GameObject explosionPrefab;
        [Range(0, 1)]
        public float damage = 1f;
        public float entityDamage = 10f;
        public float impactForce = 2f;
        public bool useGravity;
        public float lifeTime = 3f;

        void Start()
        {
            Destroy(gameObject, lifeTime);
        }

        void FixedUpdate()
        {
            if (player == null || player.curEntity == null || player.curEntity.gun == null)
            {
                Destroy(gameObject);
                return;
            }
            if (useGravity) velocity += Physics.gravity * Time.fixedDeltaTime;
            Vector3 step = velocity * Time.fixedDeltaTime;
            RaycastHit hit;
            if (step != Vector3.zero && player.curEntity.gun.firstHit(transform.position, step.normalized, step.magnitude, out hit))
                impact(hit);
            else
                transform.position += step;
        }

        void impact(RaycastHit hit)
        {
            transform.position = hit.point;
            if (explosionPrefab) Instantiate(explosionPrefab, hit.point, Quaternion.identity);

            if (player.isClient || player.isBot)
            {
                HitBox hitBox = hit.collider.GetComponent<HitBox>();
                PlayerEntity victim = hit.collider.transform.root.GetComponent<PlayerEntity>();
                if (hitBox)
                {
                    hitBox.applyDamage(damage, this);
                    if (victim && victim.GetComponent<RigAssembly>())
                        victim.bulletForce(velocity.normalized * impactForce, hit.point - hit.collider.transform.position, hit.collider);
                }
                else if (victim)
                    causeDamage(player.curEntity, victim, -Mathf.RoundToInt(damage * entityDamage), hit.point - victim.tf.position);
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// dmg is a negative health change. A team-mate is not hurt: the client sees "(TeamMate)".
        /// </summary>
        public void causeDamage(PlayerEntity shooter, PlayerEntity victim, int dmg, Vector3 relativePos)
        {
            if (victim == null || victim == shooter || victim.player == null || !victim.isAlive) return;
            Game g = Game.s;
            if (victim.player.teamName == shooter.player.teamName && victim.player.teamName != "neutral")
            {
                if (shooter.player.isClient) g.informDmg(-999999, victim.tf.position, Vector3.zero);
                return;
            }
            dmg = Mathf.RoundToInt(dmg * (1f + shooter.damageUpgrade * 0.1f));
            victim.assignRecentHitInfo(victim.tf.position + relativePos, velocity);
            // a driver killed in a map vehicle leaves it: the vehicle's player is null after doDamage
            Player target = victim.player;
            float done = shooter.player.doDamage(target, dmg, relativePos);
            if (done != 0 && (shooter.player.isClient || target.isClient))
                g.informDmg(Mathf.RoundToInt(done), victim.tf.position + relativePos, victim.rb ? victim.rb.velocity : Vector3.zero);
        }
    }
}
