/*
 * Runs a level-based Unity game. A level load reads the level's song clip and turns its samples
 * into a timed list of pop spawn points. Each frame while ACTIVE, it spawns pooled pops from that
 * list, refreshes the score, time and pop-count labels, and ends the level when the song is done
 * and no pops remain or the pop counter reaches zero. Levels must begin through StartGame, since
 * only its coroutine sets ACTIVE, and only after analysis. The score is held as five encoded
 * floats that are re-checked on every read and reset to zero if they disagree. It also wires
 * Google Play Games events, periodic cloud sync, ads, Facebook sharing and a single local
 * notification scheduled on pause and cancelled on focus.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;


public class GameController : MonoBehaviour
{
    public string GameVersion;

    /// <summary>
    /// count is not a color: it follows RED, so its value, 6, is the number of colors, which the
    /// level analysis uses to split the 0..1 range into six bands.
    /// </summary>
    public enum PopColors {
        GREEN = 0,
        CYAN = 1,
        YELLOW = 2,
        WHITE = 3,
        PURPLE = 4,
        RED = 5,
        count,
    } // 0, 1, 2, 3, 4, 5, ...

    public enum GameStates {
        NONE = 0,
        WAITING,
        ACTIVE,
        FINISHED,
        LOST,
        STOPPED,
        PAUSED,
    } // 0, 1, 2, 3, 4, 5, 6, ...

    private const float DATA_SYNC_REFRESH_TIME = 300f; // 5 minutes.
    private const int NOTIFICATION_ID_0 = 0; // Only one notification should ever exist, set to zero by default.
    private const int POP_CACHE_SIZE = 60; // 60 Pops should be enough.

    public GameController gc;
    public int CURRENT_LEVEL = 1;
    public LevelInfo li;

    public SoundPlayer sp;

    public UIRoot uiRoot;

    public UILabel scoreLabel;
    public UILabel timeLeftLabel;
    public UILabel[] popsRemainingLabels;
    public UILabel pleaseWaitLabel;

    public PanelTransitionHandler panelTransitionHandler;
    public GameObject mainMenuPanel;
    public GameObject tutorialPanel;
    public GameObject levelSelectPanel;
    public GameObject levelPreviewPanel;
    public GameObject levelCompletedPanel;
    public GameObject gamePanel;
    public GameObject languagePanel;
    public GameObject exitGamePanel;

    public UISprite gameMenuHiderSprite;
    public GameObject gameMenuPanel;

    public string appRateLink;

    public GameObject[] popEffects_Green;
    public GameObject[] popEffects_Cyan;
    public GameObject[] popEffects_Yellow;
    public GameObject[] popEffects_White;
    public GameObject[] popEffects_Purple;
    public GameObject[] popEffects_Red;

    public PopHandler popPrefab;
    public PointsHandler pointsPrefab;

    /// <summary>
    /// Update spawns pops and checks for the level end only in ACTIVE; _StartGame sets ACTIVE as
    /// its last step and Update sets FINISHED.
    /// </summary>
    public GameStates GAME_STATE = GameStates.NONE;
    public bool PRESS_ACTIVE = false;
    public int totalTouches = 0;

    // Used for the level completed screen calculations.
    public int highestChain = 0;

    public AudioSource musicSource;

    /// <summary>
    /// Filled once in SetupGameEnvironment and never resized; an entry counts as free while its
    /// GameObject is inactive.
    /// </summary>
    public List<PopHandler> popCache = new List<PopHandler>();
    public List<PointsHandler> pointsCache = new List<PointsHandler>();

    public bool _unityAdsCampaignsAvailable = false;

    /// <summary>
    /// Set from li.Pops at level start and to -1 by a clear; Update ends the level when it is
    /// exactly 0, and its label is refreshed only while popsRemainingLabels[0] is shown.
    /// </summary>
    public int levelPopsRemaining = 0;

    /// <summary>
    /// Maps a profile image ID to the local file path it was saved to;
    /// profileImageLoadedAtPathEvent fills it and GetGoogleProfilePicture checks it so an ID
    /// already on file is not requested again.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, string> contentToFileDictionary = new Dictionary<string, string>();

    /// <summary>
    /// Filled by ref in Update through sp.GetNextToonDataPoints, then copied into the pop being
    /// spawned.
    /// </summary>
    private SoundPlayer.MusicBandInfo musicBandInfo = new SoundPlayer.MusicBandInfo();
    /// <summary>
    /// Measured in Time.realtimeSinceStartup, so sync timing keeps running while Time.timeScale is
    /// 0.
    /// </summary>
    private float nextDataSyncTime = 0f;

    /* Encodes score with the frills to encourage hackers to not hack. */
    private float[] HASH_CODES = new float[2];
    /// <summary>
    /// Rises from 0 to 1 at the midpoint and falls back to 0 at time 1.
    /// </summary>
    [HideInInspector]
    public AnimationCurve starAnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
    /// <summary>
    /// The five parts follow the token layout described above EncodeScore; the score getter
    /// recomputes parts 2 to 4 from parts 0, 1 and HASH_CODES to check them.
    /// </summary>
    private float[] _score = new float[5];

    private UIPanel currentPanel;

    /// <summary>
    /// Seconds since the song started, advanced only while ACTIVE at full time scale, and handed to
    /// sp to find the next due spawn point.
    /// </summary>
    private float popSpawnTimer = 0;

    private int activePops = 0;
    /// <summary>
    /// These last* fields cache what each label shows so text is rebuilt only on change; the clear
    /// paths reset them to -1 to force the next rewrite.
    /// </summary>
    private int lastPopsRemaining = -1;
    private int lastScore = -1;
    private float lastTimeLeft = -1;
    private int lastPercentage = -1;

    public int score
    {
        // Parts 2, 3 and 4 are checked against values recomputed from parts 0 and 1, within 0.02.
        // If all match, the whole part plus the thousandths part over 1000 is truncated, e.g.
        // parts 1234 and 500 give (int)1234.5 = 1234. On any mismatch the codes are re-rolled and
        // zero is encoded, so the read returns 0.
        get {
            if (IsApproximately(_score[2], (_score[1] + HASH_CODES[0]) / 511f, 0.02f) && IsApproximately(_score[3], ((_score[0] * HASH_CODES[1]) + HASH_CODES[0]) - HASH_CODES[1], 0.02f) && IsApproximately(_score[4], (_score[0] + _score[1] + _score[2] + _score[3]), 0.02f))
                return (int)(_score[0] + _score[1] / 1000f);
            else {
                RandomizeHashCodes();
                EncodeScore(0f);
                if(Debug.isDebugBuild)
                    Debug.Log("*** SCORE CLEARED!");
                return (int)(_score[0] + _score[1] / 1000f);
            }
        }
        // The property takes an int, so the fractional part is always 0 when the score is set
        // through here.
        set {
            EncodeScore(value);
        }
    }

    private bool IsApproximately(float a, float b, float tolerance = 0.02f)
    {
        return Mathf.Abs(a - b) < tolerance;
    }

    /* Token Structure:
     * Whole Number
     * Decimal
     * (Decimal + C1) / C2  <C2 is constant>
     * (Whole * C3) + C1 - C3
     * Sum of the above
     */

    private void EncodeScore(float value)
    {
        // Casting to int drops the fraction.
        _score[0] = (int)value;
        // Fraction scaled to thousandths; e.g. 12.25 gives 0.25 * 1000 = 250.
        _score[1] = (value) % 1 * 1000;
        // These three lines must use the same formulas as the getter's checks, or every read will
        // clear the score.
        _score[2] = (_score[1] + HASH_CODES[0]) / 511f;
        _score[3] = (_score[0] * HASH_CODES[1]) + HASH_CODES[0] - HASH_CODES[1];
        _score[4] = _score[0] + _score[1] + _score[2] + _score[3];
    }

    /// <summary>
    /// Offsets two fixed base values by up to ±9999 each and retries if either lands on zero. Any
    /// change to HASH_CODES makes an already encoded score fail the getter's checks, so a call must
    /// be followed by EncodeScore, as the getter does.
    /// </summary>
    private void RandomizeHashCodes()
    {
        HASH_CODES = new float[]{ -9468571f, 247832f };
        HASH_CODES[0] += UnityEngine.Random.Range(-9999f, 9999f);
        HASH_CODES[1] += UnityEngine.Random.Range(-9999f, 9999f);
        if (HASH_CODES[0] == 0f || HASH_CODES[1] == 0f)
            RandomizeHashCodes();
    }

    private void Awake() 
    {
        // The codes are rolled before anything reads score; _score is still all zero, so the first
        // read (UpdateScore in Start) finds it out of step and re-encodes 0.
        RandomizeHashCodes();
        // Pools are built in Awake so they exist before any StartGame can ask for a pop.
        SetupGameEnvironment();
        
        UnityAds.setVideoCompletedDelegate(UnityAdsVideoCompleted);
        UnityAds.setCampaignsAvailableDelegate(UnityAdsCampaignsAvailable);

        appRateLink = "market://details?id=com.example.pop";
        Debug.Log("*** BUILD: GOOGLE MARKET ***");

        // The main menu is the first panel ChangePanels will transition away from.
        currentPanel = mainMenuPanel.GetComponent<UIPanel>();
        mainMenuPanel.SetActive(true);
    }
    
    void Start() 
    {
        FacebookAndroid.init(false);
        FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SUPPRESS_SSO);
        FacebookManager.dialogCompletedWithUrlEvent += dialogCompletedWithUrlEvent;
        PlayGameServices.enableDebugLog(false);
        PlayGameServices.attemptSilentAuthentication();
        AdMob.setTestDevices(new string[]{"YOUR_TEST_DEVICE_ID_1", "YOUR_TEST_DEVICE_ID_2"});
        StartCoroutine("PlayGameServices_TestLoggedIn");

        Time.timeScale = 1f;
        ClearAllNotifications();
        Debug.Log("*** Cancelled all notifications. ( Start() )");
        // Resets label caches and text; clearing the pop count also hides both count labels until
        // a level with a positive pop count starts.
        UpdateTimeLeft(true);
        UpdateScore(true);
        UpdatePopsRemaining(true);
        // Schedules the first cloud sync about two seconds after start rather than a full refresh
        // period later.
        nextDataSyncTime = Time.realtimeSinceStartup + 2f;

        GPGManager.unlockAchievementFailedEvent += unlockAchievementFailedEvent;
        GPGManager.unlockAchievementSucceededEvent += unlockAchievementSucceededEvent;
        GPGManager.incrementAchievementFailedEvent += incrementAchievementFailedEvent;
        GPGManager.incrementAchievementSucceededEvent += incrementAchievementSucceededEvent;
        GPGManager.revealAchievementFailedEvent += revealAchievementFailedEvent;
        GPGManager.revealAchievementSucceededEvent += revealAchievementSucceededEvent;
        GPGManager.submitScoreFailedEvent += submitScoreFailedEvent;
        GPGManager.submitScoreSucceededEvent += submitScoreSucceededEvent;
        GPGManager.profileImageLoadedAtPathEvent += profileImageLoadedAtPathEvent;

        GameData.Load();

        ClearAllNotifications();
    }
    
    void Update()
    {
        // A zero time scale, set while suspended or when the game menu is open, freezes spawning,
        // the spawn timer and the end check.
        if(GAME_STATE == GameStates.ACTIVE && Time.timeScale == 1f) 
        {
            // True when a spawn point is due at popSpawnTimer; at most one pop is spawned per
            // frame here.
            if(sp.GetNextToonDataPoints(popSpawnTimer, ref musicBandInfo))
            {
                PopHandler newPop = GetAvailablePop();
                // When all 60 pooled pops are in use this is null and the spawn point is dropped.
                if(newPop != null)
                {
                    newPop.Setup(musicBandInfo.Rising, musicBandInfo.XFactor, musicBandInfo.Speed, musicBandInfo.PopColor);
                    newPop.gameObject.SetActive(true);
                }
            }
            UpdateScore();
            UpdateTimeLeft();
            if(popsRemainingLabels[0].gameObject.activeSelf)
                UpdatePopsRemaining();
            popSpawnTimer += Time.deltaTime;
        
            // The level ends when the song has finished and every pooled pop is inactive, or when
            // the pop counter reaches exactly zero.
            if((sp.CurrentToonIsComplete() && GetActivePops() <= 0) || levelPopsRemaining == 0)
            {
                // FINISHED is set before StopGame, which stops the load coroutine, destroys the
                // toon object, stops the song and hides all pops.
                GAME_STATE = GameStates.FINISHED;
                StopGame();
                ChangePanels(levelCompletedPanel.GetComponent<UIPanel>());
                Debug.Log("*** GAME OVER");
            }
        } else if(mainMenuPanel.activeSelf || levelSelectPanel.activeSelf) 
        {
            // Sync checks run only while a menu panel is showing, never during play.
            DoDataSyncCheck();
        }
    }

    private void DoDataSyncCheck(bool force = false)
    {
        // Runs when the scheduled time has passed, or when forced and the next sync is more than
        // two seconds away; a forced call with a sync due within two seconds leaves it to that
        // run.
        if(Time.realtimeSinceStartup >= nextDataSyncTime || (force && nextDataSyncTime - Time.realtimeSinceStartup > 2f))
        {
            if(Debug.isDebugBuild)
                Debug.Log("*** TRIGGERING DATA SYNC...  " + (force ? "FORCED" : string.Empty));
            // Each run reschedules five minutes ahead, or 15 seconds when not signed in. The two
            // cloud handlers subscribed below unsubscribe themselves when either one fires.
            nextDataSyncTime = Time.realtimeSinceStartup + GameController.DATA_SYNC_REFRESH_TIME;
            GPGManager.loadCloudDataForKeySucceededEvent += loadCloudDataForKeySucceededEvent;
            GPGManager.loadCloudDataForKeyFailedEvent += loadCloudDataForKeyFailedEvent;
            PlayGameServices.loadCloudDataForKey(0, true);
            if(!PlayGameServices.isSignedIn())
                nextDataSyncTime = Time.realtimeSinceStartup + 15f;
        }
    }

    public GameObject GetRandomPopEffectForColor(PopColors popColor)
    {
        // Picks a random entry; int Range excludes its upper bound, so indexes span 0..Length-1
        // and each array must be non-empty. Unlisted values such as count return null.
        switch(popColor)
        {
            case PopColors.CYAN:
                return popEffects_Cyan[UnityEngine.Random.Range(0, popEffects_Cyan.Length)];
            case PopColors.GREEN:
                return popEffects_Green[UnityEngine.Random.Range(0, popEffects_Green.Length)];
            case PopColors.WHITE:
                return popEffects_White[UnityEngine.Random.Range(0, popEffects_White.Length)];
            case PopColors.PURPLE:
                return popEffects_Purple[UnityEngine.Random.Range(0, popEffects_Purple.Length)];
            case PopColors.RED:
                return popEffects_Red[UnityEngine.Random.Range(0, popEffects_Red.Length)];
            case PopColors.YELLOW:
                return popEffects_Yellow[UnityEngine.Random.Range(0, popEffects_Yellow.Length)];
        }
        return null;
    }

    public Color GetPopColor(PopColors popColor, float alphaOverride = 1f)
    {
        switch(popColor)
        {
            case PopColors.CYAN:   // Sky Cyan.
                return new Color(0.29803923f, 0.8f, 0.93333334f, alphaOverride);
            case PopColors.GREEN:  // Grass green.
                return new Color(0.29803923f, 0.93333334f, 0.3019608f, alphaOverride);
            case PopColors.WHITE:  // Semi-grey.
                return new Color(0.8784314f, 0.8784314f, 0.8784314f, alphaOverride);
            case PopColors.PURPLE:
                return new Color(0.5686275f, 0.29803923f, 0.93333334f, alphaOverride);
            case PopColors.RED:  // Red.
                return new Color(1.000f, 0.000f, 0.000f, alphaOverride);
            case PopColors.YELLOW:  // Dark yellow/gold.
                return new Color(0.93333334f, 0.7921569f, 0.29803923f, alphaOverride);
        }
        // Unknown values, including count, fall back to opaque white regardless of alphaOverride.
        Debug.Log("*** ERROR: GetPopColor(...) returned bad.");
        return Color.white;
    }

    /*
     * Detects and cancels scheduled notifications.
     */
    void OnApplicationFocus(bool focus)
    {
        // Regaining focus cancels the pending reminder and forces a sync check.
        if(focus) {
            ClearAllNotifications();
            DoDataSyncCheck(true);
        }
    }

    /*
     * Detects when application is suspended.
     * Triggered when user hits the home button.
     * Sets time scale to zero so animations on UI are no longer processing to save resources.
     */
    void OnApplicationPause( bool paused )
    {
        // The song is paused on both suspend and resume; this method never restarts it.
        gc.sp.PauseSong();

        if(Debug.isDebugBuild)
            Debug.Log("*** OnApplicationPause( paused = " + paused + " )...");

        // On suspend, time is frozen and a reminder is scheduled; during play the in-game menu is
        // also opened so play does not carry on by itself.
        if ( paused ) {
            Time.timeScale = 0f;
            ScheduleNotification();
            if(gamePanel.activeSelf) 
            {
                gc.gameMenuPanel.SetActive(true);
                Time.timeScale = 0f;
            }
        } else {
            // On resume, time restarts only outside the game panel; during play it stays at 0.
            if(!gamePanel.activeSelf) 
                Time.timeScale = 1f;
            ClearAllNotifications();
            DoDataSyncCheck(true);
        }
    }

    public void ShowAd()
    {
        AdMob.createBanner("YOUR_ANDROID_AD_UNIT_ID", "YOUR_IOS_AD_UNIT_ID", AdMobBanner.SmartBanner, AdMobLocation.BottomCenter);
        if(Debug.isDebugBuild)
            Debug.Log("Show AdMob ad.");
    }

    public void HideAd()
    {
        AdMob.destroyBanner();
        if(Debug.isDebugBuild)
            Debug.Log("Hide AdMob ad.");
    }

    /// <summary>
    /// Gives the silent sign-in started in Start half a second, then falls back to interactive
    /// authentication.
    /// </summary>
    private IEnumerator PlayGameServices_TestLoggedIn()
    {
        yield return new WaitForSeconds(0.5f);
        if (!PlayGameServices.isSignedIn())
            PlayGameServices.authenticate();
    }

    /// <summary>
    /// Both pools are parented to gamePanel with unit scale so they draw in its space. They start
    /// inactive, which marks them free for GetAvailablePop and GetAvailablePoints.
    /// </summary>
    private void SetupGameEnvironment()
    {
        /* Cache 60 of each object for future use.  Objects are recycled. */
        for(int i = 0; i < POP_CACHE_SIZE; i++)
        {
            PopHandler eachPop = (PopHandler)Instantiate(popPrefab, Vector3.zero, Quaternion.identity);
            eachPop.transform.parent = gamePanel.transform;
            eachPop.transform.localScale = Vector3.one;
            popCache.Add(eachPop);
            eachPop.gameObject.SetActive(false);

            PointsHandler eachPoint = (PointsHandler)Instantiate(pointsPrefab, Vector3.zero, Quaternion.identity);
            eachPoint.transform.parent = gamePanel.transform;
            eachPoint.transform.localScale = Vector3.one;
            pointsCache.Add(eachPoint);
            eachPoint.gameObject.SetActive(false);
        }
    }

    public void UnityAdsVideoCompleted(string rewardItemKey, bool skipped)
    {
        if(Debug.isDebugBuild)
            Debug.Log("*** UnityAdsVideoCompleted( " + rewardItemKey + " ), skipped: " + skipped);
        // Only fully watched videos add a step to the incremental achievement.
        if(!skipped)
            GameData.UnlockAchievementIncremental("YOUR_ACHIEVEMENT_ID_WATCH_VIDEO_AD", 1);
    }

    public void DoFacebookAdvertisement(string str) 
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("frictionless", "1");
        dict.Add("name", Localization.Get("Pop"));
        dict.Add("caption", Localization.Get("FacebookPostCaption"));
        dict.Add("description", str);
        dict.Add("link", "https://pop.example/pop");
        dict.Add("picture", "https://pop.example/pop/graphics/96.png");
        FacebookAndroid.showDialog("feed", dict);
    }

    void dialogCompletedWithUrlEvent(string result)
    {
        // A non-empty result URL counts as a completed share and adds one achievement step.
        if(!string.IsNullOrEmpty(result))
            GameData.UnlockAchievementIncremental("YOUR_ACHIEVEMENT_ID_FRIENDS", 1);
    }

    public void ExitGame()
    {
        if(Debug.isDebugBuild)
            Debug.Log("*** Exiting Game.");
        Application.Quit();
    }

    public void ScheduleNotification()
    {
        if(Debug.isDebugBuild)
            Debug.Log("*** Cancelled all notifications. ( ScheduleNotification() )");
        // Clears first so only the single notification with ID 0 exists.
        ClearAllNotifications();
        // Delay in seconds: int Range excludes the max, so it falls between 86400 (one day) and
        // 345599, just under four days.
        int delay = UnityEngine.Random.Range(86400, 86400 * 4);
        EtceteraAndroid.scheduleNotification(delay, Localization.Get("Pop!"), Localization.Get("HaveYouPoppedAPopToday?"), Localization.Get("ComepopaPop!"), GameController.NOTIFICATION_ID_0.ToString(), GameController.NOTIFICATION_ID_0);
        if(Debug.isDebugBuild)
            Debug.Log("*** Notification scheduled in " + delay +" seconds.");
    }

    private void ClearAllNotifications()
    {
        EtceteraAndroid.cancelAllNotifications();
        EtceteraAndroid.cancelNotification(GameController.NOTIFICATION_ID_0);
    }

    /// <summary>
    /// Returns the first pooled pop not active in the hierarchy, or null when the pool is
    /// exhausted, which callers must handle.
    /// </summary>
    public PopHandler GetAvailablePop()
    {
        for(int i = 0; i < popCache.Count; i++)
        {
            if(!popCache[i].gameObject.activeInHierarchy) {
                return popCache[i];
            }
        }
        if(Debug.isDebugBuild)
            Debug.LogWarning("*** Unable to find an available 'Pop' object in pool.");
        return null;
    }

    /// <summary>
    /// Same scan over pointsCache, but the warning is logged in every build.
    /// </summary>
    public PointsHandler GetAvailablePoints()
    {
        for(int i = 0; i < pointsCache.Count; i++)
        {
            if(!pointsCache[i].gameObject.activeInHierarchy) {
                return pointsCache[i];
            }
        }
        Debug.LogWarning("*** Unable to find an available 'Points' object in pool.");
        return null;
    }

    private void UpdateScore(bool clear = false)
    {
        // Clearing writes 0 and resets the cache, so the comparison below always rewrites the
        // label. Each read of score re-runs the integrity check and can itself reset the score to
        // zero.
        if(clear) {
            lastScore = -1;
            scoreLabel.text = "0";
        }
        if(score != lastScore)
        {
            scoreLabel.text = score.ToString();
            lastScore = score;
        }
    }

    private void UpdatePopsRemaining(bool clear = false)
    {
        // Clearing sets both the counter and its cache to -1, hides both labels and returns before
        // writing text; _StartGame then sets the real count and shows the labels again.
        if (clear) {
            lastPopsRemaining = levelPopsRemaining = -1;
            popsRemainingLabels[0].gameObject.SetActive(false);
            popsRemainingLabels[1].gameObject.SetActive(false);
            return;
        }
        if (levelPopsRemaining != lastPopsRemaining) {
            popsRemainingLabels[0].text = levelPopsRemaining.ToString();
            lastPopsRemaining = levelPopsRemaining;
        }
    }

    private void UpdateTimeLeft(bool clear = false)
    {
        if(clear) {
            lastTimeLeft = -1f;
            timeLeftLabel.text = string.Format("{0:N1}" + Localization.Get("seconds_abbreviated"), 0f);
        } else {
            // Clip length minus playback position, rounded to one decimal; e.g. 93.0 - 12.46 =
            // 80.54 gives 80.5.
            double timeLeft = Math.Round(sp.analyzeClip.length - sp.GetToonAudioSource().time, 1);
            if(GAME_STATE == GameStates.ACTIVE && musicSource != null && musicSource.isPlaying) {
                if(lastTimeLeft != timeLeft) {
                    lastTimeLeft = (float)timeLeft;
                    timeLeftLabel.text = string.Format("{0:N1}" + Localization.Get("seconds_abbreviated"), timeLeft);
                }
            } else {
                // Outside active play, or once the music stops, the label is set to 0.0 once and
                // then left alone.
                if(lastTimeLeft != 0f) {
                    lastTimeLeft = 0f;
                    timeLeft = 0f;
                    timeLeftLabel.text = string.Format("{0:N1}" + Localization.Get("seconds_abbreviated"), timeLeft);
                }
            }
        }
    }

    private void UpdatePleaseWait(int percentage)
    {
        if(lastPercentage == percentage && lastPercentage != -1)
            return;
        // A negative percentage hides the label; otherwise it shows the localized prefix followed
        // by the percentage.
        if(percentage < 0)
            pleaseWaitLabel.gameObject.SetActive(false);
        else {
            pleaseWaitLabel.text = string.Format(Localization.Get("Analyzing") + ": {0}%", percentage);
            pleaseWaitLabel.gameObject.SetActive(true);
        }
    }

    public void ChangePanels(UIPanel newPanel)
    {
        // The transition handler reads oldPanel and newPanel when activated. currentPanel moves to
        // the new panel at once, so a second call chains from it.
        panelTransitionHandler.oldPanel = currentPanel;
        panelTransitionHandler.newPanel = newPanel;
        currentPanel = newPanel;
        panelTransitionHandler.gameObject.SetActive(true);
    }

    private void ClearCurrentPops()
    {
        for(int i = 0; i < popCache.Count; i++)
            popCache[i].gameObject.SetActive(false);
    }

    private int GetActivePops()
    {
        // Recounts from zero on each call; Update uses the result in the level-end check.
        activePops = 0;
        for(int i = 0; i < popCache.Count; i++)
            if(popCache[i].gameObject.activeSelf) {
                activePops++;
            }
        return activePops;
    }

    public void StartGame(int levelNumber)
    {
        // Stopping first keeps only one load running; the string forms are needed because Unity's
        // StopCoroutine by name only stops coroutines started by name.
        StopCoroutine("_StartGame");
        StartCoroutine("_StartGame", levelNumber);
    }

    public void StopGame()
    {
        StopCoroutine("_StartGame");
        Destroy(GameObject.FindWithTag("Toon"));
        sp.StopSong();
        ClearCurrentPops();
    }
    
    /// <summary>
    /// Loads and analyses a level over several frames; GAME_STATE becomes ACTIVE only at the end,
    /// so Update neither spawns pops nor checks for the end while this runs.
    /// </summary>
    IEnumerator _StartGame(int levelNumber)
    {
        score = 0;
        UpdateScore(true);
        UpdateTimeLeft(true);
        UpdatePopsRemaining(true);
        levelPopsRemaining = li.Pops(levelNumber);
        // A positive count shows the pop labels; zero or less leaves them hidden after the clear
        // above.
        if(levelPopsRemaining > 0) {
            popsRemainingLabels[0].gameObject.SetActive(true);
            popsRemainingLabels[1].gameObject.SetActive(true);
        }
        UpdatePopsRemaining();
        UpdatePleaseWait(-1);

        float cumulativeVal = 0f;

        UpdatePleaseWait(0);

        /* Free some memory if a level has already been loaded in the previous session. */
        if(sp.analyzeClip != null)
        {
            if(Debug.isDebugBuild)
                Debug.Log("Unloading current toon's assets.");
            // Releases the previous level's clip and toon object before the next scene is added.
            Resources.UnloadAsset(sp.analyzeClip);
            Destroy(GameObject.FindWithTag("Toon"));
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        // The scene is looked up by the level number as its name and loaded additively into the
        // current one.
        AsyncOperation loadLevel = Application.LoadLevelAdditiveAsync(levelNumber.ToString());
        while(!loadLevel.isDone) yield return new WaitForEndOfFrame();
        
        yield return new WaitForSeconds(1f); // Minimum seconds to load.
        
        /* Decide which song/toon (audio/data) to use here. */
        Toon t = GameObject.FindWithTag("Toon").GetComponent<Toon>();
        sp.analyzeClip = t.toon;
        sp.analyzeSpeed = li.Spawns(levelNumber);

        // analyzeSpeed acts as spawn points per second: a 120 s clip at 2 gives 240 points, spaced
        // 0.5 s apart by spawnTime below.
        sp.analyzedToonSize = (int)(sp.analyzeClip.length * sp.analyzeSpeed);// Each time interval will have the same number of spawns, unlike spaces.
        if(Debug.isDebugBuild)
        Debug.Log("*** Assigned toon: " + sp.analyzeClip.name);
        /* Begin Analysis of song. */
        float[] analyzeSamples = new float[sp.analyzeClip.samples *  sp.analyzeClip.channels];
        sp.analyzeClip.GetData(analyzeSamples, 0);
        // Samples per spawn point, truncated; e.g. 120 s stereo at 44100 Hz is 10,584,000 samples,
        // and /240 gives 44100 per point. Leftover samples at the end are not read.
        int offset = analyzeSamples.Length / sp.analyzedToonSize;

        for(int i = 0; i < sp.analyzedToonSize; i++)
        {
            // Restarts from the same large value for each point and drops by half the running
            // total per sample read. Only its sine is used, which keeps Speed within 1..3.
            float cumulativeSpeed = ((sp.analyzeClip.length * sp.analyzeClip.channels * sp.analyzeClip.samples) / Mathf.PI);

            for(int j = 0; j < offset; j++)
            {
                // cumulativeVal is never reset between points, so every value below depends on all
                // the audio read so far.
                cumulativeVal += (Mathf.Abs(analyzeSamples[i * offset + j]));
                cumulativeSpeed -= cumulativeVal * 0.5f;
            }

            sp.analyzedToon[i].spawnTime = i * (1f / sp.analyzeSpeed);
            // Rising comes from the sign of the segment's first sample.
            sp.analyzedToon[i].Rising = analyzeSamples[i * offset]  > 0f;
            // Fractional part of the running total, within 0..1 since the total is never negative.
            sp.analyzedToon[i].XFactor = cumulativeVal - (int)cumulativeVal;
            // Takes the absolute fractional part of cumulativeVal - 0.5 and splits it into six
            // bands of 1/6. E.g. 2.9 gives 0.4, and 0.4 * 6 = 2.4 picks YELLOW; 0.2 gives |-0.3| =
            // 0.3, and 1.8 picks CYAN.
            sp.analyzedToon[i].PopColor = (PopColors)(int)(Mathf.Abs((cumulativeVal - 0.5f) - (int)(cumulativeVal - 0.5f)) / (1f / (int)PopColors.count));
            sp.analyzedToon[i].Speed = 1  +  (Mathf.Sin(cumulativeSpeed) + 1f);
            // Rounds progress to the nearest percent, e.g. point 49 of 200 gives 24.5 + 0.5 = 25.
            // Yielding every 10 points spreads the work over frames so the label can redraw.
            UpdatePleaseWait((int)((float)i / sp.analyzedToonSize * 100f + 0.5f));
            if(i % 10 == 0)
                yield return null;
        }
        sp.dataPointIndex = 0;
        /* End analysis. */
        System.GC.Collect();
        UpdatePleaseWait(-1);

        // Score is zeroed again just before play. The spawn timer restarts at 0, and ACTIVE is set
        // last, so Update begins spawning from the first point.
        score = 0;
        totalTouches = 0;
        musicSource = sp.StartPlayingSong();
        popSpawnTimer = 0f;
        
        GAME_STATE = GameStates.ACTIVE;
    }

    public void UnityAdsCampaignsAvailable()
    {
        if(Debug.isDebugBuild)
            Debug.Log("*** UNITY ADS: CAMPAIGNS READY!");
        // Only records that campaigns are available.
        this._unityAdsCampaignsAvailable = true;
    }

    #region GPG / Google Play Services Overrides

    /// <summary>
    /// This and the other GPG result handlers only log, and only in debug builds.
    /// </summary>
    void unlockAchievementFailedEvent(string achievementId, string error)
    {
        if(Debug.isDebugBuild)
            Debug.Log("unlockAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
    }
    
    
    void unlockAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
    {
        if(Debug.isDebugBuild)
            Debug.Log("unlockAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
    }
    
    
    void incrementAchievementFailedEvent(string achievementId, string error)
    {
        if(Debug.isDebugBuild)
            Debug.Log("incrementAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
    }
    
    
    void incrementAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
    {
        if(Debug.isDebugBuild)
            Debug.Log("incrementAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
    }
    
    
    void revealAchievementFailedEvent(string achievementId, string error)
    {
        if(Debug.isDebugBuild)
            Debug.Log("revealAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
    }
    
    
    void revealAchievementSucceededEvent(string achievementId)
    {
        if(Debug.isDebugBuild)
            Debug.Log("revealAchievementSucceededEvent: " + achievementId);
    }

    
    void submitScoreFailedEvent(string leaderboardId, string error)
    {
        if(Debug.isDebugBuild)
            Debug.Log("*** submitScoreFailedEvent. leaderboardId: " + leaderboardId + ", error: " + error);
    }
    
    
    void submitScoreSucceededEvent(string leaderboardId, Dictionary<string, System.Object> scoreReport)
    {
        if(Debug.isDebugBuild) {
            Debug.Log("*** submitScoreSucceededEvent, leaderboard: " + leaderboardId);
            Prime31.Utils.logObject(scoreReport);
        }
    }

    public void GetGoogleProfilePicture(string contentURL)
    {
        // The ID is the URI with its fixed content prefix removed; an image is requested only when
        // that ID has no file yet.
        if(!contentToFileDictionary.ContainsKey(GetIDFromContentURI(contentURL)))
            PlayGameServices.loadProfileImageForUri(contentURL);
    }

    void profileImageLoadedAtPathEvent(string path)
    {
        if(Debug.isDebugBuild)
            Debug.Log("*** profileImageLoadedAtPathEvent: " + path);
        // Adds or overwrites, so a reloaded image replaces the older path.
        if(!contentToFileDictionary.ContainsKey(GetIDFromContentPath(path)))
            contentToFileDictionary.Add(GetIDFromContentPath(path), path);
        else
            contentToFileDictionary[GetIDFromContentPath(path)] = path;
    }

    public string GetIDFromContentURI(string content)
    {
        return content.Replace("content://com.google.android.gms.games.background/images/", string.Empty);
    }

    /// <summary>
    /// Turns a saved file path into the ID form used by GetIDFromContentURI: drops .png, keeps the
    /// text after the last slash and turns dashes into slashes; e.g. /cache/ab-cd.png gives ab/cd.
    /// </summary>
    public string GetIDFromContentPath(string content)
    {
        string lastNode = content.Replace(".png", string.Empty);
        lastNode = lastNode.Substring(lastNode.LastIndexOf('/') + 1);
        lastNode = lastNode.Replace("-", "/");
        return lastNode;
    }

    void loadCloudDataForKeySucceededEvent(int key, string data)
    {
        if(Debug.isDebugBuild)
            Debug.Log("*** loadCloudDataForKeySucceededEvent( key = " + key + " ): " + data);
        // Both handlers unsubscribe so each DoDataSyncCheck run gets a single response before the
        // data goes to GameData.ProcessCloudData.
        GPGManager.loadCloudDataForKeySucceededEvent -= loadCloudDataForKeySucceededEvent;
        GPGManager.loadCloudDataForKeyFailedEvent -= loadCloudDataForKeyFailedEvent;

        GameData.ProcessCloudData(data);
    }
    
    void loadCloudDataForKeyFailedEvent(string error)
    {
        if(Debug.isDebugBuild)
            Debug.Log("*** loadCloudDataForKeyFailedEvent: " + error);
        // Failure only unsubscribes; the next attempt waits for the time set in DoDataSyncCheck.
        GPGManager.loadCloudDataForKeySucceededEvent -= loadCloudDataForKeySucceededEvent;
        GPGManager.loadCloudDataForKeyFailedEvent -= loadCloudDataForKeyFailedEvent;
    }
    #endregion
}
