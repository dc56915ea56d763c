/*
 * Maps key, joystick-button and analog-direction input onto 12 virtual buttons and drives menu
 * cursor and option-binding state from them. icade_key_event_chk runs once per call:
 * icade_key_idx_get finds the first icade_key_code_tbl row whose edge fired,
 * icade_key_code_idx_get resolves the button index, and icade_setState updates
 * icade_button_selected, icade_button_type and the shared sys_key_flg, cursor-delta and
 * menu-select fields. When no row fires, icade_key_err_release_chk releases held buttons whose
 * keys are no longer down. icade_opt_chk consumes a pending direction and a pending rebind against
 * caller-supplied option tables. The remaining helpers return looping animation values indexed by
 * sysTim.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Current analog-direction bitmask; bits 1, 8, 64 and 128 are read for key codes 24 to 27.
	/// </summary>
	long chk_real_ana_key;
	/// <summary>
	/// Earlier sample of chk_real_ana_key; key_code_event_up_chk reports a release when a bit is
	/// set here but clear in the current mask.
	/// </summary>
	long chk_real_ana_key_old;
	/// <summary>
	/// Newly pressed analog bits, tested by key_code_event_down_chk for codes 24 to 27.
	/// </summary>
	long chk_real_ana_key_trg;
	/// <summary>
	/// False until the end of the first icade_key_event_chk; icade_setState ignores every event
	/// while it is false, so that first call's event has no effect.
	/// </summary>
	bool icade_active;
	/// <summary>
	/// Pending direction index 0 to 3 for icade_opt_chk, or -1 for none; icade_opt_chk consumes it
	/// by setting it back to -1.
	/// </summary>
	int icade_btn_num_trg;
	/// <summary>
	/// Source type bit (table column 4) of the event being dispatched, or -1 after icade_init;
	/// icade_setState ORs 1 &lt;&lt; this value into icade_button_type on press.
	/// </summary>
	short icade_button_type_now;
	int icade_opt_chg_btn;
	/// <summary>
	/// Flat item index across all option rows; icade_opt_chk finds its row by summing idx_cnt_tbl
	/// counts.
	/// </summary>
	int icade_opt_chg_num;
	/// <summary>
	/// Set to 1 when the button stored in sys_save[102] is pressed; a later release of any button 4
	/// or above sets it to 0, or to -1 if it had reached 2.
	/// </summary>
	int sys_menu_csr_select;

	private bool[] icade_button_selected = new bool[12];		// 12 virtual buttons (icade_init)

	private short[] icade_button_type = new short[12];		// 12 virtual buttons (icade_init)



	/// <summary>
	/// Rows end at the first row whose column 0 is -1. Column 1 is 0 for press or other for
	/// release, column 2 holds the button, column 3 the edge, column 4 the source type bit.
	/// </summary>
	// Content not in the project; plainest rows: Return (code 34) presses and releases the decide button, sys_save[102]
	// (4096|102: "only the one stored in sys_save[102] selects", icade_setState). Back, menu and jump have keys of their
	// own (KEY_DIR_13 onKeyEventBack, KeyCode.Menu onKeyEventMenu, button 5 hp_history_btn_chk(2)).
	private static short[][] icade_key_code_tbl = new short[][] {
		new short[] { 34, 0, 4096 | 102, 0, 0 }, new short[] { 34, 1, 4096 | 102, 1, 0 }, new short[] { -1, 0, 0, 0, 0 } };


	/// <summary>
	/// The three tables are indexed by option row: item count, sys_save slot and type. Horizontal
	/// wrap happens here; other horizontal moves and every vertical move go through
	/// icade_csr_move_num_set.
	/// </summary>
	private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
	{
		if (this.icade_btn_num_trg != -1)
		{
			// Index 1 is the direction that sets sys_menu_csr_add_x to 1 in icade_setState; at
			// column 0 the cursor wraps to the row's last column (count - 1).
			if (this.icade_btn_num_trg == 1)
			{
				if (this.check_dim_key_csr_x == 0)
				{
					this.check_dim_key_csr_x = (int)(idx_cnt_tbl[this.check_dim_key_csr_y] - 1);
				}
				else
				{
					this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
				}
			}
			else if (this.icade_btn_num_trg == 3)
			{
				// At the last column the cursor wraps back to 0.
				if (this.check_dim_key_csr_x == (int)(idx_cnt_tbl[this.check_dim_key_csr_y] - 1))
				{
					this.check_dim_key_csr_x = 0;
				}
				else
				{
					this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
				}
			}
			// After a vertical move the column is reset: 0 for type-1 rows, otherwise the value
			// saved in that row's sys_save slot.
			if (this.icade_btn_num_trg == 0 || this.icade_btn_num_trg == 2)
			{
				gameSystem.GameLib gameLib = this.gameLibWork;
				int num = 0;
				if (typ_tbl != null)
				{
					num = (int)typ_tbl[this.check_dim_key_csr_y];
				}
				int i = (int)syssave_idx_tbl[this.check_dim_key_csr_y];
				if (num == 1)
				{
					this.check_dim_key_csr_x = 0;
				}
				else
				{
					this.check_dim_key_csr_x = (int)this.gameLibWork.sys_save[i];
				}
				this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, 0);
			}
			// Cleared so that each direction is handled once.
			this.icade_btn_num_trg = -1;
		}
		if (this.icade_opt_chg_btn != -1 && typ_tbl != null)
		{
			gameSystem.GameLib gameLib2 = this.gameLibWork;
			int j = 0;
			int n = 0;
			int num2 = 0;
			// Finds the row holding icade_opt_chg_num; with counts {3, 4} and index 5, row 0
			// covers 0 to 2, so the loop stops at row 1. The index must be below the total count
			// or the loop reads past the table.
			for (;;)
			{
				num2 = (int)idx_cnt_tbl[j];
				if (this.icade_opt_chg_num < n + num2)
				{
					break;
				}
				n += num2;
				j++;
			}
			int k = j;
			int num3 = (int)syssave_idx_tbl[k];
			int num4 = (int)this.gameLibWork.sys_save[num3];
			// Nothing happens if the row already holds the requested button.
			if (num4 != this.icade_opt_chg_btn)
			{
				j = 0;
				// Scans the rows up to the first sys_save slot of 0, looking for another type-1
				// row that already uses the requested button.
				while (syssave_idx_tbl[j] != 0)
				{
					if (k != j && typ_tbl[j] == 1)
					{
						int num5 = (int)syssave_idx_tbl[j];
						int num6 = (int)this.gameLibWork.sys_save[num5];
						if (num6 == this.icade_opt_chg_btn)
						{
							// Swaps the two values so that no two type-1 rows share a button, then
							// plays sound 25, saves sys_save and rebuilds joystick data. If no
							// other row holds the button, nothing is changed.
							this.gameLibWork.sys_save[num5] = (sbyte)num4;
							this.gameLibWork.sys_save[num3] = (sbyte)this.icade_opt_chg_btn;
							this.snd_req_sub(gameLib2, 25, 1);
							this.data_idx_save(gameLib2, this.gameLibWork.sys_save, 0, 0, 256);
							this.icade_joy_data_work_set();
						}
					}
					j++;
				}
			}
		}
	}

	private int icade_csr_zoom_get()
	{
		int[] array = new int[]
		{
			100,
			101,
			102,
			103,
			104,
			105,
			105,
			104,
			103,
			102,
			101,
			100,
			-1
		};
		// Counts the entries before the -1 sentinel (12 here), so the ramp 100 to 105 and back
		// repeats every 12 ticks; sysTim 15 gives index 3, value 103.
		int num = 0;
		while (array[num] != -1)
		{
			num++;
		}
		gameSystem.GameLib gameLib = this.gameLibWork;
		return array[gameLib.sysTim % num];
	}

	private int icade_col_par_get()
	{
		return this.icade_col_par_get_sub(2, this.gameLibWork.sysTim);
	}

	/// <summary>
	/// Each entry lasts wait ticks over a cycle of 10 entries; with wait 2 and time 9, 9 / 2 = 4
	/// gives 50, and the cycle repeats every 20 ticks.
	/// </summary>
	private int icade_col_par_get_sub(int wait, int time)
	{
		int[] array = new int[]
		{
			100,
			87,
			75,
			62,
			50,
			50,
			62,
			75,
			87,
			100,
			-1
		};
		int num = 0;
		while (array[num] != -1)
		{
			num++;
		}
		return array[time / wait % num];
	}

	private int icade_fnt_col_get()
	{
		int[] array = new int[]
		{
			16777215,
			14737632,
			12632256,
			10526880,
			8421504,
			8421504,
			10526880,
			12632256,
			14737632,
			16777215,
			-1
		};
		// The 10 values before the sentinel step once per sysTim tick and mirror back, so the
		// sequence repeats every 10 ticks.
		int num = 0;
		while (array[num] != -1)
		{
			num++;
		}
		gameSystem.GameLib gameLib = this.gameLibWork;
		return array[gameLib.sysTim % num];
	}

	/// <summary>
	/// Buttons 0 to 3 are the directions that icade_setState turns into cursor deltas.
	/// </summary>
	private bool icade_move_key_on()
	{
		bool result = false;
		for (int i = 0; i <= 3; i++)
		{
			if (this.icade_button_selected[i])
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// -1 marks the cursor as unset, so the next icade_key_csr_get adopts its argument.
	/// </summary>
	private void icade_key_csr_init()
	{
		this.shared_data._selNum = -1;
	}

	private int icade_key_csr_get(int csr)
	{
		if (this.shared_data._selNum == -1)
		{
			this.icade_key_csr_set(csr);
		}
		return this.shared_data._selNum;
	}

	private void icade_key_csr_set(int csr)
	{
		this.shared_data._selNum = csr;
		this.check_dem_key_csr_pos_set(csr, -1);
	}

	/// <summary>
	/// Clears every virtual button and its source bits, so no press survives a reset.
	/// </summary>
	private void icade_init()
	{
		for (int i = 0; i < 12; i++)
		{
			this.icade_button_selected[i] = false;
			this.icade_button_type[i] = 0;
		}
		this.dim_key_reset();
		this.code_escape_on = (this.code_menu_on = false);
		this.icade_button_type_now = -1;
		this.icade_btn_on_cnt = 0;
		this.icade_joy_mem = 0L;
	}

	/// <summary>
	/// button must be a single-bit mask from 1 to 2048, mapped to index 0 to 11; any other value,
	/// zero or combined bits included, is ignored.
	/// </summary>
	private void icade_setState(bool state, int button)
	{
		int num = -1;
		switch (button)
		{
		case 1:
			num = 0;
			break;
		case 2:
			num = 1;
			break;
		case 4:
			num = 2;
			break;
		case 8:
			num = 3;
			break;
		case 16:
			num = 4;
			break;
		case 32:
			num = 5;
			break;
		case 64:
			num = 6;
			break;
		case 128:
			num = 7;
			break;
		case 256:
			num = 8;
			break;
		case 512:
			num = 9;
			break;
		case 1024:
			num = 10;
			break;
		case 2048:
			num = 11;
			break;
		}
		if (num >= 0 && this.icade_active)
		{
			// A release wipes all source bits, so after it no source still counts as holding that
			// button.
			if (this.icade_button_type_now != -1)
			{
				if (state)
				{
					this.icade_button_type[num] |= (short)(1 << this.icade_button_type_now);
				}
				else
				{
					this.icade_button_type[num] = 0;
				}
			}
			// Only a change of state acts, so repeated presses without a release in between are
			// ignored.
			if (this.icade_button_selected[num] != state)
			{
				this.icade_button_selected[num] = state;
				// A press is taken only when sys_key_flg is 0; it starts a wait of 8 and records
				// icade_btn_num. Buttons 0 to 3 set the cursor delta: 0 gives (0,-1), 1 gives
				// (1,0), 2 gives (0,1) and 3 gives (-1,0).
				if (state && this.sys_key_flg == 0)
				{
					this.sys_key_flg = 1;
					gameSystem.sys_key_wait = 8;
					this.icade_btn_num = num;
					if (num >= 4)
					{
						gameSystem.GameLib gameLib = this.gameLibWork;
						if (num == (int)this.gameLibWork.sys_save[102])
						{
							this.sys_menu_csr_select = 1;
						}
					}
					else if (num != 0)
					{
						if (num == 2)
						{
							this.sys_menu_csr_add_x = 0;
							this.sys_menu_csr_add_y = 1;
						}
						else if (num == 3)
						{
							this.sys_menu_csr_add_x = -1;
							this.sys_menu_csr_add_y = 0;
						}
						else if (num == 1)
						{
							this.sys_menu_csr_add_x = 1;
							this.sys_menu_csr_add_y = 0;
						}
					}
					else
					{
						this.sys_menu_csr_add_x = 0;
						this.sys_menu_csr_add_y = -1;
					}
				}
				else
				{
					// Reached on release, or on a press while sys_key_flg is busy; a nonzero flag
					// moves to 3.
					if (this.sys_key_flg != 0)
					{
						this.sys_key_flg = 3;
					}
					if (num >= 4)
					{
						if (this.sys_menu_csr_select == 2)
						{
							this.sys_menu_csr_select = -1;
						}
						else
						{
							this.sys_menu_csr_select = 0;
						}
					}
				}
			}
		}
	}

	private void icade_buttonDown(int button)
	{
		this.icade_setState(true, button);
	}

	private void icade_buttonUp(int button)
	{
		this.icade_setState(false, button);
	}

	/// <summary>
	/// Returns the first row whose key code matches, or -1 when the sentinel row is reached first.
	/// </summary>
	private int icade_key_code_tbl_idx_get(int keyCode)
	{
		int num = -1;
		int num2 = 0;
		while (gameSystem.icade_key_code_tbl[num2][0] != -1)
		{
			if ((int)gameSystem.icade_key_code_tbl[num2][0] == keyCode)
			{
				num = num2;
				break;
			}
			num2++;
		}
		return num;
	}

	/// <summary>
	/// Codes 24 to 27 read the analog trigger bits rather than Unity keys; codes not listed return
	/// false.
	/// </summary>
	private bool key_code_event_down_chk(int code)
	{
		bool result = false;
		switch (code)
		{
		case 4:
			result = Input.GetKeyDown(KeyCode.Y);
			break;
		case 5:
			result = Input.GetKeyDown(KeyCode.H);
			break;
		case 6:
			result = Input.GetKeyDown(KeyCode.U);
			break;
		case 7:
			result = Input.GetKeyDown(KeyCode.J);
			break;
		case 8:
			result = Input.GetKeyDown(KeyCode.I);
			break;
		case 9:
			result = Input.GetKeyDown(KeyCode.K);
			break;
		case 10:
			result = Input.GetKeyDown(KeyCode.O);
			break;
		case 11:
			result = Input.GetKeyDown(KeyCode.L);
			break;
		case 16:
			result = Input.GetKeyDown(KeyCode.T);
			break;
		case 17:
			result = Input.GetKeyDown(KeyCode.R);
			break;
		case 18:
			result = Input.GetKeyDown(KeyCode.F);
			break;
		case 19:
			result = Input.GetKeyDown(KeyCode.N);
			break;
		case 20:
			result = Input.GetKeyDown(KeyCode.M);
			break;
		case 21:
			result = Input.GetKeyDown(KeyCode.P);
			break;
		case 22:
			result = Input.GetKeyDown(KeyCode.G);
			break;
		case 23:
			result = Input.GetKeyDown(KeyCode.V);
			break;
		case 24:
			if ((this.chk_real_ana_key_trg & 1L) != 0L)
			{
				result = true;
			}
			break;
		case 25:
			if ((this.chk_real_ana_key_trg & 64L) != 0L)
			{
				result = true;
			}
			break;
		case 26:
			if ((this.chk_real_ana_key_trg & 8L) != 0L)
			{
				result = true;
			}
			break;
		case 27:
			if ((this.chk_real_ana_key_trg & 128L) != 0L)
			{
				result = true;
			}
			break;
		case 28:
			result = Input_GetButtonDown(4);
			break;
		case 29:
			result = Input_GetButtonDown(6);
			break;
		case 30:
			result = Input_GetButtonDown(7);
			break;
		case 31:
			result = Input_GetButtonDown(5);
			break;
		case 32:
			result = Input_GetButtonDown(9);
			break;
		case 33:
			result = Input_GetButtonDown(8);
			break;
		case 34:
			result = Input.GetKeyDown(KeyCode.Return);
			break;
		case 35:
			result = Input.GetKeyDown(KeyCode.F1);
			break;
		case 36:
			result = Input.GetKeyDown(KeyCode.F2);
			break;
		case 37:
			result = Input.GetKeyDown(KeyCode.F3);
			break;
		case 38:
			result = Input.GetKeyDown(KeyCode.F4);
			break;
		case 39:
			result = Input.GetKeyDown(KeyCode.F5);
			break;
		case 40:
			result = Input.GetKeyDown(KeyCode.F6);
			break;
		}
		return result;
	}

	/// <summary>
	/// For analog codes a release is a bit set in the older mask and clear in the current one.
	/// </summary>
	private bool key_code_event_up_chk(int code)
	{
		bool result = false;
		switch (code)
		{
		case 4:
			result = Input.GetKeyUp(KeyCode.Y);
			break;
		case 5:
			result = Input.GetKeyUp(KeyCode.H);
			break;
		case 6:
			result = Input.GetKeyUp(KeyCode.U);
			break;
		case 7:
			result = Input.GetKeyUp(KeyCode.J);
			break;
		case 8:
			result = Input.GetKeyUp(KeyCode.I);
			break;
		case 9:
			result = Input.GetKeyUp(KeyCode.K);
			break;
		case 10:
			result = Input.GetKeyUp(KeyCode.O);
			break;
		case 11:
			result = Input.GetKeyUp(KeyCode.L);
			break;
		case 16:
			result = Input.GetKeyUp(KeyCode.T);
			break;
		case 17:
			result = Input.GetKeyUp(KeyCode.R);
			break;
		case 18:
			result = Input.GetKeyUp(KeyCode.F);
			break;
		case 19:
			result = Input.GetKeyUp(KeyCode.N);
			break;
		case 20:
			result = Input.GetKeyUp(KeyCode.M);
			break;
		case 21:
			result = Input.GetKeyUp(KeyCode.P);
			break;
		case 22:
			result = Input.GetKeyUp(KeyCode.G);
			break;
		case 23:
			result = Input.GetKeyUp(KeyCode.V);
			break;
		case 24:
			if ((this.chk_real_ana_key_old & 1L) != 0L && (this.chk_real_ana_key & 1L) == 0L)
			{
				result = true;
			}
			break;
		case 25:
			if ((this.chk_real_ana_key_old & 64L) != 0L && (this.chk_real_ana_key & 64L) == 0L)
			{
				result = true;
			}
			break;
		case 26:
			if ((this.chk_real_ana_key_old & 8L) != 0L && (this.chk_real_ana_key & 8L) == 0L)
			{
				result = true;
			}
			break;
		case 27:
			if ((this.chk_real_ana_key_old & 128L) != 0L && (this.chk_real_ana_key & 128L) == 0L)
			{
				result = true;
			}
			break;
		case 28:
			result = Input_GetButtonUp(4);
			break;
		case 29:
			result = Input_GetButtonUp(6);
			break;
		case 30:
			result = Input_GetButtonUp(7);
			break;
		case 31:
			result = Input_GetButtonUp(5);
			break;
		case 32:
			result = Input_GetButtonUp(9);
			break;
		case 33:
			result = Input_GetButtonUp(8);
			break;
		case 34:
			result = Input.GetKeyUp(KeyCode.Return);
			break;
		case 35:
			result = Input.GetKeyUp(KeyCode.F1);
			break;
		case 36:
			result = Input.GetKeyUp(KeyCode.F2);
			break;
		case 37:
			result = Input.GetKeyUp(KeyCode.F3);
			break;
		case 38:
			result = Input.GetKeyUp(KeyCode.F4);
			break;
		case 39:
			result = Input.GetKeyUp(KeyCode.F5);
			break;
		case 40:
			result = Input.GetKeyUp(KeyCode.F6);
			break;
		}
		return result;
	}

	/// <summary>
	/// Held state, used by icade_key_err_release_chk to check that a key is still down.
	/// </summary>
	private bool key_code_event_now_chk(int code)
	{
		bool result = false;
		switch (code)
		{
		case 4:
			result = Input.GetKey(KeyCode.Y);
			break;
		case 5:
			result = Input.GetKey(KeyCode.H);
			break;
		case 6:
			result = Input.GetKey(KeyCode.U);
			break;
		case 7:
			result = Input.GetKey(KeyCode.J);
			break;
		case 8:
			result = Input.GetKey(KeyCode.I);
			break;
		case 9:
			result = Input.GetKey(KeyCode.K);
			break;
		case 10:
			result = Input.GetKey(KeyCode.O);
			break;
		case 11:
			result = Input.GetKey(KeyCode.L);
			break;
		case 16:
			result = Input.GetKey(KeyCode.T);
			break;
		case 17:
			result = Input.GetKey(KeyCode.R);
			break;
		case 18:
			result = Input.GetKey(KeyCode.F);
			break;
		case 19:
			result = Input.GetKey(KeyCode.N);
			break;
		case 20:
			result = Input.GetKey(KeyCode.M);
			break;
		case 21:
			result = Input.GetKey(KeyCode.P);
			break;
		case 22:
			result = Input.GetKey(KeyCode.G);
			break;
		case 23:
			result = Input.GetKey(KeyCode.V);
			break;
		case 24:
			if ((this.chk_real_ana_key & 1L) != 0L)
			{
				result = true;
			}
			break;
		case 25:
			if ((this.chk_real_ana_key & 64L) != 0L)
			{
				result = true;
			}
			break;
		case 26:
			if ((this.chk_real_ana_key & 8L) != 0L)
			{
				result = true;
			}
			break;
		case 27:
			if ((this.chk_real_ana_key & 128L) != 0L)
			{
				result = true;
			}
			break;
		case 28:
			result = Input_GetButton(4);
			break;
		case 29:
			result = Input_GetButton(6);
			break;
		case 30:
			result = Input_GetButton(7);
			break;
		case 31:
			result = Input_GetButton(5);
			break;
		case 32:
			result = Input_GetButton(9);
			break;
		case 33:
			result = Input_GetButton(8);
			break;
		case 34:
			result = Input.GetKey(KeyCode.Return);
			break;
		case 35:
			result = Input.GetKey(KeyCode.F1);
			break;
		case 36:
			result = Input.GetKey(KeyCode.F2);
			break;
		case 37:
			result = Input.GetKey(KeyCode.F3);
			break;
		case 38:
			result = Input.GetKey(KeyCode.F4);
			break;
		case 39:
			result = Input.GetKey(KeyCode.F5);
			break;
		case 40:
			result = Input.GetKey(KeyCode.F6);
			break;
		}
		return result;
	}

	/// <summary>
	/// Column 3 chooses the edge checked: 0 for down, otherwise up. Only the first matching row is
	/// returned, so at most one event is dispatched per call.
	/// </summary>
	private int icade_key_idx_get()
	{
		int result = -1;
		int num = 0;
		while (gameSystem.icade_key_code_tbl[num][0] != -1)
		{
			if (gameSystem.icade_key_code_tbl[num][3] == 0)
			{
				if (this.key_code_event_down_chk((int)gameSystem.icade_key_code_tbl[num][0]))
				{
					result = num;
					break;
				}
			}
			else if (this.key_code_event_up_chk((int)gameSystem.icade_key_code_tbl[num][0]))
			{
				result = num;
				break;
			}
			num++;
		}
		return result;
	}

	/// <summary>
	/// With bit 4096 set, the low 12 bits name a sys_save slot holding the button: 4096|102 reads
	/// sys_save[102]. The result is used as a shift count and as an index into the 12-entry arrays,
	/// so it must be 0 to 11.
	/// </summary>
	private int icade_key_code_idx_get(int id)
	{
		int num = (int)gameSystem.icade_key_code_tbl[id][2];
		if ((num & 4096) != 0)
		{
			num &= 4095;
			num = (int)this.gameLibWork.sys_save[num];
		}
		return num;
	}

	/// <summary>
	/// Checks release rows on the up edge. A held button whose source bit matches and whose key is
	/// not down is queued for release, but any row for the same button whose key is still down
	/// blocks it for the rest of the scan.
	/// </summary>
	private void icade_key_err_release_chk()
	{
		int num4 = 0;
		int num5 = 0;
		int num6 = 0;
		while (gameSystem.icade_key_code_tbl[num5][0] != -1)
		{
			if (gameSystem.icade_key_code_tbl[num5][1] == 1 && gameSystem.icade_key_code_tbl[num5][3] == 1)
			{
				int num7 = (int)this.icade_key_code_idx_get(num5);
				int num8 = (int)gameSystem.icade_key_code_tbl[num5][4];
				if (this.icade_button_selected[num7] && ((int)this.icade_button_type[num7] & 1 << num8) != 0)
				{
					int num9 = 1 << num7;
					if ((num6 & num9) == 0 && !this.key_code_event_now_chk(gameSystem.icade_key_code_tbl[num5][0]))
					{
						// The last queued row's source bit is left in icade_button_type_now.
						this.icade_button_type_now = (short)num8;
						num4 |= num9;
					}
					else
					{
						num6 |= num9;
						num4 &= ~num9;
					}
				}
			}
			num5++;
		}
		// Queued buttons are released through icade_buttonUp as single-bit masks.
		if (num4 != 0)
		{
			num5 = 0;
			while (num5 < 12)
			{
				if ((num4 & 1 << num5) != 0)
				{
					this.icade_buttonUp(1 << num5);
				}
				num5++;
			}
		}
	}

	/// <summary>
	/// Sets the source type before dispatch so that icade_setState records which input kind pressed
	/// the button.
	/// </summary>
	public void icade_key_event_chk()
	{
		int num = this.icade_key_idx_get();
		if (num >= 0)
		{
			int num2 = this.icade_key_code_idx_get(num);
			this.icade_button_type_now = (short)gameSystem.icade_key_code_tbl[num][4];
			if (gameSystem.icade_key_code_tbl[num][1] == 0)
			{
				this.icade_buttonDown(1 << num2);
			}
			else
			{
				this.icade_buttonUp(1 << num2);
			}
		}
		else
		{
			this.icade_key_err_release_chk();
		}
		if (!this.icade_active)
		{
			this.icade_active = true;
		}
	}

	/// <summary>
	/// Returns the static skill_name_tbl array itself, so writes through it change the shared
	/// table.
	/// </summary>
	public static string[] SkillList
	{
		get
		{
			return gameSystem.skill_name_tbl;
		}
	}
}
