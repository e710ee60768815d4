// The start's scene builders: the objects that each scene of the game holds, with their public fields set as the scene sets them,
// and the prefabs that its scripts instantiate. Unity would load these from the scene files; here they are built in code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene builders for the engine: Program.Start hands Build to EngineHost.SceneBuilder, and each
/// builder creates the objects of one scene, wires its scripts' public fields and makes the prefabs
/// they instantiate.
/// </summary>
public static class Scenes {
	static readonly AnimationCurve Ease = AnimationCurve.EaseInOut(0, 0, 1, 1);

	/// <summary>
	/// Maps a scene index to its builder; GameManager.getSceneID gives 1 for "Puzzle." names and 2
	/// for "TR." names, and GameManager.Instances.Main is 3. An index outside 0 to 6 matches no
	/// case, so the scene is left empty.
	/// </summary>
	public static void Build(int level) {
		switch (level) {
			case 0: Menu(); break;
			case 1: Puzzle(); break;
			case 2: Transition(); break;
			case 3: Map(); break;
			case 4: Statistics(); break;
			case 5: Options(); break;
			case 6: BuyPremium(); break;
		}
	}

	// ---- building blocks ----

	static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, bool active = true) {
		// The parent is set before the local position, so x and y are relative to the parent; with
		// a null parent the object sits at the top level. Activation comes last, so an object
		// passed active = false is created hidden.
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Each UI scene hangs its widgets under one of these roots, which carry UIRootRatio.
	/// </summary>
	static GameObject UIRoot() {
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRootRatio>();
		return root;
	}

	static UISprite Sprite(string name, GameObject parent, string sprite, float x = 0, float y = 0, bool active = true) {
		UISprite s = Obj(name, parent, x, y, active).AddComponent<UISprite>();
		s.spriteName = sprite;
		return s;
	}

	static UILabel Label(string name, GameObject parent, string text, float x = 0, float y = 0) {
		UILabel l = Obj(name, parent, x, y).AddComponent<UILabel>();
		l.text = text;
		return l;
	}

	/// <summary>
	/// A sprite that can be touched.
	/// </summary>
	static GameObject Button(string name, GameObject parent, float x = 0, float y = 0, bool active = true) {
		// The sprite takes the object's name, so "PlayButton" draws the sprite "PlayButton"; the
		// BoxCollider is what lets a press reach the object.
		GameObject go = Sprite(name, parent, name, x, y, active).gameObject;
		go.AddComponent<BoxCollider>();
		return go;
	}

	/// <summary>
	/// The tween starts disabled, so it does not run when built; the scene's scripts start it. The
	/// duration defaults to half a second.
	/// </summary>
	static T Tween<T>(GameObject go, float duration = 0.5f) where T : UITweener {
		T t = go.AddComponent<T>();
		t.duration = duration;
		t.enabled = false;
		return t;
	}

	static TweenAlpha Fade(GameObject go, float from, float to, float duration = 0.5f) {
		TweenAlpha t = Tween<TweenAlpha>(go, duration);
		t.from = from;
		t.to = to;
		return t;
	}

	/// <summary>
	/// A slider is the "Slider" sprite with a collider and a UISlider; the "slide" command in
	/// Program sets its value through that UISlider.
	/// </summary>
	static UISlider Slider(string name, GameObject parent, float x, float y) {
		GameObject go = Sprite(name, parent, "Slider", x, y).gameObject;
		go.AddComponent<BoxCollider>();
		return go.AddComponent<UISlider>();
	}

	static UIAtlas Atlas(string name, params string[] sprites) {
		// The atlas is made while EngineHost.BuildingPrefabs is true, like every prefab built in
		// this class, and the flag is cleared before returning. Each listed sprite gets a 100 by
		// 100 rectangle at the origin.
		EngineHost.BuildingPrefabs = true;
		UIAtlas atlas = new GameObject(name).AddComponent<UIAtlas>();
		foreach (string sprite in sprites) {
			UISpriteData data = new UISpriteData();
			data.name = sprite;
			data.SetRect(0, 0, 100, 100);
			atlas.spriteList.Add(data);
		}
		EngineHost.BuildingPrefabs = false;
		return atlas;
	}

	static GameObject Particles(string name, float seconds = 1) {
		// A particle prefab lasting the given seconds, with a Renderer, ParticleSortLayer and
		// SelfDestroyer; it defaults to one second.
		EngineHost.BuildingPrefabs = true;
		GameObject go = new GameObject(name);
		go.AddComponent<ParticleSystem>().duration = seconds;
		go.AddComponent<Renderer>();
		go.AddComponent<ParticleSortLayer>();
		go.AddComponent<SelfDestroyer>();
		EngineHost.BuildingPrefabs = false;
		return go;
	}

	/// <summary>
	/// A floating points label that rises and destroys itself when its tween ends.
	/// </summary>
	static GameObject PointsLabel(string name) {
		// The label starts with empty text, and its position tween's onFinished calls
		// PointDestroyer.Destroyer. That tween is added directly rather than through Tween, so it
		// is not switched off here.
		EngineHost.BuildingPrefabs = true;
		GameObject go = Label(name, null, "").gameObject;
		TweenPosition rise = go.AddComponent<TweenPosition>();
		rise.onFinished.Add(new EventDelegate(go.AddComponent<PointDestroyer>().Destroyer));
		EngineHost.BuildingPrefabs = false;
		return go;
	}

	/// <summary>
	/// A pickup of the puzzle: a touchable sprite that slides and fades, with its script and, for the held ones, a radial slider.
	/// </summary>
	static GameObject Pickup<T>(string name, GameObject points, bool held = false) where T : BonusPoint {
		// The pickup's tweens are a half-second slide and a two-second fade from 1 to 0. Its
		// script gets the shared points label and a burst prefab.
		EngineHost.BuildingPrefabs = true;
		GameObject go = Button(name, null);
		Tween<TweenPosition>(go);
		Fade(go, 1, 0, 2);
		T script = go.AddComponent<T>();
		script.points = points;
		script.part = Particles("PickupBurst");
		if (held)
			((BonusLife)(object)script).radialSlider = Sprite("radialSlider", go, "Radial").gameObject;
		if (script is MalusLife)
			((MalusLife)(object)script).partDesamorce = Particles("Defused");
		EngineHost.BuildingPrefabs = false;
		return go;
	}

	// ---- scene 0: the main menu, and the persistent root ----

	static void Menu() {
		// The root built only by scene 0 carries GameManager, AudioManager and the other managers;
		// their Awake keeps the first instance, and GameManager reads Save.json there.
		GameObject persistent = new GameObject("Persistent");
		PersistantData data = persistent.AddComponent<PersistantData>();
		persistent.AddComponent<GameManager>();
		data.AudioMgmt = persistent.AddComponent<AudioManager>();
		persistent.AddComponent<AssetBundleManager>();
		persistent.AddComponent<TransitionManager>();
		data.EasyWay = false;
		UISprite fader = Sprite("Fader", persistent, "Black");
		// The fader starts at alpha 0, matching its tween's start, so the screen is uncovered; the
		// 0.3-second fade to black is what GameManager.goTo(level, true) plays through
		// PersistantData.
		fader.alpha = 0;
		data.Fader = Fade(fader.gameObject, 0, 1, 0.3f);

		ElementsSpawner spawner = Obj("Elements", persistent).AddComponent<ElementsSpawner>();
		EngineHost.BuildingPrefabs = true;
		spawner.elementPrefab = new GameObject("Element");
		spawner.elementPrefab.AddComponent<BoxCollider>();
		EngineHost.BuildingPrefabs = false;
		spawner.atlasElement = Atlas("Atlas_Elements", "Path_Sable", "Coquillage", "Croix");
		// Items draw from the same atlas as elements, which holds three sprites.
		spawner.atlasItem = spawner.atlasElement;
		spawner.partsPrefabs = new List<GameObject> { Particles("Sparkles") };
		spawner.HaloPrefab = Particles("Halo");
		spawner.BlockedPrefab = Particles("Blocked");
		spawner.LitePathPart = Particles("LitePath");

		GameObject root = UIRoot();
		MainHud hud = root.AddComponent<MainHud>();
		hud.PlayButton = Button("PlayButton", root, 0, 100);
		hud.StatsButton = Button("StatsButton", root, 0, -100);
		hud.OptionButton = Button("OptionButton", root, 0, -300);
		hud.LiteBand = Sprite("LiteBand", root, "LiteBand", 600, 600).gameObject;
	}

	// ---- scene 1: the puzzle ----

	static void Puzzle() {
		GameObject root = UIRoot();
		// A single points label prefab serves all six pickups and the puzzle maker.
		GameObject points = PointsLabel("PointsLabel");

		GameObject stack = Obj("Pickups", root);
		stack.AddComponent<AssetStack>().Objects = new Object[] {
			Pickup<BonusPoint>("BonusPoints", points), Pickup<MalusPoints>("MalusPoints", points), Pickup<MalusLife>("MalusLife", points, true),
			Pickup<BonusLife>("BonusLife", points, true), Pickup<MalusTime>("MalusTime", points), Pickup<BonusTime>("BonusTime", points)
		};

		GameObject background = Obj("Background", root);
		GameObject catcher = Obj("ClickCatcher", root);
		catcher.AddComponent<BoxCollider>();

		GameObject game = Obj("Puzzle", root);
		game.AddComponent<UIWidget>();
		PuzzleMaker maker = game.AddComponent<PuzzleMaker>();
		maker.Tiles = new List<PuzzleTile>();
		maker.OutlineAtlas = Atlas("Atlas_Outline", "Bordure1");
		maker.BorderColor = Color.white;
		maker.PointsLabel = points;
		PuzzleManager puzzle = game.AddComponent<PuzzleManager>();
		puzzle.puzzleMaker = maker;
		// The three explosion curves share the one ease-in-out curve from 0 to 1.
		puzzle.ExplosionCurvePos = puzzle.ExplosionCurveScale = puzzle.ExplosionCurveRot = Ease;
		puzzle.ClickCatcher = catcher;
		puzzle.BackGround = background.AddComponent<UITexture>();
		puzzle.ParticlesSpawnBonus = Particles("SpawnBonus");
		puzzle.HelpMalusEffect = PointsLabel("HelpMalus");

		GameObject clock = Obj("Clock", root, 800, 600);
		Clock clockScript = clock.AddComponent<Clock>();
		clockScript.timeLabel = Label("Time", clock, "");
		clockScript.timerOwner = game;
		// The clock's spark prefab lasts ten seconds, and its scale tween ping-pongs.
		clockScript.particlesPrefab = Particles("ClockSparks", 10);
		Tween<TweenScale>(clock).style = UITweener.Style.PingPong;
		Fade(clock, 1, 0);
		puzzle.Clock = clockScript;

		GameObject lives = Obj("LifeTable", root, -800, 600);
		LifeTable lifeTable = lives.AddComponent<LifeTable>();
		lives.AddComponent<UITable>();
		Fade(lives, 1, 0);
		// The full and empty life sprites are prefabs. A full life fades out over 0.9 seconds, and
		// its scale tween grows from zero.
		EngineHost.BuildingPrefabs = true;
		lifeTable.lifeprefab = Sprite("Life", null, "Life").gameObject;
		Fade(lifeTable.lifeprefab, 1, 0, 0.9f);
		Tween<TweenScale>(lifeTable.lifeprefab).from = Vector3.zero;
		lifeTable.lifeEmptyPrefab = Sprite("EmptyLife", null, "EmptyLife").gameObject;
		EngineHost.BuildingPrefabs = false;
		lifeTable.partPrefab = Particles("LifeLost");
		puzzle.lifeTable = lifeTable;

		puzzle.ScoreLabel = Label("Score", root, "", 0, 650);
		Fade(puzzle.ScoreLabel.gameObject, 1, 0);
		puzzle.countDown = Label("CountDown", root, "3");
		Tween<TweenScale>(puzzle.countDown.gameObject).from = Vector3.zero;

		// The score panel is built 1200 units below the centre, and its slide tween starts from
		// that position.
		GameObject scoreBig = puzzle.scoreBig = Obj("ScoreBig", root, 0, -1200);
		TweenPosition slide = Tween<TweenPosition>(scoreBig);
		slide.from = scoreBig.transform.localPosition;
		UISprite shadow = Sprite("shadow", scoreBig, "Shadow");
		// The shadow starts transparent to match its fade from 0 to 1.
		shadow.alpha = 0;
		Fade(shadow.gameObject, 0, 1);
		Tween<TweenScale>(Sprite("PointLogo", scoreBig, "PointLogo", 0, 200).gameObject).from = Vector3.zero;
		puzzle.highScore = Label("HighScore", scoreBig, "");
		// The high score label is driven by a LabelScore with a 1.5-second duration.
		puzzle.highScore.gameObject.AddComponent<LabelScore>().duration = 1.5;
		puzzle.replayButton = Button("ReplayButton", scoreBig, -300, -300);
		puzzle.nextButton = Button("NextButton", scoreBig, 300, -300);
		// The out-of-life group, with its text and DieButton, is built hidden inside the score
		// panel.
		puzzle.OutOfLifeStuff = Obj("OutOfLife", scoreBig, 0, -150, false);
		Label("Text", puzzle.OutOfLifeStuff, "No life left");
		puzzle.DieButton = Button("DieButton", puzzle.OutOfLifeStuff, 0, -350);

		puzzle.HelpButton = Button("HelpButton", root, 900, -600);
		puzzle.HelpButton.AddComponent<UIButton>();
		puzzle.HomeButton = Button("HomeButton", root, -900, -600);
		puzzle.HomeButtonOutline = Sprite("HomeOutline", puzzle.HomeButton, "HomeOutline").gameObject;
		puzzle.ReplayFixButton = Button("ReplayFixButton", root, 0, -500, false);
		// The item sprite has no sprite name and is disabled until the puzzle gives it one.
		puzzle.ItemSprite = Sprite("Item", root, "", 600, -600);
		puzzle.ItemSprite.enabled = false;
		Tween<TweenScale>(puzzle.ItemSprite.gameObject).from = Vector3.zero;

		puzzle.LeftTutoPanel = Sprite("TutoPanel", root, "Cartouche_Echanger", -800, 0).gameObject;
		puzzle.CatLeg1 = Fade(Sprite("CatLeg1", root, "CatLeg").gameObject, 0, 1).gameObject;
		puzzle.CatLeg2 = Fade(Sprite("CatLeg2", root, "CatLeg").gameObject, 0, 1).gameObject;
		puzzle.CatLeg3 = Fade(Sprite("CatLeg3", root, "CatLeg").gameObject, 0, 1).gameObject;
		// The three cat legs start transparent to match their fades from 0 to 1.
		foreach (GameObject leg in new[] { puzzle.CatLeg1, puzzle.CatLeg2, puzzle.CatLeg3 })
			leg.GetComponent<UISprite>().alpha = 0;
	}

	// ---- scene 2: the transition ----

	static void Transition() {
		GameObject root = UIRoot();
		// The background camera sits at the top level, outside the UI root.
		GameObject cameraObject = Obj("BackgroundCamera", null);
		GameObject scene = Obj("Transition", root);
		CatTransitionManager transition = scene.AddComponent<CatTransitionManager>();
		transition.BackgroundCam = cameraObject.AddComponent<Camera>();
		transition.animator = Obj("Cat", scene).AddComponent<Animator>();
		transition.nguiParent = Obj("Back", scene);
		transition.nguiParentForward = Obj("Front", scene);
		// These three sprites are built inactive, for the transition script to find and show.
		foreach (string hidden in new[] { "Cat_Walk", "Cloud", "Stars" })
			Sprite(hidden, scene, hidden, 0, 0, false);
		EngineHost.BuildingPrefabs = true;
		transition.elementPrefab = new GameObject("TransitionElement");
		EngineHost.BuildingPrefabs = false;
	}

	// ---- scene 3: the map ----

	static readonly string[] Levels = { "01_Plage", "02_Chrono", "03_Grotte", "04_Foret", "05_Phare", "06_Volcan" };

	/// <summary>
	/// The map parts for the six levels sit in a row under MapPather, built hidden, grey and at
	/// scale zero. Their tweens grow them and turn them white.
	/// </summary>
	static void Map() {
		GameObject root = UIRoot();
		MapManager map = root.AddComponent<MapManager>();
		map.MapPather = Obj("MapPather", root);
		int i = 0;
		foreach (string level in Levels) {
			// The x position steps by 300 from -750: 01_Plage at -750, 03_Grotte at -150,
			// 06_Volcan at 750.
			GameObject part = Sprite("Map_" + level, map.MapPather, "Map_" + level, -750 + 300 * i++, 0, false).gameObject;
			part.GetComponent<UISprite>().color = Color.gray;
			Tween<TweenScale>(part).from = Vector3.zero;
			TweenColor color = Tween<TweenColor>(part);
			color.from = Color.gray;
			color.to = Color.white;
			// The button carries the level name without the "Map_" prefix and sits 100 units above
			// its part.
			Button(level, part, 0, 100);
		}
		Sprite("Coquillage-1", map.MapPather, "Coquillage", 0, -300, false);
		map.HomeButton = Button("HomeButton", root, -900, -600);
		map.LiteTips = new GameObject[2];
		for (int t = 0; t < 2; t++) {
			// Two tip buttons, each holding an empty text label: the first at y 300, the second at
			// y -100.
			map.LiteTips[t] = Button("LiteTip" + t, root, 900, 300 - 400 * t);
			Label("Text", map.LiteTips[t], "");
		}
	}

	// ---- scene 4: the statistics ----

	static void Statistics() {
		GameObject root = UIRoot();
		StatManager stats = root.AddComponent<StatManager>();
		stats.HomeButton = Button("HomeButton", root, -900, -600);
		stats.SliderCombo = Slider("BestCombo", root, 0, 400);
		stats.SliderPuzzle = Slider("PuzzlesDone", root, 0, 200);
		stats.curNBPuzz = Label("PuzzlesDoneCount", root, "", 400, 200);
		stats.SliderNinChat = Slider("BestReflex", root, 0, 0);
		stats.TotalPointsLabel = Label("TotalPoints", root, "", 0, -200);
		// Both total-points fields point at the same label.
		stats.TotalsPointsLabel = stats.TotalPointsLabel;
		stats.MaxPointLabel = Label("BestScore", root, "", 0, -400);
	}

	// ---- scene 5: the options ----

	static void Options() {
		GameObject root = UIRoot();
		OptionsManagers options = root.AddComponent<OptionsManagers>();
		options.SliderMusic = Slider("MusicSlider", root, 0, 500);
		// The sliders report changes through MusicChanged and SoundChanged on the options script.
		options.SliderMusic.onChange.Add(new EventDelegate(options.MusicChanged));
		options.SliderFXS = Slider("SoundSlider", root, 0, 350);
		options.SliderFXS.onChange.Add(new EventDelegate(options.SoundChanged));
		options.EasyButton = Button("EasyButton", root, -400, 150);
		options.NormalButton = Button("NormalButton", root, 0, 150);
		options.HardButton = Button("HardButton", root, 400, 150);
		options.CurrentDiff = Sprite("CurrentDiff", root, "Selected").gameObject;
		options.ResetSaveButton = Button("ResetSaveButton", root, -400, -100);
		options.ResetSlide = Sprite("ResetSlide", options.ResetSaveButton, "ResetFill");
		// The reset fill starts empty.
		options.ResetSlide.fillAmount = 0;
		options.DesactiveParts = Button("EffectsButton", root, 0, -100);
		options.TutoButton = Button("TutoButton", root, 400, -100);
		options.RestoreButton = Button("RestoreButton", root, 0, -300);
		options.ReturnButton = Button("ReturnButton", root, -900, -600);
	}

	// ---- scene 6: buy premium ----

	static void BuyPremium() {
		GameObject root = UIRoot();
		Label("BuyText", root, "Premium", 0, 300);
		// The handlers read PersistantData.Instance and GameManager.Instance when clicked rather
		// than when built. The back button loads scene 0 without a fade.
		Button("BuyButton", root).AddComponent<UIButton>().onClick.Add(new EventDelegate(() => PersistantData.Instance.shopManager.Purchase("premium")));
		Button("BackButton", root, -900, -600).AddComponent<UIButton>().onClick.Add(new EventDelegate(() => GameManager.Instance.goTo(0)));
		// This scene has no element layer, so the spawner's elements are cleared. FadeIn then
		// uncovers the screen through PersistantData.FadeOut.
		ElementsSpawner.Instance.cleanElements();
		GameManager.Instance.FadeIn();
	}
}
