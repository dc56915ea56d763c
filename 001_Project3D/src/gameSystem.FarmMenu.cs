/*
 * Runs a farm menu with three plots and supplies shared helpers for skill panels,
 * support-character bonuses and paged lists. menu_farm_init resets the menu fields on app, loads
 * the stamp key images and registers menu_farm_ctrl, menu_farm_draw and menu_farm_ret through
 * add_menu. menu_farm_ctrl then runs once per frame and chooses one of three modes: plot selection
 * (genCnt 0), the seed list (genCnt 1), or a confirmation prompt while bit 0x20000000 of mnuFlg is
 * set. Each plot's state lives in scr_hensu at offset 3401 (planted seed), 3404 (harvest item) and
 * 3407 (harvest count) plus the plot index, and a locked flag lives in sys_save[130 + plot]. The
 * page dot helpers share page_window_touch_id and page_window_touch_idx: page_window_touch_init
 * clears them, page_window_touch_ctrl follows one touch across frames, and
 * page_window_touch_jump_set acts on the page it returns.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Touch slot (0..2) that started pressing a page dot, or -1 while no press is being followed;
	/// page_window_touch_ctrl sets it and resets it on release.
	/// </summary>
	int page_window_touch_id;
	/// <summary>
	/// Dot index under the followed press, or -1 when there is none or when the finger has moved
	/// onto a different dot, which cancels the release.
	/// </summary>
	int page_window_touch_idx;

	/// <summary>
	/// page_window_touch_ctrl reads these as the position where each held touch began, so a press
	/// counts as long as it started inside a dot.
	/// </summary>
	int[] first_touch_pos_x = new int[3];		// touch slots 0..2 (key_newidx)
	int[] first_touch_pos_y = new int[3];		// touch slots 0..2 (key_newidx)
	short[] sys02_ptn = plain_ptn(20);//スタンプキーの画像Idxが入る (content not in the project; one plain rectangle a pattern: patterns 445..464 (the highest drawn: 464))
	//ダメージ計算テーブル
	short[] skl_iryoku_tbl = new short[0];		// content not in the project; sized to the indexes read: looped by Length
	short[] mag_iryoku_tbl = new short[0];		// content not in the project; sized to the indexes read: looped by skl_iryoku_tbl.Length

	/// <summary>
	/// page_window_touch_ctrl and menu_farm_ctrl add these offsets, together with
	/// screen_ofx/screen_ofy, to layout coordinates so that they compare with touch positions and
	/// effect positions.
	/// </summary>
	public static int G2dCameraOffsetX = 0;//キャラ侵入用255限定オフセットx
	public static int G2dCameraOffsetY = 0;//キャラ侵入用255限定オフセットy


	/// <summary>
	/// Indexed directly by skill number in skill_data_draw; the two leading blank entries make
	/// skill 2 the first one with a text.
	/// </summary>
	static readonly string[] skill_name_tbl = new[]
	{
		" ",
		" ",
		RENTALIN.TEXT.no9541,
		RENTALIN.TEXT.no9542,
		RENTALIN.TEXT.no9543,
		RENTALIN.TEXT.no9544,
		RENTALIN.TEXT.no9545,
		RENTALIN.TEXT.no9546,
		RENTALIN.TEXT.no9547,
		RENTALIN.TEXT.no9548,
		RENTALIN.TEXT.no9549,
		RENTALIN.TEXT.no9550,
		RENTALIN.TEXT.no9551,
		RENTALIN.TEXT.no9552,
		RENTALIN.TEXT.no9553,
		RENTALIN.TEXT.no9554,
		RENTALIN.TEXT.no9555,
		RENTALIN.TEXT.no9556,
		RENTALIN.TEXT.no9557,
		RENTALIN.TEXT.no9558,
		RENTALIN.TEXT.no9559,
		RENTALIN.TEXT.no9560,
		RENTALIN.TEXT.no9561,
		RENTALIN.TEXT.no9562,
		RENTALIN.TEXT.no9563,
		RENTALIN.TEXT.no9564,
		RENTALIN.TEXT.no9565,
		RENTALIN.TEXT.no9566,
		RENTALIN.TEXT.no9567,
		RENTALIN.TEXT.no9568,
		RENTALIN.TEXT.no9569,
		RENTALIN.TEXT.no9570,
		RENTALIN.TEXT.no9571,
		RENTALIN.TEXT.no9572,
		RENTALIN.TEXT.no9573,
		RENTALIN.TEXT.no9574,
		RENTALIN.TEXT.no9575,
		RENTALIN.TEXT.no9576,
		RENTALIN.TEXT.no9577,
		RENTALIN.TEXT.no9578,
		RENTALIN.TEXT.no9579,
		RENTALIN.TEXT.no9580,
		RENTALIN.TEXT.no9581,
		RENTALIN.TEXT.no9582,
		RENTALIN.TEXT.no9583,
		RENTALIN.TEXT.no9584,
		RENTALIN.TEXT.no9585,
		RENTALIN.TEXT.no9586,
		RENTALIN.TEXT.no9587,
		RENTALIN.TEXT.no9588,
		RENTALIN.TEXT.no9589,
		RENTALIN.TEXT.no9590,
		RENTALIN.TEXT.no9591,
		RENTALIN.TEXT.no9592,
		RENTALIN.TEXT.no9593,
		RENTALIN.TEXT.no9594,
		RENTALIN.TEXT.no9595,
		RENTALIN.TEXT.no9596,
		RENTALIN.TEXT.no9597,
		RENTALIN.TEXT.no9598,
		RENTALIN.TEXT.no9599,
		RENTALIN.TEXT.no9600,
		RENTALIN.TEXT.no9601,
		RENTALIN.TEXT.no9602,
		RENTALIN.TEXT.no9603,
		RENTALIN.TEXT.no9604,
		RENTALIN.TEXT.no9605,
		RENTALIN.TEXT.no9606,
		RENTALIN.TEXT.no9607,
		RENTALIN.TEXT.no9608,
		RENTALIN.TEXT.no9609,
		RENTALIN.TEXT.no9610,
		RENTALIN.TEXT.no9611,
		RENTALIN.TEXT.no9612,
		RENTALIN.TEXT.no9613,
		RENTALIN.TEXT.no9614,
		RENTALIN.TEXT.no9615,
		RENTALIN.TEXT.no9616,
		RENTALIN.TEXT.no9617,
		RENTALIN.TEXT.no9618,
		RENTALIN.TEXT.no9619,
		RENTALIN.TEXT.no9620,
		RENTALIN.TEXT.no9621,
		RENTALIN.TEXT.no9622,
		RENTALIN.TEXT.no9623,
		RENTALIN.TEXT.no9624,
		RENTALIN.TEXT.no9625,
		RENTALIN.TEXT.no9626,
		RENTALIN.TEXT.no9627,
		RENTALIN.TEXT.no9628,
		RENTALIN.TEXT.no9629,
		RENTALIN.TEXT.no9630,
		RENTALIN.TEXT.no9631,
		RENTALIN.TEXT.no9632,
		RENTALIN.TEXT.no9633,
		RENTALIN.TEXT.no9634,
		RENTALIN.TEXT.no9635,
		RENTALIN.TEXT.no9636,
		RENTALIN.TEXT.no9637,
		RENTALIN.TEXT.no9638,
		RENTALIN.TEXT.no9639,
		RENTALIN.TEXT.no9640,
		RENTALIN.TEXT.no9641,
		RENTALIN.TEXT.no9642,
		RENTALIN.TEXT.no9643,
		RENTALIN.TEXT.no9644,
		RENTALIN.TEXT.no9645,
		RENTALIN.TEXT.no9646,
		RENTALIN.TEXT.no9647,
		RENTALIN.TEXT.no9648,
		RENTALIN.TEXT.no9649,
		RENTALIN.TEXT.no9650,
		RENTALIN.TEXT.no9651,
		RENTALIN.TEXT.no9652,
		RENTALIN.TEXT.no9653,
		RENTALIN.TEXT.no9654,
		RENTALIN.TEXT.no9655,
		RENTALIN.TEXT.no9656,
		RENTALIN.TEXT.no9657,
		RENTALIN.TEXT.no9658,
		RENTALIN.TEXT.no9659,
		RENTALIN.TEXT.no9660,
		RENTALIN.TEXT.no9661,
		RENTALIN.TEXT.no9662,
		RENTALIN.TEXT.no9663,
		RENTALIN.TEXT.no9664,
		RENTALIN.TEXT.no9665,
		RENTALIN.TEXT.no9666,
		RENTALIN.TEXT.no9667,
		RENTALIN.TEXT.no9668,
		RENTALIN.TEXT.no9669,
		RENTALIN.TEXT.no9670,
		RENTALIN.TEXT.no9671,
		RENTALIN.TEXT.no9672,
		RENTALIN.TEXT.no9673,
		RENTALIN.TEXT.no9674,
		RENTALIN.TEXT.no9675,
		RENTALIN.TEXT.no9676,
		RENTALIN.TEXT.no9677,
		RENTALIN.TEXT.no9678,
		RENTALIN.TEXT.no9679,
		RENTALIN.TEXT.no9680,
		RENTALIN.TEXT.no9681,
		RENTALIN.TEXT.no9682,
		RENTALIN.TEXT.no9683,
		RENTALIN.TEXT.no9684,
		RENTALIN.TEXT.no9685,
		RENTALIN.TEXT.no9686,
		RENTALIN.TEXT.no9687,
		RENTALIN.TEXT.no9688,
		RENTALIN.TEXT.no9689,
		RENTALIN.TEXT.no9690,
		RENTALIN.TEXT.no9691,
		RENTALIN.TEXT.no9692,
		RENTALIN.TEXT.no9693,
		RENTALIN.TEXT.no9694,
		RENTALIN.TEXT.no9695,
		RENTALIN.TEXT.no9696,
		RENTALIN.TEXT.no9697,
		RENTALIN.TEXT.no9698,
		RENTALIN.TEXT.no9699,
		RENTALIN.TEXT.no9700,
		RENTALIN.TEXT.no9701,
		RENTALIN.TEXT.no9702,
		RENTALIN.TEXT.no9703,
		RENTALIN.TEXT.no9704,
		RENTALIN.TEXT.no9705,
		RENTALIN.TEXT.no9706,
		RENTALIN.TEXT.no9707,
		RENTALIN.TEXT.no9708,
		RENTALIN.TEXT.no9709,
		RENTALIN.TEXT.no9710,
		RENTALIN.TEXT.no9711,
		RENTALIN.TEXT.no9712,
		RENTALIN.TEXT.no9713,
		RENTALIN.TEXT.no9714,
		RENTALIN.TEXT.no9715,
		RENTALIN.TEXT.no9716,
		RENTALIN.TEXT.no9717,
		RENTALIN.TEXT.no9718,
		RENTALIN.TEXT.no9719,
		RENTALIN.TEXT.no9720,
		RENTALIN.TEXT.no9721,
		RENTALIN.TEXT.no9722,
		RENTALIN.TEXT.no9723,
		RENTALIN.TEXT.no9724,
		RENTALIN.TEXT.no9725,
		RENTALIN.TEXT.no9726,
		RENTALIN.TEXT.no9727,
		RENTALIN.TEXT.no9728,
		RENTALIN.TEXT.no9729,
		RENTALIN.TEXT.no9730,
		RENTALIN.TEXT.no9731,
		RENTALIN.TEXT.no9732,
		RENTALIN.TEXT.no9733,
		RENTALIN.TEXT.no9734,
		RENTALIN.TEXT.no9735,
		RENTALIN.TEXT.no9736,
		RENTALIN.TEXT.no9737,
		RENTALIN.TEXT.no9738,
		RENTALIN.TEXT.no9739,
		RENTALIN.TEXT.no9740,
		RENTALIN.TEXT.no9741,
		RENTALIN.TEXT.no9742,
		RENTALIN.TEXT.no9743,
		RENTALIN.TEXT.no9744,
		RENTALIN.TEXT.no9745,
		RENTALIN.TEXT.no9746,
		RENTALIN.TEXT.no9747,
		RENTALIN.TEXT.no9748,
		RENTALIN.TEXT.no9749,
		RENTALIN.TEXT.no9750,
		RENTALIN.TEXT.no9751,
		RENTALIN.TEXT.no9752,
		RENTALIN.TEXT.no9753,
		RENTALIN.TEXT.no9754,
		RENTALIN.TEXT.no9755,
		RENTALIN.TEXT.no9756,
		RENTALIN.TEXT.no9757,
		RENTALIN.TEXT.no9758,
		RENTALIN.TEXT.no9759,
		RENTALIN.TEXT.no9760,
		RENTALIN.TEXT.no9761,
		RENTALIN.TEXT.no9762,
		RENTALIN.TEXT.no9763,
		RENTALIN.TEXT.no9764,
		RENTALIN.TEXT.no9765,
		RENTALIN.TEXT.no9766,
		RENTALIN.TEXT.no9767,
		RENTALIN.TEXT.no9768,
		RENTALIN.TEXT.no9769,
		RENTALIN.TEXT.no9770,
		RENTALIN.TEXT.no9771,
		RENTALIN.TEXT.no9772,
		RENTALIN.TEXT.no9773,
		RENTALIN.TEXT.no9774,
		RENTALIN.TEXT.no9775,
		RENTALIN.TEXT.no9776,
		RENTALIN.TEXT.no9777,
		RENTALIN.TEXT.no9778,
		RENTALIN.TEXT.no9779,
		RENTALIN.TEXT.no9780,
		RENTALIN.TEXT.no9781,
		RENTALIN.TEXT.no9782,
		RENTALIN.TEXT.no9783,
		RENTALIN.TEXT.no9784,
		RENTALIN.TEXT.no9785,
		RENTALIN.TEXT.no9786,
		RENTALIN.TEXT.no9787,
		RENTALIN.TEXT.no9788,
		RENTALIN.TEXT.no9789,
		RENTALIN.TEXT.no9790,
		RENTALIN.TEXT.no9791,
		RENTALIN.TEXT.no9792,
		RENTALIN.TEXT.no9793,
		RENTALIN.TEXT.no9794,
		RENTALIN.TEXT.no9795,
		RENTALIN.TEXT.no9796,
		RENTALIN.TEXT.no9797,
		RENTALIN.TEXT.no9798,
		RENTALIN.TEXT.no9799,
		RENTALIN.TEXT.no9800,
		RENTALIN.TEXT.no9801,
		RENTALIN.TEXT.no9802,
		RENTALIN.TEXT.no9803,
		RENTALIN.TEXT.no9804,
		RENTALIN.TEXT.no9805,
		RENTALIN.TEXT.no9806,
		RENTALIN.TEXT.no9807,
		RENTALIN.TEXT.no9808,
		RENTALIN.TEXT.no9809,
		RENTALIN.TEXT.no9810,
		RENTALIN.TEXT.no9811,
		RENTALIN.TEXT.no9812,
		RENTALIN.TEXT.no9813,
		RENTALIN.TEXT.no9814,
		RENTALIN.TEXT.no9815,
		RENTALIN.TEXT.no9816,
		RENTALIN.TEXT.no9817,
		RENTALIN.TEXT.no9818,
		RENTALIN.TEXT.no9819,
		RENTALIN.TEXT.no9820,
		RENTALIN.TEXT.no9821,
		RENTALIN.TEXT.no9822,
		RENTALIN.TEXT.no9823,
		RENTALIN.TEXT.no9824,
		RENTALIN.TEXT.no9825,
		RENTALIN.TEXT.no9826,
		RENTALIN.TEXT.no9827,
		RENTALIN.TEXT.no9828,
		RENTALIN.TEXT.no9829,
		RENTALIN.TEXT.no9830,
		RENTALIN.TEXT.no9831,
		RENTALIN.TEXT.no9832,
		RENTALIN.TEXT.no9833,
		RENTALIN.TEXT.no9834,
		RENTALIN.TEXT.no9835,
		RENTALIN.TEXT.no9836,
		RENTALIN.TEXT.no9837,
		RENTALIN.TEXT.no9838,
		RENTALIN.TEXT.no9839,
		RENTALIN.TEXT.no9840,
		RENTALIN.TEXT.no9841,
		RENTALIN.TEXT.no9842,
		RENTALIN.TEXT.no9843,
		RENTALIN.TEXT.no9844,
		RENTALIN.TEXT.no9845,
		RENTALIN.TEXT.no9846,
		RENTALIN.TEXT.no9847,
		RENTALIN.TEXT.no9848,
		RENTALIN.TEXT.no9849,
		RENTALIN.TEXT.no9850,
		RENTALIN.TEXT.no9851,
		RENTALIN.TEXT.no9852,
		RENTALIN.TEXT.no9853,
		RENTALIN.TEXT.no9854,
		RENTALIN.TEXT.no9855,
		RENTALIN.TEXT.no9856,
		RENTALIN.TEXT.no9857,
		RENTALIN.TEXT.no9858,
		RENTALIN.TEXT.no9859,
		RENTALIN.TEXT.no9860,
		RENTALIN.TEXT.no9861,
		RENTALIN.TEXT.no9862,
		RENTALIN.TEXT.no9863,
		RENTALIN.TEXT.no9864,
		RENTALIN.TEXT.no9865,
		RENTALIN.TEXT.no9866,
		RENTALIN.TEXT.no9867,
		RENTALIN.TEXT.no9868,
		RENTALIN.TEXT.no9869,
		RENTALIN.TEXT.no9870,
		RENTALIN.TEXT.no9871,
		RENTALIN.TEXT.no9872,
		RENTALIN.TEXT.no9873,
		RENTALIN.TEXT.no9874,
		RENTALIN.TEXT.no9875,
		RENTALIN.TEXT.no9876,
		RENTALIN.TEXT.no9877,
		RENTALIN.TEXT.no9878,
		RENTALIN.TEXT.no9879,
		RENTALIN.TEXT.no9880,
		RENTALIN.TEXT.no9881,
		RENTALIN.TEXT.no9882,
		RENTALIN.TEXT.no9883,
		RENTALIN.TEXT.no9884,
		RENTALIN.TEXT.no9885,
	};



	/// <summary>
	/// Draws one skill entry at (xw, yw): the cost line, the skill name and the 75x75 icon. A
	/// colour other than 100 greys the cost text and the counts. The battle and training branches
	/// differ only in the label text beside the SP figure.
	/// </summary>
	void skill_data_draw(GameLib app, int xw, int yw, int show_chr, int skill_no, int rgb_col)
	{
		int id;
		// Character id of party slot show_chr, passed to skill_lv_get.
		int nam = app.scr_hensu[269 + show_chr];
		int shouhimpCol = 0xffffff;

		setFont(0, KEY_DIR_6);
		if (rgb_col != 100)
		{
			// Both the text colour and the colour later passed to draw_kazu_ptn become grey, so an
			// unavailable skill's counts match its label.
			__setColor(app, 0x949494);
			shouhimpCol = 0x949494;
		}
		if (app.battle_flg == true)
		{
			// Rows whose column 9 is 386 show item names with owned counts instead of SP: column
			// KEY_DIR_SC_DN gives the lower item, and column KEY_DIR_SC_UP gives an optional
			// second item (-1 for none) drawn KEY_DIR_6 pixels higher.
			if (skill_data_tbl[skill_no][9] == 386)
			{
				drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][KEY_DIR_SC_DN]], xw + 164-84, yw + 58, 8);
				if (skill_data_tbl[skill_no][KEY_DIR_SC_UP] != -1)
				{
					drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][KEY_DIR_SC_UP]], xw + 164-84, yw + 58 - KEY_DIR_6, 8);
					draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][KEY_DIR_SC_UP]), 1, xw + 164, yw + 58 - KEY_DIR_6, 1, 0, -1, shouhimpCol, 100);
				}
				draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][KEY_DIR_SC_DN]), 1, xw + 164, yw + 58, 1, 0, -1, shouhimpCol, 100);
			}
			else if (skill_data_tbl[skill_no][2] != KEY_DIR_5)
			{
				// The SP figure is skipped for rows whose column 2 equals KEY_DIR_5; the amount
				// comes from ace_shouhi_sp_get for the character shown and the skill's column 0.
				drawString_sub(app, RENTALIN.TEXT.no10327, xw + 252, yw + KEY_DIR_10, 8);
				draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no, 0), 1, xw + 352, yw + KEY_DIR_10, 0, 8, KEY_DIR_SC_UP);
			}
		}
		else//育成のタイミング
		{
			if (skill_data_tbl[skill_no][9] == 386)
			{
				drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][KEY_DIR_SC_DN]], xw + 164-84, yw + 58, 8);
				if (skill_data_tbl[skill_no][KEY_DIR_SC_UP] != -1)
				{
					drawString_sub(app, item_nam_tbl[skill_data_tbl[skill_no][KEY_DIR_SC_UP]], xw + 164-84, yw + 58 - KEY_DIR_6, 8);
					draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][KEY_DIR_SC_UP]), 1, xw + 164, yw + 58 - KEY_DIR_6, 1, 0, -1, shouhimpCol, 100);
				}
				draw_kazu_ptn(app, item_get(app, skill_data_tbl[skill_no][KEY_DIR_SC_DN]), 1, xw + 164, yw + 58, 1, 0, -1, shouhimpCol, 100);
			}
			else if (skill_data_tbl[skill_no][2] != KEY_DIR_5)
			{
				drawString_sub(app, RENTALIN.TEXT.no10328, xw + 252, yw + KEY_DIR_10, 8);
				draw_kazu_str_sub(app, ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no, 0), 1, xw + 352, yw + KEY_DIR_10, 0, 8, KEY_DIR_SC_UP);
			}
		}

		// Level of this skill for the character in party slot show_chr.
		int lv = skill_lv_get(app, nam, skill_no);
		string name;
		if (app.battle_flg == true)
		{
			name = skill_name_tbl[skill_no];
			drawString_sub(app, name, xw + 66, yw + KEY_DIR_10, 8);//特技名出力
			// An icon id of -1 draws no icon; otherwise rgb_col is passed as the icon's colour
			// percentage.
			id = get_skill_icon(skill_no);
			if (id != -1)
				draw_ptn_sub2(app, id, xw + KEY_DIR_4, yw + KEY_DIR_4, 75, 75, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);
		}
		else
		{
			name = skill_name_tbl[skill_no];
			drawString_sub(app, name, xw + 66, yw + KEY_DIR_10, 8);//特技名出力
			id = get_skill_icon(skill_no);
			if (id != -1)
				draw_ptn_sub2(app, id, xw + KEY_DIR_4, yw + KEY_DIR_4, 75, 75, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);
		}

		setFont(0, KEY_DIR_6);
	}
	/// <summary>
	/// Returns a star rating for a skill. When column 8 is KEY_DIR_27, the rating is column 11
	/// divided by 10 (35 gives 3). When it is KEY_DIR_ASTER, the rating is the full scale, or half
	/// of it when column 11 is 0. Otherwise the skill's power from skl_pw_data_get is located among
	/// the thresholds.
	/// </summary>
	int skl_star_num_get(GameLib app, int skl_no, int pow_mode, int chr_idx)
	{
		int s;
		int n;
		int i, dat, mult;

		s = 0;
		mult = skl_iryoku_tbl.Length;
		if (skill_data_tbl[skl_no][8] == KEY_DIR_27)
		{
			s = skill_data_tbl[skl_no][11] / 10;
		}
		else if (skill_data_tbl[skl_no][8] == KEY_DIR_ASTER)
		{
			// The half scale uses a right shift, so a scale of 5 gives 2.
			if (skill_data_tbl[skl_no][11] == 0)
				s = mult >> 1;
			else
				s = mult;
		}
		else
		{
			n = btl_com_dat_get(app, skl_no);
			dat = skl_pw_data_get(app, skl_no, chr_idx, pow_mode);

			// A command type of 9 is looked up in skl_iryoku_tbl, and any other type in
			// mag_iryoku_tbl. For example, with thresholds {10, 20, 30} a power of 25 stops at i =
			// 2 and gives 3 stars, and a power of 40 runs past the end and gives 4 stars.
			for (i = 0; i < mult; i++)
			{
				if (n == 9)
				{
					if (skl_iryoku_tbl[i] >= dat) break;
				}
				else
				{
					if (mag_iryoku_tbl[i] >= dat) break;
				}
			}
			// The result is 1-based, so even a power below the first threshold yields one star.
			s = i + 1;
		}
		return s;
	}
	/// <summary>
	/// Calls btl_narabi_idx_get and skill_zoku_get, then returns 1 for any character and skill.
	/// </summary>
	int chr_zoku_chk(GameLib app, int chr, int skill_no)
	{
		int[] dat = new int[]
		{
			896, 904, 912, 920, 928
		};
		int narabi_idx, zoku, ret, eqp2;
		int rt;
		narabi_idx = btl_narabi_idx_get(app, chr);
		zoku = skill_zoku_get(skill_no);
		ret = 0;
		rt = 0;
		eqp2 = 0;
		return 1;
	}
	int uno_event_chk(GameLib app)
	{
		int ret = 0;
		// Returns 2 once scr_hensu[KEY_DIR_7] has reached KEY_DIR_26, and 0 before that.
		if (app.scr_hensu[KEY_DIR_7] >= KEY_DIR_26)
			ret = 2;
		else if (app.scr_hensu[KEY_DIR_7] >= KEY_DIR_26)
			ret = 2;
		return ret;
	}
	/// <summary>
	/// Makes the character in party slot idx the holder recorded in scr_hensu[3459]. It recomputes
	/// all_stat_add for the previous holder and for the new one. In battle it also moves the bonus
	/// HP, SP and stat values from the old holder's battle slot to slot idx.
	/// </summary>
	void uno_equ_set(GameLib app, int idx)
	{
		int idx2;
		int chr;

		// The previous holder is read before the overwrite; -1 means nobody held the role, and
		// all_stat_add is then skipped for that side.
		chr = app.scr_hensu[3459];
		app.scr_hensu[3459] = app.scr_hensu[269 + idx];

		if (chr != -1)
		{
			all_stat_add(app, chr, 0);
		}
		all_stat_add(app, app.scr_hensu[269 + idx], 0);
		if (app.battle_flg == true)
		{
			// The old holder's bonus is subtracted from its maximums and its bonus fields are
			// zeroed, so the bonus is never counted twice when the role moves.
			idx2 = btl_narabi_idx_get(app, chr);
			app.btl_chr_hp_max[idx2] -= app.btl_chr_hp_max3[idx2];
			app.btl_chr_sp_max[idx2] -= app.btl_chr_mp_max3[idx2];
			app.btl_chr_hp_max3[idx2] = 0;
			app.btl_chr_mp_max3[idx2] = 0;
			app.btl_chr_str3[idx2] = 0;
			app.btl_chr_def3[idx2] = 0;
			app.btl_chr_mnd3[idx2] = 0;
			app.btl_chr_agl3[idx2] = 0;

			// get_uno_para modes 8, 9, 0, 1, 4 and 5 feed the hp, mp, str, def, mnd and agl bonus
			// fields, respectively.
			app.btl_chr_hp_max3[idx] = (short)get_uno_para(app, app.scr_hensu[3459], 8);
			app.btl_chr_mp_max3[idx] = (short)get_uno_para(app, app.scr_hensu[3459], 9);
			app.btl_chr_str3[idx] = (short)get_uno_para(app, app.scr_hensu[3459], 0);
			app.btl_chr_def3[idx] = (short)get_uno_para(app, app.scr_hensu[3459], 1);
			app.btl_chr_mnd3[idx] = (short)get_uno_para(app, app.scr_hensu[3459], 4);
			app.btl_chr_agl3[idx] = (short)get_uno_para(app, app.scr_hensu[3459], 5);

			// The bonus is trimmed so that the maximums stay at 99999 HP and 9999 SP. For example,
			// an HP maximum of 95000 with a bonus of 6000 keeps only 4999 and ends at 99999.
			if (app.btl_chr_hp_max[idx] + app.btl_chr_hp_max3[idx] > 99999)
				app.btl_chr_hp_max3[idx] = 99999 - app.btl_chr_hp_max[idx];
			if (app.btl_chr_sp_max[idx] + app.btl_chr_mp_max3[idx] > 9999)
				app.btl_chr_mp_max3[idx] = (short)(9999 - app.btl_chr_sp_max[idx]);
			app.btl_chr_hp_max[idx] += app.btl_chr_hp_max3[idx];
			app.btl_chr_sp_max[idx] += app.btl_chr_mp_max3[idx];

			// Lowering the old holder's maximums can leave its current HP or SP above them, so
			// both the value and its _write copy are pulled down to the new maximum.
			if (app.btl_chr_hp_max[idx2] < app.btl_chr_hp[idx2])
			{
				app.btl_chr_hp[idx2] = app.btl_chr_hp_max[idx2];
				app.btl_chr_hp_write[idx2] = app.btl_chr_hp[idx2];
			}
			if (app.btl_chr_sp_max[idx2] < app.btl_chr_sp[idx2])
			{
				app.btl_chr_sp[idx2] = app.btl_chr_sp_max[idx2];
				app.btl_chr_sp_write[idx2] = app.btl_chr_sp[idx2];
			}
		}
	}
	/// <summary>
	/// Returns the bonus that chr contributes in stat mode, or 0 when chr is not the holder in
	/// scr_hensu[3459] (unless scr_hensu[3460] is 9999) or when para_flg is nonzero.
	/// </summary>
	int get_uno_para(GameLib app, int chr, int mode, int para_flg = 0)
	{
		int ret = 0;
		int[] a1 = new int[]
		{
			35, 0, 28, 28, 45
		};//装備増減値

		// Any exception in the lookups, such as a chr beyond the five entries of a1, turns into a
		// bonus of 0.
		try
		{
			if (para_flg == 0)
			{
				if (app.scr_hensu[3459] == chr || app.scr_hensu[3460] == 9999)
				{
					if (mode == 0)
					{
						ret = get_equ_wep_atk(app, 1, 0, 1, 0);
					}
					else if (mode == 1 || mode == 11)
					{
						// Mode 1 starts from chr_para_get and mode 11 starts from 0. Both then add
						// armour defence for scr_hensu[3393] (only from 294 up) and scr_hensu[523]
						// (from 220 up), with each id offset by 220 into amr_def_tbl.
						if (mode == 1)
						{
							ret = chr_para_get(app, 1, 3, 0);
						}
						if (app.scr_hensu[3393] >= 294)
						{
							ret += amr_def_tbl[app.scr_hensu[3393] - 220];
						}
						if (app.scr_hensu[523] >= 220)
						{
							ret += amr_def_tbl[app.scr_hensu[523] - 220];
						}
					}
					else if (mode == 10)
					{
						ret = get_equ_wep_atk(app, 1, 3, 1, 0);
					}
					else
					{
						ret = chr_para_get(app, 1, mode, 1);
					}
					// The base value is scaled by the percentage for chr. For example, a base of
					// 200 gives 70 for chr 0 and 0 for chr 1.
					ret = ret * a1[chr] / 100;
				}
			}
		}
		catch (System.Exception)
		{
			// This reset also covers an exception thrown partway through a calculation, so no
			// partial sum escapes.
			ret = 0;
		}
		// For mode 9 the result is capped so that the three stored amounts for chr plus the bonus
		// stay at or below 9999. For example, 9950 stored with a bonus of 70 leaves 49.
		if (mode == 9)
		{
			int pur = app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr];
			if (pur + ret >= 9999)
				ret = 9999 - pur;

		}
		return ret;
	}
	/// <summary>
	/// Returns 0 when the move may be used and 1 when scr_hensu[515] is -1. It returns 2 when the
	/// slot's character is 1, is the current holder, or scr_hensu[3460] is 9999, provided the actor
	/// at the head of btl_act_que_tbl has 0 BP.
	/// </summary>
	int break_skill_use_chk(GameLib app, int idx) /* ぶれいく使えるかどうかチェック */
	{
		int ret = 0;
		int nam;

		nam = app.scr_hensu[269 + idx];
		if (app.scr_hensu[515] == -1)//515敵主人公殺したかが入ってる
		{
			ret = 1;	/* 主人公からえらばれていないよ */
		}
		else
		{
			// The BP test applies only to these characters; every other character gets 0 whatever
			// its BP.
			if (nam == 1 || app.scr_hensu[3459] == nam || app.scr_hensu[3460] == 9999)
			{
				if (app.btl_chr_bp_write[app.btl_act_que_tbl[0]] == 0)
				{
					ret = 2;	/* 主人公だから使えない */
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Draws one page dot per page, centred on x, with a highlight over the selected dot.
	/// </summary>
	void page_window_draw(GameLib app, int x, int y, int width, int ofx, int max, int sel, int add, int dist, int page = 1)
	{
		int i;
		int ptn_width = width * 100 / get_ptn_width(app, 0x109);

		// With page > 1, several pages share one dot. The dot count rounds up and sel is divided
		// by page, so max 10 with page 3 gives 4 dots, and sel 7 lights dot 2.
		if (page > 1)
		{
			i = max / page;
			if (max % page != 0)
				i++;
			max = i;
			if (((add < 0) && ((sel + 1) % page != 0)) || ((add > 0) && (sel % page != 0)))
				add = 0;
			sel /= page;
		}
		for (i = 0; i < max; i++)
		{
			// The left edge of dot i is x - width/2 - (max - 1) * ofx/2 + i * ofx, which centres
			// the row. For example, x 480, width 20, ofx 30 and 3 dots give edges 440, 470 and
			// 500.
			draw_ptn(app, 0x109, x - (width >> 1) - (max - 1) * (ofx >> 1) + i * ofx, y + 4);
			// The highlight pattern is drawn over the dot, tinted with icade_col_par_get.
			if (i == sel)
			{
				draw_ptn_sub2(app, 0x10a, x - (width >> 1) - (max - 1) * (ofx >> 1) + i * ofx, y + 4, 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0);
			}
		}
	}
	/// <summary>
	/// Forgets any followed press; menu_farm_init calls it, and so does page_window_touch_jump_set
	/// when the tapped page is already shown.
	/// </summary>
	void page_window_touch_init(GameLib app)
	{
		page_window_touch_id = -1;
		page_window_touch_idx = -1;
	}
	/// <summary>
	/// Call once per frame with the same layout as page_window_draw. It returns 0, or the 1-based
	/// number of the dot when a touch that began on a dot is released over that same dot.
	/// </summary>
	int page_window_touch_ctrl(GameLib app, int x, int y, int width, int ofx, int max, int sel, int page = 1)
	{
		int i, j = 0, tx;
		int next_page_num = 0;

		// Dots are grouped exactly as in page_window_draw, so the hit boxes line up with what is
		// drawn.
		if (page > 1)
		{
			i = max / page;
			if (max % page != 0)
				i++;
			max = i;
		}
		// Layout coordinates are moved into touch coordinates once here, and both passes below use
		// them.
		x += screen_ofx + G2dCameraOffsetX;
		y += screen_ofy + G2dCameraOffsetY;
		for (i = 0; i < 3; i++)
		{
			// A touch that is down and not released this frame (last_touch_pos is set only on
			// release) is checked. Up to three touch points are checked.
			if (touch_pos_x[i] != -1 &&
					last_touch_pos_x[i] == -1)
			{
				// After a press is followed, only its own slot is examined, so a second finger
				// cannot take over.
				if (page_window_touch_id == -1 || page_window_touch_id == i)
				{
					// Each dot's hit box spans width pixels from tx and 28 pixels down from y, and
					// uses the edge formula from page_window_draw. A touch hits if it began inside
					// a box or, once followed, if it is inside one now.
					for (j = 0; j < max; j++)
					{
						tx = x - (width >> 1) - (max - 1) * (ofx >> 1) + j * ofx;
						if (first_touch_pos_x[i] > tx && first_touch_pos_x[i] < tx + width &&
							first_touch_pos_y[i] > y && first_touch_pos_y[i] < y + 28)
						{
							break;
						}
						else if (page_window_touch_id != -1 && touch_pos_x[i] > tx && touch_pos_x[i] < tx + width &&
							touch_pos_y[i] > y && touch_pos_y[i] < y + 28)
						{
							break;
						}
					}
					// j < max means a dot was hit; breaking here keeps i as the slot that hit it.
					if (j < max)
					{
						break;
					}
				}
			}
		}
		// A held touch is over a dot. On the first frame, its slot and dot are recorded. On a
		// later frame, a different dot clears the index, so the release cannot select anything.
		if (i < 3)
		{
			if (page_window_touch_id == -1)
			{
				page_window_touch_id = i;
				page_window_touch_idx = j;
			}
			else if (page_window_touch_idx != -1 && page_window_touch_idx != j)
			{
				page_window_touch_idx = -1;	/* わざとNG */
			}
		}
		else
		{
			// No held touch is on a dot, which includes the frame on which the finger lifts. The
			// release position of the followed slot must land on the dot recorded at press time.
			if (page_window_touch_idx != -1)
			{
				for (i = 0; i < 3; i++)
				{
					if (last_touch_pos_x[i] != -1 && page_window_touch_id == i)
					{
						for (j = 0; j < max; j++)
						{
							tx = x - (width >> 1) - (max - 1) * (ofx >> 1) + j * ofx;
							if (last_touch_pos_x[i] > tx && last_touch_pos_x[i] < tx + width &&
								last_touch_pos_y[i] > y && last_touch_pos_y[i] < y + 28)
							{
								break;
							}
						}
						// Both conditions must hold: the release falls inside a dot, and that dot
						// is the same one recorded when the press began.
						if (j < max && page_window_touch_idx == j)
						{
							break;
						}
					}
				}
				// For example, a press that began and ended on the third dot returns 3.
				if (i < 3)
				{
					next_page_num = page_window_touch_idx + 1;
				}
			}
			// The tracking state is cleared on every frame without a held hit, so a press that was
			// dragged off and released elsewhere simply ends.
			page_window_touch_id = -1;
			page_window_touch_idx = -1;
		}

		return next_page_num;
	}
	/// <summary>
	/// Takes the 0-based page chosen on the dots (the return value of page_window_touch_ctrl minus
	/// 1, for example) and starts a flick to that page unless it is already shown.
	/// </summary>
	void page_window_touch_jump_set(GameLib app, int jump_page_idx, int now_start_idx, int disp_max, int page = 1)
	{
		int now_page_idx;

		// The current page is the list's start index divided by the rows per page, and then by the
		// grouping factor. For example, start 24 with 8 rows gives page 3, and grouping by 2 gives
		// 1.
		now_page_idx = now_start_idx / disp_max;
		if (page > 1)
		{
			now_page_idx /= page;
		}
		if (jump_page_idx != now_page_idx)
		{
			snd_req_sub(app, KEY_DIR_11, 1);
			menu_flick_set(app, jump_page_idx, now_start_idx, disp_max, 0, page);
		}
		else
		{
			// Tapping the page already shown only clears the touch state, with no sound and no
			// flick.
			page_window_touch_init(app);
		}
	}
	/// <summary>
	/// Draws the left and right page arrows and registers their touch areas as the KEY_DIR_SC_UP
	/// and KEY_DIR_SC_DN keys. When key_ofs is given, it must hold four values: left x, left y,
	/// right x, right y.
	/// </summary>
	void draw_page_allow(GameLib app, int lx, int rx, int y, int[] key_ofs = null)
	{
		int key_l_x_ofs, key_l_y_ofs, key_r_x_ofs, key_r_y_ofs;

		key_l_x_ofs = key_l_y_ofs = key_r_x_ofs = key_r_y_ofs = 0;
		if (key_ofs != null)
		{
			key_l_x_ofs = key_ofs[0];
			key_l_y_ofs = key_ofs[1];
			key_r_x_ofs = key_ofs[2];
			key_r_y_ofs = key_ofs[3];
		}
		// The arrows bob outward by (sysTim >> 2) % 4 pixels, which is 0..3 and changes every 4
		// ticks; a sysTim of 13 puts the left arrow 3 pixels left of lx.
		draw_ptn_sub2(app, 0x48, lx - (app.sysTim >> 2) % 4, y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_UP, lx + key_l_x_ofs, y + 2 + key_l_y_ofs, KEY_DIR_30, 60, 1, 2);
		draw_ptn_sub2(app, 0x49, rx + (app.sysTim >> 2) % 4, y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_DN, rx + key_r_x_ofs, y + 2 + key_r_y_ofs, 82, 60, 1, 2);
	}
	/// <summary>
	/// Same as the overload above, with fixed positions: arrows at x 2 and x 920, and key areas
	/// starting at x 0 and x 878.
	/// </summary>
	void draw_page_allow(GameLib app, int y, int[] key_ofs = null)
	{
		int key_l_x_ofs, key_l_y_ofs, key_r_x_ofs, key_r_y_ofs;

		key_l_x_ofs = key_l_y_ofs = key_r_x_ofs = key_r_y_ofs = 0;
		if (key_ofs != null)
		{
			key_l_x_ofs = key_ofs[0];
			key_l_y_ofs = key_ofs[1];
			key_r_x_ofs = key_ofs[2];
			key_r_y_ofs = key_ofs[3];
		}
		draw_ptn_sub2(app, 0x48, 2 - (app.sysTim >> 2) % 4, y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_UP, 0 + key_l_x_ofs, y + 2 + key_l_y_ofs, 84, 60, 1, 2);
		draw_ptn_sub2(app, 0x49, 920 + (app.sysTim >> 2) % 4, y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_DN, 878 + key_r_x_ofs, y + 2 + key_r_y_ofs, 82, 60, 1, 2);
	}
	/// <summary>
	/// Resets the menu's cursors, prompt and effect state before the farm screen is registered. The
	/// three delegates then take over each frame.
	/// </summary>
	void menu_farm_init(GameLib app)
	{
		app.show_quest = (sbyte)app.selSys;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selCurPos = 0;
		app.selPos = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.selAsk = 0;
		app.selOdr = 0;
		app.selOpt = 0;
		app.farm_efe_set = 0;
		app.menu_title = RENTALIN.TEXT.no10329;
		menu_flick_init(app);
		page_window_touch_init(app);
		draw_2d_req_init(app);

		app.sub_cock_draw_cancel_flg = 1;

		// Sets up the plot cursor over 3 entries, the same count used by idx % 3 when a stamp key
		// picks a plot.
		sel_ctrl_sub_init(app, 1, app.selCurPos, 3, 1, 1);

		// Plot timers are checked before the menu's first frame.
		ueki_time_reset_chk(app);

		// The stamp key images are loaded into sys02_ptn starting at pattern 445.
		image_ptn_set_name_png(app, RENTALIN.TEXT.no10330, KEY_DIR_31, sys02_ptn, 445, KEY_DIR_4, KEY_ALL_WORK_IDX);	// スタンプキー
		add_menu(new Delegate(menu_farm_ctrl), new Delegate(menu_farm_draw), new Delegate(menu_farm_ret));
	}
	/// <summary>
	/// One frame of farm input. Without the prompt bit, it either finishes a pending harvest,
	/// handles plot selection, or handles the seed list. With the prompt bit, it handles the yes/no
	/// prompt and the result message that follows a confirmed action.
	/// </summary>
	void menu_farm_ctrl(GameLib app)
	{
		int i;
		int idx, row_num;
		int[] idx_adds = new int[]
		{
			0, 100, 200, 400
		};
		int[,] farm_price_tbl = new int[,]
		{
			{ 1, 3, 4 },
			{ 8, KEY_DIR_6, KEY_DIR_16 }
		};
		int[] request_time_tbl = new int[]
		{
			5, 10, KEY_DIR_11
		};
		int rec_req, rec_flg = 0;
		int cx, cy, tmp, tmp2, tmp3;

		rec_req = 0;//キー認識用フラグ（初期化）

		// Centre point for the harvest effect: layout point (480, 320) moved into screen
		// coordinates.
		cx = 480 + screen_ofx + G2dCameraOffsetX;
		cy = 320 + screen_ofy + G2dCameraOffsetY;

		if ((app.mnuFlg & 0x20000000) == 0)
		{
			// A harvest effect is playing; input stays disabled until req_efe_idx reads 0, and
			// then the harvest is paid out.
			if (app.farm_efe_set != 0)
			{
				app.sftKeyChg = 0;
				if (req_efe_idx == 0)
				{
					{
						app.selOpt = 0;
						app.dialogFlg = 4;
						app.farm_efe_set = 0;
						app.sftKeyChg = 3;
						// Harvest item ids of 100 and above go into weapon storage as one piece.
						// Lower ids add the plot's stored count to the item stock through
						// item_chk. Either way the plot's seed slot is cleared and
						// syuukaku_time_keep is called.
						if (app.scr_hensu[3404 + app.selCurPos] >= 100)
						{
							dialog(app, item_nam_tbl[app.scr_hensu[3404 + app.selCurPos]] + RENTALIN.TEXT.no10331);
							add_have_wep_item(app, app.scr_hensu[3404 + app.selCurPos], 0, new short[]
							{
								0, 9, KEY_DIR_16
							});
							app.scr_hensu[3401 + app.selCurPos] = 0;
							Update_Counter(app, 0x40d, 1);
						}
						else
						{
							dialog(app, item_nam_tbl[app.scr_hensu[3404 + app.selCurPos]] + RENTALIN.TEXT.no10332 + get_str_large_num(app, app.scr_hensu[3407 + app.selCurPos], 1) + RENTALIN.TEXT.no10333);
							app.item_chk_cnt = app.scr_hensu[3407 + app.selCurPos];
							Update_Counter(app, 0x40d, 1);
							item_chk(app, app.scr_hensu[3404 + app.selCurPos], 1);
							app.scr_hensu[3401 + app.selCurPos] = 0;
						}
						syuukaku_time_keep(app);
					}
				}
			}
			else if (app.genCnt == 0)
			{
				// A stamp key press, taken only while no blocked direction or select key is held,
				// picks a plot directly. Its key index gives the row (idx / 3) and the plot (idx %
				// 3), so index 4 selects plot 1 in row 1, and the press then acts as a confirm.
				if ((app.joyCnt & (0xc9 | _KEY_DIR_SELECT)) == 0 && (app.joyTrg & 0xfc000L) != 0)
				{
					tmp = app.selCurPos;
					idx = get_sc_key_idx(app.joyTrg & 0xfc000L);
					app.selPos = (short)(idx / 3);
					app.selCurPos = (short)(idx % 3);
					sel_ctrl_sub_init(app, 1, app.selCurPos, 3, 1, 1);
					rec_flg = 1;
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || rec_flg != 0)
				{
					snd_req_sub(app, KEY_DIR_11, 1);
					// A nonzero sys_save entry marks the plot as locked. Unlocking asks for
					// confirmation only when at least 100 points are held, and otherwise shows a
					// message.
					if (app.sys_save[86 + 44 + app.selCurPos] == 0)
					{
						// A stored seed id of KEY_DIR_9 or above means the plot is planted; seed
						// ids run from KEY_DIR_9 to KEY_DIR_18.
						if (app.scr_hensu[3401 + app.selCurPos] >= KEY_DIR_9)
						{
							// The number of KEY_DIR_SHARP items needed is part 0 of the remaining
							// time, rounded up when parts 1 or 2 are nonzero. Parts (2, 30, 0)
							// need 3 items.
							tmp = ueki_time_get(app, app.selCurPos, 0);
							tmp2 = ueki_time_get(app, app.selCurPos, 1);
							tmp3 = ueki_time_get(app, app.selCurPos, 2);
							row_num = tmp;
							if (tmp2 != 0 || tmp3 != 0)
							{
								row_num++;
							}
							// All three parts at zero means the plot is ready to harvest.
							if (tmp2 == 0 && tmp == 0 && tmp3 == 0)
							{
								//農場かクリスタルストレージの個数が超えていたら作成できないようにする
								if (app.scr_hensu[3404 + app.selCurPos] >= 100 && (get_have_wep_num(app) >= get_now_wep_have_max(app)))
								{
									// The harvest is refused while weapon storage is full.
									app.selOpt = 0;
									app.dialogFlg = 2;
									app.diaSubStr = RENTALIN.TEXT.no10334;
									dialog(app, RENTALIN.TEXT.no10335);
								}
								else if (app.scr_hensu[3404 + app.selCurPos] < 100 && (get_have_item_num(app, app.scr_hensu[3404 + app.selCurPos], 1) + app.scr_hensu[3407 + app.selCurPos]) >= 99)
								{
									// The harvest is also refused when the held count plus the
									// harvest would reach 99. For example, 97 held plus 2
									// harvested is refused.
									app.selOpt = 0;
									app.dialogFlg = 2;
									app.diaSubStr = RENTALIN.TEXT.no10336;
									dialog(app, item_nam_tbl[app.scr_hensu[3404 + app.selCurPos]] + RENTALIN.TEXT.no10337);
								}
								else
								{
									// Input is disabled and the effect is queued. Seeds below
									// KEY_DIR_15 use effect 0x1b1 and the rest use 0x1b2; the
									// payout happens in the branch above once the effect ends.
									app.sftKeyChg = 0;
									app.farm_efe_set = 1;
									draw_2d_req_init(app);
									if (app.scr_hensu[3401 + app.selCurPos] < KEY_DIR_15)
									{
										draw_2d_req(app, 0x1b1, cx, cy);
										req_efe_idx++;
									}
									else
									{
										draw_2d_req(app, 0x1b2, cx, cy);
										req_efe_idx++;
									}
								}
							}
							else
							{
								// With enough growth items, the yes/no prompt opens with selOpt 1
								// and the cursor on option 0; otherwise a message says more are
								// needed.
								if (get_have_item_num(app, KEY_DIR_SHARP, 1) >= row_num)
								{
									app.selOpt = 1;
									app.selAsk = 1;
									app.selOdr = 0;
									app.mnuFlg |= 0x20000000;
								}
								else
								{
									app.dialogFlg = 2;
									app.dia_str_col_num = 1;
									app.diaSubStr = RENTALIN.TEXT.no10338;
									app.dia_sub_str[0] = RENTALIN.TEXT.no10339;
									dialog(app, RENTALIN.TEXT.no10340);
								}
							}
						}
						else
						{
							app.selOpt = 3;//栽培選択画面
							app.genCnt = 1;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							app.have_item_list_max = 0;
							// The seed list holds only seed ids with a count above zero, in id
							// order; have_item_list_max becomes its length.
							for (i = KEY_DIR_9; i <= KEY_DIR_18; i++)
							{
								if (item_get(app, i) > 0)
									app.have_item_list[app.have_item_list_max++] = (short)i;//所持しているものだけ追加
							}

						}
					}
					else if (sint_get(app, app.kakin_hensu, 0) >= 100)
					{
						app.selOpt = 2;
						app.selAsk = 1;
						app.selOdr = 0;
						app.mnuFlg |= 0x20000000;
					}
					else
					{
						app.dialogFlg = 4;
						dialog(app, RENTALIN.TEXT.no10341);
					}
				}
				else if ((app.joyCnt & 0xc0) != 0)
				{
					// Movement keys move the plot cursor.
					app.selCurPos = (short)sel_ctrl(app);
				}
			}
			else
			{
				// 育成選択
				if ((app.joyCnt & (0xc9 | _KEY_DIR_SELECT)) == 0 && (app.joyTrg & 0xffc000L) != 0)
				{
					// Stamp keys cover the visible page, so itemIdxSta is added to get the list
					// index. The first tap moves the cursor and a second tap on the same entry
					// confirms it.
					idx = get_sc_key_idx(app.joyTrg & 0xffc000L) + app.itemIdxSta;
					if (app.itemIdx != idx)
					{
						snd_req_sub(app, KEY_DIR_10, 1);
						app.itemIdx = idx;
					}
					else
					{
						rec_flg = 1;
					}
				}
				// Start index of the last 8-item page: a list of 20 gives 16, and a list of
				// exactly 16 gives 8, because 16 itself would be an empty page.
				row_num = app.have_item_list_max / 8 * 8;
				if (row_num == app.have_item_list_max)
					row_num -= 8;

				// A result of 2 flicks to the first page and a result of 3 flicks to the last
				// page; other key handling runs only when the result is 0.
				tmp = menu_flick_chk(app, app.itemIdxSta, row_num);
				if (tmp == 0)
				{
				}
				else if (tmp == 2)
				{
					menu_flick_set(app, 0, app.itemIdxSta, 8, 1, 1);
				}
				else if (tmp == 3)
				{
					menu_flick_set(app, row_num / 8, app.itemIdxSta, 8, 1, 1);
				}
				if (tmp == 0)
				{
					// Confirming opens the planting prompt (selOpt 4), but only when at least one
					// seed is listed.
					if ((app.joyTrg & (_KEY_DIR_SELECT)) != 0 || rec_flg != 0)
					{
						if (app.have_item_list_max > 0)
						{
							snd_req_sub(app, KEY_DIR_11, 1);
							app.selOpt = 4;
							app.selAsk = 1;
							app.selOdr = 0;
							app.mnuFlg |= 0x20000000;
						}
					}
					else
					{
						// When item_csr_ctrl3 leaves the cursor where it was, joyCnt bit 1 moves
						// it three rows down and then steps back a row at a time into the list,
						// and bit 8 returns it to row 0. For example, index 1 in a 5-item list
						// goes to 7, then 5, then 3.
						idx = app.itemIdx;
						item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
						if (idx == app.itemIdx)
						{
							if ((app.joyCnt & 1) != 0)
							{
								app.itemIdx = app.itemIdx + 8 - 2;
								while (app.itemIdx >= app.have_item_list_max)
									app.itemIdx -= 2;
								if (app.itemIdx < 0)
									app.itemIdx += 2;
							}
							else if ((app.joyCnt & 8) != 0)
							{
								app.itemIdx %= 2;
							}
							if (idx != app.itemIdx)
							{
								snd_req_sub(app, KEY_DIR_10, 1);
							}
						}
					}
				}
				// When the flick moves the start index, a pending jump sets both the start and the
				// cursor. Otherwise the cursor moves by the same amount as the start, and it is
				// then clamped to the last item.
				idx = app.itemIdxSta;
				tmp = menu_flick_ctrl(app, ref app.itemIdxSta, 8, 0);
				if (tmp != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
						if (app.menu_flick_jump_csr >= 0)
						{
							app.itemIdx = app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					}
					else
						app.itemIdx += app.itemIdxSta - idx;
					if (app.itemIdx >= app.have_item_list_max)
						app.itemIdx = app.have_item_list_max - 1;
				}
			}
		}
		else
		{
			rec_flg = 0;
			if ((app.joyCnt & (0xc9 | _KEY_DIR_SELECT)) == 0)
			{
				// While the yes/no prompt is up (selAsk 1), touch keys choose the option: their
				// key index minus 7 gives selOdr. In touch mode a tap on a new option both selects
				// and confirms it.
				if (app.selAsk == 1)
				{
					if ((app.joyTrg & 6291456L) != 0)
					{
						idx = (int)(get_sc_key_idx(app.joyTrg & 6291456L) - 7);
						if (app.selOdr != idx)
						{
							app.selOdr = idx;
							if (touch_mode == 0)
							{
								snd_req_sub(app, KEY_DIR_10, 1);
							}
							else
								rec_flg = 1;
						}
						else
						{
							rec_flg = 1;
						}
					}
				}
				else if ((app.joyTrg & _KEY_DIR_9) != 0)
				{
					// During the result message (selAsk 2), _KEY_DIR_9 also counts as a confirm.
					rec_flg = 1;
				}
			}
			if ((app.joyTrg & (_KEY_DIR_SOFT1 | _KEY_DIR_SELECT)) != 0 || rec_flg != 0)//キー認識
			{
				//決定ボタン
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || rec_flg != 0)
				{
					snd_req_sub(app, KEY_DIR_11, 1);
					if (app.selAsk == 1)
					{
						// Option 0 closes the prompt without acting, for every selOpt.
						if (app.selOdr == 0)
							app.mnuFlg &= ~0x20000000;
						else if (app.selOpt != 4)
						{
							// selOpt 1 and 2 act immediately and move on to the result message
							// (selAsk 2); the next confirm closes it.
							app.selAsk = 2;
							if (app.selOpt == 1)
							{
								tmp = ueki_time_get(app, app.selCurPos, 0);
								tmp2 = ueki_time_get(app, app.selCurPos, 1);
								tmp3 = ueki_time_get(app, app.selCurPos, 2);
								row_num = tmp;
								if (tmp2 != 0 || tmp3 != 0)
								{
									row_num++;
								}
								// The growth items are taken with the same rounded-up count that
								// was checked before the prompt opened, and use_seichouzai is then
								// applied to the plot.
								app.item_chk_cnt = row_num;
								item_chk(app, KEY_DIR_SHARP, 0);
								use_seichouzai(app, app.selCurPos);
							}
							else if (app.selOpt == 2)
							{
								// Unlocking clears the plot's lock flag and deducts 100 points,
								// then saves both sys_save and kakin_hensu so the change persists.
								app.sys_save[86 + 44 + app.selCurPos] = 0;
								sint_add(app, app.kakin_hensu, 0, -100);
								data_idx_save(app, app.sys_save, 0, 0, 256);
								data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
								kakin_point_update(app);
							}
						}
						else
						{
							// 農場にある栽培リストの中から選択
							int[] wy_val = new int[]
							{
								70, 86, 96, 100
							};
							// The harvest count comes from a roll of 0..99 against the cumulative
							// thresholds in wy_val. Each bang row is a seed tier: below
							// KEY_DIR_15, below KEY_DIR_17, and the rest. For example, a roll of
							// 90 stops at threshold 96 (column 2) and gives 3 for the first tier;
							// since 99 < 100, the column never exceeds 3.
							short[,] bang = new short[,]
							{
								{ 2, 2, 3, 4 },
								{ 1, 2, 2, 3 },
								{ 1, 1, 2, 2 }
							};

							// Planting closes the prompt and the seed list together and returns to
							// plot selection.
							app.mnuFlg &= ~0x20000000;
							app.selAsk = 0;
							app.selOdr = 0;
							app.genCnt = 0;
							// One seed is consumed and its id is stored in the plot.
							item_add(app, app.have_item_list[app.itemIdx], -1);
							app.scr_hensu[3401 + app.selCurPos] = app.have_item_list[app.itemIdx];
							// The harvest item id follows the seed id by a fixed offset: the
							// seed's position from KEY_DIR_9 added to KEY_DIR_22.
							app.scr_hensu[3404 + app.selCurPos] = (short)(KEY_DIR_22 + (app.have_item_list[app.itemIdx] - KEY_DIR_9));
							tmp = (int)(srnd(app) % 100);
							for (i = 0; i < 4; i++)
							{
								if (tmp < wy_val[i])
									break;
							}
							if (app.have_item_list[app.itemIdx] < KEY_DIR_15)
							{
								app.scr_hensu[3407 + app.selCurPos] = bang[0, i];
							}
							else if (app.have_item_list[app.itemIdx] < KEY_DIR_17)
							{
								app.scr_hensu[3407 + app.selCurPos] = bang[1, i];
							}
							else
							{
								app.scr_hensu[3407 + app.selCurPos] = bang[2, i];
							}
							// scr_hensu[3428] counts each planting.
							app.scr_hensu[3428]++;

							// The plot's growth timer starts. The seed list cursor is reset, and
							// joy_wait delays the next input by 5.
							set_ueki_time(app, app.selCurPos);
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							app.joy_wait = 5;
						}
					}
					else if (app.selAsk == 2)
					{
						// A confirm on the result message closes the prompt.
						app.mnuFlg &= ~0x20000000;
						app.selAsk = 0;
						app.selOdr = 0;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					// Cancel closes the prompt from either stage; selAsk and selOdr keep their
					// values until the next prompt sets them.
					snd_req_sub(app, KEY_DIR_11, 1);
					app.mnuFlg &= ~0x20000000;
				}
			}
			else if ((app.joyCnt & 9) != 0 && app.selAsk == 1)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				// While the yes/no prompt is up, movement keys toggle the cursor between options 0
				// and 1.
				app.selOdr = (app.selOdr + 1) & 1;
			}
		}
	}
}
