// Stand-in for NGUI's UIScrollView and UIGrid: the grid stacks its active children; nothing scrolls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIScrollView : MonoBehaviour {
	public bool disableDragIfFits;

	public void ResetPosition() {
	}
}

public class UIGrid : MonoBehaviour {
	public float cellHeight = 200f;

	// The active children, in ordinal name order, one under the other from the top.
	public void Reposition() {
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf) {
				children.Add(child);
			}
		}
		// OrderBy is stable, so children with the same name keep their order.
		children = children.OrderBy(c => c.gameObject.name, System.StringComparer.Ordinal).ToList();
		for (int i = 0; i < children.Count; i++) {
			children[i].localPosition = new Vector3(0f, -i * cellHeight, 0f);
		}
	}
}
