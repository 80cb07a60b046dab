using UnityEngine;

namespace Zalritor
{
    public class PulseImageColor : MonoBehaviour
    {
    }
}
