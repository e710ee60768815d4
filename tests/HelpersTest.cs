// The helpers (EscapeJSON, OffLineUtils, CreateCompletePath, Timer, LabelScore, AssetLoader, UIRootRatio, ParticleSortLayer, SelfDestroyer, PointDestroyer).
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class HelpersTest : GameTest {
	[Fact]
	public void TheHelpersDoTheirPartInAWonPuzzle() {
		OpenPuzzle("01_Plage");
		// Checks the UI root height that the ratio helper sets for this screen.
		Assert.Equal(1535, Object.FindObjectOfType<UIRoot>().manualHeight);
		Assert.Equal("MalusLife", Puzzle.assetLoader.LoadAsset<GameObject>("MalusLife").name);
		// An unknown asset name is expected to give null rather than throw.
		Assert.Null(Puzzle.assetLoader.LoadAsset<GameObject>("Nothing"));
		Solve();
		// The winning swap shows a combo label. 1.2 s later it is expected to be destroyed.
		Assert.Contains("PointsLabel label \"Combo", Screen);
		Do("wait 1.2");
		Assert.DoesNotContain("PointsLabel", Screen);
		Do("wait 2.5");
		// After 2.5 s more, the high-score label must show the score the game stored for the
		// level.
		Assert.Equal(Game.getScore("01_Plage").ToString(), Puzzle.highScore.text);
		Do("click NextButton", "wait 0.1");
		ParticleSystem[] halos = Object.FindObjectsOfType<ParticleSystem>();
		Assert.NotEmpty(halos);
		// Each halo's renderer must be on sorting layer "UI" with order 2, joined here into one
		// string. After 2 s they must all be gone.
		Assert.All(halos, p => Assert.Equal("UI 2", p.renderer.sortingLayerName + " " + p.renderer.sortingOrder));
		Do("wait 2");
		Assert.Empty(Object.FindObjectsOfType<ParticleSystem>());
	}

	[Theory]
	[InlineData("say \"hi\"\n\tend\u0001", "say \\\"hi\\\"\\u000A\\u0009end\\u0001")]
	[InlineData("C:\\dir", "C:\\\\dir")]
	[InlineData("\\\\srv \\u0041 \\\"", "\\\\\\\\srv \\\\u0041 \\\\\\\"")]
	public void EscapeJSONRoundTrips(string plain, string escaped) {
		Assert.Equal(escaped, EscapeJSON.EscapeStringForJSON(plain));
		Assert.Equal(plain, EscapeJSON.UnescapeStringFromJSON(escaped));
	}

	[Fact]
	public void FoldersAreMadeAndJSONIsWrittenAndReadBack() {
		string dir = SaveFolder + "/a/b";
		// Both helpers must create every missing parent folder, here a and b.
		Utils.CreateCompletePath(dir + "/u");
		OffLineUtils.CreateCompletePath(dir + "/o");
		Assert.True(Directory.Exists(dir + "/u"));
		JSONObject json = JSONObject.obj;
		json.AddField("level", "01_Plage");
		json.AddField("score", 1400);
		OffLineUtils.writeFileJSON(json, dir + "/o/x.json");
		JSONObject read = OffLineUtils.readFileJSON(dir + "/o/x.json");
		Assert.Equal("01_Plage", read.GetField("level").str);
		Assert.Equal(1400, (int)read.GetField("score").n);
		// A missing file is expected to give null rather than throw.
		Assert.Null(OffLineUtils.readFileJSON(dir + "/none.json"));
	}

	[Fact]
	public void TheTimerCountsGameOrWallTimeLessPausesAndBonus() {
		Timer game = new GameObject("Game").AddComponent<Timer>();
		// The phase thresholds are 0.5, 1.2 and 3 s. After 1 s only 0.5 has passed, so the phase
		// is 1.
		game.Phases = new float[] { 0.5f, 1.2f, 3 };
		Assert.Equal(0, game.ElapsedTime);
		game.StartUnity();
		Do("wait 1");
		Assert.Equal(1, game.ElapsedTime, 2);
		Assert.Equal(1, game.Phase);
		game.Pause();
		Do("wait 1");
		game.Resume();
		game.bonusTime = 0.5;
		Do("wait 1");
		// The 1 s pause is not counted and the 0.5 s bonus is taken off: 1 + 1 = 2 s without the
		// bonus, 2 - 0.5 = 1.5 s with it. Both values lie between 1.2 and 3, so the phase is 2.
		Assert.Equal(1.5, game.ElapsedTime, 2);
		Assert.Equal(2, game.ElapsedTimeWithoutBonus, 2);
		Assert.Equal(2, game.Phase);

		Timer wall = new GameObject("Wall").AddComponent<Timer>();
		// This timer runs on wall time, so Thread.Sleep moves it while game waits do not.
		wall.StartSystem();
		Thread.Sleep(50);
		wall.Pause();
		double paused = wall.ElapsedTime;
		Assert.InRange(paused, 0.05, 0.5);
		Thread.Sleep(300);
		wall.Resume();
		// The 300 ms spent paused must not be counted, so the time after resuming stays within 0.2
		// s of the paused value.
		Assert.InRange(wall.ElapsedTime, paused, paused + 0.2);
	}

	[Fact]
	public void LabelScoreCountsUpLinearlyToItsTarget() {
		GameObject go = new GameObject("Count");
		UILabel label = go.AddComponent<UILabel>();
		LabelScore count = go.AddComponent<LabelScore>();
		count.scoreToGo = 1000;
		count.duration = 2;
		count.StartAnim();
		Do("wait 1");
		// The count is linear, so 1 s of 2 gives half of 1000, which is 500. The lower bound of
		// 480 allows for a frame of lag.
		Assert.InRange(int.Parse(label.text), 480, 500);
		Do("wait 1.1");
		// At 2.1 s, past the 2 s duration, the label must show exactly the target.
		Assert.Equal("1000", label.text);
	}
}
