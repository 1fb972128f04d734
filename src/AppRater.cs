/*
 * Decides whether to show a rating prompt and handles the answer. After checks on task progress,
 * the stored prompt version and a per-day flag, it shows a rating popup. Any answer except button
 * 4 marks this version as prompted. Button 3 leads to the store review page, and other answers
 * lead to a text prompt whose input is posted to a Google Form. State lives in MySettings keys, so
 * the checks hold across sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using GoogleFu;

public class AppRater
{
	public static string AppBitcoinBillionaireID = "YOUR_APP_STORE_ID";
	
	/// <summary>
	/// Static, so once the editor turns it on it stays on for the session.
	/// </summary>
	static bool _debugLogging = false;
	
	// Current app ID 
	[NonSerialized]
	public static string AppID = AppBitcoinBillionaireID;

	/// <summary>
	/// bForce skips the progress, version and daily checks.
	/// </summary>
	public static void StartRatingCheck(bool bForce = false)
	{
        if (Application.isEditor)
			_debugLogging = true;

		if (TaskSystem._highestTaskCompleted < 7 && !bForce)
		{
			if (_debugLogging)
				D.LogD ("AppRater: skipping _highestTaskCompleted < 7 is {0}", TaskSystem._highestTaskCompleted);
			return;
		}

		String s = MySettings.Load (SaveKeys.reviewVersionPromptNew, "1.0");
		// Unparseable stored or bundle versions fall back to 1.0, so the comparison can still run.
		Version lastPromptVersion;
		try{
			lastPromptVersion = new Version (s);
		}
		catch
		{
			lastPromptVersion = new Version (1, 0);
		}

		Version currentBundleVersion;
		try{
			currentBundleVersion = new Version (PanelMain.Instance._bundleVersion);
		}
		catch
		{
			currentBundleVersion = new Version (1, 0);
		}

		bool askedToday = MySettings.Load (SaveKeys.reviewPromptToday, false);
		int lastBundleCode = MySettings.Load (SaveKeys.reviewBuildPrompt, 0);

		if (_debugLogging)
			D.LogD ("AppRater: askedToday: {1} lastReviewPrompt: {0} lastBundleCode: {2} bundleVersion={3} bundleCode={4}", lastPromptVersion, askedToday, 
			        lastBundleCode, currentBundleVersion, PanelMain.Instance._bundleCode);


		// Skips when the stored major and minor are both at least the current ones; e.g. stored
		// 1.2 with current 1.2 skips, while current 1.3 shows the prompt.
		if (!bForce && (lastPromptVersion.Major >= currentBundleVersion.Major && lastPromptVersion.Minor >= currentBundleVersion.Minor)) {
			if (_debugLogging)
				D.LogD ("AppRater: already prompted this major/minor or higher: {0} >= {1}", lastPromptVersion, currentBundleVersion);
			return;
		}

		if (askedToday && !bForce) {
			if (_debugLogging)
				D.LogD ("AppRater: already asked today: {0}", lastPromptVersion);
			return;
		}

		// The flag is set before the popup, whatever the answer, so later calls this session
		// return early.
		DontAskAgainToday ();

		PanelMain.Instance.EventEnsureTime(20f);
		PopupWindow.Instance.Show(PopupWindowStyle.Rating, string.Empty, "What do you think about\nBitcoin Billionaire?",
		                          string.Empty, "MEH", string.Empty, "LOVE IT!",
		(btnId, btnStr) => {
			PanelMain.Instance.EventEnsureTime(20f);
			// Returns without saving the version, so the prompt can show again in this version
			// once the daily flag is cleared.
			if (btnId == 4)
				return;

			DontAskAgainThisVersion();

			if (btnId == 3) {
				PopupWindow.Instance.Show(PopupWindowStyle.Main, string.Empty, "Great! Could you leave\nus a nice review?\n\nIt really helps.",
				                          string.Empty, "NO THANKS", string.Empty, "SURE!",
				                          (btnId2, btnStr2) => {
					if (btnId2 == 3) {
						PanelMain.Instance.StartCoroutine(OpenReviewPageCR());
						}
					});
				
			}
			else {
				PopupWindow.Instance.Show(PopupWindowStyle.Main, string.Empty, "Could you tell us how\nwe could improve?",
				                          string.Empty, "NO THANKS", string.Empty, "SURE!",
				                          (btnId3, btnStr3) => {
					if (btnId3 == 3) {
						PanelMain.Instance.StartCoroutine(StartFeedbackCR());
					}
				});
				
			}
		});
	}
	/// <summary>
	/// Runs on PanelMain because AppRater is not a MonoBehaviour, with a 0.5s pause before opening
	/// the page.
	/// </summary>
	static IEnumerator OpenReviewPageCR () 
	{
		yield return new WaitForSeconds (0.5f);
		OpenReviewPage ();
	}

	static IEnumerator StartFeedbackCR () 
	{
		yield return new WaitForSeconds (0.5f);
		StartFeedback ();
	}

    static void DontAskAgainThisVersion()
    {
		MySettings.Save (SaveKeys.reviewVersionPromptNew, PanelMain.Instance._bundleVersion);
		MySettings.Save (SaveKeys.reviewBuildPrompt, PanelMain.Instance._bundleCode);
    }

    static void DontAskAgainToday()
    {
        MySettings.Save(SaveKeys.reviewPromptToday, true);
    }

    public static void ResetTodayPrompt()
    {
        MySettings.Save(SaveKeys.reviewPromptToday, false);
    }

   static void OpenReviewPage () 
   {
       EtceteraAndroid.openReviewPageInPlayStore(false);
   }

	static void StartFeedback() 
	{
		// In the editor, the entered text is simulated directly.
		if (Application.isEditor)
		{
			EtceteraManager_singleFieldPromptTextEnteredEvent ("Editor Test Feedback");
			return;
		}

		// listen to the events
		EtceteraAndroidManager.promptFinishedWithTextEvent -= EtceteraManager_singleFieldPromptTextEnteredEvent;
		EtceteraAndroidManager.promptFinishedWithTextEvent += EtceteraManager_singleFieldPromptTextEnteredEvent;
		EtceteraAndroid.showAlertPrompt("Enter Feedback", string.Empty, string.Empty, string.Empty, "Submit", "Cancel");
    }

	// single field prompt callbacks
	static void EtceteraManager_singleFieldPromptTextEnteredEvent(string txt)
	{
		// Detaches itself so later prompts don't trigger another submission.
		EtceteraAndroidManager.promptFinishedWithTextEvent -= EtceteraManager_singleFieldPromptTextEnteredEvent;
		PanelMain.Instance.EventEnsureTime(10f);
		PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, string.Empty, "Thank you for your feedback!");

		PanelMain.Instance.StartCoroutine (SubmitGoogleFormCR(txt));
	}


	// Google Form Helpers
	static IEnumerator SubmitGoogleFormCR(string txt) {

		// The constants are the form's entry names; the post carries the feedback text, app
		// version and code, OS, device model and device identifier.
		var formData = new WWWForm ();
		const string GOOGLE_FORM_FEEDBACK_FEEDBACK_ID = "entry.931643323";
		const string GOOGLE_FORM_FEEDBACK_VERSION_ID = "entry.1054560271";
		const string GOOGLE_FORM_FEEDBACK_PLATFORM_ID = "entry.208626514";
		const string GOOGLE_FORM_FEEDBACK_DEVICE_ID = "entry.1309049013";
		const string GOOGLE_FORM_FEEDBACK_DEVICELOCAL_ID = "entry.119091990";

		formData.AddField (GOOGLE_FORM_FEEDBACK_FEEDBACK_ID, txt);
		formData.AddField (GOOGLE_FORM_FEEDBACK_VERSION_ID, string.Format("{0:0.###}.{1}", PanelMain.Instance._bundleVersion, PanelMain.Instance._bundleCode));
		formData.AddField (GOOGLE_FORM_FEEDBACK_PLATFORM_ID, SystemInfo.operatingSystem);
		formData.AddField (GOOGLE_FORM_FEEDBACK_DEVICE_ID, SystemInfo.deviceModel);
		formData.AddField (GOOGLE_FORM_FEEDBACK_DEVICELOCAL_ID, SystemInfo.deviceUniqueIdentifier);

		// POST the data to Google Form
		const string GOOGLE_FORM_URL = "https://docs.google.com/forms/d/YOUR_FORM_ID/formResponse";
		// Reposts every 10s until a request has no error, with no limit on attempts; using
		// disposes each request after its attempt.
		while (true) {
			using (var www = new WWW(GOOGLE_FORM_URL, formData)) {
				yield return www;

				if (www.error != null) {
					D.LogD("WWWSendFeedbackCR - Error: {0}", www.error);
				} else {
					D.LogD("WWWSendFeedbackCR - Success");
					break;
				}
			}	
			yield return new WaitForSeconds (10f);
		}
	}
}
