using System;
using UnityEngine;

public partial class gameSystem
{

	private short[][][] btl_guild_tbl = System.Array.ConvertAll(new short[1][][], _ => new short[0][]);		// content not in the project; sized to the indexes read: nanido (no bound in the code: 0 only), rows looped by Length


	private int[] map_ambient_col = new int[100];		// content not in the project; sized to the indexes read: index a map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl))

	private int[] map_light_col = new int[100];		// content not in the project; sized to the indexes read: index a map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl))

	private Vector3[] map_directional_light_rot = new Vector3[100];		// content not in the project; sized to the indexes read: index a map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl))

	/// <summary>
	/// Stores the current UTC year, month, day, hour and minute as two-byte values at offsets 90-98
	/// of sys_save, then saves the block.
	/// </summary>
	private void syuukaku_time_keep(GameLib app)
	{
		this.bdat_set(app, app.sys_save, 90, (short)(DateTime.UtcNow.Year & 65535), 2);
		this.bdat_set(app, app.sys_save, 92, (short)(DateTime.UtcNow.Month & 65535), 2);
		this.bdat_set(app, app.sys_save, 94, (short)(DateTime.UtcNow.Day & 65535), 2);
		this.bdat_set(app, app.sys_save, 96, (short)(DateTime.UtcNow.Hour & 65535), 2);
		this.bdat_set(app, app.sys_save, 98, (short)(DateTime.UtcNow.Minute & 65535), 2);
		this.data_idx_save(app, app.sys_save, 0, 0, 256);
	}

	private void syuukaku_time_err_chk(GameLib app)
	{
		// A year of zero means no time has been stored yet, so nothing is checked.
		if (0 != this.bdat_get(app, app.sys_save, 90, 2))
		{
			// The stored fields must form a valid date, or the DateTime constructor throws.
			DateTime time = new DateTime(this.bdat_get(app, app.sys_save, 90, 2), this.bdat_get(app, app.sys_save, 92, 2), this.bdat_get(app, app.sys_save, 94, 2), this.bdat_get(app, app.sys_save, 96, 2), this.bdat_get(app, app.sys_save, 98, 2), 0);
			DateTime utcNow = DateTime.UtcNow;
			// The stored time is replaced only when it is more than an hour ahead of now.
			if ((utcNow - time).TotalHours < -1.0)
			{
				this.syuukaku_time_keep(app);
			}
		}
	}

	private int math_log(int dat)
	{
		// Computes the floor of log2 for dat >= 1, and returns 0 for 1, zero or negative input.
		// For example, 40 halves to 20, 10, 5, 2, 1, giving 5.
		int num = 0;
		while (dat > 1)
		{
			dat /= 2;
			num++;
		}
		return num;
	}

