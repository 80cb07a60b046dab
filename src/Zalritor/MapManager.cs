/*
 * Keeps a static instance and a table of TerrainManagers keyed by exact Vector3; the position
 * lookup returns null for every input.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalritor
{
    public class MapManager : MonoBehaviour
    {
        public static MapManager s;
        public Dictionary<Vector3, TerrainManager> terrains = new Dictionary<Vector3, TerrainManager>();

        void Awake()
        {
            s = this;
        }

        public TerrainManager getTerrainManagerAtWorldPos(Vector3 pos)
        {
            return null;
        }
    }
}
