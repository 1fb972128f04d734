/*
 * Runs the main screen of an idle coin game from one MonoBehaviour. Awake loads settings, balances
 * and the investment database; Start restores the daily hyperbit cap and saved buffs; Update
 * drives idle handling and UpdateSpeedDisplay, which pays passive income, drains staged balance
 * changes, ends buffs, and once a second spawns boxes and events and saves. Coins live in the
 * BigInteger _currentBTC, and spending goes through BitcoinCheck then BitcoinChange, which stages
 * large amounts in _biAddValues so they are paid out over ten passive ticks. Hyperbits live in
 * _currentHyperbit: box rewards count against a daily cap, and the balance is kept in encrypted
 * prefs. Offline earnings, era changes and resets all work through the reference times and
 * settings helpers defined further down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.Text.RegularExpressions;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PathologicalGames;
using UnityEngine;

public class PanelMain : MonoBehaviour
{
    /// <summary>
    /// Kinds of side icons stacked by IconSlotFindOpen; an offline entry in slot 0 stays at the top
    /// when others are inserted.
    /// </summary>
    public enum IconSlotType
    {
        none,
        email,
        cards,
        offline,
    }

    /// <summary>
    /// Reason passed to HyperbitSpend; it is used only as an analytics label there and does not
    /// change the amount charged.
    /// </summary>
    public enum HyperbitSpendType
    {
        none,
        Casino,
        Exchange,
        SC_InvestBuff,
        SC_TapBuff,
        AvatarChange,
        CardSkip,
        InvestUpgrade,
        Cat,
        CardReveal,
        CardDouble,
        SC_TurboMiner,
        RI_Unlock,
        SC_SpecialDelivery,
        SC_Windfall,
        Pet,
        TT_Unlock,
    }

    /// <summary>
    /// Outcomes drawn in Box_Click: Hyper1 to Hyper3 give that many hyperbits before doubling, the
    /// two coin blasts pay base passive income times a GameVars factor, and TapBuff offers a timed
    /// tap multiplier.
    /// </summary>
    public enum BoxShuffle
    {
        CoinBlastLow,
        CoinBlastHigh,
        Hyper1,
        Hyper2,
        Hyper3,
        TapBuff,
    }

    /// <summary>
    /// One stacked icon; yPos is its target height, recomputed from its index in _iconSlots
    /// whenever IconSlotSetPositions runs.
    /// </summary>
    public class IconSlotEntry
    {
        public GameObject go;
        public IconSlotType type;
        public float yPos;
    }

    /// <summary>
    /// Backing field for Instance; Awake sets it, so the scene search in Instance only happens if
    /// something reads it before this Awake has run.
    /// </summary>
    private static PanelMain _instance;

    [NonSerializedAttribute]
    public decimal _manualTaps;

    /// <summary>
    /// Per-tap value for software versions with a fractional value; whenever it is above zero,
    /// every tap reader in this class uses it instead of _biTapValue.
    /// </summary>
    [NonSerializedAttribute]
    public float _fTapValue;

    /// <summary>
    /// Software entry last bought or loaded; Software_SetTapValue takes the tap value from its
    /// fValue or biValue.
    /// </summary>
    [NonSerializedAttribute]
    public SoftwareEntry _softwareVersion;

    /// <summary>
    /// Coin balance. Large changes wait in _biAddValues first, so the spendable total is this plus
    /// the pending entries, which is what BitcoinCheck compares against.
    /// </summary>
    [NonSerializedAttribute]
    public BigInteger _currentBTC = 0;

    /// <summary>
    /// Per-second passive income after the investment buff: zero under LosePassive, base times
    /// _iPassiveBuffMod under GainPassive, otherwise equal to the base.
    /// </summary>
    [NonSerializedAttribute]
    public BigInteger _biPassiveBTCAdjusted = 0;

    /// <summary>
    /// Per-second income from owned investments with the bonus modifier applied but no buff; coin
    /// blasts and the hyperbit conversion scale from this figure.
    /// </summary>
    [NonSerializedAttribute]
    public BigInteger _biPassiveBTCBase = 0;

    /// <summary>
    /// Whole-number tap value, bonus included, used when _fTapValue is zero.
    /// </summary>
    [NonSerializedAttribute]
    public BigInteger _biTapValue = 0;

    /// <summary>
    /// Running total of coins earned by taps in this era; saved as currentBTCTaskTap and zeroed
    /// when the era changes.
    /// </summary>
    [NonSerializedAttribute]
    public BigInteger _biTapTaskValue = 0;

    /// <summary>
    /// Hyperbit balance kept in encrypted prefs; the initial 1 is passed as the default to
    /// SettingLoadPrefsEnc when nothing is saved yet.
    /// </summary>
    [NonSerializedAttribute]
    public long _currentHyperbit = 1;

    public UILabel _LabelBTC;
    public UILabel _LabelSpeed;
    public UILabel _LabelHyperbit;
    /// <summary>
    /// Local position used for new coins when SpawnCoin gets no spawn object.
    /// </summary>
    public Vector3 _CoinSpawnPoint = new Vector3(85f, 30f, 0f);
    public GameObject _pfCoinSpawn;
    public GameObject _pfHyperbit;
    public GameObject _BoxParent;
    public Camera _CameraMain;
    public SmartPhone _ControllerSmartPhone;
    public GameDB _ControllerGameDB;
    public UISprite _sprCoinUI;
    public UISprite _sprHyperbitUI;
    public UILabel _LabelTopStatus;
    public UILabel _LabelInvestStatus;
    public UILabel _LabelTaskStatus;
    public UILabel _LabelTapStatus;
    public UIWidget _WidgetTaskParent;
    public UILabel _LabelDebugTimer;

    /// <summary>
    /// Purchase flags loaded in SettingsLoadAll: the hyperbit doubler doubles box hyperbits and
    /// raises the daily cap, the coin doubler doubles the bonus modifier, and any of the auto
    /// miner, coin or hyperbit doublers auto-unlocks time travel for older saves.
    /// </summary>
    [NonSerializedAttribute]
    public int _IAPAutoMinerLevel = 0;

    [NonSerializedAttribute]
    public bool _IAPHbDoubler = false;

    [NonSerializedAttribute]
    public bool _IAPCoinDoubler = false;

    [NonSerializedAttribute]
    public bool _IAPCat = false;

    [NonSerializedAttribute]
    public bool _IAPPermOffline1 = false;

    [NonSerializedAttribute]
    public bool _IAPPermOffline2 = false;

    [NonSerializedAttribute]
    public bool _IAPPermOffline3 = false;

    /// <summary>
    /// Static switch loaded in SettingsLoadAll, defaulting to true when nothing is saved.
    /// </summary>
    public static bool _IAPAutoMinerEnabled = true;
    public UISprite _sprCharacter;
    public UISprite _sprCharVRGlasses;
    public UISprite _sprLevelBar;
    public UILabel _LabelLevel;
    public GameObject _goPhoneBadgeParent;
    public UILabel _LabelPhoneBadge;
    public ParticleSystem _particleCoinSpray;
    public ParticleSystem _particleHbSpray;
    public ParticleSystem _particleCoinTap;
    public ParticleSystem _particleCoinTap2;
    public ParticleSystem _particleCoinBuy;
    public ParticleSystem _particleHbBuy;
    public ParticleSystem _particleSnow;
    public GameObject _AllPopupParent;
    public GameObject _BottomAdBar;
    public GameObject _goTopBar;
    public GameObject _goTopBarPreview;
    /// <summary>
    /// Upper limit for _currentBTC, set in SettingsInit and enforced once a second in
    /// UpdateSpeedDisplay.
    /// </summary>
    [NonSerializedAttribute]
    public BigInteger _biBiggestNumberInGame;
    public BigInteger _biOneBrontoBit;
    public BigInteger _biTenBrontoBit;
    public string _bundleVersion;
    public string _bundleID = "com.quamefen.";
    public int _bundleCode = 1;
    public string _appVersionString = "0.0";
    public GameObject _PanelFPS;
    [NonSerializedAttribute]
    public bool _isFirstPlay;
    [NonSerializedAttribute]
    public bool _SpinDailyEnabled;
    /// <summary>
    /// Badge count from the previous BadgeSetStatus call; a higher new count plays the alert sound.
    /// </summary>
    private int _lastBadgeCount;

    /// <summary>
    /// Daily limit on hyperbits from boxes; SettingsLoadAll replaces it with the IAP cap when the
    /// hyperbit doubler is owned.
    /// </summary>
    [NonSerializedAttribute]
    public long _lHBCap = GameVars.HyperbitCapNormal;

    /// <summary>
    /// Hyperbits unboxed today; -1 means nothing was loaded, which makes DailyCapInit start a new
    /// day.
    /// </summary>
    [NonSerializedAttribute]
    public long _lHBCurrent = -1;

    /// <summary>
    /// Seconds until the daily cap resets, refreshed by each HyperbitCapCheck result; negative once
    /// the reset is due.
    /// </summary>
    [NonSerializedAttribute]
    public long _lHBTimeLeft;
    /// <summary>
    /// Seconds from the last daily reset to the following local midnight, compared with elapsed
    /// time to decide when the next reset is due.
    /// </summary>
    private long _lSecondsToMidnight = -1;
    private string _dbgOffline = String.Empty;
    /// <summary>
    /// Ordered stack of side icons; index 0 is the top slot at y 175.
    /// </summary>
    private List<IconSlotEntry> _iconSlots = new List<IconSlotEntry>();

    private Vector3 _lastMousePos;

    /// <summary>
    /// Seconds since the last input; past GameVars limits it closes the phone and starts sleep mode
    /// in HandleIdleTime.
    /// </summary>
    [NonSerializedAttribute]
    public float _timeIdleTimer;

    /// <summary>
    /// True while the sleep popup is up; UpdateSpeedDisplay does nothing during it, so no income,
    /// timers or saves run.
    /// </summary>
    [NonSerializedAttribute]
    public bool _isSleepMode = false;

    /// <summary>
    /// Seconds since the last input or idle remark; each time it passes GameVars.IdleCharComment
    /// the character comments and the timer restarts.
    /// </summary>
    [NonSerializedAttribute]
    public float _timeCharIdleTimer;

    /// <summary>
    /// Play-time counters in seconds, advanced each frame outside sleep mode; the era counters
    /// restart on era change, and the reinvest counter restarts in ResetGame.
    /// </summary>
    [NonSerializedAttribute]
    public double _StatTimeOnlinePlayed;

    [NonSerializedAttribute]
    public double _StatTimeOnlineThisEra;

    [NonSerializedAttribute]
    public double _StatTimeOnlineThisEraReinvest;

    [NonSerializedAttribute]
    public long _StatBoxesOpen;

    [NonSerializedAttribute]
    public long _StatMiningTapsAllTime;

    [NonSerializedAttribute]
    public long _StatMiningTapsThisSession;

    [NonSerializedAttribute]
    public int _StatLoseInvestment;

    [NonSerializedAttribute]
    public int _StatResets;

    [NonSerializedAttribute]
    public int _StatReinvests;

    [NonSerializedAttribute]
    public long _StatTasksCompleted;

    [NonSerializedAttribute]
    public long _StatUnboxedHbAllTime;

    /// <summary>
    /// Real time when the app was last paused, used on resume to measure how long it was away.
    /// </summary>
    private float _timePausedStart = 0;

    [NonSerializedAttribute]
    public int _DebugAwardOfflineCounter = 0;

    [NonSerializedAttribute]
    public float _DebugTimePassed = 0;

    [NonSerializedAttribute]
    public TimeSpan _DebugTimeOffline = TimeSpan.FromSeconds(0);

    [NonSerializedAttribute]
    public int _DebugDaysPassed = 1;
    /// <summary>
    /// Totals kept across BoxSpawnSimulation runs to log the average hyperbits per run.
    /// </summary>
    private int _hbSimulationTotal = 0;
    private int _simCount = 0;

    #region Box And Event Variables

    /// <summary>
    /// Created on the first Box_Click with weights summing to 100: 65 low blasts, 15 single, 3
    /// double and 1 triple hyperbit, 11 high blasts and 5 tap buffs.
    /// </summary>
    private URandom.ShuffleBagCollection<BoxShuffle> _boxShuffleBag;

    /// <summary>
    /// Time.time when the investment buff ends; restarting a gain buff with the same multiplier
    /// extends it in place.
    /// </summary>
    private float _timeBuffPassiveFinished;
    /// <summary>
    /// Multiplier for the investment buff; 0 marks the LosePassive buff.
    /// </summary>
    private int _iPassiveBuffMod = 2;

    /// <summary>
    /// End time of the tap buff; _biBuffTapValue is fixed when the buff starts and is paid per tap
    /// instead of the normal tap value.
    /// </summary>
    private float _timeBuffTapFinished;
    private BigInteger _biBuffTapValue = 0;

    /// <summary>
    /// Turbo miner end time and multiplier; an end time of 0 means inactive. They are set and saved
    /// here, and this class does not apply the multiplier to any income.
    /// </summary>
    public static float _timeBuffTurboMinerFinished = 0;
    public static int _iBuffTurboMinerMod = 0;

    /// <summary>
    /// Active investment buff; any value other than none blocks random events and sleep mode.
    /// </summary>
    [NonSerializedAttribute]
    public BuffPassiveType _currentPassiveBuff;

    /// <summary>
    /// Active tap buff; while it is not none, taps pay _biBuffTapValue and new boxes and events are
    /// held back.
    /// </summary>
    [NonSerializedAttribute]
    public BuffTapType _currentTapBuff;

    /// <summary>
    /// Boxes opened since the last day reset.
    /// </summary>
    [NonSerializedAttribute]
    public int _BoxClicks;
    private float _currentTapBuffModifier;
    /// <summary>
    /// Coins earned during the current tap buff, reported in BuffTapDone.
    /// </summary>
    private BigInteger _biTapBuffTotal;
    /// <summary>
    /// Whole-number tap earnings since the last one-second update, added to the displayed
    /// per-second speed and then cleared.
    /// </summary>
    private BigInteger _biTapTotalSinceLast = 0;
    /// <summary>
    /// True while a box is on screen; Box_Click clears it before anything else, so a second click
    /// on the same box does nothing.
    /// </summary>
    private bool _bBoxUp;
    /// <summary>
    /// Time.time at which the next box may appear.
    /// </summary>
    private float _timeTilNextBox;

    /// <summary>
    /// Time.time at which the next random event may appear; EventEnsureTime moves it later but
    /// never earlier.
    /// </summary>
    [NonSerializedAttribute]
    public float _timeTilNextEvent;
    private int _DebugBoxClicksForRandom = 0;
    private float _DebugTimeSinceLastRandom = 0;

    private int _hyperbitSpawned = 0;

    #endregion

    /// <summary>
    /// Time of the last tap; after 0.5 s without one the character goes idle and the tap-rate label
    /// hides.
    /// </summary>
    private float _timeLastTap = 0;

    /// <summary>
    /// Fractional tap earnings carried between taps so values below 1 still pay whole coins; at 0.4
    /// per tap the third tap reaches 1.2, pays 1 and carries 0.2.
    /// </summary>
    private float _perTapLeftover = 0;
    private float _perTapLeftoverFloor = 0;

    [NonSerializedAttribute]
    public int _hbFrom;

    [NonSerializedAttribute]
    public int _hbTo;

    [NonSerializedAttribute]
    public bool _DebugFastMode = false;
    /// <summary>
    /// _timeLastSpeedUpdate gates the once-a-second work; _timeLastPassiveUpdate gates passive
    /// payments at _speedFPSTime steps.
    /// </summary>
    private float _timeLastSpeedUpdate = 0;
    private float _timeLastPassiveUpdate = 0;
    private float _timePeriodicUpdate = 0;
    private float _timeMinuteUpdate = 0;
    /// <summary>
    /// Decimal accumulators for passive rates of 10000 or less per second: fractions add up across
    /// ticks and only whole coins move into _currentBTC.
    /// </summary>
    private decimal _newPassiveBTC = 0;
    private float _fTapTotalSinceLast = 0;
    private decimal _passiveLeftover = 0;
    private decimal _passiveLeftoverFloor = 0;
    /// <summary>
    /// Taps since the last one-second update; divided by the elapsed time to give
    /// _currentTapsPerSec.
    /// </summary>
    private float _realTapsSinceLast = 0;
    private float _currentTapsPerSec = 0;
    /// <summary>
    /// Passive income is paid in 20 steps per second; _speedFPSTime is the matching 0.05 s step
    /// length.
    /// </summary>
    private BigInteger _speedFPS = 20;
    private float _speedFPSTime = 1f / 20f;
    private BigInteger _biNewPassiveBTC = 0;
    /// <summary>
    /// Time up to which large passive income has been paid; the catch-up loop advances it one step
    /// per payment.
    /// </summary>
    private float _timeSinceLastCoinUpdate = 0;
    /// <summary>
    /// Staged balance changes from BitcoinChange; one entry is applied per passive tick, so a big
    /// gain or cost lands over ten ticks, roughly half a second.
    /// </summary>
    private List<BigInteger> _biAddValues = new List<BigInteger>();

    /// <summary>
    /// Bonus part of a fractional tap value on its own, set in Software_SetTapValue;
    /// _bfTapBonusOnly is the same for whole-number values.
    /// </summary>
    [NonSerializedAttribute]
    public float _fTapBonusOnly;

    [NonSerializedAttribute]
    public BigNum2.BigFloat _bfTapBonusOnly = BF.num(0);

    /// <summary>
    /// Modifier from the most recent GetBonusModifier call; ResetGame shows it as the total coin
    /// bonus percent.
    /// </summary>
    public double _lastBonusLogged;

    /// <summary>
    /// Device name and model filled by GetDeviceNameAndModel: the plain forms keep letters, digits,
    /// spaces and hyphens and are cut to 64 characters, the FileName forms keep only letters and
    /// digits and are cut to 32.
    /// </summary>
    public string _DeviceNameSafe = "unknown";
    public string _DeviceNameSafeFileName = "unknown";
    public string _DeviceModelSafe = "unknown";
    public string _DeviceModelSafeFileName = "unknown";
    public string _DeviceModeliOSSafe = "unknown";
    public string _DeviceModeliOSSafeFileName = "unknown";
    public static int iOSMajorVersion = 0;
    public static string iOSVersionString = String.Empty;

    /// <summary>
    /// Four storage configurations built in SettingsInit: file, prefs, another file and encrypted
    /// prefs; encryption is turned on for _es2SettingsEncryptPrefs alone.
    /// </summary>
    public ES2Settings _es2SettingsFile;
    public ES2Settings _es2SettingsPrefs;
    public ES2Settings _es2SettingsEncryptFile;
    public ES2Settings _es2SettingsEncryptPrefs;

    /// <summary>
    /// Seed kept across sessions; SettingsLoadAll draws one from 1000 to 99999 and saves it when
    /// none is stored.
    /// </summary>
    public int _MainSeed = 42;

    public bool _debugTimeMoney = false;

    /// <summary>
    /// Returns the cached instance or searches the scene for one; the setter ignores its value and
    /// clears the cache, so the next read searches again.
    /// </summary>
    public static PanelMain Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PanelMain>();

                if (_instance == null && Application.isPlaying)
                {
                    Debug.LogError("There is no PanelMain in this Scene. Subsequent method calls will fail.");
                }
            }

            return _instance;
        }
        set { _instance = null; }
    }

    /// <summary>
    /// Sets the instance and a 60 fps target, loads every setting through SettingsInit, starts both
    /// tween libraries, makes BigFloat keep 2 rounding digits in TRIM mode, then empties the status
    /// labels and hides the preview bar, badge, box, ad bar and FPS panel.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        Application.targetFrameRate = 60;

        SettingsInit();
        float screenInches = 0f;
        D.LogD("Screen Resolution: {0} x {1} Inches: {2:F2} DPI: {3}", Screen.width, Screen.height, QuameFen.ScreenInches(out screenInches), screenInches);
        LeanTween.init();
        HOTween.Init(true, true, true);
        HOTween.EnableOverwriteManager(true);

        BigNum2.BigFloat.RoundingDigits = 2;
        BigNum2.BigFloat.RoundingMode = BigNum2.BigFloat.RoundingModeType.TRIM;

        _LabelTopStatus.text = string.Empty;
        _LabelTopStatus.gameObject.SetActive(true);
        _LabelInvestStatus.text = string.Empty;
        _LabelInvestStatus.gameObject.SetActive(true);
        _LabelTapStatus.text = string.Empty;
        _LabelTapStatus.gameObject.SetActive(true);
        _LabelTaskStatus.text = string.Empty;
        _LabelTaskStatus.gameObject.SetActive(true);
        _goTopBarPreview.gameObject.SetActive(false);
        _goPhoneBadgeParent.SetActive(false);
        _LabelBTC.text = string.Empty;
        _LabelSpeed.text = string.Empty;
        _LabelSpeed.text = "0 / second";
        _BoxParent.gameObject.SetActive(false);
        _BottomAdBar.SetActive(false);

        _PanelFPS.gameObject.SetActive(false);
    }

    /// <summary>
    /// Multiplies start size, speed, rotation and transform scale by one factor; repeated calls
    /// compound, so scaling by 2 twice gives 4.
    /// </summary>
    public static void ScaleParticle(ParticleSystem particle, float scale)
    {
        particle.startSize *= scale;
        particle.startSpeed *= scale;
        particle.startRotation *= scale;

        particle.transform.localScale *= scale;
    }

    /// <summary>
    /// Coroutine: restores the daily cap, arms the box timer (2-14 s) and the event timer (45-90 s,
    /// from the -1 argument), waits two frames before resetting local notifications, then resumes
    /// buffs saved by the last session.
    /// </summary>
    private IEnumerator Start()
    {
        Bugsnag.AddToTab("user", "deviceName", _DeviceNameSafe);

        DailyCapInit();

        BoxResetTimer();
        EventResetTimer(-1);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        AppNotifications.Instance.ResetLocalNotifications();

        PersistChecks();
    }

    public void SpawnPopupTest()
    {
        PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "test", "break stuff");
    }

    /// <summary>
    /// On a first play shows the welcome popup and opens the character customizer when it is
    /// closed; otherwise syncs achievements, grants offline earnings in startup mode so the next
    /// task is checked, runs purchase and box startup checks and then the unlock checks.
    /// </summary>
    public void OnBitcoinWarningDone()
    {
        if (_isFirstPlay)
        {
            string line = "Welcome to Bitcoin Billionaire!\n\nStart by customizing your character.";

            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "WELCOME NEW PLAYER", line,
                "ExchangeCoin4", string.Empty, "OK!", string.Empty, delegate(int btnId, string btnStr)
                {
                    Avatar.Instance.StartCustomizer(true, false);
                });
        }
        else
        {
            AchievementSystem.Instance.SyncEverything();
            OfflineAward(true, false);
            MyIAP.Instance.OnStartupCheck();
            ShippingBox.OnBitcoinWarningDone();
            
            OnStartupCheckUnlocks();
        }
    }

    /// <summary>
    /// Unlocks the Android pet once the tutorial is done, checks time-travel unlock and migration,
    /// flags new store items, and starts the snow check by name so that OnSnowStop's string-based
    /// StopCoroutine can stop it.
    /// </summary>
    public void OnStartupCheckUnlocks()
    {
        if (TaskSystem.Instance.isTutorialComplete())
        {
            AppStorePets.Instance.UnlockPet(AppStorePets.PetIDs.Android);
        }

        TimeTravelCheckAutoUnlock();
        TimeTravelCheckMigratePreMultipleEras();
        AppStoreEvents.Instance.CheckNewItemsAlert();

        StartCoroutine("OnEventSnowCheckCR");
    }

    /// <summary>
    /// Acts only during a first play. If time travel is already unlocked, the first-play flag is
    /// cleared, the tutorial skipped and events held 120 s; otherwise the intro line shows with
    /// input blocked, and dismissing it clears the flag, unblocks input and starts the first task.
    /// </summary>
    public void OnAvatarCustomizeFinish()
    {
        if (_isFirstPlay)
        {
            if (MySettings.Load(SaveKeys.timeTravelUnlocked, false))
            {
                _isFirstPlay = false;
                MySettings.Save(SaveKeys.firstPlay, false);

                TaskSystem.Instance.SkipTutorial(true);
                TimeTravelShowUnlockInfo(false);
                EventEnsureTime(120);
                return;
            }

            SpeechBubble.Instance.BlockSpeechInput.SetActive(true);

            SpeechBubble.Show(GoogleFu.DB_MiscLines.Instance.GetRow("ID_1")._line, 0f, false, 
                delegate (int a, string b)
                {
                    _isFirstPlay = false;
                    MySettings.Save(SaveKeys.firstPlay, false);
                    SpeechBubble.Instance.BlockSpeechInput.SetActive(false);
                    TaskSystem.Instance.CheckNextTask();
                });
        }
    }

    /// <summary>
    /// Resumes what the last session left running: an investment buff with time left restarts
    /// silently with its saved multiplier, a random event that was up is shown again, and a turbo
    /// miner with time left restarts. Saved seconds count from now, so time spent closed does not
    /// use them up.
    /// </summary>
    private void PersistChecks()
    {
        BuffPassiveType savedBuffType = (BuffPassiveType)MySettings.Load(SaveKeys.passiveBuffType, 0);
        float savedSecondsLeft = MySettings.Load(SaveKeys.passiveBuffLeft, 0f);
        int savedMod = MySettings.Load(SaveKeys.passiveBuffMod, 0);

        if (savedBuffType != BuffPassiveType.none && savedSecondsLeft > 0)
        {
            D.Log("Resuming {0} for {1} Seconds - Mod: {2}", savedBuffType, savedSecondsLeft, savedMod);
            BuffStartPassive(savedSecondsLeft, savedMod, true);
        }

        if (MySettings.Load(SaveKeys.randomEventUp, false))
        {
            RandomEvent.Instance.Show();
        }

        savedSecondsLeft = MySettings.Load(SaveKeys.buffTurboMinerLeft, 0f);
        savedMod = MySettings.Load(SaveKeys.buffTurboMinerMod, 0);
        if (savedSecondsLeft > 0)
        {
            BuffTurboMinerStart(savedSecondsLeft, savedMod, true);
        }
    }

    private void OnFirstPurchase()
    {
    }

    /// <summary>
    /// Called before the era switches. Unless the change comes from a cloud load, pause times and
    /// balances are saved under the outgoing era. Pending speech, any offline reward claim, all
    /// LeanTween tweens and pooled coins are then cleared, so no in-flight coin's completion credit
    /// runs after the switch.
    /// </summary>
    public void OnEraPreChange(bool bCloudLoad)
    {
        // Amounts still rolling in belong to the era being left.
        foreach (BigInteger biAdd in _biAddValues)
            _currentBTC += biAdd;
        // The pending entries have just been added to the balance, so clearing them keeps them
        // from being paid twice.
        _biAddValues.Clear();

        if (!bCloudLoad)
        {
            SaveOfflinePauseTimers();
            SettingsBalanceSave();
        }
        
        SpeechBubble.Instance.ClearQueueAndClose();
        OfflineRewards.Instance.ForfeitClaim();
        LeanTween.cancelAll(false);

        PoolManager.Pools["Coins"].DespawnAll();
    }

    public void OnSlotSwitched(UpgradeEntry ue)
    {
    }

    /// <summary>
    /// Enables the daily spin, restarts the event timer in its 45-90 s range, and sends completion
    /// analytics only when the tutorial was played rather than skipped.
    /// </summary>
    public void OnTutorialComplete(bool bSkipped)
    {
        SpinDaily(true);
        EventResetTimer(-1);

        if (!bSkipped)
        {
            MyAnalytics.AttributionEvent(MyAttributionEvent.CompletedTutorial, null, string.Empty);
            MyAnalytics.DesignEvent(MyAttributionEvent.CompletedTutorial.ToString());
        }

        AppStoreEvents.Instance.CheckNewItemsAlert();
    }

    /// <summary>
    /// Reloads everything for the new era: the database first, since SettingsLoadAll fills its
    /// investment and upgrade entries, then all settings with era reset, then each app's era hook.
    /// Income and tap value are recomputed afterwards, the box closes, its timer restarts, events
    /// wait at least 10 s, the phone closes and offline earnings are checked.
    /// </summary>
    public void OnEraChanged()
    {
        GameDB.Instance.OnEraChange();

        SettingsLoadAll(true);

        AppInvestments.Instance.OnEraChange();
        AppUpgrades.Instance.OnEraChange();
        AppStorePets.Instance.OnEraChange();
        AppAchievements.Instance.OnEraChange();
        AppReinvest.Instance.OnEraChange();
        AppStoreEvents.Instance.OnEraChange();
        TaskSystem.Instance.OnEraChange();

        NewsTicker.Instance.OnEraChange("You have traveled through time! Interdimensional Wi-Fi activated!");

        SoundManager.Instance.OnEraChange(false);
        RandomEvent.Instance.OnEraChange();
        EmailRewards.Instance.OnEraChange();
        SpeechBubble.Instance.OnEraChange();

        UpdateCoinBonuses();

        //INITIAL SPAWN CHECKS / RESETS
        BoxClose();
        BoxResetTimer();
        EventEnsureTime(10f);
        
        if (SmartPhone.Instance.isPhoneOpen)
        {
            SmartPhone.Instance.ClosePhone();
        }

        OfflineAward(false, false);
    }

    /// <summary>
    /// In the Modern era the spin stays off when the task system disallows it, or for a player with
    /// no base income and no resets; other eras take the requested value. The result drives the
    /// phone badge and is saved.
    /// </summary>
    public void SpinDaily(bool enable)
    {
        if (EraManager.currentEra == GameEra.Modern)
        {
            if (_biPassiveBTCBase == 0 && _StatResets == 0 ||
                TaskSystem.Instance.AllowDailySpin() == false)
            {
                enable = false;
            }
        }

        _SpinDailyEnabled = enable;
        BadgeSetStatus();
        MySettings.Save(SaveKeys.dailySpin, enable);
    }

    /// <summary>
    /// Asks before leaving the game; button 3 is YES, after which the URL opens half a second later
    /// through OpenURLDelayedCR.
    /// </summary>
    public void OpenExternalLinkPrompt(string sURL)
    {
        PopupWindow.Instance.Show(PopupWindowStyle.Main, String.Empty, "This link will open in\nyour web browser.\n\nContinue?", 
            string.Empty, "NAH", string.Empty, "YES!", 
            delegate(int btnID, string btnStr)
            {
                if (btnID == 3)
                {
                    StartCoroutine(OpenURLDelayedCR(sURL));
                }
            }
        );
    }

    IEnumerator OpenURLDelayedCR(string sURL)
    {
        yield return new WaitForSeconds(0.5f);

        Application.OpenURL(sURL);
    }

    /// <summary>
    /// Does nothing until task 4 is complete. The count is one for an available daily spin, one for
    /// an achievement badge while the achievements app is closed, plus the phone's own badges. The
    /// alert plays when the badge goes from hidden to shown or the count rises, so 2 to 3 alerts
    /// but 3 to 2 does not.
    /// </summary>
    public void BadgeSetStatus()
    {
        if (TaskSystem._highestTaskCompleted < 4)
        {
            return;
        }

        int count = 0;
        bool shouldAlert = false;

        if (_SpinDailyEnabled)
        {
            count++;
        }

        // The casino badge follows the spin flag directly, independent of the total count.
        SmartPhone.Instance.goBadgeCasino.SetActive(_SpinDailyEnabled);

        if (AchievementSystem.isBadgeVisible && !AppAchievements.Instance.gameObject.activeInHierarchy)
        {
            count++;
        }

        SmartPhone.Instance.goBadgeAchievements.SetActive(AchievementSystem.isBadgeVisible);

        count += SmartPhone.Instance.GetBadgeCount();

        if (_goPhoneBadgeParent.activeSelf == false && count > 0)
        {
            shouldAlert = true;
        }

        _LabelPhoneBadge.text = count.ToString();

        if (count > 0)
        {
            _goPhoneBadgeParent.SetActive(true);

            if (count > _lastBadgeCount)
            {
                shouldAlert = true;
            }

            if (shouldAlert)
            {
                SoundManager.PlaySound(SoundName.alertBadge, 1, 1);
            }
        }
        else
        {
            _goPhoneBadgeParent.SetActive(false);
        }

        _lastBadgeCount = count;
    }

    /// <summary>
    /// Loads today's hyperbit count and the seconds-to-midnight figure saved at the last reset; if
    /// either is missing (-1) a new day starts, otherwise HyperbitCapCheck decides from elapsed
    /// time.
    /// </summary>
    public void DailyCapInit()
    {
        _lHBCurrent = MySettings.Load(SaveKeys.hbToday, -1L);
        _lSecondsToMidnight = MySettings.Load(SaveKeys.hbMidnight, -1L);
        SpinDaily(MySettings.Load(SaveKeys.dailySpin, true));

        if (_lHBCurrent < 0 || _lSecondsToMidnight < 0)
        {
            DailyCapResets();
        }
        else
        {
            HyperbitCapCheck();
        }
    }

    /// <summary>
    /// Measures time since the last daily reset with the cap-specific saved times and resets once
    /// it passes the saved seconds to midnight; a reset at 22:00 saves 7200, so a check 7300 s
    /// later starts a new day.
    /// </summary>
    private void HyperbitCapCheck()
    {
        _dbgOffline = string.Empty;
        GetTimePassedSeconds(true, delegate(long lTime)
        {
            _lHBTimeLeft = _lSecondsToMidnight - lTime;
            if (lTime > _lSecondsToMidnight)
            {
                DailyCapResets();
            }
        });
    }

    /// <summary>
    /// Starts a new day: logs the previous total when one was loaded, enables the spin, zeroes
    /// today's count and saves the reference points HyperbitCapCheck later measures from. It then
    /// zeroes the daily video, ad and banner counters and the prompt flags, and resets invites and
    /// the rating prompt.
    /// </summary>
    public void DailyCapResets()
    {
        if (_lHBCurrent >= 0)
        {
            MyFlurry.LogEvent(FlurryEvent.HbUnboxedDay, FlurryParams.Amount, _lHBCurrent.ToString());
        }

        SpinDaily(true);
        DebugResetDayCounters();

        _lHBCurrent = 0;
        MySettings.Save(SaveKeys.hbToday, 0L);

        // Time to the next local midnight, e.g. 7200 s when reset at 22:00.
        TimeSpan tsRemaining = DateTime.Today.AddDays(1).Subtract(DateTime.Now);
        _lSecondsToMidnight = (long)tsRemaining.TotalSeconds;
        MySettings.Save(SaveKeys.hbMidnight, _lSecondsToMidnight);

        // Uptime and local date serve as fallbacks when no server date is available later.
        long lTime = GetUpTimeSeconds();
        MySettings.Save(SaveKeys.hbStarted, lTime);
        MySettings.Save(SaveKeys.hbStartedDate, DateTime.Now.ToBinary());

        // The server date is saved from the callback, 0 when the server gives none; until the
        // callback runs, the previous day's server date stays saved.
        ServerSettings.Instance.GetServerTime(
                delegate (DateTime? _dtServer)
                {
                    if (_dtServer.HasValue)
                    {
                        MySettings.Save(SaveKeys.hbServerDate, _dtServer.Value.ToBinary());
                    }
                    else
                    {
                        MySettings.Save(SaveKeys.hbServerDate, 0L);
                    }
                });

        RandomEvent._PremiumVideoCount = 0;
        MySettings.Save(SaveKeys.premiumVideoCount, 0);

        EmailRewards._VideoViewCount = 0;
        MySettings.Save(SaveKeys.emailVideoCount, 0);

        EmailRewards._AdViewCount = 0;
        MySettings.Save(SaveKeys.emailAdCount, 0);

        EmailRewards._BannerViewCount = 0;
        MySettings.Save(SaveKeys.emailBannerCount, 0);

        EmailRewards._EmailPushPrompt = false;
        MySettings.Save(SaveKeys.emailPushPrompt, false);

        EmailRewards._EmailInvitePrompt = false;
        MySettings.Save(SaveKeys.emailInvitePrompt, false);

        AppFreeStuff.InviteReset();

        AppRater.ResetTodayPrompt();
    }

    /// <summary>
    /// Adds to today's and the all-time count, saves both, and shows "Today's Unboxed Hyperbits
    /// x/cap" with a fade; OnFinished_LabelMinedHb first stops any pulse left on the label by a tap
    /// buff.
    /// </summary>
    private void HyperbitCapAdd(long hbAdd)
    {
        _lHBCurrent += hbAdd;
        _StatUnboxedHbAllTime += hbAdd;

        MySettings.Save(SaveKeys.hbToday, _lHBCurrent);
        MySettings.Save(SaveKeys.statUnboxedHbAllTime, _StatUnboxedHbAllTime);

        OnFinished_LabelMinedHb();
        _LabelTopStatus.fontSize = 36;
        _LabelTopStatus.color = Color.green;
        _LabelTopStatus.text = string.Format("Today's Unboxed\nHyperbits: {0}/{1}", _lHBCurrent, _lHBCap);

        _LabelTopStatus.GetComponent<TweenAlpha>().enabled = true;
        _LabelTopStatus.GetComponent<TweenAlpha>().ResetToBeginning();
        _LabelTopStatus.GetComponent<TweenAlpha>().Play(true);

        if (_DebugFastMode)
        {
            if (_lHBCurrent >= _lHBCap)
            {
                PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "DEBUG", "Hit Hb Cap For Today\n\nCheck Stats for Time");
            }
        }
    }

    /// <summary>
    /// Chooses how SpawnCoin labels a coin and what it credits on arrival: normalTap pays a tap,
    /// showPassive only displays the per-second rate, spawnHyperbit adds hyperbits, spawnCoins pays
    /// base income times the count, spawnCoinValue adds biValue and loseCoins removes it.
    /// </summary>
    public enum SpawnMode
    {
        normalTap,
        showPassive,
        spawnHyperbit,
        spawnCoins,
        spawnCoins100x,
        loseCoins,
        spawnCoinValue,
    }

    /// <summary>
    /// Test coroutine: each right click shows a bubble with one more line, from one to five lines.
    /// </summary>
    IEnumerator crTestSpeechBubble()
    {
        while (!Input.GetMouseButtonDown(1)) yield return null;
        while (!Input.GetMouseButtonUp(1)) yield return null;
        SpeechBubble.Show("Line 1");

        while (!Input.GetMouseButtonDown(1)) yield return null;
        while (!Input.GetMouseButtonUp(1)) yield return null;
        SpeechBubble.Show("Line 1\nLine 2");

        while (!Input.GetMouseButtonDown(1)) yield return null;
        while (!Input.GetMouseButtonUp(1)) yield return null;
        SpeechBubble.Show("Line 1\nLine 2\nLine 3");

        while (!Input.GetMouseButtonDown(1)) yield return null;
        while (!Input.GetMouseButtonUp(1)) yield return null;
        SpeechBubble.Show("Line 1\nLine 2\nLine 3\nLine 4");

        while (!Input.GetMouseButtonDown(1)) yield return null;
        while (!Input.GetMouseButtonUp(1)) yield return null;
        SpeechBubble.Show("Line 1\nLine 2\nLine 3\nLine 4\nLine 5");
    }

    /// <summary>
    /// Advances both idle timers each frame; with DebugNoSpawns they are held at 1 s. Past the idle
    /// phone limit, the phone and customizer close unless the tutorial hand is showing, random
    /// events are disallowed or a purchase is in progress. Past the sleep limit with no investment
    /// buff, sleep mode starts. A touch on handhelds, or a mouse button or scroll elsewhere, resets
    /// both timers.
    /// </summary>
    private void HandleIdleTime()
    {
        _timeIdleTimer += Time.deltaTime;
        _timeCharIdleTimer += Time.deltaTime;

        if (GameVars.Instance.DebugNoSpawns)
        {
            _timeIdleTimer = 1f;
            _timeCharIdleTimer = 1f;
            return;
        }

        if (_timeCharIdleTimer > GameVars.IdleCharComment)
        {
            SpeechBubble.Instance.CharIdleComment();
            _timeCharIdleTimer = 0;
        }

        if (_timeIdleTimer > GameVars.IdlePhoneTimeMax && !TaskSystem.Instance._sprHandPoint.gameObject.activeInHierarchy && TaskSystem.Instance.AllowRandomEvents() && !MyIAP._isProcessing)
        {
            if (_ControllerSmartPhone.isPhoneOpen)
            {
                _ControllerSmartPhone.ClosePhone();
                PopupWindow.Instance.CloseAll();
            }

            if (Avatar.Instance.isCustomizerOpen)
            {
                Avatar.Instance.CloseCustomizer();
                PopupWindow.Instance.CloseAll();
            }
        }

        if (!_isSleepMode && _timeIdleTimer > GameVars.IdleSleepModeMax 
            && _currentPassiveBuff == BuffPassiveType.none
            && TaskSystem.Instance.AllowRandomEvents() && !TaskSystem.Instance._sprHandPoint.gameObject.activeInHierarchy)
        {
            // Returns before the input check, so the frame that enters sleep mode does not reset
            // the timers.
            OnSleepModeActivated();
            return;
        }

        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            if (Input.touches.Length > 0)
            {
                IdleTimeReset();
            }

            return;
        }

        if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetAxis("Mouse ScrollWheel") != 0f)
        {
            IdleTimeReset();
        }
    }

    /// <summary>
    /// Cloud-saves, hides the box and closes every popup, then waits for OK on the sleep popup; on
    /// OK the box returns and the sleep flag clears.
    /// </summary>
    void OnSleepModeActivated()
    {
        AppCloudSave.Instance.CloudSaveAttempt(false, true);
        _isSleepMode = true;
        ShippingBox.SetVisible(false);
        PopupWindow.Instance.CloseAll();

        PopupWindow.Instance.Show(PopupWindowStyle.Phone, "SLEEP MODE", "Tap OK To Wake Up", String.Empty, String.Empty, "OK!", String.Empty, delegate(int a, string b)
            {
                ShippingBox.SetVisible(true);
                _isSleepMode = false;
                // Passive income restarts from now, so the sleep is not credited.
                _timeLastPassiveUpdate = Time.time;
                // Restarting the large-income stepping clock too keeps the catch-up loop from
                // paying for the sleep.
                _timeSinceLastCoinUpdate = Time.time;
            });
    }

    public void IdleTimeReset()
    {
        _timeCharIdleTimer = 0;
        _timeIdleTimer = 0;
    }

    /// <summary>
    /// Per frame: idle handling, then UpdateSpeedDisplay, which holds the income and timer logic.
    /// Escape acts as the device back button, and in the editor F2 to F8 run debug actions.
    /// </summary>
    private void Update()
    {
        HandleIdleTime();
        UpdateSpeedDisplay();

        if (GameVars.Instance.DebugRoomEditor)
        {
            HandleRoomEditorInput();
        }

        if (_DebugFastMode)
        {
            _DebugTimePassed += Time.deltaTime;
            TimeSpan ts = TimeSpan.FromSeconds(_DebugTimePassed);
            _LabelDebugTimer.text = string.Format("{0:D1}h {1:D1}m {2:D1}s", ts.Hours, ts.Minutes, ts.Seconds);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnDeviceBackButtonPressed();
        }


        if (Application.isEditor)
        {
            if (Input.GetKeyUp(KeyCode.F2))
            {
                DebugSpawnRandom();
            }

            // Starts a new day and ends both buffs at once.
            if (Input.GetKeyUp(KeyCode.F3))
            {
                DailyCapResets();
                BuffTapDone();
                BuffPassiveDone();
            }

            if (Input.GetKeyUp(KeyCode.F4))
            {
                _timeTilNextBox = Time.time;
            }

            if (Input.GetKeyUp(KeyCode.F5))
            {
                GameVars.BannerAdSeconds = 3;
                EmailRewards.Instance.SpawnEmail();
            }

            if (Input.GetKeyUp(KeyCode.F6))
            {
                AppRater.StartRatingCheck(false);
            }

            if (Input.GetKeyUp(KeyCode.F8))
            {
                BuffStartTap(10, 30);
            }
        }
    }

    /// <summary>
    /// Logs the name of every collider under the pointer each frame while the room editor flag is
    /// on.
    /// </summary>
    private void HandleRoomEditorInput()
    {
        Ray ray = UICamera.currentCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        foreach (var hit in hits)
        {
            D.Log("RaycastHit: {0}", hit.collider.gameObject.name);
        }
    }

    /// <summary>
    /// The ad SDK gets the back press first. It is then ignored while items are disallowed or an
    /// event or popup is up; with the phone open the phone handles it, otherwise a quit prompt
    /// appears, and button 3 quits.
    /// </summary>
    public void OnDeviceBackButtonPressed()
    {
        if (Heyzap.HeyzapAds.OnBackPressed())
        {
            return;
        }

        if (!TaskSystem.Instance.AllowItems())
        {
            return;
        }

        if (RandomEvent.Instance.isVisible)
        {
            return;
        }

        if (PopupWindow.Instance.isVisible)
        {
            return;
        }

        if (SmartPhone.Instance.isPhoneOpen)
        {
            SmartPhone.Instance.OnDeviceBackButtonPressed();
            return;
        }

        PopupWindow.Instance.Show(PopupWindowStyle.Main, String.Empty, "Close the game?", string.Empty,
            "NAH", string.Empty, "YES!",
            delegate (int btnId, string str)
            {
                if (btnId == 3)
                {
                    Application.Quit();
                }
            });
    }

    public void DebugSpawnRandom()
    {
        if (!RandomEvent.Instance.isVisible)
        {
            RandomEvent.Instance.Show();
        }
    }

    /// <summary>
    /// Seconds since device boot. Android reads SystemClock.elapsedRealtime, which keeps counting
    /// in deep sleep; elsewhere Environment.TickCount is cast to uint, so its millisecond count
    /// reads up to about 49.7 days instead of going negative after about 24.9.
    /// </summary>
    public long GetUpTimeSeconds()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                AndroidJavaClass systemClock = new AndroidJavaClass("android.os.SystemClock");
                try
                {
                    return systemClock.CallStatic<long>("elapsedRealtime") / 1000; // 1000 ms in a second
                }
                finally
                {
                    // The Java class handle is released after the call, also when the call throws.
                    if (systemClock != null) systemClock.Dispose();
                }
            case RuntimePlatform.IPhonePlayer:
            default:
                if (!Application.isEditor)
                {
                    Debug.LogWarning("GetUpTimeSeconds() - Defaulting to Environment.TickCount, may not count time accurate for sleep, etc.");
                }
                return ((uint) Environment.TickCount)/1000;
        }
    }

    /// <summary>
    /// Reports seconds since the last saved reference point through aDone, trying three clocks in
    /// turn: server time minus the saved server date when both exist; else uptime minus the saved
    /// uptime, or 0 when none was saved; and when that difference is negative, local time minus the
    /// saved local date, or 0 when none. bHBCapTimes selects the daily-cap keys instead of the
    /// pause keys.
    /// </summary>
    public void GetTimePassedSeconds(bool bHBCapTimes, Action<long> aDone)
    {
        long lSavedDate;

        _dbgOffline = string.Empty;
        ServerSettings.Instance.GetServerTime(
            delegate (DateTime? _dtServer)
            {
                if (bHBCapTimes)
                {
                    lSavedDate = MySettings.Load(SaveKeys.hbServerDate, 0L);
                }
                else
                {
                    lSavedDate = MySettings.Load(SaveKeys.lastServerDate, 0L);
                }

                // A saved server date of 0 means the server gave no time when it was saved, so the
                // device clocks are used instead.
                if (lSavedDate != 0L && _dtServer.HasValue)
                {
                    DateTime dtServer = _dtServer.Value;
                    DateTime dtSaved = DateTime.FromBinary(lSavedDate);
                    TimeSpan ts = dtServer.Subtract(dtSaved);

                    aDone((long)ts.TotalSeconds);
                    return;
                }

                long lastPause;
                if (bHBCapTimes)
                {
                    lastPause = MySettings.Load(SaveKeys.hbStarted, 0L);
                }
                else
                {
                    lastPause = MySettings.Load(SaveKeys.lastPause, 0L);
                }
                if (lastPause == 0)
                {
                    //first time play
                    aDone(0);
                    return;
                }

                long lnow = GetUpTimeSeconds();
                // Uptime restarts with the device, making this negative after a reboot, e.g. saved
                // 5000 and now 300 gives -4700, which falls through to the local date.
                long lpassed = lnow - lastPause;
                if (lpassed >= 0)
                {
                    aDone(lpassed);
                    return;
                }

                if (bHBCapTimes)
                {
                    lSavedDate = MySettings.Load(SaveKeys.hbStartedDate, 0L);
                }
                else
                {
                    lSavedDate = MySettings.Load(SaveKeys.lastPauseDate, 0L);
                }
                if (lSavedDate == 0L)
                {
                    aDone(0);
                    return;
                }

                DateTime dtSavedLocal = DateTime.FromBinary(lSavedDate);
                TimeSpan tsLocal = DateTime.Now.Subtract(dtSavedLocal);

                aDone((long)tsLocal.TotalSeconds);
            });
    }

    /// <summary>
    /// Restarts the event timer after a long pause, unless an event is already on screen.
    /// </summary>
    public void NewSessionFromPause(float timePaused)
    {
        if (!RandomEvent.Instance.isVisible)
        {
            EventResetTimer(timePaused);
        }
    }

    /// <summary>
    /// Saves the three reference points GetTimePassedSeconds reads for offline time: uptime, local
    /// date and server date (0 when unavailable), all taken when the server reply arrives. It also
    /// runs every 10 s from UpdateSpeedDisplay, so the saved points are at most about 10 s old.
    /// </summary>
    public void SaveOfflinePauseTimers()
    {
        ServerSettings.Instance.GetServerTime(
            delegate (DateTime? _dtServer)
            {

                long lastPause = GetUpTimeSeconds();
                MySettings.Save(SaveKeys.lastPause, lastPause);
                MySettings.Save(SaveKeys.lastPauseDate, DateTime.Now.ToBinary());

                if (_dtServer.HasValue)
                {
                    MySettings.Save(SaveKeys.lastServerDate, _dtServer.Value.ToBinary());
                }
                else
                {
                    MySettings.Save(SaveKeys.lastServerDate, 0L);
                }
            });

        AppNotifications.Instance.ResetLocalNotifications();
    }

    /// <summary>
    /// Ignored in the first 2 seconds of play. On pause it records real time, delays events and
    /// saves the offline reference points. On resume it delays events, restarts the event timer
    /// after pauses over a minute and grants offline earnings measured from those saved points.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (Time.time < 2f)
        {
            return;
        }

        if (pause)
        {
            _timePausedStart = Time.realtimeSinceStartup;
            EventEnsureTime(2f);
            
            SaveOfflinePauseTimers();
            AppNotifications.Instance.ResetLocalNotifications();
        }
        else
        {
            float timePaused = Time.realtimeSinceStartup - _timePausedStart;

            EventEnsureTime(5f);

            if (timePaused > 60f)
            {
                NewSessionFromPause(timePaused);
            }

            OfflineAward(false, false);
        }
    }

    /// <summary>
    /// Quitting is handled as a pause, so the offline reference points are saved.
    /// </summary>
    private void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }

    /// <summary>
    /// Per-second offline income: each owned investment with an offline level adds qty times value
    /// times offlineLevel times levelPercent/100, e.g. 10 owned at value 5 with level 2 and 10
    /// percent gives 50 × 0.2 = 10. With GetBonusModifier(true) above 1, the bonus part is added
    /// and returned in bfOfflineBonus, and bfInvestBonus gets the bonus part of all owned online
    /// income.
    /// </summary>
    public BigNum2.BigFloat OfflinePerSecondMax(out BigNum2.BigFloat bfOfflineBonus, out BigNum2.BigFloat bfInvestBonus)
    {
        bfOfflineBonus = BF.num(0);
        bfInvestBonus = BF.num(0);

        BigNum2.BigFloat bfOffline = BF.num(0);
        BigNum2.BigFloat bfLevel;
        BigNum2.BigFloat bfTotal = BF.num(0);
        BigNum2.BigFloat bfTotalBase = BF.num(0);
       

        foreach (InvestmentEntry ie in _ControllerGameDB._dbInvestments)
        {
            if (ie.qty < 1) continue;

            bfLevel = BF.FromBigInt(ie.qty * ie.value);
            bfTotalBase += bfLevel;
            // Owned investments without offline upgrades count toward the online base but earn
            // nothing offline.
            if (ie.offlineLevel < 1) continue;

            bfOffline = BF.num(ie.offlineLevel * (ie.levelPercent/100f));
            bfTotal += (bfLevel * bfOffline);
        }

        double dBonus = GetBonusModifier(true);
        if (dBonus > 1)
        {
            bfOfflineBonus = bfTotal * BF.num(dBonus - 1);
            bfTotal += bfOfflineBonus;

            bfInvestBonus = bfTotalBase * BF.num(dBonus - 1);
        }

        return bfTotal;
    }

    /// <summary>
    /// Longest offline accrual window among owned, upgraded investments, levelMins times
    /// offlineLevel minutes in seconds; levelMins 30 at level 4 gives 7200.
    /// </summary>
    public long OfflineMaxTimer()
    {
        double seconds;
        double maxSeconds = 0;
        foreach (InvestmentEntry ie in _ControllerGameDB._dbInvestments)
        {
            if (ie.qty < 1) continue;
            if (ie.offlineLevel < 1) continue;

            seconds = ie.levelMins * ie.offlineLevel * 60;

            if (seconds >= maxSeconds)
            {
                maxSeconds = seconds;
            }
        }

        return (long)maxSeconds;
    }

    /// <summary>
    /// Offline earnings: each owned, upgraded investment earns its offline rate for the time away
    /// capped by its own window, and the sum is scaled by the offline bonus. At 10 per second with
    /// a 7200 s window, 10000 s away pays 72000 before bonus; bDebug credits every investment its
    /// full window.
    /// </summary>
    private BigInteger OfflineCalculateTotal(long pausedSecs, bool bDebug)
    {
        BigInteger biTotal = 0;

        BigNum2.BigFloat bfMod;
        BigNum2.BigFloat bfTotal;
        foreach (InvestmentEntry ie in _ControllerGameDB._dbInvestments)
        {
            if (ie.qty < 1 || ie.offlineLevel < 1) continue;

            bfTotal = BF.FromBigInt(ie.qty * ie.value);
            bfMod = BF.num(ie.offlineLevel * (ie.levelPercent/100f));

            double pausedMax = ie.levelMins * ie.offlineLevel * 60;
            double paused = pausedSecs;
            // The cap is per investment, so one with a longer window keeps earning after others
            // have stopped.
            if (paused > pausedMax || bDebug)
            {
                paused = pausedMax;
            }

            bfTotal *= BF.num(paused);
            bfTotal *= bfMod;

            biTotal += BF.ToBigInt(bfTotal);
        }

        double dBonus = GetBonusModifier(true);
        if (dBonus > 1)
        {
            BigNum2.BigFloat bfBase = BF.FromBigInt(biTotal);
            // Multiplying by the whole modifier matches OfflinePerSecondMax adding only the bonus
            // part: 1.5 turns 72000 into 108000.
            biTotal = BF.ToBigInt(bfBase * BF.num(dBonus));
        }

        return biTotal;
    }

    /// <summary>
    /// Waits 4 seconds before finishing a URL reward claim.
    /// </summary>
    public IEnumerator CR_ClaimReward(MenuItemStoreFreeStuff mi)
    {
        yield return new WaitForSeconds(4.0f);
        AppFreeStuff.Instance.ClaimURLRewardFinish(mi);
    }

    /// <summary>
    /// Measures time away, saves fresh reference points, and pays offline earnings rounded by
    /// RoundTo3DigitValue. Absences of at least OfflineMinimumSecondsShow with a positive total go
    /// to the OfflineRewards claim, closing the phone first; shorter ones are added to the balance
    /// directly. With bStartup the next task check runs on every path. bDebug uses 60 s and full
    /// windows and shows debug totals.
    /// </summary>
    public void OfflineAward(bool bStartup, bool bDebug)
    {
        if (bDebug)
        {
            GameVars.Instance.DebugStats = true;
        }

        _dbgOffline = string.Empty;
        GetTimePassedSeconds(false, delegate(long pausedSecs)
        {
            if (bDebug)
            {
                pausedSecs = 60;
            }

            // New reference points are saved before paying, so a later call measures only from
            // this moment and the same span is not paid twice.
            SaveOfflinePauseTimers();

            if (pausedSecs < 1)
            {
                if (bStartup)
                {
                    TaskSystem.Instance.CheckNextTask();
                }
                return;
            }

            BigInteger biTotal = OfflineCalculateTotal(pausedSecs, bDebug);
            biTotal = QuameFen.RoundTo3DigitValue(biTotal);

            if (pausedSecs >= GameVars.OfflineMinimumSecondsShow && biTotal > 0)
            {
                NewsTicker.Instance.WelcomeBack();

                if (_ControllerSmartPhone.isPhoneOpen && !bDebug)
                {
                    _ControllerSmartPhone.ClosePhone();
                }

                if (bStartup)
                {
                    TaskSystem.Instance.CheckNextTask();
                }

                OfflineRewards.Instance.SpawnOffline(biTotal);

                if (bDebug)
                {
                    DebugOfflineShowTotals();
                }
            }
            else
            {
                if (biTotal > 0)
                {
                    _currentBTC += biTotal;
                }

                if (bStartup)
                {
                    TaskSystem.Instance.CheckNextTask();
                }
            }
        });
    }

    /// <summary>
    /// Debug totals: counts offline awards today and adds the longest offline window each time.
    /// </summary>
    private void DebugOfflineShowTotals()
    {
        _DebugAwardOfflineCounter++;
        _DebugTimeOffline = _DebugTimeOffline.Add(TimeSpan.FromSeconds(OfflineMaxTimer()));

        string msg = String.Format("Times Offline Today: {0}\n\nOffline Time Today:\n", _DebugAwardOfflineCounter);
        msg += string.Format("{0:D1}d {1:D1}h {2:D1}m {3:D1}s", _DebugTimeOffline.Days, _DebugTimeOffline.Hours, _DebugTimeOffline.Minutes,
            _DebugTimeOffline.Seconds);

        PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "Debug Offline", msg);
    }

    /// <summary>
    /// Shows the investment buff state: Normal with no buff, the multiplier and time left for a
    /// gain buff, or the no-income notice and time left when the multiplier is 0.
    /// </summary>
    public void Click_Scoreboard()
    {
        string msg = string.Empty;
        if (_currentPassiveBuff == BuffPassiveType.none)
        {
            msg = "Normal";
        }
        else
        {
            TimeSpan tspanLeft = TimeSpan.FromSeconds(_timeBuffPassiveFinished - Time.time);
            if (_iPassiveBuffMod > 0)
            {
                msg = string.Format("{0}x Bonus\n\nTime Remaining: {1}", _iPassiveBuffMod, QuameFen.TimeSpanString(tspanLeft));
            }
            else
            {
                msg = string.Format("No Investment Income\n\nTime Remaining: {1}", _iPassiveBuffMod, QuameFen.TimeSpanString(tspanLeft));
            }
        }

        PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "INVESTMENT STATUS", msg);
    }

    public void Click_MoneyLegend()
    {
        PopupWindow.Instance.Show(PopupWindowStyle.MoneyLegend, "BITCOIN LEGEND", String.Empty, string.Empty,
            "STANDARD", string.Empty, "OK!", null);
    }

    /// <summary>
    /// Replaces %name% with the character name. A line that then starts with %% comes back with its
    /// leading percent signs removed and no gender changes. For a female character, whole words are
    /// swapped in lower and capitalised forms, so "his guy" becomes "her girl", and the word
    /// boundaries keep "he" inside "the" unchanged.
    /// </summary>
    public string ProcessGameText(string line)
    {
        line = line.Replace("%name%", Avatar.Instance.CharName);

        if (line.StartsWith("%%"))
        {
            return line.TrimStart('%');
        }

        if (Avatar.Instance.Gender == AvatarGender.female)
        {
            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bman\b", "woman");
            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bhe\b", "she");
            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bhis\b", "her");
            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bguy\b", "girl");
            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bhim\b", "her");

            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bMan\b", "Woman");
            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bHe\b", "She");
            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bHis\b", "Her");
            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bGuy\b", "Girl");
            line = System.Text.RegularExpressions.Regex.Replace(line, @"\bHim\b", "Her");
        }

        return line;
    }

    /// <summary>
    /// Inserts the new icon at the top, or just below an offline icon held in slot 0, then moves
    /// the others to their new heights. The new icon gets its yPos but is skipped by the layout, so
    /// the caller places it.
    /// </summary>
    public IconSlotEntry IconSlotFindOpen(IconSlotType type, GameObject go)
    {
        IconSlotEntry ise = new IconSlotEntry();
        ise.go = go;
        ise.type = type;

        int iStart = 0;
        if (_iconSlots.Count > 0 && _iconSlots[0].type == IconSlotType.offline)
        {
            iStart = 1;
        }
        _iconSlots.Insert(iStart, ise);

        IconSlotSetPositions(ise);

        return ise;
    }

    /// <summary>
    /// Removes the icon and slides the rest up to close the gap.
    /// </summary>
    public void IconSlotDone(IconSlotEntry ise)
    {
        _iconSlots.Remove(ise);
        IconSlotSetPositions(null);
    }

    /// <summary>
    /// Slot i sits at y = 175 - 150·i (175, 25, -125, ...). Each icon not already at its height,
    /// other than iseSkip, has its tweens stopped and then moves to x -175 at that height with full
    /// scale over half a second.
    /// </summary>
    public void IconSlotSetPositions(IconSlotEntry iseSkip)
    {
        for (int i = 0; i < _iconSlots.Count; i++)
        {
            IconSlotEntry ise = _iconSlots[i];
            ise.yPos = 175 - (i * 150);

            if (ise == iseSkip) continue;

            Vector3 pos = ise.go.transform.localPosition;
            if (pos.y != ise.yPos)
            {
                HOTween.Kill(ise.go.transform);
                HOTween.To(ise.go.transform, 0.5f, new TweenParms()
                    .Prop("localPosition", new Vector3(-175, ise.yPos, pos.z))
                    .Prop("localScale", new Vector3(1f, 1f, 1f))
                    .Ease(EaseType.EaseOutSine));
            }
        }
    }

    public void Click_Stats()
    {
        SmartPhone.Instance.OpenExternalApp(BBAppSelection.MoreStats);
    }

    public void Click_Supercharge()
    {
        SmartPhone.Instance.OpenExternalApp(BBAppSelection.StoreSupercharge);
    }

    /// <summary>
    /// Debug: shortens the banner timer and forces one video provider before spawning an email.
    /// </summary>
    public void Debug_TestEmail()
    {
        GameVars.BannerAdSeconds = 5;
        EmailRewards._VideoProviders = MyVideoProviders.AdColony;
        EmailRewards.Instance.SpawnEmail();
    }

    public void Click_AddHyperbits()
    {
        SmartPhone.Instance.OpenExternalApp(BBAppSelection.StoreHyperbits);
    }

    /// <summary>
    /// Debug: plays a video through mediation, holds events 50 s, and reports success or failure in
    /// a popup.
    /// </summary>
    private void DebugTestVideo()
    {
        MyVideoProviders currentProvider = MyVideoProviders.AppLovin;
        D.LogD("Showing Ad: " + currentProvider);
        VideoMediation.ShowVideo(MyAdLocation.emailReward, currentProvider, delegate(int result)
        {
            PanelMain.Instance.EventEnsureTime(50f);

            if (result == (int)VideoMediation.VideoResult.success)
            {
                PopupWindow.Instance.Show(PopupWindowStyle.Main, "DEBUG", "Video Reward Completed!", string.Empty, string.Empty, "OK!", string.Empty, delegate (int btnID2, string result2)
                {

                });
            }
            else if (result == (int)VideoMediation.VideoResult.failed)
            {
                PopupWindow.Instance.Show(PopupWindowStyle.Phone, "DEBUG", "Video Reward Failed!", string.Empty, string.Empty, "OK", string.Empty, delegate (int btnID3, string result3)
                {

                });
            }
        });
    }

    public void Click_Bedroom()
    {
        Debug.Log("Click Bedroom");
    }

    #region Item Click Logic

    /// <summary>
    /// Debug estimate for 140 boxes: each adds a 2-18 s wait plus 2 s to open, tap buffs 21 s more.
    /// It logs counts per outcome, hyperbits this run, total minutes and the running average. Draws
    /// come from _boxShuffleBag, which Box_Click creates.
    /// </summary>
    private void BoxSpawnSimulation()
    {
        float nextBoxSimTime = 0;
        int hbSum = 0;
        _simCount++;

        Dictionary<BoxShuffle, int> boxCounter = new Dictionary<BoxShuffle, int>();

        for (int i = 0; i < 140; i++)
        {
            // Box time
            nextBoxSimTime += UnityEngine.Random.Range(2f, 18f);

            nextBoxSimTime += 2f;
            BoxShuffle shuffle = _boxShuffleBag.Next();
            if (shuffle == BoxShuffle.TapBuff)
            {
                nextBoxSimTime += 21f;
            }

            if (shuffle == BoxShuffle.Hyper1)
            {
                hbSum += 1;
            }

            if (shuffle == BoxShuffle.Hyper2)
            {
                hbSum += 2;
            }

            if (shuffle == BoxShuffle.Hyper3)
            {
                hbSum += 3;
            }

            if (boxCounter.ContainsKey(shuffle))
            {
                boxCounter[shuffle] = boxCounter[shuffle] + 1;
            }
            else
            {
                boxCounter[shuffle] = 1;
            }
        }

        foreach (KeyValuePair<BoxShuffle, int> pair in boxCounter)
        {
            Debug.Log(String.Format("{0} = {1}", pair.Key, pair.Value));
        }


        _hbSimulationTotal += hbSum;
        float avg = (float) _hbSimulationTotal / (float) _simCount;
        Debug.Log(string.Format("Time Mins: {0} Hbs: {1}  Avg: {2:0.0}", nextBoxSimTime / 60f, hbSum, avg));
    }

    /// <summary>
    /// Opens the box on screen. The box timer restarts even when no box is up. Hyperbit outcomes
    /// become a low coin blast once today's cap is reached; otherwise they grant 1 to 3 hyperbits,
    /// doubled by the IAP and clipped to what is left under the cap. With cap 30, 29 used and
    /// Hyper2 plus doubler, 4 is clipped to 1.
    /// </summary>
    public void Box_Click(GameObject goSpawnPoint)
    {
        BoxResetTimer();

        if (!_bBoxUp)
            return;

        _bBoxUp = false;

        // Weights are counts in the bag, 100 in total, so over each 100 draws a single hyperbit
        // comes up about 15 times.
        if (_boxShuffleBag == null)
        {
            _boxShuffleBag = new URandom.ShuffleBagCollection<BoxShuffle>();
            _boxShuffleBag.Add(BoxShuffle.TapBuff, 5);
            _boxShuffleBag.Add(BoxShuffle.CoinBlastHigh, 11);
            _boxShuffleBag.Add(BoxShuffle.Hyper1, 15);
            _boxShuffleBag.Add(BoxShuffle.Hyper2, 3);
            _boxShuffleBag.Add(BoxShuffle.Hyper3, 1);
            _boxShuffleBag.Add(BoxShuffle.CoinBlastLow, 65);
        }

        _BoxClicks++;
        _StatBoxesOpen++;
        MySettings.Save(SaveKeys.statBoxOpens, _StatBoxesOpen);

        AchievementSystem.Instance.OnBoxOpen();
        TaskSystem.Instance.CheckTaskComplete();

        BoxShuffle shuffle = _boxShuffleBag.Next();

        // Hyperbit remaining check
        switch (shuffle)
        {
            case BoxShuffle.Hyper1:
            case BoxShuffle.Hyper2:
            case BoxShuffle.Hyper3:
                if (_lHBCurrent >= _lHBCap)
                {
                    D.Log("HB Limit Reached: award coins instead");
                    shuffle = BoxShuffle.CoinBlastLow;
                }
                break;
        }

        // Read after the downgrade above, so it is at least 1 for any hyperbit outcome reaching
        // the award.
        long lRemaining = _lHBCap - _lHBCurrent;

        long hb = 0;
        switch (shuffle)
        {
            case BoxShuffle.Hyper1:
                hb = 1;
                break;
            case BoxShuffle.Hyper2:
                hb = 2;
                break;
            case BoxShuffle.Hyper3:
                hb = 3;
                break;
        }

        switch (shuffle)
        {
            // HYPERBITS
            case BoxShuffle.Hyper1:
            case BoxShuffle.Hyper2:
            case BoxShuffle.Hyper3:

                // The character reacts to 2 or 3 hyperbit boxes, judged before doubling.
                if (hb > 1)
                {
                    SpeechBubble.Instance.CharEventResponse(true);
                }

                if (_IAPHbDoubler)
                {
                    hb = hb * 2;
                }

                hb = Math.Min(hb, lRemaining);
                HyperbitCapAdd(hb);
                SpawnCoin(CoinSourceType.BoxOpen, SpawnMode.spawnHyperbit, hb, goSpawnPoint);
                break;

            // TAP BUFF
            case BoxShuffle.TapBuff:
                
                float tapSeconds = GameVars.BoxTapSeconds;
                float tapX = GameVars.BoxTapX;

                string title = String.Format("{0} X TAP!", tapX);
                string line = String.Format("You will receive {0} TIMES your current Per Tap value for the next {1} seconds!", tapX, tapSeconds);
                SoundManager.PlaySound(SoundName.fanfare2, 1f, 1f);
                // In fast debug mode the buff starts at once; otherwise events wait at least 10 s
                // while the popup is up, and the buff starts only if START (button 3) is chosen.
                if (_DebugFastMode)
                {
                    BuffStartTap(tapSeconds, tapX);
                }
                else
                {
                    Instance.EventEnsureTime(10);
                }

                PopupWindow.Instance.Show(PopupWindowStyle.Phone, title, line, "IconEvent-TapSpeedUp", "SKIP", string.Empty, "START!", 
                    delegate (int btnID, string result)
                    {
                        if (btnID == 3)
                        {
                            BuffStartTap(tapSeconds, tapX);
                        }
                    });

                break;

            // COIN BLAST X LOW
            case BoxShuffle.CoinBlastLow:
                
                SpawnCoin(CoinSourceType.BoxOpen, SpawnMode.spawnCoins, GameVars.BoxBlastXLow, goSpawnPoint);
                break;

            // COIN BLAST X HIGH
            case BoxShuffle.CoinBlastHigh:

                SpeechBubble.Instance.CharEventResponse(true);
                SpawnCoin(CoinSourceType.BoxOpen, SpawnMode.spawnCoins, GameVars.BoxBlastXHigh, goSpawnPoint);
                break;
        }

        MySettings.Save(SaveKeys.hbToday, _lHBCurrent);

        if (_DebugFastMode)
        {
            BoxSpawnCheck();
        }
    }

    /// <summary>
    /// Hides the box and stops its drone sound; the box timer is left as it was.
    /// </summary>
    public void BoxClose()
    {
        ShippingBox.DroneSoundLoop(false);
        _bBoxUp = false;
        _BoxParent.gameObject.SetActive(false);
    }

    #endregion

    #region Investment Buff Logic

    /// <summary>
    /// Ends any investment buff. For gain or loss buffs the pulse stops, the speed label returns to
    /// green, income is recomputed and the event timer restarts in its 45-90 s range. The status
    /// label fades out, the saved buff type and time are cleared, and the next box waits at least 2
    /// s.
    /// </summary>
    public void BuffPassiveDone()
    {
        BuffPassiveType oldBuff = _currentPassiveBuff;
  
        _currentPassiveBuff = BuffPassiveType.none;

        switch (oldBuff) {
            case BuffPassiveType.GainPassive:
            case BuffPassiveType.LosePassive:
                HOTween.Kill("PulsatePassive");
            _LabelSpeed.transform.localScale = new Vector3( 1f, 1f, 1f);
                _LabelSpeed.color = Color.green;
                CalculatePassiveBTC();
            EventResetTimer(-1); //reset to short time
                break;
        }

        HOTween.Kill(_LabelInvestStatus);
        HOTween.To(_LabelInvestStatus, 1f, new TweenParms().Prop("alpha", 0).Ease(EaseType.Linear));

        MySettings.Save(SaveKeys.passiveBuffType, (int)_currentPassiveBuff);
        MySettings.Save(SaveKeys.passiveBuffLeft, 0f);
        BoxEnsureTime(2f);
    }

    /// <summary>
    /// Starts the turbo miner from now for the given seconds and saves the seconds and multiplier
    /// so PersistChecks can resume it.
    /// </summary>
    public void BuffTurboMinerStart(float seconds, int iMod, bool bResume = false)
    {
        D.Log("BuffStartMiner: {0}x for {1} (Resume={2})", iMod, seconds, bResume);
        _timeBuffTurboMinerFinished = Time.time + seconds;
        _iBuffTurboMinerMod = iMod;

        MySettings.Save(SaveKeys.buffTurboMinerLeft, seconds);
        MySettings.Save(SaveKeys.buffTurboMinerMod, iMod);
    }

    /// <summary>
    /// Marks the turbo miner inactive; the saved multiplier is left as it was.
    /// </summary>
    public void BuffTurboMinerDone()
    {
        _timeBuffTurboMinerFinished = 0;
        MySettings.Save(SaveKeys.buffTurboMinerLeft, 0.0f);
    }

    /// <summary>
    /// Starts an investment buff; iMod 0 cuts income to zero. A gain buff already running with the
    /// same multiplier has its time extended, and any other case restarts the clock; a running gain
    /// buff keeps the larger multiplier. So 2x with 60 s left followed by 3x for 30 s leaves 3x
    /// with 30 s. It then recomputes income, pulses the speed label and fades in the status unless
    /// the phone is open.
    /// </summary>
    public void BuffStartPassive(float seconds, int iMod, bool bResume = false)
    {
        if (!bResume && iMod > 0)
        {
            SoundManager.PlaySound(SoundName.fanfare1_alt, 1f, 1f);
        }

        D.Log("BuffStartPassive: {0}x for {1}", iMod, seconds);

        if (_currentPassiveBuff == BuffPassiveType.GainPassive && iMod == _iPassiveBuffMod)
        {
            _timeBuffPassiveFinished += seconds;
            PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "EXTENDED TIME", "Your existing Investment bonus was extended!");
        }
        else
        {
            _timeBuffPassiveFinished = Time.time + seconds;
        }

        if (_currentPassiveBuff == BuffPassiveType.GainPassive && iMod > 0)
        {
            if (iMod > _iPassiveBuffMod)
                _iPassiveBuffMod = iMod;
        }
        else
        {
            _iPassiveBuffMod = iMod;
        }

        if (iMod == 0)
        {
            _LabelSpeed.color = new Color32(0xf1, 0x86, 0x00, 255); //orange
            _currentPassiveBuff = BuffPassiveType.LosePassive;
        }
        else
        {
            _LabelSpeed.color = Color.yellow;
            _currentPassiveBuff = BuffPassiveType.GainPassive;
        }

        MySettings.Save(SaveKeys.passiveBuffType, (int)_currentPassiveBuff);
        // The new seconds are saved, not the extended total; the once-a-second save in
        // UpdateSpeedDisplay overwrites this with the real time left.
        MySettings.Save(SaveKeys.passiveBuffLeft, seconds);
        MySettings.Save(SaveKeys.passiveBuffMod, iMod);

        CalculatePassiveBTC();

        HOTween.Kill(_LabelSpeed.transform);
        _LabelSpeed.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
        // Relative tween from 1.1 down to 0.9 and back, looping forever under the id
        // BuffPassiveDone kills.
        HOTween.To(_LabelSpeed.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(-0.2f, -0.2f, 0f), true).Ease(EaseType.EaseOutSine).Id("PulsatePassive").Loops(-1, Holoville.HOTween.LoopType.Yoyo));
        
        _LabelInvestStatus.color = _LabelSpeed.color;
        _LabelInvestStatus.alpha = 0;

        if (!SmartPhone.Instance.isPhoneOpen)
        {
            HOTween.Kill(_LabelInvestStatus);
            HOTween.To(_LabelInvestStatus, 0.5f, new TweenParms().Prop("alpha", 1).Ease(EaseType.Linear));
        }

        BuffPassiveUpdate(true);
    }

    /// <summary>
    /// Writes the multiplier and remaining time to the investment status label; no-op without a
    /// buff.
    /// </summary>
    public void BuffPassiveUpdate(bool bStart)
    {
        if (_currentPassiveBuff == BuffPassiveType.none)
        {
            return;
        }

        TimeSpan tspanLeft = TimeSpan.FromSeconds(_timeBuffPassiveFinished - Time.time);
        
        _LabelInvestStatus.text = string.Format("{0}x Investment: {1}", _iPassiveBuffMod, QuameFen.TimeSpanString(tspanLeft));
    }

    #endregion

    #region Tap Buff Logic

    /// <summary>
    /// Fixes the buffed tap value at start: tap value times modifier, from the fractional value
    /// truncated to whole coins, or from the whole-number value with the modifier cast to int, so
    /// 10x on 0.5 per tap pays 5 per tap. In fast debug mode it estimates 12 taps a second for the
    /// whole duration, credits that on OK and ends the buff at once.
    /// </summary>
    public void BuffStartTap(float seconds, float modifier)
    {
        D.Log("BuffStartTap: {0}x for {1}", modifier, seconds);

        _currentTapBuffModifier = modifier;
        _currentTapBuff = BuffTapType.Tap;

        _timeBuffTapFinished = Time.time + seconds;

        if (_fTapValue > 0f)
        {
            _biBuffTapValue = new BigInteger(_fTapValue * modifier);
        }
        else
        {
            _biBuffTapValue = _biTapValue * (int)modifier;
        }

        if (_DebugFastMode)
        {
            var biDebugTapBonus = _biBuffTapValue*((int) seconds)*12;

            _DebugTimePassed += seconds;
            string text = String.Format("{0}\n\n{3:0}x Tap Val: {1}\n* 12/sec Taps\n* {2:0} Seconds",
                QuameFen.SizeSuffixBig(biDebugTapBonus, "{0:0.##}"), QuameFen.SizeSuffixBig(_biBuffTapValue, "{0:0.##}"),
                seconds, modifier);
            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "TAP BUFF VALUE:", text, string.Empty, string.Empty, "OK!", string.Empty, delegate (int btnID, string result)
            {
                _currentBTC += biDebugTapBonus;

                Invoke("BoxSpawnCheck", 0.1f);
            });
            BuffTapDone();
        }
        else
        {
            // we are tapping!
            PopupWindow.Instance.CloseAll();
            Avatar.Instance.GetComponent<BoxCollider>().enabled = false;
            SmartPhone.Instance.goPhoneButton.SetActive(false);
            ShippingBox.CloseOrHide();
            _biTapBuffTotal = 0;

            _LabelTopStatus.GetComponent<TweenAlpha>().enabled = false;

            _LabelTopStatus.alpha = 1;
            SoundManager.MuteMusicAndAmbientTemporarily();
            if (SoundManager.isMusicEnabled)
            {
                SoundManager.StopSound(SoundName.bonusTapLoop);
                SoundManager.PlaySound(SoundName.bonusTapLoop, 1f, 1f);
            }

            _LabelTopStatus.text = "TAP FAST NOW!";
            _LabelTopStatus.fontSize = 46;
            _LabelTopStatus.color = Color.green;
            OnFinished_LabelMinedHb();

            // Relative pulse from the label's scale down by 0.2 and back, looping until
            // OnFinished_LabelMinedHb kills it.
            HOTween.To(_LabelTopStatus.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(-0.2f, -0.2f, 0f), true).Ease(EaseType.EaseOutSine).Loops(-1, Holoville.HOTween.LoopType.Yoyo));
            BuffTapStatusUpdate(true);
        }
    }

    /// <summary>
    /// Stops any scale tween on the top status label and restores its normal scale before the label
    /// is reused.
    /// </summary>
    public void OnFinished_LabelMinedHb()
    {
        HOTween.Kill(_LabelTopStatus.transform);
        _LabelTopStatus.transform.localScale = new Vector3( 1f, 1f, 1f);
    }

    /// <summary>
    /// With bHide, a fading top label is made transparent, otherwise deactivated; the investment
    /// status fades out, the task widget slides 530 units left, and the tap-rate label hides.
    /// Without it, the top label comes back, the investment status fades in during a buff, and the
    /// task widget returns to its place and fades in.
    /// </summary>
    public void StatusLabelsHideOrEnd(bool bHide)
    {
        if (bHide)
        {
            TweenAlpha ta = _LabelTopStatus.GetComponent<TweenAlpha>();
            if (ta.enabled)
            {
                ta.enabled = false;
                _LabelTopStatus.alpha = 0;
            }
            else
            {
                _LabelTopStatus.gameObject.SetActive(false);
            }

            if (_currentPassiveBuff != BuffPassiveType.none)
            {
                HOTween.Kill(_LabelInvestStatus);
                HOTween.To(_LabelInvestStatus, 0.2f, new TweenParms().Prop("alpha", 0).Ease(EaseType.Linear));
            }

            HOTween.Kill(_WidgetTaskParent);
            HOTween.Kill(_WidgetTaskParent.transform);
            _WidgetTaskParent.transform.localPosition = Vector3.zero;
            HOTween.To(_WidgetTaskParent.transform, 0.7f, new TweenParms().Prop("localPosition", new Vector3(-530, 0f, 0f), true).Ease(EaseType.EaseOutQuint));

            TapStatusHide(bHide);
        }
        else
        {
            _LabelTopStatus.gameObject.SetActive(true);

            if (_currentPassiveBuff != BuffPassiveType.none)
            {
                HOTween.Kill(_LabelInvestStatus);
                HOTween.To(_LabelInvestStatus, 0.5f, new TweenParms().Prop("alpha", 1).Ease(EaseType.Linear));
            }

            HOTween.Kill(_WidgetTaskParent);
            HOTween.Kill(_WidgetTaskParent.transform);
            _WidgetTaskParent.alpha = 0;
            _WidgetTaskParent.transform.localPosition = Vector3.zero;
            HOTween.To(_WidgetTaskParent, 0.5f, new TweenParms().Prop("alpha", 1).Ease(EaseType.Linear));
        }
    }

    /// <summary>
    /// Fades the tap-rate label out over 0.2 s or in over 0.5 s, skipping when it already sits at
    /// the target alpha so repeated per-frame calls do not restart the fade.
    /// </summary>
    void TapStatusHide(bool hide)
    {
        if (hide)
        {
            if (_LabelTapStatus.alpha == 0) return;

            HOTween.Kill(_LabelTapStatus);
            HOTween.To(_LabelTapStatus, 0.2f, new TweenParms().Prop("alpha", 0).Ease(EaseType.Linear));
        }
        else
        {
            if (_LabelTapStatus.alpha == 1) return;

            HOTween.Kill(_LabelTapStatus);
            HOTween.To(_LabelTapStatus, 0.5f, new TweenParms().Prop("alpha", 1).Ease(EaseType.Linear));
        }
    }

    /// <summary>
    /// Restores avatar, phone and sound, shows the total mined during the buff with a fade, clears
    /// the buff, keeps boxes at least 2 s and events 5 s away, shows the box again and lets the
    /// next queued popup open.
    /// </summary>
    public void BuffTapDone()
    {
        Avatar.Instance.GetComponent<BoxCollider>().enabled = true;
        SmartPhone.Instance.goPhoneButton.SetActive(true);
        SoundManager.FadeStopSound(SoundName.bonusTapLoop);
        SoundManager.MuteMusicAndAmbientReset();

        string text = string.Format("You mined {0} !", QuameFen.SizeSuffixBig(_biTapBuffTotal, "{0:0.##}"));

        SoundManager.PlaySound(SoundName.fanfare1_alt, 1f, 1f);

        _LabelTopStatus.text = text;
        _LabelTopStatus.GetComponent<TweenAlpha>().enabled = true;
        _LabelTopStatus.GetComponent<TweenAlpha>().ResetToBeginning();
        _LabelTopStatus.GetComponent<TweenAlpha>().PlayForward();

        _currentTapBuff = BuffTapType.none;
        BoxEnsureTime(2f);
        EventEnsureTime(5f);
        ShippingBox.SetVisible(true);

        PopupWindow.Instance.ShowNext();
    }

    /// <summary>
    /// Shows the multiplier and seconds left with two decimals.
    /// </summary>
    private void BuffTapStatusUpdate(bool bStart)
    {
        _LabelTopStatus.text = string.Format("TAP FAST NOW!\n{0}x Tap - {1:F2}s", _currentTapBuffModifier, _timeBuffTapFinished - Time.time);
    }

    #endregion

    #region Box Spawn Check

    /// <summary>
    /// Next box in 2 to 14 seconds from now.
    /// </summary>
    public void BoxResetTimer()
    {
        _timeTilNextBox = Time.time + UnityEngine.Random.Range(2f, 14f);
    }

    /// <summary>
    /// Moves the next box to at least minTime from now without bringing a later time forward: due
    /// in 1 s with minTime 2 becomes 2 s, due in 8 s stays 8 s.
    /// </summary>
    public void BoxEnsureTime(float minTime)
    {
        if (GameVars.Instance.DebugNoSpawns)
        {
            return;
        }
        if ((_timeTilNextBox - Time.time) < minTime)
        {
            _timeTilNextBox = Time.time + minTime;
        }
    }

    /// <summary>
    /// Same rule for the random event timer: it can only move later.
    /// </summary>
    public void EventEnsureTime(float minTime)
    {
        if (GameVars.Instance.DebugNoSpawns)
        {
            return;
        }

        if ((_timeTilNextEvent - Time.time) < minTime)
        {
            _timeTilNextEvent = Time.time + minTime;
        }
    }

    /// <summary>
    /// A value of -1, or a pause of 210 s (3.5 minutes) or more, waits 45 to 90 s; anything
    /// shorter, including the default 0, waits 90 to 210 s, so a 100 s pause gives 90-210 s.
    /// </summary>
    public void EventResetTimer(float timePaused = 0)
    {
        float tMin = 1.5f;
        float tMax = 3.5f;
        if (timePaused >= tMax * 60 || timePaused == -1)
        {
            _timeTilNextEvent = Time.time + UnityEngine.Random.Range(45f, 90f);
        }
        else
        {
            _timeTilNextEvent = Time.time + UnityEngine.Random.Range(tMin * 60, tMax * 60);
        }
    }

    /// <summary>
    /// Shows a random event once its timer is due and no buff, held box, customizer, event or time
    /// travel is active. If tasks disallow events or a purchase is processing, it tries again in at
    /// least 10 s.
    /// </summary>
    private void EventSpawnCheck()
    {
        if (GameVars.Instance.DebugNoSpawns)
        {
            return;
        }

        if (_DebugFastMode)
        {
            return;
        }

        if (_currentTapBuff != BuffTapType.none || _currentPassiveBuff != BuffPassiveType.none || ShippingBox.isHolding || Avatar.Instance.isCustomizerOpen
             || RandomEvent.Instance.isVisible || TimeTravelSequence.isTraveling)
        {
            // Blocked states return without touching the timer, so an overdue event shows as soon
            // as they clear.
            return;
        }

        if (Time.time < _timeTilNextEvent)
        {
            return;
        }
        
        if (!TaskSystem.Instance.AllowRandomEvents() || MyIAP._isProcessing)
        {
            EventEnsureTime(10f);
            return;
        }


        RandomEvent.Instance.Show();
    }

    /// <summary>
    /// True when nothing on screen should block a new item: phone, tap buff, popup, event,
    /// customizer, task lock or time travel; bIgnoreDebugNoSpawns lets callers bypass the debug
    /// switch.
    /// </summary>
    public bool GeneralSpawnItemCheck(bool bIgnoreDebugNoSpawns = false)
    {
        if (GameVars.Instance.DebugNoSpawns && !bIgnoreDebugNoSpawns)
        {
            return false;
        }

        if (SmartPhone.Instance.isPhoneOpen || _currentTapBuff != BuffTapType.none || PopupWindow.Instance.isVisible ||
            RandomEvent.Instance.isVisible || Avatar.Instance.isCustomizerOpen || !TaskSystem.Instance.AllowItems() || TimeTravelSequence.isTraveling)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shows a box when none is up, the general spawn check passes and its timer is due; fast debug
    /// mode and the box's fast auto mode skip the timer. In fast debug mode each box also simulates
    /// 2-18 s of play, and once more than 150 simulated seconds have passed since the last random
    /// event, a random event shows instead of a box.
    /// </summary>
    public void BoxSpawnCheck()
    {
        if (_bBoxUp)
        {
            return;
        }

        if (_BoxParent.gameObject.activeSelf)
        {
            return;
        }

        if (!GeneralSpawnItemCheck())
        {
            return;
        }

        if (((Time.time < _timeTilNextBox) && !_DebugFastMode) && !ShippingBox.isFastAutoMode)
        {
            return;
        }

        if (_DebugFastMode)
        {
            float timePassed = UnityEngine.Random.Range(2f, 18f);
            _DebugTimePassed += timePassed;

            _timeBuffPassiveFinished -= timePassed;
            // Whole seconds only: 5.7 simulated seconds pays 5 seconds of passive income.
            _currentBTC += _biPassiveBTCAdjusted * (int) timePassed;

            BigInteger biSimTapValue = 0;

            if (_fTapValue > 0f)
            {
                biSimTapValue = new BigInteger(_fTapValue*timePassed*8d);
            }
            else
            {
                // Simulated tapping at 8 taps per second.
                biSimTapValue = _biTapValue * (int)timePassed * 8;
            }

            _currentBTC += biSimTapValue;

            D.Log("Simulated Tap Value: {0}", QuameFen.SizeSuffixBig(biSimTapValue, "{0:0.##}"));
            D.Log("Simulation Added Time: {0:0.0} PassiveBTC: {1}", timePassed, QuameFen.SizeSuffixBig(_biPassiveBTCAdjusted * (int)timePassed, "{0:0.##}"));
        }

        if (_DebugFastMode)
        {
            _DebugBoxClicksForRandom++;
            float nextRandomEvent = 150f;
            if ((_DebugTimePassed - _DebugTimeSinceLastRandom) > nextRandomEvent)
            {
                _DebugBoxClicksForRandom = 0;

                BoxResetTimer();

                D.Log("Time Since Last Random: {0:0.0}", (_DebugTimePassed - _DebugTimeSinceLastRandom));
                _DebugTimeSinceLastRandom = _DebugTimePassed;
                RandomEvent.Instance.Show();
                return;
            }
        }
        
        _bBoxUp = true;
        _BoxParent.gameObject.SetActive(true);
    }
    
    #endregion

    #region Coins And Passive Earnings

    /// <summary>
    /// Spawns a pooled coin or hyperbit, labels it for the mode, lifts it 100 units, then flies it
    /// along a spline to the matching counter, credits the amount on arrival and despawns it. At 20
    /// or more taps a second a normal tap skips the object: a particle is emitted and the tap pays
    /// at once. With a spawn object, coins start at its position and drift toward the centre, with
    /// the label on the outer side.
    /// </summary>
    public void SpawnCoin(CoinSourceType sourceType, SpawnMode mode, long uSpawn = 0, GameObject goSpawnPoint = null, BigInteger biValue = default (BigInteger))
    {
        float randX;
        float moveSide;
        Vector3 goal;

        if (mode == SpawnMode.normalTap)
        {
            _realTapsSinceLast++;

            _StatMiningTapsAllTime++;
            _StatMiningTapsThisSession++;
            _timeLastTap = Time.time;

            if (_currentTapsPerSec >= GameVars.TypingFastPerSec)
            {
                Avatar.Instance.CharacterTypingSetSpeed(CharacterTypingSpeed.fast);
            }
            else
            {
                Avatar.Instance.CharacterTypingSetSpeed(CharacterTypingSpeed.normal);
            }
            
            // Current rate from taps since the last one-second update, so a burst counts before
            // the next update: 12 taps 0.5 s in gives 24.
            float tapCheck = _realTapsSinceLast/((Time.time - _timeLastSpeedUpdate));

            if (_currentTapsPerSec >= 20f || tapCheck >= 20f)
            {
                ParticleSystem particle = _particleCoinTap2;
                particle.transform.LookAt(_sprCoinUI.transform, Vector3.forward);
                particle.gameObject.SetActive(true);
                particle.transform.localPosition = new Vector3(85, -30, 0);
                particle.Emit(1);
                TapNewAdd();
                return;
            }
        }

        GameObject go;
        if (mode == SpawnMode.spawnHyperbit)
        {
            _hyperbitSpawned++;
            Transform goT = PoolManager.Pools["Coins"].Spawn(_pfHyperbit);
            go = goT.gameObject;
            // Hyperbit drops of 2 or more play at pitch 1.5.
            if (uSpawn >= 2)
            {
                SoundManager.PlaySound(SoundName.HyperbitDrop, 1f, 1.5f);
            }
            else
            {
                SoundManager.PlaySound(SoundName.HyperbitDrop, 1f, 1f);
            }
        }
        else
        {
            Transform goT = PoolManager.Pools["Coins"].Spawn(_pfCoinSpawn);
            go = goT.gameObject;
        }

        if (goSpawnPoint != null)
        {
            go.transform.position = goSpawnPoint.transform.position;
        }
        else
        {
            go.transform.localPosition = _CoinSpawnPoint;
        }
        UISprite spr = go.GetComponent<UISprite>();
        UILabel lblCoin = go.GetComponentInChildren<UILabel>();

        go.transform.localScale = Vector3.one;
        spr.color = Color.white;
        spr.transform.localScale = Vector3.one;

        if (mode == SpawnMode.spawnHyperbit)
        {
            lblCoin.color = Color.green;
        }
        else
        {
            lblCoin.color = Color.white;
        }

        lblCoin.transform.localScale = Vector3.one;

        // Set alignment of coin value to be on whichever side is further from middle (HB buy/earn)
        lblCoin.pivot = UIWidget.Pivot.Left;
        // Reward coins draw at depth 120, above tap and passive coins at 100.
        lblCoin.transform.localPosition = new Vector3(21f, 0f, 0f);
        if (mode != SpawnMode.showPassive && mode != SpawnMode.normalTap)
        {
            spr.depth = 120;
            lblCoin.depth = 120;
        }
        else
        {
            spr.depth = 100;
            lblCoin.depth = 100;
        }

        float fAnimTime = 0.5f;
        BigInteger biPassiveBonus = 0;
        if (mode == SpawnMode.spawnHyperbit)
        {
            goal = _sprHyperbitUI.transform.position;
            if (uSpawn > 2)
            {
                spr.transform.localScale = new Vector3(2f, 2f, 2f);
            }
            else
            {
                spr.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            }
            lblCoin.text = string.Format("+{0}", uSpawn);

            moveSide = UnityEngine.Random.Range(-100f, -50f);
            randX = UnityEngine.Random.Range(0f, 0.2f);
            fAnimTime = 1f;

            // More than 5 hyperbits also sprays hyperbit particles.
            if (uSpawn > 5)
            {
                ParticleSprayHyperbits(go);
            }
        }
        else
        {
            goal = _sprCoinUI.transform.position;

            switch (mode)
            {
                case SpawnMode.normalTap:

                    if (_currentTapBuff == BuffTapType.Tap)
                    {
                        lblCoin.text = string.Format("+{0}", QuameFen.SizeSuffixBig(_biBuffTapValue, "{0:0.##}"));
                        lblCoin.color = Color.green;
                    }
                    else
                    {
                        if (_fTapValue > 0f)
                        {
                            lblCoin.text = string.Format("+{0}", QuameFen.SizeSuffix((decimal)_fTapValue, "{0:0.#}"));
                        }
                        else
                        {
                            lblCoin.text = string.Format("+{0}", QuameFen.SizeSuffixBig(_biTapValue, "{0:0.##}"));
                        }
                    }
                    break;

                case SpawnMode.showPassive:
                    lblCoin.text = string.Format("+{0}", QuameFen.SizeSuffixBig(_biPassiveBTCAdjusted, "{0:0.##}"));
                    break;

                case SpawnMode.spawnCoins:
                    ParticleSprayCoins(go);

                    fAnimTime = 1f;
                    // A blast pays base income times uSpawn, with uSpawn itself as the floor: base
                    // 0 with 20x pays 20, base 50 with 20x pays 1000. Factors above BoxBlastXLow
                    // show larger and green with the bonus sound.
                    biPassiveBonus = _biPassiveBTCBase * uSpawn;
                    if (uSpawn > GameVars.BoxBlastXLow)
                    {
                        spr.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                        SoundManager.PlaySound(SoundName.CoinBonus, 1f, 1f);
                        lblCoin.color = Color.green;
                    }
                    else
                    {
                        SoundManager.PlaySound(SoundName.CoinNormal, 1f, 1f);
                    }

                    if (biPassiveBonus < uSpawn)
                    {
                        biPassiveBonus = uSpawn;
                    }
                    lblCoin.text = string.Format("+{0}", QuameFen.SizeSuffixBig(biPassiveBonus, "{0:0.##}"));
                    break;

                case SpawnMode.spawnCoinValue:
                    ParticleSprayCoins(go);

                    fAnimTime = 1f;
                    spr.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    lblCoin.color = Color.green;

                    // The bonus sound plays for values of at least 100 seconds of base income.
                    if (biValue >= (_biPassiveBTCBase * 100))
                    {
                        SoundManager.PlaySound(SoundName.CoinBonus, 1f, 1f);
                    }
                    else
                    {
                        SoundManager.PlaySound(SoundName.CoinNormal, 1f, 1f);
                    }

                    lblCoin.text = string.Format("+{0}", QuameFen.SizeSuffixBig(biValue, "{0:0.##}"));
                    break;

                case SpawnMode.loseCoins:
                    fAnimTime = 1f;
                    spr.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    lblCoin.color = Color.red;

                    lblCoin.text = string.Format("-{0}", QuameFen.SizeSuffixBig(biValue, "{0:0.##}"));
                    break;
            }

            moveSide = UnityEngine.Random.Range(-25f, 25f);
            randX = UnityEngine.Random.Range(-0.1f, 0.3f);
        }

        // A spawn point right of world x 0 puts the label on the coin's left and drifts the coin
        // left; otherwise it drifts right.
        if (goSpawnPoint != null)
        {
            if (goSpawnPoint.transform.position.x > 0)
            {
                lblCoin.pivot = UIWidget.Pivot.Right;
                lblCoin.transform.localPosition = new Vector3(-21f, 0f, 0f);
                moveSide = -25;
            }
            else
            {
                moveSide = 25;
            }
        }

        Vector3 newPos = new Vector3(go.transform.localPosition.x + moveSide, go.transform.localPosition.y + 100f, 0f);

        // Labels are dropped during fast tapping above 20 taps a second.
        if (_currentTapsPerSec > 20f && mode == SpawnMode.normalTap)
        {
            lblCoin.text = String.Empty;
        }



        spr.alpha = 0f;
        LeanTween.value(spr.gameObject, delegate (float val) { spr.alpha = val; }, 0f, 1f, 0.5f);

        LeanTween.moveLocal(go, newPos, fAnimTime).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            // Labels clear at the top of the rise except for hyperbits, value coins, losses and
            // blasts above 20x.
            if (mode != SpawnMode.spawnHyperbit && uSpawn <= 20 && mode != SpawnMode.loseCoins && mode != SpawnMode.spawnCoinValue)
            {
                lblCoin.text = String.Empty;
            }

            if (goSpawnPoint != null)
            {
                randX = 0;
            }

            LeanTween.scale(go, new Vector3(0.6f, 0.6f, 1f), fAnimTime - 0.1f).setEase(LeanTweenType.easeOutSine);
            // The repeated first and last points act as the spline's end control points; the path
            // bends through (goal.x + randX, 0.65) toward the counter.
            Vector3[] path = { go.transform.position, go.transform.position, new Vector3(goal.x + randX, 0.65f), goal, goal };
            LeanTween.moveSpline(go, path, fAnimTime).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
            {
                // Credits happen only on arrival, so cancelling all tweens, as OnEraPreChange and
                // ResetGame do, drops the credits of coins still in flight.
                switch (mode)
                {
                    case SpawnMode.normalTap:
                        TapNewAdd();
                        break;
                    case SpawnMode.spawnHyperbit:
                        HyperbitChange(sourceType, uSpawn);
                        break;
                    case SpawnMode.spawnCoins:
                        BitcoinChange(biPassiveBonus);
                        break;
                    case SpawnMode.spawnCoinValue:
                        BitcoinChange(biValue);
                        break;
                    case SpawnMode.loseCoins:
                        BitcoinChange(-biValue);
                        break;
                }

                PoolManager.Pools["Coins"].Despawn(go.transform);
            });
        });
    }

    public void ParticleCoinBuy(GameObject goSpawnPoint)
    {
        _particleCoinBuy.transform.position = goSpawnPoint.transform.position;
        _particleCoinBuy.gameObject.SetActive(true);
        _particleCoinBuy.Play();
    }

    /// <summary>
    /// Emits one hyperbit particle per unit spent, capped at 50.
    /// </summary>
    public void ParticleHbBuy(GameObject goSpawnPoint, int amount)
    {
        if (amount > 50)
            amount = 50;

        _particleHbBuy.transform.position = goSpawnPoint.transform.position;
        _particleHbBuy.gameObject.SetActive(true);
        _particleHbBuy.Emit(amount);
    }

    /// <summary>
    /// Red particles for losses, white otherwise, played at the given object's position.
    /// </summary>
    public void ParticleSprayCoins(GameObject goSpawnPoint, bool bLoseCoins = false)
    {
        if (bLoseCoins)
        {
            _particleCoinSpray.startColor = Color.red;
        }
        else
        {
            _particleCoinSpray.startColor = Color.white;
        }

        _particleCoinSpray.transform.position = goSpawnPoint.transform.position;
        _particleCoinSpray.gameObject.SetActive(true);
        _particleCoinSpray.Play();
    }

    public void ParticleSprayHyperbits(GameObject goSpawnPoint)
    {
        _particleHbSpray.transform.position = goSpawnPoint.transform.position;
        _particleHbSpray.gameObject.SetActive(true);
        _particleHbSpray.Play();
    }

    /// <summary>
    /// Pays one tap: the buffed value during a tap buff, the whole-number tap value, or for
    /// fractional values the leftover accumulator pays whole coins once it reaches 1. Fractional
    /// earnings feed _fTapTotalSinceLast, whole-number ones _biTapTotalSinceLast, for the speed
    /// display; each path also adds what it pays to the tap task total.
    /// </summary>
    private void TapNewAdd()
    {
        if (_currentTapBuff == BuffTapType.Tap)
        {
            _fTapTotalSinceLast = 0;
            _biTapTotalSinceLast += _biBuffTapValue;

            _biTapBuffTotal += _biBuffTapValue;
            _currentBTC += _biBuffTapValue;
            _biTapTaskValue += _biBuffTapValue;
        }
        else
        {
            if (_fTapValue > 0f)
            {
                _fTapTotalSinceLast += _fTapValue;

                _perTapLeftover += _fTapValue;
                if (_perTapLeftover >= 1)
                {
                    _perTapLeftoverFloor = Mathf.Floor(_perTapLeftover);
                    _currentBTC += new BigInteger(_perTapLeftoverFloor);
                    _perTapLeftover -= _perTapLeftoverFloor;
                    _biTapTaskValue += new BigInteger(_perTapLeftoverFloor);
                }
            }
            else
            {
                _fTapTotalSinceLast = 0;
                _biTapTotalSinceLast += _biTapValue;
                _currentBTC += _biTapValue;
                _biTapTaskValue += _biTapValue;
            }
        }
    }

    /// <summary>
    /// Affordability test against the balance plus staged changes, so a staged cost not yet applied
    /// already counts: balance 100 with ten staged -5 entries is 50, and a price of 60 fails
    /// needing 10. DebugAllFree passes unless bSilent. When short and not silent, it plays an error
    /// and offers the supercharge store (button 3).
    /// </summary>
    public bool BitcoinCheck(BigInteger biPrice, bool bSilent = false)
    {
        if (GameVars.Instance.DebugAllFree && !bSilent)
        {
            return true;
        }

        BigInteger biCurrCalced = _currentBTC;
        foreach (BigInteger biAdd in _biAddValues)
        {
            biCurrCalced += biAdd;
        }

        if (biPrice > biCurrCalced)
        {
            if (bSilent)
                return false;

            BigInteger biNeeded = biPrice - biCurrCalced;
            SoundManager.PlaySound(SoundName.UIError, 1f, 1f);
            string sWord = "more";

            string res = String.Format("You need {0} {1}\nbitcoins for that.\n\nGet more with a Supercharge?",
                QuameFen.SizeSuffixBig(biNeeded, "{0:0.##}"), sWord);

            PopupWindow.Instance.Show(PopupWindowStyle.Phone, string.Empty, res, string.Empty, "NAH", 
                string.Empty, "YES!",
                delegate(int btnID, string btnStr)
                {
                    if (btnID == 3)
                    {
                        SmartPhone.Instance.OpenExternalApp(BBAppSelection.StoreSupercharge);
                    }
                }
            );

            return false;
        }
        return true;
    }

    /// <summary>
    /// Changes from -99 to 99, zero excluded, apply at once and refresh the label. Anything else,
    /// zero included, is merged with all pending entries and restaged as ten equal parts, one
    /// applied per passive tick. Integer division drops any remainder below 10, so 1005 is staged
    /// as ten parts of 100. Under DebugAllFree negative changes are ignored.
    /// </summary>
    public void BitcoinChange(BigInteger biChange)
    {
        if (biChange < 0 && GameVars.Instance.DebugAllFree)
        {
            return;
        }

        if (((biChange > 0) && (biChange < 100)) || ((biChange < 0) && (biChange > -100)))
        {
            _currentBTC += biChange;
            UpdateBTC();
        }
        else
        {
            foreach (BigInteger biAdd in _biAddValues)
            {
                biChange += biAdd;
            }

            _biAddValues.Clear();

            BigInteger finalChange = biChange / 10;
            for (int i = 0; i < 10; i++)
            {
                _biAddValues.Add(finalChange);
            }
        }
    }

    /// <summary>
    /// Applies and saves the change at once; only the counter label animates from old to new, over
    /// 1.5 s or 0.5 s for changes under 3. Gains are reported to analytics under the source type.
    /// </summary>
    public void HyperbitChange(CoinSourceType type, long hb)
    {
        _hbFrom = (int)_currentHyperbit;
        _currentHyperbit += hb;
        SettingSavePrefsEnc(SaveKeys.currentHyperbit, _currentHyperbit);

        if (hb > 0)
        {
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(
            GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource,
            "Hyperbits",
            hb,
            "NA",
            type.ToString()
                );
        }

        _hbTo = (int)_currentHyperbit;
        float speed = 1.5f;
        if (Math.Abs(hb) < 3)
        {
            speed = 0.5f;
        }

        HOTween.Kill("HyperbitCounterAnim");
        HOTween.To(this, speed, new TweenParms().Prop("_hbFrom", _hbTo)
            .Ease(EaseType.EaseOutQuint)
            .Id("HyperbitCounterAnim")
            .OnUpdate(data =>
            {
                _LabelHyperbit.text = string.Format("{0}", _hbFrom);
            }));
    }

    /// <summary>
    /// Shows the balance without animation and saves it when asked.
    /// </summary>
    public void HyperbitUpdate(bool bSave = false)
    {
        _LabelHyperbit.text = string.Format("{0}", _currentHyperbit);
        if (bSave)
        {
            SettingSavePrefsEnc(SaveKeys.currentHyperbit, _currentHyperbit);
        }
    }

    /// <summary>
    /// Shows the balance only; staged entries appear as they are applied.
    /// </summary>
    private void UpdateBTC()
    {
        _LabelBTC.text = QuameFen.SizeSuffixBig(_currentBTC, "{0:0.000}");
    }

    #endregion

    #region Debug Functions

    /// <summary>
    /// Toggles fast debug mode and shows its elapsed-time label.
    /// </summary>
    public void DebugFastModeToggle()
    {
        _DebugFastMode = !_DebugFastMode;

        GameVars.Instance.DebugStats = true;
        _LabelDebugTimer.gameObject.SetActive(_DebugFastMode);
    }

    /// <summary>
    /// Debug: resets day counters, recomputes income, saves the database and clears today's
    /// hyperbit count.
    /// </summary>
    public void DebugReset()
    {
        GameVars.Instance.DebugStats = true;
        _DebugDaysPassed = 1;
        DebugResetDayCounters();

        CalculatePassiveBTC();
        SettingsDBSaveAll();


        _lHBCurrent = 0;
    }

    /// <summary>
    /// Clears per-day box and debug counters; DailyCapResets runs it on each new day.
    /// </summary>
    private void DebugResetDayCounters()
    {
        _BoxClicks = 0;

        _DebugBoxClicksForRandom = 0;
        _DebugTimePassed = 0;
        _DebugTimeSinceLastRandom = 0;
        _DebugAwardOfflineCounter = 0;
        _DebugTimeOffline = TimeSpan.FromSeconds(0);
    }

    /// <summary>
    /// Debug day advance: with bAwardHb it spawns 27 hyperbits and marks the cap full, so
    /// DailyCapResets logs a full day before zeroing the count.
    /// </summary>
    public void DebugNextDay(bool bAwardHb)
    {
        GameVars.Instance.DebugStats = true;
        _DebugDaysPassed++;
        DebugResetDayCounters();

        if (bAwardHb)
        {
            SpawnCoin(CoinSourceType.Debug, SpawnMode.spawnHyperbit, 27);

            _lHBCurrent = _lHBCap;
        }
        else
        {
            _lHBCurrent = 0;
        }
        DailyCapResets();

        PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "Next Day!", "Start Day " + _DebugDaysPassed);
    }

    #endregion

    /// <summary>
    /// Main per-frame tick, halted in sleep mode. About 20 times a second it pays passive income,
    /// applies one staged change and refreshes the balance. Each frame it ends expired buffs. Every
    /// 10 s it saves offline reference points, every 60 s it updates the battery, and every second
    /// it checks the cap, tasks and achievements, clamps the balance, updates tap and speed labels,
    /// shows a passive coin, checks box and event spawns and saves balances.
    /// </summary>
    private void UpdateSpeedDisplay()
    {
        if (_isSleepMode)
        {
            return;
        }

        _StatTimeOnlinePlayed += Time.deltaTime;
        _StatTimeOnlineThisEra += Time.deltaTime;
        _StatTimeOnlineThisEraReinvest += Time.deltaTime;

        if (Time.time > _timeLastPassiveUpdate + _speedFPSTime)
        {
            // Above 10000 per second, income is paid in fixed steps of 1/20 of the rate, looping
            // to catch up on steps missed; below that, exact elapsed time is paid through a
            // decimal accumulator, so 5 per second over 0.05 s adds 0.25 and pays one coin every
            // fourth tick.
            if (_biPassiveBTCAdjusted > 10000)
            {
                while (Time.time > _timeSinceLastCoinUpdate)
                {
                    // The first payment starts the stepping clock at now instead of at time zero.
                    if (_timeSinceLastCoinUpdate == 0)
                    {
                        _timeSinceLastCoinUpdate = Time.time;
                    }

                    // Integer division per step: 10007 per second pays 500 a step, 10000 a second.
                    _currentBTC += _biPassiveBTCAdjusted/_speedFPS;
                    _timeSinceLastCoinUpdate += _speedFPSTime;
                }
            }
            else
            {
                _newPassiveBTC = (decimal)_biPassiveBTCAdjusted * (decimal)(Time.time - _timeLastPassiveUpdate);
                _passiveLeftover += _newPassiveBTC;

                if (_passiveLeftover >= 1)
                {
                    _passiveLeftoverFloor = Math.Floor(_passiveLeftover);
                    _currentBTC += (new BigInteger(_passiveLeftoverFloor));
                    _passiveLeftover -= _passiveLeftoverFloor;
                }

            }


            // One staged change per tick, oldest first.
            if (_biAddValues.Count > 0)
            {
                _currentBTC += _biAddValues[0];
                _biAddValues.RemoveAt(0);
            }

            UpdateBTC();
            _timeLastPassiveUpdate = Time.time;
            TaskSystem.Instance.SetMainTaskStatus();
        }

        if (Time.time - _timeLastTap > 0.5f)
        {
            Avatar.Instance.CharacterTypingSetSpeed(CharacterTypingSpeed.idle);
            TapStatusHide(true);
        }

        // Turbo miner expiry is checked each frame.
        if (_timeBuffTurboMinerFinished > 0 && Time.time > _timeBuffTurboMinerFinished)
        {
            BuffTurboMinerDone();
        }
        
        if (_currentPassiveBuff != BuffPassiveType.none)
        {
            if (Time.time > _timeBuffPassiveFinished)
            {
                BuffPassiveDone();
            }
            else
            {
                BuffPassiveUpdate(false);
            }
        }
        if (_currentTapBuff != BuffTapType.none)
        {
            if (Time.time > _timeBuffTapFinished)
            {
                BuffTapDone();
            }
            else
            {
                BuffTapStatusUpdate(false);
            }
        }

        if (Time.time > _timePeriodicUpdate + 10f)
        {
            SaveOfflinePauseTimers();
            _timePeriodicUpdate = Time.time;
        }

        if (Time.time > (_timeMinuteUpdate + 60f))
        {
            SmartPhone.Instance.OnUpdateBatteryLevel();
            _timeMinuteUpdate = Time.time;
        }

        if (Time.time > (_timeLastSpeedUpdate + 1f))
        {
            // Skipped while a server time request is still pending.
            if (!ServerSettings.isCheckingServerTime)
            {
                HyperbitCapCheck();
            }

            AchievementSystem.Instance.OnSecondCheck();
            TaskSystem.Instance.CheckTaskComplete();

            if (_currentPassiveBuff != BuffPassiveType.none)
            {
                // Remaining buff time is saved each second so PersistChecks can resume it.
                MySettings.Save(SaveKeys.passiveBuffLeft, _timeBuffPassiveFinished - Time.time);
            }

            if (_timeBuffTurboMinerFinished > 0)
            {
                MySettings.Save(SaveKeys.buffTurboMinerLeft, _timeBuffTurboMinerFinished - Time.time);
            }

            // Clamp to the biggest number in game
            if (_currentBTC > _biBiggestNumberInGame)
            {
                _currentBTC = _biBiggestNumberInGame;
            }

            ////////////////////////////////////////////////////////////////////////////////
            ///   Tap Checker Display
            ////////////////////////////////////////////////////////////////////////////////
            _currentTapsPerSec = _realTapsSinceLast / (Time.time - _timeLastSpeedUpdate);

            // The rate is read above and the counter restarts for the next second.
            _realTapsSinceLast = 0;


            AchievementSystem.Instance.OnTapsPerSecond(_currentTapsPerSec);

            // The tap-rate label shows from 2 taps a second, in green at GameVars.TapFastPerSec or
            // more.
            if (_currentTapsPerSec >= 2)
            {
                if (!SmartPhone.Instance.isPhoneOpen && Avatar._CurrentCharacterTypingSpeed != CharacterTypingSpeed.idle)
                {
                    TapStatusHide(false);
                }

                if (_currentTapsPerSec >= GameVars.TapFastPerSec)
                {
                    _LabelTapStatus.color = Color.green;
                }
                else
                {
                    _LabelTapStatus.color = Color.white;
                }

                _LabelTapStatus.text = string.Format("{0:0} tap/s", Mathf.Round(_currentTapsPerSec));
            }
            else
            {
                TapStatusHide(true);
            }

            ////////////////////////////////////////////////////////////////////////////////
            ///   Speed Display
            ////////////////////////////////////////////////////////////////////////////////
            if (_fTapTotalSinceLast > 0 && _biPassiveBTCAdjusted < 1000)
            {
                // Fractional tap earnings are shown only while passive income is under 1000,
                // keeping rates like 1.5 / second readable.
                decimal dPassivePlusTap = (decimal) _biPassiveBTCAdjusted + (decimal) _fTapTotalSinceLast;
                _LabelSpeed.text = string.Format("{0} / second", QuameFen.SizeSuffix(dPassivePlusTap, "{0:0.##}"));
                _fTapTotalSinceLast = 0;
            }
            else
            {
                BigInteger biPassivePlusTap = _biPassiveBTCAdjusted + _biTapTotalSinceLast;
                _LabelSpeed.text = string.Format("{0} / second", QuameFen.SizeSuffixBig(biPassivePlusTap, "{0:0.##}"));
                _biTapTotalSinceLast = 0;
            }

            // With the phone open, no passive coin shows and no box or event spawns are checked.
            if (!_ControllerSmartPhone.isPhoneOpen)
            {
                if (_biPassiveBTCAdjusted > 0)
                {
                    SpawnCoin(CoinSourceType.PassiveEarnings, SpawnMode.showPassive);
                }
                BoxSpawnCheck();
                EventSpawnCheck();
            }

            // Balances are saved to disk every second.
            SettingsBalanceSave();
            _timeLastSpeedUpdate = Time.time;
        }
    }

    /// <summary>
    /// Base income is the sum of qty times value over owned investments, scaled by GetBonusModifier
    /// when above 1; the adjusted rate then applies the buff. 3 owned at value 10 and 2 at 50 give
    /// 130; a modifier of 1.5 gives 195, and a 2x buff 390.
    /// </summary>
    private void CalculatePassiveBTC()
    {
        _biPassiveBTCBase = 0;
        _biPassiveBTCAdjusted = 0;
        foreach (InvestmentEntry ie in _ControllerGameDB._dbInvestments)
        {
            if (ie.qty < 1) continue;
            _biPassiveBTCBase += (ie.qty*ie.value);
        }

        double dBonus = GetBonusModifier();
        if (dBonus > 1)
        {
            BigNum2.BigFloat bfBase = BF.FromBigInt(_biPassiveBTCBase);
            _biPassiveBTCBase = BF.ToBigInt(bfBase * BF.num(dBonus));
        }

        _biPassiveBTCAdjusted = _biPassiveBTCBase;

        if (_currentPassiveBuff == BuffPassiveType.LosePassive)
        {
            _biPassiveBTCAdjusted = 0;
        }

        if (_currentPassiveBuff == BuffPassiveType.GainPassive)
        {
            _biPassiveBTCAdjusted *= _iPassiveBuffMod;
        }
    }

    /// <summary>
    /// Takes the tap value from the current software: the fractional fValue when positive, else the
    /// whole-number biValue. With a modifier above 1, the bonus part alone (modifier - 1) is stored
    /// and added: fValue 0.5 at 1.4 gives bonus 0.2 and tap 0.7. On the fractional path _biTapValue
    /// keeps its old value, and every reader here checks _fTapValue first.
    /// </summary>
    private void Software_SetTapValue()
    {
        if (_softwareVersion.fValue > 0f)
        {
            _fTapValue = _softwareVersion.fValue;
        }
        else
        {
            _fTapValue = 0;
            _biTapValue = _softwareVersion.biValue;
        }

        _bfTapBonusOnly = BF.num(0);
        _fTapBonusOnly = 0;

        double dBonus = GetBonusModifier();
        if (dBonus > 1)
        {
            if (_fTapValue > 0f)
            {
                _fTapBonusOnly = _fTapValue * ((float) dBonus - 1);
                _fTapValue += _fTapBonusOnly;
            }
            else
            {
                BigNum2.BigFloat bfBase = BF.FromBigInt(_biTapValue);
                _bfTapBonusOnly = bfBase * BF.num(dBonus - 1);
                _biTapValue += BF.ToBigInt(_bfTapBonusOnly);
            }
        }
    }

    /// <summary>
    /// Starts at 1 and adds reinvests times ResetBonus percent, the banner bonus (not offline), the
    /// achievement bonus as returned without dividing by 100, reinvest unlocks, pets and the debug
    /// bonus; the coin doubler then doubles the whole. With ResetBonus 10, 3 reinvests plus 5
    /// percent from pets gives 1.35, or 2.7 with the doubler.
    /// </summary>
    public double GetBonusModifier(bool bOffline = false)
    {
        double dPercent = 1;
        if (_StatReinvests > 0)
        {
            dPercent += _StatReinvests * GameVars.ResetBonus / 100d;
        }

        if (!bOffline && AppFreeStuff.isBannerAdEnabled) //free stuff banner ad prompt
        {
            dPercent += GameVars.BannerAdBonusPercent / 100d;
        }

        double dAchBonusPercent = 0;
        if (AchievementSystem.Instance != null)
        {
            dAchBonusPercent = AchievementSystem.Instance.GetAwardBonuses();
            dPercent += dAchBonusPercent;
        }

        if (AppReinvest.Instance != null)
        {
            double dReinvestBonus = AppReinvest.Instance.GetUnlockedBonus();
            dPercent += dReinvestBonus/100;
        }

        if (AppStorePets.Instance != null)
        {
            double dPetBonus = AppStorePets.Instance.GetUnlockedBonus();
            dPercent += dPetBonus/100;
        }

        if (GameVars.Instance.DebugMenu)
        {
            double dDebug = GameVars.ResetBonusDebug;
            dPercent += dDebug/100;
        }

        if (_IAPCoinDoubler)
            dPercent *= 2;

        _lastBonusLogged = dPercent;

        return dPercent;
    }

    /// <summary>
    /// Runs when version 25 is bought: badges the reinvest app and lists new features. In Modern it
    /// unlocks time travel if that has not happened yet; in other eras with no reinvests it adds a
    /// time-travel unlock and badges the app when a locked era exists. Push tags mark the first
    /// arrival per era.
    /// </summary>
    private void OnVersion25(SoftwareEntry se)
    {
        AppReinvest.Instance.BadgeEnable(true);

        string line = string.Empty;
        line += "-> Reinvest to unlock new items and gain huge speed bonuses!\n\n";
        line += "-> Investments can now be upgraded to Offline Level 20";

        if (EraManager.currentEra == GameEra.Modern && TimeTravelUnlock("Upgraded to BitMiner v25.0 in Modern"))
        {
            MySettings.Save(SaveKeys.timeTravelUnlockPrompt, true);
            MySettings.Save(SaveKeys.timeTravelUnlocks, 1);
            line += "\n\n-> Time Travel Unlocked! Travel to other eras and start new empires!";
        }

        if (EraManager.currentEra != GameEra.Modern && _StatReinvests == 0)
        {
            int iUnlocks = MySettings.Load(SaveKeys.timeTravelUnlocks, 0);
            // Pre-increment, so the raised count is what gets saved.
            MySettings.Save(SaveKeys.timeTravelUnlocks, ++iUnlocks);

            if (AppTimeTravel.Instance.doesLockedEraExist())
            {
                AppTimeTravel.Instance.BadgeEnable(true);
                line += "\n\n-> Time Travel Unlock Earned!";
            }
        }


        PopupWindow.Instance.Show(PopupWindowStyle.TallPhone, "UNLOCKED!", line, 
            "Icon-Achievement", string.Empty, "OK!", string.Empty, null);

        if (_StatReinvests == 0)
        {
            if (EraManager.currentEra == GameEra.Modern)
            {
                OneSignal.SendTag("Reached25", "true");
            }
            else
            {
                OneSignal.SendTag("R25_" + EraManager.currentEra.ToString(), "true");
            }
            
        }
    }

    /// <summary>
    /// Checks and charges the price, staged through BitcoinChange, logs analytics, switches
    /// software and recomputes the tap value, saves the version id, unlocks the Android pet above
    /// version 1.3 and runs OnVersion25 at exactly 25.
    /// </summary>
    public bool Software_Buy(SoftwareEntry se)
    {
        if (!BitcoinCheck(se.price))
        {
            return false;
        }

        BitcoinChange(-se.price);

        MyFlurry.LogEvent(FlurryEvent.SoftwareBuy, FlurryParams.Version, se.Version.ToString("F1"));
        MyAnalytics.AttributionEvent(MyAttributionEvent.AchievedLevel, se.Version, EraManager.currentEra.ToString(), _StatReinvests.ToString());

        if (_StatReinvests == 0)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(
                GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete,
                EraManager.currentEra.ToString(),se.Version.ToString("0.0"));
        }

        SoundManager.PlaySound(SoundName.CashRegister, 1f, 1f);
        _softwareVersion = se;
        Software_SetTapValue();
        MySettings.Save(SaveKeys.softwareVersion, _softwareVersion.id);

        if (se.Version > 1.3f)
        {
            AppStorePets.Instance.UnlockPet(AppStorePets.PetIDs.Android);
        }

        if (se.Version == 25f)
        {
            OnVersion25(se);
        }

        TaskSystem.Instance.CheckTaskComplete();
        AchievementSystem.Instance.OnSoftwarePurchase();
        NewsTicker.Instance.OnNewSoftware(se);

        return true;
    }

    /// <summary>
    /// Reads the migrated flag before migrating, so the time-travel badge is enabled only on the
    /// call that performs the migration and finds unlocks.
    /// </summary>
    public void TimeTravelCheckMigratePreMultipleEras()
    {
        bool bAlreadyMigrated = MySettings.Load(SaveKeys.timeTravelMigrationMultipleEras, false);

        TimeTravelCheckMigratePreMultipleErasNext();

        if (!bAlreadyMigrated)
        {
            int iUnlocks = MySettings.Load(SaveKeys.timeTravelUnlocks, 0);

            if (iUnlocks > 0)
            {
                AppTimeTravel.Instance.BadgeEnable(true);
            }
        }
    }

    /// <summary>
    /// One-time conversion of a single time-travel unlock into an unlock count. Players without the
    /// unlock are just marked migrated. A player who never travelled gets 1 credit; one who has
    /// travelled gets 0 with Prehistoric marked unlocked. One more credit follows if Prehistoric
    /// has reinvests or reached version 25, giving 2 or 1.
    /// </summary>
    private void TimeTravelCheckMigratePreMultipleErasNext()
    {
        int iUnlocks = 0;

        bool bAlreadyMigrated = MySettings.Load(SaveKeys.timeTravelMigrationMultipleEras, false);

        if (bAlreadyMigrated)
        {
            iUnlocks = MySettings.Load(SaveKeys.timeTravelUnlocks, 0);

            D.Log("TimeTravelCheckMigratePreMultipleEras Already Migrated (Unlocks = {0})", iUnlocks);
            return;
        }

        MySettings.Save(SaveKeys.timeTravelMigrationMultipleEras, true);
        D.Log("TimeTravelCheckMigratePreMultipleEras Migrated");

        bool bUnlockFound = MySettings.Load(SaveKeys.timeTravelUnlocked, false);
        if (!bUnlockFound)
        {
            return;
        }

        bool isFirstTimeTravel = MySettings.Load(SaveKeys.firstTimeTravel, true);
        if (isFirstTimeTravel)
        {
            MySettings.Save(SaveKeys.timeTravelUnlocks, ++iUnlocks);
            D.Log("TimeTravelCheckMigratePreMultipleEras NeverTimeTraveled timeTravelUnlocks={0}", iUnlocks);
        }
        else
        {
            MySettings.Save(SaveKeys.timeTravelUnlocks, 0);
            MySettings.Save(SaveKeys.timeTravelPrehistoricUnlocked, true);
            MySettings.Save(SaveKeys.timeTravelLastUnlocked, (int)GameEra.Prehistoric);
            D.Log("TimeTravelCheckMigratePreMultipleEras timeTravelPrehistoricUnlocked");
        }

        int iReinvestsPrehistoric = MySettings.LoadEra(SaveKeys.statResetsWithBonus, 0, GameEra.Prehistoric);
        if (iReinvestsPrehistoric > 0)
        {
            MySettings.Save(SaveKeys.timeTravelUnlocks, ++iUnlocks);
            D.Log("TimeTravelCheckMigratePreMultipleEras: Prehistoric Reinvests={0}, timeTravelUnlocks={1}", iReinvestsPrehistoric, iUnlocks);
        }
        else
        {
            int iVersionIndex = MySettings.LoadEra(SaveKeys.softwareVersion, 0, GameEra.Prehistoric);
            // An out-of-range saved index falls back to the first version.
            if (iVersionIndex < 0 || iVersionIndex >= _ControllerGameDB._dbVersions.Count)
            {
                iVersionIndex = 0;
            }
            SoftwareEntry se = _ControllerGameDB._dbVersions[iVersionIndex];

            if (se.Version >= 25f)
            {
                MySettings.Save(SaveKeys.timeTravelUnlocks, ++iUnlocks);
                D.Log("TimeTravelCheckMigratePreMultipleEras: Prehistoric Version={0}, timeTravelUnlocks={1}", se.Version, iUnlocks);
            }
        }
    }

    /// <summary>
    /// With time travel already unlocked it only shows the info prompt once; otherwise saves with
    /// reinvests, version 25, or a non-consumable purchase skip the tutorial and unlock time travel
    /// with the reason logged.
    /// </summary>
    public void TimeTravelCheckAutoUnlock()
    {
        bool bPromptShown = MySettings.Load(SaveKeys.timeTravelUnlocked, false);
        if (bPromptShown)
        {
            TimeTravelShowUnlockInfo();
            return;
        }

        if (_StatReinvests > 0 || _softwareVersion.Version >= 25.0f)
        {
            TaskSystem.Instance.SkipTutorial(true);
            TimeTravelUnlock("SaveGame had Reinvests>0 or Bitminer = 25");
            TimeTravelShowUnlockInfo();
            return;
        }

        if (_IAPAutoMinerLevel > 0 || _IAPCoinDoubler || _IAPHbDoubler)
        {
            TaskSystem.Instance.SkipTutorial(true);
            TimeTravelUnlock("SaveGame had non-consumable IAP");
            TimeTravelShowUnlockInfo();
            return;
        }
    }

    /// <summary>
    /// Marks the info as shown before checking bSupressPopup, so a suppressed call also uses it up.
    /// </summary>
    public void TimeTravelShowUnlockInfo(bool bSupressPopup = false)
    {
        bool bPromptShown = MySettings.Load(SaveKeys.timeTravelUnlockPrompt, false);

        if (bPromptShown) return;
        MySettings.Save(SaveKeys.timeTravelUnlockPrompt, true);

        if (bSupressPopup) return;

        SoundManager.PlaySound(SoundName.fanfare2, 1f, 1f);

        string line = "Based on your prior play, the\nTime Travel app has been automatically unlocked in your smartphone!";

        PopupWindow.Instance.Show(PopupWindowStyle.Phone, "TIME TRAVEL UNLOCKED", 
            line, "App-Icon-TimeTravelBig", string.Empty, "SWEET!", string.Empty, delegate(int btnID, string str)
            {

            });
    }

    /// <summary>
    /// Returns false when already unlocked; otherwise logs the reason, keeps it in a debug pref,
    /// unlocks with one credit, badges the app and marks migration done so the migration adds no
    /// further credits.
    /// </summary>
    public bool TimeTravelUnlock(string Reason)
    {
        if (MySettings.Load(SaveKeys.timeTravelUnlocked, false))
            return false;
        MyFlurry.LogEvent(FlurryEvent.TimeTravelUnlock, FlurryParams.Result, Reason);
        PlayerPrefs.SetString("DEBUG_TimeTravelReason", Reason);

        MySettings.Save(SaveKeys.timeTravelUnlocked, true);
        AppTimeTravel.Instance.BadgeEnable(true);

        MySettings.Save(SaveKeys.timeTravelUnlocks, 1);
        MySettings.Save(SaveKeys.timeTravelMigrationMultipleEras, true);
        return true;
    }

    /// <summary>
    /// After the phone closes, boxes wait at least 2 s and events 3 s, queued speech shows, a cloud
    /// save is tried and the snow check restarts unless time travel is under way.
    /// </summary>
    public void OnClosePhone()
    {
        BoxEnsureTime(2f);
        SoundManager.Instance.OnClosePhone();
        SpeechBubble.Instance.ShowNext();

        if (_DebugFastMode)
        {
            Invoke("BoxSpawnCheck", 0.1f);
        }

        EventEnsureTime(3);

        AppCloudSave.Instance.CloudSaveAttempt(false, false);

        if (!TimeTravelSequence.isTraveling)
        {
            StartCoroutine("OnEventSnowCheckCR");
        }
    }

    /// <summary>
    /// Stops the snow check coroutine, which works because it is started by name, and hides the
    /// snow.
    /// </summary>
    public void OnSnowStop()
    {
        StopCoroutine("OnEventSnowCheckCR");
        _particleSnow.gameObject.SetActive(false);
    }

    /// <summary>
    /// After a second, unless the phone, time travel or an event is in the way, starts snow when an
    /// active upgrade at level -500 exists. The particles start at y 495 and move to 520 a frame
    /// later. On the first snow, or a 1 in 10 draw after that, a remark follows 4 s later if no
    /// bubble is showing.
    /// </summary>
    IEnumerator OnEventSnowCheckCR()
    {
        yield return new WaitForSeconds(1f);

        if (SmartPhone.Instance.isPhoneOpen)
        {
            yield break;
        }


        if (TimeTravelSequence.isTraveling)
        {
            yield break;
        }

        if (RandomEvent.Instance.isVisible)
        {
            yield break;
        }

        foreach (UpgradeEntry ue in GameDB.Instance._dbUpgrade)
        {
            if ((ue.level == -500) && ue.isActive)
            {
                _particleSnow.gameObject.SetActive(true);
                _particleSnow.transform.localPosition = new Vector3(0f, 495.0f, 0f);

                _particleSnow.Play();
                yield return new WaitForEndOfFrame();
                _particleSnow.transform.localPosition = new Vector3(0f, 520.0f, 0f);
                yield return new WaitForSeconds(1);

                D.LogD("Starting Snow! duration={0} isPlaying={1} time={2}", _particleSnow.duration, _particleSnow.isPlaying, _particleSnow.time);

                if (!SpeechBubble.Instance.isVisible)
                {
                    if (MySettings.Load(SaveKeys.firstEventSnow, true) || UnityEngine.Random.Range(0, 10) == 1)
                    {
                        yield return new WaitForSeconds(4);
                        MySettings.Save(SaveKeys.firstEventSnow, false);
                        SpeechBubble.Show("How is it snowing in here?!");
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Charges the price, shows flavour text and news for the first unit, raises quantity and
    /// price, logs milestones at 5, 10, 25, 50 and 100, recomputes income and saves the entry.
    /// oldCurrentTotal is read before the purchase so OnFirstPurchase runs when base income was
    /// zero.
    /// </summary>
    public bool Inv_Buy(InvestmentEntry ie)
    {
        if (!BitcoinCheck(ie.price))
        {
            return false;
        }
        
        BitcoinChange(-ie.price);
        SoundManager.PlaySound(SoundName.CashRegister, 1f, 1f);

        // First purchase check
        BigInteger oldCurrentTotal = _biPassiveBTCBase;

        if (ie.qty == 0)
        {
            // Speech bubble on first purchase of investment
            SpeechBubble.Show(ie.row._flavorline);
            NewsTicker.Instance.OnNewInvestment(ie);
        }
      
        Inv_BuyMath(ie);

        switch (ie.qty)
        {
            case 5:
            case 10:
            case 25:
            case 50:
            case 100:
                MyFlurry.LogEvent(FlurryEvent.InvestBuy, FlurryParams.Name, ie.name, FlurryParams.Qty, ie.qty.ToString());
                break;
        }

        CalculatePassiveBTC();
        ie.Save();
        AppNotifications.Instance.ResetLocalNotifications();

        if (oldCurrentTotal == 0)
        {
            OnFirstPurchase();
        }

        TaskSystem.Instance.CheckTaskComplete();
        AchievementSystem.Instance.OnPurchase(ie);

        return true;
    }

    /// <summary>
    /// Adds one unit and multiplies the price by a factor that falls by InvestmentMultiplierStep
    /// per unit owned, floored at InvestmentMultiplierLow; with High 1.2, Step 0.01 and Low 1.1,
    /// the third unit applies 1.18. The price is then rounded by RoundTo3DigitValue, and 666
    /// becomes 667.
    /// </summary>
    private void Inv_BuyMath(InvestmentEntry ie)
    {
        ie.qty++;
        BigNum2.BigFloat bfCost = BF.FromBigInt(ie.price);
        float fBase = GameVars.InvestmentMultiplierHigh - ((ie.qty - 1) * GameVars.InvestmentMultiplierStep);
        if (fBase < GameVars.InvestmentMultiplierLow)
        {
            fBase = GameVars.InvestmentMultiplierLow;
        }

        ie.price = BF.ToBigInt(bfCost * BF.num(fBase));
        ie.price = QuameFen.RoundTo3DigitValue(ie.price);

        if (ie.price == 666) ie.price = 667;
    }

    /// <summary>
    /// Cost is upgradeCost, plus OfflineCostAddAfter25 once the level reaches OfflineLevelMax;
    /// upgrades stop at CurrentOfflineLevelMax. HyperbitCheck plays the error and offers more when
    /// short, then HyperbitSpend charges without its sound, because the success sound plays here.
    /// </summary>
    public bool Inv_Upgrade(InvestmentEntry ie, GameObject spawnPoint)
    {
        int cost = ie.upgradeCost;

        if (ie.offlineLevel >= GameVars.OfflineLevelMax)
        {
            cost += GameVars.OfflineCostAddAfter25;
        }

        if (ie.offlineLevel >= GameVars.CurrentOfflineLevelMax)
        {
            SoundManager.PlaySound(SoundName.UIError, 1f, 1f);
            return false;
        }

        if (!Instance.HyperbitCheck(cost, true, IAPSource.Assets))
        {
            return false;
        }

        if (!Instance.HyperbitSpend(HyperbitSpendType.InvestUpgrade, cost, true, spawnPoint))
        {
            return false;
        }

        SoundManager.PlaySound(SoundName.HyperbitSuccess, 1f, 1f);

        ie.offlineLevel += 1;
        ie.Save();

        MyFlurry.LogEvent(FlurryEvent.InvestUpgrade, FlurryParams.Name, ie.name, FlurryParams.Level, ie.offlineLevel.ToString());

        AppNotifications.Instance.ResetLocalNotifications();

        TaskSystem.Instance.CheckTaskComplete();

        AchievementSystem.Instance.OnUpgradeInv();

        return true;
    }

    /// <summary>
    /// Counts the loss, then rebuilds the investment one unit short: base price and value, then qty
    /// - 1 replayed purchases, so 5 owned becomes 4 at the price 4 purchases give. Offline level is
    /// kept, and an entry with 0 owned stays at 0.
    /// </summary>
    public void Inv_Lose(InvestmentEntry ie)
    {
        MySettings.Save(SaveKeys.statLoseInvestment, _StatLoseInvestment += 1);
        AchievementSystem.Instance.OnLoseInvestment();

        int qtyLeft = ie.qty - 1;
        ie.qty = 0;
        ie.price = ie.basePrice;
        ie.value = ie.baseVal;

        for (int i = 0; i < qtyLeft; i++)
        {
            Inv_BuyMath(ie);
        }

        ie.menuItem.UpdateItem();

        CalculatePassiveBTC();
        ie.Save();
    }

    /// <summary>
    /// Returns the era to a fresh start: cloud save, counters, balance and staged changes,
    /// in-flight coins, investments (offline levels kept with a permanent offline purchase), this
    /// era's non-pet upgrades and the first software version. At version 25 or above it counts as a
    /// reinvest, raising the bonus, enabling the spin and logging. It then saves, reloads the room
    /// and shows a summary; Share is button 1, any other button continues tasks.
    /// </summary>
    public void ResetGame(bool bReinvest)
    {
        AppCloudSave.Instance.CloudSaveAttempt(false, true);
        TimeSpan timeSpan = TimeSpan.FromSeconds(_StatTimeOnlineThisEraReinvest);
        string pPlayTimeReal = QuameFen.TimeSpanString(timeSpan);

        timeSpan = TimeSpan.FromSeconds(_StatTimeOnlineThisEra);
        string pPlayTimeEra = QuameFen.TimeSpanString(timeSpan);

        MySettings.Save(SaveKeys.roomChanged, 0);
        MySettings.Save(SaveKeys.statResets, ++_StatResets);
        MySettings.Save(SaveKeys.investLastScrollY, 0);
        AppInvestments.Instance._haveScrolledToSaved = false;

        // Minutes in this reinvest span, taken before the counter is zeroed.
        double dTotalMin = _StatTimeOnlineThisEraReinvest/60f;

        _StatMiningTapsThisSession = 0;
        _StatTimeOnlineThisEraReinvest = 0;
        _currentBTC = 0;
        _biAddValues.Clear();

        // The reinvest count rises before CalculatePassiveBTC below, so the new bonus applies to
        // the fresh start.
        if (_softwareVersion.Version >= 25.0f)
        {
            MySettings.Save(SaveKeys.statResetsWithBonus, ++_StatReinvests);
            SpinDaily(true);
            MyAnalytics.DesignEvent(string.Format("{0}:Reinvests", EraManager.currentEra), _StatReinvests);
            switch (_StatReinvests)
            {
                case 1:
                case 5:
                case 10:
                case 25:
                case 50:
                case 100:
                case 250:
                case 500:
                case 1000:
                    MyAnalytics.DesignEvent(string.Format("{0}:RITime{1}", EraManager.currentEra, _StatReinvests), (float)dTotalMin);
                    break;
            }

            OneSignal.SendTag("ResetsAt25", _StatReinvests.ToString());
            MyFlurry.LogEvent(FlurryEvent.ResetGame, FlurryParams.ResetAt25, "Yes", FlurryParams.CountAt25, _StatReinvests.ToString());

            string sPlayTimeEra = string.Format("{0:0.00}", dTotalMin);
            MyFlurry.LogEvent(FlurryEvent.Reinvest, FlurryParams.Era, EraManager.currentEra.ToString(), FlurryParams.Minutes, sPlayTimeEra, FlurryParams.Total, _StatReinvests.ToString());
        }
        else
        {
            MyFlurry.LogEvent(FlurryEvent.ResetGame, FlurryParams.ResetAt25, "No", FlurryParams.CountAt25, _StatReinvests.ToString());
        }
        
        LeanTween.cancelAll(false);
        PoolManager.Pools["Coins"].DespawnAll();
        OfflineRewards.Instance.ForfeitClaim();

        bool bOwnUpgrade = MenuItemStoreSupercharge.OwnOfflinePerm();
        foreach (InvestmentEntry ie in GameDB.Instance._dbInvestments)
        {
            ie.qty = 0;
            ie.value = ie.baseVal;
            ie.price = ie.basePrice;
            if (!bOwnUpgrade)
            {
                ie.offlineLevel = 0;
            }
            
            ie.menuItem.UpdateItem();
        }

        foreach (UpgradeEntry ue in GameDB.Instance._dbUpgrade)
        {
            // Skips level -1 rows and rows of other eras.
            if (ue.row._level == -1 || ue.row._era != (int)EraManager.currentEra)
            {
                continue;
            }

            if (ue.slot == UpgradeSlot.Pet)
            {
                continue;
            }

            ue._isActive = false;
            ue._isHidden = false;
            ue._isUnlocked = false;
            ue.UpdateMenuItems();
        }

        CalculatePassiveBTC();

        _softwareVersion = _ControllerGameDB._dbVersions[0];
        MySettings.Save(SaveKeys.softwareVersion, _softwareVersion.id);
        Software_SetTapValue();

        SettingsDBSaveAll();
        SettingsBalanceSave();

        AppUpgrades.Instance.UpdateSoftwareDisplay();
        AppUpgrades.Instance.ReloadRoom(true, true);
        AchievementSystem.Instance.OnResetGame();

        TaskSystem.Instance.OnResetGame();
        SoundManager.Instance.OnRoomChange();
        string msgBtnLeft, msgBtnRight, msgBtnBottom, msg, task, spriteName;

        if (!bReinvest)
        {
            msgBtnLeft = string.Empty;
            msgBtnRight = "OK!";
            msgBtnBottom = string.Empty;
            msg = "This time era has been Reset!";
            task = "TIME ERA RESET";
            spriteName = "Achiev-Reset";
        }
        else
        {
            msgBtnLeft = "SHARE";
            msgBtnRight = string.Empty;
            msgBtnBottom = "OK!";
            if (_StatReinvests < 2)
            {
                // Bonus percent from the modifier CalculatePassiveBTC and Software_SetTapValue
                // just recomputed, so 1.35 shows 35%.
                msg = string.Format(
                    "You have Reinvested!\n\nTIME PLAYED\n{3} era: {0}\nThis game: {1}\n\nNew Total Coin Bonus:\n{2:N0}%",
                    pPlayTimeEra, pPlayTimeReal, (_lastBonusLogged - 1) * 100, EraManager.currentEra);
            }
            else
            {
                msg = string.Format(
                    "You have Reinvested {4} times!\n\nTIME PLAYED\n{3} era: {0}\nThis game: {1}\n\nNew Total Coin Bonus:\n{2:N0}%",
                    pPlayTimeEra, pPlayTimeReal, (_lastBonusLogged - 1) * 100, EraManager.currentEra, _StatReinvests);
            }

            task = "REINVESTED";
            spriteName = "App-Icon-ReInvestBig";
        }

        NewsTicker.Instance.OnResetGame(msg);
        PopupWindow.Instance.Show(PopupWindowStyle.Phone, task, msg, spriteName, msgBtnLeft, msgBtnRight, msgBtnBottom, delegate (int btnID, string str)
            {
                if (btnID == 1)
                {
                    MySocial.Instance.ShareScreen(MySocial.ShareRoomSource.Reinvest);
                }
                else
                {
                    // The skip-unlock notice shows once, on the first close after a reinvest.
                    if (_StatReinvests > 0 && !MySettings.Load(SaveKeys.firstResetWithBonus, false))
                    {
                        PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "SKIP UNLOCKED", "You can now SKIP Tasks in the Tasks App!");
                        MySettings.Save(SaveKeys.firstResetWithBonus, true);
                    }
                    TaskSystem.Instance.CheckNextTask();
                }
            });
    }

    /// <summary>
    /// Shows the ad bar and tweens the popup layer up by the ad offset, nudging the phone down 2
    /// units, or restores both.
    /// </summary>
    public void OnBannerVisible(bool visible)
    {
        Vector3 vNewPos = Vector3.zero;
        if (visible)
        {
            _BottomAdBar.SetActive(true);
            vNewPos = new Vector3(0f, AdMoPubManager.xAdOffset, 0f);
            SmartPhone.Instance.transform.localPosition = new Vector3(0, -2, 0);

            MyAnalytics.DesignEvent("Ads:ShowBanner");
        }
        else
        {
            _BottomAdBar.SetActive(false);
            vNewPos = new Vector3(0f, 0f, 0f);
            SmartPhone.Instance.transform.localPosition = new Vector3(0, 0, 0);
        }

        HOTween.Kill(_AllPopupParent.transform);
        HOTween.To(_AllPopupParent.transform, 1.0f, new TweenParms().Ease(EaseType.EaseOutQuint).Prop("localPosition", vNewPos));
    }

    public void OnBannerAdPermOptInChange()
    {
        UpdateCoinBonuses();
    }

    /// <summary>
    /// Recomputes passive income and tap value from the current bonus modifier.
    /// </summary>
    public void UpdateCoinBonuses()
    {
        CalculatePassiveBTC();
        Software_SetTapValue();
    }

#region Hyperbit Conversion Helper Functions

    /// <summary>
    /// Coins per hyperbit: base income, at least 1, times 60 × HbMinuteWorth, i.e. HbMinuteWorth
    /// minutes of income; 200 per second at 5 minutes gives 60000.
    /// </summary>
    public BigInteger GetHyperbitBTCConversion()
    {
        BigInteger budget = _biPassiveBTCBase;
        if (budget < 1)
            budget = 1;

        return budget * (int)(60f * GameVars.HbMinuteWorth);
    }

    /// <summary>
    /// Seconds of income worth hb hyperbits, using the same 60 × HbMinuteWorth factor.
    /// </summary>
    public int GetHyperbitBTCModifier(int hb)
    {
        return ((int)(60f * GameVars.HbMinuteWorth)) * hb;
    }

    /// <summary>
    /// True when the balance covers hb; DebugAllFree returns true. When short it offers more: the
    /// upsell prompt if a random event is up, otherwise the hyperbit store.
    /// </summary>
    public bool HyperbitCheck(long hb, bool playErrorSound, IAPSource source)
    {
        if (GameVars.Instance.DebugAllFree)
        {
            return true;
        }
        if (_currentHyperbit < hb)
        {
            if (playErrorSound)
            {
                SoundManager.PlaySound(SoundName.UIError, 1f, 1f);
            }

            long lNeeded = hb - _currentHyperbit;

            string line = String.Format("You need {0} more hyperbits for that.\n\nGet more?", lNeeded);

            PopupWindow.Instance.Show(PopupWindowStyle.Phone, string.Empty, line, string.Empty,
                "NAH", string.Empty, "YES!",
                delegate (int btnID, string btnStr) 
                { 
                    if (btnID == 3)
                    {
                        if (RandomEvent.Instance.isVisible)
                        {
                            HyperbitUpsellPrompt(source);
                        }
                        else
                        {
                            SmartPhone.Instance.OpenExternalApp(BBAppSelection.StoreHyperbits);
                        }
                    }
                });

            return false;
        }

        return true;
    }

    /// <summary>
    /// Needs both store prices; if either is missing it buys the 50 pack directly. Otherwise button
    /// 3 buys 350 and button 1 buys 50.
    /// </summary>
    public void HyperbitUpsellPrompt(IAPSource source)
    {

        string hb50PriceStr = string.Empty;
        PurchasableItem item = MyIAP.GetItemDetails(IAPsku.Sku_Hb50);
        if (item != null && !string.IsNullOrEmpty(item.localizedPriceString))
        {
            hb50PriceStr = item.localizedPriceString;
        }

        string hb350PriceStr = string.Empty;
        item = MyIAP.GetItemDetails(IAPsku.Sku_Hb350);
        if (item != null && !string.IsNullOrEmpty(item.localizedPriceString))
        {
            hb350PriceStr = item.localizedPriceString;
        }

        if (string.IsNullOrEmpty(hb50PriceStr) || string.IsNullOrEmpty(hb350PriceStr))
        {
            MyIAP.PurchaseSku(IAPsku.Sku_Hb50, source);
            return;
        }

        string line = String.Format("\nGet 350 Hyperbits for only {0}" +
            "\nThat's 39% more Hyperbits!" +
            "\n\nAlso includes FREE Bling Bot pet!" +
            "\n\n\nOr get 50 Hyperbits for {1}",
                hb350PriceStr,
                hb50PriceStr);
        
        PopupWindow.Instance.Show(PopupWindowStyle.Main, "[X]BEST DEAL!!", line, "IconStore_BBot",
            "[blue]Get 50 Hb", string.Empty, "GET DEAL!",
            delegate (int btnID, string btnStr)
            {
                if (btnID == 3)
                {
                    MyIAP.PurchaseSku(IAPsku.Sku_Hb350, source);
                }
                
                if (btnID == 1)
                {
                    MyIAP.PurchaseSku(IAPsku.Sku_Hb50, source);
                }

            });
    }

    /// <summary>
    /// Fails with an error sound when short. Otherwise plays the sound and particles; under
    /// DebugAllFree nothing is charged, else the balance drops through HyperbitChange and the spend
    /// is logged with its type.
    /// </summary>
    public bool HyperbitSpend(HyperbitSpendType type, long hb, bool playSuccessSound, GameObject spawnPoint)
    {
        if (_currentHyperbit < hb && !GameVars.Instance.DebugAllFree)
        {
            SoundManager.PlaySound(SoundName.UIError, 1f, 1f);
            return false;
        }

        if (playSuccessSound)
        {
            SoundManager.PlaySound(SoundName.HyperbitSuccess, 1f, 1f);
        }

        if (spawnPoint != null)
        {
            Instance.ParticleHbBuy(spawnPoint, (int)hb);
        }

        if (GameVars.Instance.DebugAllFree)
        {
            return true;
        }

        HyperbitChange(CoinSourceType.spend, -hb);

        MyFlurry.LogEvent(FlurryEvent.HbSpend, FlurryParams.Amount, hb.ToString(), FlurryParams.Type, type.ToString());
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(
            GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink,
            "Hyperbits",
            hb,
            "NA",
            type.ToString()
                );

        return true;
    }

#endregion

    #region Settings Save/Load

    /// <summary>
    /// Leaves the major version at 0 off iOS; SettingsLoadAll turns notifications on by default
    /// while it is below 8. An OS string containing "9.3.2" gives version 9.3.2 and major 9.
    /// </summary>
    private void GetiOSVersion()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string pVer = SystemInfo.operatingSystem;
            // Takes the first dotted version number from the OS string; the digits before its
            // first dot are the major version.
            Match m = Regex.Match(pVer, @"\b([0-9][0-9]*.[0-9].*)\b");
            if (m.Success)
            {
                iOSVersionString = m.Groups[1].Value;
                iOSMajorVersion = Int32.Parse(m.Groups[1].Value.Split('.')[0]);
            }
        }

        if (iOSMajorVersion > 0)
        {
            D.LogD(String.Format("iOS Version: {0} iOSMajorVersion: {1}", iOSVersionString, iOSMajorVersion));
        }
    }

    /// <summary>
    /// Missing name or model becomes placeholder text before cleaning.
    /// </summary>
    private void GetDeviceNameAndModel()
    {
        Regex regexClean = new Regex("[^a-zA-Z0-9]");
        Regex regexDisplay = new Regex("[^a-zA-Z0-9 -]");

        string pName = SystemInfo.deviceName;
        if (String.IsNullOrEmpty(pName))
        {
            pName = "UnknownDeviceName";
        }

        _DeviceNameSafe = regexDisplay.Replace(pName, String.Empty);
        _DeviceNameSafeFileName = regexClean.Replace(pName, String.Empty);

        string pModel = SystemInfo.deviceModel;
        if (String.IsNullOrEmpty(pModel))
        {
            pModel = "UnknownDeviceModel";
        }

        _DeviceModelSafe = regexDisplay.Replace(pModel, String.Empty);
        _DeviceModelSafeFileName = regexClean.Replace(pModel, String.Empty);

        _DeviceNameSafe = _DeviceNameSafe.Truncate(64);
        _DeviceModelSafe = _DeviceModelSafe.Truncate(64);
        _DeviceModeliOSSafe = _DeviceModeliOSSafe.Truncate(64);

        _DeviceNameSafeFileName = _DeviceNameSafeFileName.Truncate(32);
        _DeviceModelSafeFileName = _DeviceModelSafeFileName.Truncate(32);
        _DeviceModeliOSSafeFileName = _DeviceModeliOSSafeFileName.Truncate(32);

        D.LogD("DeviceModel: {0} DeviceName: {1}", _DeviceModelSafe, _DeviceNameSafe);
    }

    /// <summary>
    /// Runs once; later calls return because _es2SettingsFile is set. Reads device info, builds the
    /// four storage configurations (the web player keeps all in prefs), initialises the database
    /// and email rewards, records this build, sets the number limits including the balance cap, and
    /// loads everything. DBInit precedes SettingsLoadAll, which fills the database entries.
    /// </summary>
    public void SettingsInit()
    {
        if (_es2SettingsFile != null)
        {
            return;
        }

        GetiOSVersion();
        GetDeviceNameAndModel();

        _es2SettingsFile = new ES2Settings();
        _es2SettingsPrefs = new ES2Settings();
        _es2SettingsEncryptFile = new ES2Settings();
        _es2SettingsEncryptPrefs = new ES2Settings();

        if (Application.isWebPlayer)
        {
            _es2SettingsFile.saveLocation = _es2SettingsPrefs.saveLocation = _es2SettingsEncryptFile.saveLocation = _es2SettingsEncryptPrefs.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
            _es2SettingsFile.encrypt = _es2SettingsPrefs.encrypt = _es2SettingsEncryptFile.encrypt = false;
            _es2SettingsEncryptPrefs.encrypt = true;
        }
        else
        {
            _es2SettingsFile.saveLocation = _es2SettingsEncryptFile.saveLocation = ES2Settings.SaveLocation.File;
            _es2SettingsPrefs.saveLocation = _es2SettingsEncryptPrefs.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;

            _es2SettingsFile.encrypt = _es2SettingsPrefs.encrypt = _es2SettingsEncryptFile.encrypt = false;
            _es2SettingsEncryptPrefs.encrypt = true;
        }

        _es2SettingsEncryptPrefs.encryptionPassword = "YOUR_ENCRYPTION_PASSWORD";

        _ControllerGameDB.DBInit();

        EmailRewards email = FindObjectOfType<EmailRewards>();
        email.Init();

        MySettings.Save(SaveKeys.lastPlayedVersionNew, _bundleVersion);
        MySettings.Save(SaveKeys.lastPlayedBundleCode, _bundleCode);

        _biOneBrontoBit = BigInteger.Parse("1000000000000000000000000000");
        _biTenBrontoBit = BigInteger.Parse("10000000000000000000000000000");
        _biBiggestNumberInGame = BigInteger.Parse("10000000000000000000000000000");

        SettingsLoadAll(false);
    }

    /// <summary>
    /// Loads persisted settings into fields and statics. Owning the hyperbit doubler sets the
    /// larger daily cap. On era change balance and play counters are zeroed first, because the
    /// loads below default to current values. The software index falls back to 0 when out of range.
    /// Tap value is set before the balance and database loads, which recompute passive income.
    /// </summary>
    private void SettingsLoadAll(bool bChangedEra)
    {
        int rand = UnityEngine.Random.Range(1000, 100000);
        _MainSeed = MySettings.Load(SaveKeys.mainSeed, rand);
        // A stored seed equal to the draw is saved again, which is harmless; otherwise the draw
        // was the default and gets saved.
        if (_MainSeed == rand)
        {
            MySettings.Save(SaveKeys.mainSeed, _MainSeed);
        }

        SoundManager.isMusicEnabled = !MySettings.Load(SaveKeys.MusicMuted, false);
        SoundManager.isSoundEnabled = !MySettings.Load(SaveKeys.SoundMuted, false);

        if (GameVars.Instance.DebugMode && SoundManager.isMusicEnabled)
        {
            SoundManager.Instance.MusicToggle();
        }

        // Notifications default on below iOS major 8, including every non-iOS platform where the
        // major stays 0; remote notifications default off on iOS and on elsewhere.
        AppNotifications.isNotificationEnabled = MySettings.Load(SaveKeys.settingNotifications, iOSMajorVersion < 8);
        AppNotifications.isRemoteNotificationEnabled = Application.platform == RuntimePlatform.IPhonePlayer ? MySettings.Load(SaveKeys.settingRemoteNotifications, false) : MySettings.Load(SaveKeys.settingRemoteNotifications, true);
        EmailRewards.isEnabled = MySettings.Load(SaveKeys.settingsEmailRewards, true);

        _isFirstPlay = MySettings.Load(SaveKeys.firstPlay, true);

        AppFreeStuff.isBannerAdEnabled = MySettings.Load(SaveKeys.freeStuffBannerAds, false);

        RandomEvent._PremiumVideoCount = MySettings.Load(SaveKeys.premiumVideoCount, 0);

        EmailRewards._VideoViewCount = MySettings.Load(SaveKeys.emailVideoCount, 0);
        EmailRewards._AdViewCount = MySettings.Load(SaveKeys.emailAdCount, 0);
        EmailRewards._BannerViewCount = MySettings.Load(SaveKeys.emailBannerCount, 0);
        EmailRewards._EmailPushPrompt = MySettings.Load(SaveKeys.emailPushPrompt, false);
        EmailRewards._EmailInvitePrompt = MySettings.Load(SaveKeys.emailInvitePrompt, false);

        _IAPAutoMinerLevel = MySettings.Load(SaveKeys.IAPAutoMinerLevel, 0);
        _IAPHbDoubler = MySettings.Load(SaveKeys.IAPHbDoubler, false);
        _IAPCoinDoubler = MySettings.Load(SaveKeys.IAPCoinDoubler, false);
        _IAPCat = MySettings.Load(SaveKeys.IAPCat, false);
        _IAPPermOffline1 = MySettings.Load(SaveKeys.IAPOfflinePerm1, false);
        _IAPPermOffline2 = MySettings.Load(SaveKeys.IAPOfflinePerm2, false);
        _IAPPermOffline3 = MySettings.Load(SaveKeys.IAPOfflinePerm3, false);

        _IAPAutoMinerEnabled = MySettings.Load(SaveKeys.IAPAutoMinerEnabled, true);

        if (_IAPHbDoubler)
        {
            _lHBCap = GameVars.HyperbitCapIAP;
        }
        else
        {
            _lHBCap = GameVars.HyperbitCapNormal;
        }

        if (bChangedEra)
        {
            _currentBTC = 0;
            _StatTimeOnlinePlayed = 0;
            _StatTimeOnlineThisEra = 0;
            _StatTimeOnlineThisEraReinvest = 0;
            _StatBoxesOpen = 0;
            _StatMiningTapsAllTime = 0;
            _StatMiningTapsThisSession = 0;
            _StatTasksCompleted = 0;

            _biTapTaskValue = 0;
        }


        int iVersionIndex = MySettings.Load(SaveKeys.softwareVersion, 0);
        if (iVersionIndex < 0 || iVersionIndex >= _ControllerGameDB._dbVersions.Count)
        {
            iVersionIndex = 0;
        }

        _softwareVersion = _ControllerGameDB._dbVersions[iVersionIndex];

        _StatLoseInvestment = MySettings.Load(SaveKeys.statLoseInvestment, 0);
        _StatResets = MySettings.Load(SaveKeys.statResets, 0);
        _StatReinvests = MySettings.Load(SaveKeys.statResetsWithBonus, 0);
        _StatUnboxedHbAllTime = MySettings.Load(SaveKeys.statUnboxedHbAllTime, 0L);

        Software_SetTapValue();

        SettingsBalanceLoad();
        SettingsDBLoad();
    }

    private string SettingsKeyIntStr(SaveKeys sk)
    {
        return ((int)sk).ToString();
    }

    /// <summary>
    /// Writes balances in the older gamesav.dat format keyed by SaveKeys numbers;
    /// SettingsBalanceLoad migrates that file and deletes it.
    /// </summary>
    public void SettingsBalanceSaveOld()
    {
        using (var writer = ES2Writer.Create("gamesav.dat", _es2SettingsFile))
        {
            writer.Write(_currentBTC.ToByteArray(), SettingsKeyIntStr(SaveKeys.currentBTC));

            writer.Write(_StatTimeOnlinePlayed, SettingsKeyIntStr(SaveKeys.statTimeOnlinePlayed));
            writer.Write(_StatBoxesOpen, SettingsKeyIntStr(SaveKeys.statBoxOpens));
            writer.Write(_StatMiningTapsAllTime, SettingsKeyIntStr(SaveKeys.statMiningTaps));
            writer.Write(_StatMiningTapsThisSession, SettingsKeyIntStr(SaveKeys.statMiningTapsSession));

            writer.Write(_StatTasksCompleted, SettingsKeyIntStr(SaveKeys.statTasksCompleted));
            writer.Write(_biTapTaskValue.ToByteArray(), SettingsKeyIntStr(SaveKeys.currentBTCTaskTap));

            writer.Save();
        }
    }

    /// <summary>
    /// Saves balance, tap total and play counters, then flushes to disk.
    /// </summary>
    public void SettingsBalanceSave()
    {
        MySettings.Save(SaveKeys.currentBTC, _currentBTC);
        MySettings.Save(SaveKeys.currentBTCTaskTap, _biTapTaskValue);

        MySettings.Save(SaveKeys.statTimeOnlinePlayed, _StatTimeOnlinePlayed);
        MySettings.Save(SaveKeys.statTimeOnlineThisEra, _StatTimeOnlineThisEra);
        MySettings.Save(SaveKeys.statTimeOnlineThisEraReinvest, _StatTimeOnlineThisEraReinvest);
        MySettings.Save(SaveKeys.statMiningTaps, _StatMiningTapsAllTime);
        MySettings.Save(SaveKeys.statMiningTapsSession, _StatMiningTapsThisSession);

        MySettings.SaveToDisk();
    }

    /// <summary>
    /// Each load defaults to the current value, so values just read from an old file survive where
    /// the new store has none. Missing era time falls back to total play in Modern, and reinvest
    /// time to era time. Hyperbits come from encrypted prefs, followed by the one-time check.
    /// </summary>
    public void SettingsBalanceLoadNew()
    {
        _currentBTC = MySettings.Load(SaveKeys.currentBTC, _currentBTC);

        _StatTimeOnlinePlayed = MySettings.Load(SaveKeys.statTimeOnlinePlayed, _StatTimeOnlinePlayed);
        _StatTimeOnlineThisEra = MySettings.Load(SaveKeys.statTimeOnlineThisEra, _StatTimeOnlineThisEra);
        _StatTimeOnlineThisEraReinvest = MySettings.Load(SaveKeys.statTimeOnlineThisEraReinvest, _StatTimeOnlineThisEraReinvest);

        //This is the first era
        if (_StatTimeOnlineThisEra == 0 && EraManager.currentEra == GameEra.Modern)
        {
            _StatTimeOnlineThisEra = _StatTimeOnlinePlayed;
        }

        if (_StatTimeOnlineThisEraReinvest == 0)
        {
            _StatTimeOnlineThisEraReinvest = _StatTimeOnlineThisEra;
        }

        _StatBoxesOpen = MySettings.Load(SaveKeys.statBoxOpens, _StatBoxesOpen);
        _StatMiningTapsAllTime = MySettings.Load(SaveKeys.statMiningTaps, _StatMiningTapsAllTime);
        _StatMiningTapsThisSession = MySettings.Load(SaveKeys.statMiningTapsSession, _StatMiningTapsThisSession);
        _StatTasksCompleted = MySettings.Load(SaveKeys.statTasksCompleted, _StatTasksCompleted);
        _biTapTaskValue = MySettings.Load(SaveKeys.currentBTCTaskTap, _biTapTaskValue);

        _currentHyperbit = SettingLoadPrefsEnc(SaveKeys.currentHyperbit, _currentHyperbit);
        HbCheatCheck(false);
    }

    /// <summary>
    /// Toggles the 10-second income measurement.
    /// </summary>
    public void Debug_TimeMoney()
    {
        _debugTimeMoney = !_debugTimeMoney;

        D.LogD("Stopping Timer");
        StopCoroutine(Debug_TimeMoneyCR());
        if (_debugTimeMoney)
            StartCoroutine(Debug_TimeMoneyCR());
    }

    /// <summary>
    /// Compares balance growth over 10 s with the expected passive rate; accuracy is expected
    /// divided by measured, as a percent. After OK it measures again while the toggle is on.
    /// </summary>
    IEnumerator Debug_TimeMoneyCR()
    {
        _debugTimeMoney = true;
        D.LogD("Starting Timer - 10 Seconds");

        float timeStart = Time.time;
        BigInteger biStart = Instance._currentBTC;
        yield return new WaitForSeconds(10);

        if (!_debugTimeMoney)
        {
            yield break;
        }

        BigInteger biEnd = Instance._currentBTC;
        float timeDiff = Time.time - timeStart;
        BigInteger biMade = biEnd - biStart;

        BigNum2.BigFloat bfPerSec = BF.FromBigInt(biMade) / BF.num(timeDiff);
        BigInteger biPerSec = BF.ToBigInt(bfPerSec);

        string sMade = QuameFen.SizeSuffixBig(biEnd - biStart, "{0:0.##}");
        string sPerSec = QuameFen.SizeSuffixBig(biPerSec, "{0:0.##}");
        string sPerSecReal = QuameFen.SizeSuffixBig(Instance._biPassiveBTCAdjusted, "{0:0.##}");
        BigNum2.BigFloat bfAccuracy = BF.FromBigInt(Instance._biPassiveBTCAdjusted) / bfPerSec;
        double dAccuracy = double.Parse(bfAccuracy.ToString()) * 100;

        string results = String.Format("Elapsed Time: {0:0.00} secs\nMoney Made: {1}\nSpeed: {2}/sec\nTarget: {3}/sec\n\nAccuracy: {4:0.00}%",
            timeDiff, sMade, sPerSec, sPerSecReal, dAccuracy);

        string msg = String.Format("Money Timer Results:\n\n{0}", results);
        PopupWindow.Instance.Show(PopupWindowStyle.Main, "DEBUG", msg, string.Empty, string.Empty, "OK!", string.Empty, delegate(int btnID2, string result2)
        {
            if (_debugTimeMoney)
                StartCoroutine(Debug_TimeMoneyCR());
        });
    }

    /// <summary>
    /// Debug: clears buffs, free stuff, balances, hyperbits, stats, upgrades, reinvests and
    /// achievements, runs a plain reset, then on CLOSE deletes first-play and task keys, locks time
    /// travel and quits.
    /// </summary>
    public void Debug_FreshEra()
    {
        Instance.BuffPassiveDone();

        AppFreeStuff.Instance.Debug_ResetAllFreeStuff();

        _currentBTC = 0;
        _StatTimeOnlinePlayed = 0;
        _StatTimeOnlineThisEra = 0;
        _StatTimeOnlineThisEraReinvest = 0;
        _currentHyperbit = 0;
        SettingSavePrefsEnc(SaveKeys.currentHyperbit, _currentHyperbit);

        _StatBoxesOpen = 0;
        MySettings.Save(SaveKeys.statBoxOpens, _StatBoxesOpen);
        _StatMiningTapsAllTime = 0;
        _StatMiningTapsThisSession = 0;

        _StatTasksCompleted = 0;
        MySettings.Save(SaveKeys.statTasksCompleted, _StatTasksCompleted);
        _biTapTaskValue = 0;

        List<UpgradeEntry> ulist = _ControllerGameDB._dbUpgrade;
        foreach (UpgradeEntry ue in ulist)
        {
            ue.Lock(false);
        }

        SettingsBalanceSave();

        _StatReinvests = 0;
        _StatResets = 0;
        MySettings.Save(SaveKeys.statResetsWithBonus, _StatReinvests);
        MySettings.Save(SaveKeys.statResets, _StatResets);

        AchievementSystem.Instance.Debug_LockEverything();

        ResetGame(false);

        PopupWindow.Instance.Show(PopupWindowStyle.Main, "RESTART APP", "Hit close to save changes and close app.\n\nAchievement syncing will be disabled.",
            string.Empty, string.Empty, "CLOSE", string.Empty, delegate (int a, string b)
            {
                _StatReinvests = 0;
                _StatResets = 0;
                MySettings.Save(SaveKeys.statResetsWithBonus, _StatReinvests);
                MySettings.Save(SaveKeys.statResets, _StatResets);
                MySettings.Delete( SaveKeys.firstPlay );
                MySettings.Save( SaveKeys.syncAchievementDisabled, true );

                D.Log("Deleteing Tasks");
                MySettings.Delete(SaveKeys.highestTaskCompleted);
                MySettings.Delete(SaveKeys.taskStageCompleted);
                MySettings.Delete(SaveKeys.taskGenType);
                MySettings.Delete(SaveKeys.taskGenGoalItem);
                MySettings.Delete(SaveKeys.taskGenGoalTotal);
                MySettings.Delete(SaveKeys.taskGenGoalTotalBig);
                MySettings.Delete(SaveKeys.taskGenGoalVersion);
                MySettings.Delete(SaveKeys.taskGenGoalCoinTotal);
                MySettings.Delete(SaveKeys.taskGenGoalReward);
                MySettings.Delete(SaveKeys.taskGenGoalRewardType);

                Debug_TimeTravelLock();
                MySettings.SaveToDisk();

                Application.Quit();
            });
    }

    /// <summary>
    /// Debug: sets the second-to-last software version, refused at 25 or above, and runs unlock
    /// checks with fast upgrades on for that call only.
    /// </summary>
    public void Debug_Jump246()
    {
        if (_softwareVersion.Version >= 25.0f)
        {
            string msg = "Can't downgrade from 25.0, please Reinvest first";
            PopupWindow.Instance.Show(PopupWindowStyle.Main, "DEBUG", msg, string.Empty, string.Empty, "OK!", string.Empty, delegate (int btnID2, string result2)
            {

            });
            return;
        }

        if (SmartPhone.Instance.isPhoneOpen)
        {
            SmartPhone.Instance.Click_Home();
        }
        
        _softwareVersion = GameDB.Instance._dbVersions[GameDB.Instance._dbVersions.Count - 2];
        UpdateCoinBonuses();

        bool bFast = GameVars.Instance.DebugFastUpgrade;
        GameVars.Instance.DebugFastUpgrade = true;
        AppUpgrades.Instance.CheckNewUnlocks();
        GameVars.Instance.DebugFastUpgrade = bFast;
    }

    public void Debug_TimeTravelLock()
    {
        TimeTravelReset();
    }

    /// <summary>
    /// Deletes every time-travel key and flushes to disk.
    /// </summary>
    public void TimeTravelReset()
    {
        MySettings.Delete(SaveKeys.firstTimeTravel);
        MySettings.Delete(SaveKeys.timeTravelUnlocked);
        MySettings.Delete(SaveKeys.timeTravelPrompts);
        MySettings.Delete(SaveKeys.timeTravelUnlockPrompt);
        MySettings.Delete(SaveKeys.timeTravelMigrationMultipleEras);
        MySettings.Delete(SaveKeys.timeTravelUnlocks);
        MySettings.Delete(SaveKeys.timeTravelPrehistoricUnlocked);
        MySettings.Delete(SaveKeys.timeTravelFuturetopiaUnlocked);
        MySettings.Delete(SaveKeys.timeTravelLastUnlocked);

        MySettings.SaveToDisk();
    }

    /// <summary>
    /// Debug: marks time travel unlocked and travelled but removes the unlock count, era unlocks
    /// and migration flag.
    /// </summary>
    public void Debug_TimeTravelLock2()
    {
        MySettings.Save(SaveKeys.timeTravelUnlocked, true);
        MySettings.Save(SaveKeys.timeTravelUnlockPrompt, true);

        MySettings.Save(SaveKeys.firstTimeTravel, false);
        MySettings.Delete(SaveKeys.timeTravelUnlocks);
        MySettings.Delete(SaveKeys.timeTravelPrehistoricUnlocked);
        MySettings.Delete(SaveKeys.timeTravelFuturetopiaUnlocked);
        MySettings.Delete(SaveKeys.timeTravelMigrationMultipleEras);
        MySettings.Delete(SaveKeys.timeTravelLastUnlocked);
    }

    /// <summary>
    /// Runs once: the flag is saved before the check. A threshold from 9010 to 9199 is drawn; a
    /// balance above three times it drops to 80-119, one above the threshold to 800-1199. With
    /// threshold 9100, 30000 becomes about 100 and 15000 about 1000.
    /// </summary>
    private void HbCheatCheck(bool legacyiOSCheck)
    {
        bool res = MySettings.Load(SaveKeys.firstHbCheatCheck, false);
        if (res)
        {
            return;
        }

        MySettings.Save(SaveKeys.firstHbCheatCheck, true);

        int iLowCheck = 9000;
        long hyperbitBase, hyperbitHigh;

        hyperbitBase = UnityEngine.Random.Range(iLowCheck + 10, iLowCheck + 200);
        hyperbitHigh = hyperbitBase * 3;
        
        if (_currentHyperbit > hyperbitBase)
        {
            if (_currentHyperbit > hyperbitHigh)
            {
                _currentHyperbit = UnityEngine.Random.Range(80, 120);
            }
            else if (_currentHyperbit > hyperbitBase)
            {
                _currentHyperbit = UnityEngine.Random.Range(800, 1200);
            }

            SettingSavePrefsEnc(SaveKeys.currentHyperbit, _currentHyperbit);
        }
    }

    /// <summary>
    /// Migrates an old gamesav.dat when present: each tag that parses as a SaveKeys number is read,
    /// then the new loader runs, keeping those values where the new store has none, and the old
    /// file is flushed and deleted. Read errors are logged and migration continues. Without the
    /// file it loads the new store only.
    /// </summary>
    public void SettingsBalanceLoad()
    {
        if (!ES2.Exists("gamesav.dat", _es2SettingsFile))
        {
            SettingsBalanceLoadNew();
            HyperbitUpdate();
            return;
        }

        try
        {
            using (var loader = ES2Reader.Create("gamesav.dat", _es2SettingsFile))
            {
                string[] tags = loader.GetTags();
                
                foreach (string tag in tags)
                {
                    int val;
                    if (!int.TryParse(tag, out val))
                    {
                        continue;
                    }
                    SaveKeys sk = (SaveKeys) val;

                    switch (sk)
                    {
                        case SaveKeys.currentBTC:
                            _currentBTC = new BigInteger(loader.ReadArray<Byte>(tag));
                            break;
                        case SaveKeys.statTimeOnlinePlayed:
                            _StatTimeOnlinePlayed = loader.Read<double>(tag);
                            break;
                        case SaveKeys.statBoxOpens:
                            _StatBoxesOpen = loader.Read<long>(tag);
                            break;
                        case SaveKeys.statMiningTaps:
                            _StatMiningTapsAllTime = loader.Read<long>(tag);
                            break;
                        case SaveKeys.statMiningTapsSession:
                            _StatMiningTapsThisSession = loader.Read<long>(tag);
                            break;
                        case SaveKeys.statTasksCompleted:
                            _StatTasksCompleted = loader.Read<long>(tag);
                            break;
                        case SaveKeys.currentBTCTaskTap:
                            _biTapTaskValue = new BigInteger(loader.ReadArray<Byte>(tag));
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("SettingsBalanceLoad error: " + e);
        }

        SettingsBalanceLoadNew();

        MySettings.SaveToDisk();
        HyperbitUpdate();

        ES2.Delete("gamesav.dat", _es2SettingsFile);
    }

    /// <summary>
    /// Old per-row format: investments under b&lt;rowID&gt;_, upgrades under u&lt;legacyID&gt;_.
    /// </summary>
    public void SettingsDBSaveOld()
    {
        using (var writer = ES2Writer.Create("dbsav.dat", _es2SettingsFile))
        {
            string tag;
            foreach (InvestmentEntry ie in _ControllerGameDB._dbInvestments)
            {
                tag = String.Format("b{0}_", ie.rowID);
                writer.Write(ie.qty, tag + "qty");
                writer.Write(ie.offlineLevel, tag + "offlineLevel");
                writer.Write(ie.price.ToByteArray(), tag + "price");
            }

            foreach (UpgradeEntry ue in _ControllerGameDB._dbUpgrade)
            {
                tag = String.Format("u{0}_", ue.legacyID);
                writer.Write(ue.isActive, tag + "isActive");
                writer.Write(ue.isUnlocked, tag + "isUnlocked");
                writer.Write(ue.isHidden, tag + "isHidden");
            }

            writer.Save();
        }
        D.Log("DB Saved!");
    }

    /// <summary>
    /// Migrates an old dbsav.dat like SettingsBalanceLoad: reads each key present, the price only
    /// for owned investments, then the new per-row store overrides and the file is deleted. Without
    /// the file it loads the new store and recomputes income.
    /// </summary>
    public void SettingsDBLoad()
    {
        if (!ES2.Exists("dbsav.dat", _es2SettingsFile))
        {
            SettingsDBLoadNew();
            CalculatePassiveBTC();
            return;
        }

        try
        {
            using (var loader = ES2Reader.Create("dbsav.dat", _es2SettingsFile))
            {
                string tag;
                string key;

                string[] tags = loader.GetTags();
                List<string> tagsList = new List<string>(tags);

                foreach (InvestmentEntry ie in _ControllerGameDB._dbInvestments)
                {
                    tag = String.Format("b{0}_", ie.rowID);

                    key = tag + "qty";
                    if (tagsList.Contains(key))
                    {
                        ie.qty = loader.Read<int>(key);
                    }

                    key = tag + "offlineLevel";
                    if (tagsList.Contains(key))
                    {
                        ie.offlineLevel = loader.Read<int>(key);
                    }

                    if (ie.qty > 0)
                    {
                        key = tag + "price";
                        if (tagsList.Contains(key))
                        {
                            ie.price = new BigInteger(loader.ReadArray<Byte>(key));
                        }
                    }

                    if (ie.menuItem != null)
                    {
                        ie.menuItem.UpdateItem();
                    }
                }

                foreach (UpgradeEntry ue in _ControllerGameDB._dbUpgrade)
                {
                    tag = String.Format("u{0}_", ue.legacyID);

                    key = tag + "isUnlocked";
                    if (tagsList.Contains(key))
                        ue._isUnlocked = loader.Read<bool>(key);

                    key = tag + "isActive";
                    if (tagsList.Contains(key))
                        ue._isActive = loader.Read<bool>(key);

                    key = tag + "isHidden";
                    if (tagsList.Contains(key))
                        ue._isHidden = loader.Read<bool>(key);

                    ue.UpdateMenuItems();
                }
            }

            CalculatePassiveBTC();
        }
        catch (Exception e)
        {
            Debug.LogError("SettingsDBLoad error: " + e);
        }

        SettingsDBLoadNew();
        MySettings.SaveToDisk();

        ES2.Delete("dbsav.dat", _es2SettingsFile);
    }

    /// <summary>
    /// MySettings.dbID picks the row the keyed loads refer to, so it is set before each row; each
    /// value defaults to what the entry already holds.
    /// </summary>
    public void SettingsDBLoadNew()
    {
        foreach (InvestmentEntry ie in _ControllerGameDB._dbInvestments)
        {
            MySettings.dbID = ie.rowID;
            ie.qty = MySettings.Load(SaveKeys.DBInvestmentQty, ie.qty);
            ie.offlineLevel = MySettings.Load(SaveKeys.DBInvestmentOfflineLevel, ie.offlineLevel);
            ie.price = MySettings.Load(SaveKeys.DBInvestmentPrice, ie.price);

            if (ie.menuItem != null)
            {
                ie.menuItem.UpdateItem();
            }
        }

        foreach (UpgradeEntry ue in _ControllerGameDB._dbUpgrade)
        {
            SettingsDBLoadUpgrade(ue);
            ue.UpdateMenuItems();
        }
    }

    /// <summary>
    /// dbID is set first so the keyed saves go to this row.
    /// </summary>
    public void SettingsDBSaveInvestment(InvestmentEntry ie)
    {
        MySettings.dbID = ie.rowID;
        MySettings.Save(SaveKeys.DBInvestmentQty, ie.qty);
        MySettings.Save(SaveKeys.DBInvestmentOfflineLevel, ie.offlineLevel);
        MySettings.Save(SaveKeys.DBInvestmentPrice, ie.price);
    }

    /// <summary>
    /// Unlocked state uses one key for all rows; upgrades at level -500 or below keep active and
    /// hidden under their own era keys.
    /// </summary>
    public void SettingsDBSaveUpgrade(UpgradeEntry ue)
    {
        MySettings.dbID = ue.rowID;
        MySettings.Save(SaveKeys.DBUpgradeUnlocked, ue.isUnlocked);

        if (ue.level <= -500)
        {
            MySettings.Save(SaveKeys.DBUpgradeActiveEra, ue.isActive);
            MySettings.Save(SaveKeys.DBUpgradeHiddenEra, ue.isHidden);
        }
        else // pets & reinvests
        {
            MySettings.Save(SaveKeys.DBUpgradeActive, ue.isActive);
            MySettings.Save(SaveKeys.DBUpgradeHidden, ue.isHidden);
        }
    }

    public void SettingsDBLoadUpgrade(UpgradeEntry ue)
    {
        MySettings.dbID = ue.rowID;

        ue.isUnlocked = MySettings.Load(SaveKeys.DBUpgradeUnlocked, ue.isUnlocked);

        if (ue.level <= -500)
        {
            ue.isActive = MySettings.Load(SaveKeys.DBUpgradeActiveEra, ue.isActive);
            ue.isHidden = MySettings.Load(SaveKeys.DBUpgradeHiddenEra, ue.isHidden);
        }
        else // pets & reinvests
        {
            ue.isActive = MySettings.Load(SaveKeys.DBUpgradeActive, ue.isActive);
            ue.isHidden = MySettings.Load(SaveKeys.DBUpgradeHidden, ue.isHidden);
        }
    }

    public void SettingsDBSaveAllInvestments()
    {
        foreach (InvestmentEntry ie in _ControllerGameDB._dbInvestments)
        {
            SettingsDBSaveInvestment(ie);
        }
    }

    public void SettingsDBSaveAllUpgrades()
    {
        foreach (UpgradeEntry ue in _ControllerGameDB._dbUpgrade)
        {
            SettingsDBSaveUpgrade(ue);
        }
    }

    public void SettingsDBSaveAll()
    {
        SettingsDBSaveAllInvestments();
        SettingsDBSaveAllUpgrades();
    }

    /// <summary>
    /// Returns def outside Modern, when the prefs tag is missing or when reading fails.
    /// </summary>
    public byte[] SettingLoadRaw(SaveKeys key, byte[] def)
    {
        if (EraManager.currentEra != GameEra.Modern)
        {
            return def;
        }

        try
        {
            string tag = SettingTagStringPrefs(key);
            if (!ES2.Exists(tag, _es2SettingsPrefs))
            {
                return def;
            }


            D.LogD("SettingLoadRaw - {0}", key);
            return ES2.LoadRaw(tag, _es2SettingsPrefs);
        }
        catch (Exception e)
        {
            Debug.LogWarning("SettingLoadRaw Exception: " + e.Message);
            return def;
        }
    }

    /// <summary>
    /// Save errors are logged as warnings, not thrown.
    /// </summary>
    public void SettingSaveRaw(SaveKeys key, byte[] value)
    {
        try
        {
            ES2.SaveRaw(value, SettingTagStringPrefs(key), _es2SettingsPrefs);
        }
        catch (Exception e)
        {
            Debug.LogWarning("SettingSaveRaw Exception: " + e.Message);
        }
    }

    /// <summary>
    /// Saves to the settings file; errors are logged, not thrown.
    /// </summary>
    public void SettingSave<T>(SaveKeys key, T value)
    {
        try
        {
            ES2.Save<T>(value, SettingTagString(key), _es2SettingsFile);
        }
        catch (Exception e)
        {
            Debug.LogWarning("SettingSave Exception: " + e.Message);
        }
    }

    /// <summary>
    /// Stores in encrypted prefs under the same settings.dat tag form used for the file.
    /// </summary>
    public void SettingSavePrefsEnc<T>(SaveKeys key, T value)
    {
        try
        {
            ES2.Save<T>(value, SettingTagString(key), _es2SettingsEncryptPrefs);
        }
        catch (Exception e)
        {
            D.Log("SettingSavePrefsEnc Exception: " + e.Message);
        }
    }

    /// <summary>
    /// Returns def before setup, when the tag is missing or on error, logging each case.
    /// </summary>
    public T SettingLoadPrefsEnc<T>(SaveKeys key, T def)
    {
        if (_es2SettingsEncryptPrefs == null)
        {
            D.Log("_es2Settings null : " + key);
            return def;
        }

        try
        {
            string tag = SettingTagString(key);
            if (!ES2.Exists(tag, _es2SettingsEncryptPrefs))
            {
                D.Log("EncKey not exists: " + key);
                return def;
            }

            T val = ES2.Load<T>(tag, _es2SettingsEncryptPrefs);
            return val;
        }
        catch (Exception e)
        {
            D.Log("SettingLoadPrefsEnc Exception: " + e.Message);
            return def;
        }
    }

    public void SettingDelete(SaveKeys key)
    {
        try
        {
            ES2.Delete(SettingTagString(key), _es2SettingsFile);
        }
        catch (Exception e)
        {
            Debug.LogWarning("SettingDelete Exception: " + e.Message);
        }
    }

    /// <summary>
    /// Returns def outside Modern, before setup, for the eight per-row database keys, when the tag
    /// is missing, or on error; otherwise reads the tag from the settings file.
    /// </summary>
    public T SettingLoad<T>(SaveKeys key, T def)
    {
        if (EraManager.currentEra != GameEra.Modern)
        {
            return def;
        }

        if (_es2SettingsFile == null)
        {
            D.Log("_es2Settings null : " + key);
            return def;
        }
        
        try
        {
            switch (key)
            {
                case SaveKeys.DBInvestmentQty:
                case SaveKeys.DBInvestmentOfflineLevel:
                case SaveKeys.DBInvestmentPrice:
                case SaveKeys.DBUpgradeActive:
                case SaveKeys.DBUpgradeUnlocked:
                case SaveKeys.DBUpgradeHidden:
                case SaveKeys.DBUpgradeActiveEra:
                case SaveKeys.DBUpgradeHiddenEra:
                    return def;

                default:
                    string tag = SettingTagString(key);
                    if (!ES2.Exists(tag, _es2SettingsFile))
                    {
                        return def;
                    }

                    return ES2.Load<T>(tag, _es2SettingsFile);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("SettingLoad Exception: " + e.Message);
            return def;
        }
    }

    /// <summary>
    /// Key 12 gives "settings.dat?tag=12".
    /// </summary>
    public string SettingTagString(SaveKeys key)
    {
        return String.Format("settings.dat?tag={0}", SettingsKeyIntStr(key));
    }

    /// <summary>
    /// Key 12 gives "es2_12".
    /// </summary>
    public string SettingTagStringPrefs(SaveKeys key)
    {
        return String.Format("es2_{0}", SettingsKeyIntStr(key));
    }

    /// <summary>
    /// Each hidden hyperbit pays once: its flag is saved as found before the popup, and the
    /// hyperbit flies from the found object after the button is pressed.
    /// </summary>
    public void HiddenHyperbit(SaveKeys sk, GameObject spawn)
    {
        bool bMissing = MySettings.Load(sk, true);
        if (bMissing)
        {
            MySettings.Save(sk, false);
            string line = "You found a hidden hyperbit!";
            Instance.EventEnsureTime(10f);
            SoundManager.PlaySound(SoundName.fanfare2, 1f, 1f);
            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "CONGRATULATIONS", line, "GetHyperbits1", string.Empty, "YAY!", string.Empty, delegate(int id, string str)
            {
                Instance.SpawnCoin(CoinSourceType.HiddenHb, SpawnMode.spawnHyperbit, 1L, spawn);
            });
        }
    }

    /// <summary>
    /// Stops game time and sound and turns off touch and mouse on the first UI camera, or restores
    /// them; events are first pushed at least 5 s out. With timeScale 0, Time.time stops, so the
    /// timers here freeze as well.
    /// </summary>
    public void PauseGame(bool shouldPause)
    {
        Instance.EventEnsureTime(5);

        if (shouldPause)
        {
            Time.timeScale = 0f;
            SoundManager.PauseAll(true);
            UICamera.list[0].useTouch = false;
            UICamera.list[0].useMouse = false;
        }
        else
        {
            Time.timeScale = 1f;
            SoundManager.PauseAll(false);
            UICamera.list[0].useTouch = true;
            UICamera.list[0].useMouse = true;
        }
    }

#endregion

}
