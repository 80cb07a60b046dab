/*
 * A wake segment spawned for a boat that grows and fades out. setParent sizes it from the boat's
 * speed and its height relative to the water, or destroys it at once. FixedUpdate then enlarges it
 * by 0.5% per step, fades alpha in over the first second and decays it afterward, and destroys the
 * object once timeout is passed. setParent has to run before the first FixedUpdate, because it is
 * what assigns tf.
 */
using UnityEngine;

namespace Zalritor
{
    class WakeSeg : MonoBehaviour
    {
        private Transform tf;
        private PlayerEntity boat;
        private float fadeIn; // boats
        private static GameObject water;

        new private Renderer renderer;
        private float timeAlive;

        private float scaleCoef = 1.005f;
        private float fadeCoef = 0.98f;
        private float timeout = 3f;

        void Awake()
        {
            renderer = gameObject.GetComponent<Renderer>();
            // Alpha starts at 0, so the segment fades in from invisible.
            renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 0f);

            // water is static and is fetched only by the first segment that finds it unset.
            if (!water)
                water = Game.s.water;
        }

        public void setParent(PlayerEntity _boat)
        {
            tf = transform;
            boat = _boat;

            // Example: speed 20 gives 3 + 1.6 = 4.6, and a boat 1 unit above waterY brings that
            // down to 3.6. A boat high enough above the water to push the value under 0.1 gets no
            // segment.
            float value = 3 + boat.curVelocityMag * 0.08f;
            value += -(boat.tf.position.y - Game.s.waterY);

            if (value < 0.1f)
            {
                Destroy(gameObject);
                return;
            }

            // A vehicle is cast to mgCar here; cars with float tires get a fixed scale of 5 in
            // place of the computed value.
            if (_boat.isVehicle && (_boat as mgCar).hasFloatTires)
                tf.localScale = Vector3.one * 5;
            else
                tf.localScale = new Vector3(value, value, value);
        }

        void FixedUpdate()
        {
            timeAlive += Time.fixedDeltaTime;

            tf.localScale *= scaleCoef;
            // For the first second alpha equals timeAlive, rising from 0 to 1. After that it is
            // multiplied by 0.98 on each step.
            if (timeAlive <= 1)
            {
                renderer.material.color = new Color(renderer.material.color.r,
                    renderer.material.color.g,
                    renderer.material.color.b,
                    timeAlive);
            }
            else
            {
                renderer.material.color = new Color(renderer.material.color.r,
                    renderer.material.color.g,
                    renderer.material.color.b,
                    renderer.material.color.a * fadeCoef);
            }

            if (timeAlive > timeout)
                Destroy(gameObject);
        }

        void OnDestroy()
        {
            // renderer.material made this segment its own copy of the material.
            Destroy(renderer.material);
        }
    }
}
