// The transition screen (Transition/<name>.json) and the transition bundles preloaded at start (TransitionManager).
using UnityEngine;
using Xunit;

public class TransitionTest : GameTest {
	/// <summary>
	/// The first camera's clear color, written as RGBA with two decimals.
	/// </summary>
	static string Background {
		get { return Object.FindObjectOfType<Camera>().backgroundColor.ToString(); }
	}

	[Fact]
	public void TheChronoTransitionPlaysItsSceneThenOpensTheGrotto() {
		OpenPuzzle("02_Chrono");
		Solve();
		// NextButton after the Chrono puzzle loads the transition scene, level 2, with its looping
		// music.
		Do("wait 4", "click NextButton", "wait 0.4");
		Assert.Equal(2, Application.loadedLevel);
		Assert.Contains("sound MSC_Transition01 volume 1.00 loop", Screen);
		Assert.Equal("RGBA(0.20, 0.20, 0.30, 1.00)", Background);
		Assert.Contains("Transition/Cat_Walk sprite Cat_Walk", Screen);
		Assert.Contains("Transition/Cloud sprite Cloud", Screen);
		Assert.DoesNotContain("Stars", Screen);
		Assert.Contains("Back/TransitionElement sprite Cloud_Small", Screen);
		Assert.DoesNotContain("Bat", Screen);
		// The back element draws from the same atlas object that TransitionManager loaded, not
		// from a copy.
		Assert.Same(TransitionManager.Instance.getLoadedAtlas("atlas_transition_01"), NGUIHost.Find("Back/TransitionElement").GetComponent<UISprite>().atlas);
		float x = GameObject.Find("Transition").transform.localPosition.x;
		Do("wait 0.5");
		Assert.Contains("Front/TransitionElement sprite Bat", Screen);
		// Within 0.5 s the scene moves right by at least 10 units and stays at or below 100.
		Assert.InRange(GameObject.Find("Transition").transform.localPosition.x, x + 10, 100);
		// Level 2 still holds once the bat is gone. About 0.6 s later the Grotte puzzle opens on
		// level 1, and the pending transition is cleared.
		Do("wait 1.85");
		Assert.DoesNotContain("Bat", Screen);
		Assert.Equal(2, Application.loadedLevel);
		Do("wait 0.6");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("Puzzle.03_Grotte.json", Game.CurrentLevel);
		Assert.Empty(Game.NextTransitionJSON);
		Assert.Contains("Background texture 03_grotte", Screen);
	}

	[Fact]
	public void ATransitionTurnsTheSceneAndMenuAsNextLeadsHome() {
		Game.NextTransitionJSON = "TR.02_to_01.json";
		// With "menu" as the next target, the transition ends on level 0.
		Game.NextJson = "menu";
		Game.goTo(2);
		Do("wait 0.4");
		// The precision of 2 compares the y angle rounded to two decimals.
		Assert.Equal(180, GameObject.Find("Transition").transform.rotation.eulerAngles.y, 2);
		Assert.Equal("RGBA(0.40, 0.70, 1.00, 1.00)", Background);
		Do("wait 3");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void TheTransitionBundlesArePreloadedAndFoundByTheirFileNames() {
		Do("wait 0.1");
		TransitionManager first = TransitionManager.Instance;
		Assert.Equal("atlas_transition_01", first.getLoadedAtlas("atlas_transition_01").name);
		Assert.IsType<Texture2D>(first.getLoadedTexture("bg_transition_01"));
		// Lookups match the file name exactly, including case.
		Assert.Null(first.getLoadedAtlas("Atlas_Transition_01"));
		Do("click StatsButton", "wait 0.5", "click HomeButton", "wait 0.5");
		Assert.Equal(0, Application.loadedLevel);
		// The manager instance and its loaded texture survive the trip to Stats and back home.
		Assert.Same(first, TransitionManager.Instance);
		Assert.NotNull(first.getLoadedTexture("bg_transition_01"));
	}
}
