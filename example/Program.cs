// The start: does the engine's part for the game. It sets the save folder, hands the engine the scene builders, loads scene 0,
// then runs frames for the typed commands read from standard input (see README.md), one a line, until quit or the end of input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		Start(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puzzle-game"));
		string line;
		while ((line = Console.ReadLine()) != null && Run(line)) {
		}
	}

	/// <summary>
	/// Starts the game afresh at the main menu, saving in the given folder.
	/// </summary>
	public static void Start(string saveFolder) {
		Directory.CreateDirectory(saveFolder);
		EngineHost.Reset();
		Application.persistentDataPath = saveFolder;
		Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		EngineHost.SceneBuilder = Scenes.Build;
		Application.LoadLevel(0);
		EngineHost.RunFrame();
		EngineHost.RunFrame();
	}

	/// <summary>
	/// Runs one typed command; false for quit.
	/// </summary>
	public static bool Run(string command) {
		string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string verb = words.Length > 0 ? words[0] : string.Empty;
		string arg = words.Length > 1 ? words[1] : string.Empty;
		switch (verb) {
			case "click":
				if (NGUIHost.Press(NGUIHost.Find(arg))) {
					EngineHost.RunFrame();
					NGUIHost.Release();
				}
				break;
			case "press":
				NGUIHost.Press(NGUIHost.Find(arg));
				break;
			case "release":
				NGUIHost.Release();
				break;
			case "key":
			case "keydown":
				Input.SetKey(Key(arg), true);
				if (verb == "key") {
					EngineHost.RunFrame();
					Input.SetKey(Key(arg), false);
				}
				break;
			case "keyup":
				Input.SetKey(Key(arg), false);
				break;
			case "slide":
				GameObject go = NGUIHost.Find(arg);
				if (go != null && go.GetComponent<UISlider>() != null)
					go.GetComponent<UISlider>().value = float.Parse(words[2], CultureInfo.InvariantCulture);
				break;
			case "wait":
				EngineHost.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture) - EngineHost.FrameTime);
				break;
			case "show":
				Console.Write(NGUIHost.Screen());
				break;
			case "quit":
				return false;
			case "":
				return true;
			default:
				Console.WriteLine("unknown command: " + verb + " (click, press, release, key, keydown, keyup, slide, wait, show, quit)");
				return true;
		}
		EngineHost.RunFrame();
		return true;
	}

	static KeyCode Key(string name) {
		KeyCode key;
		return Enum.TryParse(name, true, out key) ? key : KeyCode.None;
	}
}
