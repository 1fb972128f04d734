using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Numerics;

public class AppFreeStuff : AppBase
{
	public new static AppFreeStuff Instance = null; //Only one instance expected
	public GameObject goMenuItem;
	public UIGrid gridMenu;
	public UILabel LabelTitle;
    public static bool isBannerAdEnabled;


    //---------------------------------------------
    //Objects
    List< StoreFreeItem > lItems = new List< StoreFreeItem >();
	List< MenuItemStoreFreeStuff > menuItems = new List< MenuItemStoreFreeStuff >();
	MenuItemStoreFreeStuff _miEnablePush = null;
	MenuItemStoreFreeStuff _miInvite = null;

	//---------------------------------------------
	//Vars
	public static bool isInviteDoneToday = false;


	//---------------------------------------------
	public override void OnEnable()
	{
		base.OnEnable(); //Always call

		// UI Needs Reset Call
		StartCoroutine(ResetScrollViewCR()); 

        MyAnalytics.DesignEvent("UI:Store:FreeStuff");


        // Disable Coinbase if Server Var Disables
        bool bReposition = false;
        foreach (MenuItemStoreFreeStuff _mi in menuItems) {
            if (_mi.type != StoreFreeItem.CoinbaseWallet) continue;
            if (GameVars.SS_CoinbaseEnabled == 0 && _mi.gameObject.activeSelf) {
                D.LogD("SS_CoinbaseEnabled == 0, Disabling Coinbase");
                _mi.gameObject.SetActive(false);
                bReposition = true;
            }
        }
        if (bReposition) gridMenu.repositionNow = true;

    }




    // -----------------------------------------------
    public override void Init()
	{
		base.Init(); //Always call

		Instance = this;
		
		lItems.Add(StoreFreeItem.FacebookLike );
		lItems.Add(StoreFreeItem.TwitterFollow );
		lItems.Add(StoreFreeItem.InviteFriends );
		lItems.Add(StoreFreeItem.RedditSub );
		lItems.Add(StoreFreeItem.CoinbaseWallet );
		lItems.Add(StoreFreeItem.LearnBitcoin );
		lItems.Add(StoreFreeItem.MoreGames );

        isBannerAdEnabled = MySettings.Load(SaveKeys.freeStuffBannerAds, false);

		MenuItemStoreFreeStuff _mi;
		GameObject _go;
		int iCount = 0;
		foreach (StoreFreeItem si in lItems) 
		{
			if(iCount == 0){ _go = goMenuItem;  }
			else            { _go = goMenuItem.ProperClone(gridMenu.transform); }	

			_go.name = string.Format("FreeStuff_Item {0:d3}", iCount);
			
			_mi = _go.GetComponent<MenuItemStoreFreeStuff>();
			_mi.SetItem(si);
			_mi.gameObject.SetActive(true);

			switch(_mi.type){
				case StoreFreeItem.FacebookLike:
				case StoreFreeItem.TwitterFollow:
				case StoreFreeItem.LearnBitcoin:
				case StoreFreeItem.InviteFriends:
				case StoreFreeItem.EnablePush:
				case StoreFreeItem.RedditSub:
				case StoreFreeItem.CoinbaseWallet:
					if(MySettings.Load(_mi.saveKey, 0) == 1)
					{ 
						_mi.gameObject.SetActive(false);
					} 
				break;				
			}

			if(_mi.type==StoreFreeItem.EnablePush ){
				_miEnablePush = _mi;
			}

			if(_mi.type==StoreFreeItem.InviteFriends ){
				if(!_mi.gameObject.activeSelf){ isInviteDoneToday = true; }
				_miInvite = _mi;
			}

			menuItems.Add(_mi);
			iCount++;
		}

		gridMenu.repositionNow = true;
	}


    public void Debug_ResetAllFreeStuff(){
        foreach (MenuItemStoreFreeStuff _mi in menuItems) {
            MySettings.Save(_mi.saveKey, 0);
            _mi.gameObject.SetActive(true);
        }
        gridMenu.repositionNow = true;
    }


    // -----------------------------------------------
	public void ClaimURLRewardStart(MenuItemStoreFreeStuff mi, string url){

        PanelMain.Instance.EventEnsureTime(5);

        PanelMain.Instance._currentHyperbit += mi.HbReward;
        PanelMain.Instance.SettingsBalanceSave();

        MySettings.Save(mi.saveKey, 1);
		PanelMain.Instance.StartCoroutine(PanelMain.Instance.CR_ClaimReward(mi));
		
        SmartPhone.Instance.ClosePhone();

		PanelMain.Instance.StartCoroutine(URLOpenCR(mi, url));
	}


