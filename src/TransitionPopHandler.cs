/*
 * Shows a spinning, coloured pop at a random spot near the centre. It bursts into the colour's
 * particle effect and deactivates itself once its scaled-time countdown from Setup runs out. Setup
 * should run before activation: the timer otherwise starts at 0 and the pop bursts on its first
 * Update.
 */
using UnityEngine;

public class TransitionPopHandler : MonoBehaviour {
	public UISprite pop;
	public UISprite[] circles;
	private float rotateSpeed = 90f;

	private int popSize;
	private int playfieldWidth;
	private int playfieldHeight;
	private GameController gc;
	private GameController.PopColors lastColor;
	private Camera worldCam;
	private Camera uiCam;
	private float timeRemainingTillPop;

	void Awake () {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
		worldCam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
		uiCam = GameObject.FindWithTag("uiCamera").GetComponent<Camera>();
		
		popSize = (int)(Screen.width * gc.uiRoot.pixelSizeAdjustment * 0.2f);
		// The spawn area is a fifth of the screen minus half a pop. At 1080 wide: popSize is 216,
		// (int)(1080 - 108) is 972, and 972 / 5 is 194.
		playfieldWidth = (int)(Screen.width * gc.uiRoot.pixelSizeAdjustment - popSize / 2) / 5;
		playfieldHeight = (int)(Screen.height * gc.uiRoot.pixelSizeAdjustment - popSize / 2) / 5;
		pop.width = popSize;
		pop.height = popSize;
		circles[0].width = popSize;
		circles[0].height = popSize;
		circles[1].width = popSize;
		circles[1].height = popSize;
		circles[0].transform.Rotate(Vector3.forward * Random.Range(0f, 180f));
		circles[1].transform.Rotate(Vector3.forward * -Random.Range(0f, 180f));
	}
	
	void Update () {
		circles[0].transform.Rotate(Vector3.forward * rotateSpeed * RealTime.deltaTime);
		circles[1].transform.Rotate(Vector3.forward * -rotateSpeed * RealTime.deltaTime);
		// The countdown uses Time.deltaTime, so it pauses with Time.timeScale.
		timeRemainingTillPop -= Time.deltaTime;
		if (timeRemainingTillPop <= 0f) {
			PopThisPop();
		}
	}
	
	void OnDisable () {
		transform.localPosition = new Vector3(-1000, 0, 0);
	}
	
	public void PopThisPop () {
		GameObject go = CFX_SpawnSystem.GetNextObject(gc.GetRandomPopEffectForColor(lastColor), false);
		Vector3 newPopParticlesPosition = transform.position;
		newPopParticlesPosition.z = 2f;
		newPopParticlesPosition = uiCam.WorldToScreenPoint(newPopParticlesPosition);
		newPopParticlesPosition = worldCam.ScreenToWorldPoint(newPopParticlesPosition);
		newPopParticlesPosition.z = -1;
		go.transform.position = newPopParticlesPosition;
		go.SetActive(true);
		// Deactivating stops Update, so each Setup gives a single burst.
		gameObject.SetActive(false);
	}
	
	float GetHalfScreenPlusHalfPop () {
		return ((Screen.height * gc.uiRoot.pixelSizeAdjustment) / 2f) + (popSize / 2);
	}
	
	public void Setup (float _timeRemainingTillPop, GameController.PopColors _popColor) {
		lastColor = _popColor;
		timeRemainingTillPop = _timeRemainingTillPop;
		// With the integer Random.Range the upper bound is excluded; for a width of 194 x falls in
		// -97 to 96.
		transform.localPosition = new Vector3(Random.Range(-(playfieldWidth/2), (playfieldWidth/2)), Random.Range(-(playfieldHeight/2), (playfieldHeight/2)), 0);
		Color popColor = gc.GetPopColor(_popColor, 1f);
		circles[1].color = popColor;
		circles[0].color = popColor;
		pop.color = popColor;
	}
}
