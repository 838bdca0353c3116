using UnityEngine;

/// <summary>
/// Returns to returnPanel, with the back sound, when Escape or the back control is pressed. Nothing
/// happens while the panel transition object is active.
/// </summary>
public class TopPanelBackHandler : MonoBehaviour {
	public UIPanel returnPanel;
	private GameController gc;

	void Awake () {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			HandleBackPress();
		}
	}

	//NGUI Virtual Methods
	public void HandleBackPress () {
		if (!gc.panelTransitionHandler.gameObject.activeSelf) {
			gc.sp.Play_menuBackTouched();
			gc.ChangePanels(returnPanel);
		}
	}
}
