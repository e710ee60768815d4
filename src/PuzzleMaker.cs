using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Cuts the image into an atlas of tiles, lays them out in an NGUI grid and handles swaps, scoring
/// popups and the end of the puzzle.
/// </summary>
public class PuzzleMaker : MonoBehaviour {

	public enum Direction
	{
		None, 
		Up, 
		Down,
		Left,
		Right
	};

	public System.Action whenFinished = null;


	public Texture2D MainImage = null;

	public int NumberOfColumns;
	public int NumberOfLines;

	public UIAtlas OutlineAtlas = null;
	public System.Collections.Generic.List<PuzzleTile> Tiles = null;

	public Color BorderColor;
	public GameObject PointsLabel;

	public bool IsPuzzleFinished = false;

	/// <summary>
	/// state[i] is the solved index of the tile shown at grid slot i. Tile GameObjects are named by
	/// that solved index.
	/// </summary>
	private int[] state = null;
	private UIWidget dimensions = null;
	private UIAtlas uiAtlas = null;
	private int combo;
	private bool isSwitching;

	public int NumberOfTiles {
		get { return NumberOfLines * NumberOfColumns; }
	}
	
	void Awake () {
		isSwitching = false;
		IsPuzzleFinished = false;
		combo = 0;
	}

	/// <summary>
	/// The atlas must exist before CreateGrid, because the sprites reference uiAtlas.
	/// </summary>
	public void Launch(Texture2D texture, int numberOfLines, int numberOfColumns, int[] initialState, PuzzleInfosContainer pzInfo) {
		//Initialize our current state
		state = initialState;
		NumberOfLines = numberOfLines;
		MainImage = texture;
		NumberOfColumns = numberOfColumns;
		// Create an Atlas from the image we got.
		CreateAtlasFromImage(pzInfo);
		// Create the NGUI Grid.
		CreateGrid(pzInfo);
	}

	public void ReLaunch(int[] initialState, PuzzleInfosContainer pzInfo){
		state = initialState;
		//Destroy grid
		GameObject oldGrid = transform.FindChild("MainGrid").gameObject;
		// Tiles is replaced before the new grid is built, since CreateGrid appends to it.
		Tiles = new System.Collections.Generic.List<PuzzleTile>();
		if(oldGrid) DestroyImmediate(oldGrid);
		//Create new one
		CreateGrid(pzInfo);
	}
	
	//Creating the Atlas
	private void CreateAtlasFromImage(PuzzleInfosContainer pzInfo) {
		int x,y;
		//Create a new material with the Unlit/Transparent Colored shader
		Material mat = new Material (Shader.Find("Unlit/Transparent Colored"));
		//Create our atlas
		UIAtlas atlas = gameObject.AddComponent<UIAtlas>();
		//Assign the texture we got to the material
		mat.mainTexture = MainImage;
		mat.name = "MainImageMaterial";
		
		//Assign the material to our atlas
		atlas.spriteMaterial = mat;
		//UpperSprites Sprites
		for(y=0;y<NumberOfLines;y++){
			for(x=0;x<NumberOfColumns;x++)
			{
				// Create necessary information for the UIAtlas sprites
				UISpriteData spriteData = new UISpriteData(); // Cut up sprites
				//Set the name of the coordinate pair
				spriteData.name = String.Empty + (y*NumberOfColumns+x);

				//Set Border and padding to default
				spriteData.SetBorder(0,0,0,0);
				spriteData.SetPadding(0,0,0,0);

				//Position the sprite's coordinates correctly
				spriteData.SetRect((int)(x*((float)pzInfo.PuzzleWidth/(float)NumberOfColumns)+pzInfo.PuzzleStartX),(int)(y*((float)pzInfo.PuzzleHeight/(float)NumberOfLines)+pzInfo.PuzzleStartY),(int)((float)pzInfo.PuzzleWidth/(float)NumberOfColumns),(int)((float)pzInfo.PuzzleHeight/(float)NumberOfLines));
				// Add the sprite to the atlas
				atlas.spriteList.Add(spriteData);
			}
		}
		//Tell our Grid to use the atlas we created
		uiAtlas = atlas;
	}

	/// <summary>
	/// While a swap animation is running, the state is left unchanged.
	/// </summary>
	public void Switch(int first, int second){
		if (!isSwitching) {
			int newPositionOffirst = state[first];
			state[first] = state[second];
			state[second] = newPositionOffirst;
		}
	}
	
