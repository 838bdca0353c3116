// Stand-in for the Prime31 Google Play Games plug-in: plain, in memory; no service is reached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public enum GPGLeaderboardTimeScope
{
	Today,
	ThisWeek,
	AllTime
}

public class GPGScore
{
	public string leaderboardId;
	public string playerId;
	public string displayName;
	public string formattedScore;
	public long value;
	public long rank;
	public string avatarUrl;

	public override string ToString()
	{
		return "GPGScore(" + displayName + ", " + formattedScore + ", rank " + rank + ", " + avatarUrl + ")";
	}
}

public static class GPGManager
{
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> incrementAchievementFailedEvent;
	public static event Action<string, bool> incrementAchievementSucceededEvent;
	// Nothing in the stand-in reveals achievements, so these two are never raised.
#pragma warning disable 67, 414
	public static event Action<string, string> revealAchievementFailedEvent;
	public static event Action<string> revealAchievementSucceededEvent;
#pragma warning restore 67, 414
	public static event Action<string, string> submitScoreFailedEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> loadScoresFailedEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;
	public static event Action<string> loadCloudDataForKeyFailedEvent;
	public static event Action<string> profileImageLoadedAtPathEvent;

	/// <summary>
	/// These run the handlers at once, inside the calling method; the real plug-in raises its
	/// events later, when the native side reports back.
	/// </summary>
	internal static void onUnlockAchievementFailed(string id, string error) { unlockAchievementFailedEvent?.Invoke(id, error); }
	internal static void onUnlockAchievementSucceeded(string id, bool newlyUnlocked) { unlockAchievementSucceededEvent?.Invoke(id, newlyUnlocked); }
	internal static void onIncrementAchievementFailed(string id, string error) { incrementAchievementFailedEvent?.Invoke(id, error); }
	internal static void onIncrementAchievementSucceeded(string id, bool newlyUnlocked) { incrementAchievementSucceededEvent?.Invoke(id, newlyUnlocked); }
	internal static void onSubmitScoreFailed(string id, string error) { submitScoreFailedEvent?.Invoke(id, error); }
	internal static void onSubmitScoreSucceeded(string id, Dictionary<string, object> report) { submitScoreSucceededEvent?.Invoke(id, report); }
	internal static void onLoadScoresFailed(string id, string error) { loadScoresFailedEvent?.Invoke(id, error); }
	internal static void onLoadScoresSucceeded(List<GPGScore> scores) { loadScoresSucceededEvent?.Invoke(scores); }
	internal static void onLoadCloudDataSucceeded(int key, string data) { loadCloudDataForKeySucceededEvent?.Invoke(key, data); }
	internal static void onLoadCloudDataFailed(string error) { loadCloudDataForKeyFailedEvent?.Invoke(error); }
	internal static void onProfileImageLoaded(string path) { profileImageLoadedAtPathEvent?.Invoke(path); }

	internal static void clearEvents()
	{
		unlockAchievementFailedEvent = null;
		unlockAchievementSucceededEvent = null;
		incrementAchievementFailedEvent = null;
		incrementAchievementSucceededEvent = null;
		revealAchievementFailedEvent = null;
		revealAchievementSucceededEvent = null;
		submitScoreFailedEvent = null;
		submitScoreSucceededEvent = null;
		loadScoresFailedEvent = null;
		loadScoresSucceededEvent = null;
		loadCloudDataForKeySucceededEvent = null;
		loadCloudDataForKeyFailedEvent = null;
		profileImageLoadedAtPathEvent = null;
	}
}

public static class PlayGameServices
{
	/// <summary>
	/// Every sign-in is this one fixed player, not the account that signed in.
	/// </summary>
	public const string playerId = "player-1";
	public const string playerDisplayName = "Player One";
	public const string imageUriPrefix = "content://com.google.android.gms.games.background/images/";
	public const string playerAvatarUrl = imageUriPrefix + "player/1";
	const string notSignedIn = "not signed in";

