using UnityEngine;
using System;

using Holoville.HOTween;

/// <summary>
/// App Time Travel - Controls 
/// </summary>
public class AppTimeTravel : AppBase 
{
    public UIButton btnPrev;
    public UIButton btnNext;

    public UIButton btnGo;

    public UISprite sprEra;

    public UILabel labelEra;
    public UILabel labelBtnGo;

    public GameObject goEraParent;

    public GameObject goGoParent;
    public GameObject goPrevParent;
    public GameObject goNextParent;

    public UISprite sprHB;

    public TimeTravelSequence _timeTravelSequence;  // Assigned in editor

    public static AppTimeTravel Instance;

    /// <summary>
    /// IS currently opened era unlocked?
    /// </summary>
    bool _isEraUnlocked = false;
    int _unlocksAvail;

    GameEra _selectedEra;

    public override void OnEnable()  // This only gets called when object starts active. 
    {
        base.OnEnable();

        // Store the original era as we start
        _selectedEra = EraManager.currentEra;
        UpdateSelection();

        // The unlock count is read after UpdateSelection, so the first refresh after enabling uses
        // the count already held in memory.
        _unlocksAvail = MySettings.Load(SaveKeys.timeTravelUnlocks, 0);
    }

    // Start is called once after constructor - not per Enable event
    public override void Init()
    {
        base.Init();

        // The static instance is set once, in Init, not on every enable.
        Instance = this;
    }

    /// <summary>
    /// Is the requested era unlocked (including special buy unlocks)
    /// </summary>
    /// <param name="era"></param>
    /// <returns></returns>
    public bool isEraUnlocked(GameEra era)
    {
        switch(era)
        {
            case GameEra.Modern:
                // Always unlocked
                return true;

            case GameEra.Prehistoric:
                // Needs unlock
                return MySettings.Load(SaveKeys.timeTravelPrehistoricUnlocked, false);

            case GameEra.Futuretopia:
                 // Needs unlock
                return MySettings.Load(SaveKeys.timeTravelFuturetopiaUnlocked, false);

            default:
                // Any era without its own case counts as locked.
                return false;
        }
    }

