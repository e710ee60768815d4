/*
 * Shows a puzzle countdown on a label, read each frame from a Timer on timerOwner: the remaining
 * time is MaxTime minus that timer's ElapsedTime. Setting MaxTime above zero shows the clock and
 * turns counting on, while zero or less hides it. In the last ten seconds the label shifts from
 * white to red, and a scale tween, a looping tick sound and optional particles start once. If the
 * remaining time goes back above ten, all of these are undone. At zero the component removes
 * itself and calls TimeOut on the owner's PuzzleManager.
 */
using UnityEngine;

public class Clock : MonoBehaviour {

	public UILabel timeLabel;	
	public GameObject timerOwner;
	
	
	public GameObject particlesPrefab;
	private GameObject particlesInstance;
	
	public bool IsCountDown;
	
	private double maxTime;
	
	/// <summary>
	/// True once the last-ten-seconds effects have started, so they start only once and can be
	/// undone when time goes back up.
	/// </summary>
	private bool outOfTimeStarted;
	
	// Use this for initialization
	void Awake () 
	{
		MaxTime = 0	;
		IsCountDown = false;
		outOfTimeStarted = false;
	}
	
	public double MaxTime 
	{
		get 
		{
			return maxTime;
		}
		set
		{
			this.maxTime = value;
			
			// The setter also turns the whole GameObject on or off, so the value of 0 set in Awake
			// keeps the clock hidden until a positive limit arrives.
			if (MaxTime > 0)
			{
				gameObject.SetActive(true);
				IsCountDown = true;
			}
			else
			{
				gameObject.SetActive(false);
				IsCountDown = false;
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (timerOwner.GetComponent<Timer>() && IsCountDown && gameObject.activeInHierarchy)
		{	
			float time = 0;
			
			if (IsCountDown)
			{
				// For example, a limit of 30 with 22.4 s elapsed gives 7.6.
				time = (float) (maxTime- timerOwner.GetComponent<Timer>().ElapsedTime);
			}
			else
			{
				time = (float) timerOwner.GetComponent<Timer>().ElapsedTime;	
			}
			
			if (time <= 10 && IsCountDown)
			{
				// redness is 1 at ten seconds and 0 at zero, so at 7.5 s the colour is 0.75 white
				// plus 0.25 red.
				float redness = time/10.0f;
				if (!outOfTimeStarted)
				{
			  		GetComponent<TweenScale>().PlayForward();		
					AudioManager.Instance.Play("FXS_Clock_Ticking", true, false);
					
					// The "advFX" preference, 1 by default, switches the extra particle effects
					// on.
					if(PlayerPrefs.GetInt("advFX", 1) == 1)
					{
						particlesInstance = Instantiate(particlesPrefab) as GameObject;					
						particlesInstance.transform.position = timeLabel.transform.position;
						particlesInstance.transform.parent = gameObject.transform;
					}
				}
				
				timeLabel.color= Color.white*redness + Color.red*(1-redness);
				
				outOfTimeStarted = true;
			}
			else if (IsCountDown && outOfTimeStarted)
			{
				GetComponent<TweenScale>().enabled = false;
				timeLabel.color = Color.white;
				Destroy (particlesInstance);
				particlesInstance = null;
				AudioManager.Instance.Stop("FXS_Clock_Ticking");
				outOfTimeStarted = false;
			}
			
			// Only this component is destroyed and the GameObject stays; OnDestroy then stops the
			// ticking.
			if (time <= 0 && IsCountDown)
			{
				Destroy (this);
				timerOwner.GetComponent<PuzzleManager>().TimeOut();
			}
			
			string tmpTxt;
			
			// A negative time is shown as "0.0" rather than a negative number.
			if (time >= 0)
			{
				tmpTxt = time.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				tmpTxt = "0.0";
			}
			
			
			// Keeps one digit after the point, so "7.53" becomes "7.5".
			if (tmpTxt.Contains("."))
			{
				timeLabel.text = tmpTxt.Substring(0, tmpTxt.IndexOf('.')+2);
			}
		}
	}
	
	// The ticking stops with the clock: at time out, or when the puzzle is left.
	void OnDestroy ()
	{
		AudioManager.Instance.Stop("FXS_Clock_Ticking");
	}
}
