/*
 * Shows the debug app entry only when the debug menu flag is set.
 */
using UnityEngine;

public class AppMore : AppBase
{
	public GameObject goDebugApp;

	public UIGrid goGrid;

	public override void OnEnable()
	{
		base.OnEnable();

		goDebugApp.SetActive(GameVars.Instance.DebugMenu);
		goGrid.repositionNow = true;
	}
}
