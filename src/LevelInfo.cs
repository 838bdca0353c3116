using UnityEngine;

/// <summary>
/// The table of the 20 levels, read by 1-based level number: the star score thresholds (red, green,
/// orange), the pop limit (-1 for none), the bubbles spawned per second and the leaderboard id.
/// </summary>
public class LevelInfo : MonoBehaviour {
	public int[] red = { 300, 350, 400, 450, 500, 550, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200, 1250 };
	public int[] green = { 600, 700, 800, 900, 1000, 1100, 1200, 1300, 1400, 1500, 1600, 1700, 1800, 1900, 2000, 2100, 2200, 2300, 2400, 2500 };
	public int[] orange = { 900, 1050, 1200, 1350, 1500, 1650, 1800, 1950, 2100, 2250, 2400, 2550, 2700, 2850, 3000, 3150, 3300, 3450, 3600, 3750 };
	public int[] pops = { -1, -1, -1, -1, 40, -1, -1, -1, -1, 35, -1, -1, -1, -1, 30, -1, -1, -1, -1, 25 };
	public float[] spawns = { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f, 2.6f, 2.7f, 2.8f, 2.9f };
	public string[] leaderBoards = {
		"LEADERBOARD_ID_LEVEL_1", "LEADERBOARD_ID_LEVEL_2", "LEADERBOARD_ID_LEVEL_3", "LEADERBOARD_ID_LEVEL_4", "LEADERBOARD_ID_LEVEL_5",
		"LEADERBOARD_ID_LEVEL_6", "LEADERBOARD_ID_LEVEL_7", "LEADERBOARD_ID_LEVEL_8", "LEADERBOARD_ID_LEVEL_9", "LEADERBOARD_ID_LEVEL_10",
		"LEADERBOARD_ID_LEVEL_11", "LEADERBOARD_ID_LEVEL_12", "LEADERBOARD_ID_LEVEL_13", "LEADERBOARD_ID_LEVEL_14", "LEADERBOARD_ID_LEVEL_15",
		"LEADERBOARD_ID_LEVEL_16", "LEADERBOARD_ID_LEVEL_17", "LEADERBOARD_ID_LEVEL_18", "LEADERBOARD_ID_LEVEL_19", "LEADERBOARD_ID_LEVEL_20"
	};

	public int Red (int level) {
		return red[level - 1];
	}

	public int Green (int level) {
		return green[level - 1];
	}

	public int Orange (int level) {
		return orange[level - 1];
	}

	public int Pops (int level) {
		return pops[level - 1];
	}

	public float Spawns (int level) {
		return spawns[level - 1];
	}

	public string LevelLeaderBoard (int level) {
		return leaderBoards[level - 1];
	}
}
