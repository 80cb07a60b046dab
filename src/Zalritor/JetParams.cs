/*
 * Holds a jet's tuning values and its runway state, and links the jet to a carrier.
 */
using UnityEngine;

namespace Zalritor
{
    public class JetParams : MonoBehaviour
    {
        [HideInInspector]
        public AircraftCarrier aircraftCarrier;
        [HideInInspector]
        public bool isOnRunway;
        [HideInInspector]
        public float timeSinceRunway;
        [HideInInspector]
        public Quaternion exitRunwayRot = Quaternion.identity;
        public bool autoTurboOnRunway = true;
        public float jetThrottleRate = 0.5f;
        public float jetRotSpeed = 2f;
        public float rotSpeedToVelCoef = 1f;
        public float jetBankZCoef = 1f;
        public float jetBankXCoef = 0.2f;
        public float jetLiftCoef = 1f;
        public float groundedLiftCoef = 0.1f;
        public float aerodynamicEffect = 0.5f;
        public float underwaterFrict = 0.95f;
        public float underwaterSteerFrict = 0.5f;
        public Vector2 mouseSensitivity = new Vector2(60f, 40f);
        public Vector2 bankingClamp = new Vector2(60f, 45f);

        /// <summary>The jet takes off from its team's carrier.</summary>
        public void assignTeam(TeamName teamName)
        {
            // Checks every AircraftCarrier in the scene. If several share the team, the last one
            // found wins; if none matches, aircraftCarrier keeps its earlier value.
            foreach (AircraftCarrier carrier in FindObjectsOfType<AircraftCarrier>())
                if (carrier.teamName == teamName)
                    aircraftCarrier = carrier;
        }

        public void explode()
        {
            // Only the runway flag is cleared; timeSinceRunway and the carrier link stay as they
            // were.
            isOnRunway = false;
        }
    }
}