	private void CreateGrid(PuzzleInfosContainer pzInfo) {
		//Get size of grid cells
		Vector2 cellSize = getCellSize(pzInfo);
		//Position and size the maingrid
		UIGrid grid = NGUITools.AddChild<UIGrid>(gameObject);
		grid.arrangement = UIGrid.Arrangement.Horizontal;
		grid.maxPerLine = NumberOfColumns;
		grid.name = "MainGrid";
		grid.cellWidth = (int)cellSize.x; 
		grid.cellHeight = (int)cellSize.y;
		//For each sprite in the state position a sprite in the grid
		for(int i=0;i<NumberOfLines*NumberOfColumns;i++){
			UISprite sprite = NGUITools.AddChild<UISprite>(grid.gameObject);
			sprite.type = UIBasicSprite.Type.Simple; // Simple
			sprite.width = (int)cellSize.x; //Width
			sprite.height = (int)cellSize.y; //Height

			sprite.name = String.Empty + state[i];
			//Use our Main Atlas.
			sprite.atlas = uiAtlas;
			//Get the sprite's Name
			sprite.spriteName = String.Empty + state[i];
			
			PuzzleTile tile = sprite.gameObject.AddComponent<PuzzleTile>();
			//Set position in the finished state.
			tile.normalPosition = state[i];
			//Set the position in the current state.
			tile.currentPosition = i;

			//Add outlines
			addOutline(sprite);

			Tiles.Add(tile);
		}
		//Apply to grid.
		grid.repositionNow = true;
		//Move center of Parent (determined by grid) to the center of the image (that is the middle of the "Most external" tile 
		grid.gameObject.transform.localPosition = new Vector3(-cellSize.x*(NumberOfColumns-1)/2f, cellSize.y*(NumberOfLines-1)/2f, 0);
		grid.gameObject.AddComponent<UISprite>();

		//Prepare Victory Tween
		TweenAlpha victoryTween = grid.gameObject.AddComponent<TweenAlpha>();
		victoryTween.enabled = false;
		victoryTween.from = 1f;
		victoryTween.to = 0f;
		victoryTween.duration = 1f;

	}

	private void addOutline (UISprite parent){
		UISprite outline;
		outline = NGUITools.AddChild<UISprite>(parent.gameObject);
		outline.type = UIBasicSprite.Type.Sliced; // Sliced
		outline.width = parent.width; //Width
		outline.height = parent.height; //Height
		outline.name = "Outline";
		outline.atlas = OutlineAtlas;
		outline.depth = 1;
		outline.spriteName = "Bordure1";

		outline.color = BorderColor;
		
		//From and to colors.
		TweenAlpha tweenColor = outline.gameObject.AddComponent<TweenAlpha>();
		tweenColor.from = 0.3f;
		tweenColor.to = 0.8f;
		tweenColor.duration = 1f;
		tweenColor.style = UITweener.Style.PingPong;
		// Outlines start hidden, with a pulsing alpha ready for when they are shown.
		outline.gameObject.SetActive(false);
	}
	
	private Vector2 getCellSize(PuzzleInfosContainer pzInfo) {

		dimensions = GetComponent<UIWidget>();
		if(dimensions) dimensions.SetRect(-pzInfo.PuzzleWidth/2,-pzInfo.PuzzleHeight/2,pzInfo.PuzzleWidth,pzInfo.PuzzleHeight);
		
		if(!dimensions) {
			Debug.LogError("Could not find UIWidget associated with this PuzzleMaker. Please attach a UIWidget to " + this.name + ".",this.gameObject);
		}
		//Get redimension of Cells
		int redimWidth = (int)((float)pzInfo.PuzzleWidth/(float)NumberOfColumns)*NumberOfColumns;
		int redimHeight = (int)((float)pzInfo.PuzzleHeight/(float)NumberOfLines)*NumberOfLines;
		//Get the size of one cell.
		int xCount = redimWidth/NumberOfColumns;
		int yCount = redimHeight/NumberOfLines;
		//Return new dimensions.
		return new Vector2 (xCount, yCount);
	}

	public void EndSwitch () {
		isSwitching = false;	
	}

