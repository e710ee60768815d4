// The guided tutorial.
using UnityEngine;
using Xunit;

public class TutorialTest : GameTest {
	[Fact]
	public void TheGuidedPuzzleEndsOnTheMapAndIsKept() {
		// With the tutorial not done, Play opens the guided puzzle, where tiles are clicked by
		// their numeric names; these steps bring tutoState to 5.
		Do("click PlayButton", "wait 4.5", "click 2", "click 1", "wait 0.5", "click BonusPoints", "wait 0.2", "click 0", "click 3", "wait 0.5");
		Assert.Equal(5, Puzzle.tutoState);
		// Holding MalusLife finishes the tutorial: it ends on the map, level 3, and stores
		// TutoDone as 1.
		Do("press MalusLife", "wait 1.2", "release", "wait 3");
		Assert.Equal(3, Application.loadedLevel);
		Assert.Contains("Map_01_Plage sprite", Screen);
		Assert.Equal(1, PlayerPrefs.GetInt("TutoDone"));
	}
}
