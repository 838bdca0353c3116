using UnityEngine;

/// <summary>
/// A row of the friends' leaderboard. Once the profile image for urlToGet is in a file, the file is
/// loaded into the avatar, once.
/// </summary>
public class FriendScoreHandler : MonoBehaviour {
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UITexture avatarTexture;
	[HideInInspector]
	public string urlToGet;
	private string loadedUrl;
	private GameController gc;

	void Awake () {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
	}

	void Update () {
		string path;
		if (urlToGet != null && urlToGet != loadedUrl && gc.contentToFileDictionary.TryGetValue(gc.GetIDFromContentURI(urlToGet), out path)) {
			loadedUrl = urlToGet;
			Texture2D avatar = new Texture2D(2, 2);
			avatar.LoadImage(System.IO.File.ReadAllBytes(path));
			avatarTexture.mainTexture = avatar;
		}
	}
}
