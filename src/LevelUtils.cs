// LevelUtils : lecture des entrées "Difficulty" d'un fichier de niveau.

namespace LevelUtils {
	public class LevelParsor {
		/// <summary>
		/// Une difficulté d'un niveau : temps en secondes (0 sans limite), grille, et les six poids des bonus (null : ceux par défaut).
		/// </summary>
		public struct difficultyInfo {
			public int Time;
			public int Columns;
			public int Lines;
			public int[] bonusPonderation;
		}

		/// <summary>
		/// Lit "Time", "Columns", "Lines" et, si présent, "BonusPonderation".
		/// </summary>
		public static difficultyInfo ParseDiff(JSONObject json) {
			difficultyInfo info = new difficultyInfo();
			info.Time = (int)json.GetField("Time").n;
			info.Columns = (int)json.GetField("Columns").n;
			info.Lines = (int)json.GetField("Lines").n;
			if (json.GetField("BonusPonderation")) {
				info.bonusPonderation = new int[json.GetField("BonusPonderation").list.Count];
				for (int i = 0; i < info.bonusPonderation.Length; i++)
					info.bonusPonderation[i] = (int)json.GetField("BonusPonderation").list[i].n;
			}
			return info;
		}
	}
}
