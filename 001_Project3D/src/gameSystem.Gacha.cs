/*
 * Runs the gacha draws and the paid-point balance, and holds helpers for special item flags, wind
 * direction and map overlay objects. A draw works like a box without replacement.
 * gatya_box_list_init lists the entries that still have stock, gatya_item_generate picks one
 * weighted by its remaining count, and gatya_play charges points, items or tickets, files the
 * result, starts the reveal animation and saves. The draw counters in scr_hensu from 27215 and the
 * gatya_box_list arrays on GameLib are shared by these methods. Point changes go through
 * kakin_point_add, which caps the balance, saves kakin_hensu and pushes the new total out through
 * Binding.
 */
using UnityEngine;
using System;
//場所、地形時計等

public partial class gameSystem
{
	/// <summary>
	/// Set to 3 when the review link is opened.
	/// </summary>
	int back_draw_cnt;
	public string pack_name = Binding.package_name;		// the package name (a URL suffix and the web view bundle name), as FirebaseMessaging.topicOn takes it
	/// <summary>
	/// Set to true when a single draw uses up the last ticket, and reset to false by each saved
	/// single draw.
	/// </summary>
	bool ticket_zero;
	/// <summary>
	/// Created anew for each multi-draw; it collects one Gatya.Item per result before the animation
	/// starts.
	/// </summary>
	Gatya.Object GatyaObject;

	/// <summary>
	/// Indexed by scr_hensu[299]. Element [0] of a row is the overlay type, and the elements after
	/// it are scr_stop area indices where the overlay is turned on. map_top_obj_chk only reads this
	/// table when scr_hensu[299] is above 0 and not 99.
	/// </summary>
	short[][] top_obj_make_area_tbl = {
		new short[] {20,  39, 43, 53},								// 0 ダミー

		new short[] {0,   23},										// 1 フィールド 1F(東)
		new short[] {0,   12},										// 2 フィールド 2F(北東)
		new short[] {0,    1,  3},									// 3 フィールド 3F(北西)
		new short[] {0,    5,  6},									// 4 フィールド 4F(西)
		new short[] {0,    8,  9},									// 5 フィールド 5F(南西)
		new short[] {0,   25, 27, 28, 31, 32, 35},					// 6 フィールド 6F(南東)

		new short[] {0,    2,  5,  6,  7},							// 7 北西の洞窟
		new short[] {0,    7},										// 8 クリスタルの洞窟
		new short[] {0,    9, 10, 13, 14, 17, 18},					// 9 クリスタルタワー
		new short[] {0,   11, 14, 17, 18, 19, 20, 21, 22},			// 10 氷の洞窟

		new short[] {0,   15, 16, 17},								// 11 クリスタル湖
		new short[] {0,   32, 33, 34},								// 12 ノースグレザム

		new short[] {0,    5,  6,  7},								// 13 炎の洞窟(北西階)
		new short[] {0,    8,  9, 10},								// 14 炎の洞窟
		new short[] {0,   12},										// 15 地獄への抜け道(北東階)
		new short[] {0,   15, 16},									// 16 シーラカンス神殿

		new short[] {0,    3},										// 17 螺旋の塔
		new short[] {0,    7,  8,  9, 10, 23},						// 18 ロックブルズ基地地下

		new short[] {0,   11, 13, 14, 15, 16},						// 19 地獄への抜け道
		new short[] {0,   17, 18, 19, 20},							// 20 風のやかた
		new short[] {0,   23, 24, 25, 26, 27, 28},					// 21 ドリームエールタワー

		new short[] {0,  110,111,112,113,114},						// 22 夢幻の塔
		new short[] {0,  101},										// 23 太陽の神殿

		new short[] {0,   34, 35, 36, 38, 39, 40, 41, 42},			// 24 ジャミング発掘場
		new short[] {0,    4,  5,  6,  8,  9, 17, 18, 19, 20,		//25 大空の塔
						  33, 35, 37, 41, 42, 43, 44, 45,
						  53, 55, 56, 57, 58, 59, 60, 67, 68}
	};

	/// <summary>
	/// Each row is a rectangle that snow_area_chk tests as [0] &lt;= x &lt; [2] and [1] &lt;= y
	/// &lt; [3].
	/// </summary>
	short[,] world_snow_area_tbl = {
		{4416, 12032, 8128, 3712}									// クリスマスピラミッド
	};

	/// <summary>
	/// A point change queued by kakin_point_add with req set. It is static, so a queued change
	/// outlives the instance, and a newer request replaces an older one instead of adding to it.
	/// </summary>
	public static int kakin_point_add_req = 0;



	// [level 0..2] of the point gacha (kakin_gatya_level, as selOpt), [3] the item gacha (gameSystem.PremiumShop.cs); the two given are equal, so the rest too
	short[] gatya_price_tbl = {
		 150, 150, 150, 150
	};
	// [0] item 579 for the step gacha, [1] points for eleven of the point gacha, [2] eleven of the item gacha (gameSystem.PremiumShop.cs), as [1]
	short[] gatya_10_price_tbl = {
		 5, 1500, 1500
	};

