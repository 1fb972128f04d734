using UnityEngine;
using System.Collections;

/// <summary>
/// The time travel animation. AppTimeTravel sets the target era and shows this object; the
/// sequence plays, changes the era in the middle and then hides itself again.
/// </summary>
public class TimeTravelSequence : MonoBehaviour
{
	public static bool isTraveling;

	[System.NonSerialized]
	public GameEra era = GameEra.Modern;

	void OnEnable()
	{
		isTraveling = true;
		StartCoroutine(TravelCR());
	}

	void OnDisable()
	{
		isTraveling = false;
	}

	IEnumerator TravelCR()
	{
		SoundManager.PlaySound(SoundName.switchLocations);

		// The room fades out before the era is swapped behind it.
		yield return new WaitForSeconds(1.5f);
		EraManager.Instance.ChangeEra(era, false, false);
		yield return new WaitForSeconds(1.5f);

		isTraveling = false;
		gameObject.SetActive(false);
	}
}
