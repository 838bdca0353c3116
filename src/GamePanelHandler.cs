/*
 * Starts a new game at the current level each time this panel is enabled, after showing an ad,
 * hiding the pause menu and clearing highestChain, and hides the ad when disabled.
 */
using UnityEngine;


public class GamePanelHandler : MonoBehaviour {
	
	public GameTopPaneHandler gameTopPanelHandler;
	
	GameController gc;
	
	
	
	private void Awake() {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
	}
	
	// Use this for initialization
	private void OnEnable() {
		gc.ShowAd();
		gc.gameMenuPanel.SetActive(false);
		gc.highestChain = 0;
		gc.StartGame(gc.CURRENT_LEVEL);
		gameTopPanelHandler.Reset();
	}
	
	private void OnDisable() {
		gc.HideAd();
	}
}
