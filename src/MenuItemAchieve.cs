/*
 * Builds one achievement list entry from a spreadsheet row, restores its saved unlock, tier and
 * alert state, and draws its locked or unlocked look. SetEntry copies the row's tier names,
 * points, requirements and reward bonuses into arrays, then calls LoadState and, if the entry is
 * unlocked, UpdateItem. Each read or write of saved state first sets MySettings.dbID to this
 * entry's rowID. Unlock, TurnOffBadgeAlert and DebugLock change that state later, save it, and
 * redraw the entry.
 */
using System;
using BBDebug;
using UnityEngine;
using System.Numerics;
using System.Collections.Generic;
using Quamefen;

public class MenuItemAchieve : MenuItemBase
{
    /// <summary>
    /// Source row given to SetEntry; DebugLock reads its icon name again when it restores the
    /// locked look.
    /// </summary>
    [NonSerialized]
    public GoogleFu.DB_AchievementsRow row;

    public UIButton Button;
    public GameObject goBadgeParent;
    public GameObject goBadgeAlert;
    public GameObject goBadgeReward;
    public UILabel LabelBadge;
    public UISprite IconQ;
    public UISprite sprCheck;
    /// <summary>
    /// Set only when the row's hidden column is "x" in either case; the icon stays off until
    /// UpdateItem turns it on for an unlocked entry.
    /// </summary>
    [NonSerialized]
    public bool isHidden;
    [NonSerialized]
    public bool isUnlocked;
    /// <summary>
    /// Restored by LoadState, which resets it to 0 when the saved value is above tierTotal.
    /// </summary>
    [NonSerialized]
    public int tierUnlocked;
    /// <summary>
    /// Number of tiers in the row, from 1 to 5.
    /// </summary>
    [NonSerialized]
    public int tierTotal;
    [NonSerialized]
    public AchievementType type;
    [NonSerialized]
    public int pointsTotal;
    [NonSerialized]
    public int level;
    [NonSerialized]
    public string[] RequiredStrings = new string[5];
    [NonSerialized]
    public int[] RequiredInts = new int[5];
    [NonSerialized]
    public string[] Names = new string[5];
    /// <summary>
    /// Six slots, but SetEntry fills only the first five, so the sixth stays 0 and adds nothing to
    /// pointsTotal.
    /// </summary>
    [NonSerialized]
    public int[] Points = new int[6];

    [NonSerialized]
    public int rowID;

    /// <summary>
    /// Set only for NUM achievements, from the first requirement; other types use RequiredInts.
    /// </summary>
    [NonSerialized]
    public BigInteger biRequired = 0;
    /// <summary>
    /// After SetEntry this holds one bonus per tier when the row gives a single value for a
    /// multi-tier entry.
    /// </summary>
    [NonSerialized]
    public List<float> RewardBonuses = new List<float>();
    [NonSerialized]
    public bool hasBonus;

    [NonSerialized]
    public int _debugClicked;


