/*
 * Lets other code destroy this object's whole GameObject through kill.
 */
using UnityEngine;

namespace Zalritor
{
    public class StreamBundle : MonoBehaviour
    {
        public void kill()
        {
            Destroy(gameObject);
        }
    }
}
