/*
 * Runs in-app purchases through the Unibill library: store readiness, purchase and restore
 * requests, receipt checking, and handing the bought item to the game. PurchaseSku or
 * RestorePurchases checks the static busy flags and shows a wait popup, then calls into Unibiller.
 * The library reports back through the handlers attached in Start. A completed purchase goes to
 * ValidatePurchase, which saves the product id and purchase token in encrypted prefs and starts
 * ValidatePurchaseCR. Verification ends in onPurchasedVerified, which clears the saved record,
 * reports analytics unless restoring, and awards the item. The static source and out-of-money
 * flags carry context from the request to those later callbacks.
 */
#define UNIBILL_USE_ANDROID_MARKET
#define UNIBILL_USE_ANDROID_OPENIAB
#define UNIBILL_USE_AMAZON
#define UNIBILL_USE_AMAZON_SANDBOX
#define UNIBILL_USE_WP8
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Where a purchase was started from; it is passed to analytics as a string. Restore marks a
/// purchase the player did not start from a game screen.
/// </summary>
public enum IAPSource {
	None		= 0,
	Restore,
	Assets,
	Miners,
	Pets,
	Store,
	Casino, 
	Supercharge,
	CharCustomize,
	CardDouble,
	CardReveal,
	CardSkip,
	TimeTravelUnlock,
	FPNews,
	SBSale,
}

/// <summary>
/// Game-side product keys. none (0) is the value SkuLookup returns when a store id has no entry,
/// and it is the only member missing from _lookupSku.
/// </summary>
public enum IAPsku {
	none,
	Sku_Hb50,
	Sku_Hb250,
	Sku_Hb1000,
	Sku_PremiumSpin,
	Sku_AutoMiner1,
	Sku_AutoMiner2,
	Sku_AutoMiner3,
	Sku_CoinDoubler,
	Sku_HbDoubler,
	Sku_Cat,
	Sku_Hb150,
	Sku_Hb500,
	Sku_AutoMiner4,
	Sku_Hb2200,
	Sku_Hb5000,
	Sku_Hb350,
	Sku_AutoMiner5,
	Sku_OfflinePerm1,
	Sku_OfflinePerm2,
	Sku_OfflinePerm3,
}

public partial class MyIAP : MonoBehaviour {
	public static MyIAP Instance;
	/// <summary>
	/// Maps each SKU to its store product id. SkuLookup searches the values to go back from an id
	/// to a SKU.
	/// </summary>
	public static Dictionary<IAPsku, string> _lookupSku = new Dictionary<IAPsku, string> {
		{IAPsku.Sku_Hb50,			"com.zalmevel.bitcoin.hyperbits1"},
		{IAPsku.Sku_Hb250,			"com.zalmevel.bitcoin.hyperbits2"},
		{IAPsku.Sku_Hb1000,			"com.zalmevel.bitcoin.hyperbits3"},
		{IAPsku.Sku_PremiumSpin,	"com.zalmevel.bitcoin.spin"},
		{IAPsku.Sku_AutoMiner1,		"com.zalmevel.bitcoin.miner1"},
		{IAPsku.Sku_AutoMiner2,		"com.zalmevel.bitcoin.miner2"},
		{IAPsku.Sku_AutoMiner3,		"com.zalmevel.bitcoin.miner3"},
		{IAPsku.Sku_CoinDoubler,	"com.zalmevel.bitcoin.doubler1"},
		{IAPsku.Sku_HbDoubler,		"com.zalmevel.bitcoin.doubler2"},
		{IAPsku.Sku_Cat,			"com.zalmevel.bitcoin.cat"},
		{IAPsku.Sku_Hb150,			"com.zalmevel.bitcoin.hyperbits4"},
		{IAPsku.Sku_Hb500,			"com.zalmevel.bitcoin.hyperbits5"},
		{IAPsku.Sku_AutoMiner4,		"com.zalmevel.bitcoin.miner4"},
		{IAPsku.Sku_Hb2200,			"com.zalmevel.bitcoin.hyperbits6"},
		{IAPsku.Sku_Hb5000,			"com.zalmevel.bitcoin.hyperbits7"},
		{IAPsku.Sku_Hb350,			"com.zalmevel.bitcoin.hyperbits8"},
		{IAPsku.Sku_AutoMiner5,		"com.zalmevel.bitcoin.miner5a"},
		{IAPsku.Sku_OfflinePerm1,	"com.zalmevel.bitcoin.offlineperm1"},
		{IAPsku.Sku_OfflinePerm2,	"com.zalmevel.bitcoin.offlineperm2"},
		{IAPsku.Sku_OfflinePerm3,	"com.zalmevel.bitcoin.offlineperm3"},
	};

