// Stand-in for the NGUI interface library: Localization, the texts of each language read from Resources/Localization.txt (CSV: KEY,English,French then one key a line).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization {
	/// <summary>
	/// The language whose texts Get gives.
	/// </summary>
	public static string language = "English";

	static string[] mLanguages;
	static Dictionary<string, string[]> mTexts;

	/// <summary>
	/// The languages of the file's first line, after its KEY column.
	/// </summary>
	public static string[] knownLanguages {
		get {
			Load();
			return mLanguages;
		}
	}

	/// <summary>
	/// The key's text in the current language, or the key itself when there is none.
	/// </summary>
	public static string Get(string key) {
		Load();
		int index = System.Array.IndexOf(mLanguages, language);
		string[] texts;
		if (index >= 0 && mTexts.TryGetValue(key, out texts) && index < texts.Length && texts[index] != "")
			return texts[index];
		return key;
	}

	static void Load() {
		if (mTexts != null)
			return;
		mLanguages = new string[0];
		mTexts = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null) {
			Debug.LogWarning("Localization: no Resources/Localization.txt");
			return;
		}
		foreach (string line in asset.text.Split('\n')) {
			List<string> cells = ReadCSV(line.TrimEnd('\r'));
			if (cells.Count < 2)
				continue;
			string[] texts = cells.GetRange(1, cells.Count - 1).ToArray();
			if (cells[0] == "KEY")
				mLanguages = texts;
			else
				mTexts[cells[0]] = texts;
		}
	}

	/// <summary>
	/// The cells of a CSV line: a cell in quotes may hold commas, and "" stands for a quote; \n stands for a new line.
	/// </summary>
	static List<string> ReadCSV(string line) {
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++) {
			char c = line[i];
			if (quoted) {
				if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') {
					cell.Append('"');
					i++;
				}
				else if (c == '"')
					quoted = false;
				else
					cell.Append(c);
			}
			else if (c == '"')
				quoted = true;
			else if (c == ',') {
				cells.Add(cell.ToString().Replace("\\n", "\n"));
				cell.Clear();
			}
			else
				cell.Append(c);
		}
		cells.Add(cell.ToString().Replace("\\n", "\n"));
		return cells;
	}
}
