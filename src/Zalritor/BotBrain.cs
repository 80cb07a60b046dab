/*
 * On each physics step a bot picks an enemy, then a goal point. It then steers its car or sets its
 * NavMeshAgent destination, and it fires when the enemy is within shootRange and inside the
 * entity's shooting angle. Other code changes its state through dmgByPlayer, explode, revive and
 * intendFlyAway. A car that stays slow for too long is sent to a checkpoint.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Zalritor
{
    /// <summary>
    /// Drives (a car) or walks (a soldier, through its NavMeshAgent) toward its target: the enemy
    /// flag, or home while carrying it, in capture the flag; else the nearest enemy. Turns its gun
    /// on the enemies in range and shoots.
    /// </summary>
    public class BotBrain : MonoBehaviour
    {
        public float respawnDelay = 5f;
        public float shootRange = 60f;
        public float aimSpread = 1f;
        public int maxStuckFrames = 250;
        [HideInInspector]
        public int cStuckframes;

        PlayerEntity entity;
        mgCar car;
        NavMeshAgent agent;
        Player lastAttacker;
        Vector2 steerVector;
        bool flyingAway;

        void Start()
        {
            entity = GetComponent<PlayerEntity>();
            car = entity as mgCar;
            agent = GetComponent<NavMeshAgent>();
        }

        void FixedUpdate()
        {
            Player player = entity.player;
            // A bot does nothing without a player, while dead, or while its player is frozen.
            if (player == null || !entity.isAlive || player.cFreezeMode > 0) return;

            Player enemy = chooseEnemy(player);
            Vector3 goal = chooseGoal(enemy);
            // A car takes precedence; a soldier without an agent chooses targets and shoots but
            // does not move.
            if (car) drive(goal);
            else if (agent) agent.SetDestination(goal);

            if (enemy != null && entity.gun && canShoot(enemy))
            {
                // Aims one unit above the enemy's position, plus a random offset within a sphere
                // of radius aimSpread.
                entity.gun.aimPos = enemy.curEntity.tf.position + Vector3.up + Random.insideUnitSphere * aimSpread;
                entity.gun.fire();
            }
        }

        /// <summary>The last living attacker in range, or else the nearest living enemy.</summary>
        Player chooseEnemy(Player player)
        {
            // Compares squared distances: with shootRange 60, anything under 3600 counts as in
            // range.
            if (lastAttacker && lastAttacker.isAlive && lastAttacker.curEntity && sqrDist(lastAttacker) < shootRange * shootRange)
                return lastAttacker;
            Player nearest = null;
            // On equal distances the first enemy found is kept; the result is null when no enemy
            // is alive with an entity.
            foreach (Player p in player.getTeamEnemies())
                if (p.isAlive && p.curEntity && (nearest == null || sqrDist(p) < sqrDist(nearest)))
                    nearest = p;
            return nearest;
        }

        Vector3 chooseGoal(Player enemy)
        {
            Transform tf = entity.tf;
            // Flying away overrides every other goal: 100 ahead and 50 up.
            if (flyingAway) return tf.position + tf.forward * 100f + Vector3.up * 50f;
            // In a race the goal is the entity's next path point; the enemy is still used for
            // shooting.
            if (Game.playMode == PlayMode.Race) return Paths.s.points[entity.goalPathNum].position;
            bool enemyInRange = enemy != null && sqrDist(enemy) < shootRange * shootRange;
            // In capture the flag, an enemy in range is chased instead of the flag or home base.
            if (Game.arenaMode == ArenaMode.CaptureTheFlag && !enemyInRange)
            {
                if (entity.flagAttached && entity.homeBase) return entity.homeBase.transform.position;
                if (entity.targetFlag) return entity.targetFlag.transform.position;
            }
            // With no enemy the goal is the bot's own position, so it stays put.
            return enemy != null ? enemy.curEntity.tf.position : tf.position;
        }

        void drive(Vector3 goal)
        {
            Vector3 local = entity.tf.InverseTransformPoint(goal);
            // Dividing by at least 1 keeps steering bounded near the goal. Example: local (3, 0,
            // 4) gives dist 5, so steer = 3/5*3 = 1.8, clamped to 1, and steerVector.x = 0.6,
            // clamped to 0.5.
            float dist = Mathf.Max(1f, local.magnitude);
            steerVector = new Vector2(Mathf.Clamp(local.x / dist, -0.5f, 0.5f), Mathf.Clamp(local.y / dist, -0.5f, 0.5f));
            car.steer = Mathf.Clamp(local.x / dist * 3f, -1f, 1f);
            car.throttle = 1f;

            // Counts consecutive steps below 1 unit per second; the count resets only when the car
            // moves faster or on revive.
            cStuckframes = car.rb.velocity.magnitude < 1f ? cStuckframes + 1 : 0;
            if (cStuckframes > maxStuckFrames) car.gotoCheckpoint(entity.tf.position);
        }

        bool canShoot(Player enemy)
        {
            Vector3 dir = enemy.curEntity.tf.position - entity.tf.position;
            return dir.sqrMagnitude < shootRange * shootRange && Vector3.Angle(entity.tf.forward, dir) < entity.shootingRangeAngle;
        }

        float sqrDist(Player p)
        {
            return (p.curEntity.tf.position - entity.tf.position).sqrMagnitude;
        }

        /// <summary>
        /// Only the attacker is kept; the damage amount is not used.
        /// </summary>
        public void dmgByPlayer(Player attacker, float dmg)
        {
            lastAttacker = attacker;
        }

        public void explode()
        {
            lastAttacker = null;
            if (car) car.throttle = 0f;
        }

        public void revive()
        {
            cStuckframes = 0;
            flyingAway = false;
        }

        public Vector2 getSteerVector()
        {
            return steerVector;
        }

        public void intendFlyAway()
        {
            flyingAway = true;
        }
    }
}
