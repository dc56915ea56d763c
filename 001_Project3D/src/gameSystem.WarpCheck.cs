/*
 * Handles a tile-based field, measured in 60-unit chips, through state held in the shared GameLib
 * instance. It tests whether the player or type 1 characters touch active warp areas, and on a hit
 * copies the warp's position, facing, height, size and event parameters into the worp_chr_idx
 * character and makParDat. The character search methods run that warp test first and return early
 * on a hit, before they look for nearby characters. It also finds enemies, facing directions and
 * per-direction speeds, and runs two event puzzles: one that moves objects by the summed weight of
 * characters in a fixed region, and one that matches pairs.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem {
	/// <summary>
	/// Weight added per character, indexed by gchr_weight % 10; for example, weight 23 gives index
	/// 3 and adds 22.
	/// </summary>
	private sbyte[] sikake_wit = new sbyte[]{  4, 10, 16, 22, 28};
	/// <summary>
	/// Resting y of the two moving objects; they mirror each other, so their midpoint is 0, which
	/// is the y tested after the move loop.
	/// </summary>
	private short[] sikake_pos = new short[]{-120, 120,};
	/// <summary>
	/// Rows are indexed by a character's saved think value; only column 0 is read here, to restore
	/// gchr_move_type after a failed pair match.
	/// </summary>
	private sbyte[][] mst_think_tbl = new sbyte[][]{ 
		new sbyte[]{17, 17, 0}, new sbyte[]{15, 15, 0}, new sbyte[]{16, 16, 0}, new sbyte[]{16, 16, 3}, new sbyte[]{15, 15, 16}, new sbyte[]{17, 17, 15},
		new sbyte[]{5, 5, 3}, new sbyte[]{0, 0, 3}, new sbyte[]{26, 33, 0}, new sbyte[]{28, 31, 0}, new sbyte[]{17, 17, 3}, new sbyte[]{15, 15, 17},
	};

	/// <summary>
	/// Sums the weight of qualifying characters that overlap the region x 432..576, y 288..432 by
	/// at least KEY_DIR_18 on both axes. It steps each object one unit per call toward its target
	/// y, and sets the script switch once the summed weight has held at KEY_DIR_4 across two calls
	/// while the objects sit at the midpoint.
	/// </summary>
	private void eve_sikake_ctrl(GameLib app) {
		int i, j;
		int ptr = 0;
		int now_wit = 0;

		for (i = app.eveChrCnt - 1; i >= 0; i--) {
			// Only typed characters with a nonzero weight digit count, and the acting player
			// character is never weighed.
			if ((app.gchr_char_type[i] != 0) && ((app.gchr_weight[i] % 10) > 0) && (i != app.ply_act_num)) {
				int sx, sy, cx, cy;

				cx = cy = 0;
				// sx and sy are the far edges of the character box; for example, x 400 with width
				// 60 gives sx 459, which overlaps the region by 27.
				sx = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
				sy = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);
				if ((sx > 432) && (sx < 576)) {
					cx = sx - 432;
				}
				else if ((app.gchr_x[i] > 432) && (app.gchr_x[i] < 576)) {
					// When only the near edge is inside the region, the overlap is measured from
					// that edge to the region's far side.
					cx = 576 - app.gchr_x[i];
				}
				if ((sy > 288) && (sy < 432)) {
					cy = sy - 288;
				}
				else if ((app.gchr_y[i] > 288) && (app.gchr_y[i] < 432)) {
					cy = 432 - app.gchr_y[i];
				}
				if ((cx >= KEY_DIR_18) && (cy >= KEY_DIR_18)) {
					now_wit += sikake_wit[(app.gchr_weight[i] % 10)];
				}
			}
		}
		for (i = 0; i < app.sikake_idx_max; i++) {
			ptr = app.sikake_num[i];

			if (now_wit > 0) {
				j = now_wit;
				// Weight lowers object 0's target and raises object 1's; with weight 10 the
				// targets become -110 and 110.
				if (i == 1) {
					j *= -1;
				}
				app.sikake_chk_y[i] = (short) (sikake_pos[i] + j);
			}
			else {
				app.sikake_chk_y[i] = sikake_pos[i];
			}
			if (app.gchr_y[ptr] != app.sikake_chk_y[i]) {
				if (app.gchr_y[ptr] < app.sikake_chk_y[i]) {
					// gchr_y takes gchr_object_y's value before the step, while gchr_object_y
					// itself moves one unit toward the target.
					app.gchr_y[ptr] = app.gchr_object_y[ptr]++;
				}
				else {
					app.gchr_y[ptr] = app.gchr_object_y[ptr]--;
				}
			}
		}
		// Stops once the event is finished (flag 1707 set) or when there are no objects; ptr below
		// relies on the loop having run at least once.
		if ((app.scr_flg[1707] != 0) || (app.sikake_idx_max == 0)) {
			return;
		}
		// if wing positions are correct
		app.omori_wit = now_wit;
		// ptr is the last object from the loop above; its y must equal the midpoint of the two
		// rest positions, which is 0.
		if ((app.scr_flg[1707] == 0) && (app.gchr_y[ptr] == (sikake_pos[0] + sikake_pos[1]) / 2)) {	// object 1 / 2 set
			// The weight must equal both KEY_DIR_4 and the previous call's value, so it has to
			// hold steady across two calls.
			if ((app.omori_wit_old == app.omori_wit) && (app.omori_wit == KEY_DIR_4)) {
				if (ply_status_chk(app, 2)) {	// in boat
					ply_act_end(app, app.ply_act_num);
				}
				app.scr_hensu[0] = 3;	// script switch
				app.scr_flg[1707] = 1;
				return;
			}
		}
		// Saved only when the event does not fire, for the next call's stability test.
		app.omori_wit_old = app.omori_wit;	// old pos
	}

	// pair-matching puzzle control
	private void eve_sinkei_ctrl(GameLib app, int num, int img, sbyte thk) {
		// An even count starts a new pair, and the short-circuit stops index -1 from being read at
		// count 0. An odd count needs the same image as the previous pick.
		if ((app.mst_eve_cnt % 2 == 0) || (img == app.mst_eve_pat[app.mst_eve_cnt - 1])) {
			app.mst_eve_num[app.mst_eve_cnt] = num;
			app.mst_eve_thk[app.mst_eve_cnt] = thk;
			app.mst_eve_pat[app.mst_eve_cnt] = img;
			// Picked characters stop their own behaviour; their saved think value lets a failure
			// restore them.
			app.gchr_move_type[num] = 1;
			app.gchr_think_val[num] = 0;
			if ((app.mst_eve_cnt % 2) != 0) {	// pair matched
				snd_req_sub(app, KEY_DIR_11, 1);
				app.mst_eve_suc++;
				// Four matched pairs complete the puzzle and set both script values.
				if (app.mst_eve_suc >= 4) {
					app.scr_hensu[3702] = 4;
					app.scr_hensu[0] = 3;
				}
			}
			app.mst_eve_cnt++;
		}
		else {	// wrong order / failed puzzle
			app.scr_hensu[3702] = 2;
			// Walks back over every pick, including unmatched ones, and restores each character's
			// think value and its first table move type.
			for (int i = app.mst_eve_cnt - 1; i >= 0; i--) {
				app.gchr_think_val[app.mst_eve_num[i]] = app.mst_eve_thk[i];
				app.gchr_move_type[app.mst_eve_num[i]] = mst_think_tbl[app.mst_eve_thk[i]][0];
				app.mst_mov_typ[app.mst_eve_num[i]] = 0;
			}
			app.mst_eve_cnt = app.mst_eve_suc = 0;
			for (int i = 0; i < KEY_DIR_6; i++) {
				app.mst_eve_pat[i] = 0;
			}
		}
	}

	// general flags for status
	private bool ply_status_chk(GameLib app, int flg) {	// status flag
		// Each flag value tests one bit of scr_hensu[3700]; any flg outside 0 to 4 returns false.
		if (flg == 0) {
			if ((app.scr_hensu[3700] & KEY_DIR_SC_UP) != 0) {
				return true;
			}
		}
		else if (flg == 1) {
			if ((app.scr_hensu[3700] & 4) != 0) {
				return true;
			}
		}
		else if (flg == 2) {
			if ((app.scr_hensu[3700] & 8) != 0) {	// boat
				return true;
			}
		}
		else if (flg == 3) {
			if ((app.scr_hensu[3700] & 0x2) != 0) {
				return true;
			}
		}
		else if (flg == 4) {
			if ((app.scr_hensu[3700] & 128) != 0) {
				return true;
			}
		}
		return false;
	}

	// check if the current position is outside of map bounds
	private bool map_over_chk(GameLib app, int num, int x, int y) {
		// x and y are chip coordinates. The limits are the whole map unless the character belongs
		// to a view area, whose pixel bounds are divided by 60.
		int idx, sta_x, sta_y, end_x, end_y;

		sta_x = sta_y = 0;
		end_x = app.map_size_x;
		end_y = app.map_size_y;
		idx = gctrl_v2_chr_view_idx_area_get(app, num);
		if (idx >= 0) {
			sta_x = app.v2_scr_min_x[idx] / 60;
			sta_y = app.v2_scr_min_y[idx] / 60;
			end_x = app.v2_scr_max_x[idx] / 60;
			end_y = app.v2_scr_max_y[idx] / 60;
		}
		// The bounds are half-open; a view max of 600 gives end_x 10, so column 10 counts as
		// outside.
		if (
			(x < sta_x) ||
			(x >= end_x) ||
			(y < sta_y) ||
			(y >= end_y)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reports whether the centre of character num lies inside warp i's box, measured from the
	/// warp's centre, and also nearer to it than the distance sub_dis_get gives for the summed
	/// half-sizes.
	/// </summary>
	private bool worp_area_in_chk(GameLib app, int num, int i) {
		bool sts = false;
		int px, py, clr_flg, clr_flg_bak;
		int sch_x, chk_x, sch_y, chk_y;

		clr_flg = clr_flg_bak = 0;
		chk_x = px = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
		chk_y = py = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
		int cx, cy, sz, sz_y;
		sz = app.worp_atr_size_x[i] / 2;
		sz_y = app.worp_atr_size_y[i] / 2;
		sch_x = app.worp_x[i] + sz;
		sch_y = app.worp_y[i] + sz_y;
		// check if the point is within the area
		cx = px - sch_x;
		if (cx < 0) {
			cx *= -1;
		}
		cy = py - sch_y;
		if (cy < 0) {
			cy *= -1;
		}
		// The strict less-than means a centre exactly on the warp's edge does not count.
		if (cx < sz && cy < sz_y) {
			int range_x, dis, bk_dis;

			range_x = app.gchr_atr_size_x[num] / 2 + sz;
			int range_y;

			range_y = app.gchr_atr_size_y[num] / 2 + sz_y;
			// dis is the reference distance from the origin to the summed half-sizes; bk_dis is
			// the distance between the two centres.
			dis = sub_dis_get(app, 0, 0, range_x, range_y);
			bk_dis = sub_dis_get(app, chk_x, chk_y, sch_x, sch_y);
			if (bk_dis >= 0 && bk_dis < dis) {
	
				clr_flg = 1;
				clr_flg_bak = 1;
			}
		}
		if (clr_flg == 1 && clr_flg_bak == 1) {
			sts = true;
		}
		else if (clr_flg != 0 && chk_y == app.worp_y[i] - KEY_DIR_16) {
			int atr_wlk, cnt;
			atr_wlk = app.atrWlk[9];	// fall attribute 9
			cnt = app.atrWlkCnt[9];
			if (cnt > 0) {
				int x, y, atr_cnt;
	
				x = chk_x / 60;
				y = (chk_y + (60 - 1)) / 60;
				atr_cnt = map_hit_get(app, num, x, y, 0);
				if ((atr_cnt >= atr_wlk) && (atr_cnt < atr_wlk + cnt)) {
					sts = true;
				}
			}
		}
		return sts;
	}

	// only the player and type 1 characters can hit warp points
	// mode 4 only reports the hit without setting up the warp
	private int gctrl_worp_hit_chk(GameLib app, int num, Vector3 pos, int mode) {
		// Only the player or a type 1 character may trigger warps; any other caller sets the warp
		// object's flag to KEY_DIR_3 and gets -1.
		if (num != app.plyIdx && app.gchr_char_type[num] != 1) {
			app.gchr_flg[app.worp_chr_idx] = KEY_DIR_3;	// can't interact with object
			return -1;
		}
		// Scans from the highest index down, so on overlap the later warp wins.
		for (int i = app.worp_chr_cnt - 1; i >= 0; i--) {
			if (app.worp_flg[i] != 0) {
				int w_id;
				Vector3 job_0;
				float val_x, val_z, size_x, size_z;

				// get absolute position of the object
				val_x = app.worp_x[i] / 60f;
				val_z = app.worp_y[i] / 60f;
				if (app.worp_atr_size_x[i] > 60) {
					val_x += (app.worp_atr_size_x[i] - 60) / 2.0f / 60f;
				}
				if (app.worp_atr_size_y[i] > 60) {
					val_z += (app.worp_atr_size_y[i] - 60) / 2.0f / 60f;
				}
				// The y value 2.0 is never compared; only x and z are tested below.
				job_0 = new Vector3(val_x, 2.0f, val_z);
				val_x = pos.x - job_0.x;
				if (val_x < 0.0f) {
					val_x *= -1.0f;
				}
				val_z = pos.z - job_0.z;
				if (val_z < 0.0f) {
					val_z *= -1.0f;
				}
				size_x = app.worp_atr_size_x[i];
				size_x = size_x / 60f / 2.0f;
				size_z = app.worp_atr_size_y[i];
				size_z = size_z / 60f / 2.0f;
				if (val_x < size_x && val_z < size_z) {
					// A warp with exactly 3 parameters passes even in a boat, since the boat bit
					// otherwise blocks it; type 1 characters always pass.
					if ((app.worp_para_cnt[i] == 3) || ((app.scr_hensu[3700] & 8) == 0) || (app.gchr_char_type[num] == 1)) {	// boat
						if (app.gchr_char_type[num] == 1) {
							// Type 1 characters get the warp index, while the player gets the warp
							// object index w_id, so callers must know which kind of caller they
							// are.
							return i;
						}

						w_id = app.worp_chr_idx;
						// object parameter work
						app.worp_on_flg = 1;
						app.worp_hit_idx = i;
						// Mode 4 only records that a warp was hit and which one, without moving
						// the warp object or filling the event data.
						if (mode != 4) {
							app.gchr_flg[w_id] = 1;
							// All four position copies are set to the same value so that the old,
							// make and object positions agree with the current one.
							app.gchr_make_x[w_id] = app.gchr_old_x[w_id] = app.gchr_object_x[w_id] = app.gchr_x[w_id] = app.worp_x[i];
							app.gchr_make_y[w_id] = app.gchr_old_y[w_id] = app.gchr_object_y[w_id] = app.gchr_y[w_id] = app.worp_y[i];
							// quarter turn flag
							app.gchr_muki[w_id] = app.worp_muki[i];
							// Facings above 3 are folded into 0 to 3; for example, 5 becomes 1.
							if (app.gchr_muki[w_id] > 3) {
								app.gchr_muki[w_id] -= 4;
							}
							if (w_id < 2) {
								// For indices below 2, the fine movement position is kept scaled
								// by 65536 and must be reset together with the chip position.
								app.ply_fmov_x[w_id] = app.gchr_x[w_id] * 65536;
								app.ply_fmov_y[w_id] = app.gchr_y[w_id] * 65536;
								app.ply_fmov_muki[w_id] = app.gchr_muki[w_id];
							}
							for (int j = 0; j < 4; j++) {
								app.gchr_height[w_id][j] = app.worp_height[i];
							}
							// event parameter work
							app.makParCnt = app.worp_para_cnt[i];
							for (int j = 0; j < app.makParCnt; j++) {
								app.makParDat[j] = app.worp_para[i][j];
							}
							// The direction parameter is folded the same way as the facing.
							if (app.worp_para[i][2] > 3) {
								app.makParDat[2] -= 4;
							}
							// some doors are not at exact x, y
							if ((app.worp_flg[i] & 2) != 0) {
								app.makParDat[0] = app.gchr_object_x[num] / 60;
							}
							else if ((app.worp_flg[i] & 4) != 0) {
								app.makParDat[1] = app.gchr_object_y[num] / 60;
							}
							else if ((app.worp_flg[i] & 8) != 0) {
								// shift the exit by the target size in the exit direction
								if (app.makParDat[2] == 2) {
									// The exit moves against or along its direction by half the
									// target size plus half a chip; a target width of 180 shifts
									// it by 120.
									app.makParDat[0] -= (app.worp_target_atr_size_x[i] + 60) / 2;
								}
								else if (app.makParDat[2] == 0) {
									app.makParDat[0] += (app.worp_target_atr_size_x[i] + 60) / 2;
								}
								else if (app.makParDat[2] == 1) {
									app.makParDat[1] -= (app.worp_target_atr_size_y[i] + 60) / 2;
								}
								else if (app.makParDat[2] == 3) {
									app.makParDat[1] += (app.worp_target_atr_size_y[i] + 60) / 2;
								}
							}
							// adjust sprite size
							app.gchr_atr_size_x[w_id] = (short) app.worp_atr_size_x[i];
							app.gchr_atr_size_y[w_id] = (short) app.worp_atr_size_y[i];
							// object offset
							app.worpPosAddX = app.worp_x_ofs[i];
							app.worpPosAddY = app.worp_y_ofs[i];
							// zone
							if (app.worp_map_name[i] > 0) {
								// Map names are stored one-based with 0 meaning none, so the kept
								// value is zero-based; a 0 leaves the previous worp_name_bk.
								app.worp_name_bk = (sbyte)(app.worp_map_name[i] - 1);
							}
							// current bit
							if (app.worp_bit_num[i] > 0) {
								// A zero bit number keeps the previously stored worp_bit_bk.
								app.worp_bit_bk = (short) app.worp_bit_num[i];
							}
						}
						return w_id;
					}
				}
			}
		}
		return -1;
	}

	// handles collision for each direction. mode 1 also accepts the warp's extended range
	private int gctrl_worp_hit_chk(GameLib app, int num, short x, short y, int mode) {
		// object check boundary detection
		if (num != app.plyIdx && app.gchr_char_type[num] != 1) {
			app.gchr_flg[app.worp_chr_idx] = KEY_DIR_3;	// can't interact with object
			return -1;
		}
		for (int i = app.worp_chr_cnt - 1; i >= 0; i--) {
			if (app.worp_flg[i] != 0) {
				// The box is enlarged by KEY_DIR_1 on every side. In mode 1 the worp_hani_chk
				// range is accepted on its own, without the boat condition.
				if (
					(
						(x >= app.worp_x[i] - KEY_DIR_1) 
						&& (x < (app.worp_x[i] + app.worp_atr_size_x[i] + KEY_DIR_1))	// ontop extended size boundary
						&& (y >= app.worp_y[i] - KEY_DIR_1)	// y + 15
						&& (y < (app.worp_y[i] + app.worp_atr_size_y[i] + KEY_DIR_1))
						&& ((app.worp_para_cnt[i] == 3) || ((app.scr_hensu[3700] & 8) == 0) || (app.gchr_char_type[num] == 1))	// boat
					)
					||
					((mode == 1) && worp_hani_chk(app, x, y, i))
				) {
					if (app.gchr_char_type[num] == 1) {
						return i;
					}

					// A box hit must also pass the centre test; if it fails, -1 is returned at
					// once and no lower-index warp is tried.
					if (!worp_area_in_chk(app, num, i)) {	// not in collision area
						return -1;
					}

					int w_id;

					// player version of the check
					if ((num == app.plyIdx) && (app.scr_flg[KEY_DIR_23] != 0) && (app.scr_hensu[3871] > 0)) {
						// While flag KEY_DIR_23 and scr_hensu[3871] are set, a special character
						// (gchr_spc 2) standing on the player's position can block the warp,
						// depending on its facing and the player's move direction.
						for (int j = app.eveChrCnt - 1; j >= 2; j--) {
							if ((app.gchr_spc[j] == 2) && gchr_chk_life(app, j) && ((app.gchr_flg[j] & KEY_DIR_18) == 0)) {
								if (
									(x >= app.gchr_x[j]) 
									&& (x < app.gchr_x[j] + app.gchr_atr_size_x[j]) 
									&& (y >= app.gchr_y[j]) 
									&& (y < app.gchr_y[j] + app.gchr_atr_size_y[j])
								) {
									int sts_flg = 0;
									// Each facing blocks three move directions; for example,
									// facing 0 blocks moves 2, 5 and 6. Only the first overlapping
									// character is judged, because of the break.
									switch (app.gchr_muki[j] & 3) {
									case 0:
										if ((app.gchr_move_muki[num] == 2) || (app.gchr_move_muki[num] == 5) || (app.gchr_move_muki[num] == 6)) {
											sts_flg = 1;
										}
										break;
									case 2:
										if ((app.gchr_move_muki[num] == 0) || (app.gchr_move_muki[num] == 4) || (app.gchr_move_muki[num] == 7)) {
											sts_flg = 1;
										}
										break;
									case 3:
										if ((app.gchr_move_muki[num] == 1) || (app.gchr_move_muki[num] == 5) || (app.gchr_move_muki[num] == 4)) {
											sts_flg = 1;
										}
										break;
									case 1:
										if ((app.gchr_move_muki[num] == 3) || (app.gchr_move_muki[num] == 6) || (app.gchr_move_muki[num] == 7)) {
											sts_flg = 1;
										}
										break;
									}
									if (sts_flg != 0) {
										return -1;
									}
									break;
								}
							}
						}
					}
					w_id = app.worp_chr_idx;
					// worp flag collision
					app.worp_on_flg = 1;
					app.worp_hit_idx = i;
					if (mode != 4) {
						app.gchr_flg[w_id] = 1;
						app.gchr_make_x[w_id] = app.gchr_old_x[w_id] = app.gchr_object_x[w_id] = app.gchr_x[w_id] = app.worp_x[i];
						app.gchr_make_y[w_id] = app.gchr_old_y[w_id] = app.gchr_object_y[w_id] = app.gchr_y[w_id] = app.worp_y[i];
						// quarter turn
						app.gchr_muki[w_id] = app.worp_muki[i];
						if (app.gchr_muki[w_id] > 3) {
							app.gchr_muki[w_id] -= 4;
						}
						if (w_id < 2) {
							app.ply_fmov_x[w_id] = app.gchr_x[w_id] * 65536;
							app.ply_fmov_y[w_id] = app.gchr_y[w_id] * 65536;
							app.ply_fmov_muki[w_id] = app.gchr_muki[w_id];
						}
						for (int j = 0; j < 4; j++) {
							app.gchr_height[w_id][j] = app.worp_height[i];
						}
						// store the para data as event data, from previously stored data
						app.makParCnt = app.worp_para_cnt[i];
						for (int j = 0; j < app.makParCnt; j++) {
							app.makParDat[j] = app.worp_para[i][j];
						}
						if (app.worp_para[i][2] > 3) {
							app.makParDat[2] -= 4;
						}
						if ((app.worp_flg[i] & 2) != 0) {
							// door is not at exact x, y
							app.makParDat[0] = app.gchr_object_x[num] / 60;
						}
						else if ((app.worp_flg[i] & 4) != 0) {
							app.makParDat[1] = app.gchr_object_y[num] / 60;
						}
						else if ((app.worp_flg[i] & 8) != 0) {
							int size;

							// position is further adjusted if size limit is greater than 60 (1 chip)
							if (app.makParDat[2] == 2 || app.makParDat[2] == 0) {
								if (app.worp_target_atr_size_x[i] > 60) {
									size = (app.worp_target_atr_size_x[i] + 60) / 2;
								}
								else {
									size = 60;
								}
							}
							else if (app.makParDat[2] == 1 || app.makParDat[2] == 3) {
								if (app.worp_target_atr_size_y[i] > 60) {
									size = (app.worp_target_atr_size_y[i] + 60) / 2;
								}
								else {
									size = 60;
								}
							}
							else {
								size = 60;
							}
							app.makParDat[0] = muki_pos_get(app, 0, (short) app.makParDat[0], (sbyte) app.makParDat[2], size);
							app.makParDat[1] = muki_pos_get(app, 1, (short) app.makParDat[1], (sbyte) app.makParDat[2], size);
						}
						// post collision setup
						// adjust chr area size
						app.gchr_atr_size_x[w_id] = (short) app.worp_atr_size_x[i];
						app.gchr_atr_size_y[w_id] = (short) app.worp_atr_size_y[i];
						// object offset
						app.worpPosAddX = app.worp_x_ofs[i];
						app.worpPosAddY = app.worp_y_ofs[i];
						// zone bounds
						if (app.worp_map_name[i] > 0) {
							app.worp_name_bk = (sbyte) (app.worp_map_name[i] - 1);
						}
						if (app.worp_bit_num[i] > 0) {
							app.worp_bit_bk = (short) app.worp_bit_num[i];
						}
					}
					return w_id;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns 0 when no warp is in progress, a warp overlaps the character at x, y, that warp's
	/// facing is above 3, no move key is held, and the warp is not the pending talk target (talk
	/// ids offset by 1000); otherwise it returns -1.
	/// </summary>
	private int gctrl_ex_worp_hit_chk(GameLib app, int num, short x, short y) {
		int idx;
		int sts = -1;

		if (app.now_worp_hit != 0) {
			return -1;	// nothing
		}
		int i = gctrl_worp_idx_search(app, num, x, y);
		idx = i;
		if (i >= 0 && app.worp_muki[idx] > 3 && (app.joy & DEF_KEY_MOVE) == 0 && app.ply_next_talk_id - 1000 != idx) {
			sts = 0;
		}
		return sts;
	}

	// gets object id from said desired x, y
	// this is a rectangular collider, like many of the other functions
	public int gctrl_worp_idx_search(GameLib app, int num, short x, short y) {
		for (int i = app.worp_chr_cnt - 1; i >= 0; i--) {
			// Box overlap with an inclusive near edge; a 60-wide character at x 60 counts against
			// a warp starting at 120.
			if (app.worp_flg[i] != 0 && x + app.gchr_atr_size_x[num] >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i]
					&& y + app.gchr_atr_size_y[num] >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i]) {
				return i;
			}
		}
		return -1;
	}

	// checks for an object point related to the specified x, y
	public int map_worp_chk(GameLib app, short x, short y) {
		// The point is moved in by KEY_DIR_16 before a half-open containment test against each
		// active warp.
		x += KEY_DIR_16;
		y += KEY_DIR_16;

		for (int i = app.worp_chr_cnt - 1; i >= 0; i--) {
			if (app.worp_flg[i] != 0) {	// object is active
				if (x >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i] && y >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i]) {
					return i;
				}
			}
		}
		return -1;
	}

	// chr data index get
	private int gctrl_chr_idx_search(GameLib app, int num, Vector3 pos, int mode) {
		return gctrl_chr_idx_search_sub(app, num, pos, mode, 0);
	}

	private int gctrl_chr_idx_search_sub(GameLib app, int num, Vector3 pos, int mode, int sub) {
		int no_fwd = 0;
		int chk_ply = 0;

		// Bit 128 turns off the forward offset, and SYS_KEY_BUTTON_ON skips the warp test; both
		// are removed before mode is used further.
		if ((mode & 128) != 0) {
			mode &= ~128;
			no_fwd = 1;
		}
		if ((mode & SYS_KEY_BUTTON_ON) != 0) {	// 256
			mode &= ~SYS_KEY_BUTTON_ON;
			chk_ply = 1;
		}
		if (sub == 0 && chk_ply == 0) {
			int worp_idx;
			worp_idx = gctrl_worp_hit_chk(app, num, pos, 0);
			if (worp_idx >= 0) {
				if (app.gchr_char_type[num] == 1) {
					// A type 1 character's warp index is replaced by SYS_KEY_BUTTON_ON so the
					// caller can tell it apart from a character id; worp_ret marks either kind of
					// warp result.
					worp_idx = SYS_KEY_BUTTON_ON;
				}
				app.worp_ret = 1;
				return worp_idx;
			}
		}
		if (no_fwd == 0) {
			pos += Project3D.FieldManager.ObjectPosForwardGet(app.plyIdx, 0.5f);
		}

		int chara_id = -1;

		// A character is returned only while the player is grounded; GetCharaID(true) is tried as
		// a fallback on top-level calls only, and -1 means nothing was found.
		if (Project3D.FieldManager.GetIsGround(app.plyIdx)) {
			chara_id = Project3D.FieldManager.GetCharaID(false);
			if (chara_id == -1 && sub == 0) {
				chara_id = Project3D.FieldManager.GetCharaID(true);
			}
		}
		return chara_id;
	}

	private int gctrl_chr_idx_search(GameLib app, int num, short x, short y, int mode) {
		// search mode
		return gctrl_chr_idx_search_sub(app, num, x, y, mode, 0);
	}

	private int gctrl_chr_idx_search_sub(GameLib app, int num, short x, short y, int mode, int sub) {
		int x_poi, y_poi, cen_x, cen_y, idx, end, range;
		int work_mgn_x, work_mgn_y, work_chk_x, work_chk_y;
		int muki_f;
		int no_size = 0;
		int chk_ply = 0;
		int chk_flg = 0;

		// initialize shared vars to x, z
		work_chk_x = x;
		work_chk_y = y;
		// muki_f keeps the mode with its flag bits so the edge retry below can pass it on
		// unchanged.
		muki_f = mode;
		x_poi = app.gchr_x[num] + KEY_DIR_16; // search x
		y_poi = app.gchr_y[num] + KEY_DIR_16; // search y

		if ((mode & 128) != 0) {
			mode &= ~128;
			no_size = 1;
		}
		if ((mode & SYS_KEY_BUTTON_ON) != 0) {	// 256
			mode &= ~SYS_KEY_BUTTON_ON;
			chk_ply = 1;
		}
		if (sub == 0 && chk_ply == 0) {
			int worp_idx;
			worp_idx = gctrl_worp_hit_chk(app, num, x, y, 0);
			if (worp_idx >= 0) {
				if (app.gchr_char_type[num] == 1) {
					worp_idx = SYS_KEY_BUTTON_ON;
				}
				app.worp_ret = 1;
				return worp_idx;
			}
		}
		// Mode 1 scans characters upward from 0, and any other mode scans downward, which decides
		// who wins on overlap.
		if (mode == 1) {
			idx = 0;
			range = 1;
			end = app.eveChrCnt;
		}
		else {
			idx = app.eveChrCnt - 1;
			range = -1;
			end = -1;
		}
		work_mgn_x = x;
		work_mgn_y = y;
		// Unless bit 128 is set, the search box spans the searcher's full size starting at x, y.
		if (no_size == 0) {
			work_mgn_x += app.gchr_atr_size_x[num] - 1;
			work_mgn_y += app.gchr_atr_size_y[num] - 1;
		}
		// center of the searching character
		cen_x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
		cen_y = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
		// In a retry, sub bits 1 and 2 move the search point one unit in +x or -x, and bits 4 and
		// 8 move it in +y or -y.
		if ((sub & 1) != 0) {
			x_poi += 1;
		}
		else if ((sub & 2) != 0) {
			x_poi -= 1;
		}
		if ((sub & 4) != 0) {
			y_poi += 1;
		}
		else if ((sub & 8) != 0) {
			y_poi -= 1;
		}
		int i = idx;
		do {
			// basic run object checks
			if (i != num && i != app.ply_act_num && i != app.worp_chr_idx && gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0 && app.gchr_char_type[i] != 14) {
				if (app.gchr_move_type[i] == 5) {	// movement that requires mst_eve_ctrl
					if (sub == 0) {
						// Characters with move type 5 match only when the searcher's centre lies
						// inside them, and only on top-level calls.
						if (cen_x >= app.gchr_x[i] && cen_x <= app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1) && cen_y >= app.gchr_y[i] && cen_y <= app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1)) {
							return i;
						}
					}
				}
				else if (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 || app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == KEY_DIR_SC_UP) {	// can interact with NPC
					if (num < 2) {
						// for player use, unique range checker
						int foundx, foundz, checkx, checkz, relate_x, relate_z;
						int wk_EveBoxX, wk_EveBoxY;

						wk_EveBoxX = app.gchr_atr_size_x[i] / 2;
						foundx = app.gchr_x[i] + wk_EveBoxX;
						relate_x = checkx = x_poi - foundx;
						if (checkx < 0) {
							checkx *= -1;
						}
						wk_EveBoxY = app.gchr_atr_size_y[i] / 2;
						foundz = app.gchr_y[i] + wk_EveBoxY;
						relate_z = checkz = y_poi - foundz;
						if (checkz < 0) {
							checkz *= -1;
						}
						// is within x, y player bounding box
						if ((checkx < wk_EveBoxX && checkz < wk_EveBoxY) || (app.scr_hensu[299] == 0 && i == 2 && checkx <= wk_EveBoxX && checkz <= wk_EveBoxY)) {	// script switch
							return i;
						}
						if (sub == 0) {
							if (checkx <= wk_EveBoxX && checkz <= wk_EveBoxY) {
								// A point exactly on the box edge sets direction bits from the
								// sign of its offset from centre; offset +30 on a 60-wide box sets
								// bit 1.
								if (checkx == wk_EveBoxX || checkz == wk_EveBoxY) {
									// on the edge of the box: retry with the search point nudged inside
									if (checkx == wk_EveBoxX && checkz == wk_EveBoxY) {
										if (relate_x < 0) {
											chk_flg |= 0x2;
										}
										else {
											chk_flg |= 0x1;
										}
										if (relate_z < 0) {
											chk_flg |= 0x8;
										}
										else {
											chk_flg |= 0x4;
										}
									}
									else if (checkx == wk_EveBoxX) {
										if (relate_x < 0) {
											chk_flg |= 0x2;
										}
										else {
											chk_flg |= 0x1;
										}
									}
									else {
										if (relate_z < 0) {
											chk_flg |= 0x8;
										}
										else {
											chk_flg |= 0x4;
										}
									}
								}
							}
							if (chk_flg != 0 && sub == 0) {
								// The retry moves the point one unit away from this character's
								// centre. A hit on any other character wins, while a hit on the
								// same one is ignored and the scan continues.
								int ret = gctrl_chr_idx_search_sub(app, num, (short)work_chk_x, (short)work_chk_y, muki_f, chk_flg);
								if (ret != -1 && ret != i) {
									return ret;
								}
								chk_flg = 0;
							}
						}
					}
					else if (sub == 0 && x_poi >= app.gchr_x[i] && x_poi <= app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1) && y_poi >= app.gchr_y[i] && y_poi <= app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1)) {
						return i;
					}
				}
				else {
					// Other characters match when the search box overlaps theirs, edges included;
					// only top-level calls return them.
					if (x <= app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1) && work_mgn_x >= app.gchr_x[i] && y <= app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1) && work_mgn_y >= app.gchr_y[i]) {
						if (sub == 0) {
							return i;
						}
					}
				}
			}
			i += range;
		} while (i != end);
		return -1;
	}

	// find the nearest living enemy, optionally limited by height and distance
	private int near_mst_get(GameLib app, short posX, short posY, int height, short disChk) {
		int i, check, relv_x, relv_y;
		// The KEY_DIR_2 bit of height turns off the height filter, and the KEY_DIR_1 bits hold the
		// height to match.
		int flg = height & KEY_DIR_2;
		height &= KEY_DIR_1;

		check = -1;
		// relv_x holds the best distance so far; a positive disChk makes it a limit, so only
		// enemies closer than disChk count.
		relv_x = int.MaxValue;
		if (disChk > 0) {
			relv_x = (int)disChk;
		}
		for (i = app.mst_idx_sta; i <= app.mst_idx_max; i++) {
			if (gchr_chk_life(app, i) && scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) != 0
					 && chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && app.gchr_hp[i] > 0 && app.gchr_char_type[i] == 1) {
				// check height (used in mst behavior)
				if (flg != 0 || app.gchr_height[i][app.gchr_muki[i] & 3] == height) {
					// Distance is Manhattan distance; an offset of (-30, 40) scores 70. The strict
					// comparison keeps the lower index on a tie, and -1 means none found.
					relv_y = app.gchr_x[i] - posX;
					int y = app.gchr_y[i] - posY;
					if (relv_y < 0) {
						relv_y *= -1;
					}
					if (y < 0) {
						y *= -1;
					}
					relv_y += y;
					if (relv_x > relv_y) {
						relv_x = relv_y;
						check = i;
					}
				}
			}
		}
		return check;
	}

	/// <summary>
	/// Passes only when chk's gchr_mtk_cnt and num's action count are both zero and both stand at
	/// the same height. A muki of 9999 skips the range test.
	/// </summary>
	private bool char_atr_chk(GameLib app, int num, int muki, int chk) {
		bool sts = false;
		sbyte cnt = app.gchr_mtk_cnt[chk];

		if (cnt == 0 && app.gchr_act_cnt[num] == 0) {
			if (app.gchr_height[num][app.gchr_muki[num] & 3] != app.gchr_height[chk][app.gchr_muki[chk] & 3]) {
				return false;
			}

			if (muki == 9999) {
				return true;
			}
			if (chr_wid_range_chk(app, num, chk, muki, 8) != 0) {
				sts = true;
			}
		}
		return sts;
	}

	// checks the attack range of num against type 1 characters at the same height
	private int char_atr_chk2(GameLib app, int num, int tarDis) {
		int i;

		// Scans type 1 characters downward, skipping num and the player's two actors. It returns
		// the first one in the screen area, alive, without the KEY_DIR_18 flag and within tarDis,
		// or -1 when the loop runs out.
		for (i = app.eveChrCnt - 1; i >= 0; i--) {
			if (app.gchr_char_type[i] != 1 || i == num || i == app.ply_act_num || i == app.ply_sub_num) {
				continue;
			}

			// if in same height
			if (app.gchr_height[i][app.gchr_muki[i] & 3] == app.gchr_height[num][app.gchr_muki[num] & 3]) {
				if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) && gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0 && chr_wid_range_chk(app, num, i, 127, tarDis) != 0) {
					break;
				}
			}
		}
		return i;
	}

	// main loop scroller
	// clears old, and sets map cnt to 0
	private void run_scr_work_clr(GameLib app) {
		// Resets per-frame state, and counts the scroll and move lock counters down to zero
		// without going below it.
		app.spd_mul = 0;
		app.gchr_main_sub_flg = 0;
		if (app.scr_move_flg > 0) {
			app.scr_move_flg--;
		}
		if (app.move_add_lock > 0) {
			app.move_add_lock--;
		}
		for (int i = 0; i < app.map_size_x; i++) {
			for (int j = 0; j < app.map_size_y; j++) {
				// remove bit, make all available
				if ((app.map_data[i][j] & 8192) != 0 && app.map_atr_cnt[i][j] == 0) {
					app.map_data[i][j] &= ~8192;
				}
				app.map_atr_cnt[i][j] = 0;
			}
		}
		app.map_top_obj_wind_flg = 0;
		ship_btn_ctrl_init(app);
	}

	// get the direction from the player to another character
	private int talk_dir_chk(GameLib app, int chr_id, int ply_id) {
		int ret_muki;	// player direction for npc to check
		ret_muki = -1;

		// Only characters without flag 128 and with an image number from 2 to KEY_DIR_28 get a
		// direction; all others give -1.
		if ((app.gchr_flg[chr_id] & 128) == 0 && app.gchr_image_num[chr_id] >= 2 && app.gchr_image_num[chr_id] <= KEY_DIR_28) {
			if (app.gchr_atr_size_x[chr_id] == 60 && app.gchr_atr_size_y[chr_id] == 60) {
				// keep only the larger of the x and z distances
				int relate_x, relate_z;
				int work, work_z;

				work = relate_x = app.gchr_x[chr_id] - app.gchr_x[ply_id];
				if (work < 0) {
					work *= -1;
				}
				work_z = relate_z = app.gchr_y[chr_id] - app.gchr_y[ply_id];
				if (work_z < 0) {
					work_z *= -1;
				}
				// The larger axis wins, and a tie keeps z; an offset of (120, 60) keeps x and
				// returns 2. Equal positions return -1.
				if (work > work_z) {
					relate_z = 0;
				}
				else {
					relate_x = 0;
				}
				// check x, z cardinals align with player
				if (relate_x > 0) {
					ret_muki = 2;
				}
				else if (relate_x < 0) {
					ret_muki = 0;
				}
				if (relate_z > 0) {
					ret_muki = 1;
				}
				else if (relate_z < 0) {
					ret_muki = 3;
				}
			}
			else {
				// Characters larger than one chip report their own facing instead.
				ret_muki = app.gchr_muki[chr_id];
			}
		}
		return ret_muki;
	}

	// x speed for a character direction
	private int muki_spd_x_get(GameLib app, int muki, int spd) {
		int retSpd = 0;

		// based off of character directions
		switch (muki) {
		case 0:
			retSpd = spd;
			break;

		case 2:
			retSpd = -spd;
			break;

		case 4:
		case 7:
			retSpd = spd * 49152 / 65536;
			break;

		case 5:
		case 6:
			// The sign is applied after the integer division, so speed 10 gives -7, matching the
			// +7 on the positive side.
			retSpd = -(spd * 49152 / 65536);
			break;
		}
		return retSpd;
	}

	private int muki_spd_y_get(GameLib app, int muki, int spd) {
		int retSpd = 0;

		// Facing 3 is +y and facing 1 is -y; the diagonals use the same 3/4 scale as the x method,
		// paired so that 4 and 5 go in -y and 6 and 7 in +y.
		switch (muki) {
		case 3:
			retSpd = spd;
			break;

		case 1:
			retSpd = -spd;
			break;

		case 6:
		case 7:
			retSpd = spd * 49152 / 65536;
			break;

		case 4:
		case 5:
			retSpd = -(spd * 49152 / 65536);
			break;
		}
		return retSpd;
	}

	// if switch, check if switch is on
	private int swt_on_off_chr_chk(GameLib app, int talk_id, int bk_talk_id) {
		int sts = 0;

		// Returns 1 only when both ids are valid, one character uses image 57 and the other 58 in
		// either order, and the two stand on exactly the same position.
		if ((talk_id != -1) && (bk_talk_id != -1)) {
			if (
				((app.gchr_image_num[talk_id] == 57) && (app.gchr_image_num[bk_talk_id] == 58)) || 
				((app.gchr_image_num[talk_id] == 58) && (app.gchr_image_num[bk_talk_id] == 57))
			) {
				if ((app.gchr_x[talk_id] == app.gchr_x[bk_talk_id]) && (app.gchr_y[talk_id] == app.gchr_y[bk_talk_id])) {
					sts = 1;
				}
			}
		}
		return sts;
	}

	// once every click
	private bool hp_history_btn_chk(int mode) {
		bool sts = false;

		// Each mode reads one button index (8, 9 or 5); any other mode returns false.
		if (mode == 0) {
			sts = Input_GetButtonDown(8);
		}
		else if (mode == 1) {
			sts = Input_GetButtonDown(9);
		}
		else if (mode == 2) {
			sts = Input_GetButtonDown(5);
		}
		return sts;
	}
}
