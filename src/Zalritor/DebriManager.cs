using UnityEngine;

namespace Zalritor
{
    public class DebriManager : MonoBehaviour
    {
        public void createSkidChunk(Vector3 pos, float size, Vector3 vel)
        {
        }
    }
}
