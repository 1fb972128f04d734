/*
 * Runs a phone casino app with a main page, an odds info page, and one slot-machine page. That
 * page serves both a standard spin, paid in Hb or free once daily, and a premium spin bought
 * through IAP. Clicks go through OpenPage, which tracks the current and previous page and animates
 * the new one in. Click_Spin handles cost or purchase, then StartSpin arms a timed spin that
 * Update ticks through DoNextIcon. On the last tick it draws the outcome from weighted shuffle
 * bags and pays it out via PanelMain and popups. Premium spins bought while the app is closed are
 * kept in encrypted prefs and offered by CheckOwnedSpins.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class AppCasino : AppBase
{
    /// <summary>
    /// Assigned in Init rather than Awake; OnDeviceBackButtonPressed reports the button as
    /// unhandled while it is still null.
    /// </summary>
    public static AppCasino Instance;

    public GameObject _MainPage;
    public GameObject _SpinPage;
    public GameObject _InfoPage;
    public UISprite _IconSpin;
    public UISprite _SlotMachine;
    public UILabel _LabelCost;
    public UISprite _Hyperbit;

    /// <summary>
    /// Active while a spin runs so page buttons cannot be pressed; DoNextIcon and OpenPage turn it
    /// off again.
    /// </summary>
    public GameObject _BlockInput;
    public UILabel _LabelReward;
    public GameObject _ButtonOddsParent;
  

    public UILabel _LabelOdds3;
    public UILabel _LabelOdds3Title;

    /// <summary>
    /// Seconds between reel icon changes, measured against Time.time in Update.
    /// </summary>
    float _spinFPS = 0.1f;
    /// <summary>
    /// Update stops the reel once the tick counter passes this value, so a spin shows 21 icon
    /// changes, roughly 2.1 seconds at 0.1 s each.
    /// </summary>
    int _spinsTilDone = 20;

    PageName _currentPage;
    /// <summary>
    /// Page shown before the current one; the info page's OK and back button return to it.
    /// </summary>
    PageName _lastPage;

    /// <summary>
    /// Page object currently visible, hidden by the next OpenPage; OnEnable seeds it with the main
    /// page so the first OpenPage has something to hide.
    /// </summary>
    GameObject _goLastPage;

    public UILabel _LabelStandardSpin;
    public GameObject _goStandardSpinParent;

    

    /// <summary>
    /// Standard outcomes, premium outcomes, and icons shown while the standard reel turns; created
    /// lazily by the first StartSpin.
    /// </summary>
    URandom.ShuffleBagCollection<SpinEntry> _shuffleStandard;
    URandom.ShuffleBagCollection<SpinEntry> _shufflePremium;
    URandom.ShuffleBagCollection<string> _shuffleStdIcons;

    /// <summary>
    /// Read every frame by Update; DoNextIcon pays out on the call made after this turns false.
    /// </summary>
    bool _bSpinning = false;
    /// <summary>
    /// Absolute Time.time at which the next reel icon is due.
    /// </summary>
    float _timeTilNextIcon = 0;
    int _spins = 0;

    /// <summary>
    /// Cycles 1, 2, 3 to form the premium sprite names GetHyperbits1 to GetHyperbits3.
    /// </summary>
    int _iconCnt = 1;   // counts premium icons..

    int _Random = 0;

    enum PageName
    {
        Main,
        Info,
        Standard,
        Premium
    };

    /// <summary>
    /// Coin1 to Coin3 map to the SpinBlastHb1 to SpinBlastHb3 multipliers in DoStandardRewards,
    /// Passive and Tap1 are timed buffs, and Hb1 pays GameVars.SpinHb hyperbits.
    /// </summary>
    public enum RewardType
    {
        Coin1,
        Coin2,
        Coin3,
        Passive,
        Tap1,
        Hb1
    };

    /// <summary>
    /// Premium entries set only icon and reward, standard entries only icon and rewardType, and
    /// each payout path reads just its own fields.
    /// </summary>
    public class SpinEntry
    {
        public string            icon;
        public int               reward;
        public RewardType  rewardType;
    };

    public override void Init()
    {
        base.Init();

        Instance = this;
    }

    void Awake()
    {
        // Each odds line is formatted with a thousands separator, so a modifier of 12345 reads
        // "12,345x Blast".
        string odds = "\n\n\n";

        odds += String.Format( "{0:#,###0}x Blast\n", PanelMain.Instance.GetHyperbitBTCModifier(GameVars.SpinBlastHb1));
        odds += String.Format( "{0:#,###0}x Blast\n", PanelMain.Instance.GetHyperbitBTCModifier(GameVars.SpinBlastHb2));
        odds += String.Format( "Invest {0}x\n", GameVars.SpinPassiveX);
        odds += String.Format( "Tap {0}x\n", GameVars.SpinTapX);
        odds += String.Format( "{0:#,###0}x Blast\n", PanelMain.Instance.GetHyperbitBTCModifier(GameVars.SpinBlastHb3));
        odds += String.Format( "{0} Hb\n", GameVars.SpinHb);
        _LabelOdds3.text = odds;
        _LabelOdds3Title.text = string.Format("STANDARD\n{0} Hb",GameVars.SpinStandardCost);
    }

    /// <summary>
    /// Returns true when the back press was consumed here. Mid-spin presses are swallowed, and any
    /// sub-page steps back. Only the main page or an inactive app lets the press fall through.
    /// </summary>
    public static bool OnDeviceBackButtonPressed()
    {
        if (Instance == null)
            return false;
        if (Instance.gameObject.activeSelf == false)
            return false;
        if (Instance._BlockInput.gameObject.activeSelf)
            return true;
        if (Instance._currentPage != AppCasino.PageName.Main)
        {
            // OpenPage records the info page as _lastPage, so after Standard, Info, back, the last
            // page is Info.
            if (Instance._currentPage == AppCasino.PageName.Info)
                Instance.OpenPage(Instance._ButtonOddsParent, Instance._lastPage);
            else
                Instance.OpenPage(Instance._ButtonOddsParent, AppCasino.PageName.Main);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The second argument to each Add is that entry's weight. Both outcome bags sum to 100, so
    /// each weight reads as a percent, e.g. the 500 Hb premium prize has weight 1.
    /// </summary>
    void SetupShuffleBags()
    {
        _shuffleStandard = new URandom.ShuffleBagCollection<SpinEntry>();
        _shufflePremium = new URandom.ShuffleBagCollection<SpinEntry>();
        _shuffleStdIcons = new URandom.ShuffleBagCollection<string>();

        // premium purchases..
        SpinEntry se = new SpinEntry();
        se.icon = "GetHyperbits1";
        se.reward = 25;
        _shufflePremium.Add(se, 33);
        se = new SpinEntry();
        se.icon = "GetHyperbits1";
        se.reward = 35;
        _shufflePremium.Add(se, 33);
        se = new SpinEntry();
        se.icon = "GetHyperbits2";
        se.reward = 50;
        _shufflePremium.Add(se, 20);
        se = new SpinEntry();
        se.icon = "GetHyperbits2";
        se.reward = 80;
        _shufflePremium.Add(se, 10);
        se = new SpinEntry();
        se.icon = "GetHyperbits3";
        se.reward = 250;
        _shufflePremium.Add(se, 3);
        se = new SpinEntry();
        se.icon = "GetHyperbits3";
        se.reward = 500;
        _shufflePremium.Add(se, 1);

        // spin through these, no actual rewards..
        _shuffleStdIcons.Add("ExchangeCoin2");
        _shuffleStdIcons.Add("ExchangeCoin3");
        _shuffleStdIcons.Add("ExchangeCoin4");
        _shuffleStdIcons.Add("IconEvent-InvestUp");
        _shuffleStdIcons.Add("IconEvent-TapSpeedUp");

        // standard spins..
        se = new SpinEntry();
        se.icon = "ExchangeCoin2";
        se.rewardType = RewardType.Coin1;
        _shuffleStandard.Add(se, 33);       // 33%
        se = new SpinEntry();
        se.icon = "ExchangeCoin3";
        se.rewardType = RewardType.Coin2;
        _shuffleStandard.Add(se, 33);       // 33%
        se = new SpinEntry();
        se.icon = "IconEvent-InvestUp";
        se.rewardType = RewardType.Passive;
        _shuffleStandard.Add(se, 20);       // 20%
        se = new SpinEntry();
        se.icon = "IconEvent-TapSpeedUp";
        se.rewardType = RewardType.Tap1;
        _shuffleStandard.Add(se, 10);        // 10%
        se = new SpinEntry();
        se.icon = "ExchangeCoin4";
        se.rewardType = RewardType.Coin3;
        _shuffleStandard.Add(se, 3);        // 3%
        se = new SpinEntry();
        se.icon = "GetHyperbits1";
        se.rewardType = RewardType.Hb1;
        _shuffleStandard.Add(se, 1);        // 1%
    }
 

    public override void OnEnable()
    {
        base.OnEnable();

        _MainPage.SetActive(true);
        _SpinPage.SetActive(false);
        _InfoPage.SetActive(false);
        _goLastPage = _MainPage;

        _currentPage = AppCasino.PageName.Main;
        UpdateMainPage();

        CheckOwnedSpins();
    }

    public void CheckOwnedSpins()
    {
        // Number of premium spins bought while the app was closed, kept in encrypted prefs.
        int spins = PanelMain.Instance.SettingLoadPrefsEnc<int>( SaveKeys.premiumSpinOwned, 0);

        // suspicious?? 
        if (spins > 3)
        {
            // A stored count above 3 is treated as zero and the saved value is cleared.
            spins = 0;
            PanelMain.Instance.SettingSavePrefsEnc<int>( SaveKeys.premiumSpinOwned, 0);
        }

        if (spins > 0)
        {
            PopupWindow.Instance.Show( PopupWindowStyle.Phone, string.Empty, "You have purchased a premium spin!", string.Empty, string.Empty, "SPIN!", string.Empty, (btnID, result) =>
            {
                // The popup offers a single button, so any answer uses one stored spin. With 2
                // stored, 1 is saved now; when that spin ends DoNextIcon calls back here and
                // offers the last one.
                spins--;
                PanelMain.Instance.SettingSavePrefsEnc<int>( SaveKeys.premiumSpinOwned, spins);
                StartPremiumSpin();
            }
                        );

        }        

    }

    public void StartPremiumSpin()
    {
        // Opening the premium page first is needed because StartSpin ignores any page that is not
        // a spin page.
        if (_currentPage != PageName.Premium)
            Click_PremiumSpin(_ButtonOddsParent);
        StartSpin();
    }

    public void OnDisable()
    {
        // A spin still running ends here and pays out on its own page, before the page resets.
        if (_bSpinning) { _bSpinning = false; DoNextIcon(); }
        _currentPage = PageName.Main;
    }

    void UpdateMainPage()
    {
        // The scale is reset and old tweens killed before starting a new loop; otherwise a loop
        // begun mid-pulse would oscillate around the wrong base size.
        _LabelStandardSpin.transform.localScale = new Vector3(1f, 1f, 1f);
        HOTween.Kill(_LabelStandardSpin.transform);

        if (PanelMain.Instance._SpinDailyEnabled)
        {
            _LabelStandardSpin.text = "FREE DAILY SPIN!";
            // A relative offset of -0.2 makes the label swing between scale 1 and 0.8 forever
            // while the daily spin is free.
            HOTween.To(_LabelStandardSpin.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(-0.2f, -0.2f, 0f), true)
                .Ease(EaseType.EaseOutSine).Loops(-1, LoopType.Yoyo));
        }
        else
        {
            _LabelStandardSpin.text = "STANDARD SPIN";
        }
    }

    void UpdateStandardSpinCost()
    {
        if (PanelMain.Instance._SpinDailyEnabled)
        {
            // The colour tags show FREE in green and switch back to white for any following text.
            _LabelCost.text = string.Format("Cost: [00FF00]FREE[FFFFFF]");
            _Hyperbit.gameObject.SetActive(false);
        }
        else
        {
            _LabelCost.text = string.Format("Cost: {0}  ", GameVars.SpinStandardCost);
            _Hyperbit.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resets the reel to its standard rest position and icon and clears the previous reward before
    /// opening the page.
    /// </summary>
    public void Click_StandardSpin(GameObject sender)
    {
        _SlotMachine.spriteName = "SlotMachineBlue";

        UpdateStandardSpinCost();
        _IconSpin.transform.localPosition = new Vector3(0f, -249f, 0f);
        SetStandardIcon("ExchangeCoin2");
        HOTween.Kill(_LabelReward.transform);
        _LabelReward.transform.localScale = new Vector3(1f, 1f, 1f);
        _LabelReward.gameObject.SetActive(true);
        _LabelReward.text = string.Empty;
        OpenPage(sender, PageName.Standard);
    }


    public void Click_PremiumSpin(GameObject sender)
    {
        _SlotMachine.spriteName = "SlotMachineGold";

        // Falls back to N/A when the store item or its localized price is unavailable.
        string priceStr = "N/A";
        PurchasableItem item = MyIAP.GetItemDetails(IAPsku.Sku_PremiumSpin);
        if (item != null && string.IsNullOrEmpty(item.localizedPriceString) == false)
            priceStr = item.localizedPriceString;
        _LabelCost.text = String.Format("Cost: {0}", priceStr);
        _Hyperbit.gameObject.SetActive(false);
        _LabelReward.text = string.Empty;


        _IconSpin.transform.localPosition = new Vector3(0f, -249f, 0f);
        SetPremiumIcon("GetHyperbits1");
        HOTween.Kill(_LabelReward.transform);
        _LabelReward.transform.localScale = new Vector3(1f, 1f, 1f);
        _LabelReward.gameObject.SetActive(true);
        OpenPage(sender, PageName.Premium);
    }

    public void Click_Info(GameObject sender)
    {
        OpenPage(sender, PageName.Info);
    }


    public void Click_Spin()
    {
        if (_currentPage == PageName.Standard)
        {
            // A free daily spin skips both the funds check and the confirmation popup.
            if (PanelMain.Instance._SpinDailyEnabled)
            {
                StartSpin();
                return;
            }

            // Only a check; the Hb are actually spent in StartSpin after the player confirms.
            if (PanelMain.Instance.HyperbitCheck(GameVars.SpinStandardCost, true, IAPSource.Casino) == false)
                return;

            string msg = string.Format("Spend {0} Hb on Spin?", GameVars.SpinStandardCost);

            PopupWindow.Instance.Show( PopupWindowStyle.Phone, string.Empty, msg, string.Empty, "NO", string.Empty, "YES!", (btnID, btn) =>
            {
                // Only button id 3 starts the spin; any other answer just closes the popup.
                if (btnID == 3)
                    StartSpin();
            }
            ); 
        }
        else
        {
            // Debug switches can block IAP entirely or grant the spin through a confirmation popup
            // without charging.
            if (GameVars.Instance.DebugIAPDisabled)
            {
                PopupWindow.Instance.ShowIAPDisabled();
                return;
            }

            if (GameVars.Instance.DebugIAPFree)
            {
                string msg = string.Format("Buy Premium Spin?\n\nNOTE: IAP is free in this build.");

                PopupWindow.Instance.Show( PopupWindowStyle.Phone, "DEBUG", msg, string.Empty, "NO", string.Empty, "YES!", (btnID, btn) =>
                {
                    if (btnID == 3)
                        OnPurchaseSpin();
                }
                );
            }
            else
            {
                // IAP..
                MyIAP.PurchaseSku(IAPsku.Sku_PremiumSpin, IAPSource.Casino, false);
                // OnPurchaseSpin will be called if purchase successful
            }
        }
    }

    // IAP/Debug has already checked funds..
    public void OnPurchaseSpin()
    {
        // When the app is hidden, the spin is banked in prefs and offered later by CheckOwnedSpins
        // from OnEnable.
        if (gameObject.activeInHierarchy == false)
        {
            int spins = PanelMain.Instance.SettingLoadPrefsEnc<int>( SaveKeys.premiumSpinOwned, 0);
            PanelMain.Instance.SettingSavePrefsEnc<int>( SaveKeys.premiumSpinOwned, ++spins);

            PopupWindow.Instance.Show( PopupWindowStyle.Phone, string.Empty, "You have purchased a premium spin, open Casino app to use it!", string.Empty, string.Empty, "OK!", string.Empty, (btnID, result) =>
            {
                return;
            }
                    );
        }
        else
        {
            StartPremiumSpin();
        }


    }



    void StartSpin()
    {
        // Spins are refused while the phone is closed, before any Hb are spent.
        if (SmartPhone.Instance.isPhoneOpen == false)
        {
            D.Log("Phone Closed, Ignoring Spin");
            return;
        }

        if (_currentPage != PageName.Standard && _currentPage != PageName.Premium)
            return;

        // Standard spins pay here unless the daily spin is free; a failed spend aborts before any
        // state changes.
        if (_currentPage == PageName.Standard)
        {
            if (PanelMain.Instance._SpinDailyEnabled == false)
            {
                if (!PanelMain.Instance.HyperbitSpend(PanelMain.HyperbitSpendType.Casino, GameVars.SpinStandardCost, false, _LabelCost.gameObject))
                    return;
            }
            _IconSpin.transform.localPosition = new Vector3(0f, -249f, 0f);
            _LabelReward.text = string.Empty;

            // The free daily spin is consumed only after the cost branch, so the same flag decides
            // both skipping the charge and using the daily spin.
            if (PanelMain.Instance._SpinDailyEnabled)
                PanelMain.Instance.SpinDaily(false);
        }
        else
        {
            // Premium spins take no payment here, having been bought through IAP or taken from the
            // stored count.
            _IconSpin.transform.localPosition = new Vector3(0f, -233f, 0f);
        }


        SoundManager.PlaySound(SoundName.casino_start);


        _BlockInput.SetActive(true);
        _bSpinning = true;
        // The first icon change is due one interval from now, and the tick counter restarts at
        // zero.
        _timeTilNextIcon = Time.time + _spinFPS;
        _spins = 0;
        _iconCnt = 1;
        HOTween.Kill(_LabelReward.transform);
        _LabelReward.transform.localScale = new Vector3(1f, 1f, 1f);

        if (_shuffleStandard == null)
            SetupShuffleBags();
    }

    void Update()
    {
        if (_bSpinning == false)
            return;

        // During a premium spin the reward label flickers a random value each frame; Unity's
        // integer Range excludes its maximum, so values run 25 to 500.
        if (_currentPage == PageName.Premium)
            _LabelReward.text = UnityEngine.Random.Range(25, 501).ToString();

        if (Time.time > _timeTilNextIcon)
        {
            _timeTilNextIcon = Time.time + _spinFPS;
            // On the 21st tick spinning turns off, so the DoNextIcon call just below is the one
            // that shows and pays the result.
            if (++_spins > _spinsTilDone)
                _bSpinning = false;


            DoNextIcon();
        }
    }

    void DoNextIcon()
    {
        // Reel step: premium cycles the three hyperbit sprites in order, standard draws a random
        // decorative icon.
        if (_currentPage == PageName.Premium)
        {
            SetPremiumIcon("GetHyperbits" + _iconCnt);
            if (++_iconCnt > 3)
                _iconCnt = 1;
        }

        if (_currentPage == PageName.Standard)
        {
            SetStandardIcon(_shuffleStdIcons.Next());
        }

        // The outcome is drawn only once the reel has stopped; the decorative icon just set is
        // then replaced by the won entry's icon.
        if (_bSpinning == false)
        {
            SpinEntry seWon = null;
            if (_currentPage == PageName.Premium)
                seWon = _shufflePremium.Next();
            else
                seWon = _shuffleStandard.Next();

            _BlockInput.SetActive(false);

            if (_currentPage == PageName.Standard)
            {
                SetStandardIcon(seWon.icon);
                DoStandardRewards(seWon);
                UpdateStandardSpinCost();
            }

            if (_currentPage == PageName.Premium)
            {
                SetPremiumIcon(seWon.icon);
                _LabelReward.text = seWon.reward.ToString();

                // Only the 80, 250 and 500 prizes get the big-win sound.
                if (seWon.reward > 50)
                    SoundManager.PlaySound(SoundName.casino_bigwin);
                else
                    SoundManager.PlaySound(SoundName.casino_win);

                PanelMain.Instance.SpawnCoin(CoinSourceType.PremiumSpin, PanelMain.SpawnMode.spawnHyperbit, seWon.reward, _IconSpin.gameObject, 0);
                // Offers the next stored premium spin, if any, once this one has paid out.
                CheckOwnedSpins();
            }

            // animate label..
            if (_LabelReward.text != string.Empty)
            {
                HOTween.To(_LabelReward.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f), false)
                        .Ease(EaseType.Linear).Loops(-1, LoopType.Yoyo));
            }
        }

    }

    void SetStandardIcon(string icon)
    {
        _IconSpin.spriteName = icon;
        // MakePixelPerfect restores the sprite's native size, and each icon family then gets its
        // own scale: hyperbits 2x, exchange coins 0.8x, other icons 3x.
        _IconSpin.MakePixelPerfect();
        if (_IconSpin.spriteName.StartsWith("GetHyperbits"))
            _IconSpin.transform.localScale = new Vector3(2f, 2f, 1f);
        else
            if (_IconSpin.spriteName.StartsWith("ExchangeCoin"))
            _IconSpin.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        else
            _IconSpin.transform.localScale = new Vector3(3f, 3f, 1f);
    }

    void SetPremiumIcon(string icon)
    {
        _IconSpin.spriteName = icon;
        _IconSpin.MakePixelPerfect();
        _IconSpin.transform.localScale = new Vector3(2f, 2f, 1f);
    }

    void DoStandardRewards(SpinEntry se)
    {
        // Current Hb-to-BTC value; coin blasts pay this times the blast multiplier.
        BigInteger btc = PanelMain.Instance.GetHyperbitBTCConversion();
        _LabelReward.text = string.Empty;
        _IconSpin.transform.localPosition = new Vector3(0f, -233f, 0f);

        RewardType rt = se.rewardType;

        // The sound is chosen from the drawn type, so a debug downgrade below still plays the
        // big-win sound.
        switch(rt)
        {
            case RewardType.Coin3:
            case RewardType.Hb1:
                SoundManager.PlaySound(SoundName.casino_bigwin);
                break;
            default:
                SoundManager.PlaySound(SoundName.casino_win);
                break;
        }



        // In debug fast mode the two rarest standard prizes are swapped for lesser ones and a
        // popup says so.
        if (PanelMain.Instance._DebugFastMode)
        {
            // these wouldn't really be wins in Fast Mode..
            if (rt == RewardType.Coin3)
            {
                PopupWindow.Instance.ShowMsg( PopupWindowStyle.Phone, "DEBUG DOWNGRADE", "You actually won Coin Blast III, but downgraded to II while in debug mode." );
                rt = RewardType.Coin2;
            }
            if (rt == RewardType.Hb1)
            {
                PopupWindow.Instance.ShowMsg( PopupWindowStyle.Phone, "DEBUG DOWNGRADE", "You actually won 35 Hb, but downgraded to Tap Buff while in debug mode." );
                rt = RewardType.Tap1;
            }
        }

        switch(rt)
        {
            case RewardType.Coin1:
            case RewardType.Coin2:
            case RewardType.Coin3:
                int blast = 0;
                if (rt == RewardType.Coin1)
                    blast = GameVars.SpinBlastHb1;
                if (rt == RewardType.Coin2)
                    blast = GameVars.SpinBlastHb2;
                if (rt == RewardType.Coin3)
                    blast = GameVars.SpinBlastHb3;

                // spawn the blast seperatly so they can get a bulk bonus..
                PanelMain.Instance.SpawnCoin(CoinSourceType.StandardSpin,PanelMain.SpawnMode.spawnCoinValue, 0, _IconSpin.gameObject, btc * blast);
                // Shows the multiplier for the blast; if GetHyperbitBTCModifier returns 1500 the
                // label reads "1,500x".
                _LabelReward.text = string.Format( "{0:#,###0}x", PanelMain.Instance.GetHyperbitBTCModifier(blast));
                break;

            case RewardType.Hb1:
                PanelMain.Instance.SpawnCoin( CoinSourceType.StandardSpin, PanelMain.SpawnMode.spawnHyperbit, GameVars.SpinHb, _IconSpin.gameObject, 0   );
                _LabelReward.text = string.Format( "{0}", GameVars.SpinHb);
                break;

            default:
                 // Buff results move the icon back to the -249 rest height used when no reward
                 // label is shown.
                 _IconSpin.transform.localPosition = new Vector3(0f, -249f, 0f);

                // buffs..
                string msg = string.Empty;
                string okBtn = "YAY!";
                switch (rt)
                {
                    case RewardType.Passive:
                    msg = string.Format("Investment Income increased by {0}x for {1} Minutes!", GameVars.SpinPassiveX, GameVars.SpinPassiveMins);
                        break;
                    case RewardType.Tap1:
                        msg = string.Format("Per Tap value increased by {0}x for {1} seconds!", GameVars.SpinTapX, GameVars.SpinTapSeconds);
                        okBtn = "START!";
                        break;


                }

                // The buff starts only when the popup closes, whichever button is used, and uses
                // rt, the possibly downgraded type.
                PopupWindow.Instance.Show(PopupWindowStyle.Phone, "YOU WON!!!", msg, se.icon, string.Empty, okBtn, string.Empty, (btnID, result) =>
                {

                    switch (rt)
                    {
                        case RewardType.Passive:
                            // Minutes are converted to seconds, so 5 minutes becomes 300.
                            PanelMain.Instance.BuffStartPassive(GameVars.SpinPassiveMins * 60f, GameVars.SpinPassiveX, false);
                            break;
                        case RewardType.Tap1:
                            // The phone is closed before the tap buff starts.
                            SmartPhone.Instance.ClosePhone();
                            PanelMain.Instance.BuffStartTap(GameVars.SpinTapSeconds, GameVars.SpinTapX);
                            break;

                    }
                }
                );

                break;

        }


      

    }

    IEnumerator DoSpinCR()
    {
        // Ends immediately without yielding anything.
        yield break;
    }

    public void Click_BackToMain(GameObject sender)
    {
        OpenPage(sender, PageName.Main);
    }


    public void Click_InfoOK(GameObject sender)
    {
        OpenPage(sender, _lastPage);
    }


    void OpenPage(GameObject sender, PageName page)
    {
        // The previous page is recorded before switching so Info's OK and the back button can
        // return to it.
        _lastPage = _currentPage;
        _currentPage = page;

        // Stops any page animation still running so it cannot fight the new one.
        HOTween.Kill("_SpinPageAnimation");

        GameObject go = null;

        switch (page)
        {
            case PageName.Main:
                go = _MainPage;
                UpdateMainPage();
                break;
            case PageName.Standard:
            // Both spin types share one page object; the Click handlers set its sprites, labels
            // and cost first.
            case PageName.Premium:
                go = _SpinPage;
                break;
            case PageName.Info:
                go = _InfoPage;
                break;
        }


        _goLastPage.SetActive(false);

        _goLastPage = go;

        go.SetActive(true);


        // The page starts at the clicked button's world position with zero scale, then grows into
        // place at the local origin and full size over 0.5 s.
        go.transform.position = sender.transform.position;
        go.transform.localScale = new Vector3(0f, 0f, 0f);
        // Any page switch clears the input block.
        _BlockInput.SetActive(false);

        // animate.
        HOTween.To(go.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0f, 0f, 0f), false).Prop("localScale", new Vector3(1f, 1f, 1f), false)
                .Ease(EaseType.EaseOutQuint).Id("_SpinPageAnimation").OnComplete( () =>
                {
  
                }));

    }

    


}
