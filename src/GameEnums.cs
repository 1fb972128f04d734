// The game's enumerations. Numbers that are saved (SaveKeys, GameEra and the types saved as ints)
// must keep their values: a stored setting is found by them.
namespace BitBillions
{
	/// <summary>The eras of the game. Saved as ints: Modern is 1, the default when nothing is saved;
	/// Unknown (also none) and last bound the range of real eras.</summary>
	public enum GameEra
	{
		Unknown = 0,
		none = 0,
		Modern = 1,
		Prehistoric = 2,
		Futuretopia = 3,
		last = 4,
	}

	/// <summary>Keys of saved settings; MySettings stores each under its number.</summary>
	public enum SaveKeys
	{
		none,
		DBInvestmentOfflineLevel,
		DBInvestmentPrice,
		DBInvestmentQty,
		DBUpgradeActive,
		DBUpgradeActiveEra,
		DBUpgradeHidden,
		DBUpgradeHiddenEra,
		DBUpgradeUnlocked,
		EraCurrent,
		FastModeBoxes,
		IAPAutoMinerEnabled,
		IAPAutoMinerLevel,
		IAPCat,
		IAPCoinDoubler,
		IAPHbDoubler,
		IAPOfflinePerm1,
		IAPOfflinePerm2,
		IAPOfflinePerm3,
		MusicMuted,
		SoundMuted,
		ValidatePID,
		ValidateREC,
		ValidateSKU,
		ValidateTID,
		achvAlertOn,
		achvTierUnlocked,
		achvUnlocked,
		buffTurboMinerLeft,
		buffTurboMinerMod,
		cardVideoPrompt,
		charFaceColor,
		charFaceType,
		charFacialHairColor,
		charFacialHairType,
		charGender,
		charGlassesType,
		charHairColor,
		charHairType,
		charHatType,
		charName,
		charOtherType,
		charShirtColor,
		charShirtType,
		charSkinColor,
		cloudInstallID,
		cloudLastRestoreUptime,
		cloudLastSlotSwitch,
		cloudLastSlotUsed,
		cloudSaveDate,
		cloudSaveError,
		cloudSaveLastAttempt,
		currentBTC,
		currentBTCTaskTap,
		currentHyperbit,
		currentLevel,
		currentLevelSeconds,
		dailySpin,
		emailAdCount,
		emailBannerCount,
		emailInvitePrompt,
		emailPushPrompt,
		emailVideoCount,
		eventNewItems,
		exchangeFirstOpen,
		firstAchievementClick,
		firstCreditsClick,
		firstEmailReward,
		firstEventSnow,
		firstHbCheatCheck,
		firstHelpLastPage,
		firstOpenReinvest,
		firstPlay,
		firstRandomEventCard,
		firstReinvestUnlock,
		firstResetWithBonus,
		firstStoreClick,
		firstTimeTravel,
		freeStuffBannerAds,
		freeStuffCoinbaseWallet,
		freeStuffEnablePush,
		freeStuffFacebook,
		freeStuffInviteFriends,
		freeStuffInvitePrompt,
		freeStuffLearnBitcoin,
		freeStuffPushPrompt,
		freeStuffRedditSub,
		freeStuffTwitter,
		hbLastReboot,
		hbMidnight,
		hbServerDate,
		hbStarted,
		hbStartedDate,
		hbToday,
		highestTaskCompleted,
		hintReinvestProgress,
		investLastScrollY,
		lastPause,
		lastPauseDate,
		lastPlayedBundleCode,
		lastPlayedVersion,
		lastPlayedVersionNew,
		lastRebootDate,
		lastSelfiePrompt,
		lastServerDate,
		lastServerSettingUpdate,
		lastVunglePlayedDate,
		mainSeed,
		passiveBuffLeft,
		passiveBuffMod,
		passiveBuffType,
		premiumSpinOwned,
		premiumVideoCount,
		premiumVideoMax,
		randomEventHb,
		randomEventMinutes,
		randomEventMod,
		randomEventPicked,
		randomEventUp,
		resetLeaderboardSynced,
		reviewBuildPrompt,
		reviewPromptToday,
		reviewVersionPrompt,
		reviewVersionPromptNew,
		roomChanged,
		settingNotifications,
		settingRemoteNotifications,
		settingsEmailRewards,
		softwareVersion,
		statBoxOpens,
		statLoseInvestment,
		statMiningTaps,
		statMiningTapsSession,
		statResets,
		statResetsWithBonus,
		statTasksCompleted,
		statTimeOnlinePlayed,
		statTimeOnlineThisEra,
		statTimeOnlineThisEraReinvest,
		statUnboxedHbAllTime,
		syncAchievementDisabled,
		taskBadgeVisible,
		taskGenGoalCoinTotal,
		taskGenGoalItem,
		taskGenGoalReward,
		taskGenGoalRewardType,
		taskGenGoalTotal,
		taskGenGoalTotalBig,
		taskGenGoalVersion,
		taskGenType,
		taskSkipCount,
		taskSkipDisabled,
		taskStageCompleted,
		taskTotalStages,
		timeTravelFuturetopiaUnlocked,
		timeTravelLastUnlocked,
		timeTravelMigrationMultipleEras,
		timeTravelPrehistoricUnlocked,
		timeTravelPrompts,
		timeTravelUnlockPrompt,
		timeTravelUnlocked,
		timeTravelUnlocks,
	}

