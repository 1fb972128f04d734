using UnityEngine;

/// <summary>
/// Wraps static calls into the native Android helper class, with safe defaults on other platforms.
/// </summary>
public class AndroidHelpers : MonoBehaviour 
{
	public static AndroidJavaClass androidClass = null;
	
	// Use this for initialization
	void Start () 
	{ 
		if (Application.platform != RuntimePlatform.Android) { return; }
		androidClass = new AndroidJavaClass("com.quamefen.quamefenhelpers.UnityBridge");  
	}
	
	// Can be used to call custom java code on the android module this class is bound to
	public void checkMyIntOnJava(string message) 
	{ 
		if (Application.platform != RuntimePlatform.Android) { return; }
		if(message == "READY")
		{
			int myInt = androidClass.CallStatic<int>("getMyInt");	
			D.LogD("My Int: " + myInt);
		} 
	}
	
	public static float getBatteryLevel() 
	{
		if (Application.platform != RuntimePlatform.Android) { return 0f; }
		// Returns 0 on Android too if Start has not created the class yet.
		if(androidClass == null) { return 0; } 
		return androidClass.CallStatic<float>("getBatteryLevel");		
	}
	
	public static bool tryOpenURL(string url)
	{
		if (Application.platform != RuntimePlatform.Android) { return false; }
		// Returns false before Start has run or when the native side declines the URL.
		if(androidClass == null) { return false; } 
		return androidClass.CallStatic<bool>("tryOpenURL", url);		
	}
}
