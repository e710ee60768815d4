/*
 * Reads shared fields from a JSON object: PlaceID, BundleID, Music, one GoTo target and a list of
 * GoTo links. Each field is read only when present and otherwise keeps its empty default. Links is
 * an empty list when its field is missing, while GoTo stays null. ID is not set here, so only
 * subclasses can give it a value.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfosContainer 
{
	protected string id = string.Empty;
	protected string placeID = string.Empty;
	
	protected GoTo goTo;
	
	protected List<GoTo> links;
	
	protected string music = string.Empty;
	
	protected string bundleID = string.Empty;
	
	protected InfosContainer (JSONObject json) 
	{
		if(json.GetField ("PlaceID"))
		{
			placeID = json.GetField ("PlaceID").str;
		}
		
		if(json.GetField ("BundleID"))
		{
			bundleID = json.GetField ("BundleID").str;
		}
		
		
		
		if(json.GetField ("GoTo"))
		{
			goTo = new GoTo(json.GetField ("GoTo"));
		}
		
		if(json.GetField ("Music"))
		{
			music = json.GetField ("Music").str;
		}
		
		links = new List<GoTo>();
		
		if(json.GetField ("Links"))
		{
			// Each link entry must have the "Type" and "ID" fields that the GoTo constructor
			// reads.
			foreach (var jso in json.GetField ("Links").list) 
			{
				links.Add(new GoTo(jso));	
			}
		}
	}
	
	public string ID
	{
		get
		{ return id; }
	}
	
	public string PlaceID
	{
		get
		{ return placeID; }
	}
	
	public GoTo GoTo
	{
		get
		{ return goTo; }
	}
	
	public List<GoTo> Links
	{
		get
		{ return links; }
	}
	
	public string Music
	{
		get
		{ return music; }
	}
	
	public string BundleID
	{
		get
		{ return bundleID; }
	} 
}
