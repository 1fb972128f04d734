/*
 * Runs an in-game smartphone menu. It opens and closes the phone panel with HOTween slide and
 * scale tweens, shows one app at a time from the children of goAppsParent, and routes clicks,
 * flicks and the device back button between the home screen, apps and folder apps. Awake collects
 * the app children and sorts them by name so that AppOpen can index them by selection value. The
 * open state lives in bAppOpen, bAppFolderOpen, currentApp and currentFolder, which AppOpen,
 * AppClose and the home handlers read and rewrite in turn. OpenExternalApp lets other code jump
 * straight to an app, opening the phone first when needed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using TouchScript.Gestures;

public class SmartPhone : MonoBehaviour 
{
	public UIGrid				gridMenu;
	public Camera				cameraMain;
	public GameDB				gameDB;
	public GameObject			goAppsParent;
	public GameObject			goBadgeCasino;
	public GameObject			goBadgeTasks;
	public GameObject			goBadgeAchievements;
	public GameObject			goBadgeReinvest;
	public GameObject			goBadgeStore;
	public GameObject			goBadgeStorePets;
	public GameObject			goBadgeInvest;
	public GameObject			goBadgeUpgrades;
	public UISprite				sprPhoneHome;
	public GameObject			goPhoneParent;
	public GameObject			goPhoneButton;
	public GameObject			goAndroidButtons;
	public GameObject			goTimeTravelApp;

	// State Vars
	[System.NonSerialized] public bool			bAppOpen;
	/// <summary>
	/// True while an app is shown on top of a folder app (TimeTravel, More or Store), so Click_Home
	/// returns to that folder instead of the home screen.
	/// </summary>
	[System.NonSerialized] public bool			bAppFolderOpen;
	[System.NonSerialized] public bool			isPhoneOpen;
	[System.NonSerialized] public bool			isPreviewMode;

	private BBAppSelection	currentApp;
	/// <summary>
	/// The folder the current sub-app was opened from. AppClose does not clear it, so Click_Home
	/// can still reopen it after closing the sub-app.
	/// </summary>
	private BBAppSelection	currentFolder;
	private AppBase			currentAppBase;

	static public SmartPhone _instance;

	/// <summary>
	/// Filled and name-sorted in Awake. AppOpen reads it at index (int)selection - 1, so the sorted
	/// order of the children must match the order of the selection values.
	/// </summary>
	private List<GameObject>	lAppParents = new List<GameObject>();


	// Cache Parent GameObjects
	public GameObject SenderStore;
	public GameObject SenderStoreHb;
	public GameObject SenderStoreExchange;
	public GameObject SenderStoreHelp;
	public GameObject SenderAchievements;
	public GameObject SenderTasks;
	public GameObject SenderMore;
	public GameObject SenderReinvest;
	public GameObject SenderStats;
	public GameObject SenderStoreSupercharge;
	public GameObject SenderStorePets;
	public GameObject SenderDebug;
	public GameObject SenderStoreEvents;

	public UISprite				sprPhoneBG;
	public UILabel				LabelBattery;
	public UILabel 				LabelTime;
	public UISprite				sprBatteryLevel;
	public UILabel				LabelDebugVersion;

	public GameObject 			goAndroidTopBar;
	public GameObject 			goiOSTopBar;


	/// <summary>
	/// Time.time after which Update refreshes the clock label again.
	/// </summary>
	private float				timeLastUpdateTime;
	private float				updateTimeInterval = 1.0f;

	/// <summary>
	/// Top bar position captured in Awake. PreviewMode, ClosePhone and Click_PreviewBack use it to
	/// shift the bar and put it back.
	/// </summary>
	private Vector3 			v3SaveTopBar = Vector3.zero;
	/// <summary>
	/// Set only when OpenExternalApp opened the phone itself. ShouldClosePhoneImmediately then
	/// makes the home button close the whole phone.
	/// </summary>
	private bool 				_didOpenPhoneExternal;

	#region Initialization
	/// <summary>
	/// Resting local position of the phone panel. Both open animations and Click_PreviewBack tween
	/// toward it.
	/// </summary>
	private Vector3 			_v3Home = new Vector3(0, -485, 0);

	void Awake()
	{
	    // Set up initial UI Elements
		sprPhoneBG.spriteName = "PhoneBackdrop-Droid";
		UISprite goPhoneButtonSprite = goPhoneButton.GetComponent<UISprite>();
		UIButton goPhoneButtonUIButton = goPhoneButton.GetComponent<UIButton>();
		goPhoneButtonSprite.spriteName = "Menu-Icon-Droid";
		// The button's normal sprite is set to the same name, so the button does not swap the icon
		// back when its hover or press state ends.
		goPhoneButtonUIButton.normalSprite = goPhoneButtonSprite.spriteName;
		goAndroidButtons.SetActive(true);
		sprPhoneHome.gameObject.SetActive(false);
		goAndroidTopBar.SetActive(true);
		goiOSTopBar.SetActive(false);


		PanelMain.Instance.SettingsInit();

		// Init and populate AppParent
		foreach (Transform tRoot in goAppsParent.transform) {
			// Every direct child is kept, even one without an AppBase, so each index still lines
			// up with a selection value.
			lAppParents.Add(tRoot.gameObject);
			AppBase ab = tRoot.gameObject.GetComponent<AppBase>();
			if (ab != null) {
				ab.Init();
			}
		}

		// sort based on name
		lAppParents.Sort( delegate(GameObject x, GameObject y) {
		    return x.name.CompareTo(y.name);
		});

		goAppsParent.SetActive(false);
		goPhoneParent.SetActive(false);

		goBadgeCasino.SetActive(false);
		goBadgeTasks.SetActive(false);
		goBadgeAchievements.SetActive(false);
		goBadgeReinvest.SetActive(false);
		goBadgeStore.SetActive(false);
		goBadgeStorePets.SetActive(false);

		// Captured here, before any preview can shift the bar, so this is the unshifted position.
		v3SaveTopBar = PanelMain.Instance._goTopBar.transform.localPosition;
	}

	static public SmartPhone Instance
	{
		get {
			// Looks up the scene instance lazily. When none exists it logs an error during play
			// and returns null.
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(SmartPhone)) as SmartPhone;
				if (_instance == null && Application.isPlaying) {
					Debug.LogError ("There is no SmartPhone in this Scene. Subsequent method calls will fail.");
				}
			}
			return _instance;
		}
		set { _instance = null; }
	}

	/// <summary>
	/// Counts visible badges across the app children. Children without an AppBase and group-parent
	/// apps are skipped, so a folder's own badge is never counted.
	/// </summary>
	public int GetBadgeCount()
	{
		int count = 0;
		foreach (GameObject go in lAppParents)
		{
			AppBase ab = go.GetComponent<AppBase>();
			if (ab != null) {
				if (ab.isGroupParent) {
					continue;
				}
				if (ab.isBadgeVisible) {
					++count;
				}
			}
		}
		return count;
	}

	#endregion Initialization

	#region Public Static Methods
	void OnUpdateTime() {
		// Schedules the next refresh one interval ahead. For example, at Time.time 10.2 the clock
		// next updates after 11.2.
		timeLastUpdateTime = Time.time + updateTimeInterval;
		LabelTime.text = System.DateTime.Now.ToString(QuameFen.GetTimePattern());
	}

	#endregion Public Static Methods

	#region MonoBehaviour Methods
	void Update () 
	{
		// The clock ticks only while the phone is open. OpenPhone refreshes it at once when the
		// phone opens.
		if (isPhoneOpen) {
			if (Time.time > timeLastUpdateTime) {
				OnUpdateTime();
			}
		}
	}

	#endregion MonoBehaviour Methods

	#region Public Methods
	public void PreviewMode()
	{
		isPreviewMode = true;

		// Lifts the top bar 1000 units out of view and shows the preview bar in its place.
		PanelMain.Instance._goTopBar.transform.localPosition = new Vector3(v3SaveTopBar.x, v3SaveTopBar.y + 1000, v3SaveTopBar.z);
		PanelMain.Instance._goTopBarPreview.gameObject.SetActive(true);

		// Existing tweens on the panel are killed first so they do not fight this one. The move is
		// relative, 800 units to the left of wherever the panel is.
		HOTween.Kill(goPhoneParent.transform);
		HOTween.To( goPhoneParent.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-800, 0, 0), true).Ease(EaseType.EaseOutCubic).OnComplete(delegate() {

		}));
	}

	public void OnFlick(object sender)
	{
		if (!isPhoneOpen) {
			return; // Don't swipe the phone open
		}

		var gesture = sender as FlickGesture;
		// A flick is leftward when the normalized x position decreased since the previous
		// position.
		bool isFlickLeft = ( gesture.NormalizedScreenPosition.x < gesture.PreviousNormalizedScreenPosition.x );

		if (!bAppOpen) {
			// On the home screen a left flick opens More. Inside More a right flick goes back
			// home. Other flicks do nothing.
			if (isFlickLeft) {
				Click_OpenApp_More(SenderMore);
			}
		} else {
			if (currentApp == BBAppSelection.More && !isFlickLeft) {
				Click_Home();
			}
		}
	}

	public void ClosePhone()
	{
		isPhoneOpen = false;
		// Clears app state before the slide-out tween starts. The panel itself is deactivated only
		// in the tween's completion callback, 0.7 seconds later.
		AppClose ();

		goPhoneButton.SetActive(true);
		isPreviewMode = false;
		PanelMain.Instance._goTopBar.transform.localPosition = v3SaveTopBar;
		PanelMain.Instance._goTopBarPreview.gameObject.SetActive(false);

		ShippingBox.SetVisible(true);
		PanelMain.Instance.OnClosePhone();
		PanelMain.Instance.StatusLabelsHideOrEnd(false);

		HOTween.Kill(goPhoneParent.transform);
		HOTween.To( goPhoneParent.transform, 0.7f, new TweenParms().Prop("localPosition", new Vector3(-800, 0, 0), true).Ease(EaseType.EaseOutCubic).OnComplete(delegate() {
			goPhoneParent.SetActive(false);
		}));
	}

	public void OnDeviceBackButtonPressed()
	{
		if (bAppOpen)
		{
			// Each app handler gets a chance to consume the back press, in this order. The first
			// one that returns true ends the handling.
			if (AppInvestments.OnDeviceBackButtonPressed())
					return;
			if (AppUpgrades.OnDeviceBackButtonPressed())
				return;
			if (AppCasino.OnDeviceBackButtonPressed())
				return;
			if (AppSocial.OnDeviceBackButtonPressed())
				return;
			if (AppSettings.OnDeviceBackButtonPressed())
					return;
		}

		// Reached when no app is open or no handler consumed the press. This steps back one level
		// the same way the on-screen home button does.
		Click_Home();
	}

	public void OnUpdateBatteryLevel()
	{
		if (!isPhoneOpen) {
			return;
		}

		float getBatteryLevel = 0f;

		// Set Text Data
		getBatteryLevel = AndroidHelpers.getBatteryLevel();

		if (Application.isEditor)
			getBatteryLevel = UnityEngine.Random.Range(0, 100);

		// "{0:0}" rounds to a whole percent. For example, 57 shows "57%" and fills the bar to
		// 0.57.
		LabelBattery.text = string.Format("{0:0}%", getBatteryLevel);
		sprBatteryLevel.fillAmount = getBatteryLevel / 100f;
	}

	public void OnClick_TasksLabel()
	{
		if (PanelMain.Instance.GeneralSpawnItemCheck(true))
		{
			// A param1 of 1 makes ExternalOpenNext set AppTasks.AutoCollect.
			OpenExternalApp(BBAppSelection.Tasks, 1);
		}
	}

	public void OnClick_PhoneButton()
	{
		OpenPhone();
	}

	public void OpenPhone(BBAppSelection openApp = BBAppSelection.none, int param1 = -1, bool bFastAnim = false)
	{
		// Reset on every open. OpenExternalApp sets it back to true after this call returns.
		_didOpenPhoneExternal = false;

		LabelDebugVersion.gameObject.SetActive(false);
		// The phone does not open over a popup or a random event. The debug label is still hidden,
		// and the external flag still reset, before this return.
		if (PopupWindow.Instance.isVisible || RandomEvent.Instance.isVisible) {
			return;
		}

		if (SpeechBubble.Instance.isVisible) {
			SpeechBubble.Instance.CloseWindow(false, false);
		}

		CoinSpawnCollider.StopAutoTap();

		ShippingBox.SetVisible(false);
		PanelMain.Instance.StatusLabelsHideOrEnd(true);
		SoundManager.Instance.OnOpenPhone();
		PanelMain.Instance.OnSnowStop();

		goPhoneButton.SetActive(false);
		ChangeHomeButton(sprPhoneHome, "PhoneButtonClose");
		isPhoneOpen = true;

		OnUpdateBatteryLevel();
		OnUpdateTime();
		OnAppsVisibleUpdate();


		HOTween.Kill(goPhoneParent.transform);

		// Fast path: the panel is placed at full scale 800 units right of its home position, the
		// target app is opened, and then the panel slides left into place over 0.5 seconds.
		if (bFastAnim) {
			goPhoneParent.transform.localScale = new Vector3 (1f, 1f, 1f);
			goPhoneParent.transform.localPosition = _v3Home;
			goPhoneParent.SetActive(true);
			goPhoneParent.transform.localPosition = new Vector3(_v3Home.x + 800, _v3Home.y, _v3Home.z);
			ExternalOpenNext(openApp, param1);

			HOTween.Kill(goPhoneParent.transform);
			HOTween.To( goPhoneParent.transform, 0.5f, new TweenParms().Prop("localPosition", _v3Home).Ease(EaseType.EaseOutCubic).OnComplete(delegate() {
				
			}));

		} else {
			var animationDuration = 0.5f;
			// Normal path: the panel starts at zero scale on the phone button and grows to full
			// size while it moves to _v3Home.
			goPhoneParent.transform.localScale = new Vector3 (0f, 0f, 0f);
			goPhoneParent.transform.position = goPhoneButton.transform.position;
			goPhoneParent.SetActive(true);
			if (openApp != BBAppSelection.none) {
			    ExternalOpenNext(openApp, param1);
			}

			HOTween.To( goPhoneParent.transform, animationDuration, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Prop("localPosition", _v3Home).Ease(EaseType.EaseOutCubic).OnComplete(delegate() {
				
			}));
		}
	}

	private IEnumerator OpenPhoneCR(BBAppSelection openApp, int param1)
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		ExternalOpenNext(openApp, param1);
	}

	public void OpenExternalApp(BBAppSelection openApp, int param1 = -1)
	{
		if (PanelMain.Instance._currentTapBuff != BuffTapType.none) {
			return;
		}

		// While a tap buff is active nothing opens. If the phone is closed it opens straight into
		// the app. If the same app is already current, nothing changes.
		if (!isPhoneOpen) {
			OpenPhone(openApp, param1);
			_didOpenPhoneExternal = true;
		} else {
			if (currentApp == openApp) {
				return;
			}
			// Opening a new app inside an already open phone is not an external open, so the home
			// button keeps its normal back behaviour.
			_didOpenPhoneExternal = false;
			AppClose();
			ExternalOpenNext(openApp, param1);
		}
	}

	private void ExternalOpenNext(BBAppSelection openApp, int param1)
	{
		// Every external open skips the click sound and uses the instant app animation.
		bool bEnableFastAnim = true;

		switch (openApp) {
			case BBAppSelection.Achievements: AppOpen(openApp, SenderAchievements, true, bEnableFastAnim); break;
			case BBAppSelection.Tasks: AppTasks.AutoCollect = param1 == 1; AppOpen(openApp, SenderTasks, true, bEnableFastAnim); break;
			case BBAppSelection.Store: AppOpen(openApp, SenderStore, true, bEnableFastAnim); break;
			// Store sub-pages open Store first. AppOpen then sees Store as the current folder,
			// marks the sub-page as a folder sub-app, and home leads back to Store. Selections not
			// listed here open nothing.
			case BBAppSelection.StoreHyperbits: AppOpen(BBAppSelection.Store, SenderStore, true, bEnableFastAnim); AppOpen(openApp, SenderStoreHb, true, bEnableFastAnim); break;
			case BBAppSelection.StorePets: AppOpen(BBAppSelection.Store, SenderStore, true, bEnableFastAnim); AppOpen(openApp, SenderStorePets, true, bEnableFastAnim); break;
			case BBAppSelection.StoreEvents: AppOpen(BBAppSelection.Store, SenderStore, true, bEnableFastAnim); AppOpen(openApp, SenderStoreEvents, true, bEnableFastAnim); break;
			case BBAppSelection.StoreExchange: AppOpen(BBAppSelection.Store, SenderStore, true, bEnableFastAnim); AppOpen(openApp, SenderStoreExchange, true, bEnableFastAnim); break;
			case BBAppSelection.StoreSupercharge: AppOpen(BBAppSelection.Store, SenderStore, true, bEnableFastAnim); AppOpen(openApp, SenderStoreSupercharge, true, bEnableFastAnim); break;
			case BBAppSelection.MoreHelp: AppHelp.StartingItem = param1; AppOpen(openApp, SenderStoreHelp, true, bEnableFastAnim); break;
			case BBAppSelection.MoreStats: AppOpen(openApp, SenderStats, true, bEnableFastAnim); break;
			case BBAppSelection.MoreDebug: AppOpen(openApp, SenderDebug, true, bEnableFastAnim); break;
			case BBAppSelection.Reinvest: AppOpen(openApp, SenderReinvest, true, bEnableFastAnim); break;
		}
	}

	/// <summary>
	/// Hides every app at once by deactivating their shared parent. currentFolder and
	/// currentAppBase are left as they are.
	/// </summary>
	public void AppClose()
	{
		goAppsParent.SetActive(false);
		bAppOpen = false;
		bAppFolderOpen = false;
		currentApp = BBAppSelection.none;
	}

	private void CheckServerCampaign()
	{
		var serverCampaign = ServerSettings._SBSale;
		// Nothing happens when there is no sale campaign or it is disabled for this session.
		// Otherwise the campaign is shown only when the opened store page maps to the campaign's
		// store badge.
		if (serverCampaign == null || serverCampaign.sessionEnabled == false)
		{
			return;
		}
		var badgeID = ServerSettings.SmartphoneAppToStoreBadgeID(currentApp);
		if (badgeID == serverCampaign.storeBadge)
		{
			ServerSettings.ServerCampaignShow(serverCampaign, null);
		}
	}

	/// <summary>
	/// Shows newApp. If a folder app is current, the new app opens on top of it and the folder is
	/// hidden once the animation ends. Otherwise every app child is hidden first.
	/// </summary>
	public void AppOpen(BBAppSelection newApp, GameObject animFrom = null, bool bSkipSound = false, bool bFastAnim = false)
	{
		AppBase oldAppBase = null;

		if (bSkipSound == false){
			SoundManager.PlaySound(SoundName.UIClickTap2, 1f, 1f);
		}

		// For example, opening StorePets from Store takes the folder branch: Store becomes
		// currentFolder, home turns into a back button, and the Store view is hidden after the new
		// app appears.
		switch (currentApp) {
			case BBAppSelection.TimeTravel:
			case BBAppSelection.More:
			case BBAppSelection.Store:
				currentFolder = currentApp;
				ChangeHomeButton(sprPhoneHome, "PhoneButtonBack");
				bAppFolderOpen = true;
				bAppOpen = false;
				oldAppBase = currentAppBase;
				break;

			default:
			{
				bAppFolderOpen = false;
				ChangeHomeButton(sprPhoneHome, "PhoneButtonHome");
				foreach (GameObject go in lAppParents) {
					go.SetActive(false);
				}
			}
			break;
		}

		currentApp = newApp;

		// The campaign check runs only for pages opened from within the Store folder, not for
		// Store itself.
		if (bAppFolderOpen && currentFolder == BBAppSelection.Store && currentApp != BBAppSelection.Store)
		{
			CheckServerCampaign();
		}

		goAppsParent.SetActive(true);

		// The selection value maps to the name-sorted child list, offset by one. A value outside
		// the list makes the List indexer throw.
		int idx = (int)newApp - 1;
		if (lAppParents[idx] != null) {
			lAppParents[idx].SetActive(true);
			currentAppBase = lAppParents[idx].GetComponent<AppBase>();
		}

		// The open animation plays only when no app is counted as open and a source object is
		// given. Click_Home reopens a folder with animFrom null, so the folder appears without
		// animation.
		if (!bAppOpen && animFrom != null && currentAppBase != null) {
			bAppOpen = true;

			GameObject go = currentAppBase.gameObject;
			Vector3 v3Final = Vector3.zero;
			HOTween.Kill(go.transform);
			// With fast animation the app snaps into place and the previous folder view is hidden
			// at once. Otherwise the app grows from the clicked icon over 0.45 seconds.
			if (bFastAnim) {
				go.transform.localScale = new Vector3 (1f, 1f, 1f);
				go.transform.localPosition = v3Final;

				if (oldAppBase != null) {
					oldAppBase.gameObject.SetActive(false);
				}

			} else {
				go.transform.localScale = new Vector3(0f, 0f, 0f);
				go.transform.position = animFrom.transform.position;
				HOTween.To( go.transform, 0.45f, new TweenParms().Prop("localPosition", v3Final).Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutCubic).OnComplete(delegate() 
					{
						if (oldAppBase != null) {
							oldAppBase.gameObject.SetActive(false);
						}
					}
				));
			}
			StartCoroutine(currentAppBase.crShowScrollView(bFastAnim));
		}

		// Set even when no animation ran, so home handlers always treat the phone as showing an
		// app after this call.
		bAppOpen = true;
	}

	#endregion Public Methods

	#region Click Methods
	/// <summary>
	/// Click handlers for the app icons pass the clicked icon as the animation origin, so the app
	/// grows out of it.
	/// </summary>
	public void Click_OpenApp_Investments(GameObject sender)
	{
		AppOpen(BBAppSelection.Investments, sender);
	}

	public void Click_OpenApp_MoreReddit(GameObject sender)
	{
		// Opens an external link through a confirmation prompt instead of opening a phone app.
		PanelMain.Instance.OpenExternalLinkPrompt("https://community.example/forum");
	}

	public void Click_OpenApp_MoreFeedback(GameObject sender)
	{
	}

	public void Click_OpenApp_MoreStats(GameObject sender)
	{
		AppOpen(BBAppSelection.MoreStats, sender);
	}

	public void Click_OpenApp_Upgrades(GameObject sender)
	{
		AppOpen(BBAppSelection.Upgrades, sender);
	}

	public void Click_OpenApp_Reinvest(GameObject sender)
	{
		AppOpen(BBAppSelection.Reinvest, sender);
	}

	public void Click_OpenApp_Store(GameObject sender)
	{
		AppOpen(BBAppSelection.Store, sender);
	}

	public void Click_OpenApp_Achievements(GameObject sender)
	{
		AppOpen(BBAppSelection.Achievements, sender);
	}

	public void Click_OpenApp_StoreGetHyperbits(GameObject sender)
	{
		AppOpen(BBAppSelection.StoreHyperbits, sender);
	}

	public void Click_OpenApp_StoreSupercharge(GameObject sender)
	{
		AppOpen(BBAppSelection.StoreSupercharge, sender);
	}

	public void Click_OpenApp_StoreExchange(GameObject sender)
	{
		AppOpen(BBAppSelection.StoreExchange, sender);
	}

	public void Click_OpenApp_StoreRoom(GameObject sender)
	{
		AppOpen(BBAppSelection.StoreRoom, sender);
	}

	public void Click_OpenApp_StorePets(GameObject sender)
	{
		AppOpen(BBAppSelection.StorePets, sender);
	}

	public void Click_OpenApp_StoreEvents(GameObject sender)
	{
		AppOpen(BBAppSelection.StoreEvents, sender);
	}

	public void Click_OpenApp_StoreCharacter(GameObject sender)
	{
		AppOpen(BBAppSelection.StoreCharacter, sender);
	}

	public void Click_OpenApp_StoreFreeStuff(GameObject sender)
	{
		AppOpen(BBAppSelection.StoreFreeStuff, sender);
	}

	public void Click_OpenApp_TimeTravel(GameObject sender)
	{
		AppOpen(BBAppSelection.TimeTravel, sender);
	}

	public void Click_OpenApp_Social(GameObject sender)
	{
		AppOpen(BBAppSelection.Social, sender);
	}

	public void Click_OpenApp_Tasks(GameObject sender)
	{
		AppOpen(BBAppSelection.Tasks, sender);
	}

	public void Click_OpenApp_CloudSave(GameObject sender)
	{
		AppOpen(BBAppSelection.CloudSave, sender);
	}

	public void Click_OpenApp_Casino(GameObject sender)
	{
		AppOpen(BBAppSelection.Casino, sender);
	}

	public void Click_OpenApp_More(GameObject sender)
	{
		AppOpen(BBAppSelection.More, sender);
	}

	public void Click_OpenApp_MoreSettings(GameObject sender)
	{
		AppOpen(BBAppSelection.MoreSettings, sender);
	}

	public void Click_OpenApp_MoreHelp(GameObject sender)
	{
		AppOpen(BBAppSelection.MoreHelp, sender);
	}

	public void Click_OpenApp_MoreDebug(GameObject sender)
	{
		AppOpen(BBAppSelection.MoreDebug, sender);
	}


	private void ChangeHomeButton(UISprite spr, string name)
	{
		spr.spriteName = name;
		// The button is taken from sprPhoneHome, and every call here passes that same sprite. Its
		// normal sprite is also set so the new icon sticks after hover or press.
		UIButton b = sprPhoneHome.GetComponent<UIButton>();
		b.normalSprite = name;
	}

	public void Click_PreviewBack()
	{
		// Undoes PreviewMode: the top bar returns to its saved position and the panel tweens back
		// to _v3Home.
		isPreviewMode = false;

		if (SpeechBubble.Instance.isVisible) {
			SpeechBubble.Instance.CloseWindow(false, false);
		}

		PanelMain.Instance._goTopBar.transform.localPosition = v3SaveTopBar;
		PanelMain.Instance._goTopBarPreview.gameObject.SetActive(false);

		HOTween.Kill(goPhoneParent.transform);
		HOTween.To( goPhoneParent.transform, 0.7f, new TweenParms().Prop("localPosition", _v3Home).Ease(EaseType.EaseOutCubic).OnComplete(delegate() {
		}));
	}

	public void Click_PreviewDone()
	{
		ClosePhone();
	}

	private bool ShouldClosePhoneImmediately()
	{
		if (_didOpenPhoneExternal) {
			// When the phone was opened externally straight into one of these apps, home closes
			// the whole phone instead of showing the phone home screen.
			if (currentApp == BBAppSelection.Tasks ||
				currentApp == BBAppSelection.MoreStats ||
				currentApp == BBAppSelection.StoreHyperbits ||
				currentApp == BBAppSelection.StoreSupercharge ||
				currentApp == BBAppSelection.MoreDebug) {
				return true;
			}
		}
		return false;
	}

	public void Click_Android_Home()
	{
		if (ShouldClosePhoneImmediately()) {
			ClosePhone();
			return;
		}

		// Unlike Click_Home this ignores folders. Any open app closes to the home screen, and a
		// second press closes the phone.
		if (bAppOpen) {
			AppClose();
			ChangeHomeButton(sprPhoneHome, "PhoneButtonClose");
		} else {
			ClosePhone();
		}
	}

	public void Click_Home()
	{
		if (ShouldClosePhoneImmediately()) {
			ClosePhone();
			return;
		}

		// Home steps back one level. A folder sub-app returns to its folder, any other app returns
		// to the home screen, and the home screen closes the phone. AppClose runs first so that
		// AppOpen takes its non-folder branch and hides every other app.
		if (bAppFolderOpen) {
			AppClose();
			AppOpen(currentFolder, null, true);
		} else {
			if (bAppOpen) {
				AppClose();
				ChangeHomeButton(sprPhoneHome, "PhoneButtonClose");
			} else {
				ClosePhone();
			}
		}
	}

	#endregion Click Methods

	#region Other Shared Methods
	public void OnAppsVisibleUpdate()
	{
	}

	#endregion Other Shared Methods
}
