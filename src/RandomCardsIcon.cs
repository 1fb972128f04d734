/*
 * Shows a tappable cards icon that flies from the coin spawn point into a free icon slot and bobs
 * there until tapped. SpawnIcon schedules a retry five seconds later when PanelMain refuses
 * spawning, and Update performs the retry. Tapping releases the slot, hides the icon and calls
 * RandomEvent.ShowReal.
 */
using UnityEngine;
using Holoville.HOTween;

public class RandomCardsIcon : MonoBehaviour
{
	bool bVerboseLog = true;

	public static RandomCardsIcon Instance;
    public  GameObject _goParent;
	/// <summary>
	/// Becomes visible when spawned and returns to none when tapped.
	/// </summary>
	[System.NonSerialized] public ThisState _state = ThisState.none;

	/// <summary>
	/// Zero means no retry is pending; otherwise it holds the Time.time at which Update calls
	/// SpawnIcon again.
	/// </summary>
	float				_fSpawnTime = 0;
	PanelMain.IconSlotEntry _iconSlotEntry;

	//------------------------------------------
	
	public enum ThisState
	{
		none=0,
		visible,
		open,
	}

	//------------------------------------------
	
	void Awake()
	{
        Instance = this;
        GetComponent<Collider>().enabled = false;
	}

	//------------------------------------------

	public void SpawnIcon()
	{
		// A visible icon is not spawned twice.
		if (_state == ThisState.visible) return;

		if (!PanelMain.Instance.GeneralSpawnItemCheck(false))
		{
			if (bVerboseLog) D.Log("Can't spawn cards yet, try again in a few");
			// _state stays none, so Update retries after this time.
			_fSpawnTime = Time.time + 5.0f;
			return;
		}

		_fSpawnTime = 0;

        Instance.GetComponent<Collider>().enabled = true;
		_state = ThisState.visible;
        _goParent.gameObject.SetActive(true);

        HOTween.Kill(_goParent.transform);
        HOTween.Kill(transform);

        _goParent.transform.localPosition = new Vector3(0,0,0);

        SoundManager.PlaySound(SoundName.newMail, 1, 1); // Fanfare

        transform.localPosition = PanelMain.Instance._CoinSpawnPoint;
        transform.localScale = new Vector3(0, 0, 0);
		_iconSlotEntry = PanelMain.Instance.IconSlotFindOpen(PanelMain.IconSlotType.cards, gameObject);

        HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-175, _iconSlotEntry.yPos, 0), false).Prop("localScale", new Vector3(1,1,1)).Ease
        (
            EaseType.EaseOutSine
        ).OnComplete
        (delegate ()
        {

        }));

        // After the fly-in, the icon bobs 20 units up and down forever until it is killed on tap.
        HOTween.To(_goParent.transform, 0.5f, new TweenParms().Delay(0.5f).Prop("localPosition", new Vector3(0,20,0), true).Ease
	        (
		        EaseType.EaseOutSine
	        )
			.Loops(-1, LoopType.Yoyo));
	}

	//------------------------------------------

	public static void SetVisible(bool visible)
	{
		if (Instance != null)
		{
			// Showing is ignored when no icon has been spawned, so a hidden panel cannot reveal an
			// empty icon.
			if(visible && Instance._state == ThisState.none) return;

			Instance.GetComponent<Collider>().enabled = visible;
			Instance._goParent.SetActive(visible);
		}
	}

	void OnPress(bool isDown)
	{
	    if (!isDown) return;
        // Ignores presses while the idle timer is at or below the fast-tap threshold.
        if (PanelMain.Instance._timeIdleTimer <= GameVars.MinTimeIgnoreFastTaps) return;

		if (_iconSlotEntry != null) PanelMain.Instance.IconSlotDone(_iconSlotEntry);
		_iconSlotEntry = null;

	    SetVisible(false);
		_state = ThisState.none;
		_fSpawnTime = 0;
		RandomEvent.Instance.ShowReal();

		HOTween.Kill(_goParent.transform);
		HOTween.Kill(transform);
	}

	//------------------------------------------
	
	void Update()
	{
		// Retries only while no icon is out and a retry time is set.
		if (_state != ThisState.none) return;
		if (_fSpawnTime == 0) return;

		if (Time.time > _fSpawnTime)
			SpawnIcon();
	}
	//------------------------------------------
	
}
