// A puzzle from the map (picture, shuffle, countdown, swaps, combos, end, save) and Help; the swap and shuffle rules.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class PuzzleGame : GameTest {
	// The first Random.Range(0f,100f) after Random.seed = 8 is 90: no pickup with any weights.
	protected const int NoPickup = 8;

	protected static List<PuzzleTile> Tiles {
		get { return Puzzle.puzzleMaker.Tiles; }
	}

	/// <summary>
	/// A puzzle is solved when this is empty.
	/// </summary>
	protected static IEnumerable<PuzzleTile> Wrong {
		get { return Tiles.Where(t => t.currentPosition != t.normalPosition); }
	}

	/// <summary>
	/// First throws when no tile sits in the slot, so callers pass only occupied slots.
	/// </summary>
	protected static PuzzleTile At(int slot) {
		return Tiles.First(t => t.currentPosition == slot);
	}

	// Clicks two tiles; the seed sets the pickup drawn if the first one never moved.
	protected void Swap(PuzzleTile a, PuzzleTile b, int seed = NoPickup, string wait = "wait 0.4") {
		Do("click MainGrid/" + a.name);
		// The seed is set between the two clicks, so any draw made as the second click resolves
		// the swap starts from it.
		Random.seed = seed;
		Do("click MainGrid/" + b.name, wait);
	}

	// Places tiles swap by swap; the last swap moves a tile that never moved, drawing with lastSeed.
	protected void Win(int lastSeed = NoPickup) {
		// x is set aside. Each loop places a wrong tile w by swapping it with the tile in its home
		// slot, and skips any w whose home x holds. When the loop ends, only x and the tile whose
		// home x occupies are left. Since that is a two-cycle, the last swap places both. This is
		// why x never moves before the final swap.
		PuzzleTile x = Wrong.First(), w;
		while ((w = Wrong.FirstOrDefault(t => t != x && At(t.normalPosition) != x)) != null)
			Swap(w, At(w.normalPosition));
		Swap(x, At(x.normalPosition), lastSeed);
	}

	// A tile that, swapped with a, puts neither in place.
	protected static PuzzleTile Mistake(PuzzleTile a) {
		// Three checks: t is not sitting in a's home, so a stays wrong; t's home is not a's slot,
		// so t stays wrong; and t is not a itself.
		return Wrong.First(t => t != a && t.currentPosition != a.normalPosition && t.normalPosition != a.currentPosition);
	}

	protected static int Lives() {
		// Counts the Screen lines under LifeTable that show the Life sprite, one per remaining
		// life.
		return Screen.Split('\n').Count(l => l.StartsWith("UI Root/LifeTable/") && l.Contains(" sprite Life "));
	}
}

public class PuzzleTest : PuzzleGame {
	[Fact]
	public void APuzzleIsShuffledCountedDownPlayedAndKept() {
		PlayerPrefs.SetInt("TutoDone", 1);
		Do("click PlayButton", "wait 0.1", "click Map_01_Plage/01_Plage", "wait 0.5");
		Assert.Contains("Background texture 01_plage", Screen);
		// All nine tiles of the 3x3 grid start out of place.
		Assert.Equal(9, Wrong.Count());
		Assert.Contains("CountDown label \"3\"", Screen);
		PuzzleTile a = Wrong.First();
		// A click during the countdown selects nothing.
		Do("click MainGrid/" + a.name, "wait 1");
		Assert.Null(Puzzle.selectedTile);
		Assert.Contains("CountDown label \"2\" color (1.00,0.46,0.00)", Screen);
		Do("wait 1");
		Assert.Contains("CountDown label \"1\" color (0.82,0.00,0.00)", Screen);
		Do("wait 1");
		Assert.DoesNotContain("CountDown", Screen);

		// Score starts at 1000, and a mistake takes off 100, leaving 900.
		Swap(a, Mistake(a));
		Assert.Contains("Score label \"900\"", Screen);
		Swap(a, At(a.normalPosition));
		// The trailing space limits the check to this exact tile name, so a longer name that
		// starts with it can't match.
		Assert.DoesNotContain("MainGrid/" + a.name + " ", Screen);
		for (int slot = 0; slot < 9; slot++)
			Assert.All(Puzzle.puzzleMaker.getNeighbours(slot), n => Assert.Equal(1, System.Math.Abs(n.currentPosition / 3 - slot / 3) + System.Math.Abs(n.currentPosition % 3 - slot % 3)));
		// A tile already in place can't be selected.
		Do("click MainGrid/" + a.name);
		Assert.Null(Puzzle.selectedTile);
		Win();
		Do("wait 2.3");
		// At 2.3 s the shown high score is still counting up: above 0 and below the final score.
		// One second later it shows the full score.
		int score = (int)Puzzle.Score, shown = int.Parse(Puzzle.highScore.text);
		Assert.InRange(shown, 1, score - 1);
		Do("wait 1");
		Assert.Contains("HighScore label \"" + score + "\"", Screen);
		Assert.Contains("Item sprite Coquillage", Screen);
		// Restart runs in the loop's increment, so the second pass checks the state loaded back
		// from the save.
		for (int run = 0; run < 2; run++, Restart()) {
			Assert.Equal(score, Game.getScore("01_Plage"));
			Assert.Equal(score, Game.TotalPoints);
			Assert.True(Game.Items.ContainsKey("Coquillage-1"));
			Assert.Equal(1, Game.NbPuzzle);
			Assert.Equal(0, Game.NumberOfpuzzleWithoutFail);
		}
	}

