/*
 * Holds the current era and its sprite suffix in static fields, restores them from settings and
 * reskins the top bar to match. Init calls ReloadEra, which replaces an out-of-range saved era
 * with Modern and hands it to ChangeEra; startup runs skip the PanelMain callbacks and the save.
 */
using InitScripts;
using UnityEngine;

public class EraManager : MonoBehaviour
{	
	public static GameEra currentEra = GameEra.Modern;
	public static string spriteSuffix = string.Empty;

	public UISprite sprTopBar, sprTopBarNewsBG;

	private static EraManager _instance;
	
    public static EraManager Instance 
	{  
        get 
		{  
            if (_instance == null) 
			{  
                _instance = FindObjectOfType(typeof(EraManager)) as EraManager;  
                
                if (_instance == null && Application.isPlaying) 
				{  
                    Debug.LogError("There is no EraManager in this Scene. Subsequent method calls will fail.");
                }  
            }  
            return _instance;
        }  
        // Any assignment ignores the value and only clears the cache, so the next get searches the
        // scene again.
        set 
		{  
            _instance = null;
        }  
    }

	public static void Init()
	{
		Instance.ReloadEra(true, false);
	}

	public void ReloadEra(bool bStartup, bool bCloudLoad)
	{
		currentEra = (GameEra)MySettings.Load(SaveKeys.EraCurrent, (int)GameEra.Modern);
		if (currentEra <= GameEra.none || currentEra >= GameEra.last) currentEra = GameEra.Modern;
		ChangeEra(currentEra, bStartup, bCloudLoad);
	}

	public void ChangeEra(GameEra newEra, bool bStartup=false, bool bCloudLoad=false)
	{
		if (EraManager.currentEra == newEra && !bStartup && !bCloudLoad) return;

		EraManager.spriteSuffix = string.Empty;
		if (newEra != GameEra.Modern)
		{
			// An era whose integer value is 2 gives "_Era2", which is appended to both top bar
			// sprite names.
			EraManager.spriteSuffix = string.Format("_Era{0}", (int)newEra);			
		}

		sprTopBar.spriteName = "Top-bar" + EraManager.spriteSuffix;
		sprTopBarNewsBG.spriteName = "Top-bar-NewsBG" + EraManager.spriteSuffix;
		if (!bStartup)
		{
			// Runs before currentEra is updated, so the callback still sees the old era.
			PanelMain.Instance.OnEraPreChange(bCloudLoad);
		}
		
		EraManager.currentEra = newEra;
		if (!bStartup)
		{
			MySettings.Save(SaveKeys.EraCurrent, (int)EraManager.currentEra);
		
			PanelMain.Instance.OnEraChanged();
		}
	}
}
