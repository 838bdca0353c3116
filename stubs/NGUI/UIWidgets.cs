// Stand-in for NGUI's widgets, panel and root: they hold what the game sets; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget {
	public string text = "";
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);
	public Color effectColor = new Color(0f, 0f, 0f, 1f);
}

public class UISprite : UIWidget {
}

public class UITexture : UIWidget {
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour {
	public float alpha = 1f;

	// Nothing is drawn, so there is nothing to rebuild.
	public void Refresh() {
	}
}

public class UIRoot : MonoBehaviour {
	// The root is scaled so the screen's height spans 2 world units; the adjustment is the
	// number of UI units per screen pixel that follows from that scale.
	public float pixelSizeAdjustment {
		get {
			float scale = transform.localScale.y;
			if (scale == 0f || Screen.height == 0) {
				return 1f;
			}
			return 2f / (scale * Screen.height);
		}
	}
}
