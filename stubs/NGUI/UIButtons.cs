// Stand-in for NGUI's UIButton and UIButtonActivate: they act on the OnClick message; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.white;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick() {
		EventDelegate.Execute(onClick);
	}
}

public class UIButtonActivate : MonoBehaviour {
	public GameObject target;
	public bool state = true;

	void OnClick() {
		if (target != null) {
			target.SetActive(state);
		}
	}
}
