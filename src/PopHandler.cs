/*
 * Drives one rising or falling pop: Setup places and colours it, and Update spins its rings,
 * scrolls its line texture and moves it each frame. A press pops it, and PopThisPop then
 * recursively pops every PopHandler whose collider overlaps, passing a growing depth that serves
 * as the chain length for points and the highest chain. LateUpdate deactivates the pop once it has
 * popped or has left the screen, and OnEnable clears the popped flag for reuse.
 */
using UnityEngine;

public class PopHandler : MonoBehaviour {
	public UISprite pop;
	public UITexture line;
	public UISprite[] circles;
	public bool popped;
	private float uvScrollSpeed = -4f;
	private float rotateSpeed = 90f;
	
	private float speed;
	private Rect uvRect;
	private bool rising;
	private CircleCollider2D col;
	private Collider2D[] popResults = new Collider2D[30];
	private int popSize;
	private int playfieldWidth;
	private float unifiedSpeed;
	private GameController gc;
	private GameController.PopColors lastColor;
	private Camera worldCam;
	private Camera uiCam;
	private int popHits;

	void Awake () {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
		worldCam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
		uiCam = GameObject.FindWithTag("uiCamera").GetComponent<Camera>();
		
		col = gameObject.GetComponent<CircleCollider2D>();
		uvRect = line.uvRect;
		// Units per second at speed 1 are 10% of the screen height in UI pixels. Sizes scale with
		// screen width: at 1080 wide and adjustment 1, popSize is 216, playfieldWidth is 864 and
		// the collider radius is (int)(189/2) = 94.
		unifiedSpeed = Screen.height * gc.uiRoot.pixelSizeAdjustment * 0.1f;
		popSize = (int)(Screen.width * gc.uiRoot.pixelSizeAdjustment * 0.2f);
		playfieldWidth = (int)(Screen.width * gc.uiRoot.pixelSizeAdjustment) - popSize;
		pop.width = popSize;
		pop.height = popSize;
		circles[0].width = popSize;
		circles[0].height = popSize;
		circles[1].width = popSize;
		circles[1].height = popSize;
		col.radius = (int)((popSize*0.875f)/2f);
		circles[0].transform.Rotate(Vector3.forward * Random.Range(0f, 180f));
		circles[1].transform.Rotate(Vector3.forward * -Random.Range(0f, 180f));
	}

	void Update () {
		circles[0].transform.Rotate(Vector3.forward * rotateSpeed * RealTime.deltaTime);
		circles[1].transform.Rotate(Vector3.forward * -rotateSpeed * RealTime.deltaTime);
		
		uvRect.y += uvScrollSpeed * RealTime.deltaTime;
		line.uvRect = uvRect;
		Vector3 newPos = transform.localPosition;
		// Only this movement uses Time.deltaTime, so it follows Time.timeScale and stops when the
		// scale is 0.
		newPos.y += (rising ? 1 : -1) * ((unifiedSpeed * speed) * Time.deltaTime);
		transform.localPosition = newPos;
	}

	void LateUpdate () {
		if (popped) {
			gameObject.SetActive(false);
		} else if (Mathf.Abs(transform.localPosition.y) > GetHalfScreenPlusHalfPop()) {
			gameObject.SetActive(false);
		}
	}
	
	void OnEnable () {
		popped = false;
	}
	
	void OnDisable () {
		transform.localPosition = new Vector3(-1000, 0, 0);
	}

	//Touch
	void OnPress (bool isPressed) {
		// Presses only count at normal time scale. Only the touched pop lowers levelPopsRemaining,
		// and never below zero; pops caught in the chain reaction leave it unchanged.
		if (isPressed && Time.timeScale == 1f) {
			PopThisPop(0);
			if (gc.levelPopsRemaining > 0) {
				gc.levelPopsRemaining--;
			}
		}
	}

	//Recursion'
	public void PopThisPop (int _depth) {
		if (!popped) {
			gc.sp.Play_Pop();
			// The flag is set before the neighbour search, so overlapping pops that reach this one
			// again return at once and the recursion ends.
			popped = true;
			GameObject go = CFX_SpawnSystem.GetNextObject(gc.GetRandomPopEffectForColor(lastColor), false);
			Vector3 newPopParticlesPosition = transform.position;
			newPopParticlesPosition.z = 2f;
			// This maps the pop's on-screen point from the UI camera into the main camera's world
			// space, so the effect appears over the pop.
			newPopParticlesPosition = uiCam.WorldToScreenPoint(newPopParticlesPosition);
			newPopParticlesPosition = worldCam.ScreenToWorldPoint(newPopParticlesPosition);
			newPopParticlesPosition.z = -1;
			go.transform.position = newPopParticlesPosition;
			go.SetActive(true);
			PointsHandler ph = gc.GetAvailablePoints();
			// Depth 0 from a touch shows 1 point; each neighbour it sets off is called with depth
			// 1 and shows 2, and so on.
			ph.Setup(transform.position, _depth + 1, lastColor);
			gc.highestChain = Mathf.Max(gc.highestChain, (_depth + 1));
			ph.gameObject.SetActive(true);
			RaycastForPops(_depth + 1);
		}
	}

	void RaycastForPops (int _depth) {
		// col.radius is in local units, so it is scaled by the UI root scale. popResults holds 30
		// entries, which caps the hits per pop; this pop's own collider is among them and returns
		// early.
		popHits = Physics2D.OverlapCircleNonAlloc(col.transform.position, col.radius*gc.uiRoot.transform.localScale.x, popResults);
		for (int i = 0; i < popHits; i++) {
			PopHandler otherPH = popResults[i].GetComponent<PopHandler>();
			if (otherPH != null) {
				otherPH.PopThisPop(_depth);
			}
		}
	}
	
	float GetHalfScreenPlusHalfPop () {
		return ((Screen.height * gc.uiRoot.pixelSizeAdjustment) / 2f) + (popSize / 2);
	}

	//Setup
	void SetColor (GameController.PopColors _popColor) {
		lastColor = _popColor;
		Color popColor = gc.GetPopColor(_popColor, 1f);
		circles[1].color = popColor;
		circles[0].color = popColor;
		line.color = popColor;
		pop.color = popColor;
	}
	
	void SetColorWhite () {
		Color popColor = Color.white;
		circles[1].color = popColor;
		circles[0].color = popColor;
		line.color = popColor;
		pop.color = popColor;
	}
	
	public void Setup (bool _rising, float _xFactor01, float _speed, GameController.PopColors _popColor) {
		rising = _rising;
		speed = _speed;
		transform.localRotation = _rising ? Quaternion.identity : Quaternion.AngleAxis(180f, Vector3.forward);
		// Rising pops start just below the bottom edge and falling ones just above the top, turned
		// 180 degrees. x spans the playfield, so an xFactor of 0.5 gives 0.
		transform.localPosition = new Vector3(Mathf.Lerp(-(playfieldWidth / 2), playfieldWidth / 2, _xFactor01), (_rising ? -1 : 1) * GetHalfScreenPlusHalfPop(), 0);
		SetColor(_popColor);
		line.alpha = 0.4f;
	}
}
