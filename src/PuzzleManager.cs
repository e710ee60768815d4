/*
 * Runs one swap-puzzle level from loading to result. Start fetches the level JSON,
 * InitializePuzzle asks for the image and optional background bundles, and EndInitializePuzzle
 * builds a shuffled grid through puzzleMaker, wires tile clicks and runs a three-second countdown
 * that unlocks the tiles. A first click selects a tile and a second click swaps the two; a tile's
 * first move may spawn a bonus or malus object, and holding Help costs points every 0.4 s. Solving
 * plays the score tweens and records score and item, while a timeout or running out of lives
 * explodes the tiles and opens a fail screen. Holding Home or Escape for 0.6 s leaves the level,
 * and tutorial mode plays a fixed four-tile layout paced by tutoState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class PuzzleManager : MiniGameManager {


	/// <summary>
	/// First tile of a pending swap, or null. ClickedTile sets it on a first click and clears it
	/// after the second click; UnSelect also clears it.
	/// </summary>
	[HideInInspector]
	public PuzzleTile selectedTile;

	
	/// <summary>
	/// Curves given to the position, scale and rotation tweens that PuzzleExplode adds to each
	/// tile.
	/// </summary>
	public AnimationCurve ExplosionCurvePos,ExplosionCurveScale,ExplosionCurveRot;

	public PuzzleMaker puzzleMaker;

	public AssetLoader assetLoader;

	/// <summary>
	/// Full-area target whose click runs UnSelect, so clicking outside the tiles drops the current
	/// selection.
	/// </summary>
	public GameObject ClickCatcher;

	public Clock Clock;

	public UITexture BackGround;

	#region HUD

	[Header("HUD")]

	public LifeTable lifeTable;

	public UILabel ScoreLabel;

	public UILabel countDown;

	public GameObject scoreBig;

	public GameObject OutOfLifeStuff;

	public UILabel highScore;

	public GameObject replayButton;

	public GameObject nextButton;

	public GameObject DieButton;

	public GameObject ParticlesSpawnBonus;

	#endregion

	#region Buttons

	[Header("Buttons stuff")]
	public GameObject HelpButton;

	/// <summary>
	/// Penalty interval timer. FixedUpdate destroys it and adds a fresh one every 0.4 s while
	/// helpState is true.
	/// </summary>
	public Timer helpTimerMalus;

	public bool helpState;

	public GameObject HelpMalusEffect;

	public GameObject HomeButton;

	public GameObject HomeButtonOutline;

	/// <summary>
	/// Non-null only while Home or Escape is held. FixedUpdate drains the button fill from it and
	/// leaves the level once it passes 0.6 s.
	/// </summary>
	private Timer HomeTimer;

	/// <summary>
	/// True while Escape is held, so FixedUpdate does not refill the Home sprite during a key hold.
	/// </summary>
	private bool keyOverRideHome;

	public GameObject ReplayFixButton;

	public UISprite ItemSprite;

	#endregion

	#region Tuto Stuff

	[Header("Tuto Stuff")]
	public GameObject LeftTutoPanel;

	public GameObject CatLeg1;

	public GameObject CatLeg2;

	public GameObject CatLeg3;


	/// <summary>
	/// Tutorial step. ClickedTile moves it 0→1, 1→2, 3→4 and 4→5. FixedUpdate swaps the panel at 3
	/// and schedules the finish at 6.
	/// </summary>
	public int tutoState;

	#endregion

	PuzzleInfosContainer pzInfo;

	/// <summary>
	/// Outline colour of the selected tile before it was highlighted. It is restored when the tile
	/// is deselected.
	/// </summary>
	Color PreviousColor;

	public Color HighLight = new Color32(0,0,255,255);

	/// <summary>
	/// Tiles that have taken part in at least one swap. Only a selected tile missing from this list
	/// can trigger spawnBonusOrMalus.
	/// </summary>
	List<PuzzleTile> alreadyMoved;
	
	int helpNumber;

	/// <summary>
	/// Seconds left on the start countdown. countDownCB lowers it once per second from 3 down to 0.
	/// </summary>
	int currentCountDown;

	/// <summary>
	/// Per-outcome weights out of 100, rebuilt on each spawnBonusOrMalus call.
	/// </summary>
	int[] bonusPonderation;

	/// <summary>
	/// Read in OnFinished: a level solved while this is false adds to the no-fail puzzle count.
	/// </summary>
	public bool madeAMistake;

	
	/// <summary>
	/// Resets the per-level fields before the base class runs its own Awake.
	/// </summary>
	protected override void Awake(){

		assetLoader = new AssetLoader();

		currentCountDown = 3;

		madeAMistake = false;

		HomeTimer = null;

		base.Awake();


	}
	
	/// <summary>
	/// Sets up the HUD and input, registers this level with GameManager and starts the level load.
	/// The load goes on asynchronously through getJsonInJar, then InitializePuzzle, then
	/// EndInitializePuzzle, so the tiles do not exist yet when Start returns.
	/// </summary>
	protected override void Start () {

		base.Start();

		GameManager.Instance.CurrentPuzzle = this;

		ElementsSpawner.Instance.cleanElements();

		AdManager.cacheAds();
	
		// Base score. Help penalties and, on timed levels, elapsed seconds are taken from it.
		this.score = 1000;

		this.ScoreLabel.text = "" +  score;


		alreadyMoved = new List<PuzzleTile>();


		assetLoader.GetContainer();

		// The level file is read through WWW, not File IO, because on Android the streaming assets
		// path points inside the packaged archive.
		string uri = Application.streamingAssetsPath + "/Levels/" + GameManager.Instance.NextJson;

		WWW www = new WWW(uri);

		StartCoroutine(getJsonInJar(www));


		// The tutorial hides score, lives and the big score panel; normal levels hide the tutorial
		// side panel instead.
		if(GameManager.Instance.IsTutorial){

			ScoreLabel.gameObject.SetActive(false);

			lifeTable.gameObject.SetActive(false);

			scoreBig.gameObject.SetActive(false);

		}else{
			LeftTutoPanel.SetActive(false);
		}



		// Created here but only started by HelpCB, so no penalty runs before Help is first
		// pressed.
		helpTimerMalus = this.gameObject.AddComponent<Timer>();


		UIEventListener.Get(replayButton).onClick = ReplayCB;

		UIEventListener.Get(nextButton).onClick = NextCB;

		// Home and Help use onPress rather than onClick so the handlers receive both the press and
		// the release.
		UIEventListener.Get(HomeButton).onPress = HomeCB;

		UIEventListener.Get(DieButton).onClick = DieCB;

		UIEventListener.Get(HelpButton).onPress = HelpCB;

		if(GameManager.Instance.IsTutorial){
			HelpButton.SetActive(false);
		}


	}

	/// <summary>
	/// A press starts one hold timer; repeated presses or Escape frames while held do not restart
	/// it. A release destroys it, and FixedUpdate then refills the button.
	/// </summary>
	void HomeCB(GameObject go, bool state){

		if(!state){
			Destroy(HomeTimer);
			HomeTimer = null;
		}else{
			if(HomeTimer == null){
				HomeTimer = this.gameObject.AddComponent<Timer>();

				HomeTimer.StartUnity();
			}
		}
	}
	

	/// <summary>
	/// Parses the level data, sets the clock limit and requests the bundles. EndInitializePuzzle
	/// runs once WaitForBundles reports every listed bundle.
	/// </summary>
	void InitializePuzzle(JSONObject json){

		pzInfo = new PuzzleInfosContainer(json);

		List<string> bundles = new List<string>();

		assetLoader.LoadAsset<Texture2D>(pzInfo.ImageID);

		Clock.MaxTime = pzInfo.TimeLimit;

		AssetBundleManager.Instance.DownloadBundle(pzInfo.ImageID, string.Empty);

		bundles.Add(pzInfo.ImageID);

		// The background bundle is optional. When it is null, EndInitializePuzzle reuses the
		// puzzle image as the background.
		if(pzInfo.Background != null){	

			AssetBundleManager.Instance.DownloadBundle(pzInfo.Background, string.Empty);

			bundles.Add(pzInfo.Background);
		}

		AssetBundleManager.Instance.WaitForBundles(bundles, EndInitializePuzzle);

	}

	void EndInitializePuzzle(){
		Texture2D texture = AssetBundleManager.Instance.GetBundle(pzInfo.ImageID, string.Empty).mainAsset as Texture2D;

		if(pzInfo.Background == null){

			BackGround.mainTexture = texture;

		}else{

			BackGround.mainTexture =  AssetBundleManager.Instance.GetBundle(pzInfo.Background, string.Empty).mainAsset as Texture2D;

		}

		GameManager.Instance.FadeIn();
		
		// PreShuffleTiles builds pairwise swaps, then the array is reshuffled until no index holds
		// its own value. For 4 tiles, [1,0,3,2] is kept and [0,2,1,3] is retried.
		int[] outsArray = PreShuffleTiles(pzInfo.NumberOfLines * pzInfo.NumberOfColumns);
		
		do
		{
			outsArray = ShuffleArray(outsArray);
			
		}while(!checkShuffValidity(outsArray));

		// The tutorial always uses the 2x2 reversal, which also leaves no tile in place.
		if(GameManager.Instance.IsTutorial){
			outsArray = new int[]{3,2,1,0};
		}
		
		puzzleMaker.Launch(texture, pzInfo.NumberOfLines, pzInfo.NumberOfColumns, outsArray, pzInfo);
		
		// Each tile becomes clickable, shows its outline and starts its own in-place check, then
		// all tiles are disabled until the countdown ends.
		foreach (var item in puzzleMaker.Tiles) {
			item.collider.enabled = true;
			
			item.gameObject.transform.FindChild("Outline").gameObject.SetActive(true);
			
			UIEventListener.Get(item.gameObject).onClick += ClickedTile;
			
			item.startCheckOK();
		}
		
		puzzleMaker.whenFinished = OnFinished;
		
		puzzleMaker.DesactiveTiles();
		
		UIEventListener.Get(ClickCatcher).onClick += UnSelect;
		
		countDown.GetComponent<TweenScale>().ResetToBeginning();
		countDown.GetComponent<TweenScale>().PlayForward();

		// The first countdown step comes one second later; countDownCB schedules the next two
		// steps itself.
		Invoke("countDownCB",1);

		if(pzInfo.TimeLimit == 0){
			AudioManager.Instance.LoadAndPlay("MSC_Puzzle01",true, true);
		}else{
			AudioManager.Instance.LoadAndPlay("MSC_PuzzleChrono01",true, true);
		}
		
		// On a round trip that is not a replay, a level with linked elements is treated as already
		// solved. Otherwise elements spawn normally and isAReplay is cleared, so the flag lasts
		// for one load only.
		if(GameManager.Instance.roundTrip && !GameManager.Instance.isAReplay && pzInfo.LinkedElements != null){
			LevelAlreadyDone();
			Debug.Log("Addding elements");
			ElementsSpawner.Instance.spawnElements(pzInfo.LinkedElements, true);
		}else{
			ElementsSpawner.Instance.spawnElements(pzInfo.LinkedElements, false);
			GameManager.Instance.isAReplay = false;
		}


		// A level opened with no life left goes straight to the fail path, except in the tutorial.
		if(GameManager.Instance.RemainingLife <= 0 && !GameManager.Instance.IsTutorial){
			EndGame();
		}
		
	}
	
	/// <summary>
	/// Returns false as soon as any index holds its own value. [2,0,1] passes, [0,2,1] fails at
	/// index 0, and an empty array passes.
	/// </summary>
	bool checkShuffValidity(int[] shuff)
	{
		for(int i = 0; i<shuff.Length; i ++)
		{
			if(shuff[i] == i) return false;
		}
		
		return true;
	}


	/// <summary>
	/// Each call lowers the count and reschedules itself, so the label reads 2, then 1 with a
	/// colour change per step. When the count reaches 0, the level timer starts and the tiles
	/// unlock, so the countdown seconds are not timed.
	/// </summary>
	void countDownCB(){

		currentCountDown--;

		if(currentCountDown == 0){

			if(GameManager.Instance.IsTutorial){

				CatLeg1.GetComponent<TweenAlpha>().PlayForward();

			}


			Timer.StartUnity();

			puzzleMaker.ActiveTiles();

			AudioManager.Instance.Play("FXS_TimeoutGong");

			countDown.gameObject.SetActive(false);

		}else{

			countDown.text = "" + currentCountDown;

			Invoke("countDownCB", 1);

			countDown.GetComponent<TweenScale>().ResetToBeginning();
			countDown.GetComponent<TweenScale>().PlayForward();

			if(currentCountDown == 2){

				countDown.color = new Color32(255,118,0,255);

			}else if (currentCountDown == 1){

				countDown.color = new Color32(208,0,0,255);

			}
		}

	}

	/// <summary>
	/// Stops the countdown and hides the clock, score and grid, leaving a replay button as the only
	/// action besides the spawned end elements.
	/// </summary>
	void LevelAlreadyDone(){

		CancelInvoke("countDownCB");

		this.Clock.gameObject.SetActive(false);
		ScoreLabel.gameObject.SetActive(false);
		countDown.gameObject.SetActive(false);

		ReplayFixButton.SetActive(true);

		UIEventListener.Get(ReplayFixButton).onClick += ReplayCB;

		transform.FindChild("MainGrid").gameObject.SetActive(false);

		ElementsSpawner.Instance.spawnItEnd();

	}


	/// <summary>
	/// Waits for the download. On an error it only logs, so the level never builds; on success the
	/// text is parsed and handed to InitializePuzzle.
	/// </summary>
	IEnumerator getJsonInJar(WWW www)
	{
		yield return www;
		
		if (www == null || www.error != null)
		{
			Debug.LogError("WWW failed to get jarred json: " + www.error);
		}
		else
		{
			JSONObject levelJson = new JSONObject(www.text);
			
			// File loaded successfully.
			
			InitializePuzzle(levelJson);
			
		}
		
	}

	/// <summary>
	/// True only when every tile reports isOK. An empty tile list also gives true.
	/// </summary>
	public bool Finished{
		get{
			bool res = true;
			foreach (var item in puzzleMaker.Tiles) {
				res = res && item.isOK;
			}
			return res;
		}
	}

	// For key override
	void Update(){
		if (Input.GetKey(KeyCode.Escape)){
			HomeCB(null, true);
			keyOverRideHome = true;
		}

		if (Input.GetKeyUp(KeyCode.Escape)){
			HomeCB(null, false);
			keyOverRideHome = false;
		}
	}
	
	#region CALLBACKS
	void FixedUpdate () {

		// The fill drains linearly over 0.6 s; at 0.3 s elapsed it reads 0.5. Past 0.6 s, the
		// image bundle is queued for unloading and the scene changes.
		if(HomeTimer != null){

			HomeButton.GetComponent<UISprite>().fillAmount = 1-(float)HomeTimer.ElapsedTime/0.6f;

			if(HomeTimer.ElapsedTime > 0.6f){

				GameManager.Instance.BundleToUnload.Add(pzInfo.ImageID.ToLower());

				if(GameManager.Instance.IsTutorial){
					GameManager.Instance.goTo((int)GameManager.Instances.Intro, true);
				}else{
					GameManager.Instance.goTo((int)GameManager.Instances.Main,true);
				}
				// Left once: the level change is asked for no more than one step.
				HomeTimer = null;
			}

		}else if(HomeButton.GetComponent<UISprite>().fillAmount < 1 && !keyOverRideHome){
			HomeButton.GetComponent<UISprite>().fillAmount += 0.05f;
		}

		// While Help is held, a penalty is charged every 0.4 s, and the timer is replaced to
		// restart the interval. The penalty is 25 in easy, 50 in normal and 100 in expert.
		if(helpState && helpTimerMalus.ElapsedTime > 0.4f){
			Destroy(helpTimerMalus);
			helpTimerMalus = this.gameObject.AddComponent<Timer>();

			helpTimerMalus.StartUnity();

			int amount = 25;

			if(GameManager.Instance.difficulty == GameMode.NORMAL){
				amount = 50;
			}else if(GameManager.Instance.difficulty == GameMode.EXPERT){
				amount = 100;
			}

			score -= amount;
			GameObject go = NGUITools.AddChild(this.gameObject, HelpMalusEffect);
			go.GetComponent<UILabel>().text = "- " + amount;
			go.transform.position = HelpButton.transform.position;
			go.GetComponent<TweenPosition>().SetStartToCurrentValue();
			go.GetComponent<TweenPosition>().to = new Vector3(go.GetComponent<TweenPosition>().from.x,go.GetComponent<TweenPosition>().from.y + 500);
			go.GetComponent<TweenPosition>().ResetToBeginning();
		}

		

		// Timed levels show the score minus whole elapsed seconds: 1000 after 37.8 s reads 963.
		// Untimed levels show the raw score.
		if(pzInfo != null){
			if(pzInfo.TimeLimit != 0){
				ScoreLabel.text = "" + (score-(int)Timer.ElapsedTime);
			}else{
				ScoreLabel.text = "" + score;
			}

		}

		if(GameManager.Instance.IsTutorial){
			
			if(tutoState == 3){
				CatLeg1.GetComponent<TweenAlpha>().PlayReverse();
			}

			if(tutoState == 3){
				
				LeftTutoPanel.GetComponent<UISprite>().spriteName = "Cartouche_Deplacement";
				LeftTutoPanel.GetComponent<UISprite>().MakePixelPerfect();

			}
		}	

		if(GameManager.Instance.IsTutorial){
			
			// IsInvoking keeps FixedUpdate from queuing a new finish every step while tutoState
			// stays at 6.
			if(tutoState == 6 && !IsInvoking("OnFinished")){
				Invoke("OnFinished", 2);

				CatLeg3.GetComponent<TweenAlpha>().PlayReverse();
			}
		}		
	}


	// Update the score when finished
	override protected void OnFinished(){
		if(!finished){

			if(GameManager.Instance.IsTutorial && tutoState != 6){
				return;
			}

			finished = true;

			AudioManager.Instance.Stop("MSC_PuzzleChrono01");
			AudioManager.Instance.Stop("FXS_Clock_Ticking");
			AudioManager.Instance.Stop("MSC_Puzzle01");

			transform.FindChild("MainGrid").gameObject.SetActive(false);

			tryAgain = false;

			Timer.Pause();

			AudioManager.Instance.Play("FXS_LevelScore");

			if(!GameManager.Instance.IsTutorial){
				// Records Score together with the time that ignores bonuses; the tutorial records
				// nothing.
				GameManager.Instance.addScore(pzInfo.Title, (int)Score, (float)Timer.ElapsedTimeWithoutBonus);
			}

			highScore.text = "";

			if(GameManager.Instance.IsTutorial && tutoState == 6){
				GameManager.Instance.goTo((int)GameManager.Instances.Main, true);
				
				PlayerPrefs.SetInt("TutoDone", 1);

				return;
			}

			// An item is granted only if it is not owned yet. The sprite name drops everything
			// from the last dash, so "abc-2" shows sprite "abc".
			if(pzInfo.Item != null && !GameManager.Instance.Items.ContainsKey(pzInfo.Item)){

				if(pzInfo.Item.Contains("-")){
					ItemSprite.spriteName = pzInfo.Item.Substring(0, pzInfo.Item.LastIndexOf('-'));
				}else{
					ItemSprite.spriteName = pzInfo.Item;
				}



				ItemSprite.enabled = true;
				
				ItemSprite.GetComponent<TweenScale>().PlayForward();
				
				GameManager.Instance.AddItem(pzInfo.Item);
				
			}


			highScore.GetComponent<LabelScore>().scoreToGo = (int)(Score);
			
			highScore.GetComponent<LabelScore>().StartAnim();
			
			scoreBig.GetComponent<TweenPosition>().PlayForward();
			scoreBig.transform.FindChild("shadow").GetComponent<TweenAlpha>().PlayForward();
			scoreBig.transform.FindChild("PointLogo").GetComponent<TweenScale>().PlayForward();

			ScoreLabel.GetComponent<TweenAlpha>().PlayForward();

			lifeTable.GetComponent<TweenAlpha>().PlayForward();
			
			if(Clock.gameObject.activeInHierarchy){
				Clock.GetComponent<TweenAlpha>().PlayForward();
			}

			if(!madeAMistake){
				GameManager.Instance.NumberOfpuzzleWithoutFail ++;
			}


			GameManager.Instance.NbPuzzle ++;
		}
	}

	public void BigScoreSlideEnd(){

	}

	#endregion

	#region PUZZLEEXPLODE
	
	/// <summary>
	/// Range(0,2) above 1 gives -1, otherwise 1, so each sign comes up about half the time.
	/// </summary>
	int getRandSign(){
		float rand = Random.Range(0f, 2f);
		if (rand > 1.0f) rand = -1.0f; else rand = 1f;
		return (int)rand;
	}
	
	/// <summary>
	/// Columns in the right half give 1, others -1. With 4 columns, position 5 (column 1) gives -1
	/// and position 6 (column 2) gives 1.
	/// </summary>
	int getOrientedX(int pos){
		if(pos%pzInfo.NumberOfColumns >= (pzInfo.NumberOfColumns/2))return 1; else return -1;
	}
	
	/// <summary>
	/// Indices in the first half of the grid give 1, the rest -1. On a 4x4 grid, positions 0–7 give
	/// 1 and 8–15 give -1.
	/// </summary>
	int getOrientedY(int pos){
		if(pos >= pzInfo.NumberOfColumns*pzInfo.NumberOfLines/2){
			return -1;
		}else{
			return 1;
		}
	}
	
	/// <summary>
	/// Picks a target between 0 and ±1024 on x and ±768 on y on the tile's own side, minus the grid
	/// offset, so the result is in the grid's local space.
	/// </summary>
	Vector3 getRandDir(int tilePos){
		Vector3 vt = new Vector3();
		float d = getOrientedX(tilePos);
		vt.x = 1024*d - Random.Range(0f,1024f)*d - transform.FindChild("MainGrid").transform.localPosition.x;
		
		d = getOrientedY(tilePos);
		vt.y = 768*d - Random.Range(0f,768f)*d - transform.FindChild("MainGrid").transform.localPosition.y;
		
		return vt;
	}
	
	float centerRange(Vector3 position, Vector2 tileSize){

		return 0;
	}
	
	/// <summary>
	/// Fades the background to black over 0.8 s and sends every grid child flying with its own
	/// position, scale, rotation and fade tweens.
	/// </summary>
	void PuzzleExplode()
	{
		AudioManager.Instance.Stop("MSC_PuzzleChrono01");
		AudioManager.Instance.Stop("MSC_Puzzle01");

		AudioManager.Instance.Play("FXS_BombExplosion");
		
		Transform puzzle = transform.FindChild("MainGrid");
		
		TweenColor tx = BackGround.gameObject.AddComponent<TweenColor>();
		
		tx.from = BackGround.color;
		tx.to = Color.black;
		tx.duration = 0.8f;

		if(puzzle != null)
		{

			// Time scale is forced to 1 so the tweens play at normal speed.
			Time.timeScale = 1;
			
			float durationMultiplier = .5f;
			float delayMultiplier = .5f;
			
			foreach (Transform child in puzzle)
			{

				// RangeCoef sets the tween delays and shrinks the rotation by (1 - RangeCoef);
				// centerRange gives 0, so tweens start at once with full rotation.
				float RangeCoef =centerRange(child.localPosition, child.GetComponent<UISprite>().localSize);
				
				TweenPosition tp =  child.gameObject.AddComponent<TweenPosition>();
				
				int pos = child.gameObject.GetComponent<PuzzleTile>().currentPosition;
				tp.from = child.localPosition;
				tp.to = getRandDir(pos);
				// With the 0.5 multiplier, movement lasts 2–2.5 s, scaling 1–1.5 s, rotation 1.5 s
				// and the fade 1–1.5 s.
				tp.duration =Random.Range(4f*durationMultiplier,5f*durationMultiplier);
				tp.delay = RangeCoef*delayMultiplier;
				tp.animationCurve = ExplosionCurvePos;
				
				TweenScale ts = child.gameObject.AddComponent<TweenScale>();
				ts.from = new Vector3(1,1,1);
				float sc = Random.Range(1.8f,2.2f);
				ts.to = new Vector3(sc,sc,1);
				ts.duration = Random.Range(2f*durationMultiplier,3f*durationMultiplier);
				ts.delay = RangeCoef*delayMultiplier;
				ts.animationCurve = ExplosionCurveScale;
				
				TweenRotation tr = child.gameObject.AddComponent<TweenRotation>();
				tr.from = new Vector3(0,0,0);
				tr.to = new Vector3(45f*-getOrientedY(pos)*(1-RangeCoef),45f*getOrientedX(pos)*(1-RangeCoef),10f*getRandSign()*(1-RangeCoef));
				tr.duration = Random.Range(3f*durationMultiplier,3f*durationMultiplier);
				tr.delay =RangeCoef*delayMultiplier;
				tr.animationCurve = ExplosionCurveRot;
				
				TweenAlpha ta = child.gameObject.AddComponent<TweenAlpha>();
				ta.from = 1;
				ta.to = 0;
				ta.duration = Random.Range(2f*durationMultiplier,3f*durationMultiplier);
				
			}
		}
	}
	
	/// <summary>
	/// A puzzle already solved when time runs out counts as a win. Otherwise the tiles explode, one
	/// life is lost and the fail screen opens.
	/// </summary>
	public void TimeOut()
	{
		puzzleMaker.DesactiveTiles();
		
		if(puzzleMaker.IsPuzzleFinished){
			OnFinished();
			return;
		}
		
		PuzzleExplode();

		AudioManager.Instance.Stop("MSC_PuzzleChrono01");

		GameManager.Instance.RemainingLife--;

		activateFailScreen();
	}

	/// <summary>
	/// Unlike TimeOut, this takes no life. It only explodes the puzzle and opens the fail screen
	/// when the puzzle is not already solved.
	/// </summary>
	public void EndGame(){

		puzzleMaker.DesactiveTiles();

		// A level opened with no life left ends before its countdown does.
		CancelInvoke("countDownCB");
		countDown.gameObject.SetActive(false);

		if(puzzleMaker.IsPuzzleFinished){
			return;
		}


		PuzzleExplode();
		AudioManager.Instance.Play("FXS_CatDeath02");

		AudioManager.Instance.Stop("MSC_PuzzleChrono01");
		AudioManager.Instance.Stop("FXS_Clock_Ticking");

		activateFailScreen();
	}

	/// <summary>
	/// Pauses the timer and recentres the replay button. With no lives left, replay moves aside and
	/// is disabled and greyed below 5000 points, the price ReplayCB charges for a life. The score
	/// slides in 1.4 s later so the explosion plays first.
	/// </summary>
	public void activateFailScreen(){

		Timer.Pause();

		replayButton.transform.localPosition = Vector3.zero;

		highScore.text = "";
		

		highScore.color = Color.red;
		
		nextButton.gameObject.SetActive(false);

		scoreBig.transform.FindChild("PointLogo").gameObject.SetActive(false);
		
		if(GameManager.Instance.RemainingLife <= 0){


			OutOfLifeStuff.SetActive(true);
			
			replayButton.transform.localPosition = new Vector3(491,-344);

			if(GameManager.Instance.TotalPoints < 5000){
				
				UIEventListener.Get(replayButton).onClick -= ReplayCB;
				
				replayButton.GetComponent<UISprite>().color = Color.gray;
				
			}
			
		}
		
		Invoke("LaunchScore", 1.4f);
	}

	void LaunchScore(){
		scoreBig.GetComponent<TweenPosition>().PlayForward();
		scoreBig.transform.FindChild("shadow").GetComponent<TweenAlpha>().PlayForward();
		
		AudioManager.Instance.Play("FXS_LevelScoreAlt");
	}

	public void OutOfLife(){
		puzzleMaker.DesactiveTiles();

		Timer.Pause();
	}

	/// <summary>
	/// With no lives left, it buys one life for 5000 points. isAReplay makes the reloaded level
	/// skip the already-done branch in EndInitializePuzzle.
	/// </summary>
	void ReplayCB(GameObject go){

		if(GameManager.Instance.RemainingLife <= 0){

			GameManager.Instance.TotalPoints -= 5000;

			GameManager.Instance.RemainingLife++;
		}

		GameManager.Instance.isAReplay = true;
		
		GameManager.Instance.CurrentPuzzle = null;
		
		
		GameManager.Instance.goTo((int)GameManager.Instances.Puzzle, true);
	
	}
	
	/// <summary>
	/// Deletes the saved progress file and resets GameManager before returning to the intro.
	/// </summary>
	void DieCB(GameObject go){
		
		File.Delete(Application.persistentDataPath + "/Save.json");
		
		GameManager.Instance.ResetManager();
		
		GameManager.Instance.goTo((int)GameManager.Instances.Intro, true);
		

	}


	/// <summary>
	/// Help needs a press while the score is above 100, so at exactly 100 the press counts as a
	/// release. A press plays the grid alpha tween forward and starts penalties; a release reverses
	/// it and stops them.
	/// </summary>
	void HelpCB(GameObject go, bool state){

		if(state && score > 100){

			transform.FindChild("MainGrid").gameObject.GetComponent<TweenAlpha>().PlayForward();

			helpState = true;

			helpTimerMalus.StartUnity();

		}else{

			transform.FindChild("MainGrid").gameObject.GetComponent<TweenAlpha>().PlayReverse();

			helpState = false;
		}
	}

	/// <summary>
	/// Both handlers are removed first so a second click cannot trigger another transition. A
	/// non-empty Next without "Elements" loads that level, through its transition if one is set:
	/// Next "L2" with no transition sets NextJson to "L2.json". Otherwise linked elements show an
	/// ad and end spawn, then a transition alone, then the main scene.
	/// </summary>
	void NextCB(GameObject go){

		UIEventListener.Get(replayButton).onClick -= ReplayCB;
		UIEventListener.Get(nextButton).onClick -= NextCB;


		GameManager.Instance.BundleToUnload.Add(pzInfo.ImageID.ToLower());

		if(pzInfo.Next != string.Empty && !pzInfo.Next.Contains("Elements")){

			GameManager.Instance.CurrentPuzzle = null;

			GameManager.Instance.NextJson = pzInfo.Next + ".json";

			if(pzInfo.NextTransition != string.Empty){
				GameManager.Instance.NextTransitionJSON = pzInfo.NextTransition + ".json";
				GameManager.Instance.goTo(GameManager.getSceneID(pzInfo.NextTransition), true);
			}else{
				GameManager.Instance.goTo(GameManager.getSceneID(pzInfo.Next), true);
			}

		}else if(pzInfo.LinkedElements != string.Empty && pzInfo.LinkedElements != null){

			AdManager.showAd();

			ElementsSpawner.Instance.spawnItEnd();

			scoreBig.GetComponent<TweenPosition>().PlayReverse();
			scoreBig.transform.FindChild("shadow").GetComponent<TweenAlpha>().PlayReverse();

		}else if(pzInfo.NextTransition != string.Empty){
			GameManager.Instance.NextTransitionJSON = pzInfo.NextTransition + ".json";
			GameManager.Instance.NextJson = string.Empty;
			GameManager.Instance.goTo(GameManager.getSceneID(pzInfo.NextTransition), true);
		}else{

			GameManager.Instance.goTo((int)GameManager.Instances.Main, true);

		}




	}
	
	#endregion

	#region MINIGAMEMANAGER
	/// <summary>
	/// Animated variant of the pairing: it takes tiles from the front of the list, swaps each with
	/// a random remaining tile and waits a third of the switch duration between swaps.
	/// </summary>
	IEnumerator ShuffleTiles(float switchDuration=1.0f)
	{
		List<int> unmovedSprites = new List<int>();
		for(int i = 0 ; i < puzzleMaker.NumberOfTiles; i++)
		{
			unmovedSprites.Add(i);
		}
		
		yield return new WaitForSeconds(0);
		
		while(unmovedSprites.Count > 0)
		{
			
			
			int toBeSwitched = unmovedSprites[0];
			unmovedSprites.RemoveAt(0);
			
			if(unmovedSprites.Count > 0)
			{
				int randomIndex = 0;
				
				Dictionary<int, string> tbs = transform.FindChild(""+toBeSwitched).gameObject.GetComponent<PuzzleTile>().otherValidePositon;
				
				do
				{
					randomIndex = (int)UnityEngine.Random.Range(0f, unmovedSprites.Count);
					
				}while(tbs.ContainsKey(randomIndex));
				
				puzzleMaker.SwitchSprites(toBeSwitched,unmovedSprites[randomIndex], switchDuration); 
				unmovedSprites.RemoveAt(randomIndex);
			}
			yield return new WaitForSeconds(switchDuration/3.0f);
			
		}
		
	}
	
	/// <summary>
	/// In-place Fisher–Yates shuffle that returns the same array it was given.
	/// </summary>
	int[] ShuffleArray(int[] array)
	{
		System.Random rng = new System.Random();
		for(int i = array.Length; i > 0; i --)
		{
			int j = rng.Next(i);
			int k = array[j];
			array[j] = array[i-1];
			array[i-1] = k;
		}
		
		return array;
	}
	
	/// <summary>
	/// Pairs the first remaining tile with a random remaining one so each maps to the other. With 4
	/// tiles, pairs 0↔2 and 1↔3 give [2,3,0,1]. An odd count leaves the last tile mapped to itself:
	/// [1,0,2].
	/// </summary>
	int[] PreShuffleTiles(int numberOfTiles){
		
		int[] result = new int[numberOfTiles];

		List<int> unmovedSprites = new List<int>();

		for(int i = 0 ; i < numberOfTiles; i++)
		{
			unmovedSprites.Add(i);
		}

		while(unmovedSprites.Count > 0)
		{
			
			int toBeSwitched = unmovedSprites[0];

			//Retire l'élément pour ne pas le proposer pour un échange
			unmovedSprites.RemoveAt(0);
			
			if(unmovedSprites.Count > 0)
			{
				int randomIndex = 0;

				for(int i=0 ; i<3; i++){
					randomIndex = (int) ( UnityEngine.Random.value * unmovedSprites.Count );
				}

				result[toBeSwitched] = unmovedSprites[randomIndex];

				result[unmovedSprites[randomIndex]] = toBeSwitched;

				//Empêche la répétition de la tuile pendant l'échange
				unmovedSprites.RemoveAt(randomIndex);
			}else
			{
				result[toBeSwitched] = toBeSwitched;
			}


		}

		return result;
	}
	#endregion
	
	#region CELLSLOGIC
	/// <summary>
	/// Ignored in the tutorial. Otherwise it restores the selected outline's colour and blink
	/// tween.
	/// </summary>
	public void UnSelect(GameObject go){

		if(selectedTile && !GameManager.Instance.IsTutorial){
			selectedTile.transform.FindChild("Outline").GetComponent<TweenAlpha>().enabled = true;

			selectedTile.transform.FindChild("Outline").GetComponent<UISprite>().color = PreviousColor;

			selectedTile = null;
		}
	}
	
	/// <summary>
	/// Tutorial states first filter which tile names may be clicked. A first click highlights a
	/// tile; a second click on a different tile swaps the two in 0.3 s, while clicking the same
	/// tile again just deselects it. The timer pauses once every tile is in place.
	/// </summary>
	void ClickedTile(GameObject go){

		PuzzleTile pt = go.GetComponent<PuzzleTile>();

		UISprite outline = go.transform.FindChild("Outline").GetComponent<UISprite>();

		TweenAlpha ta = go.transform.FindChild("Outline").GetComponent<TweenAlpha>();

		if(GameManager.Instance.IsTutorial && tutoState == 2){
			return;
		}

		if(GameManager.Instance.IsTutorial && tutoState == 4 && go.name != "3"){
			return;
		}

		if(GameManager.Instance.IsTutorial && tutoState == 3 && go.name != "0"){
			return;
		}

		// State 3 is only reached in the tutorial, and there only tile "0" gets past the filter
		// above.
		if(tutoState == 3){
			tutoState = 4;
		}

		if(GameManager.Instance.IsTutorial && tutoState == 0 && go.name == "2"){
			tutoState = 1;

			CatLeg1.GetComponent<TweenAlpha>().PlayReverse();
			CatLeg2.GetComponent<TweenAlpha>().PlayForward();

		}else if(GameManager.Instance.IsTutorial && tutoState == 0){
			return;
		}

		if(selectedTile && pt ){

			if(selectedTile != pt){

				if(GameManager.Instance.IsTutorial && tutoState == 1 && go.name == "1"){
					tutoState = 2;

					CatLeg2.GetComponent<TweenAlpha>().PlayReverse();
					CatLeg1.GetComponent<TweenAlpha>().PlayForward();

					LeftTutoPanel.GetComponent<UISprite>().spriteName = "Cartouche_Cliquer";
					LeftTutoPanel.GetComponent<UISprite>().MakePixelPerfect();

					GameObject entity = NGUITools.AddChild(this.gameObject, assetLoader.LoadAsset<GameObject>("BonusPoints"));

					entity.transform.position = selectedTile.transform.position;

				}else if(GameManager.Instance.IsTutorial && tutoState == 4){
					tutoState = 5;
					
					GameObject entity = NGUITools.AddChild(this.gameObject, assetLoader.LoadAsset<GameObject>("MalusLife"));
					entity.transform.position = selectedTile.transform.position;

					LeftTutoPanel.GetComponent<UISprite>().spriteName = "Cartouche_Rester_Appuyer";
					LeftTutoPanel.GetComponent<UISprite>().MakePixelPerfect();

					CatLeg3.GetComponent<TweenAlpha>().PlayForward();
					
				}else if(GameManager.Instance.IsTutorial && tutoState == 1){
					return;
				}

				puzzleMaker.SwitchSprites(pt.normalPosition, selectedTile.normalPosition, .3f);
				
				// A bonus roll happens only when the first-selected tile has never moved before,
				// and never in the tutorial.
				if(!alreadyMoved.Contains(selectedTile) && !GameManager.Instance.IsTutorial){

					spawnBonusOrMalus();

				}
				
				if(!alreadyMoved.Contains(selectedTile))alreadyMoved.Add(selectedTile);
				if(!alreadyMoved.Contains(pt))alreadyMoved.Add(pt);
			}
			
			selectedTile.transform.FindChild("Outline").GetComponent<TweenAlpha>().enabled = true;
			selectedTile.transform.FindChild("Outline").GetComponent<UISprite>().color = PreviousColor;
			
			selectedTile = null;

			if(Finished)
			{
				Timer.Pause();
				
			}
			
		}else{

			PreviousColor = outline.color;

			outline.color = HighLight;
			outline.alpha = .8f;
			
			ta.enabled = false;
			
			selectedTile = go.GetComponent<PuzzleTile>();
		}
	}

	/// <summary>
	/// Weights map to outcomes 0–5: BonusPoints, MalusPoints, MalusLife, BonusLife, MalusTime and
	/// BonusTime. The level's own weights replace the defaults. Timed defaults total 41, so about
	/// 59 of 100 rolls spawn nothing; untimed defaults total 32.
	/// </summary>
	void spawnBonusOrMalus(){

		if(pzInfo.TimeLimit != 0)
		{
			bonusPonderation = new int[]{6,8,10,3,6,8};

		}else{

			bonusPonderation = new int[]{8,11,10,3,0,0};
		}

		if(pzInfo.BonusPonderation != null){
			bonusPonderation = pzInfo.BonusPonderation;
		}

		GameObject go = null; 

		int rand = (int)Random.Range(0f,100f);

		int i;

		int val = 100;

		// The roll is walked down the weights. A timed roll of 15 passes 6 (leaving 9), passes 8
		// (leaving 1) and lands under 10, so outcome 2, MalusLife.
		for( i=0 ; i<bonusPonderation.Length; i++ ){

			if(rand < bonusPonderation[i]){
				val = i;
				break;
			}

			rand -= bonusPonderation[i];
		}

		switch (val){

			case 0:go = NGUITools.AddChild(this.gameObject, assetLoader.LoadAsset<GameObject>("BonusPoints"));
				break;

			case 1:go = NGUITools.AddChild(this.gameObject, assetLoader.LoadAsset<GameObject>("MalusPoints"));
				break;

			case 2:go = NGUITools.AddChild(this.gameObject, assetLoader.LoadAsset<GameObject>("MalusLife"));
				break;

			case 3:	go = NGUITools.AddChild(this.gameObject, assetLoader.LoadAsset<GameObject>("BonusLife"));
				break;

			case 4: go = NGUITools.AddChild(this.gameObject, assetLoader.LoadAsset<GameObject>("MalusTime"));
				break;

			case 5: go = NGUITools.AddChild(this.gameObject, assetLoader.LoadAsset<GameObject>("BonusTime"));
				break;

			default:
				return;
		}

		// The particle burst plays only while the advFX preference is 1, which is its default.
		if(PlayerPrefs.GetInt("advFX",1)==1){
			GameObject FX = Instantiate(ParticlesSpawnBonus) as GameObject;
			FX.transform.position = selectedTile.transform.position;
		}


		
		go.transform.position = selectedTile.transform.position;

	}
	#endregion
	
	/// <summary>
	/// Gathers tiles not yet in place and, while under helpNumber with at least two left, moves a
	/// random one to its correct position. If the tile now at its old position reports isOK too, it
	/// is removed and counted, so one swap can count twice.
	/// </summary>
	protected override void Help(){

		int num = 0;

		List<PuzzleTile> pt = new List<PuzzleTile>(puzzleMaker.Tiles);

		foreach (var item in puzzleMaker.Tiles) {
			if(item.isOK)
				pt.Remove(item);
		}
		
		while(num < helpNumber && pt.Count > 1){
			int rand  = (int)( UnityEngine.Random.value * pt.Count );
			PuzzleTile toSwitch = pt[rand];

			puzzleMaker.SwitchSprites(toSwitch.normalPosition,toSwitch.currentPosition,.5f);
			pt.Remove(toSwitch);
			num ++;

			if(puzzleMaker.Tiles[toSwitch.currentPosition].isOK){
				pt.Remove(puzzleMaker.Tiles[toSwitch.currentPosition]);
				num ++;
			}
		}
	}
	
}
