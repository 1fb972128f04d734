/*
 * Base for app screens. It hides the scroll view on enable, shows it after a delay in
 * crShowScrollView and then calls OnScrollViewReady for subclasses. It also tracks a per-screen
 * badge and reports changes to PanelMain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class AppBase : MonoBehaviour
{
	public UISprite Background;
	public UIPanel ScrollView;
	public bool ResetPosition;

	[NonSerialized]
	public UIScrollView uiScrollView;
	[NonSerialized]
	public bool isBadgeVisible;													// is badge visible for each App instance

	public bool isGroupParent;
	public GameObject goBadge;
	
	public virtual void OnEnable ()
	{
		if (ScrollView != null)
			ScrollView.gameObject.SetActive (false);
		BadgeEnable(false);
	}

	public virtual void Clicked (object item)
	{
	}
	
	public virtual void Init ()
	{
		BadgeEnable(false);
		if (ScrollView != null && uiScrollView == null)
			uiScrollView = ScrollView.GetComponent<UIScrollView>();
	}

	/// <summary>
	/// Waits 0.1s or 0.25s, then to the end of the frame so activation and ResetPosition settle
	/// first; uiScrollView is set in Init, so Init must run before this when ResetPosition is on.
	/// </summary>
	public IEnumerator crShowScrollView (bool bFastAnim)
	{
		if (ScrollView == null)
			yield break;

		if (bFastAnim)
			yield return new WaitForSeconds (0.1f);
		else
			yield return new WaitForSeconds (0.25f);

		ScrollView.gameObject.SetActive (true);
		if (ResetPosition)
			uiScrollView.ResetPosition ();
		
		yield return new WaitForEndOfFrame ();

		OnScrollViewReady ();
	}
	
	public virtual void OnScrollViewReady ()
	{
	}

	/// <summary>
	/// Disabling always hides the badge object. Enabling while the screen is active is ignored, so
	/// an open screen never gets a badge. Only a real change calls BadgeSetStatus.
	/// </summary>
	public virtual void BadgeEnable(bool enable)
	{
		if (goBadge == null) {
			return;
		}
		
		if (!enable)
			goBadge.SetActive (false);
	
		if (enable != isBadgeVisible) {
			// possible to recurs, this avoids it
			if (gameObject.activeInHierarchy && enable)
				return;
			
			isBadgeVisible = enable;
			PanelMain.Instance.BadgeSetStatus ();
			goBadge.SetActive(isBadgeVisible);
		}
	}
}
