using System.Collections.Generic;
using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Alone in the room, the client plays with bots on both teams: each bot is an entity of
    /// botCarNums with its own Player and a BotBrain. A human joining removes them.
    /// </summary>
    public class BotManager : MonoBehaviour
    {
        public static BotManager s;
        public bool dbMode;
        public bool isActive;
        public int[] botCarNums = { 2 };
        public int maxEnemySpawns = 50;
        [HideInInspector]
        public List<Player> bots = new List<Player>();

        int cEnemySpawns;
        int nextBotID = 9001;

        void Awake()
        {
            s = this;
        }

        public void startSpawnBots()
        {
            if (isActive) return;
            isActive = true;
            cEnemySpawns = 0;
            Game g = Game.s;
            for (int i = 0; i < g.gameManager.totalBots; i++)
                spawnBot(botCarNums[i % botCarNums.Length], i % 2 == 0 ? g.client.enemyTeamName : g.client.teamName);
        }

        void spawnBot(int carNum, string teamName)
        {
            Game g = Game.s;
            GameObject go = Instantiate(GameData.s.settings.carPrefabs[carNum - 1]);
            go.AddComponent<BotBrain>();
            Player bot = go.AddComponent<Player>();
            int id = nextBotID++;
            bot.nickname = "Bot " + (id - 9000);
            bot.init(false, id, id, carNum, true);
            g.addOtherPlayer(bot);
            bot.assignTeam(teamName);
            bot.curEntity.initPos();
            bot.curEntity.tf.position += mgExtensions.rnd(Vector3.one, GameData.s.settings.soldierRespawnArea, true);
            bots.Add(bot);
        }

        /// <summary>
        /// Counts a bot's respawn: team-mates always come back, enemies up to maxEnemySpawns times.
        /// </summary>
        public bool countEnemySpawn(Player bot)
        {
            if (!bot.isEnemy) return true;
            cEnemySpawns++;
            return cEnemySpawns <= maxEnemySpawns;
        }

        public void flagWon(PlayerEntity botEntity)
        {
            Game g = Game.s;
            Player bot = botEntity.player;
            if (g.gameState != GameState.Battle) return;
            g.inform(bot.nickname + " captured the flag! +1 " + bot.teamName + " Team!", 5);
            g.winningTeam = bot.teamName;
            g.flagCaptured(botEntity);
            if (bot.teamNameEnum == TeamName.Red) g.teamRedFlags++;
            else g.teamBlueFlags++;
            g.updateTeamStats();
        }

        public void flagGrab(Flag flag, PlayerEntity botEntity)
        {
            if (Game.s.gameState == GameState.Battle)
                Game.s.inform(botEntity.player.nickname + " grabbed " + botEntity.player.enemyTeamName + " flag!", 1);
        }

        /// <summary>A bot killed someone: its kill, its team's kill, and the client's share when on its team.</summary>
        public void botKillWon(Player killer, Player killed)
        {
            Game g = Game.s;
            killer.killsWon++;
            g.addTeamKill(killer.teamNameEnum);
            if (g.hasClient && killer.teamName == g.client.teamName)
            {
                int xp = killed.curEntity.getXPEarnedForKill(killer.curEntity);
                if (xp > 0)
                {
                    g.client.addXPearned(xp);
                    g.gameManager.informXPEarned(Mathf.FloorToInt(xp * Game.xpCoef), "Assist");
                }
            }
            killed.dmgLocalPlayerCaused = 0;
            if (g.gameState == GameState.Battle)
                g.inform(killed.nickname + " was killed by " + killer.nickname + "!  +1 " + killer.teamName + " Team!", 2);
        }

        public void otherPlayerJoinedRoom()
        {
            foreach (Player bot in bots)
            {
                Player.players.Remove(bot);
                Game.s.removeOtherPlayer(bot);
                Destroy(bot.gameObject);
            }
            bots.Clear();
            isActive = false;
        }

        public void allPlayersLeftRoom()
        {
            startSpawnBots();
        }
    }
}
