/*
 * Derives a topic code from the package name and, on Android only, schedules or cancels the game's
 * local reminders by calling static methods of a Java plug-in class. almOn and almOff both fetch
 * the current activity from UnityPlayer and pass it as the first argument.
 */
using System;
using UnityEngine;

public class FirebaseMessaging : MonoBehaviour {
    static string topic_code = string.Empty;

	void Awake(){
		

	}

	public static void topicOn(){
		// topic作成
		string str = Binding.package_name;
		// Both fragments are removed wherever they occur, not only at the start; the remaining
		// dots then become hyphens, so a remainder of a.b is stored as a-b.
		str = str.Replace ("priritec.bradezo.",string.Empty);
		str = str.Replace ("premiumem",string.Empty);

		str = str.Replace(".", "-");

		topic_code = str;
	}
	public static void topicOff(){
	}

	public static void almOn() {
		// The reminders are the Android plug-in's: elsewhere there is no Java VM to reach, and none is set.
		if (Application.platform != RuntimePlatform.Android) {
			Debug.Log("FirebaseMessaging.almOn: no reminders on " + Application.platform);
			return;
		}
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject objActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
				AndroidJavaClass local_menu = new AndroidJavaClass("priritec.support.lib.localNotification");

				string[] title_dat = new string[3]{
					"ディメンションクロス",
					"ディメンションクロス",
					"ディメンションクロス",
				};

				string[] comment_dat = new string[3]{
					"冒険が君を待っている！",
					"冒険が君を待っている！",
					"冒険が君を待っている！",
				};

				// The three arrays are read by position, so entry i of the titles, texts and times
				// belongs together. The 1000L literal makes each product a long: 31 days is
				// 2,678,400,000 ms, which is above int's maximum of 2,147,483,647.
				long[] time_dat      = new long[3]{
					1000L * 60 * 60 * 24 *  3,
					1000L * 60 * 60 * 24 *  7,
					1000L * 60 * 60 * 24 * 31,
				};

				local_menu.CallStatic("almOn",objActivity,title_dat,comment_dat,time_dat);
				local_menu.Dispose();
			}
		}
	}

	public static void almOff() {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject objActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
				AndroidJavaClass local_menu = new AndroidJavaClass("priritec.support.lib.localNotification");
				local_menu.CallStatic("almOff",objActivity);
				local_menu.Dispose();
			}
		}
	}
}
