// Stand-in for the NGUI interface library: the layouts UIGrid (fixed cells) and UITable (a row of cells sized by their widgets).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lays its children out at its next Update once repositionNow is set.
/// </summary>
public abstract class UILayout : MonoBehaviour {
	public bool repositionNow = false;

	void Update() {
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	public abstract void Reposition();
}

public class UIGrid : UILayout {
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Child i goes to line i / maxPerLine, place i % maxPerLine (one line when maxPerLine is 0).
	/// </summary>
	public override void Reposition() {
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

public class UITable : UILayout {
	public enum Sorting { None, Alphabetic }

	public Sorting sorting = Sorting.None;

	/// <summary>
	/// Puts the active children side by side in a row, sorted, each cell as wide as the child's widget.
	/// </summary>
	public override void Reposition() {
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
