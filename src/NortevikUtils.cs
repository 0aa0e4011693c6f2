using UnityEngine;
using lannebex.domain;

public class NortevikUtils : MonoBehaviour {

	public static void NortevikDebugOut(object msg)
	{
		msg = Time.time.ToString("00.00") + " | " + msg;
		if (AppController.isDebugBuild)
			Debug.Log(msg);
#if UNITY_ANDROID || UNITY_IOS
		Fabric.Crashlytics.Crashlytics.Log(msg.ToString());
#endif
	}

	public static void NortevikDebugError(object msg)
	{
		msg = Time.time.ToString("00.00") + " | " + msg;
#if UNITY_ANDROID || UNITY_IOS
        Fabric.Crashlytics.Crashlytics.Log(msg.ToString());
#endif
        if (AppController.isDebugBuild)
			Debug.LogError (msg);
	}

	public static void NortevikDebugWarning(object msg)
	{
		msg = Time.time.ToString("00.00") + " | " + msg;
#if UNITY_ANDROID || UNITY_IOS
        Fabric.Crashlytics.Crashlytics.Log(msg.ToString());
#endif
        if (AppController.isDebugBuild)
			Debug.LogWarning (msg);
	}
}
