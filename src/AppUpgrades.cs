/*
 * Runs the room-decoration upgrades app. It builds a scrollable menu of upgrade entries from the
 * game database and turns each slot's current entry into room objects, built from JSON in the
 * entry's row: either one prefab, or sprite children with animations and scripts. Picking an item
 * runs SwitchItem, which builds the objects, applies the entry's trigger tables that turn other
 * slots off or on, then calls SwitchSlot to set the flags, save, and tween the old objects out and
 * the new ones in. InitRoom must fill _lUpgradeSlots before any switch, because slot lookup,
 * triggers and position adjustment all read it. The file also drives the software-version panel,
 * buys the next version and unlocks entries whose required version is reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MyMiniJSON;

using Holoville.HOTween;
using brivadex;

/// <summary>
/// Registers itself as a static instance so popups, the back button and other panels can reach the
/// live app.
/// </summary>
public class AppUpgrades : AppBase
{
    /// <summary>
    /// Symbolic names other code can use to request an entry; LookupMenuItem turns each one into a
    /// database row id.
    /// </summary>
    public enum ExternalItemType
    {
        none,
        cat
    }

    /// <summary>
    /// Set in both Awake and Init; the static back-button handler treats null as "app not present".
    /// </summary>
    public static AppUpgrades Instance;

    public GameObject goMenuItem;
    public UIGrid gridMenu;

    /// <summary>
    /// Labels and button for the compact software-version row, filled by UpdateSoftwareDisplay.
    /// </summary>
    public GameObject goBMPriceParent;
    public UILabel labelBMName;
    public UILabel labelBMPrice;
    public UILabel labelBMValue;
    public UILabel labelBMEarning;
    public UILabel labelBMUpgradeButton;
    public GameObject goUpgradeButton;

    /// <summary>
    /// Slide-in full view panel; FullViewBG is the part that moves, and it is sized from the app's
    /// Background.
    /// </summary>
    public UIPanel FullView;
    public UISprite FullViewBG;
    public UILabel labelFVTitle;
    public UILabel labelFVLevel;
    public UILabel labelFVLevelCost;
    public UILabel labelFVButtonUpgrade;
    public UISprite sprFVIcon;
    public GameObject goFVButtonUpgrade;
    public UISprite sprButtonHelp;
    public UISprite sprCoinPrice;

    /// <summary>
    /// Every menu row created by CreateItemList, with the synthetic reset row first; OnEraChange
    /// destroys and rebuilds it, and CheckNewUnlocks walks it.
    /// </summary>
    public List<MenuItemUpgrades> menuItems = new List<MenuItemUpgrades>();

    public GameObject RoomItemsParent;
    public GameObject PrefabRoomItem;

    /// <summary>
    /// One record per UpgradeSlot value except None and ResetStart; each record's ue is the entry
    /// that currently occupies that slot, or null when the slot is empty.
    /// </summary>
    private List<RoomItemSlot> _lUpgradeSlots = new List<RoomItemSlot>();

    /// <summary>
    /// Not serialized, so Unity does not store it; true from FullView_Show until FullView_Close.
    /// </summary>
    [System.NonSerialized]
    public bool isFullViewVisible;

    void Awake()
    {
        Instance = this;
    }

    public override void OnEnable()
    {
        // The full view is hidden each time the app opens, and the version labels are refreshed in
        // case the tap value or version changed while the app was away.
        base.OnEnable();

        FullView.gameObject.SetActive(false);
        UpdateSoftwareDisplay();
    }

    public void Click_HelpMain()
    {
        string content = "View Upgrades in the Help App?";

        PopupWindow.Instance.Show(PopupWindowStyle.Phone,
                                   string.Empty,
                                   content,
                                   string.Empty,
                                   "NAH", string.Empty, "YES!",
                                   (btnId, btnStr) =>
                                   {
                                       // Only button id 3 acts; every other button just closes the
                                       // popup.
                                       if (btnId == 3)
                                       {
                                           SmartPhone.Instance.OpenExternalApp(BBAppSelection.MoreHelp, 5);
                                       }
                                   });
    }

    /// <summary>
    /// Returns true only when it used the press to close the open full view; false lets the caller
    /// handle back when there is no instance, the app is inactive, or the full view is closed.
    /// </summary>
    public static bool OnDeviceBackButtonPressed()
    {
        if (Instance == null) return false;
        if (Instance.gameObject.activeSelf == false) return false;

        if (Instance.isFullViewVisible)
        {
            Instance.Click_FullView_Back();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Goes through SwitchItem, so requesting an entry that is already active and hidable hides it
    /// rather than rebuilding it.
    /// </summary>
    public void ExternalSwitch(ExternalItemType type)
    {
        UpgradeEntry ue = LookupMenuItem(type);
        if (ue == null) return;

        SwitchItem(ue);
    }

    /// <summary>
    /// Scans the upgrade database for a fixed row id; for none the id stays -1, so unless a row has
    /// that id it logs an error and returns null.
    /// </summary>
    public UpgradeEntry LookupMenuItem(ExternalItemType type)
    {
        int rowID = -1;

        switch (type)
        {
            case ExternalItemType.cat:
                rowID = 62;
                break;
        }

        List<UpgradeEntry> lEntries = PanelMain.Instance._ControllerGameDB._dbUpgrade;
        foreach (UpgradeEntry ue in lEntries)
        {
            if (ue.rowID == rowID) return ue;
        }

        Debug.LogError("AppUpgrades: LookupMenuItem: Could not find type: " + type.ToString());
        return null;
    }

    /// <summary>
    /// Returns the first slot record of that type, or null if InitRoom has not created one.
    /// </summary>
    RoomItemSlot SlotGetCurrent(UpgradeSlot slot)
    {
        foreach (RoomItemSlot ris in _lUpgradeSlots)
        {
            if (ris.slotType == slot)
            {
                return ris;
            }
        }

        return null;
    }

    /// <summary>
    /// Makes ueNew the slot's occupant. The slot record must exist, because ris is used directly;
    /// in init mode flags are only changed in memory and objects appear at once, while a user
    /// switch saves, plays sounds and runs the tween chain.
    /// </summary>
    void SwitchSlot(UpgradeEntry ueNew, bool bInitMode)
    {
        UpgradeEntry ueOld = null;
        RoomItemSlot ris = SlotGetCurrent(ueNew.slot);
        // The previous occupant counts as old only when it is a different entry; re-selecting the
        // same entry leaves ueOld null and takes the plain pop-in path.
        if (ris.ue != null && ris.ue != ueNew)
        {
            //old entry must have switched off?
            ueOld = ris.ue;
            ueOld.isActive = false;
            ueOld.isHidden = false;

            // During init the room is being rebuilt from saved flags, so saving the old entry
            // would only write back what is already stored.
            if (bInitMode == false)
            {
                ueOld.Save();
            }
        }

        //first turn everything off in this slot
        List<UpgradeEntry> lEntries = PanelMain.Instance._ControllerGameDB._dbUpgrade;
        // Clears any other entry in the same slot that is still flagged active or hidden, so only
        // one entry per slot stays on; these are saved at once, even in init mode.
        foreach (UpgradeEntry ue in lEntries)
        {
            if (ue == ueNew || ue == ueOld) continue;
            if (ue.slot != ueNew.slot) continue;

            if (ue.isActive || ue.isHidden)
            {
                D.LogW("Turning off item that should have been off already: {0}", ue.name);

                ue.isActive = false;
                ue.isHidden = false;
                ue.Save();
            }
        }

        ris.ue = ueNew;
        ueNew.isActive = true;
        ueNew.isHidden = false;

        // Called after the flags are set, so PanelMain sees the new entry as active.
        PanelMain.Instance.OnSlotSwitched(ueNew);

        if (ueNew.slot == UpgradeSlot.Room)
        {
            NewsTicker.CurrentRoom = ueNew.roomNum;
        }

        //end result
        if (bInitMode)
        {
            // Init mode shows the object at full scale right away, with no tween, sound or speech
            // bubble.
            ueNew.goPrimary.SetActive(true);
        }
        else
        {
            if (ueNew.slot == UpgradeSlot.Room)
            {
                SoundManager.Instance.OnRoomChange();
            }

            ueNew.Save();

            // With no old object the new one pops in at once; otherwise the old entry's OnDisable
            // actions run first, then the old object shrinks out and the new one pops in when that
            // tween finishes.
            if (ueOld == null || ueOld.goPrimary == null)
            {
                //no previous item1
                PopInItem(ueNew);
            }
            else
            {
                //ex: take desk chair down
                if (ueOld != null && ueOld.htOnDisable != null)
                {
                    // Each entry maps a slot name to an action; HandleOnDisable only acts on "on".
                    foreach (DictionaryEntry de in ueOld.htOnDisable)
                    {
                        HandleOnDisable(de);
                    }
                }

                PopOutInItem(ueOld, ueNew);
            }
        }
    }

    /// <summary>
    /// Despite the loop's wording, the entry chosen is the last one in database order that is in
    /// the slot, unlocked, has level above 0 and is not ueSkip. Example: A(level 1), B(level 0),
    /// C(level 2) gives C. Nothing happens if none qualify; otherwise the full SwitchItem path
    /// runs, triggers included.
    /// </summary>
    void TurnOnBestUnlockedSlot(UpgradeSlot slot, UpgradeEntry ueSkip)
    {
        D.Log("TurnOnBestUnlockedSlot {0} Skip {1}", slot, ueSkip);

        UpgradeEntry ueBestDesk = null;

        List<UpgradeEntry> lUpgrades = GameDB.Instance._dbUpgrade;
        foreach (UpgradeEntry ue2 in lUpgrades)
        {
            if (ue2 == ueSkip) continue;
            if (ue2.slot != slot) continue;
            if (ue2.isUnlocked == false) continue;
            if (ue2.level <= 0) continue;

            ueBestDesk = ue2;
        }

        if (ueBestDesk != null)
        {
            SwitchItem(ueBestDesk);
        }
    }

    void HandleGlobalOnEnable(UpgradeSlot slotEnabled, RoomItemSlot ris)
    {
        // Keys are UpgradeSlot names read with Enum.Parse, which throws on an unknown name; only
        // keys naming the slot now being switched take effect.
        foreach (DictionaryEntry de in ris.ue.htGlobalOnEnable)
        {
            UpgradeSlot slot = (UpgradeSlot)System.Enum.Parse(typeof(UpgradeSlot), (string)de.Key);
            if (slot != slotEnabled) continue;

            string action = (string)de.Value;
            // The only action handled: clear this occupant's OnDisable table so it cannot fire
            // later, and switch DeskChair to the last qualifying entry other than this occupant.
            if (action == "bestOtherDesk")
            {
                D.Log("Slot {0} Triggered GlobalOnEnable for {1}", slot, ris.ue.name);
                ris.ue.htOnDisable = null;
                TurnOnBestUnlockedSlot(UpgradeSlot.DeskChair, ris.ue);
            }
        }
    }

    /// <summary>
    /// On "off" it empties the named slot: clears and saves the occupant's flags, removes it from
    /// the slot, resets the coin spawn point for Computer, and shrinks its objects away with no
    /// replacement. Any other value is ignored.
    /// </summary>
    void HandleOnEnable(DictionaryEntry de)
    {
        UpgradeSlot slot = (UpgradeSlot)System.Enum.Parse(typeof(UpgradeSlot), (string)de.Key);

        if ((string)de.Value == "off")
        {
            RoomItemSlot ris = SlotGetCurrent(slot);
            if (ris != null && ris.ue != null)
            {
                D.Log("HandleOnEnable Current {0}", ris.ue.name);

                UpgradeEntry ue = ris.ue;
                ue.isActive = false;
                ue.isHidden = false;
                ris.ue = null;
                ue.Save();

                if (slot == UpgradeSlot.Computer)
                {
                    CheckCoinSpawnPos(null);
                }

                if (ue.goPrimary != null)
                {
                    PopOutInItem(ue, null);
                }
            }
        }
    }

    /// <summary>
    /// On "on" it refills the named slot, but only when the slot has no active occupant; otherwise
    /// it returns without change.
    /// </summary>
    void HandleOnDisable(DictionaryEntry de)
    {
        UpgradeSlot slot = (UpgradeSlot)System.Enum.Parse(typeof(UpgradeSlot), (string)de.Key);
        D.Log("HandleOnDisable Slot {0} ({1} = {2})", slot, de.Key, de.Value);

        if ((string)de.Value == "on")
        {
            RoomItemSlot ris = SlotGetCurrent(slot);
            if (ris != null && ris.ue != null && ris.ue.isActive) return;

            TurnOnBestUnlockedSlot(slot, null);
        }
    }

    /// <summary>
    /// OnEnable actions run at once, during SwitchItem and before SwitchSlot, while OnDisable and
    /// GlobalOnEnable tables are only stored on the entry for SwitchSlot and later switches to use.
    /// </summary>
    void CheckTriggers(Hashtable htParent, UpgradeEntry ue)
    {
        if (htParent["OnEnable"] != null)
        {
            //turn ON slots
            Hashtable htOnEnable = (Hashtable)htParent["OnEnable"];

            foreach (DictionaryEntry deEnable in htOnEnable)
            {
                HandleOnEnable(deEnable);
            }
        }

        if (htParent["OnDisable"] != null)
        {
            //turn DOWN slots
            ue.htOnDisable = (Hashtable)htParent["OnDisable"];
        }

        if (htParent["GlobalOnEnable"] != null)
        {
            //turn DOWN slots
            ue.htGlobalOnEnable = (Hashtable)htParent["GlobalOnEnable"];
        }
    }

    /// <summary>
    /// Uses the default point 85, 30 unless the table has both keys. The values are boxed doubles
    /// from JSON, so they are unboxed as double before narrowing; unboxing straight to float would
    /// throw.
    /// </summary>
    void CheckCoinSpawnPos(Hashtable htParent)
    {
        float spawnX = 85f;
        float spawnY = 30f;
        if (htParent != null && htParent["coinSpawnX"] != null && htParent["coinSpawnY"] != null)
        {
            spawnX = (float)(double)htParent["coinSpawnX"];
            spawnY = (float)(double)htParent["coinSpawnY"];
        }
        PanelMain.Instance._CoinSpawnPoint = new Vector3(spawnX, spawnY, 0f);
    }

    /// <summary>
    /// The main switch path. In a normal switch, an entry that is active and hidable is hidden
    /// instead: flags set, saved, objects shrunk away, and nothing rebuilt. Otherwise the objects
    /// are built from the row's JSON, triggers are applied, SwitchSlot commits, and positions are
    /// adjusted.
    /// </summary>
    void SwitchItem(UpgradeEntry ue, bool bInitMode = false)
    {
        if (bInitMode == false)
        {
            //de-activate room if it's real
            if (ue.isActive && ue.isHidable)
            {
                ue.isActive   = false;
                ue.isHidden   = true;
                ue.Save();

                PopOutInItem(ue, null);
                return;
            }
        }

        // If the row data cannot be decoded, nothing changes and the current room stays as it is.
        Hashtable htRoom = JSON.jsonDecode(ue.row._data) as Hashtable;
        if (htRoom == null)
        {
            D.LogW("Could not decode json for item: {0}", ue.name);
            return;
        }

        Hashtable htParent = htRoom["parent"] as Hashtable;
        if (htParent == null)
        {
            D.LogE("Could not decode json['parent'] for item: {0}", ue.name);
            return;
        }

        ArrayList alChildren = htRoom["children"] as ArrayList;
        if (htRoom == null)
        {
            D.LogE("Could not decode json['children'] for item: {0}", ue.name);
            return;
        }

        bool bPrefabParent = false;
        GameObject goClone = null;
        if (htParent["prefab"] != null)
        {
            // In the prefab path the children array is not used, and the prefab is cloned under
            // RoomItemsParent.
            GameObject go = Resources.Load("RoomItems/" + (string)htParent["prefab"]) as GameObject;
            goClone = QuameFen.ProperClone(go, RoomItemsParent.transform);
            // With the room editor debug flag on, non-room items get a collider that resizes with
            // the widget.
            if (GameVars.Instance.DebugRoomEditor && ue.slot != UpgradeSlot.Room)
            {
                goClone.AddComponent<BoxCollider>();

                goClone.GetComponent<UIWidget>().autoResizeBoxCollider = true;
            }
            bPrefabParent = true;

            // Pet prefabs need their pet type read from JSON and Init called before they are
            // shown.
            if (ue.slot == UpgradeSlot.Pet)
            {
                PetWalk pw = goClone.GetComponent<PetWalk>();
                pw.petType = (PetWalk.PetType)System.Enum.Parse(typeof(PetWalk.PetType), (string)htParent["petType"]);
                pw.Init();
            }
        }
        else
        {
            // Without a prefab, an empty container is placed at the parent's xPos/yPos, and the
            // children are built inside it.
            goClone = new GameObject();
            goClone.transform.parent        = RoomItemsParent.transform;
            goClone.transform.localPosition = new Vector3((float)(double)htParent["xPos"], (float)(double)htParent["yPos"], 0f);
            goClone.transform.localScale    = Vector3.one;
        }

        goClone.name = string.Format("RI_{0}", ue.name);
        // Created inactive; it appears either in SwitchSlot's init branch or in PopInItem.
        goClone.gameObject.SetActive(false);

        CheckTriggers(htParent, ue);

        // goPrimary points at the new object before SwitchSlot, while the old occupant keeps its
        // own object for the pop-out. Clearing lChildren keeps a rebuild from piling up stale
        // child records.
        ue.goPrimary = goClone;
        ue.lChildren.Clear();

        if (ue.slot == UpgradeSlot.Computer)
        {
            CheckCoinSpawnPos(htParent);
        }

        // create the new room
        if (bPrefabParent == false)
        {
            foreach (Hashtable htEntry in alChildren)
            {
                // Plain children use PrefabRoomItem as a sprite; a child naming its own prefab
                // gets only a name and debug collider, and is neither positioned nor tracked in
                // lChildren, so EnsureProperPositions never moves it.
                GameObject goPrefab   = PrefabRoomItem;
                bool       isSpecial = false;

                if (htEntry["prefab"] != null)
                {
                    goPrefab = Resources.Load("RoomItems/" + (string)htEntry["prefab"]) as GameObject;
                    isSpecial = true;
                }

                GameObject goEntry = QuameFen.ProperClone(goPrefab, goClone.transform);
                goEntry.name       = (string)htEntry["name"];
                if (GameVars.Instance.DebugRoomEditor && ue.slot != UpgradeSlot.Room)
                {
                    goEntry.AddComponent<BoxCollider>();

                    goEntry.GetComponent<UIWidget>().autoResizeBoxCollider = true;
                }

                if (isSpecial) continue;

                // xPos, yPos, depth and spritename must be present for plain children; a missing
                // number unboxes from null and throws.
                goEntry.transform.localPosition = new Vector3((float)(double)htEntry["xPos"], (float)(double)htEntry["yPos"], 0f);

                UISprite spriteEntry = goEntry.GetComponent<UISprite>();
                // MakePixelPerfect sizes the widget to the sprite; an empty sprite name then
                // disables the sprite, but the child is still placed and tracked for adjustments.
                spriteEntry.depth      = (int)(double)htEntry["depth"];
                spriteEntry.spriteName = (string)htEntry["spritename"];
                spriteEntry.MakePixelPerfect();

                if(string.IsNullOrEmpty((string)htEntry["spritename"]))
                {
                    spriteEntry.enabled = false;
                }

                UpgradeEntry.ChildEntry ce = new UpgradeEntry.ChildEntry();
                ce.go = goEntry;
                ce.ht = htEntry;

                ue.lChildren.Add(ce);

                // ok, this system is pretty much frame by frame, i could have it read the entire spritesheet and then break it
                ArrayList alAnim = htEntry["animations"] as ArrayList;

                // Every animation entry adds its own component, so one child can carry several.
                if (alAnim != null)
                {
                    foreach (Hashtable htAnim in alAnim)
                    {
                        // A missing or false "simple" builds a frame-list animation from explicit
                        // sprite names and times; true adds a sprite animation driven by name
                        // prefix and frames per second. Either way loop, loopDelay, idleFrame and
                        // makePixelPerfect are required keys.
                        if (htAnim["simple"] == null || (bool)htAnim["simple"] == false)
                        {
                            CustomFrameAnimation cf = goEntry.AddComponent<CustomFrameAnimation>();
                            if (htAnim["AnimName"] != null) cf.AnimName = (string)htAnim["AnimName"];
                            cf.loop = (bool)htAnim["loop"];
                            cf.loopDelay = (float)(double)htAnim["loopDelay"];
                            cf.idleFrame = (int)(double)htAnim["idleFrame"];
                            cf.startFrame = (int)(double)htAnim["startFrame"];
                            cf.makePixelPerfect = (bool)htAnim["makePixelPerfect"];

                            // Frames are added in JSON order, each with its own display time.
                            ArrayList alFrames = htAnim["frames"] as ArrayList;
                            if (alFrames != null)
                            {
                                foreach (Hashtable htFrame in alFrames)
                                {
                                    CustomFrameAttributes cfa = new CustomFrameAttributes();

                                    cfa.spriteName = (string)htFrame["name"];
                                    cfa.frameTime = (float)(double)htFrame["time"];

                                    cf.Frames.Add(cfa);
                                }
                            }
                        }
                        else
                        {
                            // custom sprite animation
                            CustomSpriteAnimation ss = goEntry.AddComponent<CustomSpriteAnimation>();
                            ss.loop = (bool)htAnim["loop"];
                            ss.loopDelay = (float)(double)htAnim["loopDelay"];
                            ss.idleFrame = (int)(double)htAnim["idleFrame"];
                            ss.makePixelPerfect = (bool)htAnim["makePixelPerfect"];
                            ss.namePrefix = (string)htAnim["namePrefix"];
                            ss.framesPerSecond = (int)(double)htAnim["framesPerSecond"];
                        }
                    }
                }


                ArrayList alScripts = htEntry["scripts"] as ArrayList;
                if (alScripts != null)
                {
                    foreach (Hashtable htScript in alScripts)
                    {
                        // The component type is resolved from the script's name string; only
                        // CustomBGScroller receives a parameter from JSON.
                        Component compScript = goEntry.AddComponent(System.Type.GetType((string)htScript["name"]));

                        // custom bg scroller
                        if (compScript is CustomBGScroller)
                        {
                            ((CustomBGScroller)compScript).paramX = (float)(double)htScript["paramX"];
                        }
                    }
                }
            }
        }

        //***************************
        // Handle the GlobalOnEnables
        //***************************
        foreach (RoomItemSlot ris in _lUpgradeSlots)
        {
            // Checks each occupied slot's stored GlobalOnEnable table against the slot being
            // switched. This runs before SwitchSlot, so the table of the entry being switched in
            // only counts if it already occupied a slot.
            if (ris.ue == null) continue;
            if (ris.ue.htGlobalOnEnable == null) continue;

            HandleGlobalOnEnable(ue.slot, ris);
        }

        // Committed only after every object is built, so the tweens in SwitchSlot always have a
        // finished goPrimary.
        SwitchSlot(ue, bInitMode);

        //make sure we didn't screw up anything!
        if (bInitMode == false)
        {
            // The new occupant can be the trigger that moves children of other slots, so positions
            // are recomputed after each user switch.
            EnsureProperPositions();
        }
    }

    void SwitchItemOld(MenuItemUpgrades mi, bool bInitMode = false)
    {
    }

    /// <summary>
    /// For each tracked child with an "adjust" list, it starts from the base xPos/yPos, and each
    /// adjust entry whose triggerID equals any occupant's rowID overrides it, later matches
    /// winning. Example: base (10,20), adjusts trigger 5 to (30,20) and trigger 7 to (40,0);
    /// occupants 5 and 7 give (40,0), only 5 gives (30,20), neither restores (10,20).
    /// </summary>
    void EnsureProperPositions()
    {
        foreach (RoomItemSlot ris in _lUpgradeSlots)
        {
            if (ris.ue == null) continue;

            foreach (UpgradeEntry.ChildEntry ce in ris.ue.lChildren)
            {
                ArrayList alAdjustments = ce.ht["adjust"] as ArrayList;
                
                if (alAdjustments != null)
                {
                    float xPos = (float)(double)ce.ht["xPos"];
                    float yPos = (float)(double)ce.ht["yPos"];

                    foreach (Hashtable htAdjust in alAdjustments)
                    {
                        int triggerID = (int)(double)htAdjust["triggerID"];

                        foreach (RoomItemSlot ris2 in _lUpgradeSlots)
                        {
                            if (ris2.ue == null) continue;

                            if (ris2.ue.rowID == triggerID)
                            {
                                xPos = (float)(double)htAdjust["xPos"];
                                yPos = (float)(double)htAdjust["yPos"];

                                D.Log("AdjustItem {0} TriggerID: {1} hit on {2} Moving To {3}, {4}", ris.ue.name, triggerID, ris2.ue.name, xPos, yPos);
                                // Stops searching occupants after the first match; the outer loop
                                // still goes on to later adjust entries.
                                break;
                            }
                        }
                    }

                    D.Log("AdjustItem {0} Setting To {1}, {2}", ris.ue.name, xPos, yPos);
                    // Written whenever an adjust list exists, so a child returns to its base
                    // position once its trigger item leaves.
                    ce.go.transform.localPosition = new Vector3(xPos, yPos, 0f);
                }
            }
        }
    }

    public override void Clicked(object item)
    {
        base.Clicked(item);

        // An active entry that cannot be hidden is already in place, so clicking it does nothing.
        MenuItemUpgrades mi = (MenuItemUpgrades)item;

        if (mi.ue.isActive && !mi.ue.isHidable)
        {
            return;
        }

        if (mi.ue.slot == UpgradeSlot.ResetStart)
        {
            string content = "Are you sure you want to change everything back to it's starting look?\n\nNote: You will not lose anything you have unlocked.";

            PopupWindow.Instance.Show(PopupWindowStyle.Phone,
                                       "REVERT TO STARTING",
                                       content,
                                       mi.Icon.spriteName,
                                       "NOPE", string.Empty, "YES!",
                                       (btnID, btnStr) =>
                                       {
                                           // On button id 3, every entry's flags are cleared
                                           // through the backing fields, menu rows are refreshed,
                                           // and all are saved. ReloadRoom then rebuilds, so
                                           // InitActiveSlot falls back to each slot's free default
                                           // for the current era; unlocks are kept.
                                           if (btnID == 3)
                                           {
                                               foreach (UpgradeEntry ue in GameDB.Instance._dbUpgrade)
                                               {
                                                   ue._isActive = false;
                                                   ue._isHidden = false;
                                                   ue.UpdateMenuItems();
                                                   ue.Save();
                                               }
                                               ReloadRoom(true, true);
                                               SoundManager.Instance.OnRoomChange();
                                           }
                                       });
            return;
        }

        // Preview mode is entered before the switch so the room change can be seen.
        SmartPhone.Instance.PreviewMode();
        SwitchItem(mi.ue);

        AchievementSystem.Instance.OnSwitchRoomItem(mi.ue);
    }

    /// <summary>
    /// Needs the old object to exist, otherwise it warns and returns. It shrinks the old root to
    /// zero over one second, then destroys it and clears its references, and only then pops in the
    /// new entry, which stays inactive until that moment.
    /// </summary>
    void PopOutInItem(UpgradeEntry ueOld, UpgradeEntry ueNew)
    {
        if (ueOld.goPrimary == null)
        {
            D.LogW("PopOutInItem ueOld == null");
            return;
        }

        // A room-to-room switch plays its location sound at the start of the shrink; removing a
        // non-room item with no replacement plays a pop sound at the end.
        if (ueOld.slot == UpgradeSlot.Room && ueNew != null)
        {
            SoundManager.PlaySound(SoundName.switchLocations);
        }

        HOTween.To(ueOld.goPrimary.transform, 1f,
                                    new TweenParms().Prop("localScale", new Vector3(0f, 0f, 0f))
                                    .Ease(EaseType.EaseInElastic)
                                    .OnComplete(delegate()
                                    {
                                        Destroy(ueOld.goPrimary);
                                        ueOld.goPrimary = null;
                                        ueOld.lChildren.Clear();

                                        if (ueNew != null)
                                        {
                                            PopInItem(ueNew, true);
                                        }
                                        else if (ueOld.slot != UpgradeSlot.Room)
                                        {
                                            SoundManager.PlaySound(SoundName.POPMouth2);
                                        }
                                    }));
    }

    /// <summary>
    /// Requires the entry's objects to be built. It starts them at zero scale, activates them, and
    /// grows them to full size over one second with an elastic ease.
    /// </summary>
    void PopInItem(UpgradeEntry ueNew, bool bChained = false)
    {
        GameObject goClone = ueNew.goPrimary;
        goClone.transform.localScale = new Vector3(0f, 0f, 0f);
        goClone.SetActive(true);

        if (ueNew.slot != UpgradeSlot.Room)
        {
            SoundManager.PlaySound(SoundName.POPMouth1);
        }

        {
            //show a share if we have one
            EmailRewards.Instance.SpawnQueueShare(3f, false);
            // Each pop-in may queue a share and shows the row's character comment in a speech
            // bubble.
            SpeechBubble.Show(ueNew.row._charactercomment);
        }

        HOTween.To(goClone.transform, 1f,
                                    new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))
                                    .Ease(EaseType.EaseOutElastic)
                                    .OnComplete(delegate()
                                    {
                                    }));
    }

    /// <summary>
    /// Destroys every entry's objects and child records, then rebuilds all slots from saved flags
    /// in init mode, so nothing tweens. The position pass and sound are optional.
    /// </summary>
    public void ReloadRoom(bool bEnsurePos, bool bPlaySound)
    {
        List<UpgradeEntry> lEntries = GameDB.Instance._dbUpgrade;
        foreach (UpgradeEntry ue in lEntries)
        {
            if (ue.goPrimary != null)
            {
                Destroy(ue.goPrimary);
            }
            ue.goPrimary = null;
            ue.lChildren.Clear();
        }

        InitRoom();

        if(bEnsurePos)
        {
            EnsureProperPositions();
        }

        if (bPlaySound)
        {
            SoundManager.PlaySound(SoundName.switchLocations);
        }
    }

    public override void Init()
    {
        base.Init();

        Instance = this;

        // clear the current room
        InitRoom();

        // now initialize the list
        CreateItemList();
    }

    /// <summary>
    /// Runs two passes: first every slot gets its occupant, then the objects are built. Building
    /// waits because SwitchItem's GlobalOnEnable pass and SwitchSlot's lookup both read the full
    /// _lUpgradeSlots. Hidden occupants are recorded in their slot but not built.
    /// </summary>
    void InitRoom()
    {
        _lUpgradeSlots.Clear();
        foreach (UpgradeSlot slot in System.Enum.GetValues(typeof(UpgradeSlot)))
        {
            if (slot == UpgradeSlot.None) continue;
            if (slot == UpgradeSlot.ResetStart) continue;

            RoomItemSlot ris = new RoomItemSlot();
            ris.slotType = slot;
            ris.ue = InitActiveSlot(slot, true);
            _lUpgradeSlots.Add(ris);
        }

        foreach (RoomItemSlot ris in _lUpgradeSlots)
        {
            if (ris.ue != null && ris.ue.isHidden == false)
            {
                SwitchItem(ris.ue, true);
            }
        }
    }

    /// <summary>
    /// Returns the first entry in the slot flagged active or hidden, as saved state wins. Otherwise
    /// it returns the first entry of the current era with versionUnlock 0 and level at least 0, as
    /// the free default. It returns null if neither exists.
    /// </summary>
    UpgradeEntry InitActiveSlot(UpgradeSlot slotType, bool bInitMode)
    {
        List<UpgradeEntry> lUpgrades = GameDB.Instance._dbUpgrade;

        //First check for active items
        foreach (UpgradeEntry ue in lUpgrades)
        {
            if (ue.slot != slotType) continue; //ex: look for unlocked Desk Chairs ONLY

            if (ue.isActive || ue.isHidden)
            {
                return ue;
            }
        }

        //now check for UNACTIVATED items that are ***really*** free! (as opposed to cheatable)
        foreach (UpgradeEntry ue in lUpgrades)
        {
            if (ue.slot != slotType) continue; //ex: look for unlocked Desk Chairs ONLY
            if (ue.row._era != (int)EraManager.currentEra) continue;
            if (ue.versionUnlock != 0f) continue;
            if (ue.level < 0) continue;

            return ue;
        }

        return null;
    }

    /// <summary>
    /// The first row is a synthetic reset entry that is not in the database. After it come only
    /// current-era entries with a nonzero versionUnlock, so free defaults are never listed. Row
    /// names are zero-padded counters, for example "Upgrade_Item 000", then "Upgrade_Item 001".
    /// </summary>
    void CreateItemList()
    {
        int             curMenu = 0;
        List<UpgradeEntry> lEntries = PanelMain.Instance._ControllerGameDB._dbUpgrade;

        // The template is switched on while it is cloned, so the clones start active, and switched
        // off afterwards so the template itself stays hidden.
        goMenuItem.SetActive(true);

        GameObject goMenu;
        MenuItemUpgrades menuItem;

        UpgradeEntry ueReset = new UpgradeEntry();
        ueReset.name = "Revert to Starting Decor";
        ueReset.slot = UpgradeSlot.ResetStart;
        ueReset.isUnlocked = true;

        goMenu = QuameFen.ProperClone(goMenuItem, gridMenu.transform);
        goMenu.name = string.Format("Upgrade_Item {0:d3}", curMenu);
        menuItem = goMenu.GetComponent<MenuItemUpgrades>();
        menuItem.SetEntry(ueReset);
        menuItems.Add(menuItem);

        ueReset.legacyGameObject = null;

        curMenu++;

        foreach (UpgradeEntry ue in lEntries)
        {
            // few checks to make sure we got the right room
            if (ue.row._era != (int)EraManager.currentEra)
            {
                continue;
            }

            if (ue.versionUnlock == 0f)
            {
                continue;
            }

            goMenu = QuameFen.ProperClone(goMenuItem, gridMenu.transform);
            goMenu.name = string.Format("Upgrade_Item {0:d3}", curMenu);
            menuItem = goMenu.GetComponent<MenuItemUpgrades>();
            menuItems.Add(menuItem);

            SetEntry(menuItem, ue);
            ++curMenu;
        }

        EnsureProperPositions();

        goMenuItem.SetActive(false);
        // Asks the grid to lay out the new rows.
        gridMenu.repositionNow = true;
    }

    private void SetEntry(MenuItemUpgrades mi, UpgradeEntry ue)
    {
        mi.SetEntry(ue);
    }

    public void OnEraChange()
    {
        // Rebuilds the room for the new era before rebuilding the menu, which lists only that
        // era's entries.
        ReloadRoom(true, false);

        foreach (MenuItemUpgrades mi in menuItems)
        {
            // Each row is also removed from its entry's row list, so later UpdateMenuItems calls
            // do not reach destroyed rows.
            Destroy(mi.gameObject);
            mi.ue.menuItems.Remove(mi);
        }
        menuItems.Clear();
        uiScrollView.ResetPosition();

        CreateItemList();
        uiScrollView.ResetPosition();
    }

    #region Full View
    /// <summary>
    /// Returns early until the database is ready. The current tap value is shown from the float
    /// field when it is positive, otherwise from the big integer. It then fills either the
    /// max-version view or the current and next version with price.
    /// </summary>
    public void UpdateSoftwareDisplay()
    {
        PanelMain pMain = PanelMain.Instance;

        if(GameDB.isReady == false) return;

        double bonusModifier = PanelMain.Instance.GetBonusModifier(false);

        string bmBoost = string.Empty;

        //bitmith/tap formating stuff
        string displayEarning = string.Empty;
        if (pMain._fTapValue > 0f)
        {
            displayEarning = QuameFen.SizeSuffix((decimal)pMain._fTapValue, "{0:0.##}");
        }
        else
        {
            displayEarning = QuameFen.SizeSuffixBig(pMain._biTapValue, "{0:0.##}");
        }

        //***********************
        //MAX VERSION SOFTWARE
        //***********************
        if (pMain._softwareVersion.id + 1 >= pMain._ControllerGameDB._dbVersions.Count)
        {
            labelBMName.text = string.Format("\nBitMiner v.{0:0.0} (MAX)", pMain._softwareVersion.Version);
            labelBMPrice.text = "n/a";
            labelBMValue.text = string.Empty;
            goUpgradeButton.SetActive(false);

            labelBMEarning.text = string.Format("Earns {0}/tap", displayEarning);

            labelFVLevel.text = string.Format("\n\n\nCURRENT VERSION: [00FF00]{0:0.0}[FFFFFF]\n\nEarning: [00FF00]{1}/tap{2}[FFFFFF]\n\nFULLY UPGRADED!",
                                                pMain._softwareVersion.Version, displayEarning, bmBoost);

            goFVButtonUpgrade.gameObject.SetActive(false);
            labelFVLevelCost.gameObject.SetActive(false);
            labelFVButtonUpgrade.gameObject.SetActive(false);

            goBMPriceParent.gameObject.SetActive(false);
            sprButtonHelp.gameObject.SetActive(false);
            return;
        }
        //***********************

        //***********************
        //normal version software
        //***********************
        goUpgradeButton.SetActive(true);

        goFVButtonUpgrade.gameObject.SetActive(true);
        labelFVLevelCost.gameObject.SetActive(true);
        labelFVButtonUpgrade.gameObject.SetActive(true);

        sprButtonHelp.gameObject.SetActive(true);

        // Indexing id + 1 stays in range here because the max case has already returned.
        SoftwareEntry nextVersion = pMain._ControllerGameDB._dbVersions[pMain._softwareVersion.id + 1];

        labelBMName.text = string.Format("BitMiner v.{0:0.0}", pMain._softwareVersion.Version);

        labelBMPrice.text = QuameFen.SizeSuffixBig(nextVersion.price, "{0:0.##}");

        //earning
        string nextEarning = string.Empty;
        // The next earning is scaled by the bonus modifier; small values use the float path with a
        // " b" suffix, and large ones go through BigFloat and back to a big integer.
        if (nextVersion.fValue > 0f)
        {
            nextEarning = string.Format("{0:0.##} b", nextVersion.fValue * bonusModifier);
        }
        else
        {
            BigNum2.BigFloat BFvalue = BF.FromBigInt(nextVersion.biValue);

            System.Numerics.BigInteger biValue = BF.ToBigInt(BFvalue * BF.num(bonusModifier));

            nextEarning = QuameFen.SizeSuffixBig(biValue, "{0:0.##}");
        }

        labelBMEarning.text = string.Format("Earns {0}/tap\nNext: {1}/tap", displayEarning, nextEarning);

        //Upgrade cost
        labelFVLevel.text = string.Format("CURRENT VERSION: [00FF00]{0:0.0}[FFFFFF]\r\nEarning: [00FF00]{1}/tap{4}[FFFFFF]\r\n\r\nNext Version: {3:0.0}\r\n{2}/tap{4}",
                                            pMain._softwareVersion.Version, displayEarning, nextEarning, nextVersion.Version, bmBoost);

        labelFVLevelCost.text = string.Format("Price: {0}", QuameFen.SizeSuffixBig(nextVersion.price, "{0:0.##}"));
    }

    /// <summary>
    /// Places the panel one background width to the right of the background and slides it to zero
    /// over half a second. Any running tween with the same id is killed first, so a quick open and
    /// close do not fight.
    /// </summary>
    public void FullView_Show()
    {
        GameObject go = FullViewBG.gameObject;

        FullView.gameObject.SetActive(true);
        isFullViewVisible = true;

        Vector3 backPos = Background.transform.localPosition;

        FullViewBG.SetDimensions((int)Background.localSize.x, (int)Background.localSize.y);

        go.transform.localPosition = new Vector3(backPos.x + Background.localSize.x, 0f, 0f);

        HOTween.Kill("FullViewAnimation");
        HOTween.To(go.transform, 0.5f, new TweenParms().Prop("localPosition", Vector3.zero)
                       .Ease(EaseType.EaseOutQuint).Id("FullViewAnimation"));
    }

    /// <summary>
    /// Animated close slides the panel off to the right, then deactivates it. Non-animated close
    /// only moves it off-screen and leaves it active; OnEnable deactivates it on the next open.
    /// </summary>
    public void FullView_Close(bool animate)
    {
        GameObject go = FullViewBG.gameObject;

        isFullViewVisible = false;

        if (animate)
        {
            Vector3 backPos = Background.transform.localPosition;

            HOTween.Kill("FullViewAnimation");
            HOTween.To(go.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(backPos.x + Background.localSize.x, 0f, 0f))
                           .Ease(EaseType.EaseOutQuint).Id("FullViewAnimation").
                           OnComplete(delegate()
            {
                FullView.gameObject.SetActive(false);
            }));
        }
        else
        {
            Vector3 backPos = Background.transform.localPosition;

            go.transform.localPosition = new Vector3(backPos.x + Background.localSize.x, 0f, 0f);
        }
    }

    public void Click_FullView_Back()
    {
        FullView_Close(true);
    }

    public void Click_JumpToTop()
    {
        uiScrollView.ResetPosition();
    }

    /// <summary>
    /// Plays an error sound when already at max; otherwise it buys the next version and, on
    /// success, shows the coin effect, refreshes the labels and checks unlocks.
    /// </summary>
    public void Click_Bitminer_Upgrade()
    {
        PanelMain pMain = PanelMain.Instance;

        if (pMain._softwareVersion.id + 1 >= pMain._ControllerGameDB._dbVersions.Count)
        {
            SoundManager.PlaySound(SoundName.UIError);
            return;
        }

        SoftwareEntry se = pMain._ControllerGameDB._dbVersions[pMain._softwareVersion.id + 1];

        if (PanelMain.Instance.Software_Buy(se))
        {
            PanelMain.Instance.ParticleCoinBuy(sprCoinPrice.gameObject);
            UpdateSoftwareDisplay();

            CheckNewUnlocks();
        }
    }

    /// <summary>
    /// Skips entries whose versionUnlock is below 1, which covers the reset row and the free
    /// defaults. The first locked entry the current version reaches is unlocked, saved and
    /// announced, then the method returns, so each call shows at most one popup. With
    /// DebugFastUpgrade, every reached entry is unlocked with no popup.
    /// </summary>
    public void CheckNewUnlocks()
    {
        PanelMain pMain = PanelMain.Instance;

        UpgradeEntry ueScroll = null;
        foreach (MenuItemUpgrades mi in menuItems)
        {
            UpgradeEntry ue = mi.ue;
            if (ue.versionUnlock < 1f) continue;

            if (pMain._softwareVersion.Version >= ue.versionUnlock && ue.isUnlocked == false)
            {
                //unlock it!
                ue.isUnlocked = true;
                ue.Save();

                ueScroll = ue;

                //notify
                if (GameVars.Instance.DebugFastUpgrade) continue;

                // Captured for the callback, so GO scrolls to the row of the entry announced.
                MenuItemUpgrades miUnlock = mi;
                string content = "Congratulations!!! You have unlocked a new room upgrade:\n[00FF00]" + ue.name + "[FFFFFF]\n\nYou can now SWITCH to it from the Upgrades list!";

                SoundManager.PlaySound(SoundName.fanfare2);

                PopupWindow.Instance.Show(PopupWindowStyle.RoomUpgrade,
                                           "UNLOCKED UPGRADE",
                                           content,
                                           ue.icon,
                                           "BACK", string.Empty, "GO!",
                                           (btnID, result) =>
                                           {
                                               if (btnID == 3)
                                               {
                                                   FullView_Close(false);
                                                   if (ueScroll != null)
                                                   {
                                                       // The scroll view is moved and its clip offset is
                                                       // moved the opposite way by the same amount, so the
                                                       // clip stays lined up. Example: row at y -100 gives
                                                       // fMove 328, position y 1002 and clip offset -328.
                                                       float fMove = 228f - miUnlock.transform.localPosition.y;

                                                       ScrollView.transform.localPosition = new Vector3(0f, 660f + 14f + fMove, 0f);
                                                       ScrollView.clipOffset = new Vector2(0f, -fMove);
                                                   }
                                               }
                                           });
                return;
            }
        }
    }
    #endregion
}
