/*
 * Builds and drives the achievements screen. On Init it clones one template row per achievement
 * that has a description, current-era entries first and then era-independent ones, and keeps them
 * in lItems, which every later step reads. Clicking a row clears its alert badge and fills the
 * info panel with the row's name, tier and point progress, description and reward bonus, tweening
 * the clip region and info panel to make room when a reward box is shown. SetTotals sums points
 * over all rows, and UpdateBadgeStatus reports whether any row still shows an alert.
 */
using System;
using UnityEngine;
using GoogleFu;
using System.Collections.Generic;
using Holoville.HOTween;
using System.Linq;

public class AppAchievements : AppBase
{
	public GameObject _goItemTemplate;
	public UIGrid _gridMenu;
	public UILabel _LabelName;
	public UILabel _LabelDesc;
	public UILabel _LabelPoints;
	public UIPanel _PanelInfo;
	public UILabel _LabelReward;
	public GameObject _goRewardBox;
	
	public UILabel _LabelProgressTotal;
	public UILabel _LabelProgressCurrent;
	public UILabel _LabelProgressPoints;

	public UISprite _sprProgressTotal;
	public UISprite _sprProgressCurrent;
	public UISprite _sprProgressPoints;

	public GameObject _goProgressCurrent;
	public GameObject _goProgressPoints;

	/// <summary>
	/// Set in both Awake and Init, so it holds the most recent instance; OnUnlock uses it to
	/// refresh totals without a reference.
	/// </summary>
	public static AppAchievements Instance;

	[NonSerialized]
	public List<MenuItemAchieve>lItems = new List<MenuItemAchieve>();
	int _PointsTotal;
	int _PointsCurrent;
	
	void Awake ()
	{
		Instance = this;
	}

	/// <summary>
	/// Resets the info panel to its prompt state each time the screen opens. It then recomputes
	/// totals, because OnUnlock only refreshes them while the screen is active.
	/// </summary>
	public override void OnEnable ()
	{
		base.OnEnable ();
		_LabelName.text = string.Empty;
		_LabelDesc.text = "Select Achievement";
		_goProgressCurrent.SetActive (false);
		_goProgressPoints.SetActive (false);
		_LabelPoints.text = string.Empty;
		_goRewardBox.gameObject.SetActive (false);
		SetTotals ();

		UpdateBadgeStatus ();
	}

	/// <summary>
	/// Running tweens are killed before values are set, otherwise an unfinished tween would
	/// overwrite them on the next frame; the values match the no-bonus layout in SetRewardInfo.
	/// </summary>
	void ResetToDefaults ()
	{
		HOTween.Kill (ScrollView);
		HOTween.Kill (_PanelInfo.transform);
		_PanelInfo.transform.localPosition = Vector3.zero;
		ScrollView.baseClipRegion = new Vector4(0f, -250f, 720f, 416f);
		_goRewardBox.gameObject.SetActive (false);
	}

	public void OnDisable ()
	{
		UpdateBadgeStatus ();
	}

	/// <summary>
	/// Jumps to the first row, in list order, that still shows an alert; if no row does, the scroll
	/// position is left alone.
	/// </summary>
	public override void OnScrollViewReady ()
	{
		base.OnScrollViewReady ();
		foreach (MenuItemAchieve mi in lItems) {
			if (mi.goBadgeAlert.activeSelf) {
				ScrollToAchievementBadge(mi);
				break;
			}
		}
	
	}

	/// <summary>
	/// The offset is 300 for the default clip region (y -250) and 275 for any other y, such as -235
	/// while the reward box is open. tpos is clamped at 0 so top rows don't scroll past the start.
	/// Example: a row at y -500 with the default region gives tpos -200, panel y 839 and clipOffset
	/// y -200, moving position and offset in opposite directions so the clip area stays put.
	/// </summary>
	void ScrollToAchievementBadge (MenuItemAchieve mi)
	{
		float xtra = 300f;
		int y = Mathf.RoundToInt (ScrollView.baseClipRegion.y);
		if (y != -250)
			xtra -= 25f;
		float tpos = mi.transform.localPosition.y + xtra;
		if (tpos > 0f)
			tpos = 0f;
		ScrollView.GetComponent<UIScrollView> ().ResetPosition ();
		ScrollView.transform.localPosition = new Vector3 (0, 639f - tpos, 0f);
		ScrollView.clipOffset = new Vector2 (0, tpos);
	}

	public override void Init ()
	{
		base.Init ();
		Instance = this;
		CreateItemList();
	}


	/// <summary>
	/// Only refreshes while the screen is shown; otherwise OnEnable's SetTotals catches up later.
	/// </summary>
	public static void OnUnlock (MenuItemAchieve mi)
	{
		if (Instance != null && Instance.gameObject.activeInHierarchy)
			Instance.SetTotals ();
	}

	/// <summary>
	/// The cast is unchecked, so callers must pass a MenuItemAchieve; MenuItemBase.Clicked passes
	/// the row itself.
	/// </summary>
	public override void Clicked (object item)
	{
		base.Clicked (item);
		MenuItemAchieve mi = (MenuItemAchieve)item;
		mi.TurnOffBadgeAlert ();
		SetItemInfo (mi);

	}

