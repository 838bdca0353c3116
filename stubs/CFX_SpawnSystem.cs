// Stand-in for the Cartoon FX (CFX) spawn system: pools copies of effect prefabs; each copy turns itself off after a second.
using System.Collections.Generic;
using UnityEngine;

public static class CFX_SpawnSystem
{
	static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	// A copy that is off (done playing) is handed out again; otherwise a new copy is made at the root.
	public static GameObject GetNextObject(GameObject prefab, bool activate)
	{
		if (prefab == null) {
			Debug.LogWarning("[CFX_SpawnSystem] GetNextObject: no prefab");
			return null;
		}
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool)) {
			pool = new List<GameObject>();
			pools[prefab] = pool;
		}
		pool.RemoveAll(copy => copy == null);
		GameObject go = pool.Find(copy => !copy.activeSelf);
		if (go == null) {
			go = UnityEngine.Object.Instantiate(prefab);
			if (!activate)
				go.SetActive(false);
			if (go.GetComponent<CFX_AutoDeactivate>() == null)
				go.AddComponent<CFX_AutoDeactivate>();
			pool.Add(go);
		}
		if (activate)
			go.SetActive(true);
		return go;
	}

	// Host-facing: forget every pooled copy.
	public static void reset()
	{
		pools.Clear();
	}
}

// Turns its effect copy off one second (real time) after it was turned on, as the effect does when it ends.
public class CFX_AutoDeactivate : MonoBehaviour
{
	public float lifetime = 1f;
	private float timer;

	private void OnEnable()
	{
		timer = 0f;
	}

	private void Update()
	{
		timer += Time.unscaledDeltaTime;
		if (timer >= lifetime)
			gameObject.SetActive(false);
	}
}
