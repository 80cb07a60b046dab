/*
 * Tests of the garage scene: stepping through the cars with the arrows, locking cars by level and
 * rank, and buying and refunding upgrades. The Garage helper loads the scene and then sets the
 * saved choice and the requirement arrays before any frame runs. The bucks and next-cost texts are
 * read back after each click.
 */
using UnityEngine;
using Xunit;
using Zalritor;
using static Harness;

public class GarageTests
{
	static string Shown() => MainMenu.s.carName;

	static void Garage(int savedChoice = 0)
	{
		Start("Garage");
		PlayerPrefs.SetInt("CarChoiceNum", savedChoice);
		// One entry per car, from car 1: car 3 needs level 1, and car 4 needs level 3 plus rank
		// 10.
		GameData.s.settings.reqLevelCars = new[] { 0, 0, 1, 3 };
		GameData.s.settings.reqRankCars = new[] { 0, 0, 0, 10 };
		Run(0.1f);
	}

	[Fact]
	public void LoggedInPlayerStepsToACarBuysALevelAndLeaves()
	{
		LoginTests.Welcome();
		LoginTests.Submit("gus", "pw", "Gus");
		LoginTests.UntilLobby();
		Do("click btnGarage");
		RunUntil(() => Shown() == "Car", 2, "garage car");
		Do("click ArrowRight");
		Assert.Equal("Soldier", Shown());
		Assert.Equal(2, Game.chosenCarNum);
		Do("click plusSpeed");
		// A new account starts with $500. The first speed level costs $100, which leaves $400, and
		// the next level is priced at $300.
		Assert.Equal(new[] { "$400", "$300" }, new[] { Text("totalBucks"), Text("costSpeed") });
		// The level is stored under login.car.stat, which here means stat 1 of car 2 for this
		// login.
		Assert.Equal(1, PlayerPrefs.GetInt("gus.2.1"));
		Do("click btnExit");
		Run(0.1f);
		Assert.Equal(new[] { "Gus", "$400" }, new[] { Text("txtNickname"), Text("txtBucks") });
	}

	/// <summary>
	/// Row 2: a saved choice of 5 falls back to car 1. Row 5: ArrowLeft from car 1 wraps to the
	/// Jet, but the Jet is locked, so the chosen car stays 1. Row 6: four ArrowRight clicks wrap
	/// back to the Car.
	/// </summary>
	[Theory]
	[InlineData(0, "", "Car", 1)]
	[InlineData(5, "", "Car", 1)]
	[InlineData(2, "", "Soldier", 2)]
	[InlineData(2, "ArrowLeft", "Car", 1)]
	[InlineData(0, "ArrowLeft", "Jet", 1)]
	[InlineData(0, "ArrowRight ArrowRight ArrowRight ArrowRight", "Car", 1)]
	public void ArrowsWrapAndOnlyUnlockedCarsAreChosen(int savedChoice, string clicks, string shown, int chosen)
	{
		Garage(savedChoice);
		foreach (string arrow in clicks.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)) Do("click " + arrow);
		Assert.Equal(shown, Shown());
		Assert.Equal(chosen, Game.chosenCarNum);
		// Only the Jet is shown above y = 2.
		Assert.Equal(shown == "Jet", Find(shown + "(Clone)").transform.position.y > 2);
	}

	/// <summary>
	/// At 100 XP, car 3 opens (level 1). Car 4 at 900 XP (level 3) stays locked with rank 0 or 11
	/// and opens with rank 10. The login "devadmin" opens it even at 0 XP.
	/// </summary>
	[Theory]
	[InlineData(3, 0, 0, "", true)]
	[InlineData(3, 100, 0, "", false)]
	[InlineData(4, 900, 0, "", true)]
	[InlineData(4, 900, 11, "", true)]
	[InlineData(4, 900, 10, "", false)]
	[InlineData(4, 0, 0, "devadmin", false)]
	public void CarsLockByLevelAndRank(int car, int xp, int rank, string login, bool locked)
	{
		Garage();
		phpLogin.curXP = xp;
		Game.curRank = rank;
		Game.login = login;
		// Starts from car 1 and takes car − 1 steps to the right.
		for (int i = 1; i < car; i++) Do("click ArrowRight");
		// A locked car is shown but not chosen, and the upgrades panel stays hidden for it.
		Assert.Equal(locked, Game.chosenCarNum != car);
		Assert.Equal(locked, Find("UpgradesPanel") == null);
	}

	[Fact]
	public void PlusOnlyWhenAffordableAndNotMaxedMinusRefundsTheLevelRemoved()
	{
		Garage();
		Do("click plusShield");
		Do("click plusShield");
		// Two shield levels cost $100 + $300, so $100 is left, and the third level costs $700.
		// Plus disappears because $100 cannot pay $700.
		Assert.Equal(new[] { "$100", "$700", "dots2" }, new[] { Text("totalBucks"), Text("costShield"), Find("dotsShield").GetComponent<UnityEngine.UI.Image>().sprite.name });
		Assert.Null(Find("plusShield"));
		UpgradesUI.s.change(Find("rowShield").transform.GetChild(1).GetComponent<UpgradeBtn>(), 3);
		// Setting the shield row to 3 through UpgradesUI.change leaves the bucks at $100.
		Assert.Equal("$100", Text("totalBucks"));
		// Minus refunds only the level removed: $300 back, which gives $400.
		Do("click minusShield");
		Assert.Equal("$400", Text("totalBucks"));

		// Stores the shield row at the maximum level. Even with a million bucks the cost then
		// reads "Maxed" and plus stays hidden.
		PlayerPrefs.SetInt(".1.4", Game.maxUpgradeLevelPerStat);
		phpLogin.curMotorBucks = 1000000;
		UpgradesUI.s.updateView();
		Assert.Equal(new[] { "$1,000,000", "Maxed" }, new[] { Text("totalBucks"), Text("costShield") });
		Assert.Null(Find("plusShield"));
	}
}
