using UnityEngine;

/// <summary>
/// Sets its label to "v" followed by the game version.
/// </summary>
public class VersionLabelHandler : MonoBehaviour {
	private GameController gc;

	void Awake () {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
		gameObject.GetComponent<UILabel>().text = "v" + gc.GameVersion;
	}
}
