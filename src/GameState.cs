/// <summary>
/// The round's state. It travels as the int room property "curGameState", where 0 reads as None;
/// nil is the local "not set yet" value.
/// </summary>
public enum GameState {
	nil = -1,
	None = 0,
	Countdown,
	Battle,
	Racing,
	FlagCaptured,
	Results,
	FinishRace,
	GoalWon
}
