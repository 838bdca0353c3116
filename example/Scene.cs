// The host's part of the start: builds the game's scene in code, as the editor would have, with every
// field that the game reads wired, and registers the level scenes "1".."20". Sound effects, particle
// effects and missing songs are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Scene
{
	public static GameController Build(string songsFolder)
	{
		EngineHost.BeginBuild();
		GameObject gcObject = Make("GameController", null);
		GameController gc = gcObject.AddComponent<GameController>();
		gc.gc = gc;
		gc.GameVersion = "1.0";
		gc.li = gcObject.AddComponent<LevelInfo>();
		gc.sp = gcObject.AddComponent<SoundPlayer>();
		gc.sp.menuButtonTouched = Blank("menuButtonTouched", 0.2f);
		gc.sp.menuBackTouched = Blank("menuBackTouched", 0.2f);
		gc.sp.pop = Blank("pop", 0.2f);
		gc.sp.crowdCheer = Blank("crowdCheer", 2f);
		gc.sp.cartoonFailure = Blank("cartoonFailure", 2f);

		Camera mainCamera = Add<Camera>("Main Camera", null);
		mainCamera.gameObject.tag = "MainCamera";
		mainCamera.orthographicSize = 5f;
		GameObject root = Make("UI Root", null);
		root.transform.localScale = Vector3.one * (2f / 1280f);
		gc.uiRoot = root.AddComponent<UIRoot>();
		Transform ui = root.transform;
		Add<Camera>("UI Camera", ui).gameObject.tag = "uiCamera";

		gc.popPrefab = BubblePrefab();
		GameObject points = Make("Points", null);
		points.AddComponent<UILabel>();
		gc.pointsPrefab = points.AddComponent<PointsHandler>();
		EngineHost.MakePrefab(points);
		gc.popEffects_Green = Effects("Green");
		gc.popEffects_Cyan = Effects("Cyan");
		gc.popEffects_Yellow = Effects("Yellow");
		gc.popEffects_White = Effects("White");
		gc.popEffects_Purple = Effects("Purple");
		gc.popEffects_Red = Effects("Red");

		UIPanel mainMenu = Add<UIPanel>("MainMenuPanel", ui);
		UIPanel exitGame = Add<UIPanel>("ExitGamePanel", ui, false);
		UIPanel tutorial = Add<UIPanel>("TutorialPanel", ui, false);
		UIPanel levelSelect = Add<UIPanel>("LevelSelectPanel", ui, false);
		UIPanel levelPreview = Add<UIPanel>("LevelPreviewPanel", ui, false);
		UIPanel game = Add<UIPanel>("GamePanel", ui, false);
		UIPanel levelCompleted = Add<UIPanel>("LevelCompletedPanel", ui, false);
		UIPanel language = Add<UIPanel>("LanguagePanel", ui, false);
		gc.mainMenuPanel = mainMenu.gameObject;
		gc.exitGamePanel = exitGame.gameObject;
		gc.tutorialPanel = tutorial.gameObject;
		gc.levelSelectPanel = levelSelect.gameObject;
		gc.levelPreviewPanel = levelPreview.gameObject;
		gc.gamePanel = game.gameObject;
		gc.levelCompletedPanel = levelCompleted.gameObject;
		gc.languagePanel = language.gameObject;

		// Main menu; its back key opens the exit panel.
		Label("VersionLabel", mainMenu.transform, "").gameObject.AddComponent<VersionLabelHandler>();
		UILabel title = Label("TitleLabel", mainMenu.transform, "Pop");
		title.transform.localPosition = new Vector3(-80f, 400f, 0f);
		QuickAnchorX titleBubble = Add<QuickAnchorX>("TitleBubble", mainMenu.transform);
		titleBubble.source = title;
		titleBubble.offset = 180f;
		Label("PopLabel", mainMenu.transform, "Pop!").gameObject.AddComponent<PopLabelHandler>();
		Button("PlayButton", mainMenu.transform, gc, "ChangePanels", levelSelect);
		Button("TutorialButton", mainMenu.transform, gc, "ChangePanels", tutorial);
		UIButton languageButton = Button("LanguageButton", mainMenu.transform, gc, "ChangePanels", language);
		Label("LanguageChanger", languageButton.transform, "").gameObject.AddComponent<LanguageChanger>();
		Back(mainMenu, exitGame);

		Button("YesButton", exitGame.transform, gc, "ExitGame");
		Back(exitGame, mainMenu);

		// Tutorial: four sections, the second with the demo pop, and the top-panel objects.
		TutorialPanelHandler steps = tutorial.gameObject.AddComponent<TutorialPanelHandler>();
		steps.Sections = new GameObject[4];
		for (int i = 0; i < steps.Sections.Length; i++) {
			steps.Sections[i] = Make("Section" + (i + 1), tutorial.transform);
			Button("GotItButton", steps.Sections[i].transform, steps, "ClickedGotIt");
		}
		UIPanel popperPanel = Add<UIPanel>("Section2Popper", steps.Sections[1].transform);
		popperPanel.alpha = 0f;
		Section2PopPopper popper = popperPanel.gameObject.AddComponent<Section2PopPopper>();
		popper.pointsPrefab = gc.pointsPrefab;
		popper.myColor = GameController.PopColors.CYAN;
		popper.myValue = 3;
		steps.topPanelObjects = new[] { Make("TopPanelTitle", tutorial.transform), Make("TopPanelScore", tutorial.transform), Make("TopPanelMenu", tutorial.transform) };
		Back(tutorial, mainMenu);

		levelSelect.gameObject.AddComponent<gcOnEnable>();
		for (int i = 1; i <= 20; i++)
			LevelButton(levelSelect.transform, i);
		Back(levelSelect, mainMenu);

		Button("StartButton", levelPreview.transform, gc, "ChangePanels", game);
		Back(levelPreview, levelSelect);

		// Game: the HUD, the menu button and the pause menu.
		GameTopPaneHandler top = Add<GameTopPaneHandler>("TopPanel", game.transform);
		game.gameObject.AddComponent<GamePanelHandler>().gameTopPanelHandler = top;
		gc.scoreLabel = Label("ScoreLabel", top.transform, "0");
		gc.timeLeftLabel = Label("TimeLeftLabel", top.transform, "");
		gc.popsRemainingLabels = new[] { Label("PopsRemainingLabel", top.transform, ""), Label("PopsRemainingCaption", top.transform, "Pops") };
		gc.pleaseWaitLabel = Label("PleaseWaitLabel", game.transform, "", false);
		Button("MenuButton", top.transform, top, "HandlePress");
		gc.gameMenuHiderSprite = Add<UISprite>("MenuHider", game.transform, false);
		gc.gameMenuPanel = Make("GameMenuPanel", game.transform, false);
		gc.gameMenuPanel.AddComponent<UIPanel>();
		CloseMenuButton("ResumeButton", gc.gameMenuPanel);
		UIButton quitButton = CloseMenuButton("QuitButton", gc.gameMenuPanel).gameObject.AddComponent<UIButton>();
		quitButton.onClick.Add(new EventDelegate(gc, "StopGame"));
		quitButton.onClick.Add(new EventDelegate(gc, "ChangePanels", new EventDelegate.Parameter(levelSelect)));

		LevelCompletedPanelHandler completed = levelCompleted.gameObject.AddComponent<LevelCompletedPanelHandler>();
		completed.scoreLabel = Label("LevelScoreLabel", levelCompleted.transform, "");
		completed.bestScoreLabel = Label("BestScoreLabel", levelCompleted.transform, "");
		completed.passedLabel = Label("PassedLabel", levelCompleted.transform, "Passed!", false);
		completed.failedLabel = Label("FailedLabel", levelCompleted.transform, "Failed", false);
		completed.starRequirements = new UILabel[3];
		completed.stars = new UISprite[3];
		completed.deadStars = new UISprite[3];
		for (int i = 0; i < 3; i++) {
			completed.starRequirements[i] = Label("StarRequirement" + (i + 1), levelCompleted.transform, "");
			completed.stars[i] = Add<UISprite>("Star" + (i + 1), levelCompleted.transform);
			completed.deadStars[i] = Add<UISprite>("DeadStar" + (i + 1), levelCompleted.transform);
		}
		completed.scrollView = Add<UIScrollView>("ScrollView", levelCompleted.transform);
		completed.grid = Add<UIGrid>("Grid", completed.scrollView.transform);
		completed.noScoresLabel = Label("NoScoresLabel", levelCompleted.transform, "No scores yet", false);
		completed.friendScoreItems = new List<FriendScoreHandler>();
		for (int i = 0; i < 25; i++) {
			FriendScoreHandler row = Add<FriendScoreHandler>("FriendRow", completed.grid.transform);
			row.rankLabel = Label("RankLabel", row.transform, "");
			row.nameLabel = Label("NameLabel", row.transform, "");
			row.scoreLabel = Label("ScoreLabel", row.transform, "");
			row.avatarTexture = Add<UITexture>("Avatar", row.transform);
			completed.friendScoreItems.Add(row);
		}
		Button("ShareButton", levelCompleted.transform, gc, "DoFacebookAdvertisement", new EventDelegate.Parameter(completed.scoreLabel, "text"));
		Back(levelCompleted, levelSelect);

		// Language: the grid that fills itself with one button per language, and the top panel.
		LanguagePanelHandler languages = language.gameObject.AddComponent<LanguagePanelHandler>();
		languages.scrollView = Add<UIScrollView>("ScrollView", language.transform);
		languages.grid = Add<UIGrid>("Grid", languages.scrollView.transform);
		GameObject languagePrefab = Make("LanguageButton", null);
		languagePrefab.AddComponent<UILabel>();
		languages.languagePrefab = languagePrefab.AddComponent<LanguageHandler>();
		languagePrefab.AddComponent<UIButton>().onClick.Add(new EventDelegate(languages.languagePrefab, "ButtonPress"));
		EngineHost.MakePrefab(languagePrefab);
		LanguageTopPanelHandler languageTop = Add<LanguageTopPanelHandler>("TopPanel", language.transform);
		languageTop.titleLabel = Label("TitleLabel", languageTop.transform, Localization.Get("Language").ToUpper());
		Button("BackButton", languageTop.transform, languageTop, "HandleBackPress");

		gc.panelTransitionHandler = Add<PanelTransitionHandler>("PanelTransition", ui, false);
		gc.panelTransitionHandler.transitionPops = new TransitionPopHandler[6];
		for (int i = 0; i < 6; i++) {
			TransitionPopHandler bubble = Add<TransitionPopHandler>("TransitionPop", gc.panelTransitionHandler.transform, false);
			bubble.pop = Add<UISprite>("Pop", bubble.transform);
			bubble.circles = Circles(bubble.transform);
			gc.panelTransitionHandler.transitionPops[i] = bubble;
		}

		for (int i = 1; i <= 20; i++) {
			string level = i.ToString();
			EngineHost.RegisterScene(level, () => LoadLevel(songsFolder, level));
		}
		EngineHost.EndBuild();
		return gc;
	}

	static PopHandler BubblePrefab()
	{
		GameObject bubble = Make("Pop", null);
		bubble.AddComponent<CircleCollider2D>();
		PopHandler pop = bubble.AddComponent<PopHandler>();
		pop.pop = Add<UISprite>("Sprite", bubble.transform);
		pop.line = Add<UITexture>("Line", bubble.transform);
		pop.circles = Circles(bubble.transform);
		EngineHost.MakePrefab(bubble);
		return pop;
	}

	static void LevelButton(Transform parent, int number)
	{
		GameObject button = Make(number.ToString(), parent);
		button.transform.localPosition = new Vector3((number - 1) % 4 * 160f - 240f, 400f - (number - 1) / 4 * 160f, 0f);
		LevelHandler level = button.AddComponent<LevelHandler>();
		button.AddComponent<UIButton>().onClick.Add(new EventDelegate(level, "HandleButton"));
		level.popColor = (GameController.PopColors)((number - 1) % (int)GameController.PopColors.count);
		level.pop = Add<UISprite>("Pop", button.transform);
		level.pop.gameObject.AddComponent<TweenScale>();
		level.circles = Circles(button.transform);
		level.levelLabel = Label("LevelLabel", button.transform, number.ToString());
		level.levelLabel.gameObject.AddComponent<TweenScale>();
		level.lockSprite = Make("Lock", button.transform);
		level.stars = new[] { Add<UISprite>("Star1", button.transform, false), Add<UISprite>("Star2", button.transform, false), Add<UISprite>("Star3", button.transform, false) };
	}

	// A button that closes the menu.
	static UIButtonActivate CloseMenuButton(string name, GameObject menu)
	{
		UIButtonActivate close = Add<UIButtonActivate>(name, menu.transform);
		close.target = menu;
		close.state = false;
		return close;
	}

	// The panel's back key and BackButton go to returnPanel.
	static void Back(UIPanel panel, UIPanel returnPanel)
	{
		TopPanelBackHandler back = panel.gameObject.AddComponent<TopPanelBackHandler>();
		back.returnPanel = returnPanel;
		Button("BackButton", panel.transform, back, "HandleBackPress");
	}

	// The level's scene: an object tagged "Toon" with the song <songs folder>/<N>.wav, else a blank one.
	static void LoadLevel(string songsFolder, string level)
	{
		GameObject toon = new GameObject("Toon" + level);
		toon.tag = "Toon";
		string path = Path.Combine(songsFolder, level + ".wav");
		toon.AddComponent<Toon>().toon = File.Exists(path) ? Wav(path) : Blank(level, 30f);
	}

	// Reads a 16-bit PCM WAV file.
	static AudioClip Wav(string path)
	{
		byte[] bytes = File.ReadAllBytes(path);
		int channels = 1, frequency = 22050;
		for (int at = 12; at + 8 <= bytes.Length; ) {
			string chunk = Encoding.ASCII.GetString(bytes, at, 4);
			int size = Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8);
			if (chunk == "fmt ") {
				if (BitConverter.ToInt16(bytes, at + 8) != 1 || BitConverter.ToInt16(bytes, at + 22) != 16)
					break;
				channels = BitConverter.ToInt16(bytes, at + 10);
				frequency = BitConverter.ToInt32(bytes, at + 12);
			} else if (chunk == "data") {
				float[] data = new float[size / 2];
				for (int i = 0; i < data.Length; i++)
					data[i] = BitConverter.ToInt16(bytes, at + 8 + i * 2) / 32768f;
				AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), data.Length / channels, channels, frequency, false);
				clip.SetData(data, 0);
				return clip;
			}
			at += 8 + size + (size & 1);
		}
		throw new InvalidDataException(path + " is not a 16-bit PCM WAV file");
	}

	// A blank (silent) placeholder clip.
	static AudioClip Blank(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 22050), 1, 22050, false);
	}

	static GameObject[] Effects(string colour)
	{
		GameObject[] effects = { Make("PopEffect" + colour + "1", null), Make("PopEffect" + colour + "2", null) };
		foreach (GameObject effect in effects)
			EngineHost.MakePrefab(effect);
		return effects;
	}

	static UISprite[] Circles(Transform parent)
	{
		return new[] { Add<UISprite>("Circle1", parent), Add<UISprite>("Circle2", parent) };
	}

	static UILabel Label(string name, Transform parent, string text, bool active = true)
	{
		UILabel label = Add<UILabel>(name, parent, active);
		label.text = text;
		return label;
	}

	// A button whose click calls method on target; a UnityEngine.Object argument is passed as it is.
	static UIButton Button(string name, Transform parent, MonoBehaviour target, string method, params object[] args)
	{
		UIButton button = Add<UIButton>(name, parent);
		button.onClick.Add(new EventDelegate(target, method, Array.ConvertAll(args, a => a as EventDelegate.Parameter ?? new EventDelegate.Parameter((UnityEngine.Object)a))));
		return button;
	}

	static T Add<T>(string name, Transform parent, bool active = true) where T : Component, new()
	{
		return Make(name, parent, active).AddComponent<T>();
	}

	static GameObject Make(string name, Transform parent, bool active = true)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.SetActive(active);
		return g;
	}
}
