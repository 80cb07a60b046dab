/*
 * Drives the options and HUD through the harness: each test loads Splash or the arena, sends input
 * with Do, advances simulated time with Run, then checks the screen dump, PlayerPrefs, the cursor,
 * materials or game fields. Volumes are checked twice, once live and once after reloading the
 * arena, so they must survive in PlayerPrefs. Several tests set static or singleton state before
 * the code under test reads it, such as Game.offsetLevelNum, Game.s fields, Screen.resolutions and
 * Console.Out, and restore the process-wide ones in finally blocks so later tests see the
 * originals.
 */
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalritor;
using static Harness;

/// <summary>The options and the HUD: volume, mute, Esc, cursor, full screen, FPS, hover, sponsor link, instructions.</summary>
public class OptionsTests
{
	[Fact]
	public void VolumeMuteEscFullScreenFpsAndVersionOnTheArenaHud()
	{
		MatchTests.JoinArena();
		Assert.Equal("v1.0", Text("tVersion"));
		Assert.Equal("60", Text("tFPS"));
		// sliderMusic drives the Music source and sliderSfx the Ambient source, as the two screen
		// lines below show, and both values must also land in PlayerPrefs under musicVol and
		// sfxVol.
		Do("slide sliderMusic 0.3");
		Do("slide sliderSfx 0.5");
		Assert.Contains("audio Game: Music 0.30", Screen());
		Assert.Contains("audio Ambient: Ambient 0.50", Screen());
		Assert.Equal((0.3f, 0.5f), (PlayerPrefs.GetFloat("musicVol"), PlayerPrefs.GetFloat("sfxVol")));

		// M toggles mute: the first press sets AudioListener.volume to 0 with an Audio Off
		// message, and the second restores 1.
		Do("press m");
		Assert.Contains("textmesh infoTxt(Clone): \"Audio Off\"", Screen());
		Assert.Equal(0, AudioListener.volume);
		Do("press m");
		Assert.Contains("textmesh infoTxt(Clone): \"Audio On\"", Screen());
		Assert.Equal(1, AudioListener.volume);

		Assert.Contains("cursor: visible, lock None, Cursor-Reticle", Screen());
		// Escape swaps the reticle cursor for the system one while the cursor stays unlocked.
		Do("press escape");
		Assert.Contains("cursor: visible, lock None, system", Screen());

		Do("click bFullscreen");
		Assert.Contains("display: 1920x1080 full screen", Screen());
		// After the click the button must be gone within 1.1 s of simulated time.
		Run(1.1f);
		Assert.Null(Find("bFullscreen"));

		Assert.NotNull(Find("InstructionsPanel"));
		// W, a drive key, dismisses the instructions, and 0.6 s covers the shrink that the
		// instructions test times at 0.2 and 0.6 s.
		Do("press w");
		Run(0.6f);
		Assert.Null(Find("InstructionsPanel"));

		// the next start plays at the saved volumes and its sliders show them
		Engine.LoadScene("Arena");
		// A short run lets the reloaded scene's start code read the saved values before the screen
		// is checked.
		Run(0.1f);
		foreach (string line in new[] { "audio Game: Music 0.30", "audio Ambient: Ambient 0.50", "slider sliderMusic: 0.30", "slider sliderSfx: 0.50" })
			Assert.Contains(line, Screen());
	}

	/// <summary>
	/// Rows: a default request gives the system cursor; a client without a soldier gets the
	/// reticle, unlocked; a soldier on foot hides and locks the cursor and shows the centred
	/// reticle; without a reticle that soldier falls back to the system cursor.
	/// </summary>
	[Theory]
	[InlineData(true, false, true, "cursor: visible, lock None, system", false)]
	[InlineData(false, false, true, "cursor: visible, lock None, Cursor-Reticle", false)]
	[InlineData(false, true, true, "cursor: hidden, lock Locked", true)]
	[InlineData(false, true, false, "cursor: visible, lock None, system", false)]
	public void CursorIsTheReticleLockedForASoldierOnFootOrTheDefault(bool asDefault, bool soldierOnFoot, bool hasReticle, string cursor, bool centeredReticle)
	{
		MatchTests.LoadArena();
		// A bare Player becomes the client, so setCursor sees only the soldier set on the next
		// line.
		Player client = new GameObject("client").AddComponent<Player>();
		if (soldierOnFoot) client.soldier = new GameObject("soldier").AddComponent<mgSoldier>();
		Game.s.client = client;
		if (!hasReticle) Game.s.cursorReticle = null;
		Game.setCursor(asDefault);
		Assert.Contains(cursor, Screen());
		Assert.Equal(centeredReticle, CanvasGame.s.centeredReticle.activeSelf);
	}

