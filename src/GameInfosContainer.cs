/*
 * Adds Type and Title to InfosContainer; the constructor only runs base parsing, so both start
 * empty.
 */
using UnityEngine;

public class GameInfosContainer : InfosContainer
{
	private string type = string.Empty;
	 
	protected string title = string.Empty;
	
	public GameInfosContainer(JSONObject json) : base(json)
	{
	}
	
	public string Type
	{
		get
		{ return type; }
	}
	
	public string Title
	{
		get
		{ return title; }
	}
}
