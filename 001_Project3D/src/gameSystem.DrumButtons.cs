/*
 * Runs scrolling "drum" button lists held in per-slot drag arrays, plus touch flick, double-tap
 * and key-buffer helpers. Each frame dram_button_ctrl takes a state from drag_ctrl. It then
 * advances any spin or snap motion and moves drag_btn_idx by whole items. The remaining pixel
 * shift is stored in drag_btn_add_idx, drag_btn_add_posx and drag_btn_add_posy.
 * dram_button_draw_ctrl reads those values afterwards, so it must run after dram_button_ctrl in
 * the same frame. flick_chk turns a released touch into a direction, double_touch_ctrl and
 * double_touch_chk track repeat taps per finger, and key_buf_clear and the dim_key helpers reset
 * key and cursor state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.Networking;
using UnityEngine.EventSystems;


public partial class gameSystem {
	/// <summary>
	/// Set by double_touch_init; while false, double_touch_ctrl does nothing and double_touch_chk
	/// returns false.
	/// </summary>
	bool double_touch_chk_flg;


	public GameLib gameLibWork = new GameLib();

	/// <summary>
	/// key_buf_clear resets only entries 0..2 of these four arrays to -1.
	/// </summary>
	public volatile int[] old_mv_x = new int[8];
	public volatile int[] old_mv_y = new int[8];

	public volatile int[] old_mv_x2 = new int[8];
	public volatile int[] old_mv_y2 = new int[8];

	/// <summary>
	/// Read as [cursor x][cursor y] by check_dim_csr_idx; rows exist only after dim_key_work_init
	/// has allocated them.
	/// </summary>
	private int[][] check_key_dim_tbl = new int[16][];

	//　共有データ
	private SHARED_DATA shared_data = new SHARED_DATA();

	/// <summary>
	/// Indexed by tid = key_idx - KEY_DIR_ANA_ALL in flick_chk; a start of -1 means no press has
	/// begun inside the area.
	/// </summary>
	private int[] flick_start_y = new int[4];		// loop i < 4
	/// <summary>
	/// 0 means no press yet; held at 1 while the touch stays inside the area, then counts up to 10
	/// once it leaves.
	/// </summary>
	private int[] flick_time = new int[4];		// loop i < 4
	/// <summary>
	/// Time of the first tap per finger, compared against 0.3 s in double_touch_ctrl.
	/// </summary>
	private float[] double_touch_chk_time = new float[3];		// touch slots 0..2 (double_touch_init)
	/// <summary>
	/// Per finger: 0 idle, 1 first tap seen, 2 second tap within 0.3 s; a 2 lasts only until the
	/// next double_touch_ctrl call.
	/// </summary>
	private byte[] double_touch_stat = new byte[3];		// touch slots 0..2 (double_touch_init)

	/// <summary>
	/// Both columns of every key slot are zeroed by key_buf_clear.
	/// </summary>
	public int[,] sys_key_ana = new int[KEY_ALL_WORK_IDX, 2];		// key slots, columns 0..1
	public int[] sys_key_draw_proc = new int[KEY_ALL_WORK_IDX];		// key slots
	public long sys_key_old_cnt;
	public long sys_key_old_cnt_w;

	/*=============================================================================*/
	/*																			       */
	/*  ボタン処理																       */
	/*                                                                             */
	/*=============================================================================*/
	int dram_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, long key){
		/*
		drag_id	ドラッグワーク
		list_start	リストスタート
		list_idx	オーバーのリスト
		*/
		int i, stat, x, y, ret, list_num, width, height, list_all_num, retu, gyo;

		// Return value; it becomes the touched index i only when an idle KEY_DIR_4 reaches the
		// final branch, otherwise it stays -1.
		int ret_idx = -1;
		int flg, flg2, goukei;
		int xx = 0, yy = 0;
		int flick_flg = 0;
		int flick_flg2 = 0;
		int xx_old = 0, yy_old = 0;
		int seikei_flg = 0;

		// An unregistered slot returns at once and leaves list_start and list_idx unchanged.
		if(drag_set_flg[drag_id] == 0){
			return(-1);
		}

		// Horizontal math moves one item per width pixels; vertical math moves retu items per
		// height pixels.
		width = drag_btn_width[drag_id];
		height = drag_btn_height[drag_id];
		list_all_num = drag_btn_list_all_num[drag_id];
		retu = drag_btn_retu[drag_id];
		gyo = drag_btn_gyo[drag_id];

		// Reset first, so the early return below leaves drag_btn_stat at 0.
		drag_btn_stat[drag_id] = 0;			//　ステータスリセット


		// stat is the gesture state and i the item index under the touch; xx and yy take the drag
		// offset.
		stat = drag_ctrl(drag_id,out xx, out yy, out i, out x, out y, flick_on, 7, 6);

		// If the list fits in gyo * retu items, or a roll move is set, only KEY_DIR_4 goes on;
		// anything else returns -1 with no outputs written.
		if( list_all_num <= (gyo * retu) && stat != KEY_DIR_4 ||		// フリック出来ないリスト
			dram_roll_move_flg[drag_id] != 0 && stat != KEY_DIR_4){
			return(-1);
		}

		// A tap counts only near the current selection: exactly on it when a roll move is set,
		// otherwise within one. With select 5 and i 7, 6 < 7 turns stat to 0.
		if(stat == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1){
			if(dram_roll_move_flg[drag_id] != 0 && drag_btn_select_idx[drag_id] != i ||
				dram_roll_move_flg[drag_id] == 0 && (drag_btn_select_idx[drag_id]-1 > i ||
													 drag_btn_select_idx[drag_id]+1 < i)){
				stat = 0;
			}
		}

		// KEY_DIR_5 is handled as no action.
		if(stat == KEY_DIR_5) {
			stat = 0;
		}

		drag_btn_stat[drag_id] = stat;
		ret = 0;

		// Spin branch: a new drag saves the live offset in xx_old/yy_old and stops the spin; the
		// flick_flg2 block below folds that offset into the index.
		if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0){		// 回転中
			if(drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1){		// ドラッグ開始？
				flick_flg = 1;
				flick_flg2 = 1;
				xx_old = drag_btn_addx[drag_id];
				yy_old = drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;

				drag_btn_select_roll_cnt[drag_id] = 0;

			} else {
				// Horizontal spin loses 5 per call. Once below 5, the offset becomes whole items
				// plus a snap. With width 100, flg -250 and idx 0, idx becomes 2 and hoseix -50
				// with hosei_addx +10.
				if(drag_btn_spdx[drag_id] != 0){		// 横の回転
					drag_btn_addx[drag_id] += drag_btn_spdx[drag_id];
					if(drag_btn_spdx[drag_id] > 0){
						drag_btn_spdx[drag_id] -= 5;
					} else if(drag_btn_spdx[drag_id] < 0){
						drag_btn_spdx[drag_id] += 5;
					}
					xx = drag_btn_addx[drag_id];

					if(drag_btn_spdx[drag_id] < 5 && drag_btn_spdx[drag_id] > -5){
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;

						flg = xx;
						xx = 0;

						if(flg < 0 && drag_btn_idx[drag_id] < list_all_num - gyo){			// 次の項目〜か
							drag_btn_idx[drag_id] += flg * -1 / width;
							if(drag_btn_idx[drag_id] > list_all_num - gyo){
								drag_btn_idx[drag_id] = list_all_num - gyo;
							} else {
								if(flg * -1 % width > width / 2){
									drag_btn_idx[drag_id]++;
									flg = width + flg % width;
									drag_btn_hosei_addx[drag_id] = -10;
								} else {
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = flg % width;
								xx = drag_btn_hoseix[drag_id];
								flick_flg = 1;
							}
						} else if(flg > 0 && drag_btn_idx[drag_id] > 0){		// 前の項目か
							drag_btn_idx[drag_id] += flg * -1 / width - 1;
							flg = flg % width - width;
							if(drag_btn_idx[drag_id] < 0){
								drag_btn_idx[drag_id] = 0;
							} else {
								if(flg * -1 % width > width / 2){
									drag_btn_idx[drag_id]++;
									flg = width + flg % width;
									drag_btn_hosei_addx[drag_id] = -10;
								} else {
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = flg % width;
								xx = drag_btn_hoseix[drag_id];
								flick_flg = 1;
							}
						}
					} else {
						flick_flg = 1;
					}
				} else {							// 縦の補正
					// Vertical speed is scaled by 65535 and keeps 85% each call. 20*65535 adds 20
					// pixels and leaves 17*65535.
					drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;			// １万未満は反映しない
					drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85 / 100;
					yy = drag_btn_addy[drag_id];

					// Stopping: cc is the remaining speed's size, at least 1, and becomes the
					// per-call snap step.
					if(drag_btn_spdy[drag_id] / 65535 < 5 && drag_btn_spdy[drag_id] / 65535 > -5){
						int cc;
						cc = drag_btn_spdy[drag_id] / 65535;
						if(cc < 0){ cc *= -1;}
						else if(cc == 0){ cc = 1;}

						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;

						goukei = yy;
						yy = 0;

						// Upward offset: each full height adds retu, and a partial row adds retu
						// more, with one wrap. With height 50, retu 2 and goukei -120, idx gains 6
						// and hoseiy becomes 30.
						if(goukei < 0){
							drag_btn_idx[drag_id] += goukei * -1 / height * retu;
							if(goukei % height != 0){
								drag_btn_idx[drag_id] += retu;
							}
							goukei = height + goukei % height;
							
							drag_btn_hosei_addy[drag_id] = -cc;
							
							if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]){
								drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
							}

							drag_btn_hoseiy[drag_id] = goukei % height;
							yy = drag_btn_hoseiy[drag_id];
							flick_flg = 1;
						} else if(goukei > 0){
							if(drag_btn_idx[drag_id] > 0 || drag_btn_add_idx[drag_id] < 0){
								if(goukei % height == 0){
									drag_btn_idx[drag_id] += goukei * -1 / height * retu;
								} else {
									drag_btn_idx[drag_id] += goukei * -1 / height * retu - retu;
								}
								goukei = goukei % height - height;
								
								if(drag_btn_idx[drag_id] < 0){
									drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
								}
						
								drag_btn_hosei_addy[drag_id] = cc;

								drag_btn_hoseiy[drag_id] = goukei % height;
								yy = drag_btn_hoseiy[drag_id];
								flick_flg = 1;
							}
						}
					} else {
						flick_flg = 1;
					}
				}
			}
		} else if(drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0){
			if(drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1){		// ドラッグ開始？
				flick_flg = 1;
				flick_flg2 = 2;
				xx_old = drag_btn_hoseix[drag_id];
				yy_old = drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;

				drag_btn_select_roll_cnt[drag_id] = 0;

			} else {
				// hoseix moves by hosei_addx and clears when its size falls below 10 or reaches
				// width.
				if(drag_btn_hoseix[drag_id] != 0){
					drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
					flg = drag_btn_hoseix[drag_id];
					if(flg < 0){ flg *= -1;}
					if(flg < 10 || flg >= width){
						drag_btn_hoseix[drag_id] = 0;
						drag_btn_hosei_addx[drag_id] = 0;
					}
					xx = drag_btn_hoseix[drag_id];
					flick_flg = 1;
				}
				// hoseiy clears when its size drops below the step size or reaches height, so a
				// step of 10 from 40 ends at 0.
				if(drag_btn_hoseiy[drag_id] != 0){
					drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
					flg = drag_btn_hoseiy[drag_id];
					if(flg < 0){ flg *= -1;}
					flg2 = drag_btn_hosei_addy[drag_id];
					if(flg2 < 0){ flg2 *= -1;}
					if(flg < flg2 || flg >= height){
						drag_btn_hoseiy[drag_id] = 0;
						drag_btn_hosei_addy[drag_id] = 0;
					}
					yy = drag_btn_hoseiy[drag_id];
					flick_flg = 1;
				}
			}
		} else {
			// A roll count left by an earlier neighbour tap turns into KEY_DIR_4 on the selected
			// item. That tap fails the neighbour test below and reaches the final branch,
			// returning the selected index.
			if(drag_btn_select_roll_cnt[drag_id] > 0){
				drag_btn_select_roll_cnt[drag_id] = 0;
				i = drag_btn_select_idx[drag_id];

				drag_btn_stat[drag_id] = KEY_DIR_4;
				stat = KEY_DIR_4;
			}

			// Normal move: no gesture, or a tap at least one item away from the selection.
			if(stat == 0 || ( stat == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1 &&
							 (drag_btn_select_idx[drag_id]-1 >= i || 
							  drag_btn_select_idx[drag_id]+1 <= i))){		// 通常の移動
				// Key bit 0x1 gives +10 and bit 0x8 gives -10, only when no offset is pending;
				// seikei_flg forces a full one-item step.
				if((key & 0x9) != 0 && xx == 0 && yy == 0){			// キーパッドからの移動
					if((key & 0x1) != 0){					// up
						yy = 10;
					} else {
						yy = -10;
					}
					seikei_flg = 1;
				} else if(stat == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1){
					if(drag_btn_select_idx[drag_id]-1 >= i){
						yy = 10;
					} else if(drag_btn_select_idx[drag_id]+1 <= i){
						yy = -10;		// upは減らす
					}
					seikei_flg = 1;			// up/dwは途中で止めない

					stat = 0;
					drag_btn_stat[drag_id] = stat;
					drag_btn_select_roll_cnt[drag_id] = 1;			// １׮カウント開始
				}


				// A one-off ±10 offset is turned into an index step plus snap. Horizontal mode
				// clamps to 0..list_all_num-gyo; vertical mode wraps.
				if(xx != 0 || yy != 0){			// キーパッドからの移動
					flg = xx;
					flg2 = yy;
					xx = 0;
					yy = 0;
					if(drag_btn_mode[drag_id] == 0){		// 左右
						if(flg < 0 && drag_btn_idx[drag_id] < list_all_num - gyo){			// 次の項目〜か

							drag_btn_idx[drag_id] += flg * -1 / width;

							if(drag_btn_idx[drag_id] > list_all_num - gyo){
								drag_btn_idx[drag_id] = list_all_num - gyo;
							} else {
								if(flg * -1 % width > width / 2){
									drag_btn_idx[drag_id]++;
									flg = width + flg % width;
									drag_btn_hosei_addx[drag_id] = -10;
								} else {
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = flg % width;
								xx = drag_btn_hoseix[drag_id];
								flick_flg = 1;
							}
						} else if(flg > 0 && drag_btn_idx[drag_id] > 0){		// 前の項目か
							drag_btn_idx[drag_id] += flg * -1 / width - 1;
							flg = flg % width - width;
							if(drag_btn_idx[drag_id] < 0){
								drag_btn_idx[drag_id] = 0;
							} else {
								if(flg * -1 % width > width / 2){
									drag_btn_idx[drag_id]++;
									flg = width + flg % width;
									drag_btn_hosei_addx[drag_id] = -10;
								} else {
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = flg % width;
								xx = drag_btn_hoseix[drag_id];
								flick_flg = 1;
							}
						}
					} else {				// 上下
						if(flg2 < 0){
							drag_btn_idx[drag_id] += flg2 * -1 / height * retu;
							// With height 50, retu 1 and flg2 -10 under seikei_flg, idx gains 1
							// and hoseiy 40 slides to 0 at -10 per call.
							if(flg2 * -1 % height > height / 2 || seikei_flg != 0){
							    if(flg2 % height != 0){
								    drag_btn_idx[drag_id] += retu;
							    }
							    if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]){
								    drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
							    }
								flg2 = height + flg2 % height;
								drag_btn_hosei_addy[drag_id] = -10;
							} else {
								drag_btn_hosei_addy[drag_id] = 10;
							}
							drag_btn_hoseiy[drag_id] = flg2 % height;
							yy = drag_btn_hoseiy[drag_id];
							flick_flg = 1;
						} else if(flg2 > 0){
							// With flg2 10 and height 50, idx drops by retu and flg2 becomes -40.
							// Without seikei_flg, 40 > 25 moves idx back and leaves a snap of 10.
							if(flg2 % height == 0){
								drag_btn_idx[drag_id] += flg2 * -1 / height * retu;
							} else {
								drag_btn_idx[drag_id] += flg2 * -1 / height * retu - retu;
							}
							flg2 = flg2 % height - height;

							if(drag_btn_idx[drag_id] < 0){
								drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
							}
							if(flg2 * -1 % height > height / 2 && seikei_flg == 0){
							    drag_btn_idx[drag_id] += retu;
								flg2 = height + flg2 % height;
								drag_btn_hosei_addy[drag_id] = -10;
							} else {
								drag_btn_hosei_addy[drag_id] = 10;
							}
							drag_btn_hoseiy[drag_id] = flg2 % height;
							yy = drag_btn_hoseiy[drag_id];
							flick_flg = 1;
						}
					}
				}
			} else if(stat >= 2 && stat <= KEY_DIR_3){			// バー選択
				flick_flg = 3;
			} else if(stat == 1){						// ボタン選択
				flick_flg = 2;
			} else if(stat == KEY_DIR_4){			// ロールバック
				ret_idx = i;
			}
		}

		// The offset saved from an interrupted spin or snap becomes whole items. The remainder is
		// handed to drag_ctrl_start_pos_set negated so the drag continues from the shown position,
		// and the index wraps once.
		if(flick_flg2 != 0){		// フリック開始後の移動
			flg = xx_old;
			flg2 = yy_old;
			flick_flg = 1;
			if(drag_btn_mode[drag_id] == 0){		// 左右
				drag_btn_idx[drag_id] += flg * -1 / width;
				xx = flg % width;
				drag_ctrl_start_pos_set(drag_id,-xx,0);
			} else {
				drag_btn_idx[drag_id] += flg2 * -1 / height * retu;
				yy = flg2 % height;
				drag_ctrl_start_pos_set(drag_id,0,-yy);
			}

			if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]){
				drag_btn_idx[drag_id] -= drag_btn_list_all_num[drag_id];
			} else if(drag_btn_idx[drag_id] < 0){
				drag_btn_idx[drag_id] += drag_btn_list_all_num[drag_id];
			}

			drag_btn_stat[drag_id] = drag_mode[drag_id];
		}

		// Splits the pixel offset into ret, the item shift for drawing, and an in-item remainder.
		// Horizontal clamps at both ends; vertical clamps only while spinning.
		if(flick_flg != 0){			//　表示座標オーバー
			flg = xx;
			flg2 = yy;
			if(drag_btn_mode[drag_id] == 0){		// 左右
				if(xx < 0){//　右端
					// With width 100 and xx -230, ret is 2 and xx -30; reaching list_all_num-gyo
					// pins the index there.
					ret = xx * -1 / width;
					xx = xx % width;
					if(drag_btn_idx[drag_id] + ret >= list_all_num - gyo){
						xx = 0;
						drag_btn_idx[drag_id] = list_all_num - gyo;
						ret = 0;
						if(flick_flg == 2){
							drag_start_x[drag_id] = flg + drag_start_x[drag_id];
							drag_start_y[drag_id] = flg2 + drag_start_y[drag_id];
						}
					}
				} else if(xx > 0){ //　左端
					// With xx 230, ret is -3 and xx -70, showing the same view as a +230 shift.
					ret = xx * -1 / width - 1;
					xx = xx % width - width;

					if(drag_btn_idx[drag_id] + ret < 0){
						xx = 0;
						drag_btn_idx[drag_id] = 0;
						ret = 0;
						if(flick_flg == 2){
							drag_start_x[drag_id] = flg + drag_start_x[drag_id];
							drag_start_y[drag_id] = flg2 + drag_start_y[drag_id];
						}
					}
				}
				// Flick states launch a horizontal spin: 10..KEY_DIR_SC_DN one way and 2..5 the
				// other, doubled for 11 and 3; it starts from the current offset.
				if(stat >= 10 && stat <= KEY_DIR_SC_DN){
					drag_btn_spdx[drag_id] = -KEY_DIR_16;

					if(stat == 11){			// ２つ回転
						drag_btn_spdx[drag_id] *= 2;
					}
					drag_btn_addx[drag_id] = flg;
				} else if(stat >= 2 && stat <= 5){
					drag_btn_spdx[drag_id] = KEY_DIR_16;
					
					if(stat == 3){			// ２つ回転
						drag_btn_spdx[drag_id] *= 2;
					}
					drag_btn_addx[drag_id] = flg;
				}
			} else {							// 上下
				if(yy < 0){				//　右端
					ret = yy * -1 / height * retu;
					yy = yy % height;
					// Rounds list_all_num up to a multiple of retu, so 7 items with retu 3 give 9.
					list_num = (list_all_num + (retu - 1)) / retu * retu;
					if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0){
						// A spin that crosses into the end band pins idx at list_num - (gyo -
						// gyo/2) * retu and stops the vertical spin.
						if(drag_btn_idx[drag_id] + ret >= list_num - (gyo - gyo / 2) * retu && drag_btn_idx[drag_id] < list_num - (gyo - gyo / 2) * retu - retu){
							yy = 0;
							drag_btn_idx[drag_id] = list_num - (gyo - gyo / 2) * retu;
							ret = 0;
							drag_btn_addy[drag_id] = 0;
							drag_btn_spdy[drag_id] = 0;
							if(flick_flg == 2){
								drag_start_x[drag_id] = flg + drag_start_x[drag_id];
								drag_start_y[drag_id] = flg2 + drag_start_y[drag_id];
							}
						}
					}
				} else if(yy > 0) { //　左端
					ret = yy * -1 / height * retu - retu;
					yy = yy % height - height;
					if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0){
						// Going below -(gyo/2) * retu while spinning wraps the index to
						// list_all_num - (gyo/2) * retu and stops the spin.
						if(drag_btn_idx[drag_id] + ret < gyo / 2 * retu * -1){
							yy = 0;
							drag_btn_idx[drag_id] = gyo / 2 * retu * -1 + list_all_num;
							ret = 0;
							drag_btn_addy[drag_id] = 0;
							drag_btn_spdy[drag_id] = 0;
							if(flick_flg == 2){
								drag_start_x[drag_id] = flg + drag_start_x[drag_id];
								drag_start_y[drag_id] = flg2 + drag_start_y[drag_id];
							}
						}
					}
				}

				// Vertical spin speed grows by 10 per state step, is stored times 65535, and is
				// negative for 6..9 and positive for 14..KEY_DIR_3.
				if(stat >= 6 && stat <= 9){
					drag_btn_spdy[drag_id] = (-(KEY_DIR_6 + (stat-6)*10)) * 65535;
					drag_btn_addy[drag_id] = flg2;
				} else if(stat >= 14 && stat <= KEY_DIR_3){
					drag_btn_spdy[drag_id] = (KEY_DIR_6 + (stat-14)*10) * 65535;
					drag_btn_addy[drag_id] = flg2;
				}
			}
		}

		// list_idx is updated only when no offset remains, and wraps once past list_all_num.
		list_start = drag_btn_idx[drag_id];
		if(xx == 0 && yy == 0)
		{
			list_idx = list_start + drag_btn_select_idx[drag_id];
			if(list_idx >= list_all_num)
			{
				list_idx = list_idx - list_all_num;
			}
		}
		// Read by dram_button_draw_ctrl on the same frame.
		drag_btn_add_idx[drag_id] = ret;
		drag_btn_add_posx[drag_id] = xx;
		drag_btn_add_posy[drag_id] = yy;

		return(ret_idx);
	}
	
	/*=============================================================================*/
	/*																			       */
	/*  ボタン処理																       */
	/*                                                                             */
	/*=============================================================================*/
	int dram_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start) {
		/*
		drag_id	ドラッグワーク
		x		オーバーのX座標
		y		オーバーのY座標
		list_start	リストスタート
		*/
		int list_num;
		int flg;
		int xx, yy;
		int flick_flg = 0;
		int list_all_num, retu, gyo;
		GameLib GLib = gameLibWork;

		// An unregistered slot returns 0 and leaves x, y and list_start untouched.
		if(drag_set_flg[drag_id] == 0) {
			return(0);
		}
		
		list_all_num = drag_btn_list_all_num[drag_id];
		retu = drag_btn_retu[drag_id];
		gyo = drag_btn_gyo[drag_id];

		/// 表示スプライトの調整
		flg = drag_btn_idx[drag_id];
		flg += drag_btn_add_idx[drag_id];
		
		// list_num counts visible items and grows by one item, or one retu row, while any offset,
		// snap or spin is active.
		if (drag_btn_mode[drag_id] == 0) {						// 左右リスト
			list_num = gyo * 1;

			// 最後を使ってるときだけ多めに作る
			if(drag_btn_add_posx[drag_id] != 0 || 
			   drag_btn_add_posy[drag_id] != 0 || 
			   drag_btn_hoseix[drag_id] != 0 ||
			   drag_btn_hoseiy[drag_id] != 0 || 
			   drag_btn_spdx[drag_id] != 0 || 
			   drag_btn_spdy[drag_id] != 0) {
				list_num++;
			}
		} else {								// 上下リスト
			list_num = gyo * retu;

			// 最後を使ってるときだけ多めに作る
			if(drag_btn_add_posx[drag_id] != 0 || 
			   drag_btn_add_posy[drag_id] != 0 || 
			   drag_btn_hoseix[drag_id] != 0 ||
			   drag_btn_hoseiy[drag_id] != 0 || 
			   drag_btn_spdx[drag_id] != 0 || 
			   drag_btn_spdy[drag_id] != 0) {
				list_num += retu;
			}
		}
		
		/// 表示処理
		xx = yy = 0;

		// A button press, spin or snap shifts the caller's x or y along the list axis and adds
		// add_idx to list_start, returning 1; at rest list_start is drag_btn_idx and the result is
		// 0.
		if(drag_btn_stat[drag_id] == 1 ||
		   drag_btn_spdx[drag_id] != 0 || 
		   drag_btn_spdy[drag_id] != 0 || 
		   drag_btn_hoseix[drag_id] != 0 ||
		   drag_btn_hoseiy[drag_id] != 0) {
			if(drag_btn_mode[drag_id] == 0) {
				xx = drag_btn_add_posx[drag_id];
			} else {
				yy = drag_btn_add_posy[drag_id];
			}

			flick_flg = 1;
		}

		if(flick_flg != 0 || drag_btn_stat[drag_id] == 1) {			// いずれかのアクション中なら選択も行う
			x += xx;
			y += yy;

			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
			return(1); // 選択してる項目は必ず表示
		} else {
			list_start = drag_btn_idx[drag_id];
			return(0);
		}
	}


	//----------------------------------------------------------
	//   フリックチェック処理 
	//----------------------------------------------------------
	//   引数：key_idx　処理No
	//	   int x,y	width,height	項目の座標と幅
	//	   int st_x,st_y,st_wh,st_ht	項目以外の判定エリア座標と幅
	//	   
	//----------------------------------------------------------
	//   戻り　0:上　1:右　2:下　3:左
	//----------------------------------------------------------
	//
	public int flick_chk(int key_idx,int x,int y,
							int wh,int ht,
							int st_x,int st_y,
							int st_wh,int st_ht)
	{
		int tid;
		int x2,y2;

		int ret = -1;
		
		// Maps key_idx to a 0-based slot in the four-entry flick arrays.
		tid = key_idx-KEY_DIR_ANA_ALL;		//　処理のIDに変更

		// Cleared each call, then set only when a release is measured.
		flick_end_flg = 0;

		// 検査ボタンを押しているときはフリック無効
		if((gameLibWork.joy & DEF_KEY_MOVE) != 0){
			flick_start_x[tid] = -1;
			flick_start_y[tid] = -1;
			flick_time[tid] = 0;
			return(-1);
		}

		if(touch_pos_x[0] != -1){
			x2 = touch_pos_x[0];
			y2 = touch_pos_y[0];
			// The test is strictly inside st_x..st_x+st_wh and st_y..st_y+st_ht after removing the
			// screen offset; the start point is kept only from the first inside frame.
			if(x2 - screen_ofx > st_x && x2 - screen_ofx < st_x+st_wh &&
			   y2 - screen_ofy > st_y && y2 - screen_ofy < st_y+st_ht){
				if(flick_time[tid] == 0){
					flick_start_x[tid] = x2;
					flick_start_y[tid] = y2;
				}

				flick_time[tid] = 1;
			} else {
				if(flick_time[tid] < 10){
					flick_time[tid]++;
				}
			}
		} else {
			if(flick_start_x[tid] >= 0){
				// A release counts only after a press began inside the area and fewer than 10
				// frames passed outside it.
				if(flick_time[tid] < 10 && last_touch_pos_x[0] != -1){
					x2 = flick_start_x[tid] - last_touch_pos_x[0];
					if(x2 < 0){ x2 *= -1;}
					y2 = flick_start_y[tid] - last_touch_pos_y[0];
					if(y2 < 0){ y2 *= -1;}
	
					// A move of more than 20 px on either axis is needed, and the larger axis
					// decides. Start (100,100) to last (150,110) gives 0; leftward gives 2,
					// downward 3, upward 1.
					if(x2 > 20 || y2 > 20){
						if(x2 >= y2){
							ret = 2;
							if(flick_start_x[tid] - last_touch_pos_x[0] < 0){
								ret = 0;
							}
						} else {
							ret = 1;
							if(flick_start_y[tid] - last_touch_pos_y[0] < 0){
								ret = 3;
							}
						}
					}

					flick_end_flg = 1;
				}
			}

			// Every release clears the slot, so the next press starts afresh.
			flick_start_x[tid] = -1;
			flick_start_y[tid] = -1;
			flick_time[tid] = 0;
		}

		return(ret);
	}
	
	/*
	==================================================
	   key buffer clear
	==================================================
	*/
	private void key_buf_clear()
	{
		// Clears analog direction memory and touch state before the per-slot tables.
		shared_data.analog_key_dir_flg = 0;
		shared_data.analog_key_dir_flg_old = 0;
		shared_data.analog_key_dir_idx_old = 0;

		sys_key_old_cnt = 0;
		sys_key_old_cnt_w = 0;

		touch_ctrl_init();

		sys_on_key_buff[0] = 0;
		sys_off_key_buff[0] = -1;
		sys_on_key_buff[1] = 0;
		sys_off_key_buff[1] = -1;
		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		up_sys_key_buff[0] = 0;
		up_sys_key_buff[1] = 0;

		sys_key_buff_idx = 0;

		// Each key slot loses its button bindings, analog values, move pairs and proc states.
		for(int var_count=0; var_count < KEY_ALL_WORK_IDX; var_count++){
			for(int var=0; var < 8; var++){
				sys_button_key[var_count,var] = -1;
			}
			sys_key_ana[var_count,0] = 0;
			sys_key_ana[var_count,1] = 0;

			for(int var=0; var < 3; var++){
				for(int i = 0; i < 2; i++){
				    sys_button_set_move[var_count,var,i] = -1;
				}
			}

			sys_key_proc[var_count] = 0;
			sys_key_draw_proc[var_count] = 0;

			sys_button_set_idx[var_count] = -1;
			sys_button_key[var_count,KEY_DIR_SC_UP] = -1;
		}

		// Only the first three move-history entries are reset.
		for(int i = 0; i < 3; i++){
		    old_mv_x[i] = old_mv_y[i] = old_mv_x2[i] = old_mv_y2[i] = -1;
		}
	}

	
	/*
	==================================================
	   double touch 初期設定
	==================================================
	*/
	private void double_touch_init(bool mode)
	{
		double_touch_chk_flg = mode;
		for(int i = 0; i < 3; i++){
			double_touch_chk_time[i] = 0;
			double_touch_stat[i] = 0;
		}
	}
	private bool double_touch_chk(int tid)
	{
		bool ret = false;
		if(double_touch_chk_flg){
		    // A tid of 0..2 checks that finger; any other tid reports whether any finger has a
		    // double tap.
		    if(tid >= 0 && tid < 3){
		    	if(double_touch_stat[tid] == 2){
			    	ret = true;
		    	}
			} else {
				for(int i = 0; i < 3; i++){
			    	if(double_touch_stat[i] == 2){
				    	ret = true;
				    	break;
				    }
				}
			}
		}
		return ret;
	}

	/*
	==================================================
	   double touch main
	==================================================
	*/
	private void double_touch_ctrl()
	{
	    if(double_touch_chk_flg){
			int i;
			int tid;
	
			// A state of 2 lasts for one call only.
			for(i = 0; i < 3; i++){
				if(double_touch_stat[i] == 2){
					double_touch_stat[i] = 0;
				}
			}
			
			int touchCount = Input.touchCount;
	
			for(i = 0; i < touchCount; i++){
				Touch t = Input.GetTouch(i);
				tid = t.fingerId;
				// Only finger ids below 3 are tracked.
				if(tid < 3){
					if(double_touch_stat[tid] == 1){
						// A second Began within 0.3 s of the first sets state 2; a later one
						// restarts the timing as a new first tap.
						if(Time.realtimeSinceStartup - double_touch_chk_time[tid] < 0.3f){
							if(t.phase == TouchPhase.Began){
								double_touch_stat[tid] = 2;
								double_touch_chk_time[tid] = 0;
							}
						} else {
							if(t.phase == TouchPhase.Began){
								double_touch_stat[tid] = 1;
								double_touch_chk_time[tid] = Time.realtimeSinceStartup;
							}
						}
					} else {
						if(t.phase == TouchPhase.Began){
							double_touch_stat[tid] = 1;
							double_touch_chk_time[tid] = Time.realtimeSinceStartup;
						}
					}
				}
			}
		}
	}

	private void dim_key_work_init()
	{
		// Allocates 10 rows of 10 ints; dim_key_work_free releases the same 10 rows.
		for(int i = 0; i < 10; i++){
			check_key_dim_tbl[i] = new int[10];
		}
	}
	private void dim_key_work_free()
	{
		for(int i = 0; i < 10; i++){
			check_key_dim_tbl[i] = null;
		}
	}

	/*-------------------------------------------------------*/
	private void dim_key_reset()
	{
		sys_key_flg = sys_key_wait = 0;
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
	}

	/*-------------------------------------------------------*/
	private void check_dim_key_init()
	{
		check_key_dim_sx = check_key_dim_sy = 0;		// 多次元テーブルサイズ
		// Minimum-search start: large distances with no index.
		check_key_dim_min_x = check_key_dim_min_y = 9999;
		check_key_dim_min_idx = -1;
		
		sys_menu_csr_select = 0;
		sys_menu_csr_add_x = 0; sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
		
		// Also resets the cursor cell and any pending cursor change.
		check_dim_key_csr_init();

		dim_key_flg = 0;			// キー入力有効フラグ
		icade_btn_num = icade_btn_num_trg = -1;
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
		
		menu_ok_wait = 0;
	}
	private void check_dim_key_csr_init()
	{
		check_dim_key_csr_x = check_dim_key_csr_y = 0;	// 多次元テーブル位置
		check_dim_key_csr_num = -1;						// テーブル素の変更処理
		check_dim_key_csr_num_chg_wait = 0;
	}
	private void check_dem_key_csr_pos_set(int num,int wait)
	{
			// Queues cursor value num with a wait count.
			check_dim_key_csr_num = num;
			check_dim_key_csr_num_chg_wait = wait;
	}
	private int check_dim_csr_idx()
	{
		// The table maps the cursor cell to a key slot, and that slot's KEY_DIR_SC_UP binding is
		// returned.
		int num = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
		
		num = (int)sys_button_key[num,KEY_DIR_SC_UP];
		return(num);
	}
	
}
