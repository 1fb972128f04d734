using UnityEngine;

/// <summary>
/// Put on the button the tutorial points at: the player's click on it calls DoneEvent once.
/// </summary>
public class TutorialClick : MonoBehaviour
{
	public System.Action DoneEvent;

	void OnClick()
	{
		System.Action done = DoneEvent;
		DoneEvent = null;
		if (done != null)
		{
			done();
		}
	}
}
