using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through example's scene, with a songs folder and saved preferences of its own, and
// plays it as a player would.
public abstract class GameTest : IDisposable
{
	protected readonly string folder = Directory.CreateTempSubdirectory("pop").FullName;
	protected readonly StringWriter log = new StringWriter();
	protected GameController gc;

	protected string PrefsFile { get { return Path.Combine(folder, "prefs.txt"); } }

	// A new start; the game's static save data went with the old process.
	protected void Start()
	{
		typeof(GameData).GetField("currentSaveData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new SaveData());
		UnityEngine.Random.InitState(7);
		EngineHost.log = log;
		gc = Player.Start(folder, PrefsFile);
	}

	// The scores an earlier start saved.
	protected void Saved(params int[] scores)
	{
		File.WriteAllText(PrefsFile, "data\t" + SaveString(scores) + "\n");
	}

	// The save string's layout: [hash][count][score...], 4 bytes each, in Base64; the hash sums each
	// score's bytes times 4.
	protected static string SaveString(params int[] scores)
	{
		List<byte> bytes = new List<byte>();
		int hash = 0;
		foreach (int score in scores)
			foreach (byte b in BitConverter.GetBytes(score))
				hash += b << 2;
		bytes.AddRange(BitConverter.GetBytes(hash));
		bytes.AddRange(BitConverter.GetBytes(scores.Length));
		foreach (int score in scores)
			bytes.AddRange(BitConverter.GetBytes(score));
		return Convert.ToBase64String(bytes.ToArray());
	}

	// A 16-bit PCM mono song for the level; silent without a wave.
	protected void Song(int level, float seconds, Func<int, double> wave = null)
	{
		int rate = 8000, n = (int)(seconds * rate);
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(folder, level + ".wav")))) {
			w.Write("RIFF"u8);
			w.Write(36 + n * 2);
			w.Write("WAVEfmt "u8);
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(rate);
			w.Write(rate * 2);
			w.Write((short)2);
			w.Write((short)16);
			w.Write("data"u8);
			w.Write(n * 2);
			for (int i = 0; i < n; i++)
				w.Write((short)(wave == null ? 0 : wave(i) * 20000));
		}
	}

	// Each click, then the panel transition.
	protected void Clicks(params string[] names)
	{
		foreach (string name in names) {
			Assert.True(Player.Click(name), name);
			Player.Wait(1.1f);
		}
	}

	// From the main menu into the level, until its song is analysed and plays.
	protected void Play(int level)
	{
		Clicks("PlayButton", level.ToString(), "StartButton");
		WaitFor(() => gc.GAME_STATE == GameController.GameStates.ACTIVE);
	}

	protected void WaitFor(Func<bool> done)
	{
		for (int frames = 0; !done(); frames++) {
			Assert.True(frames < 60 * 60, "timed out");
			Player.Wait(Player.FrameTime);
		}
	}

	// Bubbles from the game's pool set up in a row below the screen, the first at xFactor; 0.125 apart,
	// each touches only its neighbours.
	protected PopHandler[] Row(int count, float xFactor)
	{
		PopHandler[] row = new PopHandler[count];
		for (int i = 0; i < count; i++) {
			row[i] = gc.GetAvailablePop();
			row[i].Setup(true, xFactor + i * 0.125f, 1f, GameController.PopColors.GREEN);
			row[i].gameObject.SetActive(true);
		}
		return row;
	}

	protected static bool TapOn(PopHandler bubble)
	{
		return Player.Tap(bubble.transform.localPosition.x, bubble.transform.localPosition.y);
	}

	// Plays level 1 from a short silent song, pops a chain of 8 (360 points) and waits for the end.
	protected void ScoreAChainOf8()
	{
		Song(1, 1f);
		Start();
		Play(1);
		Assert.True(TapOn(Row(8, 0f)[0]));
		WaitFor(() => gc.levelCompletedPanel.activeSelf && !gc.panelTransitionHandler.gameObject.activeSelf);
		Player.Wait(0.2f);
	}

	protected static UILabel Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>();
	}

	protected static bool[] Shown(IEnumerable<object> items)
	{
		List<bool> shown = new List<bool>();
		foreach (object item in items)
			shown.Add(item is GameObject g ? g.activeSelf : ((Component)item).gameObject.activeSelf);
		return shown.ToArray();
	}

	public void Dispose()
	{
		EngineHost.log = Console.Out;
		Directory.Delete(folder, true);
	}
}