	void AddItem (DB_AchievementsRow row, int item)
	{
		// The index only feeds the name, zero-padded to three digits (7 gives "Achv_Item 007"), so
		// names sort in creation order.
		GameObject go = QuameFen.ProperClone (_goItemTemplate, _gridMenu.transform);
		go.name = string.Format ("Achv_Item {0:d3}", item);

		MenuItemAchieve mi = go.GetComponent<MenuItemAchieve> ();
		mi.SetEntry (row, row._id);
		lItems.Add (mi);
	}

	void CreateItemList ()
	{
		int item = 0;
		// Create Menu
		_goItemTemplate.gameObject.SetActive (true);

		// -- current era first
		foreach (DB_AchievementsRow row in DB_Achievements.Instance.Rows)
		{
			if (row._era != (int)EraManager.currentEra)
				continue;
			if (string.IsNullOrEmpty(row._description))
				continue;

			AddItem(row, item++);
		}

		// -- era independent second
		foreach (DB_AchievementsRow row in DB_Achievements.Instance.Rows)
		{
			if (row._era != 0)
				continue;
			if (string.IsNullOrEmpty(row._description))
				continue;

			AddItem(row, item++);
		}

		_goItemTemplate.gameObject.SetActive (false);
		// Asks the grid to lay out the newly added children.
		_gridMenu.repositionNow = true;
		SetTotals ();
	}

	public void OnEraChange ()
	{
		// Unity defers Destroy to the end of the frame; the list is cleared first so totals and
		// badges count only the rebuilt rows.
		foreach (MenuItemAchieve mi in lItems) {
			Destroy (mi.gameObject);
		}
		lItems.Clear ();

		uiScrollView.ResetPosition ();
		CreateItemList ();
		uiScrollView.ResetPosition ();
		
		UpdateBadgeStatus ();
	}

	void SetItemInfo (MenuItemAchieve mi)
	{
		// Starts at "0" and stays so for hidden locked rows; for those, LOSE5 rows also show
		// progress against their first required value.
		_LabelPoints.text = "0";

		if (mi.isHidden && !mi.isUnlocked)
		{
			_LabelDesc.text = "Secret Achievement";
			if (mi.type == AchievementType.LOSE5)
			{
				_LabelDesc.text = string.Format("Secret Achievement\n[ffff00]Progress: {0}/{1}", 
				                                PanelMain.Instance._StatLoseInvestment, mi.RequiredInts[0]);
			}
			
			if (!string.IsNullOrEmpty (mi.row._hint))
					_LabelName.text = string.Format ("HINT: {0}", mi.row._hint);
			else
				_LabelName.text = "????";
			_goProgressCurrent.SetActive (false);
			_goProgressPoints.SetActive (false);
			SetRewardInfo (mi);
			return;
		}


		// tierUnlocked counts unlocked tiers, so index tierUnlocked-1 is the latest unlocked
		// tier's name.
		if (mi.isUnlocked)
			_LabelName.text = mi.Names[mi.tierUnlocked-1];
		else
			_LabelName.text = "????";

		if (mi.tierTotal > 1)
		{
			_goProgressCurrent.SetActive (true);
			_goProgressPoints.SetActive (true);

			_LabelProgressCurrent.text = string.Format ("Tier {0}/{1}", mi.tierUnlocked, mi.tierTotal);
			_sprProgressCurrent.fillAmount = (float)mi.tierUnlocked / (float)mi.tierTotal;

			// Sums points of unlocked tiers; e.g. Points {10,20,50} with tierUnlocked 2 gives 30
			// out of pointsTotal, and the label shortens to "Pts" at 100 or more.
			int currPoints = 0;
			for (int i = 0; i < mi.tierUnlocked; i++)
				currPoints += mi.Points[i];
			
			string pts = "Points";
			if (currPoints >= 100)
				pts = "Pts";
			_LabelProgressPoints.text = string.Format ("{0} {1}/{2}", pts, currPoints, mi.pointsTotal);
			_sprProgressPoints.fillAmount = (float)currPoints / (float)mi.pointsTotal;

			_LabelPoints.text = currPoints.ToString ();

			// The description is a format string; since tierUnlocked is a count,
			// RequiredInts[tierUnlocked] is the next tier's requirement.
			if (mi.tierUnlocked < mi.tierTotal)
				_LabelDesc.text = string.Format ("Next Tier: " + mi.row._description, mi.RequiredInts [mi.tierUnlocked]);
			else
				_LabelDesc.text = string.Format ("COMPLETED: " + mi.row._description, mi.RequiredInts [mi.tierUnlocked - 1]);
		}
		else
		{
			_goProgressCurrent.SetActive (false);
			_goProgressPoints.SetActive (false);
			_LabelDesc.text = mi.row._description;
			_LabelPoints.text = mi.row._points1.ToString ();
		}

		SetRewardInfo (mi);

		switch (mi.type)
		{
			// NUM rows replace the description set above with one formatted from biRequired.
			case AchievementType.NUM:
				_LabelDesc.text = string.Format (mi.row._description, mi.biRequired);
				break;

			case AchievementType.INV:
				break;

			default:
				break;
		}
	}

