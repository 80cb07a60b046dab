/*
 * Widens a trail renderer in step with the root PlayerEntity's speed, once per physics step.
 */
using UnityEngine;

namespace Zalritor
{
	public class Contrail : MonoBehaviour
    {
        PlayerEntity pentity;
        TrailRenderer trailRenderer;
  
        void Start(){
            pentity = transform.root.GetComponent<PlayerEntity>();
            trailRenderer = GetComponent<TrailRenderer>();
        }

        void FixedUpdate(){
            // The width is a tenth of the speed: a speed of 30 gives a multiplier of 3.
            trailRenderer.widthMultiplier = pentity.curVelocityMag * 0.1f;
        }
    }
}
