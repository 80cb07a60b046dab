using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalritor;
using static Harness;

public class ChatTests
{
	[Fact]
	public void ALineTypedInTheRoomIsShownAndTheLobbyListsWhoIsIn()
	{
		string nick = MatchTests.JoinArena().nickname;
		Assert.Empty(mgChat.lobbyPlayers);
		Do("type inputChat hello all");
		Assert.Equal(nick + ": hello all", Text("txtChat"));
		Assert.Equal("", Find("inputChat").GetComponent<InputField>().text);
		Do("click btnLeave");
		LoginTests.UntilLobby();
		RunUntil(() => Text("txtLobbyPlayers") == nick, 2, "listed in the lobby");
	}

	[Theory]
	[InlineData("you DICKhead", false, true, "you head")]
	[InlineData(" fuck ", false, true, "")]
	[InlineData("hi", true, true, "")]
	[InlineData("hi", false, false, "")]
	public void BadWordsAreCutAndNothingGoesWhenBannedOrOff(string line, bool banned, bool enabled, string shown)
	{
		string nick = MatchTests.JoinArena().nickname;
		phpLogin.chatBanned = banned;
		Game.chatEnabled = enabled;
		Do("type inputChat " + line);
		Assert.Equal(shown == "" ? "" : nick + ": " + shown, Text("txtChat"));
	}

	[Fact]
	public void WhileTheChatHasFocusKeysDoNothing()
	{
		MatchTests.JoinArena();
		InputField input = Find("inputChat").GetComponent<InputField>();
		float volume = AudioListener.volume;
		input.isFocused = true;
		Do("press m");
		Assert.Equal(volume, AudioListener.volume);
		input.isFocused = false;
		Do("press m");
		Assert.NotEqual(volume, AudioListener.volume);
	}
}