	/// <summary>The phone's apps and folders.</summary>
	public enum BBAppSelection
	{
		none,
		Upgrades,
		Investments,
		Casino,
		Store,
		StoreSupercharge,
		StoreRoom,
		StoreCharacter,
		StorePets,
		StoreEvents,
		StoreFreeStuff,
		StoreHyperbits,
		StoreExchange,
		Achievements,
		Tasks,
		TimeTravel,
		Reinvest,
		CloudSave,
		Social,
		More,
		MoreSettings,
		MoreStats,
		MoreHelp,
		MoreDebug,
	}

	/// <summary>The sounds SoundManager plays, by the sound library's names; talkingSounds_1 to _5 stay in a row.</summary>
	public enum SoundName
	{
		UIClickTap2,
		UIError,
		alertBadge,
		CoinNormal,
		CoinBonus,
		CashRegister,
		HyperbitDrop,
		HyperbitSuccess,
		POPMouth1,
		POPMouth2,
		TypingNormal,
		TypingFast,
		bonusTapLoop,
		casino_start,
		casino_win,
		casino_bigwin,
		drone_loop,
		drone_dropbox,
		fanfare1,
		fanfare1_alt,
		fanfare2,
		fanfare2_alt,
		newMail,
		openMail,
		specialevent_dealcards,
		specialevent_negativeEffect,
		specialevent_pickcard,
		switchLocations,
		talkingSounds_1,
		talkingSounds_2,
		talkingSounds_3,
		talkingSounds_4,
		talkingSounds_5,
	}

	/// <summary>The looks of the popup window.</summary>
	public enum PopupWindowStyle
	{
		Main,
		Phone,
		TallPhone,
		Reward,
		Offline,
		Email,
		News,
		Rating,
		Share,
		Stats,
		MoneyLegend,
		RoomUpgrade,
		PushMsg,
		IAPWaiting,
		Debug,
	}

	/// <summary>Room upgrade slots; the data's slot names parse to them.</summary>
	public enum UpgradeSlot
	{
		None,
		Room,
		Computer,
		DeskChair,
		SideDesk,
		Lamp,
		Bookcase,
		Poster,
		PictureFrame,
		PetBed,
		Pet,
		ResetStart,
	}

	/// <summary>Passive income buffs; saved as ints, none when nothing is saved.</summary>
	public enum BuffPassiveType
	{
		none,
		GainPassive,
		LosePassive,
	}

	/// <summary>Tap value buffs.</summary>
	public enum BuffTapType
	{
		none,
		Tap,
	}

	/// <summary>Where coins or hyperbits come from or go to.</summary>
	public enum CoinSourceType
	{
		spend,
		TapNormal,
		TapAuto,
		PassiveEarnings,
		OfflineEarnings,
		BoxOpen,
		CardEvent,
		EmailReward,
		TaskComplete,
		StandardSpin,
		PremiumSpin,
		Exchange,
		IAPPack,
		SC_Windfall,
		FreeStuffURL,
		FacebookInvite,
		PushEnable,
		HiddenHb,
		Debug,
	}

	/// <summary>Achievement kinds; the achievement rows name them.</summary>
	public enum AchievementType
	{
		STARTER,
		MINETAPS,
		TAPFAST,
		MAXBAL,
		INV,
		BUYX,
		MAXUPGR,
		MINEVER,
		BOXES,
		LUCKY,
		LOSE5,
		ULESS50,
		MOVEDT,
		RESETX,
		NUM,
	}

	/// <summary>The character's gender; saved as an int.</summary>
	public enum AvatarGender
	{
		male,
		female,
	}

