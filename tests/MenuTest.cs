// The main menu, the statistics and the options.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTest : GameTest {
	[Theory]
	[InlineData(SystemLanguage.French, "French")]
	[InlineData(SystemLanguage.German, "English")]
	public void TheMenuSpeaksTheSystemLanguageWhenKnown(SystemLanguage system, string language) {
		SystemLanguage before = Application.systemLanguage;
		Application.systemLanguage = system;
		try {
			Restart();
			Assert.Equal(language, Localization.language);
		} finally {
			Application.systemLanguage = before;
		}
	}

	[Fact]
	public void TheMenuPlaysMusicShowsTheLiteBandAndLeadsToEachScreen() {
		Assert.Contains("UI Root/LiteBand sprite LiteBand", Screen);
		Assert.Contains("sound msc_genericlong volume 1.00 loop", Screen);
		Do("click PlayButton", "wait 0.1");
		// With TutoDone unset, the first Play opens the tutorial in scene 1.
		Assert.Equal((1, "Puzzle.Tutorial.json", true), (Application.loadedLevel, Game.CurrentLevel, Game.IsTutorial));
		PlayerPrefs.SetInt("TutoDone", 1);
		// Restarting before each button makes each click start from the menu.
		foreach (var (button, scene) in new[] { ("PlayButton", 3), ("StatsButton", 4), ("OptionButton", 5) }) {
			Restart();
			Do("click " + button, "wait 0.1");
			Assert.Equal(scene, Application.loadedLevel);
		}
	}

	[Fact]
	public void StatisticsShowTheRecordsAndLeaveByHomeOrEscape() {
		Game.BestComboChain = 16;
		Game.BestReflex = 1.5f;
		// The two scores give a total of 1234567 + 800 = 1235367, shown as "1 235 367". The best
		// single score is 1234567 and two puzzles are done.
		Game.addScore("01_Plage", 1234567, 10);
		Game.addScore("02_Chrono", 800, 10);
		Do("click StatsButton", "wait 0.1");
		foreach (string line in new[] { "BestCombo slider 0.25", "PuzzlesDoneCount label \"2\"", "BestReflex slider 0.75", "TotalPoints label \"1 235 367\"", "BestScore label \"1 234 567\"" })
			Assert.Contains(line, Screen);
		Do("key Escape", "wait 0.1");
		Assert.Equal(0, Application.loadedLevel);
		Do("click StatsButton", "wait 0.1", "click HomeButton", "wait 0.1");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Theory]
	[InlineData(0, "0")]
	[InlineData(999, "999")]
	[InlineData(1000, "1 000")]
	[InlineData(123456, "123 456")]
	public void StatisticsGroupDigitsByThree(int total, string shown) {
		Game.TotalPoints = total;
		Do("click StatsButton", "wait 0.1");
		Assert.Contains("TotalPoints label \"" + shown + "\"", Screen);
	}

	[Fact]
	public void OptionsAreSavedAndApplied() {
		// Chooses easy, turns effects off and sets music to 0.4 and sound to 0.3. The two sound
		// lines show these volumes applied at once.
		Do("click OptionButton", "wait 0.1", "click EasyButton", "click EffectsButton", "slide MusicSlider 0.4", "slide SoundSlider 0.3");
		Assert.Contains("sound msc_genericlong volume 0.40 loop", Screen);
		Assert.Contains("sound FXS_TimeoutGong volume 0.30", Screen);
		// After a restart, the saved music volume must already be in use before the options screen
		// opens.
		Restart();
		Assert.Contains("sound msc_genericlong volume 0.40 loop", Screen);
		Do("click OptionButton", "wait 0.1");
		foreach (string line in new[] { "CurrentDiff sprite Selected at (-400, 150)", "EffectsButton sprite FXDesact", "MusicSlider slider 0.40", "SoundSlider slider 0.30" })
			Assert.Contains(line, Screen);
		Restart();
		OpenPuzzle("01_Plage");
		Game.RemainingLife--;
		Do("wait 0.1");
		// Easy mode must make the puzzle with 4 tiles, where MapTest expects 9 in normal mode.
		Assert.Equal(4, Puzzle.puzzleMaker.Tiles.Count);
		// With effects off, losing a life must spawn no LifeLost particles.
		Assert.DoesNotContain(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("LifeLost"));
	}

	[Fact]
	public void ExpertInTheLiteVersionOpensTheBuyScreen() {
		Do("click OptionButton", "wait 0.1");
		Assert.Contains("HardButton sprite HardButton color (0.50,0.50,0.50)", Screen);
		Do("click HardButton", "wait 0.1");
		// In the lite version, expert leads to the buy screen and the difficulty stays NORMAL.
		Assert.Equal((6, GameMode.NORMAL), (Application.loadedLevel, Game.difficulty));
	}

	[Fact]
	public void ResetNeedsATwoSecondHold() {
		PlayerPrefs.SetInt("TutoDone", 1);
		Game.addScore("01_Plage", 700, 10);
		Do("click OptionButton", "wait 0.1", "press ResetSaveButton", "wait 1");
		// A fill of 0.5 after 1 s means a full hold takes 2 s.
		Assert.Contains("ResetFill fill 0.5", Screen);
		// Releasing starts the hold over, so 1.5 s of the second press is not yet enough to reset.
		Do("release", "wait 0.1", "press ResetSaveButton", "wait 1.5");
		Assert.Equal(700, Game.TotalPoints);
		// 1.5 + 0.6 = 2.1 s passes the 2 s hold. The save file is deleted, the total is 0, the
		// unplayed level scores -1 and TutoDone is 0.
		Do("wait 0.6", "release");
		Assert.False(File.Exists(Path.Combine(SaveFolder, "Save.json")));
		Assert.Equal((0, -1, 0), (Game.TotalPoints, Game.getScore("01_Plage"), PlayerPrefs.GetInt("TutoDone")));
	}

	[Theory]
	[InlineData("click ReturnButton", 0)]
	[InlineData("key Escape", 0)]
	[InlineData("click TutoButton", 1)]
	public void OptionsLeaveByReturnEscapeOrTheTutorial(string command, int scene) {
		PlayerPrefs.SetInt("TutoDone", 1);
		Do("click OptionButton", "wait 0.1", command, "wait 0.1");
		// The expected tutorial flag is derived from the scene, so only the tutorial button may
		// set it.
		Assert.Equal((scene, scene == 1), (Application.loadedLevel, Game.IsTutorial));
	}
}
