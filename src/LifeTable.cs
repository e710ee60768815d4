/*
 * Shows the player's lives as a UITable of seven slots: a full-life prefab for each of
 * GameManager.RemainingLife, then empty prefabs. Children are told apart by name, and the same
 * names set the table's alphabetic order. removeLife fades one full life and destroys it 0.9 s
 * later. addLife replaces an empty slot with a new full life that plays a scale tween.
 */
using UnityEngine;

public class LifeTable : MonoBehaviour 
{
	public GameObject lifeprefab;
	public GameObject lifeEmptyPrefab;
	
	/// <summary>
	/// The life that is currently fading. removeLife skips it, and cleanLife destroys it.
	/// </summary>
	private GameObject tmpLife;
	
	public GameObject partPrefab;
	
	/// <summary>
	/// Total number of slots shown. refresh fills up to this count with empty slots.
	/// </summary>
	private int maxLife;
	
	// Use this for initialization
	void Start () 
	{
		maxLife = 7;
		
		refresh();
	}
	
	public void removeLife()
	{
		// Fades out the first full life that is not already fading.
		foreach (Transform child in gameObject.transform) 
		{
			if(child.name.Contains("_life_is_Life") && child.gameObject != tmpLife)
			{
				child.GetComponent<TweenAlpha>().PlayForward();
				
				tmpLife = child.gameObject;
				// cleanLife destroys whatever tmpLife holds when the delay ends.
				Invoke ("cleanLife", 0.9f);
				
				if(partPrefab && PlayerPrefs.GetInt("advFX", 1) == 1)
				{
					var currentPart = Instantiate(partPrefab) as GameObject;
					// The effect is placed at the world origin, not at the life.
					currentPart.transform.position = Vector3.zero;
				}
				
				break;
			}
		}
		
	}
	
	void cleanLife()
	{
		Destroy(tmpLife);
	}
	
	public void addLife()
	{
		foreach (Transform child in gameObject.transform) 
		{
			if(child.name == "w_life_NOT_Life")
			{
				Destroy(child.gameObject);
				break;
			}
		}	
		
		// Destroy is deferred, so the removed empty slot is still counted. With 3 full and 4 empty
		// slots the new life is named "7_life_is_Life".
		int life = transform.childCount;
		
		// This local variable hides the field, so addLife leaves the fading marker alone.
		GameObject tmpLife;
		
		tmpLife = NGUITools.AddChild(gameObject, lifeprefab);
		
		tmpLife.name = life+"_life_is_Life";
		
		GetComponent<UITable>().sorting = UITable.Sorting.Alphabetic;
		GetComponent<UITable>().Reposition();
		
		tmpLife.GetComponent<TweenScale>().PlayForward();
		
		
	}

	
	public void refresh()
	{
		
		// cpt counts the full lives, and the loop below tops up to maxLife. RemainingLife 3 adds 4
		// empty slots, while 7 or more adds none.
		int cpt = 0;
		// Kill the previous ones
		
		foreach (Transform child in gameObject.transform) 
		{
			Destroy(child.gameObject);
		}
		
		// Create the remaining lives
		for(int i = 0; i < GameManager.Instance.RemainingLife; i++)
		{
			cpt++;

			GameObject tmpLife;
			tmpLife = NGUITools.AddChild(gameObject, lifeprefab);
			
			tmpLife.name = "a_life_is_Life";
		}
		
		// Fill the rest with empty lives
		
		while(cpt < maxLife)
		{
			cpt++;
			
			GameObject tmpLife;
			tmpLife = NGUITools.AddChild(gameObject, lifeEmptyPrefab);
			
			tmpLife.name = "w_life_NOT_Life";
		}
		
		GetComponent<UITable>().sorting = UITable.Sorting.Alphabetic;
		// repositionNow lays out the table on its next update, after the destroyed children are
		// gone.
		GetComponent<UITable>().repositionNow = true;
	}
}