	/// <summary>What the customizer changes.</summary>
	public enum AvatarItemType
	{
		Hair,
		FacialHair,
		Glasses,
		Hat,
		Shirt,
	}

	/// <summary>How the character types; idle is not the start value, so the first switch to idle takes effect.</summary>
	public enum CharacterTypingSpeed
	{
		normal,
		fast,
		idle,
	}

	/// <summary>Random card events; saved as ints, none when nothing is saved.</summary>
	public enum RandomEventType
	{
		none,
		GainMoney,
		GainPassive,
		GainTap,
		GainHyperbits,
		LoseMoney,
		LosePassive,
		LoseInvestment,
	}

	/// <summary>Generated task goals; saved as ints, none when nothing is saved.</summary>
	public enum TaskGoalType
	{
		none,
		coins,
		mineCoins,
		taps,
		investment,
		upgrade,
		bitminer,
		boxes,
		hyperbits,
	}

	/// <summary>What the task window shows.</summary>
	public enum TaskWindowState
	{
		none,
		task,
		tutorial,
		complete,
		rewardtext,
		rewardtext2,
	}

	/// <summary>Buttons the tutorial points at.</summary>
	public enum TutorialClickButton
	{
		SmartPhone,
		AppInvestments,
		AppUpgrades,
		LotteryTickets,
		InvBuy,
		InvUpgrade,
		BitMiner,
		BitMinerUpgrade,
		TaskWindow,
	}

	public enum StoreCharItem
	{
		CustomizeChar,
	}

	public enum StoreExchangeItem
	{
		none,
		Hb1,
		Hb5,
		Hb10,
		Hb25,
		Hb50,
		Hb100,
	}

	public enum StoreFreeItem
	{
		EnableBannerAds,
		EnablePush,
		FacebookLike,
		TwitterFollow,
		RedditSub,
		InviteFriends,
		LearnBitcoin,
		CoinbaseWallet,
		MoreGames,
	}

	public enum StoreHyberbitItem
	{
		Hb50,
		Hb150,
		Hb350,
		Hb1000,
		Hb2200,
		Hb5000,
	}

	public enum StoreRoomItem
	{
		Cat,
	}

	public enum StoreSuperchargeItem
	{
		TapBuff,
		InvestBuff,
		TurboMiner,
		Windfall,
		SpecialDelivery,
		AutoClicker1,
		AutoClicker2,
		AutoClicker3,
		AutoClicker4,
		AutoClicker5,
		CoinDoubler,
		HbDoubler,
		OfflinePerm,
	}

	/// <summary>Where a video ad is shown.</summary>
	public enum MyAdLocation
	{
		cardEvent,
		emailReward,
	}

	public enum MyAdProviders
	{
		all,
		AppLovin,
	}

	/// <summary>Video networks; the server setting for the first one is an int.</summary>
	public enum MyVideoProviders
	{
		all,
		Vungle,
		Chartboost,
		AdColony,
		AppLovin,
	}

	public enum MyAttributionEvent
	{
		CompletedTutorial,
		AchievedLevel,
		FBInvited,
		ShareResult,
	}

	public enum MyLeaderboards
	{
		MiningAllTime,
		BoxesAllTime,
		TasksCompleted,
		Resets25,
	}

	/// <summary>Analytics events.</summary>
	public enum FlurryEvent
	{
		Achievement,
		CardEvent,
		EmailReward,
		FreeStuff,
		HbSpend,
		HbUnboxedDay,
		IAPStart,
		IAPSuccess,
		IAPFail,
		IAPCancel,
		IAPDeferred,
		IAPValidateFail,
		InvestBuy,
		InvestUpgrade,
		SoftwareBuy,
		InviteStart,
		InviteSuccess,
		PushStart,
		PushSuccess,
		ShareStart,
		ShareResult,
		Reinvest,
		ResetGame,
		TimeTravelUnlock,
	}

	/// <summary>Analytics event parameters.</summary>
	public enum FlurryParams
	{
		Amount,
		BannerViews,
		Choice,
		CountAt25,
		Era,
		Error,
		Level,
		Minutes,
		Name,
		Price,
		PrizeType,
		Qty,
		ResetAt25,
		Result,
		Skipped,
		Source,
		Tier,
		Total,
		Type,
		Version,
		VideoViews,
	}

	/// <summary>The links on the credits page.</summary>
	public enum CreditURLinkClick
	{
		QuameFen,
		Zalmevel,
		DVG,
		Daniel,
		John,
		Michael,
		Tim,
		Whitaker,
	}
}
