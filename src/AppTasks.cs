/*
 * Shows the current task page with a single button that means skip or collect, depending on the
 * static complete mode. SetCompleteMode swaps the title, sprites and labels. Click_Skip either
 * confirms a skip, counting it in MySettings against a limit, or collects the reward and clears
 * that count. Both paths go through TaskSystem and end in AnimatePageInOut.
 */
using Debug = UnityEngine.Debug;
using Holoville.HOTween;

using UnityEngine;

public class AppTasks : AppBase
{
	public UILabel _LabelTitle;
	public UILabel _LabelTask;
	public UILabel _LabelReward;
	public UISprite _sprCoin;
	public UISprite _sprHyperbit;
	public GameObject _SkipButtonParent;
	public GameObject _CompletedParent;
	public UIButton _SkipButton;
	public UILabel _LabelButton;
	public UILabel _LabelTip;
	public GameObject _MainPage;
	/// <summary>
	/// When true the button collects the reward; when false it skips the task.
	/// </summary>
	public static bool _isCompleteMode = false;
	/// <summary>
	/// One-shot flag. If it is set when the page opens in complete mode, OnEnable clears it and
	/// collects after 0.1 s.
	/// </summary>
	public static bool AutoCollect = false;
	/// <summary>
	/// Maximum skips in a row. It is compared with the saved taskSkipCount, which a collect resets
	/// to 0.
	/// </summary>
	int skipsAllowed = 4;

	public static AppTasks Instance = null;
	public override void Init()
	{
		base.Init ();

		Instance = this;
	}

	public override void OnEnable()
	{
		base.OnEnable ();

		if (PanelMain.Instance._StatReinvests > 0)
		{
			_LabelTip.text = "TIP: Skip has been unlocked by Reinvesting at least once.";
		} else {
			_LabelTip.text = "TIP: Coin Blast is X times your base bitcoins per second.";
		}
		TaskSystem.Instance.OnTaskWindowVisible ();

		if (_isCompleteMode)
		{
			if (AutoCollect)
			{
				AutoCollect = false;
				// Click_Skip is run by name 0.1 s later rather than being called directly.
				Invoke ("Click_Skip", 0.1f);
			}
		}
	}

	void UpdateSkipInfo()
	{
		int count = MySettings.Load (SaveKeys.taskSkipCount, 0);
		// With no skips used, the existing tip and button text stay as they are. After one skip of
		// 4, the button reads "SKIP" with "(3 Left)".
		if (count > 0)
		{
			_LabelTip.text = string.Format ("TIP: You can only skip {0} tasks in a row before finishing one.", skipsAllowed);
			_LabelButton.text = string.Format ("SKIP\n[sup]({0} Left)", skipsAllowed-count);
		}
	}

	public void SetCompleteMode(bool enable)
	{
		_isCompleteMode = enable;
		UISprite gs = _SkipButton.GetComponent<UISprite> ();

		// Hidden first, so in skip mode the button appears only after a reinvest or when
		// DebugFastTasks is set.
		_SkipButtonParent.SetActive (false);

		if( _isCompleteMode )
		{
			_LabelTitle.text = "COMPLETED!";
			_SkipButtonParent.SetActive (true);
			gs.spriteName = "Button-Green";
			_LabelButton.text = "COLLECT!";
			_LabelButton.color = Color.black;
			_LabelButton.effectColor = new Color32(0,0,0, 96);
			_CompletedParent.SetActive (true);
		} else {
			_LabelTitle.text = "CURRENT TASK";
			if (PanelMain.Instance._StatReinvests > 0 || GameVars.Instance.DebugFastTasks)
			{
				_SkipButtonParent.SetActive (true);
			}
			gs.spriteName = "Button-Blue";
			_LabelButton.text = "SKIP";
			_LabelButton.color = Color.white;
			_LabelButton.effectColor = new Color32(0,0,0, 255);
			_CompletedParent.SetActive (false);
			UpdateSkipInfo ();
		}

		// Keeps the UIButton's normal-state sprite in line with the sprite just set.
		_SkipButton.normalSprite = gs.spriteName;


	}

	public void Click_Skip()
	{
		// Stops any running page tween before the new action starts its own.
		HOTween.Kill(_MainPage.transform);

		if (_isCompleteMode == false)
		{
			int count = MySettings.Load (SaveKeys.taskSkipCount, 0);

			// At the limit the popup explains it and nothing else changes, unless DebugFastTasks
			// is set.
			if (count >= skipsAllowed && !GameVars.Instance.DebugFastTasks)
			{
				string msg;
				msg = string.Format("You can only skip {0} tasks in a row before finishing one.", skipsAllowed);
				PopupWindow.Instance.Show(PopupWindowStyle.Phone, 
					string.Empty, 
					msg, 
					string.Empty, 
					string.Empty, "OK", string.Empty, 
					delegate(int btnID, string str) {

					});
				return;
			}

			string szMessage;
			szMessage = string.Format("Are you sure you wish to skip this task and it's reward?");
			PopupWindow.Instance.Show(PopupWindowStyle.Phone, 
				string.Empty, 
				szMessage, 
				string.Empty, 
				"NOPE", string.Empty, 
				"YES!", 
				delegate(int btnID, string str) {

					if (btnID == 3)
					{
						// The count is reloaded inside the callback because the popup may be
						// answered later.
						count = MySettings.Load (SaveKeys.taskSkipCount, 0);
						MySettings.Save (SaveKeys.taskSkipCount, ++count);
						UpdateSkipInfo();
						TaskSystem.Instance.SkipTask ();
						AnimatePageInOut(true);
					}
				});
		}
		else
		{
			MySettings.Save (SaveKeys.taskSkipCount, 0);
			// Captured before OnCollect runs, for use in AnimatePageInOut's completion callback.
			_isTapReward = (TaskSystem._tapReward > 0);
			TaskSystem.Instance.OnCollect ();
			AnimatePageInOut (false);
		}
	}

	private bool _isTapReward;

	/// <summary>
	/// Shrinks the page to zero over one second, then grows it back with a bounce. On a collect,
	/// bSkip is false, so the fanfare plays and, unless the reward was a tap reward, the rating
	/// check starts.
	/// </summary>
	void AnimatePageInOut(bool bSkip)
	{
		_SkipButtonParent.SetActive (false);
		// The page is set to full size first, so the shrink always starts from scale 1 even if a
		// previous tween was killed midway.
		_MainPage.transform.localScale = new Vector3(1,1,1);
		HOTween.To (_MainPage.transform, 1,
			new TweenParms ().Prop ("localScale", new Vector3 (0, 0, 0))
			.Ease (EaseType.EaseInQuint)
			.OnComplete (delegate {

				if (bSkip == false)
				{
					SoundManager.PlaySound (SoundName.fanfare1, 1, 1);

					if (_isTapReward == false)
					{
						AppRater.StartRatingCheck(false);
					}
				}

				HOTween.To (_MainPage.transform, 1,
					new TweenParms ().Prop ("localScale", new Vector3 (1, 1, 1))
					.Ease (EaseType.EaseOutBounce)
					.OnComplete (delegate {

					}));

			}));
	}

}
