using System;
using System.IO;
using UnityEngine;
using Xunit;

// One test a job, played through example's scene.
public class JobTests : GameTest
{
	[Fact]
	public void StartShowsTheMenuLoadsSavedScoresAndAsksForSignIn()
	{
		// Level 1 scored 450 in an earlier start, and the test expects that score to be read back
		// from the prefs file by the time Start returns.
		Saved(450);
		Start();
		Assert.True(gc.mainMenuPanel.activeSelf);
		Assert.Equal("v1.0", Label("VersionLabel").text);
		Assert.Equal("Language", Label("LanguageChanger").text);
		Assert.Equal(450, GameData.GetLevelScore(1));
		Assert.False(PlayGameServices.isSignedIn());
		// The language label and the sign-in are expected to change only after about two seconds
		// of frames, not during Start.
		Player.Wait(2.1f);
		Assert.Equal("Idioma", Label("LanguageChanger").text);
		Assert.True(PlayGameServices.isSignedIn());
		// Player.Run is expected to refuse both command lines: a tap with a single number and a
		// wait whose length is not a number.
		Assert.False(Player.Run("tap 1"));
		Assert.False(Player.Run("wait x"));
	}

	[Fact]
	public void PanelsChangeThroughATransitionAndBackKeysLeadToTheExitPanel()
	{
		Start();
		Player.Click("PlayButton");
		// While the transition runs, all its bubbles are up and a second click is expected to be
		// refused.
		Assert.False(Player.Click("TutorialButton"));
		Assert.All(gc.panelTransitionHandler.transitionPops, bubble => Assert.True(bubble.gameObject.activeSelf));
		Player.Wait(0.25f);
		// A quarter second into the fade, the main menu is expected to be about half faded, with
		// an alpha between 0.4 and 0.6.
		Assert.InRange(gc.mainMenuPanel.GetComponent<UIPanel>().alpha, 0.4f, 0.6f);
		// A back key pressed mid-transition does not cancel it: the level select panel still
		// opens, and every transition bubble is hidden afterwards.
		Player.BackKey();
		Player.Wait(1f);
		Assert.True(gc.levelSelectPanel.activeSelf);
		Assert.False(gc.mainMenuPanel.activeSelf || gc.exitGamePanel.activeSelf || gc.panelTransitionHandler.gameObject.activeSelf);
		Assert.All(gc.panelTransitionHandler.transitionPops, bubble => Assert.False(bubble.gameObject.activeSelf));
		Player.BackKey();
		Player.Wait(1.1f);
		Assert.True(gc.mainMenuPanel.activeSelf);
		// From the main menu the back key leads to the exit panel. Its BackButton returns to the
		// menu and its YesButton asks the engine to quit.
		Player.BackKey();
		Player.Wait(1.1f);
		Assert.True(gc.exitGamePanel.activeSelf);
		Clicks("BackButton");
		Assert.True(gc.mainMenuPanel.activeSelf);
		Player.BackKey();
		Player.Wait(1.1f);
		Clicks("YesButton");
		Assert.True(EngineHost.quitRequested);
	}

	[Fact]
	public void LevelSelectShowsLocksAndStarsAndOpensOnlyUnlockedLevels()
	{
		// A best of 650 on level 1 is expected to give two of three stars and to unlock level 2
		// but not level 3. A click on level 3 leaves the select panel open, while level 2 opens
		// its preview and becomes CURRENT_LEVEL.
		Saved(650);
		Start();
		Clicks("PlayButton");
		Assert.Equal(new[] { true, true, false }, Shown(GameObject.Find("1").GetComponent<LevelHandler>().stars));
		Assert.False(GameObject.Find("2").GetComponent<LevelHandler>().lockSprite.activeSelf);
		Assert.True(GameObject.Find("3").GetComponent<LevelHandler>().lockSprite.activeSelf);
		Clicks("3");
		Assert.True(gc.levelSelectPanel.activeSelf);
		Clicks("2");
		Assert.True(gc.levelPreviewPanel.activeSelf);
		Assert.Equal(2, gc.CURRENT_LEVEL);
	}

