/*
 * Reads one puzzle level from JSON. ImageID, LevelName, Difficulty, the four puzzle bounds and
 * Next are read directly. Transition, background and item are optional and fall back to an empty
 * string or null. Values that depend on difficulty are looked up in the parsed per-difficulty
 * array, indexed by GameManager.Instance.difficulty at the time of reading.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PuzzleInfosContainer : GameInfosContainer {
	private int puzzleStartX;
	private int puzzleStartY;
	private int puzzleWidth;
	private int puzzleHeight;
	private string imageID;
	private string background;
	private string next;
	private string nextTR;
	private string linkedElements;
	private string item;
	private LevelUtils.LevelParsor.difficultyInfo[] diffInfos;

	public PuzzleInfosContainer(JSONObject json) : base(json) {
		imageID = json.GetField("ImageID").str;
		title = json.GetField("LevelName").str;
		List<JSONObject> diffs = json.GetField ("Difficulty").list;
		diffInfos = new LevelUtils.LevelParsor.difficultyInfo[diffs.Count];
		int i = 0;
		foreach(JSONObject difficulty in diffs){
			diffInfos[i] = LevelUtils.LevelParsor.ParseDiff(difficulty);
			i++;
		}


		puzzleStartX = (int)json.GetField("PuzzleStartX").n;
		puzzleStartY = (int)json.GetField("PuzzleStartY").n;
		puzzleWidth = (int)json.GetField("PuzzleWidth").n;
		puzzleHeight = (int)json.GetField("PuzzleHeight").n;
		next = json.GetField("Next").str;
		if(json.GetField("Transition")){
			nextTR = json.GetField("Transition").str;
		}else{
			nextTR = string.Empty;
		}
		// Next also becomes LinkedElements when it contains "Elements"; otherwise LinkedElements
		// is null.
		if(next.Contains("Elements")){
			linkedElements = next;
		}else{
			linkedElements = null;
		}
		if(json.GetField ("background")){
			background = json.GetField("background").str;
		}else{
			background = null;
		}
		if(json.GetField ("item")) {
			item = json.GetField("item").str;
		}else{
			item = null;
		}
	}

	public string LinkedElements
	{
		get {
			return linkedElements;
		}
	}

	public int[] BonusPonderation {
		get {
			return diffInfos [GameManager.Instance.difficulty].bonusPonderation;
		}
	}
	
	public string Item
	{
		get {
			return item;
		}
	}

	public string Background
	{
		get {
			return background;
		}
	}
	
	public int TimeLimit
	{
		get {
			return diffInfos[GameManager.Instance.difficulty].Time;
		}
	}
	
	public string Next
	{
		get {
			return next;
		}
	}
	
	public string NextTransition
	{
		get {
			return nextTR;
		}
	}
	
	public int PuzzleStartX
	{
		get {
			return puzzleStartX;
		}
	}
	
	public int PuzzleStartY
	{
		get {
			return puzzleStartY;
		}
	}
	
	public int PuzzleWidth
	{
		get {
			return puzzleWidth;
		}
	}
	
	public int PuzzleHeight
	{
		get {
			return puzzleHeight;
		}
	}
	
	public string ImageID
	{
		get {
			return imageID;
		}
	}

	public int NumberOfColumns
	{
		get {
			// EasyWay overrides the difficulty with a fixed grid of 2 columns by 1 line, matching
			// NumberOfLines below.
			if (PersistantData.Instance.EasyWay) return 2;
			return diffInfos[GameManager.Instance.difficulty].Columns;
		}
	}

	public int NumberOfLines
	{
		get {
			if (PersistantData.Instance.EasyWay) return 1;
			return diffInfos[GameManager.Instance.difficulty].Lines;
		}
	}
}
