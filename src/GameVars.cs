namespace InitScripts
{
	/// <summary>
	/// The game's tuning values. The server settings may replace the ad caps, video weights and
	/// the SS_ values at run time. The Debug switches start off, as in a released build; only the
	/// game's own debug menu changes them.
	/// </summary>
	public class GameVars
	{
		public static readonly GameVars Instance = new GameVars ();

		public bool DebugMode;
		public bool DebugMenu;
		public bool DebugMenuEditor;
		public bool DebugStats;
		public bool DebugAllFree;
		public bool DebugIAPFree;
		public bool DebugIAPDisabled;
		public bool DebugFastUpgrade;
		public bool DebugFastTasks;
		public bool DebugFastSwitch;
		public bool DebugNoSpawns;
		public bool DebugRoomEditor;

		// Hyperbits a day from boxes: the Hyperbit Doubler product doubles the cap to 50 a day.
		public static long HyperbitCapNormal = 25;
		public static long HyperbitCapIAP = 50;
		public static float HbMinuteWorth = 1f;
		public static int HbCostAvatarChange = 5;
		public static int HbCardReveal = 1;
		public static int HbCardSkipDouble = 2;

		// Auto-tap speeds of the Auto-Miner products, taps a second.
		public static float IAP_AutoTapSpeed1 = 15f;
		public static float IAP_AutoTapSpeed2 = 30f;
		public static float IAP_AutoTapSpeed3 = 50f;
		public static float IAP_AutoTapSpeed4 = 75f;
		public static float IAP_AutoTapSpeed5 = 100f;
		public static int BUFF_AutoTapMinutes = 10;
		public static int BUFF_AutoTapSpeed = 15;

		public static float TapFastPerSec = 10f;
		public static float TypingFastPerSec = 6f;
		public static float MinTimeIgnoreFastTaps = 0.05f;
		public static float IdleCharComment = 30f;
		public static float IdlePhoneTimeMax = 60f;
		public static float IdleSleepModeMax = 120f;

		public static int MaxInvestmentQty = 100;
		public static float InvestmentMultiplierHigh = 1.15f;
		public static float InvestmentMultiplierLow = 1.07f;
		public static float InvestmentMultiplierStep = 0.01f;
		// Offline levels go to 10, and to 20 once BitMiner v.25.0 is reached.
		public static int OfflineLevelMax = 10;
		public static int OfflineLevelMaxAfter25 = 20;
		public static int CurrentOfflineLevelMax = OfflineLevelMax;
		public static int OfflineCostAddAfter25 = 1;
		public static int OfflineMinimumSecondsShow = 60;

		// Reinvest: each reinvest adds this percent to coin earning.
		public static int ResetBonus = 10;
		public static float ResetBonusDebug;

		public static float BoxTapSeconds = 30f;
		public static float BoxTapX = 5f;
		public static int BoxBlastXLow = 60;
		public static int BoxBlastXHigh = 300;

		public static int CardHbLow = 1;
		public static int CardHbHigh = 3;
		public static int CardBlastXLow = 120;
		public static int CardBlastXHigh = 600;
		public static int CardPassiveLowMins = 2;
		public static int CardPassiveHighMins = 5;
		public static int CardPassiveX = 2;
		public static float CardTapSeconds = 30f;
		public static int CardTapX = 5;

		public static int SpinStandardCost = 1;
		public static int SpinHb = 3;
		public static int SpinBlastHb1 = 1;
		public static int SpinBlastHb2 = 3;
		public static int SpinBlastHb3 = 10;
		public static float SpinPassiveMins = 5f;
		public static int SpinPassiveX = 2;
		public static float SpinTapSeconds = 30f;
		public static float SpinTapX = 5f;

		public static float EmailTapSeconds = 30f;
		public static float EmailTapX = 5f;
		public static int EmailHbReward1 = 1;
		public static int EmailHbReward2 = 2;

		public static float TaskTapSeconds = 30f;
		public static int TaskTapXLow = 3;
		public static int TaskTapXHigh = 5;
		public static int TaskCoinBlast1 = 60;
		public static int TaskCoinBlast2 = 120;

		public static int BannerAdSeconds = 30;
		public static int BannerAdBonusPercent = 10;
		public static int HoursPerCloudRestore = 24;

		// Server settings: 0 means no limit, below 0 means the feature is off.
		public static int AdViewsMax = 0;
		public static int EmailBannerViewsMax = 0;
		public static int EmailVideoViewsMax = 0;
		public static int EventVideoViewsMax = 0;
		public static int VungleTimerSeconds = 60;
		public static int WeightVungle = 0;
		public static int WeightChartboost = 0;
		public static int WeightAdColony = 0;
		public static int WeightAppLovin = 1;
		public static MyVideoProviders MVPFirstVideoView = MyVideoProviders.AppLovin;
		public static int SS_CoinbaseEnabled = 1;
		public static string SS_StoreBadgeSale = "";
		public static string SS_QuameFenNews = "";
		public static int ServerSettingIntervalMinutes = 60;
	}
}
