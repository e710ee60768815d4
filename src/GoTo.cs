/*
 * Holds a navigation target as a type string and an ID string, read from a JSON object's "Type"
 * and "ID" fields or given directly.
 */
using UnityEngine;

public class GoTo 
{
	
	private string type;
	private string id;
	
	public GoTo(JSONObject json)
	{
		type = json.GetField("Type").str;
		id = json.GetField("ID").str;
	}
	
	public GoTo(string type, string id)
	{
		this.type = type;
		this.id = id;
	}
	
	
	public string Type
	{
		get{ return type; }
		set{ type = value; }
		
	}
	
	public string ID
	{
		get{ return id; }
		set{ id = value; }
	}
}
