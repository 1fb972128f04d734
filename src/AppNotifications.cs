/*
 * Handles push notification setup and local reminder scheduling on Android. Start sets up
 * OneSignal and asks for ids. A push token, whether real or from the editor, reaches
 * OnTokenAvailable, which can grant a reward after EnableRemoteAward. Tags fetched from OneSignal
 * can unlock time travel. Incoming pushes are shown in a popup after a delay. SetEnable saves the
 * setting and reschedules the local reminders, whose ids are stored in PlayerPrefs so they can be
 * cancelled later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AppNotifications : MonoBehaviour {
	
	public static AppNotifications Instance;

	public static bool isRemoteNotificationEnabled = false;
	public static bool isDeviceTokenAvailable = false;

	/// <summary>
	/// Set by EnableRemoteAward so that the next token grants the reward exactly once.
	/// </summary>
	bool isCheckingReward = false;


	void Awake() {
		Instance = this;
	}

	void Start () {
		// can change after app loads
		OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", OnOneSignalNotification);		
		// Since the flag is set just above, the check below always passes, and registration starts
		// on every launch.
		isRemoteNotificationEnabled = true;
		isCheckingReward = false;
		if (isRemoteNotificationEnabled) { StartRemoteNotifications(); }
	}

	void OnOneSignalTagsReceived(Dictionary<string, object> tags) {
		foreach (var item in tags) {
			D.LogD("AppNotifications: OnOneSignalTagsReceived {0} = {1}", item.Key, item.Value);
			// A Reached25 tag of "true", or a ResetsAt25 tag other than "0", unlocks time travel.
			if (item.Key.Equals("Reached25") && item.Value.Equals("true")) {
				D.LogD("AppNotifications: OnOneSignalTagsReceived - UNLOCK TIME TRAVEL");
				PanelMain.Instance.TimeTravelUnlock("OneSignal Reached25 = True");
			}
			if (item.Key.Equals("ResetsAt25") && !item.Value.Equals("0")) {
				D.LogD("AppNotifications: OnOneSignalTagsReceived - UNLOCK TIME TRAVEL");
				PanelMain.Instance.TimeTravelUnlock("OneSignal ResetsAt25 > 0");
			}
		} 
	}

	void OnEnable() {
	}
	void OnDisable(){
	}

	void OnOneSignalIdsAvailable(string playerID, string pushToken) {
		D.LogD("AppNotifications: OnOneSignalIdsAvailable PlayerID {0} Token {1}", playerID, pushToken);
		if (!string.IsNullOrEmpty(pushToken)) { 
			OnTokenAvailable(pushToken);
		}
		// Tags are requested even when no push token came back.
		OneSignal.GetTags(OnOneSignalTagsReceived);
	}	
	
	void remoteRegistrationSucceeded(string deviceToken) {
		isDeviceTokenAvailable = true;
		Debug.Log ("AppNotifications: remoteRegistrationSucceeded with deviceToken: " + deviceToken );
		OnTokenAvailable(deviceToken);
	}
	void remoteRegistrationFailed(string error) {
		Debug.Log ("AppNotifications: remoteRegistrationFailed : " + error);
	}
	
	
	public void EnableRemoteAward() {
		isCheckingReward = true;
		isRemoteNotificationEnabled = true;
		MySettings.Save(SaveKeys.settingRemoteNotifications, isRemoteNotificationEnabled);	
		StartCoroutine(EnableRemoteAwardCR());
	}
	
	IEnumerator EnableRemoteAwardCR() {
		// A half-second delay before registering after the player opts in.
		yield return new WaitForSeconds(0.5f);
		StartRemoteNotifications();

	}
	
	public void StartRemoteNotifications() {
		if (GameVars.Instance.DebugMenu) { OneSignal.SendTag("tester", "true"); }


		if (Application.isEditor) {
			// The editor has no push service, so a fake token lets the reward path run there.
			OnTokenAvailable("editor token");
		} else {
			OneSignal.GetIdsAvailable(OnOneSignalIdsAvailable);
		}
	}


	
	
	/// <summary>
	/// Static because OneSignal calls it directly, so the delay coroutine runs on PanelMain. A push
	/// that arrives while the app is active shows after 0.1 s; otherwise it waits 3 s.
	/// </summary>
	static void OnOneSignalNotification(string message, Dictionary<string, object> additionalData, bool isActive) {
		if (isActive) {
			PanelMain.Instance.StartCoroutine(ShowMessageDelayedCR(0.1f, message));
		} else {
			PanelMain.Instance.StartCoroutine(ShowMessageDelayedCR(3f, message));
		}
	}
	
	static IEnumerator ShowMessageDelayedCR(float delay, string message) {
		yield return new WaitForSeconds(delay);
		PopupWindow.Instance.Show(PopupWindowStyle.PushMsg, "FROM QUAMEFEN", message, "Email-Notification", "", "OK!", string.Empty, null);
	}
	
	void OnTokenAvailable(string token) {		
		isDeviceTokenAvailable = true;
		// The reward path runs only after EnableRemoteAward and clears its flag first, so it can't
		// repeat. It also turns notifications on and updates the settings toggle if that screen
		// exists.
		if (isCheckingReward) {
			isCheckingReward = false;
			AppFreeStuff.Instance.OnPushEnabled();
			SetEnable(true);
			if (AppSettings.Instance != null) {
				AppSettings.Instance._ToggleNotifications.value = true;
			}
		}

		D.LogD("AppNotifications: OnTokenAvailable={0}", token);
	}
	
	bool _debugLocal = false;
	void Update() {
	}	
	
	public void Debug_LocalScheduleTest(long lTimeSecs) {
		// Keeps ScheduleAll from cancelling every notification, so this test survives a later
		// reschedule.
		_debugLocal = true;
		LocalNotification_Schedule(LocalNotifType.Test1, lTimeSecs, "This is a debug test");
	}
	/// <summary>
	/// lTime is a delay in seconds. The returned id is stored under the type's name so
	/// LocalNotification_Cancel can find it.
	/// </summary>
	void LocalNotification_Schedule(LocalNotifType ntType, long lTime, string msg) {		
		string sType = ntType.ToString();
		
		// schedule a new one...
		var config = new Prime31.AndroidNotificationConfiguration(lTime, AndroidAppName, msg, msg);
		config.extraData = sType;
		config.sound = true;
		config.vibrate = true;
		config.smallIcon = "ic_stat_onesignal_default";
		config.largeIcon = "ic_onesignal_large_icon_default";
		int id = Prime31.EtceteraAndroid.scheduleNotification (config);
		
		// store the result...
		PlayerPrefs.SetInt(sType, id);
		int verify = PlayerPrefs.GetInt(sType, 0);
	}
	
	void LocalNotification_Cancel(LocalNotifType ntType) {		
		string sType = ntType.ToString();
		// An id of 0 means nothing was stored for this type.
		int id = PlayerPrefs.GetInt(sType, 0);
		if (id != 0) {
			Prime31.EtceteraAndroid.cancelNotification(id);			
		}		
	}
	
	public static string AndroidAppName = "Bitcoin Billionaire";
	public static bool isNotificationEnabled = true;
	public void SetEnable(bool enable) {
		D.LogD("AppNotifications: SetEnable {0} isRemoteNotificationEnabled {1}", enable, isRemoteNotificationEnabled);
		// Opting out tags the device "subscribed"="false", and opting in deletes that tag.
		if (isRemoteNotificationEnabled) {
			if (!enable) {
				OneSignal.SendTag("subscribed", "false");
			} else {
				OneSignal.DeleteTag("subscribed");
			}
		}
		
		isNotificationEnabled = enable;		
		MySettings.Save(SaveKeys.settingNotifications, isNotificationEnabled);
		ResetLocalNotifications();
	}
	
	public void ResetLocalNotifications() {
		LocalNotification_ScheduleAll();
	}

	public enum LocalNotifType {
		OfflineTimeUp = 0,			// This time = when offline coins should be at full for current _setting_ 
		OfflineReminder2Hours,		// 2 hours after time reaches full 
		OfflineReminder1Day,
		OfflineReminder3Day,
		Week1,						// 1 week after being offline and inactive by leaving game closed ipad/iphone off etc
		Month1,
		Test1,
		Test2
	}

	void LocalNotification_ScheduleAll() {
		// Clears earlier reminders before scheduling new ones, so a reschedule never leaves
		// duplicates.
		LocalNotification_Cancel(LocalNotifType.OfflineTimeUp);
		LocalNotification_Cancel(LocalNotifType.OfflineReminder2Hours);
		LocalNotification_Cancel(LocalNotifType.OfflineReminder1Day);
		LocalNotification_Cancel(LocalNotifType.OfflineReminder3Day);
		LocalNotification_Cancel(LocalNotifType.Week1);
		LocalNotification_Cancel(LocalNotifType.Month1);

		if (!_debugLocal) {
			Prime31.EtceteraAndroid.cancelAllNotifications();
		}

		// With notifications off, the cancels above are all that happens.
		if (!isNotificationEnabled) { return; }

		long SEC_MIN = 60;
		// 60×60 = 3600 seconds, so a day is 86400, a week 604800 and a 31-day month 2678400.
		long SEC_HOUR = SEC_MIN*SEC_MIN;
		long SEC_DAY = SEC_HOUR*24;
		long SEC_WEEK = SEC_DAY*7;
		long SEC_MONTH = SEC_DAY*31;
		
		
		string msg;
		
		long lOfflineTime = PanelMain.Instance.OfflineMaxTimer();
		// Nothing is scheduled when the offline timer is zero or less. The reminders follow the
		// timer: if it is 7200 s, they fire at 7200, 14400, 93600 and 266400 s.
		if (lOfflineTime > 0) {
			msg = "Offline time is up! Collect your bitcoins now to reset timer!";
			LocalNotification_Schedule(LocalNotifType.OfflineTimeUp, lOfflineTime, msg);
			
			msg = "Oh no! You're wasting money, collect your bitcoins now to reset timer!";
			LocalNotification_Schedule(LocalNotifType.OfflineReminder2Hours, lOfflineTime + (SEC_HOUR*2), msg);
			
			msg = "You have bitcoins waiting for you! Play now to reset your timer!";
			LocalNotification_Schedule(LocalNotifType.OfflineReminder1Day, lOfflineTime + SEC_DAY, msg);
			
			msg = "We haven't seen you in a while. You have bitcoins waiting for you!";
			LocalNotification_Schedule(LocalNotifType.OfflineReminder3Day, lOfflineTime + (SEC_DAY*3), msg);
		
			msg = "Your house misses you, come mine some bitcoins!";
			// Week1 and Month1 count from now, not from the offline timer.
			LocalNotification_Schedule(LocalNotifType.Week1, SEC_WEEK, msg);
		
			msg = "Your house misses you, come mine some bitcoins!";
			LocalNotification_Schedule(LocalNotifType.Month1, SEC_MONTH, msg);
		}
		
	}



}