    /// <summary>
    /// Must run before the other methods, because it fills the type, level and rowID that
    /// LoadState's keys depend on, and the tier count it clamps against.
    /// </summary>
    public void SetEntry(GoogleFu.DB_AchievementsRow _row, int _rowID)
    {
        row = _row;
        rowID = _rowID;

        // Resets to the locked look: black icon with matching button colours, question-mark icon
        // shown, and the tier badge and check mark hidden.
        goBadgeParent.SetActive(false);
        IconQ.gameObject.SetActive(true);
        Icon.color = Color.black;
        Button.defaultColor = Icon.color;
        Button.hover = Icon.color;
        sprCheck.gameObject.SetActive(false);
        if (row._hidden.ToUpper() == "X")
        {
            isHidden = true;
        }
        // Enum.Parse throws if the type column does not name an AchievementType member.
        type = (AchievementType) Enum.Parse(typeof(AchievementType), row._type);
        Icon.spriteName = row._iconname;
        Button.normalSprite = Icon.spriteName;
        if (isHidden)
            Icon.gameObject.SetActive(false);

        // Counting stops at the first empty name. For example, names "A", "B", "", "D" give
        // tierTotal 2, because name4 is never checked once name3 is empty.
        tierTotal = 1;
        if (!string.IsNullOrEmpty(row._name2))
        {
            tierTotal++;

            if (!string.IsNullOrEmpty(row._name3))
            {
                tierTotal++;

                if (!string.IsNullOrEmpty(row._name4))
                {
                    tierTotal++;

                    if (!string.IsNullOrEmpty(row._name5))
                    {
                        tierTotal++;
                    }
                }
            }
        }
        level = row._level;
        Names[0] = row._name1;
        Names[1] = row._name2;
        Names[2] = row._name3;
        Names[3] = row._name4;
        Names[4] = row._name5;
        Points[0] = row._points1;
        Points[1] = row._points2;
        Points[2] = row._points3;
        Points[3] = row._points4;
        Points[4] = row._points5;
        // Sums all six slots, for example 10, 20, 30, 0, 0 and the unset sixth give 60.
        pointsTotal = 0;
        foreach (int p in Points)
            pointsTotal += p;
        RequiredStrings[0] = row._required1;
        RequiredStrings[1] = row._required2;
        RequiredStrings[2] = row._required3;
        RequiredStrings[3] = row._required4;
        RequiredStrings[4] = row._required5;

        // The NUM type parses only the first requirement, as a BigInteger, and that throws on
        // non-numeric text. The other types use TryParse, which leaves 0 for empty or invalid
        // text.
        if (type == AchievementType.NUM)
        {
            biRequired = BigInteger.Parse(row._required1);
        }
        else
        {
            int.TryParse(row._required1, out RequiredInts[0]);
            int.TryParse(row._required2, out RequiredInts[1]);
            int.TryParse(row._required3, out RequiredInts[2]);
            int.TryParse(row._required4, out RequiredInts[3]);
            int.TryParse(row._required5, out RequiredInts[4]);
        }

        // init bonus
        string[] sp = row._bonus.Split(new char[] { ',' });
        float fBonus;
        foreach (string s in sp)
        {
            // Invariant culture reads "1.5" the same way in every locale. An empty part, for
            // example from an empty bonus column, makes float.Parse throw.
            fBonus = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            if (fBonus > 0f)
                hasBonus = true;
            RewardBonuses.Add(fBonus);
        }
        // A single bonus on a multi-tier entry is moved to the last tier. For example, "0.05" with
        // tierTotal 3 becomes 0, 0, 0.05.
        if (RewardBonuses.Count == 1 && tierTotal > 1)
        {
            for (int i = 0; i < tierTotal - 1; i++)
                RewardBonuses.Insert(0, 0f);
        }
        // The reward badge shows when any parsed bonus is above zero.
        goBadgeReward.SetActive(hasBonus);

        // LoadState must run after tierTotal is set, because it resets any saved tier above that
        // count.
        LoadState();
        if (isUnlocked)
            UpdateItem();
    }
    public void Start()
    {
    }

    /// <summary>
    /// Acts only on unlocked entries and never switches back to the locked look; DebugLock does
    /// that. Multi-tier entries show a check mark with an empty label once every tier is unlocked,
    /// and otherwise show tierUnlocked through ToRomanNumeral.
    /// </summary>
    public void UpdateItem()
    {
        if (isUnlocked)
        {
            Icon.gameObject.SetActive(true);
            IconQ.gameObject.SetActive(false);
            Icon.color = Color.white;
            Button.defaultColor = Icon.color;
            Button.hover = Icon.color;
            Button.pressed = Color.gray;
            if (tierTotal > 1)
            {
                goBadgeParent.SetActive(true);
                if (tierUnlocked >= tierTotal)
                {
                    sprCheck.gameObject.SetActive(true);
                    LabelBadge.text = string.Empty;
                }
                else
                {
                    LabelBadge.text = QuameFen.ToRomanNumeral(tierUnlocked);
                }
            }
        }
    }

    /// <summary>
    /// Builds the older key prefix from the type and level, for example type NUM at level 3 gives
    /// "NUM-3-". LoadState appends "u", "t" or "alert" to it.
    /// </summary>
    string LegacyPlayerPrefPrefix()
    {
        return string.Format("{0}-{1}-", type, level);
    }


