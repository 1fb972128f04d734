/*
 * Shows a paged help screen where each page sets an icon, a title and body text, and Prev and Next
 * buttons step through pages 1 to 8. Another screen can choose the first page by setting
 * StartingItem before this page is enabled. OnEnable reads it once and puts it back to 1, so the
 * following opening starts at page 1 again. SetPage redraws everything for _CurrentPage, and the
 * click handlers only move and clamp the page number before calling it.
 */
using System;
using UnityEngine;
using System.Numerics;

public class AppHelp : AppBase
{
	public UILabel _LabelContent;
	public UILabel _LabelTitle;
	public UISprite _SprIcon;
	public GameObject _ButtonPrev;
	public GameObject _ButtonNext;

	//Save & Load
	public static int StartingItem = 1; // used to set starting item
	
	//Objects
	private int _CurrentPage = 1;
	/// <summary>
	/// Must equal the highest case in SetPage. Raising it without adding a case gives a page with
	/// empty body text.
	/// </summary>
	private int _TotalPages = 8;
	
	//---------------------------------------------
	public void Awake()
	{
	}
	
	//---------------------------------------------
	public override void OnEnable()
	{
		base.OnEnable ();
		
		// StartingItem is consumed here. For example, if it is set to 5, this opening shows page 5
		// and the next opening shows page 1 unless it is set again. It is not range-checked, so a
		// value such as 0 or 9 matches no case in SetPage.
		_CurrentPage = StartingItem;
		StartingItem = 1; // Now Reset to Default Starting Item
		
		SetPage();
	}
	