	[Fact]
	public void ALevelIsAnalysedFromItsSongPlayedAndEndsWhenTheSongIsDone()
	{
		// The song is four seconds of a sine scaled by (i % 7 - 3) / 3. The test expects the
		// analysis to give one entry per second, with spawn times 0 to 3.
		Song(1, 4f, i => Math.Sin(i * 0.01) * (i % 7 - 3) / 3.0);
		Start();
		Clicks("PlayButton", "1", "StartButton");
		// Right after StartButton's transition the analysis has not advanced yet, so the label
		// reads 0%.
		Assert.Equal("Analyzing: 0%", Label("PleaseWaitLabel").text);
		WaitFor(() => gc.GAME_STATE == GameController.GameStates.ACTIVE);
		Assert.False(gc.pleaseWaitLabel.gameObject.activeSelf);
		SoundPlayer sp = gc.sp;
		Assert.Equal(4, sp.analyzedToonSize);
		for (int i = 0; i < 4; i++) {
			Assert.Equal(i, sp.analyzedToon[i].spawnTime);
			Assert.InRange(sp.analyzedToon[i].Speed, 1f, 3f);
			Assert.InRange(sp.analyzedToon[i].XFactor, 0f, 0.9999f);
			Assert.InRange(sp.analyzedToon[i].PopColor, GameController.PopColors.GREEN, GameController.PopColors.RED);
		}
		// The wait adds up to 1.5 + 0.1 s after the level turned ACTIVE, so the 4 s song has 2.4 s
		// left. Over that last 0.1 s a bubble in play must have moved.
		Player.Wait(1.5f);
		PopHandler bubble = gc.popCache.Find(p => p.gameObject.activeSelf);
		float y = bubble.transform.localPosition.y;
		Player.Wait(0.1f);
		Assert.NotEqual(y, bubble.transform.localPosition.y);
		Assert.Equal("2.4s", gc.timeLeftLabel.text);
		Assert.Equal("0", gc.scoreLabel.text);
		// The remaining-pops label is expected hidden on level 1, unlike level 5 with its 40 pops.
		Assert.False(gc.popsRemainingLabels[0].gameObject.activeSelf);
		// The banner is expected only while the level plays. Once the completed panel shows, every
		// bubble is expected to be cleared and the song complete.
		Assert.True(AdMob.bannerShown);
		WaitFor(() => gc.levelCompletedPanel.activeSelf);
		Assert.False(AdMob.bannerShown);
		Assert.True(sp.CurrentToonIsComplete());
		Assert.DoesNotContain(gc.popCache, p => p.gameObject.activeSelf);
	}

	[Fact]
	public void ALevelWithAPopLimitEndsWhenTheLimitRunsOut()
	{
		// Four saved scores let level 5 be played, and it starts with 40 pops.
		Saved(300, 350, 400, 450);
		Start();
		Play(5);
		Assert.Equal("40", gc.popsRemainingLabels[0].text);
		// Each tap on a lone bubble spends one pop. After the 40th, the level is expected to end
		// while its song is still unfinished.
		for (int taps = 0; taps < 40; taps++) {
			Assert.True(TapOn(Row(1, 0.5f)[0]));
			Player.Wait(Player.FrameTime);
		}
		Player.Wait(1.1f);
		Assert.True(gc.levelCompletedPanel.activeSelf);
		Assert.False(gc.sp.CurrentToonIsComplete());
		Assert.DoesNotContain(gc.popCache, p => p.gameObject.activeSelf);
	}

	[Fact]
	public void ATapPopsTheBubbleAndTheBubblesItTouchesScoringByChainDepth()
	{
		Saved(300, 350, 400, 450);
		Start();
		Play(5);
		// The three bubbles sit 0.125 apart, so each touches its neighbours, and the one at 0.9
		// touches none. Tapping the first pops the chain at depths 1, 2 and 3 for 10 + 20 + 30 =
		// 60 points, yet spends only one pop (40 to 39).
		PopHandler[] row = Row(3, 0.3f);
		PopHandler apart = Row(1, 0.9f)[0];
		Assert.True(TapOn(row[0]));
		Assert.Equal(10 + 20 + 30, gc.score);
		Assert.Equal(3, gc.highestChain);
		Assert.Equal(39, gc.levelPopsRemaining);
		Assert.False(apart.popped);
		// Score and pops change at the tap. The labels, the hidden bubbles and the "+10", "+20",
		// "+30" points show only after the next frame, and the points are gone within a second.
		Player.Wait(Player.FrameTime);
		Assert.Equal(new[] { false, false, false }, Shown(row));
		Assert.Equal("60", gc.scoreLabel.text);
		Assert.Equal("39", gc.popsRemainingLabels[0].text);
		Assert.Equal(new[] { "+10", "+20", "+30" }, gc.pointsCache.FindAll(p => p.gameObject.activeSelf).ConvertAll(p => p.GetComponent<UILabel>().text));
		Player.Wait(1f);
		Assert.DoesNotContain(gc.pointsCache, p => p.gameObject.activeSelf);
	}

