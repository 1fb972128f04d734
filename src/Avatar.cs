/*
 * Runs the player's avatar and its customizer screen. It keeps the gender, a style index for each
 * part and a palette index for each color. It turns these into sprite names and tints on every
 * AvatarGroup, and loads and saves them through MySettings. Start and Click_Cancel call
 * ReloadAvatar, which loads the stored values and then rebuilds every part through SetGender and
 * SetTypeFrames. The hair pass of SetTypeFrames recomputes baldness and reapplies all tints
 * through SetColors. Customizer taps reach Avatar_Adjust, HairClicked, Click_Random and
 * Click_Save, which change the indices, redraw the parts and persist them. The class also swaps
 * idle and typing poses and gates its tap collider on the idle timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Timers;


/// <summary>
/// Awake publishes the live instance through the static Instance field, so other code reaches the
/// avatar without a scene reference.
/// </summary>
public class Avatar : MonoBehaviour 
{
    public UIGrid ButtonGrid;
    /// <summary>
    /// Shown by StartCustomizer only when saving costs Hb.
    /// </summary>
    public UIButton ButtonCancel;
    public UIButton ButtonRandom;
    /// <summary>
    /// Passed to HyperbitSpend when a paid save is confirmed.
    /// </summary>
    public UIButton ButtonSave;

    /// <summary>
    /// Only one of these three pose objects is active at a time; CharacterTypingSetSpeed turns off
    /// the other two before it enables the chosen one.
    /// </summary>
    public GameObject _CharIdle;
    public GameObject _CharTypeNormal;
    public GameObject _CharTypeFast;

    /// <summary>
    /// SetGender moves this sprite, to (-3,2,0) for male and (-3,3,0) for female.
    /// </summary>
    public UISprite _sprHairFast = null;        // Shortcut to hair sprite on typer.

    public UILabel _LabelCharName;	// The Char's name

    /// <summary>
    /// Root of the customizer UI; active only between StartCustomizer and CloseCustomizer.
    /// </summary>
    public GameObject _AvatarCustomizer;

    public GameObject _HatChooser;
    public GameObject _GlassesChooser;
    /// <summary>
    /// SetGender shows this chooser for male avatars and hides it for female ones.
    /// </summary>
    public GameObject _FacialHairChooser;

    // Spritebundle stuff below. When an Avatar is created from spritebundle, each of these pieces of characters are an atlas that corresponds with a specific bundle.
    public AvatarGroup[] Avatars;   // This is the group of pieces associated with a specific sprite atlas.

    /// <summary>
    /// Static, so all instances share it; a request equal to the current speed returns at once.
    /// </summary>
    public static CharacterTypingSpeed _CurrentCharacterTypingSpeed;

    /// <summary>
    /// Current tints, recomputed by SetColors from the palette index fields below.
    /// </summary>
    public Color ColorHair;
    public Color ColorShirt;
    public Color ColorBody;

    // Possible colors.
    public Color[] ColorsHair;
    /// <summary>
    /// Palette lookups wrap within Length in Avatar_Adjust, so each index stays in 0..Length-1
    /// while buttons cycle it.
    /// </summary>
    public Color[] ColorsShirt;
    public Color[] ColorsSkin;


    /// <summary>
    /// Not serialized, so its value comes from the field default or from LoadAvatar.
    /// </summary>
    [NonSerialized]
    public AvatarGender Gender = AvatarGender.male;
    [Serializable]
    public class AvatarGroup
    {
        /// <summary>
        /// SetColors tints only Hair, Hands, Body, Shirt and FacialHair; Hat, Glasses and HairExtra
        /// only have their sprite names changed.
        /// </summary>
        public UISprite Hair;
        public UISprite Hands;
        public UISprite Body;
        public UISprite Shirt;
        public UISprite FacialHair;
        public UISprite Hat;
        public UISprite Glasses;
        /// <summary>
        /// Gets the hair sprite name plus "-Extra" in SetTypeFrames.
        /// </summary>
        public UISprite HairExtra;            // HAIR ONLY: Having this channel so all hair types can have some details on top separately.
    }



    /// <summary>
    /// SaveChanges refuses to save while the name is still "Player" or empty.
    /// </summary>
    [NonSerialized]
    public string CharName = "Player";

    public UISprite _NakedMan;
    public UISprite _NakedWoman;

    /// <summary>
    /// Indices into ColorsHair, ColorsSkin and ColorsShirt; facial hair also indexes ColorsHair.
    /// </summary>
    int _HairColor = 0;
    int _SkinColor = 0;
    int _ShirtColor = 0;
    int _FacialHairColor = 0;

    /// <summary>
    /// Style counts per gender; hair and shirt styles are numbered 1..count.
    /// </summary>
    int _MaleHairTypes = 10;          // Male hairstyles before extended work.
    int _MaleShirtTypes = 8;
    int _FemaleHairTypes = 8;
    int _FemaleShirtTypes = 8;

    /// <summary>
    /// Copied from the male or female counts by SetGender; the wrap-around in Avatar_Adjust,
    /// HairClicked and Click_Random uses these.
    /// </summary>
    int _HairTypes;
    int _ShirtTypes;

    /// <summary>
    /// Facial hair runs 0..6, where 0 is none.
    /// </summary>
    int _FacialHairTypes = 6;         // NOTE: These are CUSTOMIZABLE facial hair types ONLY. Kept uniform for sprite atlas reasons.

    /// <summary>
    /// Hats run 0..22 and glasses 0..10, where 0 is none; their sprite names use two digits, e.g.
    /// hat 7 gives "CharHat07".
    /// </summary>
    int _HatTypes = 22;
    int _GlassesTypes = 10;


    /// <summary>
    /// The current selection for each part, read by SetTypeFrames to build sprite names.
    /// </summary>
    int _HairType = 1;
    int _ShirtType = 1;
    int _FacialHairType = 0;
    int _HatType = 0;
    int _GlassesType = 0;

    // Hats only fit under short hair, so remember the ones we like when testing random avatar combos.

    List<int> _MaleHairForHats = new List<int>() { 2, 6, 7, 8 };
    /// <summary>
    /// Allowed hair styles while a hat is on (_HatType &gt; 0); every entry must lie within that
    /// gender's hair count or the loops in HairClicked never end.
    /// </summary>
    List<int> _FemaleHairForHats = new List<int>() { 3, 4, 5, 6, 7 };

    // Like the hair for hats, some shirts look stupid with this color range, so remember them for random avatar combos.
    List<int> _MaleShirtNoColor = new List<int>() { 7, 8 };
    /// <summary>
    /// Shirts in these lists get shirt color 45 from CheckShirtColor.
    /// </summary>
    List<int> _FemaleShirtNoColor = new List<int>() { 7, 8 };

    /// <summary>
    /// Gender word placed into hair and shirt sprite names; SetGender overwrites it, so the initial
    /// value matters only before that runs.
    /// </summary>
    string _genderString = "Female";

    /// <summary>
    /// Set by the hair pass of SetTypeFrames; while true, the hair is tinted with the skin color
    /// and the hair color buttons do nothing.
    /// </summary>
    bool isBald = false;

    [NonSerialized]
    public bool isCustomizerOpen = false;

    /// <summary>
    /// Chosen by StartCustomizer; decides whether Click_Save asks for Hb.
    /// </summary>
    bool _bChargeToSave;

    #region Singleton
    public static Avatar Instance = null;
    #endregion

    /// <summary>
    /// Besides publishing Instance, this hides the customizer and both naked-body sprites, and
    /// hooks the name filter into the label's UIInput.
    /// </summary>
    void Awake()
    {
        Instance = this;
        _AvatarCustomizer.SetActive(false);
        _NakedWoman.gameObject.SetActive(false);
        _NakedMan.gameObject.SetActive(false);

        _LabelCharName.GetComponent<UIInput>().onValidate = this.OnValidateName;
    }

    /// <summary>
    /// Called for each typed character: returning ch accepts it, returning (char)0 drops it. ca is
    /// the character at pos and cb the one after, both clamped into the text. With empty text, ca
    /// is ' ' and cb is '\n', so a name can't start with a space or an apostrophe. With "Jo" and
    /// pos 2, both clamp to index 1, giving 'o'.
    /// </summary>
    public char OnValidateName(string text, int pos, char ch)
    {
        // We are going to provide filtering for when the user is typing into the name input field.
        char ca = (text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : ' ');
        char cb = (text.Length > 0 ? text[Mathf.Clamp(pos + 1, 0, text.Length - 1)] : '\n');

        // Allow letters regardless of the case.
        if (ch >= 'A' && ch <= 'Z') return ch;

        if (ch >= 'a' && ch <= 'z') return ch;

        // Numbers are always fine
        if (ch >= '0' && ch <= '9') return ch;

        // We allow spaces and single quotes only if the next logical character will be appropriate afterwards.
        if (ch == '\'')
        {
            // An apostrophe is accepted only if the name has none yet and it does not sit next to
            // a space or another apostrophe.
            if (ca != ' ' && ca != '\'' && cb != '\'' && !text.Contains("'"))
                return ch;
        }
        else if (ch == ' ' && ca != ' ' && ca != '\'' && cb != ' ' && cb != '\'')
            return ch;

        // Any other character is rejected, as is a space or apostrophe that failed its checks.
        return (char)0;
    }

    //==============================================================================
    // INITIALIZE.
    //
    //==============================================================================
    void Start()
    {
        // Initialize with whatever these are now.
        _ShirtColor = 42;
        _HairColor = 4;
        _FacialHairColor = 4;
        _SkinColor = 1;

        // The values set above act as fallbacks: LoadAvatar passes each current field to
        // MySettings.Load as the default when nothing is stored.
        ReloadAvatar();
        CharacterTypingSetSpeed(CharacterTypingSpeed.idle);     // Turn on the idle animation first!

        // Runs after the load, so debug mode replaces the shown name even when one was saved.
        if (GameVars.Instance.DebugMode) _LabelCharName.text = "Surreal";
    }

    /// <summary>
    /// Passing false to SetGender keeps the indices just loaded instead of resetting them to the
    /// gender's defaults.
    /// </summary>
    public void ReloadAvatar()
    {
        LoadAvatar();
        SetGender(Gender, false);
    }

    //================================================================================
    // SET COLORS OF AVATAR PARTS.
    //
    //================================================================================
    void SetColors()
    {

        // No clamping here, so every index must already be inside its palette.
        ColorShirt = ColorsShirt[_ShirtColor];
        ColorBody = ColorsSkin[_SkinColor];
        ColorHair = ColorsHair[_HairColor];
        Color colorFacial = ColorsHair[_FacialHairColor];

        // Send these values to all of our spritebundle channels, these group references persist even when a bundle is closed.

        foreach (AvatarGroup ag in Avatars)
        {
            // A bald style shows the scalp, so the hair sprite takes the skin tint.
            if (isBald) ag.Hair.color = ColorBody;
            else ag.Hair.color = ColorHair;
            ag.Hands.color = ColorBody;
            ag.Body.color = ColorBody;
            ag.Shirt.color = ColorShirt;
            ag.FacialHair.color = colorFacial;
        }

    }

    /// <summary>
    /// With bSetDefaults true (the gender button), colors and hair, shirt and facial hair styles
    /// reset; hat and glasses are always kept. fromGender and toGender drive the text swap in
    /// SetGenderFrames.
    /// </summary>
    void SetGender(AvatarGender gender, bool bSetDefaults)
    {
        Gender = gender;
        String fromGender, toGender;

        if (Gender == AvatarGender.male)
        {
            _FacialHairChooser.SetActive(true);

            fromGender = "Female";
            toGender = "Male";

            _HairTypes = _MaleHairTypes;
            _ShirtTypes = _MaleShirtTypes;

            _sprHairFast.transform.localPosition = new Vector3(-3, 2, 0);

            if (bSetDefaults)
            {
                // Male defaults are shirt color 42, hair 4 and skin 1; the female branch differs
                // only in shirt color 44.
                _ShirtColor = 42;
                _HairColor = 4;
                _SkinColor = 1;
            }

        }


        else
        {

            _FacialHairChooser.SetActive(false);

            fromGender = "Male";
            toGender = "Female";

            _HairTypes = _FemaleHairTypes;
            _ShirtTypes = _FemaleShirtTypes;

            _sprHairFast.transform.localPosition = new Vector3(-3, 3, 0);

            if (bSetDefaults)
            {
                _ShirtColor = 44;
                _HairColor = 4;
                _SkinColor = 1;
            }

        }

        _genderString = toGender;

        if (bSetDefaults)
        {
            _HairType = 1;
            _ShirtType = 1;
            _FacialHairType = 0;
        }

        // Hands and Body change gender only through this text swap; SetTypeFrames below rebuilds
        // Hair and Shirt names from _genderString anyway.
        foreach (AvatarGroup ag in Avatars)
        {

            SetGenderFrames(ag.Hair, fromGender, toGender);
            SetGenderFrames(ag.Hands, fromGender, toGender);
            SetGenderFrames(ag.Body, fromGender, toGender);
            SetGenderFrames(ag.Shirt, fromGender, toGender);

        }

        

        // Hair goes last because its pass recomputes isBald and calls SetColors, which reapplies
        // the tints after all other parts are renamed.
        SetTypeFrames(AvatarItemType.Shirt);
        SetTypeFrames(AvatarItemType.FacialHair);
        SetTypeFrames(AvatarItemType.Hat);
        SetTypeFrames(AvatarItemType.Glasses);
        SetTypeFrames(AvatarItemType.Hair);     // Forces swap to idle animation here.


    }

    /// <summary>
    /// Builds the sprite name "Char" + gender word + part name + index for each group and writes it
    /// to the sprite and its animation frames. For example, female hair 3 gives "CharFemaleHair3",
    /// and hat 7 gives "CharHat07" with no gender word. A sprite whose current name contains "Fast"
    /// keeps that suffix.
    /// </summary>
    private void SetTypeFrames(AvatarItemType itemType)
    {
        // First setup the spritebundle channels, then do the default handling.

        UISprite uiSpr = null;
        UISprite uiSpr2 = null;
        string avatarPartName = itemType.ToString();

        int itemTypeValue = 0;
        string spriteName;
        string customValueString = string.Empty;

        // Hat and glasses sprites have no gender variant, so for them the gender word is left out.
        bool noGenderLabel = false;


        foreach (AvatarGroup ag in Avatars)
        {
            switch (itemType)
            {
                case AvatarItemType.Hair:
                    uiSpr = ag.Hair;
                    uiSpr2 = ag.HairExtra;
                    itemTypeValue = this._HairType;
                    break;
                case AvatarItemType.Shirt:
                    uiSpr = ag.Shirt; itemTypeValue = this._ShirtType;
                    break;
                case AvatarItemType.FacialHair:
                    uiSpr = ag.FacialHair;
                    itemTypeValue = this._FacialHairType;
                    break;
                case AvatarItemType.Hat:
                    uiSpr = ag.Hat;
                    itemTypeValue = this._HatType;
                    noGenderLabel = true;
                    break;
                case AvatarItemType.Glasses:
                    uiSpr = ag.Glasses;
                    itemTypeValue = this._GlassesType;
                    noGenderLabel = true;
                    break;
            }

            // A group without a sprite for this part is skipped.
            if (uiSpr == null) continue;

            string hatMissing = noGenderLabel ? string.Empty : _genderString;

            // D2 pads to two digits, used only for hat and glasses.
            customValueString = noGenderLabel ? string.Format( "{0:D2}" , itemTypeValue) : itemTypeValue.ToString();

            // Default spritename setup.
            spriteName = String.Format("Char{0}{2}{1}", hatMissing, customValueString, avatarPartName);

            // Fastest custom case.
            if (uiSpr.spriteName.Contains("Fast")) spriteName += "Fast";

            // Set the new default spritename.
            uiSpr.spriteName = spriteName;

            // Set the extra sprite if it exists.
            if (uiSpr2 != null) uiSpr2.spriteName = spriteName + "-Extra";

            // Animated sprites also get every frame renamed; frames whose old name contains "Idle"
            // keep that suffix. The sprite then shows whatever frame the animation is currently
            // on, so the change appears mid-animation.
            CustomFrameAnimation cfa = uiSpr.GetComponent<CustomFrameAnimation>();
            if (cfa != null)
            {
                foreach (CustomFrameAttributes cfrm in cfa.Frames)
                {
                    spriteName = String.Format("Char{0}{2}{1}", hatMissing, customValueString, avatarPartName);
                    if (cfrm.spriteName.Contains("Idle")) spriteName += "Idle";
                    cfrm.spriteName = spriteName;
                }
                // Logic stuff for Changing the spriteName for each sprite, depending on Sex, Part, and Type #.
                // We're getting the current name the animation class is set to, which is now different due to _HairType changes.
                uiSpr.spriteName = cfa.GetCurrentSpriteName();
            }

            if (uiSpr2 != null)
            {
                cfa = uiSpr2.GetComponent<CustomFrameAnimation>();
                if (cfa != null)
                {
                    // NOTE: There probably won't be an extra frame animation, this is mostly just recycled code.
                    foreach (CustomFrameAttributes cfrm in cfa.Frames)
                    {
                        spriteName = String.Format("Char{0}{2}{1}", hatMissing, customValueString, avatarPartName);
                        if (cfrm.spriteName.Contains("Idle")) spriteName += "Idle";
                        cfrm.spriteName = spriteName + "-Extra";
                    }

                    uiSpr2.spriteName = cfa.GetCurrentSpriteName();
                }
            }
        }


        // Colors need to be reset when changing hairstyle.
        if (itemType == AvatarItemType.Hair)
        {
            isBald = false;

            // Female hair style 5 and male hair style 6 are the bald styles.
            if (Gender == AvatarGender.female && _HairType == 5)
            {
                isBald = true;
            }
            if (Gender == AvatarGender.male && _HairType == 6)
            {
                isBald = true;
            }

            SetColors();
        }

        // When a hat is chosen, have to have a hairstyle that fits.
        if (itemType == AvatarItemType.Hat && _HatType > 0)
        {
            if (Gender == AvatarGender.female)
            {
                if (_FemaleHairForHats.Contains(_HairType) == false)
                {
                    _HairType = _FemaleHairForHats.PickRandom();
                    SetTypeFrames(AvatarItemType.Hair);
                }
            }
            else
            {
                if (_MaleHairForHats.Contains(_HairType) == false)
                {
                    _HairType = _MaleHairForHats.PickRandom();
                    SetTypeFrames(AvatarItemType.Hair);
                }
            }
        }
    }





    //================================================================================
    // SET GENDER FOR SPRITE
    //
    //================================================================================
    void SetGenderFrames(UISprite spr, string fromGender, string toGender)
    {

        // Plain substring replace: a name that lacks fromGender is left as it is.
        spr.spriteName = spr.spriteName.Replace(fromGender, toGender);

        CustomFrameAnimation cfa = spr.GetComponent<CustomFrameAnimation>();
        if (cfa != null)
        {
            foreach (CustomFrameAttributes cfrm in cfa.Frames)
            {
                cfrm.spriteName = cfrm.spriteName.Replace(fromGender, toGender);
            }
        }
    }


    /// <summary>
    /// Activates the matching pose object and starts or stops the typing loops. It then calls Reset
    /// on every CustomFrameAnimation under this object so the new pose's animations start together.
    /// </summary>
    public void CharacterTypingSetSpeed(CharacterTypingSpeed cts)
    {

        if (cts == _CurrentCharacterTypingSpeed) return; // No need to reset anything..anim already in progress.

        _CurrentCharacterTypingSpeed = cts;


        if (cts != CharacterTypingSpeed.fast) _CharTypeFast.SetActive(false);
        if (cts != CharacterTypingSpeed.normal) _CharTypeNormal.SetActive(false);
        if (cts != CharacterTypingSpeed.idle) _CharIdle.SetActive(false);

        switch (cts)
        {
            case CharacterTypingSpeed.idle:
                SoundManager.StopSound(SoundName.TypingNormal);
                SoundManager.StopSound(SoundName.TypingFast);
                _CharIdle.SetActive(true);
                break;
            case CharacterTypingSpeed.normal:
                SoundManager.StopSound(SoundName.TypingFast);
                SoundManager.PlaySound(SoundName.TypingNormal, 1f, 1f);
                _CharTypeNormal.SetActive(true);
                break;
            case CharacterTypingSpeed.fast:
                SoundManager.StopSound(SoundName.TypingNormal);
                SoundManager.PlaySound(SoundName.TypingFast, 1f, 1f);
                _CharTypeFast.SetActive(true);
                break;
        }


        // Includes inactive children only if GetComponentsInChildren is told to, so this reaches
        // the animations under whichever pose object is active.
        CustomFrameAnimation[] cfas = GetComponentsInChildren<CustomFrameAnimation>();
        foreach (CustomFrameAnimation cfa in cfas)
        {
            cfa.Reset();
        }
    }


    /// <summary>
    /// For shirts in the no-color lists, the shirt color index is forced to 45 and the tints
    /// reapplied. The player can still change the color afterwards with the shirt color buttons.
    /// </summary>
    private void CheckShirtColor()
    {
        // Contingency where some shirt variations have to always be a rogue color when swapped to randomly.
        if (Gender == AvatarGender.female)
        {
            if (_FemaleShirtNoColor.Contains(_ShirtType))
            {
                _ShirtColor = 45;
                SetColors();
            }
        }
        if (Gender == AvatarGender.male)
        {
            if (_MaleShirtNoColor.Contains(_ShirtType))
            {
                _ShirtColor = 45;
                SetColors();
            }
        }
    }



    //================================================================================
    // ADJUST AVATAR PARTS.
    //
    //================================================================================
    public void Avatar_Adjust(GameObject go)
    {
        // Dispatches on the name of the tapped sprite. Color indices wrap at both ends of their
        // palette; hair and shirt styles wrap within 1..count, and facial hair, hat and glasses
        // within 0..count. For example, HatLeft at 0 gives -1, which wraps to 22.
        UISprite sprTapped = go.GetComponent<UISprite>();
        switch (sprTapped.name)
        {
            case "Gender":
                // Switching gender always applies that gender's defaults.
                if (Gender == AvatarGender.female) SetGender(AvatarGender.male, true);
                else SetGender(AvatarGender.female, true);
                break;
            case "HairUp":
                // Ignored while the hair is bald, since the hair then wears the skin tint.
                if ( isBald ) break;
                _HairColor--;
                if (_HairColor < 0) _HairColor = ColorsHair.Length - 1;
                SetColors();
                break;
            case "HairDown":
                if (isBald) break;
                _HairColor++;
                if (_HairColor > ColorsHair.Length - 1) _HairColor = 0;
                SetColors();
                break;

            case "HairLeft":
                HairClicked(-1);
                break;
            case "HairRight":
                HairClicked(1);
                break;

            case "ShirtLeft":
                _ShirtType--;
                if (_ShirtType < 1) _ShirtType = _ShirtTypes;
                SetTypeFrames(AvatarItemType.Shirt);
                // Run after the frames change so the forced color matches the new shirt.
                CheckShirtColor();
                break;
            case "ShirtRight":
                _ShirtType++;
                if (_ShirtType > _ShirtTypes) _ShirtType = 1;
                SetTypeFrames(AvatarItemType.Shirt);
                CheckShirtColor();
                break;
            case "ShirtUp":
                _ShirtColor--;
                if (_ShirtColor < 0) _ShirtColor = ColorsShirt.Length - 1;
                SetColors();
                break;
            case "ShirtDown":
                _ShirtColor++;
                if (_ShirtColor > ColorsShirt.Length - 1) _ShirtColor = 0;
                SetColors();
                break;
            case "SkinLeft":
                _SkinColor--;
                if (_SkinColor < 0) _SkinColor = ColorsSkin.Length - 1;
                SetColors();
                break;
            case "SkinRight":
                _SkinColor++;
                if (_SkinColor > ColorsSkin.Length - 1) _SkinColor = 0;
                SetColors();
                break;
            case "FaceLeft":
                _FacialHairType--;
                if (_FacialHairType < 0) _FacialHairType = _FacialHairTypes;
                SetTypeFrames(AvatarItemType.FacialHair);
                break;
            case "FaceRight":
                _FacialHairType++;
                if (_FacialHairType > _FacialHairTypes) _FacialHairType = 0;
                SetTypeFrames(AvatarItemType.FacialHair);
                break;
            case "FaceUp":
                _FacialHairColor--;
                if (_FacialHairColor < 0) _FacialHairColor = ColorsHair.Length - 1;
                SetColors();
                break;
            case "FaceDown":
                _FacialHairColor++;
                if (_FacialHairColor > ColorsHair.Length - 1) _FacialHairColor = 0;
                SetColors();
                break;
            case "HatLeft":
                _HatType--;
                if (_HatType < 0) _HatType = _HatTypes;
                SetTypeFrames(AvatarItemType.Hat);
                break;
            case "HatRight":
                _HatType++;
                if (_HatType > _HatTypes) _HatType = 0;
                SetTypeFrames(AvatarItemType.Hat);
                break;
            case "GlassesLeft":
                _GlassesType--;
                if (_GlassesType < 0) _GlassesType = _GlassesTypes;
                SetTypeFrames(AvatarItemType.Glasses);
                break;
            case "GlassesRight":
                _GlassesType++;
                if (_GlassesType > _GlassesTypes) _GlassesType = 0;
                SetTypeFrames(AvatarItemType.Glasses);
                break;
            // Any button name not handled above is logged and reported with a popup.
            default:
                D.Log("Clicked: " + go.name);
                PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "DEBUG", "Not yet implemented.");
                break;
        }
    }

    /// <summary>
    /// Steps the hair style by one in the given direction, wrapping within 1.._HairTypes. While a
    /// hat is on, it keeps stepping until it reaches a style in that gender's hat list. For
    /// example, male hair 2 stepped right goes 3, 4, 5, 6 and stops at 6. list stays null without a
    /// hat, but it is read only when _HatType &gt; 0.
    /// </summary>
    void HairClicked(int direction)
    {
        // Have to have a hairstyle that fits for hats. The logic here sees if it should do it's work.

        List<int> list = null;

        if (_HatType > 0)
        {
            if (Gender == AvatarGender.female)
            {
                list = _FemaleHairForHats;
            }
            else
            {
                list = _MaleHairForHats;
            }
        }

        if (direction > 0)
        {
            _HairType++;
            if (_HairType > _HairTypes) _HairType = 1;

            if (_HatType > 0)
            {
                while (list.Contains(_HairType) == false )
                {
                    _HairType++;
                    if (_HairType > _HairTypes) _HairType = 1;
                }
            }
            
            SetTypeFrames(AvatarItemType.Hair);
        }
        else
        {
            _HairType--;
            if (_HairType < 1) _HairType = _HairTypes;
            
            if (_HatType > 0)
            {
                while (list.Contains(_HairType) == false)
                {
                    _HairType--;
                    if (_HairType < 1) _HairType = _HairTypes;
                }
            }


             SetTypeFrames(AvatarItemType.Hair);
        }

    }




    //================================================================================
    // RANDOM.
    //
    //================================================================================
    public void Click_Random()
    {
        // Range with int arguments excludes the upper bound, so skin skips the last five palette
        // entries and hair the last fourteen, while any shirt color can come up.
        _SkinColor = UnityEngine.Random.Range(0, ColorsSkin.Length - 5);        // Don't pick alien maybe.
        _HairColor = UnityEngine.Random.Range(0, ColorsHair.Length - 14);
        _ShirtColor = UnityEngine.Random.Range(0, ColorsShirt.Length);          // Always pick any color.

        // Styles start at 1, hence the +1 on the exclusive bound.
        _HairType = UnityEngine.Random.Range(1, _HairTypes + 1);
        _ShirtType = UnityEngine.Random.Range(1, _ShirtTypes + 1);

        // Facial matches hair.
        _FacialHairColor = _HairColor;

        // Usually none for Female, maybe for Male.
        if (Gender == AvatarGender.male)
        {
            // Male avatars get facial hair style 1..6 half the time and none otherwise; female
            // avatars keep their current facial hair value.
            if (UnityEngine.Random.Range(0, 2) == 1) _FacialHairType = UnityEngine.Random.Range(1, _FacialHairTypes + 1);
            else _FacialHairType = 0;
            SetTypeFrames(AvatarItemType.FacialHair);
        }

        // Always has a shirt.
        SetTypeFrames(AvatarItemType.Shirt);

        // Usually has a hat and glasses, but still leave it open to none for both.
        if (UnityEngine.Random.Range(0, 2) == 1) _HatType = UnityEngine.Random.Range(1, _HatTypes + 1);
        else _HatType = 0;

        // Each of hat and glasses is on with even odds, independently.
        if (UnityEngine.Random.Range(0, 2) == 1) _GlassesType = UnityEngine.Random.Range(1, _GlassesTypes + 1);
        else _GlassesType = 0;

        // The hat goes before the hair: if the random hair doesn't fit under the chosen hat, the
        // hat pass swaps it. The hair pass after that applies the new random colors through
        // SetColors.
        SetTypeFrames(AvatarItemType.Hat);
        SetTypeFrames(AvatarItemType.Glasses);

        SetTypeFrames(AvatarItemType.Hair);         // Changed colors so yes must mod hair.

        // Run last so a no-color shirt overrides the random shirt color.
        CheckShirtColor();

    }

    //================================================================================
    // LOAD SAVE GAMES.
    //
    //================================================================================
    void LoadAvatar()
    {

        // Each value falls back to the field's current value when nothing is stored, so call order
        // against Start's defaults matters.
        CharName = MySettings.Load(SaveKeys.charName, CharName);
        _LabelCharName.text = CharName;
        // Records the character name in Bugsnag's "user" tab.
        Bugsnag.AddToTab("user", "charName", CharName);				// Add user id/name to bugsnag.

        _SkinColor = MySettings.Load(SaveKeys.charSkinColor, _SkinColor); 
        _HairColor = MySettings.Load(SaveKeys.charHairColor, _HairColor);    
        _ShirtColor = MySettings.Load(SaveKeys.charShirtColor, _ShirtColor);
        _HairType = MySettings.Load(SaveKeys.charHairType, _HairType);        
        _ShirtType = MySettings.Load(SaveKeys.charShirtType, _ShirtType);
        _FacialHairType = MySettings.Load(SaveKeys.charFacialHairType, _FacialHairType);   
        _FacialHairColor = MySettings.Load(SaveKeys.charFacialHairColor, _FacialHairColor);
        _HatType = MySettings.Load(SaveKeys.charHatType, _HatType);
        _GlassesType = MySettings.Load(SaveKeys.charGlassesType, _GlassesType);

        // Gender is stored as its integer value and cast back here.
        Gender = (AvatarGender)MySettings.Load(SaveKeys.charGender, (int)Gender);
    }

    //================================================================================
    // SAVE CHANGES.
    //
    //================================================================================
    public void SaveChanges()
    {
        // Trims the input text and rejects an empty name or the default "Player" with a popup,
        // leaving the customizer open. Otherwise it saves every index and the gender, then closes
        // the customizer and notifies PanelMain.
        _LabelCharName.text = _LabelCharName.text.Trim();       // Trim end white spaces.

        CharName = _LabelCharName.text;
        Bugsnag.AddToTab("user", "charName", CharName);         // Add user id/name to bugsnag.

        if (CharName.Length < 1 || CharName == "Player")
        {
            PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, string.Empty, "Please enter a character name.");
            return;
        }

        MySettings.Save(SaveKeys.charName, CharName);

        MySettings.Save(SaveKeys.charSkinColor, _SkinColor); 
        MySettings.Save(SaveKeys.charHairColor, _HairColor); 
        MySettings.Save(SaveKeys.charShirtColor, _ShirtColor); 
        MySettings.Save(SaveKeys.charHairType, _HairType); 
        MySettings.Save(SaveKeys.charShirtType, _ShirtType);
        MySettings.Save(SaveKeys.charFacialHairType, _FacialHairType);
        MySettings.Save(SaveKeys.charFacialHairColor, _FacialHairColor); 
        MySettings.Save(SaveKeys.charHatType, _HatType); 
        MySettings.Save(SaveKeys.charGlassesType, _GlassesType); 

        MySettings.Save(SaveKeys.charGender, (int)Gender);

        CloseCustomizer();
        PanelMain.Instance.OnAvatarCustomizeFinish();

    }


    /// <summary>
    /// Despite the name, this removes every character that isn't an ASCII letter or digit; e.g.
    /// "Jo'e 2" becomes "Joe2".
    /// </summary>
    public static string GetNonNumericData(string input)
    {
        var regex = new System.Text.RegularExpressions.Regex(@"[^a-zA-Z0-9]");
        return regex.Replace(input, String.Empty);
    }

    //================================================================================
    // CANCEL.
    //
    //================================================================================
    public void Click_Cancel()
    {
        // Reloading the stored values throws away any unsaved edits before the customizer closes.
        ReloadAvatar();     // Undo changes.
        CloseCustomizer();
    }

    //================================================================================
    // SAVE.
    //
    //================================================================================
    public void Click_Save()
    {
        if (_bChargeToSave)
        {
            // When the Hb check fails, the save stops here with no popup from this method.
            if (!PanelMain.Instance.HyperbitCheck(GameVars.HbCostAvatarChange, true, IAPSource.CharCustomize)) return;

            string msg = String.Format("Save changes to your character?\n\nCost: {0} Hb", GameVars.HbCostAvatarChange);

            PopupWindow.Instance.Show(PopupWindowStyle.Phone, string.Empty, msg, string.Empty, "NO", string.Empty, "YES!",
                delegate(int btnID, string btn)
                {
                    // Only btnID 3 counts as confirmation; any other button leaves the changes
                    // unsaved and the customizer open.
                    if (btnID == 3)
                    {
                        // Saves only if the spend succeeds, then shows one of three random lines
                        // in the speech bubble.
                        if (PanelMain.Instance.HyperbitSpend(PanelMain.HyperbitSpendType.AvatarChange, GameVars.HbCostAvatarChange, true, ButtonSave.gameObject))
                        {
                            SaveChanges();

                            string sSpeech = string.Empty;
                            switch (UnityEngine.Random.Range(0, 3))
                            {
                                case 0: sSpeech = "I look great!"; break;
                                case 1: sSpeech = "I look amazing!"; break;
                                case 2: sSpeech = "I look awesome!"; break;
                            }
                            SpeechBubble.Show(sSpeech, 0f, true, null);
							// Queues a share reward about one second later.
							EmailRewards.Instance.SpawnQueueShare(1f, true);				// Whenever you change your character, there's a chance to get a Share Reward.

                        }
                    }
                });
        }
        else
            SaveChanges();
    }

    /// <summary>
    /// Undoes what StartCustomizer hid: the shipping box and the phone button come back.
    /// </summary>
    public void CloseCustomizer()
    {
        isCustomizerOpen = false;
        _AvatarCustomizer.SetActive(false);

        ShippingBox.SetVisible(true);
        SmartPhone.Instance.goPhoneButton.SetActive(true);
    }
    /// <summary>
    /// Unless bSkipWindowCheck is true, it does nothing while a popup window or random event is
    /// visible. bCharge decides whether the Cancel button shows and whether saving costs Hb.
    /// </summary>
    public void StartCustomizer( bool bSkipWindowCheck , bool bCharge )
    {
        if (!bSkipWindowCheck)
        if (PopupWindow.Instance.isVisible || RandomEvent.Instance.isVisible) return;

        _bChargeToSave = bCharge;

        if (bCharge) ButtonCancel.gameObject.SetActive(true);       // Usually is normal, has to be disabled at startup for new avatar creation.
        else ButtonCancel.gameObject.SetActive(false);

        // Relayout is requested because toggling Cancel changes which buttons the grid holds.
        ButtonGrid.repositionNow = true;


        // Closes any open speech bubble, then hides the shipping box and phone button while the
        // customizer is up.
        if (SpeechBubble.Instance.isVisible) SpeechBubble.Instance.CloseWindow(false, false);
        ShippingBox.SetVisible(false);
        SmartPhone.Instance.goPhoneButton.SetActive(false);
        
        isCustomizerOpen = true;
        _AvatarCustomizer.SetActive(true);
    }

    //================================================================================
    // AVATAR CLICK POP ACTION.
    //
    //================================================================================
    void Update()
    {
        // This is for allowing rapid taps - has to be when finger is moving around.
        if (PanelMain.Instance._timeIdleTimer > GameVars.MinTimeIgnoreFastTaps)
        {
            // The avatar's collider is enabled only after the idle timer passes
            // MinTimeIgnoreFastTaps and disabled otherwise, so taps reach it only after that idle
            // time.
            if (!GetComponent<Collider>().enabled) GetComponent<Collider>().enabled = true;
        }
        else
        {
            if (GetComponent<Collider>().enabled) GetComponent<Collider>().enabled = false;
        }

    }

    //======================================================================================
    // Avatar clicking can spawn the money minigame with a variable chance.
    // We only want to do this if none of our pop ups are onscreen.
    //
    // WARNING! This is a Touchscript event, no clever camera work allowed near this! It's a tap there.
    //======================================================================================
    public void OnPress(bool isDown)
    {
        // A press (not a release) triggers a speech-bubble comment.
        if (isDown) SpeechBubble.Instance.CharClickComment();

        // Both press and release go to the coin spawner, but only while no popup window or random
        // event is visible.
        if (!PopupWindow.Instance.isVisible && !RandomEvent.Instance.isVisible) CoinSpawnCollider.Instance.OnPress(isDown);    // No more gameobject checking, using compColliders now.
    }



}