	[Fact]
	public void ButtonHoverShowsTheHoverCursorAndWhiteTextUntilExitOrClick()
	{
		Start("Splash");
		Button btn = Find("btnLogin").GetComponent<Button>();
		Text txt = Find("btnLogin-Text").GetComponent<Text>();
		// The text starts black so that both the switch to white on hover and the restore on click
		// or exit can be seen.
		txt.color = Color.black;
		Run(0.1f);

		Do("hover btnLogin");
		Assert.Equal("Cursor-Hover", Cursor.current.name);
		Assert.Equal(Color.white, txt.color);
		// With cursorOffOnClick as loaded, a click clears the hover cursor and restores the text
		// colour at once.
		Do("click btnLogin");
		Assert.Null(Cursor.current);
		Assert.Equal(Color.black, txt.color);

		// With cursorOffOnClick off, the hover cursor survives the click and is cleared only when
		// the pointer moves to another object.
		btn.GetComponent<ButtonHover>().cursorOffOnClick = false;
		Do("hover btnLogin");
		Do("click btnLogin");
		Assert.Equal("Cursor-Hover", Cursor.current.name);
		Do("hover LoginPanel");
		Assert.Null(Cursor.current);
		Assert.Equal(Color.black, txt.color);

		// A button that is not interactable gets no hover effect at all.
		btn.interactable = false;
		Do("hover btnLogin");
		Assert.Null(Cursor.current);
		Assert.Equal(Color.black, txt.color);
	}