	// A 1x1 transparent PNG: the blank placeholder profile image.
	static readonly byte[] placeholderPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4//8/AwAI/AL+p5qgoAAAAABJRU5ErkJggg==");

	static bool signedIn;
	static readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();
	static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
	static readonly Dictionary<int, string> stateData = new Dictionary<int, string>();
	static readonly Dictionary<int, string> cloudData = new Dictionary<int, string>();

	// Achievement id -> steps so far (1 for an achievement unlocked with unlockAchievement).
	public static IReadOnlyDictionary<string, int> achievements { get { return achievementSteps; } }
	// Cloud copy per key, as updateCloudDataForKey left it.
	public static IReadOnlyDictionary<int, string> cloudState { get { return cloudData; } }

	static void log(string message)
	{
		UnityEngine.Debug.Log("[PlayGameServices] " + message);
	}

	public static void enableDebugLog(bool shouldEnable)
	{
		log("enableDebugLog(" + shouldEnable + ")");
	}

	/// <summary>
	/// Never signs in here; the real call can sign a returning player in without a prompt.
	/// </summary>
	public static void attemptSilentAuthentication()
	{
		log("attemptSilentAuthentication(): " + (signedIn ? "already signed in" : "no account found, still signed out"));
	}

	public static void authenticate()
	{
		signedIn = true;
		log("authenticate(): signed in as " + playerDisplayName);
	}

	public static void signOut()
	{
		signedIn = false;
		log("signOut()");
	}

	public static bool isSignedIn()
	{
		log("isSignedIn() -> " + signedIn);
		return signedIn;
	}

	public static void unlockAchievement(string achId, bool showsCompletionNotification)
	{
		if (!signedIn) {
			log("unlockAchievement(" + achId + ", " + showsCompletionNotification + "): failed, " + notSignedIn);
			GPGManager.onUnlockAchievementFailed(achId, notSignedIn);
			return;
		}
		bool newlyUnlocked = !achievementSteps.ContainsKey(achId);
		if (newlyUnlocked)
			achievementSteps[achId] = 1;
		log("unlockAchievement(" + achId + ", " + showsCompletionNotification + "): newlyUnlocked " + newlyUnlocked);
		GPGManager.onUnlockAchievementSucceeded(achId, newlyUnlocked);
	}

	/// <summary>
	/// There is no step total, so nothing is ever completed by steps. newlyUnlocked is true only
	/// when the id has no entry yet: steps of 2 then 3 on a new id give 2 (true), then 5 (false).
	/// </summary>
	public static void incrementAchievement(string achId, int numSteps)
	{
		if (!signedIn) {
			log("incrementAchievement(" + achId + ", " + numSteps + "): failed, " + notSignedIn);
			GPGManager.onIncrementAchievementFailed(achId, notSignedIn);
			return;
		}
		int steps;
		bool newlyUnlocked = !achievementSteps.TryGetValue(achId, out steps);
		achievementSteps[achId] = steps + numSteps;
		log("incrementAchievement(" + achId + ", " + numSteps + "): steps " + (steps + numSteps) + ", newlyUnlocked " + newlyUnlocked);
		GPGManager.onIncrementAchievementSucceeded(achId, newlyUnlocked);
	}

	/// <summary>
	/// The higher score is always taken as better, whatever the leaderboard's order: 100 then 80
	/// leaves best 100 and newBest false.
	/// </summary>
	public static void submitScore(string leaderboardId, long score)
	{
		if (!signedIn) {
			log("submitScore(" + leaderboardId + ", " + score + "): failed, " + notSignedIn);
			GPGManager.onSubmitScoreFailed(leaderboardId, notSignedIn);
			return;
		}
		long best;
		bool newBest = !bestScores.TryGetValue(leaderboardId, out best) || score > best;
		if (newBest)
			best = bestScores[leaderboardId] = score;
		Dictionary<string, object> report = new Dictionary<string, object>();
		report["leaderboardId"] = leaderboardId;
		report["playerId"] = playerId;
		report["score"] = score;
		report["bestScore"] = best;
		report["newBest"] = newBest;
		log("submitScore(" + leaderboardId + ", " + score + "): best " + best + (newBest ? " (new best)" : ""));
		GPGManager.onSubmitScoreSucceeded(leaderboardId, report);
	}

