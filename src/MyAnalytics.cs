/*
 * Forwards game events and purchases to Kochava, MySocial's FB logging methods, GameAnalytics and
 * Unity Analytics. AttributionEvent decides per event which of Kochava and MySocial.FBLogEvent
 * receive it. AttributionPurchase sends a purchase to both. Transaction turns a store purchase
 * into a GameAnalytics business event, and CustomEvent adapts string data for Unity Analytics.
 * Instance is set in Awake and is used by callers such as MyFlurry.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyAnalytics : MonoBehaviour
{
	public static MyAnalytics Instance = null;

	void Awake()
	{
		Instance = this;
	}
	
	void Start()
	{
		// In the editor, Kochava's log and queue are emptied at every start.
		if(Application.isEditor)
		{
			Kochava.ClearLog();
			Kochava.ClearQueue();
		}
	}
	
	public static bool isKochavaOrganic = false;
	// Kochava Attribution
	static void AttributionCallback(string data)
	{
		D.LogD("Kochava AttributionCallback Data = " + data);
	}
	
	public static void AttributionEvent(MyAttributionEvent eventName, float? FBvalue, string eventData,
	                                    string param2="")
	{
		D.LogD("AttributionEvent {0} = {1}, {2}, {3}", eventName, FBvalue, eventData, param2);
		
		// param1 is always added, even when eventData is null or empty; param2 is added only when
		// it is not empty.
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["param1"] = eventData;

		if(param2 != string.Empty){
			parameters["param2"] = param2;
		}
		
		// An empty name after the switch means nothing goes to MySocial; enum values not listed in
		// the switch are sent nowhere.
		string eventnameToLog = string.Empty;
		string eventdataToLog = string.Empty;
		switch (eventName)
		{
			case MyAttributionEvent.ShareResult: 
				eventnameToLog = eventName.ToString();  
				// Doubled braces are literal braces in string.Format, so eventData "x" yields
				// {"type":"x"}.
				eventdataToLog = string.Format("{{\"type\":\"{0}\"}}",eventData);
				Kochava.FireEvent(eventnameToLog, eventdataToLog);
				break;
			case MyAttributionEvent.FBInvited: 
				eventnameToLog = eventName.ToString(); 
				eventdataToLog = string.Format("{{\"amount\":\"{0}\"}}",eventData);
				Kochava.FireEvent(eventnameToLog, eventdataToLog);
				break;
			case MyAttributionEvent.CompletedTutorial:
				// Kochava gets eventData unwrapped here, unlike the two cases above.
				Kochava.FireEvent("completed_tutorial", eventData);
				eventnameToLog = "fb_mobile_tutorial_completion";
				break;
			case MyAttributionEvent.AchievedLevel: 
				// Sent only to MySocial, not to Kochava.
				eventnameToLog = "fb_mobile_level_achieved"; 
				break;
		}
		
		if(eventnameToLog != string.Empty)
		{
			MySocial.Instance.FBLogEvent(eventnameToLog, FBvalue, parameters);
		}
	}

	public void AttributionPurchase(float amount, string currency, string sku, 
	                                string source, bool wasOutOfMoney)
	{ 
		string receipt = string.Empty;

		// Only the Kochava call is guarded. An exception there is reported to Bugsnag and the
		// MySocial purchase below is still logged.
		try
		{
			receipt = string.Format("{{\"sku\":\"{0}\",\"currency\":\"{1}\",\"amount\":\"{2}\"}}", 
			                        sku, currency, amount);
			Kochava.FireEvent("IAPSuccess", receipt);
		}
		catch (System.Exception e)
		{
			Bugsnag.Notify(e, "failed kochava fire event");
		}

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["sku"] = sku;
		parameters["source"] = source;
		parameters["outofmoney"] = wasOutOfMoney;

		MySocial.Instance.FBLogPurchase(amount, currency, parameters);
	}
	
	// UnityAnalytics Attribution
	public void Transaction (string productId, decimal amount, string currency, 
	                         string receiptData, string androidSignature, IAPSource source, bool OutOfMoney)
	{
		// The int cast truncates: 4.99 becomes 499 and 0.999 becomes 99.
		int cents = (int) (amount * 100);

		IAPsku skuAmount = MyIAP.Instance.SkuLookup(productId);
		
		string sourceData = string.Empty;
		// Out-of-money purchases get an "OOM_" prefix on the source name, so both kinds can be
		// told apart in the business event.
		if(OutOfMoney)
		{
			sourceData = "OOM_" + source.ToString();
		} else {
			sourceData = source.ToString();
		}

		// The name of the looked-up IAPsku is passed as the item type, and the raw product id as
		// the item id.
		GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(currency, cents, skuAmount.ToString(), productId, sourceData, receiptData, androidSignature);
	}
	
	public void CustomEvent(string eventName, Dictionary<string, string> eventData)
	{
		// Unity Analytics takes object values, so the strings are copied one by one; keys can't
		// collide because they come from a dictionary.
		Dictionary<string, object> analyticsData = new Dictionary<string, object>();
		foreach (var item in eventData)
		{
			analyticsData.Add(item.Key, item.Value);
		}

		UnityEngine.Analytics.Analytics.CustomEvent(eventName, analyticsData);
	}
	
	public static void DesignEvent(string eventName)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName);
	}
	
	public static void DesignEvent(string eventName, float value)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName, value);
	}
	
	public void SetUserInfo(UnityEngine.Analytics.Gender gender, int birthYear)
	{
		UnityEngine.Analytics.Analytics.SetUserGender(gender);
		UnityEngine.Analytics.Analytics.SetUserBirthYear(birthYear);
	}
}
