/*
 * Turns presses on the coin area into coin spawns and runs an auto-tap while the press is held.
 * Each press counts a manual tap, and the first press starts a hold tracked by the static
 * isHolding flag. Once the hold passes 0.5 seconds, Update calls OnAutoTap every frame. A hold
 * ends when the touch that started it is released or when StopAutoTap is called through the static
 * Instance.
 */
using UnityEngine;

public class CoinSpawnCollider : MonoBehaviour
{
	public PanelMain pMain;
	public static CoinSpawnCollider Instance;
	public static bool isHolding = false;

	private float fTimer = 0;
	private int _startTouchID;
	private float _timeSinceLastSpawn;

	public void OnPress(bool isDown)
	{
		if (SmartPhone.Instance.isPhoneOpen) return;
		if (TaskSystem.Instance._sprHandPoint.gameObject.activeInHierarchy) return;

		if (isDown)
		{
			// Only touch IDs below 2 spawn a tap coin, but any press can start a hold.
			if (UICamera.currentTouchID < 2)
			{
				pMain._manualTaps++;
				pMain.SpawnCoin(CoinSourceType.TapNormal, PanelMain.SpawnMode.normalTap);
			}

			if (!isHolding)
			{
				_startTouchID = UICamera.currentTouchID;
				OnHoldStart();
				isHolding = true;
			}
		}
		else // RELEASED
		{
			// Only releasing the touch that started the hold ends it and resets the timer.
			if (UICamera.currentTouchID == _startTouchID)
			{
				if (isHolding)
				{
					OnHoldEnd();
					isHolding = false;
				}

				fTimer = 0;
			}
		}
	}

	#region HOLDING (AUTOTAP)
	private void Awake()
	{
		Instance = this;
	}

	public static void StopAutoTap()
	{
		if (Instance == null) return;
		Instance._StopAutoTap();
	}

	public void _StopAutoTap()
	{
		if (isHolding)
		{
			OnHoldEnd();
			isHolding = false;
		}
		fTimer = 0;
	}

	void Update()
	{
		// ONHOLD
		if (isHolding)
		{
			fTimer += Time.deltaTime;

			if (fTimer > 0.5f)
			{
				OnAutoTap();
			}
		}
	}

	void OnHoldStart()
	{
		_timeSinceLastSpawn = 0;
	}
	void OnHoldEnd()
	{
	}

	void OnAutoTap()
	{
		if (((pMain._IAPAutoMinerLevel > 0 && PanelMain._IAPAutoMinerEnabled) || PanelMain._timeBuffTurboMinerFinished > 0))
		{
			// The loop catches up to Time.time, so a long frame spawns several coins. The first
			// pass sets the schedule to now, then each pass adds 1/spawnRate. For example, if the
			// bonuses sum to 4, spawnRate is 5 and coins come every 0.2 seconds. Auto-miner levels
			// outside 1–5 add nothing.
			while (Time.time > _timeSinceLastSpawn)
			{
				pMain.SpawnCoin(CoinSourceType.TapAuto, PanelMain.SpawnMode.normalTap);
				if (_timeSinceLastSpawn == 0)
				{
					_timeSinceLastSpawn = Time.time;
				}

				float spawnRate = 0;

				if (PanelMain._timeBuffTurboMinerFinished > 0)
				{
					spawnRate += PanelMain._iBuffTurboMinerMod;
				}

				if (pMain._IAPAutoMinerLevel > 0 && PanelMain._IAPAutoMinerEnabled)
				{
					switch (pMain._IAPAutoMinerLevel)
					{
						case 1:
							spawnRate += GameVars.IAP_AutoTapSpeed1;
							break;
						case 2:
							spawnRate += GameVars.IAP_AutoTapSpeed2;
							break;
						case 3:
							spawnRate += GameVars.IAP_AutoTapSpeed3;
							break;
						case 4:
							spawnRate += GameVars.IAP_AutoTapSpeed4;
							break;
						case 5:
							spawnRate += GameVars.IAP_AutoTapSpeed5;
							break;
					}
				}
				
				spawnRate++;
				_timeSinceLastSpawn += 1f / spawnRate;
			}
		}
	}
	#endregion
}