	// -----------------------------------------------
	public IEnumerator URLOpenCR(MenuItemStoreFreeStuff mi, string url){

		// Wait a bit for Silent Reward Time 
		yield return new WaitForSeconds(0.5f);

		bool bCanOpenNative = true;
	
		
#if UNITY_ANDROID
		// Switch to Native URL's if we can so FB/Twitter will now open app.
		bCanOpenNative = AndroidHelpers.tryOpenURL(url);
		if(bCanOpenNative) yield break;
#endif


		// If we can't open native apps, fallback. Usually impossible.
		if(!bCanOpenNative)
		{
			switch(mi.type){
				case StoreFreeItem.FacebookLike: url = "http://www.facebook.com/100000000000001"; break;
				case StoreFreeItem.TwitterFollow: url = "http://www.twitter.com/QuameFen"; break;
			}
		}
		
		Application.OpenURL(url);
	}



	// -----------------------------------------------
	public void ClaimURLRewardFinish(MenuItemStoreFreeStuff mi){
		mi.gameObject.SetActive(false);
		if(gameObject.activeInHierarchy) StartCoroutine ( ResetScrollViewCR() );
		string _msg = string.Format("You earned {0} hyperbit!", mi.HbReward);
        PanelMain.Instance.EventEnsureTime(5);
        PopupWindow.Instance.Show(PopupWindowStyle.Phone, "CONGRATULATIONS", _msg, "GetHyperbits1", string.Empty, "YAY!", string.Empty,
		(int id, string str) => 
		{
            PanelMain.Instance._currentHyperbit -= mi.HbReward;
            PanelMain.Instance.SpawnCoin(CoinSourceType.FreeStuffURL, PanelMain.SpawnMode.spawnHyperbit, mi.HbReward);
        } );
	}



