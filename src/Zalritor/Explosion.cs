/*
 * Performs a one-shot explosion in Start. It finds every collider inside radius, plays one random
 * sound, pushes each hit rigidbody and damages enemy players, spawns one random effect prefab, and
 * throws debris chunks through the game's debri manager. The inspector values are defaults. init
 * overrides them, so it has to run before Start, such as right after Instantiate in the same
 * frame. The effect and debris can also inherit a velocity, and the effect's particle systems can
 * get a gravity override.
 */
using UnityEngine;
namespace Zalritor
{
    public class Explosion : MonoBehaviour
    {
        public float scaleFX = 1;
        public float force = 3000f;
        public float playerForceCoef = 0.0001f;
        public float clientForceCoef = 0.8f;
        public bool hitPlayersOnly;
        public float radius = 50;

        public float damageCoef = 1;

        public bool debriEnabled = true;
        public float debriScale = 1;
        public int debriCount = 8;
        public float debriVel = 20f;

        public GameObject[] fxPrefabs;
        public float gravityModifier = 0;

        public AudioClip[] Sounds;

        Transform tf;
        GameObject fxObj;
        Vector3 inheritVel;

        void Awake ()
        {
            tf = transform;
        }

        /// <summary>
        /// Only the client force coefficient, hit filter, effects and debris settings keep their
        /// inspector values; every argument here replaces the matching field before Start reads it.
        /// </summary>
        public void init (float force, float playerForceCoef, float radius, float damageCoef, Vector3 inheritVel)
        {
            this.force = force;
            this.playerForceCoef = playerForceCoef;
            this.radius = radius;
            this.damageCoef = damageCoef;
            this.inheritVel = inheritVel;
        }

        void Start ()
        {
            Vector3 pos = transform.position;
            // Each collider found counts separately, so an entity with several colliders in range
            // is pushed and damaged once per collider.
            Collider[] cols = Physics.OverlapSphere(pos, radius);

            if (Sounds.Length != 0)
            {
                AudioSource.PlayClipAtPoint(Sounds[Random.Range(0, Sounds.Length)], transform.position);
            }

            foreach (Collider col in cols)
            {
                // The force is scaled for every target, not just players. With the defaults 3000
                // and 0.0001, cForce is 0.3 before any client scaling.
                float cForce = force;

                cForce *= playerForceCoef;  //bots somehow yield a huge crashforce when using the native KaBoom!  

                PlayerEntity pEntity = col.transform.root.GetComponent<PlayerEntity>();
                // With hitPlayersOnly false every collider passes. With it true, only colliders
                // whose root carries a PlayerEntity are pushed.
                if (!hitPlayersOnly || pEntity != null)
                {
                    //it is a player
                    if (pEntity)
                    {
                        //if it is the local player
                        if (pEntity.player.isClient)
                        {
                            //OK, this is for jumps to work more smoothly
                            cForce *= clientForceCoef;
                        }
                        else if (pEntity.player.isEnemy)
                        {                          
                            // Only non-local enemy players take damage, and the result is
                            // negative. With damageCoef 1 and cForce 0.3, health changes by
                            // -0.000009.
                            pEntity.addHealth(-damageCoef * cForce * 0.00003f, PlayerEntity.InjuryCause.None);
                        }
                    }

                    // A collider on a child object reaches the vehicle body through the root check
                    // below. A collider on the root itself passes both checks.
                    if (col.GetComponent<Rigidbody>())
                    {
                        col.GetComponent<Rigidbody>().AddExplosionForce(cForce, pos, radius, 1f);
                    }

                    if (col.transform.root.GetComponent<Rigidbody>())
                    {
                        col.transform.root.GetComponent<Rigidbody>().AddExplosionForce(cForce, pos, radius, 1f);
                    }
                }
            }

            //burst of multicolor cartoon stars
            if (fxPrefabs.Length > 0)
            {
                // A null entry stops Start at the return below, which also skips the debris
                // section.
                int num = Random.Range(0, fxPrefabs.Length);
                if (fxPrefabs[num] == null)
                {
                    print("WARNING: Prefab Missing: #" + num);
                    return;
                }
                // The effect is raised by scaleFX and parented to the explosion, so it moves and
                // is destroyed with it.
                fxObj = GameObject.Instantiate (fxPrefabs [num], transform.position + Vector3.up * scaleFX, Quaternion.identity);
                fxObj.transform.localScale = Vector3.one * scaleFX;
                fxObj.transform.parent = tf;


                // A zero inheritVel means no velocity was passed, so no InheritVelocity component
                // is added.
                if (inheritVel != Vector3.zero)
                    fxObj.AddComponent<InheritVelocity>().init(inheritVel, 0.95f);

                //for some reason some explosions don't fall...
                if (gravityModifier != 0)
                {

                    //if root is a ParticleSystem apply again (needed in build)
                    if (transform.childCount > 0)
                    {
                        // The override is applied first to the explosion's own child particle
                        // systems, then to the spawned effect and its direct children.
                        for (int i = 0; i < transform.childCount; i++)
                        {
                            ParticleSystem child_ps = transform.GetChild(i).gameObject.GetComponent<ParticleSystem>();
                            if (child_ps != null)
                            {
                                child_ps.gravityModifier = gravityModifier;
                            }
                        }
                    }

                    // Reached only with a nonzero gravityModifier, and it expects the effect's
                    // root object to carry a ParticleSystem.
                    fxObj.GetComponent<ParticleSystem>().gravityModifier = gravityModifier;

                    //if root is a ParticleSystem apply again (needed in build)
                    for (int i = 0; i < fxObj.transform.childCount; i++)
                    {
                        ParticleSystem child_ps = fxObj.transform.GetChild(i).gameObject.GetComponent<ParticleSystem>();
                        if (child_ps != null)
                        {
                            child_ps.gravityModifier = gravityModifier;
                        }
                    }
                }
            }

            //debri:  crate-like chunks that are thrown "Up And Out"
            if (debriEnabled && debriScale > 0)
            {
                float scale = debriScale;
                // Runs debriCount times. Each scatter axis starts in [0, scale] and is shifted by
                // -0.5·scale, with y raised by scale, and the whole vector is then halved. With
                // scale 1 this gives x and z in [-0.25, 0.25] and y in [0.25, 0.75], so every
                // chunk starts above the centre and flies upward.
                for (int i = 1; i <= debriCount; i++)
                {
                    //Throw-force calculation for debri...
                    //"Up And Out"
                    Vector3 scatter = (new Vector3(Random.value * scale, Random.value * scale, Random.value * scale) - Vector3.one * scale * 0.5f + Vector3.up * scale) * 0.5f;
                    float chunkScale = scale + Random.value * scale;    //random scale between scale + 2 * scale

                    // With debriVel 20 and scale 1, a chunk starts with up to ±5 sideways and 5 to
                    // 15 upward, before half of inheritVel is added.
                    Vector3 startVelocity = scatter * debriVel;

                    //inherit the vehicle's velocity?
                    startVelocity += inheritVel * 0.5f;

                    // The chunk is spawned at the scattered offset, and its size is reduced to a
                    // fifth of chunkScale.
                    Game.s.debriManager.createSkidChunk(tf.position + scatter, chunkScale * 0.2f, startVelocity);
                }
            }
        }
    }
}
