using UnityEngine;
using UnityEngine.AI;

namespace Zalritor
{
    /// <summary>
    /// A bot soldier's legs: walks the character toward its NavMeshAgent's destination. There is no
    /// baked mesh here, so the way is a straight line and the mesh is the ground below.
    /// </summary>
    public class NavMeshController : MonoBehaviour
    {
        public float stopDist = 1f;

        NavMeshAgent agent;
        mgThirdPersonCharacterSimple character;

        void Awake()
        {
            agent = GetComponent<NavMeshAgent>();
            character = GetComponent<mgThirdPersonCharacterSimple>();
        }

        public void placeOnNearestNavMeshPoint()
        {
            foreach (RaycastHit hit in Physics.RaycastAll(new Ray(transform.position, Vector3.down), 1000f))
                if (!hit.collider.isTrigger && hit.collider.transform.root != transform.root)
                {
                    agent.Warp(hit.point);
                    return;
                }
        }

        void FixedUpdate()
        {
            Vector3 toGoal = (agent.destination - transform.position).ClampY0();
            bool walk = agent.isOnNavMesh && agent.destination != Vector3.zero && toGoal.magnitude > stopDist;
            character.Move(walk ? toGoal.normalized * agent.speed / character.walkSpeed : Vector3.zero, false, false);
        }
    }
}
