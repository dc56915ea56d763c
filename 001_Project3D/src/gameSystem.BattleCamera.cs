/*
 * Moves the battle camera and fades characters in or out around it, runs a one-time chart popup,
 * tracks changes in the living enemy count, picks the first occupied battle area, and releases and
 * reloads battle models and textures. btl_cam_alpha_tra_reset and skl_item_act_set call
 * set_3d_camera and btl_chr_alpha_req_set so that characters outside the current action fade while
 * the camera moves and come back afterward. btl_chart_draw_chk saves btl_pha and switches to a
 * popup phase that btl_chart_draw grows to full size and then closes on input, restoring the saved
 * phase. btl_fbx_tex_release sets btl_release_tex_flg and btl_model_del_flg, and btl_fbx_tex_reset
 * reads them later to choose how to reload, so the release call must come first. State is shared
 * through the GameLib argument, GSYS and this class's tables.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Texture slots indexed 100 to 299 by btl_fbx_tex_release; a slot is either unloaded with
	/// Resources.UnloadAsset or only nulled, depending on its range.
	/// </summary>
	public Texture2D[]	tex_tbl;
	/// <summary>
	/// Rows are indexed by camera type; btl_cam_alpha_tra_reset reads columns 3 to 5 as the Euler
	/// angles for the rotation of slot KEY_DIR_8 during an effect camera roll.
	/// </summary>
	private float[,] btl_cam_dat = new float[63, 6];									// [カメラ番号,[カメラポジション,視野角,カメラの向き,カメラのＴｏｗａｒｔｏ]]:3dカメラ情報 (content not in the project; sized to the indexes read: camera types up to 62 (gameSystem.BattleCamera.cs), columns 0..5)
	/// <summary>
	/// Per row: column 0 is a scr_flg index, column 1 is the value that flag must equal for the
	/// popup to open, and column 2 is passed to image_ptn_set_name_png.
	/// </summary>
	private int[][] chart_chk_tbl = System.Array.ConvertAll(new int[5][], _ => new int[3]);									// チャート判定情報保管用 (content not in the project; sized to the indexes read: chk_no 0..4, columns 0..2)
	/// <summary>
	/// Multiplied by ply_speed whenever an animator speed float is set, so one change here scales
	/// every reloaded party model.
	/// </summary>
	private static float spd_base;									// モーションスピード調整用（初期値）
	/// <summary>
	/// Indexed by the btl_cam_idx_get result in skl_item_act_set, so that result must be 0 to 5;
	/// each row becomes the Vector3 offset passed to set_3d_camera.
	/// </summary>
	private static readonly float[][] tag_size_cam_offset =			// (カメラ制御専用)タグ制御カメラのオフセット値（Ｘ，Ｙ，Ｚ）
		new float[][] {
			new float[] { 0f,      1.0f, 3.0f },		// 左上
			new float[] { 1.425f,  1.6f, 3.0f },		// 左真
			new float[] { 0f,      1.1f, 3.0f },		// 左下
			new float[] { 0f,      1.0f, 0.6f },		// 前上
			new float[] { 1.425f,  1.5f, 0.6f },		// 真真
			new float[] { 0f,      1.1f, 0.6f },		// 前下
		};

	/****************************************************************/
	/*	カメラ移動中の３Ｄ画像の透明度戻し							*/
	/*			[引数]app			= アプリクラス					*/
	/*			  :mode				= 0:初期化 1:アイテム			*/
	/*								  2:砂時計						*/
	/****************************************************************/
	private void btl_cam_alpha_tra_reset( GameLib app, int mode )
	{
		int i;

		// First pass sets a target alpha for every character. Players and living, unerased enemies
		// get 100, or their current btl_chr_alpha in mode 1. Erased characters and dead enemies
		// get 0. When btl_short_cut_num is KEY_DIR_2 or more, only player indexes are processed.
		for ( i = 0; i < app.btl_chr_max; i++ )							// キャラクター全体ループ
		{
			if ( app.btl_short_cut_num < KEY_DIR_2 || i < app.btl_ply_max )
			{
				if ( ( app.btl_chr_flg[i] & 0x00080000 ) == 0 )			// 存在消去キャラクターフラグの判定
				{
					// Players stay visible here even at HP 0; only enemies are hidden for being
					// down.
					if ( app.btl_chr_hp[i] > 0 || i < app.btl_ply_max )	// HPが０以上か？、又はプレイヤーなら
					{
						if ( mode != 1 )
						{

							btl_chr_alpha_req_set( app, i, 100, 1, 0 );	// キャラ単位の透明度を保管する

						}
						else
						{
							// Mode 1 re-requests the alpha already stored, so an item action does
							// not force hidden characters back to full opacity.
							btl_chr_alpha_req_set( app, i, app.btl_chr_alpha[i], 1, 0 );		// キャラ単位の透明度を保管する
						}
					}
					else
					{
						btl_chr_alpha_req_set( app, i, 0, 1, 0 );	// キャラ単位の透明度を保管する

					}
				}
				else
				{
					btl_chr_alpha_req_set( app, i, 0, 1, 0 );		// キャラ単位の透明度を保管する

				}
			}
		}

		// Only players that are not fully transparent and have neither bit of 0x01080000 set are
		// re-placed. The depth argument is btl_chr_pos times 0.4, so position 2 gives 0.8.
		for ( i = 0; i < app.btl_ply_max; i++ )							// プレイヤーループ
		{
			if ( app.btl_chr_alpha[i] != 0 && ( app.btl_chr_flg[i] & 0x01080000 ) == 0 )	// 0:透明以外か？
			{
				btl_chr_pos_reset( app, i, 1, ( app.btl_chr_pos[i] * 0.4f ), app.btl_chr_scale[i,0], app.btl_chr_scale[i,1], app.btl_chr_scale[i,2] );				// プレイヤー単体ポジション指示（補正は キャラクターポジション＊0.4f ）
				if ( app.btl_efe_cam_roll_flg )								// エフェクトカメラロール中か？
				{
					if ( i == app.btl_act_que_tbl[0] )						// 今回行動者か？
					{
						// During an effect camera roll, the acting player is also turned back to
						// the direction stored in btl_chr_pos_dat columns 3 to 5.
						btl_chr_rotate_req_set( app, i, new Vector3( app.btl_chr_pos_dat[i,3], app.btl_chr_pos_dat[i,4], app.btl_chr_pos_dat[i,5] ), 8, 0 );	// 今回行動者のポジション方向指示
					}
				}
			}
		}

		if ( app.btl_short_cut_num < KEY_DIR_2 )
		{
			for ( i = app.btl_ply_max; i < app.btl_chr_max; i++ )			// プレイヤー以外のループ
			{
				if ( app.btl_chr_hp[i] > 0 && ( app.btl_chr_flg[i] & 0x00080000 ) == 0 )	// キャラクターＨＰ＋キャラクター存在消去フラグの判定
				{
					// Enemy models use slot 9 plus their index among enemies, so the first enemy
					// uses slot 9. The area minus 5 selects the emy_pos_get position; for example,
					// area 7 becomes 2.
					M_postTranslate2( 9 + i - app.btl_ply_max, 																		// 敵モデル平行移動指示（+プレイヤー数）
								emy_pos_get( app, i, app.btl_chr_area[ i ] - 5, 0 ), 												// エリア座標取得（Ｘ方向）
								emy_pos_get( app, i, app.btl_chr_area[ i ] - 5, 1 ), 												// エリア座標取得（Ｙ方向）
								emy_pos_get( app, i, app.btl_chr_area[ i ] - 5, 2 ) + app.btl_chr_pos_ofsz[ i ] );					// エリア座標取得（Ｚ方向）
				}	
				else
				{
					// Dead or erased enemies are placed at the same X and Z but 7 units higher in
					// Y.
					M_postTranslate2( 9 + i - app.btl_ply_max,																		// 敵モデル平行移動指示
								emy_pos_get( app, i, app.btl_chr_area[ i ] - 5, 0 ), 												// エリア座標取得（Ｘ方向）
								emy_pos_get( app, i, app.btl_chr_area[ i ] - 5, 1 ) + 7, 											// エリア座標取得（Ｙ方向）
								emy_pos_get( app, i, app.btl_chr_area[ i ] - 5, 2 ) + app.btl_chr_pos_ofsz[ i ] );					// エリア座標取得（Ｚ方向）
				}
				app.kp_add_fuyuu_ofs_y[i] = 0;													// ふゆうフォント描画用のＹオフセット補正廃止
					// stat_icon_draw_time is indexed from 0 for the first enemy, which is why
					// btl_ply_max is subtracted.
					app.stat_icon_draw_time[i - app.btl_ply_max] = 0;								// ステータスアイコン描画用の残りフレーム数廃止
			}
		}
		if ( ( app.other_flg & KEY_DIR_2 ) == 0 )						// 位置調整が設定有効か？
		{
			// The rotation request is cleared only when the current actor is a player; with an
			// enemy actor, atk_rot_req_flg stays set for a later call.
			if ( app.atk_rot_req_flg )									// 角度補正指示があるか？
			{
				if ( app.btl_act_que_tbl[ 0 ] < app.btl_ply_max )		// 現行動キャラクタがプレイヤー？
				{
					btl_chr_rotate_req_set( app, app.btl_act_que_tbl[ 0 ], new Vector3( app.btl_chr_pos_dat[ app.btl_act_que_tbl[ 0 ],3], app.btl_chr_pos_dat[ app.btl_act_que_tbl[ 0 ],4], app.btl_chr_pos_dat[ app.btl_act_que_tbl[ 0 ],5] ), 5, 0 );			// 現行動キャラクタのポジション方向指示（自然転）
					app.atk_rot_req_flg = false;						// 角度補正指示クリア
				}
			}
		}
		// In mode 1 the camera is left as it is; only modes 0 and 2 reset it.
		if ( mode != 1 )												// 直前行動のパーティアップ・転載はアイテム以外かどうか？
		{
			int	now_type,def_type;
			// The current type is saved before set_3d_camera changes it, so mode 2 can tell
			// whether the camera actually has to move.
			now_type = app.now_def_cam_type;							// 現在のカメラタイプ保存
			def_type = btl_default_cam_type_get( app, 1 );				// デフォルトのカメラタイプを取得（！引数のモードで返却するカメラタイプが違う）;
			if ( app.btl_efe_cam_roll_flg )								// エフェクトカメラロール中か？
			{
				btl_chr_rotate_req_set( app, KEY_DIR_8, new Vector3( btl_cam_dat[ def_type, 3 ], btl_cam_dat[ def_type, 4 ], btl_cam_dat[ def_type, 5 ] ), 8, 0 );							// カメラ角度指示（マッハ転進）
				// The roll flag is cleared here, so later calls take the set_3d_camera path
				// instead.
				app.btl_efe_cam_roll_flg = false;						// エフェクトカメラロール中を無効
				app.btl_gcam_type = def_type;							// 現在のカメラタイプ＝デフォルトカメラタイプ
			}
			else
			{
				int spd;
				spd = 0;
				// Mode 1 never reaches here, so this runs only for mode 2.
				if ( mode != 0 )										// 直前行動が逃げる・転載・アイテム・戻しでは無いか？
				{
					btl_cam_anime_ini_state_reset( app );				// 対象キャラクタの表示ポジション・角度位置を初期位置にリセットする
				}
				// The second argument is 1 only when called in mode 2 and the default type differs
				// from the saved type.
				if ( mode == 2 && def_type != now_type )				// 保管ボタンからの呼び出し＋カメラポジション補正必要だったらカメラスピードを遅くする
				{
					set_3d_camera( app, def_type, 1, 0, 0, spd, null );	// ３Ｄカメラ設定処理（カメラタイプ指定もあり）	// 追加変数nullは行動者カメラ用の移動量
				}
				else
				{
					set_3d_camera( app, def_type, 0, 0, 0, spd, null );	// ３Ｄカメラ設定処理（カメラタイプ指定もあり）	// 追加変数nullは行動者カメラ用の移動量
				}
				if ( mode == 2 && app.btl_act_que_tbl[ 0 ] < app.btl_ply_max )		// 保管ボタンからの呼び出し ＋ 行動者がプレイヤーならその向き方向を現在のカメラ角度に
				{
					// The value in scr_hensu at 269 plus the actor index selects which object is
					// shown. 0 shows KEY_DIR_7 and shrinks KEY_DIR_8 to 0.01, 2 shows
					// KEY_DIR_ANA_ALL4, and 3 shows slot 69. Any other value shows slot KEY_DIR_7
					// plus value times KEY_DIR_2. An X scale below 1 is treated as hidden and
					// restored to 1.
					if ( app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] == 0 )		// 変数起動後、武器だったら剣使い行動用
					{
						if ( GSYS.cobj_data_obj[ KEY_DIR_7 ] != null )
						{
							if ( GSYS.cobj_data_obj[ KEY_DIR_7 ].transform.localScale.x < 1.0f)	// 決められた行動者の向き方向
							{
								GSYS.cobj_data_obj[ KEY_DIR_7 ].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
							}
						}
						if ( GSYS.cobj_data_obj[ KEY_DIR_8 ] != null )
						{
							if ( GSYS.cobj_data_obj[ KEY_DIR_8 ].transform.localScale.x >= 1.0f )	// 決められた行動者の向き方向
							{
								GSYS.cobj_data_obj[ KEY_DIR_8 ].transform.localScale = new Vector3( 0.01f, 0.01f, 0.01f );
							}
						}
					}
					else if ( app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] == 2 )// 変数起動後、杖だったら魔法使い行動用					
					{
						if ( GSYS.cobj_data_obj[ KEY_DIR_ANA_ALL4 ] != null )
						{
							if ( GSYS.cobj_data_obj[ KEY_DIR_ANA_ALL4 ].transform.localScale.x < 1.0f)	// 決められた行動者の向き方向
							{
								GSYS.cobj_data_obj[ KEY_DIR_ANA_ALL4 ].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
							}
						}
					}
					else if ( app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] == 3 )// 変数起動後、鎌だったら忍者うずまき行動用
					{
						if ( GSYS.cobj_data_obj[ 69 ] != null )
						{
							if ( GSYS.cobj_data_obj[ 69 ].transform.localScale.x < 1.0f)	// 決められた行動者の向き方向
							{
								GSYS.cobj_data_obj[ 69 ].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
							}
						}
					}
					else
					{
						// For a value of 1, this checks slot KEY_DIR_7 plus KEY_DIR_2.
						if ( GSYS.cobj_data_obj[ KEY_DIR_7 + app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] * KEY_DIR_2 ] != null )
						{
							if ( GSYS.cobj_data_obj[ KEY_DIR_7 + app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] * KEY_DIR_2 ].transform.localScale.x < 1.0f)	// 決められた行動者の向き方向
							{
								GSYS.cobj_data_obj[ KEY_DIR_7 + app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ] * KEY_DIR_2 ].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
							}
						}
					}
				}
			}
		}
		// The ambient light timer is set only when the flag was on, but the flag is cleared either
		// way, so the timer is set at most once per skill.
		if ( app.skl_effect_on )							// システム効果音指示フラグが有効か？
		{
			app.ambient_light_chg_tim = 10;				// 環境光変化時間設定（スキル終了後ー＞アイテム否定時や通常位置戻し行動時等）
		}
		app.skl_effect_on = false;							// システム効果音指示フラグ廃止
	}

	/********************************************************************/
	/*			アイテム出力処理										*/
	/*				[引数]app			= アプリクラス					*/
	/*					  mode			= 0:アイテム					*/
	/*									  1:移動						*/
	/*									  2:カメラ移動中の透明度戻し	*/
	/*									  3:戻し						*/
	/*					  top_target_flg= 0:対象が１体					*/
	/*									  1:対象が全体					*/
	/*									  2:対象が列					*/
	/*									  3:対象が言霊					*/
	/*					  skl_tag		= スキル発生源区分 			*/
	/********************************************************************/
	private void skl_item_act_set( GameLib app, int mode, byte top_target_flg, int skl_tag, int wait )
	{
		int i;
		// Indexed by the actor's area minus 5, so areas 5 to 10 map to the six entries in order.
		int[] tbl = {					// エリア番号－５を要素番号として、Ｃ：通さん、Ｄ：なし、Ｅ：見んす、Ｆ：アイアイ、Ｇ：集い だよ
			KEY_DIR_ANA_ALL,			// Ｃ：通さん
			KEY_DIR_ANA_ALL2,			// Ｄ：なし
			-1,							// Ｅ：見んす
			KEY_DIR_ANA_ALL3,			// Ｆ：アイアイ
			KEY_DIR_ANA_ALL4, 			// Ｇ：集い
			-1,							// 0:なし
		};

		if ( mode == 0 )				// 行動者が味方+処理が【アイテム】
		{
			if ( app.btl_act_que_tbl[ 0 ] < app.btl_ply_max )	// 現行動者がプレイヤーか？
			{
				// The camera changes only when auto battle is off and sys_save at KEY_DIR_8 is 1;
				// the fade loop below uses the same condition.
				if ( app.btl_auto_flg == false && app.sys_save[ KEY_DIR_8 ] == 1 )	// 現在カメラが引きカメラではなく自動行動でないか？
				{
					// The base camera type depends on party size, and the actor index is added to
					// it. With 2 players and actor 1 the type is 61; with 1 player and actor 0 it
					// is 62, the last row of btl_cam_dat.
					i = player_num_get( app );									// プレイヤーの数を返却

					if ( i == 1 )
					{
						i = 62;													// プレイヤーが１人
					}
					else if ( i == 2 )
					{
						i = 60;													// プレイヤーが２人
					}
					else if ( i == 3 )
					{
						i = 57;													// プレイヤーが３人
					}
					else
					{
						i = KEY_DIR_31;											// プレイヤーが４人
					}

					set_3d_camera( app, i + app.btl_act_que_tbl[ 0 ], 0, 0, 0, 0, null );	// ３Ｄカメラ設定処理（カメラタイプ指定もあり）	// 追加変数nullは行動者カメラ用の移動量
				}
			}
			else											// 現行動者がエネミー
			{
				if ( app.btl_auto_flg == false && app.sys_save[ KEY_DIR_8 ] == 1 )
				{
					// An enemy actor's area gives a camera type through tbl. btl_cam_idx_get turns
					// that type into a row of tag_size_cam_offset, and that row becomes the extra
					// offset.
					i = btl_cam_idx_get( app, tbl[ app.btl_chr_area[ (int)app.btl_act_que_tbl[ 0 ] ] - 5 ] );			// 行動者情報からカメラタイプ番号を返却（④タグと通常での切り替わり　キャラクタ情報から「ドロ光りエフェクト出力」「行動者カメラ」の切り替わり処理になったりする）
					Vector3 tmp_v = new Vector3( tag_size_cam_offset[i][0], tag_size_cam_offset[i][1], tag_size_cam_offset[i][2] );
					set_3d_camera( app, tbl[ app.btl_chr_area[ (int)app.btl_act_que_tbl[ 0 ] ] - 5 ], 0, 0, 0, 0, tmp_v );	// ３Ｄカメラ設定処理（カメラタイプ指定もあり）// 追加変数tmp_vは行動者カメラ用の移動量
				}
			}

			if ( app.btl_auto_flg == false && app.sys_save[ KEY_DIR_8 ] == 1 )
			{
				// Every character except the actor is faded to alpha 0 over wait, leaving only the
				// actor in view.
				for ( i = 0; i < app.btl_chr_max; i++ )	{				// 映る子が引き移動の対象になるので全体が指定キャラ以外は消える
					if ( i != app.btl_act_que_tbl[ 0 ] ) {
						btl_chr_alpha_req_set( app, i, 0, 0, wait );	// 移動用以外のキャラ透明化
					}
				}
			}
		}
		else if ( mode == 1 )			// 行動者が味方+処理が【移動】
		{
			// The camera type depends on which sides the actor and Attack_Target are on. The delay
			// is always wait plus KEY_DIR_16.
			if ( app.btl_auto_flg == false && app.sys_save[ KEY_DIR_8 ] == 1 )	// 現在カメラが引きカメラではなく自動行動でないか？
			{
				/*	カメラポジションを行動者と対象者設定値から求める（まで）	*/
				if ( app.btl_act_que_tbl[ 0 ] < app.btl_ply_max && app.Attack_Target < app.btl_ply_max )		// 味方が対象
				{
					set_3d_camera( app, KEY_DIR_MOVE, 0, 0, wait + KEY_DIR_16, 0, null );	// ３Ｄカメラ設定処理（カメラタイプ指定もあり）	// 追加変数nullは行動者カメラ用の移動量
				}
				else if ( app.btl_act_que_tbl[ 0 ] < app.btl_ply_max && app.Attack_Target >= app.btl_ply_max)	// 敵が対象
				{
					set_3d_camera( app, KEY_SENSOR_INIT, 0, 0, wait + KEY_DIR_16, 0, null );	// ３Ｄカメラ設定処理（カメラタイプ指定もあり）	// 追加変数nullは行動者カメラ用の移動量
				}
				else if ( app.btl_act_que_tbl[ 0 ] >= app.btl_ply_max && app.Attack_Target >= app.btl_ply_max)	// 敵が行動者で対象が敵
				{
					set_3d_camera( app, KEY_DIR_MAX, 0, 0, wait + KEY_DIR_16, 0, null );	// ３Ｄカメラ設定処理（カメラタイプ指定もあり）	// 追加変数nullは行動者カメラ用の移動量
				}
				else if ( app.btl_act_que_tbl[ 0 ] >= app.btl_ply_max && app.Attack_Target < app.btl_ply_max)	// 敵が行動者で対象が味方
				{
					set_3d_camera( app, KEY_DIR_ALL, 0, 0, wait + KEY_DIR_16, 0, null );	// ３Ｄカメラ設定処理（カメラタイプ指定もあり）	// 追加変数nullは行動者カメラ用の移動量
				}
				else
				{
					set_3d_camera( app, 0, 0, 0, wait + KEY_DIR_16, 0, null );	// ３Ｄカメラ設定処理（カメラタイプ指定もあり）	// 追加変数nullは行動者カメラ用の移動量
				}
			}
		}
		else if ( mode == 2 )			// 直前行動のパーティアップ・転載はアイテム以外	 カメラ移動中の透明度戻し
		{
			// Characters with either bit of 0x01080000 set are skipped. Players, characters for
			// which non_jaaku_mon_chk returns nonzero, and living characters are restored.
			for ( i = 0; i < app.btl_chr_max; i++ )													// キャラクター単位ループ 
			{
				if ( (app.btl_chr_flg[i] & 0x01080000) == 0 )										// 0:存在消去＋特殊存在消去以外か	？
				{
					// With wait 0, the color is applied at alpha 1.0 and btl_chr_alpha is written
					// directly. Otherwise btl_chr_alpha_req_set fades it in over wait.
					if ( wait == 0 )																// ウェイトなしかどうか
					{
						if ( i < app.btl_ply_max || non_jaaku_mon_chk( app, i ) != 0 || app.btl_chr_hp[ i ] > 0 )					// 判定指示のｉがプレイヤー、又は魔印優先宣言で徐々に消えるキャラ、又はHPが０以上
						{
							g3d_col_set_chr( app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], 1.0f, 0 );	// 不透明指定
							app.btl_chr_alpha[i] = 100;												// ３Ｄモデルの透明度を100%に即時戻し
						}
					}
					else
					{
						if ( i < app.btl_ply_max || non_jaaku_mon_chk( app, i ) != 0 || app.btl_chr_hp[ i ] > 0 )					// 判定指示のｉがプレイヤー、又は魔印優先宣言で徐々に消えるキャラ、又はHPが０以上
						{
							btl_chr_alpha_req_set( app, i, 100, 1, wait );							// 指示キャラに対し、指定透明度分を徐々に戻す
						}
					}
				}
			}
		}
		else if ( mode == 3 )			// 戻し
		{
			// Mode 3 brings back only the characters involved in the action, chosen by the actor's
			// side, the target's side and the skill's range value in column 3 of skill_data_tbl.
			if ( app.btl_act_que_tbl[ 0 ] < app.btl_ply_max && app.Attack_Target < app.btl_ply_max )	// 味方が攻撃
			{
				for ( i = 0; i < app.btl_ply_max; i++ )												// プレイヤー単位ループ
				{
					if ( i != app.btl_act_que_tbl[ 0 ] && (app.btl_chr_flg[ i ] & 0x01080000) == 0 )	// 0:行動者以外で、存在消去＋特殊存在消去以外か
					{
						btl_chr_alpha_req_set( app, i, 100, 1, wait );								// 対象以外のキャラを非透明に
					}
				}
			}
			else if ( app.btl_act_que_tbl[ 0 ] < app.btl_ply_max && app.Attack_Target >= app.btl_ply_max )	// 味方が攻撃で、エネミーが対象
			{
				// When the command is neither 2 nor 9, or column 3 is none of the listed range
				// values, only Attack_Target is restored.
				if ( ( app.btl_com_dat != 2 && app.btl_com_dat != 9 ) || ( skill_data_tbl[ app.skillIdxSta ][ 3 ] != KEY_DIR_SC_UP && skill_data_tbl[ app.skillIdxSta ][ 3 ] != KEY_DIR_SC_DN &&  skill_data_tbl[ app.skillIdxSta ][ 3 ] != 10 &&  skill_data_tbl[ app.skillIdxSta ][ 3 ] != 11 && skill_data_tbl[ app.skillIdxSta ][ 3 ] != 7 && skill_data_tbl[ app.skillIdxSta ][ 3 ] != 8 ) )	// 対象全体ではない
				{
					btl_chr_alpha_req_set( app, app.Attack_Target, 100, 1, wait );				// 対象は非透明
				}
				else if ( skill_data_tbl[ app.skillIdxSta ][ 3 ] == 10 || skill_data_tbl[ app.skillIdxSta ][ 3 ] == 11 )	// 対象がエネミー列
				{
					// Range 10 or 11: restores living enemies whose btl_chr_pos equals the
					// target's, meaning those in the same row.
					for ( i = app.btl_ply_max; i < app.btl_chr_max; i++ )							// 敵単位ループ
					{
						if ( app.btl_chr_pos[ (int)app.Attack_Target ] == app.btl_chr_pos[ i ] && app.btl_chr_hp[ i ] > 0 )// 攻撃対象エネミーが要素番号の前なら＋要素番号のキャラクターHPが0以上なら
						{
							btl_chr_alpha_req_set( app, i, 100, 1, wait );						// 対象キャラを非透明に
						}
					}
				}
				else if ( skill_data_tbl[ app.skillIdxSta ][ 3 ] == 7 || skill_data_tbl[ app.skillIdxSta ][ 3 ] == 8 )	// 対象がエネミー3匹
				{
					for ( i = app.btl_ply_max; i < app.btl_chr_max; i++ )							// 敵単位ループ
					{
						// Range 7 or 8: restores living enemies whose area minus 5 has the same
						// remainder mod 3 as the target's; areas 5 and 8 both give 0 and match.
						if ( ( app.btl_chr_area[ (int)app.Attack_Target ] - 5 ) % 3 == ( app.btl_chr_area[ i ] - 5 ) % 3 	// 攻撃対象エネミーが要素番号の前なら＋要素番号のキャラクターHPが0以上なら
									&& app.btl_chr_hp[ i ] > 0 )		
						{
							btl_chr_alpha_req_set( app, i, 100, 1, wait );						// 対象キャラを非透明に
						}
					}
				}
				else
				{
					for ( i = app.btl_ply_max; i < app.btl_chr_max; i++ )							// 敵単位ループ
					{
						if ( app.btl_chr_hp[i] > 0 )												// HPが０以上の敵の子なら
						{
							btl_chr_alpha_req_set( app, i, 100, 1, wait );							// 対象キャラを非透明に
						}
					}
				}
			}
			else if ( app.btl_act_que_tbl[ 0 ] >= app.btl_ply_max && app.Attack_Target >= app.btl_ply_max)	// 敵が行動者で対象が敵
			{
				for ( i = app.btl_ply_max; i < app.btl_chr_max; i++ )								// 敵単位ループ
				{
					if ( app.btl_chr_hp[i] > 0 )													// HPが０以上の敵の子なら
					{
						btl_chr_alpha_req_set( app, i, 100, 1, wait );								// 対象キャラを非透明に
					}
				}
			}
			else if ( app.btl_act_que_tbl[ 0 ] >= app.btl_ply_max && app.Attack_Target < app.btl_ply_max)	// 敵が行動者で対象が味方
			{
				// With skl_tag 0 or 7, only the targeted player is restored, and only when neither
				// bit of 0x01080000 is set.
				if ( skl_tag == 0 || skl_tag == 7 )														// 行動者が普通の技か
				{
					for ( i = 0; i < app.btl_ply_max; i++ )												// プレイヤーループ
					{
						if ( app.Attack_Target == i && (app.btl_chr_flg[ i ] & 0x01080000) == 0 )		// 対象プレイヤーなら＋存在消去＋特殊存在消去以外か？
						{
							btl_chr_alpha_req_set( app, i, 100, 1, wait );								// 対象キャラを非透明に
						}
					}
				}
				else if ( skill_data_tbl[ app.skillIdxSta ][ 3 ] == 10 || skill_data_tbl[ app.skillIdxSta ][ 3 ] == 11 )
				{
					// Range 10 or 11: restores living, unerased players in the target's
					// btl_chr_pos row.
					for ( i = 0; i < app.btl_ply_max; i++ )												// プレイヤーループ
					{
						if ( app.btl_chr_pos[ (int)app.Attack_Target ] == app.btl_chr_pos[ i ] && app.btl_chr_hp[ i ] > 0 && (app.btl_chr_flg[ i ] & 0x01080000) == 0 )		//対象がプレイヤー列なら
						{
							btl_chr_alpha_req_set( app, i, 100, 1, wait );								// 対象キャラを非透明に
						}
					}
				}
				else
				{
					for ( i = 0; i < app.btl_ply_max; i++ )												// プレイヤーループ
					{
						if ( app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[ i ] & 0x01080000) == 0 )		// HPが０以上のプレイヤーの子なら＋存在消去＋特殊存在消去以外か？
						{
							btl_chr_alpha_req_set( app, i, 100, 1, wait );								// 対象キャラを非透明に
						}
					}
				}
			}
		}
	}

	/********************************************************************/
	/*			エフェクトのＭａｘ拡大率取得							*/
	/*				[引数]app			= アプリクラス					*/
	/*					  idx			= 拡大寸法要素番号				*/
	/********************************************************************/
	private float btl_efe_size_get( GameLib app, int idx )
	{
		float e_siz;
		e_siz = 1;
		return( e_siz );
	}

	/********************************************************************/
	/*			一部類だけ実行する感動のチャート処理	＜１回チェック＞	*/
	/*				[引数]app			= アプリクラス					*/
	/*					  chk_no		= チャートチェックテーブル		*/
	/********************************************************************/
	private int btl_chart_draw_chk( GameLib app, int chk_no )
	{
		// Returns 1 only when the popup was started, so the caller can tell that btl_pha has
		// changed.
		int result;
		result = 0;
		if ( app.scr_flg[ chart_chk_tbl[ chk_no ][ 0 ] ] == chart_chk_tbl[ chk_no ][ 1 ] )		// スクリプトフラグ、つまり条件判定が成立しているか？
		{
			// Row 4 also needs btl_emy_max above 1; every other row needs only the flag match.
			if ( chk_no != 4 || app.btl_emy_max > 1 )											// 判定指示がコン・ユークリッド以外、又は敵の数１以上
			{
				app.soft_label[ 0 ] = RENTALIN.TEXT.no1755;										// 自前ソフトラベル
				app.c_menu_return[ 0 ] = 0;														// メニュー戻り値
				// The phase is saved here and restored by btl_chart_draw when the popup closes.
				app.kepp_btl_pha = app.btl_pha;													// 現在戦闘フェイズ保管
				app.btl_pha = KEY_DIR_24;														// 戦闘フェイズ＝アイテム関係
				// Counter read and counted down by btl_chart_draw, one step per call.
				app.btl_chart_draw_cnt = 5;														// 感動のチャート画像拡大描画カウンタ
				// The flag is set to 1. Unless column 1 of this row is also 1, the check fails on
				// later calls, so the popup opens once.
				app.scr_flg[ chart_chk_tbl[ chk_no ][ 0 ] ] = 1;								// スクリプトフラグ＝理想郷
				image_ptn_set_name_png( app, RENTALIN.TEXT.no1756, KEY_DIR_16, null, -1, chart_chk_tbl[ chk_no ][ 2 ], KEY_ALL_WORK_IDX );	// 画像パターン（ＰＮＧ）を与キーにセット真名＝「感動のチャート」
				app.btl_chart_idx = chk_no;														// 感動のチャート描画信号受け渡し用インデックス
				result = 1;																		// 戻り値
			}
		}
		return( result );
	}

	/********************************************************************/
	/*			感動のチャート描画処理									*/
	/*				[引数]app			= アプリクラス					*/
	/********************************************************************/
	private void btl_chart_draw( GameLib app )
	{
		int wid, hei, cnt;							
		int add_y;
		add_y = 0;
		// Scale percentage: counter 5 gives 100 minus 5 times KEY_DIR_6, and counter 0 gives 100,
		// so the image grows as the counter falls.
		cnt = 100 - ( KEY_DIR_6 * app.btl_chart_draw_cnt );
		// Integer division truncates, so the width is scaled from SYS_KEY_BUTTON_MOVE_END and the
		// height from SYS_KEY_BUTTON_OFF in whole pixels.
		wid = SYS_KEY_BUTTON_MOVE_END * cnt / 100;													// 拡大削減中の描画幅取得
		hei = SYS_KEY_BUTTON_OFF * cnt / 100;														// 拡大削減中の描画高さ取得
		// The image is centered on x 480 and drawn 70 pixels above y 320 at every scale step.
		SprReq( shared_data.all_img[ KEY_DIR_16 ], 480 - wid / 2, 320 - hei / 2 - 70, -1, -1, -1, -1, 0, 0, cnt, cnt, 0, -1, 0 );	// 拡大描画要求
		// Input is ignored until the counter reaches 0; until then each call only draws and
		// decrements.
		if ( app.btl_chart_draw_cnt != 0 )			// カウンタがセットされているか？
		{
			app.btl_chart_draw_cnt--;				// 感動のチャート画像拡大描画カウンタ
		}
		else
		{
			// Chart index 6 moves the return prompt up by 72 pixels.
			if ( app.btl_chart_idx == 6 )				// 描画対象が引く様な無話しか
			{
				add_y = -72;							// 描画補正
			}
			sys_key_req( 14, ( 0 - screen_ofx ), ( 0 - screen_ofy ), screen_width, screen_height, 1, 2 );		// パターン表示要求
			// The prompt sits below the image. Adding sysTim divided by 4, mod 5, moves it through
			// offsets 0 to 4, one step every 4 ticks.
			draw_ptn( app, 77, 480 + wid / 2 - 88, 320 + hei / 2 - 70 + 80 + add_y + ( app.sysTim / 4 ) % 5 );	// 戻るを描画
			// Either of the two bits in 0x00004800 closes the popup on the frame it is triggered.
			if ( ( app.joyTrg & 0x00004800 ) != 0 )					// 決定か戻る
			{
				// sftKeyNum is copied to sftKeyChg before being zeroed, so the previous value is
				// kept.
				app.sftKeyChg = app.sftKeyNum;						// 使用オフセットキーの退避
				app.sftKeyNum = 0;									// 使用オフセットキーの初期化
				image_delete( app, KEY_DIR_16 );					// 画像削除
				app.btl_pha = app.kepp_btl_pha;						// 戦闘フェイズ保管
				app.not_flip_cnt = 1;								// 敵攻撃モーションでの画像フリップ回避カウンタ＋決定音
				snd_req_sub( app, KEY_DIR_11, 1 );					// システム音声要求（カーソル）具体的には決定音
			}
		}
	}

	/********************************************************************/
	/*			エネミーの総数から全滅チェック							*/
	/*				[引数]app			= アプリクラス					*/
	/*				[返却]int			= 1:敵数変化 0:変化なし			*/
	/********************************************************************/
	private int emy_zenmetu_chk( GameLib app )
	{
		int i;
		int result;
		short dead,all_living,live;

		result = 0;					// 関数戻り値を「変化なし：０」として初期化
		all_living = 0;				// 生存時の総数は便宜上「０」で初期化
		dead = all_living;			// 終了時の総数は便宜上「０」で初期化
		
		live = all_living;			// エネミーループ数を便宜上「０」で初期化
		// dead counts every character with HP 0 or below, players included, while live counts
		// enemies only.
		for ( i = 0; i < app.btl_chr_max; i++ )					// キャラクターループ
		{
			if ( app.btl_chr_hp[i] <= 0 )						// HP≦０なら（ダウン状態）
			{
				dead++;											// 終了時の加算（ダウンしている子の数）
			}
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++ )	// エネミーループ
		{
			if( app.btl_chr_hp[i] > 0 )							// HP＞０なら（ダウン状態以外）
			{
				live++;											// 生存時の総数加算（生存している子の数）
			}
		}
		// A change is reported only when the number of living enemies differs from btl_mst_max,
		// the count stored on the previous change. btl_chr_death is updated only inside this
		// branch.
		if ( app.btl_mst_max != live )							// 今回と最後に取得したエネミー数が違かったら
		{
			app.btl_mst_max = live;								// 最後に取得したエネミー数更新
			if ( app.btl_chr_death != dead )					// 今回と最後に取得したエネミーダウン数が違かったら（１体目攻撃でダウン発生時の状態）
			{
				app.btl_chr_death = dead;						// 最後に取得したダウン数更新
			}
			result = 1;											// 数変化状態
		}
		// Even after a change, 0 is returned when living enemies minus takara_num is 0 or less;
		// for example, 1 living enemy and takara_num 1 gives 0. btl_mst_max is still updated.
		if( result != 0 && app.btl_mst_max - app.takara_num <= 0 )	// エネミー数からトレジャー数を減算した結果、戦闘不能なら
		{
			result = 0;												// 戻り値を「０」
		}
		return( result );
	}

	/****************************************************************/
	/*	X軸に対し敵味方の距離が近い優先順リターン					*/
	/*			[引数]app			= アプリクラス					*/
	/*			  :idx_mode			= 先頭ポインタ取得要求(0:味:1敵)	*/
	/*			  :chk_mode			= 探索方向(0:順\1:逆） 			*/
	/*			[返却]int			= 該当する要素番号・-1で該当無し*/
	/****************************************************************/
	private int get_fast_chr_idx( GameLib app, int idx_mode, int chk_mode )
	{
		int keep_idx,i;
		int ilim,nlim;

		// idx_mode 0 scans areas 0 to 4. Any other value scans from 5 up to KEY_DIR_4 minus 1.
		ilim = 0;
		keep_idx = ilim - 1;
		nlim = 5;
		if ( idx_mode != 0 )
		{
			ilim = 5;
			nlim = KEY_DIR_4;
		}
		// Forward search: the first occupied area wins, with no command or skill filtering.
		if ( chk_mode == 0 )
		{
			for ( i = ilim; i < nlim; i++ )						// エリア単位ループ
			{
				keep_idx = area_chr_idx_get( app, i );			// エリアから該当キャラの要素番号を返却
				if ( keep_idx != -1 )							// 該当する要素が有れば
				{
					break;										// ループ終了
				}
			}
		}
		else
		{
			// Reverse search: a candidate rejected by the filters is reset to -1 and the loop
			// moves on to the next lower area.
			for ( i = nlim - 1; i >= ilim; i-- )					// エリア単位ループ
			{
				keep_idx = area_chr_idx_get( app, i );			// エリアから該当キャラの要素番号を返却
				if ( keep_idx != -1 )							// 該当する要素が有れば
				{
					// Command 3 skips both filters, so any occupied area is accepted.
					if ( app.btl_com_dat != 3 )					// 行動種別が杖ではない
					{
						// Command 1, or skill range 5, rejects a candidate for which btl_atk_chk
						// returns 0.
						if ( ( app.btl_com_dat == 1 || skill_data_tbl[ app.skillIdxSta ][ 3 ] == 5 ) && btl_atk_chk( app, keep_idx ) == 0 )	// 攻撃種別が防御で対象が攻撃不能なら
						{
							keep_idx = -1;							// 対象要素番号＝初期化（スルー処理へ）
						}
						else if ( app.btl_com_dat != 1 && app.btl_chr_size[ keep_idx ] != 2 && ( skill_data_tbl[ app.skillIdxSta ][ 3 ] == 4 || skill_data_tbl[ app.skillIdxSta ][ 3 ] == 6 ) && app.btl_chr_pos[ keep_idx ] != 0 )	// 防御特殊でないかつ、剣か鎌に対象の位置が後方ならば
						{
							keep_idx = -1;							// 対象要素番号＝初期化（スルー処理へ）
						}
					}
				}
				if ( keep_idx != -1)							// 該当する要素番号が有れば
				{
					break;										// ループ終了
				}
			}
		}
		// The result is -1 when no area qualifies or when the scan range is empty.
		return( keep_idx );											// 該当する要素で探していたポインタを返却
	}

	/********************************************************************/
	/*			直前の行動に応じるカメラタイプを取得					*/
	/*			[引数]app				= アプリクラス					*/
	/*				 :mode					= 0:移動移動中に切り替わるカ	*/
	/*										  1:シーントランジション後	*/
	/*			[返却]int			= カメラ番号						*/
	/********************************************************************/
	private int btl_default_cam_type_get( GameLib app, int mode )
	{
		int result;
		result = 0;
		return( result );
	}

	/********************************************************************/
	/*	ＦＢＸ、テクスチャ領域解放処理								*/
	/*			[引数]app			= アプリクラス					*/
	/*			[返却]なし											*/
	/********************************************************************/
	public void btl_fbx_tex_release( GameLib app )
	{
		int i;

		// In battle, texture slots and background objects are freed. Outside battle, party models
		// are freed according to btl_model_load_flg.
		if ( GSYS.game_btl_flg )								// 戦闘有効か
		{
			// Slots 100 to 107 are unloaded even when non_tex_load_flg is set.
			for ( i = 100; i < 108; i++ )						// テクスチャ解放
			{
				if ( tex_tbl[ i ] != null )						// ＦＢＸ（画像）オブジェクトを解放
				{
					Resources.UnloadAsset( tex_tbl[ i ] );
					tex_tbl[ i ] = null;
				}
			}

			if ( app.non_tex_load_flg == false )				// テクスチャファイル読み込みフラグ（無効時のみ）
			{
				// Slots 108 to 137 are only nulled, not unloaded with Resources.UnloadAsset.
				for ( i = 108; i <= 113; i++ )					// ｎｕｌｌ更新
				{
					if ( tex_tbl[ i ] != null )					// 各テクスチャの解放
					{
						tex_tbl[ i ] = null;	
					}
				}
		
				for ( i = 114; i <= 137; i++ )					// ｎｕｌｌ更新
				{
					if ( tex_tbl[ i ] != null )					// 各テクスチャの解放
					{
						tex_tbl[ i ] = null;	
					}
				}
		
				// Slots 9 to 14: the GameObject is destroyed and its animator and renderer
				// references are cleared, so no stale component is used after reload.
				for ( i = 9; i <= 14; i++ )						// 戦闘時背景３Ｄオブジェクトを解放
				{
					if ( GSYS.gobj3d_tbl[ i ] != null  )				// NULLでは無いなら
					{
						GSYS.gobj3d_tbl[ i ] = null;					// 背景３Ｄオブジェクトを解放
					}
					if ( GSYS.cobj_data_obj[ i ] != null )			// NULLでは無いなら
					{
						GSYS.obj_animator[ i ] = null;				// モデリング用アニメーションコンポーネントを解放
						GSYS.obj_renderer[ i ] = null;				// レンダラーポインタ
						UnityEngine.Object.Destroy( GSYS.cobj_data_obj[ i ] );	// 該当キャラクター情報を解放
						GSYS.cobj_data_obj[ i ] = null;				// モデリング用ゲームオブジェクト
					}
					GSYS.keep_read_fbx_name[ i ] = RENTALIN.TEXT.no1757;// 保管ロードしたファイル名真名＝「」
					GSYS.cobj_ply_motion_name[ i ] = RENTALIN.TEXT.no1758;// プレイヤーモデル動作の名称真名＝「」
				}
				for ( i = 138; i <= 142; i++ )					// FBX読み込みリソース開放
				{
					if ( tex_tbl[ i ] != null )					// NULLでは無いなら
					{
						Resources.UnloadAsset( tex_tbl[ i ] );	// 戦闘用モデリンク画像解放
						tex_tbl[ i ] = null;					// 戦闘用モデリンク画像
					}
				}
				for ( i = 143; i <= 147; i++ )					// FBX既定表示用サイン読み込みリソース開放（まだ見ぬ仲間）
				{
					if ( tex_tbl[ i ] != null )					// NULLでは無いなら
					{
						Resources.UnloadAsset( tex_tbl[ i ] );	// 既定表示用サイン読み込みリソース開放
						tex_tbl[ i ] = null;					// 領域情報
					}
				}
				for ( i = 148; i <= 162; i++ )					// FBX条件メッセージ用サイン読み込みリソース開放（グボォ！）
				{
					if ( tex_tbl[ i ] != null )					// NULLでは無いなら
					{
						Resources.UnloadAsset( tex_tbl[ i ] );	// 条件メッセージ用サイン読み込みリソース開放（グボォ！）
						tex_tbl[ i ] = null;					// 領域情報
					}
				}
				for ( i = 163; i < 300; i++ )					// スキル名読み込みリソース開放（エネミー専用スキル）
				{
					if ( tex_tbl[ i ] != null )					// NULLでは無いなら
					{
						Resources.UnloadAsset( tex_tbl[ i ] );	// スキル名読み込みリソース開放
						tex_tbl[ i ] = null;					// 領域情報
					}
				}
				if ( app.shadow_use_flg == false )				// 影機能未使用なら
				{
					// These 140 to 145 indexes refer to the GSYS object tables, not to tex_tbl.
					for ( i = 140; i <= 145; i++ )				// 影用オブジェクトの解放
					{
						GSYS.obj_renderer[ i ] = null;				// レンダラー指定
						if ( GSYS.gobj3d_tbl[ i ] != null  )			// タンポポが空でなければ
						{
							GSYS.gobj3d_tbl[ i ] = null;				// モデリング読み込み先タンポポを解放
						}
						if ( GSYS.cobj_data_obj[ i ] != null )		// NULLでは無いなら
						{
							UnityEngine.Object.Destroy( GSYS.cobj_data_obj[ i ] );	// モデル削除
							GSYS.cobj_data_obj[ i ] = null;
						}
						GSYS.keep_read_fbx_name[ i ] = RENTALIN.TEXT.no1759;// 保管ロードしたファイル名真名＝「」
					}
				}
			}

			// btl_release_tex_flg set to true makes the next btl_fbx_tex_reset take its full
			// reload path.
			keep_read_tex_name_reset();							// 保管ロードしたテクスチャファイル名初期化
			GSYS.btl_release_tex_flg = true;					// 読込テクスチャ全解放実施中@クラス
			GSYS.btl_release_tex_flg2 = false;					// 時間管理数値テクスチャ表示再開中
			GSYS.emy_tex_png_flg = false;
			GSYS.res_unload_req_flg = 1;
		}
		else
		{
			// Load flag 0 frees sys_save at KEY_DIR_29 slots. Otherwise exactly slots 0 to 3 are
			// freed, and each one destroyed is recorded in btl_model_del_flg.
			if ( app.btl_model_load_flg == 0 )
			{
				for ( i = 0; i < app.sys_save[ KEY_DIR_29 ]; i++ )
				{
					if ( GSYS.gobj3d_tbl[ i ] != null  )				// タンポポが空でなければ
					{
						GSYS.gobj3d_tbl[ i ] = null;					// モデリング読み込み先タンポポを解放
					}
					if ( GSYS.cobj_data_obj[ i ] != null )			// NULLでは無いなら
					{
						GSYS.obj_animator[ i ] = null;				// モデリング用アニメーションコンポーネントを解放
						GSYS.obj_renderer[ i ] = null;				// レンダラーポインタ
						UnityEngine.Object.Destroy( GSYS.cobj_data_obj[ i ] );	// 戦闘カメラ用モデリング解放
						GSYS.cobj_data_obj[ i ] = null;				// モデリング用ゲームオブジェクト
					}
					GSYS.keep_read_fbx_name[ i ] = RENTALIN.TEXT.no1760;// 保管ロードしたファイル名真名＝「」
					GSYS.cobj_ply_motion_name[ i ] = RENTALIN.TEXT.no1761;// プレイヤーモデル動作の名称真名＝「」
					if ( app.shadow_use_flg == false )
					{
						GSYS.keep_read_fbx_name[ i ] = RENTALIN.TEXT.no1762;// しゃどうハードの場合は常に消す
					}
				}
			}
			else
			{
				for ( i = 0; i < 4; i++ )
				{ 
					if ( GSYS.gobj3d_tbl[ i ] != null  )				// タンポポが空でなければ
					{
						GSYS.gobj3d_tbl[ i ] = null;					// モデリング読み込み先タンポポを解放
					}
					if ( GSYS.cobj_data_obj[ i ] != null )			// NULLでは無いなら
					{
						GSYS.obj_animator[ i ] = null;				// モデリング用アニメーションコンポーネントを解放
						GSYS.obj_renderer[ i ] = null;				// レンダラーポインタ
						UnityEngine.Object.Destroy( GSYS.cobj_data_obj[ i ] );	// 戦闘カメラ用モデリング解放
						GSYS.cobj_data_obj[ i ] = null;				// モデリング用ゲームオブジェクト
						// Bit i marks slot i as destroyed; destroying slots 0 and 2 gives 5.
						// btl_fbx_tex_reset reloads only the marked slots.
						app.btl_model_del_flg |= 1 << i;			// ビット管理
					}
					GSYS.keep_read_fbx_name[ i ] = RENTALIN.TEXT.no1763;// 保管ロードしたファイル名真名＝「」
					GSYS.cobj_ply_motion_name[ i ] = RENTALIN.TEXT.no1764;// プレイヤーモデル動作の名称真名＝「」
					if ( app.shadow_use_flg == false )
					{
						GSYS.keep_read_fbx_name[ i ] = RENTALIN.TEXT.no1765;// しゃどうハードの場合は常に消す
					}
				}
			}
			// The unload request is raised on both branches.
			GSYS.res_unload_req_flg = 1;
		}
	}

	/********************************************************************/
	/*	ＦＢＸ、テクスチャ領域解放処理								*/
	/*			[引数]app			= アプリクラス					*/
	/********************************************************************/
	public void btl_fbx_tex_reset( GameLib app )
	{
		int i;
		// The path taken matches the branch of btl_fbx_tex_release that ran before it.
		if ( GSYS.btl_release_tex_flg ) // 読込テクスチャ全解放実施中か
		{
			// Garbage collection runs before models are reloaded, after the earlier release
			// dropped its references.
			System.GC.Collect();
			GSYS.res_unload_req_flg = 1;						// リソースアンロード実行（たぶん画面全消し描画）
		
			// Mode 1 reloads without fresh loading or re-placement and reapplies stored colors and
			// alpha.
			btl_chr_fbx_road( app, 1 );							// ＦＢＸ節目を読む／キャラ状態の保管＋新しい変数の設定

			for ( i = 0; i < app.btl_ply_max; i++ )				// プレイヤーキャラ初期化
			{
				g3d_col_set_chr( app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 0 );	// ３Ｄモデル用色彩
			}
			// Each enemy is rebuilt in the same order: model, forced move animation, position,
			// optional flip, then color.
			for ( i = app.btl_ply_max; i < app.btl_chr_max; i++ )
			{
				// ＦＢＸ読み込み先モデルの設定
				btl_emy_model_set( app, i, app.btl_chr_area[ i ], app.monster_dat_tbl[ i - app.btl_ply_max ][ KEY_DIR_7 ] );
				// Enemy animation slots start at 9, matching the model slots used by
				// M_postTranslate2.
				btl_obj_animation_req( 9 + ( i - app.btl_ply_max ), GSYS.cobj_ply_motion_name[ 9 + ( i - app.btl_ply_max ) ], 0,0 );	// 敵は移動モーションを強制設定する

				// キャラのオブジェ状態再設定（位置＋角度）
				M_postTranslate2( 9 + i - app.btl_ply_max, 
							emy_pos_get( app, i, app.btl_chr_area[ i ] - 5, 0 ), 
							emy_pos_get( app, i, app.btl_chr_area[ i ] - 5, 1 ), 
							emy_pos_get( app, i, app.btl_chr_area[ i ] - 5, 2 ) + app.btl_chr_pos_ofsz[ i ] );	// エリア座標取得
				// A nonzero btl_chr_vector turns the model 180 degrees about Y after placement.
				if ( app.btl_chr_vector[ i ] != 0 )					// キャラクター向きフラグ（反転なら）
				{
					M_postRotate2( 9 + i - app.btl_ply_max, 0, 180, 0 );							// 移動キャラクターの角度指示
				}

				g3d_col_set_chr( app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 0 );	// ３Ｄモデル用色彩
			}
			btl_alpha_pos_rreset( app );						// FBXウェアの表示アイテムだけリセット処理
			// Clearing the flag makes the next call take one of the party-only paths.
			GSYS.btl_release_tex_flg = false;					// 読込テクスチャ全解放実施中@クラス
		}
		else if ( app.btl_model_load_flg == 0 )
		{
			// Every party model is loaded again. Each animator's speed is spd_base times
			// ply_speed; 1.0 times 1.5 gives 1.5.
			for ( i = 0; i < app.sys_save[ KEY_DIR_29 ]; i++ )		// パーティ人数
			{ 
				GSYS.fbx_data_read( i, RENTALIN.TEXT.no1766 + player_model_tbl[ i ], RENTALIN.TEXT.no1767 );	// FBX読み込み先のGameObjectをセットするよー
				if ( GSYS.cobj_data_obj[ i ] != null )					// 読み込み先のGameObjectが空でなければ
				{
					Animator[] anim_com = GSYS.obj_animator[ i ];						// モデリング用アニメーションコンポーネント取得
					foreach( Animator ac in anim_com ) {
						ac.SetFloat( RENTALIN.TEXT.no1768, spd_base * this.ply_speed );				// アニメーションスピード調整（調整前値 * プレイヤグラフィックスぴーど）
					}
				}
				btl_animation_gobj_set( i );						// 戦闘時専用のアニメーションセット
			}
		}
		else
		{
			for ( i = 0; i < 4; i++ )		// パーティ人数
			{ 
				// Only slots whose btl_model_del_flg bit is set are reloaded; the others were
				// never destroyed.
				if ( ( app.btl_model_del_flg & 1 << i ) != 0 )			// 削除済みなら
				{
					GSYS.fbx_data_read( i, RENTALIN.TEXT.no1773 + player_model_tbl[ i ], RENTALIN.TEXT.no1774 );	// FBX読み込み先のGameObjectをセットするよー
					if ( GSYS.cobj_data_obj[ i ] != null )					// 読み込み先のGameObjectが空でなければ
					{
						Animator[] anim_com = GSYS.obj_animator[ i ];						// モデリング用アニメーションコンポーネント取得
						foreach( Animator ac in anim_com ) {
							ac.SetFloat( RENTALIN.TEXT.no1775, spd_base * this.ply_speed );				// アニメーションスピード調整（調整前値 * プレイヤグラフィックスぴーど）
						}
					}
					btl_animation_gobj_set( i );						// 戦闘時専用のアニメーションセット
					// Reloaded models are scaled to 3 on every axis.
					M_postScale( i, 3, 3, 3 );							// 再読込対象の拡大率指示
				}
			}
			// Clearing the bits prevents a later call from reloading the same slots again.
			app.btl_model_del_flg = 0;					// ビット管理クリア
		}
	}

	/********************************************************************/
	/*	ＦＢＸ節目を読む															*/
	/*			[引数]app			= アプリクラス					*/
	/*				  mode			= 0:通常						*/
	/*								  1:条件一致で新規や置き換わり	*/
	/********************************************************************/
	private void btl_chr_fbx_road( GameLib app, int mode )
	{
		int i,j,m,n;
		// Six character slots are checked, using scr_hensu indexes 269 to 274. A value of -1 means
		// the slot is unused.
		for ( i = 0; i < 6; i++ )				// キャラ単位
		{
			if ( app.scr_hensu[ 269 + i] != -1 )	// 変数起動されているキャラか
			{
				// The model slot j is the stored value, while placement and colors use the
				// character index i.
				m = app.scr_hensu[ 269 + i ];		// 起動するぜ変数に記録された	
				n = m;
				j = m;
				// Without a retry, a model is loaded only in mode 0. With a retry, the existing
				// animators are reused and the model's rotation is set again.
				if ( app.btl_retry_flg == 0 )		// バトルリトライ状態ではない
				{	
					if ( mode == 0 )				// 条件一致で新規や置き換わりでない
					{
						GSYS.fbx_data_read( j, RENTALIN.TEXT.no1780 + n, "fbx" );	// [モデルデータ、fbxファイルフォルダ相対位置、ファイル拡張子]
						if( GSYS.cobj_data_obj[ j ] != null )				// ゲームオブジェクトのロードに成功しているはず
						{
							// An AnimatorUpdate component is added to each model loaded here.
							GSYS.cobj_data_obj[ j ].AddComponent<AnimatorUpdate>();

							Animator[] anim_com = GSYS.obj_animator[ j ];					// モデリング用アニメーションコンポーネント取得
							foreach( Animator ac in anim_com ) {
								ac.SetFloat( RENTALIN.TEXT.no1781, spd_base * this.ply_speed );		// アニメーションスピード調整（調整前値 * プレイヤグラフィックスぴーど）
							}
						}
						btl_animation_gobj_set( j );					// 戦闘時専用のアニメーションセット（アニメーションデータ名称（FBX名称）をレガシー仕様にしたり、参照レイヤーを指定したりしてくれる）
					}
				}
				else
				{
					Animator[] anim_com = GSYS.obj_animator[ j ];						// モデリング用アニメーションコンポーネント取得
					foreach( Animator ac in anim_com ) {
						ac.SetFloat( RENTALIN.TEXT.no1786, spd_base * this.ply_speed );				// アニメーションスピード調整（調整前値 * プレイヤグラフィックスぴーど）
					}
					if( GSYS.cobj_data_obj[ j ] != null )			// ゲームオブジェクトのロードに成功しているはず
					{
						GSYS.cobj_data_obj[ j ].transform.rotation = new Quaternion( 0, 0, 0, 0 );	// 角度クリア
					}
				}
		

				if ( mode == 0 )				// 戻り値指定在りでは無い
				{
					// Party slots 0 to 3 get a depth of btl_chr_pos times 0.4; slots 4 and 5 are
					// placed at 0.
					if ( i < 4 )				// ４人パーティ以内
					{
						btl_chr_pos_reset( app, i, 0, ( app.btl_chr_pos[ i ] * 0.4f ), 1,1,1 );								// キャラクターポジション指示（補正は キャラクターポジション×0.4f ）
					}
					else
					{
						btl_chr_pos_reset( app, i, 0, 0, 1,1,1 );								// キャラクターポジション指示
					}
				}

				if ( mode == 0 )								// 条件一致で新規や置き換わりでない
				{
					// Mode 0 starts each model white and fully opaque, with flag 6.
					g3d_col_set_chr( app, i, 1.0f, 1.0f, 1.0f, 1.0f, 6 );						// ３Ｄモデル用色彩、直近のαを戻してあげるとこ
					// Slots 4 and 5 are passed to g3d_del_req, and their animators are set to keep
					// animating while off camera.
					if ( i >= 4 )								// パーティ外のキャラなら
					{
						if ( GSYS.cobj_data_obj[ j ] != null )			// ゲームオブジェクトのロードに成功しているはず
						{
							g3d_del_req( GSYS.cobj_data_obj[ j ] );		// 表示制御キャラクター情報を解放だよ
							Animator[] anim_com = GSYS.obj_animator[ j ];					// モデリング用アニメーションコンポーネント取得
							foreach( Animator ac in anim_com ) {
								ac.cullingMode = AnimatorCullingMode.AlwaysAnimate;			// 表示ＦＢＸ画面外（＝カメラに写らないば）でもモーションを保持するよ
							}
						}
					}
					else
					{
						// Party members start fully opaque. On a retry, all of their animations
						// are stopped.
						app.btl_chr_alpha_now[i] = 1.0f;			// 現在の透明度を不透明に
						if ( app.btl_retry_flg != 0 )				// バトルリトライ状態なら
						{
							chr_btl_animation_all_stop( app, j, -1 );					// プレイヤモデル動作を最大数動作で止める必要がある時に呼び出すとこだね-1で全てをストップ
						}
						if ( GSYS.cobj_data_obj[ j ] != null )			// ゲームオブジェクトのロードに成功しているはず
						{
							Animator[] anim_com = GSYS.obj_animator[ j ];					// モデリング用アニメーションコンポーネント取得
							foreach( Animator ac in anim_com ) {
								ac.cullingMode = AnimatorCullingMode.AlwaysAnimate;			// 表示ＦＢＸ画面外（＝カメラに写らないば）でもモーションを保持するよ
							}
						}
					}
				}
				else
				{
					// Mode 1 reapplies the stored color and current alpha, with flag 2, instead of
					// resetting to white.
					g3d_col_set_chr( app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 2 );			// ３Ｄモデル用色彩
				}
			}
		}
	}
}
