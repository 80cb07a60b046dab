/*
 * Offers startOptimizer, which takes a terrain object and has an empty body.
 */
using UnityEngine;

namespace Zalritor
{
    public class Optimizer : MonoBehaviour
    {
        public void startOptimizer(GameObject terrain)
        {
        }
    }
}