	void SetRewardInfo (MenuItemAchieve mi)
	{
		// With a bonus, the clip region shrinks and the info panel rises 30 units over 0.3s to
		// make room for the reward box; without one, both return to the defaults over 0.5s. Each
		// Kill precedes its To so two tweens never drive the same property.
		if (mi.hasBonus)
		{

			HOTween.Kill(ScrollView);
			HOTween.To(ScrollView, 0.3f, new TweenParms().Ease(EaseType.EaseInBack)
			           .Prop("baseClipRegion", new Vector4(0f, -235f, 720f, 386f)) );
	
			HOTween.Kill(_PanelInfo.transform);
			HOTween.To(_PanelInfo.transform, 0.3f , new TweenParms().Ease(EaseType.EaseInBack) 
			                                         .Prop("localPosition", new Vector3(0f, 30f, 0f))
			                                         .OnComplete(() => {} ) );
			_goRewardBox.gameObject.SetActive (true);
			// current is the last unlocked tier's bonus, or 0 when none is unlocked. For
			// multi-tier rows, next becomes the first non-zero bonus from the next tier on.
			// Example: bonuses {0,0,5} with tierUnlocked 1 gives current 0 and "+5% Era Bonus @
			// Tier 3".
			int nextTier = Mathf.Min (mi.tierUnlocked+1, mi.tierTotal);
			
			float current = 0f;
			if (mi.tierUnlocked > 0)
				current = mi.RewardBonuses[mi.tierUnlocked-1];

			float next = mi.RewardBonuses[nextTier-1];
			if (mi.tierTotal > 1) 
			{
				for (int i = mi.tierUnlocked; i < mi.tierTotal; i++)
				{
					if (mi.RewardBonuses[i] != 0f)
					{
						next = mi.RewardBonuses[i];
						nextTier = i+1;
						break;
					}
				}
			}

			// Era-independent rows (era 0) drop the word "Era".
			string yearstr = "Era Bonus";
			if (mi.row._era == 0)
				yearstr = "Bonus";
			// Grey text means the bonus is not earned yet; green means a bonus is already earned.
			if (mi.tierUnlocked < mi.tierTotal)
			{
				if (mi.tierTotal == 1)
					_LabelReward.text = string.Format ("[AAAAAA]+{0}% {1} When Complete", next, yearstr);
				else if (current == 0f)
					_LabelReward.text = string.Format ("[AAAAAA]+{0}% {2} @ Tier {1}", 
					                                   next, nextTier, yearstr);
				else
					_LabelReward.text = string.Format ("[00FF00]+{0}% Current (+{1}% @ Tier {2})", current, next, nextTier);
			}
			else
			{
				_LabelReward.text = string.Format ("[00FF00]+{0}% {1}", current, yearstr);
			}
		}
		else
		{
			HOTween.Kill(ScrollView);
			HOTween.To(ScrollView, .5f, new TweenParms().Ease(EaseType.EaseInBack) 
			           .Prop("baseClipRegion", new Vector4(0f, -250f, 720f, 416f)) );
			
			HOTween.Kill(_PanelInfo.transform);
			HOTween.To(_PanelInfo.transform, 0.5f , new TweenParms().Ease(EaseType.EaseInBack) 
			           .Prop("localPosition", new Vector3(0f, 0f, 0f))
			           );
			_goRewardBox.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Counts rows still showing an alert, skipping rows whose objects were destroyed (Unity
	/// compares those equal to null), and passes whether any exist to
	/// AchievementSystem.BadgeEnable.
	/// </summary>
	public int UpdateBadgeStatus ()
	{
		bool badgeMe = false;
		int totalBadges = 0;
		if (lItems == null)
			return 0;
		foreach (MenuItemAchieve mi in lItems) {
			if (mi == null || mi.goBadgeAlert == null)
				continue;
			if (mi.goBadgeAlert.activeSelf) {
				badgeMe = true;
				totalBadges++;
			}
		}
		AchievementSystem.BadgeEnable (badgeMe);

		return totalBadges;
	}
	public void SetTotals ()
	{
		// points

		_PointsTotal = 0;
		_PointsCurrent = 0;
		// Adds every tier's points to the total and those up to tierUnlocked to the current sum.
		foreach (MenuItemAchieve mi in lItems) {
			for (int i = 1; i <= mi.tierTotal; i++) {
				_PointsTotal += mi.Points [i - 1];
				if (i <= mi.tierUnlocked)
					_PointsCurrent += mi.Points [i - 1];
			}
		}
		_sprProgressTotal.fillAmount = (float)_PointsCurrent / (float)_PointsTotal;
		// Arguments are reordered so the percentage, rounded by N0, comes last; e.g. 30 of 120
		// gives fill 0.25 and "Points 30/120 (25%)".
		_LabelProgressTotal.text = string.Format ("Points {1}/{2} ({0:N0}%)", 
		                                          _sprProgressTotal.fillAmount * 100f, _PointsCurrent, _PointsTotal);
	}
}
