/*
 * Store hub of the phone: Init registers the singleton, showing it calls HiddenHyperbit with the
 * first-store-click key, and hiding it turns the store badge on when any of six sub-store badges
 * is still active, leaving it unchanged otherwise.
 */
using UnityEngine;

public class AppStore : AppBase
{
	public static AppStore Instance = null;
	
	#region START
	public override void Init()
	{

		base.Init();
		Instance = this;
	}
	public override void OnEnable()
	{
		base.OnEnable();

		PanelMain.Instance.HiddenHyperbit (SaveKeys.firstStoreClick, gameObject);
	}

    public void OnDisable()
    {
		if (AppGetHyperbits.Instance.goBadge.activeSelf ||
		    AppSupercharge.Instance.goBadge.activeSelf ||
		    AppFreeStuff.Instance.goBadge.activeSelf ||
		    AppStorePets.Instance.goBadge.activeSelf ||
		    AppStoreEvents.Instance.goBadge.activeSelf ||
		    AppStoreChar.Instance.goBadge.activeSelf
		    )
        {
            BadgeEnable(true);

        }
    }

    public override void BadgeEnable(bool enable)
    {
        base.BadgeEnable(enable);
    }
#endregion
}
