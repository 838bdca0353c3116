/*
 * Shows the end-of-level results. On enable it stores the score, unlocks star and chain
 * achievements, fills the score labels and stars, and, when the player is signed in, requests the
 * level's all-time leaderboard. The reply arrives through GPGManager events, which are subscribed
 * only while the panel is enabled. DisplayCompletedLeaderboard then fills up to 25 friend rows,
 * one per frame. OnDisable hides everything again, so the next OnEnable starts from a blank panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelCompletedPanelHandler : MonoBehaviour {
	
	private GameController gc;

	/// <summary>
	/// Pre-built rows for leaderboard entries; there must be at least as many rows as scores shown,
	/// up to 25.
	/// </summary>
	public List<FriendScoreHandler> friendScoreItems;
	
	public UILabel scoreLabel;
	public UILabel bestScoreLabel;
	public UILabel passedLabel;
	public UILabel failedLabel;
	
	/// <summary>
	/// Index 0, 1 and 2 are red, green and orange; deadStars needs at least as many entries as
	/// stars.
	/// </summary>
	public UILabel[] starRequirements;
	public UISprite[] stars;
	public UISprite[] deadStars;
	

	public UIScrollView scrollView;
	public UIGrid grid;
	
	public UILabel noScoresLabel;

	
	
	void Awake() {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
		
		for (int i = 0; i < friendScoreItems.Count; i++) {
			// Rows are named "001", "002", … and labelled "#1", "#2", …, then hidden until scores
			// arrive.
			friendScoreItems[i].name = (i+1).ToString("D3");
			friendScoreItems[i].rankLabel.text = "#" + (i+1).ToString();
			friendScoreItems[i].gameObject.SetActive(false);
		}
		
		for (int i = 0; i < stars.Length; i++) {
			
			// Dead star height tween
			TweenHeight th = deadStars[i].gameObject.AddComponent<TweenHeight>();
			th.from = deadStars[i].height;
			// Each star pulses by 10% of its size: a star 100 pixels high loops between 100 and
			// 90.
			th.to = th.from - (int)(deadStars[i].height * 0.1f);
			th.style = UITweener.Style.Loop;
			th.animationCurve = gc.starAnimationCurve;
			th.duration = 2f;
			// Star i starts after a random 0.3 i to 0.3 (i + 1) seconds, so star 2 waits 0.6–0.9
			// s. The width tween starts a further 0.85 s later and has a shorter 1.7 s period, so
			// the two axes drift out of step.
			th.delay = 0 + UnityEngine.Random.Range(0.3f * i, 0.3f * (i + 1));
			
			// Dead star width tween
			TweenWidth tw = deadStars[i].gameObject.AddComponent<TweenWidth>();
			tw.from = deadStars[i].width;
			tw.to = tw.from - (int)(deadStars[i].width * 0.1f);
			tw.style = UITweener.Style.Loop;
			tw.animationCurve = gc.starAnimationCurve;
			tw.duration = 1.7f;
			tw.delay = 0.85f + UnityEngine.Random.Range(0.3f * i, 0.3f * (i + 1));
			
			
			
			// Star height tween
			th = stars[i].gameObject.AddComponent<TweenHeight>();
			th.from = stars[i].height;
			th.to = th.from - (int)(stars[i].height * 0.1f);
			th.style = UITweener.Style.Loop;
			th.animationCurve = gc.starAnimationCurve;
			th.duration = 2f;
			th.delay = 0 + UnityEngine.Random.Range(0.3f * i, 0.3f * (i + 1));
			
			// Star width tween
			tw = stars[i].gameObject.AddComponent<TweenWidth>();
			tw.from = stars[i].width;
			tw.to = tw.from - (int)(stars[i].width * 0.1f);
			tw.style = UITweener.Style.Loop;
			tw.animationCurve = gc.starAnimationCurve;
			tw.duration = 1.7f;
			tw.delay = 0.85f + UnityEngine.Random.Range(0.3f * i, 0.3f * (i + 1));
			
		}
		
		// Both star sets start hidden; OnEnable shows the right ones.
		for (int i = 0; i < stars.Length; i++) {
			stars[i].gameObject.SetActive(false);
			deadStars[i].gameObject.SetActive(false);
		}
	}
	
	void OnEnable() {
		
		GPGManager.loadScoresFailedEvent += loadScoresFailedEvent;
		GPGManager.loadScoresSucceededEvent += loadScoresSucceededEvent;
		
		if (Debug.isDebugBuild == true) {
			Debug.Log("*** SetLevelScore( " + gc.score + " ). ");
		}
		// Stored before anything else reads scores, so the block achievements and the Best label
		// include this run.
		GameData.SetLevelScore(gc.CURRENT_LEVEL, gc.score);
		
		
		
		// Colored blocks...
		if (LevelBlockUnlocked(1, 10, 0) == true) {
			// Unlocked only when every one of levels 1–10 is at or above that colour's threshold;
			// the other blocks work the same way.
			GameData.UnlockAchievement("ACHIEVEMENT_ID_LEVELS_1_10_RED");
		}
		if (LevelBlockUnlocked(1, 10, 1) == true) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_LEVELS_1_10_GREEN");
		}
		if (LevelBlockUnlocked(1, 10, 2) == true) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_LEVELS_1_10_ORANGE");
		}
		
		if (LevelBlockUnlocked(11, 20, 0) == true) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_LEVELS_11_20_RED");
		}
		if (LevelBlockUnlocked(11, 20, 1) == true) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_LEVELS_11_20_GREEN");
		}
		if (LevelBlockUnlocked(11, 20, 2) == true) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_LEVELS_11_20_ORANGE");
		}
		
		
		// Chain count...
		if (gc.highestChain >= 2) {
			// Thresholds are cumulative: a highest chain of 5 unlocks CHAIN_2 through CHAIN_5, and
			// achievements already earned are sent again on every completion.
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_2");
		}
		if (gc.highestChain >= 3) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_3");
		}
		if (gc.highestChain >= 4) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_4");
		}
		if (gc.highestChain >= 5) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_5");
		}
		if (gc.highestChain >= 6) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_6");
		}
		if (gc.highestChain >= 7) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_7");
		}
		if (gc.highestChain >= 8) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_8");
		}
		if (gc.highestChain >= 9) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_9");
		}
		if (gc.highestChain >= 10) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_10");
		}
		if (gc.highestChain >= 11) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_11");
		}
		if (gc.highestChain >= 12) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_12");
		}
		if (gc.highestChain >= 13) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_13");
		}
		if (gc.highestChain >= 14) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_14");
		}
		if (gc.highestChain >= 15) {
			GameData.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_15");
		}
		
		
		
		
		
		scoreLabel.text = Localization.Get("Score") + ": " + gc.score.ToString();
		bestScoreLabel.text = Localization.Get("Best") + ": " + GameData.GetLevelScore(gc.CURRENT_LEVEL).ToString();
		
		// "n0" formats the number with group separators and no decimals.
		starRequirements[0].text = gc.li.Red(gc.CURRENT_LEVEL).ToString("n0");
		starRequirements[1].text = gc.li.Green(gc.CURRENT_LEVEL).ToString("n0");
		starRequirements[2].text = gc.li.Orange(gc.CURRENT_LEVEL).ToString("n0");
		
		
		// Star stuff...
		if (gc.score >= gc.li.Red(gc.CURRENT_LEVEL)) {
			// Pass or fail depends only on the Red threshold; green and orange just add stars.
			stars[0].gameObject.SetActive(true);
			
			passedLabel.gameObject.SetActive(true);
			gc.sp.Play_crowdCheer();
		}
		else {
			
			failedLabel.gameObject.SetActive(true);
			
			gc.sp.Play_cartoonFailure();
		}
		
		// A dead star takes the place of each star that wasn't earned.
		deadStars[0].gameObject.SetActive(!stars[0].gameObject.activeSelf);
		
		
		if (gc.score >= gc.li.Green(gc.CURRENT_LEVEL)) {
			stars[1].gameObject.SetActive(true);
		}
		
		deadStars[1].gameObject.SetActive(!stars[1].gameObject.activeSelf);
		
		
		if (gc.score >= gc.li.Orange(gc.CURRENT_LEVEL)) {
			stars[2].gameObject.SetActive(true);
		}
		
		deadStars[2].gameObject.SetActive(!stars[2].gameObject.activeSelf);
		

		// Shown until the first leaderboard row is filled.
		noScoresLabel.gameObject.SetActive(true);
		
		// Stops any display still running from an earlier reply before a new request goes out.
		StopCoroutine("DisplayCompletedLeaderboard");
		
		// Check if signed in (for friends)
		if (PlayGameServices.isSignedIn() == true) {
			if (Debug.isDebugBuild == true) {
				Debug.Log("#### GETTING LEADERBOARD FOR LEVEL " + gc.CURRENT_LEVEL + " ###");
			}
			
			PlayGameServices.loadScoresForLeaderboard(gc.li.LevelLeaderBoard(gc.CURRENT_LEVEL), 
					GPGLeaderboardTimeScope.AllTime, true, false);
		}
		
		grid.Reposition();
		scrollView.ResetPosition();
		scrollView.disableDragIfFits = true;
	}
	
	void OnDisable() {
		// Unsubscribing keeps leaderboard replies from reaching a disabled panel.
		GPGManager.loadScoresFailedEvent -= loadScoresFailedEvent;
		GPGManager.loadScoresSucceededEvent -= loadScoresSucceededEvent;
		
		failedLabel.gameObject.SetActive(false);
		passedLabel.gameObject.SetActive(false);
		
		for (int i = 0; i < stars.Length; i++) {
			stars[i].gameObject.SetActive(false);
			deadStars[i].gameObject.SetActive(false);
		}
		
		for (int i = 0; i < friendScoreItems.Count; i++) {
			friendScoreItems[i].gameObject.SetActive(false);
		}
		
		StopCoroutine("DisplayCompletedLeaderboard");
		
		
		// Forces a garbage collection each time the panel closes.
		System.GC.Collect();
	}
	
	private void loadScoresFailedEvent(string leaderboardId, string error) {
		if (Debug.isDebugBuild == true) {
			Debug.Log ("### loadScoresFailedEvent. leaderboardId: " + leaderboardId + ", error: " + error);
		}
	}
	
	private void loadScoresSucceededEvent(List<GPGScore> scores) {
		if (Debug.isDebugBuild == true) {
			Debug.Log ("### loadScoresSucceededEvent()");
			Prime31.Utils.logObject(scores);
		}
		
		StopCoroutine("DisplayCompletedLeaderboard");
		// Restarting by name drops a half-finished display, so a second reply doesn't fill rows on
		// top of the first.
		StartCoroutine("DisplayCompletedLeaderboard", scores);
	}
	
	private IEnumerator DisplayCompletedLeaderboard(List<GPGScore> scores) {
		
		// Limit to max 25 items...
		int scoresLimit25 = Mathf.Min(scores.Count, 25);
		
		for (int i = 0; i < scoresLimit25; i++) {
			
			// Profile pictures are only fetched on Android, and only for entries that have an
			// avatar URL.
			if (Application.platform == RuntimePlatform.Android && scores[i].avatarUrl != null) {
				gc.GetGoogleProfilePicture(scores[i].avatarUrl);
			}
			
			friendScoreItems[i].nameLabel.text = scores[i].displayName;
			friendScoreItems[i].scoreLabel.text = scores[i].formattedScore;
			friendScoreItems[i].urlToGet = scores[i].avatarUrl;
			friendScoreItems[i].gameObject.SetActive(true);
			
			grid.Reposition();
			noScoresLabel.gameObject.SetActive(false);
			
			// One row per frame; the grid is repositioned after each row so it appears in place.
			yield return new WaitForEndOfFrame();
		}
		
		// The scroll view is reset only once all rows are in.
		grid.Reposition();
		scrollView.ResetPosition();
		scrollView.disableDragIfFits = true;
	}
	
	
	
	
	
	
	// start = 1 based.  end = 1 based.
	// color: 0 = red, 1 = green, 2 = orange
	private bool LevelBlockUnlocked(int start, int end, int color) {
		
		// start and end are inclusive, so (1, 10) checks ten levels; a color other than 0–2 checks
		// nothing and returns true.
		for (int i = start; i < end + 1; i++) {
			
			if (color == 0) {
				if (GameData.GetLevelScore(i) < gc.li.Red(i)) {
					return false;
				}
			}
			else if (color == 1) {
				if (GameData.GetLevelScore(i) < gc.li.Green(i)) {
					return false;
				}
			}
			else if (color == 2) {
				if (GameData.GetLevelScore(i) < gc.li.Orange(i)) {
					return false;
				}
			}
			
		}
		
		return true;
	}
	
}
