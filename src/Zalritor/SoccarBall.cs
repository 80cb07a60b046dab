using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// The soccer ball: a vehicle that touches it kicks it on with its own speed. In a goal ("goal-red",
    /// "goal-blue") the other team scores: the client who touched it last reports the goal
    /// (mgNetPlayer.goalWon, or goalLose for an own goal), the master client counts those of bots.
    /// The ball then rests in the goal until the goal round resets.
    /// </summary>
    public class SoccarBall : MonoBehaviour
    {
        public static SoccarBall s;
        [HideInInspector]
        public Transform tf;
        [HideInInspector]
        public bool inGoalMode;
        public float kickCoef = 1.5f;
        public float minKickSpeed = 5f;
        public float resetGoalRoundSecs = 3f;

        Rigidbody rb;
        Vector3 startPos;
        Player toucher;
        FinishBox fireworks;

        void Awake()
        {
            s = this;
            tf = transform;
            rb = GetComponent<Rigidbody>();
            startPos = tf.position;
        }

        void OnTriggerEnter(Collider col)
        {
            if (inGoalMode || !col.name.StartsWith("goal-"))
            {
                OnTriggerStay(col);
                return;
            }
            TeamName scoringTeam = col.name == "goal-red" ? TeamName.Blue : TeamName.Red;
            if (Game.s.gameState != GameState.Battle) return;
            if (toucher && toucher.isClient)
            {
                hitGoal(scoringTeam, tf.position);
                if (toucher.teamNameEnum == scoringTeam) toucher.netPlayer.goalWon();
                else toucher.netPlayer.goalLose();
            }
            else if ((!toucher || toucher.isBot) && PhotonNetwork.isMasterClient)
            {
                hitGoal(scoringTeam, tf.position);
                Game.s.addTeamGoal(scoringTeam, toucher && toucher.teamNameEnum == scoringTeam ? toucher : null);
            }
        }

        void OnTriggerStay(Collider col)
        {
            PlayerEntity pe = col.attachedRigidbody ? col.attachedRigidbody.GetComponent<PlayerEntity>() : null;
            if (inGoalMode || !pe || pe.player == null) return;
            Vector3 dir = tf.position - pe.tf.position;
            dir.y = 0;
            rb.velocity = dir.normalized * Mathf.Max(minKickSpeed, pe.rb.velocity.magnitude * kickCoef);
            if (toucher == pe.player) return;
            assignToucher(pe.player);
            if (pe.player.isClient && !Game.isSinglePlayer) pe.player.netPlayer.touchBall(rb.velocity, rb.angularVelocity, tf.position);
        }

        /// <summary>The ball stops in the goal at goalPos; scoringTeam's fireworks go off.</summary>
        public void hitGoal(TeamName scoringTeam, Vector3 goalPos)
        {
            inGoalMode = true;
            tf.position = goalPos;
            rb.velocity = rb.angularVelocity = Vector3.zero;
            GameObject bas = GameObject.Find("BaseTeam-" + scoringTeam.ToString().ToLower());
            if (bas) (fireworks = bas.transform.Find("Fireworks").GetComponent<FinishBox>()).activate();
        }

        public void hitClosestGoal()
        {
            GameObject red = GameObject.Find("goal-red"), blue = GameObject.Find("goal-blue");
            bool redCloser = Vector3.Distance(tf.position, red.transform.position) < Vector3.Distance(tf.position, blue.transform.position);
            hitGoal(redCloser ? TeamName.Blue : TeamName.Red, tf.position);
            startInvokeResetGoalRound();
        }

        public void assignToucher(Player toucher)
        {
            this.toucher = toucher;
        }

        public void updatePhysics(Vector3 vel, Vector3 angVel, Vector3 pos, float latency)
        {
            tf.position = pos + vel * latency;
            rb.velocity = vel;
            rb.angularVelocity = angVel;
        }

        /// <summary>The ball back to the centre, the client's and bots' cars to their team's line, the battle on.</summary>
        public void resetGoalRound()
        {
            CancelInvoke("resetGoalRound");
            Game g = Game.s;
            inGoalMode = false;
            toucher = null;
            tf.position = startPos;
            rb.velocity = rb.angularVelocity = Vector3.zero;
            if (fireworks) fireworks.reset();
            foreach (Player p in g.getAllPlayers())
                if (p.drivingCar && (p.isClient || p.isBot)) p.drivingCar.beginNextSoccarRound();
            if (g.gameState == GameState.GoalWon) g.startGameState(GameState.Battle);
        }

        public void startInvokeResetGoalRound()
        {
            Invoke("resetGoalRound", resetGoalRoundSecs);
        }
    }
}