	private int encount_off_chk(GameLib app)
	{
		int result = 0;
		if (app.scr_flg[102] == 1 || (app.scr_hensu[299] == 28 && app.scr_flg[104] >= 1) || 0 != this.all_chr_soubi_chk(app, 499, 0))
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Copies each row for this difficulty into shop_buy_num_list starting at i*100, and stores the
	/// row length in shop_price_list[i]. A row longer than 100 would run into the next row's slots.
	/// </summary>
	private void tougijyou_group_init(GameLib app, int nanido)
	{
		app.tougijyou_btl_cnt = 0;
		int num = 0;
		int i = 0;
		while (i < this.btl_guild_tbl[nanido].Length)
		{
			app.shop_price_list[i] = 0;
			for (int j = 0; j < this.btl_guild_tbl[nanido][i].Length; j++)
			{
				app.shop_buy_num_list[num] = (int)this.btl_guild_tbl[nanido][i][j];
				num++;
				app.shop_price_list[i]++;
			}
			num = (i + 1) * 100;
			i++;
		}
	}

	private int get_tougijyou_group(GameLib app, int nanido)
	{
		int num = 0;
		// Five battles use each row: counts 0-4 use row 0, 5-9 use row 1, and so on. Row n's
		// entries start at index n*100.
		int num2 = app.tougijyou_btl_cnt / 5;
		if (app.shop_price_list[num2] > 0)
		{
			int num3 = this.srnd(app) % app.shop_price_list[num2];
			num3 += num2 * 100;
			num = app.shop_buy_num_list[num3];
			// Removes the drawn entry by shifting the rest of the row left, so no entry is drawn
			// twice within a row.
			for (int i = num3; i < num2 * 100 + app.shop_price_list[num2] - 1; i++)
			{
				app.shop_buy_num_list[i] = app.shop_buy_num_list[i + 1];
			}
			app.shop_price_list[num2]--;
		}
		// The count advances even when the row was empty and 0 is returned.
		app.tougijyou_btl_cnt++;
		return num;
	}

	/// <summary>
	/// Tests four points 16 units apart. Returns 0 at the first blocked point, and 1 only if all
	/// four pass.
	/// </summary>
	private int land_hit_chk4(GameLib app, int idx, int x, int y)
	{
		if (0 == this.land_hit_chk4_sub(app, idx, x, y, 0))
		{
			return 0;
		}
		if (0 == this.land_hit_chk4_sub(app, idx, x + 16, y, 0))
		{
			return 0;
		}
		if (0 == this.land_hit_chk4_sub(app, idx, x, y + 16, 0))
		{
			return 0;
		}
		if (0 == this.land_hit_chk4_sub(app, idx, x + 16, y + 16, 0))
		{
			return 0;
		}
		return 1;
	}

	private int land_hit_chk4_sub(GameLib app, int idx, int x, int y, int mode = 0)
	{
		// Coordinates use 60 units per tile, and the remainder picks a 30-unit sub-cell of the 2x2
		// hit pattern, as the route map halves a tile. For example, x 75 is tile 1, offset 15,
		// sub-cell 0.
		int num = x % 60;
		int num2 = y % 60;
		x /= 60;
		y /= 60;
		int num3 = 0;
		// A result of 0 means passable and 2 means blocked. Any other value falls through to the
		// map's hit pattern.
		int num4 = this.spc_land_hit_chk(app, 0, x, y);
		if (num4 != 0)
		{
			if (num4 == 2)
			{
				num3 = 1;
			}
			else
			{
				int num5 = Glb.Wk.game_system.map_data_get(Glb.Wk.game_system.gameLibWork, x, y);
				// When mode is set and map_hit_umi is on, tiles above atrWlk[3] up to atrWlk[19]
				// go through map_toti_hanten before the lookup.
				if (mode != 0 && 0 != app.map_hit_umi && 0 != app.map_hit_umi && num5 > app.atrWlk[3] && num5 <= app.atrWlk[19])
				{
					num5 = this.map_toti_hanten(app, num5);
				}
				num5 = Glb.Wk.game_system.map_hit_grp_chk(Glb.Wk.game_system.gameLibWork, num5);
				if (num5 == -1)
				{
					num3 = 1;
				}
				else
				{
					char[,] array = new char[2, 2];
					num /= 30;
					num2 /= 30;
					// The table holds four chars per group in the order (0,0), (1,0), (0,1),
					// (1,1). A '#' marks a blocked sub-cell.
					array[0, 0] = GSYS.char_map_hit_tbl[num5, 0];
					array[1, 0] = GSYS.char_map_hit_tbl[num5, 1];
					array[0, 1] = GSYS.char_map_hit_tbl[num5, 2];
					array[1, 1] = GSYS.char_map_hit_tbl[num5, 3];
					if (array[num, num2] == '#')
					{
						num3 = 1;
					}
				}
			}
		}
		// Returns 1 for passable and 0 for blocked.
		if (num3 == 0)
		{
			return 1;
		}
		return 0;
	}

	private void player_pos_hensu_set(GameLib app, short[] hensu, short x, short y, short muki)
	{
		hensu[294] = x;
		hensu[295] = y;
		hensu[1110] = muki;
		// Turns facing into the field's degrees: muki 1 gives 0, 2 gives 270, 3 gives 180 and 0 (4)
		// gives 90.
		float muki2 = (360 - ((muki - 1) & 3) * 90) % 360;
		Vector3 vector = Project3D.FieldManager.ObjectPosGet(app.plyIdx);
		// Height is kept from the player's current object. x and y are divided by 60 with integer
		// division, so the position snaps to a tile.
		this.player_pos_hensu_set(app, hensu, new Vector3(x / 60 * Project3D.FieldManager.chr_size, vector.y, y / 60 * Project3D.FieldManager.chr_size), muki2);
	}

	private short player_pos_hensu_get(GameLib app, short[] hensu, int mode)
	{
		if (mode == 0)
		{
			return hensu[294];
		}
		if (mode == 1)
		{
			return hensu[295];
		}
		return hensu[1110];
	}

	private void player_pos_hensu_set(GameLib app, short[] hensu, Vector3 pos, float muki)
	{
		// Each float is split into two shorts, bytes 0-1 in the first and bytes 2-3 in the second,
		// in BitConverter's host byte order. The float getter rebuilds them the same way. The
		// slots hold x (714-715), z (716-717), y (718-719) and the facing angle (720-721).
		byte[] bytes = BitConverter.GetBytes(pos.x);
		hensu[714] = (short)(((int)(bytes[1] & 255) << 8 | (int)(bytes[0] & 255)) & 65535);
		hensu[715] = (short)(((int)(bytes[3] & 255) << 8 | (int)(bytes[2] & 255)) & 65535);
		bytes = BitConverter.GetBytes(pos.z);
		hensu[716] = (short)(((int)(bytes[1] & 255) << 8 | (int)(bytes[0] & 255)) & 65535);
		hensu[717] = (short)(((int)(bytes[3] & 255) << 8 | (int)(bytes[2] & 255)) & 65535);
		bytes = BitConverter.GetBytes(pos.y);
		hensu[718] = (short)(((int)(bytes[1] & 255) << 8 | (int)(bytes[0] & 255)) & 65535);
		hensu[719] = (short)(((int)(bytes[3] & 255) << 8 | (int)(bytes[2] & 255)) & 65535);
		bytes = BitConverter.GetBytes(muki);
		hensu[720] = (short)(((int)(bytes[1] & 255) << 8 | (int)(bytes[0] & 255)) & 65535);
		hensu[721] = (short)(((int)(bytes[3] & 255) << 8 | (int)(bytes[2] & 255)) & 65535);
		// These overwrite the values that the short overload stored just before this call, so
		// these writes are the ones kept.
		hensu[294] = (short)(pos.x * 60f);
		hensu[295] = (short)(pos.z * 60f);
		// Turns the field's angle back into a 0..3 facing: 0 gives 1, 90 gives 0, 180 gives 3 and
		// 270 (or -90) gives 2.
		hensu[1110] = (short)((Mathf.RoundToInt((360f - muki) / 90f) + 1) & 3);
	}

	/// <summary>
	/// Mode 0 reads x, 1 reads z, 2 reads y, and any other mode reads the facing angle. Returns 0
	/// if the conversion throws.
	/// </summary>
	private float player_pos_hensu_get_f(GameLib app, short[] hensu, int mode)
	{
		byte[] array = new byte[4];
		float result = 0f;
		if (mode == 0)
		{
			array[0] = (byte)(hensu[714] & 255);
			array[1] = (byte)(hensu[714] >> 8 & 255);
			array[2] = (byte)(hensu[715] & 255);
			array[3] = (byte)(hensu[715] >> 8 & 255);
			try
			{
				result = BitConverter.ToSingle(array, 0);
				return result;
			}
			catch (Exception)
			{
				return result;
			}
		}
		if (mode == 1)
		{
			array[0] = (byte)(hensu[716] & 255);
			array[1] = (byte)(hensu[716] >> 8 & 255);
			array[2] = (byte)(hensu[717] & 255);
			array[3] = (byte)(hensu[717] >> 8 & 255);
			try
			{
				result = BitConverter.ToSingle(array, 0);
				return result;
			}
			catch (Exception)
			{
				return result;
			}
		}
		if (mode == 2)
		{
			array[0] = (byte)(hensu[718] & 255);
			array[1] = (byte)(hensu[718] >> 8 & 255);
			array[2] = (byte)(hensu[719] & 255);
			array[3] = (byte)(hensu[719] >> 8 & 255);
			try
			{
				result = BitConverter.ToSingle(array, 0);
				return result;
			}
			catch (Exception)
			{
				return result;
			}
		}
		array[0] = (byte)(hensu[720] & 255);
		array[1] = (byte)(hensu[720] >> 8 & 255);
		array[2] = (byte)(hensu[721] & 255);
		array[3] = (byte)(hensu[721] >> 8 & 255);
		try
		{
			result = BitConverter.ToSingle(array, 0);
			return result;
		}
		catch (Exception)
		{
			return result;
		}
	}

	private void light_obj_set(GameLib app)
	{
		// Colors are packed as 0xRRGGBB and indexed by scr_hensu[299]. For example, 0x808080 gives
		// about 0.5 per channel.
		RenderSettings.ambientLight = new Color((float)(this.map_ambient_col[(int)app.scr_hensu[299]] >> 16 & 255) / 255f, (float)(this.map_ambient_col[(int)app.scr_hensu[299]] >> 8 & 255) / 255f, (float)(this.map_ambient_col[(int)app.scr_hensu[299]] & 255) / 255f);
		app.d_light.enabled = true;
		app.d_light.color = new Color((float)(this.map_light_col[(int)app.scr_hensu[299]] >> 16 & 255) / 255f, (float)(this.map_light_col[(int)app.scr_hensu[299]] >> 8 & 255) / 255f, (float)(this.map_light_col[(int)app.scr_hensu[299]] & 255) / 255f);
		// A mask of 2 limits the light to layer 1.
		app.d_light.cullingMask = 2;
		app.d_light.shadows = LightShadows.Soft;
		app.d_light.transform.rotation = Quaternion.Euler(this.map_directional_light_rot[(int)app.scr_hensu[299]]);
		app.d_light.shadowStrength = 1f;
		app.d_light.shadowResolution = UnityEngine.Rendering.LightShadowResolution.Low;
		app.d_light.shadowBias = 0f;
		app.d_light.shadowNormalBias = 1.1f;
		app.d_light.shadowNearPlane = 0.1f;
	}

	private void emy_pos_init(GameLib app)
	{
		// There are 100 group slots, each holding up to 500 x/y byte pairs. A value of -1 in the
		// index table marks a free slot.
		for (int i = 0; i < 100; i++)
		{
			app.emy_pos_work_idx_tbl[i] = -1;
			app.emy_pos_work_idx_cnt[i] = 0;
			app.emy_pos_work_tbl[i] = new sbyte[1000];
			for (int j = 0; j < 1000; j++)
			{
				app.emy_pos_work_tbl[i][j] = 0;
			}
		}
	}

	private int emy_chr_hit_chk(GameLib app, int emy_x, int emy_y)
	{
		int result = 0;
		int i = 0;
		while (i < app.eveChrCnt)
		{
			// The player and images 51-56 are tested with mode 0. Other characters count only if
			// their type is 2, and are tested with mode 1.
			if (i == app.plyIdx || app.gchr_image_num[i] == 51 || app.gchr_image_num[i] == 52 || app.gchr_image_num[i] == 53 || app.gchr_image_num[i] == 54 || app.gchr_image_num[i] == 55 || app.gchr_image_num[i] == 56)
			{
				if (0 != this.emy_pos_hit_chk(app, (int)app.gchr_x[i], (int)app.gchr_y[i], emy_x, emy_y, 0))
				{
					result = 1;
					break;
				}
			}
			else if (app.gchr_char_type[i] == 2)
			{
				int num = (int)app.gchr_x[i];
				int num2 = (int)app.gchr_y[i];
				// A character larger than 60 is tested from a point shifted by half the excess, so
				// a width of 120 moves x by 30.
				if (app.gchr_atr_size_x[i] > 60)
				{
					num += (app.gchr_atr_size_x[i] - 60) / 2;
				}
				if (app.gchr_atr_size_y[i] > 60)
				{
					num2 += (app.gchr_atr_size_y[i] - 60) / 2;
				}
				if (0 != this.emy_pos_hit_chk(app, num, num2, emy_x, emy_y, 1))
				{
					result = 1;
					break;
				}
			}
			i++;
		}
		return result;
	}

	private int[] emy_pos_get(GameLib app, int group)
	{
		int[] array = new int[]
		{
			-1,
			-1
		};
		int i;
		for (i = 0; i < 100; i++)
		{
			if ((int)app.emy_pos_work_idx_tbl[i] == group)
			{
				break;
			}
		}
		if (i < 100)
		{
			array[0] = i;
			// The slot's emy_pos_work_idx_cnt must be above zero, or the modulo throws.
			array[1] = this.srnd(app) % (int)app.emy_pos_work_idx_cnt[i];
			int num = 0;
			// Coordinates are read as unsigned bytes (0..255). At most six candidates are tested;
			// if all fail, the slot index becomes -1 and callers skip the spawn.
			while (0 != this.emy_chr_hit_chk(app, (int)(app.emy_pos_work_tbl[array[0]][array[1] * 2] & 255), (int)(app.emy_pos_work_tbl[array[0]][array[1] * 2 + 1] & 255)) || !Project3D.FieldManager.CheckEnemyPos((int)(app.emy_pos_work_tbl[array[0]][array[1] * 2] & 255), 0, (int)(app.emy_pos_work_tbl[array[0]][array[1] * 2 + 1] & 255)))
			{
				array[1] = this.srnd(app) % (int)app.emy_pos_work_idx_cnt[i];
				if (++num >= 6)
				{
					array[0] = -1;
					break;
				}
			}
		}
		return array;
	}

	private void emy_data_save(GameLib app)
	{
		byte b = 0;
		while ((int)b < 16)
		{
			// Each 32-bit value is stored as two shorts, low half first. emy_data_load reads back
			// the same layout.
			app.scr_hensu[4000 + (int)b * 30] = (short)(app.emy_pos_x[(int)b] & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 1] = (short)(app.emy_pos_x[(int)b] >> 16 & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 2] = (short)(app.emy_pos_y[(int)b] & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 3] = (short)(app.emy_pos_y[(int)b] >> 16 & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 4] = (short)(app.emy_repop_time[(int)b] & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 5] = (short)(app.emy_repop_time[(int)b] >> 16 & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 6] = (short)(app.emy_btl_group[(int)b] & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 7] = (short)(app.emy_btl_group[(int)b] >> 16 & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 8] = (short)(app.emy_btl_group_idx[(int)b] & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 9] = (short)(app.emy_btl_group_idx[(int)b] >> 16 & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 10] = (short)(app.emy_btl_time[(int)b] & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 11] = (short)(app.emy_btl_time[(int)b] >> 16 & 65535);
			app.scr_hensu[4000 + (int)b * 30 + 12] = app.emy_group_no[(int)b];
			app.scr_hensu[4000 + (int)b * 30 + 13] = app.emy_scr_stop[(int)b];
			for (byte b2 = 0; b2 < 4; b2 += 1)
			{
				app.scr_hensu[4000 + (int)b * 30 + 14 + (int)b2] = app.emy_btl_no_tbl[(int)b, (int)b2];
			}
			app.scr_hensu[4000 + (int)b * 30 + 18] = app.emy_btl_bonus_flg[(int)b];
			app.scr_hensu[4000 + (int)b * 30 + 19] = app.emy_btl_search_lv[(int)b];
			for (byte b3 = 0; b3 < 4; b3 += 1)
			{
				app.scr_hensu[4000 + (int)b * 30 + 20 + (int)b3 * 2] = app.emy_btl_drop_item[(int)b, (int)b3, 0];
				app.scr_hensu[4000 + (int)b * 30 + 21 + (int)b3 * 2] = app.emy_btl_drop_item[(int)b, (int)b3, 1];
			}
			// Two byte fields share one short, with the first field in the high byte.
			app.scr_hensu[4000 + (int)b * 30 + 28] = (short)(((int)app.emy_chr_img[(int)b] & 255) << 8 | ((int)app.emy_pos_lv[(int)b] & 255));
			app.scr_hensu[4000 + (int)b * 30 + 29] = (short)(((int)app.emy_active[(int)b] & 255) << 8 | ((int)app.emy_pos_muki[(int)b] & 255));
			b += 1;
		}
		b = 0;
		while ((int)b < 16)
		{
			// Values are masked to a byte, so -1 is saved as 255 and comes back as -1 through the
			// sbyte cast on load.
			app.scr_hensu[4900 + (int)b * 2] = (short)(((int)app.emy_pos_set_area[(int)b, 0] & 255) << 8 | ((int)app.emy_pos_set_area[(int)b, 1] & 255));
			app.scr_hensu[4901 + (int)b * 2] = (short)(((int)app.emy_pos_set_area[(int)b, 2] & 255) << 8 | ((int)app.emy_pos_set_area[(int)b, 3] & 255));
			b += 1;
		}
	}

	private void emy_data_load(GameLib app)
	{
		byte b = 0;
		while ((int)b < 16)
		{
			app.emy_pos_x[(int)b] = ((app.scr_hensu[4000 + (int)b * 30 + 1] & 65535) << 16 | (int)(app.scr_hensu[4000 + (int)b * 30] & 65535));
			app.emy_pos_y[(int)b] = ((app.scr_hensu[4000 + (int)b * 30 + 3] & 65535) << 16 | (int)(app.scr_hensu[4000 + (int)b * 30 + 2] & 65535));
			app.emy_repop_time[(int)b] = ((int)(app.scr_hensu[4000 + (int)b * 30 + 5] & 65535) << 16 | (int)(app.scr_hensu[4000 + (int)b * 30 + 4] & 65535));
			app.emy_btl_group[(int)b] = ((app.scr_hensu[4000 + (int)b * 30 + 7] & 65535) << 16 | (int)(app.scr_hensu[4000 + (int)b * 30 + 6] & 65535));
			app.emy_btl_group_idx[(int)b] = ((app.scr_hensu[4000 + (int)b * 30 + 9] & 65535) << 16 | (int)(app.scr_hensu[4000 + (int)b * 30 + 8] & 65535));
			app.emy_btl_time[(int)b] = ((int)(app.scr_hensu[4000 + (int)b * 30 + 11] & 65535) << 16 | (int)(app.scr_hensu[4000 + (int)b * 30 + 10] & 65535));
			app.emy_group_no[(int)b] = app.scr_hensu[4000 + (int)b * 30 + 12];
			app.emy_scr_stop[(int)b] = app.scr_hensu[4000 + (int)b * 30 + 13];
			for (int i = 0; i < 4; i++)
			{
				app.emy_btl_no_tbl[(int)b, i] = app.scr_hensu[4000 + (int)b * 30 + 14 + i];
			}
			app.emy_btl_bonus_flg[(int)b] = app.scr_hensu[4000 + (int)b * 30 + 18];
			app.emy_btl_search_lv[(int)b] = app.scr_hensu[4000 + (int)b * 30 + 19];
			for (int i = 0; i < 4; i++)
			{
				app.emy_btl_drop_item[(int)b, i, 0] = app.scr_hensu[4000 + (int)b * 30 + 20 + i * 2];
				app.emy_btl_drop_item[(int)b, i, 1] = app.scr_hensu[4000 + (int)b * 30 + 21 + i * 2];
			}
			app.emy_chr_img[(int)b] = (short)(app.scr_hensu[4000 + (int)b * 30 + 28] >> 8 & 255);
			// The image table has three shorts per image. Entries +1 and +2 feed emy_chr_addh and
			// emy_chr_zoom.
			app.emy_chr_addh[(int)b] = this.emy_chr_img_tbl[(int)app.emy_chr_img[(int)b] * 3 + 1];
			app.emy_chr_zoom[(int)b] = this.emy_chr_img_tbl[(int)app.emy_chr_img[(int)b] * 3 + 2];
			app.emy_pos_lv[(int)b] = (short)(app.scr_hensu[4000 + (int)b * 30 + 28] & 255);
			app.emy_active[(int)b] = (sbyte)(app.scr_hensu[4000 + (int)b * 30 + 29] >> 8 & 255);
			app.emy_pos_muki[(int)b] = (sbyte)(app.scr_hensu[4000 + (int)b * 30 + 29] & 255);
			// A symbol that overlaps a character on load is made inactive before its object is
			// created.
			if (app.emy_group_no[(int)b] != -1)
			{
				if (0 != this.emy_chr_hit_chk(app, (int)app.emy_pos_x[(int)b], (int)app.emy_pos_y[(int)b]))
				{
					app.emy_active[(int)b] = 0;
				}
				this.emy_obj_make(app, (int)b, (int)app.emy_active[(int)b]);
			}
			b += 1;
		}
		b = 0;
		while ((int)b < 16)
		{
			app.emy_pos_set_area[(int)b, 0] = (sbyte)(app.scr_hensu[4900 + (int)b * 2] >> 8 & 255);
			app.emy_pos_set_area[(int)b, 1] = (sbyte)(app.scr_hensu[4900 + (int)b * 2] & 255);
			app.emy_pos_set_area[(int)b, 2] = (sbyte)(app.scr_hensu[4901 + (int)b * 2] >> 8 & 255);
			app.emy_pos_set_area[(int)b, 3] = (sbyte)(app.scr_hensu[4901 + (int)b * 2] & 255);
			b += 1;
		}
	}

	private void emy_data_init(GameLib app, int mode)
	{
		for (int i = 0; i < 16; i++)
		{
			app.emy_group_no[i] = -1;
			// Symbol field objects use ID 5000 plus the slot number.
			Project3D.FieldManager.DeleteObject(5000 + i);
		}
		if (mode == 0)
		{
			app.emy_pos_area = -1;
		}
		app.symbol_kill_chk = false;
		app.symbol_kill_cancel_cnt = 0;
		// A fresh start clears counter 1107. A continue with map enemies and the counter at zero
		// sets it to 16.
		if (app.continue_flg == 0)
		{
			app.scr_hensu[1107] = 0;
			return;
		}
		if (app.map_emy_flg != 0 && app.scr_hensu[1107] == 0)
		{
			app.scr_hensu[1107] = 16;
		}
	}

	private void emy_pos_area_init(GameLib app)
	{
		for (int i = 0; i < 100; i++)
		{
			if (app.emy_pos_work_idx_tbl[i] != -1)
			{
				app.emy_pos_work_idx_area[i] = (sbyte)(Project3D.FieldManager.GetMapArea(new Vector3((float)(app.emy_pos_work_tbl[i][0] & 255), 2f, (float)(app.emy_pos_work_tbl[i][1] & 255))) + 1);
			}
		}
	}

	private int emy_pos_area_set(GameLib app, int x, int y)
	{
		int emy_pos_area = (int)app.emy_pos_area;
		// The area is stored plus one, as in emy_pos_area_init, so the two compare directly.
		// Returns 1 only when the area changed.
		app.emy_pos_area = Project3D.FieldManager.GetMapArea(new Vector3((float)(x / 60), 2f, (float)(y / 60))) + 1;
		if (emy_pos_area != (int)app.emy_pos_area)
		{
			return 1;
		}
		return 0;
	}

	private int get_emy_pop_cnt(GameLib app)
	{
		int num = 0;
		for (int i = 0; i < 16; i++)
		{
			if (app.emy_group_no[i] != -1 && app.emy_active[i] != 0)
			{
				num++;
			}
		}
		return num;
	}

	public void emy_repop_cnt_ctrl(GameLib app)
	{
		for (int i = 0; i < 16; i++)
		{
			if (app.emy_group_no[i] != -1 && app.emy_active[i] == 0 && app.emy_repop_time[i] > 0)
			{
				app.emy_repop_time[i] -= 1;
			}
		}
		if (app.scr_hensu[1107] > 0)
		{
			if (0 != this.all_chr_soubi_chk(app, 495, 0))
			{
				// When all_chr_soubi_chk reports 495, the counter drops straight to 2 and then
				// counts down: 16, 2, 1, 0.
				if ((int)app.scr_hensu[1107] > 2)
				{
					app.scr_hensu[1107] = 2;
					return;
				}
				app.scr_hensu[1107] -= 1;
				return;
			}
			else
			{
				app.scr_hensu[1107] -= 1;
			}
		}
	}

	private void emy_pop_ctrl(GameLib app)
	{
		for (int i = 0; i < 16; i++)
		{
			if (app.emy_group_no[i] != -1)
			{
				if (app.emy_active[i] != 0)
				{
					if (app.heal_auto_pha == 0 && app.mnuFlg == 0 && app.libra_mode_flg == 0 && app.world_map_ret_flg == 0)
					{
						// Counts only while no auto-heal, menu, libra mode or world-map return is
						// active. After 120 ticks the symbol turns to a random facing.
						app.emy_btl_time[i]++;
						if (app.emy_btl_time[i] > 120)
						{
							app.emy_pos_muki[i] = (sbyte)(this.srnd(app) % 4);
							app.emy_btl_time[i] = 0;
						}
					}
					// symbol_kill_chk is a one-shot request: it is cleared at the end of every
					// call and ignored while symbol_kill_cancel_cnt is above zero.
					if (app.symbol_kill_chk && app.symbol_kill_cancel_cnt == 0 && 0 != this.emy_chr_hit_chk(app, (int)app.emy_pos_x[i], (int)app.emy_pos_y[i]))
					{
						this.emy_pop_kill(app, i);
					}
				}
				else if (app.btl_emy_pos_num == -1 && app.emy_repop_time[i] <= 0)
				{
					// Respawn waits until btl_emy_pos_num is -1 and the repop timer has run out.
					this.emy_repop(app, i);
				}
			}
		}
		if (app.symbol_kill_cancel_cnt > 0)
		{
			app.symbol_kill_cancel_cnt--;
		}
		app.symbol_kill_chk = false;
	}

	private void emy_pop_kill(GameLib app, int idx)
	{
		if (idx >= 0 && app.emy_group_no[idx] != -1 && app.emy_active[idx] != 0)
		{
			app.emy_active[idx] = 0;
			// The symbol returns after 60 decrements made by emy_repop_cnt_ctrl.
			app.emy_repop_time[idx] = 60;
			Project3D.FieldManager.DeleteObject(5000 + idx);
		}
	}

	private void emy_repop(GameLib app, int idx)
	{
		if (app.emy_group_no[idx] != -1 && app.emy_active[idx] == 0)
		{
			int[] array = this.emy_pos_get(app, (int)app.emy_group_no[idx]);
			if (array[0] != -1)
			{
				this.emy_pos_data_set(app, idx, array);
			}
		}
	}

	private void emy_all_pop(GameLib app)
	{
		short[] array = new short[100];
		int num = 0;
		for (int i = 0; i < 100; i++)
		{
			// Only groups whose stored area matches the current area are collected.
			if (app.emy_pos_work_idx_tbl[i] != -1 && (int)app.emy_pos_work_idx_area[i] == (int)app.emy_pos_area)
			{
				array[num++] = app.emy_pos_work_idx_tbl[i];
			}
		}
		for (int i = 0; i < num; i++)
		{
			int j;
			for (j = 0; j < 16; j++)
			{
				// A group takes the first free slot, or repositions the slot that already holds
				// it. If no position is found, the free slot stays empty.
				if (app.emy_group_no[j] == -1)
				{
					int[] array2 = this.emy_pos_get(app, (int)array[i]);
					if (array2[0] != -1)
					{
						app.emy_group_no[j] = array[i];
						this.emy_pos_data_set(app, j, array2);
						break;
					}
					break;
				}
				else if (app.emy_group_no[j] == array[i])
				{
					int[] array3 = this.emy_pos_get(app, (int)app.emy_group_no[j]);
					if (array3[0] != -1)
					{
						this.emy_pos_data_set(app, j, array3);
					}
					break;
				}
			}
		}
		// When encounters are off or flag 139 is set, every occupied slot is left inactive.
		if (0 != this.encount_off_chk(app) || app.scr_flg[139] != 0)
		{
			for (int i = 0; i < num; i++)
			{
				int j;
				for (j = 0; j < 16; j++)
				{
					if (app.emy_group_no[j] != -1)
					{
						app.emy_active[j] = 0;
					}
				}
			}
		}
		this.emy_data_save(app);
	}

	/*
	 * Symbol enemies of the map. Their places are cells (emy_pos_x, emy_pos_y); the
	 * groups of places they may appear on come from the map's enemy file (map_emy_tbl_get).
	 */

	// Enemy file of the map (type 5 of map_ptn_file_tbl): the pattern header (width at byte 0,
	// height at byte 2), one byte per cell (the row of map_monster_group_tbl plus 1 met there, 0
	// none, into map_emy_data), then a count of symbol groups, each a group number (its row of
	// map_monster_group_tbl, two bytes), a count of places (two bytes) and the places as x, y cell
	// bytes. map_emy_flg tells whether the map has enemies at all.
	private void map_emy_tbl_get(GameLib app, short map_no, short pla_no)
	{
		int size = gctrl_map_file_read(app, MAP_FILE_EMY, map_no, pla_no & 0x0f);
		int w = (size >= 4) ? (app.any_buff[0] & 255) : 0;
		int h = (size >= 4) ? (app.any_buff[2] & 255) : 0;
		int pos;
		int num = 0;

		this.emy_pos_init(app);
		app.map_emy_flg = 0;
		for (int x = 0; x < app.map_emy_data.Length; x++)
		{
			for (int y = 0; y < app.map_emy_data[x].Length; y++)
			{
				pos = 4 + y * w + x;
				app.map_emy_data[x][y] = (short)((x < w && y < h && pos < size) ? (app.any_buff[pos] & 255) : 0);
				if (app.map_emy_data[x][y] != 0)
				{
					app.map_emy_flg = 1;
				}
			}
		}
		pos = 4 + w * h;
		int cnt = (pos + 2 <= size) ? this.gctrl_map_u16(app, pos) : 0;
		pos += 2;
		for (int i = 0; i < cnt && num < 100 && pos + 4 <= size; i++)
		{
			int group = this.gctrl_map_u16(app, pos);
			int n = this.gctrl_map_u16(app, pos + 2);
			pos += 4;
			if (n > 500)
			{
				n = 500;
			}
			if (n == 0 || pos + n * 2 > size)
			{
				break;
			}
			app.emy_pos_work_idx_tbl[num] = (short)group;
			app.emy_pos_work_idx_cnt[num] = (short)n;
			for (int j = 0; j < n * 2; j++)
			{
				app.emy_pos_work_tbl[num][j] = app.any_buff[pos + j];
			}
			pos += n * 2;
			num++;
			app.map_emy_flg = 1;
		}
	}

	// Symbol idx on the 3D field (object 5000 + idx) while it is active; its model from
	// emy_chr_img_tbl (first of the three values of its image, counted from 128 as the battle
	// models), facing emy_pos_muki (0 right, 1 up, 2 left, 3 down).
	private void emy_obj_make(GameLib app, int idx, int active)
	{
		if (Project3D.FieldManager.MapObject == null)
		{
			return;
		}
		Project3D.FieldManager.DeleteObject(5000 + idx);
		if (active == 0)
		{
			return;
		}
		int img = app.emy_chr_img[idx];
		int model = 111;
		if (this.emy_chr_img_tbl != null && img >= 0 && img * 3 < this.emy_chr_img_tbl.Length)
		{
			model = 128 + this.emy_chr_img_tbl[img * 3];
		}
		float angle = (float)((360 - (app.emy_pos_muki[idx] & 3) * 90) % 360);
		int zoom = (app.emy_chr_zoom[idx] > 0) ? app.emy_chr_zoom[idx] : 100;
		Project3D.FieldManager.CreateObject(5000 + idx, model, (int)Project3D.ObjectID.Enemy,
			(float)app.emy_pos_x[idx] * Project3D.FieldManager.chr_size, 9999f, (float)app.emy_pos_y[idx] * Project3D.FieldManager.chr_size,
			angle, 1, 1, (float)app.emy_chr_addh[idx] / 10f, zoom, -1, SHADOW_TYPE_DEFAULT, 0);
	}

	// Symbol idx appears at place data[1] of position group slot data[0] (emy_pos_get): facing at
	// random, its encounter row (map_monster_group_tbl[group], an entry picked at random) and its
	// party (the candidates of that encounter group in monster_group_tbl, -1 where none), then its
	// object.
	private void emy_pos_data_set(GameLib app, int idx, int[] data)
	{
		int slot = data[0];
		int k = data[1];
		int group = app.emy_group_no[idx];

		app.emy_pos_x[idx] = app.emy_pos_work_tbl[slot][k * 2] & 255;
		app.emy_pos_y[idx] = app.emy_pos_work_tbl[slot][k * 2 + 1] & 255;
		app.emy_pos_muki[idx] = (sbyte)(this.srnd(app) % 4);
		app.emy_active[idx] = 1;
		app.emy_repop_time[idx] = 0;
		app.emy_btl_time[idx] = 0;
		app.emy_btl_group[idx] = -1;
		app.emy_btl_group_idx[idx] = 0;
		for (int j = 0; j < 4; j++)
		{
			app.emy_btl_no_tbl[idx, j] = -1;
		}
		if (group >= 0 && group < map_monster_group_tbl.Length && map_monster_group_tbl[group].Length > 0)
		{
			app.emy_btl_group[idx] = group;
			app.emy_btl_group_idx[idx] = this.srnd(app) % map_monster_group_tbl[group].Length;
			int grp = map_monster_group_tbl[group][app.emy_btl_group_idx[idx]];
			if (this.monster_group_tbl != null && grp >= 0 && grp < this.monster_group_tbl.Length)
			{
				for (int j = 0; j < 4 && j < this.monster_group_tbl[grp].Length; j++)
				{
					app.emy_btl_no_tbl[idx, j] = this.monster_group_tbl[grp][j];
				}
			}
		}
		this.emy_obj_make(app, idx, 1);
	}

	// A character at x, y (units, its cell from the middle) against a spot ex, ey (cells) of a
	// symbol: mode 0 (the player and the chests) keeps symbols a cell away, mode 1 (other objects)
	// only off their cell. 1 when they meet.
	private int emy_pos_hit_chk(GameLib app, int x, int y, int ex, int ey, int mode)
	{
		int dx = (x + 30) / 60 - ex;
		int dy = (y + 30) / 60 - ey;
		int range = (mode == 0) ? 1 : 0;

		if (dx < -range || dx > range || dy < -range || dy > range)
		{
			return 0;
		}
		return 1;
	}

	// The player at x, y (units) touches an active symbol: (kind << 12) | (slot + 1), or 0. kind 1
	// when the player came up behind the symbol (both face the same way and the symbol is ahead), 2
	// when the symbol came up behind the player, 0 otherwise (facings 0 right, 1 up, 2 left, 3
	// down).
	// On the 3D field the contact is the player's box against the symbol's (FieldManager.GetEnemyID: object
	// 5000 + slot, emy_obj_make; its mode 1 facing each other, 2 both facing away).
	private int emy_pos_hit_chk(GameLib app, int x, int y)
	{
		if (Project3D.FieldManager.Player != null)
		{
			int id = Project3D.FieldManager.GetEnemyID(out int mode);
			return (id < 5000) ? 0 : (mode << 12) | (id - 5000 + 1);
		}
		int px = x + 30;
		int py = y + 30;
		int pm = app.gchr_muki[app.plyIdx] & 3;

		for (int i = 0; i < 16; i++)
		{
			if (app.emy_group_no[i] == -1 || app.emy_active[i] == 0)
			{
				continue;
			}
			int ex = app.emy_pos_x[i] * 60 + 30;
			int ey = app.emy_pos_y[i] * 60 + 30;
			if (Math.Abs(px - ex) >= 45 || Math.Abs(py - ey) >= 45)
			{
				continue;
			}
			int kind = 0;
			if (pm == (app.emy_pos_muki[i] & 3))
			{
				int ahead = ((pm & 1) == 0) ? (ex - px) * ((pm == 0) ? 1 : -1) : (ey - py) * ((pm == 3) ? 1 : -1);
				kind = (ahead >= 0) ? 1 : 2;
			}
			return (kind << 12) | (i + 1);
		}
		return 0;
	}

	// Steps of the player (PlayerObject calls this when it has moved): the way walked is summed and
	// every cell (60 units) of it counts one step in the statistic scr_hensu[1097] (Update_Counter,
	// the first counter of the trophy list).
	int hosuu_last_x = -1;
	int hosuu_last_y = -1;
	int hosuu_dist;

	public void hosuu_cnt_ctrl(GameLib app)
	{
		int x = app.gchr_x[app.plyIdx];
		int y = app.gchr_y[app.plyIdx];

		if (hosuu_last_x >= 0)
		{
			hosuu_dist += Math.Abs(x - hosuu_last_x) + Math.Abs(y - hosuu_last_y);
		}
		hosuu_last_x = x;
		hosuu_last_y = y;
		if (hosuu_dist >= 60)
		{
			this.Update_Counter(app, 1097, hosuu_dist / 60);
			hosuu_dist %= 60;
		}
	}
}
