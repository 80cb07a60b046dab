using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Throws chunks (explosion debris): each flies with its own rigidbody and is removed after chunkLifeTime.
    /// </summary>
    public class DebriManager : MonoBehaviour
    {
        public GameObject chunkPrefab;
        public float chunkLifeTime = 3f;

        public void createSkidChunk(Vector3 pos, float size, Vector3 vel)
        {
            GameObject chunk = chunkPrefab ? Instantiate(chunkPrefab, pos, Random.rotation) : new GameObject("SkidChunk", typeof(MeshRenderer));
            chunk.transform.position = pos;
            chunk.transform.localScale = Vector3.one * size;
            Rigidbody rb = chunk.GetComponent<Rigidbody>();
            if (rb == null) rb = chunk.AddComponent<Rigidbody>();
            rb.velocity = vel;
            rb.angularVelocity = Random.onUnitSphere * 10f;
            Destroy(chunk, chunkLifeTime);
        }
    }
}
