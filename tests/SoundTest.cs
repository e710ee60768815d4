// Sound (AudioManager): preload, music and effects by name, loops, stop, volumes per kind, fade, unload on a level change.
using UnityEngine;
using Xunit;

public class SoundTest : GameTest {
	[Fact]
	public void MusicAndEffectsPlayAtTheVolumeOfTheirKind() {
		// Volumes are stored before Restart so they are read at startup: music plays at 0.40 and
		// effects at 0.50.
		PlayerPrefs.SetFloat("MusicVolume", 0.4f);
		PlayerPrefs.SetFloat("SoundVolume", 0.5f);
		PlayerPrefs.SetInt("TutoDone", 1);
		Restart();
		Assert.Contains("sound msc_genericlong volume 0.40 loop", Screen);
		// The effect exists as an object but shows no sound line, so it is loaded but not playing.
		Assert.NotNull(GameObject.Find("FXS_Meow02"));
		Assert.DoesNotContain("FXS_Meow02", Screen);
		Do("click PlayButton", "wait 0.1");
		Assert.Contains("sound FXS_OpeningMap volume 0.50\n", Screen);
		Do("click Map_01_Plage/01_Plage", "wait 3.5");
		// Entering the puzzle removes the menu music's object and starts the puzzle music on a
		// loop.
		Assert.Null(GameObject.Find("msc_genericlong"));
		Assert.Contains("sound MSC_Puzzle01 volume 0.40 loop", Screen);
		Solve();
		Do("wait 2");
		Assert.DoesNotContain("MSC_Puzzle01", Screen);
		Assert.Equal(0.5f, GameObject.Find("FXS_LevelScore").GetComponent<AudioSource>().volume);
	}

	[Fact]
	public void AMusicTakesThePlaceOfAnotherAndLeavingFadesItOutUntilItIsPlayedAgain() {
		AudioManager sound = AudioManager.Instance;
		sound.Play("FXS_Meow02", true);
		// The new music removes msc_genericlong.
		sound.LoadAndPlay("MSC_Transition01", true);
		Assert.DoesNotContain("msc_genericlong", Screen);
		// Leaving for level 4 fades the music: 0.25 s later its volume is between 0.40 and 0.59,
		// and 0.3 s after that it is gone. The looping effect keeps playing at 1.00.
		Game.goTo(4, true);
		Do("wait 0.25");
		Assert.Matches("sound MSC_Transition01 volume 0\\.[45]\\d loop", Screen);
		Assert.Contains("sound FXS_Meow02 volume 1.00 loop", Screen);
		Do("wait 0.3");
		Assert.DoesNotContain("MSC_Transition01", Screen);
		sound.Play("MSC_Transition01", true);
		// The new music volume applies to the music that is already playing.
		sound.ChangeMusicVolum(0.3f);
		sound.Stop("FXS_Meow02");
		Do("wait 0.1");
		Assert.Contains("sound MSC_Transition01 volume 0.30 loop", Screen);
		Assert.DoesNotContain("FXS_Meow02", Screen);
	}
}
