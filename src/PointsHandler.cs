using UnityEngine;

/// <summary>
/// The points a pop earns: shows "+N" (N = 10 x chain depth) where the pop was, in its colour, and
/// adds N to the score. It then rises and fades for a second of real time and turns itself off, so
/// the pool can reuse it.
/// </summary>
public class PointsHandler : MonoBehaviour {
	private float showTime = 1f;
	private float riseSpeed = 100f;
	private float timer;
	private UILabel label;
	private GameController gc;

	void Awake () {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
		label = gameObject.GetComponent<UILabel>();
	}

	void Update () {
		timer += RealTime.deltaTime;
		Vector3 newPos = transform.localPosition;
		newPos.y += riseSpeed * RealTime.deltaTime;
		transform.localPosition = newPos;
		label.alpha = 1f - Mathf.Min(timer / showTime, 1f);
		if (timer >= showTime) {
			gameObject.SetActive(false);
		}
	}

	public void Setup (Vector3 position, int chainDepth, GameController.PopColors color) {
		int points = 10 * chainDepth;
		gc.score += points;
		transform.position = position;
		label.text = "+" + points.ToString();
		label.color = gc.GetPopColor(color, 1f);
		timer = 0f;
	}
}
