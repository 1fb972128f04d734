/*
 * Runs a three-card random event window: the player picks one of three face-down cards, sees its
 * good or bad effect, then accepts it, doubles a good one or skips a bad one by paying hyperbits
 * or watching a video. Event texts come from the random-events table filtered by era, and card
 * types come from a weighted shuffle bag with rerolls that keep each draw valid for the player's
 * holdings and buffs. Show only marks the event pending and spawns an icon; ShowReal resets the
 * layout, deals cards and animates the window in. Click_Card runs DoRandom to fix and save the
 * outcome, and the accept, buy and video paths end in ProcessResult or PreProcessResult and then
 * CloseWindow. A saved pick lets a reopened window replay the same card with the same numbers.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using URandom;

/// <summary>
/// Singleton MonoBehaviour; Awake overwrites Instance, so only the last awakened copy is reachable
/// through it.
/// </summary>
public class RandomEvent : MonoBehaviour
{
    #region Variables
    public UIPanel Panel;
    public GameObject WindowFG;
    public GameObject BGTint;
    public UILabel LabelButton1;
    public UILabel LabelButton2;
    public UILabel LabelButton3;
    public UIButton Button1;
    public UIButton Button2;
    public UIButton Button3;
    public UILabel LabelTitle;
    public UISprite WindowBG;
    public GameObject ButtonParent;
    public GameObject CardsParent;
    public GameObject CardBigParent;
    public UILabel CardBigLabelDesc;
    public UILabel CardBigLabelResult;
    public UISprite CardBigIcon;
    public UISprite CardBigIconNo;
    public UISprite Card1Icon;
    public UISprite Card2Icon;
    public UISprite Card3Icon;
    public UISprite Card1BG;
    public UISprite Card2BG;
    public UISprite Card3BG;
    /// <summary>
    /// Cross overlays for the three small cards, indexed 0 to 2 to match cards 1 to 3; SetTypeIcon
    /// shows one only on a lose-investment card.
    /// </summary>
    public UISprite[] CardNoIcons;
    public GameObject LabelParent;
    public UILabel LabelHbCost;
    public UILabel LabelChoose;
    public GameObject ButtonStartGroup;
    public UILabel LabelRevealCost;
    /// <summary>
    /// Runtime flag, not serialized, set by ShowReal and crPopupWindowAnimate and cleared by
    /// CloseWindow; Show returns early while it is true.
    /// </summary>
    [NonSerialized]
    public bool isVisible;

    /// <summary>
    /// Entries for the current era only, rebuilt by CreateRandomEntries in Awake and on each era
    /// change.
    /// </summary>
    List<RandomEventEntry> lEvents = new List<RandomEventEntry>();
    /// <summary>
    /// Small-card icons in card order 1, 2, 3, so RevealCardsCR can pair lCurrentCards[i] with
    /// lCardIcons[i].
    /// </summary>
    List<UISprite> lCardIcons = new List<UISprite>();
    System.Action<int, string> aDone;
    /// <summary>
    /// Amount a lose-money card takes, fixed in DoRandom from the balance at pick time, so doubling
    /// in ProcessResult does not change it.
    /// </summary>
    BigInteger _biMoney = 0;
    /// <summary>
    /// Effect duration in minutes; for tap cards it holds seconds divided by 60.
    /// </summary>
    float _fMinutes = 1;
    /// <summary>
    /// Hyperbits granted by a gain-hyperbits card.
    /// </summary>
    long _lHyperbits = 3;
    /// <summary>
    /// Shared number whose meaning depends on the type: the divisor for lose money, the coin-blast
    /// multiplier for gain money, the income multiplier for gain passive and the tap multiplier for
    /// gain tap.
    /// </summary>
    long _lMod = 500;
    /// <summary>
    /// True for gain cards; selects Double or Skip wording and decides whether PreProcessResult
    /// applies the card or only logs a skip.
    /// </summary>
    bool _bPositive = true;

    /// <summary>
    /// Weighted source of card types, filled in Awake and shared by every draw.
    /// </summary>
    URandom.ShuffleBagCollection<RandomEventType> typeShuffleBag;

    /// <summary>
    /// Entry chosen in DoRandom; ProcessResult reads its character response.
    /// </summary>
    RandomEventEntry _currentEntry;
    [NonSerialized]
    public static int _PremiumVideoCount;
    /// <summary>
    /// Set by RevealCardsCR after a paid reveal; DoRandom then uses the clicked card's already
    /// shown type from lCurrentCards instead of drawing a new one. Cleared by ResetObjects.
    /// </summary>
    bool isRevealed;

    /// <summary>
    /// Counts SpawnSimulation runs.
    /// </summary>
    int simCount;

    /// <summary>
    /// Type of the card in play; GetRandomType avoids repeating it, and ProcessResult and LogEvent
    /// branch on it.
    /// </summary>
    RandomEventType reLastType;

    /// <summary>
    /// The three types dealt by PullCards, in card order, used by the reveal path.
    /// </summary>
    List<RandomEventType> lCurrentCards = new List<RandomEventType>();

    /// <summary>
    /// Outcome tags sent with the analytics event by LogEvent.
    /// </summary>
    public enum UserChoice
    {
        Accepted,
        HbDouble,
        HbSkip,
        VideoDouble,
        VideoSkip
    };

    /// <summary>
    /// Last owned investment in database order, set by GetHighestInvestment; the target and icon of
    /// a lose-investment card.
    /// </summary>
    InvestmentEntry _ieHighest;
    /// <summary>
    /// Number of investment types with qty above zero, used to gate lose-investment and gain-tap
    /// cards.
    /// </summary>
    int _InvestTypesOwned;

    /// <summary>
    /// Guards ProcessResult so a card's effect is applied at most once per showing; reset in
    /// ShowReal.
    /// </summary>
    bool processedResult;

    /// <summary>
    /// Set on the first card click so later clicks are ignored until ShowReal resets it.
    /// </summary>
    bool _cardClicked;

    /// <summary>
    /// True from the start of a video request until the mediation callback or CloseWindow clears
    /// it; blocks new requests and the buy and continue buttons.
    /// </summary>
    bool _isRequestingVideo;
    /// <summary>
    /// Records that this showing used a video, so logged choices say Video rather than Hb.
    /// </summary>
    bool _didWatchVideo;
    /// <summary>
    /// Real-time deadline, three seconds after a video request starts; the buy and continue buttons
    /// do nothing before it. The video callback zeroes it.
    /// </summary>
    float _timeStartedRequest;
    #endregion

    public static RandomEvent Instance = null;
    /// <summary>
    /// Type read back from the saved pick when the window opens; any value other than none makes
    /// DoRandom replay that type with saved values and makes the window pick card 2 by itself.
    /// </summary>
    RandomEventType rePersist;

    private void Awake()
    {
        // Published first so other scripts can reach the window while its panel is still hidden.
        Instance = this;

        lCardIcons.Add(Card1Icon);
        lCardIcons.Add(Card2Icon);
        lCardIcons.Add(Card3Icon);

        // Needs the events table and the current era ready at Awake, since entries are filtered by
        // era here.
        CreateRandomEntries();

        // Weights add up to 100, so each reads as a share of draws: lose money and lose passive
        // are the most common, lose investment the rarest.
        typeShuffleBag = new ShuffleBagCollection<RandomEventType>();
        typeShuffleBag.Add(RandomEventType.GainMoney, 17);
        typeShuffleBag.Add(RandomEventType.GainPassive, 15);
        typeShuffleBag.Add(RandomEventType.GainTap, 15);
        typeShuffleBag.Add(RandomEventType.GainHyperbits, 5);
        typeShuffleBag.Add(RandomEventType.LoseMoney, 22);
        typeShuffleBag.Add(RandomEventType.LosePassive, 22);
        typeShuffleBag.Add(RandomEventType.LoseInvestment, 4);

        // The window starts hidden; crPopupWindowAnimate activates it when ShowReal opens it.
        Panel.gameObject.SetActive(false);
    }

    public void OnEraChange()
    {
        // Entries are era-specific, so the list must be rebuilt whenever the era changes.
        CreateRandomEntries();
    }

    /// <summary>
    /// Rebuilds lEvents from the table rows in order. A character response carries forward: each
    /// row that sets one, whether a blank-text row from any era or an event row of the current era,
    /// gives it to that event and every later event until another appears. For example, events A
    /// with response X, B with none and C with Y end up with X, X and Y.
    /// </summary>
    void CreateRandomEntries()
    {
        // Clear entries
        lEvents.Clear();
        // Starts empty, so events before the first response row get an empty response.
        string charresponse = string.Empty;

        // Load all events
        foreach(var dbEvent in GoogleFu.DB_RandomEvents.Instance.Rows)
        {
            // If blank, it's not an Event, it's a character response
            if (string.IsNullOrEmpty(dbEvent._eventtext))
            {
                if (!string.IsNullOrEmpty(dbEvent._charresponse))
                    charresponse = dbEvent._charresponse;
                continue;
            }

            // Ignore cards from other eras
            if(dbEvent._era != (int)EraManager.currentEra)
            {
                continue;
            }

            RandomEventEntry re = new RandomEventEntry();

            // The sheet's type text must match a RandomEventType name exactly; Enum.Parse throws
            // on any other text.
            re.type = (RandomEventType)Enum.Parse(typeof(RandomEventType), dbEvent._type);
            re.desc = dbEvent._eventtext;
            if(!string.IsNullOrEmpty(dbEvent._charresponse))
            {
                charresponse = dbEvent._charresponse;
            }
            re.CharResponse = charresponse;

            lEvents.Add(re);
        }
    }

    /// <summary>
    /// Draws 48 types from the shared bag and logs how many of each came out, to check the weights;
    /// these draws advance the same bag the game uses.
    /// </summary>
    void SpawnSimulation()
    {
        float timeTotal = 0;
        simCount++;

        Dictionary<RandomEventType, int> dic = new Dictionary<RandomEventType, int>();

        for (int i = 0; i < 48; i++)
        {
            // Accumulates a random gap of 2 to 18 seconds per draw.
            timeTotal += UnityEngine.Random.Range(2f, 18f);

            RandomEventType pickedCard = typeShuffleBag.Next();

            if (dic.ContainsKey(pickedCard))
            {
                dic[pickedCard] = dic[pickedCard] + 1;
            }
            else
            {
                dic[pickedCard] = 1;
            }
        }

        foreach (var kp in dic)
        {
            Debug.Log(string.Format("{0} = {1}", kp.Key, kp.Value));
        }

        Debug.Log("************");
    }
    void Start()
    {
        // Puts every child object into its pre-pick layout before the first showing.
        ResetObjects();
    }

    /// <summary>
    /// Restores the pre-pick layout: three face-down, clickable, animated cards, hidden icons and
    /// crosses, the big card hidden and the background at its small size. ShowReal calls it on
    /// every showing because Click_Card and RevealCardsCR move, scale and disable these objects.
    /// </summary>
    void ResetObjects()
    {

        LabelHbCost.text = string.Format("{0}x ", GameVars.HbCardSkipDouble);
        LabelRevealCost.text = string.Format("x{0}", GameVars.HbCardReveal);
        LabelChoose.gameObject.SetActive(true);
        Card1BG.spriteName = "OrangeCard-01";
        Card2BG.spriteName = "OrangeCard-01";
        Card3BG.spriteName = "OrangeCard-01";
        Card1BG.GetComponent<UIButton>().isEnabled = true;
        Card2BG.GetComponent<UIButton>().isEnabled = true;
        Card3BG.GetComponent<UIButton>().isEnabled = true;
        Card1BG.GetComponent<CustomFrameAnimation>().enabled = true;
        Card2BG.GetComponent<CustomFrameAnimation>().enabled = true;
        Card3BG.GetComponent<CustomFrameAnimation>().enabled = true;
        Card1Icon.gameObject.SetActive(false);
        Card2Icon.gameObject.SetActive(false);
        Card3Icon.gameObject.SetActive(false);
        CardBigParent.gameObject.SetActive(false);
        CardsParent.gameObject.SetActive(true);
        ButtonParent.gameObject.SetActive(false);
        LabelParent.gameObject.SetActive(true);
        CardsParent.transform.localPosition = new Vector3(0, -54, 0);
        CardBigParent.transform.localPosition = new Vector3(0, 104, 0);
        CardBigParent.transform.localScale = new Vector3(1, 1, 1);
        GameObject go1 = Card1Icon.transform.parent.gameObject;
        GameObject go2 = Card2Icon.transform.parent.gameObject;
        GameObject go3 = Card3Icon.transform.parent.gameObject;
        go1.transform.localScale = new Vector3(1, 1, 1);
        go2.transform.localScale = new Vector3(1, 1, 1);
        go3.transform.localScale = new Vector3(1, 1, 1);
        go1.SetActive(true);
        go2.SetActive(true);
        go3.SetActive(true);
        // The background sprite name changes per era through the suffix.
        WindowBG.spriteName = "Container-PopupDk" + EraManager.spriteSuffix;
        WindowBG.SetDimensions(200, 122);
        WindowBG.transform.localPosition = new Vector3(0, -11, 0);
        ButtonStartGroup.transform.localPosition = new Vector3(0, -8, 0);
        for (int i = 0; i < CardNoIcons.Length; i++)
        {
            CardNoIcons[i].gameObject.SetActive(false);
        }
        CardBigIconNo.gameObject.SetActive(false);

        // Returns DoRandom to drawing fresh types for the next showing.
        isRevealed = false;
    }

    /// <summary>
    /// Returns every current-era entry of the given type in table order, or an empty list if the
    /// era has none.
    /// </summary>
    List<RandomEventEntry> MakeListOfType(RandomEventType type)
    {
        List<RandomEventEntry> list = new List<RandomEventEntry>();
        foreach(RandomEventEntry re in lEvents)
        {
            if(re.type == type)
            {
                list.Add(re);
            }
        }
        return list;
    }

    /// <summary>
    /// Draws from the shuffle bag until a type passes every rule below; with bMainCard, the very
    /// first main card ever shown is forced to gain money, and a saved flag stops that from
    /// happening again. In this do/while(true), each continue draws again and only the break ends
    /// the loop. Gain money passes every check, so the loop ends once the bag yields it.
    /// </summary>
    RandomEventType GetRandomType(bool bMainCard = false)
    {
        RandomEventType rType;
        // Read once before the loop, so the passive-buff rule uses the buff active when the draw
        // starts.
        BuffPassiveType bp = PanelMain.Instance._currentPassiveBuff;

        if (bMainCard)
        {
            // Defaults to true, so a player with no saved value gets the forced first card.
            bool firstCard = MySettings.Load(SaveKeys.firstRandomEventCard, true);
            if (firstCard)
            {
                MySettings.Save(SaveKeys.firstRandomEventCard, false);
                return RandomEventType.GainMoney;
            }
        }

        do
        {
            // Get random type
            rType = typeShuffleBag.Next();

            // If it's the same as last time, redo it
            if (rType == reLastType && rType != RandomEventType.GainMoney)
            {
                continue;
            }

            // If it's lose investment, make sure at least 3 investment types are owned and at least 2 of the highest
            if (rType == RandomEventType.LoseInvestment)
            {
                if (_InvestTypesOwned < 3)
                {
                    continue;
                }

                // _ieHighest is read only after the count check, and three or more owned types
                // means GetHighestInvestment has set it.
                if (_ieHighest.qty < 2)
                {
                    continue;
                }
            }

            // If it's gain tap bonus, skip it while few investment types are owned and nothing was reinvested
            if (rType == RandomEventType.GainTap && _InvestTypesOwned < 3 && PanelMain.Instance._StatReinvests == 0)
            {
                continue;
            }

            // If a passive buff is currently active, reroll passive cards
            if (!PanelMain.Instance._DebugFastMode)
            {
                if (bp != BuffPassiveType.none)
                {
                    if (rType == RandomEventType.GainPassive || rType == RandomEventType.LosePassive)
                    {
                        D.Log("RandomEvent - Passive Active, Skipping: " + rType);
                        continue;
                    }
                }
            }

            // Accepted for all other checks
            break;

        } while (true);

        return rType;
    }

    /// <summary>
    /// True for the four gain types; none and the three lose types count as negative.
    /// </summary>
    bool isTypePositive(RandomEventType type)
    {
        switch (type)
        {
            case RandomEventType.GainHyperbits:
            case RandomEventType.GainMoney:
            case RandomEventType.GainPassive:
            case RandomEventType.GainTap:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Decides the clicked card's outcome, with cardClicked from 1 to 3. After a paid reveal it
    /// takes the type already shown on that card; otherwise it draws a main type, or takes the
    /// saved one when replaying, plus two side types for the other cards. It then picks a matching
    /// text entry, sets _bPositive and the effect values, saves them, and fills the big card and
    /// button labels.
    /// </summary>
    void DoRandom(int cardClicked)
    {
        string strBonus = string.Empty;

        RandomEventType reMain;

        RandomEventType re2 = RandomEventType.none;
        RandomEventType re3 = RandomEventType.none;

        if (isRevealed)
        {
            // Card numbers 1 to 3 map to list slots 0 to 2.
            reMain = lCurrentCards[cardClicked - 1];
        }
        else
        {
            // Get the main card to show
            reMain = GetRandomType(true);
            // A replayed pick overrides the fresh draw; GetRandomType has still run, so the bag
            // has advanced and the first-card flag may have been saved.
            if (rePersist != RandomEventType.none)
            {
                reMain = rePersist;
            }

            // The other two cards shouldn't be bad. One must be good.

            do
            {
                re2 = GetRandomType();
                re3 = GetRandomType();

            } while (!isTypePositive(re2) && !isTypePositive(re3));
        }

        // Remembered both to avoid an immediate repeat in GetRandomType and to drive ProcessResult
        // and LogEvent.
        reLastType = reMain;


        // Get the matching type list
        List<RandomEventEntry> lMatches = MakeListOfType(reMain);

        // Get a random card from that match
        RandomEventEntry re = lMatches[UnityEngine.Random.Range(0, lMatches.Count)];
        _currentEntry = re;

        // Do something depending on the type
        switch (reMain)
        {
            case RandomEventType.LoseMoney:
                _bPositive = false;
                // Integer Range excludes the max, giving 0 to 4, so this branch has a 1 in 5
                // chance: lose a third instead of a quarter.
                if (UnityEngine.Random.Range(0, 5) == 1)
                {
                    _lMod = 3;
                }
                else
                {
                    _lMod = 4;
                }
                // A replay reloads the saved divisor, so the loss matches what was shown before.
                if (rePersist != RandomEventType.none)
                {
                    _lMod = MySettings.Load(SaveKeys.randomEventMod, _lMod);
                }
                // Integer division of the current balance: with 1000 coins and a divisor of 3 the
                // loss is 333.
                _biMoney = (PanelMain.Instance._currentBTC / (BigInteger)_lMod);
                if(_lMod == 3)
                {
                    strBonus = string.Format("Lose 1/3 of your Bitcoins");
                }
                else
                {
                    strBonus = string.Format("Lose 1/4 of your Bitcoins");
                }
                break;
            case RandomEventType.LosePassive:
                _bPositive = false;
                // The +1 widens the upper bound; with integer bounds Range excludes the max, so
                // this makes the high value reachable.
                _fMinutes = UnityEngine.Random.Range(GameVars.CardPassiveLowMins, GameVars.CardPassiveHighMins + 1);
                if (rePersist != RandomEventType.none)
                {
                    _fMinutes = MySettings.Load(SaveKeys.randomEventMinutes, _fMinutes);
                }
                // Singular wording for one minute or less.
                if (_fMinutes > 1)
                {
                    strBonus = string.Format("Lose Investment Income for {0} Minutes", _fMinutes);
                }
                else
                {
                    strBonus = string.Format("Lose Investment Income for 1 Minute");
                }
                break;
            case RandomEventType.LoseInvestment:
                _bPositive = false;
                // Names the investment GetHighestInvestment found when the cards were dealt.
                strBonus = string.Format("Lose 1\n{0}", _ieHighest.name);
                break;
            case RandomEventType.GainHyperbits:
                _bPositive = true;
                // Same 1 in 5 chance for the high hyperbit amount.
                if (UnityEngine.Random.Range(0, 5) == 1)
                {
                    _lHyperbits = GameVars.CardHbHigh;
                }
                else
                {
                    _lHyperbits = GameVars.CardHbLow;
                }
                if (rePersist != RandomEventType.none)
                {
                    _lHyperbits = MySettings.Load(SaveKeys.randomEventHb, _lHyperbits);
                }
                strBonus = string.Format("Gain {0} Hyperbits", _lHyperbits);
                break;
            case RandomEventType.GainMoney:
                _bPositive = true;
                // Range(0, 4) gives 0 to 3, so the high blast multiplier has a 1 in 4 chance.
                if (UnityEngine.Random.Range(0, 4) == 1)
                {
                    _lMod = GameVars.CardBlastXHigh;
                }
                else
                {
                    _lMod = GameVars.CardBlastXLow;
                }
                if (rePersist != RandomEventType.none)
                {
                    _lMod = MySettings.Load(SaveKeys.randomEventMod, _lMod);
                }
                strBonus = string.Format("Gain {0}x Investment Income Instantly", _lMod);
                break;
            case RandomEventType.GainPassive:
                _bPositive = true;
                // Fixed multiplier; only the duration is random.
                _lMod = GameVars.CardPassiveX;
                _fMinutes = UnityEngine.Random.Range(GameVars.CardPassiveLowMins, GameVars.CardPassiveHighMins + 1);
                if (rePersist != RandomEventType.none)
                {
                    _fMinutes = MySettings.Load(SaveKeys.randomEventMinutes, _fMinutes);
                    _lMod = MySettings.Load(SaveKeys.randomEventMod, _lMod);
                }
                if (_fMinutes > 1)
                {
                    strBonus = string.Format("Investment Income is {0}x for {1} Minutes", _lMod, _fMinutes);
                }
                else
                {
                    strBonus = string.Format("Investment Income is {0}x for 1 Minute", _lMod);
                }
                break;
            case RandomEventType.GainTap:
                _bPositive = true;
                float fSecs = GameVars.CardTapSeconds;
                _lMod = GameVars.CardTapX;
                // Stored in minutes like the other timed cards and multiplied back for the label,
                // so 30 seconds is stored as 0.5 and shown as 30.
                _fMinutes = fSecs / 60f;
                if (rePersist != RandomEventType.none)
                {
                    _fMinutes = MySettings.Load(SaveKeys.randomEventMinutes, _fMinutes);
                    _lMod = MySettings.Load(SaveKeys.randomEventMod, _lMod);
                }
                strBonus = string.Format("Per Tap value increased by {0}x for {1} seconds", _lMod, _fMinutes * 60);
                break;
        }

        // Save to pass on to processing when the accept button is pushed
        MySettings.Save(SaveKeys.randomEventPicked, (int)reMain);
        MySettings.Save(SaveKeys.randomEventMinutes, _fMinutes);
        MySettings.Save(SaveKeys.randomEventHb, _lHyperbits);
        MySettings.Save(SaveKeys.randomEventMod, _lMod);

        // Button 1 is the free video option and button 2 the paid one; the wording follows the
        // card's sign.
        if (_bPositive)
        {
            LabelButton1.text = "Double this\nfor free";
            LabelButton2.text = "Double this\n";
        }
        else
        {
            LabelButton1.text = "Skip this\nfor free";
            LabelButton2.text = "Skip this\n";
            // In fast debug mode the free button shows how many of 5 video views are left instead.
            if (PanelMain.Instance._DebugFastMode)
            {
                LabelButton1.text = string.Format("Video Views\nLeft: {0}", 5 - _PremiumVideoCount);
            }
        }

        // The big card shows the main type chosen above.
        SetTypeIcon(reMain, CardBigIcon, CardBigIconNo);

        CardBigLabelDesc.text = re.desc;
        CardBigLabelResult.text = strBonus + "!";

        // On the first pick the other two cards show the side types, re2 on the lower-numbered
        // card and re3 on the higher one; after a reveal the small cards already show their types.
        if (!isRevealed)
        {
            switch (cardClicked)
            {
                case 1:
                    SetTypeIcon(re2, Card2Icon, CardNoIcons[1]);
                    SetTypeIcon(re3, Card3Icon, CardNoIcons[2]);
                    break;
                case 2:
                    SetTypeIcon(re2, Card1Icon, CardNoIcons[0]);
                    SetTypeIcon(re3, Card3Icon, CardNoIcons[2]);
                    break;
                case 3:
                    SetTypeIcon(re2, Card1Icon, CardNoIcons[0]);
                    SetTypeIcon(re3, Card2Icon, CardNoIcons[1]);
                    break;
            }
        }
    }

    /// <summary>
    /// Sends one analytics event with the card type, the player's choice and the running video
    /// count.
    /// </summary>
    void LogEvent(UserChoice userChoice)
    {
        MyFlurry.LogEvent(FlurryEvent.CardEvent
            , FlurryParams.Type, reLastType.ToString()
            , FlurryParams.Choice, userChoice.ToString()
            , FlurryParams.VideoViews, _PremiumVideoCount.ToString()
            );
    }

    /// <summary>
    /// Applies the card in play once and returns whether the caller should close the window now;
    /// bDoubleResult doubles the values first. Doubled gain cards show a confirmation popup whose
    /// callback closes the window and starts the effect, so they return false; a plain tap card
    /// does the same with a start prompt.
    /// </summary>
    bool ProcessResult(bool bDoubleResult)
    {
        bool bCloseWindow = true;
        // A repeat call returns true without reapplying, so a second path reaching here only
        // closes the window.
        if (processedResult)
        {
            return bCloseWindow;
        }

        processedResult = true;

        UserChoice userChoice = UserChoice.Accepted;
        // A double counts as video if a video was watched at any point in this showing.
        if (bDoubleResult)
        {
            if (_didWatchVideo)
            {
                userChoice = UserChoice.VideoDouble;
            }
            else
            {
                userChoice = UserChoice.HbDouble;
            }
        }

        LogEvent(userChoice);

        if (bDoubleResult)
        {
            // Example: gain money 10x becomes 20x, and gain passive 2x for 5 minutes becomes 4x
            // for 5 minutes, because minutes are doubled for types other than tap and passive.
            // Every double also doubles the hyperbit amount.
            _lMod *= 2;
            if(reLastType != RandomEventType.GainTap && reLastType != RandomEventType.GainPassive)
                _fMinutes *= 2;
            _lHyperbits *= 2;
        }
        SoundName sn = SoundName.fanfare1_alt;

        switch (reLastType)
        {
            case RandomEventType.LoseMoney:
                SoundManager.PlaySound(SoundName.specialevent_negativeEffect, 1f, 1);
                SpeechBubble.Instance.CharEventResponse(false, _currentEntry.CharResponse);

                // Uses the amount fixed in DoRandom, which doubling does not touch.
                PanelMain.Instance.SpawnCoin(CoinSourceType.CardEvent, PanelMain.SpawnMode.loseCoins, 0, null, _biMoney);

                break;

            case RandomEventType.LosePassive:
                SoundManager.PlaySound(SoundName.specialevent_negativeEffect, 1f, 1);
                SpeechBubble.Instance.CharEventResponse(false, _currentEntry.CharResponse);
                // Minutes become seconds, so 3 minutes starts a 180-second buff; the second
                // argument is 0 here where gain cards pass the multiplier.
                PanelMain.Instance.BuffStartPassive(_fMinutes * 60f, 0, false);
                break;

            case RandomEventType.LoseInvestment:
                SoundManager.PlaySound(SoundName.specialevent_negativeEffect, 1f, 1);
                SpeechBubble.Show(_currentEntry.CharResponse);
                PanelMain.Instance.Inv_Lose(_ieHighest);
                break;

            case RandomEventType.GainHyperbits:

                SpeechBubble.Show(_currentEntry.CharResponse);

                // The reward is spawned only when the popup is dismissed, after CloseWindow has
                // run.
                if (bDoubleResult)
                {
                    string str = string.Format("Doubled Hyperbit reward\nto {0}!", _lHyperbits);
                    SoundManager.PlaySound(sn, 1, 1);
                    bCloseWindow = false;

                    PopupWindow.Instance.Show(PopupWindowStyle.Phone, "DOUBLED!!!", str
                        , "Icon-LevelUp"
                        , string.Empty, "YAY!", string.Empty, (btnID, result) =>
                        {
                            CloseWindow();
                            PanelMain.Instance.SpawnCoin(CoinSourceType.CardEvent, PanelMain.SpawnMode.spawnHyperbit, _lHyperbits);
                        });
                }
                else
                {
                    PanelMain.Instance.SpawnCoin(CoinSourceType.CardEvent, PanelMain.SpawnMode.spawnHyperbit, _lHyperbits);

                }


                break;

            case RandomEventType.GainMoney:
                SpeechBubble.Instance.CharEventResponse(true, _currentEntry.CharResponse);

                if (bDoubleResult)
                {
                    {
                        string str = string.Format("Doubled Coin Blast\nto {0}x!", _lMod);
                        SoundManager.PlaySound(sn, 1, 1);
                        bCloseWindow = false;

                        PopupWindow.Instance.Show(PopupWindowStyle.Phone, "DOUBLED!!!", str
                            , "Icon-LevelUp"
                            , string.Empty, "YAY!", string.Empty, (btnID, result) =>
                            {
                                CloseWindow();
                                PanelMain.Instance.SpawnCoin(CoinSourceType.CardEvent, PanelMain.SpawnMode.spawnCoins, _lMod);
                            });
                    }

                }
                else
                {
                    PanelMain.Instance.SpawnCoin(CoinSourceType.CardEvent, PanelMain.SpawnMode.spawnCoins, _lMod);

                }
                break;

            case RandomEventType.GainPassive:
                SpeechBubble.Instance.CharEventResponse(true, _currentEntry.CharResponse);
                if (bDoubleResult)
                {
                    {
                        string str = string.Format("Doubled Investment bonus\nto {0}x!", _lMod);
                        SoundManager.PlaySound(sn, 1, 1);
                        bCloseWindow = false;

                        PopupWindow.Instance.Show(PopupWindowStyle.Phone, "DOUBLED!!!", str
                            , "Icon-LevelUp"
                            , string.Empty, "YAY!", string.Empty, (btnID, result) =>
                            {
                                CloseWindow();
                                PanelMain.Instance.BuffStartPassive(_fMinutes * 60f, (int)_lMod);
                            });
                    }

                }
                else
                {
                    PanelMain.Instance.BuffStartPassive(_fMinutes * 60f, (int)_lMod);

                }
                break;

            case RandomEventType.GainTap:
                if (bDoubleResult)
                {
                    {
                        string str = string.Format("Doubled Tap bonus\nto {0}x!", _lMod);
                        SoundManager.PlaySound(sn, 1, 1);
                        bCloseWindow = false;

                        PopupWindow.Instance.Show(PopupWindowStyle.Phone, "DOUBLED!!!", str
                            , "Icon-LevelUp"
                            , string.Empty, "START!", string.Empty, (btnID, result) =>
                            {
                                CloseWindow();
                                PanelMain.Instance.BuffStartTap(_fMinutes * 60f, _lMod);
                            });
                    }

                }
                else
                {
                    bCloseWindow = false;
                    PopupWindow.Instance.Show(PopupWindowStyle.Phone, "FINGERS READY?", "Tap START when ready!"
                        , string.Empty, "SKIP"
                        , string.Empty, "START!", (btnID2, result2) =>
                        {
                            CloseWindow();

                            // Button id 3 is the slot holding START; SKIP closes the window
                            // without starting the buff.
                            if (btnID2 == 3)
                            {
                                PanelMain.Instance.BuffStartTap(_fMinutes * 60f, _lMod);
                            }

                        });

                }

                break;

        }

        return bCloseWindow;
    }

    /// <summary>
    /// Sets the icon sprite for a type, shows the cross only for lose investment, then snaps the
    /// icon to pixel size and scales it: 0.6 for the coin sprite, 2 for every other one. A
    /// lose-investment icon keeps its old sprite when no investment is owned.
    /// </summary>
    void SetTypeIcon(RandomEventType type, UISprite icon, UISprite iconNo)
    {
        switch (type)
        {

            case RandomEventType.GainHyperbits:
                icon.spriteName = "GetHyperbits1";
                break;
            case RandomEventType.GainMoney:
                icon.spriteName = "ExchangeCoin4";
                break;
            case RandomEventType.GainPassive:
                icon.spriteName = "IconEvent-InvestUp";
                break;
            case RandomEventType.GainTap:
                icon.spriteName = "IconEvent-TapSpeedUp";
                break;
            case RandomEventType.LoseInvestment:
                if (_ieHighest != null)
                {
                    icon.spriteName = _ieHighest.icon;
                }
                break;
            case RandomEventType.LoseMoney:
                icon.spriteName = "IconEvent-LoseMoney";
                break;
            case RandomEventType.LosePassive:
                icon.spriteName = "IconEvent-InvestDown";
                break;
        }

        if (type == RandomEventType.LoseInvestment)
        {
            iconNo.gameObject.SetActive(true);
        }
        else
        {
            iconNo.gameObject.SetActive(false);
        }

        icon.MakePixelPerfect();
        if (type == RandomEventType.GainMoney)
        {
            icon.transform.localScale = new Vector3(0.6f, 0.6f, 0);

        }
        else
        {
            icon.transform.localScale = new Vector3(2f, 2f, 0);
        }
    }

    /// <summary>
    /// Stops the idle animation and input on all three cards while they flip or reveal.
    /// </summary>
    public void DisableCardsFront()
    {
        Card1BG.GetComponent<CustomFrameAnimation>().enabled = false;
        Card2BG.GetComponent<CustomFrameAnimation>().enabled = false;
        Card3BG.GetComponent<CustomFrameAnimation>().enabled = false;
        Card1BG.GetComponent<UIButton>().isEnabled = false;
        Card2BG.GetComponent<UIButton>().isEnabled = false;
        Card3BG.GetComponent<UIButton>().isEnabled = false;
    }

    /// <summary>
    /// Turns card 1, 2 or 3 face up; any other value changes nothing.
    /// </summary>
    public void FlipCards(int card)
    {
        switch (card)
        {
            case 1:
                Card1BG.spriteName = "FrontCard";
                Card1Icon.gameObject.SetActive(true);
                break;
            case 2:
                Card2BG.spriteName = "FrontCard";
                Card2Icon.gameObject.SetActive(true);
                break;
            case 3:
                Card3BG.spriteName = "FrontCard";
                Card3Icon.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Handles a pick: ignores later clicks, maps the clicked object to card 1 to 3, fixes the
    /// outcome with DoRandom and flips the cards unless they are already revealed. The clicked card
    /// is hidden and replaced by the big card, which starts at its position at scale 0.4, lifts
    /// quickly, then after a one-second delay moves to its final place at full size while the
    /// window grows and the action buttons scale in.
    /// </summary>
    public void Click_Card(GameObject goClicked)
    {
        if (_cardClicked)
        {
            D.Log("Ignoring Extra Card Click");
            return;
        }

        _cardClicked = true;

        // Expects one of the three card backgrounds; matching is by object identity.
        int cardClicked = 0;
        if (goClicked == Card1BG.gameObject)
        {
            cardClicked = 1;
        }
        if (goClicked == Card2BG.gameObject)
        {
            cardClicked = 2;
        }
        if (goClicked == Card3BG.gameObject)
        {
            cardClicked = 3;
        }

        DoRandom(cardClicked);

        if (!isRevealed)
        {
            DisableCardsFront();
            FlipCards(1);
            FlipCards(2);
            FlipCards(3);
        }

        GameObject cgo = Card1Icon.transform.parent.gameObject;
        GameObject cgo2 = Card2Icon.transform.parent.gameObject;
        GameObject cgo3 = Card3Icon.transform.parent.gameObject;

        // Two levels above the background is the card's root, hidden so the big card takes its
        // place.
        GameObject cgoCenter = goClicked.transform.parent.transform.parent.gameObject;
        cgoCenter.gameObject.SetActive(false);

        CardBigLabelDesc.gameObject.SetActive(false);
        CardBigLabelResult.gameObject.SetActive(false);

        // The gain-money coin icon is drawn much smaller than the others, consistent with the
        // scales set in SetTypeIcon.
        if (reLastType == RandomEventType.GainMoney)
        {
            CardBigIcon.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        }
        else
        {
            CardBigIcon.transform.localScale = new Vector3(5f, 5f, 1f);
        }

        CardBigIcon.transform.localPosition = new Vector3(0, 0, 0);
        float cardDelay = 1f;
        if (goClicked != Card1BG.gameObject)
        {
            HOTween.To(cgo.transform, 1.5f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0), false).Ease(EaseType.EaseInOutQuint));
        }
        if (goClicked != Card2BG.gameObject)
        {
            HOTween.To(cgo2.transform, 1.5f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0), false).Ease(EaseType.EaseInOutQuint));
        }
        if (goClicked != Card3BG.gameObject)
        {
            HOTween.To(cgo3.transform, 1.5f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0), false).Ease(EaseType.EaseInOutQuint));
        }

        // On a replay the small cards vanish at once instead of shrinking.
        if (rePersist != RandomEventType.none)
        {
            cgo.SetActive(false);
            cgo2.SetActive(false);
            cgo3.SetActive(false);
        }

        SoundManager.PlaySound(SoundName.specialevent_pickcard);

        HOTween.To(ButtonStartGroup.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-200, -8, 0)).Ease(EaseType.Linear).OnComplete(() =>
        {
            ButtonStartGroup.SetActive(false);
        }));
        HOTween.To(WindowFG.transform, 0.5f, new TweenParms().Delay(cardDelay).Prop("localPosition", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutQuint));
        HOTween.To(WindowBG.transform, 0.5f, new TweenParms().Delay(cardDelay).Prop("localPosition", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutQuint));
        HOTween.To(WindowBG, 0.5f, new TweenParms().Delay(cardDelay).Prop("height", 203, false).Prop("width", 130, false).Ease(EaseType.EaseOutQuint).OnStart(() =>
        {
            LabelParent.gameObject.SetActive(false);

            // Only non-coin icons are at 5, so this reduces them to 3 as the text appears, while
            // the coin stays at 1.5.
            if (CardBigIcon.transform.localScale.x == 5f)
            {
                CardBigIcon.transform.localScale = new Vector3(3f, 3f, 1);
            }

            CardBigLabelDesc.gameObject.SetActive(true);
            CardBigLabelResult.gameObject.SetActive(true);
            HOTween.To(CardBigIcon.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0, 160, 0), false).Ease(EaseType.EaseOutQuint).OnComplete(() =>
            {
            }));

        }).OnComplete(() =>
        {
        }));

        ButtonParent.transform.localScale = new Vector3(0, 0, 0);
        ButtonParent.gameObject.SetActive(true);
        HOTween.To(ButtonParent.transform, 0.5f, new TweenParms().Delay(cardDelay).Prop("localScale", new Vector3(1, 1, 1), false).Ease(EaseType.EaseOutQuint).OnComplete(() =>
        {
        }));

        //For animating purposes
        CardBigParent.transform.position = goClicked.transform.position;
        CardBigParent.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        CardBigParent.gameObject.SetActive(true);

        LabelChoose.gameObject.SetActive(false);

        // Relative tween: adds 50 to the position copied from the clicked card, a quick lift
        // before the delayed move.
        HOTween.To(CardBigParent.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(0, 50, 0), true).Ease(EaseType.EaseOutQuint).OnComplete(() =>
        {
        }));


        // Absolute targets, so the big card ends where ResetObjects places it.
        HOTween.To(CardBigParent.transform, 0.5f, new TweenParms().Delay(cardDelay).Prop("localPosition", new Vector3(0, 104, 0), false).Prop("localScale", new Vector3(1, 1, 1), false).Ease(EaseType.EaseOutQuint).OnComplete(() =>
        {
        }));
    }

    /// <summary>
    /// Asks for consent before the first card video; after one YES the saved flag turns off and
    /// later taps go straight to TryShowVideo, while NO leaves the prompt on.
    /// </summary>
    public void Click_WatchVideo()
    {
        bool bCardVideoPrompt = MySettings.Load(SaveKeys.cardVideoPrompt, true);
        if (!bCardVideoPrompt)
        {
            TryShowVideo();
        }
        else
        {
            string str;

            if (_bPositive)
            {
                str = "Would you like to watch a short video to Double this card?";
            }
            else
            {
                str = "Would you like to watch a short video to Skip this card?";
            }

            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "WATCH A VIDEO", str
                , string.Empty, "NO", string.Empty, "YES!", (btnID, btn) =>
                {
                    if (btnID == 3)
                    {
                        MySettings.Save(SaveKeys.cardVideoPrompt, false);
                        TryShowVideo();
                    }
                });
        }
    }

    /// <summary>
    /// A negative max disables event videos, zero means no cap and a positive max caps the saved
    /// view count; when blocked the player sees a popup. Otherwise it asks the mediation layer
    /// about the card-event placement.
    /// </summary>
    bool IsVideoAvailable()
    {
        if (GameVars.EventVideoViewsMax < 0 || (GameVars.EventVideoViewsMax > 0 && _PremiumVideoCount >= GameVars.EventVideoViewsMax))
        {
            D.Log("EventVideoViewsMax {0} >= {1}", GameVars.EventVideoViewsMax, _PremiumVideoCount);
            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "NO FREE OFFERS", "Sorry, no free offers at this time. Check back later!"
                , string.Empty, string.Empty, "OK!", string.Empty, (btnID, result) => { });
            return false;
        }

        return VideoMediation.VideoOffersAvailable(MyAdLocation.cardEvent);
    }

    /// <summary>
    /// Starts a rewarded video unless one is already loading or the view cap is reached. It shows a
    /// loading label and starts the timeout coroutine; on success it counts and saves the view and
    /// applies the double or skip through PreProcessResult, while a failure only shows a message
    /// and leaves the card in play.
    /// </summary>
    void TryShowVideo()
    {
        if (_isRequestingVideo)
        {
            return;
        }

        if (GameVars.EventVideoViewsMax < 0 || (GameVars.EventVideoViewsMax > 0 && _PremiumVideoCount >= GameVars.EventVideoViewsMax))
        {
            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "NO FREE OFFERS", "Sorry, no free offers at this time. Check back later!"
                , string.Empty, string.Empty, "OK!", string.Empty, (btnID, result) => { });
            return;
        }

        // Blocks the buy and continue buttons for up to three real-time seconds, or until the
        // callback clears it.
        _timeStartedRequest = Time.realtimeSinceStartup + 3f;
        _isRequestingVideo = true;
        string strBtn = LabelButton1.text;
        LabelButton1.text = "Loading";
        StartCoroutine(VideoErrorCheckCR());

        VideoMediation.ShowVideo(MyAdLocation.cardEvent, MyVideoProviders.all, result =>
        {
            LabelButton1.text = strBtn;
            PanelMain.Instance.EventEnsureTime(5f);

            _isRequestingVideo = false;
            _timeStartedRequest = 0;

            if (result == (int)VideoMediation.VideoResult.success)
            {
                _didWatchVideo = true;

                _PremiumVideoCount++;
                MySettings.Save(SaveKeys.premiumVideoCount, _PremiumVideoCount);

                string str = string.Empty;
                if (_bPositive)
                {
                    str = "Thank you for watching!\n\nTap OK to Double.";
                }
                else
                {
                    str = "Thank you for watching!\n\nTap OK to Skip.";
                }

                // Skips get a thank-you popup and happen on OK; doubles go straight on, since
                // ProcessResult shows its own popup.
                if (!_bPositive)
                {
                    SoundManager.PlaySound(SoundName.fanfare2, 1f, 1);

                    PopupWindow.Instance.Show(PopupWindowStyle.Phone, "VIDEO REWARD", str
                        , string.Empty, string.Empty, "OK!", string.Empty, (btnID, btnStr) =>
                        {
                            PreProcessResult();
                        });
                }
                else
                {
                    PreProcessResult();
                }

            }
            else if (result == (int)VideoMediation.VideoResult.failed)
            {
                PopupWindow.Instance.Show(PopupWindowStyle.Phone, "OOPS", "Either something went wrong or you canceled before finishing the video.\n\nTry closing & restarting the app if this continues."
                    , string.Empty, string.Empty, "OK", string.Empty, (btnID2, result2) => { });
            }
        });
    }

    /// <summary>
    /// Gives the request 10 seconds of game time, updating the label every 0.2 seconds. It stops
    /// quietly once the request ends; if still waiting at the end it forces the mediation layer to
    /// fail and shows an error.
    /// </summary>
    IEnumerator VideoErrorCheckCR()
    {
        int TotalWaitSecs = 10;
        float timeEnd = Time.time + TotalWaitSecs;
        int dots = 0;

        while (Time.time < timeEnd)
        {
            if (!_isRequestingVideo)
            {
                yield break;
            }

            // Padding to 7 + dots adds dots after the seven letters: dots 2 gives "Loading..", and
            // after 3 the count wraps to 0.
            LabelButton1.text = "Loading".PadRight(7 + dots, '.');
            dots++;
            if (dots > 3)
            {
                dots = 0;
            }

            yield return new WaitForSeconds(0.2f);
        }

        if (_isRequestingVideo)
        {
            VideoMediation.Instance.FailVideoNow(2);

            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "OOPS", "Something has gone wrong with trying to watch a video.\n\nTry closing & restarting the app if this continues."
                , string.Empty, string.Empty, "OK", string.Empty, (btnID2, result2) => { });
        }
    }

    /// <summary>
    /// Finishes a paid or video choice: a gain card is applied doubled, while a lose card is only
    /// logged as skipped, so its effect never runs. The window closes unless ProcessResult left
    /// that to a popup.
    /// </summary>
    void PreProcessResult()
    {
        bool bCloseWindow = true;

        if (_bPositive)
        {
            bCloseWindow = ProcessResult(true);

        }
        else
        {
            if (_didWatchVideo)
            {
                LogEvent(UserChoice.VideoSkip);
            }
            else
            {
                LogEvent(UserChoice.HbSkip);
            }
        }

        if (bCloseWindow)
        {
            CloseWindow();
        }
    }

    /// <summary>
    /// On YES closes the window without applying any card.
    /// </summary>
    public void Click_DontPlay()
    {
        PopupWindow.Instance.Show(PopupWindowStyle.Main, string.Empty, "Are you sure you wish to forfeit playing the cards?"
            , string.Empty, "NAH", string.Empty, "YES!", (btnID, btnStr) =>
            {
                if (btnID == 3)
                {
                    CloseWindow();
                }
            });
    }

    /// <summary>
    /// Charges the reveal cost in hyperbits and, only if both the check and the spend succeed,
    /// turns all three cards face up so the player picks knowing the outcomes.
    /// </summary>
    public void Click_Reveal()
    {
        if(!PanelMain.Instance.HyperbitCheck(GameVars.HbCardReveal, true, IAPSource.CardReveal))
        {
            return;
        }

        if (!PanelMain.Instance.HyperbitSpend(PanelMain.HyperbitSpendType.CardReveal, GameVars.HbCardReveal, true, LabelRevealCost.gameObject))
        {
            return;
        }

        StartCoroutine(RevealCardsCR());
    }

    /// <summary>
    /// Counts owned investment types and keeps the last owned one in database order as the
    /// lose-investment target; with nothing owned the count is 0 and the target null.
    /// </summary>
    public void GetHighestInvestment()
    {
        _InvestTypesOwned = 0;
        _ieHighest = null;

        foreach (InvestmentEntry ie in GameDB.Instance._dbInvestments)
        {
            if (ie.qty > 0)
            {
                _InvestTypesOwned++;
                _ieHighest = ie;
            }
        }
    }

    /// <summary>
    /// Marks the cards revealed, slides the start buttons away and shrinks the background, then
    /// flips the dealt types one by one, 0.3 seconds apart, and re-enables the card buttons so a
    /// pick can follow. Entries in lCurrentCards, lCardIcons and CardNoIcons share indices 0 to 2.
    /// </summary>
    public IEnumerator RevealCardsCR()
    {
        isRevealed = true;
        HOTween.To(ButtonStartGroup.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(-200, -8, 0)).Ease(EaseType.Linear).OnComplete(() =>
        {
            ButtonStartGroup.SetActive(false);
        }));

        HOTween.To(WindowBG.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutQuint));
        HOTween.To(WindowBG, 0.5f, new TweenParms().Prop("height", 100, false).Ease(EaseType.EaseOutQuint));


        int i = 0;
        DisableCardsFront();
        yield return new WaitForSeconds(0.3f);
        foreach (RandomEventType re in lCurrentCards)
        {
            SoundManager.PlaySound(SoundName.POPMouth1);
            SetTypeIcon(re, lCardIcons[i], CardNoIcons[i]);
            FlipCards(i + 1);
            yield return new WaitForSeconds(0.3f);
            i++;
        }
        Card1BG.GetComponent<UIButton>().isEnabled = true;
        Card2BG.GetComponent<UIButton>().isEnabled = true;
        Card3BG.GetComponent<UIButton>().isEnabled = true;
    }

    /// <summary>
    /// Deals three types into lCurrentCards, retrying the whole hand until at least one is a gain
    /// type. Holdings are read first because GetRandomType's rules depend on them.
    /// </summary>
    public void PullCards()
    {
        GetHighestInvestment();

        do
        {
            lCurrentCards.Clear();
            RandomEventType re;

            bool bGotPositive = false;

            for (int i = 0; i < 3; i++)
            {
                re =
                    GetRandomType();

                lCurrentCards.Add(
                    re);

                if (isTypePositive(re))
                {
                    bGotPositive = true;
                }
            }

            if (bGotPositive)
            {
                break;
            }

        } while (true);
    }

    /// <summary>
    /// Pays hyperbits to double a gain card or skip a lose card, then finishes through
    /// PreProcessResult. Ignored while a video loads or before the request deadline passes.
    /// </summary>
    public void Click_BuySkip()
    {
        if (_isRequestingVideo)
        {
            return;
        }
        if (Time.realtimeSinceStartup < _timeStartedRequest)
        {
            return;
        }

        IAPSource iap = IAPSource.None;
        PanelMain.HyperbitSpendType spendType;
        if (_bPositive)
        {
            spendType = PanelMain.HyperbitSpendType.CardDouble;
            iap = IAPSource.CardDouble;
        }
        else
        {
            spendType = PanelMain.HyperbitSpendType.CardSkip;
            iap = IAPSource.CardSkip;
        }

        if (!PanelMain.Instance.HyperbitCheck(GameVars.HbCardSkipDouble, true, iap))
        {
            return;
        }

        if(!PanelMain.Instance.HyperbitSpend(spendType, GameVars.HbCardSkipDouble, true, LabelHbCost.gameObject))
        {
            return;
        }

        PreProcessResult();
    }

    /// <summary>
    /// Accepts the card as shown; closes unless ProcessResult left closing to a popup.
    /// </summary>
    public void Click_Continue()
    {
        if(_isRequestingVideo)
        {
            return;
        }
        if (Time.realtimeSinceStartup < _timeStartedRequest)
        {
            return;
        }

        if (ProcessResult(false))
        {
            CloseWindow();
        }
    }

    /// <summary>
    /// Marks the event pending in saved settings, reads any saved pick and spawns the on-screen
    /// icon; it does not open the window.
    /// </summary>
    public void Show()
    {
        if (isVisible)
        {
            return;
        }

        MySettings.Save(SaveKeys.randomEventUp, true);
        rePersist = (RandomEventType)MySettings.Load(SaveKeys.randomEventPicked, (int)RandomEventType.none);

        RandomCardsIcon.Instance.SpawnIcon();
    }

    /// <summary>
    /// Opens the window for a fresh showing: clears the per-showing flags, closes or hides
    /// competing UI, restores the layout, reads any saved pick, deals the cards and animates in.
    /// </summary>
    public void ShowReal()
    {
        processedResult = false;
        _cardClicked = false;
        ShippingBox.SetVisible(false);
        CoinSpawnCollider.StopAutoTap();


        if (SmartPhone.Instance.isPhoneOpen)
        {
            SmartPhone.Instance.ClosePhone();
        }

        PopupWindow.Instance.CloseWindow(true);
        PanelMain.Instance.OnSnowStop();
        ResetObjects();
        isVisible = true;
        _didWatchVideo = false;

        rePersist =
            (RandomEventType)MySettings.Load(SaveKeys.randomEventPicked, (int)RandomEventType.none);

        SoundManager.PlaySound(SoundName.specialevent_dealcards);

        PullCards();

        StartCoroutine(crPopupWindowAnimate());

    }

    /// <summary>
    /// Makes the window visible; on a replay it shows the window at full size and clicks card 2 for
    /// the player, otherwise it zooms the window in from nothing over one second.
    /// </summary>
    IEnumerator crPopupWindowAnimate()
    {
        ButtonStartGroup.SetActive(true);
        WindowFG.transform.localScale = new Vector3(0, 0, 0);
        Panel.gameObject.SetActive(true);
        BGTint.SetActive(true);
        isVisible = true;

        if (rePersist != RandomEventType.none)
        {
            WindowFG.transform.localScale = new Vector3(1, 1, 1);
            Click_Card(Card2BG.gameObject);
            yield break;
        }

        HOTween.Kill(WindowFG.transform);
        WindowFG.transform.localScale = new Vector3(0, 0, 0);
        WindowFG.transform.localPosition = new Vector3(0, 50, 0);
        WindowFG.transform.localEulerAngles = new Vector3(0, 0, 0);
        HOTween.To(WindowFG.transform, 1, new TweenParms().Prop("localScale", new Vector3(1, 1, 1), false).Ease(EaseType.EaseOutQuint));
    }

    /// <summary>
    /// Ends the showing: clears the video flag, resets the event timer, starts the spinning exit
    /// tween whose end hides the panel, and overwrites both saved markers. The shipping box and the
    /// next queued popup wait while a tap buff is running.
    /// </summary>
    public void CloseWindow()
    {
        _isRequestingVideo = false;

        if (PanelMain.Instance._currentTapBuff == BuffTapType.none)
        {
            ShippingBox.SetVisible(true);
        }

        // Wipe out timer, but still show it
        PanelMain.Instance.EventResetTimer();

        isVisible = false;
        BGTint.SetActive(false);

        HOTween.Kill(WindowFG.transform);
        HOTween.To(WindowFG.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-800, 0, 0), true).Prop("localScale", new Vector3(0, 0, 0), false).Prop("localEulerAngles", new Vector3(0, 0, -360), true).Ease(EaseType.Linear).OnComplete(() =>
        {
            Panel.gameObject.SetActive(false);
        }));

        MySettings.Save(SaveKeys.randomEventUp, false);

        MySettings.Save(SaveKeys.randomEventPicked, 0);

        if (PanelMain.Instance._currentTapBuff == BuffTapType.none)
        {
            PopupWindow.Instance.ShowNext();
        }

        if (PanelMain.Instance._DebugFastMode)
        {
            PanelMain.Instance.Invoke("DiceSpawnCheck", 0.1f);
        }
    }

}
