/*
 * Keeps pitch as its own clamped float while yaw accumulates on the character; call Init once,
 * then LookRotation each frame.
 */
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Mouse X turns the character (yaw), Mouse Y tilts the camera (pitch, clamped).
    /// </summary>
    [System.Serializable]
    public class mgMouseLook
    {
        public float XSensitivity = 2f;
        public float YSensitivity = 2f;
        public float MinimumX = -80f;
        public float MaximumX = 80f;

        float pitch;

        public void Init(Transform character, Transform camera)
        {
            // DeltaAngle maps 350 degrees to -10, so the clamp range applies.
            pitch = Mathf.DeltaAngle(0f, camera.localEulerAngles.x);
        }

        public void LookRotation(Transform character, Transform camera)
        {
            character.localRotation *= Quaternion.Euler(0f, Input.GetAxis("Mouse X") * XSensitivity, 0f);
            // Mouse up gives negative pitch, which tilts the camera up.
            pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * YSensitivity, MinimumX, MaximumX);
            camera.localRotation = Quaternion.Euler(pitch, 0f, 0f);
        }
    }
}
