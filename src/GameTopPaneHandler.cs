/*
 * Pauses the game from the top bar, fades the menu backdrop in while the menu panel is open and
 * fades it out after the panel closes.
 */
using UnityEngine;


public class GameTopPaneHandler : MonoBehaviour {
	
	GameController gc;
	
	float LERP_TIME = 0.5f;
	
	float lerpTimer;
	
	float MIN_ALPHA;
	float MAX_ALPHA = 0.85f;
	
	
	
	private void Awake() {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
	}
	
	private void OnEnable() {
		lerpTimer = 0;
	}
	
	/// <summary>
	/// Uses RealTime.deltaTime because Time.timeScale is 0 while the menu is up; MIN_ALPHA stays 0,
	/// so after 0.25 s the alpha is 0.85 * 0.5 = 0.425.
	/// </summary>
	private void Update() {
		
		if (gc.gameMenuPanel.activeSelf == true && lerpTimer < LERP_TIME) {
			gc.gameMenuHiderSprite.gameObject.SetActive(true);
			lerpTimer += RealTime.deltaTime;
			
			if (lerpTimer > LERP_TIME) {
				lerpTimer = LERP_TIME;
			}
			
			gc.gameMenuHiderSprite.alpha = Mathf.Lerp(MIN_ALPHA, MAX_ALPHA, lerpTimer / LERP_TIME);
		}
		else if (gc.gameMenuPanel.activeSelf == false && lerpTimer > 0) {
			
			lerpTimer -= RealTime.deltaTime;
			// Only once the fade-out finishes is the backdrop hidden, game time restored and the
			// song resumed.
			if (lerpTimer < 0) {
				lerpTimer = 0;
				gc.gameMenuHiderSprite.gameObject.SetActive(false);
				Time.timeScale = 1;
				
				gc.sp.ResumeSong();
			}
			
			gc.gameMenuHiderSprite.alpha = Mathf.Lerp(MIN_ALPHA, MAX_ALPHA, lerpTimer / LERP_TIME);
		}
		
	}
	
	public void HandlePress() {
		if (gc.gameMenuPanel.activeSelf == false) {
			gc.gameMenuPanel.SetActive(true);
			// Game time freezes here; Update restores it after the fade-out, and Reset when a new
			// game starts.
			Time.timeScale = 0;
			
			gc.sp.PauseSong();
		}
	}
	
	public void Reset() {
		lerpTimer = 0;
		Time.timeScale = 1;
	}
}
