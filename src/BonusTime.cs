using UnityEngine;

/**
 * Script gérant les Bonus permettant de gagner du temps, sous formes de cibles à viser.
 * */
public class BonusTime : BonusPoint {
    /// <summary>
    /// Spawn le nombre de points nécessaires et indique au Timer du puzzle que ce point lui confère du temps bonus.
    /// </summary>
    protected override void spawnPoints() {
        
        // Bonus seconds fall from 14 to 0 over LifeTime, truncated. A hit at 1 s of 4 gives 10,
        // from 10.5.
        double currTime = Mathf.Max(0, (int)((14 * ((LifeTime - timer.ElapsedTime) / LifeTime))));

        if (GameManager.Instance.CurrentPuzzle.GetComponent<Timer>()) {
            GameManager.Instance.CurrentPuzzle.GetComponent<Timer>().bonusTime += currTime;
        }
    }
}
