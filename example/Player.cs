// The host's part of the start: a new start of the game, its frames, and what a player does (click,
// tap, the back key, suspending the app) and sees.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Player
{
	public const float FrameTime = 1f / 60f;
	public static GameController gc;

	// A new start, as a new process finds the engine and the plug-ins; PlayerPrefs from the file.
	public static GameController Start(string songsFolder, string prefsFile)
	{
		EngineHost.Reset();
		PlayGameServices.reset();
		AdMob.reset();
		UnityAds.reset();
		FacebookAndroid.reset();
		EtceteraAndroid.reset();
		CFX_SpawnSystem.reset();
		Localization.Reset();
		EngineHost.UsePrefsFile(prefsFile);
		gc = Scene.Build(songsFolder);
		EngineHost.Step(FrameTime);
		return gc;
	}

	// Runs the seconds' frames at 60 a second, until the game quits.
	public static void Wait(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / FrameTime) && !EngineHost.quitRequested; i++)
			EngineHost.Step(FrameTime);
	}

	// A panel change covers the screen: a click during it reaches nothing.
	public static bool Click(string name)
	{
		GameObject target = GameObject.Find(name);
		if (target == null || gc.panelTransitionHandler.gameObject.activeSelf)
			return false;
		target.SendMessage("OnClick");
		return true;
	}

	// Touches the point X,Y of the game panel: the bubble there is pressed, then released.
	public static bool Tap(float x, float y)
	{
		Collider2D[] hits = new Collider2D[1];
		if (Physics2D.OverlapCircleNonAlloc(gc.gamePanel.transform.TransformPoint(new Vector3(x, y, 0f)), 0f, hits) == 0)
			return false;
		hits[0].gameObject.SendMessage("OnPress", true);
		hits[0].gameObject.SendMessage("OnPress", false);
		return true;
	}

	public static void BackKey()
	{
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step(FrameTime);
	}

	// The app is suspended (true) or brought back (false).
	public static void Suspend(bool suspended)
	{
		EngineHost.Broadcast("OnApplicationFocus", !suspended);
		EngineHost.Broadcast("OnApplicationPause", suspended);
	}

	// The active panels, each active label's name and text, each level's lock and stars, the stars won,
	// each active bubble's position and colour.
	public static string Show()
	{
		StringBuilder s = new StringBuilder("panels:");
		foreach (GameObject panel in new[] { gc.mainMenuPanel, gc.exitGamePanel, gc.tutorialPanel, gc.levelSelectPanel, gc.levelPreviewPanel, gc.gamePanel, gc.gameMenuPanel, gc.levelCompletedPanel, gc.languagePanel })
			if (panel.activeInHierarchy)
				s.Append(" " + panel.name);
		s.AppendLine();
		Describe(gc.uiRoot.transform, s);
		return s.ToString();
	}

	static void Describe(Transform t, StringBuilder s)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		UILabel label = t.GetComponent<UILabel>();
		if (label != null)
			s.AppendLine("label " + label.name + ": " + label.text);
		LevelHandler level = t.GetComponent<LevelHandler>();
		if (level != null)
			s.AppendLine("level " + t.name + ": " + (level.lockSprite.activeSelf ? "locked" : "open") + ", stars " + Stars(level.stars));
		LevelCompletedPanelHandler completed = t.GetComponent<LevelCompletedPanelHandler>();
		if (completed != null)
			s.AppendLine("stars " + Stars(completed.stars));
		PopHandler bubble = t.GetComponent<PopHandler>();
		if (bubble != null)
			s.AppendLine(string.Format(CultureInfo.InvariantCulture, "bubble {0:F0} {1:F0} {2}", t.localPosition.x, t.localPosition.y, ColourOf(bubble.pop.color)));
		for (int i = 0; i < t.childCount; i++)
			Describe(t.GetChild(i), s);
	}

	static int Stars(UISprite[] stars)
	{
		return Array.FindAll(stars, star => star.gameObject.activeSelf).Length;
	}

	static GameController.PopColors ColourOf(Color color)
	{
		GameController.PopColors found = GameController.PopColors.WHITE;
		for (GameController.PopColors c = 0; c < GameController.PopColors.count; c++)
			if (gc.GetPopColor(c).Equals(color))
				found = c;
		return found;
	}

	// One typed command; false when it is not understood.
	public static bool Run(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 1 ? words[1] : "";
		string[] numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.Length == 0 ? "" : words[0]) {
			case "wait":
				if (!float.TryParse(rest, CultureInfo.InvariantCulture, out float seconds))
					return false;
				Wait(seconds);
				return true;
			case "click":
				if (!Click(rest))
					Console.WriteLine("no active object named " + rest + ", or a panel change covers it");
				return true;
			case "tap":
				if (numbers.Length < 2 || !float.TryParse(numbers[0], CultureInfo.InvariantCulture, out float x) || !float.TryParse(numbers[1], CultureInfo.InvariantCulture, out float y))
					return false;
				if (!Tap(x, y))
					Console.WriteLine("no bubble there");
				return true;
			case "key":
				if (rest != "escape")
					return false;
				BackKey();
				return true;
			case "pause":
			case "resume":
				Suspend(words[0] == "pause");
				return true;
			case "show":
				Console.Write(Show());
				return true;
		}
		return false;
	}
}
