using UnityEngine;
using UnityEngine.UI;

namespace Zalritor
{
    /// <summary>
    /// The lobby beside the login panel: the player's stats, the map choice and the room hosted.
    /// </summary>
    public class SplashUI : MonoBehaviour
    {
        public GameObject lobbyPanel;
        public Text txtNickname, txtLevel, txtXP, txtBucks, txtRank, txtMap;
        /// <summary>The scene of each map id (1-based).</summary>
        public string[] mapScenes = { "Arena" };

        void Start()
        {
            // The car the garage opens on, so that the bucks shown are the ones the garage shows.
            if (Game.chosenCarNum == 0) Game.chosenCarNum = Mathf.Max(1, PlayerPrefs.GetInt("CarChoiceNum"));
            // Back from the garage or a match, still logged in.
            if (phpLogin.logged)
            {
                updateUI();
                showLobby();
            }
        }

        public virtual void init()
        {
            lobbyPanel.SetActive(false);
        }

        public virtual void showLobby()
        {
            lobbyPanel.SetActive(true);
            chooseMap(ClientData.chosenMapID);
        }

        public virtual void updateUI()
        {
            txtNickname.text = phpLogin.formNickname;
            txtLevel.text = "Level " + phpLogin.curLevel;
            txtXP.text = "XP to next level: " + (phpLogin.xpNeeded - phpLogin.xp).commas();
            txtBucks.text = "$" + phpLogin.curMotorBucks.commas();
            txtRank.text = "Rank #" + phpLogin.curRank;
        }

        /// <summary>The map to start, hosted by this player in a room of its own.</summary>
        public void chooseMap(int id)
        {
            ClientData.s.chooseMap(id);
            Game.chosenMapName = mapScenes[id - 1];
            MainMenu.chosenRoomName = phpLogin.formNickname + " " + Game.chosenMapName;
            MainMenu.pIsHost = true;
            txtMap.text = "Map: " + Game.chosenMapName;
        }
    }
}
