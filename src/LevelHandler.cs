/*
 * One level button on the level-select screen. Awake reads the level number from the GameObject's
 * name, which must parse as an int. It tints the button, pop, circles and label in popColor, and
 * randomizes rotation and tween timing for each button. OnEnable then shows the lock and the
 * earned stars from GameData, and a press on an unlocked level opens the preview for it.
 */
using UnityEngine;

public class LevelHandler : MonoBehaviour {
	
	public GameController.PopColors popColor = GameController.PopColors.WHITE;
	GameController gc;
	
	int thisLevelNumber;
	int thisLevelScore;
	
	public UISprite pop;
	public UISprite[] circles;
	public UILabel levelLabel;
	public GameObject lockSprite;
	
	public UISprite[] stars;
	
	float rotateSpeed = 90f;
	
	UIButton button;
	Color color = Color.white;
	
	TweenScale tsPop;
	TweenScale tsLabel;
	
	
	
	void Awake() {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
		button = gameObject.GetComponent<UIButton>();
		
		thisLevelNumber = int.Parse(gameObject.name);
		color = gc.GetPopColor(popColor, 1f);
		button.defaultColor = color;
		// Hover and pressed use the colour at half strength with alpha set back to 1, so white
		// becomes (0.5, 0.5, 0.5, 1).
		button.hover = button.pressed = color * 0.5f;
		button.hover.a = button.pressed.a = 1;
		
		pop.color = color;
		circles[0].color = color;
		circles[1].color = color;
		levelLabel.gradientTop = color;
		levelLabel.gradientBottom = new Color(1f, 1f, 1f, 0.7f);
		levelLabel.effectColor = Color.black * 0.85f;
		
		tsPop = pop.GetComponent<TweenScale>();
		tsLabel = levelLabel.gameObject.GetComponent<TweenScale>();
		
		
		circles[0].transform.Rotate(Vector3.forward * UnityEngine.Random.Range(0f, 180f));
		circles[1].transform.Rotate(Vector3.forward * -UnityEngine.Random.Range(0f, 180f));
		
		tsPop.delay = UnityEngine.Random.Range(0f, 1.25f);
		tsPop.duration = UnityEngine.Random.Range(0.8f, 1.25f);
		// Spin speed ends up between 75 and 105 degrees per second.
		rotateSpeed += UnityEngine.Random.Range(-15f, 15f);
		
		tsLabel.delay = UnityEngine.Random.Range(0f, 1.25f);
		tsLabel.duration = UnityEngine.Random.Range(1.6f, 2.25f);
		
		
		
		
		for (int i = 0; i < stars.Length; i++) {
			
			// Star height tween
			TweenHeight th = stars[i].gameObject.AddComponent<TweenHeight>();
			th.from = stars[i].height;
			th.to = th.from - (int)(stars[i].height * 0.1f);
			th.style = UITweener.Style.Loop;
			th.animationCurve = gc.starAnimationCurve;
			th.duration = 2f;
			th.delay = 0 + UnityEngine.Random.Range(0.3f * i, 0.3f * (i + 1));
			
			// Star width tween
			TweenWidth tw = stars[i].gameObject.AddComponent<TweenWidth>();
			tw.from = stars[i].width;
			tw.to = tw.from - (int)(stars[i].width * 0.1f);
			tw.style = UITweener.Style.Loop;
			tw.animationCurve = gc.starAnimationCurve;
			tw.duration = 1.7f;
			tw.delay = 0.85f + UnityEngine.Random.Range(0.3f * i, 0.3f * (i + 1));
			
		}
	}
	
	// Use this for initialization
	void OnEnable() {
		thisLevelScore = GameData.GetLevelScore(thisLevelNumber);
		// Stars are only switched on here; OnDisable switches them all off, so stars from an
		// earlier showing don't carry over.
		lockSprite.SetActive(!GameData.LevelUnlocked(thisLevelNumber));
		if (thisLevelScore >= gc.li.Red(thisLevelNumber)) {
			stars[0].gameObject.SetActive(true);
		}
		
		if (thisLevelScore >= gc.li.Green(thisLevelNumber)) {
			stars[1].gameObject.SetActive(true);
		}
		
		if (thisLevelScore >= gc.li.Orange(thisLevelNumber)) {
			stars[2].gameObject.SetActive(true);
		}
	}
	
	void OnDisable() {
		for (int i = 0; i < stars.Length; i++) {
			stars[i].gameObject.SetActive(false);
		}
	}
	
	void Update() {
		
		// RealTime keeps the circles turning even when Time.timeScale is 0.
		circles[0].transform.Rotate(Vector3.forward * rotateSpeed * RealTime.deltaTime);
		circles[1].transform.Rotate(Vector3.forward * -rotateSpeed * RealTime.deltaTime);
	}
	
	public void HandleButton() {
		
		// Locked buttons do nothing, since the lock sprite follows LevelUnlocked.
		if (lockSprite.activeSelf == true) {
			return;
		}
		
		gc.sp.Play_menuButtonTouched();
		
		if (Debug.isDebugBuild == true) {
			Debug.Log("Pressed: " + gameObject.name);
		}
		
		// CURRENT_LEVEL is taken from the label text rather than from thisLevelNumber, which came
		// from the object name.
		gc.CURRENT_LEVEL = int.Parse(levelLabel.text);
		
		gc.ChangePanels(gc.levelPreviewPanel.GetComponent<UIPanel>());
	}
}