	//---------------------------------------------
	void SetPage()
	{
		// Page 1 hides Prev and page 8 hides Next, while pages 2 to 7 show both. A page of 9 would
		// show Prev and hide Next.
		_ButtonPrev.gameObject.SetActive( _CurrentPage > 1 );
		_ButtonNext.gameObject.SetActive( _CurrentPage < _TotalPages );
		
		//Grab Parent GameObject
		GameObject _go = _SprIcon.transform.parent.gameObject;
		
		
		// Cleared first so that a page number with no case leaves the body empty. The title is not
		// cleared and keeps its previous text.
		_LabelContent.text = string.Empty;
		switch(_CurrentPage)
		{
		case 1:
			_SprIcon.spriteName = "App-Icon-Help";
			// MakePixelPerfect sizes the sprite to its source image, and the parent is then scaled
			// 4x. Every page repeats this pair for its own icon.
			_SprIcon.MakePixelPerfect();
			_go.transform.localScale = new Vector3(4,4,1);
			
			_LabelContent.text = "The point of Bitcoin Billionaire is to get rich mining virtual bitcoins!\n\nThe way you accomplish this is by tapping the screen quickly to mine bitcoins and then using those bitcoins to buy Investments and Upgrades."; 
			_LabelTitle.text = "BITCOIN BILLIONAIRE";
			break;

		case 2:
			_SprIcon.spriteName = "App-Icon-Investments";
			_SprIcon.MakePixelPerfect();
			_go.transform.localScale = new Vector3(4,4,1);
			
			_LabelContent.text = "Investments allow you to increase your bitcoin earning speed without having to tap.\n\nThe more Investments you own, the faster you build bitcoins. Each higher tier Investment earns much more per second than the prior.\n\nAlways buy the highest you can afford to earn the fastest!"; 
			_LabelTitle.text = "INVESTMENTS";
			break;
		 case 3:
		 	_SprIcon.spriteName = "App-Icon-Investments";
		 	_SprIcon.MakePixelPerfect();
		 	_go.transform.localScale = new Vector3(4,4,1);
		 	
		 	_LabelContent.text = "Upgrading each Investment allows you to earn bitcoins every time you go OFFLINE (i.e., close the game)\n\nEach upgrade level earns more and lasts longer. Come back to the game often to claim your earnings and reset the timer. Upgrades will heavily speed your progress!\n\nTIP: Make sure to enable Notifications so you know when your offline time is up!\n\nYou can make Offline Levels Permanent in Store->Supercharge."; 
		 	_LabelTitle.text = "OFFLINE INCOME";
			break;
		
		case 4:
			_SprIcon.spriteName = "App-Icon-Investments";
			_SprIcon.MakePixelPerfect();
			_go.transform.localScale = new Vector3(4,4,1);

			_LabelTitle.text = "OFFLINE EXAMPLE"; 
			// The figures in this example are fixed text, not computed from game data.
			_LabelContent.text = "If you own 5 Comic Book Investments, they will earn a total of 120 b/sec while you are playing.\n\nIf you fully upgraded that investment, it would earn 50% for a maximum of 20 minutes while the game is closed.\n\n120 b/sec x 50% = 60 b/sec\n\n60 b/sec x 20 minutes = \n\nMAX POSSIBLE: 72,000 b or 72 Kb"; 
			break;

		case 5:
			_SprIcon.spriteName = "App-Icon-Mining";
			_SprIcon.MakePixelPerfect();
			_go.transform.localScale = new Vector3(4,4,1);
			
			_LabelContent.text = "Upgrading your BitMiner software allows you to earn more for each tap.\n\nBitMiner upgrades also unlock room upgrades which allow you to show your wealth and customize the look of your space!\n\nAuto-Miners are available in Store->Supercharge."; 
			_LabelTitle.text = "BITMINER UPGRADES";
			break;

		case 6:
			_SprIcon.spriteName = "BoxAchv";
			_SprIcon.MakePixelPerfect();
			_go.transform.localScale = new Vector3(4,4,1);
			
			_LabelContent.text = "Opening boxes awards you bonuses and Hyperbits.\n\nBoxes will show up often while playing. You can collect up to 25 Hyperbits every day just by opening boxes!\n\nYou can double to 50/day in Store->Supercharge."; 
			_LabelTitle.text = "SHIPPING BOXES";
			break;
		case 7:
			_SprIcon.spriteName = "App-Icon-ReInvest";
			_SprIcon.MakePixelPerfect();
			_go.transform.localScale = new Vector3(4,4,1);
			
			_LabelContent.text = "When you reach BitMiner v.25.0, you have the option of Reinvesting. This will start your game over in the current era, but with an additional 20% bonus each time.\n\nYou keep your Hyperbits and achievements.\n\nYou will also be able to unlock new items that each have additional bonuses. The amount of Reinvests required to unlock the next item is shown in the Unlock Progress bar.\n\nItem & Pet bonuses are PERMANENT. You do not lose them even when the item is not visible in your room."; 
			_LabelTitle.text = "REINVEST";
			break;
	
        case 8:
            // Reaching the last page calls HiddenHyperbit with a save key and the Next button,
            // which the visibility check above has just hidden on this page.
            PanelMain.Instance.HiddenHyperbit(SaveKeys.firstHelpLastPage, _ButtonNext);

            _SprIcon.spriteName = "App-Icon-TimeTravel";
            _SprIcon.MakePixelPerfect();
            _go.transform.localScale = new Vector3(4, 4, 1);

            _LabelContent.text = "When you first reach BitMiner v.25.0, the Time Travel app unlocks a new time era. Travel to new eras and build new empires!\n\nYou can travel between unlocked eras as often as you like and Supercharges will stay with you as you travel.\n\nAny in-app purchase will unlock Time Travel early. To unlock the next era, reach v.25.0 in last unlocked era or spend Hb to unlock early.";
            _LabelTitle.text = "TIME TRAVEL";
            break;
            
		}
		
	}
	
	//---------------------------------------------
	public void Click_Prev()
	{
		// Decrements first, then clamps, so from page 1 it stays at 1 and SetPage still redraws.
		if( (_CurrentPage-=1) < 1) _CurrentPage = 1;
		SetPage();
	}
	public void Click_Next()
	{
		// From page 8 the increment gives 9, which is clamped back to 8.
		if( (_CurrentPage+=1) > _TotalPages) _CurrentPage = _TotalPages;
		SetPage();
	}
}
