/*
 * Drives the investments app: it builds one menu item per investment entry in the game database
 * and shows a sliding detail panel for the chosen entry. The panel lists earnings, quantity, price
 * and offline-earning upgrade info. Init must run first, since it sets the static Instance and
 * fills the grid. Clicking an item opens the panel through FullView_Show, and buy or upgrade
 * clicks call into PanelMain and redraw the panel on success. The list's scroll offset is saved on
 * disable and restored once after the scroll view is ready; an era change rebuilds the list and
 * re-arms that restore.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class AppInvestments : AppBase
{
	public UIPanel FullView;				// Full info view
	public UISprite FullViewBG;				// The BG of FullView. (420x1269)

	public UILabel labelFVTitle;			// Item name
	public UILabel labelFVEarning;          // How much it earns per second (multiplied by bonus)
    public UILabel labelFVQty;              // How many do we have
	public UILabel labelFVLevel;
	public UILabel labelFVLevelCost;
	public UILabel labelFVButtonUpgrade;
	public UILabel labelFVTip;
	public UISprite sprFVIcon;              // Icon

	public GameObject goFVButtonBuy;        // Buy/Upgrade button
	public GameObject goFVButtonUpgrade;    // Buy/Upgrade button
	public GameObject goFVButtonUpgradeParent;    // Buy/Upgrade button
	public UIButton buttonBuy;
	public UILabel labelButtonBuy;

	public GameObject goMenuItem;           // Menu item prefab
	public UIGrid gridMenu;					// Our main grid

	InvestmentEntry ieCurrentFullView;		// Pointer to the InvestmentEntry we are viewing in detail.
	[System.NonSerialized] public bool isFullViewVisible = false;

	public List<MenuItemInvestments> menuItems = new List<MenuItemInvestments>();
	public static AppInvestments Instance = null;

	#region App_Open_Close_And_Scroll

	public bool _haveScrolledToSaved = false;

	/// <summary>
	/// Returns true only when the app is active and the detail panel is open, in which case the
	/// back press just closes the panel. Otherwise the press is left to the caller.
	/// </summary>
	public static bool OnDeviceBackButtonPressed()
	{
		if (Instance == null)
			return false;

		if (!Instance.gameObject.activeSelf)
			return false;

		if (Instance.isFullViewVisible)
		{
			Instance.Click_FullView_Back();
			return true;
		}

		return false;
	}

	// Overridden here because we need to disable our FullView if needed.
	public override void OnEnable()
	{
		base.OnEnable();

		// Each enable starts on the list with the panel hidden, whatever state the app was left
		// in.
		FullView.gameObject.SetActive(false);
		isFullViewVisible = false;

		UpdateAllBonuses();
	}

	public void OnDisable()
	{

		// Stores the negated clip offset; ScrollToLastCR negates it again when restoring.
		MySettings.Save(SaveKeys.investLastScrollY, -ScrollView.clipOffset.y);
	}

	public override void OnScrollViewReady()
	{
		base.OnScrollViewReady();
		StartCoroutine(ScrollToLastCR());
	}

	public void UpdateAllBonuses()
	{
		foreach (MenuItemInvestments mii in menuItems)
		{
			mii.UpdateBonus();
		}
	}

	/// <summary>
	/// Waits three end-of-frame points before reading item positions, then clamps the saved offset
	/// between the negated y of the first and last items. For example, with items at y=0 and y=-500
	/// the range is 0..500, so a saved 800 becomes 500. The scroll view is then moved to 594+offset
	/// and its clip offset set to the opposite value, only once until _haveScrolledToSaved is
	/// cleared.
	/// </summary>
	IEnumerator ScrollToLastCR()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		float fYOffset = MySettings.Load(SaveKeys.investLastScrollY, 0.0f);

		float yMin = -menuItems[0].transform.localPosition.y;
		float yMax = -menuItems[menuItems.Count-1].transform.localPosition.y;
		if (fYOffset < yMin) fYOffset = yMin;
		if (fYOffset > yMax) fYOffset = yMax;
		if (_haveScrolledToSaved == false)
		{
			_haveScrolledToSaved = true;
			ScrollView.transform.localPosition = new Vector3(0, 594+fYOffset, 0);
			ScrollView.clipOffset = new Vector2(0, -fYOffset);
		}
	}

	#endregion

	#region Main_Item_Logic

	/// <summary>
	/// Shows items that are owned or affordable and hides the rest. areAnyViewable is set only by
	/// affordability, so when nothing unowned is affordable, the first hidden item is shown as the
	/// next goal. For example, with A owned and B and C unaffordable, A and B show. The grid is
	/// then repositioned to close the gaps.
	/// </summary>
	void CheckViewableItems()
	{
		bool isViewable = false;
		bool areAnyViewable = false;

		MenuItemInvestments itemFirstUnviewable = null;

		foreach (MenuItemInvestments mii in menuItems)
		{
			isViewable = false;

			if (mii.ie.qty > 0) 
				isViewable = true;

			if (!isViewable && 
				PanelMain.Instance.BitcoinCheck(mii.ie.price, true))
			{
				isViewable = true;
				areAnyViewable = true;
			}

            if (!isViewable && itemFirstUnviewable == null)
                itemFirstUnviewable = mii;

            mii.gameObject.SetActive(isViewable);
		}

        if (itemFirstUnviewable != null && !areAnyViewable)
            itemFirstUnviewable.gameObject.SetActive(true);

        gridMenu.repositionNow = true;
	}

	public override void Clicked(object item)
	{
		base.Clicked(item);

		// The item passed in must be a MenuItemInvestments, or the cast throws.
		MenuItemInvestments mii = (MenuItemInvestments)item;
		FullView_Show (mii.ie);
	}

	// 1. We start from a hidden state, x=+Width, showing no info.
	// 2. Swipe right from that, x=0, and turn item visible.
	// 3. When we swipe back, it goes to point #1
	public void FullView_Show(InvestmentEntry ie)
	{
		// Only the background object slides; FullView itself is just switched on.
		GameObject goMover = FullViewBG.gameObject;
		FullView.gameObject.SetActive(true);
		ieCurrentFullView = ie;
		isFullViewVisible = true;

		FullView_UpdateItem();

		// Calc offset so we can slide from the edge of the screen
		Vector3 localPos = Background.transform.localPosition;
		// The background is sized to the screen background and placed one background width to the
		// right, then tweened to zero over 0.5s. Killing by id first stops a running close tween,
		// whose completion would otherwise deactivate the panel mid-open.
		FullViewBG.SetDimensions((int)Background.localSize.x, (int)Background.localSize.y);		// Set dimensions based on our background screen.
		goMover.transform.localPosition = new Vector3(localPos.x + Background.localSize.x, 0, 0);

		HOTween.Kill("FullViewAnimation");
		HOTween.To(goMover.transform, 0.5f, new TweenParms().Prop("localPosition", Vector3.zero).Ease(EaseType.EaseOutQuint).Id("FullViewAnimation"));
	}

	// Slide it out to the right and then disable it.
	public void FullView_Close(bool animate)
	{
		GameObject goMover = FullViewBG.gameObject;
		isFullViewVisible = false;
		Vector3 localPos = Background.transform.localPosition;	// Calc offset so we can slide from the edge of the screen

		// Without animation the panel is only moved off-screen and FullView stays active.
		if (animate)
		{
			HOTween.Kill("FullViewAnimation");
			HOTween.To(goMover.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(localPos.x + Background.localSize.x, 0, 0)).Ease(EaseType.EaseOutQuint).Id("FullViewAnimation")
				.OnComplete(() => { FullView.gameObject.SetActive(false); }));
		} else
		{
			goMover.transform.localPosition = new Vector3(localPos.x + Background.localSize.x, 0, 0);
		}
	}

	public void FullView_UpdateItem()
	{
		InvestmentEntry ie = ieCurrentFullView;

		labelFVTitle.text = ie.name.ToUpper();		// Name
		sprFVIcon.spriteName = ie.icon;				// Icon

		if (ie.qty == 0)
			sprFVIcon.color = Color.gray;
		else
			sprFVIcon.color = Color.white;

		// Earnings are value times qty, scaled through a BigFloat only when the bonus exceeds 1.
		// For example, value 10, qty 3 and bonus 1.5 give 30, then 45/sec.
		BigInteger bintTotal = ie.value * ie.qty;
		var Bonus = PanelMain.Instance.GetBonusModifier();

		if (Bonus > 1.0)
		{
			BigNum2.BigFloat bftTotal = BF.FromBigInt(bintTotal);
			bintTotal = BF.ToBigInt(bftTotal * BF.num((double)Bonus));
            labelFVEarning.text = string.Format("EARNING: [00FF00]{0}/sec", QuameFen.SizeSuffixBig(bintTotal, "{0:0.##}"));
        } else
        {
            labelFVEarning.text = string.Format("EARNING: [00FF00]{0}/sec", QuameFen.SizeSuffixBig(bintTotal, "{0:0.##}"));
        }


		// At the quantity cap the buy button is disabled with a gray sprite, and the price reads
		// N/A.
		if (ie.qty >= GameVars.MaxInvestmentQty)
		{
            buttonBuy.normalSprite = "Button-Gray";
            buttonBuy.disabledColor = Color.white;
			buttonBuy.isEnabled = false;

			labelButtonBuy.text = "MAX OWNED";
			labelFVQty.text = string.Format("Quantity: [00FF00]{0}\n[FFFFFF]Price: N/A", ie.qty, 0);
		} else
		{
            buttonBuy.normalSprite = "Button-Green";
            buttonBuy.isEnabled = true;

			labelButtonBuy.text = "INVEST";
			labelFVQty.text = string.Format("Quantity: [00FF00]{0}\n[FFFFFF]Price: {1}", ie.qty, QuameFen.SizeSuffixBig(ie.price));
		}

		string finalString = string.Empty;

        // Each redraw sets the shared offline level cap from the software version, and the upgrade
        // check below reads that cap.
        bool is25 = PanelMain.Instance._softwareVersion.Version >= 25.0f;
        if (is25)
        {
            GameVars.CurrentOfflineLevelMax = GameVars.OfflineLevelMaxAfter25;
        }
        else
        {
            GameVars.CurrentOfflineLevelMax = GameVars.OfflineLevelMax;
        }


        // Offline percent and minutes grow linearly with level. For example, with levelPercent 5,
        // levelMins 30 and level 2, this level gives 10% for 60 mins and the next gives 15% for 90
        // minutes, formatted "1h 30m". 120 minutes has no leftover minutes and reads "2 hours".
        float fThis = ie.offlineLevel * ie.levelPercent;
		float fNext = (ie.offlineLevel+1) * ie.levelPercent;
		
		int minutesThis = (ie.offlineLevel*ie.levelMins);
		int minutesNext = ((ie.offlineLevel+1)*ie.levelMins);

		string sTimeThis;
		if (minutesThis <= 60)
			sTimeThis = string.Format("{0:D1} mins", minutesThis);
		else {
			var spanThis = System.TimeSpan.FromMinutes(minutesThis);
			if (spanThis.Minutes < 1) {
				sTimeThis = string.Format("{0:0} hours", spanThis.TotalHours);
			} else {
				sTimeThis = string.Format("{0:D1}h {1:D1}m", spanThis.Hours, spanThis.Minutes);
			}
		}

		string sTimeNext;
		if (minutesNext <= 60)
			sTimeNext = string.Format("{0:D1} mins", minutesNext);
		else
        {
			var spanNext = System.TimeSpan.FromMinutes(minutesNext);
			if (spanNext.Minutes < 1) {
				sTimeNext = string.Format("{0:0} hours", spanNext.TotalHours);
			} else {
				sTimeNext = string.Format("{0:D1}h {1:D1}m", spanNext.Hours, spanNext.Minutes);
			}
		}

		labelFVLevel.color = Color.white;
		labelFVTip.gameObject.SetActive(true);

        if (MenuItemStoreSupercharge.OwnOfflinePerm())
        {
            labelFVTip.text = "[ffff00]Upgrades are now permanent in this era!";
        }
        else
        {
            labelFVTip.text = "Upgrades stay with you until you Reinvest or Reset.";
        }


        // The upgrade section and button appear only for owned entries below the level cap.
        if (ie.offlineLevel < GameVars.CurrentOfflineLevelMax && ie.qty > 0)
		{
			goFVButtonUpgradeParent.SetActive(true);

			if (ie.offlineLevel == 0) {
				finalString += string.Format ("[ff0000]No Current Offline Earning[-]\n\n");
				finalString += string.Format ("First Upgrade:\n");
				finalString += string.Format ("[00FF00]{0}% for a maximum of {1}\nwhile the game is closed[-]\n\n", fNext, sTimeNext);
			} else {
				finalString += string.Format ("Current Offline Earning:\n");
				finalString += string.Format ("[00FF00]{0}% for a maximum of {1}\nwhile the game is closed[-]\n\n", fThis, sTimeThis);
				finalString += string.Format ("Next Upgrade: ");
				finalString += string.Format ("{0}% for {1}\n\n", fNext, sTimeNext);
			}

			labelFVLevel.text = finalString;
			// From the pre-version-25 cap upward, the shown cost adds the post-25 surcharge.
			if (ie.offlineLevel >= GameVars.OfflineLevelMax)
					labelFVLevelCost.text = string.Format("x{0}", (ie.upgradeCost + GameVars.OfflineCostAddAfter25));
			else
					labelFVLevelCost.text = string.Format("x{0}", (ie.upgradeCost));



		} else {
			// Reached for unowned entries, which get an unlock hint and no tip, or for entries at
			// the cap.
			if (ie.qty == 0)
			{
				labelFVTip.gameObject.SetActive(false);
				labelFVLevel.color = Color.yellow;
                finalString += string.Format("\n\n\nBuy an Investment to Unlock Offline Earning");
			} else
			{
				finalString += string.Format ("Current Offline Earning:\n");
				finalString += string.Format ("[00FF00]{0}% for a maximum of {1}\nwhile the game is closed[-]\n\n", fThis, sTimeThis);
				finalString += string.Format ("\nMAX OFFLINE LEVEL\n\n");
			}
			labelFVLevel.text = finalString;
			goFVButtonUpgradeParent.SetActive(false);
		}

		// Force item to update
		ieCurrentFullView.menuItem.UpdateItem();
	}

	public void Update()
	{
	}


	public void Click_FullView_Buy(GameObject sender)
	{
		// Inv_Buy reports success, and only then does the icon brighten, spawn coin particles and
		// redraw.
		if (PanelMain.Instance.Inv_Buy(ieCurrentFullView)) 
		{
			sprFVIcon.color = Color.white;
			PanelMain.Instance.ParticleCoinBuy (sprFVIcon.gameObject);		// Particle
			FullView_UpdateItem();
		}
	}
	
	public void Click_FullView_Upgrade()
	{
		// The upgrade button object is handed to Inv_Upgrade; the panel redraws only on success.
		if (PanelMain.Instance.Inv_Upgrade(ieCurrentFullView, goFVButtonUpgrade)) 
		{
			FullView_UpdateItem();
		}
	}

	public void Click_UpgradeHelp()
	{
		string text = "View Offline Income in the Help App?";
		PopupWindow.Instance.Show(PopupWindowStyle.Phone,
		                          string.Empty, 
		                          text, 
		                          string.Empty, 
		                          "NAH", 
		                          string.Empty, 
		                          "YES!", (btnId, btnStr) => { 

			// Button id 3 is the YES button; it opens help page 3, while the main help popup opens
			// page 2.
			if (btnId == 3) {		// YES
				SmartPhone.Instance.OpenExternalApp(BBAppSelection.MoreHelp, 3);
			}
		});
	}

	public void Click_HelpMain()
	{
		string text = "View Investments in the Help App?";
		PopupWindow.Instance.Show(PopupWindowStyle.Phone,
		                          string.Empty, 
		                          text, 
		                          string.Empty, 
		                          "NAH", 
		                          string.Empty, 
		                          "YES!", (btnId, btnStr) => { 

			if (btnId == 3) {		// YES
				SmartPhone.Instance.OpenExternalApp(BBAppSelection.MoreHelp, 2);
			}
		});
	}

	public void Click_FullView_Back()
	{
		FullView_Close(true);
	}
	
	public override void Init()
	{
		base.Init();
		// Instance is set before the list is built, so the static back-button handler works once
		// Init has run.
		Instance = this;
		CreateItemList ();
	}

	void CreateItemList()
	{
		// The prefab is enabled only while cloning so the clones start active, then disabled
		// again. Clones are named with a zero-padded index, such as "Inv_Item 007".
		goMenuItem.SetActive(true);
		GameObject goClone;
		MenuItemInvestments mi;
		List<InvestmentEntry> inputList = PanelMain.Instance._ControllerGameDB._dbInvestments;
		int count = 0;
		
		foreach (InvestmentEntry ie in inputList)
		{
			goClone = QuameFen.ProperClone(goMenuItem, gridMenu.transform);
			goClone.name = string.Format("Inv_Item {0:d3}", count);
			mi = goClone.GetComponent<MenuItemInvestments>();
			mi.SetEntry(ie);
			menuItems.Add(mi);
			count++;
		}

		goMenuItem.SetActive(false);
		gridMenu.repositionNow = true;
	}

    /// <summary>
    /// Destroys every clone and rebuilds the list from the database, resetting the scroll before
    /// and after. Clearing _haveScrolledToSaved lets the next OnScrollViewReady restore the saved
    /// offset again.
    /// </summary>
    public void OnEraChange()
    {
        foreach (MenuItemInvestments mi in menuItems)
        {
            Destroy(mi.gameObject);
        }

        menuItems.Clear();


        uiScrollView.ResetPosition();

        CreateItemList();

        uiScrollView.ResetPosition();

        _haveScrolledToSaved = false;
    }

    #endregion
}
