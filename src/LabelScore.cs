/*
 * Counts a UILabel up from 0 to scoreToGo over duration seconds, timed by a Timer component added
 * in StartAnim. The coroutine writes a new value about every 0.02 s and finishes by writing
 * scoreToGo exactly. Routine computes the same step from a polled call and cancels its own Invoke
 * once the duration has passed.
 */
using UnityEngine;
using System.Collections;

public class LabelScore : MonoBehaviour 
{
	public int scoreToGo;
	public int currentScore;
	private Timer time;
	public double duration;
	
	private bool started;
	
	public void Awake()
	{
		started = false;		
	}
	
	public void StartAnim()
	{
		started = true;
		time = gameObject.AddComponent<Timer>();
		time.StartUnity();
		
		StartCoroutine("RoutineLab");
	}
	
	private IEnumerator RoutineLab()
	{
		int scoreToDraw = 0;
		
		while(time.ElapsedTime < duration)
		{
			// For example, scoreToGo 1000 with duration 2 and 0.5 s elapsed shows 250.
			scoreToDraw = (int)(scoreToGo * (time.ElapsedTime/ duration));	
		
			GetComponent<UILabel>().text = string.Empty+scoreToDraw;
			
			yield return new WaitForSeconds(0.02f);
		}
		
		scoreToDraw = scoreToGo;
		GetComponent<UILabel>().text = string.Empty+scoreToDraw;
	}
	
	
	void Routine ()
	{
		if (started)
		{
			int currentscore = (int)(scoreToGo * (time.ElapsedTime/ duration));
			
			if (time.ElapsedTime > duration)
			{
				currentscore = scoreToGo;
				CancelInvoke("Routine");
			}
			
			GetComponent<UILabel>().text = string.Empty+ currentscore;
		}
	}
}