	public static bool _debugLogging = false;

	/// <summary>
	/// Read by onPurchasedVerified: while it is Restore, sales analytics are skipped. Since that is
	/// the default, purchases delivered before any PurchaseSku call are treated as restores.
	/// </summary>
	public static IAPSource _purchaseSource = IAPSource.Restore;
	public static bool _outOfMoneyPurchase = false;
	/// <summary>
	/// Set only by onBillerReady. Nothing shown resets it to false, so one non-critical ready event
	/// enables purchasing for the rest of the session.
	/// </summary>
	public static bool _isBillingReady = false;
	/// <summary>
	/// Shared busy lock. Both PurchaseSku and RestorePurchases refuse to start while it is set.
	/// OnFailedToValidate also holds it while its dialogs are open.
	/// </summary>
	public static bool _isProcessing = false;
	public static bool _isRestoring = false;

	void Awake () {
		Instance = this;
	}

	void Start () {
		// Handlers are attached before Initialise, so callbacks raised during initialization
		// already have listeners.
		Unibiller.onBillerReady += onBillerReady;
		Unibiller.onTransactionsRestored += onTransactionsRestored;
		Unibiller.onPurchaseFailed += onPurchaseFailed;
		Unibiller.onPurchaseCompleteEvent += onPurchaseComplete;
		Unibiller.onPurchaseDeferred += onPurchaseDeferred;
		
		Unibiller.Initialise(null); 
	}

	/// <summary>
	/// The store is holding the purchase pending approval. The busy lock is released, so other
	/// purchases can start while this one waits.
	/// </summary>
	void onPurchaseDeferred(PurchasableItem e)
	{
		EndProcessing();
		D.LogD(string.Format ("MyIAP: Purchase deferred: {0}" , e.Id));

		IAPsku sku = SkuLookup(e.Id);
		MyFlurry.LogEvent(FlurryEvent.IAPDeferred, FlurryParams.Type, sku.ToString());

		string msg = string.Format ("{0} is waiting approval!", e.localizedTitle);
		PopupWindow.Instance.ShowMsg( PopupWindowStyle.Main, "WAITING APPROVAL", msg );
	}

	/// <summary>
	/// Guarded so repeated calls show the wait popup only once. EndProcessing closes it once in the
	/// same way.
	/// </summary>
	static void StartProcessing (string msg = "") {
		if(!_isProcessing) {
			_isProcessing = true;
			PopupWindow.Instance.ShowIAPWait(msg);
		}
	}

	static void EndProcessing () {
		if(_isProcessing) {
			_isProcessing = false;
			PopupWindow.Instance.CloseWindowWaitQueue();
		}
	}

