/*
 * Runs the battle tweens and the battle camera. Each *_req_set call stores a request in the first
 * free row of a fixed slot table on app, where a column 0 of -1 means the row is free. Each
 * matching *_req_chk call counts down that row's delay, then steps its elapsed counter by
 * ply_speed and applies the blended colour, alpha, position, rotation or scale to the battler's
 * object. Slot KEY_DIR_8 in the position and rotation tables stands for the camera, whose results
 * go to _cam, _rot and field_of_view instead of an object. set_3d_camera_sub reads a target and an
 * offset from btl_cam_ofs_tbl and passes them to btl_cam_anime_req, which registers the camera
 * requests. The area helpers read and fill area_emy_idx_tbl, a nine-cell grid for areas 5 and up.
 */
using UnityEngine;
using UnityEngine.UI;

	public partial class gameSystem {
		/// <summary>
		/// Camera position, written on each call while a KEY_DIR_8 position request is active, and
		/// copied into kp_cam when a new camera move starts.
		/// </summary>
		public Vector3 _cam;
		/// <summary>
		/// Camera rotation, written the same way by KEY_DIR_8 rotation requests and copied into
		/// kp_qua.
		/// </summary>
		public Quaternion _rot;
		public Vector3 def_cam_pos;
		public Quaternion def_cam_rot = Quaternion.identity;
		/// <summary>
		/// Field of view as a plain number. A KEY_DIR_8 position request steps it on each call and
		/// sets it to the requested value when the request ends.
		/// </summary>
		public float field_of_view;
		public float ply_speed = 1f;		// the normal speed the map read sets (auto battle runs at 2)


		/// <summary>
		/// Indexed [btl_cam_ofs_idx][row from btl_cam_idx_get][column]. Columns 0..2 give the point
		/// the camera looks at, and columns 3..5 give the camera's offset from that point.
		/// </summary>
		private static readonly float[][][] btl_cam_ofs_tbl = System.Array.ConvertAll(new float[1][][], _ => System.Array.ConvertAll(new float[6][], __ => new float[6]));		// content not in the project; sized to the indexes read: btl_cam_ofs_idx (0 in the code), rows 0..5, columns 0..5

		///////////////////////////////////////
		// ■ 3Dカメラ設定
		///////////////////////////////////////

		//===============================================================
		/// <summary>
		/// 3Dカメラ設定サブ
		/// </summary>
		/// <param name="app">App.</param>
		/// <param name="type">タイプ</param>
		/// <param name="mode">モード</param>
		/// <param name="time">秒数</param>
		/// <param name="wait">ウエイト</param>
		/// <param name="wait2">ウエイト2</param>
		/// <param name="lerp_mode">補間モード</param>
		//===============================================================
		void set_3d_camera_sub( GameLib app , int type , int mode , int time , int wait , int wait2 = -1 , int lerp_mode = 0 , Vector3? ofs = null ) {
			// Nothing happens when the requested type is already the current one, so repeated
			// calls with one type do not restart the camera move. The new type is stored before
			// the move is requested.
			if (app.btl_gcam_type != type) {
				int ofs_idx = 0;
				Vector3 ofs_pos = Vector3.zero;
				Vector3 tag_pos = Vector3.zero;

				app.btl_gcam_type = type;

				ofs_idx = btl_cam_idx_get( app , type );
				tag_pos = new Vector3( btl_cam_ofs_tbl[app.btl_cam_ofs_idx][ofs_idx][0] , btl_cam_ofs_tbl[app.btl_cam_ofs_idx][ofs_idx][1] , btl_cam_ofs_tbl[app.btl_cam_ofs_idx][ofs_idx][2] );
				ofs_pos = new Vector3( btl_cam_ofs_tbl[app.btl_cam_ofs_idx][ofs_idx][3] , btl_cam_ofs_tbl[app.btl_cam_ofs_idx][ofs_idx][4] , btl_cam_ofs_tbl[app.btl_cam_ofs_idx][ofs_idx][5] );

				if (ofs.HasValue) {
					// The extra offset moves only the look-at point, so the camera position shifts
					// with it while the view direction, which comes from ofs_pos alone, stays the
					// same.
					tag_pos += ofs.Value;
				}

				Vector3 v;
				if (type == 0) {
					// Script variables add a shift per type group in hundredths of a unit: values
					// 50, 0 and -25 move the target by (0.5, 0, -0.25). Each group reads its own
					// triple of variables, and a triple that is all zeros is skipped.
					if (app.scr_hensu[3577] != 0 || app.scr_hensu[3578] != 0 || app.scr_hensu[3579] != 0) {
						v = new Vector3( app.scr_hensu[3577] / 100f , app.scr_hensu[3578] / 100f , app.scr_hensu[3579] / 100f );
						tag_pos += v;
					}
				} else if (type >= KEY_DIR_26 && type <= KEY_DIR_29) {
					if (app.scr_hensu[3580] != 0 || app.scr_hensu[3581] != 0 || app.scr_hensu[3582] != 0) {
						v = new Vector3( app.scr_hensu[3580] / 100f , app.scr_hensu[3581] / 100f , app.scr_hensu[3582] / 100f );
						tag_pos += v;
					}
				} else if (type == KEY_DIR_30) {
					if (app.scr_hensu[3583] != 0 || app.scr_hensu[3584] != 0 || app.scr_hensu[3585] != 0) {
						v = new Vector3( app.scr_hensu[3583] / 100f , app.scr_hensu[3584] / 100f , app.scr_hensu[3585] / 100f );
						tag_pos += v;
					}
				} else if (type >= KEY_DIR_ANA_ALL && type <= KEY_DIR_ANA_ALL4) {
					if (app.scr_hensu[3586] != 0 || app.scr_hensu[3587] != 0 || app.scr_hensu[3588] != 0) {
						v = new Vector3( app.scr_hensu[3586] / 100f , app.scr_hensu[3587] / 100f , app.scr_hensu[3588] / 100f );
						tag_pos += v;
					}
				} else if (type == KEY_SENSOR_INIT) {
					if (app.scr_hensu[3589] != 0 || app.scr_hensu[3590] != 0 || app.scr_hensu[3591] != 0) {
						v = new Vector3( app.scr_hensu[3589] / 100f , app.scr_hensu[3590] / 100f , app.scr_hensu[3591] / 100f );
						tag_pos += v;
					}
				} else if (type == KEY_DIR_MAX) {
					if (app.scr_hensu[3592] != 0 || app.scr_hensu[3593] != 0 || app.scr_hensu[3594] != 0) {
						v = new Vector3( app.scr_hensu[3592] / 100f , app.scr_hensu[3593] / 100f , app.scr_hensu[3594] / 100f );
						tag_pos += v;
					}
				}

				// The row is looked up again here. btl_cam_idx_get does not read btl_gcam_type, so
				// it returns the same row as ofs_idx.
				btl_cam_anime_req( app , btl_cam_idx_get( app , type ) , wait , wait2 , tag_pos , ofs_pos , lerp_mode );
			}
		}


		//===============================================================
		/// <summary>
		/// エネミー配置テーブル設定
		/// </summary>
		/// <param name="app">App.</param>
		/// <param name="area">エリア位置</param>
		/// <param name="idx">インデックス</param>
		/// <param name="size">サイズ</param>
		//===============================================================
		void area_emy_idx_set( GameLib app , int area , int idx , int size ) {
			// Areas 5 and up map onto cells 0..8 of the grid. Each grid row is three cells, so +1
			// is the next column and +3 is the same column one row on.
			area -= 5;
			// When the area is below 5 or the index is 9 or more, the first free cell is used
			// instead. Finding one sets i to 10, which the loop's i++ makes 11, so i stays below
			// 10 only when all nine cells are taken, and then nothing is written.
			if (area < 0 || idx >= 9) {
				int i;
				for (i = 0;i < 9;i++) {
					if (app.area_emy_idx_tbl[i] == -1) {
						area = i;
						i = 10;
					}
				}

				if (i < 10) {
					return;
				}
			}
			// size picks the cells. 4 writes the cell and the one +3 after it, 8 writes all nine,
			// 2 writes a 2x2 block (area, +1, +3, +4), 3 writes the cell and the one before it,
			// and any other size writes the single cell. Example: area 6 with size 2 writes cells
			// 1, 2, 4 and 5.
			if (size == 4) {
				app.area_emy_idx_tbl[area] = app.area_emy_idx_tbl[area + 3] = (sbyte)idx;
			} else if (size == 8) {
				for (int i = 0;i < 9;i++) {
					app.area_emy_idx_tbl[i] = (sbyte)idx;
				}
			} else if (size == 2) {
				app.area_emy_idx_tbl[area] = app.area_emy_idx_tbl[area + 1] = app.area_emy_idx_tbl[area + 3] = app.area_emy_idx_tbl[area + 4] = (sbyte)idx;
			} else if (size == 3) {
				app.area_emy_idx_tbl[area] = app.area_emy_idx_tbl[area - 1] = (sbyte)idx;
			} else {

				app.area_emy_idx_tbl[area] = (sbyte)idx;
			}
		}


		/// <summary>
		/// エリアフリーチェック
		/// </summary>
		/// <returns>The free check.</returns>
		/// <param name="app">アプリケーションクラス</param>
		//===============================================================
		int area_free_chk( GameLib app , int size , int cnt ) {
			// Returns 1 as soon as one place that fits a battler of this size is free, and 0
			// otherwise. It checks with mode 1, so every grid entry counts as taken whether that
			// battler is alive or not.
			int is_free = 0;
			int j;
			int k = 9;


			// Sizes 4 and 2 look only at the first two rows (j 0..5), because their shape reaches
			// one row further.
			if (size == 4) {
				k = 6;
			} else if (size == 2) {
				k = 6;
			}

			for (j = 0;j < k;j++) {
				// Cells in the third column (j 2, 5 and 8) are never tried as a starting cell.
				if (j % 3 == 2) {
				} else {
					if (size == 4) {
						// Size 4 tries only j 0 and 1, each together with the cell one row on.
						// Size 3 tries only the middle column together with the cell before it.
						// Size 2 tries only the block that starts at cell 0.
						if (j / 3 == 0 && area_chr_chk( app , 5 + j , 1 ) == 0 && area_chr_chk( app , 5 + j + 3 , 1 ) == 0) {
							break;
						}
					} else if (size == 3) {
						if ((j % 3) == 1 && area_chr_chk( app , 5 + j , 1 ) == 0 && area_chr_chk( app , 5 + j - 1 , 1 ) == 0) {
							break;
						}
					} else if (size == 1) {
						if (area_chr_chk( app , 5 + j , 1 ) == 0) {
							break;
						}
					} else if (size == 2) {
						if (j == 0 && area_chr_chk( app , 5 + j , 1 ) == 0 && area_chr_chk( app , 5 + j + 1 , 1 ) == 0 && area_chr_chk( app , 5 + j + 3 , 1 ) == 0 && area_chr_chk( app , 5 + j + 1 + 3 , 1 ) == 0) {
							break;
						}
					} else {


						if (area_chr_chk( app , 5 + j , 1 ) == 0) {
							break;
						}
					}
				}
			}

			// Breaking out leaves j below k. Running to the end leaves j equal to k, which means
			// no fitting place was found.
			if (j != k) {
				is_free = 1;
			}
			return is_free;
		}


		/// <summary>
		/// エネミー配置テーブル削除
		/// </summary>
		/// <param name="app">App.</param>
		/// <param name="idx">Index.</param>
		//===============================================================
		void area_data_del( GameLib app , int idx ) {
			// An idx of -1 clears every cell. Otherwise only the cells holding idx are cleared, so
			// a battler spread over several cells is removed from all of them.
			for (int i = 0;i < 9;i++) {
				if (app.area_emy_idx_tbl[i] == idx || idx == -1) {
					app.area_emy_idx_tbl[i] = -1;
				}
			}
		}


		///////////////////////////////////////
		// ■ 敵・味方・オート
		///////////////////////////////////////

		/// <summary>
		/// 色変更リクエストを登録
		/// </summary>
		//===============================================================
		void btl_chr_color_req_set( GameLib app , int idx , int r , int g , int b , int time , int wait ) {
			// Takes the first free of the KEY_DIR_16 rows, and drops the request when every row is
			// busy. Columns: 0 battler, 1..3 target colour in 0..255, 4 length, 5 delay, 6
			// elapsed.
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_color_req[i , 0] == -1) {
					app.btl_chr_color_req[i , 0] = (short)idx;
					app.btl_chr_color_req[i , 1] = (short)r;
					app.btl_chr_color_req[i , 2] = (short)g;
					app.btl_chr_color_req[i , 3] = (short)b;
					app.btl_chr_color_req[i , 4] = (short)time;
					app.btl_chr_color_req[i , 5] = (short)wait;
					app.btl_chr_color_req[i , 6] = 0;
					break;
				}
			}
		}



		/// <summary>
		/// 色変更リクエストをチェック
		/// </summary>
		//===============================================================
		void btl_chr_color_req_chk( GameLib app ) {
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_color_req[i , 0] != -1) {
					// While the delay is still running it is counted down by ply_speed on each
					// call, so at a ply_speed of 2 it ends in half the calls.
					if (app.btl_chr_color_req[i , 5] <= 0) {
						int idx = app.btl_chr_color_req[i , 0];
						// The blend starts from btl_chr_col, which is written only when the
						// request ends, so the start point stays fixed and the blend is linear in
						// elapsed / length. Example: length 4 at ply_speed 1 shows 0, 0.25, 0.5,
						// 0.75 and 1 of the way over five calls.
						float speed_cal = 1.0f / app.btl_chr_color_req[i , 4];
						float speed = (float)speed_cal * app.btl_chr_color_req[i , 6];

						Color temp = new Color( app.btl_chr_col[idx , 0] , app.btl_chr_col[idx , 1] , app.btl_chr_col[idx , 2] , app.btl_chr_alpha[idx] / 100.0f );
						Color temp2 = new Color( app.btl_chr_color_req[i , 1] / 255.0f , app.btl_chr_color_req[i , 2] / 255.0f , app.btl_chr_color_req[i , 3] / 255.0f , app.btl_chr_alpha[idx] / 100.0f );

						temp = Color.Lerp( temp , temp2 , speed );
						// On the last step the target is kept in btl_chr_col for indexes below
						// btl_chr_max, and the row is freed for later requests.
						if (app.btl_chr_color_req[i , 6] >= app.btl_chr_color_req[i , 4]) {
							if (idx < app.btl_chr_max) {
								app.btl_chr_col[idx , 0] = temp2.r;
								app.btl_chr_col[idx , 1] = temp2.g;
								app.btl_chr_col[idx , 2] = temp2.b;
							}
							app.btl_chr_color_req[i , 0] = -1;
							app.btl_chr_color_req[i , 1] = -1;
							app.btl_chr_color_req[i , 2] = -1;
							app.btl_chr_color_req[i , 3] = -1;
							app.btl_chr_color_req[i , 4] = -1;
							app.btl_chr_color_req[i , 5] = -1;
							app.btl_chr_color_req[i , 6] = 0;
						} else {

							// Elapsed grows after the blend is computed and is clamped to the
							// length, so the final call blends at the full length.
							app.btl_chr_color_req[i , 6] += (short)( 1.0f * ply_speed );
							if (app.btl_chr_color_req[i , 6] >= app.btl_chr_color_req[i , 4]) {
								app.btl_chr_color_req[i , 6] = app.btl_chr_color_req[i , 4];
							}
						}

						// The colour is applied on every active call, together with the stored
						// alpha percent.
						g3d_col_set_chr( app , idx , temp.r , temp.g , temp.b , app.btl_chr_alpha[idx] / 100.0f , 0 );
					} else {
						app.btl_chr_color_req[i , 5] -= (short)( 1.0f * ply_speed );
					}
				}
			}
		}



		/// <summary>
		/// 半透明変更リクエストを登録
		/// </summary>
		//===============================================================
		void btl_chr_alpha_req_set( GameLib app , int idx , int alpha , int time , int wait ) {
			// Uses the same slot rules as the colour requests. Columns: 0 battler, 1 target alpha
			// in percent, 2 length, 3 delay, 4 elapsed.
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_alpha_req[i , 0] == -1) {
					app.btl_chr_alpha_req[i , 0] = (short)idx;
					app.btl_chr_alpha_req[i , 1] = (short)alpha;
					app.btl_chr_alpha_req[i , 2] = (short)time;
					app.btl_chr_alpha_req[i , 3] = (short)wait;
					app.btl_chr_alpha_req[i , 4] = 0;
					break;
				}
			}
		}


		/// <summary>
		/// 半透明変更リクエストをチェック
		/// </summary>
		//===============================================================
		void btl_chr_alpha_req_chk( GameLib app ) {
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_alpha_req[i , 0] != -1) {
					if (app.btl_chr_alpha_req[i , 3] <= 0) {
						int idx = app.btl_chr_alpha_req[i , 0];
						float alpha;
						// The math is integer, in percent. From a stored alpha of 100 to a target
						// of 40 over length 10, elapsed 5 gives x = -60 * 5 / 10 = -30 and an
						// alpha of 0.70. Indexes at or above btl_chr_max have no stored alpha, so
						// they start from 100.
						if (app.btl_chr_alpha_req[i , 2] > 0) {
							int x;
							if (idx < app.btl_chr_max) {
								x = ( app.btl_chr_alpha_req[i , 1] - app.btl_chr_alpha[idx] ) * app.btl_chr_alpha_req[i , 4] / app.btl_chr_alpha_req[i , 2];
								alpha = ( ( app.btl_chr_alpha[idx] + x ) / 100.0f );
							} else {
								x = ( app.btl_chr_alpha_req[i , 1] - 100 ) * app.btl_chr_alpha_req[i , 4] / app.btl_chr_alpha_req[i , 2];
								alpha = ( ( ( 100 + x ) ) / 100.0f );
							}
						} else {
							// A length of 0 or less skips the blend. Elapsed 0 is already at that
							// length, so the target is set straight away below.
							alpha = 0;
						}
						// At the end the target becomes the stored alpha, which later blends start
						// from, and the row is freed.
						if (app.btl_chr_alpha_req[i , 4] >= app.btl_chr_alpha_req[i , 2]) {
							alpha = app.btl_chr_alpha_req[i , 1] / 100.0f;
							if (idx < app.btl_chr_max) {
								app.btl_chr_alpha[idx] = app.btl_chr_alpha_req[i , 1];
							}
							app.btl_chr_alpha_req[i , 0] = -1;
							app.btl_chr_alpha_req[i , 1] = -1;
							app.btl_chr_alpha_req[i , 2] = -1;
							app.btl_chr_alpha_req[i , 3] = -1;
							app.btl_chr_alpha_req[i , 4] = 0;
						} else {

							app.btl_chr_alpha_req[i , 4] += (short)( 1.0f * ply_speed );

							if (app.btl_chr_alpha_req[i , 4] >= app.btl_chr_alpha_req[i , 2]) {
								app.btl_chr_alpha_req[i , 4] = app.btl_chr_alpha_req[i , 2];
							}
						}
						// The colour sent is the stored btl_chr_col, not a colour blend that is
						// still in progress.
						g3d_col_set_chr( app , idx , app.btl_chr_col[idx , 0] , app.btl_chr_col[idx , 1] , app.btl_chr_col[idx , 2] , alpha , 0 );
					} else {
						app.btl_chr_alpha_req[i , 3] -= (short)( 1.0f * ply_speed );
					}
				}
			}
		}


		/// <summary>
		/// 座標変更リクエストを登録
		/// </summary>
		//===============================================================
		void btl_chr_trans_req_set( GameLib app , int idx , Vector3 vec , float fov , int time , int wait ) {
			// Columns: 0 battler, or KEY_DIR_8 for the camera; 1 length; 2 delay; 3 elapsed; 4
			// target field of view times 100; 5 field-of-view step, set on the first active call.
			// reqf[i,0] is the target, and reqf[i,1] is the start, which the check fills in.
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_trans_req[i , 0] == -1) {
					app.btl_chr_trans_req[i , 0] = (short)idx;
					app.btl_chr_trans_req[i , 1] = (short)time;
					app.btl_chr_trans_req[i , 2] = (short)wait;
					app.btl_chr_trans_req[i , 4] = (short)( fov * 100.0f );
					app.btl_chr_trans_req[i , 3] = 0;

					app.btl_chr_trans_reqf[i , 0] = vec;
					app.btl_chr_trans_reqf[i , 1].x = 0;
					app.btl_chr_trans_reqf[i , 1].y = 0;
					app.btl_chr_trans_reqf[i , 1].z = 0;

					// Marks that something is moving. The checks set it again for every busy row.
					app.chr_move_flg = true;
					break;
				}
			}


		}


		/// <summary>
		/// 座標変更リクエストをチェック
		/// </summary>
		//===============================================================
		void btl_chr_trans_req_chk( GameLib app ) {
			int i , j , k;
			int n = 0;
			float speed_cal , speed;
			Vector3 temp_vec = new Vector3( 0.0f , 0.0f , 0.0f );


			for (i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_trans_req[i , 0] != -1) {
					app.chr_move_flg = true;
					if (app.btl_chr_trans_req[i , 2] <= 0) {
						k = app.btl_chr_trans_req[i , 0];

						// Start points are taken on the first active call (elapsed 0), not at
						// registration, so a delayed request starts from wherever the object is
						// when its delay ends. The camera starts from kp_cam.
						if (k == KEY_DIR_8) {
							if (app.btl_chr_trans_req[i , 3] == 0) {
								app.btl_chr_trans_reqf[i , 1] = app.kp_cam;
								// The field-of-view step is in hundredths per call, truncated to
								// short. From 60 to 40 over 10 calls gives (4000 - 6000) / 10 =
								// -200, which is -2 per call.
								app.btl_chr_trans_req[i , 5] = (short)( ( app.btl_chr_trans_req[i , 4] - field_of_view * 100 ) / app.btl_chr_trans_req[i , 1] );
							}
						} else if (k == KEY_DIR_9) {
							n = 149;
							if (app.btl_chr_trans_req[i , 3] == 0) {
								app.btl_chr_trans_reqf[i , 1] = GSYS.cobj_data_obj[149].transform.position;
							}
						} else {
							// Party members map to an object index through script variables from
							// 269 on. Enemies use objects 9 and up, in battler order after the
							// party.
							if (k < app.btl_ply_max) {
								n = app.scr_hensu[269 + k];
							} else {
								n = 9 + k - app.btl_ply_max;
							}
							if (app.btl_chr_trans_req[i , 3] == 0 && GSYS.cobj_data_obj[n] != null) {
								app.btl_chr_trans_reqf[i , 1] = GSYS.cobj_data_obj[n].transform.position;
							}
						}

						// Decelerating ease: each elapsed step adds 1.5/L - j/L². For length 4 the
						// factor runs 0, 0.375, 0.6875 and 0.9375, then reaches 1.125, which
						// Vector3.Lerp clamps to 1 and the end branch replaces with the exact
						// target.
						speed_cal = 1.0f / app.btl_chr_trans_req[i , 1];
						speed = 0;
						for (j = 0;j < app.btl_chr_trans_req[i , 3];j++) {
							speed += speed_cal * 1.5f - speed_cal * j / app.btl_chr_trans_req[i , 1];
						}

						temp_vec = Vector3.Lerp( app.btl_chr_trans_reqf[i , 1] , app.btl_chr_trans_reqf[i , 0] , speed );


						// The field of view is stepped in the same calls as the position, so it
						// moves linearly while the position eases.
						if (k == KEY_DIR_8 && app.btl_chr_trans_req[i , 5] != 0) {
							speed_cal = app.btl_chr_trans_req[i , 5] / 100.0f;
							field_of_view += speed_cal;
						}

						// At the end the camera gets the exact target field of view, which drops
						// any truncation left over from the step, and the row is freed with zeroed
						// vectors.
						if (app.btl_chr_trans_req[i , 3] >= app.btl_chr_trans_req[i , 1]) {
							temp_vec = app.btl_chr_trans_reqf[i , 0];
							if (k == KEY_DIR_8) {
								field_of_view = app.btl_chr_trans_req[i , 4] / 100.0f;
							}
							app.btl_chr_trans_req[i , 0] = -1;
							app.btl_chr_trans_req[i , 1] = -1;
							app.btl_chr_trans_req[i , 2] = -1;
							app.btl_chr_trans_req[i , 3] = -1;
							app.btl_chr_trans_reqf[i , 0].x = 0;
							app.btl_chr_trans_reqf[i , 0].y = 0;
							app.btl_chr_trans_reqf[i , 0].z = 0;
							app.btl_chr_trans_reqf[i , 1].x = 0;
							app.btl_chr_trans_reqf[i , 1].y = 0;
							app.btl_chr_trans_reqf[i , 1].z = 0;
						} else {

							// Elapsed is advanced by ply_speed after it is used, and is clamped,
							// so the end branch runs on the call after elapsed reaches the length.
							app.btl_chr_trans_req[i , 3] += (short)( 1.0f * ply_speed );
							if (app.btl_chr_trans_req[i , 3] >= app.btl_chr_trans_req[i , 1]) {
								app.btl_chr_trans_req[i , 3] = app.btl_chr_trans_req[i , 1];
							}
						}

						// The camera slot writes only _cam. Other slots move their object when
						// that object exists.
						if (k == KEY_DIR_8) {
							_cam = temp_vec;
						} else if (GSYS.cobj_data_obj[n] != null) {
							GSYS.cobj_data_obj[n].transform.position = temp_vec;
						}






					} else {
						app.btl_chr_trans_req[i , 2] -= (short)( 1.0f * ply_speed );
					}
				}
			}
		}


		/// <summary>
		/// 回転変更リクエストを登録
		/// </summary>
		//===============================================================
		void btl_chr_rotate_req_set( GameLib app , int idx , Vector3 vec , int time , int wait ) {
			// The target is given as Euler angles in degrees. The start is taken by the check on
			// the first active call.
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_rotate_req[i , 0] == -1) {
					app.btl_chr_rotate_req[i , 0] = (short)idx;
					app.btl_chr_rotate_req[i , 1] = (short)time;
					app.btl_chr_rotate_req[i , 2] = (short)wait;
					app.btl_chr_rotate_req[i , 3] = 0;

					app.btl_chr_rotate_reqf[i , 0] = Quaternion.Euler( vec );
					app.btl_chr_rotate_reqf[i , 1] = Quaternion.identity;

					app.chr_move_flg = true;
					break;
				}
			}
		}

		/// <summary>
		/// Same as btl_chr_rotate_req_set, but the target rotation is passed in directly as a
		/// quaternion.
		/// </summary>
		void btl_chr_rotate_req_set2( GameLib app , int idx , Quaternion qua , int time , int wait ) {
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_rotate_req[i , 0] == -1) {
					app.btl_chr_rotate_req[i , 0] = (short)idx;
					app.btl_chr_rotate_req[i , 1] = (short)time;
					app.btl_chr_rotate_req[i , 2] = (short)wait;
					app.btl_chr_rotate_req[i , 3] = 0;

					app.btl_chr_rotate_reqf[i , 0] = qua;
					app.btl_chr_rotate_reqf[i , 1] = Quaternion.identity;

					app.chr_move_flg = true;
					break;
				}
			}
		}

		//===============================================================
		/// <summary>
		/// 回転変更リクエストをチェック
		/// </summary>
		//===============================================================
		void btl_chr_rotate_req_chk( GameLib app ) {
			int i , j , k;
			int n = 0;
			float speed_cal , speed;
			Quaternion temp_vec = Quaternion.identity;


			for (i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_rotate_req[i , 0] != -1) {
					app.chr_move_flg = true;
					if (app.btl_chr_rotate_req[i , 2] <= 0) {
						k = app.btl_chr_rotate_req[i , 0];
						// The camera starts from kp_qua. Other battlers start from their object's
						// rotation on the first active call.
						if (k == KEY_DIR_8) {
							if (app.btl_chr_rotate_req[i , 3] == 0) {
								app.btl_chr_rotate_reqf[i , 1] = app.kp_qua;
							}
						} else {
							if (k < app.btl_ply_max) {
								n = app.scr_hensu[269 + k];
							} else {
								n = 9 + k - app.btl_ply_max;
							}

							if (app.btl_chr_rotate_req[i , 3] == 0 && GSYS.cobj_data_obj[n] != null) {
								app.btl_chr_rotate_reqf[i , 1] = GSYS.cobj_data_obj[n].transform.rotation;
							}
						}

						// Uses the same ease as the position requests. Quaternion.Lerp clamps the
						// factor to 1 and normalises the result.
						speed_cal = 1.0f / app.btl_chr_rotate_req[i , 1];
						speed = 0;
						for (j = 0;j < app.btl_chr_rotate_req[i , 3];j++) {
							speed += speed_cal * 1.5f - speed_cal * j / app.btl_chr_rotate_req[i , 1];
						}

						temp_vec = Quaternion.Lerp( app.btl_chr_rotate_reqf[i , 1] , app.btl_chr_rotate_reqf[i , 0] , speed );

						if (app.btl_chr_rotate_req[i , 3] >= app.btl_chr_rotate_req[i , 1]) {
							temp_vec = app.btl_chr_rotate_reqf[i , 0];
							app.btl_chr_rotate_req[i , 0] = -1;
							app.btl_chr_rotate_req[i , 1] = -1;
							app.btl_chr_rotate_req[i , 2] = -1;
							app.btl_chr_rotate_req[i , 3] = -1;
							app.btl_chr_rotate_reqf[i , 0] = Quaternion.identity;
							app.btl_chr_rotate_reqf[i , 1] = Quaternion.identity;
						} else {

							app.btl_chr_rotate_req[i , 3] += (short)( 1.0f * ply_speed );
							if (app.btl_chr_rotate_req[i , 3] >= app.btl_chr_rotate_req[i , 1]) {
								app.btl_chr_rotate_req[i , 3] = app.btl_chr_rotate_req[i , 1];
							}
						}

						// The camera rotation goes to _rot. Other slots rotate their object when
						// it exists.
						if (k == KEY_DIR_8) {
							_rot = temp_vec;
						} else if (GSYS.cobj_data_obj[n] != null) {
							GSYS.cobj_data_obj[n].transform.rotation = temp_vec;
						}

					} else {
						app.btl_chr_rotate_req[i , 2] -= (short)( 1.0f * ply_speed );
					}
				}
			}
		}

		//===============================================================
		/// <summary>
		/// サイズ変更リクエストを登録
		/// </summary>
		//===============================================================
		void btl_chr_scale_req_set( GameLib app , int idx , int scale , int time , int wait ) {
			// Columns: 0 battler, 1 length, 2 delay, 3 elapsed, 4 target scale in percent, 5 start
			// scale in percent. Unlike the other requests, this start is taken at registration,
			// from btl_chr_scale x.
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_scale_req[i , 0] == -1) {
					app.btl_chr_scale_req[i , 0] = (short)idx;
					app.btl_chr_scale_req[i , 1] = (short)time;
					app.btl_chr_scale_req[i , 2] = (short)wait;
					app.btl_chr_scale_req[i , 3] = 0;

					app.btl_chr_scale_req[i , 4] = (short)scale;
					app.btl_chr_scale_req[i , 5] = (short)( app.btl_chr_scale[idx , 0] * 100 );

					app.chr_move_flg = true;
					break;
				}
			}
		}



		/// <summary>
		/// サイズ変更リクエストをチェック
		/// </summary>
		//===============================================================
		void btl_chr_scale_req_chk( GameLib app ) {
			int i , j;
			int n = 0;



			for (i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_scale_req[i , 0] != -1) {
					app.chr_move_flg = true;
					if (app.btl_chr_scale_req[i , 2] <= 0) {
						j = app.btl_chr_scale_req[i , 0];
						// j is the battler and n is its object, mapped as in the position
						// requests.
						if (j < app.btl_ply_max) {
							n = app.scr_hensu[269 + j];
						} else {
							n = 9 + j - app.btl_ply_max;
						}

						// サイズを取得
						float speed_cal = ( app.btl_chr_scale_req[i , 4] - app.btl_chr_scale_req[i , 5] ) / (float)app.btl_chr_scale_req[i , 1] / 100.0f;
						// The blend is linear. From a start of 100 to a target of 150 over length
						// 10 it adds 0.05 per step, so at elapsed 4 the shown scale is the stored
						// scale plus 0.2. The stored scale does not change until the end, so the
						// shift is added only when the scale is shown.
						float speed = speed_cal * app.btl_chr_scale_req[i , 3];
						if (app.btl_chr_scale_req[i , 3] >= app.btl_chr_scale_req[i , 1]) {
							// At the end x is set to exactly the target. y gets the same shift, so
							// it keeps its difference from x, and z is left unchanged.
							speed = app.btl_chr_scale_req[i , 4] / 100.0f - app.btl_chr_scale[j , 0];
							app.btl_chr_scale[j , 0] += speed;
							app.btl_chr_scale[j , 1] += speed;
							speed = 0;

							app.btl_chr_scale_req[i , 0] = -1;
							app.btl_chr_scale_req[i , 1] = -1;
							app.btl_chr_scale_req[i , 2] = -1;
							app.btl_chr_scale_req[i , 3] = -1;
							app.btl_chr_scale_req[i , 4] = 0;
							app.btl_chr_scale_req[i , 5] = 0;


						} else {

							app.btl_chr_scale_req[i , 3] += (short)( 1.0f * ply_speed );
							if (app.btl_chr_scale_req[i , 3] >= app.btl_chr_scale_req[i , 1]) {
								app.btl_chr_scale_req[i , 3] = app.btl_chr_scale_req[i , 1];
							}
						}
						// x and y are shown with the same shift. After the end, speed is 0, so the
						// new stored values are shown.
						M_postScale( n , app.btl_chr_scale[j , 0] + speed , app.btl_chr_scale[j , 1] + speed , app.btl_chr_scale[j , 2] );
					} else {
						app.btl_chr_scale_req[i , 2] -= (short)( 1.0f * ply_speed );
					}
				}
			}
		}




		/// <summary>
		/// サイズ変更リクエストを登録
		/// </summary>
		//===============================================================
		void btl_chr_scale_req_set2( GameLib app , int idx , float scale_x , float scale_y , float scale_z , int time , int wait ) {
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_scale_req2[i , 0] == -1) {
					app.btl_chr_scale_req2[i , 0] = (short)idx;
					app.btl_chr_scale_req2[i , 1] = (short)time;
					app.btl_chr_scale_req2[i , 2] = (short)wait;
					app.btl_chr_scale_req2[i , 3] = 0;

					// Target scale on all three axes. The check uses only x and y.
					app.btl_chr_scale_req2f[i , 0] = new Vector3( scale_x , scale_y , scale_z );

					// 反転有りだったらX軸を反転する
					if (app.btl_chr_vector[idx] == 0) {
						app.btl_chr_scale_req2f[i , 1] = new Vector3( app.btl_chr_scale[idx , 0] , app.btl_chr_scale[idx , 1] , app.btl_chr_scale[idx , 2] );
					} else {
						app.btl_chr_scale_req2f[i , 1] = new Vector3( app.btl_chr_scale[idx , 0] * -1 , app.btl_chr_scale[idx , 1] , app.btl_chr_scale[idx , 2] );
					}
					app.chr_move_flg = true;
					break;
				}
			}
		}



		/// <summary>
		/// サイズ変更リクエストをチェック
		/// </summary>
		//===============================================================
		void btl_chr_scale_req_chk2( GameLib app ) {
			int i , j , k;
			int n = 0;



			for (i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_scale_req2[i , 0] != -1) {
					app.chr_move_flg = true;
					if (app.btl_chr_scale_req2[i , 2] <= 0) {
						k = app.btl_chr_scale_req2[i , 0];
						if (k < app.btl_ply_max) {
							n = app.scr_hensu[269 + k];
						} else {
							n = 9 + k - app.btl_ply_max;
						}

						// Uses the same ease as the position requests, applied to the x and y
						// scale.
						float speed_cal = 1.0f / app.btl_chr_scale_req2[i , 1];
						float speed = 0;
						for (j = 0;j < app.btl_chr_scale_req2[i , 3];j++) {
							speed += speed_cal * 1.5f - speed_cal * j / app.btl_chr_scale_req2[i , 1];
						}

						Vector3 temp_vec = Vector3.Lerp( app.btl_chr_scale_req2f[i , 1] , app.btl_chr_scale_req2f[i , 0] , speed );

						if (app.btl_chr_scale_req2[i , 3] >= app.btl_chr_scale_req2[i , 1]) {
							// サイズ変更完了時は符号を取って設定する
							app.btl_chr_scale[k , 0] = absf( app.btl_chr_scale_req2f[i , 0].x );
							app.btl_chr_scale[k , 1] = app.btl_chr_scale_req2f[i , 0].y;

							speed = 0;

							app.btl_chr_scale_req2[i , 0] = -1;
							app.btl_chr_scale_req2[i , 1] = -1;
							app.btl_chr_scale_req2[i , 2] = -1;
							app.btl_chr_scale_req2[i , 3] = -1;

							app.btl_chr_scale_req2f[i , 0] = Vector3.zero;
							app.btl_chr_scale_req2f[i , 1] = Vector3.zero;
						} else {

							app.btl_chr_scale_req2[i , 3] += (short)( 1.0f * ply_speed );
							if (app.btl_chr_scale_req2[i , 3] >= app.btl_chr_scale_req2[i , 1]) {
								app.btl_chr_scale_req2[i , 3] = app.btl_chr_scale_req2[i , 1];
							}
						}

						// z comes from the stored z scale.
						M_postScale( n , temp_vec.x , temp_vec.y , app.btl_chr_scale[k , 2] );

					} else {
						app.btl_chr_scale_req2[i , 2] -= (short)( 1.0f * ply_speed );
					}
				}
			}
		}

		//===============================================================
		/// <summary>
		/// 回転リセット
		/// </summary>
		/// <param name="app"></param>
		//===============================================================
		void battle_cam_rotate_reset( GameLib app ) {
			// Clears any swing that battle_cam_rotate has built up on the centre object.
			app.btl_cam_obj_res_center.transform.rotation = Quaternion.identity;
		}

		//===============================================================
		/// <summary>
		/// 回転
		/// </summary>
		//===============================================================
		void battle_cam_rotate( GameLib app ) {
			Vector3 vec = new Vector3( 0 , 0 , 0 );

			// The rotation is left alone while bcombo_ply_flg is set.
			if (app.bcombo_ply_flg == false) {
				vec = app.btl_cam_obj_res_center.transform.rotation.eulerAngles;

				// Only camera type 0 swings, and only outside auto battle and when
				// sys_save[KEY_DIR_8] is 1. KEY_DIR_ALL keeps its rotation, and every other type
				// is held at y 0.
				if (app.btl_gcam_type == 0) {
					if (app.btl_auto_flg == true || app.sys_save[KEY_DIR_8] != 1) {
						vec.y = 0;
					} else {
						vec.y = vec.y + app.gcam_angle_add;
					}
				} else if (app.btl_gcam_type == KEY_DIR_ALL) {
					// なめストーン回転無し
				} else {
					vec.y = 0;
				}

				app.btl_cam_obj_res_center.transform.rotation = Quaternion.Euler( vec );

				// eulerAngles gives y in 0..360, so a swing around 0 reads as 345..360 and 0..15.
				// The step changes sign when y leaves that band: with a step of 0.5, y reaching
				// 15.2 turns the step to -0.5 and the swing heads back through 0 toward 345.
				if (app.btl_gcam_type == 0) {
					if (app.gcam_angle_add > 0 && ( vec.y >= 15 && vec.y < 345 )) {
						app.gcam_angle_add *= -1;
					} else if (app.gcam_angle_add < 0 && ( vec.y <= 345 && vec.y > 15 )) {
						app.gcam_angle_add *= -1;
					}
				}
			}
		}
		//===============================================================
		/// <summary>
		/// バトルカメラ: the battle camera object (btl_cam_obj_res) on or off. GSYS turns it off for
		/// a pause and back on after; the end dialog does the same (btl_camera_compo_active).
		/// </summary>
		//===============================================================
		public void btl_camera_enable( GameLib app , bool on ) {
			// With no battle camera object there is nothing to switch.
			if (app.btl_cam_obj_res == null) {
				return;
			}
			// The true argument includes cameras on inactive children, so they are switched too.
			foreach (Camera cam in app.btl_cam_obj_res.GetComponentsInChildren<Camera>( true )) {
				cam.enabled = on;
			}
		}

		void btl_camera_compo_active( GameLib app , bool on ) {
			btl_camera_enable( app , on );
		}

		//===============================================================
		/// <summary>
		/// Row (0..5) of the target-position tables (btl_cam_ofs_tbl, tag_size_cam_offset: left up,
		/// left middle, left down, front up, middle, front down) for camera type type: the six enemy
		/// areas 5..10. The enemy shots of skl_item_act_set stand for their areas (KEY_DIR_ANA_ALL 5,
		/// KEY_DIR_ANA_ALL2 6, KEY_DIR_ANA_ALL3 8, KEY_DIR_ANA_ALL4 9); any other type takes the area
		/// of the battler acting now, and the middle row when that is no enemy area.
		/// </summary>
		//===============================================================
		int btl_cam_idx_get( GameLib app , int type ) {
			switch (type) {
			case KEY_DIR_ANA_ALL:
				return 0;
			case KEY_DIR_ANA_ALL2:
				return 1;
			case KEY_DIR_ANA_ALL3:
				return 3;
			case KEY_DIR_ANA_ALL4:
				return 4;
			}
			// Uses the battler at the head of the action queue: a battler standing in area 8 gives
			// row 3.
			int area = app.btl_chr_area[(int)app.btl_act_que_tbl[0]] - 5;
			if (area < 0 || area > 5) {
				area = 4;
			}
			return area;
		}

		//===============================================================
		/// <summary>
		/// Moves the battle camera (the KEY_DIR_8 slot of the battler requests: _cam, _rot) from where
		/// it is to tag_pos + ofs_pos, looking at tag_pos, over wait frames (at once for 0) after wait2
		/// frames (none for -1).
		/// </summary>
		//===============================================================
		void btl_cam_anime_req( GameLib app , int idx , int wait , int wait2 , Vector3 tag_pos , Vector3 ofs_pos , int lerp_mode ) {
			// Lengths of 0 or less become 1, so a zero wait still takes one step. Delays of 0 or
			// less become 0.
			int time = ( wait > 0 ) ? wait : 1;
			int delay = ( wait2 > 0 ) ? wait2 : 0;

			// The requests start from kp_cam / kp_qua.
			app.kp_cam = _cam;
			app.kp_qua = _rot;
			// The target field of view is the current one, so the camera slot's step comes out as
			// 0 and the view angle ends at its own value to the hundredth.
			btl_chr_trans_req_set( app , KEY_DIR_8 , tag_pos + ofs_pos , field_of_view , time , delay );
			// LookRotation needs a nonzero vector, so a zero offset leaves the rotation as it is.
			// Otherwise the camera ends up facing from its position back toward tag_pos.
			if (ofs_pos != Vector3.zero) {
				btl_chr_rotate_req_set2( app , KEY_DIR_8 , Quaternion.LookRotation( -ofs_pos ) , time , delay );
			}
		}

		//===============================================================
		/// <summary>
		/// Puts every battler back where it stands and as it faces at the start of the shot: the
		/// party through btl_chr_pos_reset, the enemies at their areas (as btl_fbx_tex_reset places
		/// them).
		/// </summary>
		//===============================================================
		void btl_cam_anime_ini_state_reset( GameLib app ) {
			// The stored party position is scaled by 0.4 here. Each enemy's z also gets its own
			// btl_chr_pos_ofsz.
			for (int i = 0;i < app.btl_chr_max;i++) {
				if (i < app.btl_ply_max) {
					btl_chr_pos_reset( app , i , 0 , app.btl_chr_pos[i] * 0.4f , 1f , 1f , 1f );
				} else if (GSYS.cobj_data_obj[9 + i - app.btl_ply_max] != null) {
					M_postTranslate2( 9 + i - app.btl_ply_max ,
						emy_pos_get( app , i , app.btl_chr_area[i] - 5 , 0 ) ,
						emy_pos_get( app , i , app.btl_chr_area[i] - 5 , 1 ) ,
						emy_pos_get( app , i , app.btl_chr_area[i] - 5 , 2 ) + app.btl_chr_pos_ofsz[i] );
				}
			}
		}

		//===============================================================
		/// <summary>
		/// エネミー位置を取得
		/// </summary>
		//===============================================================
		float emy_pos_get( GameLib app , int emy_idx , int area , int pos ) {
			// Any exception from the table lookup or from emy_pos_get_sub is logged with the
			// battler index, and the coordinate falls back to 1.0.
			try {
				return emy_pos_get_sub( app , emy_idx , area , pos , app.monster_dat_tbl[emy_idx - app.btl_ply_max][1] );
			} catch (System.Exception) {
				Debug.LogError( "emy_idx="+emy_idx );
			}
			return 1.0f;
		}

		//===============================================================
		/// <summary>
		/// Battler standing in area: areas 0 to 4 are the party's (the player whose btl_chr_area is
		/// the area), areas 5 up are the 3x3 enemy table area_emy_idx_tbl[area - 5]. -1 when the area
		/// is empty or does not exist.
		/// </summary>
		//===============================================================
		int area_emy_idx_get( GameLib app , int area ) {
			if (area < 0) {
				return -1;
			}
			if (area < 5) {
				// Returns the first party member standing in the area.
				for (int i = 0;i < app.btl_ply_max;i++) {
					if (app.btl_chr_area[i] == area) {
						return i;
					}
				}
				return -1;
			}
			// Areas past the end of the grid return -1 instead of reading outside it.
			if (area - 5 >= app.area_emy_idx_tbl.Length) {
				return -1;
			}
			return app.area_emy_idx_tbl[area - 5];
		}

		//===============================================================
		/// <summary>
		/// Like area_emy_idx_get, but only a battler that is still alive counts (-1 otherwise).
		/// </summary>
		//===============================================================
		int area_chr_idx_get( GameLib app , int area ) {
			int idx = area_emy_idx_get( app , area );
			// The range check runs before btl_chr_hp is read, so a -1 from the grid never indexes
			// it.
			if (idx < 0 || idx >= app.btl_chr_max || app.btl_chr_hp[idx] <= 0) {
				return -1;
			}
			return idx;
		}

		//===============================================================
		/// <summary>
		/// 1 when area is taken, 0 when it is free. mode 1 (placing enemies) counts every entry of the
		/// area table; mode 0 counts only a living battler. An area that does not exist counts as
		/// taken, so nothing is placed there.
		/// </summary>
		//===============================================================
		int area_chr_chk( GameLib app , int area , int mode ) {
			// Party areas 0..4 count as taken whenever a party member stands there, in either mode
			// and whether that member is alive or not.
			if (area < 5 || area - 5 >= app.area_emy_idx_tbl.Length) {
				if (area >= 0 && area < 5) {
					return (area_emy_idx_get( app , area ) != -1) ? 1 : 0;
				}
				return 1;
			}
			if (mode == 1) {
				return (app.area_emy_idx_tbl[area - 5] != -1) ? 1 : 0;
			}
			return (area_chr_idx_get( app , area ) != -1) ? 1 : 0;
		}

		//===============================================================
		/// <summary>
		/// Target highlight of battler idx while a target is being chosen: its own colour pulsing
		/// between 60% and 100% brightness over 32 frames (sysTim).
		/// </summary>
		//===============================================================
		void btl_chr_tag_sel_col_fade( GameLib app , int idx ) {
			if (idx < 0 || idx >= app.btl_chr_max) {
				return;
			}
			// Triangle wave: sysTim & 31 runs 0..31 and is folded to 0..15..0. For example, sysTim
			// 20 gives t 11 and a rate of 0.6 + 0.4 * 11 / 15, about 0.89.
			int t = app.sysTim & 31;
			if (t >= 16) {
				t = 31 - t;
			}
			float rate = 0.6f + 0.4f * t / 15.0f;
			// Only the shown colour changes, and btl_chr_col keeps the battler's own colour for
			// the reset. Alpha comes from btl_chr_alpha_now.
			g3d_col_set_chr( app , idx , app.btl_chr_col[idx , 0] * rate , app.btl_chr_col[idx , 1] * rate , app.btl_chr_col[idx , 2] * rate , app.btl_chr_alpha_now[idx] , 0 );
		}

		//===============================================================
		/// <summary>
		/// Ends the target highlight of battler idx: its pending colour requests are dropped and its
		/// own colour is set again.
		/// </summary>
		//===============================================================
		void btl_chr_tag_sel_col_reset( GameLib app , int idx ) {
			if (idx < 0 || idx >= app.btl_chr_max) {
				return;
			}
			// Rows are cleared to the same state the colour check leaves when a request completes,
			// so a blend still in progress cannot overwrite the restored colour afterwards.
			for (int i = 0;i < KEY_DIR_16;i++) {
				if (app.btl_chr_color_req[i , 0] == idx) {
					for (int j = 0;j < 6;j++) {
						app.btl_chr_color_req[i , j] = -1;
					}
					app.btl_chr_color_req[i , 6] = 0;
				}
			}
			g3d_col_set_chr( app , idx , app.btl_chr_col[idx , 0] , app.btl_chr_col[idx , 1] , app.btl_chr_col[idx , 2] , app.btl_chr_alpha_now[idx] , 0 );
		}
	}		// gameSystem
