/*
 * Pools 16 AudioSources under one object. Source 0 carries the song because MUSIC_SOURCE is never
 * assigned and stays 0; sound effects use sources 1 to 15. Each Play_ method calls
 * CheckAbleToPlay, which moves sourceIndex to an idle source, before PlayGameSound plays on that
 * index. The song is analysed into timed MusicBandInfo entries that GetNextToonDataPoints returns
 * in order as playback time passes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundPlayer : MonoBehaviour {
	public AudioClip menuButtonTouched, menuBackTouched, pop, crowdCheer, cartoonFailure, analyzeClip;
	
	public int dataPointIndex;
	public int analyzedToonSize;
	public float analyzeSpeed;
	
	public struct MusicBandInfo {
		public float spawnTime;
		public bool Rising;
		public float XFactor;
		public float Speed;
		public GameController.PopColors PopColor;
	};
	
	/// <summary>
	/// Only the first analyzedToonSize entries are read, in spawnTime order.
	/// </summary>
	public MusicBandInfo[] analyzedToon = new MusicBandInfo[3600];
	
	private int audioSourcesCount = 16;
	private int sourceIndex;
	private List<GameObject> aObjects = new List<GameObject>();
	private List<AudioSource> aSources = new List<AudioSource>();
	
	private float soundVolume = 1f;
	private GameController gc;
	
	private int MUSIC_SOURCE;
	
	private float menuButtonTouchedDelay;
	private float menuBackTouchedDelay;
	
	void Awake () {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
		
		Transform tf = new GameObject("AudioSources").transform;
		sourceIndex = 0;
		// This creates sources 0 to 15, and sourceIndex is reset to 0 afterwards.
		while (sourceIndex < audioSourcesCount) {
			aObjects.Add(new GameObject("AudioSource" + sourceIndex.ToString()));
			aObjects[sourceIndex].transform.parent = tf;
			aSources.Add(aObjects[sourceIndex].AddComponent<AudioSource>());
			aSources[sourceIndex].playOnAwake = false;
			sourceIndex++;
		}
		sourceIndex = 0;
	}
	
	//Helper methods
	bool CheckAbleToPlay () {
		// Up to 15 sources are checked in rotation, starting after the current one. On success
		// sourceIndex is left on the idle source that PlayGameSound will use; if all are busy,
		// nothing plays.
		int initialSourceIndex = IncrementIndex();
		for (int i = 1; i < audioSourcesCount; i++) {
			if (!aSources[initialSourceIndex].isPlaying) {
				return true;
			}
			initialSourceIndex = IncrementIndex();
		}
		if (Debug.isDebugBuild) Debug.LogWarning("Not enough sound sources (" + audioSourcesCount.ToString() + ") allocated in SoundPlayer!");
		return false;
	}
	
	public void Play_Pop () {
		if (!CheckAbleToPlay()) {
			return;
		}
		PlayGameSound(pop, soundVolume * Random.Range(0.7f, 1.2f), Random.Range(1f, 1.3f));
	}

	public void Play_menuButtonTouched () {
		// A repeat within 0.3 real seconds of the last played click is dropped.
		if (menuButtonTouchedDelay > Time.realtimeSinceStartup) {
			return;
		}
		if (!CheckAbleToPlay()) {
			return;
		}
		PlayGameSound(menuButtonTouched, soundVolume * 1f, Random.Range(1.05f, 1.3f));
		menuButtonTouchedDelay = Time.realtimeSinceStartup + 0.3f;
	}
	
	public void Play_menuBackTouched () {
		if (menuBackTouchedDelay > Time.realtimeSinceStartup) {
			return;
		}
		if (!CheckAbleToPlay()) {
			return;
		}
		PlayGameSound(menuBackTouched, soundVolume * 1f, Random.Range(0.8f, 0.95f));
		menuBackTouchedDelay = Time.realtimeSinceStartup + 0.3f;
	}
	
	public void Play_crowdCheer () {
		if (!CheckAbleToPlay()) {
			return;
		}
		PlayGameSound(crowdCheer, soundVolume * 1f, Random.Range(0.8f, 1.1f));
	}
	public void Play_cartoonFailure () {
		if (!CheckAbleToPlay()) {
			return;
		}
		PlayGameSound(cartoonFailure, soundVolume * 1f, Random.Range(0.8f, 1.1f));
	}
	
	AudioSource PlayGameSound (AudioClip clip, float volume, float pitch, bool loop = false, float timeOffset = 0f) {
		// This plays on whatever source sourceIndex names, so CheckAbleToPlay must run first to
		// pick an idle one.
		aSources[sourceIndex].mute = false;
		aSources[sourceIndex].clip = clip;
		aSources[sourceIndex].volume = volume;
		aSources[sourceIndex].pitch = pitch;
		aSources[sourceIndex].loop = loop;
		aSources[sourceIndex].time = timeOffset;
		aSources[sourceIndex].Play();
		return aSources[sourceIndex];
	}
	
	//Analysis
	public AudioSource StartPlayingSong () {
		// Linear rolloff with an unbounded max distance keeps the song at full volume wherever the
		// listener is.
		aSources[MUSIC_SOURCE].rolloffMode = AudioRolloffMode.Linear;
		aSources[MUSIC_SOURCE].maxDistance = float.MaxValue;
		aSources[MUSIC_SOURCE].mute = false;
		aSources[MUSIC_SOURCE].clip = analyzeClip;
		aSources[MUSIC_SOURCE].volume = 1f;
		aSources[MUSIC_SOURCE].Play();
		return aSources[MUSIC_SOURCE];
	}
	
	public void StopSong () {
		// Stopping the song also sets the game state to STOPPED.
		gc.GAME_STATE = GameController.GameStates.STOPPED;
		aSources[MUSIC_SOURCE].Stop();
		aSources[MUSIC_SOURCE].clip = null;
		if (Debug.isDebugBuild) Debug.Log("*** StopSong()");
	}
	
	public void PauseSong () {
		aSources[MUSIC_SOURCE].Pause();
		if (Debug.isDebugBuild) Debug.Log("*** PauseSong()");
	}
	
	public void ResumeSong () {
		aSources[MUSIC_SOURCE].Play();
		if (Debug.isDebugBuild) Debug.Log("*** ResumeSong()");
	}
	
	public AudioSource GetToonAudioSource () {
		return aSources[MUSIC_SOURCE];
	}
	
	int IncrementIndex () {
		sourceIndex++;
		// The wrap goes to 1 rather than 0, so effects never take source 0 from the song. For
		// example, 15 goes to 16, which wraps to 1.
		if (sourceIndex >= aSources.Count) {
			sourceIndex = 1;
		}
		return sourceIndex;
	}
	
	public bool GetNextToonDataPoints (float timeIndex, ref MusicBandInfo musicBandInfo) {
		// This returns at most one entry per call, so callers loop until it returns false to drain
		// all entries due by timeIndex.
		if ( dataPointIndex < analyzedToonSize && analyzedToon[dataPointIndex].spawnTime <= timeIndex ) {
			musicBandInfo = analyzedToon[dataPointIndex];
			dataPointIndex++;
			return true;
		} else {
			return false;
		}
	}
	
	public bool CurrentToonIsComplete () {
		return dataPointIndex >= analyzedToonSize;
	}
}
