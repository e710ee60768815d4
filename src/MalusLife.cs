/*
 * A hazard built on BonusLife that costs a life unless the player holds it long enough to defuse
 * it. Start picks a fuse time from the difficulty and, outside the tutorial, schedules destroyThis
 * for that moment. destroyThis removes a life and ends the current puzzle. Holding fills a radial
 * slider from timerPress, and once that reaches neededTime the object is removed without loss.
 * Releasing pauses timerPress and, outside the tutorial, sends the object sliding around.
 * AlreadyDestroyed stops either ending from running twice.
 */
using UnityEngine;

public class MalusLife : BonusLife 
{
	public GameObject partDesamorce;
	public override void Start ()
	{
		base.Start ();
		
		// Easy gives a fixed 6 s fuse; normal gives 4 to 6 s; expert gives 2 to 6 s.
		if (GameManager.Instance.difficulty == GameMode.EASY)
		{
			timeToDestroy = 6;
		}
		else
		if (GameManager.Instance.difficulty == GameMode.NORMAL)
		{
			timeToDestroy = 6-Random.Range (0f, 2f);
		}
		else
		{
			timeToDestroy = 6-Random.Range (0f, 4f);
		}
		
		if(!GameManager.Instance.IsTutorial)
		{
			Invoke("destroyThis", timeToDestroy);
		}
	}
	
	protected override void spawnPoints ()
	{
		// Here the penalty is a lost life and the end of the puzzle, not points.
		GameManager.Instance.RemainingLife--;
		GameManager.Instance.CurrentPuzzle.EndGame();
	}
	
	public override void OnHover ()
	{
		if (isClicked)
		{
			// While pressed, each call stores the timer's elapsed time in BestReflex.
			GameManager.Instance.BestReflex = (float)timer.ElapsedTime;
			
			if (timerPress.ElapsedTime >= neededTime)
			{
				destroyThisWithOutLoss ();	
			}
			
			// The fill shows defuse progress, so 1.5 s held of 2 s needed gives 0.75.
			radialSlider.GetComponent<UISprite>().fillAmount = (float) (timerPress.ElapsedTime/neededTime);
		}
	}
	
	public void ShortenTweenAlphaDuration()
	{
		// Each call makes the fade 5% shorter and restarts it, so 1 s becomes 0.95 s and then
		// 0.9025 s.
		GetComponent<TweenAlpha>().duration = GetComponent<TweenAlpha>().duration * 0.95f;
		GetComponent<TweenAlpha>().ResetToBeginning();
		GetComponent<TweenAlpha>().PlayForward();
	}
	
	public override void Update ()
	{
		radialSlider.GetComponent<UISprite>().fillAmount = (float) (timerPress.ElapsedTime/neededTime);
		
		if (neededTime <= timerPress.ElapsedTime)
		{
			destroyThisWithOutLoss ();
		}
		else if (timeToDestroy-2 <= timer.ElapsedTime && GetComponent<TweenAlpha>().enabled == false)
		{
			GetComponent<TweenAlpha>().PlayForward();
		}
		
		if (Input.GetMouseButtonUp(0) && isClicked)
		{
			timerPress.Pause();
			
			if (!GameManager.Instance.IsTutorial)
			{
				GetComponent<TweenPosition>().enabled = true;
				SlideAway();
				isClicked = false;
			}
		}
	}
	
	public void destroyThisWithOutLoss()
	{
		if (!AlreadyDestroyed)
		{
			if(GameManager.Instance.IsTutorial)
			{
				// In the tutorial, defusing moves the tutorial to state 6.
				GameManager.Instance.CurrentPuzzle.tutoState = 6;
			}
			// The flag is set before Destroy, and Destroy is deferred to the end of the frame, so
			// transform.position is still valid for the effect.
			AlreadyDestroyed = true;
			Destroy(gameObject);
			if(partDesamorce && PlayerPrefs.GetInt("advFX", 1) == 1)
			{
				var currentPart = Instantiate(partDesamorce) as GameObject;
				currentPart.transform.position = transform.position;
			}
		}
	}
	
	public override void destroyThis ()
	{
		if (!AlreadyDestroyed)
		{
			AlreadyDestroyed = true;
			spawnPoints ();
			Destroy(gameObject);
			if(part && PlayerPrefs.GetInt("advFX", 1) == 1)
			{
				var currentPart = Instantiate(part) as GameObject;
				// The loss effect appears at the world origin, unlike the defuse effect placed at
				// the object.
				currentPart.transform.position = Vector3.zero;
			}
		}
	}
	
    /// <summary>
    /// Each call moves the object by -300 to 600 units sideways times dir, reversing dir first if
    /// that would leave the 0 to 2048 x range. From x 1900 with dist 300 and dir 1, 2200 is out of
    /// range, so it moves to 1600. It rises 400 to 600 units when the end point stays below y 576,
    /// and otherwise drops by that amount. dir flips after each move, and the method schedules
    /// itself again every 0.6 to 1.4 s.
    /// </summary>
    protected override void SlideAway()
	{  
	float dist = Random.Range (-300f,600f);
	float distY = Random.Range (400f,600f);
	GetComponent<TweenPosition>().SetStartToCurrentValue();
	
	if (GetComponent<TweenPosition>().from.x+dist*dir < 0 || GetComponent<TweenPosition>().from.x+dist*dir > 2048)
	{
		dir *= -1;
	}
	
	if (GetComponent<TweenPosition>().from.y + distY <  576)
	{
		GetComponent<TweenPosition>().to = new Vector3(GetComponent<TweenPosition>().from.x+dist*dir, GetComponent<TweenPosition>().from.y + distY, 0);
	}
	else
	{
		GetComponent<TweenPosition>().to = new Vector3(GetComponent<TweenPosition>().from.x+dist*dir, GetComponent<TweenPosition>().from.y - distY, 0);
	}
	
	
	GetComponent<TweenPosition>().ResetToBeginning();
	GetComponent<TweenPosition>().PlayForward();
	
	dir *= -1;
	
	Invoke ("SlideAway", Random.Range (0.6f, 1.4f));
	}
}
