using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Holds no state or behaviour of its own.
    /// </summary>
    public class GameAudio : MonoBehaviour
    {
    }
}
