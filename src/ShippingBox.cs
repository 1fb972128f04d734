using UnityEngine;
using System.Collections;

/// <summary>
/// The drone's shipping box. PanelMain calls a box up by showing this object; the drone flies it
/// in and holds it until the player taps it, then PanelMain opens it and the box goes away. In
/// fast auto mode (the Special Delivery supercharge) boxes come one after another until the saved
/// count runs out.
/// </summary>
public class ShippingBox : MonoBehaviour
{
	public static ShippingBox Instance;

	/// <summary>
	/// The drone and box art, hidden while the phone, the customizer or a popup covers the room.
	/// </summary>
	public GameObject goDrone;

	public static bool isFastAutoMode;
	/// <summary>
	/// True while the drone holds a box that has not been opened.
	/// </summary>
	public static bool isHolding;

	private static bool _isVisible = true;
	private static bool _isDroneSoundOn;

	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
	{
		isHolding = true;
		goDrone.SetActive(_isVisible);
		DroneSoundLoop(_isVisible);
		StartCoroutine(DeliverCR());
	}

	void OnDisable()
	{
		isHolding = false;
		DroneSoundLoop(false);
	}

	IEnumerator DeliverCR()
	{
		// The drone flies in for a second and lowers the box.
		yield return new WaitForSeconds(1f);
		if (_isVisible)
		{
			SoundManager.PlaySound(SoundName.drone_dropbox);
		}
	}

	/// <summary>
	/// A tap on the box opens it.
	/// </summary>
	void OnClick()
	{
		if (!isHolding || !_isVisible) return;

		isHolding = false;
		PanelMain.Instance.Box_Click(gameObject);

		if (isFastAutoMode)
		{
			int boxesLeft = MySettings.Load(SaveKeys.FastModeBoxes, 0) - 1;
			MySettings.Save(SaveKeys.FastModeBoxes, boxesLeft);
			if (boxesLeft <= 0)
			{
				isFastAutoMode = false;
			}
		}

		StartCoroutine(CloseCR());
	}

	IEnumerator CloseCR()
	{
		// The box stays open while its reward flies out.
		yield return new WaitForSeconds(0.5f);
		PanelMain.Instance.BoxClose();
		if (isFastAutoMode)
		{
			PanelMain.Instance.BoxSpawnCheck();
		}
	}

	public static void SetVisible(bool visible)
	{
		_isVisible = visible;
		if (Instance == null || !Instance.gameObject.activeInHierarchy) return;

		Instance.goDrone.SetActive(visible);
		DroneSoundLoop(visible && isHolding);
	}

	/// <summary>
	/// Takes an unopened box away, and hides the drone when no box is up.
	/// </summary>
	public static void CloseOrHide()
	{
		if (isHolding)
		{
			PanelMain.Instance.BoxClose();
		}
		SetVisible(false);
	}

	public static void DroneSoundLoop(bool on)
	{
		if (on == _isDroneSoundOn) return;

		_isDroneSoundOn = on;
		if (on)
		{
			SoundManager.PlaySound(SoundName.drone_loop);
		}
		else
		{
			SoundManager.StopSound(SoundName.drone_loop);
		}
	}

	/// <summary>
	/// Boxes start once the start-up notices are done; a Special Delivery that was running when
	/// the game closed carries on with the boxes it has left.
	/// </summary>
	public static void OnBitcoinWarningDone()
	{
		isFastAutoMode = MySettings.Load(SaveKeys.FastModeBoxes, 0) > 0;
		SetVisible(true);
		PanelMain.Instance.BoxResetTimer();
	}
}
