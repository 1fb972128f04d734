/*
 * Shows the average frame rate of each updateInterval window on its UILabel, followed by
 * PanelMain's bundle code, and sets the target frame rate to 60; without a UILabel it logs and
 * disables itself.
 */
using InitScripts;
using UnityEngine;

public class FPSCounter_NGUI: MonoBehaviour
{
    public float updateInterval = 0.5F;
    
    private float accum = 0; 
    private int frames = 0;
    private float timeleft;
    private UILabel fpsLabel;
    
    void Start()
    {
		Application.targetFrameRate = 60;
        fpsLabel = GetComponent<UILabel>();
        if(!fpsLabel)
        {
            Debug.Log("FPSCounter_NGUI needs a UILabel component!");
            enabled = false;
            return;
        }
        timeleft = updateInterval;  
    }
	
    void Update()
    {
        timeleft -= Time.unscaledDeltaTime;
        // Each frame adds timeScale over real frame time: 30 frames of 1/60 s at timeScale 1
        // average 60.
        accum += Time.timeScale/ Time.unscaledDeltaTime;
        ++frames;
        
        if( timeleft <= 0.0 )
        {
            float fps = accum/frames;
			fpsLabel.text = string.Format("{0:F1} ({1})",fps, PanelMain.Instance._bundleCode);
			
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