	[Fact]
	public void ThePauseMenuFreezesTimeAndTheSongResumesAfterItsFadeAndQuitsToLevelSelect()
	{
		// Quitting while the first song is analysed stops its loading, and the next level loads its own.
		Saved(300);
		Start();
		Clicks("PlayButton", "1", "StartButton");
		// The menu is opened and quit while level 1 is still analysed. After 2 s the game is
		// expected STOPPED with the song silent, and level 2 then analyses its own clip named "2".
		Player.Click("MenuButton");
		Player.Wait(0.5f);
		Clicks("QuitButton");
		Player.Wait(2f);
		Assert.Equal(GameController.GameStates.STOPPED, gc.GAME_STATE);
		Assert.False(gc.sp.GetToonAudioSource().isPlaying);
		Clicks("2", "StartButton");
		WaitFor(() => gc.GAME_STATE == GameController.GameStates.ACTIVE);
		Assert.Equal("2", gc.sp.analyzeClip.name);
		AudioSource song = gc.sp.GetToonAudioSource();
		Player.Wait(0.5f);
		Player.Click("MenuButton");
		Player.Wait(Player.FrameTime);
		// With the pause menu up the time scale is 0, so the song time and the bubble position are
		// expected unchanged across a second of frames.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(song.isPlaying);
		float songTime = song.time;
		PopHandler bubble = gc.popCache.Find(p => p.gameObject.activeSelf);
		Vector3 at = bubble.transform.localPosition;
		Player.Wait(1f);
		Assert.Equal(songTime, song.time);
		Assert.Equal(at, bubble.transform.localPosition);
		// After ResumeButton the time scale is still 0 at 0.25 s and back to 1 by 0.6 s, with the
		// song playing again.
		Player.Click("ResumeButton");
		Player.Wait(0.25f);
		Assert.Equal(0f, Time.timeScale);
		Player.Wait(0.35f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(song.isPlaying);
		Player.Click("MenuButton");
		Player.Wait(0.1f);
		// Quitting from the pause menu is expected to restore time scale 1, stop the game and
		// leave no bubble active.
		Clicks("QuitButton");
		Assert.True(gc.levelSelectPanel.activeSelf);
		Assert.False(gc.gamePanel.activeSelf || gc.panelTransitionHandler.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(GameController.GameStates.STOPPED, gc.GAME_STATE);
		Assert.DoesNotContain(gc.popCache, p => p.gameObject.activeSelf);
	}

	[Fact]
	public void TheLevelCompletedPanelSavesTheBestAndShowsStarsAchievementsAndFriends()
	{
		// Ten levels are saved, with level 1 at 0. The chain of 8 scores 10 + 20 + … + 80 = 360,
		// which becomes the best and earns one star. The test expects the red achievement for
		// levels 1–10 but not the green one, and the chain-8 achievement but not chain 9.
		Saved(0, 350, 400, 450, 500, 550, 600, 650, 700, 750);
		ScoreAChainOf8();
		LevelCompletedPanelHandler completed = gc.levelCompletedPanel.GetComponent<LevelCompletedPanelHandler>();
		Assert.Equal(360, GameData.GetLevelScore(1));
		Assert.Equal("Score: 360", completed.scoreLabel.text);
		Assert.Equal("Best: 360", completed.bestScoreLabel.text);
		Assert.Equal(new[] { true, false, false }, Shown(completed.stars));
		Assert.Equal(new[] { false, true, true }, Shown(completed.deadStars));
		Assert.Equal(new[] { true, false }, Shown(new[] { completed.passedLabel, completed.failedLabel }));
		Assert.Contains("ACHIEVEMENT_ID_LEVELS_1_10_RED", PlayGameServices.achievements.Keys);
		Assert.DoesNotContain("ACHIEVEMENT_ID_LEVELS_1_10_GREEN", PlayGameServices.achievements.Keys);
		Assert.Contains("ACHIEVEMENT_ID_CHAIN_8", PlayGameServices.achievements.Keys);
		Assert.DoesNotContain("ACHIEVEMENT_ID_CHAIN_9", PlayGameServices.achievements.Keys);
		// The friend list is expected to show one entry: the player, ranked first with 360 and
		// with an avatar texture.
		FriendScoreHandler first = completed.friendScoreItems[0];
		Assert.Equal(new[] { true, false }, Shown(new[] { first, completed.friendScoreItems[1] }));
		Assert.Equal("#1 Player One 360", first.rankLabel.text + " " + first.nameLabel.text + " " + first.scoreLabel.text);
		Assert.NotNull(first.avatarTexture.mainTexture);
		Assert.False(completed.noScoresLabel.gameObject.activeSelf);
	}

	[Fact]
	public void ProgressIsSavedAcrossARestartAndCorruptDataIsIgnored()
	{
		ScoreAChainOf8();
		// The save is written to the prefs file as one data line. The second start reads it back:
		// 360 gives one star and still unlocks level 2.
		Assert.Equal("data\t" + SaveString(360), File.ReadAllText(PrefsFile).Trim());
		Start();
		Clicks("PlayButton");
		Assert.Equal(new[] { true, false, false }, Shown(GameObject.Find("1").GetComponent<LevelHandler>().stars));
		Assert.False(GameObject.Find("2").GetComponent<LevelHandler>().lockSprite.activeSelf);
		Assert.True(GameObject.Find("3").GetComponent<LevelHandler>().lockSprite.activeSelf);

		// Byte 8 is the first byte of the first score in the [hash][count][score] layout. Adding 1
		// to it raises the summed hash by 4 while the stored hash stays the same. The test expects
		// the whole save to be dropped, with level 1 back to 0 and level 2 locked.
		byte[] tampered = Convert.FromBase64String(SaveString(360));
		tampered[8]++;
		File.WriteAllText(PrefsFile, "data\t" + Convert.ToBase64String(tampered));
		Start();
		Assert.Equal(0, GameData.GetLevelScore(1));
		Assert.False(GameData.LevelUnlocked(2));
	}

	[Fact]
	public void CloudSyncMergesLocalStateAndTheCloudCopyAndUploadsTheResult()
	{
		Saved(200);
		Start();
		Player.Wait(0.6f);
		// The cloud first holds 500 and 700, then after the update call holds 100, 900 and 300.
		// Against the local 200, the expected result is the best score per level: max(200, 500,
		// 100) = 500, max(700, 900) = 900, and 300. That result is also expected in the cloud and
		// in the prefs file.
		PlayGameServices.setStateData(SaveString(500, 700), 0);
		PlayGameServices.updateCloudDataForKey(0, true);
		PlayGameServices.setStateData(SaveString(100, 900, 300), 0);
		Player.Wait(2f);
		Assert.Equal(new[] { 500, 900, 300 }, new[] { GameData.GetLevelScore(1), GameData.GetLevelScore(2), GameData.GetLevelScore(3) });
		Assert.Equal(SaveString(500, 900, 300), PlayGameServices.cloudState[0]);
		Assert.Contains(SaveString(500, 900, 300), File.ReadAllText(PrefsFile));

		// Once signed out, a suspend and resume is expected to log a failed cloud load and keep
		// the merged local scores.
		PlayGameServices.signOut();
		Player.Suspend(true);
		Player.Suspend(false);
		Assert.Contains("loadCloudDataForKeyFailedEvent", log.ToString());
		Assert.Equal(500, GameData.GetLevelScore(1));
	}

	[Fact]
	public void TheLanguagePanelsButtonsSwitchTheTexts()
	{
		Start();
		Clicks("LanguageButton");
		Assert.Equal("LANGUAGE", Label("TitleLabel").text);
		Assert.NotNull(GameObject.Find("ENGLISH"));
		Assert.NotNull(GameObject.Find("ESPAÑOL"));
		// DEUTSCH is clicked without a transition wait, and the title is expected to switch at
		// once.
		Player.Click("DEUTSCH");
		Assert.Equal("SPRACHE", Label("TitleLabel").text);
		Assert.Equal("Deutsch", Localization.language);
		Clicks("BackButton");
		Assert.True(gc.mainMenuPanel.activeSelf);
	}

	[Fact]
	public void TheTutorialStepsThroughItsSectionsAndWraps()
	{
		Start();
		// Each GotItButton click advances one of four sections. The first click shows a "+30"
		// points label after a frame, and the second hides the top panel objects. After the third
		// the last section shows with them, and the fourth wraps back to the first section with
		// them hidden.
		Clicks("TutorialButton");
		TutorialPanelHandler tutorial = gc.tutorialPanel.GetComponent<TutorialPanelHandler>();
		Assert.Equal(new[] { true, false, false, false }, Shown(tutorial.Sections));
		Player.Click("GotItButton");
		Player.Wait(0.1f);
		Assert.Equal("+30", Label("Points(Clone)").text);
		Player.Click("GotItButton");
		Assert.Equal(new[] { false, false, false }, Shown(tutorial.topPanelObjects));
		Player.Click("GotItButton");
		Assert.Equal(new[] { false, false, false, true }, Shown(tutorial.Sections));
		Assert.Equal(new[] { true, true, true }, Shown(tutorial.topPanelObjects));
		Player.Click("GotItButton");
		Assert.Equal(new[] { true, false, false, false }, Shown(tutorial.Sections));
		Assert.Equal(new[] { false, false, false }, Shown(tutorial.topPanelObjects));
	}

	[Fact]
	public void SuspendingPausesPlayAndSchedulesAReminderThatResumingClears()
	{
		Song(1, 1f);
		Start();
		Play(1);
		// Suspending mid-level is expected to stop time and the song and open the game menu. It
		// also schedules one reminder, titled with the localized "Pop!", between 86400 and 345599
		// s ahead.
		Player.Suspend(true);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(gc.sp.GetToonAudioSource().isPlaying);
		Assert.True(gc.gameMenuPanel.activeSelf);
		EtceteraAndroid.Notification reminder = Assert.Single(EtceteraAndroid.scheduledNotifications).Value;
		Assert.InRange(reminder.secondsFromNow, 86400, 86400 * 4 - 1);
		Assert.Equal(Localization.Get("Pop!"), reminder.title);
		// Resuming is expected to cancel the reminder and force a data sync, while time stays
		// stopped with the game menu still open.
		Player.Suspend(false);
		Assert.Empty(EtceteraAndroid.scheduledNotifications);
		Assert.Contains("TRIGGERING DATA SYNC...  FORCED", log.ToString());
		Assert.Equal(0f, Time.timeScale);

		// Suspended as the level ends: the next game starts all the same.
		Player.Wait(0.5f);
		// After resuming, the 1 s song runs out. A suspend and resume as the level ends must not
		// keep level 1 from starting again.
		Player.Click("ResumeButton");
		WaitFor(() => gc.GAME_STATE != GameController.GameStates.ACTIVE);
		Player.Suspend(true);
		Player.Suspend(false);
		Player.Wait(1.1f);
		Clicks("BackButton", "1", "StartButton");
		WaitFor(() => gc.GAME_STATE == GameController.GameStates.ACTIVE);
	}

	[Fact]
	public void SharingPostsTheScoreAndCountsTowardTheFriendsAchievement()
	{
		ScoreAChainOf8();
		// Sharing after the chain of 8 is expected to open a feed dialog showing "Score: 360" and
		// to count one toward the friends achievement.
		Player.Click("ShareButton");
		Assert.Equal("feed", FacebookAndroid.lastDialogType);
		Assert.Equal("Score: 360", FacebookAndroid.lastDialogParameters["description"]);
		Assert.Equal(1, PlayGameServices.achievements["YOUR_ACHIEVEMENT_ID_FRIENDS"]);
	}

	[Fact]
	public void OnlyAnAdVideoWatchedToTheEndCountsTowardItsAchievement()
	{
		Start();
		Player.Wait(0.6f);
		// The call with true is expected to leave the achievement unset, and the call with false
		// to set it to 1.
		UnityAds.playVideo("reward", true);
		Assert.False(PlayGameServices.achievements.ContainsKey("YOUR_ACHIEVEMENT_ID_WATCH_VIDEO_AD"));
		UnityAds.playVideo("reward", false);
		Assert.Equal(1, PlayGameServices.achievements["YOUR_ACHIEVEMENT_ID_WATCH_VIDEO_AD"]);
	}
}