	/// <summary>
	/// Runs the same three gates as PurchaseSku: store ready, network reachable, not busy. Each
	/// rejection shows its own popup. The lock is released in onTransactionsRestored.
	/// </summary>
	public static void RestorePurchases () {
		if( !CheckBillingReady() ) {
			return;
		}
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "NO CONNECTION", "You currently have no data connection.");
			return;
		}

		if(_isProcessing) {
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "BUSY", "Current transaction still in process.");
			return;
		}

		StartProcessing();
		_isRestoring = true;
		_purchaseSource = IAPSource.Restore;
		_outOfMoneyPurchase = false;
		Unibiller.restoreTransactions();
	}

	public static bool CheckBillingReady () {
		if( !_isBillingReady ) {
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "NO STORE", "Connection to store is not available or In App Purchases have been disabled.");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Throws KeyNotFoundException for IAPsku.none, because that key is not in _lookupSku.
	/// </summary>
	public static PurchasableItem GetItemDetails (IAPsku sku) {
		return Unibiller.GetPurchasableItemById( _lookupSku[sku] );
	}

	public static void PurchaseSku (IAPsku sku, IAPSource source, bool OutOfMoneyPurchase = false) {
		if( !CheckBillingReady() ) {
			return;
		}
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "NO CONNECTION", "You currently have no data connection.");
			return;
		}
		
		if(_isProcessing) {
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "BUSY", "Current transaction still in process.");
			return;
		}

		// A non-empty saved purchase token means an earlier receipt has not yet been verified or
		// cleared. New purchases stay blocked until ClearSavedTransaction empties it.
		string validateSig = PanelMain.Instance.SettingLoadPrefsEnc<string>(SaveKeys.ValidateREC, string.Empty);
		if(!string.IsNullOrEmpty(validateSig)) {
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "BUSY", "Current transaction still in process.");
			return;
		}
		// Set after the connection and busy checks, so a rejected attempt leaves the source of a
		// pending purchase or restore alone.
		_purchaseSource = source;
		_outOfMoneyPurchase = OutOfMoneyPurchase;

		if(_debugLogging) {
			D.LogD("Trying to purchase: {0} - {1}", sku, _lookupSku[sku]);
		}
		
		PurchasableItem item =  Unibiller.GetPurchasableItemById( _lookupSku[sku] );
		if(item == null) {
			Debug.LogError("MyIAP: Cant find item to purchase in DB");
			return;
		}
		// A non-consumable with a purchase count above zero has the library's transaction record
		// cleared before it is bought again.
		if( item.PurchaseType == PurchaseType.NonConsumable && Unibiller.GetPurchaseCount( item ) > 0 ) {
			Unibiller.clearTransactions();
		}

		MyFlurry.LogEvent(FlurryEvent.IAPStart, FlurryParams.Type, sku.ToString());
		StartProcessing();
		// The result arrives later through onPurchaseComplete, onPurchaseFailed or
		// onPurchaseDeferred, and each of those paths releases the busy lock.
		Unibiller.initiatePurchase( item, "" );
	}

	void onBillerReady(UnibillState state) {
		D.LogD("MyIAP: onBillerReady: {0}" , state);

		// Any state except CRITICAL_ERROR counts as ready.
		if(state != UnibillState.CRITICAL_ERROR) {
			_isBillingReady = true;
		}
	}

	void onTransactionsRestored (bool success){
		EndProcessing();
		_isRestoring = false;

		if (success) {
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "RESTORE", "Restored purchases successfully!");
		} else {
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "RESTORE ERROR", "Sorry, there was a problem restoring your purchases or your data connection.");
		}
	}

	/// <summary>
	/// Nothing is awarded here. The item is granted only after validation calls
	/// onPurchasedVerified.
	/// </summary>
	void onPurchaseComplete(Unibill.PurchaseEvent e){
		if(_debugLogging) {
			D.LogD("MyIAP: Purchase OK: {0} - Verifying", e.PurchasedItem.Id);
		}

		ValidatePurchase(e);
	}

	/// <summary>
	/// Receives a store product id. If that id is not in the store catalogue, the price stays 0. If
	/// it maps to IAPsku.none, only the busy lock and saved record are cleared and nothing is
	/// awarded.
	/// </summary>
	void onPurchasedVerified(string pid) {
		EndProcessing();
		ClearSavedTransaction();
		double price = 0;
		PurchasableItem item =  Unibiller.GetPurchasableItemById( pid );
		if(item != null) {
			price = (double)item.priceInLocalCurrency;
		}

		IAPsku sku = SkuLookup(pid);
		if(sku != IAPsku.none) {
			// Only send this analytic if not silently restoring
			try {
				if(_purchaseSource != IAPSource.Restore) {
					OneSignal.SendPurchase(price);
					MyAnalytics.Instance.AttributionPurchase(
						(float)price, 
						item.isoCurrencySymbol, 
						sku.ToString(), 
						_purchaseSource.ToString(),
						_outOfMoneyPurchase);
					MyFlurry.LogEvent(FlurryEvent.IAPSuccess, FlurryParams.Type, sku.ToString(), FlurryParams.Price, price.ToString("F2"), FlurryParams.Source, _purchaseSource.ToString());
				}
			} catch (System.Exception e) {
				Bugsnag.Notify(e, "failed analytic call");
			}

			AwardItem(sku);
		}
	}

	/// <summary>
	/// When the time-travel unlock happens now, the item is awarded only after the player dismisses
	/// the unlock popup. Otherwise it is awarded straight away.
	/// </summary>
	public void AwardItem(IAPsku sku) {
		D.LogD("MyIAP: AwardItem {0}", sku);

		// If time travel not unlocked, unlock it
		if(PanelMain.Instance.TimeTravelUnlock("IAP Purchase or Restored")) {
			MySettings.Save(SaveKeys.timeTravelUnlockPrompt, true);
			SoundManager.PlaySound(SoundName.fanfare2, 1f, 1f);
			string imgPath = "App-Icon-TimeTravelBig";

			string text = "The Time Travel app has been unlocked early!\n\nThank you.";
			PopupWindow.Instance.Show(PopupWindowStyle.Phone, "TIME TRAVEL UNLOCKED", text, imgPath, "", "SWEET!", "", (btnID, str) => {
				AwardItemNext(sku);
			});
		} else {
			AwardItemNext(sku);
		}
	}

	/// <summary>
	/// Routes each SKU to the screen that owns its reward. Related SKUs share one handler, which
	/// receives the SKU to tell them apart.
	/// </summary>
	void AwardItemNext(IAPsku sku) {
		switch(sku) {
			case IAPsku.Sku_Hb50:
			case IAPsku.Sku_Hb250:
			case IAPsku.Sku_Hb1000:
			case IAPsku.Sku_Hb150:
			case IAPsku.Sku_Hb500:
			case IAPsku.Sku_Hb2200:
			case IAPsku.Sku_Hb5000:
			case IAPsku.Sku_Hb350:
				AppGetHyperbits.Instance.OnPurchaseSucceded(sku);
				break;
			
			case IAPsku.Sku_Cat:
				AppStorePets.Instance.OnCatIAPPurchased();
				break;

			case IAPsku.Sku_CoinDoubler:
				AppSupercharge.Instance.OnCoinDoublerPurchased ();
				break;
			case IAPsku.Sku_HbDoubler:
				AppSupercharge.Instance.OnHbDoublerPurchased ();
				break;
			
			case IAPsku.Sku_AutoMiner1:
			case IAPsku.Sku_AutoMiner2:
			case IAPsku.Sku_AutoMiner3:
			case IAPsku.Sku_AutoMiner4:
			case IAPsku.Sku_AutoMiner5:
				AppSupercharge.Instance.OnAutoClickerPurchased(sku);
				break;
		
			case IAPsku.Sku_PremiumSpin:
				AppCasino.Instance.OnPurchaseSpin();
				break;
			
			case IAPsku.Sku_OfflinePerm1:
			case IAPsku.Sku_OfflinePerm2:
			case IAPsku.Sku_OfflinePerm3:
				AppSupercharge.Instance.OnOfflinePermPurchased(sku);
				break;
				
			default:
				Debug.LogWarning("AwardItem - Unhandled SKU: " + sku);
				break;
		}
	}

	/// <summary>
	/// FirstOrDefault returns a default KeyValuePair when no value matches, and that pair's Key is
	/// IAPsku.none. For example, an unknown id such as "x" yields none, not an exception.
	/// </summary>
	public IAPsku SkuLookup(string id) {
		IAPsku sku = IAPsku.none;
		try {
			sku = _lookupSku.FirstOrDefault(x => x.Value == id).Key;

		} catch (System.Exception ex) {
			D.LogD("SkuLookup Exception: {0}", ex.Message);
		}
		return sku;
	}

	/// <summary>
	/// Reached only through onPurchaseFailed with the UserCancelled reason. It releases the lock
	/// without showing a popup.
	/// </summary>
	void onCancelled(PurchasableItem item) {
		D.LogD("MyIAP: Purchase canceled: " + item.Id);

		IAPsku sku = SkuLookup(item.Id);
		EndProcessing();
		MyFlurry.LogEvent(FlurryEvent.IAPCancel, FlurryParams.Type, sku.ToString());
	}

	void onPurchaseFailed(Unibill.PurchaseFailedEvent pfe) {
		if( pfe.Reason == Unibill.PurchaseFailureReason.UserCancelled ) {
			onCancelled( pfe.PurchasedItem );
		} else {
			onFailedActual( pfe.PurchasedItem.Id, pfe.Reason.ToString() );
		}
	}

	/// <summary>
	/// Empties all three validation keys. Clearing the token is what lets PurchaseSku accept new
	/// purchases again.
	/// </summary>
	void ClearSavedTransaction() {
		PanelMain.Instance.SettingSavePrefsEnc(SaveKeys.ValidatePID, "");
		PanelMain.Instance.SettingSavePrefsEnc(SaveKeys.ValidateTID, "");
		PanelMain.Instance.SettingSavePrefsEnc(SaveKeys.ValidateREC, "");
	}

	/// <summary>
	/// failedValidate picks the verification-failure message instead of the generic one that
	/// includes the reason.
	/// </summary>
	void onFailedActual(string pid, string reason, bool failedValidate=false) {
		D.LogD("MyIAP: Purchase failed: " + pid);

		IAPsku sku = SkuLookup(pid);
		EndProcessing();
		ClearSavedTransaction();
		MyFlurry.LogEvent(FlurryEvent.IAPFail, FlurryParams.Type, sku.ToString(), FlurryParams.Error, reason);

		string msg;
		if(failedValidate) {
			msg = "Sorry, we could not verify your purchase. If you feel you were charged in error, please contact support.";
		} else {
			msg = string.Format ("Sorry, there was a problem with this purchase or your data connection.\n\nReason: {0}", reason);
		}
		PanelMain.Instance.EventEnsureTime(5f);
		PopupWindow.Instance.ShowMsg(PopupWindowStyle.Main, "PURCHASE ERROR", msg);
	}

	/// <summary>
	/// The product id is saved first, so ValidatePurchaseCR can read it even when the receipt does
	/// not parse.
	/// </summary>
	void ValidatePurchase (Unibill.PurchaseEvent e) {
		string receipt = e.Receipt;
		string pid = e.PurchasedItem.Id;
		PanelMain.Instance.SettingSavePrefsEnc(SaveKeys.ValidatePID, pid);

		// In the editor, both the product id and the receipt are replaced by a fixed sample
		// receipt, so the parsing path can run without a real store.
		if(Application.isEditor) {
			D.LogD("*** Using Test Receipt!");
			pid = "com.zalmevel.bitcoin.hyperbits1";
			receipt = "{\"json\":\"{\\\"orderId\\\":\\\"12999763169054705758.1332864580654566\\\"," +
					"\\\"packageName\\\":\\\"com.zalmevel.bitcoin\\\"," +
					"\\\"productId\\\":\\\"com.zalmevel.bitcoin.hyperbits1\\\"," +
					"\\\"purchaseTime\\\":1426554537255," +
					"\\\"purchaseState\\\":0," +
					"\\\"purchaseToken\\\":\\\"jgajemnlibhbfjegffpmkjop.AO-J1Owb_5QFIbHU1un1K4rnECgQ-WraV1XD2rfGLhdvNYiz-WtyxG1ZGCErjWwOF1u4ju_V2bY8kV2CNMV8cbPmBk-UARBqyk_4um83AxEoJkYzqQMapDotl-e_VU7j1apk96Brw_K4iHnLDmvyl4zBX5nZ2JCKFg\\\"}\"," +
					"\"developerPayload\":\"\"," +
					"\"signature\":\"SttMpv422jYjjD38JYh2vJ+TxR4camrtIPTtFxZJFI2f2ywMNqne085zQKy4ee9ky\\/NGYp98Je+Ci53vsWg+CyH5DXCLOkyuu0\\/KtveadIJ3zMltd6O3mbXi1LDQXO7TvjbwzDfNHOFEvemKJ09cKPOH3IUItkRg7ZZ9dN8DQWCa3BMDJDnmV41Mw8TXEhsZKqnuK3C\\/l4EIIt4DbB\\/1rrtwyKr+wtnDLadJaEVVfoFe8hP\\/DWftWQosk9BpIKOyKbtdvUNVcFWQ\\/vjjrqpPJRBhW8TVyhHDkeMp5QMZ928LZGwyFmF7X7pp+MEJ4V2qJRGn9Kfqk0W\\/vDbmAQnGPw==\"}";
		}

		// The receipt is an outer JSON object whose "json" field holds a second JSON document as a
		// string. That inner document is decoded again to read purchaseToken.
		Hashtable records = MyMiniJSON.JSON.jsonDecode(receipt) as Hashtable;
		if(records != null) {
			if(records.Contains("json")) {
				string json = records["json"].ToString();

				Hashtable purchaseRecord = MyMiniJSON.JSON.jsonDecode(json) as Hashtable;
				if(purchaseRecord != null) {
					if(purchaseRecord.Contains("purchaseToken")) {
						PanelMain.Instance.SettingSavePrefsEnc(SaveKeys.ValidateREC, purchaseRecord["purchaseToken"].ToString());
					}
				}

				// The signature is sent to analytics only on devices, never for the editor's
				// sample receipt.
				if(!Application.isEditor) {
					if(records.Contains("signature")) {
						string sig = records["signature"].ToString();
						MyAnalytics.Instance.Transaction(pid, e.PurchasedItem.priceInLocalCurrency, e.PurchasedItem.isoCurrencySymbol, json, sig, _purchaseSource, _outOfMoneyPurchase);
					}
				}
			}
		}

		// Runs whether or not parsing succeeded.
		StartCoroutine(ValidatePurchaseCR());
	}

	/// <summary>
	/// Starts the same coroutine with no new receipt, working only from whatever validation data is
	/// already saved in prefs.
	/// </summary>
	public void OnStartupCheck() {
		StartCoroutine(ValidatePurchaseCR());
	}

	void OnFailedToValidate(string pid, string reason, string text) {
		if(_debugLogging) {
			D.LogD("OnFailedToValidate: {0} Reason: {1}", pid, reason);
		}
		if(_debugLogging && !string.IsNullOrEmpty(text)) {
			D.LogD("OnFailedToValidate: Server: {0}", text);
		}

		IAPsku sku = SkuLookup(pid);
		EndProcessing();
		MyFlurry.LogEvent(FlurryEvent.IAPValidateFail, FlurryParams.Type, sku.ToString(), FlurryParams.Error, reason);

		// Set directly after EndProcessing. The lock blocks purchases and restores while the retry
		// dialog is open, without showing a wait popup.
		_isProcessing = true;

		PopupWindow.Instance.Show(
			PopupWindowStyle.Main, 
			"PURCHASE ERROR", 
			"Sorry, there was a problem verifying your purchase.\n\nMake sure you have a data connection and tap 'RETRY' to try again.", 
			"", "CANCEL", "", "RETRY", 
			(btnID, btnStr) => {
			_isProcessing = false;
			// Button ID 3 retries validation. Any other button leads to a forfeit confirmation,
			// where ID 3 forfeits through onFailedActual and clears the saved record, and any
			// other ID retries.
			if(btnID == 3) {
				StartCoroutine(ValidatePurchaseCR());
			} else {
				_isProcessing = true;
				
				PopupWindow.Instance.Show(
					PopupWindowStyle.Main, 
					"FORFEIT PURCHASE", 
					"Are you sure you wish to forfeit this purchase?", 
					"", "NO", "", "YES!", 
					(btnID2, btnStr2) => {
					_isProcessing = false;
					if(btnID2 == 3) {
						onFailedActual(pid, "RCPT: " + reason, true);
					} else {
						StartCoroutine(ValidatePurchaseCR());
					}
				});
			}
		});
	}
}
