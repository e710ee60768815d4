// Test helper: each test starts the game afresh from the start (example/Program.cs) in a save folder of its own,
// and plays it with the start's typed commands, as a player would.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest() {
		UnityEngine.Random.seed = 7;
		Restart();
	}

	/// <summary>
	/// Starts the game anew on the same save, as a new run of the program would (the lite flag is a fresh program's).
	/// </summary>
	protected void Restart() {
		GameManager.isLite = true;
		Program.Start(SaveFolder);
	}

	protected void Do(params string[] commands) {
		foreach (string command in commands)
			Program.Run(command);
	}

	protected static string Screen {
		get { return NGUIHost.Screen(); }
	}

	protected static GameManager Game {
		get { return GameManager.Instance; }
	}

	protected static PuzzleManager Puzzle {
		get { return GameManager.Instance.CurrentPuzzle; }
	}

	/// <summary>
	/// Opens a puzzle as the map does (the tutorial marked done): by its picture when the map shows it, else as the map's click does;
	/// then waits out the 3-2-1 countdown.
	/// </summary>
	protected void OpenPuzzle(string level) {
		PlayerPrefs.SetInt("TutoDone", 1);
		Do("click PlayButton", "wait 0.1");
		if (NGUIHost.Find("Map_" + level + "/" + level) != null)
			Do("click Map_" + level + "/" + level);
		else {
			Game.NextJson = "Puzzle." + level + ".json";
			Game.goTo(1);
		}
		Do("wait 3.5");
	}

	/// <summary>
	/// Swaps each misplaced tile with the one standing in its slot, by clicks, until the grid is done.
	/// </summary>
	protected void Solve() {
		PuzzleTile wrong;
		while ((wrong = Puzzle.puzzleMaker.Tiles.FirstOrDefault(t => t.currentPosition != t.normalPosition)) != null) {
			PuzzleTile inSlot = Puzzle.puzzleMaker.Tiles.First(t => t.currentPosition == wrong.normalPosition);
			Do("click MainGrid/" + wrong.name, "click MainGrid/" + inSlot.name, "wait 0.4");
		}
	}

	public void Dispose() {
		EngineHost.Reset();
		if (Directory.Exists(SaveFolder))
			Directory.Delete(SaveFolder, true);
	}
}