	/// <summary>
	/// Columns: [0] the item number matched by spe_item_get, [1] a scr_hensu index set to 1, [2] a
	/// 32-bit word offset from 26409, and [3] a bit index, which spe_item_get uses plus 1.
	/// </summary>
	int[,] spe_item_list = {
		{678, 2400, 0, 27}	//jmp
		,{679, 2401, 0, 26}	//w_jmp
		,{682, 2402, 0, 24}	//golden_shield
		,{686, 2403, 0, 22}	//rainbow_shield
		,{683, 2404, 0, 25}	//honou_shield
		,{684, 2405, 0, 23}	//mizu_shield
		,{685, 2406, 0, 21}	//chou_shield
	};
	/// <summary>
	/// Indexed by item id minus 220 when the multi-draw result text is built for items in 220..399.
	/// </summary>
	short[] amr_def_tbl = {
		2, 2, 4, 6, 2	//golden_shield	12	//rainbow_shield	//honou_shield	//mizu_shield	//chou_shield
	};

	/// <summary>
	/// Indexed by weapon item id minus 100. Each row is a flat list of (option id, level) pairs,
	/// and gatya_item_generate copies the pairs with a nonzero id, up to four.
	/// </summary>
	sbyte[][] wep_fast_kouka_tbl = {
		new sbyte[]{
			  1,  5													// 追加HP 15		//キャライベント用6
			, 39, 10												// 蘇生回数 10
			, 41,  1												// 逃走可能
			, 50,  5												// 地形効果1/2　雪原
			, 51,  5												// 地形効果1/2　火山
			, 52,  5												// 地形効果1/2　砂漠
			, 53,  5												// 地形効果1/2　溶岩
			, 54,  5												// 地形効果1/2　水中
			, 55,  5												// 地形効果1/2　氷
			, 56,  5												// 地形効果1/2　草原
/// 以下要望による追加			
			, 85,  5												// 重い盾					//キャライベント用3
			, 90,  5												// 毒の効かない
			, 91,  5												// しびれの効かない
			, 92,  5												// 暗闇の効かない
			, 93,  5												// 石化の効かない
			, 94,  5												// マヒの効かない
			, 95,  5												// 混乱の効かない
			, 96,  5												// 愚鈍の効かない
			, 97,  5												// 赤熱化の効かない
			, 98,  5												// 制約の効かない
			, 99,  5												// 追跡の効かない
			, 43,  5												// 行動を10%の確率でスキップ
			, 44,  5												// 通常攻撃よりオートガードモードでダメージを半分
		},
		new sbyte[]{
			  7,  5													// 体力回復
			, 57,  5												// 氷に変化
			, 62,  5												// 火炎に変化
			, 17,  5												// ＳＴ早
			, 18,  5												// ＳＴ遅
			, 19,  5												// ＳＴ極
			, 37,  5												// １攻撃
			, 38,  5												// ２攻撃
			, 39,  5												// ３攻撃
			, 54, 10												// 色を抜く
			, 55, 10												// 色を抜く
			, 56, 10												// 色を抜く
			, 57, 10												// 色を抜く
			, 58, 10												// 色を抜く
			, 59, 10												// 色を抜く
			, 60, 10												// 色を抜く
			, 61, 10												// 色を抜く
		},
		new sbyte[]{
			 88,  5												// 状態攻撃反射
			,89,  5												// ブレイク無効
			,45,  5												// 通常反射
			,46,  5												// 魔法反射
			,63,  5												//取り出し用_斧漆黒	//カウンター
			,64,  5												//取り出し用_節制_2		//ダメージ吸収
			,65,  5												//避け反射
		},
	};

	/// <summary>
	/// Opens the store page, built from a text prefix plus pack_name, and records that the review
	/// was done.
	/// </summary>
	private void review_jump_set(GameLib app)
	{
		Application.OpenURL( RENTALIN.TEXT.no1417 + this.pack_name );
		app.review_flg = 0;
		back_draw_cnt = 3;

		if( app.title_jump == 0 ){
			// This flag and the scr_hensu/cptDrw changes below only apply when the review was not
			// started from the title.
			app.scr_flg[185] = 1;
		}
		// The review flag in sys_save and the point block are both saved, and then the balance is
		// pushed out again.
		app.sys_save[KEY_DIR_18] = 1;
		this.data_idx_save( app, app.sys_save, 0,0, SYS_KEY_BUTTON_ON );
		this.data_idx_save_short( app,app.kakin_hensu, 6,0, app.kakin_hensu.Length );
		kakin_point_update( app );

		if( app.title_jump == 0 ){
			// A message state of 9 in slot 277 is turned into state 1 in slot 276, and 277 is
			// cleared.
			if( app.scr_hensu[277] == 9 ){
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
			}
			app.cptDrw &= ~0x04000000;
		}
	}

