/*
 * Captures the Image's colour once in Start, so colour changes made later by other code are
 * overwritten every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor
{
    /// <summary>Pulses the Image's colour between its own and the pulse colour.</summary>
    public class PulseImageColor : MonoBehaviour
    {
        public Color pulseColor = Color.white;
        public float pulsesPerSec = 1f;
        Image img;
        Color baseColor;

        void Start()
        {
            img = GetComponent<Image>();
            if (img)
                baseColor = img.color;
        }

        void Update()
        {
            // PingPong over time × rate × 2 goes 0→1→0 once every 1/pulsesPerSec seconds. For
            // example, at 1 pulse per second the pulse colour peaks at 0.5 s.
            if (img)
                img.color = Color.Lerp(baseColor, pulseColor, Mathf.PingPong(Time.time * pulsesPerSec * 2f, 1f));
        }
    }
}
