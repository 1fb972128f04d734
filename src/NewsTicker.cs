/*
 * Runs a single-line news ticker: lines are gathered from the news, investment and room-upgrade
 * tables for the current era, shuffled, and scrolled right to left across a label one at a time.
 * Update moves the label each frame. Once it passes its end point, TickerResume fades it out and
 * then either restores a line that was cut off or calls TickerReset, whose coroutine waits five to
 * ten seconds and scrolls the next line. Announce and TickerInterrupt break into a scrolling line
 * and save it in _saveLine and _saveScrolling for TickerResume to bring back. Every scrolled line
 * enters a five-entry history shown in the news popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleFu;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;


public class NewsTicker : MonoBehaviour
{
	List<string> newsLines = new List<string>();
	public UILabel Ticker;
	public UISprite TickerBG;

	private bool isScrolling = false;
	private float tickerWidth = 0f;

	public static NewsTicker Instance;
	int currentLine = 0;
	string _saveLine = string.Empty;
	bool _saveScrolling = false;
	bool isFadeOut = false;
	private float xMove, xEnd;
	Vector3 pos,posEnd;
	bool isInterruptLine = false;
	/// <summary>
	/// Static, so a room change made anywhere is noticed when crStartNext compares it with
	/// LastRoom.
	/// </summary>
	[NonSerialized] public static int CurrentRoom = 1;

	/// <summary>
	/// Room the current list was built for; when it differs from CurrentRoom, crStartNext rebuilds
	/// the list before the next line.
	/// </summary>
	private int LastRoom = -1;
	float Speed = 100f;
	float fWaitLow = 5f;
	float fWaitHigh = 10f;

	void Awake() 
	{
		Instance = this;
	}

	/// <summary>
	/// Runs as a coroutine: the label stays hidden for one second before the list is built and the
	/// width is measured. tickerWidth is the screen width scaled by the root's pixel size
	/// adjustment and floored, giving the width in the UI's own units.
	/// </summary>
	IEnumerator Start () 
	{
		Ticker.gameObject.SetActive(false);
		yield return new WaitForSeconds(1f);
		RegenerateList ();
		tickerWidth = Mathf.Floor(UIRoot.list[0].pixelSizeAdjustment * Screen.width);
		WelcomeBack ();
	}

	/// <summary>
	/// Does nothing while tickerWidth is still zero, so a call that arrives before Start has
	/// measured the screen shows no greeting.
	/// </summary>
	public void WelcomeBack () {
		if (tickerWidth == 0)
			return;
		if (PanelMain.Instance._isFirstPlay)
			TickerScroll ("Welcome to Bitcoin Billionaire!");
		else
			TickerScroll ("Welcome back to Bitcoin Billionaire!");
	}

	/// <summary>
	/// With bStart false, the text is set in place unless a fade-out is under way. With bStart
	/// true, the current line and scroll state are saved, unless an interrupt already saved the
	/// line underneath. A scrolling line then fades out over 0.25 seconds first, and isFadeOut
	/// stays set until the new text starts fading in. StopAllCoroutines cancels any pending
	/// next-line wait.
	/// </summary>
	public void Announce (string text, bool bStart)
	{
		StopAllCoroutines ();

		if (!bStart) {
			if (isFadeOut)
				return;
			AnnounceText (text);
		}

		else
		{
			if (!isInterruptLine) {
				_saveScrolling = isScrolling;
				_saveLine = Ticker.text;
			}

			if (isScrolling) {
				isScrolling = false;
				HOTween.Kill(Ticker);
				isFadeOut = true;
				HOTween.To (Ticker, 0.25f, new TweenParms ().Prop ("alpha", 0, false).Ease (EaseType.Linear)
				           .OnComplete (delegate() {
					isFadeOut = false;
					AnnounceFadeOn (text);
					})
				);
			}

			else
			{
				AnnounceFadeOn (text);
			}
		}
	}

	void AnnounceFadeOn (string text)
	{
		AnnounceText (text);
		// Alpha goes to zero after the text is set, so the 0.25 second tween fades it in from
		// nothing.
		Ticker.alpha = 0f;
		HOTween.To(Ticker, 0.25f, new TweenParms().Prop("alpha", 1, false).Ease(EaseType.Linear)
		           .OnComplete(delegate() {
		})
		);
	}

	void AnnounceText (string text)
	{
		if (Ticker.gameObject.activeSelf == false)
			Ticker.gameObject.SetActive(true);
		
		Ticker.text = text;
		Vector3 pos = Ticker.transform.localPosition;
		// Places the label half its own width left of the origin; no scrolling starts, so it stays
		// where it is.
		Ticker.transform.localPosition = new Vector3(-Ticker.localSize.x/2, pos.y, 0);
	}
	
	/// <summary>
	/// Returns the line at currentLine and advances it, wrapping to 0 at the end: with three lines
	/// the order is 0, 1, 2, 0. The text passes through ProcessGameText before display.
	/// </summary>
	string GetNextLine () {
		string sOut = newsLines [currentLine++];
		if (currentLine >= newsLines.Count)
			currentLine = 0;

		sOut = PanelMain.Instance.ProcessGameText (sOut);
		return sOut;
	}

	/// <summary>
	/// Moves the label left by Speed units per second, scaled by the frame time, and holds it still
	/// in sleep mode. The end check uses the position from before this frame's step, so the line
	/// stops one frame after crossing xEnd.
	/// </summary>
	void Update () {

		if (isScrolling) {

			if (PanelMain.Instance._isSleepMode)
				return;

			xMove = Time.deltaTime * Speed;
			pos = Ticker.transform.localPosition;
			Ticker.transform.localPosition = new Vector3 (pos.x - xMove, pos.y, pos.z);
			
			if (pos.x < xEnd) {
				isScrolling = false;
				TickerResume ();
			}
		}
	}

	/// <summary>
	/// While _isFirstPlay holds, TickerReset starts this coroutine again, so it keeps waiting
	/// without scrolling until first play ends.
	/// </summary>
	IEnumerator crStartNext () {
		float newWaitTime = UnityEngine.Random.Range (fWaitLow, fWaitHigh);
		yield return new WaitForSeconds (newWaitTime);

		if (PanelMain.Instance._isFirstPlay) {
			TickerReset();
			yield break;
		}

		if (LastRoom != CurrentRoom) {
			RegenerateList ();
		}

		TickerScroll (GetNextLine());
	}
	/// <summary>
	/// The first entry with the given level decides; if no entry matches, the level counts as not
	/// owned.
	/// </summary>
	bool isInvestmentOwned (int level) 
	{
		foreach (InvestmentEntry ce in GameDB.Instance._dbInvestments) {
			if (ce.level == level) {
				if (ce.qty > 0)
					return true;
				else
					return false;
			}
		}
		return false;
	}
	public void OnNewInvestment (InvestmentEntry ie) {
		RegenerateList (ie.level);
	}

	public void OnNewSoftware (SoftwareEntry se) {
		// Only whole-number versions and 1.3 rebuild the list: 2.0 passes because 2.0 % 1 is 0,
		// while 2.5 does not.
		if (se.Version % 1f == 0f || se.Version == 1.3f) {
			RegenerateList (-1,se.Version);
		}
	}

	public void OnResetGame (string sMessage) {
		// Newlines become spaces so the message fits the single scrolling line.
		sMessage = sMessage.Replace ("\n", " "); 
		CurrentRoom = 1;
		RegenerateList ();
		if (!String.IsNullOrEmpty (sMessage))
			TickerScroll (sMessage);
	}
	public void OnEraChange (string sMessage) {
		RegenerateList ();
		if (!String.IsNullOrEmpty (sMessage))
			TickerScroll (sMessage);

	}
	/// <summary>
	/// newLevel and newVersion name a just-gained investment or software version whose lines go to
	/// the front instead of being shuffled. With the defaults of -1, nothing is held aside unless a
	/// row's level or version is -1. An upgrade line joins when the current version is at least the
	/// row's version. Its progress line joins only when the integer parts match or the row is
	/// version 4 or above: at version 2.5, a row of version 2 adds its progress line and a row of
	/// version 1 does not.
	/// </summary>
	void RegenerateList (int newLevel = -1, float newVersion = -1)
	{
		LastRoom = CurrentRoom;
		// currentLine returns to 0, so the rebuilt list starts at its first line, which is where
		// held-aside lines are placed.
		currentLine = 0;
		newsLines.Clear ();
		string newInvestmentLine = string.Empty;
		string newSoftwareLine = string.Empty;
		string newSoftwareProgress = string.Empty;

		DB_NewsTicker dbNewsLines = DB_NewsTicker.Instance;
		foreach (DB_NewsTickerRow dbn in dbNewsLines.Rows) {
			if (String.IsNullOrEmpty (dbn._line))
				continue;

			if (dbn._era != (int)EraManager.currentEra)
				continue;

			if (dbn._room == CurrentRoom) {
				newsLines.Add (dbn._line);
			}
		}

		DB_Investments dbInvestments = DB_Investments.Instance;
		foreach (DB_InvestmentsRow dbi in dbInvestments.Rows) {
			if (String.IsNullOrEmpty (dbi._newsline))
				continue;

			if (dbi._era != (int)EraManager.currentEra)
				continue;

			int level = dbi._level;
			if (level == newLevel) {
				newInvestmentLine = dbi._newsline;
			} else {
				if (isInvestmentOwned (level))
					newsLines.Add (dbi._newsline);
			}
		}

		DB_RoomUpgrades dbUpgrades = DB_RoomUpgrades.Instance;
		float v;
		int checkVersion = (int)PanelMain.Instance._softwareVersion.Version;
		int intVersion;
		foreach (DB_RoomUpgradesRow dbu in dbUpgrades.Rows) {
			if (String.IsNullOrEmpty (dbu._newslineitem))
				continue;
			
			if (dbu._era != (int)EraManager.currentEra)
				continue;

			v = dbu._version;
			intVersion = (int)v;
			if (newVersion == v) {
				newSoftwareLine = dbu._newslineitem;
				if (!String.IsNullOrEmpty (dbu._newslineprogress))
					newSoftwareProgress = dbu._newslineprogress;
			}
			else if (PanelMain.Instance._softwareVersion.Version >= v) {
				newsLines.Add (dbu._newslineitem);
				if (!String.IsNullOrEmpty (dbu._newslineprogress)) {
					if (intVersion == checkVersion || v >= 4f)
						newsLines.Add (dbu._newslineprogress);
				}
			}
		}

		newsLines.Shuffle ();
		// Each insert goes to position 0, so the front of the list ends up as progress line, then
		// software line, then investment line.
		if (!String.IsNullOrEmpty (newInvestmentLine))
			newsLines.Insert (0, newInvestmentLine);
		if (!String.IsNullOrEmpty (newSoftwareLine))
			newsLines.Insert (0, newSoftwareLine);
		if (!String.IsNullOrEmpty (newSoftwareProgress))
			newsLines.Insert (0, newSoftwareProgress);
	}
	void DebugDumpList () {
		foreach (string s in newsLines) {
			D.Log ("News Line: " + s);
		}
	}
	void TickerReset()
	{
		isScrolling = false;
		Ticker.gameObject.SetActive (false);
		// Runs on this component, so the StopAllCoroutines of Announce and TickerScroll cancel it.
		StartCoroutine (crStartNext ());
	}

	/// <summary>
	/// Fades the label out over 0.5 seconds after the optional delay. If a scrolling line was
	/// saved, TickerScroll restarts it from the right edge; otherwise the label is hidden and the
	/// next-line wait begins.
	/// </summary>
	public void TickerResume(float delay = 0f) {
		HOTween.Kill(Ticker);
		HOTween.To(Ticker, 0.5f, new TweenParms().Prop("alpha", 0, false).Ease(EaseType.Linear)
		           .Delay(delay)
		           .OnComplete(delegate() {
					isInterruptLine = false;
					if (_saveScrolling) {
						_saveScrolling = false;
						TickerScroll (_saveLine);
						HOTween.To(Ticker, 0.5f, new TweenParms().Prop("alpha", 1, false).Ease(EaseType.Linear)
						           .OnComplete(delegate() {
						})
						);
					} else {
				TickerReset();
					}
				})
		);
	}

	/// <summary>
	/// A line that is scrolling is saved and faded out before the interrupt text scrolls.
	/// isInterruptLine keeps the first saved line when interrupts chain, so after two interrupts
	/// TickerResume restores the line underneath both. When nothing is scrolling, no line is
	/// restored afterwards.
	/// </summary>
	public void TickerInterrupt (string text) {
		StopAllCoroutines ();
		_saveScrolling = isScrolling;
		if (_saveScrolling) {
			if (!isInterruptLine)
				_saveLine = Ticker.text;
			isInterruptLine = true;
			isScrolling = false;
			HOTween.Kill(Ticker);
			HOTween.To (Ticker, 0.5f, new TweenParms().Prop("alpha", 0, false).Ease(EaseType.Linear)
			           .OnComplete(delegate() {
				TickerScroll (text);
			})
			);
		}
		else {
			isInterruptLine = true;
			TickerScroll (text);
		}
	}
	/// <summary>
	/// Newest entry last, at most five entries.
	/// </summary>
	List<string> lHistory = new List<string> ();
	public void TickerScroll (string text)
	{
		// Removing first moves a repeated line to the newest slot instead of storing it twice;
		// with five entries, a sixth addition drops the oldest.
		lHistory.Remove (text);
		lHistory.Add (text);
		if (lHistory.Count > 5)
			lHistory.RemoveAt (0);

		// Cancels any pending next-line wait from crStartNext.
		StopAllCoroutines ();
		Ticker.text = text;
		isScrolling = true;
		pos = Ticker.transform.localPosition;
		Ticker.transform.localPosition = new Vector3(tickerWidth/2f, pos.y, pos.z);
		Ticker.gameObject.SetActive (true);
		Ticker.color = Color.white;
		Ticker.alpha = 1f;
		// The line starts at tickerWidth/2 and stops once it passes -(tickerWidth/2) minus its own
		// width. With a width of 1000 and a 400-wide label, it moves from 500 to -900, which is
		// 1400 units and takes 14 seconds at Speed 100.
		xEnd = -(tickerWidth/2f) - Ticker.localSize.x;
	}

	int _HistoryPos = 0;

	/// <summary>
	/// Ignored while a tap buff is active or before any line has scrolled; otherwise the popup
	/// opens on the newest entry.
	/// </summary>
	public void Click_Feed () {
		if (PanelMain.Instance._currentTapBuff != BuffTapType.none)
			return;
		if (lHistory.Count < 1)
			return;

		_HistoryPos = lHistory.Count - 1;
		PopupWindow.Instance.Show(PopupWindowStyle.News, "LATEST NEWS", lHistory[_HistoryPos], "TB_AlleLio", 
		                          "", "SHARE", "",
		                          new Action<int, string>(Click_FeedDirection));
	}
	public void Click_FeedFromScoreboard () {
		if (AppDebug.isFullUnlocked && GameVars.Instance.DebugMenu) {
			SmartPhone.Instance.OpenExternalApp (BBAppSelection.MoreDebug, -1);
		}
		else
			Click_Feed ();
	}
	/// <summary>
	/// Button 1 steps to an older entry, 3 to a newer one, and 2 shares. The position is then
	/// clamped to the history, so with five entries a next press at index 4 stays at 4, and the
	/// buttons are disabled at each end.
	/// </summary>
	public void Click_FeedDirection (int btnID, string btnStr) {
		switch (btnID) {
		case 2:
			MySocial.Instance.ShareScreen(MySocial.ShareRoomSource.News, null);
			break;
		case 1:
			_HistoryPos--;
			break;
		case 3:
			_HistoryPos++;
			break;
		}
		
		if (_HistoryPos < 0)
			_HistoryPos = 0;
		if (_HistoryPos >= lHistory.Count-1) 
			_HistoryPos = lHistory.Count-1;
		
		PopupWindow.Instance.SetNewsContent (lHistory[_HistoryPos]);
		PopupWindow.Instance.ButtonPrev.isEnabled = (_HistoryPos > 0);
		PopupWindow.Instance.ButtonNext.isEnabled = (_HistoryPos < lHistory.Count-1);
	}
}
