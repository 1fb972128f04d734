/*
 * Queues popup requests as WindowEntry records and shows them one at a time on a single reused
 * panel. Show builds an entry and adds it to lEntries, at the front while a RandomEvent is visible
 * unless it is a Reward. It then calls ShowNext, except when a Reward arrives during an event or a
 * tap buff is active. ShowNextCR waits five frames, then ShowNextActual pops the head, lays out
 * every widget for that style and starts the scale-in tween. Buttons report (index, label text) to
 * the entry's action and mostly call CloseWindow, whose close tween ends by calling ShowNext for
 * the next entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PopupWindow : MonoBehaviour
{
	public	UIPanel         Panel;
	public  GameObject		WindowFG;
	
	public	UILabel			LabelButton1;
	public	UILabel			LabelButton2;
	public	UILabel			LabelButton3;
	public	UILabel			LabelButtonX;
	public	UILabel			LabelButtonPrev;
	public	UILabel			LabelButtonNext;
	
    public  UIButton        Button1;
    public  UIButton        Button2;
    public  UIButton        Button3;
    public  UIButton        ButtonX;
	public  UIButton        ButtonPrev;
	public  UIButton        ButtonNext;

    public  UILabel         LabelTitle;
    public  UILabel         LabelContent;
	public	UILabel			LabelStats;
    public  UISprite        Icon;
    public  UISprite        WindowBG;
	public	UISprite		SprCoin;
    public  GameObject      Legend;
    public  GameObject      LegendMetric;
    public  GameObject      LegendStandard;
	public	GameObject		BGTint;
	public	GameObject		_EmailRewards;

	public static PopupWindow Instance;
    
	/// <summary>
	/// Set true in ShowNextCR before layout starts and false in CloseWindowActual; ShowNextCR
	/// refuses to open another entry while it is true.
	/// </summary>
	[System.NonSerialized] public bool isVisible = false;

    // List of entries to show
    List<WindowEntry> lEntries = new List<WindowEntry>();
    /// <summary>
    /// Copied from the shown entry; receives 1, 2 or 3 for the buttons, 4 for X, and -1 with "init"
    /// when a News entry opens.
    /// </summary>
    System.Action<int, string>	aDone;

    /// <summary>
    /// The entry on screen; click handlers read its style, and CloseWindowActual(true) puts it back
    /// at the head of the queue.
    /// </summary>
    WindowEntry currentEntry = null;

	/// <summary>
	/// Start position for the scale-in; reset to the origin per entry and raised to y=150 for
	/// Reward and y=250 for Share.
	/// </summary>
	Vector3	_WindowPosition = Vector3.zero;

    //------------------------------------------

    void Awake()
	{
		Instance = this;

        // Hidden until WindowAnimateOnCR activates it for the first entry.
        Panel.gameObject.SetActive(false);
    }

    public void ShowMsg(PopupWindowStyle style, string title, string content)
	{
		// Only slot 2 gets a label, so a single green "OK!" button shows; with no action, clicking
		// it just closes.
		Show(style, title, content, string.Empty, string.Empty, "OK!", string.Empty, null);
    }

	public void ShowIAPWait(string msg)
	{
		// IAPWaiting gets no button labels and an empty title, so no button or X is shown and
		// closing is left to CloseWindow or CloseAll.
		if (string.IsNullOrEmpty(msg)) msg = "Contacting Store...";
		Show(PopupWindowStyle.IAPWaiting, string.Empty, msg, string.Empty, string.Empty, string.Empty, string.Empty, null);
	}

	public void ShowIAPDisabled()
	{
		Instance.ShowMsg(PopupWindowStyle.Phone, "DEBUG", "Sorry, we can't take your money!\n\nIAP is disabled in this build.");
	}

	public void ShowDebugNotImplemented()
	{
		Instance.ShowMsg(PopupWindowStyle.Phone, "DEBUG", "Sorry, this is not yet implemented.");
	}

	/// <summary>
	/// title and btn1 to btn3 must be non-null because ShowNextActual calls StartsWith on them; an
	/// empty button string hides that button.
	/// </summary>
	public void Show(PopupWindowStyle style, string title, string content, string icon, string btn1, string btn2, string btn3, System.Action<int, string> action)
	{
		WindowEntry entry = new WindowEntry();
		entry.style = style;
		entry.title = title;
		entry.content = content;
		entry.icon = icon;
		entry.btn1 = btn1;
		entry.btn2 = btn2;
		entry.btn3 = btn3;
		entry.action = action;

		// Example: with entries A and B queued during an event, a new non-Reward C becomes [C, A,
		// B] and is shown first; a Reward goes to the back instead.
		if(RandomEvent.Instance.isVisible && style != PopupWindowStyle.Reward)
		{
			// Insert at beginning because it's before a random event
			lEntries.Insert(0, entry);
		}
		else
		{
			// Normal "end of list" sorting
			lEntries.Add(entry);
		}

		// A Reward during an event stays queued without a ShowNext and only opens when a later
		// ShowNext finds the window free.
		if(RandomEvent.Instance.isVisible && style == PopupWindowStyle.Reward) return;
		if(PanelMain.Instance._currentTapBuff != BuffTapType.none) return; // Don't show while an ascension is actively happening

		ShowNext();
	}
	public	void	ShowNext()
	{
		// Raised before the delay so CloseWindowCR waits; cleared in ShowNextCR when nothing
		// opens, or in WindowAnimateOnCR.
		_isQueueing = true;
		StartCoroutine(ShowNextCR());
	}

	bool	_isQueueing = false;
	IEnumerator ShowNextCR()
	{
		// This is delayed because the thing that's trying to open a window will also show the next one

		// Wait a few frames for this to play out
		for(int i = 0; i < 5; i++)
		{
			yield return new WaitForEndOfFrame();
		}

		// Each ShowNext starts its own coroutine; only one that finds isVisible false opens an
		// entry, the rest end here. A button callback that calls Show queues its entry before the
		// click's CloseWindow clears isVisible, so after five frames it can open here.
		if (isVisible || lEntries.Count == 0)
		{
			_isQueueing = false;
			yield break;
				
		}
		// Set before layout so any other pending ShowNextCR sees the window as busy.
		isVisible = true;
		
		ShowNextActual();
    }

	// Force
	public	void	ShowNextActual()
	{
        // Expects at least one queued entry and does not check isVisible, so a direct call lays
        // out over whatever is showing.
        WindowEntry entry = lEntries[0];
        lEntries.Remove(entry);

        currentEntry = entry;

        // [X] can appear in front of any title to spawn the X button
        if(entry.title.StartsWith("[X]"))
        {
            // Replace strips every "[X]" and changes the stored entry, so an entry re-queued by
            // CloseWindowActual(true) reappears without the X button.
            entry.title = entry.title.Replace("[X]", string.Empty);
            ButtonX.gameObject.SetActive(true);
        }
        else
        {
            ButtonX.gameObject.SetActive(false);
        }
        LabelTitle.text = entry.title;

        // The panel is shared by all entries, so this block returns each widget to its default
        // before the style switch overrides it.
        LabelContent.transform.localPosition = new Vector3(0, -50, 0); // If there's art, the text will need to move down
        LabelContent.alignment = NGUIText.Alignment.Automatic;
	    LabelStats.gameObject.SetActive(false);
        Legend.SetActive(false);
	    _EmailRewards.SetActive(false);
        SprCoin.gameObject.SetActive(false);
        LabelContent.fontSize = 28;
        LabelStats.fontSize = 28;
	    ButtonPrev.gameObject.SetActive(false);
	    ButtonNext.gameObject.SetActive(false);
        Icon.GetComponent<UIAnchor>().pixelOffset = new Vector2(0, -19);

		// Default sprites: red, green, green; style cases, a "[blue]" prefix and "SHARE" labels
		// change them below.
		string spr1 = "Button-Red";
		string spr2 = "Button-Green";
		string spr3 = "Button-Green";

        // Gameplay events happening behind the scenes should not be too frequent
        PanelMain.Instance.EventEnsureTime(5.0f);

	    float offlineWidth = 0;
        // Sets background size and sprite and picks which label is shown; most heights here are
        // later recomputed from the printed text, and the widths are kept.
        switch (entry.style)
        {
        case PopupWindowStyle.News:
            WindowBG.SetDimensions(120, 134);
			WindowBG.spriteName = "Container-PopupLt" + EraManager.spriteSuffix;

            LabelContent.gameObject.SetActive(true);
            LabelContent.transform.localPosition = new Vector3(0, -15, 0); // It scoots up right now because there's no icon
            LabelContent.SetDimensions(430, 400);
            LabelContent.text = entry.content;
            ButtonPrev.gameObject.SetActive(true);
            ButtonNext.gameObject.SetActive(true);
            ButtonX.gameObject.SetActive(true);
            // Sizes the window to 75 plus a quarter of the printed text height and re-anchors the
            // buttons.
            SetNewsContent(entry.content);
            spr2 = "Button-Pink";
            break;
            case PopupWindowStyle.Email:
			// The no-icon branch below skips Email, so without an icon the height of 140 stays.
			WindowBG.SetDimensions(130, 140); // Thin, is refreshed below
			WindowBG.spriteName = "Container-PopupLt" + EraManager.spriteSuffix;
			LabelContent.gameObject.SetActive(false);
			_EmailRewards.SetActive(true);
            break;
        case PopupWindowStyle.MoneyLegend:
            WindowBG.SetDimensions(112, 120);
            WindowBG.spriteName = "Container-PopupLt" + EraManager.spriteSuffix;

            LabelContent.gameObject.SetActive(false);
            Legend.SetActive(true);
            spr1 = "Button-Blue";
            LegendMetric.gameObject.SetActive(true);
            LegendStandard.gameObject.SetActive(false);
            break;
        case PopupWindowStyle.Debug:
		    WindowBG.SetDimensions(130, 134);
			WindowBG.spriteName = "Container-PopupDk" + EraManager.spriteSuffix;

			LabelContent.gameObject.SetActive(false);
		    LabelStats.gameObject.SetActive(true);
            LabelStats.fontSize = 22;
		    LabelStats.text = entry.content;
            break;
        case PopupWindowStyle.Main:
        case PopupWindowStyle.IAPWaiting:
        case PopupWindowStyle.PushMsg:
		case PopupWindowStyle.Rating:
            WindowBG.SetDimensions(120, 134);
			WindowBG.spriteName = "Container-PopupDk" + EraManager.spriteSuffix;

            LabelContent.gameObject.SetActive(true);
            LabelContent.SetDimensions(442, 245); // Leave 350 height for art
            LabelContent.text = entry.content;
            break;
        case PopupWindowStyle.Offline:
            WindowBG.SetDimensions(120, 134);
			WindowBG.spriteName = "Container-PopupDk" + EraManager.spriteSuffix;

            LabelContent.gameObject.SetActive(true);
            LabelContent.SetDimensions(442, 245); // Leave 350 height for art

            // Set and get social label width, then reset it
            LabelContent.text = entry.btn1;
            // In Offline, btn1 holds text to measure rather than a button label; clearing it hides
            // Button1. Example: a width of 200 puts the coin at x = -100.
            offlineWidth = LabelContent.printedSize.x;
            entry.btn1 = string.Empty;

            LabelContent.text = entry.content;
            break;
        case PopupWindowStyle.Phone:
        case PopupWindowStyle.RoomUpgrade:
        case PopupWindowStyle.Reward:
        case PopupWindowStyle.Share:
            WindowBG.SetDimensions(118, 134);
			WindowBG.spriteName = "Container-PopupLt" + EraManager.spriteSuffix;

            LabelContent.gameObject.SetActive(true);
            LabelContent.SetDimensions(430, 400);
            LabelContent.text = entry.content;
            break;
        case PopupWindowStyle.Stats:
            spr1 = "Button-Pink";
            WindowBG.SetDimensions(130, 150);
			WindowBG.spriteName = "Container-PopupDk" + EraManager.spriteSuffix;

            LabelContent.gameObject.SetActive(false);
            LabelStats.gameObject.SetActive(true);
            LabelStats.text = entry.content;
            break;
        case PopupWindowStyle.TallPhone:
            WindowBG.SetDimensions(120, 180);
			WindowBG.spriteName = "Container-PopupLt" + EraManager.spriteSuffix;

            LabelContent.gameObject.SetActive(true);
            LabelContent.SetDimensions(430, 430);
            LabelContent.text = entry.content;
            LabelContent.alignment = NGUIText.Alignment.Left;
            Icon.GetComponent<UIAnchor>().pixelOffset = new Vector2(0, -14);
            LabelContent.transform.localPosition = new Vector3(0, -52, 0);
            break;
        }

        // A "[blue]" prefix makes Button1 blue; Replace strips every occurrence from the label.
        if (entry.btn1.StartsWith("[blue]"))
        {
            entry.btn1 = entry.btn1.Replace("[blue]", string.Empty);
            spr1 = "Button-Blue";
        }

        // Buttons are reused between entries, so any disabled state from earlier use is cleared
        // here.
        Button1.isEnabled = true;
        Button2.isEnabled = true;
        Button3.isEnabled = true;
        ButtonX.isEnabled = true;

	    if (!string.IsNullOrEmpty(entry.btn1))
	    {
            Button1.gameObject.SetActive(true);
            LabelButton1.text = entry.btn1;
            // A label starting with "SHARE" turns pink, and Click_Button1 then keeps the window
            // open.
            if (entry.btn1.StartsWith("SHARE")) spr1 = "Button-Pink";
        }
        else
        {
            Button1.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(entry.btn2))
        {
            Button2.gameObject.SetActive(true);
            LabelButton2.text = entry.btn2;
        }
        else
        {
            Button2.gameObject.SetActive(false);
        }

	    if (!string.IsNullOrEmpty(entry.btn3))
	    {
	        Button3.gameObject.SetActive(true);
	        LabelButton3.text = entry.btn3;
	        if (entry.btn3.StartsWith("SHARE")) spr3 = "Button-Pink";
	    }
	    else
	    {
	        Button3.gameObject.SetActive(false);
	    }

	    // Base height when an icon is shown; icon cases adjust it, then a quarter of the label's
	    // printed height is added.
	    float windowHeight = 85;

	    if (!string.IsNullOrEmpty(entry.icon))
	    {
	        Icon.gameObject.SetActive(true);
	        Icon.spriteName = entry.icon;
	        Icon.MakePixelPerfect();
            Icon.transform.localScale = new Vector3(3, 3, 1);
	        
            if (Icon.spriteName.StartsWith("GetHyperbits"))
            {
                WindowBG.SetDimensions((int)WindowBG.localSize.x, 115);
            }
            else if (Icon.spriteName == "App-Icon-Help")   // Detect "READ ME FIRST" icon
            {
                Icon.transform.localScale = new Vector3(6, 6, 1);
            }
            else if (Icon.spriteName == "ExchangeCoin4")
            {
                Icon.MakePixelPerfect();
                LabelContent.transform.localPosition = new Vector3(0, -43, 0); // Icon in place, adjust text down
            }
            else if (Icon.spriteName == "HelpProgressBar")
            {
                LabelContent.transform.localPosition = new Vector3(0, -28, 0); // Icon in place, adjust text down
                windowHeight -= 10;
            }
            else if (entry.style != PopupWindowStyle.TallPhone
                        && entry.style != PopupWindowStyle.News
                        && entry.style != PopupWindowStyle.PushMsg) // Let these stay where they are
            {
	            // Plain icons push the text down and add 10 to the height, so the base becomes 95.
	            LabelContent.transform.localPosition = new Vector3(0, -68, 0); // Icon in place, adjust text down
                windowHeight += 10;
            }

            // Example: base 95 with text printed 400 tall gives 95 + 100 = 195.
            float fWH = windowHeight +  LabelContent.printedSize.y / 4.0f;
            WindowBG.SetDimensions((int)WindowBG.localSize.x, (int)fWH);   // Adjust window height by the height of the label...
        }
        else
        {
            Icon.gameObject.SetActive(false);
            if (entry.style != PopupWindowStyle.MoneyLegend 
                    && entry.style != PopupWindowStyle.Email) // Let these stay where they are
            {
                // Example: text printed 200 tall gives 55 + 50 = 105 and moves the text up to
                // y=16.
                float fWH = 55 + LabelContent.printedSize.y / 4.0f;
                WindowBG.SetDimensions((int)WindowBG.localSize.x, (int)fWH);   // Adjust window height by the height of the label...

                LabelContent.transform.localPosition = new Vector3(0, 16, 0); // No icon, adjust text up
            }
        }

	    // With no title, the text is pulled up by 24 and the window is trimmed by 12, except for
	    // IAPWaiting.
	    if (string.IsNullOrEmpty(entry.title) && entry.style != PopupWindowStyle.IAPWaiting)
	    {
	        // Pull up the text, cause there's so much whitespace at the top...
	        var orig = LabelContent.transform.localPosition;
	        LabelContent.transform.localPosition = new Vector3(orig.x, orig.y + 24, orig.z);
            WindowBG.SetDimensions((int)WindowBG.localSize.x, (int)WindowBG.localSize.y - 12);
            
        }

        // The News case below calls aDone without a null check, so News entries need an action.
        aDone = entry.action;
		_WindowPosition = new Vector3(0,0,0);

		switch(entry.style)
		{
		case PopupWindowStyle.RoomUpgrade:
			spr1 = "Button-Blue";
			break;
		case PopupWindowStyle.Rating:
			spr1 = "Button-Blue";
			ButtonX.gameObject.SetActive(true);
			break;
        case PopupWindowStyle.PushMsg:
            // Scales the icon so its height is about 100. Example: 30 tall gives 100/30 ≈ 3.33,
            // rounded to 3.
            float fScale = Mathf.RoundToInt(100 / Icon.localSize.y);
            Icon.transform.localScale = new Vector3(fScale, fScale, 1);
            break;
		case PopupWindowStyle.Reward: // This is kind of hacky
			_WindowPosition = new Vector3(0, 150, 0);
			break;
        case PopupWindowStyle.Share: // This is kind of hacky
            _WindowPosition = new Vector3(0, 250, 0);
            break;
        case PopupWindowStyle.Email: // This is kind of hacky
            break;
        case PopupWindowStyle.Stats:
        case PopupWindowStyle.Debug:
		    Icon.transform.localScale = new Vector3(2, 2, 1);
            // Stats and Debug size from LabelStats instead, so this replaces any height set above.
            float fWH = 77 + LabelStats.printedSize.y / 4.0f;
            WindowBG.SetDimensions((int)WindowBG.localSize.x,(int)fWH);   // Adjust window height by the height of the label...
            break;
        case PopupWindowStyle.News:
            aDone(-1, "init"); // Tell the class to update
            break;
        case PopupWindowStyle.Offline:
            SprCoin.gameObject.SetActive(true);
            // Puts the coin left of centre by half the measured Offline text width.
            SprCoin.transform.localPosition = new Vector3(-offlineWidth / 2.0f, -30, 0);
            break;
		}

	    // Both the sprite and normalSprite are set so the button returns to this colour after
	    // hover or press.
	    Button1.GetComponent<UISprite>().spriteName = spr1;
        Button1.normalSprite = spr1;
		SetLabelColors(LabelButton1, spr1);
		Button2.GetComponent<UISprite>().spriteName = spr2;
        Button2.normalSprite = spr2;
        SetLabelColors(LabelButton2, spr2);
		Button3.GetComponent<UISprite>().spriteName = spr3;
		Button3.normalSprite = spr3;
		SetLabelColors(LabelButton3, spr3);

        // Stops auto-tapping whenever a popup opens.
        CoinSpawnCollider.StopAutoTap(); // Sometimes these are shown when tapping is going on...
		StartCoroutine(WindowAnimateOnCR());
	}

    /// <summary>
    /// Red, blue and pink get white text with a dark outline, and green gets black text with a
    /// light outline; any other sprite name leaves the label unchanged.
    /// </summary>
    public void SetLabelColors(UILabel lbl, string sprName)
    {
        switch (sprName)
        {
            case "Button-Red":
            case "Button-Blue":
            case "Button-Pink":
                lbl.color = Color.white;
                lbl.effectColor = new Color32(0, 0, 0, 150);
                break;
            case "Button-Green":
                lbl.color = Color.black;
                lbl.effectColor = new Color32(255, 255, 255, 150);
                break;
        }
    }

	IEnumerator WindowAnimateOnCR()
	{
        if (!isVisible) yield break; // Possibly killed by Event or other popup 
        HOTween.Kill(WindowFG.transform);

		Panel.gameObject.SetActive(true);
		WindowFG.transform.localScale = new Vector3(1,1,1);

        // Re-anchors after the buttons and background were resized so their positions follow the
        // new layout.
        ResetButtonAnchors();

        LabelButton1.transform.localPosition = new Vector3(LabelButton1.transform.localPosition.x, 0.5f, 
                                                            LabelButton1.transform.localPosition.z);
        LabelButton3.transform.localPosition = new Vector3(LabelButton3.transform.localPosition.x, 0.5f, 
                                                            LabelButton3.transform.localPosition.z);

        // 0.75 s bounce when an icon is shown, 0.5 s quint ease without one.
        float fAnim = 0.75f;
        EaseType et = EaseType.EaseOutBounce;
        if (!Icon.gameObject.activeSelf) // Little phones and such
        {
            fAnim = 0.5f;
            et = EaseType.EaseOutQuint;
        }

	    // Clearing this releases any CloseWindowCR that was waiting for the open.
	    _isQueueing = false;

        BGTint.SetActive(true);
		HOTween.Kill(WindowFG.transform);
		
		// Starts at zero scale at _WindowPosition and grows to full size.
		WindowFG.transform.localScale = new Vector3(0,0,0);
		WindowFG.transform.localPosition = _WindowPosition;
		WindowFG.transform.localEulerAngles = new Vector3(0,0,0);
		HOTween.To(WindowFG.transform, fAnim, new TweenParms().Prop("localScale", new Vector3(1,1,1)).Ease(et).OnComplete
			(
				delegate() 
				{
				}
			));
	}
	
	// This is on a background canvas, and can be tapped directly to close the window
	public void CloseAll()
	{
	    // Drops all queued entries first, so no further popup follows and the tint is hidden.
	    lEntries.Clear();
        CloseWindow();
    }

	// All other panels should refer here to close the window
	public void CloseWindow(bool bSave = false)
	{
	    CloseWindowActual(bSave);
	}

	public void CloseWindowWaitQueue(bool bSave = false)
	{
		// Closes whatever is visible once any pending open has finished, plus one more frame.
		StartCoroutine(CloseWindowCR(bSave));
	}

	IEnumerator CloseWindowCR(bool bSave)
	{
		// Wait a few frames for any queued popups to open
		while(_isQueueing) yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		CloseWindowActual(bSave);
	}

	void CloseWindowActual(bool bSave)
	{
		// Already closed: only the tint is hidden and the queue is left alone.
		if (!isVisible)
		{
			BGTint.SetActive(false);
			return;
		}

		isVisible = false;

	    // Hides the panel at once and pushes the current entry back to the head of the queue;
	    // nothing is shown until a later ShowNext.
	    if (bSave) // Service gave us a message
	    {
            Panel.gameObject.SetActive(false);
	        if (currentEntry != null)
	        {
                lEntries.Insert(0, currentEntry);
                currentEntry = null;
                return;
	        }
	        else
	        {
                if (!RandomEvent.Instance.isVisible) ShowNext();
	        }
	    }
        else
	    {
	        // Hides the tint only if the queue is empty, so it stays up between queued popups.
	        if (lEntries.Count == 0) BGTint.SetActive(false);

	        if (currentEntry.style == PopupWindowStyle.Share)
	        {
                // Share closes instantly with no exit tween.
                Panel.gameObject.SetActive(false);
                if (!RandomEvent.Instance.isVisible) ShowNext();
            }
            else
	        {
                HOTween.Kill(WindowFG.transform);

                // Over 0.5 s the window slides 800 left, spins -360 and shrinks to zero. The next
                // entry opens only on completion, and not while a RandomEvent is visible.
                HOTween.To(WindowFG.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-800, 0, 0), true).Prop("localScale", new Vector3(0, 0, 0)).Prop("localEulerAngles", new Vector3(0, 0, -360), true).Ease
                (
                    EaseType.Linear
                    ).OnComplete
                (
                    delegate ()
                    {
                        Panel.gameObject.SetActive(false);
                        if (!RandomEvent.Instance.isVisible) ShowNext();
                    }
                ));
            }
	    }

	    if (PanelMain.Instance._DebugFastMode)
	        PanelMain.Instance.Invoke("DiceSpawnCheck", 0.1f);
    }

	/// <summary>
	/// The callback runs before any close. A "SHARE" label, Stats and News keep the window open.
	/// MoneyLegend toggles the legends instead of closing. Example: while Metric is shown, a click
	/// shows Standard and relabels the button "METRIC".
	/// </summary>
	public void Click_Button1()
    {
        // You can read this error on device if you're not hyperquiet and the canvas camera isn't properly set
        if (aDone != null) aDone(1, LabelButton1.text);
		if (LabelButton1.text.StartsWith("SHARE"))
			return;

        switch (currentEntry.style)
        {
            case PopupWindowStyle.Stats:
            case PopupWindowStyle.News:
                return;
            case PopupWindowStyle.MoneyLegend:
                if (LegendMetric.gameObject.activeInHierarchy)
                {
                    LegendMetric.gameObject.SetActive(false);
                    LegendStandard.gameObject.SetActive(true);
                    LabelButton1.text = "METRIC";
                }
                else
                {
                    LegendMetric.gameObject.SetActive(true);
                    LegendStandard.gameObject.SetActive(false);
                    LabelButton1.text = "STANDARD";
                }
                return;
        }

        CloseWindow();
    }

	public void Click_Button2()
    {
		if(aDone != null) aDone(2, LabelButton2.text);
	    // News stays open on Button2.
	    if (currentEntry.style == PopupWindowStyle.News) return;
		
        CloseWindow();
    }
	
	public void Click_Button3()
    {
		if (aDone != null) aDone(3, LabelButton3.text);
		// "SHARE" labels and News keep the window open on Button3.
		if (LabelButton3.text.StartsWith("SHARE"))
			return;

	    if (currentEntry.style == PopupWindowStyle.News) return;

        CloseWindow();
    }

	public void Click_ButtonX()
	{
		// X always closes and reports index 4.
		if (aDone != null) aDone(4, LabelButtonX.text);

		CloseWindow();
	}

    public void ResetButtonAnchors()
    {
        // Used after layout or text changes so buttons and labels follow the resized background.
        Button1.GetComponent<UISprite>().ResetAndUpdateAnchors();
        Button2.GetComponent<UISprite>().ResetAndUpdateAnchors();
        Button3.GetComponent<UISprite>().ResetAndUpdateAnchors();
        LabelButton1.ResetAndUpdateAnchors();
        LabelButton2.ResetAndUpdateAnchors();
        LabelButton3.ResetAndUpdateAnchors();
    }

    public void SetNewsContent(string text)
    {
        LabelContent.text = text;
        
        float fWH = 75 + LabelContent.printedSize.y / 4.0f;
        WindowBG.SetDimensions((int)WindowBG.localSize.x, (int)fWH); // Adjust window height by the height of the label...
        ResetButtonAnchors();
    }

    /// <summary>
    /// One queued popup request; ShowNextActual alters it when shown by stripping the title and
    /// button tags and clearing btn1 for Offline.
    /// </summary>
    public class WindowEntry
    {
        public PopupWindowStyle style;
        public string title;
        public string content;
        public string icon;
        public string btn1;
        public string btn2;
        public string btn3;
        public System.Action<int, string> action;
    }
}
