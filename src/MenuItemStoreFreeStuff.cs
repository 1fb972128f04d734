/*
 * Sets up one free-reward offer. SetItem picks the save key, hyperbit reward, icon and title for
 * the type, moves the labels when the title has two lines, and rescales some icons. UpdateItem
 * rewrites the banner-ad title from AppFreeStuff.isBannerAdEnabled. saveKey is exposed for other
 * code and is not read here.
 */
using System;
using UnityEngine;

public class MenuItemStoreFreeStuff : MenuItemBase
{
    public UILabel LabelPriceHb;
    public UILabel LabelReward;
    public UILabel LabelReward2;
    public UILabel LabelReward3;
    public GameObject goReward;

    [NonSerialized]
    public StoreFreeItem type;

    [NonSerialized]
    public int HbReward;
    [NonSerialized]
    public System.Numerics.BigInteger biValue;

    [NonSerialized]
    public SaveKeys saveKey;


    public void SetItem(StoreFreeItem _type)
    {
        type = _type;
        // Both extra reward labels start hidden; only InviteFriends and EnableBannerAds turn one
        // of them on.
        LabelReward2.gameObject.SetActive(false);
        LabelReward3.gameObject.SetActive(false);

        switch (type)
        {
            case StoreFreeItem.FacebookLike:
                {
                    saveKey = SaveKeys.freeStuffFacebook;
                    HbReward = 1;
                    Icon.spriteName = "Iconfree-Likeonfacebook";
                    Name.text = "Like us on Facebook";
                }
                break;
            case StoreFreeItem.TwitterFollow:
                {
                    saveKey = SaveKeys.freeStuffTwitter;
                    HbReward = 1;
                    Icon.spriteName = "Iconfree-Followontwitter";
                    Name.text = "Follow us on Twitter";
                }
                break;
            case StoreFreeItem.LearnBitcoin:
                {
                    saveKey = SaveKeys.freeStuffLearnBitcoin;
                    HbReward = 1;
                    Icon.spriteName = "Iconfree-Watchvideo"; 
                    Name.text = "Watch a short video to learn about Bitcoin";
                }
                break;
            case StoreFreeItem.CoinbaseWallet:
                {
                    saveKey = SaveKeys.freeStuffCoinbaseWallet;
                    HbReward = 2;
                    Icon.spriteName = "Iconfree-coinbase"; 
                    Name.text = "Create a bitcoin wallet and start using real bitcoin";
                }
                break;
            case StoreFreeItem.RedditSub:
                {
                    saveKey = SaveKeys.freeStuffRedditSub;
                    HbReward = 1;
                    Icon.spriteName = "Iconfree-SubonReddit"; 
                    Name.text = "Subscribe to our Subreddit";
                }
                break;
            case StoreFreeItem.InviteFriends:
                {
                    saveKey = SaveKeys.freeStuffInviteFriends;
                    HbReward = 2;
                    Icon.spriteName = "Iconfree-Facebookfriends";
                    Name.text = "Invite Facebook Friends";
                    LabelReward2.gameObject.SetActive(true);
                    LabelReward2.text = "per day";
                }
                break;
            case StoreFreeItem.EnablePush:
                {
                    saveKey = SaveKeys.freeStuffEnablePush;
                    HbReward = 1;
                    Icon.spriteName = "Iconfree-Alerts";
                    Name.text = "Enable Push Notifications";
                }
                break;
            case StoreFreeItem.EnableBannerAds:
                {
                    saveKey = SaveKeys.freeStuffBannerAds;
                    // Banner ads give no hyperbits; the count label is hidden and the bonus
                    // percent from GameVars is shown instead.
                    HbReward = 0;
                    Icon.spriteName = "Iconfree-Bannerads";
                    LabelPriceHb.gameObject.SetActive(false);
                    LabelReward3.gameObject.SetActive(true);
                    LabelReward3.text = string.Format("{0}% coin bonus while active", GameVars.BannerAdBonusPercent);
                    Name.text = "Enable Banner Ads\nStatus: ";
                }
                break;
            case StoreFreeItem.MoreGames:
                {
                    // MoreGames has no save key, hides every reward label and sets its own title
                    // position, which the two-line block below skips.
                    saveKey = SaveKeys.none;
                    HbReward = 0;
                    Icon.spriteName = "Iconfree-Moregames";
                    LabelPriceHb.gameObject.SetActive(false);
                    LabelReward.gameObject.SetActive(false);
                    LabelReward3.gameObject.SetActive(false);
                    Name.text = "Check out some other great games!";
                    Name.transform.localPosition = new Vector3(-98f, -42f, 0f);
                }
                break;
        }
        // Titles with a line break, such as the banner-ad "Enable Banner Ads\nStatus: ", move up
        // to y -17. The reward group then moves to -92 for banner ads and to -102 for the other
        // types.
        if (Name.processedText.Contains("\n") && type != StoreFreeItem.MoreGames)
        {
            Name.transform.localPosition = new Vector3(-98f, -17f, 0f);
            if (type == StoreFreeItem.EnableBannerAds)
            {
                goReward.transform.localPosition = new Vector3(-64f, -92f, 0f);
            }
            else
            {
                goReward.transform.localPosition = new Vector3(-64f, -102f, 0f);
            }
        }
        // Written even when the reward is 0, although the label is hidden for those types.
        LabelPriceHb.text = HbReward.ToString();

        Icon.MakePixelPerfect();
        if (Icon.spriteName == "App-Icon-FreeStuff" ||
            Icon.spriteName == "App-Icon-Reddit")
        {
            Icon.transform.localScale = new Vector3(2f, 2f, 1f);
        }

        // The scale is set after MakePixelPerfect, so it enlarges the icon on top of its
        // pixel-perfect size.
        if (Icon.spriteName == "Iconfree-Moregames")
        {
            Icon.transform.localScale = new Vector3(1.7f, 1.7f, 1f);
        }
        UpdateItem();
    }

    /// <summary>
    /// Only the banner-ad entry changes here, overwriting the title SetItem wrote with a coloured
    /// ON or OFF status. The title offers the opposite of the current state.
    /// </summary>
    public void UpdateItem()
    {
        switch (type)
        {
            case StoreFreeItem.EnableBannerAds:
                if (AppFreeStuff.isBannerAdEnabled)
                {
                    Name.text = "Disable Banner Ads\nStatus: [00FF00]ON";
                }
                else
                {
                    Name.text = "Enable Banner Ads\nStatus: [FF0000]OFF";
                }
                break;
        }
    }
}
