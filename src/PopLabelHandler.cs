using UnityEngine;

/// <summary>
/// Makes a label wander by moving it toward random points in a square the width of the screen.
/// </summary>
public class PopLabelHandler : MonoBehaviour {
	private Vector3 destPos, newDir;
	private float speed = 3f;

	void Awake () {
		transform.localPosition = Vector3.zero;
		ResetDestPos();
	}

	void Update () {
		// The step is 3 units per frame and does not depend on frame time.
		transform.localPosition = Vector3.MoveTowards(transform.localPosition, destPos, speed);
		if (transform.localPosition == destPos) {
			ResetDestPos();
		}
	}
	
	void ResetDestPos () {
		destPos = new Vector3(Random.Range(-(Screen.width/2f), (Screen.width/2f)), Random.Range(-(Screen.width/2f), (Screen.width/2f)), 0);
	}
}
