// The map, and leaving a puzzle for it (or the tutorial for the menu).
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MapTest : GameTest {
	void ToMap() {
		// Marking the tutorial as done makes Play lead to the map instead of the tutorial.
		PlayerPrefs.SetInt("TutoDone", 1);
		Do("click PlayButton", "wait 0.1");
	}

	[Fact]
	public void FinishedPartsDropInOnceAndTheFirstAlwaysShows() {
		ToMap();
		Assert.Contains("Map_01_Plage sprite Map_01_Plage at", Screen);
		Assert.DoesNotContain("Map_02_Chrono", Screen);
		Game.addScore("02_Chrono", 500, 10);
		Do("click HomeButton", "wait 0.1", "click PlayButton", "wait 0.04");
		// A part unlocked by a new score is still gray 0.04 s after entering the map, because it
		// drops in, and it is in place 1 s later.
		Assert.Contains("Map_02_Chrono sprite Map_02_Chrono color (0.50,0.50,0.50)", Screen);
		Do("wait 1");
		Assert.Contains("Map_02_Chrono sprite Map_02_Chrono at", Screen);
		// After a restart the part must already be in place, so the drop-in plays only once.
		Restart();
		ToMap();
		Assert.Contains("Map_02_Chrono sprite Map_02_Chrono at", Screen);
	}

	[Fact]
	public void APictureOpensItsPuzzle() {
		OpenPuzzle("01_Plage");
		Assert.Contains("Background texture 01_plage", Screen);
		// The tuple checks the scene, the level file and the tile count in one assertion.
		Assert.Equal((1, "Puzzle.01_Plage.json", 9), (Application.loadedLevel, Game.CurrentLevel, Puzzle.puzzleMaker.Tiles.Count));
	}

	[Theory]
	[InlineData("click HomeButton")]
	[InlineData("key Escape")]
	public void HomeOrEscapeGoesToTheMenu(string command) {
		ToMap();
		Do(command, "wait 0.1");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void TheLiteTipRotatesAndOpensTheBuyScreen() {
		ToMap();
		// Captures the shown tip's object name and its text. After coming back to the map, both
		// must differ.
		Match first = Regex.Match(Screen, "(LiteTip\\d)/Text label \"([^\"]+)\"");
		Do("click HomeButton", "wait 0.1", "click PlayButton", "wait 0.1");
		Match next = Regex.Match(Screen, "(LiteTip\\d)/Text label \"([^\"]+)\"");
		Assert.NotEqual(first.Groups[1].Value, next.Groups[1].Value);
		Assert.NotEqual(first.Groups[2].Value, next.Groups[2].Value);
		Do("click " + next.Groups[1].Value, "wait 0.1");
		// Clicking the tip opens scene 6, the buy screen.
		Assert.Equal(6, Application.loadedLevel);
	}

	[Fact]
	public void HoldingHomeLeavesThePuzzleForTheMap() {
		OpenPuzzle("01_Plage");
		// A hold released after 0.5 s must not leave. The second hold restarts rather than adding
		// to the first, so after 0.4 s the puzzle is still open.
		Do("press HomeButton", "wait 0.5", "release", "wait 0.1", "press HomeButton", "wait 0.4");
		Assert.Contains("HomeButton sprite HomeButton fill 0.3", Screen);
		Assert.Equal(1, Application.loadedLevel);
		Do("wait 0.3", "release", "wait 0.1");
		// Holding 0.3 s more and then releasing leaves for the map.
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void EscapeLeavesThePuzzleForTheMapAndTheTutorialForTheMenu() {
		OpenPuzzle("01_Plage");
		Do("keydown Escape", "wait 0.7", "keyup Escape", "wait 0.1");
		Assert.Equal(3, Application.loadedLevel);
		// Clearing TutoDone and restarting makes Play open the tutorial again. There, the same
		// Escape hold must lead to the menu (scene 0) instead of the map.
		PlayerPrefs.SetInt("TutoDone", 0);
		Restart();
		Do("click PlayButton", "wait 4");
		Assert.True(Game.IsTutorial);
		Do("keydown Escape", "wait 0.7", "keyup Escape", "wait 0.1");
		Assert.Equal(0, Application.loadedLevel);
	}
}
