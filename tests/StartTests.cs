/*
 * Starts Splash and waits up to 5 s for the welcome text, then checks the login panel, a
 * four-digit default nickname and a live network connection.
 */
using Xunit;
using static Harness;

public class StartTests
{
	[Fact]
	public void SplashReachesTheLoginPanelThroughTheWebService()
	{
		Start("Splash");
		RunUntil(() => Text("txtInfo") == "Welcome to Zalritor Arena !", 5, "welcome text");
		string screen = Screen();
		Assert.Matches("input inputNickname: \"Noob \\d{4}\"", screen);
		Assert.Contains("panels: LoginPanel", screen);
		Assert.True(PhotonNetwork.connected);
	}
}
