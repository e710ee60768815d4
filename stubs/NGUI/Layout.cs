// Stand-in for the NGUI interface library: the layouts UIGrid (fixed cells) and UITable (cells sized by their widgets).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>
	/// Lays the children out at the grid's next Update.
	/// </summary>
	public bool repositionNow = false;

	void Update() {
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// Child i goes to line i / maxPerLine, place i % maxPerLine (one line when maxPerLine is 0).
	/// </summary>
	public void Reposition() {
		int i = 0;
		foreach (Transform t in transform) {
			int place = maxPerLine > 0 ? i % maxPerLine : i;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int col = arrangement == Arrangement.Horizontal ? place : line;
			int row = arrangement == Arrangement.Horizontal ? line : place;
			t.localPosition = new Vector3(col * cellWidth, -row * cellHeight, t.localPosition.z);
			i++;
		}
	}
}

public class UITable : MonoBehaviour {
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Sorting sorting = Sorting.None;
	/// <summary>
	/// Cells a row; 0 puts every child on one row.
	/// </summary>
	public int columns = 0;
	public bool repositionNow = false;

	void Update() {
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// Sorts the active children and puts them side by side, each cell as large as the child's widget, rows going down.
	/// </summary>
	public void Reposition() {
		IEnumerable<Transform> children = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf);
		if (sorting == Sorting.Alphabetic)
			children = children.OrderBy(t => t.name, System.StringComparer.Ordinal);
		else if (sorting == Sorting.Horizontal)
			children = children.OrderBy(t => t.localPosition.x);
		else if (sorting == Sorting.Vertical)
			children = children.OrderBy(t => -t.localPosition.y);
		float x = 0f, y = 0f, rowHeight = 0f;
		int i = 0;
		foreach (Transform t in children.ToList()) {
			if (columns > 0 && i > 0 && i % columns == 0) {
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
			UIWidget w = t.GetComponent<UIWidget>() ?? t.GetComponentInChildren<UIWidget>();
			float cw = w != null ? w.width : 0f;
			float ch = w != null ? w.height : 0f;
			t.localPosition = new Vector3(x + cw * 0.5f, y - ch * 0.5f, t.localPosition.z);
			x += cw;
			rowHeight = Mathf.Max(rowHeight, ch);
			i++;
		}
	}
}
