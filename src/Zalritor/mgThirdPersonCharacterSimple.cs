using UnityEngine;

namespace Zalritor
{
    public class mgThirdPersonCharacterSimple : MonoBehaviour
    {
        public CapsuleCollider bodyCol;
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
    }
}
