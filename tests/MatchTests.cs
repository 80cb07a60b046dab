/*
 * Helpers that log in and enter the Arena or add other players, followed by tests of team choice,
 * player lookup, enemy lists, and player equality and ordering. LoadArena gives every call a new
 * login through a static counter, because the web service keeps accounts across tests. JoinArena
 * builds on LoadArena. Other adds players to the game's list only, without an entity.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;
using Zalritor;
using static Harness;

public class MatchTests
{
	static int accounts;

	/// <summary>A new account logged in through Splash, then the Arena started from the lobby, up to the room's creation.</summary>
	public static string LoadArena()
	{
		LoginTests.Welcome();
		string login = "match" + ++accounts;
		LoginTests.Submit(login, "pw", "Nick" + accounts);
		LoginTests.UntilLobby();
		Do("click btnStart");
		RunUntil(() => PhotonNetwork.room != null, 10, "room");
		return login;
	}

	/// <summary>LoadArena, then the team chosen with a click; roundSecs shortens the round, carNum picks the entity.</summary>
	public static Player JoinArena(string team = "red", float roundSecs = 0, int carNum = 0)
	{
		LoadArena();
		// These settings are changed after the room exists but before a team is chosen, so the
		// entity and round created on the team click use them.
		if (carNum > 0) Game.chosenCarNum = carNum;
		if (roundSecs > 0) GameData.s.settings.totalTimePerRound = roundSecs;
		RunUntil(() => Find("ChooseTeamPanel") != null, 5, "choose team panel");
		Do("click btn" + (team == "red" ? "Red" : "Blue"));
		// Waiting for clock text too ensures the round timer has started before the caller
		// asserts.
		RunUntil(() => Game.s.gameState == GameState.Battle && CanvasGame.s.txtClock.text != "", 5, "battle");
		return Game.s.client;
	}

	/// <summary>Another player in the game's list (no entity); a human one sends the bots away.</summary>
	public static Player Other(string team, int photonID, int actorID = 0, bool isBot = false)
	{
		// Only a human newcomer is reported to BotManager. Bots join without it.
		if (!isBot) BotManager.s.otherPlayerJoinedRoom();
		Player p = new GameObject("other" + photonID).AddComponent<Player>();
		p.teamName = team;
		p.teamNameEnum = team == "blue" ? TeamName.Blue : TeamName.Red;
		p.photonID = photonID;
		p.actorID = actorID;
		p.isBot = isBot;
		Game.s.addOtherPlayer(p);
		return p;
	}

	[Fact]
	public void ChoosingRedSpawnsTheClientAtRedSpawnWithTheClockRunning()
	{
		Player client = JoinArena();
		Assert.Equal("red", client.teamName);
		Assert.Equal(GameObject.Find("spawnPos_red").transform.position, client.curEntity.spawnTF.position);
		Assert.True(Vector3.Distance(client.curEntity.tf.position, client.curEntity.spawnTF.position) < 1f);
		Assert.Same(Game.s.flagBlue, client.curEntity.targetFlag);
		string clock = CanvasGame.s.txtClock.text;
		Run(2);
		Assert.NotEqual(clock, CanvasGame.s.txtClock.text);
		Assert.Contains("text red0: \"Nick" + accounts + "\"", Screen());
	}

	[Theory]
	[InlineData(0, 0, null)]
	[InlineData(1, 1, null)]
	[InlineData(1, 0, "blue")]
	[InlineData(3, 2, "blue")]
	[InlineData(0, 2, "red")]
	public void EqualTeamsLetTheClientChooseElseTheSmallerTeamIsTaken(int reds, int blues, string taken)
	{
		LoadArena();
		// The remote players' team properties decide the outcome. With equal teams the panel is
		// shown; otherwise the client joins the smaller team. For example, 3 red and 2 blue puts
		// the client on blue.
		for (int i = 0; i < reds + blues; i++)
			PhotonNetwork.room.AddRemotePlayer(new Hashtable { ["teamName"] = i < reds ? "red" : "blue" });
		RunUntil(() => Find("ChooseTeamPanel") != null || Game.s.hasClient, 5, "team");
		Assert.Equal(taken == null, Find("ChooseTeamPanel") != null);
		Assert.Equal(taken, Game.s.client?.teamName);
	}

	[Fact]
	public void ATeamChoosesItsEntityWhateverTheCaseOfItsName()
	{
		LoadArena();
		Game.s.gameManager.assignEntityChoiceByTeamChoice = true;
		// "Blue" arrives capitalised, yet it still picks car 1 and the team name "blue".
		Game.s.gameManager.startClient(TeamName.Blue.ToString()); // as the single player start passes it
		Assert.Equal((1, "blue"), (Game.chosenCarNum, Game.s.client.teamName));
	}

	[Fact]
	public void AnEntityNoPlayerIsInsertedInRunsAndGoesWithoutAnException()
	{
		JoinArena();
		GameObject pickup = new GameObject("pickup", typeof(Rigidbody));
		pickup.AddComponent<PlayerEntity>();
		Run(0.5f);
		Object.Destroy(pickup);
		Run(0.1f);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Bots are never found by either ID, even when photon ID 7 and actor ID 7 match theirs.
	/// </summary>
	[Fact]
	public void PlayersAreFoundByPhotonAndActorIDButBotsNever()
	{
		Player client = JoinArena();
		Player bot = Other("blue", 7, 7, true), remote = Other("blue", 8, 3);
		Assert.Same(client, Game.s.getPlayerWithPhotonID(client.photonID));
		Assert.Same(client, Game.s.getPlayerWithActorID(client.actorID));
		Assert.Same(remote, Game.s.getPlayerWithPhotonID(8));
		Assert.Same(remote, Game.s.getPlayerWithActorID(3));
		Assert.Null(Game.s.getPlayerWithPhotonID(7));
		Assert.Null(Game.s.getPlayerWithActorID(7));
		Assert.Null(Game.s.getPlayerWithPhotonID(99));
	}

	[Fact]
	public void TeamEnemiesAreTheOtherTeamsPlayersAndForABotAlsoTheClient()
	{
		Player client = JoinArena();
		Player mate = Other("red", 5), enemy1 = Other("blue", 6), enemy2 = Other("blue", 7, 0, true);
		Assert.Equal(new[] { enemy1, enemy2 }, Game.s.getTeamEnemies(client));
		Assert.Equal(new[] { enemy1, enemy2 }, client.getTeamEnemies());
		// A bot's enemies include the client. A human enemy's list (enemy1) holds only the remote
		// teammate, without the client.
		Assert.Equal(new[] { client, mate }, enemy2.getTeamEnemies());
		Assert.Equal(new[] { mate }, enemy1.getTeamEnemies());
	}

	[Theory]
	[InlineData("red", "red", false)]
	[InlineData("red", "blue", true)]
	[InlineData("red", "neutral", true)]
	[InlineData("neutral", "red", true)]
	[InlineData("neutral", "neutral", true)]
	public void NeutralIsEveryonesEnemy(string clientTeam, string team, bool isEnemy)
	{
		Player client = JoinArena();
		client.teamName = clientTeam;
		Player other = Other(team, 5);
		other.assignIsEnemy();
		Assert.Equal(isEnemy, other.isEnemy);
	}

	[Fact]
	public void PlayersAreEqualByActorIDAndOrderedByHighestPhotonIDFirst()
	{
		JoinArena();
		// a and b share actor ID 2, so they are equal even though their teams and photon IDs
		// differ. Sorting by photon ID from highest gives b (9), c (7), a (5).
		Player a = Other("red", 5, 2), b = Other("blue", 9, 2), c = Other("red", 7, 4);
		Assert.True(a.Equals(b));
		Assert.False(a.Equals(c));
		Assert.Contains(b, new List<Player> { a });
		Assert.True(a.CompareTo(c) < 0);
		var list = new List<Player> { a, b, c };
		list.Sort(new Player.PlayerCompareID());
		Assert.Equal(new[] { b, c, a }, list);
		Assert.Equal(0, new Player.PlayerCompareID().Compare(a, a));
	}

	[Fact]
	public void TeamPositionIndexCountsTeammatesInPhotonIDOrder()
	{
		Player client = JoinArena();
		// Other does not put players into Player.players, so the list is filled below. Red photon
		// IDs in descending order are 3000, the client, 5, 2, which gives indexes 0 to 3. The
		// total counts the 4 reds and leaves out the blue player.
		Player[] reds = { Other("red", 5, 5), Other("red", 3000, 6), Other("red", 2, 7) };
		Other("blue", 4000, 8);
		foreach (Player p in reds) Player.players.Add(p);
		Player.players.Add(Game.s.otherPlayers.Last());
		int total;
		Assert.Equal(0, reds[1].getTeamPositionIndex(out total));
		Assert.Equal(4, total);
		Assert.Equal(1, client.getTeamPositionIndex(out total));
		Assert.Equal(2, reds[0].getTeamPositionIndex(out total));
		Assert.Equal(3, reds[2].getTeamPositionIndex(out total));
	}
}
