// Stand-ins for analytics, attribution, push messaging, crash reporting and the cross-promotion
// news service (Flurry, GameAnalytics, Kochava, OneSignal, Bugsnag, NoodleNews). Nothing is sent:
// each records or prints what it is given.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Flurry, GameAnalytics and Kochava classes here keep each event as one string in a public
/// Events list. The real SDKs send the parameters, item types, receipts and timing flags to their
/// services; those are dropped here. startSession, Init, ClearLog, ClearQueue, AddToTab and
/// SendPurchase do nothing.
/// </summary>
public static class FlurryAnalytics
{
	public static readonly List<string> Events = new List<string> ();
	public static void startSession (string apiKey, bool enableCrashReporting) { }
	public static void logEvent (string eventName, bool isTimed) { Events.Add (eventName); }
	public static void logEvent (string eventName, Dictionary<string, string> parameters, bool isTimed) { Events.Add (eventName); }
}

namespace GameAnalyticsSDK
{
	public static class GA_Resource
	{
		public enum GAResourceFlowType { GAResourceFlowTypeSource = 1, GAResourceFlowTypeSink = 2 }
	}

	public static class GA_Progression
	{
		public enum GAProgressionStatus { GAProgressionStatusStart = 1, GAProgressionStatusComplete = 2, GAProgressionStatusFail = 3 }
	}

	public static class GameAnalytics
	{
		public static readonly List<string> Events = new List<string> ();
		public static void NewDesignEvent (string eventName) { Events.Add (eventName); }
		public static void NewDesignEvent (string eventName, float value) { Events.Add (eventName + "=" + value); }
		public static void NewResourceEvent (GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) { Events.Add (flowType + ":" + currency + ":" + amount); }
		public static void NewProgressionEvent (GA_Progression.GAProgressionStatus status, string progression01, string progression02) { Events.Add (status + ":" + progression01 + ":" + progression02); }
		public static void NewBusinessEventGooglePlay (string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) { Events.Add ("business:" + itemId); }
	}
}

public static class Kochava
{
	public static readonly List<string> Events = new List<string> ();
	public static void ClearLog () { }
	public static void ClearQueue () { }
	public static void FireEvent (string eventName, string eventData) { Events.Add (eventName); }
}

public static class OneSignal
{
	public delegate void NotificationReceived (string message, Dictionary<string, object> additionalData, bool isActive);
	public delegate void IdsAvailable (string playerID, string pushToken);
	public delegate void TagsReceived (Dictionary<string, object> tags);

	/// <summary>The tags this player carries; kept for the session.</summary>
	public static readonly Dictionary<string, object> Tags = new Dictionary<string, object> ();
	public static void Init (string appId, string googleProjectNumber, NotificationReceived handler) { }
	public static void SendTag (string key, string value) { Tags [key] = value; }
	public static void DeleteTag (string key) { Tags.Remove (key); }
	public static void GetTags (TagsReceived handler) { handler (new Dictionary<string, object> (Tags)); }
	/// <summary>No push service is reached, so the player has an id and no push token.</summary>
	public static void GetIdsAvailable (IdsAvailable handler) { handler ("local-player", null); }
	public static void SendPurchase (double amount) { }
}

public static class Bugsnag
{
	public static void AddToTab (string tabName, string attributeName, string attributeValue) { }
	public static void Notify (Exception e) { Notify (e, null); }
	/// <summary>
	/// Bugsnag's Notify sends an error report to its service, but here only the context and the
	/// exception message go to the Unity log, and a null context prints as empty.
	/// </summary>
	public static void Notify (Exception e, string context) { Debug.Log ("[Bugsnag] " + context + ": " + e.Message); }
}

public static class NoodleNews
{
	public class NoodleNewsPopup
	{
		public int popup_id;
		public string title = "";
		public string description = "";
		public string positive_button_text = "";
		public string negative_button_text = "";
		public string parameter_2 = "";
	}

	/// <summary>A news popup waiting to be shown: none unless one is set.</summary>
	public static NoodleNewsPopup Waiting;

	public static void CheckPopupAsync (Action<bool> done) { done (Waiting != null); }
	public static NoodleNewsPopup GetPopupInfo () { return Waiting; }
	public static void SetPopupViewed (NoodleNewsPopup p) { if (p == Waiting) Waiting = null; }
	public static void PositiveButtonClicked (NoodleNewsPopup p) { }
	public static void OpenMoreGames () { Application.OpenURL ("https://example.invalid/more-games"); }
}
