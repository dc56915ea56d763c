/*
 * Bridges Unity to an Android EULA helper. eulaInit must run first to build the Java object from
 * the current activity. After that, the version check, update check and acknowledgement calls
 * forward to it. Before init they return an empty string or false, or do nothing. eulaView needs
 * no init.
 */
using UnityEngine;

public class priritecEulaUnity  : MonoBehaviour {
AndroidJavaObject eulaAndroid;

	void Start () {
	}
	
	void Update () {
	}

	public void eulaInit() {
		// Repeated calls keep the first instance.
		if (eulaAndroid == null) {
			using (AndroidJavaClass UnityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
			{
				using (AndroidJavaObject activity = UnityClass.GetStatic<AndroidJavaObject>("currentActivity")) 
				{
					eulaAndroid = new AndroidJavaObject("priritec.support.kemcoeulalib.priritecEulaClass", activity);
				}
			}
		}
	}

	public string eulaVer() {
		string ret = string.Empty;

		if(eulaAndroid != null) {
			ret = eulaAndroid.Call<string>("EulaVerCheck");
		}

		return ret;
	}

	public bool eulaCheck() {
		bool ret = false;

		if(eulaAndroid != null) {
			ret = eulaAndroid.Call<bool>("EulaUpCheck");
		}

		return ret;
	}
    
	public void eulaCheckOK() {
		if(eulaAndroid != null) {
			eulaAndroid.Call("EulaUpCheckOK");
		}
	}
    
	public void eulaView() {
		// Fetches the current activity again on each call and invokes a static Java method, so it
		// works without eulaInit.
		using (AndroidJavaClass UnityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
		{
			using (AndroidJavaObject activity = UnityClass.GetStatic<AndroidJavaObject>("currentActivity")) 
			{
				using (AndroidJavaClass obj = new AndroidJavaClass("priritec.support.kemcoeulalib.EulaActivity")) 
				{
					obj.CallStatic("showEula", activity);
				}
			}
		}
	}

	void OnDestroy() {
    }
}
