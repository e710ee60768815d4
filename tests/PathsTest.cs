// The paths shown after a level (ElementsSpawner with Elements/Elements.01_Plage.json).
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PathsTest : GameTest {
	void WinThenNext(string level) {
		OpenPuzzle(level);
		Solve();
		Do("wait 4", "click NextButton", "wait 1");
	}

	[Fact]
	public void TheItemGateUnlocksItsPathForGoodAndTheDependentPathFollows() {
		WinThenNext("01_Plage");
		Assert.Contains("Elements/Puzzle.02_Chrono sprite Path_Sable", Screen);
		Assert.Contains("Elements/Puzzle.04_Foret sprite Path_Rocher", Screen);
		// The path to 05_Phare is still closed, so clicking it must leave the level unchanged.
		Do("click Puzzle.05_Phare", "wait 0.5");
		Assert.Equal("Puzzle.01_Plage.json", Game.CurrentLevel);
		Do("click Puzzle.04_Foret", "wait 1.5");
		// Clicking 04_Foret first shows the shell icon. The level only switches between 1.5 and
		// 2.1 s after the click.
		Assert.Matches("Elements/[^ ]+ sprite Coquillage ", Screen);
		Assert.Equal("Puzzle.01_Plage.json", Game.CurrentLevel);
		Do("wait 0.6");
		Assert.Equal("Puzzle.04_Foret.json", Game.CurrentLevel);

		Restart();
		// The item was saved as used. This win must no longer show Path_Rocher, yet 05_Phare must
		// now open: the gate stays unlocked.
		Assert.True(Game.Items["Coquillage-1"]);
		WinThenNext("01_Plage");
		Assert.DoesNotContain("Path_Rocher", Screen);
		Assert.Matches("Elements/[^ ]+ sprite Coquillage ", Screen);
		Do("click Puzzle.05_Phare", "wait 0.5");
		Assert.Equal("Puzzle.05_Phare.json", Game.CurrentLevel);
	}

	[Fact]
	public void AMissingItemShowsItsIconCrossedAndStays() {
		WinThenNext("04_Foret");
		PuzzleManager puzzle = Puzzle;
		Assert.DoesNotContain("Path_Sable", Screen);
		Assert.DoesNotContain("Path_Rocher", Screen);
		Do("click Puzzle.04_Foret", "wait 2.5");
		Assert.Matches("Elements/[^ ]+ sprite Coquillage ", Screen);
		Assert.Matches("Elements/[^ ]+ sprite Croix ", Screen);
		// Without the item, the icon is shown crossed out and the same puzzle object stays, so
		// clicking 04_Foret or 02_Chrono loads nothing.
		Assert.Same(puzzle, Puzzle);
		Do("click Puzzle.02_Chrono", "wait 0.5");
		Assert.Same(puzzle, Puzzle);
	}

	[Fact]
	public void AGotoWithNoConditionOpensItsPuzzle() {
		string file = Application.streamingAssetsPath + "/Elements/Elements.Test.json";
		// Writes one element whose trigger is a goto with no condition. The finally block deletes
		// the file so other tests never see it.
		File.WriteAllText(file, "{\"Elements\":[{\"ID\":1,\"spriteName\":\"Path_Sable\",\"width\":200,\"height\":120,\"positionX\":0,\"positionY\":0,"
			+ "\"trigger\":\"click.goto.Puzzle.02_Chrono\",\"path\":\"Puzzle.02_Chrono\"}]}");
		try {
			ElementsSpawner.Instance.spawnElements("Elements.Test", true);
			Do("wait 0.1", "click Puzzle.02_Chrono", "wait 0.5");
			Assert.Equal("Puzzle.02_Chrono.json", Game.CurrentLevel);
		} finally {
			File.Delete(file);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void APathOutsideTheLitePuzzlesOpensTheBuyScreen(bool lite) {
		if (!lite)
			GoogleIABManager.ReportPurchase("premium");
		WinThenNext("01_Plage");
		Do("click Puzzle.06_Volcan", "wait 0.1");
		// Only the lite version shows the Blocked particles. 2.7 s later, lite is still on
		// 01_Plage while full has opened 06_Volcan.
		Assert.Equal(lite, Object.FindObjectsOfType<ParticleSystem>().Any(p => p.name.StartsWith("Blocked")));
		Do("wait 2.7");
		Assert.Equal(lite ? "Puzzle.01_Plage.json" : "Puzzle.06_Volcan.json", Game.CurrentLevel);
		Do("wait 0.4");
		// 0.4 s after that, lite is on the buy screen (scene 6) and full is on the puzzle scene.
		Assert.Equal(lite ? 6 : 1, Application.loadedLevel);
		Do("wait 0.6");
		// After 0.6 s more, the fader and the old paths must be gone in both versions.
		Assert.DoesNotContain("Fader", Screen);
		Assert.DoesNotContain("Puzzle.02_Chrono", Screen);
	}

	[Theory]
	[InlineData("Coquillage-1", false, true)]
	[InlineData("Coquillage-1", true, false)]
	[InlineData("Coquillage", false, true)]
	[InlineData("Coquillages-1", false, false)]
	[InlineData("Coquillage-1-2", false, false)]
	public void AnItemConditionIgnoresTheSuffixAndUsedItems(string item, bool used, bool open) {
		Game.Items[item] = used;
		// Gives 01_Plage a score entry, as a finished level would have, before its elements are
		// spawned.
		Game.LevelScores["01_Plage"] = new GameManager.levelScore();
		ElementsSpawner.Instance.spawnElements("Elements.01_Plage", true);
		Do("wait 0.1");
		Assert.Equal(open, Screen.Contains("sprite Path_Rocher"));
		Assert.Contains("sprite Path_Sable", Screen);
	}
}
