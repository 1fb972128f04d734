/*
 * Runs the in-game email offer: a timer in Update spawns a tappable email icon, and tapping it
 * opens a popup offering a task (video, ad, banner, invite, push, share or news) together with a
 * prize. The type comes from GetRandomType and the prize from a shuffle bag, and confirming the
 * popup runs DoTask. When a task succeeds, DoReward either re-spawns the icon in reward mode or
 * waits and then calls DoRewardActual, which shows the prize popup and pays it out. The flow is
 * carried by _emailState (none, visible, open), _fSpawnEmailTime and _bRewardMode, and ResetEmail
 * returns everything to none and schedules the next spawn.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using GoogleFu;
using Holoville.HOTween;

public class EmailRewards : MonoBehaviour {
	public GameObject _goParent;
	public static EmailRewards Instance;
	/// <summary>
	/// Absolute Time.time after which Update may call SpawnEmail; it is only checked while
	/// _emailState is none.
	/// </summary>
	float _fSpawnEmailTime;
	[NonSerialized]
	public EmailState _emailState;
	public UILabel _LabelFrom;
	public UILabel _LabelBody;
	public UILabel _LabelTask;
	public UILabel _LabelReward;
	public UILabel _LabelAction;
	public UISprite _sprCoin;
	public UISprite _sprHb;
	public GameObject _goBadge;
	/// <summary>
	/// Index of the next row of _EmailRows to show; OnPress wraps it to 0 and reshuffles after the
	/// last row.
	/// </summary>
	int _currentRow;

	EmailTypes _currentType;
	BigInteger _biCurrentReward;
	EmailRewardPrize _currentPrize;
	/// <summary>
	/// Prize source for OnPress; Awake fills it with counts 20, 77 and 3 (100 in total), and some
	/// email types then override the drawn prize.
	/// </summary>
	URandom.ShuffleBagCollection<EmailRewardPrize> _rewardShuffle;
	bool _didShowNoodleNews;
	public static bool _didCheckNoodleNews;
	bool _didShowQuameFenNews;
	ServerCampaignSettings _fpNews;
	bool bVerboseLog;
	PanelMain.IconSlotEntry _iconSlotEntry;
	EmailTypes _lastEmailType;
	/// <summary>
	/// Set by DoReward(false) so that the next SpawnEmail shows a "REWARD" icon for the current
	/// type, and OnPress then pays out instead of opening a new email.
	/// </summary>
	bool _bRewardMode;

	private void Awake() {
		Instance = this;
		// The collider stays off until SpawnEmail shows the icon, so nothing can be tapped before
		// the first email appears.
		GetComponent<Collider>().enabled = false;

		_rewardShuffle = new URandom.ShuffleBagCollection<EmailRewardPrize>();
		_rewardShuffle.Add(EmailRewardPrize.tapbuff, 20);
		_rewardShuffle.Add(EmailRewardPrize.coinblast, 77);
		_rewardShuffle.Add(EmailRewardPrize.hb1, 3);
	}

	public void Init() {
		Instance = this;
		InitLines();
		ResetEmail();
	}

	public void OnEraChange() {
		InitLines();
		ResetEmail();
	}

	void Start() {
	}

	void DebugEmails() {
		D.LogD( "_emailState: {0} active: {1}", _emailState, _goParent.activeInHierarchy);
	}

	/// <summary>
	/// Rebuilds the list of sender and body lines from the misc-lines table, keeping only
	/// EmailReward rows of the current era that have both lines filled.
	/// </summary>
	void InitLines() {
		_EmailRows.Clear();
		_currentRow = 0;
		foreach ( DB_MiscLinesRow row in DB_MiscLines.Instance.Rows ) {
			if ( row._type != "EmailReward" )
				continue;
			if ( string.IsNullOrEmpty( row._line ) || string.IsNullOrEmpty( row._line2 ) )
				continue;
			if ( row._era != (int)EraManager.currentEra )
				continue;
			_EmailRows.Add( row );
		}

		// The order is shuffled so that OnPress, which walks the list from _currentRow, shows
		// lines in a random order.
		_EmailRows.Shuffle();
	}

	/// <summary>
	/// Hides the icon, stops its tweens and schedules the next spawn at a random point within a
	/// quarter of _spawnEmailDelay; with the default 60 that is 45 to 75 seconds from now.
	/// </summary>
	void ResetEmail() {
		_emailState = EmailState.none;
		HOTween.Kill( this.transform );
		HOTween.Kill( _goParent.transform );
		_goParent.gameObject.SetActive(false);
		float offset = _spawnEmailDelay / 4f;
		_fSpawnEmailTime = Time.time + UnityEngine.Random.Range(_spawnEmailDelay - offset, _spawnEmailDelay + offset);
	}

	/// <summary>
	/// The check runs at most once per process because _didCheckNoodleNews is static. Its answer
	/// arrives later through the callback, so it only affects a later GetRandomType call.
	/// </summary>
	void CheckNoodleNewsAvailableAsync() {
		if ( _didShowNoodleNews || _didCheckNoodleNews)
			return;
		NoodleNews.CheckPopupAsync(isAvail => {
			_didCheckNoodleNews = true; 
			isNoodleNewsAvailable = isAvail; 
		});
	}


	bool QuameFenNewsAvailable() {
		if (_didShowQuameFenNews) {
			D.Log("EmailReward: FPNews already prompted this session, will try next if not shown already");
			return false;
		}

		// The loaded campaign is kept in _fpNews because DoTask passes it to ServerCampaignShow
		// when the player accepts.
		_fpNews = ServerSettings.ServerCampaignLoad(IAPSource.FPNews);
		if (_fpNews == null) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Called from Update once the timer expires, and from DoReward in reward mode. Each failed
	/// precondition pushes _fSpawnEmailTime forward instead of spawning, so Update tries again
	/// later.
	/// </summary>
	public void SpawnEmail() {
		if (_emailState == EmailState.visible)
			return;
		
		// Retry gap for the blocking checks below: 10 seconds with the default delay of 60, or 1
		// second in reward mode so the earned reward shows up quickly.
		float offset = _spawnEmailDelay / 6f;

		if ( _bRewardMode ) {
			offset = 1f;
		}

		if ( bVerboseLog ) D.LogD( "TrySpawnEmail" );
		if ( !isEnabled ) {
			return;
		}

		if ( !PanelMain.Instance.GeneralSpawnItemCheck( false ) ) {
			if ( bVerboseLog ) D.Log( "Can't spawn email yet, try again in a few" );
			_fSpawnEmailTime = Time.time + offset;
			return;
		}

		// Holds emails back in the Modern era until the version reaches 1.5, unless the stats have
		// already been reset at least once.
		if ( PanelMain.Instance._softwareVersion.Version < 1.5f && PanelMain.Instance._StatResets == 0 && EraManager.currentEra == GameEra.Modern  ) {
			if ( bVerboseLog ) D.Log( "SpawnEmail: Not high enough version yet {0}, try again in a few" , PanelMain.Instance._softwareVersion.Version );
			_fSpawnEmailTime = Time.time + offset;
			return;
		}

		if ( AdMoPubManager.isRequesting ) {
			if ( bVerboseLog ) D.Log( "Can't spawn while requesting banner ad" );
			_fSpawnEmailTime = Time.time + _spawnEmailDelay;
			return;
		}

		if ( !_bRewardMode ) {
			_LabelAction.text = "OPEN";

			// The type is drawn only for a fresh email; in reward mode _currentType keeps the type
			// whose task was just completed.
			_currentType = GetRandomType();
			_lastEmailType = _currentType;
			CheckNoodleNewsAvailableAsync();
			
			if ( bVerboseLog ) D.LogD("EmailRewards: Got Type {0}", _currentType);
		} else {
			_LabelAction.text = "REWARD";
		}

		_goBadge.SetActive( _bRewardMode );

		// A none type (offline or no allowed offers) retries after a sixth of the delay rather
		// than the full reset interval.
		if (_currentType == EmailTypes.none) {
			if ( bVerboseLog ) D.LogD("EmailRewards: Got Type none, try again in {0}", _spawnEmailDelay / 6f);
			_fSpawnEmailTime = Time.time + _spawnEmailDelay / 6f;
			return;
		}

		Instance.GetComponent<Collider>().enabled = true;
		_emailState = EmailState.visible;
		_goParent.gameObject.SetActive(true );
		HOTween.Kill( _goParent.transform );
		HOTween.Kill( this.transform );
		_goParent.transform.localPosition = new Vector3(0, 0, 0);
		SoundManager.PlaySound( SoundName.newMail, 1f, 1f );
		this.transform.localPosition = PanelMain.Instance._CoinSpawnPoint;
		this.transform.localScale = new Vector3( 0, 0, 0);
		// Reserves an icon slot; its yPos is where the icon comes to rest, and OnPress releases
		// the slot.
		_iconSlotEntry = PanelMain.Instance.IconSlotFindOpen( PanelMain.IconSlotType.email, this.gameObject );

		// The icon grows from zero scale at the coin spawn point to full size at x -175 on the
		// slot row over half a second.
		HOTween.To(this.transform, 0.5f, new TweenParms()
			.Prop("localPosition", new Vector3( -175, _iconSlotEntry.yPos, 0))
			.Prop("localScale", new Vector3( 1, 1, 1 ))
			.Ease( EaseType.EaseOutSine )
			.OnComplete( ()=> {
			})
		);

		// After the arrival tween, the parent moves 20 units up relative to its position and back
		// again, repeating forever until HOTween.Kill stops it.
		HOTween.To(_goParent.transform, 0.5f, new TweenParms()
			.Delay( 0.5f )
			.Prop("localPosition", new Vector3( 0, 20, 0), true )
			.Ease( EaseType.EaseOutSine )
			.Loops( -1, LoopType.Yoyo )
		);
	}

	/// <summary>
	/// Hiding always applies. Showing is ignored while no email exists, so the icon cannot reappear
	/// between emails.
	/// </summary>
	public static void SetVisible( bool visible ) {
		if ( Instance != null ) {
			if ( visible ) {
				if ( Instance._emailState == EmailState.none )
					return;
			}
			Instance.GetComponent<Collider>().enabled = visible;
			Instance._goParent.SetActive( visible );
		}
	}

	public static bool isEnabled = true;


	/// <summary>
	/// Allows a selfie share prompt only if the last one was at least an hour ago. With nothing
	/// saved, the default 0 gives the earliest DateTime, so the span is far over an hour and the
	/// prompt is allowed.
	/// </summary>
	bool SelfieShareAllowed() {
		long saveLastSelfiePrompt = MySettings.Load(SaveKeys.lastSelfiePrompt, 0L);
		DateTime dtLastSelfiePrompt = DateTime.FromBinary(saveLastSelfiePrompt );
		TimeSpan span = DateTime.Now.Subtract( dtLastSelfiePrompt );
		if ( span.TotalHours < 1.0 ) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Queues a share email, which GetRandomType then picks before news or random offers. The
	/// prompt time is saved right away, so the hour limit counts from the queueing and not from the
	/// display.
	/// </summary>
	public void SpawnQueueShare(float fDelay, bool bSkipTimeCheck) {
		if ( PanelMain.Instance._softwareVersion.Version < 1.5f ) {
			return;
		}

		if ( !bSkipTimeCheck && !SelfieShareAllowed() )
			return;

		MySettings.Save( SaveKeys.lastSelfiePrompt, DateTime.Now.ToBinary() );

		isShareQueued = true;
		// Only an idle email is rescheduled; a visible or open email keeps its state, and the
		// share comes with a later email.
		if ( _emailState == EmailState.none ) {
			_fSpawnEmailTime = Time.time + fDelay;
		}
	}

	void Update() {
		if ( !isEnabled ) {
			return;
		}

		// Update only counts down while no email is shown or open.
		if (_emailState!=EmailState.none)
				return;

		if (  Time.time > _fSpawnEmailTime) {
			SpawnEmail();
		}
	}

	float _spawnEmailDelay = 60f;
	List<DB_MiscLinesRow> _EmailRows = new List<DB_MiscLinesRow>(0);
	string _clrStatsHeading = "[CCCCCC]";
	string _clrStatsContents = "[FFFFFF]";

	/// <summary>
	/// Appends one line made of the heading in the grey colour tag and the contents, formatted with
	/// args, in the white colour tag.
	/// </summary>
	void AddMsg( StringBuilder sb, string heading, string contents, params object[] args) {
		sb.AppendLine(
			_clrStatsHeading +
			heading + ": " +
			_clrStatsContents +
			string.Format( contents, args )
		);
	}

	/// <summary>
	/// Flips the setting, saves it, and resets any shown email so that the new setting takes effect
	/// at once.
	/// </summary>
	public void ToggleEnable() {
		isEnabled = !isEnabled;
		MySettings.Save( SaveKeys.settingsEmailRewards, isEnabled );
		ResetEmail();
	}

	public enum EmailRewardPrize {
		none,
		coinvalue,
		coinblast,
		tapbuff,
		hb1,
		hb2,
	};

	public enum EmailState {
		none,
		visible,
		open,
	};

	public enum EmailTypes {
		none, video, banner, invite, push, noodlenews, share, interstitial, quamefennews
	};

	public static bool _EmailPushPrompt = false;
	public static bool _EmailInvitePrompt = false;
	bool _isFirstEmail = true;

	/// <summary>
	/// Picks the next email type in fixed priority order: none when offline, then the first banner
	/// of the session, a queued share, available news, then a random allowed offer.
	/// </summary>
	EmailTypes GetRandomType() {
		if ( Application.internetReachability == NetworkReachability.NotReachable ) {
			return EmailTypes.none;
		}

		// The first email of a session is a banner offer while banners are offered, chosen before
		// any share, news or random choice.
		if ( _isFirstEmail && BannerOffersAvailable() ) {
			_isFirstEmail = false;
			return EmailTypes.banner;
		}

		if ( isShareQueued )
			return EmailTypes.share;

		if ( isNoodleNewsAvailable)
			return EmailTypes.noodlenews;

		// A QuameFen news email is only considered when the previous email was not Noodle news, so
		// two publisher news emails never appear back to back.
		if ( _lastEmailType != EmailTypes.noodlenews ) { // never do back to back noodle
			bool bAvail = QuameFenNewsAvailable();
			if ( bAvail ) {
				return EmailTypes.quamefennews;
			}
		}

		// Each offer type whose limit check passes is added to allows; invite is added only until
		// it has been prompted, or while the day's invite has not been done.
		EmailTypes eType = EmailTypes.video;
		List<EmailTypes> allows = new List<EmailTypes>();

		if ( AdOffersAvailable() )
			allows.Add(EmailTypes.interstitial);

		if ( VideoOffersAvailable() )
			allows.Add( EmailTypes.video );

		if ( BannerOffersAvailable() )
			allows.Add( EmailTypes.banner );

		if ( !_EmailInvitePrompt && !AppFreeStuff.isInviteDoneToday ) {
			allows.Add( EmailTypes.invite );
		}

		if ( bVerboseLog ) D.LogD( "Types allowed: {0}", allows.ToPrettyString() );

		if ( allows.Count == 0 ) {
			return EmailTypes.none;
		}

		// Redraws while the pick matches the previous type, unless there is only one choice. For
		// example, with allows {video, banner} after a video email, the loop repeats until it
		// draws banner.
		do {
			eType = allows.PickRandom();

			if ( allows.Count < 2 )
				break;
		} while( eType == _lastEmailType ) ;

		return eType;
	}

	/// <summary>
	/// The limit acts as a switch and a cap: below 0 disables banner offers, 0 means no cap, and a
	/// positive value caps the count. For example, with a max of 3, a count of 3 returns false.
	/// </summary>
	bool BannerOffersAvailable() {
		if ( GameVars.EmailBannerViewsMax < 0 ) {
			D.Log( "EMAIL: Banner Ads Disabled!" );
			return false;
		}

		if ( GameVars.EmailBannerViewsMax > 0 && _BannerViewCount >= GameVars.EmailBannerViewsMax ) {
			return false;
		}	
		return true;
	}

	/// <summary>
	/// Uses the same switch-and-cap rule as banners, then also requires the mediation layer to have
	/// a video for this ad location.
	/// </summary>
	bool VideoOffersAvailable() {
		if ( GameVars.EmailVideoViewsMax < 0 ) {
			D.Log( "EMAIL: Video Ads Disabled!" );
			return false;
		}

		if ( GameVars.EmailVideoViewsMax > 0 && _VideoViewCount >= GameVars.EmailVideoViewsMax ) {
			return false;
		}	
		return VideoMediation.VideoOffersAvailable( MyAdLocation.emailReward );
	}

	bool AdOffersAvailable() {
		if ( GameVars.AdViewsMax < 0 ) {
			D.Log( "EMAIL: Interstitial Ads Disabled!" );
			return false;
		}

		if ( GameVars.AdViewsMax > 0 && _AdViewCount >= GameVars.AdViewsMax ) {
			return false;
		}	

		return VideoMediation.AdOffersAvailable( MyAdLocation.emailReward );
	}

	bool isNoodleNewsAvailable = false;
	bool isShareQueued = false;

	/// <summary>
	/// Tap handler for the icon. Presses that come before the idle timer passes
	/// MinTimeIgnoreFastTaps are ignored, and releases (isDown false) are always ignored.
	/// </summary>
	void OnPress( bool isDown) {
		if ( !isDown )
			return;
		if (PanelMain.Instance._timeIdleTimer > GameVars.MinTimeIgnoreFastTaps) {
			if ( _iconSlotEntry != null) {
				PanelMain.Instance.IconSlotDone( _iconSlotEntry);
				_iconSlotEntry = null;
			}
			SetVisible(false);
			SoundManager.PlaySound( SoundName.openMail, 1f, 1f );
			HOTween.Kill( _goParent.transform );
			HOTween.Kill( this.transform );

			// A reward-mode icon pays out at once and never opens a new email popup.
			if ( _bRewardMode ) {
				_bRewardMode = false;
				DoRewardActual();
				ResetEmail();
				return;
			} else {
				_biCurrentReward = 0;

				// Takes the current row and then advances; with 3 rows it uses indices 0, 1 and 2,
				// then wraps to 0 and reshuffles.
				DB_MiscLinesRow row = _EmailRows[_currentRow++];
				if ( _currentRow >= _EmailRows.Count ) {
					_currentRow = 0;
					_EmailRows.Shuffle();
				}
				_LabelFrom.text = string.Format( "From:\n{0}", row._line);
				_LabelBody.text = row._line2;

				// The coin value is fixed here, when the email opens; a coinvalue payout later
				// spends this stored amount.
				_biCurrentReward = PanelMain.Instance.GetHyperbitBTCConversion();

				string btnStr = string.Empty;

				_currentPrize = _rewardShuffle.Next();

				// banner ads don't do coins
				if ( _currentType == EmailTypes.banner && _currentPrize == EmailRewardPrize.coinvalue ) {
					_currentPrize = EmailRewardPrize.coinblast;
				}

				// Push, invite, news and share set a fixed prize and mark themselves as shown so
				// they are not offered again; video, interstitial and banner keep the prize drawn
				// from the bag.
				switch( _currentType ) {
					case EmailTypes.push:
					_LabelTask.text = "Enable Push Notifications";
					btnStr = "SURE!";
					_currentPrize = EmailRewardPrize.hb1;
					_EmailPushPrompt = true;
					MySettings.Save( SaveKeys.emailPushPrompt, true );
					break;

					case EmailTypes.invite:
					_LabelTask.text = "Invite Facebook Friends to Play";
					btnStr = "SURE!";
					_currentPrize = EmailRewardPrize.hb2;
					_EmailInvitePrompt = true;
					MySettings.Save( SaveKeys.emailInvitePrompt, true );
					break;

					case EmailTypes.noodlenews:
					_didShowNoodleNews = true;	
					_LabelFrom.text = string.Format( "From:\nZalmevel Studios");
					_LabelBody.text = "We've got some exciting news for you!";
					isNoodleNewsAvailable = false;
					_LabelTask.text = "Read Noodle News";
					btnStr = "READ!";
					_currentPrize = EmailRewardPrize.coinblast;
					break;

					case EmailTypes.quamefennews:
					_didShowQuameFenNews = true;
					_LabelFrom.text = string.Format( "From:\nQuameFen Games");
					_LabelBody.text = "We've got some exciting news for you!";
					_LabelTask.text = "Read QuameFen News";
					btnStr = "READ!";
					_currentPrize = EmailRewardPrize.coinblast;
					break;

					case EmailTypes.video:
					_LabelTask.text = "Watch a Video";
					btnStr = "WATCH!";
					break;

					case EmailTypes.interstitial:
					_LabelTask.text = "View an Ad";
					btnStr = "VIEW!";
					break;

					case EmailTypes.banner:
					_LabelTask.text = string.Format( "Enable Banner Ads for {0} Seconds", GameVars.BannerAdSeconds);
					btnStr = "SURE!";
					break;

					case EmailTypes.share:
					_LabelFrom.text = string.Format( "From:\nA Friend");
					_LabelBody.text =  "You look amazing and so does your room!";
					isShareQueued = false;
					_LabelTask.text = string.Format( "Share a Selfie");
					btnStr = "SURE!";
					_currentPrize = EmailRewardPrize.coinblast;
					break;
				}

				_sprHb.gameObject.SetActive( false );
				_sprCoin.gameObject.SetActive( false);

				// Only the icon that matches the prize stays on; both sprites are hidden first so
				// the icon from the previous email does not linger.
				switch ( _currentPrize ) {
					case EmailRewardPrize.coinvalue:
					_sprCoin.gameObject.SetActive( true);
					_LabelReward.text = string.Format( "Reward:    {0}", _biCurrentReward.SizeSuffixBig() );
					break;

					case EmailRewardPrize.coinblast:
					_sprCoin.gameObject.SetActive( true);
					_LabelReward.text = string.Format( "Reward:    {0}x Coin Blast", PanelMain.Instance.GetHyperbitBTCModifier(1) );
					break;
			
					case EmailRewardPrize.hb1:
					_sprHb.gameObject.SetActive( true);
					_sprHb.spriteName = "Hyperbit0000";
					_LabelReward.text = string.Format( "Reward:    {0}", GameVars.EmailHbReward1 );
					break;

					case EmailRewardPrize.hb2:
					_sprHb.gameObject.SetActive( true);
					_sprHb.spriteName = "Hyperbit0000";
					_LabelReward.text = string.Format( "Reward:    {0}", GameVars.EmailHbReward2 );
					break;

					case EmailRewardPrize.tapbuff:
					_sprHb.gameObject.SetActive( true);
					_sprHb.spriteName = "IconEvent-TapSpeedUp";
					_LabelReward.text = string.Format( "Reward:    {0}x Tap Speed", GameVars.EmailTapX, GameVars.EmailTapSeconds );
					break;
				}

				// The open state stops Update from spawning while the popup is up; every way out
				// ends in ResetEmail, directly or after the reward.
				_emailState = EmailState.open;
				PanelMain.Instance.EventEnsureTime( 10 );

				// Button 3 is the positive button holding btnStr, which runs the task; DELETE
				// resets the email. The analytics event counts any other button as skipped.
				PopupWindow.Instance.Show( PopupWindowStyle.Email,  "NEW EMAIL", string.Empty, string.Empty, "DELETE", string.Empty, btnStr, (btnID,btnStr2)=> {
					MyFlurry.LogEvent(FlurryEvent.EmailReward, FlurryParams.Type, _currentType.ToString(),FlurryParams.PrizeType, _currentPrize.ToString(), FlurryParams.Skipped, (btnID!=3).ToYesNoString(), FlurryParams.VideoViews, _VideoViewCount.ToString(), FlurryParams.BannerViews, _BannerViewCount.ToString());

					if ( btnID == 3)
						DoTask(_currentType);
					else {
						ResetEmail();
					}
				} );
			}
		}
	}
		
	/// <summary>
	/// Instant rewards wait in DoRewardCR and then pay out; otherwise a reward-mode icon is spawned
	/// that the player must tap.
	/// </summary>
	public void DoReward(bool bInstant) {
		if ( bInstant ) {
			StartCoroutine(DoRewardCR());
		} else {
			_bRewardMode = true;
			SpawnEmail();
		}
	}

	IEnumerator DoRewardCR() {
		yield return new WaitForSeconds(0.5f);

		// Polls every half second until no random event, tap buff or in-app purchase is in
		// progress, so the reward popup does not overlap them.
		while ( RandomEvent.Instance.isVisible || PanelMain.Instance._currentTapBuff != BuffTapType.none || MyIAP._isProcessing ) {
			yield return new WaitForSeconds(0.5f);
		}

		DoRewardActual();
	}

	/// <summary>
	/// Shows the prize popup for _currentPrize with a title based on _currentType, and grants the
	/// prize in the button callback after ResetEmail.
	/// </summary>
	void DoRewardActual() {
		string title = "REWARD";
		string body = "Thank you!\n\nTap OK for reward.";

		switch ( _currentType ) {
			case EmailTypes.video:
			title = "VIDEO REWARD";
			break;
			case EmailTypes.interstitial:
			title = "AD REWARD";
			break;
			case EmailTypes.banner:
			title = "BANNER REWARD";
			break;
			case EmailTypes.noodlenews:
			case EmailTypes.quamefennews:
			title = "NEWS REWARD";
			break;
			case EmailTypes.share:
			title = "SHARE REWARD";
			break;
		}

		PanelMain.Instance.EventEnsureTime( 10 );
		SoundManager.PlaySound( SoundName.fanfare2, 1f, 1f );

		// Coin blast uses the conversion value at payout time, while coinvalue uses
		// _biCurrentReward as it was when the email opened.
		BigInteger biReward = PanelMain.Instance.GetHyperbitBTCConversion();

		switch ( _currentPrize ) {
			case EmailRewardPrize.coinblast:
			PopupWindow.Instance.Show( PopupWindowStyle.Reward,  title, body, string.Empty, string.Empty, "OK!", string.Empty, (btnID,btnStr)=> {
				ResetEmail();
				PanelMain.Instance.SpawnCoin( CoinSourceType.EmailReward, PanelMain.SpawnMode.spawnCoinValue, 0, _sprCoin.gameObject, biReward );
			} );
			break;

			case EmailRewardPrize.tapbuff:
			// The phone is closed first so the player can tap during the buff; the buff only
			// starts if START (button 3) is chosen.
			if ( SmartPhone.Instance.isPhoneOpen ) {
				SmartPhone.Instance.ClosePhone();
			}
			body = 	string.Format( "You will receive {0} TIMES your current Per Tap value for the next {1} seconds!",  GameVars.EmailTapX, GameVars.EmailTapSeconds );
			PopupWindow.Instance.Show( PopupWindowStyle.Reward,  title, body, "IconEvent-TapSpeedUp", "SKIP", string.Empty, "START!", (btnID,btnStr)=> {
				ResetEmail();
				if ( btnID == 3 )
					PanelMain.Instance.BuffStartTap( GameVars.EmailTapSeconds, GameVars.EmailTapX );
			} );
			break;

			case EmailRewardPrize.coinvalue:
			PopupWindow.Instance.Show( PopupWindowStyle.Reward,  title, body, string.Empty, string.Empty, "OK!", string.Empty, (btnID,btnStr)=> {
				ResetEmail();
				PanelMain.Instance.SpawnCoin( CoinSourceType.EmailReward, PanelMain.SpawnMode.spawnCoinValue, 0, _sprCoin.gameObject, _biCurrentReward );
			} );
			break;

			case EmailRewardPrize.hb1:
			PopupWindow.Instance.Show( PopupWindowStyle.Reward,  title, body, string.Empty, string.Empty, "OK!", string.Empty, (btnID,btnStr)=> {
				ResetEmail();
				PanelMain.Instance.SpawnCoin( CoinSourceType.EmailReward, PanelMain.SpawnMode.spawnHyperbit, GameVars.EmailHbReward1, _sprCoin.gameObject );
			} );
			break;

			case EmailRewardPrize.hb2:
			PopupWindow.Instance.Show( PopupWindowStyle.Reward,  title, body, string.Empty, string.Empty, "OK!", string.Empty, (btnID,btnStr)=> {
				ResetEmail();
				PanelMain.Instance.SpawnCoin( CoinSourceType.EmailReward, PanelMain.SpawnMode.spawnHyperbit, GameVars.EmailHbReward2, _sprCoin.gameObject );
			} );
			break;
		}
		
	}

	/// <summary>
	/// A banner that loads ends in a reward-mode email; a banner that fails shows a notice and
	/// starts the normal spawn timer again.
	/// </summary>
	public void OnBannerComplete(bool gotAd ) {
		if ( gotAd ) {
			DoReward( false);
		} else {
			string body = "Unable to retrieve an ad at this time.\n\nPlease try again later.";
			PopupWindow.Instance.Show( PopupWindowStyle.Reward,  "BANNER AD", body, string.Empty, string.Empty, "OK!", string.Empty, (btnID,btnStr)=> {
				ResetEmail();
			} );
		}
	}

	/// <summary>
	/// The popup is marked viewed before the bShow check, so a call with false only records the
	/// view. If there is no popup info, the email is reset.
	/// </summary>
	void ShowNoodleNews(bool bShow) {
		NoodleNews.NoodleNewsPopup p = NoodleNews.GetPopupInfo();
		if ( p == null ) {
			ResetEmail();
			return;
		}

		NoodleNews.SetPopupViewed(p);

		if ( !bShow )
			return; 

		PanelMain.Instance.EventEnsureTime( 15 );

		int popID = p.popup_id;
		
		string btnNeg = p.negative_button_text.ToUpper();
		string btnPos = p.positive_button_text.ToUpper();

		// Both buttons lead to a reward: the positive one through ShowNoodleNewsClickedCR, the
		// negative one directly through DoReward.
		PopupWindow.Instance.Show(PopupWindowStyle.PushMsg, p.title, p.description, "Email-Notification", btnNeg, string.Empty, btnPos, (btnID, _) => {

			if (btnID == 3) {
				StartCoroutine(ShowNoodleNewsClickedCR(p));

				MyAnalytics.DesignEvent(string.Format("NNews:Click:{0}:{1}",  popID, btnPos));
			} else {
				DoReward(false);
				
				MyAnalytics.DesignEvent(string.Format("NNews:Click:{0}:{1}", popID, btnNeg));
			}  

		});

	}

	/// <summary>
	/// The button number is ignored; any click on the campaign grants the reward after a one-second
	/// delay.
	/// </summary>
	void QuameFenNewsClick(int btnNum) {
		StartCoroutine(QuameFenNewsClickAwardCR());
	}

	IEnumerator QuameFenNewsClickAwardCR() {
		yield return new WaitForSeconds(1f);
		DoReward(false);
	}

	IEnumerator ShowNoodleNewsClickedCR(NoodleNews.NoodleNewsPopup p) {
		yield return new WaitForSeconds(0.5f);
		NoodleNews.PositiveButtonClicked(p);

		D.Log("NoodleNews Will Open URL: " + p.parameter_2);
		yield return new WaitForSeconds(0.5f);
		DoReward(false);
	}


	/// <summary>
	/// ResetEmail runs first so that _emailState is none again, letting the later DoReward(false)
	/// spawn its reward icon through SpawnEmail.
	/// </summary>
	void DoTask(EmailTypes eType) {
		ResetEmail();
		switch( eType ) {
			case EmailTypes.share:
			MySocial.Instance.ShareRoom(MySocial.ShareRoomSource.Email, (iRes)=>{
				if ( iRes == 1 ) {
					DoReward(false);
				} else {
					ResetEmail();
				}
			});
			break;

			case EmailTypes.noodlenews:
			ShowNoodleNews(true);
			break;

			case EmailTypes.quamefennews:
			ServerSettings.ServerCampaignShow(this._fpNews, QuameFenNewsClick);
			break;

			case EmailTypes.push:
			ResetEmail();
			AppFreeStuff.Instance.StartPushEnable( null );
			break;

			case EmailTypes.invite:
			ResetEmail();
			AppFreeStuff.Instance.StartInvite();
			break;

			case EmailTypes.banner:
			// No reward is granted here; the banner outcome comes back through OnBannerComplete.
			AdMoPubManager.Instance.ShowBannerAd( false );
			break;

			case EmailTypes.video:
			VideoMediation.ShowVideo( MyAdLocation.emailReward, _VideoProviders, (result)=> {
				PanelMain.Instance.EventEnsureTime( 5 );
				// Only a success counts and is saved toward the video cap; a failure shows a
				// notice, and any other result just resets quietly.
				if ( result == (int)VideoMediation.VideoResult.success) {
					++_VideoViewCount;
					MySettings.Save( SaveKeys.emailVideoCount, _VideoViewCount);
					DoReward( false );
				} else {
					if ( result == (int)VideoMediation.VideoResult.failed ) {
						PopupWindow.Instance.Show(PopupWindowStyle.Phone, "OOPS", "Either something went wrong or you canceled before finishing the video.", string.Empty, string.Empty, "OK", string.Empty, (btnID,result2)=> { });
					}
					ResetEmail();
				}
			});
			break;

			case EmailTypes.interstitial:
			VideoMediation.ShowAd( MyAdLocation.emailReward, MyAdProviders.all, (result)=> {
				PanelMain.Instance.EventEnsureTime( 5 );
				if ( result == (int)VideoMediation.VideoResult.success) {
					++_AdViewCount;
					MySettings.Save( SaveKeys.emailAdCount, _AdViewCount);
					DoReward( false );
				} else {
					if ( result == (int)VideoMediation.VideoResult.failed ) {
						PopupWindow.Instance.Show(PopupWindowStyle.Phone, "OOPS", "Something went wrong.", string.Empty, string.Empty, "OK", string.Empty, (btnID,result2)=> { });
					}
					ResetEmail();
				}
			});
			break;
		}
	}

	/// <summary>
	/// Static counters compared against the GameVars caps in the offer checks; each increment is
	/// saved under its own key.
	/// </summary>
	public static int _VideoViewCount = 0;
	public static int _AdViewCount = 0;
	public static int _BannerViewCount = 0;
	public static MyVideoProviders _VideoProviders = MyVideoProviders.all;

	/// <summary>
	/// Counts each banner that becomes visible toward EmailBannerViewsMax, so BannerOffersAvailable
	/// stops offering banners once the cap is reached.
	/// </summary>
	public void OnNewBannerVisible() {
		++_BannerViewCount;
		MySettings.Save( SaveKeys.emailBannerCount, _BannerViewCount);
	}

	/// <summary>
	/// Pauses in the first two seconds after start are ignored. On resume, an email left open is
	/// reset so the spawn timer runs again.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if ( Time.time < 2f ) {
			return;
		}
		
		if ( !pause ) {
			if ( _emailState == EmailState.open ) {
				if ( bVerboseLog ) D.LogD( "OnApplicationPause: ResetEmail");
				ResetEmail();
			}
		}
	}
}
