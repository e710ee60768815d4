// Failing and the save; then GameManager's rules of the save.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressionTest : GameTest {
	/// <summary>
	/// Both values are set before the puzzle opens, so it opens straight on the out-of-life screen.
	/// </summary>
	void FailWithNoLife(int points) {
		Game.RemainingLife = 0;
		Game.TotalPoints = points;
		OpenPuzzle("01_Plage");
	}

	[Fact]
	public void WithNoLifeLeftAReplayCosts5000Points() {
		// 5000 is exactly the replay price; the next test uses 4999 to show one point less is
		// refused.
		FailWithNoLife(5000);
		Assert.Contains("OutOfLife/Text label \"No life left\"", Screen);
		Assert.Contains("ReplayButton sprite ReplayButton at", Screen);
		Assert.DoesNotContain("CountDown", Screen);
		// Every tile collider is off, so the grid can't be played while the out-of-life screen
		// shows.
		Assert.All(Puzzle.puzzleMaker.Tiles, t => Assert.False(t.collider.enabled));
		Do("click ReplayButton", "wait 3.5");
		// The replay spends all 5000 points and gives back one life, and the 3x3 grid of nine
		// tiles is rebuilt.
		Assert.Equal((0, 1), (Game.TotalPoints, Game.RemainingLife));
		Assert.DoesNotContain("No life left", Screen);
		Assert.Equal(9, Puzzle.puzzleMaker.Tiles.Count);
	}

	[Fact]
	public void BelowThatReplayIsGreyedAndDieStartsAgain() {
		FailWithNoLife(4999);
		Assert.Contains("ReplayButton sprite ReplayButton color (0.50,0.50,0.50)", Screen);
		// A greyed Replay does nothing: points and lives are unchanged.
		Do("click ReplayButton", "wait 0.5");
		Assert.Equal((4999, 0), (Game.TotalPoints, Game.RemainingLife));
		// Die returns to level 0 with no Save.json on disk, so the restart begins from 0 points
		// and 5 lives.
		Do("click DieButton", "wait 0.5");
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(File.Exists(Path.Combine(SaveFolder, "Save.json")));
		Restart();
		Assert.Equal((0, 5), (Game.TotalPoints, Game.RemainingLife));
	}

	[Fact]
	public void AFinishedPuzzleIsSavedAndLoadedAtStart() {
		OpenPuzzle("01_Plage");
		Solve();
		Do("wait 2.5");
		int score = Game.getScore("01_Plage");
		Assert.True(score > 0);
		Assert.Contains("\"01_Plage\"", File.ReadAllText(Path.Combine(SaveFolder, "Save.json")));
		Restart();
		// With one puzzle played, its score equals the total. The shell won is present in Items
		// with false, meaning not used.
		Assert.Equal((score, score, 1), (Game.getScore("01_Plage"), Game.TotalPoints, Game.NbPuzzle));
		Assert.False(Game.Items["Coquillage-1"]);
	}

	[Fact]
	public void RecordsKeepTheBestAndScoresAddUp() {
		// Each record setter keeps only the best value: combo chain keeps the higher 5, reflex
		// keeps the lower 2.
		Game.BestComboChain = 5;
		Game.BestComboChain = 3;
		foreach (float reflex in new[] { 7f, 2f, 3f })
			Game.BestReflex = reflex;
		// The level keeps its best score, 300, with that run's time of 20. The total adds both
		// runs: 300 + 200 = 500. A level never played gives -1.
		Game.addScore("01_Plage", 300, 20);
		Game.addScore("01_Plage", 200, 10);
		Restart();
		Assert.Equal((5, 2f), (Game.BestComboChain, Game.BestReflex));
		Assert.Equal((300, 20f, 500), (Game.getScore("01_Plage"), Game.LevelScores["01_Plage"].time, Game.TotalPoints));
		Assert.Equal(-1, Game.getScore("02_Chrono"));
	}

	[Fact]
	public void UsingAnItemTakesTheFirstUnusedOfItsName() {
		string[] items = { "Coquillage-1", "Coquillage-2", "Big-Shell-1", "Perle" };
		foreach (string item in items)
			Game.AddItem(item);
		// UseItem takes a name without its suffix and marks the first unused match. Coquillage-1
		// is used and Coquillage-2 is not, which gives true, false, true, true.
		foreach (string name in new[] { "Coquillage", "Big-Shell", "Perle" })
			Game.UseItem(name);
		Restart();
		Assert.Equal(new[] { true, false, true, true }, items.Select(i => Game.Items[i]));
	}
}
