/*
 * Plays a showcase pop every 4 real seconds while its panel is almost transparent. Each pop spawns
 * the colour's effect, plays the pop sound and shows a points label. Awake creates the label once,
 * hidden beside this object, for every pop to reuse.
 */
using UnityEngine;

public class Section2PopPopper : MonoBehaviour {
	public PointsHandler pointsPrefab;
	public GameController.PopColors myColor;
	public int myValue;

	private PointsHandler points;
	private UIPanel panel;
	private float allowPopAtTime;
	private GameController gc;
	private Camera worldCam;
	private Camera uiCam;
	
	// Use this for initialization
	void Awake () {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
		worldCam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
		uiCam = GameObject.FindWithTag("uiCamera").GetComponent<Camera>();
		
		panel = gameObject.GetComponent<UIPanel>();
		allowPopAtTime = 0f;
		points = (PointsHandler) Instantiate(pointsPrefab, Vector3.zero, Quaternion.identity);
		points.transform.parent = transform.parent;
		points.transform.localScale = Vector3.one;
		points.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		// allowPopAtTime starts at 0, so the first pop fires on the first frame the panel alpha is
		// below 0.1.
		if (Time.realtimeSinceStartup > allowPopAtTime && panel.alpha < 0.1f) {
			allowPopAtTime = Time.realtimeSinceStartup + 4f;
			GameObject go = CFX_SpawnSystem.GetNextObject(gc.GetRandomPopEffectForColor(myColor), false);
			Vector3 newPopParticlesPosition = transform.position;
			newPopParticlesPosition.z = 2f;
			// This carries the UI camera's on-screen point over to the main camera's world space.
			newPopParticlesPosition = uiCam.WorldToScreenPoint(newPopParticlesPosition);
			newPopParticlesPosition = worldCam.ScreenToWorldPoint(newPopParticlesPosition);
			newPopParticlesPosition.z = -1;
			go.transform.position = newPopParticlesPosition;
			go.SetActive(true);
			
			gc.sp.Play_Pop();
			points.Setup(transform.position, myValue, myColor);
			points.gameObject.SetActive(true);
		}
	}
}
