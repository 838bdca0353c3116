/*
 * Handles the language panel's back button and the Escape key by returning to the main menu, and
 * relabels the title when the language changes.
 */
using UnityEngine;



public class LanguageTopPanelHandler : MonoBehaviour {
	
	GameController gc;
	
	public UILabel titleLabel;
	
	
	
	void Awake() {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
	}
	
	void Update() {
		
		// Back button on mobile...
		if (Input.GetKeyDown(KeyCode.Escape)) {
			HandleBackPress();
		}
	}
	
	public void HandleBackPress() {
		// Ignored while a panel transition is running.
		if (gc.panelTransitionHandler.gameObject.activeSelf == false) {
			gc.sp.Play_menuBackTouched();
			gc.ChangePanels(gc.mainMenuPanel.GetComponent<UIPanel>());
		}
	}
	
	
	private void OnLocalize () {
		titleLabel.text = Localization.Get("Language").ToUpper();
	}
}