    void LoadState()
    {
        string pre = LegacyPlayerPrefPrefix();
        MySettings.dbID = rowID;
        // Each LoadMigratePP call takes the older key, the SaveKeys key and the current field
        // value as the default.
        isUnlocked = MySettings.LoadMigratePP(pre + "u", SaveKeys.achvUnlocked, (isUnlocked ? 1 : 0)) != 0;
        tierUnlocked = MySettings.LoadMigratePP(pre + "t", SaveKeys.achvTierUnlocked, tierUnlocked);
        // The alert is on only when the stored value is non-zero; Unlock stores 1 and the other
        // paths store 0.
        bool bAlert = (!(MySettings.LoadMigratePP(pre + "alert", SaveKeys.achvAlertOn, 0) == 0)); // default OFF
        goBadgeAlert.SetActive(bAlert);
        // A saved tier above the row's tier count, for example 4 when tierTotal is 3, resets the
        // entry to locked at tier 0.
        if (tierUnlocked > tierTotal)
        {
            tierUnlocked = 0;
            isUnlocked = false;
        }
    }

    /// <summary>
    /// Returns true only if the alert was showing, and then hides the alert and saves it as off.
    /// The first call, while firstAchievementClick still holds its default of true, always shows
    /// the popup. Later calls show it only when Random.Range(0, 5) returns 1 out of 0 to 4.
    /// </summary>
    public bool TurnOffBadgeAlert()
    {
        if (goBadgeAlert.activeSelf)
        {
            goBadgeAlert.SetActive(false);
            MySettings.dbID = rowID;
            MySettings.Save(SaveKeys.achvAlertOn, 0); // OFF
            bool showEasterEgg = MySettings.Load(SaveKeys.firstAchievementClick, true);
            if (showEasterEgg || UnityEngine.Random.Range(0, 5) == 1) // add some randomness, 20% shown instead of 100%
            {
                MySettings.Save(SaveKeys.firstAchievementClick, false);
                string sMessage = string.Format("You found a hidden hyperbit!");
                PanelMain.Instance.EventEnsureTime(10f);
                SoundManager.PlaySound(SoundName.fanfare2, 1f, 1f);
                // The hyperbit spawns from this item's gameObject only after the popup's button
                // callback runs.
                PopupWindow.Instance.Show(PopupWindowStyle.Phone, "CONGRATULATIONS", sMessage, "GetHyperbits1", string.Empty, "YAY!", string.Empty, (int id, string str) =>
                {
                    PanelMain.Instance.SpawnCoin(CoinSourceType.HiddenHb, PanelMain.SpawnMode.spawnHyperbit, 1, gameObject);
                });
            }
            return true;
        }
        return false;
    }
#region DEBUG FUNCTIONS
    /// <summary>
    /// Saves the locked state, restores the same look SetEntry sets, then calls LoadState, which
    /// reads back the values just saved.
    /// </summary>
    public void DebugLock()
    {
        isUnlocked = false;
        tierUnlocked = 0;
        goBadgeAlert.SetActive(false);
        MySettings.dbID = rowID;
        MySettings.Save(SaveKeys.achvUnlocked, (isUnlocked ? 1 : 0));
        MySettings.Save(SaveKeys.achvTierUnlocked, tierUnlocked);
        MySettings.Save(SaveKeys.achvAlertOn, 0);

        goBadgeParent.SetActive(false);
        IconQ.gameObject.SetActive(true);
        Icon.color = Color.black;
        Button.defaultColor = Icon.color;
        Button.hover = Icon.color;
        sprCheck.gameObject.SetActive(false);

        goBadgeReward.SetActive(hasBonus);

        Icon.spriteName = row._iconname;
        Button.normalSprite = Icon.spriteName;
        if (isHidden)
            Icon.gameObject.SetActive(false);
        LoadState();
        AchievementSystem.BadgeEnable(false);
    }
#endregion

    /// <summary>
    /// Leaves tierUnlocked unchanged, so the caller must set the tier before calling this; the tier
    /// is saved along with the unlock flag. The alert is saved as on, matching LoadState's non-zero
    /// check.
    /// </summary>
    public void Unlock()
    {
        AchievementSystem.BadgeEnable(true);
        goBadgeAlert.SetActive(true);
        isUnlocked = true;
        MySettings.dbID = rowID;
        MySettings.Save(SaveKeys.achvUnlocked, (isUnlocked ? 1 : 0));
        MySettings.Save(SaveKeys.achvTierUnlocked, tierUnlocked);
        MySettings.Save(SaveKeys.achvAlertOn, 1);
        if (isUnlocked)
            UpdateItem();
        // Coin bonuses are recalculated only when this achievement carries a reward bonus.
        if (hasBonus)
            PanelMain.Instance.UpdateCoinBonuses();
    }
}
