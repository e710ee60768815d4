// GameManager : la progression du joueur (sauvegardée dans Save.json) et le passage d'un écran à l'autre.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/**
 * Script de gestion de la partie, sur la racine persistante de la scène 0
 * */
public class GameManager : MonoBehaviour {
	/// <summary>
	/// Les scènes appelées par leur nom
	/// </summary>
	public enum Instances {
		Intro = 0,
		Puzzle = 1,
		Main = 3
	}

	/// <summary>
	/// Le meilleur score d'un niveau et son temps
	/// </summary>
	public class levelScore {
		public int score;
		public float time;
	}

	/// <summary>
	/// Instance statique : la première à se réveiller
	/// </summary>
	private static GameManager mInstance;
	public static GameManager Instance {
		get { return mInstance; }
	}

	/// <summary>
	/// Version lite : vrai jusqu'à ce que PersistantData (clé valide) ou ShopManager (achat) le passe à faux
	/// </summary>
	public static bool isLite = true;

	/// <summary>
	/// Les puzzles jouables dans la version lite
	/// </summary>
	public string[] LitePuzz = { "Tutorial", "01_Plage", "02_Chrono", "03_Grotte", "04_Foret", "05_Phare" };

	// Progression, sauvegardée
	public int difficulty;
	public Dictionary<string, levelScore> LevelScores;
	/// <summary>
	/// Nom de l'objet -> déjà utilisé
	/// </summary>
	public Dictionary<string, bool> Items;
	/// <summary>
	/// Les parties de carte dont l'apparition a été jouée
	/// </summary>
	public List<string> activatedMapPart;
	List<string> unlockedPaths;
	int remainingLife;
	int totalPoints;
	int bestComboChain;
	float bestReflex;
	int nbPuzzle;
	int numberOfpuzzleWithoutFail;

	// État de la partie en cours, non sauvegardé
	public bool IsTutorial;
	public PuzzleManager CurrentPuzzle;
	/// <summary>
	/// Le fichier du prochain puzzle ("Puzzle.X.json")
	/// </summary>
	public string NextJson = string.Empty;
	/// <summary>
	/// Le fichier de la prochaine transition ("TR.X.json"), vidé une fois le puzzle qui la suit chargé
	/// </summary>
	public string NextTransitionJSON = string.Empty;
	/// <summary>
	/// Le fichier du puzzle chargé en dernier
	/// </summary>
	public string CurrentLevel = string.Empty;
	/// <summary>
	/// Le puzzle quitté pour le puzzle courant ; vide quand on vient de la carte
	/// </summary>
	public string LastPuzz = string.Empty;
	public bool isAReplay;
	/// <summary>
	/// Le puzzle courant a déjà un score et on y vient d'un autre puzzle
	/// </summary>
	public bool roundTrip;
	/// <summary>
	/// Les bundles (noms en minuscules) à décharger au prochain chargement de scène
	/// </summary>
	public List<string> BundleToUnload = new List<string>();

	int loadedLevel;

	string SavePath {
		get { return Application.persistentDataPath + "/Save.json"; }
	}

	void Awake() {
		if (mInstance == null) {
			mInstance = this;
			loadedLevel = Application.loadedLevel;
			loadProgression();
		}
	}

	void OnLevelWasLoaded(int level) {
		foreach (string id in BundleToUnload)
			AssetBundleManager.Instance.UnloadBundle(id);
		BundleToUnload.Clear();

		if (loadedLevel == (int)Instances.Puzzle)
			LastPuzz = CurrentLevel;
		if (level == (int)Instances.Puzzle) {
			CurrentLevel = NextJson;
			string name = NextJson.Replace("Puzzle.", "").Replace(".json", "");
			roundTrip = getScore(name) != -1 && !string.IsNullOrEmpty(LastPuzz);
			NextTransitionJSON = string.Empty;
		}
		loadedLevel = level;
	}

	#region NAVIGATION
	/// <summary>
	/// Charge la scène level ; avec fade, couvre d'abord l'écran quitté et baisse la musique.
	/// </summary>
	public void goTo(int level, bool fade = false) {
		if (fade)
			PersistantData.Instance.FadeIn();
		Application.LoadLevel(level);
	}

	/// <summary>
	/// Découvre l'écran, une fois prêt.
	/// </summary>
	public void FadeIn() {
		PersistantData.Instance.FadeOut();
	}

	/// <summary>
	/// La scène d'un nom : "TR." la transition (2), "Puzzle." le puzzle (1), sinon le menu (0).
	/// </summary>
	public static int getSceneID(string name) {
		if (name.Contains("TR."))
			return 2;
		if (name.Contains("Puzzle."))
			return 1;
		return 0;
	}
	#endregion

	#region PROGRESSION
	public int RemainingLife {
		get { return remainingLife; }
		set {
			if (CurrentPuzzle) {
				if (value > remainingLife)
					CurrentPuzzle.lifeTable.addLife();
				else if (value < remainingLife)
					CurrentPuzzle.lifeTable.removeLife();
			}
			remainingLife = value;
			saveProgression();
		}
	}

	public int TotalPoints {
		get { return totalPoints; }
		set {
			totalPoints = value;
			saveProgression();
		}
	}

	/// <summary>
	/// Garde la plus longue chaîne de combos.
	/// </summary>
	public int BestComboChain {
		get { return bestComboChain; }
		set {
			if (value > bestComboChain) {
				bestComboChain = value;
				saveProgression();
			}
		}
	}

	/// <summary>
	/// Garde le plus court temps de réflexe (6 s au départ, la barre vide des statistiques).
	/// </summary>
	public float BestReflex {
		get { return bestReflex; }
		set {
			if (value < bestReflex) {
				bestReflex = value;
				saveProgression();
			}
		}
	}

