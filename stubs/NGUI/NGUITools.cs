// Stand-in for NGUI's NGUITools.AddChild and RealTime.
using UnityEngine;

public static class NGUITools {
	// A copy of the prefab under parent, with its local position, rotation and scale reset.
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = Object.Instantiate(prefab);
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}
}

public static class RealTime {
	public static float deltaTime {
		get { return Time.unscaledDeltaTime; }
	}
}
