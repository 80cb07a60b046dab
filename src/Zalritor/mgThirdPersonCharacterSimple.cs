using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Moves the soldier on foot: the local client by W/A/S/D, Shift, Space and C, a bot by Move.
    /// Keeps the body standing on the ground and out of walls with its own raycasts.
    /// </summary>
    public class mgThirdPersonCharacterSimple : MonoBehaviour
    {
        public CapsuleCollider bodyCol;
        public float walkSpeed = 4f;
        public float sprintCoef = 1.8f;
        public float crouchCoef = 0.5f;
        public float jumpSpeed = 8f;
        public float stepHeight = 0.5f;
        [HideInInspector]
        public float capsuleColStartHeight;
        [HideInInspector]
        public bool isGrounded;
        [HideInInspector]
        public bool curJumping;
        [HideInInspector]
        public float inputVertical;
        [HideInInspector]
        public float inputSideways;
        [HideInInspector]
        public bool inputIsSprinting;
        [HideInInspector]
        public bool inputIsJumping;
        [HideInInspector]
        public bool inputIsCrouching;

        mgSoldier soldier;
        Rigidbody rb;
        Transform tf;
        Vector3 move;

        void Awake()
        {
            soldier = GetComponent<mgSoldier>();
            rb = GetComponent<Rigidbody>();
            tf = transform;
            capsuleColStartHeight = bodyCol.height;
        }

        /// <summary>A world-space move of length up to 1, as walking gives; a jump waits for the next physics step.</summary>
        public void Move(Vector3 worldMove, bool crouch, bool jump)
        {
            move = Vector3.ClampMagnitude(worldMove.ClampY0(), 1f);
            inputIsCrouching = crouch;
            if (jump) inputIsJumping = true;
        }

        void Update()
        {
            Player player = soldier.player;
            if (player == null || !player.isClient || player.isInCar) return;
            if (Input.anyKey) player.timeOfLastActivity = Time.time;

            bool typing = mgChat.s && mgChat.s.isFocused;
            inputVertical = typing ? 0f : Input.GetAxis("Vertical");
            inputSideways = typing ? 0f : Input.GetAxis("Horizontal");
            inputIsSprinting = !typing && Input.GetKey(KeyCode.LeftShift);
            Move(tf.forward * inputVertical + tf.right * inputSideways,
                !typing && (Input.GetKey(KeyCode.C) || Input.GetKey(KeyCode.LeftControl)),
                !typing && Input.GetKey(KeyCode.Space));
        }

        void FixedUpdate()
        {
            Player player = soldier.player;
            if (player == null || rb.isKinematic || !soldier.isAlive) return;

            rb.angularVelocity = Vector3.zero;
            Vector3 vel = rb.velocity;

            // Ground: a ray from step height down past this step's fall.
            float reach = stepHeight + Mathf.Max(0.1f, -vel.y * Time.fixedDeltaTime);
            RaycastHit hit;
            bool ground = SolidHit(Vector3.down, reach + 0.05f, out hit);
            isGrounded = ground && vel.y <= 0.01f;
            // on a ladder the feet only stop at the ground, they are not pulled down to it
            if (isGrounded && (!soldier.onLadder || hit.distance < stepHeight))
            {
                tf.position = tf.position.newY(tf.position.y + stepHeight - hit.distance);
                vel.y = 0f;
                curJumping = false;
            }

            if (player.isClient || player.isBot)
            {
                float speed = walkSpeed * (inputIsSprinting ? sprintCoef : 1f) * (inputIsCrouching ? crouchCoef : 1f);
                Vector3 walk = move * speed;
                // Walls: no walking into a solid collider at knee height.
                if (walk != Vector3.zero && SolidHit(walk.normalized, bodyCol.radius + 0.3f, out hit))
                    walk = Vector3.zero;
                vel.x = walk.x;
                vel.z = walk.z;

                if (inputIsJumping && isGrounded && !soldier.onLadder)
                {
                    vel.y = jumpSpeed;
                    curJumping = true;
                    isGrounded = false;
                }
                inputIsJumping = false;
            }
            if (soldier.onLadder) vel.y = 0f;
            rb.useGravity = !soldier.onLadder && !isGrounded;
            rb.velocity = vel;
        }

        /// <summary>The nearest hit of a ray from step height that is neither a trigger nor a soldier's body (soldiers pass each other).</summary>
        bool SolidHit(Vector3 dir, float dist, out RaycastHit hit)
        {
            hit = default;
            bool found = false;
            foreach (RaycastHit h in Physics.RaycastAll(new Ray(tf.position + Vector3.up * stepHeight, dir), dist, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                if (!h.collider.transform.root.GetComponent<mgSoldier>() && (!found || h.distance < hit.distance)) { hit = h; found = true; }
            return found;
        }
    }
}