	/// <summary>
	/// Stores the current menu cursors before leaving for the shop or the review. mode 0 marks a
	/// review request, and any other mode is kept in kakin_jump_flg (mode 3 also sets
	/// kakin_point_henkou).
	/// </summary>
	private void kakin_menu_save_init( GameLib app,short mode )
	{
		// The cursors move into the sel* fields the shop reuses: selSys into selOpt, selGrp into
		// selUse and selAsk into selSubMnu.
		app.selOpt = app.selSys;
		app.selUse = app.selGrp;
		app.selSubMnu = app.selAsk;

		if( mode == 0 ){
			app.review_flg = 1;
		}else{
			app.kakin_jump_flg = mode;
			if( mode == 3 ){
				this.kakin_point_henkou = true;
			}
		}

		// With no shop open, the full in-game menu state is rebuilt. This includes saving the
		// player position and the message slots 276, 277 and 7 into keep_msg_game. With a shop
		// already open, only the menu objects are refreshed and kakin_shop_flg is set to 2.
		if( app.kakin_shop_flg == 0 ){
			app.selMnu		= 8;
			app.selSys		= 0;
			app.not_flip_cnt= 2;
			this.player_pos_hensu_set( app,app.scr_hensu,Project3D.FieldManager.ObjectPosGet(app.plyIdx),Project3D.FieldManager.ObjectAngleGet(app.plyIdx) );
			app.keep_msg_game[0] = app.scr_hensu[276];
			app.keep_msg_game[1] = app.scr_hensu[277];
			app.keep_msg_game[2] = app.scr_hensu[  7];
			app.mnuFlg		= KEY_DIR_SHARP;												// MOVE DRAW;
			app.player_max	= (sbyte)this.player_num_get( app );
			app.map_name_pha= (byte)0;
			app.itemIdxSta	= 0;
			app.itemIdx		= 0;
			app.show_stat_sel = 0;
			app.show_chr	= 0;
			app.selGrp		= 0;
			app.selCurPos	= -1;
			app.selCurSubPos= -1;
			app.item_use_mode = 0;
			app.use_item_num = -1;
			app.use_item_chr = -1;
			app.sub_cock_draw_cancel_flg = 0;
			this.menu_save_init( app );												//メニューオブジェ更新
			app.sftKeyChg   = 0;
		}else{
			this.menu_save_init( app );												//メニューオブジェ更新
			app.kakin_shop_flg = 2;														// call kakin_shop
		}
	}

	/// <summary>
	/// Values of 0 or less are ignored. With set_flg 0, setPoint is added. Otherwise the balance is
	/// moved to setPoint through the difference: a balance of 300 with setPoint 1000 adds 700, and
	/// with setPoint 100 it adds -200.
	/// </summary>
	private void kakin_point_set( GameLib app, int setPoint, int set_flg=0 )
	{
		if( setPoint > 0 ){
			if( set_flg == 0 ){
				this.kakin_point_add( app, setPoint, 0 );
			}else{
				int nowPoint = this.sint_get( app, app.kakin_hensu, 0 );
				int addPoint = setPoint - nowPoint;
				this.kakin_point_add( app, addPoint, 0 );
			}
		}
	}
	/// <summary>
	/// Applies a queued point change once and clears the queue, so repeated calls add it only once.
	/// </summary>
	public void kakin_point_add_ctrl( GameLib app )
	{
		if( kakin_point_add_req != 0 ){
			this.kakin_point_add( app, kakin_point_add_req, 0 );
			kakin_point_add_req = 0;
		}
	}
	/// <summary>
	/// With req nonzero, only the queue is written; the change waits for kakin_point_add_ctrl.
	/// </summary>
	private void kakin_point_add( GameLib app, int addPoint, int req=0 )
	{
		int kakin_num = this.sint_get( app, app.kakin_hensu, 0 );
		if( req != 0 ){
			kakin_point_add_req = addPoint;
		}else{
			// Only the top is capped: 99990 plus 50 stores 99999. A negative addPoint can still
			// lower the balance by any amount.
			kakin_num += addPoint;
			if( kakin_num > 99999 ){
				kakin_num = 99999;
			}
			this.sint_set( app, app.kakin_hensu, 0, kakin_num );
			// Block 6 holds the point data; it is saved after every applied change, before the
			// total is pushed out.
			this.data_idx_save_short( app,app.kakin_hensu, 6,0, app.kakin_hensu.Length );
			kakin_point_update( app );
		}
	}
	private void kakin_point_update( GameLib app )
	{
		int kakin_num = this.sint_get( app, app.kakin_hensu, 0 );
		Binding.user_priritec_point_update( kakin_num );
	}

	/// <summary>
	/// Resets the draw counters of every entry in one table column, so every entry is full again.
	/// kakin_gatya_mode 0 uses gatya_box_item_tbl with mode capped at 1; any other mode uses
	/// gatya_box_item_tbl2 column 0, the same choice gatya_box_list_init and gatya_item_generate
	/// make.
	/// </summary>
	private void gatya_item_limit_clr( GameLib app,int mode )
	{
		int i,j;
		const int scr_hensu_no	= 27215;

		short[][][][] gatya_table = null;

		if( app.kakin_gatya_mode == 0 ){
			gatya_table = gatya_box_item_tbl;
			if( mode > 1 ){
				mode = 1;
			}
		}else{
			gatya_table = gatya_box_item_tbl2;
			mode = 0;
		}

		for( i=0; i<gatya_table[mode].Length; i++ ){
			for( j=0;j<gatya_table[mode][i].Length;j++ ){
				// Entry element [0] is the counter slot, which is an offset from 27215 into
				// scr_hensu.
				app.scr_hensu[ scr_hensu_no + gatya_table[mode][i][j][0] ] = 0;
			}
		}
	}
	/// <summary>
	/// Clears every draw counter slot from 27215 through 27655 in one pass, whatever the table.
	/// </summary>
	private void gatya_item_emit_data_init( GameLib app )
	{
		int i;
		for( i=27215; i<27656; i++ ){
			app.scr_hensu[i] = 0;
		}
	}
	/// <summary>
	/// Rebuilds the list of drawable entries for each group. An entry is listed when its required
	/// level [1] is at most box_lv and its counter is below its maximum [3]. gatya_box_list[i, n]
	/// holds the entry index and gatya_box_list_max[i] the count.
	/// </summary>
	private void gatya_box_list_init( GameLib app, int mode, int box_lv )
	{
		int i,j,k,l;
		const int scr_hensu_no	= 27215;
		short[] work = new short[ KEY_DIR_ANA_ALL ];

		// Groups the chosen table does not have stay at -1, and the draw loops skip them because j
		// < -1 never holds.
		for( i=0; i<app.gatya_box_list_max.Length; i++ ){
			app.gatya_box_list_max[i] = -1;
		}

		short[][][][] gatya_table = null;

		if( app.kakin_gatya_mode == 0 ){
			gatya_table = gatya_box_item_tbl;
			if( mode > 1 ){
				mode = 1;
			}
		}else{
			gatya_table = gatya_box_item_tbl2;
			mode = 0;
		}

		// work first holds the level-filtered entry indices; only those with stock left are then
		// copied into gatya_box_list.
		for( i=0; i<gatya_table[mode].Length; i++ ){
			k=0;
			for( j=0; j<gatya_table[mode][i].Length; j++ ){
				if( gatya_table[mode][i][j][1] <= box_lv ){
					work[k++] = (short)j;
				}
			}
			app.gatya_box_list_max[i] = 0;
			l = 0;
			for( j=0; j<k; j++ ){
				if( app.scr_hensu[ scr_hensu_no + gatya_table[mode][i][work[j]][0] ] < gatya_table[mode][i][work[j]][3] ){
					app.gatya_box_list[i,l] = work[j];
					app.gatya_box_list_max[i]++;
					l++;
				}
			}
		}
	}
	private void gatya_box_list_clr( GameLib app )
	{
		int i;
		for( i=0; i<app.gatya_box_list_max.Length; i++ ){
			app.gatya_box_list_max[i] = -1;
		}
	}

