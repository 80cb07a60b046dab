using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor
{
    /// <summary>
    /// The room's chat: a line typed in input goes to the whole room through the client's net
    /// player (SendChatMessage), and the lines received show in txtLines. Also the lobby's player list.
    /// </summary>
    public class mgChat : MonoBehaviour
    {
        public static mgChat s;
        public static List<string> lobbyPlayers = new List<string>();
        public InputField input;
        public Text txtLines;
        public Text txtLobbyPlayers;
        public int maxLines = 6;
        List<string> lines = new List<string>();

        public bool isFocused { get { return input && input.isFocused; } }

        void Awake()
        {
            s = this;
        }

        /// <summary>The input's end of edit: bad words are cut out; nothing goes while chat is banned or off.</summary>
        public void send(string text)
        {
            input.text = "";
            text = Regex.Replace(text, Game.badWords, "", RegexOptions.IgnoreCase).Trim();
            Player client = Game.s.client;
            if (text.Length == 0 || phpLogin.chatBanned || !Game.chatEnabled || !client) return;
            client.netPlayer.photonView.RPC("SendChatMessage", PhotonTargets.All, client.nickname + ": " + text);
        }

        public void AddMessage(string text)
        {
            lines.Add(text);
            if (lines.Count > maxLines) lines.RemoveAt(0);
            if (txtLines) txtLines.text = string.Join("\n", lines);
        }

        public void startAddLobbyPlayer()
        {
            showLobbyPlayer(true);
        }

        public void startRemoveLobbyPlayer()
        {
            showLobbyPlayer(false);
        }

        void showLobbyPlayer(bool inLobby)
        {
            lobbyPlayers.Remove(phpLogin.formNickname);
            if (inLobby) lobbyPlayers.Add(phpLogin.formNickname);
            if (txtLobbyPlayers) txtLobbyPlayers.text = string.Join("\n", lobbyPlayers);
        }
    }
}
