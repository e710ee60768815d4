// A timed level's clock counts down, red and ticking in the last 10 s; time out explodes the grid and costs a life, unless it is done.
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs 02_Chrono's clock down by waiting, then checks the time label, its tint, the ticking sound
/// and the end screens on the text screen, along with the lives and points that survive a Restart.
/// </summary>
public class TimedTest : PuzzleGame {
	[Fact]
	public void TheClockRunsOutExplodesTheGridAndCostsTheLastLife() {
		Game.RemainingLife = 1;
		OpenPuzzle("02_Chrono");
		Assert.Matches("Clock/Time label \"59\\.\\d\" at", Screen);
		Do("wait 51");
		// At 8.x s, under 10 s, the label is tinted to (1, 0.8x, 0.8x) and the ticking plays.
		Assert.Matches("Clock/Time label \"8\\.\\d\" color \\(1\\.00,0\\.8\\d,0\\.8\\d\\)", Screen);
		Assert.Contains("sound FXS_Clock_Ticking", Screen);
		Do("wait 9.5");
		Assert.Contains("Background texture 02_chrono color (0.00,0.00,0.00)", Screen);
		// Just after time out the tiles still show, but with an alpha, before the grid is gone 3 s
		// later.
		Assert.Matches("MainGrid/\\d sprite \\d alpha", Screen);
		Do("wait 3");
		Assert.DoesNotContain("MainGrid/", Screen);
		Assert.DoesNotContain("FXS_Clock_Ticking", Screen);
		Assert.Contains("ReplayButton sprite ReplayButton color (0.50,0.50,0.50)", Screen);
		Assert.Contains("DieButton sprite", Screen);
		Assert.DoesNotContain("NextButton", Screen);
		Assert.Equal(0, Lives());
		Do("click ReplayButton", "wait 0.5");
		Restart();
		// The spent last life and zero points must both be saved.
		Assert.Equal((0, 0), (Game.RemainingLife, Game.TotalPoints));
	}

	[Fact]
	public void TheClockShowsTenthsUnderADecimalComma() {
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The regex still requires a dot, so under fr-FR the label must keep a dot for the tenths;
		// the finally restores the culture for the following tests.
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		try {
			OpenPuzzle("02_Chrono");
			Assert.Matches("Clock/Time label \"59\\.\\d\" at", Screen);
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TheTickingBelongsToTheLastTenSecondsOfARunningClock() {
		OpenPuzzle("02_Chrono");
		Do("wait 51");
		// seed 21 draws a BonusTime: 14 s more
		Swap(Tiles[0], Tiles[1], 21, "wait 0.02");
		// BonusTime lifts the roughly 9 s left by 14 s, above 10, so the ticking stops until 13.5
		// s later.
		Do("click BonusTime", "wait 0.1");
		Assert.DoesNotContain("FXS_Clock_Ticking", Screen);
		Do("wait 13.5");
		Assert.Contains("sound FXS_Clock_Ticking", Screen);
		Win();
		Do("wait 2.5");
		Assert.DoesNotContain("FXS_Clock_Ticking", Screen);
	}

	[Fact]
	public void AGridDoneWhenTheTimeRunsOutIsOneWin() {
		OpenPuzzle("02_Chrono");
		Do("wait 51");
		// the last move draws 51: a MalusTime, whose 10 s take the time out
		Win(13);
		// The MalusTime's 10 s take out the 9 s left, yet the done grid still counts: the high
		// score and next button show, 5 lives remain and one puzzle's points are added.
		Do("click MalusTime", "wait 4");
		Assert.Contains("HighScore label \"" + (int)Puzzle.Score + "\"", Screen);
		Assert.Contains("NextButton", Screen);
		Assert.Equal(5, Game.RemainingLife);
		Assert.Equal(1, Game.NbPuzzle);
		Assert.Equal((int)Puzzle.Score, Game.TotalPoints);
	}
}
