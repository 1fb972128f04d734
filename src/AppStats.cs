/*
 * Builds the statistics screen as two parallel text columns, headings and values, refreshed when
 * the screen is enabled and then about once a second from Update. UpdateStats clears both builders
 * and emits rows in a fixed order through StatsAddMsg, which appends exactly one line to each
 * column so rows stay aligned. Sections cover daily hyperbits, all-time and current-era play,
 * resets, coin bonuses, offline earnings, optional debug rows and the version.
 */
using UnityEngine;

public class AppStats : AppBase
{
	public UILabel LabelTitle;
	public UILabel LabelNames;
	public UILabel LabelValues;
	float timeLastUpdate = 0f;
	System.Text.StringBuilder sbNames = new System.Text.StringBuilder();
	System.Text.StringBuilder sbVals = new System.Text.StringBuilder();
	string _clrStatsHeading = "[CCCCCC]";
	string _clrStatsContents = "[FFFFFF]";
	// enabling
	//
	public override void OnEnable()
	{
		base.OnEnable();

		// updating stats now
		UpdateStats();
	}

	// updatingStats
	//
	void Update()
	{
		// timeLastUpdate starts at 0, so the first refresh from Update comes once Time.time passes
		// one second, and after that stats refresh at most once per second.
		if (Time.time > timeLastUpdate + 1.0f)
		{
			UpdateStats();
			timeLastUpdate = Time.time;
		}
	}
	void UpdateStats()
	{
		PanelMain panel = PanelMain.Instance;

		// Setting Length to 0 empties the builders while reusing them instead of creating new ones
		// on each refresh.
		sbNames.Length = 0;
		sbVals.Length = 0;
		StatsAddMsg("[fee551]ALL ERAS[-]",string.Empty);
		StatsAddMsg("Today's Unboxed Hb", "{0}/{1}", panel._lHBCurrent, panel._lHBCap);

		// time to next hyperbit
		System.TimeSpan ts = System.TimeSpan.FromSeconds(panel._lHBTimeLeft);
		StatsAddMsg("Day Resets In", "{0}", QuameFen.TimeSpanString(ts));

		// An empty heading with empty contents gives a blank spacer row in both columns.
		StatsAddMsg(string.Empty, string.Empty);
		StatsAddMsg("Mining Taps", "{0:N0}", panel._StatMiningTapsAllTime);
		StatsAddMsg("Boxes Opened", "{0:N0}", panel._StatBoxesOpen);
		ts = System.TimeSpan.FromSeconds(panel._StatTimeOnlinePlayed);
		StatsAddMsg("Time Played", "{0}", QuameFen.TimeSpanString(ts));
		
		StatsAddMsg(string.Empty, string.Empty);
		StatsAddMsg(string.Format("[fee551]{0} ERA[-]", EraManager.currentEra.ToString().ToUpper()), string.Empty);
		StatsAddMsg("Mining Taps (this game)", "{0:N0}", panel._StatMiningTapsThisSession);
		StatsAddMsg("Tasks Completed", "{0:N0}", panel._StatTasksCompleted);
		ts = System.TimeSpan.FromSeconds(panel._StatTimeOnlineThisEra);
		StatsAddMsg("Time Played", "{0}", QuameFen.TimeSpanString(ts));
		ts = System.TimeSpan.FromSeconds(panel._StatTimeOnlineThisEraReinvest);
		StatsAddMsg("Time Played (this game)", "{0}", QuameFen.TimeSpanString(ts));
		
		StatsAddMsg(string.Empty, string.Empty);
		StatsAddMsg("Reinvests", "{0}", panel._StatReinvests);
		// Resets without reinvest are total resets minus reinvests, so 7 resets and 4 reinvests
		// show 3.
		StatsAddMsg("Resets before v.25.0", "{0}", panel._StatResets - panel._StatReinvests);
		StatsAddMsg("Total Resets", "{0}", panel._StatResets);
		
		StatsAddMsg(string.Empty, string.Empty);

		double statsBonus = panel.GetBonusModifier();
		StatsAddMsg("ACTIVE BONUSES",string.Empty);
		// Each reinvest adds GameVars.ResetBonus percent, so 4 reinvests with a bonus of 10 would
		// show +40% Coin.
		StatsAddMsg("Reinvests", "+{0:N0}% Coin", panel._StatReinvests * GameVars.ResetBonus);

		double t = AppReinvest.Instance.GetUnlockedBonus();
		if (t > 0.0)
		{
			StatsAddMsg("Unlocked Items", "+{0:N0}% Coin", t);
		}
		t = AppStorePets.Instance.GetUnlockedBonus();
		if (t > 0.0)
		{
			StatsAddMsg("Unlocked Pets", "+{0:N0}% Coin", t);
		}

		StatsAddMsg("Achievements", "+{0:N0}% Coin", AchievementSystem._currentBonusTotal);
		if (panel._IAPHbDoubler)
		{
			StatsAddMsg("Box Hb Doubler", "Active");
		}
		if (panel._IAPCoinDoubler)
		{
			StatsAddMsg("Coin Doubler", "Active");
		}
		
		StatsAddMsg(string.Empty, string.Empty);
		// The modifier is turned into a percentage above 1, so 1.35 shows as 35%.
		StatsAddMsg("Total Coin Bonuses", "{0:N0}%", (statsBonus - 1f) * 100);

		// getting values
		BigNum2.BigFloat bfTotalCPS, bfBonusCPS;
		System.Numerics.BigInteger btotalCPS = BF.ToBigInt(panel.OfflinePerSecondMax(out bfTotalCPS, out bfBonusCPS));
		btotalCPS = QuameFen.RoundTo3DigitValue(btotalCPS);

		{
			// 3 lines of bonus info
			if (statsBonus > 1f)
			{
				// Which method for displaying the number
				string showString = string.Empty;
				
				System.Numerics.BigInteger bonus = BF.ToBigInt(bfBonusCPS);
				// When the integer part is below 1, the BigFloat is formatted instead so a
				// fractional rate still shows; otherwise the integer is rounded and formatted.
				if (bonus < 1)
				{
					showString = string.Format("{0}", QuameFen.SizeSuffixBF(bfBonusCPS, "{0:0.##}"));
				}
				else
				{
					bonus = QuameFen.RoundTo3DigitValue(bonus);
					showString = string.Format("{0}", QuameFen.SizeSuffixBig(bonus, "{0:0.##}"));
				}
				StatsAddMsg("  Investment Bonus", "+{0}/sec", showString);

				// tap bonus
				if (panel._fTapBonusOnly > 0)
					showString = string.Format("{0:0.##}", panel._fTapBonusOnly);
				else
				{
					// Reached only when the float tap bonus is not positive: the big-float tap
					// bonus is converted to an integer, rounded and shown.
					System.Numerics.BigInteger tapbi = BF.ToBigInt(panel._bfTapBonusOnly);
					tapbi = QuameFen.RoundTo3DigitValue(tapbi);
					showString = string.Format("{0}", QuameFen.SizeSuffixBig(tapbi, "{0:0.##}"));
				}
				StatsAddMsg("  Tap Bonus", "+{0}/tap", showString);
				
				
				// Which method for displaying the number
				bonus = BF.ToBigInt(bfTotalCPS);
				if (bonus < 1)
				{
					showString = string.Format("{0}", QuameFen.SizeSuffixBF(bfTotalCPS, "{0:0.##}"));
				}
				else
				{
					bonus = QuameFen.RoundTo3DigitValue(bonus);
					showString = string.Format("{0}", QuameFen.SizeSuffixBig(bonus, "{0:0.##}"));
				}
				StatsAddMsg("  Offline Bonus", "+{0}/sec", showString);
			}
		}
		
		StatsAddMsg(string.Empty, string.Empty);
		
		StatsAddMsg("Offline Earning Max", "{0}/sec", QuameFen.SizeSuffixBig(btotalCPS, "{0:0.##}"));
		ts = System.TimeSpan.FromSeconds(PanelMain.Instance.OfflineMaxTimer());
		StatsAddMsg("Offline Earning Max Time", "{0}", QuameFen.TimeSpanString(ts));

		// Debug rows appear only while GameVars.Instance.DebugStats is set, and the simulated-time
		// row appears only in fast mode.
		if (GameVars.Instance.DebugStats)
		{
			StatsAddMsg(string.Empty, string.Empty);
			StatsAddMsg("Debug Day#", "{0}", panel._DebugDaysPassed);
			StatsAddMsg("Times Offline Today", "{0}", panel._DebugAwardOfflineCounter);

			ts = panel._DebugTimeOffline; 
			StatsAddMsg("Offline Time Today", "{0}", QuameFen.TimeSpanString(ts));

			if (panel._DebugFastMode)
			{
				ts = System.TimeSpan.FromSeconds(panel._DebugTimePassed);
				StatsAddMsg("Simulated Time Today", "{0}", QuameFen.TimeSpanString(ts));
			}
			StatsAddMsg("Box Opens Today", "{0}", panel._BoxClicks);
		}
		
		StatsAddMsg(string.Empty, string.Empty);
		StatsAddMsg("Version", "{0}", PanelMain.Instance._appVersionString);
		

		// removing space from the end of each
		sbNames.Remove(sbNames.Length -1, 1);
		// Like the line above, drops the last character of the final line ending so the column
		// does not end with an empty line; both builders always hold many rows at this point.
		sbVals.Remove(sbVals.Length -1, 1);
		
		LabelNames.text = sbNames.ToString();
		LabelValues.text = sbVals.ToString();
	}
	//
	// social sharing
	//
	public void Click_Share()
	{
		MySocial.Instance.ShareScreen(MySocial.ShareRoomSource.Stats);
	}
	
	//
	// individual rows
	//
	void StatsAddMsg_Old(System.Text.StringBuilder sb, string heading, string contents, params object[] args)
	{
		sb.AppendLine (_clrStatsHeading + heading + ": " + _clrStatsContents + string.Format (contents, args));
	}
	void StatsAddMsg(string heading, string contents, params object[] args)
	{
		// Contents is a format string for args, and only rows with contents get a colon after the
		// heading, so section titles and spacers have none.
		if (string.IsNullOrEmpty(contents) == false)
			heading += ":";
		sbNames.AppendLine (heading);
		sbVals.AppendLine ( string.Format (contents, args) );
	}
}
