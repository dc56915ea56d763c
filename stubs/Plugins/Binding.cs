// Stand-in for the device's native plug-in bridge (`Binding`): paths point at this machine, ads show nothing, and the
// point shop never completes a purchase (no dialog, no points added) unless a test sets `paid`.
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public static class Binding
{
	static int userPoint;

	/// <summary>Open and close the bridge around a native query; there is nothing to open here.</summary>
	public static void exe_plugin_init() { }
	public static void exe_plugin_end() { }

	/// <summary>The app's private storage folder, ending with a separator so that file names can be appended.</summary>
	public static string mem_path
	{
		get
		{
			string dir = Application.persistentDataPath;
			Directory.CreateDirectory(dir);
			return dir.EndsWith("/") ? dir : dir + "/";
		}
	}

	/// <summary>The app's package identifier.</summary>
	public static string package_name { get { return "local.project3d"; } }

	/// <summary>The device's model name: on this machine, its operating system.</summary>
	public static string model_name_get() { return RuntimeInformation.OSDescription; }

	/// <summary>Hides the offline banner ad; no ad is ever shown here.</summary>
	public static void offline_bunner_view_off() { }

	// Point shop (billing). Unpaid: no dialog opens, a purchase or check adds no points (unless a test sets `paid`).

	/// <summary>Unpaid (0) here. A test alone sets it: the store then vouches for the install and a purchase adds
	/// this many points.</summary>
	public static int paid;
	static int addPoint;

	public static void priritec_plugin_init() { }
	public static void priritec_plugin_end() { }

	/// <summary>Sets the store's highest point balance; no store here.</summary>
	public static void priritec_point_max_set(int max) { }

	/// <summary>The state of the point dialog, -1 while none is open (always, here).</summary>
	public static int priritec_point_dialog() { return -1; }

	/// <summary>Asks to buy points: adds `paid` (0, no purchase, unless a test sets it).</summary>
	public static void priritec_point_buy(int item, int mode) { userPoint += paid; addPoint += paid; }

	/// <summary>Asks the store for purchases not yet delivered; there are none.</summary>
	public static void priritec_point_chk() { }

	/// <summary>Points added by purchases since the last reset (none while unpaid).</summary>
	public static int user_priritec_point_add_get(int reset) { int n = addPoint; if (reset != 0) addPoint = 0; return n; }

	/// <summary>The point balance as the game last gave it.</summary>
	public static int user_priritec_point_get() { return userPoint; }

	/// <summary>The game tells the bridge its current balance.</summary>
	public static void user_priritec_point_update(int point) { userPoint = point; }

	// Gacha tickets are held on the store account like the points; none are ever bought here.
	static int userTicket;

	/// <summary>The tickets the store account holds.</summary>
	public static int user_ticket_get() { return userTicket; }

	/// <summary>Uses (n below 0) or adds tickets; the balance never goes below 0.</summary>
	public static void user_ticket_add(int n) { userTicket = System.Math.Max(0, userTicket + n); }

	/// <summary>The store's check that this copy is a genuine install: there is no store here to vouch for it,
	/// so the copy counts as not verified (1), but for a test that set `paid` (0).</summary>
	public static int install_chk() { return paid > 0 ? 0 : 1; }

	/// <summary>Whether the device has a slide-out game pad: none here (0).</summary>
	public static int xplay_chk() { return 0; }

	/// <summary>Whether the slide-out game pad is open: none here (0).</summary>
	public static int xplay_key_chk() { return 0; }
}
