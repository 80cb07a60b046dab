/*
 * Holds a terrain object; getHeightAt answers every position with 0.
 */
using UnityEngine;

namespace Zalritor
{
    public class TerrainManager : MonoBehaviour
    {
        public GameObject terrain;

        public float getHeightAt(Vector3 pos)
        {
            return 0f;
        }
    }
}
