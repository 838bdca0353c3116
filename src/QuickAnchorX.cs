/*
 * Places this object horizontally at the source label's x plus an offset.
 */
using UnityEngine;

public class QuickAnchorX : MonoBehaviour {
	public UILabel source;
	public float offset;

	void OnEnable () {
		transform.localPosition = new Vector3(source.transform.localPosition.x + offset, transform.localPosition.y, transform.localPosition.z);
	}
}
