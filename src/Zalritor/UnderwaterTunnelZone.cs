/*
 * Marks the PlayerEntity at the root of any collider that stays in this trigger as inside an
 * underwater tunnel, and clears the mark when that collider leaves.
 */
using UnityEngine;

namespace Zalritor
{
public class UnderwaterTunnelZone : MonoBehaviour {

  void OnTriggerStay(Collider other) {
    Zalritor.PlayerEntity ent = other.transform.root.GetComponent<Zalritor.PlayerEntity>();
    if (ent)
      ent.insideUnderwaterTunnel = true;
  }

  void OnTriggerExit(Collider other) {
    Zalritor.PlayerEntity ent = other.transform.root.GetComponent<Zalritor.PlayerEntity>();
    if (ent)
      ent.insideUnderwaterTunnel = false;
  }
}
}