	/// <summary>
	/// The time scope and the social and window flags are ignored: the list holds at most the
	/// player's own best, at rank 1.
	/// </summary>
	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
	{
		string call = "loadScoresForLeaderboard(" + leaderboardId + ", " + timeScope + ", " + isSocial + ", " + personalWindow + ")";
		if (!signedIn) {
			log(call + ": failed, " + notSignedIn);
			GPGManager.onLoadScoresFailed(leaderboardId, notSignedIn);
			return;
		}
		List<GPGScore> result = new List<GPGScore>();
		long best;
		if (bestScores.TryGetValue(leaderboardId, out best)) {
			GPGScore s = new GPGScore();
			s.leaderboardId = leaderboardId;
			s.playerId = playerId;
			s.displayName = playerDisplayName;
			s.value = best;
			s.formattedScore = best.ToString("N0", CultureInfo.InvariantCulture);
			s.rank = 1;
			s.avatarUrl = playerAvatarUrl;
			result.Add(s);
		}
		log(call + ": " + result.Count + " score(s)");
		GPGManager.onLoadScoresSucceeded(result);
	}

	public static void setStateData(string data, int key)
	{
		stateData[key] = data;
		log("setStateData(" + data + ", " + key + ")");
	}

	public static string stateDataForKey(int key)
	{
		string data;
		stateData.TryGetValue(key, out data);
		log("stateDataForKey(" + key + ") -> " + (data ?? "null"));
		return data;
	}

	/// <summary>
	/// The conflict flag is ignored. The local state overwrites the cloud copy, a missing key
	/// stores null, and no event is raised.
	/// </summary>
	public static void updateCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		string call = "updateCloudDataForKey(" + key + ", " + useRemoteDataForConflictResolution + ")";
		if (!signedIn) {
			log(call + ": not sent, " + notSignedIn);
			return;
		}
		string data;
		stateData.TryGetValue(key, out data);
		cloudData[key] = data;
		log(call + ": cloud copy is now " + (data ?? "null"));
	}

	public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		string call = "loadCloudDataForKey(" + key + ", " + useRemoteDataForConflictResolution + ")";
		if (!signedIn) {
			log(call + ": failed, " + notSignedIn);
			GPGManager.onLoadCloudDataFailed(notSignedIn);
			return;
		}
		string data;
		cloudData.TryGetValue(key, out data);
		log(call + " -> " + (data ?? "null"));
		GPGManager.onLoadCloudDataSucceeded(key, data);
	}

	/// <summary>
	/// Writes the blank placeholder instead of fetching the image: player/1 under the prefix
	/// becomes player-1.png in the temp folder.
	/// </summary>
	public static void loadProfileImageForUri(string uri)
	{
		if (uri == null || !uri.StartsWith(imageUriPrefix) || uri.Length == imageUriPrefix.Length) {
			log("loadProfileImageForUri(" + uri + "): not a profile image URI, nothing loaded");
			return;
		}
		string id = uri.Substring(imageUriPrefix.Length);
		string folder = Path.Combine(Path.GetTempPath(), "Prime31-GPG-images");
		Directory.CreateDirectory(folder);
		string path = Path.Combine(folder, id.Replace('/', '-') + ".png").Replace('\\', '/');
		File.WriteAllBytes(path, placeholderPng);
		log("loadProfileImageForUri(" + uri + ") -> " + path);
		GPGManager.onProfileImageLoaded(path);
	}

	// Host-facing: forget everything (signed out, no achievements, scores or data) and drop every handler.
	public static void reset()
	{
		signedIn = false;
		achievementSteps.Clear();
		bestScores.Clear();
		stateData.Clear();
		cloudData.Clear();
		GPGManager.clearEvents();
	}
}
