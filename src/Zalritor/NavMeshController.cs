using UnityEngine;

namespace Zalritor
{
    public class NavMeshController : MonoBehaviour
    {
        public void placeOnNearestNavMeshPoint()
        {
        }
    }
}