    /// <summary>
    /// do we have let's just say more than 1 locked era
    /// </summary>
    /// <returns></returns>
    public bool doesLockedEraExist ()
    {
        foreach (int era in System.Enum.GetValues(typeof(GameEra))) {
            // Unknown and last only mark the ends of the enum and are not playable eras, so they
            // are skipped.
            if (era == (int)GameEra.Unknown || era == (int)GameEra.last) continue;  // ignore first and last
            if (!isEraUnlocked((GameEra)era))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Update UI controls based on _selectedEra
    /// </summary>
    void UpdateSelection(int direction = 0)
    {
        // The copy keeps the old era's look, because it is taken before the sprite and labels
        // below are changed.
        GameObject goCopy = null;
        if (direction != 0)
        {
            // lets copy it
            goCopy = QuameFen.ProperClone(goEraParent.gameObject, goEraParent.transform.parent);
        }

        // The sprite name is built from the era's integer value, so era sprites must follow the
        // pattern shown with that number.
        sprEra.spriteName = string.Format("TT_Era{0}-Select", (int)_selectedEra);  // TT_Era1-Select

        // Go is hidden for the era the player is already in.
        goGoParent.SetActive(EraManager.currentEra != _selectedEra);

        // Prev shows only while the era below the selected one is above Unknown, so Modern is the
        // lowest reachable.
        goPrevParent.SetActive(_selectedEra - 1 > GameEra.Unknown);
        // Next shows only while the era above the selected one is before last. From Futuretopia
        // the arrow is hidden.
        goNextParent.SetActive(_selectedEra + 1 < GameEra.last);

        _isEraUnlocked = isEraUnlocked(_selectedEra);

        // The Hb icon is hidden on every refresh and shown again only in the buy-with-Hb branch.
        sprHB.gameObject.SetActive(false);

        if (EraManager.currentEra == _selectedEra)
        {
            labelEra.text = string.Format("{0} Era (CURRENT)", _selectedEra);
        }
        else if (!_isEraUnlocked)
        {
            // A free unlock takes priority over buying, which matches Click_GO.
            if (_unlocksAvail > 0)
            {
                labelEra.text = string.Format("{0} Era", _selectedEra);

                btnGo.normalSprite = "Button-Green";
                btnGo.isEnabled = true;
                labelBtnGo.text = "UNLOCK NOW!";
            }
            else
            {
                // No unlock is left and we are unlocked ... let's show him buy info
                bool unlocked = MySettings.Load(SaveKeys.timeTravelUnlocked, false);

                if (unlocked)
                {
                    // get the era we unlocked
                    GameEra era = (GameEra)MySettings.Load(SaveKeys.timeTravelLastUnlocked, 0);
                    // A recorded last-unlocked era of Unknown while Prehistoric is already
                    // unlocked is rewritten to Prehistoric and saved. The hint text then names a
                    // real era, and the fix sticks for later visits.
                    if (era == GameEra.Unknown && _selectedEra != GameEra.Prehistoric && isEraUnlocked(GameEra.Prehistoric))
                    {
                        D.LogW("TimeTravel Migration bug, resetting timeTravelLastUnlocked to Prehistoric");
                        MySettings.Save(SaveKeys.timeTravelLastUnlocked, (int)GameEra.Prehistoric);
                        era = GameEra.Prehistoric;
                    }
                    labelEra.text = string.Format("Reach BitMiner v.25.0 in {0} to unlock or buy below", era);

                    btnGo.normalSprite = "Button-Green";
                    btnGo.isEnabled = true;
                    labelBtnGo.text = "UNLOCK\n200 ";
                    sprHB.gameObject.SetActive(true);
                }
                else
                {
                    labelBtnGo.text = "LOCKED!";
                    labelEra.text = "Reach BitMiner v.25.0 to Unlock\nor any in-app purchase";

                    btnGo.normalSprite = "Button-Gray";
                    btnGo.disabledColor = Color.white;
                    btnGo.isEnabled = false;
                }
            }
        }
        else
        {
            labelEra.text = string.Format("{0} Era", _selectedEra);

            btnGo.normalSprite = "Button-Green";
            btnGo.isEnabled = true;
            labelBtnGo.text = "GO!";
        }

        if (goCopy != null)
        {
            // Old and new panels slide the same way: on Next, offset is 450, so the copy slides
            // from 0 to -450 while the live panel starts at +450 and eases to 0. Prev uses -450
            // and mirrors this.
            int offset = direction < 0 ? -450 : 450;

            HOTween.To(goCopy.transform, 0.5f,
                new TweenParms().Prop("localPosition", new Vector3(-offset, 0, 0), false).Ease(EaseType.EaseOutQuint).OnComplete(() =>
                {
                    // Each copy removes itself when its slide ends, so fast tapping leaves no
                    // stray clones.
                    GameObject.Destroy(goCopy);
                }));

            // Killing any running tween on the live panel first stops a half-finished slide from
            // fighting the new one on rapid taps.
            HOTween.Kill(goEraParent.transform);
            // The live panel is snapped to the far side before its tween starts, so it enters from
            // where the copy is leaving.
            goEraParent.transform.localPosition = new Vector3(offset, 0, 0);
            HOTween.To(goEraParent.transform, 0.5f,
                new TweenParms().Prop("localPosition", new Vector3(0, 0, 0), false).Ease(EaseType.EaseOutQuint).OnComplete(() =>
                {
                }));
        }
    }

    // This is the popup window button to forward to help main page
    public void Click_HelpMain()
    {
        string body = "View Time Travel in the Help App?";
        PopupWindow.Instance.Show(PopupWindowStyle.Phone, string.Empty, body, string.Empty,
                "NAH", string.Empty, "YES!", (int btnId, string btnStr) =>
        {
            if (btnId == 3)
            {
                SmartPhone.Instance.OpenExternalApp(BBAppSelection.MoreHelp, 8);
            }
        });
    }

    public void Click_Prev()
    {
        GameEra next = _selectedEra - 1;
      
        // can't go less than modern
        if (next <= GameEra.Unknown) return;

        // The tap sound plays only when the move is allowed, after the bound check.
        SoundManager.PlaySound(SoundName.UIClickTap2, 1f, 1f);

        _selectedEra = next;
        UpdateSelection(-1);
    }
    public void Click_Next()
    {
        GameEra next = _selectedEra + 1;

        // cap at the last era
        if (next >= GameEra.last) return;

        SoundManager.PlaySound(SoundName.UIClickTap2, 1f, 1f);

        _selectedEra = next;
        UpdateSelection(1);
    }

    /// <summary>
    /// Button Go.   either confirm message to time travel or if locked and we have an unlock available confirm they wanta.  
    /// If no unlocks available wrap up in BuyUnlock and show hb
    /// </summary>
    public void Click_GO()
    {
        // Branching uses the flag cached by the last UpdateSelection, so it always matches the
        // button text the player saw.
        if (!_isEraUnlocked)
        {
            if (_unlocksAvail > 0)
            {
                ConfirmUnlockEra(_selectedEra);
            }
            else 
            {
                BuyUnlock(_selectedEra);
            }
        }
        else
        {
            ConfirmChangeEra(_selectedEra);
        }
    }

    /// <summary>
    /// Buy an unlock for this era
    /// </summary>
    void BuyUnlock(GameEra era)
    {
        // This is set to a variable in case we want to expand to multiple era unlocks
        int hbCurrentUnlockCost = 200;

        // 1st check if the pool has enough
        if (!PanelMain.Instance.HyperbitCheck(hbCurrentUnlockCost, true, IAPSource.TimeTravelUnlock))
        {
            return;
        }
        
        string body = string.Format("Unlock {0} Era?\n\nCost: {1} Hb\n\nHINT: You can also unlock this era by reaching BitMiner v.25.0 in the last era you unlocked.", era, hbCurrentUnlockCost);

        PopupWindow.Instance.Show(PopupWindowStyle.Phone, string.Empty, body, string.Empty,
                "NO", string.Empty, "BUY!", (int btnID, string btn) =>
        {
            if (btnID == 3)  // BUY
            {
                // **** SPEND ****
                // Hyperbit withdraw response - if result is false then SmartPhone App will be closed.
                if (!PanelMain.Instance.HyperbitSpend(PanelMain.HyperbitSpendType.TT_Unlock, hbCurrentUnlockCost, true, this.goGoParent.gameObject)) return;

                UnlockEra(era);
            }
        });
    }

    /// <summary>
    /// After flag set unlock century and re-open popup to ask to confirm time travel
    /// </summary>
    void UnlockEra(GameEra era)
    {
        switch (era)
        {
            case GameEra.Prehistoric:
                MySettings.Save(SaveKeys.timeTravelPrehistoricUnlocked, true);
            break;

            case GameEra.Futuretopia:
                MySettings.Save(SaveKeys.timeTravelFuturetopiaUnlocked, true);
            break;
        }
        
        // Save the last unlocked era
        MySettings.Save(SaveKeys.timeTravelLastUnlocked, (int)_selectedEra);

        // make a sound!
        SoundManager.PlaySound(SoundName.switchLocations, 1f, 1f); 

        // Refreshing with no direction updates the controls in place, with no slide.
        UpdateSelection();
    }

    void ConfirmUnlockEra(GameEra era)
    {
        string body = string.Format("You can unlock {0} time era\nat this time.\n\n" +
                                    "Unlock {1}?", _unlocksAvail, era);

        PopupWindow.Instance.Show(PopupWindowStyle.Phone, "TIME TRAVEL", body, "App-Icon-TimeTravelBig",
                "NOPE", string.Empty, "YES!", (int btnID, string str) =>
        {
            if (btnID == 3)  // YES!
            {
                // save the unlock
                if (--_unlocksAvail < 0)
                {
                    _unlocksAvail = 0;
                }
                MySettings.Save(SaveKeys.timeTravelUnlocks, _unlocksAvail);
                
                // unlock time era
                UnlockEra(era);
            }
        });
    }
    void ConfirmChangeEra(GameEra era)
    {
        string body = string.Empty;

        if (EraManager.currentEra == era) // past time
        {
            body = "You are already in this era!";

            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "TIME TRAVEL", body, "App-Icon-TimeTravelBig",
                    string.Empty, "OK!", string.Empty, (int btnID, string str) =>
            {
                // nothing
            });
        }
        else if (OfflineRewards._state != OfflineRewards.ThisState.none)
        {
            // Leaving is blocked until offline rewards are back in their none state. Pressing OK
            // then closes the phone.
            body = "Please CLAIM your offline earnings before leaving this era.";
            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "TIME TRAVEL", body, "ExchangeCoin4",
                    string.Empty, "OK!", string.Empty, (int btnID, string str) =>
            {
                SmartPhone.Instance.ClosePhone();
            });
        }
        else // change era
        {
            int promptsShown = MySettings.Load(SaveKeys.timeTravelPrompts, 0);
            
            // The explanation popup appears on the first two trips only. After the counter reaches
            // 2, travel starts with no confirmation.
            if (promptsShown >= 2)
            {
                DoTimeTravel(era);
            }
            else
            {
                // The counter goes up when the popup is shown, so a "NOPE" answer still counts
                // toward the two prompts.
                MySettings.Save(SaveKeys.timeTravelPrompts, ++promptsShown);

                body = "You will not lose anything in your current time era by time traveling, but not everything travels with you!" +
                    "\n\nYou can travel between unlocked eras as often as you would like." +
                    "\n\nWould you like to continue?";

                PopupWindow.Instance.Show(PopupWindowStyle.Phone, "TIME TRAVEL", body, "App-Icon-TimeTravelBig",
                        "NOPE", string.Empty, "YES!", (int btnID, string str) =>
                {
                    if (btnID == 3)
                    {
                        DoTimeTravel(era);
                    }
                });
            }
        }
    }

    void DoTimeTravel(GameEra era)
    {
        // The phone closes first so that the era change or its sequence runs with the phone
        // already shut.
        SmartPhone.Instance.ClosePhone();  // Close the phone BEFORE time travel

        if (GameVars.Instance.DebugFastSwitch)
        {
            EraManager.Instance.ChangeEra(era, false, false);
        }
        else
        {
            // The era is set before the sequence object is activated, so the sequence has its
            // target when it starts.
            _timeTravelSequence.era = era;
            _timeTravelSequence.gameObject.SetActive(true);
        }
    }

}
