/*
 * Sends game events to Flurry and mirrors a chosen few to Unity Analytics through MyAnalytics.
 * Each parameterised LogEvent overload packs one to five FlurryParams/value pairs into a
 * dictionary keyed by the enum names. LogEventWithParams forwards the listed kinds, then logs the
 * event to Flurry. Start opens the Flurry session, and mirrored events need MyAnalytics.Instance
 * to be set.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class MyFlurry : MonoBehaviour
{
	/// <summary>
	/// Controls only local debug output of each event; Flurry logging happens either way.
	/// </summary>
	public static bool _EnableLogging = false;

	public static MyFlurry Instance = null;

	void Awake()
	{
		Instance = this;
	}

	void Start() 
	{
		FlurryAnalytics.startSession("YOUR_FLURRY_API_KEY", false);
	}

	public static void LogEvent(FlurryEvent eventName)
	{
		if(_EnableLogging) { D.LogD("Flurry Logging: {0}", eventName); }
		// The parameterless overload goes straight to Flurry and is never mirrored.
		FlurryAnalytics.logEvent(eventName.ToString(), false);
	}
	
	public static void LogEvent(FlurryEvent eventName, FlurryParams param1, string value1)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(param1.ToString(), value1);
		LogEventWithParams(eventName, parameters);
	}
	
	public static void LogEvent(FlurryEvent eventName, FlurryParams param1, string value1,
	                            FlurryParams param2, string value2)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// Dictionary.Add throws ArgumentException if the same FlurryParams is passed twice, and
		// the event is then not logged, so every pair needs its own key.
		parameters.Add(param1.ToString(), value1);
		parameters.Add(param2.ToString(), value2);
		LogEventWithParams(eventName, parameters);
	}
	
	public static void LogEvent(FlurryEvent eventName, FlurryParams param1, string value1,
	                            FlurryParams param2, string value2,
	                            FlurryParams param3, string value3)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(param1.ToString(), value1);
		parameters.Add(param2.ToString(), value2);
		parameters.Add(param3.ToString(), value3);
		LogEventWithParams(eventName, parameters);
	}
	
	public static void LogEvent(FlurryEvent eventName, FlurryParams param1, string value1,
	                            FlurryParams param2, string value2,
	                            FlurryParams param3, string value3,
	                            FlurryParams param4, string value4)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(param1.ToString(), value1);
		parameters.Add(param2.ToString(), value2);
		parameters.Add(param3.ToString(), value3);
		parameters.Add(param4.ToString(), value4);
		LogEventWithParams(eventName, parameters);
	}
	
	public static void LogEvent(FlurryEvent eventName, FlurryParams param1, string value1,
	                            FlurryParams param2, string value2,
	                            FlurryParams param3, string value3,
	                            FlurryParams param4, string value4,
	                            FlurryParams param5, string value5)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(param1.ToString(), value1);
		parameters.Add(param2.ToString(), value2);
		parameters.Add(param3.ToString(), value3);
		parameters.Add(param4.ToString(), value4);
		parameters.Add(param5.ToString(), value5);
		LogEventWithParams(eventName, parameters);
	}
	
	private static void LogEventWithParams(FlurryEvent eventName, Dictionary<string, string> parameters)
	{
		if(_EnableLogging) { D.LogD("Flurry Logging: {0} {1}", eventName.ToString(), parameters.ToPrettyString<string, string>()); }
		
		// The listed events go to Unity Analytics too; every event, listed or not, falls through
		// to the Flurry call below.
		switch (eventName)
		{
		case FlurryEvent.ResetGame:
		case FlurryEvent.FreeStuff:
		case FlurryEvent.ShareStart:
		case FlurryEvent.ShareResult: 
		case FlurryEvent.Achievement:
		case FlurryEvent.Reinvest:
		case FlurryEvent.HbSpend:
			MyAnalytics.Instance.CustomEvent (eventName.ToString(), parameters);
			break;
		}	
		
		// Each event reaches Flurry exactly once, whether or not it was mirrored.
		FlurryAnalytics.logEvent(eventName.ToString(), parameters, false);
	}
}
