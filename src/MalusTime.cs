/*
 * When triggered, lowers the current puzzle Timer's bonusTime by 10, if that puzzle has a Timer.
 */
using UnityEngine;

public class MalusTime : BonusPoint {

	protected override void spawnPoints ()
	{
		double time = 10;
		
		if(GameManager.Instance.CurrentPuzzle.GetComponent<Timer>())
		GameManager.Instance.CurrentPuzzle.GetComponent<Timer>().bonusTime -= time;
	}
}
