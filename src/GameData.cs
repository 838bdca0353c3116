/*
 * Keeps the player's best score for each level as a list of ints, stored in PlayerPrefs and in
 * Play Games state slot 0 as one Base64 blob, and passes achievements and leaderboard scores to
 * Play Games when the player is signed in. Load fills currentSaveData from PlayerPrefs.
 * ProcessCloudData merges in the state slot and a cloud string, keeping the higher score per
 * level, then writes the result back to all three stores. SetLevelScore raises a level's score and
 * saves at once. gc is only set by GetGC inside Load or Save, so one of them must run before
 * LevelUnlocked or SetLevelScore.
 */
using UnityEngine;


public static class GameData {
	
	private const string DATA_KEY_NAME = "data";
	
	private static SaveData loadedSaveData;
	private static SaveData cloudSaveData;
	
	private static SaveData stateData;
	
	/// <summary>
	/// Starts empty, so before any Load every score reads as 0 and only level 1 is unlocked.
	/// </summary>
	private static SaveData currentSaveData = new SaveData();
	
	private static GameController gc = null;
	
	private static void GetGC() {
		if (gc == null) {
			gc = GameObject.Find("/GameController").GetComponent<GameController>();
		}
	}
	
	public static void UnlockAchievement(string achievement) {
		if (PlayGameServices.isSignedIn() == true) {
			PlayGameServices.unlockAchievement(achievement, true);
			if (Debug.isDebugBuild == true) {
				Debug.Log("*** Reveal Achievement: " + achievement);
			}
		}
	}

	public static void UnlockAchievementIncremental(string achievement, int numSteps) {
		if (PlayGameServices.isSignedIn() == true) {
			PlayGameServices.incrementAchievement( achievement, numSteps );
			if (Debug.isDebugBuild == true) {
				Debug.Log("*** Reveal Incremental Achievement: " + achievement + ", Value: " + numSteps);
			}
		}
	}
	
	
	
	
	
	private static void Save() {
		
		// Make sure we have GameController stuff...
		GetGC();
		
		// Both stores get the same encoding of currentSaveData, so either can be read back by
		// ParseRawStringIntoSaveData.
		PlayerPrefs.SetString(DATA_KEY_NAME, ParseSaveDataIntoRawString(currentSaveData));
		PlayerPrefs.Save();
		
		PlayGameServices.setStateData(ParseSaveDataIntoRawString(currentSaveData), 0); // setting local state data
		
	}
	
	private static string ParseSaveDataIntoRawString(SaveData data) {
		
		// Layout: bytes 0–3 hold the checksum, 4–7 the score count, then four bytes per score from
		// offset 8; three levels give (3 + 2) * 4 = 20 bytes.
		int bufferLength = (data.levelScore.Count + 2) * 4; // 4 bytes per integer, initial 8 and extend to run
		byte[] bufferByte = new byte[bufferLength];
		
		byte[] tempByte;
		int hash = 0;
		
		for (int j = 2; j < data.levelScore.Count + 2; j++) {
						
			tempByte = System.BitConverter.GetBytes(data.levelScore[j - 2]);
			hash += GetHashForInt(data.levelScore[j - 2]);

			bufferByte[j * 4 + 0] = tempByte[0];
			bufferByte[j * 4 + 1] = tempByte[1];
			bufferByte[j * 4 + 2] = tempByte[2];
			bufferByte[j * 4 + 3] = tempByte[3];
		}

		// Hash...
		tempByte = System.BitConverter.GetBytes(hash);
		bufferByte[0 + 0] = tempByte[0];
		bufferByte[0 + 1] = tempByte[1];
		bufferByte[0 + 2] = tempByte[2];
		bufferByte[0 + 3] = tempByte[3];
		
		// Length of SaveData... (number of levels)
		tempByte = System.BitConverter.GetBytes(data.levelScore.Count);
		bufferByte[4 + 0] = tempByte[0];
		bufferByte[4 + 1] = tempByte[1];
		bufferByte[4 + 2] = tempByte[2];
		bufferByte[4 + 3] = tempByte[3];
		
		return System.Convert.ToBase64String(bufferByte);
	}
	
	
	
	
	public static bool Load() {
		
		// Make sure we have GameController stuff...
		GetGC();
		
		// extract data
		if (PlayerPrefs.HasKey(DATA_KEY_NAME)) {
			
			loadedSaveData = ParseRawStringIntoSaveData(PlayerPrefs.GetString(DATA_KEY_NAME));
			
			if (loadedSaveData != null) {
				currentSaveData = loadedSaveData;
				loadedSaveData = null;
			}
			
			return true;
		}
		
		return false;
		
	}
	
