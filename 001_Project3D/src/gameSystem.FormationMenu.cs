/*
 * Runs a set of menu pages on the shared gameSystem state and a few lookups they use: skill
 * description text, passive skill values, job names, board checks, and loading and freeing an
 * equipped character's model and textures. menu_senryaku_init registers one ctrl/draw/ret trio
 * with add_menu and dispatches on app.selEqu to the narabi, tactics or fusion page. selOptSta
 * tells where input goes: 0 is the tab bar, nonzero is the page, and 2 marks a back press the page
 * handled itself. Data lives in app.scr_hensu: slot characters at 269+slot, a 0/1 column per
 * character at 538+chr, tactics at 1013+chr, fusion slots at 3491..3496 and the last fusion slot
 * at 3497.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	/// <summary>
	/// spe_skill_setumei_add reads row 0 for skills 129..131 and row 1 for skills 156..158, in both
	/// cases at a tier index from 0 to 4.
	/// </summary>
	string[ , ] skill_add_setumei = new string[2, 480];		// content not in the project; sized to the indexes read: rows 0..1, columns up to 479 (loop 460..479)
	/// <summary>
	/// Row passive_num lists the values checked by skill_passive_chk. The value it returns sits at
	/// the same [passive_num][i] in passive_skill_num_tbl, so the two tables must have matching row
	/// lengths. While empty, skill_passive_chk returns 0 for every passive_num.
	/// </summary>
	int[][] passive_skill_tbl = new int[0][];		// content not in the project; sized to the indexes read: read only below Length
	int[][] passive_skill_num_tbl = new int[0][];		// content not in the project; sized to the indexes read: in parallel with passive_skill_tbl
	/// <summary>
	/// Row i owns bits 2i and 2i+1 of scr_flg[1712] in chk_spe_job_get_disp. spe_board_chk matches
	/// board numbers from index 1 of each row and skips index 0.
	/// </summary>
	int[][] spe_job_get_board_tbl = new int[0][];		// content not in the project; sized to the indexes read: looped by Length
	string[] job_str_tbl = System.Array.ConvertAll(new string[9 * 3], _ => "");		// content not in the project; sized to the indexes read: job * 3 + 0..2, characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs); empty strings

	/// <summary>
	/// Back press in the skill list, peeled one level per press: first it clears heal_auto_pha,
	/// then it drops a picked sort entry, then it leaves sort mode and saves the order, and
	/// otherwise it returns to the main menu.
	/// </summary>
	void menu_skill_ret(GameLib app)
	{
		int i;
		int j, k;
		int cnt = 0;

		if (app.heal_auto_pha != 0)
		{
			app.heal_auto_pha = 0;
		}
		else if (app.skill_sort_flg != 0)
		{
			if (app.skill_sort_idx != -1)
			{
				app.skill_sort_idx = -1;
			}
			else
			{
				app.skill_sort_flg = 0;
				app.skill_sort_idx = 0;

				// Saves the sorted order. Each list position i stores i+1 for its skill j at 26665
				// + character*110 + j, where the character comes from slot show_chr. For example,
				// character 2 with skill 5 shown first gives scr_hensu[26665+220+5] = 1.
				k = 26665;
				for (i = 0; i < app.have_item_list_max; i++)
				{
					j = app.shop_buy_num_list[i];
					app.scr_hensu[k + app.scr_hensu[269 + app.show_chr] * 110 + j] = (short)(i + 1);
				}

				// Restores the cursor and list length kept from before sort mode, then rebuilds
				// the list so it shows the saved order.
				app.itemIdx = app.itemIdxKeep;
				app.itemIdxSta = app.itemIdxStaKeep;

				app.have_item_list_max = app.now_list_cnt_max;
				use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], KEY_DIR_5);
				app.menu_title = RENTALIN.TEXT.no10117;
			}
		}
		else
		{
			app.selSys = 2; /* メインメニューへ戻る */

			if (app.selSys == 2)
			{
				app.sftKeyChg2 = 0;

				app.show_chr_sel = 0;
				sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);

				app.menu_title = RENTALIN.TEXT.no10118;
				kill_menu();
			}
			else
			{
				app.selSys = 2;
				app.menu_title = RENTALIN.TEXT.no10119;
				sel_ctrl_init(app, 1, app.show_chr, app.player_max);
			}
		}
	}

	/// <summary>
	/// Returns extra description text for two skill ranges and the default text for any other
	/// skill_no. The tier index i selects the column of skill_add_setumei.
	/// </summary>
	string spe_skill_setumei_add(GameLib app, int skill_no, int idx)
	{
		int i, j;
		string ret = RENTALIN.TEXT.no10120;

		if (skill_no >= 129 && skill_no < 132)
		{
			// Counts how many of the 20 flags 460..479 hold 2 or 3, so j ranges from 0 to 20.
			j = 0;
			for (i = 460; i <= 479; i++)
			{
				if (app.scr_flg[i] == 2 || app.scr_flg[i] == 3)
				{
					j++;
				}
			}

			// Tiers: 0 for none, 1 for 1..5, 2 for 6..10, 3 from 11 up to below KEY_DIR_1, and 4
			// at KEY_DIR_1 or more. For example, j = 7 gives i = 2.
			i = 0;
			if (j >= 1 && j < 6)
			{
				i = 1;
			}
			else if (j >= 6 && j < 11)
			{
				i = 2;
			}
			else if (j >= 11 && j < KEY_DIR_1)
			{
				i = 3;
			}
			else if (j >= KEY_DIR_1)
			{
				i = 4;
			}
			
			ret = RENTALIN.TEXT.no10121 + skill_add_setumei[0,i];
		}
		else if (skill_no >= 156 && skill_no < 159)
		{
			// Flags are tested from the highest tier down, so the highest one set wins. With
			// scr_flg[423] set and 442 and 456 clear, i = 2.
			i = 0;
			if (app.scr_flg[456] >= 1)
			{
				i = 4;
			}
			else if (app.scr_flg[442] >= 1)
			{
				i = 3;
			}
			else if (app.scr_flg[423] >= 1)
			{
				i = 2;
			}
			else if (app.scr_flg[418] >= 1)
			{
				i = 1;
			}

			ret = RENTALIN.TEXT.no10122 + skill_add_setumei[1,i];
		}
		
		return ret;
	}

	/// <summary>
	/// Returns 0 when passive_num is out of range, when the slot is empty outside battle, or when
	/// idx is at or past btl_ply_max in battle. Otherwise it returns the value paired with the last
	/// table entry whose check is nonzero.
	/// </summary>
	int skill_passive_chk(GameLib app, int idx, int passive_num)
	{
		int		ret, i, j;
		
		ret = 0;
		if ( passive_num >= passive_skill_tbl.Length || (!app.battle_flg && app.scr_hensu[269 + idx] < 0) || (app.battle_flg && idx >= app.btl_ply_max) )

		{
			return 0;
		}

		// The scan runs from the end of the row, so later entries take precedence over earlier
		// ones.
		for (i = passive_skill_tbl[passive_num].Length - 1; i >= 0; i--)
		{
			// Each character owns a 32-entry block of scr_hensu starting at 26409 + character*32.
			// The value from the table plus one is passed as the index into that block.
			j = sint_bit_get(app, app.scr_hensu, 26409 + app.scr_hensu[269 + idx] * 32, 32, passive_skill_tbl[passive_num][i] + 1);
			if (j != 0)
			{
				ret = passive_skill_num_tbl[passive_num][i];
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Each job has three names, picked by level tier lv/5 capped at 2. For example, job 1 at lv 7
	/// gives idx 3 + 1 = 4, and lv 10 or higher gives the third name.
	/// </summary>
	string get_job_name(GameLib app, int job, int lv)
	{
		int		idx;
		int		lv2;

		idx = job * 3;
		lv2 = lv / 5;
		if (lv2 >= 3)
		{
			lv2 = 2;
		}
		
		idx += lv2;

		return job_str_tbl[idx];
	}

	/// <summary>
	/// A row whose bit 2i is set and bit 2i+1 is clear gets bit 2i+1 set and bit i set in the
	/// result, so it is reported once. For example, scr_flg[1712] = 0b0100 becomes 0b1100 and the
	/// result is 0b10.
	/// </summary>
	int chk_spe_job_get_disp(GameLib app)
	{
		int		i;
		int		ret = 0;

		for (i = 0; i < spe_job_get_board_tbl.Length; i++)
		{
			if ( (app.scr_flg[1712] & (1 << (i * 2)) ) != 0 && (app.scr_flg[1712] & (1 << (i * 2 + 1) ) ) == 0)
			{
				app.scr_flg[1712] |= (sbyte)(1 << (i * 2 + 1));
				ret |= 1 << i;
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns 1 if board_no appears in any row at index 1 or later. The break only leaves the
	/// inner loop, so the outer loop checks ret to stop.
	/// </summary>
	int spe_board_chk(GameLib app, int board_no)
	{
		int i, j;
		int ret = 0;
		
		for (i = 0; i < spe_job_get_board_tbl.Length; i++)
		{
			for (j = 1; j < spe_job_get_board_tbl[i].Length; j++)
			{
				if (spe_job_get_board_tbl[i][j] == board_no)
				{
					ret = 1;
					break;
				}
			}

			if (ret != 0) break;
		}

		return ret;
	}

	/// <summary>
	/// For slot idx, loads the slot character's model into object number = character index. It
	/// loads textures into that number +100, +138 and +143 and then sets the material. An empty
	/// slot (-1) loads nothing but still raises res_unload_req_flg. The scale is applied only when
	/// the model was loaded.
	/// </summary>
	void soubi_chr_img_get(GameLib app, int idx, float scalex, float scaley, float scalez, short wep, short amr, short ace, short hed)
	{
		int			img_no, chr, i;
		int			cnt = 0;
		string		buf;

		chr = idx;

		if (app.scr_hensu[269 + chr] != -1)
		{
			i = app.scr_hensu[269 + chr];
			img_no = i;
			chr = i;

			GSYS.fbx_data_read(img_no, RENTALIN.TEXT.no10123 + chr, "fbx");
			if (GSYS.cobj_data_obj[img_no] != null)
			{
				M_postScale(img_no, scalex, scaley, scalez);
			}
			
			btl_animation_gobj_set(img_no);
			
			makeTexture_png(img_no + 100, RENTALIN.TEXT.no10125 + chr + RENTALIN.TEXT.no10126, 1);

			// 武器テクスチャの切り替え
			if (wep >= 100)
			{
				buf = RENTALIN.TEXT.no10127 + chr + RENTALIN.TEXT.no10128 + wep_tex_chg_tbl[wep - 100];
				
				if (GSYS.assetBundleResources != null)
				{
					if (GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(buf) + RENTALIN.TEXT.no10129) as Texture2D == null)
					{
						buf = (RENTALIN.TEXT.no10130 + chr + RENTALIN.TEXT.no10131);
					}
				}
				else if (Resources.Load(buf, typeof(Texture2D)) == null)
				{
					buf = (RENTALIN.TEXT.no10132 + chr + RENTALIN.TEXT.no10133);
				}
			}
			else
			{
				buf = RENTALIN.TEXT.no10134 + chr + RENTALIN.TEXT.no10135;
			}
			
			makeTexture_png(img_no + 138, buf, 1);

			// アクセサリテクスチャの切り替え
			if (amr >= 220)
			{
				buf = (RENTALIN.TEXT.no10136 + NumKeta(app, amr_tex_chg_tbl[amr - 220], 02));
				
				if (GSYS.assetBundleResources != null)
				{
					if (GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(buf) + RENTALIN.TEXT.no10137) as Texture2D == null)
					{
						buf = (RENTALIN.TEXT.no10138);
					}
				}
				else if (Resources.Load(buf, typeof(Texture2D)) == null)
				{
					buf = (RENTALIN.TEXT.no10139);
				}
			}
			else
			{
				buf = (RENTALIN.TEXT.no10140);
			}

			// The suffix is added after the choice, so the fallback names get it too.
			buf += RENTALIN.TEXT.no10141;
			makeTexture_png(img_no + 143, buf, 1);
			GSYS.set_material(img_no, -2, 0, 1, 0);
		}

		GSYS.res_unload_req_flg = 1;
	}

	/// <summary>
	/// Frees what soubi_chr_img_get loaded for the same object number, plus texture chr+148. chr
	/// must be the character index used as img_no there, not the slot.
	/// </summary>
	void soubi_chr_img_del(GameLib app, int chr)
	{
		deleteGameObjectRec(chr);
		deleteTexRec(chr + 100);
		deleteTexRec(chr + 138);
		deleteTexRec(chr + 143);
		deleteTexRec(chr + 148);

		keep_read_tex_name_reset();

		GSYS.res_unload_req_flg = 1;
	}

	/// <summary>
	/// selCurPos -1 means no slot is picked. narabi_chk has to run before selSubPos reads the
	/// column, so the cursor starts on 0 or 1.
	/// </summary>
	void menu_narabi_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selCurPos = -1;
		app.selPos = 0;
		narabi_chk(app);
		sel_ctrl_sub_init(app, 2, 0, app.player_max, 1, 0);
		app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
		app.menu_title = RENTALIN.TEXT.no10142;
	}

	/// <summary>
	/// Two-step move. The first confirm picks a source slot, and the second picks a target slot and
	/// column, then swaps the slots. Touch key indexes split into slot i/2 and column i&amp;1,
	/// matching the keys 14 + slot*2 + column that the draw registers.
	/// </summary>
	void menu_narabi_ctrl(GameLib app)
	{
		int		i, j;
		int		chg = 0;

		// Touches are ignored while any of joyCnt bits 0, 3, 6, 7 or 11 (2249) are held.
		if (!((app.joyCnt & 2249L) != 0) )
		{
			if ((app.joyTrg & 0xFFC000L) != 0)
			{
				// Before a pick, touching any slot moves the cursor there and confirms in the same
				// frame.
				if (app.selCurPos < 0)
				{
					i = get_sc_key_idx(app.joyTrg & 0xFFC000L);
					i /= 2;
					if (i == app.selPos)
					{
						chg = 1;
					}
					else
					{
						app.selPos = (short)i;
						app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
						chg = 1;
					}
				}
				else
				{
					i = get_sc_key_idx(app.joyTrg & 0xFFC000L);
					j = app.selPos * 2 + app.selSubPos;
					if (i == j)
					{
						chg = 1;
					}
					else
					{
						app.selPos = (short)(i / 2);
						app.selSubPos = (short)(i & 1);
						chg = 1;
					}
				}
			}
		}

		if ((app.joyTrg & (_KEY_DIR_SELECT)) != 0 || chg != 0)
		{
			snd_req_sub(app, KEY_DIR_11, 1); /* SEふぁいる指定 */

			if (app.selCurPos < 0)
			{
				app.selCurPos = app.selPos;
				app.selCurSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selCurPos]];
			}
			else
			{
				// If the target character already sits in the chosen column, the two characters
				// trade column values; otherwise the source takes the chosen column. For example,
				// picking slot 0 and confirming the other column of slot 0 moves that character's
				// column and the slot swap does nothing.
				if (app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]] == app.selSubPos)
				{
					i = app.scr_hensu[538 + app.scr_hensu[269 + app.selCurPos]];
					app.scr_hensu[538 + app.scr_hensu[269 + app.selCurPos]] = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
					app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]] = (short)i;
				}
				else
				{
					app.scr_hensu[538 + app.scr_hensu[269 + app.selCurPos]] = app.selSubPos;
				}

				// Swaps the two slots' characters and clears the pick.
				i = app.scr_hensu[269 + app.selCurPos];
				app.scr_hensu[269 + app.selCurPos] = app.scr_hensu[269 + app.selPos];
				app.scr_hensu[269 + app.selPos] = (short)i;

				app.selCurPos = -1;
			}
		}
		else if ((app.joyCnt & (1 << 0)) != 0)
		{
			i = app.selPos - 1;

			if (i < 0)
			{
				if (app.player_max > 1)
				{
					snd_req_sub(app, KEY_DIR_10, (byte)1);  /* SEふぁいる指定(mnu_cancel) */
					app.selPos = (short)(app.player_max - 1);
					if (app.selCurPos < 0)
					{
						app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
					}
				}
			}
			else
			{
				app.selPos--;
				if (app.selPos < 0)
				{
					app.selPos += (short)app.player_max;
				}
				
				if (app.selCurPos < 0)
				{
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
				}

				if (app.player_max > 1)
				{
					snd_req_sub(app, KEY_DIR_10, (byte)1);  /* SEふぁいる指定(mnu_cancel) */
				}
			}
		}
		else if ((app.joyCnt & (1 << 3)) != 0)
		{
			i = app.selPos + 1;

			if (i >= app.player_max)
			{
				if (app.player_max > 1)
				{
					snd_req_sub(app, KEY_DIR_10, (byte)1);  /* SEふぁいる指定(mnu_cancel) */
					app.selPos = 0;
					if (app.selCurPos < 0)
					{
						app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
					}
				}
			}
			else
			{
				app.selPos++;
				if (app.selPos >= app.player_max)
				{
					app.selPos = 0;
				}
				
				if (app.selCurPos < 0)
				{
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
				}

				if (app.player_max > 1)
				{
					snd_req_sub(app, KEY_DIR_10, (byte)1);  /* SEふぁいる指定(mnu_cancel) */
				}
			}
		}
		else if ((app.joyCnt & ((1<<6) | (1<<7))) != 0)
		{
			if (app.selCurPos >= 0)
			{
				if ((app.joyCnt & (1<<6)) != 0)
				{
					app.selSubPos++;
					if (app.selSubPos >= 2)
					{
						app.selSubPos = 0;
					}
				}
				else if ((app.joyCnt & (1<<7)) != 0)
				{
					app.selSubPos--;
					if (app.selSubPos < 0)
					{
						app.selSubPos = 1;
					}
				}

				snd_req_sub(app, KEY_DIR_10, (byte)1);  /* SEふぁいる指定(mnu_cancel) */
			}
		}
	}

	/// <summary>
	/// Each slot row has two cells at x 356 and 520, with rows 98 apart from y 156. Before a pick,
	/// only the cell in the character's own column registers a touch key; after a pick, both cells
	/// do. The sprite is drawn at x 368 + column*164 so it sits in its column's cell.
	/// </summary>
	void menu_narabi_draw(GameLib app)
	{
		int		n, x, y;
		int		i, j, k;
		int		cnt, dif, cnt_max;
		int		x_offset;
		int		col1, col2;

		x_offset = 80;
		col1 = 1;
		col2 = 1;

		window_draw(app, 32, x_offset, 896, 52, 1, 0, 100);

		__setColor(app, 0xFFFFFF);
		if (app.selCurPos < 0)
		{
			drawString_sub(app, RENTALIN.TEXT.no10143, 240 * 2, x_offset + KEY_DIR_2, 9);
		}
		else
		{
			drawString_sub(app, RENTALIN.TEXT.no10144, 240 * 2, x_offset + KEY_DIR_2, 9);
		}

		window_draw(app, 52, x_offset + 184, SYS_KEY_BUTTON_ON, 142, 1, 0, 100);
		window_draw(app, 652, x_offset + 184, SYS_KEY_BUTTON_ON, 142, 1, 0, 100);

		setFont(0, 20);
		__setColor(app, 0xFFFFFF);
		drawString_sub(app, RENTALIN.TEXT.no10145, 180, x_offset + 184 + KEY_DIR_10, 9);
		drawString_sub(app, RENTALIN.TEXT.no10146, 180, x_offset + 184 + USER_KEY_BUTTON_MAX, 9);
		drawString_sub(app, RENTALIN.TEXT.no10147, 180, x_offset + 184 + USER_KEY_BUTTON_MAX + 26, 9);
		
		drawString_sub(app, RENTALIN.TEXT.no10148, 780, x_offset + 184 + KEY_DIR_10, 9);
		drawString_sub(app, RENTALIN.TEXT.no10149, 780, x_offset + 184 + USER_KEY_BUTTON_MAX, 9);
		drawString_sub(app, RENTALIN.TEXT.no10150, 780, x_offset + 184 + USER_KEY_BUTTON_MAX + 26, 9);

		y = x_offset + 76;
		cnt_max = 98;
		for (dif = app.player_max, i = 0; i < dif; i++)
		{
			n = app.scr_hensu[269 + i];
			for (j = 0; j < 2; j++)
			{
				x = 0x10;
				cnt = 0;

				// The cursor cell is lit only with sys_save[KEY_DIR_17] set and input on the page.
				// The picked cell gets 0x10000 alone in that mode and 0x10000|0x4000 otherwise.
				if (i == app.selPos && j == app.selSubPos && app.sys_save[KEY_DIR_17] != 0 && app.selOptSta != 0)
				{
					x |= 0x4000;
					cnt = 0;
				}
				else if (i == app.selCurPos && j == app.selCurSubPos)
				{
					x |= 0x10000 | 0x4000;
					cnt = 0;

					if (app.sys_save[KEY_DIR_17] != 0)
					{
						x &= ~0x4000;
						x |= 0x10000;
					}
				}

				k = 0;
				if (app.selCurPos < 0 && app.scr_hensu[538 + n] == j)
				{
					k = 14 + i * 2 + j;
				}
				else if (app.selCurPos >= 0)
				{
					k = 14 + i * 2 + j;
				}

				window_draw(app, 356 + j * 164, y + i * cnt_max, 84, 66, x, cnt, 100);
				if (k != 0)
				{
					sys_key_req(k, 356 + j * 164, y + i * cnt_max, 84, 66, 1, 2);
				}
			}

			chr_draw_scale_half_flg = 1;
			x = 2;
			if (app.selCurPos >= 0 && app.selCurPos == i)
			{
				x = 3;
			}

			// The pattern base is 2 + character, with pattern 7 for character 4 when
			// scr_hensu[121] is 1. Style 3 marks the picked slot, and the frame cycles over sysTim
			// % 24.
			j = 2 + n;
			if (app.scr_hensu[121] == 1 /* 1章 */ && n == 4)
			{
				j = 7;
			}
			
			j = chr_pat_get(app, j, x, app.sysTim % 24);
			gchr_draw_chr(app, 0, 368 + app.scr_hensu[538 + n] * 164, y + i * (int)cnt_max - 22, (short)j, 100, 100, 0, 0);
			chr_draw_scale_half_flg = 0;
		}
	}

	/// <summary>
	/// With a pick pending, the back press only cancels it, puts the cursor on that slot and sets
	/// selOptSta 2 so menu_senryaku_ret keeps the page. Otherwise the new order is applied from
	/// slot 0's character and the state returns to the main menu.
	/// </summary>
	void menu_narabi_ret(GameLib app)
	{
		if (app.selCurPos >= 0)
		{
			app.selPos = app.selCurPos;
			app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
			app.selCurPos = -1;
			app.selOptSta = 2;
		}
		else
		{
			app.selOptSta = 0;
			if (app.selOptSta == 0)
			{
				app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);

				if (app.scr_hensu[121] == 1 && app.scr_hensu[269] == 4)
				{
					// Same special case as the draw, where character 4 with scr_hensu[121] == 1
					// uses model 27. Other characters use 2 + player_model_tbl[character].
					Project3D.FieldManager.ChangeModel(app.plyIdx, 27);
				}
				else
				{
					Project3D.FieldManager.ChangeModel(app.plyIdx, 2 + player_model_tbl[app.scr_hensu[269]]);
				}

				narabi_top_hensu_set(app);

				app.selSys = 0;
				app.genCnt = 0;
				app.menu_title = RENTALIN.TEXT.no10151;
				app.sub_cock_draw_cancel_flg = 0;

				app.selMnu = 6;
				sel_ctrl_sub_init(app, 1, app.selSys, 3, 1, 1);
			}
		}
	}

	/// <summary>
	/// Rewrites a fixed group of scr_hensu values from slot 0's character and equipment checks.
	/// Entries 141, 142 and 148 are cleared first, and only characters 0..5 set them back to 1.
	/// Those characters also set 166 and 167 to character+1, and other characters leave 166 and 167
	/// unchanged.
	/// </summary>
	void narabi_top_hensu_set(GameLib app, int mode = 0)
	{
		app.scr_hensu[140] = 1;
		app.scr_hensu[158] = 1;
		
		app.scr_hensu[151] = 1;
		app.scr_hensu[152] = 1;
		app.scr_hensu[153] = 1;
		app.scr_hensu[150] = 1;
		app.scr_hensu[157] = 1;

		app.scr_hensu[143] = 1;
		app.scr_hensu[144] = 1;
		app.scr_hensu[145] = 1;
		app.scr_hensu[146] = 1;
		app.scr_hensu[147] = 1;

		app.scr_hensu[141] = 0;
		app.scr_hensu[142] = 0;
		app.scr_hensu[148] = 0;

		app.scr_hensu[159] = 0;
		app.scr_hensu[160] = 0;
		app.scr_hensu[168] = 0;

		if (app.scr_hensu[171] == 1)
		{
			app.scr_hensu[149] = 1;
		}
		if (app.scr_hensu[79] == 2)
		{
			app.scr_hensu[163] = 1;
		}
		
		// 162 becomes 2 when scr_hensu[299] is 1, 5, 8 or 19, and 3 otherwise.
		if (app.scr_hensu[299] == 1)
		{
			app.scr_hensu[162] = 2;
		}
		else if(app.scr_hensu[299] == 5 || app.scr_hensu[299] == 8 || app.scr_hensu[299] == 19)
		{
			app.scr_hensu[162] = 2;
		}
		else
		{
			app.scr_hensu[162] = 3;
		}

		switch (app.scr_hensu[269])
		{
		case 0:
			app.scr_hensu[166] = 1;
			app.scr_hensu[167] = 1;
			
			app.scr_hensu[141] = 1;
			app.scr_hensu[148] = 1;
			app.scr_hensu[142] = 1;
			break;
		case 1:
			app.scr_hensu[166] = 2;
			app.scr_hensu[167] = 2;

			app.scr_hensu[141] = 1;
			app.scr_hensu[148] = 1;
			app.scr_hensu[142] = 1;
			break;
		case 2:
			app.scr_hensu[166] = 3;
			app.scr_hensu[167] = 3;

			app.scr_hensu[141] = 1;
			app.scr_hensu[148] = 1;
			app.scr_hensu[142] = 1;
			break;
		case 3:
			app.scr_hensu[166] = 4;
			app.scr_hensu[167] = 4;

			app.scr_hensu[148] = 1;
			app.scr_hensu[141] = 1;
			app.scr_hensu[142] = 1;
			break;
		case 4:
			app.scr_hensu[166] = 5;
			app.scr_hensu[167] = 5;

			app.scr_hensu[141] = 1;
			app.scr_hensu[148] = 1;
			app.scr_hensu[142] = 1;
			break;
		case 5:
			app.scr_hensu[166] = 6;
			app.scr_hensu[167] = 6;

			app.scr_hensu[141] = 1;
			app.scr_hensu[148] = 1;
			app.scr_hensu[142] = 1;
			break;
		}

		// Check 198 runs only when check 197 returns 0.
		if (soubi_kouka_chk(app, -1, 197) != 0)
		{
			app.scr_hensu[146] = 0;
		}
		else if (soubi_kouka_chk(app, -1, 198) != 0)
		{
			app.scr_hensu[144] = 0;
			app.scr_hensu[145] = 0;
			app.scr_hensu[156] = 0;
		}

		// Only mode 0 sets chrMakChk and symbol_kill_cancel_cnt = 10.
		if (mode == 0)
		{
			app.chrMakChk = true;
			app.symbol_kill_cancel_cnt = 10;
		}
	}

	void jinkei_set(GameLib app, int jinkei_no)
	{
	}

	/// <summary>
	/// Opens on tab 0 (selMnu 17, which matches 17 + selOpt in the ctrl) with selOptSta 1, so input
	/// goes to the narabi page first. menu_narabi_init runs before selOptSta is set, because it
	/// does not touch selOptSta.
	/// </summary>
	void menu_senryaku_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selGrp = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selEqu = 0;
		app.genCnt = 0;

		app.selMnu = 17;
		menu_narabi_init(app);
		app.selOptSta = 1;
		app.menu_title = RENTALIN.TEXT.no10152;

		add_menu(menu_senryaku_ctrl, menu_senryaku_draw, menu_senryaku_ret);
	}

	/// <summary>
	/// The tab count is 3, or 2 when fusion_skill_set_max is 1 or less, which hides the fusion tab.
	/// Tab touches use keys 34..36 (mask bits 34..36), and the tab index is the key index minus 20.
	/// Tab input is blocked while selEqu is 2 and genFlg is set.
	/// </summary>
	void menu_senryaku_ctrl(GameLib app)
	{
		int		i, chg_flg;
		int		items = 3;

		if (fusion_skill_set_max(app) <= 1)
		{
			items--;
		}

		chg_flg = 0;
		if (!((app.joyCnt & 2249L) != 0) )
		{
			if ( !(app.selEqu == 2 && app.genFlg != 0) )
			{
				if ((app.joyTrg & 0x1C00000000L) != 0)
				{
					i = get_sc_key_idx(app.joyTrg & 0x1C00000000L) - 20;
					if (i != app.selOpt)
					{
						app.selOpt = i;
						chg_flg = 1;
					}
				}
			}
		}

		// Buttons 9 and 8 cycle tabs with wrap, but only when select is not pressed this frame.
		// chg_flg 2 picks the cursor sound, while 1 (touch) picks the confirm sound.
		if ((app.joyTrg & (_KEY_DIR_SELECT)) == 0)
		{
			if ( !(app.selEqu == 2 && app.genFlg != 0) )
			{
				if (Input_GetButtonDown(9))
				{
					app.selOpt--;
					if (app.selOpt < 0)
					{
						app.selOpt += items;
					}
					chg_flg = 2;
				}
				else if (Input_GetButtonDown(8))
				{
					app.selOpt++;
					if (app.selOpt >= items)
					{
						app.selOpt = 0;
					}
					chg_flg = 2;
				}
			}
		}

		// On the tab bar, select or a tab change sends input to the page (selOptSta 1), and
		// left/right cycle selOpt. For example, bit 6 with selOpt 0 gives 1, so menu_tactics_init
		// runs, selMnu becomes 18 and input stays on the tab bar.
		if (app.selOptSta == 0 || chg_flg != 0)
		{
			if ((app.joyTrg & (_KEY_DIR_SELECT)) != 0 || chg_flg != 0)
			{
				app.selOptSta = 1;
			}
			else if ((app.joyCnt & ((1 << 6) | (1 << 7))) != 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);  /* SEふぁいる指定(mnu_cancel) */
				if ((app.joyCnt & (1 << 7)) != 0)
				{
					app.selOpt--;
					if (app.selOpt < 0)
					{
						app.selOpt += items;
					}
				}
				else
				{
					app.selOpt++;
					if (app.selOpt >= items)
					{
						app.selOpt = 0;
					}
				}
			}

			if (app.selEqu != app.selOpt)
			{
				if (chg_flg == 1)
				{
					snd_req_sub(app, KEY_DIR_11, 1);  /* SEふぁいる指定(mnu_cancel) */
				}
				else if (chg_flg == 2)
				{
					snd_req_sub(app, KEY_DIR_10, 1);  /* SEふぁいる指定(mnu_cancel) */
				}

				app.sub_cock_draw_cancel_flg = 0;
				i = app.selOpt;
				app.selMnu = 17 + app.selOpt;
				app.selEqu = i;

				// The array order must match the selEqu values 0, 1, 2 used by the draw and ret
				// dispatch. Each init resets selPos for its page.
				Action<GameLib>[] inits  = new Action<GameLib>[]{ menu_narabi_init, menu_tactics_init, menu_fusion_init };
				inits[i](app);
			}
		}
		else
		{
			if (app.selEqu == 0) /* 並び */
			{
				menu_narabi_ctrl(app);
			}
			else if (app.selEqu == 1) /* 戦術 */
			{
				menu_tactics_ctrl(app);
			}
			else /* 合体 */
			{
				menu_fusion_ctrl(app);
			}
		}
	}

	/// <summary>
	/// Tabs sit at x 366 + i*106, y 0. The current tab uses pattern 1508, and its colour comes from
	/// icade_col_par_get only on the tab bar with sys_save[KEY_DIR_17] set.
	/// </summary>
	void menu_senryaku_draw(GameLib app)
	{
		int		i, col, x, y, ptn;
		int		items = 3;
		int		x2 = 2;
		int		y2 = 80;
		int[] Ibtn_title_id =  { 511, SYS_KEY_BUTTON_OFF, 545 };
		string[] btn_str =  {RENTALIN.TEXT.no10153, RENTALIN.TEXT.no10154, RENTALIN.TEXT.no10155 };

		if (fusion_skill_set_max(app) <= 1)
		{
			items--;
		}

		if ( !(app.selEqu == 2 && app.genFlg != 0) )
		{
			for (i = 0; i < items; i++)
			{
				x = 366 + i * 106;
				y = y2 - 80;
				col = 0x64;
				ptn = 1509;

				if (i == app.selOpt)
				{
					ptn = 1508;
					if (app.sys_save[KEY_DIR_17] != 0 && app.selOptSta == 0)
					{
						col = icade_col_par_get();
					}
				}

				draw_ptn(app, ptn, x, y);
				draw_ptn_sub2(app, Ibtn_title_id[i], x + 34, y + 18, 0x64, 0x64, 0, 0x064, col, 0, 0, 0, 0, 0, 0);
				sys_key_req(34 + i, x, y, 102, 72, 1, 2);
			}
		}

		if (app.selEqu == 0)
		{
			menu_narabi_draw(app);
		}
		else if (app.selEqu == 1)
		{
			menu_tactics_draw(app);
		}
		else
		{
			menu_fusion_draw(app);
		}

		menu_title_draw(app, 18, y2 - 80, btn_str[app.selEqu], Ibtn_title_id[app.selEqu]);
	}

	/// <summary>
	/// While efe_draw_flg is set, the back press only sets menu_ret_snd_cancel_flg. A nonzero
	/// genCnt is cleared first. Otherwise the page ret runs, then selOptSta 0 closes to the main
	/// menu (selMnu 6) and 2 keeps the page as 1.
	/// </summary>
	void menu_senryaku_ret(GameLib app)
	{
		if (app.efe_draw_flg == 0)
		{
			if (app.genCnt != 0)
			{
				app.genCnt = 0;
			}
			else
			{
				if (app.btl_jump == 0)
				{
					if (app.selEqu == 0) /* 並び */
					{
						menu_narabi_ret(app);
					}
					else if (app.selEqu == 1) /* 戦術 */
					{
						menu_tactics_ret(app);
					}
					else /* 合体 */
					{
						menu_fusion_ret(app);
					}

					if (app.selOptSta == 0)
					{
						app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
						app.sftKeyChg2 = 0;
						app.selMnu = 6;
						sel_ctrl_sub_init(app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1);

						app.selSys = 0;
						app.selGrp = 0;
						app.selOpt = 0;

						kill_menu();
					}
					else if (app.selOptSta == 2)
					{
						app.selOptSta = 1;
					}
					else
					{
						app.selOptSta = 0;
					}
				}
				else
				{
					// With btl_jump set, the page ret is skipped. The code restores the battle
					// menu selection, sets battle status drawing and window flags, frees menu
					// images and closes the menu.
					app.btl_jump = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 6;
					sel_ctrl_sub_init(app, 0, app.selBtlBk, 5, 1, 1);
					app.ply_stat_draw_flg = 1;
					app.sync_time = 80;
					app.ply_stat_draw_flg = 2;
					shared_data.key_spr_not_draw = 1;
					shared_data.sys_window_flg |= KEY_DIR_18;
					menu_bup_sub_img_del(app);
					kill_menu();
				}

				app.menu_title = RENTALIN.TEXT.no10156;
			}
		}
		else
		{
			menu_ret_snd_cancel_flg = 1;
		}
	}

	// 作戦の数: 作戦 0..10 (btl_brain_set が 10 まで見る; auto_brain_set の 3, 4, 6, 9, 10)
	const int SAKUSEN_MAX = 11;

	/// <summary>
	/// 並びの確認: 仲間の列 (scr_hensu[538 + キャラ]) を 0 か 1 にし、全員が後ろ (1) なら先頭を前へ
	/// </summary>
	void narabi_chk(GameLib app)
	{
		int i, chr, front = 0, first = -1;
		// Only the first six slots are checked, and empty slots (< 0) are skipped. A column
		// outside 0..1 resets to 0.
		for (i = 0; i < app.player_max && i < 6; i++)
		{
			chr = app.scr_hensu[269 + i];
			if (chr < 0)
			{
				continue;
			}
			if (app.scr_hensu[538 + chr] < 0 || app.scr_hensu[538 + chr] > 1)
			{
				app.scr_hensu[538 + chr] = 0;
			}
			if (app.scr_hensu[538 + chr] == 0)
			{
				front++;
			}
			if (first < 0)
			{
				first = chr;
			}
		}
		// For example, slots holding characters with columns 1 and 1 move the first to 0; with
		// columns 1 and 7, the 7 resets to 0 and nothing else changes.
		if (front == 0 && first >= 0)
		{
			app.scr_hensu[538 + first] = 0;
		}
	}

	/// <summary>
	/// 戦術の頁: 仲間ごとの作戦 (scr_hensu[1013 + キャラ], 0..SAKUSEN_MAX-1)。上下で仲間、左右で作戦
	/// </summary>
	void menu_tactics_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selPos = 0;
		app.selUse = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		sel_ctrl_sub_init(app, 0, app.selPos, app.player_max, 1, 1);
	}

	void menu_tactics_ctrl(GameLib app)
	{
		int chr;
		// Touch keys on bits 14..19 pick a slot only if it is under player_max and not already
		// selected. The reinit lets up/down through sel_ctrl continue from the touched slot.
		if ((app.joyCnt & 0x8C9L) == 0 && (app.joyTrg & (0x3fL << 14)) != 0)
		{
			int i = get_sc_key_idx(app.joyTrg & (0x3fL << 14));
			if (i >= 0 && i < app.player_max && i != app.selPos)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				app.selPos = (short)i;
				sel_ctrl_sub_init(app, 0, app.selPos, app.player_max, 1, 1);
			}
		}
		else if ((app.joyCnt & 9) != 0)
		{
			app.selPos = (short)sel_ctrl(app);
		}
		chr = app.scr_hensu[269 + app.selPos];
		// An empty slot has no tactics to change.
		if (chr < 0)
		{
			return;
		}
		if ((app.joyCnt & 0xC0) != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0)
		{
			// Bit 7 steps down, and bit 6 or select steps up, wrapping within 0..SAKUSEN_MAX-1.
			// For example, 0 - 1 gives (-1+11) % 11 = 10, and 10 + 1 gives 0.
			int v = app.scr_hensu[1013 + chr] + (((app.joyCnt & 128) != 0) ? -1 : 1);
			app.scr_hensu[1013 + chr] = (short)((v + SAKUSEN_MAX) % SAKUSEN_MAX);
			snd_req_sub(app, KEY_DIR_10, 1);
			// In battle, btl_brain_set runs at once so the new value takes effect.
			if (app.battle_flg)
			{
				btl_brain_set(app);
			}
		}
	}

	void menu_tactics_draw(GameLib app)
	{
		int y = 110;
		window_draw(app, KEY_DIR_18, 80, 896, 402, 1, 0, 100);
		setFont(0, 20);
		// Empty slots skip the y step, so rows pack up. Touch keys still use 14 + slot index,
		// which matches the ctrl. The shown number is the stored value + 1, so 1..11.
		for (int i = 0; i < app.player_max && i < 6; i++)
		{
			int chr = app.scr_hensu[269 + i];
			if (chr < 0)
			{
				continue;
			}
			bool cur = (i == app.selPos && app.selOptSta != 0);
			window_draw(app, 64, y, 832, 56, cur ? 16384 : 1, 0, 100);
			__setColor(app, cur ? 0xffff00 : 0xffffff);
			drawString_sub(app, get_chr_name(app, chr), 90, y + 16, 8);
			draw_kazu_str_sub(app, app.scr_hensu[1013 + chr] + 1, 1, 860, y + 16, 0, 8, 10);
			if (app.selOptSta != 0)
			{
				sys_key_req(14 + i, 64, y, 832, 56, 1, 2);
			}
			y += 62;
		}
		__setColor(app, 0xffffff);
	}

	/// <summary>
	/// 戦術の頁から戻る: メニューを閉じる (selOptSta 0)
	/// </summary>
	void menu_tactics_ret(GameLib app)
	{
		app.selOptSta = 0;
	}

	// 融合スキルの候補: (キャラ << KEY_DIR_SC_UP) | スキル
	short[] fusion_cand_list = new short[424];
	/// <summary>
	/// Count of used entries in fusion_cand_list. Entry 0 is -1 after each rebuild; writing it to a
	/// slot empties that slot, since the draw shows a slot only for values of 0 or more.
	/// </summary>
	int fusion_cand_max;

	/// <summary>
	/// 合体の頁: 6 枠 (scr_hensu[3491..3496]) を選び (selUse 0)、隊列の仲間のスキルから入れる (selUse 1)
	/// </summary>
	void menu_fusion_ctrl(GameLib app)
	{
		// selUse 0 picks one of six slots in a two-column grid, and touching the already selected
		// slot confirms it. selUse 1 picks a candidate, writes it to the slot and goes back to
		// slot picking.
		int sel_flg = 0;
		if (app.selUse == 0)
		{
			if ((app.joyCnt & 0x8C9L) == 0 && (app.joyTrg & (0x3fL << 14)) != 0)
			{
				int i = get_sc_key_idx(app.joyTrg & (0x3fL << 14));
				if (i == app.selPos)
				{
					sel_flg = 1;
				}
				else if (i >= 0 && i < 6)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.selPos = (short)i;
					sel_ctrl_sub_init(app, 2, app.selPos, 6, 2, 1);
				}
			}
			else
			{
				app.selPos = (short)sel_ctrl(app);
			}
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_flg != 0)
			{
				// Slots at or past fusion_skill_set_max are locked: a sound plays and nothing
				// opens.
				if (app.selPos >= fusion_skill_set_max(app))
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					return;
				}
				snd_req_sub(app, KEY_DIR_11, 1);
				fusion_cand_max = 0;
				fusion_cand_list[fusion_cand_max++] = -1;
				// For each of the first six slots with a character for which btl_narabi_idx_get2
				// is not -1, use_skill_list_set refills have_item_list. Skills for which
				// fusion_skill_non_set_chk returns 0 are added with the character packed above the
				// low 12 bits. The list stops at 424 entries.
				for (int i = 0; i < 6; i++)
				{
					int chr = app.scr_hensu[269 + i];
					if (chr < 0 || btl_narabi_idx_get2(app, chr) == -1)
					{
						continue;
					}
					use_skill_list_set(app, 0, chr, 4);
					for (int j = 0; j < app.have_item_list_max && fusion_cand_max < fusion_cand_list.Length; j++)
					{
						int skill = app.have_item_list[j];
						if (fusion_skill_non_set_chk(app, skill) == 0)
						{
							fusion_cand_list[fusion_cand_max++] = (short)((chr << KEY_DIR_SC_UP) | (skill & 0x0fff));
						}
					}
				}
				app.itemIdx = app.itemIdxSta = 0;
				app.selUse = 1;
			}
		}
		else
		{
			if ((app.joyCnt & 0x8C9L) == 0 && (app.joyTrg & (0x3fL << 14)) != 0)
			{
				// The touch key index is relative to the visible top, so itemIdxSta is added.
				// Touching the current entry confirms it.
				int i = get_sc_key_idx(app.joyTrg & (0x3fL << 14)) + app.itemIdxSta;
				if (i == app.itemIdx)
				{
					sel_flg = 1;
				}
				else if (i < fusion_cand_max)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.itemIdx = i;
				}
			}
			else
			{
				item_csr_ctrl3(app, 3, fusion_cand_max, 2, ref app.itemIdx, ref app.itemIdxSta);
			}
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_flg != 0)
			{
				snd_req_sub(app, KEY_DIR_11, 1);
				// Saves the packed value and remembers the slot in 3497 so the page reopens on it.
				app.scr_hensu[3491 + app.selPos] = fusion_cand_list[app.itemIdx];
				app.scr_hensu[3497] = app.selPos;
				app.selUse = 0;
			}
		}
	}

	void menu_fusion_draw(GameLib app)
	{
		int max = fusion_skill_set_max(app);
		window_draw(app, KEY_DIR_18, 80, 896, 402, 1, 0, 100);
		setFont(0, 20);
		if (app.selUse == 0)
		{
			for (int i = 0; i < 6; i++)
			{
				// Two columns by three rows: x 64 or 484, y 110, 220 or 330. Slots at or past max
				// are drawn with a different last argument. The character is unpacked by shifting
				// right and masking with KEY_DIR_1, and the skill is unpacked by masking with
				// 0x0fff.
				int x = 64 + (i % 2) * 420;
				int y = 110 + (i / 2) * 110;
				int v = app.scr_hensu[3491 + i];
				bool cur = (i == app.selPos && app.selOptSta != 0);
				window_draw(app, x, y, 400, 96, cur ? 16384 : 1, 0, (i < max) ? 100 : KEY_DIR_ANA_ALL);
				__setColor(app, cur ? 0xffff00 : 0xffffff);
				if (v >= 0)
				{
					drawString_sub(app, get_chr_name(app, (v >> KEY_DIR_SC_UP) & KEY_DIR_1), x + 20, y + 16, 8);
					drawString_sub(app, skill_name_tbl[v & 0x0fff], x + 20, y + 52, 8);
				}
				if (app.selOptSta != 0)
				{
					sys_key_req(14 + i, x, y, 400, 96, 1, 2);
				}
			}
		}
		else
		{
			int[] skills = new int[fusion_cand_max];
			for (int i = 0; i < fusion_cand_max; i++)
			{
				// The -1 entry is passed as 9999 instead of a skill number.
				skills[i] = (fusion_cand_list[i] < 0) ? 9999 : (fusion_cand_list[i] & 0x0fff);
			}
			item_list_draw2(app, 94, 110, 376, 72, 390, 80, skills, skill_name_tbl, app.itemIdxSta, 6, fusion_cand_max, 2, app.itemIdx, 0, 0, 0, 14, 0);
		}
		__setColor(app, 0xffffff);
	}

	/// <summary>
	/// 合体の頁から戻る: スキル選びの中なら枠選びへ (selOptSta 2: 頁に残る)、枠選びならメニューを閉じる
	/// </summary>
	void menu_fusion_ret(GameLib app)
	{
		if (app.selUse != 0)
		{
			app.selUse = 0;
			app.selOptSta = 2;
		}
		else
		{
			// Stores the slot so the next menu_fusion_init starts on it.
			app.scr_hensu[3497] = app.selPos;
			app.selOptSta = 0;
		}
	}

	void menu_fusion_init(GameLib app)
	{
		app.sftKeyChg = 3;
		// The cursor starts on the slot saved in 3497 by the last confirm or exit.
		// fusion_skill_chr_reset runs after the cursor and touch state are set.
		app.selPos = app.scr_hensu[3497];
		app.selUse = 0;
		app.selOdr = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.selBtl = 0;
		app.selSubMnu = 0;
		sel_ctrl_sub_init(app, 2, app.selPos, 6, 2, 1);
		menu_flick_init(app);
		page_window_touch_init(app);
		fusion_skill_chr_reset(app); /* キャラリセット */
	}
}
