/*
 * Collects offline earnings into one pending total and shows a clickable icon for it, which flies
 * into a free icon slot and bobs in place. Pressing the icon hides it, clears the total and opens
 * a popup whose button spawns coins worth the claimed amount. When the panel refuses a spawn,
 * Update retries every two seconds while the total is non-zero and the static _state is none.
 */
using System.Numerics;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

using UnityEngine;

public class OfflineRewards : MonoBehaviour
{
	public static OfflineRewards Instance;
	public GameObject _goParent;

	public enum ThisState
	{
		none,
		visible,
		open
	}
	/// <summary>
	/// Static, so SetVisible can read it. none means no icon or popup is up, visible means the icon
	/// is shown, and open means the popup is up.
	/// </summary>
	public static ThisState _state;
	private BigInteger _biOfflineTotal = 0;

	private bool bVerboseLog = false;
	private float _fSpawnTime = 0f;
	PanelMain.IconSlotEntry _iconSlotEntry;

	void Awake ()
	{
		Instance = this;
		gameObject.GetComponent<Collider>().enabled = false;
		_biOfflineTotal = 0;
	}

	/// <summary>
	/// Adds to the total before any check, so amounts arriving while the icon is shown or while a
	/// spawn is refused are kept and claimed together. A refused spawn sets the retry time two
	/// seconds ahead.
	/// </summary>
	public void SpawnOffline (BigInteger biReward)
	{
		_biOfflineTotal += biReward;

		if (_state == ThisState.visible)
			return;

		if (!PanelMain.Instance.GeneralSpawnItemCheck(false)) {
			if (bVerboseLog)
				D.Log ("Can't spawn offline yet, try again in a few");
			_fSpawnTime = Time.time + 2f;
			return;
		}


		Instance.GetComponent<Collider> ().enabled = true;
		_state = ThisState.visible;
		_goParent.gameObject.SetActive (true);
		// Killing earlier tweens stops a previous bobbing loop from stacking with the new one.
		HOTween.Kill (_goParent.transform);
		HOTween.Kill (transform);
		_goParent.transform.localPosition = new UnityEngine.Vector3 (0, 0, 0);
		SoundManager.PlaySound (SoundName.newMail, 1f, 1f);

		transform.localPosition = PanelMain.Instance._CoinSpawnPoint;
		transform.localScale = new UnityEngine.Vector3 (0, 0, 0);
		_iconSlotEntry = PanelMain.Instance.IconSlotFindOpen (PanelMain.IconSlotType.offline, gameObject);
		// Flies from the coin spawn point at scale zero to x -175 at the slot's height, growing to
		// full scale, over 0.5 seconds.
		HOTween.To (transform, 0.5f, new TweenParms().
                             Prop("localPosition", new UnityEngine.Vector3(-175,_iconSlotEntry.yPos,0), false).
                             Prop ("localScale", new UnityEngine.Vector3(1f,1f,1f), false).
		            Ease (EaseType.EaseOutSine)
		            .OnComplete (delegate() {

		})
		);

		// After the fly-in, the parent bobs 20 units up and back forever, relative to its starting
		// position.
		HOTween.To (_goParent.transform, 0.5f, new TweenParms().Delay(0.5f).Prop("localPosition", new UnityEngine.Vector3(0,20, 0), true).
		            Ease (EaseType.EaseOutSine).
		    				Loops (-1, LoopType.Yoyo));


	}

	/// <summary>
	/// Showing is refused while _state is none, so an icon already claimed or forfeited cannot
	/// reappear; hiding is allowed in any state.
	/// </summary>
	public static void SetVisible (bool visible)
	{
		if (Instance != null) {
			if (visible && _state == ThisState.none)
				return;

			Instance.GetComponent<Collider> ().enabled = visible;
			Instance._goParent.SetActive (visible);
		}
	}
	/// <summary>
	/// Discards the pending total and frees the icon slot.
	/// </summary>
	public void ForfeitClaim ()
	{
		HOTween.Kill (_goParent.transform);
		HOTween.Kill (transform);
		SetVisible (false);
		_state = ThisState.none;
		_biOfflineTotal = 0;
		if (_iconSlotEntry != null) {
			PanelMain.Instance.IconSlotDone (_iconSlotEntry);
			_iconSlotEntry = null;
		}
	}
	void OnPress (bool isDown) {
		if (!isDown)
			return;
		// Presses made while the idle timer is at or below MinTimeIgnoreFastTaps are ignored.
		if (PanelMain.Instance._timeIdleTimer <= GameVars.MinTimeIgnoreFastTaps)
			return;

		if (_iconSlotEntry != null) {
			PanelMain.Instance.IconSlotDone (_iconSlotEntry);
			_iconSlotEntry = null;
		}

		SetVisible (false);
		SoundManager.PlaySound (SoundName.fanfare1_alt, 1f, 1f);
		_state = ThisState.open;
		// The total is taken and zeroed before the popup opens, so earnings arriving meanwhile
		// start a new total. Update does not show that new total until the OK callback sets _state
		// back to none.
		BigInteger biCurrent = _biOfflineTotal;
		_biOfflineTotal = 0;

        string sCoins = "";
		string sizeSuffix = string.Format("  {0:0.0}{1}", QuameFen.SizeSuffixBig (biCurrent, "{0:0.##}"), sCoins);

		string title = "OFFLINE EARNINGS";
		string t1 = string.Format ("While you were away your upgraded investments earned:\n\n[00FF00]{0}[FFFFFF]\n\n[ffff00]HINT:[-] Upgrade your investments' offline level to increase timer and earn more while away.", sizeSuffix);
		PopupWindow.Instance.Show (PopupWindowStyle.Offline, title, t1, "ExchangeCoin4", sizeSuffix, "OK!", "", 
		                              delegate(int btnID, string result) { 
			PanelMain.Instance.SpawnCoin (CoinSourceType.OfflineEarnings, PanelMain.SpawnMode.spawnCoinValue, 0, PopupWindow.Instance.Button2.gameObject, biValue:biCurrent);
			_state = ThisState.none;
		});

		HOTween.Kill (_goParent.transform);
		HOTween.Kill (transform);

	}

	/// <summary>
	/// Once the retry time passes, tries the spawn again with nothing added to the total.
	/// </summary>
	void Update () {

		if (_state != ThisState.none || _biOfflineTotal == 0)
			return;

		if (Time.time > _fSpawnTime)
			SpawnOffline (0);

	}
}
