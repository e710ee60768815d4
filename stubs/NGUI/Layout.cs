// Stand-in for the NGUI interface library: the layouts UIGrid (fixed cells) and UITable (a row of cells sized by their widgets).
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
	public enum Sorting { None, Alphabetic }

	public Sorting sorting = Sorting.None;
	public bool repositionNow = false;

	void Update() {
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// Puts the active children side by side in a row, sorted, each cell as wide as the child's widget.
	/// </summary>
	public void Reposition() {
		IEnumerable<Transform> children = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf);
		if (sorting == Sorting.Alphabetic)
			children = children.OrderBy(t => t.name, System.StringComparer.Ordinal);
		float x = 0f;
		foreach (Transform t in children.ToList()) {
			UIWidget w = t.GetComponent<UIWidget>();
			float width = w != null ? w.width : 0f;
			t.localPosition = new Vector3(x + width / 2, 0f, t.localPosition.z);
			x += width;
		}
	}
}