	// -----------------------------------------------
	public override void Clicked(object item)
	{
		base.Clicked(item);

		MenuItemStoreFreeStuff mi = (MenuItemStoreFreeStuff)item;
		
        PanelMain.Instance.EventEnsureTime(10);

        MyFlurry.LogEvent(FlurryEvent.FreeStuff, FlurryParams.Type, mi.type.ToString());
		
		switch(mi.type)
		{
			case StoreFreeItem.FacebookLike:
				string _msg = "You will be taken to our Facebook page.\n\nTap 'LIKE' and come back to claim your reward!";
				PopupWindow.Instance.Show(PopupWindowStyle.Phone, "FACEBOOK", _msg,
					mi.Icon.spriteName, "NAH", string.Empty, "OK!",
					(int btnId, string btnStr) => 
					{
						if(btnId==3)
						{			
							string _url = "fb://page/100000000000001";
							ClaimURLRewardStart(mi, _url);
						}
					});
			break;
			
			case StoreFreeItem.TwitterFollow:
				_msg = "You will be taken to QuameFen's Twitter page.\n\nTap 'FOLLOW' and come back to claim your reward!";
				PopupWindow.Instance.Show(PopupWindowStyle.Phone, "TWITTER", _msg,
					mi.Icon.spriteName, "NAH", string.Empty, "OK!",
					(int btnId, string btnStr) => 
					{
						if(btnId==3)
						{
							string _url = "twitter://user?screen_name=QuameFen";
							ClaimURLRewardStart(mi, _url);
						}
					});
			break;

			case StoreFreeItem.LearnBitcoin:
				_msg = "You will be taken to a short video about Bitcoin.\n\nCome back afterwards to claim your reward!";
				PopupWindow.Instance.Show(PopupWindowStyle.Phone, "BITCOIN VIDEO", _msg,
					mi.Icon.spriteName, "NAH", string.Empty, "OK!",
					(int btnId, string btnStr) => 
					{
						if(btnId==3)
						{
							ClaimURLRewardStart(mi, "http://x.co/BBLearnBit");
						}
					});

			break;
        case StoreFreeItem.CoinbaseWallet:
            _msg = "You will be taken to the Coinbase Bitcoin Wallet app where you can create an account.\n\nCome back afterwards to claim your reward!";
            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "Bitcoin Wallet", _msg,
                mi.Icon.spriteName, "NAH", string.Empty, "OK!",
                (int btnId, string btnStr) =>
                {
                    if (btnId == 3)
                    {
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            ClaimURLRewardStart(mi, "http://x.co/BBCBApple");
                        }
                        else
                        {
                            ClaimURLRewardStart(mi, "https://control.kochava.com/v1/cpi/click?campaign_id=YOUR_CAMPAIGN_ID&network_id=YOUR_NETWORK_ID&device_id=device_id&site_id=1&append_app_conv_trk_params=1");
                        }
                    }
                });
            break;
        case StoreFreeItem.RedditSub:
            _msg = "You will be taken to our Subreddit page.\n\nOn the right side column, Tap 'SUBSCRIBE' and come back to claim your reward!";
            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "REDDIT", _msg,
                mi.Icon.spriteName, "NAH", string.Empty, "OK!",
                (int btnId, string btnStr) =>
                {
                    if (btnId == 3)
                    {
                        ClaimURLRewardStart(mi, "http://x.co/BBRedditFS");
                    }
                });
            break;
        case StoreFreeItem.EnableBannerAds:
            BannerAdsToggle(mi);
            break;
			
		case StoreFreeItem.EnablePush:
			EnablePush(mi);
		break;
			
		case StoreFreeItem.InviteFriends:
			StartInvite();
		break;

        case StoreFreeItem.MoreGames:
            NoodleNews.OpenMoreGames();
            break;
		}
	}

    // -----------------------------------------------
    void BannerAdsToggle(MenuItemStoreFreeStuff mi) {
        isBannerAdEnabled = !isBannerAdEnabled;
        MySettings.Save(SaveKeys.freeStuffBannerAds, isBannerAdEnabled);
        mi.UpdateItem();
        PanelMain.Instance.OnBannerAdPermOptInChange();
        if (isBannerAdEnabled) {
            PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "BANNER AD BONUS", "Banner Ad Bonus activated!\n\nYou can disable at any time.");
        }else{
            PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "BANNER AD BONUS", "Banner Ad Bonus de-activated!\n\nYou can re-enable at any time.");
        }
    }


    // -----------------------------------------------
    void EnablePush(MenuItemStoreFreeStuff mi) {
		if(AppNotifications.isDeviceTokenAvailable){
			AwardPushReward(true);
		}else{
			StartPushEnable();
		}
	}



	// -----------------------------------------------
	static public void InviteReset(){
		MySettings.Save(SaveKeys.freeStuffInviteFriends, 0);
		isInviteDoneToday = false;
		if(Instance != null) {
			Instance._miInvite.gameObject.SetActive(true);
			if(Instance.gameObject.activeInHierarchy) Instance.StartCoroutine ( Instance.ResetScrollViewCR() );	
		}
	}

	public void StartInvite(){
		
		PanelMain.Instance.EventEnsureTime(10);
		
		if(!_miInvite.gameObject.activeSelf){
			StartInviteNext();
			return;	
		}			

		string _msg = string.Format("Invite your Facebook friends to play with you!\n\nYou can earn {0} Hb per day by inviting 3 or more friends.", _miInvite.HbReward);
		PopupWindow.Instance.Show(PopupWindowStyle.Phone, "INVITE FRIENDS", _msg,
			_miInvite.Icon.spriteName, "NAH", string.Empty, "OK!",
			(int btnId, string btnStr) => 
			{
				if(btnId==3)
				{
					StartInviteNext();
				}
			});

	}



	// -----------------------------------------------
	void StartInviteNext(){		
		PanelMain.Instance.StartCoroutine(StartInviteNextCR());
	}



	// -----------------------------------------------
	public IEnumerator StartInviteNextCR(){

		PanelMain.Instance.EventEnsureTime(10);

		if(SmartPhone.Instance.isPhoneOpen) SmartPhone.Instance.ClosePhone();
		
		// Wait a bit for Silent Reward Time 
		yield return new WaitForSeconds(0.5f);

		MyFlurry.LogEvent(FlurryEvent.InviteStart);
		
		MySocial.Instance.FBInviteStart();

	}



	// -----------------------------------------------
	public void OnInvitedUsers( List<string> _invitedIDs ){
		int iTotalNeeded = 3;
		int iUsersNeeded = iTotalNeeded - _invitedIDs.Count;
		if( iUsersNeeded > 0){
			string _msg = string.Format("You need to invite {0} more friend(s) to earn your hyperbits.\n\nInvite more now?", iUsersNeeded);

			
            PanelMain.Instance.EventEnsureTime(10);
            PopupWindow.Instance.Show(PopupWindowStyle.Phone, "THANKS!", _msg,
                    _miInvite.Icon.spriteName, "NAH", string.Empty, "YES!",
                    (int btnId, string btnStr) =>
                    {
                        if (btnId == 3)
                        {
                            StartInviteNext();
                        }
                    }
                );
        }
        else
        {
            if (_miInvite.gameObject.activeSelf)
            {
                AwardInviteReward();
            }
            MyFlurry.LogEvent(FlurryEvent.InviteSuccess, FlurryParams.Amount, _invitedIDs.Count.ToString());
            MyAnalytics.AttributionEvent(MyAttributionEvent.FBInvited, null, _invitedIDs.Count.ToString());
        }
	}

	// -----------------------------------------------
	void AwardInviteReward()
	{
		MySettings.Save(_miInvite.saveKey, 1);
		isInviteDoneToday = true;
		_miInvite.gameObject.SetActive(false);
		if(gameObject.activeInHierarchy) StartCoroutine ( ResetScrollViewCR() );

		string _msg = string.Format("Friends Invited!\n\nYou earned {0} hyperbits!", _miInvite.HbReward);
        PanelMain.Instance.EventEnsureTime(5);
        PopupWindow.Instance.Show(PopupWindowStyle.Phone, "CONGRATULATIONS", _msg, "GetHyperbits1", string.Empty, "YAY!", string.Empty,
		(int id, string str) => 
		{
			PanelMain.Instance.SpawnCoin(CoinSourceType.FacebookInvite, PanelMain.SpawnMode.spawnHyperbit, _miInvite.HbReward);
		} );
    }



    // -----------------------------------------------
    public void StartPushEnable(Action<int> aDone = null)
	{
		if(AppNotifications.isRemoteNotificationEnabled){
			if(aDone!=null){
				aDone(0); // unsuccessful call
			}
			return;	
		}
		   
        PanelMain.Instance.EventEnsureTime(10);

        string _msg = "Maximize your earnings by allowing us to notify you when your Investment Upgrade timers are up.\n\nYou can disable in settings at any time.";
		PopupWindow.Instance.Show(PopupWindowStyle.Phone, "ENABLE PUSH", _msg,
			_miEnablePush.Icon.spriteName, string.Empty, "NEXT >", string.Empty,
			(int btnId, string btnStr) => 
			{
				// Confirm through normal means
				_msg = "Would you like to Enable Push Notifications?";

                PanelMain.Instance.EventEnsureTime(10);

                PopupWindow.Instance.Show(PopupWindowStyle.Phone, "ENABLE PUSH", _msg,
					string.Empty, "NAH", string.Empty, "OK!",
					(int btnId2, string btnStr2) => 
					{
						if(btnId2==3)
						{
							MyFlurry.LogEvent(FlurryEvent.PushStart);

                            PanelMain.Instance.EventEnsureTime(5);

                            if(SmartPhone.Instance.isPhoneOpen) SmartPhone.Instance.ClosePhone();
							AppNotifications.Instance.EnableRemoteAward();

							if(aDone!=null){
								aDone(1); // successful call
							}
						}else{
							if(aDone!=null){
								aDone(0); // unsuccessful call
							}
						}
					});
			});
	}




	// -----------------------------------------------
	IEnumerator ResetScrollViewCR()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		gridMenu.repositionNow = true;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		ScrollView.GetComponent<UIScrollView>().ResetPosition();
	}


	// -----------------------------------------------
	void AwardPushReward(Boolean bAlreadyEnabled)
	{
		MySettings.Save(_miEnablePush.saveKey, 1);
		_miEnablePush.gameObject.SetActive(false);
		if(gameObject.activeInHierarchy) StartCoroutine ( ResetScrollViewCR() );

		string _msg = string.Empty;
		if(bAlreadyEnabled){
			_msg = string.Format("Push Notifications already enabled!\n\nYou earned {0} hyperbit!", _miEnablePush.HbReward);
		}else{
			_msg = string.Format("Push Notifications enabled!\n\nYou earned {0} hyperbit!", _miEnablePush.HbReward);
		}

        PanelMain.Instance.EventEnsureTime(5);
        PopupWindow.Instance.Show(PopupWindowStyle.Phone, "CONGRATULATIONS", _msg, "GetHyperbits1", string.Empty, "YAY!", string.Empty,
		(int id, string str) => 
		{
			PanelMain.Instance.SpawnCoin(CoinSourceType.PushEnable, PanelMain.SpawnMode.spawnHyperbit, _miEnablePush.HbReward);
		} );
	}

	// ----------------------------------------------- ON PUSH ENABLED
	public void OnPushEnabled(){
        AwardPushReward(false);
		MyFlurry.LogEvent(FlurryEvent.PushSuccess);
	}
}