	/// <summary>
	/// Runs the draw without asking for the list index.
	/// </summary>
	private int gatya_item_generate( GameLib app, int wep_type, int rank, short[] wep_data )
	{
		int a=0;
		return this.gatya_item_generate( app, wep_type, rank, wep_data, ref a );
	}
	/// <summary>
	/// Picks one entry, weighted by its remaining stock, counts it as drawn and writes the result
	/// into wep_data. It returns the group index, which callers use as the rarity. Entry layout:
	/// [0] counter slot, [2] item id, [3] maximum, [4] enhancement, [5] extra parameter, and from
	/// [6] on preset (option, level) pairs.
	/// </summary>
	private int gatya_item_generate( GameLib app, int wep_type, int rank, short[] wep_data, ref int test_list_idx )
	{
		short[,] resWepParam = ( short[,] )new short[ 4,2 ];

		int i,j;
		int cnt;
		short wep_kouka;

		const int scr_hensu_no	= 27215;
		int res;
		short resItem;

		int wep_param_cnt=0;
		const int o = 0;
		const int iFlg=2;
		const int max =3;

		short[][][][] gatya_table = null;
		int     gatya_rank = rank;

		int fix_cnt = 0;

		if( app.kakin_gatya_mode == 0 ){
			gatya_table = gatya_box_item_tbl;
			if( gatya_rank > 1 ){
				gatya_rank = 1;
			}
		}else{
			gatya_table = gatya_box_item_tbl2;
			gatya_rank = 0;
		}

		// ball_total is the sum of (maximum - drawn) over all listed entries, so an entry with
		// more stock left is more likely to be picked.
		int ball_total	= 0;
		int ball_stock	= 0;
		int ball_hit	= 0;
		int fix_resItem;
		int fix_resLv = 0;
		for( i = 0; i < app.gatya_box_list_max.Length; i++ ){
			for( j = 0; j < app.gatya_box_list_max[i]; j++ ){
				ball_total += gatya_table[gatya_rank][i][app.gatya_box_list[i,j]][max]
				- app.scr_hensu[ scr_hensu_no + gatya_table[gatya_rank][i][app.gatya_box_list[i,j]][o] ];
			}
		}
			// The random stock is reduced by each entry's remaining count in list order, and the
			// first entry that drives it below zero wins. For example, with remaining counts 3
			// then 2 and a stock of 3: 3-3 leaves 0, which is not below zero, and 0-2 gives -2, so
			// the second entry is picked.
			ball_stock = this.srnd_i( app, 1, ball_total );
			fix_resItem = -1;
			for( i = 0; i < app.gatya_box_list_max.Length; i++ ){
				for( j = 0; j < app.gatya_box_list_max[i]; j++ ){
					ball_hit = gatya_table[gatya_rank][i][app.gatya_box_list[i,j]][max]
						- app.scr_hensu[ scr_hensu_no + gatya_table[gatya_rank][i][app.gatya_box_list[i,j]][o] ];
					ball_stock -= ball_hit;
					if( ball_stock < 0 ){
						fix_resItem = i;
						fix_resLv	= j;
						break;
					}
				}
				if( fix_resItem != -1 ){
					break;
				}
			}
			resItem = gatya_table[gatya_rank][fix_resItem][app.gatya_box_list[fix_resItem,fix_resLv]][iFlg];
			res = app.gatya_box_list[fix_resItem,fix_resLv];
		// A caller passing 9999 gets back the entry index that was drawn.
		if( test_list_idx == 9999 ){
			test_list_idx = res;
		}
		app.scr_hensu[ scr_hensu_no + gatya_table[gatya_rank][fix_resItem][res][o] ]++;

		// An entry that reaches its maximum is removed by shifting the later list slots down one
		// place, which keeps the list packed for the next draw.
		if( app.scr_hensu[ scr_hensu_no + gatya_table[gatya_rank][fix_resItem][res][o] ] >= gatya_table[gatya_rank][fix_resItem][res][max] ){		//総当たり制限数に達したのであれば排除
			for( j = fix_resLv; j < app.gatya_box_list_max[fix_resItem]-1; j++ ){
				app.gatya_box_list[fix_resItem,j] = app.gatya_box_list[fix_resItem,j+1];
			}
			app.gatya_box_list_max[fix_resItem]--;
		}

		// When no group has an entry left, all counters are cleared and the list is rebuilt from
		// the current kakin_gatya_level, so the box refills.
		for( i = 0; i < app.gatya_box_list_max.Length; i++ ){					//限定内容なくなるならそれは登場禁止をクリア
			if( app.gatya_box_list_max[i] > 0 ){
				break;
			}
		}
		if( i >= app.gatya_box_list_max.Length ){
			this.gatya_item_limit_clr( app, gatya_rank );
			this.gatya_box_list_init( app, gatya_rank, app.kakin_gatya_level );
		}
		// Item ids 100..219 are weapons and get a parameter layout; all other ids get a plain item
		// record.
		if( resItem >= 100 && resItem < 220 ){
			// Entries longer than 5 carry weapon data. Options come first from the weapon's row in
			// wep_fast_kouka_tbl and then from the entry's preset pairs, four at most in total.
			if( gatya_table[gatya_rank][fix_resItem][res].Length > 5 ){
				wep_kouka = gatya_table[gatya_rank][fix_resItem][res][4];
for( i=0; ( i < this.wep_fast_kouka_tbl[ resItem - 100 ].Length / 2 ) && ( wep_param_cnt < 4 ); i++ ){
	if( this.wep_fast_kouka_tbl[ resItem - 100 ][i * 2] != 0 ){
		resWepParam[ wep_param_cnt, 0 ] = this.wep_fast_kouka_tbl[ resItem - 100 ][i * 2 + o];
		resWepParam[ wep_param_cnt, 1 ] = this.wep_fast_kouka_tbl[ resItem - 100 ][i * 2 + 1];
		wep_param_cnt++;
	}
}

// The number of preset pairs after element 5. For example, an entry of length 10 has (10-6)/2 = 2
// pairs.
fix_cnt  = (gatya_table[gatya_rank][fix_resItem][res].Length - 6) / 2;
for( i = 0; ( i < fix_cnt ) && ( wep_param_cnt < 4 ); wep_param_cnt++,i++ ){
	resWepParam[ wep_param_cnt, 0 ] = gatya_table[gatya_rank][fix_resItem][res][6 +  i * 2 + o];
	resWepParam[ wep_param_cnt, 1 ] = gatya_table[gatya_rank][fix_resItem][res][6 +  i * 2 + 1];
	// A preset level above the option's maximum is lowered to that maximum.
	if( resWepParam[ wep_param_cnt, 1 ] > (short)wep_option_lv_max( app, resWepParam[ wep_param_cnt, 0 ] ) ){
		resWepParam[ wep_param_cnt, 1 ] = (short)wep_option_lv_max( app, resWepParam[ wep_param_cnt, 0 ] );
	}
}

wep_data[0] = resItem;			//基本パラメータ
wep_data[1] = wep_kouka;		//強化値

// wep_data layout: [0] item, [1] enhancement, [2] option count, and then (id, level) pairs from
// index 3. Unused pair slots are set to -1.
wep_data[2] = (short)wep_param_cnt;

cnt = 0;
for( i=(  3 ); i < wep_data.Length; i += 2 ){
	if( cnt < wep_param_cnt ){
		wep_data[i] = resWepParam[cnt,0];
		wep_data[i + o+1] = resWepParam[cnt,1];
		cnt++;
	}else{
		wep_data[i] = -1;
		wep_data[i + o+1] = -1;
	}
}

// For weapons 124..147, entry element [5] (unless -1) goes into the slot just after the last
// option pair. gatya_play reads it from that slot and applies it with set_wep_param.
if( ( resItem >= 124 ) && ( resItem < 148 ) ){
	if( gatya_table[gatya_rank][fix_resItem][res][5] != -1 ){
		wep_data[3 + (wep_param_cnt * 2)] = gatya_table[gatya_rank][fix_resItem][res][5];
	}
}
			}else{
				// Short entries give a weapon with no enhancement and no options; the rest of
				// wep_data is left as it was.
				wep_data[0] = resItem;
				wep_data[1] = 0;
				wep_data[2] = 0;
			}
		}else{
			// For a non-weapon, wep_data is cleared, the item id goes in [0] and 1 in [1].
			for( i=0; i<wep_data.Length; i++ ){
				wep_data[i] = 0;
			}
			wep_data[0] = resItem;
			wep_data[o +1] = 1;
		}

		return( fix_resItem );
	}