	private static SaveData ParseRawStringIntoSaveData(string data) {
		
		if (string.IsNullOrEmpty(data) == true) {
			return null;
		}
		
		// The count stored at bytes 4–7 isn't read here; the number of scores comes from the
		// buffer length, as length / 4 - 2.
		byte[] tempByte = System.Convert.FromBase64String(data);
		
		int loadHash = System.BitConverter.ToInt32(tempByte, 0);
		int runningHash = 0;
		
		SaveData loadedData = new SaveData();
		
		for (int i = 2; i < tempByte.Length / 4; i++) {
			int unScoreValue = System.BitConverter.ToInt32(tempByte, (i) * 4);
			
			loadedData.levelScore.Add(unScoreValue);
			
			runningHash += GetHashForInt(unScoreValue);
		}
		
		// Data corrupted, return null...
		if (runningHash != loadHash) {
			if (Debug.isDebugBuild == true) {
				Debug.LogWarning("!!! ERROR: Bad running hash (" + runningHash + " / " + loadHash + ") vs loaded hash!");
			}
			// The whole blob is rejected, and callers keep the data they already had.
			return null;
		}
		
		return loadedData;
	}
	
	/// <summary>
	/// Adds the four bytes and shifts the sum left by 2; on a little-endian device 300 is bytes 44,
	/// 1, 0, 0, so it returns 45 &lt;&lt; 2 = 180.
	/// </summary>
	private static int GetHashForInt(int integer) {
		byte[] tmpByte = System.BitConverter.GetBytes(integer);
		
		return (tmpByte[0] + tmpByte[1] + tmpByte[2] + tmpByte[3]) << 2;
	}
	
	
	
	
	/* ====================
	 * ====================
	 * Cloud Stuff...
	 * ==================== 
	 * ==================== */
	
	/* ====================
	 * Private stuff...
	 */
	
	private static SaveData MergeSaveData(SaveData sd1, SaveData sd2) {
		
		// Takes the higher score for each level both lists have and copies the tail of the longer
		// one: [100, 200] with [150] gives [150, 200]. Neither input list is changed.
		SaveData merged = new SaveData();
		
		int sd1Length = sd1.levelScore.Count;
		int sd2Length = sd2.levelScore.Count;
		
		for (int i = 0; i < Mathf.Max(sd1Length, sd2Length); i++) {
			
			if (i + 1 <= sd1Length && i + 1 <= sd2Length) {
				merged.levelScore.Add(Mathf.Max(sd1.levelScore[i], sd2.levelScore[i]));
			}
			else if (i + 1 <= sd1Length) {
				merged.levelScore.Add(sd1.levelScore[i]);
			}
			else if (i + 1 <= sd2Length) {
				merged.levelScore.Add(sd2.levelScore[i]);
			}
		}
		
		return merged;
	}
    
	/// <summary> Retrieves SaveData from cloud, merges with local data, saves locally 
	/// and sends the merged SaveData to cloud. </summary>
    public static void ProcessCloudData(string data) {
		if (Debug.isDebugBuild == true) {
			Debug.Log("*** ProcessCloudData()");
		}
		
		// local state
		stateData = ParseRawStringIntoSaveData(PlayGameServices.stateDataForKey(0));
		if (stateData != null) {
			currentSaveData = MergeSaveData(currentSaveData, stateData);
		}
			
		// cloud snapshot
		cloudSaveData = ParseRawStringIntoSaveData(data);
		if (cloudSaveData != null) {
			currentSaveData = MergeSaveData(currentSaveData, cloudSaveData);
		}
		
		// Runs even when both sources fail to parse, so the current data still reaches disk and
		// both Play Games stores.
		Save();
		SaveDataToCloud();
		stateData = null;
		cloudSaveData = null;
	}
    
	public static void SaveDataToCloud() {
		if (Debug.isDebugBuild == true) {
			Debug.Log("*** SaveDataToCloud()");
		}
		
		PlayGameServices.setStateData(ParseSaveDataIntoRawString(currentSaveData), 0);
		PlayGameServices.updateCloudDataForKey(0, true);
		
	}
	
	
	
	
	/* ====================
	 * Public stuff...
	 */
	
	public static bool LevelUnlocked(int level) {
		// Level n needs at least n - 1 stored scores, and level n - 1's score (index n - 2) at or
		// above its Red threshold; for level 3 that checks levelScore[1].
		if (level == 1 || (currentSaveData.levelScore.Count >= (level - 1) && currentSaveData.levelScore[level - 2] >= gc.li.Red(level - 1))) {
			return true;
		}
		else {
			return false;
		}
	}
	
	public static int GetLevelScore(int level) {
		if (currentSaveData.levelScore.Count >= level) {
			return currentSaveData.levelScore[level - 1];
		}
		return 0;
	}
	
	public static void SetLevelScore(int level, int score) {
		
		if (PlayGameServices.isSignedIn() == true) {
			// The leaderboard gets this run's raw score, not the stored best.
			PlayGameServices.submitScore(gc.li.LevelLeaderBoard(level), score);
		}
		
		// Keeps the higher of this run and the stored score. An existing level is overwritten and
		// the next level (Count + 1) is appended. A level further on is neither stored nor saved:
		// with 4 scores, level 7 is dropped.
		int newScore = Mathf.Max(score, GetLevelScore(level));
		
		// Check to see if in range to 
		if (currentSaveData.levelScore.Count >= level) {
			currentSaveData.levelScore[level - 1] = newScore;
			Save();
		}
		else if (currentSaveData.levelScore.Count >= (level - 1)) {
			currentSaveData.levelScore.Add(newScore);
			Save();
		}
	}
	
}