	/// <summary>
	/// first and second are the solved indices, which are also the tile names; the state is swapped
	/// at the two grid slots they hold. isSwitching is set after that until EndSwitch is called.
	/// </summary>
	public void SwitchSprites(int first, int second, float duration = 1f) {
		Transform parent = transform.FindChild("MainGrid");
		PuzzleTile enfant1 = parent.FindChild(String.Empty+first).GetComponent<PuzzleTile>();
		PuzzleTile enfant2 = parent.FindChild(String.Empty+second).GetComponent<PuzzleTile>();

		enfant1.moveTo(enfant2.transform.localPosition, duration);
		// The positions are swapped before Switch updates the state.
		int aux = enfant1.currentPosition;
		enfant1.currentPosition = enfant2.currentPosition;
		// This reads enfant1's localPosition before its tween has moved it.
		enfant2.moveTo(enfant1.transform.localPosition, duration);
		enfant2.currentPosition = aux;
		EndSwitch();
		Switch(enfant1.currentPosition,enfant2.currentPosition);
		isSwitching = true;
		// The swap counts as a mistake only when neither tile lands in its place. The mistake
		// costs 100 and resets the combo.
		if(!enfant1.isOK && !enfant2.isOK) {
			GetComponent<PuzzleManager>().Score -= 100;
			GameObject points = NGUITools.AddChild(gameObject, PointsLabel);
			points.GetComponent<UILabel>().text = "- "+100;
			points.transform.position = (enfant1.transform.position + enfant2.transform.position)/2;
			points.GetComponent<TweenPosition>().SetStartToCurrentValue();
			points.GetComponent<TweenPosition>().to = new Vector3 (points.GetComponent<TweenPosition>().from.x, points.GetComponent<TweenPosition>().from.y + 500, 0);
			points.GetComponent<TweenPosition>().ResetToBeginning();
			combo = 0;
			GetComponent<PuzzleManager>().madeAMistake = true;
		}else combo ++;
		// The bonus starts from the second good swap in a row. For example, a combo of 3 adds 60.
		if(combo > 1) {
			int score = 20*combo;
			GetComponent<PuzzleManager>().Score += score;
			GameObject points = NGUITools.AddChild(gameObject, PointsLabel);
			points.GetComponent<UILabel>().text = "Combo X"+combo+" = "+score;
			points.transform.position = (enfant1.transform.position + enfant2.transform.position)/2;
			points.GetComponent<UILabel>().color = Color.green;
			points.GetComponent<TweenPosition>().SetStartToCurrentValue();
			points.GetComponent<TweenPosition>().to = new Vector3 (points.GetComponent<TweenPosition>().from.x, points.GetComponent<TweenPosition>().from.y + 500, 0);
			points.GetComponent<TweenPosition>().ResetToBeginning();
			GameManager.Instance.BestComboChain = combo;
		}
		if(IsEndOfGame()) TriggerEnd();
		
	}

	/// <summary>
	/// Also sets IsPuzzleFinished as a side effect.
	/// </summary>
	public bool IsEndOfGame(){
		foreach(PuzzleTile tile in Tiles){
			if (!tile.isOK){
				return false;
			}
		}
		IsPuzzleFinished = true;
		return true;
	}

	public void TriggerEnd () {
		// whenFinished is called after 2 seconds, and it must not be null.
		StartCoroutine(wait2Seconds());
	}
	
	public PuzzleTile getTile(int normalPosition){
		return transform.FindChild("MainGrid").FindChild(String.Empty+normalPosition).GetComponent<PuzzleTile>();
	}
	
	/// <summary>
	/// Only tiles next to each other in the grid get a direction. Across a row edge, index - 1
	/// still reports Left.
	/// </summary>
	public Direction getDirection(int numbertile1, int numbertile2){
		if(numbertile2 == numbertile1 - 1) return Direction.Left;
		if(numbertile2 == numbertile1 + 1) return Direction.Right;
		if(numbertile2 == numbertile1 - NumberOfColumns) return Direction.Up;
		if(numbertile2 == numbertile1 + NumberOfColumns) return Direction.Down;
		return Direction.None;
	}
	
	public PuzzleTile[] getNeighbours(int tileCurrentPosition){
		System.Collections.Generic.List<PuzzleTile> neightbours = new System.Collections.Generic.List<PuzzleTile>();
		int numbertile = tileCurrentPosition;
		//Right neighbours
		if((numbertile+1 < NumberOfTiles) && ((numbertile+1)%NumberOfColumns != 0)){
			neightbours.Add(transform.FindChild("MainGrid").FindChild(String.Empty+state[numbertile+1]).GetComponent<PuzzleTile>());
		}
		//Left neighbours
		if((numbertile-1 >= 0) && (numbertile-1)%NumberOfColumns != NumberOfColumns-1){
			neightbours.Add(transform.FindChild("MainGrid").FindChild(String.Empty+state[numbertile-1]).GetComponent<PuzzleTile>());
		}
		//Superior neighbours
		if(numbertile-NumberOfColumns>=0){
			neightbours.Add(transform.FindChild("MainGrid").FindChild(String.Empty+state[numbertile-NumberOfColumns]).GetComponent<PuzzleTile>());
		}
		//Down neighbours
		if(numbertile+NumberOfColumns < NumberOfTiles){
			neightbours.Add(transform.FindChild("MainGrid").FindChild(String.Empty+state[numbertile+NumberOfColumns]).GetComponent<PuzzleTile>());
		}
		
		return neightbours.ToArray();
	}
	
	public void DesactiveTiles(){
		foreach(PuzzleTile pTile in Tiles){
			pTile.collider.enabled = false;
		}
	}

	public void ActiveTiles(){
		foreach(PuzzleTile pTile in Tiles){
			pTile.collider.enabled = true;
		}
	}
	
	System.Collections.IEnumerator wait2Seconds() {
		yield return new WaitForSeconds(2);

		whenFinished();
	}
}