	/// <summary>
	/// Runs a draw without asking for the list index.
	/// </summary>
	short gatya_play( GameLib app, byte mode, out int ret_wep_idx, bool test_flg )
	{
		int a = 0;
		return this.gatya_play( app, mode, out ret_wep_idx, test_flg, ref a );
	}
	/// <summary>
	/// Draws once or as a multi-draw, charges for it, gives the results to the player and saves. It
	/// returns the highest rarity group drawn. With test_flg set, it only draws and updates the box
	/// counters: nothing is charged, given or saved, and ret_wep_idx is -1.
	/// </summary>
	short gatya_play( GameLib app, byte mode, out int ret_wep_idx, bool test_flg, ref int test_list_idx )
	{
		short ret = 0;
		long sv_time;
		int i;
		int rare_cnt = 0,rare_draw_cnt;
		int x = 480 + this.screen_ofx + G2dCameraOffsetX;
		int y = 320 + this.screen_ofy + G2dCameraOffsetY;

		if( !test_flg ){
			// Multi-draw: every result is generated, given and added to the animation before the
			// payment and saves happen once at the end.
			if( app.gatya_renzoku_flg != 0 ){
				app.gatya_renzoku_idx = 1;
				app.gatya_rare_cnt = 0;
				this.draw_2d_req_init( app );

				short wep_rare_max = 0;
				GatyaObject = Gatya.Object.Init( x, y, 266 );
				for( i=0; i<this.gacha_renzoku_max_get( app ); i++ ){
					// mode 1 draws from column 0. Other modes pass selOpt+1 as the rank, which
					// gatya_item_generate caps at 1 under kakin_gatya_mode 0.
					if( mode == 1 ){
						app.renzoku_wep_rare_save[i]   = (short)this.gatya_item_generate( app, 0, 0, app.generate_data );
					}else{
						app.renzoku_wep_rare_save[i]   = (short)this.gatya_item_generate( app, app.selOdr, app.selOpt+1, app.generate_data );
					}
					wep_rare_max = (wep_rare_max >= app.renzoku_wep_rare_save[i])? wep_rare_max : app.renzoku_wep_rare_save[i];

					// Only as many option pairs as generate_data[2] reports are passed on, always
					// after the enhancement value.
					if( ( app.generate_data[0] >= 100 ) && ( app.generate_data[0] < 220 ) ){
						if( app.generate_data[2] == 0 ){
							app.renzoku_wep_idx_save[i] = this.add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1] } );
						}else if( app.generate_data[2] == 1 ){
							app.renzoku_wep_idx_save[i] = this.add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] } );
						}else if( app.generate_data[2] == 2 ){
							app.renzoku_wep_idx_save[i] = this.add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6] } );
						}else if( app.generate_data[2] == 3 ){
							app.renzoku_wep_idx_save[i] = this.add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8] } );
						}else{
							app.renzoku_wep_idx_save[i] = this.add_have_wep_item( app, app.generate_data[0], 0, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10] } );
						}
						// The slot after the last pair holds the extra parameter from entry [5].
						// It is applied to the new weapon using the level stored in the high byte
						// of its scr_hensu record.
						if( app.generate_data[ 3 + app.generate_data[2] * 2 ] != -1 ){
							int lv = (short)((app.scr_hensu[ 1750 + app.renzoku_wep_idx_save[i] ] >> 8) & 0xff);
							this.set_wep_param( app, lv, KEY_DIR_1, app.generate_data[ 3 + app.generate_data[2] * 2 ] );
						}
					}else{
						// Items are marked with bit 0x1000 so that they can be told apart from
						// weapon list indices later.
						app.renzoku_wep_idx_save[i] = app.generate_data[0] | 0x1000;
						this.item_chk( app, app.generate_data[0], 1 );
					}
					// Non-item draws show rarity one step higher, matching the +1 on the draw
					// request below.
					rare_draw_cnt = ( mode != 1 )? (app.renzoku_wep_rare_save[i] + 1) : app.renzoku_wep_rare_save[i];
					Gatya.Item item = new Gatya.Item( rare_draw_cnt , app.renzoku_wep_idx_save[i] );
					if( ( app.renzoku_wep_idx_save[i] & 0x1000 ) != 0 ){
						if( ( ( item.ItemID & 0xFFF ) >=220 ) && ( ( item.ItemID & 0xFFF ) < 400 ) ){
							item.text = string.Format( RENTALIN.TEXT.no1422, app.code_put_work_str[0], this.get_str_large_num( app, this.amr_def_tbl[ ( item.ItemID & 0xFFF ) - 220 ], 1 ) );
						}else{
							item.text = app.code_put_work_str[0];
						}
					}else{
						// A weapon's scr_hensu record keeps the item id minus 100 in its low byte
						// and the parameter index in its high byte, so adding 100 gives back the
						// item id for the name.
						rare_cnt	= ( (short)(app.scr_hensu[ 1750 + item.ItemID ] & 0xff) ) + 100;
						short type	= (short)((app.scr_hensu[ 1750 + item.ItemID ] >> 8) & 0xff);
						item.text = string.Format( RENTALIN.TEXT.no1423,
							this.get_wep_name_code2( app, rare_cnt, this.get_wep_param( app, type, 1 ), this.get_wep_slot_num( app, type ), 0 ),
							this.get_str_large_num( app, this.get_wep_atk( app, rare_cnt, type, 3, 0 ), 1 ) );
					}
					GatyaObject.SetItemList( item );

					// Results in group 2 or above are counted as rare.
					if( app.renzoku_wep_rare_save[i] >= 2 ){ app.gatya_rare_cnt++; }
				}
				ret = wep_rare_max;
				ret_wep_idx = app.renzoku_wep_idx_save[0];
				// The item gacha passes item 579 to item_chk with item_chk_cnt set to
				// gatya_10_price_tbl[0]; the point gacha subtracts the 1500 points of the
				// eleven-draw price.
				if( mode == 1 ){
					app.item_chk_cnt = (short)this.gatya_10_price_tbl[0];
					this.item_chk( app, 579 			, 0 );					//アイテム入手
				}else{
					this.sint_add( app, app.kakin_hensu, 0, this.gatya_10_price_tbl[1] * -1 );
				}
				if( app.kakin_gatya_flg == 1 ){
					this.draw_2d_req( app, 5100 + wep_rare_max, x, y );
				}else{																//通常ガチャはレア枠一色にする
					this.draw_2d_req( app, 5100 + wep_rare_max + 1, x, y );
				}
				GatyaObject.StartAnimation();
				GatyaObject.StartAnimation();
				sv_time = this.now_get_game_time( app );
				app.startGameTime = currentTimeMillis();
				// The game is saved into the current slot, or into the slot after it when the
				// current one is 3 or higher, and then into slot 3 as well.
				if( app.sys_save[4] < 3 ){
					this.game_save( app, sv_time, app.sys_save[4] );
				}else{
					this.game_save( app, sv_time, (short)(app.sys_save[4] + 1) );
				}
				this.game_save( app, sv_time, 3 );
				this.data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
				kakin_point_update( app );
				this.requestNotifySaveNow( app, false );
			}else{
				this.draw_2d_req_init( app );

				// Single draw. In mode 1 item 579 goes to item_chk; otherwise points are only
				// taken outside events and when no ticket is held. A ticket is used further down,
				// so a ticket-paid draw costs no points.
				if( mode == 1 ){
					ret   = (short)this.gatya_item_generate( app, 0, 0, app.generate_data );
					this.item_chk( app, 579 			, 0 );					//アイテム入手
				}else{
					ret   = (short)this.gatya_item_generate( app, app.selOdr, app.selOpt+1, app.generate_data );
					if( app.gatya_event_flg == 0 ){
						if( this.GetTicket( app ) <= 0 ){
							this.sint_add( app, app.kakin_hensu, 0, this.gatya_price_tbl[app.selOpt] * -1 );
						}
					}
				}
				if( app.kakin_gatya_flg == 1 ){
					this.draw_2d_req( app, 5100 + ret, x, y );
				}else{																//通常ガチャはレア枠一色にする
					this.draw_2d_req( app, 5100 + ret + 1, x, y );
				}
				// Same weapon handling as in the multi-draw, but add_have_wep_item gets 2 instead
				// of 0, and ret_wep_idx returns the new weapon's index. For items it returns 0.
				if( ( app.generate_data[0] >= 100 ) && ( app.generate_data[0] < 220 ) ){
					if( app.generate_data[2] == 0 ){
						ret_wep_idx = this.add_have_wep_item( app, app.generate_data[0], 2, new short[] { app.generate_data[1] } );
					}else if( app.generate_data[2] == 1 ){
						ret_wep_idx = this.add_have_wep_item( app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4] } );
					}else if( app.generate_data[2] == 2 ){
						ret_wep_idx = this.add_have_wep_item( app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6] } );
					}else if( app.generate_data[2] == 3 ){
						ret_wep_idx = this.add_have_wep_item( app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8] } );
					}else{
						ret_wep_idx = this.add_have_wep_item( app, app.generate_data[0], 2, new short[] { app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10] } );
					}
					if( app.generate_data[ 3 + app.generate_data[2] * 2 ] != -1 ){
						int lv = (short)((app.scr_hensu[ 1750 + ret_wep_idx ] >> 8) & 0xff);
						this.set_wep_param( app, lv, KEY_DIR_1, app.generate_data[ 3 + app.generate_data[2] * 2 ] );
					}
				}else{
					this.item_chk( app, app.generate_data[0], 1 );
					ret_wep_idx = 0;
				}

				// Event draws skip saving, ticket use and the point push.
				if( app.gatya_event_flg == 0 ){
					sv_time = this.now_get_game_time( app );
					app.startGameTime = currentTimeMillis();
					if( app.sys_save[4] < 3 ){
						this.game_save( app, sv_time, app.sys_save[4] );
					}else{
						this.game_save( app, sv_time, (short)(app.sys_save[4] + 1) );
					}
					this.game_save( app, sv_time, 3 );
					ticket_zero = false;
					// A ticket is used only outside the point gacha and events. When none is used,
					// the point block is saved instead, because points may have been taken above.
					if( (this.GetTicket( app ) > 0)&&( app.kakin_gatya_flg != 1 )&&(app.gatya_event_flg == 0) ){
						this.AddTicket( app, -1 );
						this.item_chk( app, 569             , 0 );
						if( this.GetTicket( app ) == 0 ){
							ticket_zero = true;
						}
					}else{
						this.data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
					}
					kakin_point_update( app );
					this.requestNotifySaveNow( app, false );
				}
			}
		}else{
			if( mode == 1 ){
				ret   = (short)this.gatya_item_generate( app, 0, 0, app.generate_data, ref test_list_idx );
			}else{
				ret   = (short)this.gatya_item_generate( app, app.selOdr, app.selOpt+1, app.generate_data, ref test_list_idx );
			}
			ret_wep_idx = -1;
		}
		return( ret );
	}

	/// <summary>
	/// Grants a special item once. Item i is recorded as bit i*2 of scr_hensu[1267], which reaches
	/// bit 12 for the last of the seven rows, so a second grant of the same item changes nothing.
	/// An item_no not in the list is ignored.
	/// </summary>
	private void spe_item_get( GameLib app, int item_no )
	{
		int i;

		for( i=0; i<this.spe_item_list.GetLength(0); i++ ){
			if( this.spe_item_list[i,0] == item_no ){
				break;
			}
		}
		if( ( i < this.spe_item_list.GetLength(0) )&&( ( app.scr_hensu[ 1267 ] & ( 1 << (i * 2) ) ) == 0 ) ){
			app.scr_hensu[ 1267 ] |= (short)( 1 << (i * 2) );
			app.scr_hensu[ spe_item_list[i,1] ] = 1;
			// Sets bit [3]+1 inside the 32-bit block that starts at 26409 + [2]*32.
			this.sint_bit_set( app, app.scr_hensu, 26409 + spe_item_list[i,2] * 32, 32, spe_item_list[i,3] + 1, 1 );
		}
	}

	private int chk_spe_item_get_disp( GameLib app )
	{
		int outval = 0;
		return outval;
	}

	private bool spe_item_get_chk( GameLib app, int item_no )
	{
		bool retVal = true;
		return retVal;
	}

	/// <summary>
	/// Sets the overlay wind for direction 0 or 2; any other vec leaves it at 0. The strength is 5
	/// when scr_hensu[299] is above 0, and otherwise 4 or 8 depending on scr_flg[KEY_DIR_23].
	/// Direction 0 makes it negative, so vec 0 with scr_hensu[299] at 3 gives -5.
	/// </summary>
	void map_top_obj_wind_set( GameLib app, int vec )
	{
		app.map_top_obj_wind = 0;
		if( (vec == 0)||(vec==2) ){
			if( app.scr_hensu[299] <= 0 ){
				if( app.scr_flg[KEY_DIR_23] == 0 ){
					app.map_top_obj_wind = 4;
				}else{
					app.map_top_obj_wind = 8;
				}
			}else{
				app.map_top_obj_wind = 5;
			}
			if( vec == 0 ){
				app.map_top_obj_wind *= -1;
			}
		}
	}

	/// <summary>
	/// Returns 1 when the point lies inside any rectangle of world_snow_area_tbl and 0 otherwise.
	/// The right and bottom edges are excluded.
	/// </summary>
	int snow_area_chk( GameLib app, int x, int y )
	{
		int i, length;
		int ret = 0;
		for( length = this.world_snow_area_tbl.GetLength(0), i = 0; i < length; i++ ){
			if( ( x >= this.world_snow_area_tbl[i,0] )&&( x < this.world_snow_area_tbl[i,2] )&&
			    ( y >= this.world_snow_area_tbl[i,1] )&&( y < this.world_snow_area_tbl[i,3] ) ){
				ret = 1;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns the index of the first scr_stop rectangle that contains the point, or def_ret on a
	/// miss. With def_ret 0, a miss looks the same as a hit on area 0.
	/// </summary>
	int map_stop_area_chk( GameLib app, int x, int y, int def_ret = 0 )
	{
		int i;
		int ret=def_ret;
		for( i = 0; i < app.scr_stop_cnt; i++ ){
			if( ( x >= app.scr_stop[i][0] )&&( x < app.scr_stop[i][2] )&&
			    ( y >= app.scr_stop[i][1] )&&( y < app.scr_stop[i][3] ) ){
				ret = i;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Clears all 400 overlay object slots and their timers, then decides from the current map and
	/// player position whether overlay objects should be made.
	/// </summary>
	private void map_top_obj_init( GameLib app )
	{
		int i;
		app.map_top_obj_on = 0;
		app.map_top_obj_make_time = 0;
		app.map_top_obj_make_time_max = 0;
		app.map_top_obj_type = 0;
		app.map_top_obj_mode = 0;
		app.map_top_obj_sub_time = 0;
		for( i = 0; i < 400; i++ ){
			app.map_top_obj_use[i] = -1;
			app.map_top_obj_x[i] = 0;
			app.map_top_obj_y[i] = 0;
			app.map_top_obj_ptn[i] = -1;
		}

		this.map_top_obj_chk( app );
	}

	/// <summary>
	/// Takes the first free slot, where use is -1, and fills in its starting state with full alpha.
	/// It returns the slot, or -1 when all 400 slots are in use.
	/// </summary>
	private int map_top_obj_make( GameLib app, int type, int x, int y, int ptn, int spdx, int spdy )
	{
		int i;
		for( i = 0; i < 400; i++ ){
			if( app.map_top_obj_use[i] == -1 ){
				break;
			}
		}
		if( i < 400 ){
			app.map_top_obj_use[i] = (sbyte)type;
			app.map_top_obj_x[i] = x;
			app.map_top_obj_y[i] = y;
			app.map_top_obj_ptn[i] = ptn;
			app.map_top_obj_spdx[i] = spdx;
			app.map_top_obj_spdy[i] = spdy;
			app.map_top_obj_time[i] = 0;
			app.map_top_obj_alpha[i] = 100;
			app.map_top_obj_work[i] = 0;
			return( i );
		}
		return( -1 );
	}

	/// <summary>
	/// Turns the overlay on or off. scr_hensu[299] of 0 or below turns it on with type 0, and 99
	/// turns it off. Any other value turns it on only when the player is standing in one of the
	/// stop areas listed in that row of top_obj_make_area_tbl.
	/// </summary>
	private void map_top_obj_chk( GameLib app )
	{
		int i,ret;
		sbyte make_on;

		make_on = 0;
		if( ( app.scr_hensu[299]  <= 0 ) || ( app.scr_hensu[299] == 99 ) ){
			if( app.scr_hensu[299] == 99 ){
				app.map_top_obj_on = 0;
			}else{
				app.map_top_obj_on = 1;
			}
			app.map_top_obj_type = 0;
		}else{

			ret = map_stop_area_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0 );

			// The loop starts at 1 because element 0 of the row is the overlay type, not an area.
			for( i = 1; i < top_obj_make_area_tbl[app.scr_hensu[299]].Length; i++ ){
					if( top_obj_make_area_tbl[ app.scr_hensu[299] ][i] == ret ){
						make_on = 1;
						app.map_top_obj_type = top_obj_make_area_tbl[ app.scr_hensu[299] ][0];
						break;
					}
			}

			app.map_top_obj_on = make_on;
		}
	}
}