	public int NbPuzzle {
		get { return nbPuzzle; }
		set {
			nbPuzzle = value;
			saveProgression();
		}
	}

	public int NumberOfpuzzleWithoutFail {
		get { return numberOfpuzzleWithoutFail; }
		set {
			numberOfpuzzleWithoutFail = value;
			saveProgression();
		}
	}

	/// <summary>
	/// Garde le meilleur score du niveau et ajoute le score au total.
	/// </summary>
	public void addScore(string title, int score, float time) {
		levelScore best;
		if (!LevelScores.TryGetValue(title, out best) || score > best.score)
			LevelScores[title] = new levelScore { score = score, time = time };
		TotalPoints += score;
	}

	/// <summary>
	/// Le score gardé pour le niveau, ou -1.
	/// </summary>
	public int getScore(string name) {
		levelScore best;
		if (LevelScores.TryGetValue(name, out best))
			return best.score;
		return -1;
	}

	public void AddItem(string name) {
		Items[name] = false;
		saveProgression();
	}

	/// <summary>
	/// Utilise le premier objet non utilisé dont le nom, sans son éventuel "-suffixe", est name.
	/// </summary>
	public void UseItem(string name) {
		foreach (string key in Items.Keys) {
			string itemName = key.Contains("-") ? key.Substring(0, key.LastIndexOf('-')) : key;
			if (itemName == name && !Items[key]) {
				Items[key] = true;
				saveProgression();
				return;
			}
		}
	}

	public bool isPathUnlocked(string elementsName, string path, int id) {
		return unlockedPaths.Contains(elementsName + "/" + path + "/" + id);
	}

	public void unlockPath(string elementsName, string path, int id) {
		unlockedPaths.Add(elementsName + "/" + path + "/" + id);
		saveProgression();
	}

	public void AddToUnlockedMap(string part) {
		activatedMapPart.Add(part);
		saveProgression();
	}

	/// <summary>
	/// Remet la progression d'une nouvelle partie (les appelants effacent Save.json juste avant).
	/// </summary>
	public void ResetManager() {
		difficulty = GameMode.NORMAL;
		remainingLife = 5;
		totalPoints = 0;
		bestComboChain = 0;
		bestReflex = 6;
		nbPuzzle = 0;
		numberOfpuzzleWithoutFail = 0;
		LevelScores = new Dictionary<string, levelScore>();
		Items = new Dictionary<string, bool>();
		unlockedPaths = new List<string>();
		activatedMapPart = new List<string>();
	}

	/// <summary>
	/// Lit Save.json ; sans fichier, une nouvelle partie.
	/// </summary>
	void loadProgression() {
		ResetManager();
		if (!File.Exists(SavePath))
			return;
		JSONObject save = OffLineUtils.readFileJSON(SavePath);
		if (save == null)
			return;

		difficulty = (int)save.GetField("difficulty").n;
		remainingLife = (int)save.GetField("RemainingLife").n;
		totalPoints = (int)save.GetField("TotalPoints").n;
		bestComboChain = (int)save.GetField("BestComboChain").n;
		bestReflex = save.GetField("BestReflex").f;
		nbPuzzle = (int)save.GetField("NbPuzzle").n;
		numberOfpuzzleWithoutFail = (int)save.GetField("NumberOfpuzzleWithoutFail").n;

		JSONObject scores = save.GetField("LevelScores");
		for (int i = 0; i < scores.keys.Count; i++)
			LevelScores[scores.keys[i]] = new levelScore { score = (int)scores.list[i].GetField("score").n, time = scores.list[i].GetField("time").f };

		JSONObject items = save.GetField("Items");
		for (int i = 0; i < items.keys.Count; i++)
			Items[items.keys[i]] = items.list[i].b;

		foreach (JSONObject path in save.GetField("UnlockedPaths").list)
			unlockedPaths.Add(path.str);
		foreach (JSONObject part in save.GetField("activatedMapPart").list)
			activatedMapPart.Add(part.str);
	}

	/// <summary>
	/// Écrit toute la progression dans Save.json.
	/// </summary>
	public void saveProgression() {
		JSONObject save = JSONObject.obj;
		save.AddField("difficulty", difficulty);
		save.AddField("RemainingLife", remainingLife);
		save.AddField("TotalPoints", totalPoints);
		save.AddField("BestComboChain", bestComboChain);
		save.AddField("BestReflex", bestReflex);
		save.AddField("NbPuzzle", nbPuzzle);
		save.AddField("NumberOfpuzzleWithoutFail", numberOfpuzzleWithoutFail);

		JSONObject scores = JSONObject.obj;
		foreach (KeyValuePair<string, levelScore> s in LevelScores) {
			JSONObject score = JSONObject.obj;
			score.AddField("score", s.Value.score);
			score.AddField("time", s.Value.time);
			scores.AddField(s.Key, score);
		}
		save.AddField("LevelScores", scores);

		JSONObject items = JSONObject.obj;
		foreach (KeyValuePair<string, bool> item in Items)
			items.AddField(item.Key, item.Value);
		save.AddField("Items", items);

		JSONObject paths = JSONObject.arr;
		foreach (string path in unlockedPaths)
			paths.Add(path);
		save.AddField("UnlockedPaths", paths);

		JSONObject parts = JSONObject.arr;
		foreach (string part in activatedMapPart)
			parts.Add(part);
		save.AddField("activatedMapPart", parts);

		OffLineUtils.writeFileJSON(save, SavePath);
	}
	#endregion
}
