using UnityEngine;

/// <summary>
/// Switches panels in real time, so it runs while the time scale is 0 too: fades the old panel out,
/// turns it off, turns the new one on and fades it in, then turns itself off. Its bubbles pop at
/// random moments of the transition.
/// </summary>
public class PanelTransitionHandler : MonoBehaviour {
	public UIPanel oldPanel;
	public UIPanel newPanel;
	public TransitionPopHandler[] transitionPops;
	private float fadeTime = 0.5f;
	private float timer;
	private bool switched;

	void OnEnable () {
		timer = 0f;
		switched = false;
		for (int i = 0; i < transitionPops.Length; i++) {
			transitionPops[i].gameObject.SetActive(true);
			transitionPops[i].Setup(Random.Range(0f, fadeTime * 2f), (GameController.PopColors)Random.Range(0, (int)GameController.PopColors.count));
		}
	}

	void Update () {
		timer += RealTime.deltaTime;
		if (timer < fadeTime) {
			oldPanel.alpha = 1f - timer / fadeTime;
			return;
		}
		if (!switched) {
			switched = true;
			oldPanel.gameObject.SetActive(false);
			oldPanel.alpha = 1f;
			newPanel.alpha = 0f;
			newPanel.gameObject.SetActive(true);
		}
		newPanel.alpha = Mathf.Min((timer - fadeTime) / fadeTime, 1f);
		if (timer >= fadeTime * 2f) {
			gameObject.SetActive(false);
		}
	}
}
