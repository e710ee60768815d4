/*
 * Base class for timed mini-games: it shows elapsed time, limits help to three uses and scores the
 * play when it ends. Awake finds the time label. Start takes an existing Timer or adds one, and
 * wires the help and try-again buttons when they exist in the scene. Update redraws the label
 * every frame. Subclasses supply Help and may call InitializeParametersScore to replace the
 * default penalties. OnFinished pauses the timer, computes the score and runs only once.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class MiniGameManager : MonoBehaviour {
	
	protected string missionName = String.Empty;
	/// <summary>
	/// Counts down from 3 with each help used; hasUsedHelp compares against this same starting
	/// value.
	/// </summary>
	protected int remainingHelpTimes = 3;
	protected bool tryAgain = true;

	protected UILabel timeLabel = null;
	
	protected UIButton helpButton = null;
	protected UIButton TryAgainButton = null;

	private float scoreBase = 1000f;
	protected float score = 0f;

	[HideInInspector]
	public float optimalTime = 30f;
	[HideInInspector]
	public float TimeMalus = 15f;
	[HideInInspector]
	public float ErrorMalus = 0f;
	[HideInInspector]
	public float HelpMalus = 1000f;
	/// <summary>
	/// An error count at or above this value forces the final score to 0 in OnFinished.
	/// </summary>
	[HideInInspector]
	public int errorsNumberFATAL = 10;

	protected Timer Timer = null;
	protected float startingTime = 0f;
	protected bool finished = false;
	
	[HideInInspector]
	public bool activateSoundEffects = true;
	[HideInInspector]
	public bool activateMusic = true;

	protected int errorsNumber = 0;
	protected int nbHelp = 0;
	/// <summary>
	/// True for half a second after a help click, so repeated clicks inside that window are
	/// ignored.
	/// </summary>
	private bool helpDelay = false;

	public float Score { 
		get{ 
			return score; 
		} 
		set { 
			score = value;
		}
	}

	public UILabel TimeLabel { get { return timeLabel;} }
	
	public float ScoreBase{ get{ return scoreBase; } }

	protected string OptimalTime	{ get { return FormalizedTextOfTime(optimalTime, false); } }

	protected bool hasUsedHelp	{ get { return remainingHelpTimes < 3; } }

	protected virtual void Awake(){
		// The label is only assigned when an object named "timeLabel" exists; without it Update
		// does nothing.
		if (GameObject.Find("timeLabel")) {
			timeLabel = GameObject.Find("timeLabel").GetComponent<UILabel>();
		}
	}
	
	protected virtual void Start () {
		startingTime = Time.time;
		
		Dictionary<string,object> missionInfo = new Dictionary<string,object>();
		missionInfo["missionName"] = this.missionName;
		missionInfo["missionID"] = this.missionName;
		missionInfo["isTutorial"] = false;

		Timer = FindObjectOfType<Timer>();
		if (Timer == null) {
			Timer = this.gameObject.AddComponent<Timer>();
		}

		GameObject HelpButtonGameObject = GameObject.Find("HelpButton");
		if(HelpButtonGameObject)  {
			helpButton = HelpButtonGameObject.GetComponent<UIButton>();
			helpButton.normalSprite = "Help3";
			helpButton.hoverSprite = "Help3";
			helpButton.pressedSprite = "Help2";
			helpButton.onClick.Add(new EventDelegate(OnHelp));
		}
		
		GameObject TryAgainGameObject = GameObject.Find("TryAgain");
		if(TryAgainGameObject)  {
			TryAgainButton = TryAgainGameObject.GetComponent<UIButton>();
			TryAgainButton.onClick.Add(new EventDelegate(OnTryAgain));
		}
	}
	
	protected virtual void Update () {

		if (timeLabel) {

			// Recovers when no Timer reference is held at this point by finding or adding one, and
			// starts it before reading ElapsedTime.
			if (Timer == null) {
				Timer = FindObjectOfType<Timer>();
				if (Timer == null) {
					Timer = this.gameObject.AddComponent<Timer>();
				}
				Timer.StartUnity();
			}

			timeLabel.text = FormalizedTextOfTime(Timer.ElapsedTime);
		}
	}

	/// <summary>
	/// Truncates to whole seconds. For example, 125.5 gives "02:05" without milisec and "05:50"
	/// with it, because minutes are dropped in that mode.
	/// </summary>
	protected string FormalizedTextOfTime(double time, bool milisec = false){
		try {
			string text = String.Empty;
			int min = ((int)time)/60;
			int sec = ((int)time)%60;
			int mil = 0;
			if(milisec) mil = (int)((time - (int)time)*100);

			text += (!milisec? min.ToString("00")+":" : string.Empty)+sec.ToString("00")+(milisec? ":" + mil.ToString("00") : string.Empty);
		
			return text;
		} catch (Exception ex) {
			Debug.LogError("MiniGameManager/FormalizedTextOfTime : " + ex);
		}
		return string.Empty;
	}

	protected void InitializeParametersScore (float timeMalus, float errorMalus, float helpMalus, float optimalTime, int nbErrorsFATAL) { 
		TimeMalus = timeMalus;
   		ErrorMalus = errorMalus;
   		HelpMalus = helpMalus;
   		this.optimalTime = optimalTime;
		errorsNumberFATAL = nbErrorsFATAL;
	}



	protected virtual float ComputeScore () {
		// Linear penalties from a base of 1000. With 20 s elapsed, TimeMalus 15, 2 errors,
		// ErrorMalus 0, 1 help and HelpMalus 1000: 1000 - 300 - 0 - 1000 = -300, which the next
		// lines clamp to 0.
		score = scoreBase - (float)Timer.ElapsedTime * TimeMalus - errorsNumber * ErrorMalus - nbHelp * HelpMalus;

		Debug.Log(this.GetType().ToString() + "  Time = " + (float)Timer.ElapsedTime + "  errNb = " + errorsNumber + "  HelpNb = " + nbHelp + "  SCORE = " + score);

		score = score < 0 ? 0 : score;
		return score;
	}

	private void SaveScore(string ID){
	}

	private void bringFinalPopup(){
		ConfigurePopUp();
		Dictionary<string,object> missionInfo = new Dictionary<string,object>();
		missionInfo["missionName"] = this.missionName;
		missionInfo["missionID"] = this.missionName;
		missionInfo["isTutorial"] = false;
		missionInfo["userScore"] = this.score;
	}

	protected virtual void ConfigurePopUp(){
		try {
		} catch (UnityException ex) {
			Debug.LogError("MiniGameManager/bringFinalPopUp : " + ex);
		}
	}

	protected virtual void OnFinished () {
		// The finished flag stops a second call from pausing the timer or rescoring again.
		if (!finished) {
			tryAgain = false;
			Timer.Pause();
			score = ComputeScore();
			// Drops the fractional part so the score is a whole number before the fatal-error
			// check.
			score = (int)score;
			if (errorsNumber >= errorsNumberFATAL) score = 0;

			bringFinalPopup();

			finished = true;
		}
	}
	
	private void SaveScoreResult(JSONObject response){
		
	}
	
	protected virtual void OnHelp () {
		if(!helpDelay)StartCoroutine(OnHelpCoroutine());
	}

	protected virtual void OnTryAgain () {
	}

	protected abstract void Help();

	private IEnumerator OnHelpCoroutine(){
		helpDelay = true;
		// Each use decrements the remaining count and increments nbHelp, which ComputeScore
		// penalises. Going from 3 to 2 sets the normal sprite to "Help2" and the pressed sprite to
		// "Help1". The pressed index never drops below 0.
		if (remainingHelpTimes > 0) {
			Help();
			remainingHelpTimes--;
			nbHelp ++;
			if(helpButton) {
				helpButton.normalSprite = "Help"+remainingHelpTimes;
				helpButton.hoverSprite = "Help"+remainingHelpTimes;
				helpButton.pressedSprite = "Help"+(remainingHelpTimes-1 > 0 ? remainingHelpTimes-1 : 0);
			}
			// helpButton is dereferenced here without the null check used above.
			if(remainingHelpTimes == 0) helpButton.isEnabled = false;
		}
		// The delay runs even when no help remains, so the flag is always cleared.
		yield return new WaitForSeconds(0.5f);
		helpDelay = false;
	}

	/// <summary>
	/// Strips the first "InfosContainer" suffix from the runtime type name, or failing that
	/// "Container". It returns an empty string when neither occurs.
	/// </summary>
	private string getGameInfoContainerType(InfosContainer ic){
		string icType = ic.GetType().ToString();
		string icTypeSimplified = String.Empty;
		if(icType.IndexOf("InfosContainer") != -1){
			icTypeSimplified = icType.Remove(icType.IndexOf("InfosContainer"));
		}else if(icType.IndexOf("Container") != -1){
			icTypeSimplified = icType.Remove(icType.IndexOf("Container"));
		}

		return icTypeSimplified;
	}
}
