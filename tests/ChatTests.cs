/*
 * Joins the Arena, types into inputChat through the Harness and reads txtChat. The tests check
 * that a line appears prefixed with the nickname, that bad words are cut, that a banned or
 * disabled chat shows nothing, and that a focused chat field keeps game keys from acting.
 */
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
		// The lobby list is empty while in the room and fills with the nickname only after
		// leaving.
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
		mgCar car = MatchTests.JoinArena().drivingCar;
		InputField input = Find("inputChat").GetComponent<InputField>();
		float volume = AudioListener.volume;
		Vector3 start = car.tf.position;
		// isFocused is set by hand, standing in for the host while the player types. The same m
		// and w presses only take effect once it is false again.
		input.isFocused = true;
		Do("press m");
		Do("hold w 1");
		Assert.Equal(volume, AudioListener.volume);
		Assert.True((car.tf.position - start).magnitude < 0.5f);
		input.isFocused = false;
		Do("press m");
		Do("hold w 1");
		Assert.NotEqual(volume, AudioListener.volume);
		Assert.True((car.tf.position - start).magnitude > 5);
	}
}
