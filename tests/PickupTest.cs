// The bonuses and penalties drawn on a tile's first move, and what each does when taken, held or left.
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays each pickup through the game itself: a level is opened with OpenPuzzle, a tile's first
/// move is made under a chosen Random seed so the drawn pickup is known, and the pickup is then
/// clicked, pressed, held or left alone. Each outcome is read from the text screen, the score, the
/// clock label and the lives stored by a Restart.
/// </summary>
public class PickupTest : PuzzleGame {
	/// <summary>
	/// Returns 0 while the clock object is inactive, as on 01_Plage, so the time change there is 0
	/// and the seconds column of 0 holds.
	/// </summary>
	static float Clock() {
		return Puzzle.Clock.gameObject.activeSelf ? float.Parse(Puzzle.Clock.timeLabel.text, CultureInfo.InvariantCulture) : 0;
	}

	// Seeds 14, 16, 21, 13: the draws 4, 8, 69, 51.
	[Theory]
	[InlineData("01_Plage", 14, "BonusPoints", 100, 0)]
	[InlineData("01_Plage", 16, "MalusPoints", -100, 0)]
	[InlineData("02_Chrono", 21, "BonusTime", 0, 14)]
	[InlineData("02_Chrono", 13, "MalusTime", 0, -10)]
	public void ATakenPickupChangesPointsOrTime(string level, int seed, string pickup, int points, int seconds) {
		OpenPuzzle(level);
		Swap(Tiles[0], Tiles[1], seed, "wait 0.02");
		Assert.Contains("Puzzle/" + pickup + " sprite", Screen);
		float score = Puzzle.Score, left = Clock();
		Do("click " + pickup);
		Assert.DoesNotContain(pickup, Screen);
		// The gain may be up to 10 below the pickup's value: BonusPoints (100) accepts 90 to 100,
		// and MalusPoints (-100) accepts -110 to -100.
		Assert.InRange(Puzzle.Score - score, points - 10, points);
		// The clock keeps running down during the click, so MalusTime (-10) accepts a change from
		// -11.2 to -9.9.
		Assert.InRange(Clock() - left, seconds - 1.2f, seconds + 0.1f);
	}

	// Taken past their 4 s, and before they leave at 5 s.
	[Theory]
	[InlineData("01_Plage", 14, "BonusPoints")]
	[InlineData("02_Chrono", 21, "BonusTime")]
	public void APickupTakenLateGivesNothing(string level, int seed, string pickup) {
		OpenPuzzle(level);
		Swap(Tiles[0], Tiles[1], seed, "wait 4.5");
		float score = Puzzle.Score, left = Clock();
		Do("click " + pickup);
		Assert.Equal(score, Puzzle.Score);
		// A change between -0.2 and 0.1 is only the clock running on, with no time added or taken.
		Assert.InRange(Clock() - left, -0.2f, 0.1f);
	}

	[Fact]
	public void ALifeBonusHoveredAsItIsEarnedGivesOneLife() {
		OpenPuzzle("01_Plage");
		Swap(Tiles[0], Tiles[1], 3, "wait 0.1");
		Do("press BonusLife");
		BonusLife bonus = Object.FindObjectOfType<BonusLife>();
		// The second Timer on the bonus object is polled in 0.02 s steps, up to 100 frames (2 s),
		// until it has run 1 s, and only then is OnHover sent.
		Timer held = bonus.gameObject.GetComponents<Timer>()[1];
		for (int frame = 0; frame < 100 && held.ElapsedTime < 1; frame++)
			Do("wait 0.02");
		bonus.OnHover();
		Do("wait 0.1", "release");
		Assert.Equal(6, Game.RemainingLife);
	}

	// Seeds 3, 22: the draws 29 (BonusLife) and 21 (MalusLife).
	[Theory]
	[InlineData(3, "BonusLife", true, 6, false)]
	[InlineData(22, "MalusLife", true, 5, false)]
	[InlineData(22, "MalusLife", false, 4, true)]
	public void ALifePickupHeldOrLeftChangesTheLives(int seed, string pickup, bool held, int lives, bool ended) {
		OpenPuzzle("01_Plage");
		Swap(Tiles[0], Tiles[1], seed, "wait 0.1");
		if (held)
			Do("press " + pickup, "wait 1.1", "release");
		Do("wait 9");
		Assert.Equal(lives, Lives());
		// An ended puzzle leaves no tile on screen, shows the replay button and disables every
		// tile's collider.
		Assert.Equal(!ended, Screen.Contains("MainGrid/"));
		Assert.Equal(ended, Screen.Contains("ReplayButton"));
		Assert.Equal(ended, Tiles.All(t => !t.collider.enabled));
		Assert.DoesNotContain("NextButton", Screen);
		// Lives are checked again after a fresh start, so the count must have been saved, not just
		// shown.
		Restart();
		Assert.Equal(lives, Game.RemainingLife);
	}

	// Draws 33, 42, 90 (seeds 5, 9, 8) at NORMAL; 29, 41 (seeds 3, 53) at EXPERT, where 02_Chrono has no weights of its own.
	[Theory]
	[InlineData("01_Plage", 1, 5, null)]
	[InlineData("02_Chrono", 1, 9, "BonusLife")]
	[InlineData("02_Chrono", 1, 8, null)]
	[InlineData("02_Chrono", 2, 3, "MalusTime")]
	[InlineData("02_Chrono", 2, 53, null)]
	public void APickupIsDrawnByTheWeightsOnATilesFirstMoveOnly(string level, int difficulty, int seed, string pickup) {
		// Set before the puzzle opens so the draw uses that difficulty's weights.
		Game.difficulty = difficulty;
		OpenPuzzle(level);
		PuzzleTile a = Tiles[0];
		Swap(a, Mistake(a), seed);
		// draw 4 would give BonusPoints, but the first tile has moved already
		Swap(a, At(a.normalPosition), 14);
		// Compares object names, so at most the first move's pickup may exist, and none at all
		// when the column is null.
		Assert.Equal(pickup == null ? new string[0] : new[] { pickup }, Object.FindObjectsOfType<BonusPoint>().Select(p => p.name));
	}
}
