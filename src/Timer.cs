/*
 * Measures elapsed seconds, either from the system clock or by summing Unity frame deltas, with
 * pause and resume and a subtracted bonusTime. Call StartUnity or StartSystem first; until then,
 * elapsed time reads 0.
 */
using UnityEngine;
using System;


public class Timer : MonoBehaviour {
	
	private double	StartTime;
	private double	PauseTime;
	private double	UnityTime;
	public	double	bonusTime = 0;
	public	float[] Phases;
	
	bool	System;
	bool	Started;
	bool	Paused;
	
	// Use this for initialization
	void Start () {
	    	
	}
	
	// Update is called once per frame
	void Update () {
		// In Unity mode, time only advances here, so pausing needs no later correction.
		if(!this.System && Started && !Paused){
	        UnityTime += Time.deltaTime;
		}
	}
	
	public void StartUnity(){
	   StartTime = Time.time;
	   this.System = false;
	   Started = true;
	}
	
	public void StartSystem(){
	   StartTime = DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds;
		this.System = true;
		Started = true;
	}
	
	public void Pause(){
		PauseTime = getTime();
		Paused = true;
	}
	
	public void Resume(){
		Paused = false;
		if(this.System){
			// Shifting StartTime by the paused span removes it: start 100, pause 130 and resume
			// 140 give start 110.
			StartTime += getTime()-PauseTime;
		}
	}
	
	public int Phase{
		get{
			int phase=0;
			// Counts thresholds passed, stopping at the first one not exceeded: Phases {10, 20}
			// with 15 elapsed returns 1.
			foreach(float t in Phases){
				if(this.ElapsedTime>t){
					phase++;
				}else{
					break;
				}
			}
			return phase;
		}
	}
	
	private double getTime(){
		if(this.System){
			return DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds;
		}else{
			return Time.time;
		}
	}
	
	public double ElapsedTime {
  		get { 
				// While paused in system mode, the span since PauseTime is subtracted, so the
				// value stays frozen.
				return Started ? (this.System ? (getTime()-StartTime-(Paused ? (getTime()-PauseTime):0))-bonusTime : UnityTime-bonusTime) : 0; 
			}
		}

	public double ElapsedTimeWithoutBonus {
  		get { 
				return Started ? (this.System ? (getTime()-StartTime-(Paused ? (getTime()-PauseTime):0)) : UnityTime) : 0; 
			}
		}

}
