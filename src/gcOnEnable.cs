using UnityEngine;

/// <summary>
/// Forces a garbage collection each time this object is enabled.
/// </summary>
public class gcOnEnable : MonoBehaviour {
	void OnEnable () {
		System.GC.Collect();
	}
}