	/// <summary>
	/// Rows: a set sponsor opens its own address when offsetLevelNum is 2, but the link is removed
	/// when it is -1; an empty sponsor with -1 keeps the link and opens a fallback address.
	/// </summary>
	[Theory]
	[InlineData("games.example", 2, "https://games.example")]
	[InlineData("games.example", -1, null)]
	[InlineData("", -1, "https://sponsor-site.example")]
	public void SponsorLinkBrightensOnHoverAndOpensTheSponsorUnlessPastTheOffsetLevel(string sponsor, int offsetLevelNum, string url)
	{
		Start("Splash");
		Run(0.1f);
		GameData.s.settings.sponsor = sponsor;
		Game.offsetLevelNum = offsetLevelNum;
		// The link is built after the settings and offset level are set, so its component reads
		// them when it starts; the component type is looked up by name.
		GameObject link = B.Box("SponsorLink", null, Vector3.zero, Vector3.one);
		Material mat = link.AddComponent<MeshRenderer>().material;
		link.AddComponent(System.Type.GetType("Zalritor.BtnSponsorLink, Zalritor"));
		Run(0.1f);
		if (url == null)
		{
			Assert.Null(Find("SponsorLink"));
			return;
		}
		// The link idles at mid grey, turns white while hovered and goes back to grey on exit.
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), mat.color);
		Do("hover SponsorLink");
		Assert.Equal(Color.white, mat.color);
		Do("hover LoginPanel");
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), mat.color);

		// The opened address is read back from console output as an OpenURL line, so Console.Out
		// is swapped for a StringWriter around the click, and the finally restores the real writer
		// even if the click throws.
		var output = new StringWriter();
		TextWriter stdout = System.Console.Out;
		System.Console.SetOut(output);
		try { Do("click SponsorLink"); }
		finally { System.Console.SetOut(stdout); }
		Assert.Contains("OpenURL: " + url, output.ToString());
	}

	[Theory]
	[InlineData("w")]
	[InlineData("s")]
	[InlineData("left shift")]
	[InlineData("mouse0")]
	[InlineData("countdown")]
	public void InstructionsPanelShrinksAwayOnTheCountdownADriveKeyOrAClick(string trigger)
	{
		Start("Splash");
		GameObject panel = B.Panel("InstructionsPanel", null);
		panel.AddComponent<InstructionsPanel>();
		// A is not a dismiss key: after it and a second of play the panel must still be active, so
		// only the trigger below starts the shrink.
		Do("press a");
		Run(1);
		Assert.True(panel.activeSelf);
		// The countdown trigger sets the game state directly instead of pressing a key.
		if (trigger == "countdown") Game.s.gameState = GameState.Countdown;
		else Do("press " + trigger);
		// After 0.2 s the panel must be part way through its shrink, and after 0.6 s in all it
		// must be inactive.
		Run(0.2f);
		float scale = panel.transform.localScale.x;
		Assert.True(scale > 0 && scale < 1, "scale " + scale);
		Run(0.4f);
		Assert.False(panel.activeSelf);
	}

	[Fact]
	public void FpsAverageKeepsAOneSecondSampleForTwentySeconds()
	{
		Start("Splash");
		Run(2.5f);
		// At 60 fps the average of one-second samples sits just under 60 after 2.5 s.
		Assert.InRange(Game.s.fpsAvg, 59.5f, 60);
		Game.s.displayFps = false; // a 3 s hitch: no frames counted, then one low sample
		Run(3);
		Game.s.displayFps = true;
		Run(1);
		Assert.InRange(Game.s.fpsAvg, 55, 58);
		// The low sample stays in the average for these 18 s and is gone 3 s later, which pins the
		// window at twenty one-second samples.
		Run(18);
		Assert.InRange(Game.s.fpsAvg, 55, 58);
		Run(3);
		Assert.InRange(Game.s.fpsAvg, 59.5f, 60);
	}

	/// <summary>
	/// The saved value is a 1-based index into the 16:9 modes, with 0 meaning nothing saved: 1
	/// gives 1280x720, 2 gives 1366x768, and both nothing saved and an index past the list (9) give
	/// the last mode, 1920x1080; with no 16:9 mode the default is 1280x1024.
	/// </summary>
	[Theory]
	[InlineData(0, 1920, 1080)]
	[InlineData(1, 1280, 720)]
	[InlineData(2, 1366, 768)]
	[InlineData(9, 1920, 1080)]          // saved on a display with more modes
	[InlineData(0, 1280, 1024, false)]   // a display with no 16:9 mode
	public void FullScreenTakesTheSaved16by9ResolutionIndexPlusOneByDefaultTheLast(int saved, int width, int height, bool has16by9 = true)
	{
		Start();
		Resolution[] modes = UnityEngine.Screen.resolutions;
		// Keeping only modes narrower than 1.7:1 drops every 16:9 mode (16/9 is about 1.78) and
		// keeps, for example, 1280x1024 at 1.25.
		if (!has16by9) UnityEngine.Screen.resolutions = modes.Where(r => r.width < r.height * 1.7f).ToArray();
		if (saved > 0) PlayerPrefs.SetInt("ScreenResIndexPlusOne" + "Zalritor", saved);
		try
		{
			Engine.LoadScene("Splash");
			Game.s.applyPlayerPreferredScreenResolutionToFullScreen();
		}
		finally { UnityEngine.Screen.resolutions = modes; }
		Assert.Equal((width, height, true), (UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.fullScreen));
		// When nothing was saved, the chosen index is written back: 4 with 16:9 modes and 2
		// without; a saved value, even 9, is left as it was.
		Assert.Equal(saved > 0 ? saved : has16by9 ? 4 : 2, PlayerPrefs.GetInt("ScreenResIndexPlusOne" + "Zalritor"));
	}

	[Fact]
	public void NetworkStatusHearsEveryLoginAndLogout()
	{
		LoginTests.Welcome();
		var heard = new System.Collections.Generic.List<NetStatus>();
		// Subscribing after the welcome screen means only the login, the logout and the second
		// login are heard, in that order.
		NetworkStatus.onStatusChange += heard.Add;
		LoginTests.Submit("net", "pw", "Net");
		LoginTests.UntilLobby();
		Do("click btnLogout");
		LoginTests.Submit("net", "pw");
		LoginTests.UntilLobby();
		Assert.Equal(new[] { NetStatus.Connected, NetStatus.NotConnected, NetStatus.Connected }, heard);
	}
}
