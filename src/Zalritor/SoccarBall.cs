using UnityEngine;

namespace Zalritor
{
    public class SoccarBall : MonoBehaviour
    {
        public static SoccarBall s;
        [HideInInspector]
        public Transform tf;
        [HideInInspector]
        public bool inGoalMode;

        void Awake()
        {
            s = this;
            tf = transform;
        }

        public void hitGoal(TeamName scoringTeam, Vector3 goalPos)
        {
        }

        public void hitClosestGoal()
        {
        }

        public void assignToucher(Player toucher)
        {
        }

        public void updatePhysics(Vector3 vel, Vector3 angVel, Vector3 pos, float latency)
        {
        }

        public void resetGoalRound()
        {
        }

        public void startInvokeResetGoalRound()
        {
        }
    }
}
