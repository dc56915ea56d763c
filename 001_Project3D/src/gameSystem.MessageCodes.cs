/*
 * Walks a dialogue string one character at a time, gathering plain characters into a pending run
 * that is drawn through code_string_draw whenever a line ends, a colour, icon or attribute code
 * interrupts it, or the scan stops. Sequences that begin with '%' are control codes: a letter, an
 * optional single digit and often a parenthesised or fixed-width argument list, whose parsing
 * moves the index past the arguments through str_num_get, msg_cmd_get and app.str_num_idx. The
 * put_cnt argument picks the pass: 65534 runs the script codes without drawing, values below it
 * draw only that many plain characters, and 65535 both draws everything and runs the codes. Script
 * codes with lasting effects check and set per-message bits or flags on app, so scanning the same
 * message again applies each of them once. The result is 1 when an E, e or T code was read,
 * otherwise -1 once the whole string was scanned and 0 when the scan stopped earlier.
 */
using UnityEngine;
using Project3D;

public partial class gameSystem {
	int[] map_escape_ex_idx_tbl;		// extra escape targets; the data is not in the project (like map_escape_tbl)
	short[][] map_escape_ex_tbl;
	int scr_snd_memo;
	int[,] sel_btn_pos_tbl;		// [choice layout, x/width/step]; the data is not in the project


