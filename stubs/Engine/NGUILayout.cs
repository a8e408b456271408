// Stand-in for the NGUI toolkit's layout parts: UIGrid, UITable, UIScrollView, UICenterOnChild and
// NGUITools.AddChild. Positions are plain local positions in UI pixels; nothing is clipped or dragged.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its active children out in cells, in child order.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	/// <summary>Horizontal fills rows left to right; Vertical fills columns top to bottom.</summary>
	public Arrangement arrangement = Arrangement.Horizontal;

	/// <summary>Cells per line; 0 puts every child on one line.</summary>
	public int maxPerLine = 0;

	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Cell (x, y) goes to (x * cellWidth, -y * cellHeight); z is kept.</summary>
	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform child in ActiveChildren(transform))
		{
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, 0f - cellHeight * y, z)
				: new Vector3(cellWidth * y, 0f - cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}

	internal static List<Transform> ActiveChildren(Transform parent)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			if (parent.GetChild(i).gameObject.activeSelf) list.Add(parent.GetChild(i));
		}
		return list;
	}
}

/// <summary>
/// Lays its active children out by their widget sizes: left to right, a new row after `columns`
/// children (0: one row), rows going down.
/// </summary>
public class UITable : MonoBehaviour
{
	public int columns = 0;

	public void Reposition()
	{
		float x = 0f;
		float y = 0f;
		float rowHeight = 0f;
		int column = 0;
		foreach (Transform child in UIGrid.ActiveChildren(transform))
		{
			UIWidget widget = child.GetComponent<UIWidget>();
			float w = widget != null ? widget.width : 0f;
			float h = widget != null ? widget.height : 0f;
			child.localPosition = new Vector3(x, y, child.localPosition.z);
			x += w;
			if (h > rowHeight) rowHeight = h;
			if (++column >= columns && columns > 0)
			{
				column = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}
}

/// <summary>A scrollable area; nothing scrolls here, so its position needs no reset.</summary>
public class UIScrollView : MonoBehaviour
{
	public void ResetPosition()
	{
	}
}

/// <summary>Keeps the child the view is centered on.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject { get; private set; }

	public void CenterOn(Transform target)
	{
		centeredObject = target.gameObject;
	}
}

public static class NGUITools
{
	/// <summary>A copy of the prefab under parent, at local position zero (named as Instantiate names it).</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		return go;
	}
}
