/*
 * Tests game rules through GameTest helpers: which saved score unlocks level 2, clearing a score
 * whose stored float slots were changed directly, and getting the same profile image id from a
 * content URI and a file path.
 */
using System.Reflection;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests : GameTest
{
	/// <summary>
	/// With 299 level 2 stays locked and with 300 it unlocks; level 3 stays locked in both cases.
	/// </summary>
	[Theory]
	[InlineData(299, false)]
	[InlineData(300, true)]
	public void TheNextLevelUnlocksWhenTheLastReachesRed(int score, bool unlocked)
	{
		Saved(score);
		Start();
		Assert.Equal(unlocked, GameData.LevelUnlocked(2));
		Assert.False(GameData.LevelUnlocked(3));
	}

	[Fact]
	public void AScoreChangedBehindItsHashCodesIsCleared()
	{
		Start();
		gc.score = 120;
		Assert.Equal(120, gc.score);
		// Reflection reaches the private _score array so that slot 0 can be changed without going
		// through the score setter.
		float[] slots = (float[])typeof(GameController).GetField("_score", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gc);
		slots[0] += 1000;
		Assert.Equal(0, gc.score);
		Assert.Contains("SCORE CLEARED", log.ToString());
	}

	[Fact]
	public void TheProfileImageIdFromTheContentUriMatchesTheOneFromItsFile()
	{
		Start();
		Assert.Equal("player/1", gc.GetIDFromContentURI(PlayGameServices.playerAvatarUrl));
		Assert.Equal("player/1", gc.GetIDFromContentPath("/tmp/images/player-1.png"));
	}
}
