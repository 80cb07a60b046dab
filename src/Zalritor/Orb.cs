using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// A death orb: the first living client or bot entity that touches it takes its health and turbo.
    /// </summary>
    public class Orb : MonoBehaviour
    {
        public float replenishHealth = 10f;
        public float replenishTurbo = 10f;

        void OnTriggerEnter(Collider col)
        {
            PlayerEntity pe = col.transform.root.GetComponent<PlayerEntity>();
            if (pe == null || pe.player == null || !pe.isAlive || !(pe.player.isClient || pe.player.isBot)) return;
            pe.suckOrb(this);
            Destroy(gameObject);
        }
    }
}
