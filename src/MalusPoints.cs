/*
 * A BonusPoint variant whose effect subtracts 100 from the current puzzle's score and shows a "-
 * 100" label that rises 500 units from the object. destroyThis runs the effect once and removes
 * the object. With advanced effects on, it also leaves a particle burst where the object was.
 */
using UnityEngine;

public class MalusPoints : BonusPoint {

	protected override void spawnPoints ()
	{
		int pointsEarned = 100;
		
		// Without a current puzzle no score is taken and no label appears.
		if(GameManager.Instance.CurrentPuzzle)
		{
			GameManager.Instance.CurrentPuzzle.Score -= pointsEarned;
			
			// The label is attached to this object's parent so that it outlives this object.
			GameObject tmpGo = NGUITools.AddChild(transform.parent.gameObject, points);
			
			
			tmpGo.GetComponent<UILabel>().text = "- "+pointsEarned;
			tmpGo.GetComponent<UILabel>().color = pointsColor;
			tmpGo.transform.position = transform.position;
			tmpGo.GetComponent<TweenPosition>().SetStartToCurrentValue();
			tmpGo.GetComponent<TweenPosition>().to = new Vector3(tmpGo.GetComponent<TweenPosition>().from.x, tmpGo.GetComponent<TweenPosition>().from.y + 500, 0);
			
			tmpGo.GetComponent<TweenPosition>().ResetToBeginning();		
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
				currentPart.transform.position = transform.position;
			}
		}
	}
}
