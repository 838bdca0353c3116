// Stand-in for NGUI's tweens: they hold their settings; nothing is animated.
using UnityEngine;

/// <summary>
/// Unlike NGUI's, this has no Update, so enabling it changes nothing.
/// </summary>
public abstract class UITweener : MonoBehaviour {
	public enum Style {
		Once,
		Loop,
		PingPong,
	}

	public float delay = 0f;
	public float duration = 1f;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
}

public class TweenHeight : UITweener {
	public int from = 100;
	public int to = 100;
}

public class TweenWidth : UITweener {
	public int from = 100;
	public int to = 100;
}
