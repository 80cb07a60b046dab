using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// One wheel of an mgCar: raycast suspension on the Ground layer, drive toward the wheel speed
    /// set by the car's engineThrottle, sideways grip (also on water while floating), steering by
    /// the front wheels, and the car's count of wheels on the ground.
    /// </summary>
    public class SuperWheel : MonoBehaviour
    {
        public WheelCollider wheelCol;
        [HideInInspector]
        public bool onGround;

        const float maxSteerAngle = 30f;
        const float wheelSpeedPerThrottle = 0.6f;
        const float gripRate = 8f;
        const float castLift = 1f;
        const float maxGrip = 2f;
        const float freewheelDrag = 0.02f;

        mgCar car;
        Rigidbody rb;
        bool isFront;
        int nWheels;
        int groundMask;

        void Start()
        {
            car = GetComponentInParent<mgCar>();
            rb = car.GetComponent<Rigidbody>();
            isFront = transform.localPosition.z > 0;
            nWheels = car.GetComponentsInChildren<SuperWheel>().Length;
            groundMask = 1 << LayerMask.NameToLayer("Ground");
        }

        void FixedUpdate()
        {
            if (rb.isKinematic) return;
            Vector3 pos = transform.position;
            Vector3 pointVel = rb.velocity + Vector3.Cross(rb.angularVelocity, pos - rb.worldCenterOfMass);
            if (isFront)
            {
                // Less lock at speed: 30 degrees standing, about 7 at 35 m/s.
                wheelCol.steerAngle = car.steer * maxSteerAngle / (1f + pointVel.magnitude * 0.1f);
                transform.localRotation = Quaternion.Euler(0, wheelCol.steerAngle, 0);
            }
            float reach = wheelCol.radius + wheelCol.suspensionDistance;
            RaycastHit hit;
            bool touching = Physics.Raycast(pos + Vector3.up * castLift, Vector3.down, out hit, castLift + reach, groundMask);
            bool upright = car.transform.up.y > 0.5f;
            setOnGround(touching && upright);

            // The load on the tyre (the spring's push, or the water's share of the weight) bounds its grip.
            float load = 0;
            if (touching)
            {
                float compression = castLift + reach - hit.distance;
                load = Mathf.Max(0, compression * wheelCol.suspensionSpring.spring - Vector3.Dot(pointVel, hit.normal) * wheelCol.suspensionSpring.damper);
                rb.AddForceAtPosition(hit.normal * load, upright ? pos : rb.worldCenterOfMass);
                // A car on its side or roof is held up without torque and scrapes to a stop, so
                // mgCar can right it.
                if (!upright)
                {
                    rb.angularVelocity *= car.groundFrict;
                    rb.velocity = new Vector3(rb.velocity.x * car.groundFrict, rb.velocity.y, rb.velocity.z * car.groundFrict);
                }
            }
            else if (car.isFloating && pos.y < Game.s.waterY)
                load = rb.mass * Physics.gravity.magnitude / nWheels;
            if (!onGround && (touching || load == 0))
                return;

            Vector3 fwd = Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;
            Vector3 side = Vector3.Cross(Vector3.up, fwd);
            float share = rb.mass * gripRate / nWheels;
            Vector3 force = -side * Vector3.Dot(pointVel, side) * wheelCol.sidewaysFriction.stiffness * share;
            if (onGround)
            {
                float wheelSpeed = car.engineThrottle * wheelSpeedPerThrottle;
                float slip = wheelSpeed - Vector3.Dot(pointVel, fwd);
                // The engine pulls toward its wheel speed; a car running ahead of it only freewheels against a light drag.
                if (slip * wheelSpeed <= 0) slip *= freewheelDrag;
                force += fwd * slip * wheelCol.forwardFriction.stiffness * share;
            }
            rb.AddForceAtPosition(Vector3.ClampMagnitude(force, load * maxGrip), pos);
        }

        void setOnGround(bool b)
        {
            if (b != onGround)
                car.wheelsOnGround += b ? 1 : -1;
            onGround = b;
        }

        void OnDisable()
        {
            setOnGround(false);
        }
    }
}
