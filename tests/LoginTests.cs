/*
 * Tests of logging in against the web service that Harness starts: creating an account, failed
 * logins, cleaning nicknames, guests, level arithmetic and the upgrades text. Welcome, Submit and
 * UntilLobby are reused by the other test classes in this order. Welcome has to come first,
 * because it waits for the connection and the welcome text before any field is typed.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Zalritor;
using static Harness;

public class LoginTests
{
	internal static void Welcome()
	{
		Start("Splash");
		// connecting shows the login form again (showWelcome), so forms are filled after it
		RunUntil(() => Text("txtInfo") == "Welcome to Zalritor Arena !" && PhotonNetwork.connected, 5, "welcome text");
	}

	/// <summary>
	/// Given a nickname, the helper first switches to the new-account form, so the same helper both
	/// creates accounts and logs in.
	/// </summary>
	internal static void Submit(string login, string pass, string nickname = null)
	{
		if (nickname != null) { Do("click btnNewAccount"); Do("type inputNickname " + nickname); }
		Do("type inputLogin " + login);
		Do("type inputPass " + pass);
		Do("click btnLogin");
	}

	internal static void UntilLobby() => RunUntil(() => Find("LobbyPanel") != null, 15, "lobby");

	[Fact]
	public void AccountIsCreatedLoggedOutLoggedInAgainAndStartsAMap()
	{
		Welcome();
		// The "~" typed in the nickname is removed, which gives "Annie".
		Submit("ann", "pw1", "An~nie");
		UntilLobby();
		Assert.Equal(new[] { "Annie", "Level 0", "XP to next level: 100", "$500" },
			new[] { Text("txtNickname"), Text("txtLevel"), Text("txtXP"), Text("txtBucks") });

		Do("click btnLogout");
		Assert.Null(Find("LobbyPanel"));
		// Logging out keeps the login in the form. Only the password has to be typed again.
		Assert.Equal("ann", Find("inputLogin").GetComponent<UnityEngine.UI.InputField>().text);
		Submit("ann", "bad");
		RunUntil(() => Text("txtInfo") == "PROBLEM!\nYour Login or Password is wrong!", 10, "wrong password");
		Submit("ann", "pw1");
		Run(2);
		// Two seconds after a correct login, the connecting text is shown before the lobby opens.
		Assert.Equal("...Connecting...", Text("txtInfo"));
		UntilLobby();

		Do("click btnMapArena");
		Do("click btnStart");
		RunUntil(() => PhotonNetwork.room != null, 10, "room");
		Assert.Equal("Arena", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("Annie Arena", PhotonNetwork.room.name);
		Assert.True(MainMenu.pIsHost);
		Assert.Equal(1, ClientData.chosenMapID);
	}

	[Theory]
	[InlineData(null, "", "", "PROBLEM!\nYou must enter your Login and Password!")]
	[InlineData(null, "nobody", "pw", "PROBLEM!\nWe cannot find that Login.\nHave you created an account?")]
	[InlineData(null, "taken", "bad", "PROBLEM!\nYour Login or Password is wrong!")]
	[InlineData("Other", "taken", "pw", "PROBLEM!\nThat Login ID already exists!\n(Please choose another)")]
	[InlineData("Taken", "fresh", "pw", "PROBLEM!\nNickname \"Taken\" already exists!\n(Please choose another)")]
	public async Task ServiceRefusalsShowTheirTexts(string nickname, string login, string pass, string text)
	{
		// Before each case, an account with login "taken" and nickname "Taken" is created by
		// posting straight to the service. The last three rows then run into an existing login or
		// nickname.
		await new HttpClient().PostAsync("http://127.0.0.1:" + Port + "/games/Zalritor/php/playerLogin.php", new FormUrlEncodedContent(new Dictionary<string, string>
			{ ["formLogin"] = "taken", ["formPassword"] = "pw", ["formNickname"] = "Taken", ["guiMode"] = "newAccount" }));
		Welcome();
		Submit(login, pass, nickname);
		RunUntil(() => Text("txtInfo") == text, 10, text);
		Assert.False(phpLogin.logged);
	}

	/// <summary>
	/// A short nickname is padded with dashes ("Al" becomes "-Al-"). Listed words are cut out, and
	/// padding is added again if what remains is short. The saved login loses its dot: "x.Al" is
	/// saved as "xAl".
	/// </summary>
	[Theory]
	[InlineData("Al", "-Al-")]
	[InlineData("fuckBo", "-Bo-")]
	[InlineData("BITCHmaster", "master")]
	public void NewAccountNicknameIsCleanedAndPadded(string typed, string nickname)
	{
		Welcome();
		Submit("x." + typed, "pw", typed);
		UntilLobby();
		Assert.Equal(nickname, Text("txtNickname"));
		Assert.Equal("x" + typed, PlayerPrefs.GetString("savedLogin"));
	}

	[Fact]
	public void GuestPlaysUnderTheServiceIdAndLogoutForgetsIt()
	{
		Welcome();
		Do("click btnGuest");
		UntilLobby();
		Assert.StartsWith("Guest ", Text("txtNickname"));
		// A guest gets an "ip_" login from the service. Logging out clears both that login and the
		// form field.
		Assert.StartsWith("ip_", Game.login);
		Assert.Equal(Game.login, phpLogin.formLogin);
		Do("click btnLogout");
		Assert.Equal("", phpLogin.loggedWithIP);
		Assert.Equal("", Find("inputLogin").GetComponent<UnityEngine.UI.InputField>().text);
		Assert.NotNull(Find("LoginPanel"));
	}

	/// <summary>
	/// Each row gives level, XP to the next level, total bucks and upgrade cost for a given XP. For
	/// example, 399 XP gives level 1, 400 XP needed, $600 and a $300 cost. The last value checks
	/// that calcLevel inverts calcXPNeededForLevel.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 100, 500, 100)]
	[InlineData(399, 1, 400, 600, 300)]
	[InlineData(900, 3, 1600, 1100, 1500)]
	public void LevelBucksAndCostsFollowXP(int xp, int level, int xpNext, int bucks, int cost)
	{
		Start("Garage");
		phpLogin.curXP = xp;
		phpLogin.updateXPstats();
		Assert.Equal(new[] { level, xpNext, bucks, cost, level },
			new[] { phpLogin.curLevel, phpLogin.xpNeeded, phpLogin.totalMotorBucks, Game.costForUpgrade(level), Game.calcLevel(Game.calcXPNeededForLevel(level)) });
	}

	[Fact]
	public void UpgradesTextListSpentAndResetOverBudget()
	{
		Start("Garage");
		phpLogin.formLogin = "u";
		Game.chosenCarNum = 2;
		PlayerPrefs.SetInt("u.2.1", 2);
		PlayerPrefs.SetInt("u.2.3", 1);
		// Seven dot-separated fields, one per stat: stat 1 is at level 2 and stat 3 at level 1.
		Assert.Equal("2.0.1.0.0.0.0.", phpLogin.getUpgradesTxt());
		Assert.Equal(new[] { 2, 0, 1, 0, 0, 0, 0 }, phpLogin.getUpgradesList(phpLogin.getUpgradesTxt()));
		// Levels 1 and 2 cost $100 + $300 and one more level 1 costs $100, so $500 is spent. That
		// uses all of a $500 budget at 0 XP.
		Assert.Equal(500, phpLogin.getTotalBucksSpent());
		Assert.Equal(0, phpLogin.curMotorBucks);
		PlayerPrefs.SetInt("u.2.1", 3);
		// A third level of stat 1 would cost more than the budget, so the whole text falls back to
		// zeros.
		Assert.Equal("0.0.0.0.0.0.0.", phpLogin.getUpgradesTxt());
	}
}