	/// <summary>
	/// put_flg packs a button value in the low byte, a colour index in bits 8 to 11 and an
	/// attribute in bits 12 to 14, with bit 15 kept as the per-character draw switch. addH is the
	/// line step (the font height when 0), strW a wrap width in pixels (0 turns wrapping off),
	/// put_ofs an offset added to both draw coordinates, and a nonzero no_uin_put keeps %C from
	/// placing a centred line at a choice position.
	/// </summary>
	private int _code_drawString(GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt,
		int addH = 0, int strW = 0, int no_uin_put = 0, int put_ofs = 0
	) {
		int i;
		int num;
		int num2;
		int work;
		char c;
		char next_c;
		// Set when scr_msg_wait is 2 and uin_cnt_copy is 0; it then stays set and stops the
		// per-character and final draws, while the newline, %C, %Y and %B flushes still draw.
		int draw_skip = 0;
		// Counts plain characters added to workstr and is compared with put_cnt so only the first
		// put_cnt characters are drawn; control codes and newlines are not counted.
		int put_len = 0;
		int ofs_y = 0;
		int alt_mode = 0;
		// Three-digit code from the last %N read in this string, passed to req_name_bust_up by
		// later %l codes; stays -1 when no %N came first.
		int name_code = -1;
		// Portrait values gathered by %l while alt_mode is on, -1 meaning not given. The bup2_ set
		// is filled by a %m for character 0 in alt_mode and sent with the next %l, which then
		// resets it to -1.
		int bup_pos = -1;
		int bup_no = -1;
		int bup_tere = -1;
		int bup_face_sub = -1;
		int bup_mouth_sub = -1;
		int bup_face = -1;
		int bup_mouth = -1;
		int bup2_face = -1;
		int bup2_mouth = -1;
		int bup2_ofs_x = -1;
		int bup2_ofs_y = -1;
		int bup2_draw_x = -1;
		int bup2_draw_y = -1;
		// Offsets and draw positions read by the B, b, O and o keys of %m while alt_mode is on;
		// they only reach the bup2_ fields when that %m moves character 0.
		int mv_ofs_x = -1;
		int mv_ofs_y = -1;
		int mv_draw_x = -1;
		int mv_draw_y = -1;
		// Becomes 1 when set_name_bust_up returns nonzero in %N; a later %l that clears all slots
		// then leaves name_win_cod and not_flip_cnt alone.
		int name_bust_set = 0;
		System.Text.StringBuilder stb = new System.Text.StringBuilder();
		// Set by the wrap check in the default case; the next step becomes a line break instead of
		// reading a character.
		bool zumi_b = false;
		if (addH == 0) {
			addH = app.fontHeight;
		}
		int LOCONNECT = 0;
		// A put_cnt of 1048575 asks for a non-drawing command pass with LOCONNECT on; only then do
		// %v, %l, %a, the movement part of %m and the main branch of %E act. put_cnt then becomes
		// 65534 so every other check treats it as an ordinary command pass.
		if (put_cnt == 1048575) {
			LOCONNECT = 1;
			put_cnt = 65534;
		}
		// A len of 0 means no limit from the caller; SYS_KEY_BUTTON_OFF is used as the step limit
		// instead.
		if (len == 0) {
			len = SYS_KEY_BUTTON_OFF;
		}
		// Becomes 1 when an E, e or T code is read and is then returned in place of the
		// end-of-string result.
		int mode = 0;
		int rx = x;
		// Unpacks put_flg. For 0x8305: btn = 5, colorIdx = 3, attr = 0, and put_flg keeps only
		// 32768, which later makes each character draw as soon as it is added.
		int attr = (put_flg & 28672) >> KEY_DIR_SC_UP;
		int btn = put_flg & 255;
		int colorIdx = (put_flg & 3840) >> 8;
		put_flg &= 32768;
		// workstr holds the run of plain characters not yet drawn; after each draw it is reset
		// from a RENTALIN.TEXT entry.
		string workstr = RENTALIN.TEXT.no655;
		string keepstr = RENTALIN.TEXT.no656;
		// keta is never changed here, so %W and %w always pass 0 to NumKeta and StrKeta.
		int keta = 0;
		// With bit 15 set and a button value, x moves left by half the width of the whole string
		// so it is centred on the x passed in; the width is measured on menustr as given, control
		// codes included.
		if (put_flg > 0 && btn != 0) {
			x -= get_str_width(menustr) >> 1;
		}
		// lcount counts loop steps, not characters: a control code and its arguments use one step
		// however many characters they span.
		int lcount = 0;
		int mlen = menustr.Length;
		string mss = menustr;
		for (i = start; i < mlen && lcount < len; i++, lcount++) {
			c = mss[i];
			// i-- cancels the loop's advance, so this step only inserts a line break and the next
			// character is still read on the following step; the character that set zumi_b stays
			// on the old line.
			if (zumi_b) {
				zumi_b = false;
				i--;
				c = (char)10;
			} else if (c == (char)92) {
				i++;
				c = mss[i];
				if (c == 'n') {
					c = '\n';
				}
			}
			switch (c) {
			case '\n':
				// Draws the pending run, then moves down by addH and back to the starting x; a
				// command-only pass skips the draw but still tracks x and y.
				if (put_cnt != 65534 && workstr.Length > 0) {
					code_string_draw(app, workstr, x + put_ofs, y + put_ofs, colorIdx, btn, attr);
				}
				y += addH;
				x = rx;
				workstr = RENTALIN.TEXT.no657;
				break;
			// Reads the code letter and, when the next character is a digit, that digit into num
			// (0 otherwise), leaving i on the character after the letter. For "%C3ab": c = 'C',
			// num = 3, i points at '3', and the loop's i++ lands on 'a'. Codes that take no digit
			// step i back by one.
			case '%':
				c = mss[++i];
				if ((mss.Length > i + 1) && (mss[i + 1] >= '0' && mss[i + 1] <= '9')) {
					num = (int)(mss[i + 1] - '0');
				} else {
					num = 0;
				}
				i++;

				switch (c) {
				// %v turns on alt_mode for the rest of this string, but only on a LOCONNECT pass;
				// later %l and %m codes then fill the local bup and mv values instead of app
				// state.
				case 'v':
					if (LOCONNECT != 0) {
						alt_mode = 1;
					}
					i--;
					break;
				// %@ records the screen position of a choice. Two positions share a row of
				// uin_posi: uin_cnt 3 writes row 1, columns 2 and 3. The x is the current x plus
				// the width of text not yet drawn, which is where the next character would go.
				case '@':
					if (put_cnt != 65534) {
						ofs_y = 0;
						int posi_idx = (app.uin_cnt & 1) * 2;
						app.uin_posi[app.uin_cnt / 2][posi_idx] = (short)(get_str_width(workstr) + x);
						app.uin_posi[app.uin_cnt / 2][posi_idx + 1] = (short)y;
						// When the row being started is app.sel_idx, text after this code is drawn
						// with attr 2.
						if (app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt / 2) {
							attr = 2;
						}
						app.uin_cnt++;
						// Reaching a choice sets app.scr_msg_put_cnt to app.scr_msg_cnt_max and
						// raises the local limit to 1980 characters, so the rest of the string is
						// drawn rather than revealed step by step.
						if (put_cnt < 65535) {
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							put_cnt = 1980;
						}
					}
					i--;
					break;
				// %~ consumes the three characters after its letter and does nothing else.
				case '~':
					i += 2;
					break;
				// %W appends app.code_put_work[num] as a number. %K stores the amount it added in
				// slot 0 or 1, so %W0 or %W1 after it shows that amount.
				case 'W':
					stb.Append(workstr);
					stb.Append(NumKeta(app, (int)app.code_put_work[num], keta));
					workstr = stb.ToString();
					stb.Length = 0;
					break;
				// %w appends app.code_put_work_str[num]. Digits 0 and 1 also move x left by half
				// the width of the whole pending run, centring it; digits 2 and 3 read slots 0 and
				// 1 without centring. %i fills slot 0 with an item name for items 93 and 94.
				case 'w':
					work = 0;
					if (num >= 2) {
						num -= 2;
						work = 1;
					}
					stb.Append(workstr);
					stb.Append(StrKeta(app, app.code_put_work_str[num], keta));
					workstr = stb.ToString();
					stb.Length = 0;
					if (work == 0) {
						x -= get_str_width(workstr) >> 1;
					}
					// While scr_hensu[318] is set the text takes the item colour chosen by %i, and
					// with a nonzero tbox_wep_idx the slot count of the weapon in the high byte of
					// scr_hensu[1750 + tbox_wep_idx - 1] places wep_option_draw; 3 slots draw at x
					// 480 - 2 * 60 = 360.
					if (app.scr_hensu[318] != 0 && put_cnt != 65534) {
						colorIdx = app.item_col_idx;
						if (app.tbox_wep_idx > 0) {
							num2 = get_wep_slot_num(app, (short)((app.scr_hensu[1750 + app.tbox_wep_idx - 1] >> 8) & 255));
							if (num2 > 0) {
								wep_option_draw(app, 480 - (num2 - 1) * 60, 360, (short)((app.scr_hensu[1750 + app.tbox_wep_idx - 1] >> 8) & 255), 3);
							}
						}
					}
					break;

				// %C switches colour. The run gathered so far is drawn first in the old colour, so
				// the new one applies only to what follows. A pending centred line from %G is
				// placed so a line of cur_msg_len pixels is centred on x 480, and centring ends.
				case 'C':
					if ((put_cnt != 65534) && (put_flg == 0) && (workstr.Length > 0)) {
						if (btn != 0) {
							x = 480 - app.cur_msg_len / 2;
							if ((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2)) {
								x = 480 - app.cur_msg_len / 2;
							}
							app.cur_msg_len = 0;
							btn = 0;
						}
						code_string_draw(app, workstr, x + put_ofs, y + ofs_y + put_ofs, colorIdx, btn, attr);
						x += get_str_width(workstr);
						workstr = RENTALIN.TEXT.no663;
					} else {
						if (btn != 0) {
							btn = 0;
							x = 480 - app.cur_msg_len / 2;
							// In a command pass with a choice layout, x comes from row uin_cnt_max
							// - 2 of sel_btn_pos_tbl: column 0, plus column 2 times the row index
							// uin_cnt / 2, plus half of column 1, minus cur_msg_len / 2 twice.
							// With fewer than two choice entries the 480-based x stays.
							if ((no_uin_put == 0) && (app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2)) {
								work = app.uin_cnt_max - 2;
								if (work >= 0) {
									x = sel_btn_pos_tbl[work, 0] + (app.uin_cnt / 2) * sel_btn_pos_tbl[work, 2] + (sel_btn_pos_tbl[work, 1] / 2) - app.cur_msg_len / 2 - app.cur_msg_len / 2;
								}
							}
							app.cur_msg_len = 0;
						}
					}

					// Digit 7 uses the item colour and icon chosen by %i: outside command passes
					// the icon app.item_col_idx2 is drawn 10 pixels right of x at scale
					// KEY_DIR_ANA_ALL (100 for pattern 365) and x moves on by KEY_DIR_31; an
					// item_col_idx2 of -1 draws no icon. Any other digit is the colour index
					// itself.
					if (num == 7) {
						if (put_cnt != 65534 && app.item_col_idx2 != -1) {
							work = KEY_DIR_ANA_ALL;
							if (app.item_col_idx2 == 365) {
								work = 100;
							}
							if (app.scr_hensu[318] == 0) {
								draw_ptn_sub(app, app.item_col_idx2, x + 10, y + ofs_y - 2 + 3, work, work, 0);
							} else {
								draw_ptn_sub(app, app.item_col_idx2, x + 10, y + ofs_y - 2 + 3, work, work, 0);
							}
							x += KEY_DIR_31;
						}
						colorIdx = app.item_col_idx;
					} else {
						colorIdx = num;
					}
					// Setting bit 15 makes every later character draw as soon as it is added, so
					// later colour and icon codes land at the exact character position.
					put_flg = 32768;
					break;
				// %Y flushes and ends centring like %C, then for digits 0 to 3 draws one of four
				// fixed icon patterns at y - 4 and advances x by KEY_DIR_31; other digits draw
				// nothing, and the colour is unchanged.
				case 'Y':
					if ((put_cnt != 65534) && (put_flg == 0) && (workstr.Length > 0)) {
						if (btn != 0) {
							x = 480 - app.cur_msg_len / 2;
							if ((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2)) {
								x = 480 - app.cur_msg_len / 2;
							}
							app.cur_msg_len = 0;
							btn = 0;
						}
						code_string_draw(app, workstr, x + put_ofs, y + ofs_y + put_ofs, colorIdx, btn, attr);
						x += get_str_width(workstr);
						workstr = RENTALIN.TEXT.no664;
					} else {
						if (btn != 0) {
							btn = 0;
							x = 480 - app.cur_msg_len / 2;
							if ((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2)) {
								work = app.uin_cnt_max - 2;
								if (work >= 0) {
									x = sel_btn_pos_tbl[work, 0] + (app.uin_cnt / 2) * sel_btn_pos_tbl[work, 2] + (sel_btn_pos_tbl[work, 1] / 2) - app.cur_msg_len / 2 - app.cur_msg_len / 2;
								}
							}
							app.cur_msg_len = 0;
						}
					}

					switch (num) {
					case 0:
						if (put_cnt != 65534) {
							draw_ptn_sub(app, 367, x, y + ofs_y - 4, 100, 100, 0);
							x += KEY_DIR_31;
						}
						break;
					case 1:
						if (put_cnt != 65534) {
							draw_ptn_sub(app, 366, x, y + ofs_y - 4, 100, 100, 0);
							x += KEY_DIR_31;
						}
						break;
					case 2:
						if (put_cnt != 65534) {
							draw_ptn_sub(app, 368, x, y + ofs_y - 4, 100, 100, 0);
							x += KEY_DIR_31;
						}
						break;
					case 3:
						if (put_cnt != 65534) {
							draw_ptn_sub(app, 365, x, y + ofs_y - 4, 100, 100, 0);
							x += KEY_DIR_31;
						}
						break;
					}
					put_flg = 32768;
					break;

				// %G starts a centred line: x is set to 480 and, with put_flg 0 and btn 1,
				// characters are held back until %C or %Y places the line using cur_msg_len. %G0
				// outside command passes also sets app.scr_msg_put_cnt to app.scr_msg_cnt_max.
				case 'G':
					x = 480;
					if ((app.scr_msg_disp_up_flg == 0) && (app.scr_msg_wait == 2)) {
						x = 480;
					}
					put_flg = 0;
					btn = 0x01;
					app.cur_center_flg = 1;
					if ((put_cnt < 65534) && (num == 0)) {
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
					}
					break;
				// %B flushes the pending run and makes the digit the attribute passed to
				// code_string_draw for what follows.
				case 'B':
					if ((put_cnt != 65534) && (put_flg == 0) && (workstr.Length > 0)) {
						code_string_draw(app, workstr, x + put_ofs, y + ofs_y + put_ofs, colorIdx, btn, attr);
						x += get_str_width(workstr);
						workstr = RENTALIN.TEXT.no665;
					}
					attr = num;
					put_flg = 32768;
					break;
				// %K(n,m) changes stored amounts once per message (app.mes_medal_flg) during a
				// command pass. With m = 0, n goes to the two-part value at scr_hensu 255/1249 and
				// to code_put_work[0]; with m nonzero, n goes to medal_add and code_put_work[1].
				case 'K':
					next_c = mss[i];
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						num = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no666, 0);
						num2 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no667, 0);
						i = app.str_num_idx - 1;
						if ((put_cnt >= 65534) && (app.mes_medal_flg == 0)) {
							if (num2 == 0) {
								work = 0;
								work += num;
								sint_add2(app, app.scr_hensu, 255, 1249, num);
								// A positive n is multiplied by the count of item 568 held and
								// added again: n = 10 holding 2 adds 10 + 20 = 30, which %W0 then
								// shows.
								if (num > 0 && get_have_item_num(app, 568, 1, 0) > 0) {
									work += num * get_have_item_num(app, 568, 1, 0);
									sint_add2(app, app.scr_hensu, 255, 1249, num * get_have_item_num(app, 568, 1, 0));
								}
								app.code_put_work[0] = work;
								// The two-part value is kept within 0 to 9999 after both
								// additions.
								if (sint_cmp2(app, app.scr_hensu, 255, 1249, 9999) >= 0) {
									sint_set2(app, app.scr_hensu, 255, 1249, 9999);
								} else if (sint_cmp2(app, app.scr_hensu, 255, 1249, 0) < 0) {
									sint_set2(app, app.scr_hensu, 255, 1249, 0);
								}
								// A negative n adds its size to scr_hensu 1007, capped at
								// 99999999.
								if (num < 0) {
									sint_add(app, app.scr_hensu, 1007, num * -1);
									if (sint_get(app, app.scr_hensu, 1007) > 99999999) {
										sint_set(app, app.scr_hensu, 1007, 99999999);
									}
								}
							} else {
								work = 0;
								work += num;
								app.code_put_work[1] = work;
								medal_add(app, num, 1);
							}
							app.mes_medal_flg = 1;
						}
					}
					break;
				// %D(f), %U(f), %F(f,v) and %f(f,v) write script flags: D sets flag f to 0, U to
				// 1, F to v, and f adds v to the current value. The arguments are always parsed so
				// i skips them, even when nothing is written.
				case 'D':
				case 'F':
				case 'U':
				case 'f':
					app.str_num_idx = i + 1;
					num2 = 0;
					if ((c == 'F') || (c == 'f')) {
						num = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no659, 0);
						num2 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no660, 0);
					} else {
						num = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no658, 0);
					}
					i = app.str_num_idx - 1;

					// Each flag code in a message owns the bit of app.mes_flg_bit at the position
					// app.mes_flg_cnt has reached; once written the bit is set and the counter
					// moves on, so a repeated scan of the message does not write it again.
					// chrMakChk is raised after every write.
					if ((put_cnt >= 65534) && ((app.mes_flg_bit & (1 << app.mes_flg_cnt)) == 0)) {
						if (c == 'U') {
							num2 = 1;
						} else if (c == 'f') {
							num2 = num2 + app.scr_flg[num];
						}
						scr_flg_set(app, num, num2);
						app.chrMakChk = true;
						app.mes_flg_bit = (app.mes_flg_bit | (1 << app.mes_flg_cnt));
						app.mes_flg_cnt++;
					}

					break;
				// %A(n,v) adds v to script variable n, clamped by hensu_min_max_chk; %H(n,v) sets
				// it to v. They keep their own bit mask and counter in the same way as the flag
				// codes.
				case 'A':
				case 'H':
					app.str_num_idx = i + 1;
					num = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no661, 0);
					num2 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no662, 0);
					i = app.str_num_idx - 1;
					if ((put_cnt >= 65534) && ((app.mes_hen_bit & (1 << app.mes_hen_cnt)) == 0)) {
						if (c == 'A') {
							num2 = num2 + app.scr_hensu[num];
							num2 = hensu_min_max_chk(num, num2);
						}
						scr_hensu_set(app, num, num2);
						app.chrMakChk = true;
						app.mes_hen_bit = (app.mes_hen_bit | (1 << app.mes_hen_cnt));
						app.mes_hen_cnt++;
					}
					break;

				// %h changes a portrait during command passes. changeBustupPosition reads a
				// position and a portrait number from the text after the code; -1 in either means
				// nothing was read and nothing changes.
				case 'h':
					if (put_cnt >= 65534) {
						num = num2 = -1;
						changeBustupPosition(app, menustr, i, ref num, ref num2, 0);
						if (num != -1 && num2 != -1) {
							// Position 3 clears every slot's face, mouth and tere values and is
							// honoured once until app.bup_all_clr_flg is reset; positions above 3
							// set tere_type for slot num - 4.
							if ((num != 3) || (app.bup_all_clr_flg == 0)) {
								if (num == 3) {
									for (work = 0; work < 3; work++) {
										app.face_type[work] = 0;
										app.mouth_type[work] = 0;
										app.tere_type[work] = 0;
									}
									app.bup_all_clr_flg = 1;
								} else {
									work = num;
									if (work > 3) {
										work -= 4;
									}
									app.face_type[work] = 0;
									app.mouth_type[work] = 0;
									app.tere_type[work] = 0;
								}

								if (num > 3) {
									num = num - 4;
									app.tere_type[num] = 1;
								}

								// bup_set runs only when the portrait really changes or all slots
								// are cleared. The same portrait again just marks a redraw through
								// cptDrw and, when the old portrait number is nonzero and below
								// KEY_DIR_11, makes that slot active.
								if ((num == 3) || (app.bupOldNum[num] != num2)) {
									bup_set(app, num2, num, -1);
									if (num == 3) {
										clearUpdateBustupPosition();
									}
								} else {
									app.cptDrw |= 0x0201;
									if ((app.bupOldNum[num] != 0) && (app.bupOldNum[num] < KEY_DIR_11)) {
										app.bup_active_pos = (short)num;
									}
								}
							}
						}
					}
					// Skips the three characters after the code letter whatever happened above.
					i += 2;
					break;
				// %l is the portrait code of LOCONNECT passes. It spans seven characters after the
				// letter: the part read by changeBustupPosition (mode 1 when alt_mode is on) and
				// two-digit face and mouth values at i + 3 and i + 5. Portrait number 99 clears
				// the portrait at the given position.
				case 'l':
					if (LOCONNECT != 0) {
						num = num2 = -1;
						if (alt_mode == 0) {
							changeBustupPosition(app, menustr, i, ref num, ref num2, 0);
						} else {
							changeBustupPosition(app, menustr, i, ref num, ref num2, 1);
						}
						if (num != -1 && num2 != -1) {
							if (num2 != 99) {
								if ((num != 3) || (app.bup_all_clr_flg == 0)) {
									// Without alt_mode, position 3 clears all five per-slot values
									// once; any other position clears its slot and loads the face
									// and mouth digits. Positions above 3 map to slot (num - 4) %
									// 3, so 4 to 6 reach slots 0 to 2 and 7 to 9 wrap round again.
									if (num == 3 && alt_mode == 0) {
										for (work = 0; work < 3; work++) {
											app.face_type[work] = 0;
											app.mouth_type[work] = 0;
											app.tere_type[work] = 0;
											app.face_sub_type[work] = 0;
											app.mouth_sub_type[work] = 0;
										}
										app.bup_all_clr_flg = 1;
									} else if (alt_mode == 0) {
										work = num;
										if (work > 3) {
											work -= 4;
											work = work % 3;
										}

										app.face_type[work] = 0;
										app.mouth_type[work] = 0;
										app.tere_type[work] = 0;
										app.face_sub_type[work] = 0;
										app.mouth_sub_type[work] = 0;

										if (num != 3) {
											app.face_type[work] = (sbyte)int.Parse(menustr.Substring(i + 3, 2));
											app.mouth_type[work] = (sbyte)int.Parse(menustr.Substring(i + 5, 2));
										}
									} else if (num != 3) {
										if (bup2_ofs_x != -1) {
											bup2_face = (sbyte)int.Parse(menustr.Substring(i + 3, 2));
											bup2_mouth = (sbyte)int.Parse(menustr.Substring(i + 5, 2));
										} else {
											bup_face = (sbyte)int.Parse(menustr.Substring(i + 3, 2));
											bup_mouth = (sbyte)int.Parse(menustr.Substring(i + 5, 2));
										}
									}
								}
							}

							// Clearing sets name_win_cod to 999, keeps the position in
							// next_clear_pos for the next %N to finish, and adds 2 to
							// not_flip_cnt.
							if (num2 == 99) {
								app.name_win_cod = 999;
								app.next_clear_pos = num;
								clearUpdateBustupPosition();
								bup_set(app, 99, num, -1);
								app.not_flip_cnt += 2;
							} else if (alt_mode != 0) {
								if (bup2_ofs_x == -1) {
									if (num > 3) {
										if (num >= 100) {
											bup_pos = num;
											bup_tere = 0;
											bup_face_sub = (sbyte)(bup_face / 10);
											bup_mouth_sub = (sbyte)(bup_mouth / 10);
											bup_face = bup_face % 10;
											bup_mouth = bup_mouth % 10;
										} else {
											num = num - 4;
											bup_pos = num;
											bup_tere = 0;
										}
										bup_no = num2;
									} else {
										bup_pos = num;
										bup_no = num2;
									}
									req_name_bust_up(app, name_code, bup_no, bup_pos, bup_face, bup_mouth, bup_tere, bup_face_sub, bup_mouth_sub, -1, -1, -1, -1, -1, -1);
								} else {
									req_name_bust_up(app, name_code, bup_no, bup_pos, bup_face, bup_mouth, bup_tere, bup_face_sub, bup_mouth_sub, bup2_face, bup2_ofs_x, bup2_ofs_y, bup2_mouth, bup2_draw_x, bup2_draw_y);
									bup2_ofs_x = bup2_ofs_y = -1;
									bup2_face = -1;
									bup2_draw_x = bup2_draw_y = -1;
									bup2_mouth = -1;
								}
							} else {
								// Outside alt_mode, positions 7 and up use slot num - 7 with
								// tere_type 2 and split face and mouth into tens and units the
								// same way; positions 4 to 6 use slot num - 4 with tere_type 1.
								if (num > 3) {
									if (num >= 7) {
										num -= 7;
										app.tere_type[num] = (sbyte)2;
										app.face_sub_type[num] = (sbyte)(app.face_type[num] / 10);
										app.mouth_sub_type[num] = (sbyte)(app.mouth_type[num] / 10);
										app.face_type[num] %= 10;
										app.mouth_type[num] %= 10;
									} else {
										num -= 4;
										app.tere_type[num] = (sbyte)1;
									}
								}

								// A new portrait in a slot is requested under name code
								// SYS_KEY_BUTTON_ON + portrait number and then set; position 3
								// instead clears the name window, unless a %N in this string
								// already set a portrait, and resets the tracked positions.
								if ((num == 3) || (app.bupOldNum[num] != num2)) {
									if (num != 3) {
										req_name_bust_up(app, SYS_KEY_BUTTON_ON + num2, num2, num, app.face_type[num], app.mouth_type[num],
											app.tere_type[num], app.face_sub_type[num], app.mouth_sub_type[num], -1, -1, -1, -1, -1, -1
										);
									} else {
										if (name_bust_set == 0) {
											app.name_win_cod = 999;
											if (app.not_flip_cnt < 2) {
												app.not_flip_cnt += 2;
											}
										}
										clearUpdateBustupPosition();
									}
									bup_set(app, num2, num, -1);
								} else {
									app.cptDrw |= 0x0201;
									if ((app.bupOldNum[num] != 0) && (app.bupOldNum[num] < KEY_DIR_11)) {
										app.bup_active_pos = (short)num;
									}
								}
							}
						}
					}

					// Steps over the seven characters after the letter whether or not anything was
					// applied.
					i += 6;
					break;
				// %E sets mode to 1, so the method returns 1. On a LOCONNECT pass with no effect
				// showing it calls efe_set with five parenthesised numbers or the fixed form of
				// one digit and four two-digit numbers: "%E102030405" gives efe_set(1, 2, 3, 4,
				// 5).
				case 'E': {
					mode = 1;
					next_c = mss[i];
					if (LOCONNECT != 0 && app.efe_draw_flg == 0) {
						if (next_c == '(') {
							app.str_num_idx = i + 1;
							int efe_no = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no668, 0);
							int efe_prm1 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no669, 0);
							int efe_prm2 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no670, 0);
							int efe_prm3 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no671, 0);
							int efe_prm4 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no672, 0);
							i = app.str_num_idx - 1;
							if ((put_cnt >= 65534)) {
								efe_set(app, efe_no, efe_prm1, efe_prm2, efe_prm3, efe_prm4);
							}
						} else {
							if ((put_cnt >= 65534)) {
								num = (int)int.Parse(mss.Substring(i, 1));
								efe_set(app, num, (int)int.Parse(mss.Substring(i + 1, 2)),
									(int)int.Parse(mss.Substring(i + 3, 2)), (int)int.Parse(mss.Substring(i + 5, 2)), (int)int.Parse(mss.Substring(i + 7, 2))
								);
							}
							i += 8;
						}
						// Afterwards an efe_draw_next_bg of 99 becomes 0 and one of 9 is replaced
						// by scr_hensu[1090].
						if (put_cnt >= 65534) {
							if (app.efe_draw_next_bg == 99) {
								app.efe_draw_next_bg = 0;
							} else if (app.efe_draw_next_bg == 9) {
								app.efe_draw_next_bg = app.scr_hensu[1090];
							}
						}
					} else {
						if ((put_cnt >= 65534) && ((app.efe_draw_flg & 128) == 0)) {
							disp_efe_ctrl(app);
							if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait != 0) {
								app.efe_draw_key_wait = 2;
							}
						}

						if (next_c == '(') {
							app.str_num_idx = i + 1;
							str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no673, 0);
							i = app.str_num_idx - 1;
						} else {
							i += 8;
						}
					}
					break;
				}
				// %e(no,x,y,_,lock) records a locked effect once per code position through
				// tefe_set_flg. An x or y of -1 takes the position saved in scr_hensu 265 and 266
				// by the player-position command of %c. The fourth value is read and ignored.
				case 'e': {
					mode = 1;
					next_c = mss[i];
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						int tefe_no = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no774, 0);
						int tefe_x = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no775, 0);
						int tefe_y = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no776, 0);
						str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no777, 0);
						int tefe_lock = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no778, 0);
						i = app.str_num_idx - 1;
						if (tefe_x == -1) {
							tefe_x = app.scr_hensu[265];
						}
						if (tefe_y == -1) {
							tefe_y = app.scr_hensu[266];
						}
						if ((put_cnt >= 65534) && ((app.tefe_set_flg & (1 << app.tefe_set_cnt)) == 0)) {
							// Number 9999 releases lock slot lock - 1: its effect is killed,
							// back_shake is reset and the slot goes back to -1. Any other number
							// stores app.battle_efe_idx in that slot when lock is above 0.
							if (tefe_no == 9999) {
								if (app.tefe_lock_tbl[tefe_lock - 1] >= 0) {
									efe_kill(app.tefe_lock_tbl[tefe_lock - 1]);
									shared_data.back_shake = 0;
									app.tefe_lock_tbl[tefe_lock - 1] = -1;
									app.tefe_lock_cnt--;
								}
							} else {
								if (tefe_lock > 0) {
									app.tefe_lock_tbl[tefe_lock - 1] = app.battle_efe_idx;
									app.tefe_lock_cnt++;
								}
							}
							app.tefe_set_flg = (app.tefe_set_flg | (1 << app.tefe_set_cnt));
							app.tefe_set_cnt++;
						}
					}
					break;
				}
				// %M plays sound from one digit for the kind and two for the number: "%M012" gives
				// 0 and 12. Number 97 only remembers Velroren.SndDrv.last_snd_no in scr_snd_memo and 96
				// plays that number. Kind 0 and the other kinds each play once per message through
				// their own request flag; kind 0 also adds 3 to not_flip_cnt when it is below 3.
				case 'M':
					if (put_cnt >= 65534) {
						num = (int)int.Parse(mss.Substring(i, 1));
						num2 = (int)int.Parse(mss.Substring(i + 1, 2));

						if (num2 == 97) {
							scr_snd_memo = Velroren.SndDrv.last_snd_no;
						} else {
							if (num2 == 96) {
								num2 = scr_snd_memo;
							}
							if (num == 0) {
								if (app.scr_bgm_req_flg == 0) {
									scr_snd_req(app, num, num2);
									if (app.not_flip_cnt < 3) {
										app.not_flip_cnt += 3;
									}
									app.scr_bgm_req_flg = 1;
								}
							} else {
								if (app.scr_snd_req_flg == 0) {
									scr_snd_req(app, num, num2);
									app.scr_snd_req_flg = 1;
								}
							}
						}
					}
					i += 2;
					break;
				// %N sets the speaker from three digits: "%N012" gives 12. name_code is kept even
				// when the rest is skipped, so later %l codes can pass it on; the rest runs only
				// in a command pass without alt_mode while msg_not_clr_cnt is 0.
				case 'N':
					if (put_cnt >= 65534) {
						num = (int)int.Parse(mss.Substring(i, 3));
						name_code = num;
						if (alt_mode == 0 && app.msg_not_clr_cnt == 0) {
							app.name_win_cod_old = 999;
							// A clear left by %l finishes here: when chk_name_bust_up finds no
							// portrait for this speaker at that position all slots are cleared,
							// otherwise only that position.
							if (app.next_clear_pos != -1) {
								if (chk_name_bust_up(app, name_code, app.next_clear_pos) == 0) {
									bup_set(app, 0, 3, -1);
								} else {
									bup_set(app, 0, 3, app.next_clear_pos);
								}
								app.next_clear_pos = -1;
							}
							// A new speaker updates name_win_cod and name_win_idx; codes below 4
							// become bup_active_num directly, other codes use KEY_DIR_SC_DN, and
							// 999 sets both to -1.
							if (app.name_win_cod != num) {
								app.name_kao_set_flg = 1;
								app.name_win_cod = (short)num;
								if (app.name_win_cod != 999) {
									app.name_win_idx = app.name_win_cod;
									if (app.name_win_cod < 4) {
										app.bup_active_num = app.name_win_cod;
									} else {
										app.bup_active_num = KEY_DIR_SC_DN;
									}
								} else {
									app.bup_active_num = -1;
									app.name_win_idx = -1;
								}
							}
							if ((app.name_win_cod == num) && (num == 999)) {
								app.name_win_idx = -1;
							}

							if (app.name_win_idx != -1 && app.name_win_idx != 999) {
								if (chk_name_bust_up(app, name_code, -1) == 0) {
									app.bup_active_on = 0;
									app.bup_active_alpha = 0;
								}
								work = 0;
								// scr_hensu[5863] is a one-shot override: 1204 reaches
								// set_name_bust_up as 12 and 4 and is then reset to -1. Without it
								// the portrait is only set when the speaker changed.
								if (app.scr_hensu[5863] != -1) {
									if ((work = set_name_bust_up(app, name_code, app.scr_hensu[5863] / 100, app.scr_hensu[5863] % 100)) != 0) {
										name_bust_set = 1;
									}
									app.scr_hensu[5863] = -1;
								} else if (app.name_kao_set_flg != 0) {
									if ((work = set_name_bust_up(app, name_code, -1, -1)) != 0) {
										name_bust_set = 1;
									}
								}
								// When set_name_bust_up returned 0 or 2, or was not called, a
								// speaker change adds 2 to not_flip_cnt if it was below 2.
								if (work == 2 || work == 0) {
									if (app.name_kao_set_flg != 0) {
										if (app.not_flip_cnt < 2) {
											app.not_flip_cnt += 2;
										}
									}
								}
								app.name_kao_set_flg = 0;
							}
						}
					}
					i += 2;
					break;
				// %i(kind,no[,count]) gives an item once per code position through item_set_flg;
				// the item number is item_base_tbl[kind] + no and count defaults to 1 when the
				// list ends after no. The short form takes a two-digit item number directly.
				case 'i': {
					next_c = mss[i];
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						int item_kind = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no674, 0);
						int item_no = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no675, 0);
						int item_cnt = 1;
						if (app.str_end_cod != ')') {
							item_cnt = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no676, 0);
						}
						i = app.str_num_idx - 1;
						if ((put_cnt >= 65534) && ((app.item_set_flg & (1 << app.item_set_cnt)) == 0)) {
							// Items 93 and 94 go to custom_sozai_add with 0 or 1 and put their
							// name in code_put_work_str[0] for %w0; other items go through
							// item_chk with app.item_chk_cnt, leaving its result in scr_flg[1].
							// The icon and colour for %C7 are set either way: colour 10 + kind, or
							// 11 for other items numbered 100 to 219.
							if ((item_base_tbl[item_kind] + item_no) == 93 || (item_base_tbl[item_kind] + item_no) == 94) {
								work = 0;
								if ((item_base_tbl[item_kind] + item_no) == 94) {
									work = 1;
								}
								custom_sozai_add(app, item_cnt, work);
								app.item_col_idx2 = item_icon_ptn_get(app, (item_base_tbl[item_kind] + item_no));
								app.item_col_idx = 10 + item_kind;
								app.code_put_work_str[0] = item_nam_tbl[(item_base_tbl[item_kind] + item_no)];
							} else {
								app.item_col_idx2 = item_icon_ptn_get(app, (item_base_tbl[item_kind] + item_no));
								app.item_col_idx = 10 + item_kind;
								if ((item_base_tbl[item_kind] + item_no) >= 100 && (item_base_tbl[item_kind] + item_no) < 220) {
									app.item_col_idx = 11;
								}
								app.item_chk_cnt = item_cnt;
								app.scr_flg[1] = (sbyte)item_chk(app, (int)(item_base_tbl[item_kind] + item_no), 1);
							}
							app.item_set_flg = (app.item_set_flg | (1 << app.item_set_cnt));
							app.item_set_cnt++;
						}
					} else {
						if ((put_cnt >= 65534) && ((app.item_set_flg & (1 << app.item_set_cnt)) == 0)) {
							num = int.Parse(mss.Substring(i, 2));
							app.scr_flg[1] = (sbyte)item_chk(app, num, 1);
							app.item_set_flg = (app.item_set_flg | (1 << app.item_set_cnt));
							app.item_set_cnt++;
						}
						i++;
					}
					break;
				}
				case 'I': {
					next_c = mss[i];
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						int item_kind = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no677, 0);
						int item_no = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no678, 0);
						int item_cnt = 1;
						if (app.str_end_cod != ')') {
							item_cnt = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no679, 0);
						}
						i = app.str_num_idx - 1;
						if ((put_cnt >= 65534) && ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0)) {
							app.item_col_idx2 = item_icon_ptn_get(app, (item_base_tbl[item_kind] + item_no));
							app.item_col_idx = 10 + item_kind;
							if ((item_base_tbl[item_kind] + item_no) >= 100 && (item_base_tbl[item_kind] + item_no) < 220) {
								del_have_wep_item2(app, (item_base_tbl[item_kind] + item_no));
							} else {
								app.item_chk_cnt = item_cnt;
								app.scr_flg[1] = (sbyte)item_chk(app, (int)(item_base_tbl[item_kind] + item_no), 0);
							}
							app.item_clr_flg = (app.item_clr_flg | (1 << app.item_clr_cnt));
							app.item_clr_cnt++;
						}
					} else {
						if ((put_cnt >= 65534)) {
							num = int.Parse(mss.Substring(i, 2));
							if ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0) {
								app.scr_flg[1] = (sbyte)item_chk(app, num, 0);
								app.item_clr_flg = (app.item_clr_flg | (1 << app.item_clr_cnt));
								app.item_clr_cnt++;
							}
						}
						i++;
					}
					break;
				}
				// %j(conditions:targets) chooses a jump target. It evaluates only in a command
				// pass while msg_if_jyoken is -1, so the first decision for the message stands.
				// Targets are stored in the app.msg_if_jmp_* arrays in the order written.
				case 'j': {
					app.str_num_idx = i + 1;
					app.str_end_cod = (char)0;
					int jmp_label = 0;
					int jmp_map = 0;
					int ng_idx = 0;
					int label_mode = 0;
					if ((put_cnt >= 65534) && (app.msg_if_jyoken == -1)) {
						app.msg_if_jmp_cnt = 0;
						// Reads one item at a time until the ')' terminator: conditions through
						// msg_cmd_get while label_mode is 0, then targets once a condition ends
						// with ':'.
						while (app.str_end_cod != ')') {
							if (label_mode == 0) {
								msg_cmd_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no680);
								// Each recognised condition sets ng_idx to 1 when it fails, and
								// ng_idx later selects target 0 when all conditions passed and
								// target 1 when any failed. Variable tests call hen_calc_chk on
								// the variable first.
								if (app.msg_num_cnt > 0) {
									int item_kind;
									int item_no;
									if (app.msg_cmd_str == RENTALIN.TEXT.no681) {
										if ((flg_chk_data_get(app, (int)app.msg_num[0], (int)app.msg_num[1]) & 0x0001) == 0) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no682) {
										if ((flg_chk_data_get(app, (int)app.msg_num[0], (int)app.msg_num[1]) & 0x0001) != 0) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no683) {
										if (flg_chk_data_get(app, (int)app.msg_num[0], (int)app.msg_num[1]) != ((int)app.msg_num[1])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no684) {
										if (flg_chk_data_get(app, (int)app.msg_num[0], (int)app.msg_num[1]) < ((int)app.msg_num[1])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no685) {
										if (flg_chk_data_get(app, (int)app.msg_num[0], (int)app.msg_num[1]) > ((int)app.msg_num[1])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no686) {
										hen_calc_chk(app, app.msg_num[0]);
										if (hensu_chk_data_get(app, (int)app.msg_num[0], (int)app.msg_num[1]) != ((int)app.msg_num[1])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no687) {
										hen_calc_chk(app, app.msg_num[0]);
										if (hensu_chk_data_get(app, (int)app.msg_num[0], (int)app.msg_num[1]) == ((int)app.msg_num[1])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no688) {
										hen_calc_chk(app, app.msg_num[0]);
										if (hensu_chk_data_get(app, (int)app.msg_num[0], (int)app.msg_num[1]) < ((int)app.msg_num[1])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no689) {
										hen_calc_chk(app, app.msg_num[0]);
										if (hensu_chk_data_get(app, (int)app.msg_num[0], (int)app.msg_num[1]) > ((int)app.msg_num[1])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no690) {
										hen_calc_chk(app, app.msg_num[0]);
										if (sint_bit_get(app, app.scr_hensu, (int)(app.msg_num[0]), (int)app.msg_num[1], (int)app.msg_num[2] + 1) == 0) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no691) {
										// Item conditions build the item number as
										// item_base_tbl[kind] + no, as %i does, and compare
										// against the count in msg_num[2].
										item_kind = app.msg_num[0];
										item_no = item_base_tbl[item_kind] + (int)app.msg_num[1];
										if (get_have_item_num(app, (short)item_no, 0, 0) != ((int)app.msg_num[2])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no692) {
										item_kind = app.msg_num[0];
										item_no = item_base_tbl[item_kind] + app.msg_num[1];
										if (get_have_item_num(app, (short)item_no, 0, 0) < ((int)app.msg_num[2])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no693) {
										item_kind = app.msg_num[0];
										item_no = item_base_tbl[item_kind] + app.msg_num[1];
										if (get_have_item_num(app, (short)item_no, 0, 0) > ((int)app.msg_num[2])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no694) {
										item_kind = app.msg_num[0];
										if (item_get(app, (int)item_base_tbl[item_kind] + app.msg_num[1]) != ((int)app.msg_num[2])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no695) {
										item_kind = app.msg_num[0];
										if (item_get(app, (int)item_base_tbl[item_kind] + app.msg_num[1]) < ((int)app.msg_num[2])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no696) {
										item_kind = app.msg_num[0];
										if (item_get(app, (int)item_base_tbl[item_kind] + app.msg_num[1]) > ((int)app.msg_num[2])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no697) {
										if (sint_get(app, app.scr_hensu, 308) != ((int)app.msg_num[0])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no698) {
										if (sint_get(app, app.scr_hensu, 308) < ((int)app.msg_num[0])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no699) {
										if (sint_get(app, app.scr_hensu, 308) > ((int)app.msg_num[0])) {
											ng_idx = 1;
										}
									} else if (app.msg_cmd_str == RENTALIN.TEXT.no700) {
										if (sint_bit_get(app, app.scr_hensu, 26409 + app.msg_num[0] * KEY_DIR_18, KEY_DIR_18, app.msg_num[1] + 1) == 0) {
											ng_idx = 1;
										}
									}
									if (app.str_end_cod == ':') {
										label_mode = 1;
									}
								}
							} else {
								// Each target is either a label in the current map
								// (scr_hensu[299]) or, when ',' follows the first value, map, x,
								// y, muki and label; a leading quote character marks the target in
								// msg_if_jmp_lavel_adr. Missing x, y and muki stay -1.
								app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
								if (menustr[app.str_num_idx] == (char)39) {
									app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
								}
								jmp_map = app.scr_hensu[299];
								jmp_label = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no701, 0);
								int jmp_x = -1;
								int jmp_y = -1;
								int jmp_muki = -1;
								if ((app.str_end_cod == (char)','))
								{
									jmp_map = jmp_label;
									jmp_x = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no702, 0);
									jmp_y = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no703, 0);
									jmp_muki = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no704, 0);
									jmp_label = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no705, 0);
								}

								app.msg_if_jmp_map[app.msg_if_jmp_cnt] = jmp_map;
								app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = jmp_label;
								app.msg_if_jmp_x[app.msg_if_jmp_cnt] = jmp_x;
								app.msg_if_jmp_y[app.msg_if_jmp_cnt] = jmp_y;
								app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = jmp_muki;

								app.msg_if_jmp_cnt++;
								// '#' closes a condition group. If its conditions passed and its
								// first target has a nonzero label, the rest of the list is
								// skipped and that target kept; otherwise everything is reset and
								// the next group is tried, so the first passing group wins.
								if (app.str_end_cod == '#') {
									if (ng_idx == 0) {
										if (app.msg_if_jmp_lavel[ng_idx] != 0) {
											str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no706, 0);
											app.msg_if_jmp_cnt = 1;
										} else {
											jmp_label = jmp_map = ng_idx = label_mode = 0;
											app.msg_if_jmp_cnt = 0;
										}
									} else {
										jmp_label = jmp_map = ng_idx = label_mode = 0;
										app.msg_if_jmp_cnt = 0;
									}
								}
							}
						}

						// With passing conditions and targets 5 and 9, msg_if_jyoken becomes 0,
						// selecting label 5; a failed condition selects label 9. With one target
						// and a failed condition, ng_idx 1 is not below the count and no jump is
						// set. A chosen label of 0 clears the count instead.
						if (ng_idx < app.msg_if_jmp_cnt) {
							if (app.msg_if_jmp_lavel[ng_idx] != 0) {
								app.msg_if_jyoken = ng_idx;
							} else {
								app.msg_if_jmp_cnt = 0;
							}
						}
					} else {
						// In every other case the list is still read to its end as above (conditions up
						// to ':', then targets, '#' starting the next group), unused, so none of it is drawn.
						while (app.str_end_cod != ')') {
							if (label_mode == 0) {
								msg_cmd_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no680);
								label_mode = (app.msg_num_cnt > 0 && app.str_end_cod == ':') ? 1 : 0;
							} else {
								str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no701, 0);
								if (app.str_end_cod == ',') {
									str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no702, 0);
									str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no703, 0);
									str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no704, 0);
									str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no705, 0);
								}
								label_mode = (app.str_end_cod == '#') ? 0 : 1;
							}
						}
					}
					i = app.str_num_idx - 1;
					break;
				}
				// %J, %R and %Z request a jump, the first one in a pass winning because
				// msg_jmp_flg must be 0. An 'H' right after '(' makes the label an index: it
				// becomes the low 16 bits of scr_hensu[label]. Without ',' the label is in the
				// current map; with it the first value is the map.
				case 'J':
				case 'R':
				case 'Z': {
					bool flip_goto = false;
					bool rand_flg_B = false;
					next_c = mss[i];
					if (i + 1 < mss.Length) {
						if (mss[i + 1] == 'H') {
							flip_goto = true;
							i++;
						}
					}
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						int jmp_map = app.scr_hensu[299];
						// A quote character before the label selects jump kind 3; otherwise R
						// gives 2 and J gives 1.
						if (menustr[app.str_num_idx] == (char)39) {
							rand_flg_B = true;
						}
						int jmp_label = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no709, 0);
						int jmp_x = -1;
						int jmp_y = -1;
						int jmp_muki = -1;

						if ((app.str_end_cod == (char)',')) {
							jmp_map = jmp_label;
							if (c != 'Z') {
								jmp_x = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no710, 0);
								jmp_y = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no711, 0);
								jmp_muki = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no712, 0);
								jmp_label = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no713, 0);
							} else {
								// For %Z the x and y after the map are optional: a result equal to
								// the -1 default passed in puts str_num_idx back, so the unread
								// text stays for the next read.
								int i_b = app.str_num_idx;
								jmp_x = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no714, -1);
								if (jmp_x == -1) {
									app.str_num_idx = i_b;
								} else {
									i_b = app.str_num_idx;
									jmp_y = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no715, -1);
									if (jmp_y == -1) {
										app.str_num_idx = i_b;
									}
								}
							}

						}
						i = app.str_num_idx - 1;
						if ((put_cnt >= 65534) && (app.msg_jmp_flg == 0)) {
							if (flip_goto) {
								jmp_label = app.scr_hensu[jmp_label] & 0x0000ffff;
							}
							// %Z sets jump kind 4 for label 0 and 5 otherwise, holds the message
							// with msg_not_clr_cnt = 1, raises a not_flip_cnt of 0 to 1 and sets
							// scr_msg_wait to 6. Its x replaces wk_scr_gosub_chr when given, or
							// always while wk_scr_gosub_cnt is negative; y goes to
							// wk_scr_gosub_ret_key.
							if (c == 'Z') {
								if (jmp_label == 0) {
									app.msg_jmp_flg = 4;
									app.msg_not_clr_cnt = 1;
									if (app.not_flip_cnt == 0) {
										app.not_flip_cnt++;
									}
								} else {
									app.msg_jmp_flg = 5;
									app.msg_not_clr_cnt = 1;
									if (app.not_flip_cnt == 0) {
										app.not_flip_cnt++;
									}
								}
								if (app.wk_scr_gosub_cnt < 0 || jmp_x != -1) {
									app.wk_scr_gosub_chr = jmp_x;
								}
								app.wk_scr_gosub_ret_key = jmp_y;
								app.msg_jmp_lavel = jmp_label;
								app.scr_msg_wait = 6;
							} else {
								if (rand_flg_B) {
									app.msg_jmp_flg = 3;
								} else if (c == 'R') {
									app.msg_jmp_flg = 2;
								} else {
									app.msg_jmp_flg = 1;
								}
								app.msg_jmp_lavel = jmp_label;
								app.msg_jmp_map = jmp_map;
								app.msg_jmp_x = jmp_x;
								app.msg_jmp_y = jmp_y;
								app.msg_jmp_muki = jmp_muki;
							}
						}
					}
					break;
				}
				// %c(cmd,cmd,...) runs named commands read one at a time by msg_cmd_get into
				// msg_cmd_str and msg_num. A command acts only in a command pass and only when it
				// carried at least one number; several guard themselves with per-message flags so
				// repeated scans apply them once.
				case 'c':
					app.str_num_idx = i + 1;
					app.str_end_cod = (char)0;
					while (app.str_end_cod != ')') {
						msg_cmd_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no716);
						if ((put_cnt >= 65534) && (app.msg_num_cnt > 0)) {
							if (app.msg_cmd_str == RENTALIN.TEXT.no717) {
								// Recomputes values for the party members in scr_hensu 269 to 274
								// once per message through scr_yad_flg. With one number every
								// member is processed; further numbers name the characters to
								// process, each of which must also be in the party.
								if (app.scr_yad_flg == 0) {
									if (app.msg_num_cnt == 1) {
										for (int n = 0; n < 6; n++) {
											int chr_no = app.scr_hensu[269 + n];
											if (chr_no >= 0) {
												sint_set2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no, chr_para_get(app, chr_no, 8, 0));
												app.scr_hensu[410 + chr_no] = (short)(app.scr_hensu[418 + chr_no] + app.scr_hensu[554 + chr_no] + app.scr_hensu[730 + chr_no] + get_uno_para(app, chr_no, 9, 0));
												app.scr_hensu[1040 + chr_no] &= unchecked((sbyte)16384);
												app.scr_hensu[800 + chr_no] = app.scr_hensu[792 + chr_no];
											}
										}
									} else {
										for (int k = 1; k < app.msg_num_cnt; k++) {
											for (int n = 0; n < 6; n++) {
												int chr_no = app.scr_hensu[269 + n];
												if (chr_no >= 0 && chr_no == app.msg_num[k]) {
													sint_set2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no, chr_para_get(app, chr_no, 8, 0));
													app.scr_hensu[410 + chr_no] = (short)(app.scr_hensu[418 + chr_no] + app.scr_hensu[554 + chr_no] + app.scr_hensu[730 + chr_no] + get_uno_para(app, chr_no, 9, 0));
													app.scr_hensu[1040 + chr_no] &= unchecked((sbyte)16384);
													app.scr_hensu[800 + chr_no] = app.scr_hensu[792 + chr_no];
												}
											}
										}
									}
									app.scr_yad_flg = 1;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no718) {
								// Each image-effect command wraps the matching Unity Standard
								// Assets component returned by GetCamera, initialises it with the
								// whole msg_num array and adds it to ImageEffect._list.
								Twirl effect = new Twirl();
								effect.effect = GetCamera<UnityStandardAssets.ImageEffects.Twirl>();
								effect.Init(app.msg_num);
								ImageEffect._list.Add(effect);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no719) {
								Vortex effect = new Vortex();
								effect.effect = GetCamera<UnityStandardAssets.ImageEffects.Vortex>();
								effect.Init(app.msg_num);
								ImageEffect._list.Add(effect);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no720) {
								Vignette effect = new Vignette();
								effect.effect = GetCamera<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
								effect.Init(app.msg_num);
								ImageEffect._list.Add(effect);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no721) {
								SepiaTone effect = new SepiaTone();
								effect.effect = GetCamera<UnityStandardAssets.ImageEffects.SepiaTone>();
								effect.Init(app.msg_num);
								ImageEffect._list.Add(effect);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no722) {
								Bloom effect = new Bloom();
								effect.effect = GetCamera<UnityStandardAssets.ImageEffects.Bloom>();
								effect.Init(app.msg_num);
								ImageEffect._list.Add(effect);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no723 && LOCONNECT != 0) {
								// 2D画像: put once, on the page's first pass (LOCONNECT, as %E starts its effect), not again by
								// each pass that drives the page.
								draw_2d_req_init(app);
								// The picture is placed relative to the screen centre: offset
								// (-100, 50) on a 1280x720 screen gives (540, 410). Draw mode 0 is
								// replaced by 2.
								draw_2d_req(app, (int)app.msg_num[0], (int)app.msg_num[1] + Screen.width / 2, (int)app.msg_num[2] + Screen.height / 2);
								int draw_mode = (int)app.msg_num[3];
								if (draw_mode == 0) { draw_mode = 2; }
								draw_2d_req_draw_sub(app, draw_mode);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no724) {
								// The board is created only while scr_hensu[2178] is below 19602, on the page's first pass
								// (LOCONNECT, as no723), not again by each pass that drives the page.
								// The break leaves the command loop, so commands written after
								// this one are not read and ace_soubi_hensu_chk is not called for
								// it; i still moves to str_num_idx.
								if (LOCONNECT != 0 && app.scr_hensu[2178] < 19602) {
									Debug.Log("BOARD="+app.msg_num[0]);
									CreateGrowthBoard(app, app.msg_num[0], false);
								}
								break;
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no725) {
								// 戦闘不能解除
								for (int n = 0; n < 6; n++) {
									// Finds the party slot holding character msg_num[0] and zeroes
									// scr_hensu[1040 + character]; the index is the character
									// number, not the slot number.
									if (app.scr_hensu[269 + n] == app.msg_num[0]) {
										app.scr_hensu[1040 + app.scr_hensu[269 + n]] = (sbyte)0;
										break;
									}
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no726) {
								// 仲間を外す
								int n;
								// Removes character msg_num[0] from the party: later slots shift
								// down one place and the last becomes -1, so party 2, 5, 7 without
								// 5 becomes 2, 7, -1.
								for (n = 0; n < 6; n++) {
									if (app.scr_hensu[269 + n] == app.msg_num[0]) {
										break;
									}
								}
								if (n < 6) {
									int m;
									for (m = n; m < (6 - 1); m++) {
										app.scr_hensu[269 + m] = app.scr_hensu[269 + m + 1];
									}
									app.scr_hensu[269 + m] = -1;
									// When every member in the first four slots has a two-part
									// value at scr_hensu 394/1115 of 0 or less, the first member's
									// value is set to 1.
									int down_cnt = 0;
									for (n = 0; n < 4; n++) {
										if (app.scr_hensu[269 + n] < 0) {
											break;
										}
										if (sint_get2(app, app.scr_hensu, 394 + app.scr_hensu[269 + n], 1115 + app.scr_hensu[269 + n]) <= 0) {
											down_cnt++;
										}
									}
									if (n == down_cnt) {
										sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269], 1115 + app.scr_hensu[269], 1);
									}
								}
								move_spd_up_chk(app);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no727) {
								// 仲間
								int n;
								// Adds character msg_num[0] in the first empty slot. n is forced
								// to 6 when the character is already in the party and also reaches
								// 6 when all six slots are full, so nothing is added in either
								// case.
								for (n = 0; n < 6; n++) {
									if (app.scr_hensu[269 + n] == app.msg_num[0]) {
										n = 6;
										break;
									}
									if (app.scr_hensu[269 + n] < 0) {
										break;
									}
								}
								if (n < 6) {
									app.scr_hensu[269 + n] = (short)(app.msg_num[0]);
									for (n = 0; n < 4; n++) {
										// For each of the four equipment entries in soubi_idx_tbl,
										// an equipped item with a held count above 99 goes through
										// item_chk with mode 0.
										if (app.scr_hensu[soubi_idx_tbl[n] + app.msg_num[0]] >= 0 && get_have_item_num(app, app.scr_hensu[soubi_idx_tbl[n] + app.msg_num[0]], 0, 0) > 99) {
											item_chk(app, app.scr_hensu[soubi_idx_tbl[n] + app.msg_num[0]], 0);
										}
									}
								}
								move_spd_up_chk(app);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no728) {
								// Argument 0 saves the party list and each member's scr_hensu[538
								// + character] value into scr_flg from KEY_DIR_27 and
								// KEY_DIR_ASTER, plus scr_hensu[1000] into [1072]; argument 1
								// restores them.
								if (app.msg_num[0] == 0) {
									for (int n = 0; n < 6; n++) {
										app.scr_flg[KEY_DIR_27 + n] = (sbyte)app.scr_hensu[269 + n];
										if (app.scr_hensu[269 + n] >= 0) {
											app.scr_flg[KEY_DIR_ASTER + n] = (sbyte)app.scr_hensu[538 + app.scr_hensu[269 + n]];
										}
									}
									app.scr_hensu[1072] = app.scr_hensu[1000];
								} else if (app.msg_num[0] == 1) {
									for (int n = 0; n < 6; n++) {
										app.scr_hensu[269 + n] = app.scr_flg[KEY_DIR_27 + n];
										if (app.scr_hensu[269 + n] >= 0) {
											app.scr_hensu[538 + app.scr_hensu[269 + n]] = app.scr_flg[KEY_DIR_ASTER + n];
										}
									}
									app.scr_hensu[1000] = app.scr_hensu[1072];
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no729) {
								// 99 leaves image_ptn[1] unchanged, characters below 8 use their
								// own pattern and any other value uses the first party member's.
								if (app.msg_num[0] == 99) {
								} else if (app.msg_num[0] < 8) {
									app.image_ptn[1] = get_ply_ptn(app, (int)app.msg_num[0]);
								} else {
									app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no730) {
								// the shifting of player locate

								if (app.scr_flg[KEY_DIR_SC_DN] != (sbyte)app.msg_num[0]) {
									// Toggles the camera target only when scr_flg[KEY_DIR_SC_DN]
									// differs from the argument. Detaching copies the target's
									// position into view_x and view_y at 60 units per world unit
									// (x 12.5 gives 750), moves object 9999 there and targets it;
									// attaching returns the target to the player.
									if (app.scr_flg[KEY_DIR_SC_DN] == 0) {
										app.scr_flg[KEY_DIR_SC_DN] = 1;
										Vector3 objptr = FieldManager.ObjectPosGet(FieldManager.GetCameraTarget());
										short view_pos = (short)(objptr.x * 60f);
										app.view_object_x = view_pos;
										app.view_x = view_pos;
										view_pos = (short)(objptr.z * 60f);
										app.view_object_y = view_pos;
										app.view_y = view_pos;
										FieldManager.ObjectPosSet(9999, app.view_x / 60f, objptr.y, app.view_y / 60f, 0f, 0f);
										FieldManager.SetCameraTarget(9999, 1f);
									} else {
										app.scr_flg[KEY_DIR_SC_DN] = 0;
										FieldManager.SetCameraTarget(app.plyIdx, 1f);
									}
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no731) {
								int view_idx = 0;
								if ((app.msg_num_cnt >= 2)) {
									view_idx = (int)app.msg_num[1];
								}
								// View view_idx (0 by default) follows character msg_num[0]: the
								// scroll base for that character is stored for the view and scroll
								// limits are reset from the map minimum and maximum. Nothing
								// happens when the view already follows that character.
								if (app.scr_hensu[291 + view_idx] != (short)app.msg_num[0]) {
									int chr_no = (int)app.msg_num[0];
									scroll_base_pos_get(app, app.gchr_x[chr_no], app.gchr_y[chr_no]);
									app.v2_scr_x[view_idx] = app.scr_x;
									app.v2_scr_y[view_idx] = app.scr_y;
									app.v2_mini_scr_x[view_idx] = app.mini_scr_x;
									app.v2_mini_scr_y[view_idx] = app.mini_scr_y;
									app.scr_hensu[291 + view_idx] = (short)chr_no;

									v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no732) {
								// Sets the level at scr_hensu[738 + character] for characters
								// below 8. Mode 0 adds msg_num[2] to the highest party level, only
								// when that is above the character's own and the sum still is: own
								// 10, party best 15, value -2 gives 13. The result is capped at
								// 98.
								if (app.msg_num[0] < 8) {
									int new_lv = (int)app.msg_num[2];
									if (app.msg_num[1] == 0) {
										int max_lv = app.scr_hensu[738 + (int)app.msg_num[0]];
										for (int n = 0; n < 6; n++) {
											if (app.scr_hensu[269 + n] >= 0 && max_lv < app.scr_hensu[738 + app.scr_hensu[269 + n]]) {
												max_lv = app.scr_hensu[738 + app.scr_hensu[269 + n]];
											}
										}

										if (max_lv > app.scr_hensu[738 + (int)app.msg_num[0]]) {
											max_lv = max_lv + new_lv;
											if (max_lv <= app.scr_hensu[738 + (int)app.msg_num[0]]) {
												max_lv = -1;
											} else if (max_lv >= 98) {
												max_lv = 98;
											}
											new_lv = max_lv;
										} else {
											new_lv = -1;
										}

									} else if (app.msg_num[1] == 1) {
										// Mode 1 copies the level of character msg_num[2] but
										// never lowers the level; any other mode uses msg_num[2]
										// directly.
										new_lv = app.scr_hensu[738 + new_lv];
										if (new_lv < app.scr_hensu[738 + (int)app.msg_num[0]]) {
											new_lv = -1;
										}
									}
									// A new level of -1 skips the update. After an update
									// lvup_dat_set runs and bskill_master_chk receives the
									// character's party slot, or 6 when the character is not in
									// the party.
									if (new_lv >= 0) {
										app.scr_hensu[738 + (int)app.msg_num[0]] = (short)new_lv;
										lvup_dat_set(app, (int)app.msg_num[0], 2);
										int n;
										for (n = 0; n < 6; n++) {
											if (app.scr_hensu[269 + n] == ((int)app.msg_num[0])) {
												break;
											}
										}
										bskill_master_chk(app, n, 1);
									}
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no733) {
								app.yad_plate_flg = (sbyte)app.msg_num[0];
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no734) {
								if (app.scr_msg_disp_up_flg != app.msg_num[0]) {
									app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no735) {
								sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 1);
								// The notice is asked for once, on the page's first pass (LOCONNECT).
								if (LOCONNECT != 0) {
									story_notify_req(app, RENTALIN.TEXT.no736, RENTALIN.TEXT.no737);
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no738) {
								// Copies all 7000 flags and 27656 variables into mem_flg and
								// mem_hensu once per message through mes_clear_save_flg, then
								// edits only the copy: totals are recomputed for the first four
								// characters and fixed values and a player position are written.
								// scr_flg and scr_hensu are left as they are.
								if (app.mes_clear_save_flg == 0) {
									for (int n = 0; n < 7000; n++) {
										app.mem_flg[n] = app.scr_flg[n];
									}
									for (int n = 0; n < 27656; n++) {
										app.mem_hensu[n] = app.scr_hensu[n];
									}
									for (int n = 0; n < 4; n++) {
										sint_set2(app, app.mem_hensu, 394 + n, 1115 + n, sint_get2(app, app.mem_hensu, 402 + n, 1123 + n) + sint_get2(app, app.mem_hensu, 546 + n, 1131 + n) + sint_get2(app, app.mem_hensu, 722 + n, 1139 + n) + get_uno_para(app, n, 8, 0));
										app.mem_hensu[410 + n] = (short)(app.mem_hensu[418 + n] + app.mem_hensu[554 + n] + app.mem_hensu[730 + n] + get_uno_para(app, n, 9, 0));
										app.mem_hensu[1040 + n] &= unchecked((sbyte)16384);
									}
									app.mem_hensu[3] = 0;
									app.mem_hensu[0] = 0;
									app.mem_hensu[2] = 0;
									app.mem_flg[KEY_DIR_22] = 0;
									app.mem_hensu[10] = 200;
									app.mem_hensu[11] = 200;
									app.mem_hensu[7] = 1;
									player_pos_hensu_set(app, app.mem_hensu, (short)780, (short)4920, (short)1);
									app.mem_hensu[90] = 1;
									app.mem_hensu[KEY_DIR_MAX] = 1;
									app.mes_clear_save_flg = 1;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no739) {
								// The same snapshot with another fixed player position and no
								// per-character totals; it shares mes_clear_save_flg, so only the
								// first of the two in a message runs.
								if (app.mes_clear_save_flg == 0) {
									for (int n = 0; n < 7000; n++) {
										app.mem_flg[n] = app.scr_flg[n];
									}
									for (int n = 0; n < 27656; n++) {
										app.mem_hensu[n] = app.scr_hensu[n];
									}
									app.mem_hensu[3] = 0;
									app.mem_hensu[0] = 0;
									app.mem_hensu[2] = 0;
									app.mem_flg[KEY_DIR_22] = 0;
									app.mem_hensu[10] = 200;
									app.mem_hensu[11] = 200;
									app.mem_hensu[7] = 1;
									player_pos_hensu_set(app, app.mem_hensu, (short)1620, (short)1380, (short)0);
									app.mes_clear_save_flg = 1;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no740) {
								// Acts only while the bit for entry msg_num[1] of character
								// msg_num[0] is clear: the value at 26665 + character * 110 +
								// entry becomes get_skill_num(...) + 1 and the bit is set, so
								// repeating the command changes nothing.
								if (sint_bit_get(app, app.scr_hensu, 26409 + app.msg_num[0] * KEY_DIR_18, KEY_DIR_18, app.msg_num[1] + 1) == 0) {
									app.scr_hensu[26665 + app.msg_num[0] * 110 + app.msg_num[1]] = (short)(get_skill_num(app, app.msg_num[0]) + 1);
									sint_bit_set(app, app.scr_hensu, 26409 + app.msg_num[0] * KEY_DIR_18, KEY_DIR_18, app.msg_num[1] + 1, 1);
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no741) {
								int chr_no = (int)app.msg_num[0];
								if (chr_no < 8) {
									int item_no = (int)app.msg_num[2];
									int item_kind = (int)app.msg_num[1];
									int slot = -1;
									// Kinds 1 to 4 map to equipment slots 0 to 3 and kind 8 to
									// slot 4 using the item table of kind 4; other kinds are
									// ignored. Item 9999 is passed as the third argument with -1
									// as the item, otherwise item_base_tbl[kind] + no is equipped.
									if (item_kind == 1) {
										slot = 0;
									} else if (item_kind == 2) {
										slot = 1;
									} else if (item_kind == 3) {
										slot = 2;
									} else if (item_kind == 4) {
										slot = 3;
									} else if (item_kind == 8) {
										slot = 4;
										item_kind = 4;
									}
									if (slot != -1) {
										if (item_no != 9999) {
											item_no = item_base_tbl[item_kind] + (int)app.msg_num[2];
											item_soubi(app, slot, -1, chr_no, item_no, 0);
										} else {
											item_soubi(app, slot, item_no, chr_no, -1, 0);
										}
									}
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no742) {
								app.scr_msg_up_flg = 1;
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no743) {
								jinkei_set(app, app.msg_num[0]);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no744) {
								// Applies when the mode in msg_num[0] changes, or when a nonzero
								// mode comes with a different scr_hensu 262 value or, with at
								// least two numbers, a different alpha. Every applied change first
								// clears data_FlgHalfDrawAlphaWait.
								if ((app.scr_flg[KEY_DIR_MAX] != app.msg_num[0])
									|| (app.msg_num_cnt >= 2 && app.msg_num[0] >= 1 && (
										sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0
										|| app.scr_flg[USER_KEY_BUTTON_MAX] != app.msg_num[2]
										))
									|| (app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0)) {
									app.data_FlgHalfDrawAlphaWait = 0;
									app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
									if (app.scr_flg[KEY_DIR_MAX] != 0) {
										sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
										// With three numbers the alpha is set and clamped to
										// 0..100. With five it fades from that alpha to msg_num[3]
										// over msg_num[4] steps in fixed point shifted by
										// KEY_DIR_SC_UP: 20 to 80 over 30 steps adds (60 << shift)
										// / 30, i.e. 2 << shift, per step. A step count of 0 or
										// less leaves the wait at 0.
										if (app.msg_num_cnt > 2) {
											app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.msg_num[2];
											if (app.scr_flg[USER_KEY_BUTTON_MAX] < 0) {
												app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)0;
											} else if (app.scr_flg[USER_KEY_BUTTON_MAX] > 100) {
												app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)100;
											}
											app.data_FlgHalfDrawAlphaObj = (int)app.scr_flg[USER_KEY_BUTTON_MAX];
											if (app.msg_num_cnt > 4) {
												app.data_FlgHalfDrawAlphaWork = (int)app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP;
												app.data_FlgHalfDrawAlphaObj = (int)app.msg_num[3];
												if (app.data_FlgHalfDrawAlphaObj < 0) {
													app.data_FlgHalfDrawAlphaObj = 0;
												} else if (app.data_FlgHalfDrawAlphaObj > 100) {
													app.data_FlgHalfDrawAlphaObj = 100;
												}
												app.data_FlgHalfDrawAlphaAdd =
													(app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP) - app.data_FlgHalfDrawAlphaWork;
												app.data_FlgHalfDrawAlphaWait = (int)app.msg_num[4];
												if (app.data_FlgHalfDrawAlphaWait > 0) {
													app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
												} else {
													app.data_FlgHalfDrawAlphaWait = 0;
												}
											}
										} else {
											// Without an alpha value, mode 1 uses KEY_DIR_ANA_ALL
											// and other modes 100.
											if (app.scr_flg[KEY_DIR_MAX] == 1) {
												app.scr_flg[USER_KEY_BUTTON_MAX] = KEY_DIR_ANA_ALL;
											} else {
												app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)100;
											}
										}
									} else {
										// Mode 0 with a positive step count fades the current
										// alpha to 0 over that many steps and keeps the mode at 1
										// meanwhile; 0 or less only clears the wait.
										if (app.msg_num_cnt > 1) {
											app.data_FlgHalfDrawAlphaWait = (int)app.msg_num[1];
											if (app.data_FlgHalfDrawAlphaWait > 0) {
												app.data_FlgHalfDrawAlphaWork = ((int)app.scr_flg[USER_KEY_BUTTON_MAX] & 0x00ff) << KEY_DIR_SC_UP;
												app.data_FlgHalfDrawAlphaObj = 0;
												app.data_FlgHalfDrawAlphaAdd =
													(-app.data_FlgHalfDrawAlphaWork) / app.data_FlgHalfDrawAlphaWait;
												app.scr_flg[KEY_DIR_MAX] = (sbyte)1;
											} else {
												app.data_FlgHalfDrawAlphaWait = 0;
											}
										}
									}
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no745) {
								// WinAddRev
								if (app.scr_msg_win_put_flg != app.msg_num[0]) {
									app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no746) {
								// Turning the flag on sets not_flip_cnt to 2, and while it stays
								// on every scan sets scr_msg_put_cnt to scr_msg_cnt_max.
								if (app.scr_msg_shop_msg_flg != ((sbyte)app.msg_num[0])) {
									app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
									if (app.scr_msg_shop_msg_flg != 0) {
										app.not_flip_cnt = 2;
									}
								}
								if (app.scr_msg_shop_msg_flg != 0) {
									app.scr_msg_put_cnt = app.scr_msg_cnt_max;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no747) {
								if (app.scr_hensu[1088] != ((int)app.msg_num[0])) {
									app.scr_hensu[1088] = (short)app.msg_num[0];
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no748) {
								if (app.scr_hensu[1089] != ((int)app.msg_num[0])) {
									app.scr_hensu[1089] = (short)app.msg_num[0];
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no749) {
								if (app.scr_hensu[268] != ((int)app.msg_num[0])) {
									app.scr_hensu[268] = (short)app.msg_num[0];
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no750) {
								// map ride
								if (app.scr_flg[KEY_DIR_23] != 0) {
									// Places the vehicle chosen by scr_flg[KEY_DIR_23] at the
									// player's position and direction: 1 uses object 1 and
									// scr_hensu 253/254, 2 uses object 2 and 93/94 and resets
									// air_ship_ofy, any other value uses 95/96 with a fixed
									// direction 2. The request is then cleared and the player
									// image refreshed.
									short ride_pos;
									switch (app.scr_flg[KEY_DIR_23]) {
									case 1: // ship
										app.scr_flg[KEY_SENSOR_INIT] = 1;
										app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
										ride_pos = app.gchr_x[app.plyIdx];
										app.gchr_x[1] = ride_pos;
										app.scr_hensu[253] = ride_pos;
										ride_pos = app.gchr_y[app.plyIdx];
										app.gchr_y[1] = ride_pos;
										app.scr_hensu[254] = ride_pos;
										world_flg_ride_map_set(app, 1, 1);
										world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
										world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
										world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
										break;
									case 2: // airship
										app.air_ship_ofy = 0;
										app.scr_flg[58] = 1;
										app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
										ride_pos = app.gchr_x[app.plyIdx];
										app.gchr_x[2] = ride_pos;
										app.scr_hensu[93] = ride_pos;
										ride_pos = app.gchr_y[app.plyIdx];
										app.gchr_y[2] = ride_pos;
										app.scr_hensu[94] = ride_pos;
										if (FieldManager.MapObject != null) {
											FieldManager.ObjectPosSet(2, app.gchr_x[2] / 60f, 9999f, ride_pos / 60f, 9999f);
										}
										world_flg_ride_map_set(app, 2, 1);
										world_ride_pos_set(app, 1, 0, app.scr_hensu[93]);
										world_ride_pos_set(app, 1, 1, app.scr_hensu[94]);
										world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
										break;
									default: // akuma no airship
										app.scr_flg[65] = 1;
										app.scr_flg[KEY_DIR_17] = 2;
										app.scr_hensu[95] = app.gchr_x[app.plyIdx];
										app.scr_hensu[96] = app.gchr_y[app.plyIdx];
										world_flg_ride_map_set(app, 3, 1);
										world_ride_pos_set(app, 2, 0, app.scr_hensu[95]);
										world_ride_pos_set(app, 2, 1, app.scr_hensu[96]);
										world_ride_pos_set(app, 2, 2, app.scr_flg[KEY_DIR_17]);
										break;
									}
									app.scr_flg[KEY_DIR_23] = (sbyte)0;
									app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
									app.chrMakChk = true;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no751) {
								// Sets fuk values for one character once per code position;
								// gchr_idx_chg maps the number first and results of 200 or more
								// are skipped, though the bit is still set.
								if ((app.mes_fuki_bit & (1 << app.mes_fuki_cnt)) == 0) {
									int chr_no = (int)app.msg_num[0];
									chr_no = gchr_idx_chg(app, chr_no);
									if (chr_no < 200) {
										app.gchr_fuk[chr_no] = (sbyte)app.msg_num[1];
										app.gchr_fuk_mode[chr_no] = (sbyte)app.msg_num[2];
										app.gchr_fuk_move_cnt[chr_no] = KEY_DIR_SC_UP;
									}
									app.mes_fuki_bit = (app.mes_fuki_bit | (1 << app.mes_fuki_cnt));
									app.mes_fuki_cnt++;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no752) {
								// Stops a running scripted move: clears move_aft_eve when it names
								// the character, snaps its object x and y to its current x and y,
								// and resets raised z values.
								if (app.move_chr_cnt > 0 && move_chr_chk(app, (int)app.msg_num[0]) != -1) {
									if (app.move_aft_eve == ((int)app.msg_num[0])) {
										app.move_aft_eve = -1;
									}
									move_chr_kill(app, (int)app.msg_num[0]);
									if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]]) {
										app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
									}
									if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]]) {
										app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
									}
									if (app.gchr_old_z[app.msg_num[0]] != 0) {
										app.gchr_old_z[app.msg_num[0]] = (sbyte)0;
										app.gchr_z[app.msg_num[0]] = (sbyte)0;
										app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
									}
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no753) {
								// Adds or removes a character from mov_yuka control only when its
								// state differs, so repeating the command changes nothing.
								if (mov_yuka_ctrl_idx_get(app, (int)app.msg_num[0]) == -1) {
									mov_yuka_ctrl_chr_set(app, (int)app.msg_num[0]);
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no754) {
								if (mov_yuka_ctrl_idx_get(app, (int)app.msg_num[0]) != -1) {
									mov_yuka_ctrl_chr_clr(app, (int)app.msg_num[0]);
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no755) {
								// An x above 240 sets scr_msg_fuki_cancel_flg; 240 or less clears
								// it and stores the x.
								if (((int)app.msg_num[0]) > 240) {
									app.scr_msg_fuki_cancel_flg = 1;
								} else {
									app.scr_msg_fuki_cancel_flg = 0;
									app.scr_msg_fuki_pos_x = (short)(app.msg_num[0]);
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no756) {
								// MoveIdxChgChr
								app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no757) {
								// MoveImageNumSet
								int chr_no = (int)app.msg_num[0];
								int image_no = (int)app.msg_num[1];
								if (app.gchr_image_num[chr_no] != image_no) {
									app.gchr_image_num[chr_no] = (sbyte)image_no;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no758) {
								// get kakin_point
								if (app.mes_kakin_point_flg == 0) {
									// Adds to kakin_hensu[0], capped at 99999, saves the array
									// through data_idx_save_short and refreshes. This, the
									// stat_add_set, party_dmg, map_skybox_set and ambient-light
									// commands share mes_kakin_point_flg, so only the first of
									// them in a message acts.
									sint_add(app, app.kakin_hensu, 0, app.msg_num[0]);
									if (sint_get(app, app.kakin_hensu, 0) >= 99999) {
										sint_set(app, app.kakin_hensu, 0, 99999);
									}
									data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
									kakin_point_update(app);
									app.mes_kakin_point_flg = 1;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no759 || app.msg_cmd_str == RENTALIN.TEXT.no760) {
								//　条件に合致してFlgかHenに-を代入
								if ((app.mes_flg_hen_rnd_bit & (0x00000001 << app.mes_flg_hen_rnd_cnt)) == 0) {
									// flg_hen_rnd_set runs once per code position through
									// mes_flg_hen_rnd_bit; a nonzero fourth number also raises
									// chrMakChk.
									flg_hen_rnd_set(app, app.msg_cmd_str == RENTALIN.TEXT.no761 ? 0 : -1,
										app.msg_num[0], app.msg_num[1], app.msg_num[2]
									);
									if (app.msg_num[3] != 0) {
										app.chrMakChk = true;
									}
									app.mes_flg_hen_rnd_bit =
										app.mes_flg_hen_rnd_bit | (0x00000001 << app.mes_flg_hen_rnd_cnt);
									app.mes_flg_hen_rnd_cnt++;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no762) {
								//　エンカウンター初期化
								if (app.encounter_init_flg == 0) {
									app.encounter_init_flg = 1;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no763) {
								//　adv eve rewrite
								sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 0);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no764) {
								// Saves the player's x, y and direction in scr_hensu 265 to 267;
								// %e uses them as default coordinates and %t returns to them when
								// scr_flg[62] or scr_flg[KEY_DIR_13] is set.
								app.scr_hensu[265] = app.gchr_x[app.plyIdx];
								app.scr_hensu[266] = app.gchr_y[app.plyIdx];
								app.scr_hensu[267] = app.gchr_muki[app.plyIdx];
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no765) {
								map_top_obj_init(app);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no766) {
								// statrew 
								if (app.mes_kakin_point_flg == 0) {
									// msg_num[0] is the character and the remaining numbers are
									// pairs passed to stat_add_set; with fewer than three numbers
									// nothing is added but the shared flag is still set.
									if (app.msg_num_cnt > 2) {
										for (int n = 1; n < app.msg_num_cnt; n += 2) {
											stat_add_set(app, (int)app.msg_num[0], (int)app.msg_num[n], (int)app.msg_num[n + 1], 1, 0);
										}
									}
									app.mes_kakin_point_flg = 1;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no767) {
								setSetumeiWinCtrl(app, app.msg_num, app.msg_num_cnt, screen_ofx);
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no768) {
								if (app.mes_kakin_point_flg == 0) {
									party_dmg(app, (int)-1, (int)app.msg_num[0]);
									app.mes_kakin_point_flg = 1;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no769) {
								if (app.mes_kakin_point_flg == 0) {
									map_skybox_set(app, app.scr_hensu[299], app.msg_num[0]);
									app.mes_kakin_point_flg = 1;
								}
							} else if (app.msg_cmd_str == RENTALIN.TEXT.no770) {
								// mapambient
								if (app.mes_kakin_point_flg == 0) {
									// The colour comes from a packed map_ambient_col entry: green
									// from bits 8 to 15, blue from the low byte and red shifted
									// down by KEY_DIR_2, each scaled to 0..1. 99 takes the entry
									// of the current map in scr_hensu[299].
									if ((int)app.msg_num[0] == 99) {
										RenderSettings.ambientLight = new Color(
											((map_ambient_col[(int)app.scr_hensu[299]] >> KEY_DIR_2) & 0xFF) / 255.0f,
											((map_ambient_col[(int)app.scr_hensu[299]] >> 8) & 0xFF) / 255.0f,
											(map_ambient_col[(int)app.scr_hensu[299]] & 0xFF) / 255.0f
											);
									} else {
										RenderSettings.ambientLight = new Color(
											((map_ambient_col[(int)app.msg_num[0]] >> KEY_DIR_2) & 0xFF) / 255.0f,
											((map_ambient_col[(int)app.msg_num[0]] >> 8) & 0xFF) / 255.0f,
											(map_ambient_col[(int)app.msg_num[0]] & 0xFF) / 255.0f
											);
									}
									app.mes_kakin_point_flg = 1;
								}
							}
							// Runs after each command handled in a command pass, whichever command
							// it was.
							ace_soubi_hensu_chk(app);
						}
					}
					i = app.str_num_idx - 1;
					break;
				// %V with two digits sets a vibration time once per message.
				case 'V':
					if (put_cnt >= 65534) {
						num = (int)int.Parse(mss.Substring(i, 2));
						if (app.mes_vib_flg == 0) {
							vib_time_set(app, num);
							app.mes_vib_flg = 1;
						}
					}
					i++;
					break;
				// %X0(a,b) splits the map into two views following a and b (0 and 1 when no list
				// follows); %X with any other digit and (n) shows one view following n (0 by
				// default). Views are rebuilt only when the count or targets in scr_hensu 290 to
				// 292 differ.
				case 'X':
					num = (int)int.Parse(mss.Substring(i, 1));
					next_c = mss[i + 1];
					if (num == 0) {
						int[] pos = new int[2] { 0, 1 };
						if (next_c == '(') {
							// The digit is at i and '(' at i + 1, so the list starts at i + 2.
							app.str_num_idx = i + 2;
							pos[0] = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no771, 0);
							pos[1] = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no772, 0);
							i = app.str_num_idx - 1;
						}

						if ((app.scr_hensu[290] == 0)
							|| (app.scr_hensu[291] != pos[0])
							|| (app.scr_hensu[292] != pos[1])) {
							v2_scr_cnt_set(app, 1);
							// Sizes are in 60-unit tiles rounded up, each half taking half of them
							// rounded up, and the second view starts at 140. For screen_width 960:
							// (960 + 59) / 60 = 16 tiles and (16 + 1) / 2 = 8 per view.
							v2_scr_data_set(app, 0, pos[0], 0, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
							v2_scr_data_set(app, 1, pos[1], 140, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
							char_view_change(app, pos[0]);
							char_view_change(app, pos[1]);
							app.scr_flg[KEY_DIR_SC_DN] = (sbyte)0;
							app.map_rewrite_flg = 1;
						}
					} else {
						int view_no = 0;
						if (next_c == '(') {
							app.str_num_idx = i + 2;
							view_no = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no773, 0);
							i = app.str_num_idx - 1;
						}

						if ((app.scr_hensu[290] != 0) || (app.scr_hensu[291] != view_no)) {
							v2_scr_cnt_set(app, 0);
							v2_scr_data_set(app, 0, view_no, 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60));
							char_view_change(app, view_no);
							app.map_rewrite_flg = 1;
						}
					}
					break;
				// %t(...) warps once per message through mes_worp_flg, defaulting to map 207 and
				// the player's tile and direction. S sets scr_hensu[260], a number written from 0
				// followed by x sets the map and scr_hensu[260] to map / 4, X and Y set the tile
				// with an optional fraction, and R, U, L, D set direction 0 to 3.
				case 't': {
					int warp_map = 207;
					int warp_x = app.gchr_x[app.plyIdx] / 60;
					int warp_y = app.gchr_y[app.plyIdx] / 60;
					int warp_dx = 0;
					int warp_dy = 0;
					int warp_muki = app.gchr_muki[app.plyIdx];
					app.str_num_idx = i + 1;
					app.str_end_cod = (char)0;
					while (app.str_end_cod != ')') {
						app.str_end_cod = mss[app.str_num_idx];
						app.str_num_idx++;
						switch (app.str_end_cod) {
						case 'S':
							app.scr_hensu[260] = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no779, 0);
							break;
						case '0':
							next_c = mss[app.str_num_idx];
							work = str_num_get(app, menustr, app.str_num_idx - 1, RENTALIN.TEXT.no780, 0);
							if (next_c == 'x') {
								app.scr_hensu[260] = (short)(work / 4);
								warp_map = work;
							}
							break;
						case 'X':
							// The fraction becomes a 60-unit offset: with str_num_dec 5 and
							// str_num_car 10, X12.5 gives tile 12 and offset 30, so worpPosX =
							// 750.
							warp_x = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no781, 0);
							warp_dx = app.str_num_dec * 60 / app.str_num_car;
							break;
						case 'Y':
							warp_y = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no782, 0);
							warp_dy = app.str_num_dec * 60 / app.str_num_car;
							break;
						// Direction letters take no number, so the next character is read as the
						// terminator directly.
						case 'R':
							warp_muki = 0;
							app.str_end_cod = mss[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'U':
							warp_muki = 1;
							app.str_end_cod = mss[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'L':
							warp_muki = 2;
							app.str_end_cod = mss[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'D':
							warp_muki = 3;
							app.str_end_cod = mss[app.str_num_idx];
							app.str_num_idx++;
							break;
						}
					}
					i = app.str_num_idx - 1;
					if ((put_cnt >= 65534) && (app.mes_worp_flg == 0)) {
						app.worpPosX = warp_x * 60 + warp_dx;
						app.worpPosY = warp_y * 60 + warp_dy;
						app.worpMuki = (sbyte)warp_muki;
						app.worpMap = warp_map;
						app.worpFlg = 2;
						app.mes_worp_flg = 1;
						// When scr_flg[KEY_DIR_ANA_ALL4] is 1, the target comes from
						// map_escape_tbl for scr_hensu[260] and the flag becomes 2; maps are
						// stored shifted left by 2 and positions as tiles times 60. A 9999 in
						// column 0 sends the lookup to map_escape_ex_tbl, matched against
						// scr_hensu[268]; with no match the player stays in place.
						if (app.scr_flg[KEY_DIR_ANA_ALL4] == 1) {
							int esc_idx = app.scr_hensu[260];
							if (map_escape_tbl[esc_idx][0] == 9999) {
								int ex_base = map_escape_tbl[esc_idx][1];
								int ex_no;
								for (ex_no = 0; ex_no < map_escape_tbl[esc_idx][2]; ex_no++) {
									if (map_escape_ex_idx_tbl[ex_base + ex_no] + 1 == app.scr_hensu[268]) {
										break;
									}
								}
								if (ex_no < map_escape_tbl[esc_idx][2]) {
									app.worpMap = map_escape_ex_tbl[ex_base + ex_no][0] << 2;
									app.worpPosX = map_escape_ex_tbl[ex_base + ex_no][1] * 60;
									app.worpPosY = map_escape_ex_tbl[ex_base + ex_no][2] * 60;
									// A nonnegative fourth column replaces scr_hensu[260], and a
									// value of exactly 1 is also copied to scr_hensu[1114].
									if (map_escape_ex_tbl[ex_base + ex_no][3] >= 0) {
										app.scr_hensu[260] = map_escape_ex_tbl[ex_base + ex_no][3];
										if (app.scr_hensu[260] <= 1 && app.scr_hensu[260] > 0) {
											app.scr_hensu[1114] = app.scr_hensu[260];
										}
									}
								} else {
									app.worpPosX = app.gchr_x[app.plyIdx];
									app.worpPosY = app.gchr_y[app.plyIdx];
									app.worpMuki = app.gchr_muki[app.plyIdx];
									app.worpMap = app.scr_hensu[299] << 2;
								}
							} else {
								app.worpMap = map_escape_tbl[esc_idx][0] << 2;
								app.worpPosX = map_escape_tbl[esc_idx][1] * 60;
								app.worpPosY = map_escape_tbl[esc_idx][2] * 60;
								if (map_escape_tbl[esc_idx][3] >= 0) {
									app.scr_hensu[260] = map_escape_tbl[esc_idx][3];
									if (app.scr_hensu[260] <= 1 && app.scr_hensu[260] > 0) {
										app.scr_hensu[1114] = app.scr_hensu[260];
									}
								}
							}
							app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
						} else if (app.scr_flg[62] != 0) {
							app.worpPosX = app.scr_hensu[265];
							app.worpPosY = app.scr_hensu[266];
							app.worpMuki = (sbyte)app.scr_hensu[267];
							app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
						} else if (app.scr_flg[KEY_DIR_13] != 0) {
							app.worpPosX = app.scr_hensu[265];
							app.worpPosY = app.scr_hensu[266];
							app.worpMuki = (sbyte)app.scr_hensu[267];
							app.scr_flg[KEY_DIR_13] = 0;
						}
						// Values of scr_hensu[275] below 100 are passed to flg_eve_sys_set.
						if (app.scr_hensu[275] != 9999 && app.scr_hensu[275] < 100) {
							flg_eve_sys_set(app, app.scr_hensu[275]);
						}
					}
					break;
				}
				// %a(chr,ofy,time) sets a character's vertical draw offset and its time on
				// LOCONNECT passes; %at(chr,...) instead starts a hop with gchr_old_z KEY_DIR_19
				// and the speed in row KEY_DIR_19 / 10 of pyon_spd_tbl. A missing character
				// (-9999) changes nothing, but the arguments are always skipped.
				case 'a': {
					int pyon_flg = 0;
					int ofy_time = 0;
					app.str_num_idx = i + 1;
					next_c = mss[app.str_num_idx];
					if (next_c == 't') {
						pyon_flg = 1;
						app.str_num_idx += 2;
					}
					int chr_no = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no783, -9999);
					int ofy = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no784, -9999);
					if (pyon_flg == 0) {
						ofy_time = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no785, -9999);
					}
					if (LOCONNECT != 0) {
						if (chr_no != -9999) {
							if (pyon_flg != 0) {
								app.gchr_old_z[chr_no] = KEY_DIR_19;
								int spd_idx = app.gchr_old_z[chr_no] / 10;
								work = pyon_spd_tbl[spd_idx][0];
								app.gchr_make_z[chr_no] = work;
								app.gchr_object_z[chr_no] = work;
								app.gchr_bef_z[chr_no] = 0;
								app.gchr_rot_add_frame[chr_no] = 1;
								app.gchr_rot_add_frame_add[chr_no] = 0;
							} else {
								app.gchr_ofy[chr_no] = (short)ofy;
								app.gchr_ofy_tim[chr_no] = (sbyte)ofy_time;
							}
						}
					}
					i = app.str_num_idx - 1;
					break;
				}
				// %m(...) scripts movement: it collects segments into the app.wk_move_* work
				// arrays and on LOCONNECT passes copies them into the character's slot in the
				// app.move_* arrays. "+(" joins segments and "+E", "+A", "+L" set after-event,
				// action and loop flags. Positions use 60 units per tile, held relative to
				// wk_scr_ofs_x and wk_scr_ofs_y until the copy.
				case 'm': {
					int mv_chr;
					int chr_all = 0;
					int btl_idx = 0;
					int[] para_cnt = new int[2];
					int after_eve = 0;
					int chain_jmp = 0;
					int cmd_cnt = 0;
					int ofs_only = 0;
					int pos_cnt;
					int act_flg;
					int loop_flg;
					int last_pos;
					int val;
					// On LOCONNECT passes checkHideScrWindow runs before anything is read.
					if (LOCONNECT != 0) {
						checkHideScrWindow();
					}
					app.str_num_idx = i;
					loop_flg = act_flg = pos_cnt = 0;
					last_pos = -1;
					app.wk_move_pos_h[pos_cnt] = 0;
					// When the text after the code letter matches RENTALIN.TEXT.no786, the code only
					// sets app.scr_msg_wait_time (0 while scr_hensu[5818] is set) and moves
					// nothing.
					if (app.str_num_idx + 1 < len && menustr.Substring(app.str_num_idx + 1, 1) == RENTALIN.TEXT.no786) {
						app.str_num_idx += 2;
						if (LOCONNECT != 0) {
							app.scr_msg_wait_time = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no787, 0);
							if (app.scr_hensu[5818] != 0) {
								app.scr_msg_wait_time = 0;
							}
						}
						i = app.str_num_idx - 1;
					} else {
						// The first value is the mover; SYS_KEY_BUTTON_ON also applies the path to
						// character 0. After gchr_idx_chg, 200 and 201 move the camera target
						// object and 210 to 223 are battle characters.
						mv_chr = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no788, 0);
						if (mv_chr == SYS_KEY_BUTTON_ON) {
							chr_all = 1;
						}
						mv_chr = gchr_idx_chg(app, mv_chr);
						bool seg_loop = true;
						while (seg_loop) {
							// A segment index clears its height only the first time it is used, so
							// an index that did not advance keeps the h value already read.
							if (last_pos != pos_cnt) {
								app.wk_move_pos_h[pos_cnt] = 0;
								last_pos = pos_cnt;
							}
							// The first segment starts where the mover is: a battle character's
							// centre (210 to 219 through btl_narabi_idx_get, 220 to 223 directly),
							// the camera target's position (also copied to the view and object
							// 9999 when its x is nonzero), or the character's own position and
							// base speed. Later segments start from the previous end and speed.
							if (pos_cnt == 0) {
								if (mv_chr >= 210 && mv_chr <= 223) {
									if (mv_chr < 220) {
										btl_idx = btl_narabi_idx_get(app, mv_chr - 210);
									} else {
										btl_idx = mv_chr - 220;
									}
									app.wk_move_pos_x[pos_cnt] = app.btl_chr_cen_x[btl_idx];
									app.wk_move_pos_y[pos_cnt] = app.btl_chr_cen_y[btl_idx];
									app.wk_move_spd[pos_cnt] = 5;
									app.wk_move_time[pos_cnt] = 5f;
								} else if (mv_chr == 200 || mv_chr == 201) {
									Vector3 cam_pos = FieldManager.ObjectPosGet(FieldManager.GetCameraTarget());
									if (cam_pos.x != 0f) {
										short view_pos = (short)(cam_pos.x * 60f);
										app.wk_move_pos_x[pos_cnt] = view_pos;
										app.view_object_x = view_pos;
										app.view_x = view_pos;
										view_pos = (short)(cam_pos.z * 60f);
										app.wk_move_pos_y[pos_cnt] = view_pos;
										app.view_object_y = view_pos;
										app.view_y = view_pos;
										FieldManager.ObjectPosSet(9999, app.view_x / 60f, cam_pos.y, app.view_y / 60f, 0f, 0f);
									}
									app.wk_move_spd[pos_cnt] = KEY_DIR_6;
									app.wk_move_time[pos_cnt] = 5f;
								} else {
									app.wk_move_pos_x[pos_cnt] = app.gchr_x[mv_chr];
									app.wk_move_pos_y[pos_cnt] = app.gchr_y[mv_chr];
									app.wk_move_spd[pos_cnt] = app.gchr_bas_spd[mv_chr];
									app.wk_move_time[pos_cnt] = 6f;
								}
							} else {
								app.wk_move_pos_x[pos_cnt] = app.wk_move_pos_x[pos_cnt - 1];
								app.wk_move_pos_y[pos_cnt] = app.wk_move_pos_y[pos_cnt - 1];
								app.wk_move_spd[pos_cnt] = app.wk_move_spd[pos_cnt - 1];
								app.wk_move_time[pos_cnt] = 6f;
							}
							// Resets every per-segment setting so keys only change what they name:
							// no turn (muki 127), no wait, no jump, no flags, no alpha change
							// (-1), z speed 1 and no animation.
							app.wk_move_muki_dir[pos_cnt] = 0;
							app.wk_move_muki_chr[pos_cnt] = -1;
							app.wk_move_muki[pos_cnt] = 127;
							app.wk_move_ang[pos_cnt] = 0;
							app.wk_move_wait[pos_cnt] = 0;
							app.wk_move_jmp[pos_cnt] = 0;
							app.wk_move_flg_clr[pos_cnt] = 0;
							app.wk_move_flg_set[pos_cnt] = 0;
							app.wk_move_pyon_cnt[pos_cnt] = 0;
							app.wk_move_pyon_rot[pos_cnt] = 0;
							app.wk_move_pyon_rot_frame[pos_cnt] = 0;
							app.wk_move_draw_ofx[pos_cnt] = 0;
							app.wk_move_draw_ofy[pos_cnt] = 0;
							app.wk_move_ang_cnt[pos_cnt] = 0;
							app.wk_move_pru_cnt[pos_cnt] = 0;
							app.wk_move_efe_para[pos_cnt][0] = 0;
							app.wk_move_snd_para[pos_cnt][0] = 99;
							app.wk_move_alpha[pos_cnt] = -1;
							app.wk_move_alpha_time[pos_cnt] = 0;
							app.wk_move_blend_add[pos_cnt] = -1;
							app.wk_move_blend_add_cnt[pos_cnt] = 0;
							app.wk_move_blend_add_time[pos_cnt] = 0;
							app.wk_move_pos_z[pos_cnt] = 0;
							app.wk_move_zspd[pos_cnt] = 1;
							app.wk_move_anime_no[pos_cnt] = -1;
							for (int k = 0; k < 1; k++) {
								app.wk_move_fset_para[pos_cnt][k][0] = -1;
								app.wk_move_hset_para[pos_cnt][k][0] = -1;
							}
							for (int k = 0; k < 2; k++) {
								para_cnt[k] = 0;
							}
							for (int k = 0; k < 1; k++) {
								app.wk_move_cmd_para[pos_cnt][k][0] = 0;
							}
							cmd_cnt = 0;
							app.wk_move_ptn_num[pos_cnt] = -1;
							// After a PC or PD key the next segment is a pure jump at 0,0;
							// str_end_cod keeps the terminator read after that key, so when it was
							// ')' the new segment takes no keys.
							if (chain_jmp != 0) {
								chain_jmp = 0;
								app.wk_move_pos_x[pos_cnt] = 0;
								app.wk_move_pos_y[pos_cnt] = 0;
								app.wk_move_jmp[pos_cnt] = 1;
							} else {
								app.str_end_cod = (char)0;
							}
							// Reads single-letter keys until the terminator ')' is reached; each
							// str_num_get call moves str_num_idx and sets str_end_cod.
							while (app.str_end_cod != ')') {
								next_c = mss[app.str_num_idx];
								app.str_num_idx++;
								switch (next_c) {
								// d,n faces character n after gchr_idx_chg; 999 copies the event
								// character's current direction instead.
								case 'd':
									if (mss[app.str_num_idx] == ',') {
										app.str_num_idx++;
										work = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no789, 0);
										work = gchr_idx_chg(app, work);
										if (work == 999) {
											app.wk_move_muki[pos_cnt] = app.gchr_muki[app.eve_chr_num];
										} else {
											app.wk_move_muki_chr[pos_cnt] = (sbyte)work;
										}
									}
									break;
								case 'V':
									app.str_num_idx++;
									str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no790, 0);
									break;
								// G sets a turn: R, U, L, D give 1, 0, 3, 2 and GM plus a letter
								// gives 5, 4, 7, 6. A number right after sets the turn count;
								// otherwise the next character is read as the terminator.
								case 'G':
									next_c = mss[app.str_num_idx];
									app.str_num_idx++;
									switch (next_c) {
									case 'R':
										app.wk_move_ang[pos_cnt] = 1;
										break;
									case 'U':
										app.wk_move_ang[pos_cnt] = 0;
										break;
									case 'L':
										app.wk_move_ang[pos_cnt] = 3;
										break;
									case 'D':
										app.wk_move_ang[pos_cnt] = 2;
										break;
									case 'M':
										next_c = mss[app.str_num_idx];
										app.str_num_idx++;
										switch (next_c) {
										case 'R':
											app.wk_move_ang[pos_cnt] = 5;
											break;
										case 'U':
											app.wk_move_ang[pos_cnt] = 4;
											break;
										case 'L':
											app.wk_move_ang[pos_cnt] = 7;
											break;
										case 'D':
											app.wk_move_ang[pos_cnt] = 6;
											break;
										}
										break;
									}
									if (mss[app.str_num_idx] != ',' && mss[app.str_num_idx] != ')') {
										app.wk_move_ang_cnt[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no791, 0);
									} else {
										app.str_end_cod = mss[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'h':
									app.wk_move_pos_h[pos_cnt] = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no792, 0);
									break;
								// For battle characters a value is used as given, 255 meaning
								// their centre. Otherwise 999 reads scr_hensu[5878], 258 the table
								// chosen through scr_hensu[5859] (direction from [5861]), 257 the
								// event character's centre tile, SYS_KEY_BUTTON_ON the character
								// picked by scr_hensu[5822] from the list at 5828 (99 takes the
								// first; no position falls back to the player), 255 the player,
								// and other values a tile.
								case 'X':
									val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no793, 0);
									if (mv_chr >= 210 && mv_chr <= 223) {
										if (val != 255) {
											app.wk_move_pos_x[pos_cnt] = (short)val;
										} else {
											app.wk_move_pos_x[pos_cnt] = (short)(app.btl_chr_cen_x[btl_idx] - (short)app.wk_scr_ofs_x);
										}
									} else if (val == 999) {
										app.wk_move_pos_x[pos_cnt] = app.scr_hensu[5878];
									} else if (val == 258) {
										work = chk_hensu_chr(app, mv_chr);
										if (work != -1) {
											app.wk_move_pos_x[pos_cnt] = app.scr_hensu[app.scr_hensu[5859] + work];
											app.wk_move_muki[pos_cnt] = (sbyte)app.scr_hensu[app.scr_hensu[5861] + work];
										}
									} else if (val == 257) {
										work = app.gchr_x[app.eve_chr_num] / 60 + app.gchr_atr_size_x[app.eve_chr_num] / 60 / 2;
										work *= 60;
										app.wk_move_pos_x[pos_cnt] = (short)work;
									} else if (val == SYS_KEY_BUTTON_ON) {
										work = app.scr_hensu[5822];
										if (work == 99) {
											work = app.scr_hensu[5828];
										} else {
											work = app.scr_hensu[5828 + work];
										}
										if (app.gchr_object_x[work] <= 0 && app.gchr_object_y[work] <= 0) {
											work = app.plyIdx;
										}
										app.wk_move_pos_x[pos_cnt] = (short)(app.gchr_x[work] - (short)app.wk_scr_ofs_x);
										app.wk_move_muki[pos_cnt] = app.gchr_muki[work];
									} else if (val != 255) {
										// A tile becomes units with its fraction: X3 with
										// str_num_dec 5 and str_num_car 10 gives 180 + 30 = 210.
										app.wk_move_pos_x[pos_cnt] = (short)(val * 60);
										app.wk_move_pos_x[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
									} else {
										app.wk_move_pos_x[pos_cnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
									}
									// For character 0 a 255 position is rounded down to a whole
									// tile: 750 becomes 720.
									if (mv_chr == 0 && val == 255) {
										app.wk_move_pos_x[pos_cnt] = (short)(app.wk_move_pos_x[pos_cnt] / 60 * 60);
									}
									break;
								// Y mirrors X on the y fields; with SYS_KEY_BUTTON_ON the player
								// as mover also turns to match the chosen character.
								case 'Y':
									val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no794, 0);
									if (mv_chr >= 210 && mv_chr <= 223) {
										if (val != 255) {
											app.wk_move_pos_y[pos_cnt] = (short)val;
										} else {
											app.wk_move_pos_y[pos_cnt] = (short)(app.btl_chr_cen_y[btl_idx] - (short)app.wk_scr_ofs_y);
										}
									} else if (val == 999) {
										app.wk_move_pos_y[pos_cnt] = app.scr_hensu[5879];
									} else if (val == 258) {
										work = chk_hensu_chr(app, mv_chr);
										if (work != -1) {
											app.wk_move_pos_y[pos_cnt] = app.scr_hensu[app.scr_hensu[5860] + work];
											app.wk_move_muki[pos_cnt] = (sbyte)app.scr_hensu[app.scr_hensu[5861] + work];
										}
									} else if (val == 257) {
										work = app.gchr_y[app.eve_chr_num] / 60 + app.gchr_atr_size_y[app.eve_chr_num] / 60 / 2;
										work *= 60;
										app.wk_move_pos_y[pos_cnt] = (short)work;
									} else if (val == SYS_KEY_BUTTON_ON) {
										work = app.scr_hensu[5822];
										if (work == 99) {
											work = app.scr_hensu[5828];
										} else {
											work = app.scr_hensu[5828 + work];
										}
										if (app.gchr_object_x[work] <= 0 && app.gchr_object_y[work] <= 0) {
											work = app.plyIdx;
										}
										app.wk_move_pos_y[pos_cnt] = (short)(app.gchr_y[work] - (short)app.wk_scr_ofs_y);
										if (mv_chr == app.plyIdx) {
											app.wk_move_muki[pos_cnt] = app.gchr_muki[work];
											app.wk_move_muki_chr[pos_cnt] = app.wk_move_muki[pos_cnt];
										}
									} else if (val != 255) {
										app.wk_move_pos_y[pos_cnt] = (short)(val * 60);
										app.wk_move_pos_y[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
									} else {
										app.wk_move_pos_y[pos_cnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
									}
									if (mv_chr == 0 && val == 255) {
										app.wk_move_pos_y[pos_cnt] = (short)(app.wk_move_pos_y[pos_cnt] / 60 * 60);
									}
									break;
								// S sets wk_move_time with its fraction: S2 with str_num_dec 5 and
								// str_num_car 10 gives 2.5.
								case 'S':
									app.wk_move_time[pos_cnt] = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no795, 0);
									app.wk_move_time[pos_cnt] += (float)app.str_num_dec / (float)app.str_num_car;
									break;
								// W sets a wait, forced to -1 while scr_hensu[5818] is set.
								case 'W':
									app.wk_move_wait[pos_cnt] = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no797, 0);
									if (app.scr_hensu[5818] != 0) {
										app.wk_move_wait[pos_cnt] = -1;
									}
									break;
								// f,alpha[,time] fades the mover: a missing time uses
								// KEY_DIR_SC_UP and the wait becomes -1. Without an alpha value
								// the key changes nothing.
								case 'f': {
									int fade_time = -1;
									app.str_num_idx++;
									int fade_alpha = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no798, -9999);
									if (fade_alpha != -9999) {
										fade_time = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no799, -9999);
									}
									if (fade_alpha != -9999) {
										if (fade_time == -9999) {
											fade_time = KEY_DIR_SC_UP;
										}
										app.wk_move_wait[pos_cnt] = -1;
										app.wk_move_alpha[pos_cnt] = (sbyte)fade_alpha;
										app.wk_move_alpha_time[pos_cnt] = (sbyte)fade_time;
									}
									break;
								}
								// R, U, L and D move or turn. A number splits into hundreds for
								// muki_dir and the rest for tiles: R203 sets muki_dir 2 and moves
								// 3 tiles (180 units) right. R0 faces right (direction 0) and ends
								// the segment; a bare R only faces right. U subtracts from y and D
								// adds.
								case 'R':
									if (mss[app.str_num_idx] != ',' && mss[app.str_num_idx] != ')') {
										val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no800, 0);
										work = val / 100;
										val %= 100;
										if (work != 0) {
											app.wk_move_muki_dir[pos_cnt] = (sbyte)work;
										}
										if (val == 0 && app.str_num_dec == 0) {
											app.wk_move_muki[pos_cnt] = 0;
											app.str_end_cod = ')';
										} else {
											app.wk_move_pos_x[pos_cnt] += (short)(val * 60);
											app.wk_move_pos_x[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
										}
									} else {
										app.wk_move_muki[pos_cnt] = 0;
										app.str_end_cod = mss[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'U':
									if (mss[app.str_num_idx] != ',' && mss[app.str_num_idx] != ')') {
										val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no801, 0);
										work = val / 100;
										val %= 100;
										if (work != 0) {
											app.wk_move_muki_dir[pos_cnt] = (sbyte)work;
										}
										if (val == 0 && app.str_num_dec == 0) {
											app.wk_move_muki[pos_cnt] = 1;
											app.str_end_cod = ')';
										} else {
											app.wk_move_pos_y[pos_cnt] -= (short)(val * 60);
											app.wk_move_pos_y[pos_cnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
										}
									} else {
										app.wk_move_muki[pos_cnt] = 1;
										app.str_end_cod = mss[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'L':
									if (mss[app.str_num_idx] != ',' && mss[app.str_num_idx] != ')') {
										val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no802, 0);
										work = val / 100;
										val %= 100;
										if (work != 0) {
											app.wk_move_muki_dir[pos_cnt] = (sbyte)work;
										}
										if (val == 0 && app.str_num_dec == 0) {
											app.wk_move_muki[pos_cnt] = 2;
											app.str_end_cod = ')';
										} else {
											app.wk_move_pos_x[pos_cnt] -= (short)(val * 60);
											app.wk_move_pos_x[pos_cnt] -= (short)(app.str_num_dec * 60 / app.str_num_car);
										}
									} else {
										app.wk_move_muki[pos_cnt] = 2;
										app.str_end_cod = mss[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								case 'D':
									if (mss[app.str_num_idx] != ',' && mss[app.str_num_idx] != ')') {
										val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no803, 0);
										work = val / 100;
										val %= 100;
										if (work != 0) {
											app.wk_move_muki_dir[pos_cnt] = (sbyte)work;
										}
										if (val == 0 && app.str_num_dec == 0) {
											app.wk_move_muki[pos_cnt] = 3;
											app.str_end_cod = ')';
										} else {
											app.wk_move_pos_y[pos_cnt] += (short)(val * 60);
											app.wk_move_pos_y[pos_cnt] += (short)(app.str_num_dec * 60 / app.str_num_car);
										}
									} else {
										app.wk_move_muki[pos_cnt] = 3;
										app.str_end_cod = mss[app.str_num_idx];
										app.str_num_idx++;
									}
									break;
								// F jumps to the position saved in scr_hensu 1111 and 1112 with
								// direction scr_hensu[316]; J jumps to the segment's current end.
								// Both set quick_save_flg to 2 and, for the camera mover,
								// map_jamp_flg.
								case 'F':
								case 'J':
									if (next_c == 'F') {
										app.wk_move_pos_x[pos_cnt] = (short)(app.scr_hensu[1111] - (short)app.wk_scr_ofs_x);
										app.wk_move_pos_y[pos_cnt] = (short)(app.scr_hensu[1112] - (short)app.wk_scr_ofs_y);
										app.wk_move_muki[pos_cnt] = (sbyte)app.scr_hensu[316];
									}
									app.wk_move_jmp[pos_cnt] = 1;
									app.str_end_cod = mss[app.str_num_idx];
									app.str_num_idx++;
									app.quick_save_flg = 2;
									if (mv_chr == 200 || mv_chr == 201) {
										app.map_jamp_flg = true;
									}
									break;
								// T, Q, C, H and r each set (value 1) or clear (any other value)
								// one bit in the segment's flag masks.
								case 'T':
									val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no804, 0);
									if (val == 1) {
										app.wk_move_flg_set[pos_cnt] |= SYS_KEY_BUTTON_ON;
									} else {
										app.wk_move_flg_clr[pos_cnt] |= SYS_KEY_BUTTON_ON;
									}
									break;
								// PT sets a pattern number, PR a pru count and a bare P number a
								// hop count. PC and PD add a chained jump segment: PC moves to the
								// player, facing from the mover toward the player, and PD to the
								// character picked through scr_hensu[5822]; an N after either
								// keeps the current end. PO jumps to the player's position and
								// direction.
								case 'P': {
									char sub_c = mss[app.str_num_idx];
									if (sub_c == 'T') {
										app.str_num_idx++;
										app.wk_move_ptn_num[pos_cnt] = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no805, 0);
									} else if (sub_c == 'C' || sub_c == 'D') {
										chain_jmp = 1;
										if (mss[app.str_num_idx + 1] == 'N') {
											app.str_num_idx++;
										} else if (sub_c == 'C') {
											app.wk_move_pos_x[pos_cnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
											app.wk_move_pos_y[pos_cnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
											app.wk_move_muki[pos_cnt] = (sbyte)pos_vec_get(app.gchr_x[mv_chr + app.wk_scr_ofs_chr], app.gchr_y[mv_chr + app.wk_scr_ofs_chr], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.eve_chr_num]);
										} else if (sub_c == 'D') {
											work = app.scr_hensu[5822];
											if (work == 99) {
												work = app.scr_hensu[5828];
											} else {
												work = app.scr_hensu[5828 + work];
											}
											app.wk_move_pos_x[pos_cnt] = (short)(app.gchr_x[work] - (short)app.wk_scr_ofs_x);
											app.wk_move_pos_y[pos_cnt] = (short)(app.gchr_y[work] - (short)app.wk_scr_ofs_y);
										}
										app.str_num_idx++;
										app.str_end_cod = mss[app.str_num_idx];
										app.str_num_idx++;
									} else if (sub_c == 'O') {
										app.wk_move_pos_x[pos_cnt] = (short)(app.gchr_x[app.plyIdx] - (short)app.wk_scr_ofs_x);
										app.wk_move_pos_y[pos_cnt] = (short)(app.gchr_y[app.plyIdx] - (short)app.wk_scr_ofs_y);
										app.wk_move_muki[pos_cnt] = app.gchr_muki[app.plyIdx];
										app.wk_move_jmp[pos_cnt] = 1;
										app.str_num_idx++;
										app.str_end_cod = mss[app.str_num_idx];
										app.str_num_idx++;
									} else if (sub_c == 'R') {
										app.str_num_idx++;
										app.wk_move_pru_cnt[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no806, 0);
									} else {
										app.wk_move_pyon_cnt[pos_cnt] = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no807, 0);
									}
									break;
								}
								case 'K':
									app.wk_move_pyon_rot[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no808, 0);
									break;
								case 'k':
									app.wk_move_pyon_rot_frame[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no809, 0);
									break;
								case 'Q':
									val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no810, 0);
									if (val == 1) {
										app.wk_move_flg_set[pos_cnt] |= USER_KEY_BUTTON_MAX;
									} else {
										app.wk_move_flg_clr[pos_cnt] |= USER_KEY_BUTTON_MAX;
									}
									break;
								case 'C':
									val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no811, 0);
									if (val == 1) {
										app.wk_move_flg_set[pos_cnt] |= KEY_DIR_18;
									} else {
										app.wk_move_flg_clr[pos_cnt] |= KEY_DIR_18;
									}
									break;
								// AL and AAN set alpha and additive blend clamped to 0..100; AS,
								// AAC and AAS set their time or count with negative values raised
								// to 0.
								case 'A': {
									char sub_c = mss[app.str_num_idx];
									if (sub_c == 'L') {
										app.str_num_idx++;
										val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no812, 0);
										if (val > 100) {
											val = 100;
										} else if (val < 0) {
											val = 0;
										}
										app.wk_move_alpha[pos_cnt] = (sbyte)val;
									} else if (sub_c == 'S') {
										app.str_num_idx++;
										val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no813, 0);
										if (val < 0) {
											val = 0;
										}
										app.wk_move_alpha_time[pos_cnt] = (sbyte)val;
									} else if (sub_c == 'A') {
										app.str_num_idx++;
										sub_c = mss[app.str_num_idx];
										if (sub_c == 'N') {
											app.str_num_idx++;
											val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no814, 0);
											if (val > 100) {
												val = 100;
											} else if (val < 0) {
												val = 0;
											}
											app.wk_move_blend_add[pos_cnt] = (sbyte)val;
										} else if (sub_c == 'C') {
											app.str_num_idx++;
											val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no815, 0);
											if (val < 0) {
												val = 0;
											}
											app.wk_move_blend_add_cnt[pos_cnt] = (sbyte)val;
										} else if (sub_c == 'S') {
											app.str_num_idx++;
											val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no816, 0);
											if (val < 0) {
												val = 0;
											}
											app.wk_move_blend_add_time[pos_cnt] = (sbyte)val;
										}
									}
									break;
								}
								case 'H':
									val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no817, 0);
									if (val == 1) {
										app.wk_move_flg_set[pos_cnt] |= 1073741824;
									} else {
										app.wk_move_flg_clr[pos_cnt] |= 1073741824;
									}
									break;
								// *M splits a number into two sound parameters, 312 giving 3 and
								// 12. *E, *D, *U, *F and *H hand parsing to scr_eve_move_para_set
								// with their own counters, and *V stores the letter and a value as
								// a command entry.
								case '*':
									next_c = mss[app.str_num_idx];
									app.str_num_idx++;
									switch (next_c) {
									case 'E':
										scr_eve_move_para_set(app, menustr, mss, next_c, pos_cnt, 0, 5);
										break;
									case 'M':
										val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no818, 0);
										app.wk_move_snd_para[pos_cnt][0] = (sbyte)((val / 100) & 255);
										app.wk_move_snd_para[pos_cnt][1] = (sbyte)((val % 100) & 255);
										break;
									case 'D':
									case 'U':
										scr_eve_move_para_set(app, menustr, mss, next_c, pos_cnt, para_cnt[0], 1);
										para_cnt[0] += 1;
										break;
									case 'F':
										scr_eve_move_para_set(app, menustr, mss, next_c, pos_cnt, para_cnt[0], 2);
										para_cnt[0] += 1;
										break;
									case 'H':
										scr_eve_move_para_set(app, menustr, mss, next_c, pos_cnt, para_cnt[1], 2);
										para_cnt[1]++;
										break;
									case 'V':
										val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no819, 0);
										app.wk_move_cmd_para[pos_cnt][cmd_cnt][0] = (short)next_c;
										app.wk_move_cmd_para[pos_cnt][cmd_cnt][1] = (short)val;
										cmd_cnt++;
										break;
									}
									break;
								// c, B and b set the shared offsets (character offset, or x and y
								// in tiles times 60) and mark the code offset-only, which lasts
								// for the rest of this %m: no segment is counted and nothing is
								// registered. In alt_mode B and b fill mv_ofs_x and mv_ofs_y
								// instead.
								case 'c':
									app.wk_scr_ofs_chr = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no820, 0);
									ofs_only = 1;
									break;
								case 'B':
									if (alt_mode == 0) {
										app.wk_scr_ofs_x = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no821, 0) * 60;
										ofs_only = 1;
									} else {
										mv_ofs_x = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no822, 0);
									}
									break;
								case 'b':
									if (alt_mode == 0) {
										app.wk_scr_ofs_y = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no823, 0) * 60;
										ofs_only = 1;
									} else {
										mv_ofs_y = (short)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no824, 0);
									}
									break;
								case 'O':
									if (alt_mode == 0) {
										app.wk_move_draw_ofx[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no825, 0);
									} else {
										mv_draw_x = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no826, 0);
									}
									break;
								case 'o':
									if (alt_mode == 0) {
										app.wk_move_draw_ofy[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no827, 0);
									} else {
										mv_draw_y = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no828, 0);
									}
									break;
								// za and zs set the z target and z speed in fixed point shifted by
								// KEY_DIR_SC_UP, fraction included.
								case 'z': {
									char sub_c = mss[app.str_num_idx];
									app.str_num_idx++;
									if (sub_c == 'a') {
										app.wk_move_pos_z[pos_cnt] = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no829, 0) << KEY_DIR_SC_UP;
										app.wk_move_pos_z[pos_cnt] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
									} else if (sub_c == 's') {
										app.wk_move_zspd[pos_cnt] = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no830, 0) << KEY_DIR_SC_UP;
										app.wk_move_zspd[pos_cnt] += (app.str_num_dec << KEY_DIR_SC_UP) / app.str_num_car;
									}
									break;
								}
								case 'r':
									val = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no831, 0);
									if (val == 1) {
										app.wk_move_flg_set[pos_cnt] |= 8388608;
									} else {
										app.wk_move_flg_clr[pos_cnt] |= 8388608;
									}
									break;
								case 'M':
									app.wk_move_anime_no[pos_cnt] = (sbyte)str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no832, 0);
									break;
								// N switches the camera target at once: object 9999 for the camera
								// mover, otherwise the moving character. It takes no number.
								case 'N':
									if (mv_chr == 200 || mv_chr == 201) {
										FieldManager.SetCameraTarget(9999, 0f);
										app.scr_flg[KEY_DIR_SC_DN] = 1;
									} else {
										app.scr_flg[KEY_DIR_SC_DN] = 0;
										FieldManager.SetCameraTarget(mv_chr, 0f);
									}
									app.str_end_cod = mss[app.str_num_idx];
									app.str_num_idx++;
									break;
								}
							}
							// A character that actually moves but has speed 0 gets speed
							// KEY_DIR_SC_UP.
							if (mv_chr < 200) {
								if (app.wk_move_pos_x[pos_cnt] != app.gchr_x[mv_chr] || app.wk_move_pos_y[pos_cnt] != app.gchr_y[mv_chr]) {
									if (app.wk_move_spd[pos_cnt] == 0) {
										app.wk_move_spd[pos_cnt] = KEY_DIR_SC_UP;
									}
								}
							}
							if (ofs_only == 0) {
								pos_cnt++;
							}
							// After a segment, "+(" starts the next one; "+E", "+A" and "+L" skip
							// four characters and set their flag before looking again; anything
							// else or the end of the text ends the path. A pending chain jump
							// starts its segment without reading.
							bool next_seg = true;
							while (next_seg) {
								if (chain_jmp != 0) {
									next_seg = false;
								} else if (app.str_num_idx >= mlen) {
									seg_loop = next_seg = false;
								} else {
									next_c = mss[app.str_num_idx];
									if (next_c == '+') {
										next_c = mss[app.str_num_idx + 1];
										switch (next_c) {
										case '(':
											app.str_num_idx += 2;
											next_seg = false;
											break;
										case 'E':
											after_eve = 1;
											app.str_num_idx += 4;
											act_flg = 1;
											break;
										case 'A':
											app.str_num_idx += 4;
											act_flg = 1;
											break;
										case 'L':
											app.str_num_idx += 4;
											loop_flg = 1;
											break;
										}
									} else {
										seg_loop = next_seg = false;
									}
								}
							}
						}
						i = app.str_num_idx - 1;
						if (LOCONNECT != 0 && ofs_only == 0) {
							int mk_top = 0;
							int mk_idx;
							// In alt_mode a path for character 0 is not registered: its offsets
							// and draw positions go to the bup2_ fields for the next %l. Otherwise
							// move_chr_make_idx_get gives the move slot and, in mk_top, the index
							// where the new segments are appended.
							if (alt_mode != 0 && mv_chr == 0) {
								bup2_ofs_x = mv_ofs_x;
								bup2_ofs_y = mv_ofs_y;
								bup2_draw_x = mv_draw_x;
								bup2_draw_y = mv_draw_y;
								mk_idx = -1;
							} else {
								mk_idx = move_chr_make_idx_get(app, mv_chr + app.wk_scr_ofs_chr, ref mk_top);
							}
							if (mk_idx >= 0) {
								int next_chr = -1;
								// Runs once, or a second time for character 0 when the path was
								// given for all characters.
								do {
									if (next_chr != -1) {
										mk_idx = move_chr_make_idx_get(app, next_chr + app.wk_scr_ofs_chr, ref mk_top);
									}
									next_chr = -1;
									if (chr_all != 0) {
										next_chr = 0;
									}
									chr_all = 0;
									if (after_eve != 0) {
										app.move_aft_eve = mv_chr;
									}
									app.move_act_flg |= act_flg;
									app.move_lop_flg[mk_idx] = loop_flg;
									if (loop_flg != 0) {
										app.move_lop_chr = mv_chr;
									}
									app.move_wait_time[mk_idx] = 0;
									app.move_pos_idx[mk_idx] = 0;
									// move_pos_cnt counts existing and new segments: mk_top 2 and
									// pos_cnt 3 give 5, with the new segments at indexes 2 to 4.
									app.move_pos_cnt[mk_idx] = mk_top + pos_cnt;
									if (mv_chr == 200 || mv_chr == 201) {
										app.scr_flg[KEY_DIR_SC_DN] = 1;
										FieldManager.SetCameraTarget(9999, 0f);
									} else if (mv_chr + app.wk_scr_ofs_chr < 200) {
										app.move_chr_spd_mem[mk_idx] = app.gchr_spd[mv_chr];
									}
									move_chr_set_cnt(app, mk_idx, pos_cnt);
									for (int dst = mk_top; dst < mk_top + pos_cnt; dst++) {
										int src = dst - mk_top;
										app.move_muki_dir[mk_idx][dst] = app.wk_move_muki_dir[src];
										app.move_pos_h[mk_idx][dst] = app.wk_move_pos_h[src];
										// Positions return to absolute values by adding
										// wk_scr_ofs_x and wk_scr_ofs_y.
										app.move_pos_x[mk_idx][dst] = (short)(app.wk_move_pos_x[src] + (short)app.wk_scr_ofs_x);
										app.move_pos_y[mk_idx][dst] = (short)(app.wk_move_pos_y[src] + (short)app.wk_scr_ofs_y);
										app.move_spd[mk_idx][dst] = app.wk_move_spd[src];
										app.move_ang[mk_idx][dst] = app.wk_move_ang[src];
										app.move_ang_cnt[mk_idx][dst] = app.wk_move_ang_cnt[src];
										app.move_muki[mk_idx][dst] = app.wk_move_muki[src];
										app.move_muki_chr[mk_idx][dst] = app.wk_move_muki_chr[src];
										// Waits are shortened: 100 becomes 100 * 87 / 100 + 1 =
										// 88, and if that reaches KEY_DIR_1 it is cut again to 88
										// * 80 / 100 = 70. A wait of -1 becomes 1.
										app.move_wait[mk_idx][dst] = (short)(app.wk_move_wait[src] * 87 / 100 + 1);
										if (app.move_wait[mk_idx][dst] >= KEY_DIR_1) {
											app.move_wait[mk_idx][dst] = (short)(app.move_wait[mk_idx][dst] * 80 / 100);
										}
										app.move_jmp[mk_idx][dst] = app.wk_move_jmp[src];
										app.move_flg_set[mk_idx][dst] = app.wk_move_flg_set[src];
										app.move_flg_clr[mk_idx][dst] = app.wk_move_flg_clr[src];
										app.move_pyon_cnt[mk_idx][dst] = app.wk_move_pyon_cnt[src];
										app.move_pyon_rot[mk_idx][dst] = app.wk_move_pyon_rot[src];
										app.move_pyon_rot_frame[mk_idx][dst] = app.wk_move_pyon_rot_frame[src];
										app.move_draw_ofx[mk_idx][dst] = app.wk_move_draw_ofx[src];
										app.move_draw_ofy[mk_idx][dst] = app.wk_move_draw_ofy[src];
										app.move_pru_cnt[mk_idx][dst] = app.wk_move_pru_cnt[src];
										app.move_ptn_num[mk_idx][dst] = app.wk_move_ptn_num[src];
										app.move_alpha[mk_idx][dst] = app.wk_move_alpha[src];
										app.move_alpha_time[mk_idx][dst] = app.wk_move_alpha_time[src];
										app.move_blend_add[mk_idx][dst] = app.wk_move_blend_add[src];
										app.move_blend_add_cnt[mk_idx][dst] = app.wk_move_blend_add_cnt[src];
										app.move_blend_add_time[mk_idx][dst] = app.wk_move_blend_add_time[src];
										app.move_pos_z[mk_idx][dst] = app.wk_move_pos_z[src];
										app.move_zspd[mk_idx][dst] = app.wk_move_zspd[src];
										app.move_anime_no[mk_idx][dst] = app.wk_move_anime_no[src];
										app.move_time[mk_idx][dst] = app.wk_move_time[src];
										for (int p = 0; p < 7; p++) {
											app.move_efe_para[mk_idx][dst][p] = app.wk_move_efe_para[src][p];
										}
										for (int p = 0; p < 2; p++) {
											app.move_snd_para[mk_idx][dst][p] = app.wk_move_snd_para[src][p];
										}
										for (int s = 0; s < 1; s++) {
											for (int p = 0; p < 2; p++) {
												app.move_fset_para[mk_idx][dst][s][p] = app.wk_move_fset_para[src][s][p];
											}
											for (int p = 0; p < 2; p++) {
												app.move_hset_para[mk_idx][dst][s][p] = app.wk_move_hset_para[src][s][p];
											}
										}
										for (int s = 0; s < 1; s++) {
											for (int p = 0; p < 2; p++) {
												app.move_cmd_para[mk_idx][dst][s][p] = app.wk_move_cmd_para[src][s][p];
											}
										}
									}
									// Visibility for the slot is updated after its segments are
									// written.
									gchr_visible_ctrl(app, mk_idx, 0, 0);
								} while (next_chr != -1);
							}
						}
					}
					break;
				}

				// %d sets app.gamPha to 5.
				case 'd':
					app.gamPha = 5;
					break;
				// %O(n) selects font n through setFont outside command-only passes; the argument
				// is skipped either way.
				case 'O':
					next_c = mss[i];
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						num = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no842, 0);
						if ((put_cnt != 65534)) {
							setFont(0, num);
						}
						i = app.str_num_idx - 1;
					}
					break;
				// On passes that run commands, %p(x,y) stores x and y in scr_msg_user_x and
				// scr_msg_user_y and moves the pen to x and 490 + screen_ofy + y.
				case 'p':
					next_c = mss[i];
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						num = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no843, 0);
						num2 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no844, 0);
						if ((put_cnt >= 65534)) {
							app.scr_msg_user_x = num;
							app.scr_msg_user_y = num2;
							x = num;
							y = 490 + screen_ofy + num2;
						}
						i = app.str_num_idx - 1;
					}
					break;
				// %o(n) requests voice n once per message through scr_voice_req_flg.
				case 'o':
					next_c = mss[i];
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						num = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no845, 0);
						if ((put_cnt >= 65534) && (app.scr_voice_req_flg == 0)) {
							voice_req_trans(RENTALIN.TEXT.no846, num);
							app.scr_voice_req_flg = 1;
						}
						i = app.str_num_idx - 1;
					}
					break;
				// %g passes a two-digit number to bg_set in command passes.
				case 'g':
					if (put_cnt >= 65534) {
						num = (int)int.Parse(mss.Substring(i, 2));
						bg_set(app, num);
					}
					i++;
					break;
				// %y(n) adds n through hen_gold_add once per message through mes_gold_flg.
				case 'y':
					next_c = mss[i];
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						num = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no833, 0);
						i = app.str_num_idx - 1;
						if ((put_cnt >= 65534) && (app.mes_gold_flg == 0)) {
							hen_gold_add(app, num);
							app.mes_gold_flg = 1;
						}
					}
					break;

				// %T(...) queues a top message once per code position and sets mode to 1. Seven
				// values are read, the third ignored; an eighth is kept only when positive,
				// otherwise str_num_idx goes back to just after the seventh so it is not consumed.
				case 'T': {
					mode = 1;
					next_c = mss[i];
					if (next_c == '(') {
						app.str_num_idx = i + 1;
						int msg_prm0 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no834, 0);
						int msg_prm1 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no835, 0);
						str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no836, 0);
						int msg_prm3 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no837, 0);
						int msg_prm4 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no838, 0);
						int msg_prm5 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no839, 0);
						int msg_prm6 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no840, 0);
						i = app.str_num_idx - 1;
						int msg_prm8 = str_num_get(app, menustr, app.str_num_idx, RENTALIN.TEXT.no841, 0);
						if (msg_prm8 > 0) {
							i = app.str_num_idx - 1;
						} else {
							app.str_num_idx = i + 1;
						}
						if ((put_cnt >= 65534) && ((app.top_msg_set_flg & (0x00000001 << app.top_msg_set_cnt)) == 0)) {
							int msg_idx = get_top_msg_idx(app);
							// A free row from get_top_msg_idx receives the values, its own index
							// in column 2 and msg_prm6 in both columns 6 and 7, and the key timers
							// restart; with a negative index nothing is queued and the bit stays
							// clear.
							if (msg_idx >= 0) {
								app.top_msg_tbl[msg_idx][0] = (short)msg_prm0;
								app.top_msg_tbl[msg_idx][1] = (short)msg_prm1;
								app.top_msg_tbl[msg_idx][2] = (short)msg_idx;
								app.top_msg_tbl[msg_idx][3] = (short)msg_prm3;
								app.top_msg_tbl[msg_idx][4] = (short)msg_prm4;
								app.top_msg_tbl[msg_idx][5] = (short)msg_prm5;
								app.top_msg_tbl[msg_idx][6] = (short)msg_prm6;
								app.top_msg_tbl[msg_idx][7] = (short)msg_prm6;
								app.top_msg_tbl[msg_idx][8] = (short)msg_prm8;
								app.top_msg_tbl_cnt++;
								app.top_msg_set_flg |= (0x00000001 << app.top_msg_set_cnt);
								app.top_msg_set_cnt++;
								app.key_zero_cnt_time = 0;
								app.not_key_zero_cnt_time = 200;
							}
						}
					}
					break;
				}
				}
				break;
			// Plain characters join the pending run. With a wrap width the run is measured with
			// one extra font_size: the character that brings it to strW or beyond stays on this
			// line and a break follows it.
			default:
				stb.Append(workstr);
				stb.Append(c);
				workstr = stb.ToString();
				stb.Length = 0;
				put_len++;
				if (strW > 0) {
					int line_w = get_str_width(workstr) + font_size;
					if (line_w >= strW) {
						zumi_b = true;
					}
				}
				break;
			}
			// Once scr_msg_wait is 2 with uin_cnt_copy 0, draw_skip stays set for the rest of this
			// scan.
			if (app.scr_msg_wait == 2 && app.uin_cnt_copy == 0) {
				draw_skip = 1;
			}

			// Characters draw one by one when bit 15 is set or the text is being revealed, both
			// only without centring. The first put_cnt plain characters are drawn and the scan
			// stops after the last: with put_cnt 5 the loop ends on the fifth, i stays below the
			// length and 0 is returned. A run already past put_cnt is discarded.
			if ((put_flg > 0 && btn == 0) || (put_cnt < 65534 && btn == 0)) {
				if ((draw_skip == 0) && (put_cnt != 65534) && (workstr.Length > 0)) {
					if ((put_cnt == 65535) || (put_len <= put_cnt)) {
						keepstr += workstr;
						code_string_draw(app, workstr, x + put_ofs, y + ofs_y + put_ofs, colorIdx, btn, attr);
						x += get_str_width(workstr);
						workstr = RENTALIN.TEXT.no847;
						if ((put_cnt != 65535) && (put_len == put_cnt)) {
							break;
						}
					} else if ((put_len > put_cnt)) {
						workstr = RENTALIN.TEXT.no848;
						break;
					}
				}
			}
		}
		// Draws whatever is left, such as a last line without a newline or a run held back by %G.
		if ((put_cnt != 65534) && (workstr.Length > 0) && (draw_skip == 0)) {
			code_string_draw(app, workstr, x + put_ofs, y + ofs_y + put_ofs, colorIdx, btn, attr);
		}
		code_put_len = put_len;
		// mode takes priority over the end-of-string result; i reaches mlen only when the text ran
		// out rather than len, a reveal limit or an early break ending the loop.
		if (mode != 0) { return mode; }
		if (i >= mlen) { return -1; }
		return 0;
	}


	// Growth of a character per level, one row for every character (the plain form; the project
	// holds no per-character table): HP at level 1 and per level, SP, then STR, VIT, MND, SPD.
	static readonly short[][] lvup_dat_tbl = new short[][] {
		new short[] { 40, 12, 10, 4, 8, 2, 8, 2, 8, 2, 8, 2 },
	};

	/// <summary>
	/// Sets the base stats of character chr for its level (scr_hensu[738 + chr], 0 for level 1) from
	/// lvup_dat_tbl: HP (402/1123 as two words, capped 9999), SP 418, STR 474, VIT 490, MND 498, SPD
	/// 506 (capped 999), the first parts of the sums chr_para_get and skl_pw_data_get add. With bit
	/// 2 of mode, HP and SP are then filled to their new maximum.
	/// </summary>
	void lvup_dat_set(GameLib app, int chr, int mode) {
		int[] ofs_tbl = { 418, 474, 490, 498, 506 };
		short[] dat;
		int lv, val;

		if (chr < 0 || chr >= 8) {
			return;
		}
		dat = lvup_dat_tbl[chr % lvup_dat_tbl.Length];
		lv = app.scr_hensu[738 + chr];
		if (lv < 0) {
			lv = 0;
		}
		val = dat[0] + dat[1] * lv;
		if (val > 9999) {
			val = 9999;
		}
		sint_set2(app, app.scr_hensu, 402 + chr, 1123 + chr, val);
		for (int i = 0; i < ofs_tbl.Length; i++) {
			val = dat[2 + i * 2] + dat[3 + i * 2] * lv;
			if (val > ((i == 0) ? 9999 : 999)) {
				val = (i == 0) ? 9999 : 999;
			}
			app.scr_hensu[ofs_tbl[i] + chr] = (short)val;
		}
		if ((mode & 2) != 0) {
			sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, chr_para_get(app, chr, 8, 0));
			app.scr_hensu[410 + chr] = (short)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr] + get_uno_para(app, chr, 9, 0));
		}
	}

	/// <summary>
	/// Skill check of the member in party slot idx (6 = not in the party: nothing to check): each
	/// of its skills 0..105 is kept at or below GetSkillLevelMax, and with mode 1 every skill that
	/// has a level is marked learned (the bits at 26409 + chr * 32 that use_skill_list_set reads).
	/// </summary>
	void bskill_master_chk(GameLib app, int idx, int mode) {
		if (idx < 0 || idx >= 6) {
			return;
		}
		int chr = app.scr_hensu[269 + idx];
		if (chr < 0) {
			return;
		}
		for (int s = 0; s < 106; s++) {
			int lv = app.scr_hensu[25603 + chr * 200 + s];
			if (lv > GetSkillLevelMax(s)) {
				app.scr_hensu[25603 + chr * 200 + s] = (short)GetSkillLevelMax(s);
			}
			if (mode == 1 && lv > 0) {
				sint_bit_set(app, app.scr_hensu, 26409 + chr * 32, 32, s + 1, 1);
			}
		}
	}

	// A run of plain characters of a message (code_string_draw is called for each run the
	// interpreter above flushes). The message colours that %C and %i pick (colorIdx) have no values
	// in the project, so a run keeps the colour the caller set; the chosen line of a choice (attr 2,
	// set when app.sel_idx is the row) is drawn in the highlight yellow of the menus (0xFFFF00). btn
	// only marks centred runs, which the interpreter has already placed. Texts carry the shadow.
	private void code_string_draw(GameLib app, string str, int x, int y, int colorIdx, int btn, int attr) {
		Color bk = req_col2;

		if (attr == 2) {
			setColor(0xffff00);
		}
		drawString_sub(app, str, x, y, 8);
		req_col2 = bk;
	}

	// _code_drawString over the whole string, drawing it and running its codes (put_cnt 65535),
	// with colour col, button btn and attribute attr packed into put_flg as _code_drawString unpacks
	// them; bit 15 is set so that a button value centres the text on x (the battle log passes 480).
	private void _code_drawString2(GameLib app, string str, int x, int y, int col, int btn, int attr) {
		_code_drawString(app, str, 0, 0, x, y, 0x8000 | ((attr & 7) << KEY_DIR_SC_UP) | ((col & 15) << 8) | (btn & 255), 65535);
	}

	// Reads the number starting at idx (spaces, a quote mark or other text before it are skipped; a
	// sign and full-width digits are accepted, "0x" starts hex digits, and a '.' fraction is left in
	// app.str_num_dec over app.str_num_car, 5 over 10 for ".5", negative with the number), then skips
	// to the separator: it is left in app.str_end_cod and app.str_num_idx moves past it. The end of
	// the string counts as ')' so the list loops of %c and %j end. Without a digit def is returned (%Z
	// puts str_num_idx back then). The separators are named by a text slot (delim): str_delim_len.
	private int str_num_get(GameLib app, string str, int idx, string delim, int def) {
		int i = (idx < 0) ? 0 : idx;
		int len = (str != null) ? str.Length : 0;
		int num = 0;
		int dec = 0;
		int car = 1;
		bool neg = false;
		bool digit = false;
		bool frac = false;
		bool hex = false;
		bool done = false;

		int sep = 0;
		for (; i < len; i++) {
			char c = str[i];
			int d = (c >= '0' && c <= '9') ? c - '0' : (c >= (char)0xff10 && c <= (char)0xff19) ? c - 0xff10 : -1;
			if ((sep = str_delim_len(str, i, delim)) > 0) {
				break;
			}
			if (done) {
				continue;
			}
			if (hex) {
				int h = (d >= 0) ? d : (c >= 'a' && c <= 'f') ? c - 'a' + 10 : (c >= 'A' && c <= 'F') ? c - 'A' + 10 : -1;
				if (h >= 0) {
					num = num * 16 + h;
					digit = true;
				} else {
					done = true;
				}
			} else if (d >= 0) {
				if (!digit && d == 0 && i + 1 < len && (str[i + 1] == 'x' || str[i + 1] == 'X')) {
					hex = true;
					i++;
				} else if (frac) {
					if (car < 100000) {
						dec = dec * 10 + d;
						car *= 10;
					}
				} else {
					num = num * 10 + d;
				}
				digit = true;
			} else if ((c == '-' || c == '+') && !digit) {
				neg = (c == '-');
			} else if (c == '.' && digit && !frac) {
				frac = true;
			} else if (digit) {
				done = true;
			}
		}
		if (i < len) {
			app.str_end_cod = str[i];
			i += sep;
		} else {
			app.str_end_cod = ')';
		}
		app.str_num_idx = i;
		app.str_num_dec = neg ? -dec : dec;
		app.str_num_car = car;
		if (!digit) {
			return def;
		}
		return neg ? -num : num;
	}

	// num in decimal with at least keta digits (0 pads nothing; gameSystem.FormationMenu.cs asks 2 for "05").
	private string NumKeta(GameLib app, int num, int keta) {
		return get_str_small_num(app, num, keta);
	}

	// str right-aligned in keta characters (0 leaves it as it is).
	private string StrKeta(GameLib app, string str, int keta) {
		if (str == null) {
			return "";
		}
		return (keta > 0) ? str.PadLeft(keta) : str;
	}

	/*
	 * Readers and helpers of the message codes.
	 */

	// Length of the separator of delim (a text slot) at str[i], 0 when there is none: the slot's whole
	// text where it stands (a placeholder, as a shipped script writes it), else one of its marks (any
	// character of it that is no letter or digit: the code compares the mark left in str_end_cod with
	// ',', ')', ':' and '#').
	int str_delim_len(string str, int i, string delim) {
		if (string.IsNullOrEmpty(delim)) {
			return 0;
		}
		if (string.CompareOrdinal(str, i, delim, 0, delim.Length) == 0) {
			return delim.Length;
		}
		return (!char.IsLetterOrDigit(str[i]) && delim.IndexOf(str[i]) >= 0) ? 1 : 0;
	}

	// One named command of %c and %j: the name, then its numbers in parentheses separated by ','
	// ("Name(1,2,3)"), into msg_cmd_str, msg_num and msg_num_cnt (a bare name carries none, and
	// numbers not given read 0). The text after it is skipped to the next separator of end_str
	// (str_delim_len), whose first character is left in str_end_cod with str_num_idx after it, as
	// str_num_get does.
	void msg_cmd_get(GameLib app, string str, int idx, string end_str) {
		System.Text.StringBuilder name = new System.Text.StringBuilder();
		int i = (idx < 0) ? 0 : idx;

		if (str == null) {
			str = "";
		}
		app.msg_num_cnt = 0;
		for (int n = 0; n < app.msg_num.Length; n++) {
			app.msg_num[n] = 0;
		}
		while (i < str.Length && str[i] == ' ') {
			i++;
		}
		while (i < str.Length && str[i] != '(' && str_delim_len(str, i, end_str) == 0) {
			name.Append(str[i]);
			i++;
		}
		app.msg_cmd_str = name.ToString();
		if (i < str.Length && str[i] == '(') {
			i++;
			while (i < str.Length) {
				int val = str_num_get(app, str, i, ",)", int.MinValue);
				if (val != int.MinValue && app.msg_num_cnt < app.msg_num.Length) {
					app.msg_num[app.msg_num_cnt++] = val;
				}
				i = app.str_num_idx;
				if (app.str_end_cod == ')') {
					break;
				}
			}
		}
		while (i < str.Length && str_delim_len(str, i, end_str) == 0) {
			i++;
		}
		if (i < str.Length) {
			app.str_end_cod = str[i];
			app.str_num_idx = i + str_delim_len(str, i, end_str);
		} else {
			app.str_end_cod = ')';
			app.str_num_idx = str.Length;
		}
	}

	// Value of script flag n for the conditions of %j (0 for a number outside scr_flg).
	int flg_chk_data_get(GameLib app, int n, int val) {
		if (n < 0 || n >= app.scr_flg.Length) {
			return 0;
		}
		return app.scr_flg[n];
	}

	// Value of script variable n for the conditions of %j (0 for a number outside scr_hensu).
	int hensu_chk_data_get(GameLib app, int n, int val) {
		if (n < 0 || n >= app.scr_hensu.Length) {
			return 0;
		}
		return app.scr_hensu[n];
	}

	// Brings variable n up to date before a condition reads it: the player's position and facing
	// (294, 295, 1110, the variables player_pos_hensu_set fills) are taken from the field now.
	void hen_calc_chk(GameLib app, int n) {
		switch (n) {
		case 294:
			app.scr_hensu[294] = app.gchr_x[app.plyIdx];
			break;
		case 295:
			app.scr_hensu[295] = app.gchr_y[app.plyIdx];
			break;
		case 1110:
			app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
			break;
		}
	}

	// %D, %U, %F, %f: flag n takes the value v (scr_flg holds one signed byte per flag, which %f
	// adds to; bflg_set is the bit-wise form used for packed flags and is not this).
	void scr_flg_set(GameLib app, int n, int v) {
		if (n < 0 || n >= app.scr_flg.Length) {
			return;
		}
		app.scr_flg[n] = (sbyte)v;
	}

	// %H, %A: variable n takes v. %A reads the variable as one short (scr_hensu[num]), so it is
	// stored as one short here; sint_set would also overwrite variable n + 1.
	void scr_hensu_set(GameLib app, int n, int v) {
		if (n < 0 || n >= app.scr_hensu.Length) {
			return;
		}
		app.scr_hensu[n] = (short)hensu_min_max_chk(n, v);
	}

	// Command no759/no760: flag (kind 0) or variable (kind -1) n takes a random value from lo to hi
	// (hi below lo swaps them).
	void flg_hen_rnd_set(GameLib app, int kind, int n, int lo, int hi) {
		int w;

		if (hi < lo) {
			w = lo;
			lo = hi;
			hi = w;
		}
		w = lo + (int)((uint)srnd(app) % (uint)(hi - lo + 1));
		if (kind == 0) {
			scr_flg_set(app, n, w);
		} else {
			scr_hensu_set(app, n, w);
		}
		app.chrMakChk = true;
	}

	// %t: a warp that names an event flag (scr_hensu[275], below 100) sets it, so the script of the
	// new map can tell which event sent the party there.
	void flg_eve_sys_set(GameLib app, int n) {
		if (n < 0) {
			return;
		}
		scr_flg_set(app, n, 1);
		app.chrMakChk = true;
	}

	// %y(n): gold (the two words at scr_hensu[308], time_gold_draw) changes by n, kept within 0 and
	// 99999999; the amount is left in code_put_work[0] for %W.
	void hen_gold_add(GameLib app, int n) {
		sint_add(app, app.scr_hensu, 308, n);
		if (sint_get(app, app.scr_hensu, 308) > 99999999) {
			sint_set(app, app.scr_hensu, 308, 99999999);
		} else if (sint_get(app, app.scr_hensu, 308) < 0) {
			sint_set(app, app.scr_hensu, 308, 0);
		}
		app.code_put_work[0] = (n < 0) ? -n : n;
	}

	// Position of character chr in the list of characters at scr_hensu[5828] (the list %m's 256 and
	// 258 positions pick from; 5859..5861 follow it), or -1 when it is not listed.
	int chk_hensu_chr(GameLib app, int chr) {
		for (int i = 0; i < 5859 - 5828; i++) {
			if (app.scr_hensu[5828 + i] == chr) {
				return i;
			}
		}
		return -1;
	}

	// The *E, *D, *U, *F and *H keys of %m: cnt numbers from str_num_idx into segment pos_cnt. E
	// fills the effect (efe_set's five values, number 0 = none), D and U store (flag, 0 or 1), F
	// (flag, value) in fset entry idx, H (variable, value) in hset entry idx; chr_mov_code_get applies
	// them when the segment starts. Entries past the work arrays are read and dropped.
	void scr_eve_move_para_set(GameLib app, string menustr, string mss, char c, int pos_cnt, int idx, int cnt) {
		int[] val = new int[(cnt > 0) ? cnt : 1];

		for (int i = 0; i < cnt; i++) {
			val[i] = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
			if (app.str_end_cod == ')') {
				break;
			}
		}
		switch (c) {
		case 'E':
			for (int i = 0; i < cnt && i < app.wk_move_efe_para[pos_cnt].Length; i++) {
				app.wk_move_efe_para[pos_cnt][i] = val[i];
			}
			break;
		case 'D':
		case 'U':
		case 'F':
			if (idx < app.wk_move_fset_para[pos_cnt].Length) {
				app.wk_move_fset_para[pos_cnt][idx][0] = val[0];
				app.wk_move_fset_para[pos_cnt][idx][1] = (c == 'D') ? 0 : (c == 'U') ? 1 : val[cnt > 1 ? 1 : 0];
			}
			break;
		case 'H':
			if (idx < app.wk_move_hset_para[pos_cnt].Length) {
				app.wk_move_hset_para[pos_cnt][idx][0] = val[0];
				app.wk_move_hset_para[pos_cnt][idx][1] = val[cnt > 1 ? 1 : 0];
			}
			break;
		}
	}

	// A free row of top_msg_tbl for %T (free rows hold 9999 in column 0, top_msg_draw), or -1.
	// While no row is in use every row counts as free, which also covers the table before its
	// first use.
	int get_top_msg_idx(GameLib app) {
		int max = (app.top_msg_tbl.Length < KEY_DIR_16) ? app.top_msg_tbl.Length : KEY_DIR_16;

		if (app.top_msg_tbl_cnt <= 0) {
			app.top_msg_tbl_cnt = 0;
			for (int i = 0; i < app.top_msg_tbl.Length; i++) {
				app.top_msg_tbl[i][0] = 9999;
			}
		}
		for (int i = 0; i < max; i++) {
			if (app.top_msg_tbl[i][0] == 9999) {
				return i;
			}
		}
		return -1;
	}

	// %m on a command pass: a page that has no text of its own only moves characters, so its
	// message window is not shown (msg_game_ctrl) while they move.
	void checkHideScrWindow() {
		GameLib app = gameLibWork;

		if (app.scr_msg_cnt_max == 0) {
			scr_msg_win_hide = 1;
		}
	}

	// Character number of the scripts to slot: -1 is the event character and 255 the player; for
	// SYS_KEY_BUTTON_ON (the whole party) the mover is the partner, slot 1, and %m copies the path to
	// slot 0 after it. Slots, 200 and 201 (camera movers) and 210 to 223 (battle characters) stay.
	int gchr_idx_chg(GameLib app, int num) {
		switch (num) {
		case -1:
			return app.eve_chr_num;
		case 255:
			return app.plyIdx;
		case SYS_KEY_BUTTON_ON:
			return 1;
		}
		return num;
	}

	// %v: number of views; 0 is one view over the whole screen, 1 the split screen (two views).
	void v2_scr_cnt_set(GameLib app, int cnt) {
		app.scr_hensu[290] = (short)((cnt != 0) ? 1 : 0);
		if (cnt == 0) {
			app.v2_scr_put_dot_size_x[1] = app.v2_scr_put_dot_size_y[1] = 0;
		}
	}

	// View idx follows character chr from x, y on screen, size_x by size_y cells (60 units each).
	void v2_scr_data_set(GameLib app, int idx, int chr, int x, int y, int size_x, short size_y) {
		gctrl_v2_scr_data_set(app, idx, (short)chr, x, y, (short)size_x, size_y, size_x * 60, size_y * 60);
	}

	void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y) {
		gctrl_v2_scr_stop_set(app, idx, min_x, min_y, max_x, max_y);
	}

	// The view of character num jumps to it (the script form of gctrl_char_view_change).
	void char_view_change(GameLib app, int num) {
		gctrl_char_view_change(app, num);
	}

	// Scroll base of the view for a character at x, y (gctrl_scroll_base_pos_get).
	void scroll_base_pos_get(GameLib app, short x, short y) {
		gctrl_scroll_base_pos_get(app, x, y);
	}

	// Floor damage: every living party member (chr -1) or character chr loses dmg HP (the current
	// HP in the two words 394/1115 + character), never below 1, as the fall damage of
	// gameSystem.MapWarp.cs. Returns how many were hurt, so the caller flashes the screen.
	int party_dmg(GameLib app, int chr, int dmg) {
		int cnt = 0;

		for (int i = 0; i < 6; i++) {
			int c = app.scr_hensu[269 + i];
			if (c < 0 || c >= 8 || (chr != -1 && c != chr)) {
				continue;
			}
			int hp = sint_get2(app, app.scr_hensu, 394 + c, 1115 + c);
			if (hp <= 1 || dmg <= 0) {
				continue;
			}
			hp -= dmg;
			if (hp < 1) {
				hp = 1;
			}
			sint_set2(app, app.scr_hensu, 394 + c, 1115 + c, hp);
			cnt++;
		}
		if (cnt > 0) {
			app.cptDrw |= 2;
		}
		return cnt;
	}
}
