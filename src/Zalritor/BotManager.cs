using System.Collections.Generic;
using UnityEngine;

namespace Zalritor
{
    public class BotManager : MonoBehaviour
    {
        public static BotManager s;
        public bool dbMode;
        public bool isActive;
        [HideInInspector]
        public List<Player> bots = new List<Player>();

        void Awake()
        {
            s = this;
        }

        public void startSpawnBots()
        {
        }

        public bool countEnemySpawn(Player bot)
        {
            return true;
        }

        public void flagWon(PlayerEntity botEntity)
        {
        }

        public void flagGrab(Flag flag, PlayerEntity botEntity)
        {
        }

        public void botKillWon(Player killer, Player killed)
        {
        }

        public void otherPlayerJoinedRoom()
        {
        }

        public void allPlayersLeftRoom()
        {
        }
    }
}
