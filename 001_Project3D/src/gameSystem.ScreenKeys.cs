/*
 * Fits a 960x640 design area to the camera's real aspect and runs the touch-button and game-pad
 * input layer on top of it. Touch buttons are rectangles registered through sys_key_req and
 * sys_key_req_sub into rows of sys_button_key. sys_key_button_on hit-tests a touch against those
 * rows, runs the row's handler chosen by sys_key_proc and sets the row's bit in two alternating
 * on/off key buffers. Each frame sys_key_ctrl merges both buffers into one pressed-key mask, and
 * sys_key_ctrl_end afterwards drops keys that were pressed and released within the same frame. Pad
 * reads go through Input_GetButton*, which use Unity axes and buttons under a platform prefix on
 * Android and keyboard keys elsewhere.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Kept from sys_key_init only when the caller passes an sx other than -1.
	/// </summary>
	int SysScreenSizeX;
	int SysScreenSizeY;
	int[] ama_key = new int[13];		// pad button names are the prefix plus ama_key[no], no 0..12; the numbers are not in the project
	/// <summary>
	/// Platform prefix cached by the Input_* readers; null selects the keyboard fallback, and
	/// because null also means not yet asked, GetPlatformPrefix is called again on every read while
	/// it stays null.
	/// </summary>
	string ama_key_str;
	/// <summary>
	/// Set once, to the platform name, the first time a platform outside the editor and Windows
	/// cases is seen.
	/// </summary>
	string ama_key_str_back;
	int bk_screen_height;
	int bk_screen_width;
	public static Material btl_skybox_mat;
	/// <summary>
	/// Horizontal margin of a widened layout, 0 otherwise; set_key_def adds it to the stick offset.
	/// </summary>
	int disp_size_ofs;
	/// <summary>
	/// Keys that were both on and off in one frame, found by sys_key_ctrl and removed from the on
	/// buffers by sys_key_ctrl_end.
	/// </summary>
	long end_off_key;
	/// <summary>
	/// One bit per pad button number, tested for the analog trigger button 10; Input_GetButtonUp
	/// clears the bit when the trigger falls back below the threshold.
	/// </summary>
	long l2r2_flg;
	public static Material map_skybox_mat;
	int screen_banner_ofy;
	public static Material skybox_mat;
	/// <summary>
	/// Only 0 or 1: which of the two key buffers new presses are written to.
	/// </summary>
	long sys_key_buff_idx;
	/// <summary>
	/// While positive, pad buttons read as not held, not pressed and released.
	/// </summary>
	int sys_key_clr_time;
	int sys_key_spd_x;
	int sys_key_spd_y;
	long[] sys_req_release_req = new long[KEY_ALL_WORK_IDX];		// one per key slot (sys_button_key rows)
	bool sys_skybox_flg;
	/// <summary>
	/// Counted up by touch_posi_ctrl and reset by touch_ctrl_init.
	/// </summary>
	long touch_time;
	/// <summary>
	/// Calls left before xplay_ctrl polls the slide pad again.
	/// </summary>
	int xplay_chk_cnt;
	int xplay_flg;

	/// <summary>
	/// Keeps the 640 height and widens the area when the screen is wider than 3:2, otherwise keeps
	/// 960 and makes it taller, centring the design area with screen_ofx or screen_ofy. A 16:9
	/// camera gives 640 * 1.7778 = 1137.8, rounded up to 1138, so screen_ofx = (1138 - 960) / 2 =
	/// 89; a 4:3 camera gives 854 &lt; 960, so the height becomes 960 / 1.3333 = 720 and screen_ofy
	/// = 40.
	/// </summary>
	private void set_screen_size()
	{
		float aspect;
		int aspect_pct;
		bool skybox_flg = false;
		this.screen_width = 960;
		this.screen_height = 640;
		this.screen_ofx = 0;
		this.screen_ofy = 0;
		// 0 on every platform but Android.
		this.screen_banner_ofy = this.get_banner_height();
		this.screen_rotate = 0;
		this.disp_size_ofs = 0;
		this.set_draw_ofs(0f, 0f);
		aspect = (float)Glb.Wk.main_camear.pixelWidth / (float)Glb.Wk.main_camear.pixelHeight;
		aspect_pct = (int)(aspect * 100f);
		// Very wide screens are clamped: 640 * 2.1653333 rounds up to 1386, giving screen_ofx 213.
		if (aspect_pct >= 218)
		{
			aspect = 2.1653333f;
			aspect_pct = (int)(aspect * 100f);
		}
		float scaled_width = 640f * aspect;
		scaled_width = (float)Math.Ceiling((double)scaled_width);
		if (scaled_width < 960f)
		{
			float scaled_height = 960f / aspect;
			scaled_height = (float)Math.Ceiling((double)scaled_height);
			this.screen_width = 960;
			this.screen_height = (int)scaled_height;
			this.screen_ofy = (this.screen_height - 640) / 2;
			this.set_draw_ofs(0f, (float)this.screen_ofy);
		}
		else
		{
			this.screen_width = (int)scaled_width;
			this.screen_height = 640;
			this.screen_ofx = (this.screen_width - 960) / 2;
			this.disp_size_ofs = this.screen_ofx;
			this.set_draw_ofs((float)this.screen_ofx, 0f);
		}
		// Copies of the chosen size, taken before anything else can change screen_width or
		// screen_height.
		this.bk_screen_width = this.screen_width;
		this.bk_screen_height = this.screen_height;
		skybox_flg = true;
		this.sys_skybox_flg = skybox_flg;
		if (!skybox_flg)
		{
			Glb.Wk.main_camear.clearFlags = CameraClearFlags.Color;
			RenderSettings.skybox = null;
		}
		else
		{
			RenderSettings.skybox = null;
		}
		this.btl_3d_camera_scale_factor = 1f;
	}

	/// <summary>
	/// Loads data record 0 into any_buff and returns its element 66 when the load reports a
	/// positive result, otherwise 0.
	/// </summary>
	public int auto_sign_in_chk()
	{
		int result = 0;
		if (this.data_idx_load(this.gameLibWork, this.gameLibWork.any_buff, 0, SYS_KEY_BUTTON_ON) > 0)
		{
			result = this.gameLibWork.any_buff[66];
		}
		return result;
	}

	public int get_banner_height()
	{
		int height = 0;
		// The banner is an Android view: elsewhere there is none, and no Java VM to ask.
		if (Application.platform != RuntimePlatform.Android)
		{
			return height;
		}
		// Walks a Java class, a static field and two calls to reach an object whose float field is
		// read; each using block releases its Java reference in reverse order.
		using (AndroidJavaClass player_class = new AndroidJavaClass(RENTALIN.TEXT.no3048))
		{
			using (AndroidJavaObject static_obj = player_class.GetStatic<AndroidJavaObject>(RENTALIN.TEXT.no3049))
			{
				using (AndroidJavaObject call_obj = static_obj.Call<AndroidJavaObject>(RENTALIN.TEXT.no3050, new object[0]))
				{
					using (AndroidJavaObject call_obj2 = call_obj.Call<AndroidJavaObject>(RENTALIN.TEXT.no3051, new object[0]))
					{
						float value = call_obj2.Get<float>(RENTALIN.TEXT.no3052);
						// Scales 50 by the float read and rounds half up: a value of 1.5 gives
						// (int)75.5 = 75.
						height = (int)(50f * value + 0.5f);
					}
				}
			}
		}
		return height;
	}

	/// <summary>
	/// スライド式ゲームパッドのある端末か (端末ブリッジに聞く)
	/// </summary>
	private int xplay_chk()
	{
		return Binding.xplay_chk();
	}

	/// <summary>
	/// スライド式ゲームパッドが開いているか
	/// </summary>
	private int xplay_key_chk()
	{
		return Binding.xplay_key_chk();
	}

	/// <summary>
	/// Caches the device check once; a zero count makes the first xplay_ctrl call poll at once.
	/// </summary>
	private void xplay_ctrl_init()
	{
		this.xplay_flg = this.xplay_chk();
		this.xplay_chk_cnt = 0;
	}

	/// <summary>
	/// Mirrors pad state into sys_save[KEY_DIR_17] as 1 or 0. With the slide pad it polls
	/// xplay_key_chk on one call out of every KEY_DIR_16 + 1 and forces icade_btn_on_cnt to 99999
	/// or 0; without it the flag follows icade_btn_on_cnt &gt; 0.
	/// </summary>
	private void xplay_ctrl()
	{
		if (this.xplay_flg != 0)
		{
			if (this.xplay_chk_cnt == 0)
			{
				int key_state = this.xplay_key_chk();
				if (key_state != 0)
				{
					if (this.gameLibWork.sys_save[KEY_DIR_17] == 0)
					{
						this.gameLibWork.sys_save[KEY_DIR_17] = 1;
					}
					this.icade_btn_on_cnt = 99999;
				}
				else
				{
					if (this.gameLibWork.sys_save[KEY_DIR_17] != 0)
					{
						this.gameLibWork.sys_save[KEY_DIR_17] = 0;
					}
					this.icade_btn_on_cnt = 0;
				}
				this.xplay_chk_cnt = KEY_DIR_16;
			}
			else
			{
				this.xplay_chk_cnt--;
			}
		}
		else if (this.icade_btn_on_cnt > 0)
		{
			if (this.gameLibWork.sys_save[KEY_DIR_17] == 0)
			{
				this.gameLibWork.sys_save[KEY_DIR_17] = 1;
			}
		}
		else if (this.gameLibWork.sys_save[KEY_DIR_17] != 0)
		{
			this.gameLibWork.sys_save[KEY_DIR_17] = 0;
		}
	}

	private bool xplay_key_down_chk(KeyCode keycode)
	{
		bool result = false;
		result = Input.GetKeyDown(keycode);
		return result;
	}

	/// <summary>
	/// For stick modes 3 to 6 in sys_save[KEY_DIR_14] the stick is placed at (304, 770); other
	/// modes keep the previous set values. The stored offset is relative to the base (60, 390):
	/// with disp_size_ofs 89 and screen_ofy 0, ofsX = 304 - 60 + 89 = 333 and ofsY = 770 - 390 =
	/// 380.
	/// </summary>
	private void set_key_def(gameSystem.GameLib app)
	{
		int base_x = 60;
		int base_y = 390;
		int image_w = this.get_sys_image_size(2, 0);
		int image_h = this.get_sys_image_size(2, 1);
		float aspect = (float)Glb.Wk.main_camear.pixelWidth / (float)Glb.Wk.main_camear.pixelHeight;
		if (this.gameLibWork.sys_save[KEY_DIR_14] == 3 || this.gameLibWork.sys_save[KEY_DIR_14] == 5)
		{
			this.sys_ana_touch_set_x = 304;
			if (aspect >= 0.75f)
			{
				this.sys_ana_touch_set_y = 770;
			}
			else if (aspect >= 0.74f && aspect < 0.75f)
			{
				this.sys_ana_touch_set_y = 770;
			}
			else if (aspect <= 0.65f)
			{
				this.sys_ana_touch_set_y = 770;
			}
			else
			{
				this.sys_ana_touch_set_y = 770;
			}
		}
		else if (this.gameLibWork.sys_save[KEY_DIR_14] == 4 || this.gameLibWork.sys_save[KEY_DIR_14] == 6)
		{
			this.sys_ana_touch_set_x = 304;
			if (aspect >= 0.75f)
			{
				this.sys_ana_touch_set_y = 770;
			}
			else if (aspect >= 0.74f && aspect < 0.75f)
			{
				this.sys_ana_touch_set_y = 770;
			}
			else if (aspect <= 0.65f)
			{
				this.sys_ana_touch_set_y = 770;
			}
			else
			{
				this.sys_ana_touch_set_y = 770;
			}
		}
		int pos_x = this.sys_ana_touch_set_x;
		int pos_y = this.sys_ana_touch_set_y;
		this.shared_data.key_disp_ofs[0].ofsX = (short)(pos_x - base_x + this.disp_size_ofs);
		this.shared_data.key_disp_ofs[0].ofsY = (short)(pos_y - base_y - this.screen_ofy);
	}

	private int iphone_game_controller_ctrl()
	{
		int result = -1;
		return result;
	}

	/// <summary>
	/// Returns "Android" only on Android and null on every other platform, which sends the Input_*
	/// readers to the keyboard fallback.
	/// </summary>
	private string GetPlatformPrefix()
	{
		RuntimePlatform platform = Application.platform;
		if (platform == RuntimePlatform.Android)
		{
			return "Android";
		}
		switch (platform)
		{
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsEditor:
			break;
		default:
			if (this.ama_key_str_back == null)
			{
				this.ama_key_str_back = string.Empty + Application.platform;
			}
			break;
		}
		return null;
	}

	/// <summary>
	/// Button numbers 0 to 3 are up, down, right and left, and 4 to 12 are the other buttons, each
	/// with a fixed keyboard key in the fallback.
	/// </summary>
	private bool Input_GetButton(int no)
	{
		if (this.ama_key_str == null)
		{
			this.ama_key_str = this.GetPlatformPrefix();
		}
		if (this.ama_key_str == null)
		{
			switch (no)
			{
			case 0:
				return Input.GetKey(KeyCode.UpArrow);
			case 1:
				return Input.GetKey(KeyCode.DownArrow);
			case 2:
				return Input.GetKey(KeyCode.RightArrow);
			case 3:
				return Input.GetKey(KeyCode.LeftArrow);
			case 4:
				return Input.GetKey(KeyCode.A);
			case 5:
				return Input.GetKey(KeyCode.B);
			case 6:
				return Input.GetKey(KeyCode.X);
			case 7:
				return Input.GetKey(KeyCode.Y);
			case 8:
				return Input.GetKey(KeyCode.R);
			case 9:
				return Input.GetKey(KeyCode.L);
			case 10:
				return Input.GetKey(KeyCode.P);
			case 11:
				return Input.GetKey(KeyCode.M);
			case 12:
				return Input.GetKey(KeyCode.H);
			default:
				return false;
			}
		}
		else
		{
			if (this.sys_key_clr_time > 0)
			{
				return false;
			}
			if (no < 4)
			{
				// Direction buttons come from the sign of the D-pad axes, with a positive Y
				// meaning up.
				float dpad_x = Input.GetAxisRaw(this.ama_key_str + "DpadX");
				float dpad_y = Input.GetAxisRaw(this.ama_key_str + "DpadY");
				switch (no)
				{
				case 0:
					return dpad_y > 0f;
				case 1:
					return dpad_y < 0f;
				case 2:
					return dpad_x > 0f;
				case 3:
					return dpad_x < 0f;
				}
				return false;
			}
			if (no == 11 || no == 10)
			{
				if (no == 10)
				{
					// Button 10 is an axis, counted as held from a magnitude of 0.2: -0.35 becomes
					// 35, which is at least 20.
					float axis = Input.GetAxisRaw(this.ama_key_str + this.ama_key[no]);
					if (axis < 0f)
					{
						axis *= -1f;
					}
					axis *= 100f;
					if (axis >= 20f)
					{
						return true;
					}
				}
				// Button 11 never reports held on the pad.
				return false;
			}
			return Input.GetButton(this.ama_key_str + this.ama_key[no]);
		}
	}

	/// <summary>
	/// Same mapping as Input_GetButton. The D-pad has no edge detection here, so a direction
	/// reports down on every frame while it is held.
	/// </summary>
	private bool Input_GetButtonDown(int no)
	{
		if (this.ama_key_str == null)
		{
			this.ama_key_str = this.GetPlatformPrefix();
		}
		if (this.ama_key_str == null)
		{
			switch (no)
			{
			case 0:
				return Input.GetKeyDown(KeyCode.UpArrow);
			case 1:
				return Input.GetKeyDown(KeyCode.DownArrow);
			case 2:
				return Input.GetKeyDown(KeyCode.RightArrow);
			case 3:
				return Input.GetKeyDown(KeyCode.LeftArrow);
			case 4:
				return Input.GetKeyDown(KeyCode.A);
			case 5:
				return Input.GetKeyDown(KeyCode.B);
			case 6:
				return Input.GetKeyDown(KeyCode.X);
			case 7:
				return Input.GetKeyDown(KeyCode.Y);
			case 8:
				return Input.GetKeyDown(KeyCode.R);
			case 9:
				return Input.GetKeyDown(KeyCode.L);
			case 10:
				return Input.GetKeyDown(KeyCode.P);
			case 11:
				return Input.GetKeyDown(KeyCode.M);
			case 12:
				return Input.GetKeyDown(KeyCode.H);
			default:
				return false;
			}
		}
		else
		{
			if (this.sys_key_clr_time > 0)
			{
				return false;
			}
			if (no < 4)
			{
				float dpad_x = Input.GetAxisRaw(this.ama_key_str + "DpadX");
				float dpad_y = Input.GetAxisRaw(this.ama_key_str + "DpadY");
				switch (no)
				{
				case 0:
					return dpad_y > 0f;
				case 1:
					return dpad_y < 0f;
				case 2:
					return dpad_x > 0f;
				case 3:
					return dpad_x < 0f;
				}
				return false;
			}
			if (no == 11 || no == 10)
			{
				if (no == 10)
				{
					float axis = Input.GetAxisRaw(this.ama_key_str + this.ama_key[no]);
					if (axis < 0f)
					{
						axis *= -1f;
					}
					axis *= 100f;
					// The trigger counts as a new press only while its bit in l2r2_flg is clear.
					if (axis >= 20f && (this.l2r2_flg & (long)(1 << (no & 31))) == 0L)
					{
						return true;
					}
				}
				return false;
			}
			return Input.GetButtonDown(this.ama_key_str + this.ama_key[no]);
		}
	}

	/// <summary>
	/// On the pad, the D-pad never reports a release, and while sys_key_clr_time is positive every
	/// button reports released.
	/// </summary>
	private bool Input_GetButtonUp(int no)
	{
		if (this.ama_key_str == null)
		{
			this.ama_key_str = this.GetPlatformPrefix();
		}
		if (this.ama_key_str == null)
		{
			switch (no)
			{
			case 0:
				return Input.GetKeyUp(KeyCode.UpArrow);
			case 1:
				return Input.GetKeyUp(KeyCode.DownArrow);
			case 2:
				return Input.GetKeyUp(KeyCode.RightArrow);
			case 3:
				return Input.GetKeyUp(KeyCode.LeftArrow);
			case 4:
				return Input.GetKeyUp(KeyCode.A);
			case 5:
				return Input.GetKeyUp(KeyCode.B);
			case 6:
				return Input.GetKeyUp(KeyCode.X);
			case 7:
				return Input.GetKeyUp(KeyCode.Y);
			case 8:
				return Input.GetKeyUp(KeyCode.R);
			case 9:
				return Input.GetKeyUp(KeyCode.L);
			case 10:
				return Input.GetKeyUp(KeyCode.P);
			case 11:
				return Input.GetKeyUp(KeyCode.M);
			case 12:
				return Input.GetKeyUp(KeyCode.H);
			default:
				return false;
			}
		}
		else
		{
			if (this.sys_key_clr_time > 0)
			{
				return true;
			}
			if (no >= 4)
			{
				if (no == 11 || no == 10)
				{
					if (no == 10)
					{
						float axis = Input.GetAxisRaw(this.ama_key_str + this.ama_key[no]);
						if (axis < 0f)
						{
							axis *= -1f;
						}
						axis *= 100f;
						// Reports the trigger's release once: the bit 1 << 10 = 0x400 is cleared,
						// so the next frame returns false.
						if (axis < 20f && (this.l2r2_flg & (long)(1 << (no & 31))) != 0L)
						{
							this.l2r2_flg &= (long)(~(long)(1 << (no & 31)));
							return true;
						}
					}
					return false;
				}
				if (Input.GetButtonUp(this.ama_key_str + this.ama_key[no]))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Raw left-stick axis; 0 in the keyboard fallback.
	/// </summary>
	private float get_ana_key_x()
	{
		if (this.ama_key_str == null)
		{
			this.ama_key_str = this.GetPlatformPrefix();
		}
		if (this.ama_key_str == null)
		{
			return 0f;
		}
		return Input.GetAxisRaw(this.ama_key_str + "LeftStickX");
	}

	private float get_ana_key_y()
	{
		if (this.ama_key_str == null)
		{
			this.ama_key_str = this.GetPlatformPrefix();
		}
		if (this.ama_key_str == null)
		{
			return 0f;
		}
		return Input.GetAxisRaw(this.ama_key_str + "LeftStickY");
	}

	public void touch_ctrl_init()
	{
		// A -1 in column 0 marks a touch slot as free.
		for (int i = 0; i < TOUCH_CTRL_MAX; i++)
		{
			this.touch_posi_work[i, 0] = -1L;
		}
		this.touch_time = 0L;
		this.end_off_key = 0L;
		this.gameLibWork.next_key_trg = 0L;
		for (int i = 0; i < 4; i++)
		{
			this.flick_start_x[i] = -1;
			this.flick_start_y[i] = -1;
			this.flick_time[i] = 0;
		}
		this.double_touch_init(false);
	}

	/// <summary>
	/// Returns the lowest-index registered row whose rectangle contains the point, edges included
	/// (x 100 with width 50 matches 100 to 150), or -1.
	/// </summary>
	public int touch_posi_key_chk(int xw, int yw)
	{
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			if (this.sys_button_key[i, 0] != -1L && this.sys_button_key[i, 0] <= (long)xw && (long)xw <= this.sys_button_key[i, 0] + this.sys_button_key[i, 2] && this.sys_button_key[i, 1] <= (long)yw && (long)yw <= this.sys_button_key[i, 1] + this.sys_button_key[i, 3])
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns 0 when the point is on the KEY_DIR_MOVE row and 1 otherwise, including when no row
	/// matches; the result picks the touch row used by sys_key_button_on.
	/// </summary>
	public int touch_posi_idx_chk(int x, int y, int mode)
	{
		int key_idx = this.touch_posi_key_chk(x, y);
		if (key_idx == KEY_DIR_MOVE)
		{
			return 0;
		}
		return 1;
	}

	public void touch_posi_idx_free(int idx)
	{
		this.touch_posi_work[idx, 0] = -1L;
		this.touch_posi_work[idx, 1] = -1L;
		this.touch_posi_work[idx, 2] = -1L;
		this.touch_posi_work[idx, 3] = -1L;
		this.touch_posi_work[idx, 4] = -1L;
	}

	/// <summary>
	/// Returns 0 only when sys_key_old_cnt was 0 on this call and on the previous one, then shifts
	/// the current count into the _w copy for the next call.
	/// </summary>
	public int touch_posi_ctrl()
	{
		int result = 1;
		if (this.sys_key_old_cnt_w == 0L && this.sys_key_old_cnt == 0L)
		{
			result = 0;
		}
		this.sys_key_old_cnt_w = this.sys_key_old_cnt;
		this.touch_time += 1L;
		return result;
	}

	/// <summary>
	/// Returns the current index and toggles it, 0 to 1 and back.
	/// </summary>
	public int sys_key_buff_idx_chg()
	{
		int result = (int)this.sys_key_buff_idx;
		this.sys_key_buff_idx = (this.sys_key_buff_idx + 1L & 1L);
		return result;
	}

	public int chk_key_req_ana()
	{
		if (this.sys_button_key[KEY_DIR_MOVE, 0] != -1L)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Example: on 0110 and off 0011 give end_off_key 0010, a key pressed and released in one
	/// frame. off becomes 0001, so on stays 0110 and the quick tap still counts for this frame.
	/// up_key keeps only the on keys also flagged in the up buffers.
	/// </summary>
	public long sys_key_ctrl(int idx, out long up_key)
	{
		long on_key = 0L;
		long off_key = 0L;
		long up_key_w = 0L;
		// After two idle frames every held key and the analog direction state are dropped.
		if (this.touch_posi_ctrl() == 0)
		{
			this.shared_data.analog_key_dir_flg = 0L;
			this.shared_data.analog_key_dir_flg_old = 0L;
			this.shared_data.analog_key_dir_idx_old = 0;
			for (int i = 0; i < 2; i++)
			{
				this.sys_on_key_buff[i] = 0L;
			}
			this.sys_move_key_to_select_set = 0;
		}
		for (int i = 0; i < 2; i++)
		{
			on_key |= this.sys_on_key_buff[i];
			off_key |= this.sys_off_key_buff[i];
			up_key_w |= this.up_sys_key_buff[i];
		}
		this.end_off_key = (on_key & off_key);
		off_key &= ~this.end_off_key;
		on_key &= ~off_key;
		up_key = (on_key & up_key_w);
		// The off and up buffers are consumed here and the on buffers lose released keys, so each
		// event is seen once.
		for (int i = 0; i < 2; i++)
		{
			this.sys_on_key_buff[i] &= ~off_key;
			this.sys_off_key_buff[i] = 0L;
			this.up_sys_key_buff[i] = 0L;
		}
		// While a wait is pending the buffers are still consumed but -1, with all bits set, is
		// returned instead of a mask.
		if (this.shared_data.sys_key_req_wait > 0)
		{
			this.shared_data.sys_key_req_wait--;
			return -1L;
		}
		return on_key;
	}

	/// <summary>
	/// Must follow sys_key_ctrl in the same frame, since it removes the end_off_key found there.
	/// </summary>
	public void sys_key_ctrl_end()
	{
		for (int i = 0; i < 2; i++)
		{
			this.sys_on_key_buff[i] &= ~this.end_off_key;
		}
		this.sys_touch_ana_ctrl(0);
	}

	public void sys_key_work_init()
	{
		this.touch_ctrl_init();
		sys_touch_ana_off_time = 10;
		sys_ana_touch_on_flg = 0;
		this.sys_ana_touch_on_time = 0;
		this.sys_ana_touch_set_flg = 0;
		this.sys_ana_touch_set_x = 0;
		this.sys_ana_touch_set_y = 0;
		this.old_last_key_pos_on_x = 0;
		this.old_last_key_pos_on_y = 0;
		this.last_key_pos_on_x = 0;
		this.last_key_pos_on_y = 0;
		this.sys_on_key_buff[0] = 0L;
		// Off buffers start at -1 so every key begins released.
		this.sys_off_key_buff[0] = -1L;
		this.sys_on_key_buff[1] = 0L;
		this.sys_off_key_buff[1] = -1L;
		this.last_sys_key_buff[0] = 0L;
		this.last_sys_key_buff[1] = 0L;
		this.up_sys_key_buff[0] = 0L;
		this.up_sys_key_buff[1] = 0L;
		this.sys_key_buff_idx = 0L;
		this.key_start_wait_time = new DateTime(1900, 1, 1, 0, 0, 0);
		this.sys_move_key_to_select_set = 0;
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				this.sys_button_key[i, j] = -1L;
			}
			this.sys_key_ana[i, 0] = 0;
			this.sys_key_ana[i, 1] = 0;
			for (int j = 0; j < 3; j++)
			{
				for (int k = 0; k < 2; k++)
				{
					this.sys_button_set_move[i, j, k] = -1;
				}
			}
			this.sys_key_proc[i] = 0;
			this.sys_key_draw_proc[i] = 0;
			this.sys_button_set_idx[i] = -1;
			this.sys_button_key[i, KEY_DIR_SC_UP] = -1L;
		}
		this.sys_key_req_num_tag(-1, 0);
		this.check_dim_key_init();
		this.check_dim_key_csr_init();
	}

	/// <summary>
	/// Order matters: touch state and sizes are reset before sys_key_work_init clears every button
	/// row.
	/// </summary>
	public void sys_key_init(int sx, int sy)
	{
		this.dim_key_work_init();
		this.icade_init();
		this.touch_ctrl_init();
		if (sx != -1)
		{
			this.SysScreenSizeX = sx;
			this.SysScreenSizeY = sy;
		}
		this.sys_key_work_init();
		this.drag_area_init();
		this.sys_key_spd_x = (this.sys_key_spd_y = 0);
		this.sys_katamuki_init(11, 9);
	}

	public void sys_key_all_draw_proc()
	{
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			switch (this.sys_key_draw_proc[i])
			{
			case 0:
				break;
			case 1:
				break;
			case 2:
				break;
			}
		}
	}

	/// <summary>
	/// With the correction flag on, a side smaller than USER_KEY_BUTTON_MAX grows to it around the
	/// same centre: with a maximum of 80, a width of 50 becomes 80 and x moves left by 15. The
	/// release value -1 fails the &gt; 0 test and passes through unchanged.
	/// </summary>
	public void sys_key_req(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog)
	{
		if (this.gameLibWork.sys_key_req_hosei_flg != 0)
		{
			int key_max = USER_KEY_BUTTON_MAX;
			if (szx > 0 && szx < key_max)
			{
				x -= (key_max - szx) / 2;
				szx = key_max;
			}
			if (szy > 0 && szy < key_max)
			{
				y -= (key_max - szy) / 2;
				szy = key_max;
			}
		}
		this.sys_key_req_sub(key_dir, x, y, szx, szy, 0, 0, draw_prog, proc_prog);
	}

	public void sys_key_reqS(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog)
	{
		// Takes half-scale coordinates and doubles every one.
		this.sys_key_req(key_dir, x * 2, y * 2, szx * 2, szy * 2, draw_prog, proc_prog);
	}

	public void sys_key_req_ana(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog)
	{
		this.sys_key_req_sub(key_dir, x, y, szx, szy, ana_x, ana_y, draw_prog, proc_prog);
	}

	/// <summary>
	/// A negative key_dir is a command over rows 0 to KEY_DIR_MAX - 1. -2 marks every row for
	/// release, -3 releases the marked rows, and other values apply the given rectangle to every
	/// row. -5 does so without clearing key bits on release.
	/// </summary>
	public void sys_key_req_sub(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog)
	{
		int idx;
		int idx_end;
		int base_x = x;
		int base_y = y;
		int base_szx = szx;
		int base_szy = szy;
		int base_ana_x = ana_x;
		int base_ana_y = ana_y;
		if (key_dir < 0)
		{
			idx = 0;
			idx_end = KEY_DIR_MAX;
			switch (key_dir)
			{
			case -5:
			case -1:
				break;
			case -2:
				while (idx < idx_end)
				{
					this.sys_req_release_req[idx] = 1L;
					idx++;
				}
				return;
			case -3:
				while (idx < idx_end)
				{
					if (this.sys_req_release_req[idx] != 0L)
					{
						this.sys_key_req(idx, -1, -1, -1, -1, 0, 0);
						this.sys_req_release_req[idx] = 0L;
					}
					idx++;
				}
				return;
			}
		}
		else
		{
			// All four values at -1 mean release; any other value is shifted by the draw offset,
			// so callers pass design-area coordinates.
			if (x != -1 || y != -1 || szx != -1 || szy != -1)
			{
				x += (int)this.draw_ofx;
				y += (int)this.draw_ofy;
			}
			base_x = x;
			base_y = y;
			idx = key_dir;
			idx_end = key_dir + 1;
		}
		while (idx < idx_end)
		{
			int cut_x;
			int cut_y;
			cut_x = (cut_y = 0);
			x = base_x;
			y = base_y;
			szx = base_szx;
			szy = base_szy;
			ana_x = base_ana_x;
			ana_y = base_ana_y;
			this.sys_req_release_req[idx] = 0L;
			int is_new = 0;
			if (this.sys_button_key[idx, 0] == -1L)
			{
				is_new = 1;
			}
			if (x == -1 && y == -1 && szx == -1 && szy == -1)
			{
				// Releasing an analog row also zeroes its gauge and first-touch position;
				// releasing the move row clears the direction state.
				if (idx >= KEY_DIR_ANA_ALL && idx <= KEY_DIR_ANA_ALL4)
				{
					int gage_idx = idx - KEY_DIR_ANA_ALL;
					gameWork.analog_gage_x = 0;
					this.shared_data.analog_gage_y = 0;
					this.shared_data.analog_gage_x_w[gage_idx] = 0;
					this.shared_data.analog_gage_y_w[gage_idx] = 0;
					this.sys_button_set_move[idx, 2, 0] = -1;
					this.sys_button_set_move[idx, 2, 1] = -1;
				}
				else if (idx == KEY_DIR_MOVE)
				{
					this.shared_data.analog_key_dir_flg = 0L;
					this.shared_data.analog_key_dir_flg_old = 0L;
					this.shared_data.analog_key_dir_idx_old = 0;
				}
				if (key_dir != -5)
				{
					this.sys_off_key_buff[0] |= this.key_idx_flg_tbl[idx];
					this.sys_off_key_buff[1] |= this.key_idx_flg_tbl[idx];
					this.sys_on_key_buff[0] &= ~this.key_idx_flg_tbl[idx];
					this.sys_on_key_buff[1] &= ~this.key_idx_flg_tbl[idx];
				}
			}
			else
			{
				// Clips the rectangle at the left and top screen edges. With screen_ofx 89 and x
				// -100, cut_x is -11, the width shrinks by 11 and x becomes -89; the cut is stored
				// as 11.
				if (x < -this.screen_ofx)
				{
					szx += x - -this.screen_ofx;
					cut_x = x - -this.screen_ofx;
					x = -this.screen_ofx;
				}
				if (y < -this.screen_ofy)
				{
					szy += y - -this.screen_ofy;
					cut_y = y - -this.screen_ofy;
					y = -this.screen_ofy;
				}
			}
			// Columns 4 to 7 and 0 to 3 both get the clipped rectangle; hit-testing reads 0 to 3
			// and treats -1 in column 0 as free.
			this.sys_button_key[idx, 4] = x;
			this.sys_button_key[idx, 5] = y;
			this.sys_button_key[idx, 6] = szx;
			this.sys_button_key[idx, 7] = szy;
			this.sys_button_key[idx, 8] = (long)(-(long)cut_x);
			this.sys_button_key[idx, 9] = (long)(-(long)cut_y);
			this.sys_button_key[idx, 0] = x;
			this.sys_button_key[idx, 1] = y;
			this.sys_key_ana[idx, 0] = ana_x;
			this.sys_key_ana[idx, 1] = ana_y;
			this.sys_button_key[idx, 2] = szx;
			this.sys_button_key[idx, 3] = szy;
			if (is_new != 0)
			{
				this.sys_button_set_idx[idx] = -1;
			}
			this.sys_key_proc[idx] = proc_prog;
			this.sys_key_draw_proc[idx] = draw_prog;
			this.sys_button_key[idx, 11] = (long)key_dir;
			this.sys_button_key[idx, KEY_DIR_SC_UP] = (long)this.sys_key_req_num;
			this.sys_button_key[idx, KEY_DIR_SC_DN] = (long)this.sys_key_req_tag;
			this.sys_button_key[idx, 14] = 2L;
			idx++;
		}
		// Called with (-1, 0) after every request, so a num and tag set beforehand apply only to
		// that one request.
		this.sys_key_req_num_tag(-1, 0);
	}

	/// <summary>
	/// Sends an off event to the handler of every registered row and resets the key buffers, but
	/// leaves the rows registered.
	/// </summary>
	public void sys_key_req_init()
	{
		this.touch_ctrl_init();
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			if (this.sys_button_key[i, 0] != -1L)
			{
				switch (this.sys_key_proc[i])
				{
				case 1:
					this.key_on_proc_menu(i, SYS_KEY_BUTTON_OFF);
					break;
				case 2:
					this.key_on_proc(i, SYS_KEY_BUTTON_OFF);
					break;
				case 3:
					this.key_on_proc_ana(i, SYS_KEY_BUTTON_OFF);
					break;
				case 4:
					this.key_on_proc_ana_d(i, SYS_KEY_BUTTON_OFF);
					break;
				}
			}
		}
		this.sys_on_key_buff[0] = 0L;
		this.sys_off_key_buff[0] = -1L;
		this.sys_on_key_buff[1] = 0L;
		this.sys_off_key_buff[1] = -1L;
		this.last_sys_key_buff[0] = 0L;
		this.last_sys_key_buff[1] = 0L;
		this.up_sys_key_buff[0] = 0L;
		this.up_sys_key_buff[1] = 0L;
		this.shared_data.sys_key_req_wait = 0;
	}

	/// <summary>
	/// Clears only columns 0 to 7 and the touch positions; out-of-range numbers are ignored.
	/// </summary>
	public void sys_key_release(int key_dir)
	{
		int idx = key_dir;
		if (idx >= 0 && idx < KEY_ALL_WORK_IDX)
		{
			for (int i = 0; i < 8; i++)
			{
				this.sys_button_key[idx, i] = -1L;
			}
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					this.sys_button_set_move[idx, i, j] = -1;
				}
			}
			this.sys_key_proc[idx] = 0;
		}
	}

	/// <summary>
	/// With mode 0, every row containing the point adds its bit to in_key_work. With any other
	/// mode, only the first such row is pressed: the touch is recorded, its handler runs and its
	/// bit is set, and the method then returns.
	/// </summary>
	public void sys_key_button_on(int x, int y, int mode)
	{
		int touch_idx = this.touch_posi_idx_chk(x, y, mode);
		if (touch_idx == -1)
		{
			return;
		}
		if (this.shared_data.sys_key_req_wait != 0)
		{
			return;
		}
		int pos_x = x;
		int pos_y = y;
		if (touch_idx != -1)
		{
			if (mode != 0)
			{
				this.sys_buton_old_posi[touch_idx, 0] = pos_x;
				this.sys_buton_old_posi[touch_idx, 1] = pos_y;
				this.sys_buton_old_posi[touch_idx, 2] = -1;
				if (this.icade_btn_on_cnt > 2)
				{
					// A real touch caps the pad counter at 2.
					this.icade_btn_on_cnt = 2;
				}
			}
			for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
			{
				if (this.sys_button_key[i, 0] != -1L && this.sys_button_key[i, 0] <= (long)pos_x && (long)pos_x <= this.sys_button_key[i, 0] + this.sys_button_key[i, 2] && this.sys_button_key[i, 1] <= (long)pos_y && (long)pos_y <= this.sys_button_key[i, 1] + this.sys_button_key[i, 3])
				{
					if (mode != 0)
					{
						this.sys_buton_old_posi[touch_idx, 2] = i;
						this.sys_button_set_move[i, 0, 0] = x;
						this.sys_button_set_move[i, 0, 1] = y;
						this.sys_button_set_move[i, 1, 0] = -1;
						this.sys_button_set_move[i, 1, 1] = -1;
						// The first-touch position is kept only when the row was not already on.
						if (this.sys_button_set_idx[i] == -1)
						{
							this.sys_button_set_move[i, 2, 0] = x;
							this.sys_button_set_move[i, 2, 1] = y;
						}
						switch (this.sys_key_proc[i])
						{
						case 1:
							this.key_on_proc_menu(i, SYS_KEY_BUTTON_ON);
							break;
						case 2:
							this.key_on_proc(i, SYS_KEY_BUTTON_ON);
							break;
						case 3:
							this.key_on_proc_ana(i, SYS_KEY_BUTTON_ON);
							break;
						case 4:
							this.key_on_proc_ana_d(i, SYS_KEY_BUTTON_ON);
							break;
						}
						// The bit is cleared from both off buffers so a release from the other
						// frame cannot cancel this press.
						this.sys_off_key_buff[(int)this.sys_key_buff_idx] &= ~this.key_idx_flg_tbl[i];
						this.sys_off_key_buff[(int)(this.sys_key_buff_idx + 1L & 1L)] &= ~this.key_idx_flg_tbl[i];
						this.sys_on_key_buff[(int)this.sys_key_buff_idx] |= this.key_idx_flg_tbl[i];
						this.last_sys_key_buff[touch_idx] = this.key_idx_flg_tbl[i];
						this.sys_button_set_idx[i] = SYS_KEY_BUTTON_ON;
						return;
					}
					else
					{
						this.in_key_work |= this.key_idx_flg_tbl[i];
					}
				}
			}
		}
	}
}
