/*
 * A class pairing a hit's position and velocity, both set by its constructor.
 */
using UnityEngine;

namespace Zalritor
{
    public class HitInfo
    {
        public Vector3 position;
        public Vector3 velocity;

        public HitInfo(Vector3 position, Vector3 velocity)
        {
            this.position = position;
            this.velocity = velocity;
        }
    }
}
