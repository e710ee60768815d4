// Next after a win (PuzzleManager's four routes), and a finished level reached again from a path.
using UnityEngine;
using Xunit;

public class NextTest : PuzzleGame {
	[Theory]
	[InlineData("01_Plage", 1, 1, "Elements/Puzzle.02_Chrono sprite Path_Sable", 1)]
	[InlineData("02_Chrono", 2, 1, "Background texture 03_grotte", 0)]
	[InlineData("03_Grotte", 3, 3, "Map_03_Grotte sprite", 0)]
	[InlineData("05_Phare", 2, 0, "PlayButton sprite", 0)]
	public void NextAfterAWinTakesTheLevelsRoute(string level, int scene, int then, string shown, int ads) {
		OpenPuzzle(level);
		Win();
		// The counter is read after the win, so only ads from the Next step count.
		int before = AdManager.adsShown;
		Do("wait 4", "click NextButton", "wait 0.5");
		Assert.Equal(scene, Application.loadedLevel);
		Do("wait 4");
		Assert.Equal(then, Application.loadedLevel);
		Assert.Contains(shown, Screen);
		Assert.Equal(ads, AdManager.adsShown - before);
	}

	[Fact]
	public void AFinishedLevelReachedAgainFromAPathShowsAsDone() {
		OpenPuzzle("01_Plage");
		Win();
		// Reaching 04_Foret from a path is followed by a 6 s wait, which also covers its
		// countdown.
		Do("wait 4", "click NextButton", "wait 0.5", "click Puzzle.04_Foret", "wait 6");
		Win();
		Do("wait 4", "click NextButton", "wait 0.5", "click Puzzle.04_Foret", "wait 1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("Background texture 04_foret", Screen);
		// The second visit must show the finished level, with no grid or countdown, until the
		// replay button starts the grid again.
		Assert.DoesNotContain("MainGrid/", Screen);
		Assert.DoesNotContain("CountDown", Screen);
		Assert.Contains("Path_Sable", Screen);
		Assert.Contains("ReplayFixButton sprite", Screen);
		Do("click ReplayFixButton", "wait 4");
		Assert.Contains("MainGrid/", Screen);
	}
}
