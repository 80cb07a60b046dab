/*
 * Builds the splash scene on the Game that Core(false) returns, adding the login and ad components
 * to it. It then adds a canvas holding a login panel and an inactive lobby panel. Buttons are
 * wired through lambdas to the login actions, the panel mode switch, map choice, start, garage and
 * logout, and the lobby's player list text is handed to the Game's mgChat.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Scenes
	{
		// ---------------- Splash: login panel and lobby ----------------
		static void Splash()
		{
			Game game = Core(false);
			phpLogin login = game.gameObject.AddComponent<phpLogin>();
			CrazyAds ads = game.gameObject.AddComponent<CrazyAds>();

			GameObject canvas = B.UI("Canvas", null);
			GameObject panel = B.Panel("LoginPanel", canvas.transform);
			LoginPanel lp = panel.AddComponent<LoginPanel>();
			lp.txtInfo = B.Text("txtInfo", panel.transform);
			lp.inputLogin = B.Input("inputLogin", panel.transform);
			lp.inputPass = B.Input("inputPass", panel.transform);
			lp.inputNickname = B.Input("inputNickname", panel.transform);
			// The lock panel is created inactive.
			lp.lockFormsObj = B.Panel("lockFormsPanel", panel.transform, false);
			B.Button("btnLogin", panel.transform, () => login.startLogin(), "Login");
			B.Button("btnGuest", panel.transform, () => login.playAsGuest(), "Play as Guest");
			B.Button("btnNewAccount", panel.transform, () => lp.SetMode(LoginPanel.LoginPanelMode.NewAccount), "New Account");
			B.Button("btnHaveAccount", panel.transform, () => lp.SetMode(LoginPanel.LoginPanelMode.Login), "I have an account");

			SplashUI ui = canvas.AddComponent<SplashUI>();
			GameObject lobby = B.Panel("LobbyPanel", canvas.transform, false);
			ui.lobbyPanel = lobby;
			ui.txtNickname = B.Text("txtNickname", lobby.transform);
			ui.txtLevel = B.Text("txtLevel", lobby.transform);
			ui.txtXP = B.Text("txtXP", lobby.transform);
			ui.txtBucks = B.Text("txtBucks", lobby.transform);
			ui.txtRank = B.Text("txtRank", lobby.transform);
			ui.txtMap = B.Text("txtMap", lobby.transform);
			game.GetComponent<mgChat>().txtLobbyPlayers = B.Text("txtLobbyPlayers", lobby.transform);
			// Only one map button exists here: Arena, passed as map 1.
			B.Button("btnMapArena", lobby.transform, () => ui.chooseMap(1), "Arena");
			// Start goes through CrazyAds' loadChosenMap rather than loading the map directly.
			B.Button("btnStart", lobby.transform, () => ads.loadChosenMap(), "Start");
			B.Button("btnGarage", lobby.transform, () => MainMenu.s.loadLevel("Garage"), "Garage");
			B.Button("btnLogout", lobby.transform, () => phpLogin.logout(), "Logout");
			// Runs last, with includeInactive set to true, so that every button, including those
			// under the inactive lobby, gets a ButtonHover.
			foreach (Button b in canvas.GetComponentsInChildren<Button>(true)) b.gameObject.AddComponent<ButtonHover>();
		}
	}
}
