/*
 * Shows a typed-out speech bubble for the player's character, one message at a time, from a queue.
 * Show replaces whatever is queued or showing, and ShowNext starts the coroutine for the head
 * entry. The coroutine sizes the bubble to the text, types it with a talking sound, and closes it
 * after 10 seconds unless a click or new message closes it first. While the phone is open outside
 * preview mode, entries are put back at the front of the queue. The character's idle, click, event
 * and time-travel lines come from the DB_MiscLines table and are rebuilt on each era change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

using GoogleFu;

public class SpeechBubble : MonoBehaviour {

	/// <summary>
	/// One queued message, with an optional callback invoked on dismissal with (0, empty string)
	/// and the seconds to wait before showing.
	/// </summary>
	public class SpeechEntry
	{
		public string msg;
		public Action<int,string> action;
		public float delay;
	}
	
	/// <summary>
	/// Queue; index 0 is shown next.
	/// </summary>
	List<SpeechEntry> lEntries = new List<SpeechEntry>();
	
	public GameObject SpeechBubbleParent;
	public UILabel LabelSpeechBubble;
	public GameObject BlockSpeechInput;
	
	public static SpeechBubble Instance;
	
	[NonSerialized]
	public bool isVisible=false;
	
	/// <summary>
	/// Callback of the entry now on screen, called by Click_Bubble.
	/// </summary>
	Action<int, string> aDone;
	
	SpeechBubble.SpeechEntry currentEntry;
	
	/// <summary>
	/// True while the text is being typed; clearing it makes the typing loop print the rest at
	/// once.
	/// </summary>
	bool _bAnimating=false;
	string currentText;

	
	void Awake()
	{
		Instance=this;
		SpeechBubbleParent.SetActive(false);
		BlockSpeechInput.SetActive(false);

		// The lines are built here so they exist before any comment is requested.
		CharInitLines();
	}
	
	public static void Show (string msg, float delay=0, bool popToFront=false, Action<int, string> action = null)
	{
		if(PanelMain.Instance._DebugFastMode==true)
			return;

		if (String.IsNullOrEmpty(msg))
			return;
		
		SpeechEntry s = new SpeechEntry();
		s.msg=msg;
		s.action = action;
		s.delay=delay;
		
		// stop the bubble being typed or waiting on its delay, then clear current queue if any
		Instance.StopAllCoroutines();
		// After this the queue is empty, so each call leaves the new message as the only entry.
		if (Instance.lEntries.Count>0 || Instance.isVisible==true)
			Instance.ClearQueueAndClose();		
		
		if (popToFront)
		{
			Instance.lEntries.Insert(0,s);
		}else{
			Instance.lEntries.Add(s);
		}
		Instance.ShowNext();
	}
	
	public void ShowNext()
	{
		// Only one bubble at a time; the next entry waits until CloseWindow calls back here.
		if (isVisible) return;
		if (lEntries.Count==0) return;
		
		SpeechEntry popupWindowEntry = lEntries[0];
		lEntries.Remove(popupWindowEntry);
		StartCoroutine(crPopupWindowAnimate(popupWindowEntry));
	}
	
	System.Collections.IEnumerator crPopupWindowAnimate(SpeechEntry we)
	{
		// Checked both before and after the delay, since the phone may open while waiting.
		if (SmartPhone.Instance.isPhoneOpen && SmartPhone.Instance.isPreviewMode == false)
		{
			SaveForLater(we); // save back for later
			yield break;
		}
		if (we.delay>0) yield return new WaitForSeconds(we.delay);

		if (SmartPhone.Instance.isPhoneOpen && SmartPhone.Instance.isPreviewMode == false)
		{
			SaveForLater(we); // save back for later
			yield break;
		}

		aDone = we.action;
		currentEntry = we;
		
		isVisible=true;
		LabelSpeechBubble.text=string.Empty;
		SpeechBubbleParent.SetActive (true);
		
		// animate it in		
		UISprite sprBubble = SpeechBubbleParent.GetComponentInChildren<UISprite>();
		
		HOTween.Kill(sprBubble.transform);
		
		// Starts at zero scale, then grows to full size with the tween below.
		sprBubble.transform.localScale = new Vector3(0,0,0);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// The label must hold the text before it can report printedSize.
		LabelSpeechBubble.text=PanelMain.Instance.ProcessGameText(we.msg); // present label so we can get the size of it
		
		// calc size - then resize
		float bubbleWidth =15 + LabelSpeechBubble.printedSize.x/4 ;
		float bubbleHeight =16+ LabelSpeechBubble.printedSize.y/4 ;
		
		// Example: printed text of 200 by 40 gives a 65 by 26 bubble; 400 wide would give 115,
		// capped to 93.
		bubbleWidth=Mathf.Min(93, bubbleWidth);
		sprBubble.SetDimensions ((int)bubbleWidth, (int)bubbleHeight);
		
		HOTween.To (sprBubble.transform, 0.4f, new TweenParms()
					.Prop ("localScale", new Vector3(1,1,1))
					.Ease (EaseType.EaseOutQuint)
					.OnComplete (()=> {
						}));	

		
		// print char by char
					
		// Typewriter animation of text
		_bAnimating=true;
		
		// processedText is read before the label is cleared, so typing rebuilds the same text.
		string text = LabelSpeechBubble.processedText;
		LabelSpeechBubble.text=string.Empty;
		
		yield return new WaitForSeconds(0.2f);

		// odd reaches 2 on the first character, so the pauses follow the 1st, 3rd, 5th character
		// and so on.
		int odd = 1;
		
		float timeSinceLastPlay = Time.time;
		bool bRandomSound = false; // less annoying this way.
		
		SoundName snd = SoundName.talkingSounds_3;
		
		foreach (char letter in text)
		{			
			LabelSpeechBubble.text += letter;
			odd++;
			
			// Pause every 2nd character
			if (odd % 2 == 0)
			{
				yield return new WaitForSeconds(0.033333333333f);
			}

			// Play sound every 0.12 seconds
			if (Time.time > timeSinceLastPlay)
			{
				// The time advances by a fixed step rather than resetting to now, so after long
				// frames the sound fires again on following characters until it catches up.
				timeSinceLastPlay += 0.12f;
				if (bRandomSound) snd = (SoundName)(UnityEngine.Random.Range((int)(SoundName.talkingSounds_2), ((int)(SoundName.talkingSounds_5) ) ));
				SoundManager.PlaySound(snd, 0.5f);
			}
			
			// A click during typing ends up here, and the full text is shown at once.
			if (!_bAnimating)
			{
				LabelSpeechBubble.text = text;
				break;
			}
		}
		
		
		_bAnimating = false;

		// Cuts the last talking sound so it does not run past the text.
		SoundManager.StopSound(snd);
		
		// wait a bit
		yield return new WaitForSeconds(10);
		
		// Only closes if this same entry is still showing, because a new Show or a click may
		// already have replaced or closed it.
		if (isVisible && currentEntry==we) CloseWindow(false, true);
	}
	
	public void ClearQueueAndClose()
	{
		if (isVisible)
			CloseWindow(false, false); // close without ShowNext()

		lEntries.Clear();
	}

	public void CloseWindow(bool bSave = false, bool bShowNext = true)
	{
		if (!isVisible) return;
		
		_bAnimating=false;
		
		SpeechBubbleParent.SetActive (false);
		
		isVisible=false;
		
		// Saving puts the closed entry back at the front so it shows again later.
		if (bSave) SaveForLater(currentEntry);
		else if (bShowNext) ShowNext(); // auto fetch next entry if any
	}
	
	void SaveForLater(SpeechEntry we)
	{
		if (we!=null)
		{
			lEntries.Insert(0,we);
		}
	}
	
	public void Click_Bubble()
	{
		// The first click during typing only completes the text; the next click dismisses the
		// bubble.
		if (_bAnimating)
		{
			_bAnimating = false; // if still animating prevent it from clouding UI
			return;
		}
		// send result back 
		if (aDone != null) aDone(0, string.Empty);
		
		CloseWindow(false, true);
	}

	//
	// Character speech bubbles
	// 
	public void CharIdleComment()
	{
		// Idle comments are skipped while anything else holds the screen.
		if (isVisible || SmartPhone.Instance.isPhoneOpen || PopupWindow.Instance.isVisible || RandomEvent.Instance.isVisible)
			return;

		if (Avatar.Instance.isCustomizerOpen)
			return;

		if (!TaskSystem.Instance.AllowRandomEvents())
			return;

		// take the next idle comment in the list
		string sText = charIdleLines[_currentCharIdleLine];

		// Walks the shuffled list and reshuffles when it wraps, so within one pass no line
		// repeats.
		_currentCharIdleLine++;
		if (_currentCharIdleLine>=charIdleLines.Count)
		{
			charIdleLines.Shuffle();
			_currentCharIdleLine = 0;
		}

		sText = PanelMain.Instance.ProcessGameText(sText);
		SpeechBubble.Show(sText);
	}
	int _currentCharIdleLine = 0;

	public void CharClickComment()
	{
		if (isVisible || SmartPhone.Instance.isPhoneOpen || PopupWindow.Instance.isVisible || RandomEvent.Instance.isVisible)
			return;

		// take the next click comment in the list
		string sText = charClickLines[_currentCharClickLine];
		
		_currentCharClickLine++;
		// Click lines cycle in table order with no reshuffle.
		if (_currentCharClickLine>=charClickLines.Count)
		{
			_currentCharClickLine = 0;
		}
		
		sText = PanelMain.Instance.ProcessGameText(sText);
		SpeechBubble.Show(sText);
	}
	int _currentCharClickLine = 0;

	public void CharEventResponse(bool bPositive, string sOption = null)
	{
		string sText = string.Empty;
		List<string> list = null;
		if (bPositive)
		{			
			// Copied so the optional extra option joins the pick without changing the stored list.
			list = new List<string>(charGoodEventLines);
		}else{
			list = new List<string>(charBadEventLines);
		}
		
		if (!String.IsNullOrEmpty(sOption))	
			list.Add(sOption);
		
		sText = MyListExtensions.PickRandom(list);

		SpeechBubble.Show(sText);
	}

	public void CharTimeTravelResponse()
	{
		string sText = MyListExtensions.PickRandom(charTimeTravel);
		
		SpeechBubble.Show(sText);
	}

	//
	// Character comment lists - initialized at start of game and reset each era change 
	//

	List<string> charIdleLines = new List<string>();
	List<string> charClickLines = new List<string>();
	List<string> charGoodEventLines = new List<string>();
	List<string> charBadEventLines = new List<string>();
	List<string> charTimeTravel = new List<string>();

	public void OnEraChange()
	{
		CharInitLines();
	}

	void CharInitLines()
	{
		// Cleared first so an era change replaces the lists rather than adding to them.
		charIdleLines.Clear();
		charClickLines.Clear();
		charGoodEventLines.Clear();
		charBadEventLines.Clear();
		charTimeTravel.Clear();
		
		// Idle and ClickChar rows are used from every era; the event and time-travel rows only
		// when their era matches the current one.
		foreach (GoogleFu.DB_MiscLinesRow row in DB_MiscLines.Instance.Rows)
		{
			if (String.IsNullOrEmpty(row._line)) continue;		// don't waste time
			
			switch (row._type)
			{
			case "Idle" 			: 
			{
				charIdleLines.Add (row._line);
				break;
			}
				
			case "ClickChar"	:
			{ 
				charClickLines.Add (row._line); 
				break; 
			}
				
			case "CharGoodEvent"	:
			{
				if(row._era==(int)EraManager.currentEra)
				{
					charGoodEventLines.Add (row._line);
				}
				break;
			}
			case "CharBadEvent"	:
			{ 	
				if(row._era==(int)EraManager.currentEra)
				{
					charBadEventLines.Add (row._line);
				}
				break;
			}
			case "CharTimeTravel":
			{
				if(row._era==(int)EraManager.currentEra) 
				{
					charTimeTravel.Add (row._line);
				}
				break;
			}
			}
		}
		charIdleLines.Shuffle();
	}
}