	[Fact]
	public void AReplayAddsToTheTotalAndKeepsTheBestScore() {
		OpenPuzzle("01_Plage");
		Win();
		Do("wait 4", "click ReplayButton", "wait 4");
		int best = Game.getScore("01_Plage");
		// help held down to 100 points or less: below any first win (1000 and at least four combos)
		Do("press HelpButton", "wait 8", "release");
		Win();
		int second = (int)Puzzle.Score;
		Do("wait 4");
		// The weaker replay leaves the level's best score unchanged but is still added to the
		// total.
		Assert.True(second < best);
		Assert.Equal(best, Game.getScore("01_Plage"));
		Assert.Equal(best + second, Game.TotalPoints);
		Assert.Equal(2, Game.NbPuzzle);
	}

	[Fact]
	public void GoodSwapsInARowEarnCombosAndAMistakeCostsAndResets() {
		OpenPuzzle("01_Plage");
		// Good swaps in a row add 0, +40, then +60: 1000, 1040, 1100. The mistake takes off 100,
		// giving 1000, and resets the chain, so the next good swaps add 0 and then +40 again.
		int[] scores = { 1000, 1040, 1100, 1000, 1000, 1040 };
		for (int i = 0; i < scores.Length; i++) {
			// a good swap that places one tile only, so that enough tiles stay wrong; the fourth is a mistake
			PuzzleTile a = Wrong.OrderBy(t => At(t.normalPosition).normalPosition == t.currentPosition).First();
			Swap(a, i == 3 ? Mistake(a) : At(a.normalPosition));
			Assert.Contains("Score label \"" + scores[i] + "\"", Screen);
		}
		Assert.Equal(3, Game.BestComboChain);
		Restart();
		Assert.Equal(3, Game.BestComboChain);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void TheShuffleLeavesNoTileInPlace(int difficulty) {
		// Difficulty d gives a (d+2)x(d+2) grid, that is 4, 9 or 16 tiles. For every seed, each
		// home slot must occur once and no tile may start at home.
		Game.difficulty = difficulty;
		for (int seed = 1; seed <= 8; seed++) {
			Random.seed = seed;
			Game.NextJson = "Puzzle.01_Plage.json";
			Game.goTo(1);
			Do("wait 0.3");
			Assert.Equal(Enumerable.Range(0, (difficulty + 2) * (difficulty + 2)), Tiles.Select(t => t.normalPosition).OrderBy(n => n));
			Assert.Equal(Tiles.Count, Wrong.Count());
		}
	}

	[Theory]
	[InlineData(0, 950)]
	[InlineData(1, 900)]
	[InlineData(2, 800)]
	public void HoldingHelpShowsThePictureForPointsByDifficulty(int difficulty, int score) {
		Game.difficulty = difficulty;
		OpenPuzzle("01_Plage");
		Do("press HelpButton", "wait 1.1");
		Assert.DoesNotContain("MainGrid/", Screen);
		Assert.Contains("Background texture 01_plage", Screen);
		Do("release", "wait 1.1");
		Assert.Contains("MainGrid/", Screen);
		Assert.Contains("Score label \"" + score + "\"", Screen);
		Assert.Contains("HelpButton sprite Help2", Screen);
	}

	[Fact]
	public void HelpNeedsMoreThan100PointsAndServesThreeTimes() {
		OpenPuzzle("01_Plage");
		// Held for 8 s, Help drains the score to 100 or less. At that score a new press neither
		// hides the grid nor costs points.
		Do("press HelpButton", "wait 8", "release", "wait 1.1");
		float score = Puzzle.Score;
		Assert.True(score <= 100);
		Do("press HelpButton", "wait 1.1");
		Assert.Contains("MainGrid/", Screen);
		Assert.Equal(score, Puzzle.Score);
		Do("release", "wait 1", "click HelpButton", "wait 1");
		Assert.Contains("HelpButton sprite Help0", Screen);
		Assert.False(Puzzle.HelpButton.collider.enabled);
	}
}
