// Stand-in for the NGUI interface library: Localization, the texts of each language read from Resources/Localization.txt (a first line KEY,English,French, then one key a line).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Localization {
	/// <summary>
	/// The language whose texts Get gives.
	/// </summary>
	public static string language = "English";

	static string[] languages;
	static Dictionary<string, string[]> texts;

	/// <summary>
	/// The languages of the file's first line, after its KEY column.
	/// </summary>
	public static string[] knownLanguages {
		get {
			Load();
			return languages;
		}
	}

	/// <summary>
	/// The key's text in the current language, or the key itself when there is none.
	/// </summary>
	public static string Get(string key) {
		Load();
		int index = System.Array.IndexOf(languages, language);
		string[] line;
		return index >= 0 && texts.TryGetValue(key, out line) && index < line.Length ? line[index] : key;
	}

	static void Load() {
		if (texts != null)
			return;
		texts = new Dictionary<string, string[]>();
		foreach (string line in Resources.Load<TextAsset>("Localization").text.Split('\n')) {
			string[] cells = line.TrimEnd('\r').Split(',');
			texts[cells[0]] = cells.Skip(1).ToArray();
		}
		languages = texts["KEY"];
	}
}
