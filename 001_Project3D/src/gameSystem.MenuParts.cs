/*
 * Draws menu buttons, shadowed windows and scroll bars, registering each touch area with
 * sys_key_req, and turns taps on the field into player movement. Button and window helpers shift
 * their drawing 3 px while a key is held past its first frame. The analog-bar helpers map a touch
 * position to a list start index. A new tap in ply_next_pos_vec is read once by
 * touch_pos_chg_key_3d, which searches a wall route. ply_next_route_point then moves
 * app.ply_next_pos_disp_vec from one route point to the next, and each update turns the remaining
 * distance into a direction angle. ply_next_pos_key_get turns the same app.ply_next_* state into
 * direction key bits for grid movement.
 */
using UnityEngine;
using Project3D;

public partial class gameSystem {
	// The player's jump and walk tables, picked by script variables 166 (jumps) and 167 (walk) (FieldManager.PlayerJump*,
	// PlayerMoveSpeed): 0, then 1..6 by the leading member once the tactics screen has set them (gameSystem.FormationMenu.cs); their data
	// is not in the project: one plain row for each, a step of 0.1 an update, jumps of 2 cells, 1.2 high, 0.4 s.
	public static float[] gim_jump2_tbl = { 1.2f, 1.2f, 1.2f, 1.2f, 1.2f, 1.2f, 1.2f };
	/// <summary>
	/// Seven entries each, one per value the jump and walk variables can take (0 through 6).
	/// </summary>
	public static int[] gim_jump_length_tbl = { 2, 2, 2, 2, 2, 2, 2 };
	public static float[] gim_jump_tbl = { 1.2f, 1.2f, 1.2f, 1.2f, 1.2f, 1.2f, 1.2f };
	public static float[] gim_jump_time_tbl = { 0.4f, 0.4f, 0.4f, 0.4f, 0.4f, 0.4f, 0.4f };
	/// <summary>
	/// Entry 0 doubles as the arrival radius in touch_pos_chg_key_3d: a squared distance under
	/// 0.1*0.1 = 0.01 counts as reaching the current target.
	/// </summary>
	public static float[] gim_speed_tbl = { 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f };
	/// <summary>
	/// get_sys_image_size reads element idx*2 + (1 for height, 0 otherwise), so image 2's height is
	/// element 5.
	/// </summary>
	int[] image_file_size = new int[3 * 2];		// width/height of system images 0..2
	/// <summary>
	/// Must be assigned before get_mon_image_size is called; it is indexed the same way, idx*2 plus
	/// 0 or 1.
	/// </summary>
	int[] monster_image_size;		// width/height pairs per monster image; the data is not in the project
	/// <summary>
	/// A pending tap on the field, in field coordinates; Vector3.zero means none, so a tap exactly
	/// at the origin is never seen. touch_pos_chg_key_3d reads it once and resets it to zero.
	/// </summary>
	Vector3 ply_next_pos_vec;
	/// <summary>
	/// Nonzero while the player is following route points toward a tap. It is static, so every
	/// gameSystem instance shares it. ply_next_route_point clears it after the last point, and a
	/// dropped tap or ply_next_pos_init also clears it.
	/// </summary>
	static int route_move;
	// one bit per tap key: slot 14 + i sets 1L << (14 + i) (gameSystem.PremiumShop.cs reads "joyTrg & 507904", slots 14..18, as index 0..4);
	// 32 keys, as "joy & 70368744161280L" (bits 14..45) in gameSystem.Player3D.cs.
	long[] sc_key_tbl = {
		1L << 14, 1L << 15, 1L << 16, 1L << 17, 1L << 18, 1L << 19, 1L << 20, 1L << 21,
		1L << 22, 1L << 23, 1L << 24, 1L << 25, 1L << 26, 1L << 27, 1L << 28, 1L << 29,
		1L << 30, 1L << 31, 1L << 32, 1L << 33, 1L << 34, 1L << 35, 1L << 36, 1L << 37,
		1L << 38, 1L << 39, 1L << 40, 1L << 41, 1L << 42, 1L << 43, 1L << 44, 1L << 45,
	};

	/// <summary>
	/// Draws one menu item chosen by menu_item and, when key_req is nonzero, registers its touch
	/// area. menu_save_size is a percent scale and menu_sabun a pixel offset. A held key first sets
	/// the scale to 110, and most cases then turn that into scale 100 plus a 3-px offset.
	/// menu_ckpt_ptn holds only -1, so the default case draws from menu_item_ptn_tbl alone.
	/// </summary>
	void menu_ckpt_item_draw( gameSystem.GameLib app,int menu_item ,int x ,int y ,int menu_item_type ,int menu_item_sel,int key_req ) {
	int[] menu_ckpt_ptn = new int [6] { -1,-1,-1,-1,-1,-1 };
	// 34 rows indexed by menu_item, so a larger value throws. Each row holds the pattern for
	// selection bit 0, the pattern for selection bit 1, and an index into sftKeyTbl for a label;
	// -1 means none.
	int[][] menu_item_ptn_tbl = new int[][] {
		new int[] {  -1, -1,                   3 },
		new int[] {  -1, -1, -1 },
		new int[] { 602, 602, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] { 301, 301,                KEY_DIR_27 },
		new int[] { 531, 531, -1 },
		new int[] {  -1, -1, -1 },
		new int[] { 544, 544, KEY_DIR_SC_UP },
		new int[] { 543, 543, KEY_DIR_SC_DN },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 },
		new int[] {  -1, -1, -1 }
	};
	int w,h,k;
        int alpha    = 100;
	int menu_save_size = 100;
	int menu_sabun     = 0;
	int n=100;
	int m_sz, ptn_h;
	
	// Both branches leave alpha equal to app.cock_draw_alpha; the else branch skips only when that
	// value is already 100, which is the default anyway.
	if( app.cock_half_wait<KEY_DIR_6) {
		alpha = app.cock_draw_alpha;
	} else {
		if( app.cock_draw_alpha!=100) {
			alpha = app.cock_draw_alpha;
		}
	}
	
	// Scales by the percentage in sys_save[KEY_DIR_30] with integer division: alpha 80 at a
	// setting of 50 gives 40.
	alpha = alpha*app.sys_save[KEY_DIR_30]/100;
	// When sys_save[KEY_DIR_14] is above 2, any visible item is forced fully opaque. Writing 100
	// back to cock_draw_alpha makes later items drawn this update opaque too.
	if( alpha>0&&app.sys_save[KEY_DIR_14]>2 ) {
		alpha = 100;
		app.cock_draw_alpha = 100;
	}
	
	if( key_req != 0)
	{
		// Unlike the draw_win_cur_area helpers, key_req here goes through key_idx_flg_tbl to get
		// its bit, rather than being used as a bit number.
		if( (app.joy&key_idx_flg_tbl[key_req])!=0 ) {
			menu_save_size = 110;
		}
	}
	__setColor( app,0xffffff );
	
	switch( menu_item ) {
		case 0: case 3:
		// While soft_key_ret_hide is nonzero, cases 0 and 3 draw nothing and register no touch
		// area.
		if( app.soft_key_ret_hide==0 ) {
			if( menu_save_size!=100 ) {
		        	w = get_ptn_width( app,529);
        			h = get_ptn_height( app,529);
				menu_save_size = 100;
				menu_sabun = 3;
			}
			alpha = 100;
			// A nonzero sys_save[149] picks pattern 1506 instead of 1505 and moves the two overlay
			// patterns right by KEY_DIR_6.
			k    =  1505;
			int p = 0;
			if( app.sys_save[149]!=0 ) {
				k   = 1506;
				p = KEY_DIR_6;
			}
			// m_sz is the scaled box height; (m_sz - ptn_h)/2 centres pattern 529 vertically in
			// it.
			m_sz = KEY_DIR_MENU*menu_save_size/100;
			ptn_h = get_ptn_height( app,529)*menu_save_size/100;
			draw_ptn_sub2( app,k ,x+menu_sabun ,y+menu_sabun ,100*menu_save_size/100 ,100*menu_save_size/100 , 0 ,100 ,alpha ,0,0,0,0,0,0);
			draw_ptn_sub2( app,529 ,x+KEY_DIR_2+menu_sabun+p ,y+(m_sz-ptn_h)/2+menu_sabun+6 ,100*menu_save_size/100 ,100*menu_save_size/100 , 0 ,100 ,alpha ,0,0,0,0,0,0);
		        	draw_ptn_sub2( app,299 ,x+menu_sabun-6+p ,y+(m_sz-ptn_h)/2+menu_sabun+KEY_DIR_26 ,100*menu_save_size/100 ,100*menu_save_size/100 , 0 ,100 ,alpha ,0,0,0,0,0,0);
			if( key_req != 0)
			{
				// sys_key_req sees sys_key_req_hosei_flg as 0 for this one registration only; the
				// flag is restored to 1 right after.
				app.sys_key_req_hosei_flg = 0;
				sys_key_req( key_req, x ,y, 90, 80, 1, 2);
				app.sys_key_req_hosei_flg = 1;
			}
		}
		break;
		case KEY_DIR_21:
		// menu_save_size always ends at 100 in this case, so the scaled sizes and font below stay
		// at their base values. A press only adds the 3-px offset.
		if( app.menu_open_flg!=2 ) {
			menu_save_size = 100;
		}
		if( menu_save_size!=100 ) {
	        	w = 72;
        		h = 72;
			menu_save_size = 100;
			menu_sabun = 3;
		}
		window_draw( app,x+menu_sabun ,y+menu_sabun ,72*menu_save_size/100 ,72*menu_save_size/100 ,KEY_DIR_2 ,0 ,alpha);
		draw_ptn_sub2( app,531 ,x+KEY_DIR_SC_UP+menu_sabun ,y+2+menu_sabun ,menu_save_size ,menu_save_size , 0 ,alpha ,100 ,0,0,0,0,0,0);
    
		// The font is scaled for the label and then set back to size KEY_DIR_6; the y term
		// (KEY_DIR_4 - KEY_DIR_4*size/100)/2 is 0 at scale 100.
		setFont(0, KEY_DIR_4*menu_save_size/100);
		drawString_sub( app,RENTALIN.TEXT.no865,x+KEY_DIR_22,y+KEY_DIR_28+(KEY_DIR_4-KEY_DIR_4*menu_save_size/100)/2,9 );
		setFont(0,KEY_DIR_6);
		if( key_req != 0)
		{
			sys_key_req( key_req, x-14, y-5, 94, 78,1,2);
		}
		break;
		case 2: {
			// Always drawn at 80 percent; a press adds only the 3-px offset.
			int x_flg=1;
			int rgb_alpha = 100;
	        	if( menu_save_size!=100 ) {
        			w = 78;
        			h = 89;
				menu_save_size = 80;
				menu_sabun = 3;
			} else {
				menu_save_size = 80;
			}
			// When scr_hensu[261] is nonzero or saving is off, the item is drawn at 60 percent
			// colour and no touch area is registered, so it cannot be tapped.
			if( app.scr_hensu[261]!=0||FieldManager.SaveFlag==false ) {
				rgb_alpha = 60;
				x_flg = 0;
			}
			draw_ptn_sub2( app,menu_item_ptn_tbl[menu_item][0] ,x+menu_sabun ,y+menu_sabun ,menu_save_size ,menu_save_size , 0 ,alpha ,rgb_alpha ,0,0,0,0,0,0);
			if( key_req != 0)
			{
				if( x_flg != 0 ) {
					sys_key_req( key_req, x-14, y-5, 94, 78,1,2);
				}
			}
			} break;
		case 5:
		if( menu_save_size!=100 ) {
	        	w = get_ptn_width( app,menu_item_ptn_tbl[menu_item][0]);
        		h = get_ptn_height( app,menu_item_ptn_tbl[menu_item][0]);
			menu_save_size = 100;
			menu_sabun = 3;
		}  

		// A window 138 wide is drawn behind the pattern. The pattern's alpha comes from
		// sys_save[KEY_DIR_30] directly, not from the alpha computed above.
		m_sz = KEY_DIR_MENU*menu_save_size/100;
		ptn_h = (get_ptn_height( app,menu_item_ptn_tbl[menu_item][0])-4)*menu_save_size/100;
		window_draw( app,x-KEY_DIR_6+menu_sabun ,y+menu_sabun,138*menu_save_size/100 ,m_sz ,KEY_DIR_2 ,0 ,100);
	        	draw_ptn_sub2( app,menu_item_ptn_tbl[menu_item][0] ,x+6+menu_sabun ,y+(m_sz-ptn_h)/2+menu_sabun,100*menu_save_size/100 ,100*menu_save_size/100 , 0 ,100*app.sys_save[KEY_DIR_30]/100 ,100 ,0,0,0,0,0,0);
		if( key_req != 0)
		{
			sys_key_req( key_req, x-14, y-5, 130,90,1,2);
		}
		break;
		case 9: case 8:
        	// Drawn at native size with no press offset; the touch area is exactly the pattern's
        	// width and height.
        	draw_ptn_sub2( app,menu_item_ptn_tbl[menu_item][0] ,x ,y ,100 ,100 , 0 ,alpha ,100 ,0,0,0,0,0,0);
		if( key_req != 0)
		{
		    sys_key_req( key_req, x, y ,get_ptn_width( app,menu_item_ptn_tbl[menu_item][0]),get_ptn_height( app,menu_item_ptn_tbl[menu_item][0]),1,2);
		}
		break;
		case 1: {
		        	// When saving is off, n becomes KEY_DIR_ANA_ALL, which is passed as the colour
		        	// alpha, and the touch area is skipped.
		        	if( FieldManager.SaveFlag==false ) {
		        		n = KEY_DIR_ANA_ALL;
		        	}
	        	if( menu_save_size!=100 ) {
        			w = 78;
        			h = 89;
				menu_save_size = 80;
				menu_sabun = 3;
			} else {
				menu_save_size = 80;
			}

		        	draw_ptn_sub2( app,607 ,x+menu_sabun ,y+menu_sabun ,menu_save_size ,menu_save_size , 0 ,alpha ,n ,0,0,0,0,0,0);	
		        	if( n==100 )
		        	{
				    // Registers key 8 whatever key_req is, and also when key_req is 0.
				    sys_key_req( 8, x-14, y-5, 94, 78,1,2);
		        	}
			
			} break;
		default:
	        	// If no pattern is drawn, w and h stay 0 and sys_key_req receives an empty area.
	        	// menu_item_sel&1 selects column 0 or 1.
	        	w = h = 0;
		if( menu_ckpt_ptn[menu_item_type] >= 0 ) {
			draw_ptn( app,menu_ckpt_ptn[menu_item_type] ,x ,y );
        		w = get_ptn_width( app,menu_ckpt_ptn[menu_item_type]);
        		h = get_ptn_height( app,menu_ckpt_ptn[menu_item_type]);
		}
		if( menu_item_ptn_tbl[menu_item][menu_item_sel&1] >= 0 ) {
        		draw_ptn( app,menu_item_ptn_tbl[menu_item][menu_item_sel&1] ,x ,y );
        		if( menu_item_ptn_tbl[menu_item][2] >= 0 ) {
            			__setColor( app,0xffffff );
            			setHutiColor( app, 0 );

				// Column 2 holds the label's index into sftKeyTbl; row 0 uses 3, and rows 5, 8 and
				// 9 use named constants.
				drawString_sub( app,sftKeyTbl[menu_item_ptn_tbl[menu_item][2]] ,x+KEY_DIR_ANA_ALL ,y+KEY_DIR_14 ,9 );

			}
        		w = get_ptn_width( app,menu_item_ptn_tbl[menu_item][menu_item_sel&1]);
        		h = get_ptn_height( app,menu_item_ptn_tbl[menu_item][menu_item_sel&1]);
		} 
		if( key_req != 0)
			{
				sys_key_req( key_req, x, y ,w, h,1,2);
			}
		break;
	}

}

	/*************************************************************/
	/* Method :get_ptn_width										 */
	/* Summary:画像の幅を取得処理
	/* Argument   : 
	/* Return     :画像の幅
	/*************************************************************/
	int get_ptn_width( gameSystem.GameLib app,int ptn ) {
	// all_ptn holds four ints per pattern, with the width in slot 2. all_idx maps a pattern to its
	// image, and an image slot of -1 makes the result 0.
	int ptn_p = ptn*4;
	int use_no = app.all_idx[ptn];
    
		if( shared_data.all_img[use_no]==-1 ) {
			return 0;
		}
		return app.all_ptn[ptn_p+2];
	}

	/*************************************************************/
	/* Method :get_ptn_height									 */
	/* Summary:画像の高さを取得処理
	/* Argument   : 
	/* Return     :画像の高さ
	/*************************************************************/
	int get_ptn_height( gameSystem.GameLib app,int ptn ) {
	// Same layout as get_ptn_width, reading the height from slot 3; returns 0 when the image slot
	// is -1.
	int ptn_p = ptn*4;
	int use_no = app.all_idx[ptn];
    
		if( shared_data.all_img[use_no]==-1 ) {
			return 0;
		}
		return app.all_ptn[ptn_p+3];
	}

	/*************************************************************/
	/* Method :draw_win_kage									 */
	/* Summary:窓の影を描画する
	/* Argument   : 
	/* Return     :なし
	/*************************************************************/
	void draw_win_kage( gameSystem.GameLib app,int x ,int y ,int wh ,int ht ,int mode ,int alpha=100 ) {

		// The bottom and right shadow strips are patterns 407 and 405, stretched to the window
		// size less KEY_DIR_26. A 10-px strip under a window where wh - KEY_DIR_26 is 200 is drawn
		// at 20x. The four corner pieces are drawn unscaled.
		float wh_sc = (float)(wh-KEY_DIR_26)/(float)get_ptn_width( app,407 );
		float ht_sc = (float)(ht-KEY_DIR_26)/(float)get_ptn_height( app,405 );
    
		/* 下 */
		draw_ptn_sub2f( app,407 ,x+KEY_DIR_6 ,y+ht-KEY_DIR_6 ,wh_sc ,1 , 0 ,100 ,100,0,0,0,0,0,0);
		/* 右 */
		draw_ptn_sub2f( app,405 ,x+wh-KEY_DIR_6 ,y+KEY_DIR_6 ,1 ,ht_sc , 0 ,100 ,100,0,0,0,0,0,0);
		/* 右上 */
		draw_ptn_sub2( app,404 ,x+wh-KEY_DIR_6 ,y ,100 ,100 , 0 ,100 ,100,0,0,0,0,0,0);
		/* 右下 */
		draw_ptn_sub2( app,408 ,x+wh-KEY_DIR_6 ,y+ht-KEY_DIR_6 ,100 ,100 , 0 ,100 ,100,0,0,0,0,0,0);
		/* 左下 */
		draw_ptn_sub2( app,406 ,x     ,y+ht-KEY_DIR_6 ,100 ,100 , 0 ,100 ,100,0,0,0,0,0,0);
	}

	/*************************************************************/
	/* Method :draw_win_cur_area									 */
	/* Summary:カーソル移動範囲の窓を作る
		mode 0:o0 1:o1 2:o2 3:o4 4:s0 5:s1 6:s4 7:s2
	/* Argument   : 
	/* Return     :なし
	/*************************************************************/
	void draw_win_cur_area( gameSystem.GameLib app,int x ,int y ,int wh ,int ht ,int mode, long key_req ) {
	// The window moves 3 px down and right only while the key is held but not on the frame it was
	// first pressed: joy is set and joyTrg is clear. The touch area stays at the unshifted x, y.
	// key_req is a bit number, tested as 1L<<key_req.
	int kx=0;
    
		draw_win_kage( app,x ,y ,wh ,ht ,mode ,100 );

		if( key_req!=0 )
		{
			// カーソルを押しているか
			if( ( (app.joyTrg&(1L<<(int)key_req))==0 ) && ( (app.joy&(1L<<(int)key_req))!=0 )) {
				kx = 3;
			}
		}
		window_draw3( app,x+kx ,y+kx ,wh ,ht ,mode );
		if( key_req!=0)
		{
			app.sys_key_req_hosei_flg = 0;
			sys_key_req( (int)key_req, x, y ,wh, ht,1,2);
			app.sys_key_req_hosei_flg = 1;
		}
	}

	/*************************************************************/
	/* Method :draw_win_cur_area									 */
	/* Summary:カーソル移動範囲の窓を作る2
		mode 0:o0 1:o1 2:o2 3:o4 4:s0 5:s1 6:s4 7:s2
	/* Argument   : 
	/* Return     :押下時のずらし量
	/*************************************************************/
	int draw_win_cur_area( gameSystem.GameLib app,int x ,int y ,int wh ,int ht ,int mode ,int col ,int rgb_alpha, long key_req ) {
	// Same as the overload below with alpha fixed at 100.
	return draw_win_cur_area( app, x, y, wh, ht, mode, col, rgb_alpha,100,key_req);
	}

	/*************************************************************/
	/* Method :draw_win_cur_area									 */
	/* Summary:カーソル移動範囲の窓を作る3
		mode 0:o0 1:o1 2:o2 3:o4 4:s0 5:s1 6:s4 7:s2
	/* Argument   : 
	/* Return     :押下時のずらし量
	/*************************************************************/
	int draw_win_cur_area( gameSystem.GameLib app,int x ,int y ,int wh ,int ht ,int mode ,int col ,int rgb_alpha ,int alpha ,long key_req ) {
	// Returns the 3-px press offset (or 0) so the caller can shift anything drawn on top of the
	// window by the same amount.
	int kx=0;
    
		draw_win_kage( app,x ,y ,wh ,ht ,mode ,alpha );

		if( key_req != 0)
		{
			// カーソルを押しているか
			if( ( (app.joyTrg&(1L<<(int)key_req))==0 ) && ( (app.joy&(1L<<(int)key_req))!=0 )) {
				kx = 3;
			}
		}
		window_draw( app,x+kx ,y+kx ,wh ,ht ,mode ,col ,rgb_alpha );
		if( key_req != 0)
		{
			app.sys_key_req_hosei_flg = 0;
			sys_key_req( (int)key_req, x, y ,wh, ht,1,2);
			app.sys_key_req_hosei_flg = 1;
		}
		return kx;
	}

	/*************************************************************/
	/* Method : draw_win_cur_area								 */
	/* Summary: カーソル移動範囲の窓を作る
		mode 0:o0 1:o1 2:o2 3:o4 4:s0 5:s1 6:s4 7:s2
	/* Argument   : 
	/* Return     :押下時のずらし量
	/*************************************************************/
	int draw_win_cur_area( gameSystem.GameLib app ,int x ,int y ,int wh ,int ht ,int key_ofsx ,int key_ofsy ,int mode ,int col ,int alpha ,long key_req ) {
		// key_ofsx and key_ofsy move only the registered touch area, not the drawn window. alpha
		// goes to both the shadow and the window.
		int kx=0;
    
		draw_win_kage( app, x, y, wh, ht, mode, alpha );

		if( key_req!=0 )
		{
			// カーソルを押しているか
			if( ( (app.joyTrg&(1L<<(int)key_req))==0 ) && ( (app.joy&(1L<<(int)key_req))!=0 )) {
				kx = 3;
			}
		}
		window_draw( app, x+kx, y+kx, wh, ht, mode, col, alpha );
		if( key_req!=0)
		{
			app.sys_key_req_hosei_flg = 0;
			sys_key_req( (int)key_req, x+key_ofsx ,y+key_ofsy, wh, ht,1,2);
			app.sys_key_req_hosei_flg = 1;
		}
		return kx;
	}

	/*************************************************************/
	/* Method : sys_stat_ico_draw_sub							 */
	/* Summary: 状態異常の数を数える
	/* Argument   : 
	/* Return     :状態異常の数
	/*************************************************************/
	int sys_stat_ico_draw_sub( gameSystem.GameLib app ,int x ,int y ,int stat ,int mode ,int scale ) {
		// Counts only two flag bits of stat, so the result is 0, 1 or 2. x, y, mode and scale do
		// not affect it, and nothing is drawn.
		int i;
	
		i = 0;
		if( (stat&SYS_KEY_BUTTON_OFF)!=0 ) {
			i++;
		}
		if( (stat&SYS_KEY_BUTTON_MOVE_END)!=0 ) {
			i++;
		}
	
		return i;
	}

	/*************************************************************/
	/* Method : get_sc_key_idx								 */
	/* Summary: タッチした座標がどのキーにあてっているか=>タッチメニューでタッチしたか
	/* Argument   : 
	/* Return     :キーのインデックス
	/*************************************************************/
	int get_sc_key_idx( long key ) {
		// Returns the table index of the lowest tap-key bit set in key, from 0 to 31, or -1 when
		// none is set. For key = (1L<<16)|(1L<<20) it returns 2.
		int i, idx=-1;
    
		for( i=0;i<sc_key_tbl.Length;i++ ) { 
			if( (key&sc_key_tbl[i])!=0 ) {
				idx = i;
				break;
			}
		}

		return idx;
	}

	/*************************************************************/
	/* Method : tap_key_get										 */
	/* Summary: 指定範囲のキーの値を取得
	/* Argument   : 
	/* Return     :キーのビット
	/*************************************************************/
	long tap_key_get( int keySta ,int keyCnt ) {
		// keySta is a bit number, and subtracting 14 turns it into a table index. keySta 14 with
		// keyCnt 5 gives bits 14 to 18, which is 507904. A keySta below 14, or a range that runs
		// past bit 45, indexes outside sc_key_tbl.
		keySta -= 14;
		long ret = 0;
		for( int i=keySta ; i<keySta+keyCnt ; i++ ) {
			ret |= sc_key_tbl[i];
		}
		return ret;
	}

	/*************************************************************/
	/* Method : get_tap_key_idx										 */
	/* Summary: タッチした座標がどのキーにあてっているか=>タッチメニュー中でどれをタッチしたか
	/* Argument   : 
	/* Return     :範囲内のキーのインデックス
	/*************************************************************/
	int get_tap_key_idx( long trg, int keySta ,int keyCnt ) {
		// Returns the index relative to keySta: with bit 16 set and keySta 14 the result is 2.
		// With no key in the range the result is -1 - (keySta-14), for example -7 for keySta 20,
		// so callers must test for a negative value rather than -1.
		int ret = get_sc_key_idx( trg & tap_key_get(keySta, keyCnt) )-(keySta-14);
		return ret;
	}

	/*************************************************************/
	/* Method : get_mon_image_size									 */
	/* Summary: モンスター画像のサイズを取得
	/* Argument   : idx=モンスター番号 size_flg=0:横 1:縦
	/* Return     :サイズ
	/*************************************************************/
	int get_mon_image_size( int idx ,int size_flg ) {
	// A size_flg of 1 reads the height; any other value reads the width.
	int ret_data = 0;

		if( size_flg == 1 ) {
			ret_data = 1;
		}
		return monster_image_size[idx*2+ret_data];
	}

	/*************************************************************/
	/* Method : get_sys_image_size									 */
	/* Summary: システム画像のサイズを取得
	/* Argument   : idx=システム画像番号 size_flg=0:横 1:縦
	/* Return     :サイズ
	/*************************************************************/
	int get_sys_image_size( int idx ,int size_flg ) {
	// A size_flg of 1 reads the height; any other value reads the width. idx may be 0 to 2 only.
	int ret_data = 0;

		if( size_flg == 1 ) {
			ret_data = 1;
		}
		return image_file_size[idx*2+ret_data];
	}


	/*************************************************************/
	/* Method       :menu_bup_img_set									 */
	/* Summary      :バトルメニュー内のスキル画像セット処理
	/* Argument   : app*=アプリケーションクラス
	/* Return     :void
	/*************************************************************/
	void menu_bup_img_set( gameSystem.GameLib app  ) {
	}
	/*************************************************************/
	/* Method       :menu_bup_sub_img_del								 */
	/* Summary      :バトルメニュー内のスキル画像削除処理
	/* Argument   : app*=アプリケーションクラス
	/* Return     :void
	/*************************************************************/
	void menu_bup_sub_img_del( gameSystem.GameLib app ) {
	}


	/*************************************************************/
	/* Method       :menu_bup_img_reset :menu_bup_img_setの結果を元に戻す
	/* Summary      :
	/* Argument   :app* アプリケーションクラス
	/* Return     :void
	/*************************************************************/
	void menu_bup_img_reset( gameSystem.GameLib app ) {
	int i,ptn_no;
	
		for( i=4; i<6; i++ ) {
			// Reads party slots 4 and 5, which are scr_hensu[273] and scr_hensu[274].
			ptn_no = app.scr_hensu[269 +i];
			switch( ptn_no ) {
				case 0: break;
				case 1: break;
				case 2: break;
				case 3: break;
			}
		}
	
	}
	
	/*************************************************************/
	/* Method       :menu_bup_img_delete									 */
	/* Summary      :
	/* Argument   :app* アプリケーションクラス
	/* Return     :void
	/*************************************************************/
	void menu_bup_img_delete( gameSystem.GameLib app ) {
	}

	/*************************************************************/
	/* Method : draw_menu_icon_button
	/* Summary:
	/* Argument:
	/* Return:
	/*************************************************************/
	void draw_menu_icon_button( gameSystem.GameLib app ,int ptn ,int x ,int y ,
					int scale ,int key_req ,int alpha ,int rgb_alpha ,int ofx ,int ofy ,int ofw ,int ofh )
	{
		// カーソルを押しているか
		if( key_req != 0 && ( (app.joyTrg & (1L<<key_req))==0 ) && ( (app.joy&(1L<<key_req))!=0 )) {
			// While the key is held past its first frame, both the drawing and the touch area
			// below move 3 px down and right.
			x+=3;
			y+=3;
		}
		// 2*scale/2 equals scale. A rgb_alpha above 100 draws the pattern at full colour and then
		// a second pass with mode 0x1000 at alpha 70.
		if( rgb_alpha<=100 ) {
			draw_ptn_sub2(app,ptn,x,y,2*scale/2, 2*scale/2,0,alpha,rgb_alpha,0,0,0,0,0,0);
		} else {
			draw_ptn_sub2(app,ptn,x,y,2*scale/2, 2*scale/2,0,alpha,100,      0,0,0,0,0,0);
			draw_ptn_sub2(app,ptn,x,y,2*scale/2, 2*scale/2,0x1000,70,70,0,0,0,0,0,0);
		}

		if( key_req != 0 )
		{
			// The touch area is the pattern size at the given percent scale plus the ofw and ofh
			// margins: a 40-px pattern at scale 150 with ofw 10 gives 70.
			int btn_w = get_ptn_width(app,ptn) * scale/100;
			int btn_h = get_ptn_height(app,ptn)* scale/100;
			

			sys_key_req( key_req , x + ofx, y + ofy ,btn_w + ofw ,btn_h+ofh ,1, 2 );
		}
	}

	/*************************************************************/
	/* Method : get_analog_item_bar_cur_pos								 */
	/* Summary:
	/* Argument:
	/* Return:
	/*************************************************************/
	int get_analog_item_bar_cur_pos( gameSystem.GameLib app ,int start ,int dist ,int mode ,int ana_key_idx ) {
	// Mode 0 uses the touch's y and any other mode its x. Camera and screen offsets and the bar
	// start are subtracted, and the result is clamped to 0..dist. A touch at 250 with zero
	// offsets, start 100 and dist 120 gives 150, clamped to 120.
	int tmp;

		if( mode == 0 ) {
			tmp = shared_data.analog_gage_y_w[ana_key_idx] - G2dCameraOffsetY - start - screen_ofy;
		} else {
			tmp = shared_data.analog_gage_x_w[ana_key_idx] - G2dCameraOffsetX - start - screen_ofx;
		}
		if( tmp < 0 ) {
			tmp = 0;
		} else if( tmp > dist ) {
			tmp = dist;
		}
		return tmp;
	}
	/*************************************************************/
	/* Method : draw_item_bar_analog								 */
	/* Summary:アナログパットのバーを描画
	/* Argument:
	/* Return:
	/*************************************************************/
	void draw_item_bar_analog( gameSystem.GameLib app ,int x ,int y ,int all_ht ,int base_ht ,int disp_ht ,int now_pos ) {
	// The bar is drawn in three parts: a top cap, a middle strip stretched to all_ht - KEY_DIR_2,
	// and a bottom cap. When the content is taller than the view, a knob and a touch area are
	// added; otherwise a solid 0xff432e bar is filled.
	int tmp,all_h = all_ht;

		draw_ptn_sub2( app,79,x,y,100,100,0,100,100,0,0,0,0,0,0);
		draw_ptn_sub2f( app,80,x,y+8,1,(float)(all_ht -KEY_DIR_2 ) / (float)get_ptn_height( app,80) ,0,100,100,0,0,0,0,0,0);
		draw_ptn_sub2( app,81,x,y+all_ht-8,100,100,0,100,100,0,0,0,0,0,0);
		if( base_ht>disp_ht ) {
			// The knob offset is computed in 0xffff fixed point. With now_pos 50, base_ht 300,
			// disp_ht 100 and all_ht 200 the steps are 50*65535/200 = 16383, then times 200 and
			// divided by 65535, giving 49 px.
			tmp = now_pos*(0xffff)/(base_ht-disp_ht);
			tmp *= all_h;
			draw_ptn_sub( app,86 ,x-4-5 ,y-KEY_DIR_SC_UP -5+tmp/0xffff ,100,100,0);
			sys_key_req( KEY_DIR_ANA_ALL3, x-KEY_DIR_3, y-KEY_DIR_31 ,63, all_ht+90,1,2);
		} else {
			__setColor( app ,0xff432e );
			_fillRect( x+4 ,y+4 , 3*2 ,all_ht-8 );
		}
	}

	/*************************************************************/
	/* Method : analog_item_start_idx_move							 */
	/* Summary:アナログパットのバー位置から表示開始位置を求める
	/* Argument:
	/* Return:
	/*************************************************************/
	void analog_item_start_idx_move( gameSystem.GameLib app ,int ana_key_idx ,int start ,int dist ,int next_dist ,int mode ,int list_max, int disp_max ,int retu ,ref int idx_start ) {
	// Turns the bar position into a list start index that is always a multiple of retu. dist, retu
	// and next_dist must be nonzero, since each is a divisor.
	int tmp,all_pos,pos_max;

		tmp = get_analog_item_bar_cur_pos( app,start,dist,mode,ana_key_idx );
		// tmp becomes the bar fraction, from 0 to 0xffff.
		tmp = tmp * (0xffff)/dist;

		// pos_max is the number of entries the list can scroll past, so that the last row still
		// shows; it is clamped at 0 for short lists.
		pos_max = list_max - ( disp_max - retu );
		if( pos_max<0 ) {
			pos_max = 0;
		}

		// Converts the fraction into a pixel offset over pos_max/retu rows of next_dist each; the
		// integer division drops any partial row.
		all_pos = pos_max/retu*next_dist*tmp/(0xffff);

		idx_start = (all_pos/next_dist)*retu;
		// If the page would run past the end, the start becomes list_max rounded up to whole rows,
		// minus one page. With list_max 23, retu 3 and disp_max 12 the start is 24 - 12 = 12.
		if( idx_start+disp_max>list_max ) {
			idx_start = (list_max+(retu-1))/retu*retu - disp_max;
			if( idx_start<0 ) {
				idx_start = 0;
			}
		}
	}

	/*************************************************************/
	/* Method : skill_zoku_get									 */
	/* Summary:スキル番号から属性を求める
	/* Argument	: skill_no=スキルの番号
	/* Return	: 属性番号
	/*************************************************************/
	int skill_zoku_get( int skill_no ) {
		// Skill groups are the ranges [start, start+max) for four groups. When ranges overlap the
		// last match wins, and a number in no range gives group 0.
		int i,ret=0;

		for( i=0; i<4; i++ ) {
			if( skl_start_tbl[i]<=skill_no&&(skl_start_tbl[i]+skl_max_tbl[i])>skill_no ) {
				ret = i;
			}
		}
		return ret;
	}

	/*************************************************************/
	/* Method : key_pos_chg									 */
	/* Summary:キーの位置の変更
	/* Argument	: x,y 座標オフセット
	/* Return	: なし
	/*************************************************************/
	void key_pos_chg( int ofx ,int ofy ) {
	
		// 9999 leaves that axis unchanged. Only entry 0 is written, and values are cut to short.
		if( ofx!=9999 ) {
			shared_data.key_disp_ofs[0].ofsX = (short)ofx;
		}
		if( ofy!=9999 ) {
			shared_data.key_disp_ofs[0].ofsY = (short)ofy;
		}
	}

	/*************************************************************/
	/* Method : key_pos_save									 */
	/* Summary:キー位置の保存
	/* Argument	:
	/* Return	: なし
	/*************************************************************/
	void key_pos_save( gameSystem.GameLib app ,int x ,int y ) {
	
		// Stores x and y as 16-bit little-endian pairs in sys_save[200..203]; x = 300 becomes 44
		// and 1. Bytes above 127 are stored as negative sbytes, so a reader must mask them with
		// 0xff. data_idx_save then writes the save.
		app.sys_save[200] = (sbyte)(x&0xff);
		app.sys_save[201] = (sbyte)((x>>8)&0xff);
		app.sys_save[202] = (sbyte)(y&0xff);
		app.sys_save[203] = (sbyte)((y>>8)&0xff);

		data_idx_save( app, app.sys_save ,0 ,0 ,SYS_KEY_BUTTON_ON );
	}
	/*************************************************************/
	/* Method : menu_stat_img_set						 */
	/* Summary:メニューでのステータス時の画像ロード処理
	/* Argument	:
	/* Return	: なし
	/*************************************************************/
	void menu_stat_img_set( gameSystem.GameLib app ,int chr ) {
	
		// The flag is chr with 0xa0 set. The cast wraps, so chr 2 gives 0xa2, which is stored as
		// -94.
		image_delete( app,79 );
		image_delete( app,80 );

		menu_stat_img_set_flg = (sbyte)(chr|0xa0);

	}

	/*************************************************************/
	/* Method : get_skill_per_up				 */
	/* Summary:習得スキルによる上昇率を付加する
	/* Argument	:
	/* Return	: 
	/*************************************************************/
	void get_skill_per_up( gameSystem.GameLib app ,int chr ,int[] base_per ) {
		// For each skill from KEY_DIR_SHARP to 105 that chr has learned, the bonus kind in field 2
		// selects one of six slots. Each slot keeps the largest field-7 value found, and all eight
		// slots are then added into base_per, which must have at least eight entries. Slots 6 and
		// 7 always add 0.
		int i,j;

		int[] skill_limit_up = new int[6]{  KEY_DIR_SC_DN,14,KEY_DIR_1,KEY_DIR_2,KEY_DIR_3,KEY_DIR_4 };

		int[] skill_limit_up_per = new int[8]{ 0 ,0,0,0,0,0,0,0 };

		for(  i=0; i<8; i++ ) {
			skill_limit_up_per[i] = 0;
		}

		for( i=KEY_DIR_SHARP; i<106; i++ ) {
			// スキルの習得状態
			if( sint_bit_get( app,app.scr_hensu,26409+chr*KEY_DIR_18 ,KEY_DIR_18 ,i+1 )!=0 ) {
				if( skill_data_tbl[i][2]>=KEY_DIR_SC_DN&&skill_data_tbl[i][2]<=KEY_DIR_4) {

					for( j=0; j<6; j++ ) {
						if( skill_limit_up[j] == skill_data_tbl[i][2]) {
							if( skill_limit_up_per[j] < skill_data_tbl[i][7] ) {
								skill_limit_up_per[j] = skill_data_tbl[i][7];
								break;
							}
						}
					}
				}
			}
		}

		for( i=0;i<8;i++)
		{	base_per[i]+=skill_limit_up_per[i];	}
	}

	// パーティーにいる場合のインデックスを取得
	int get_party_idx(gameSystem.GameLib app, int chr)
	{
		// Party slots are scr_hensu[269..274]. The first slot holding chr wins, and the result is
		// -1 when chr is not in the party.
		int i;

		int party_idx;

		party_idx = -1;
		for( i=0; i<6; i++ ) {
			if( app.scr_hensu[269+i]==chr ) {
				party_idx = i;
				break;
			}
		}
		return party_idx;
	}

	/*************************************************************/
	/* Method			:ply_next_pos_set				 */
	/* Summary			:主人公の次の位置を指定する	
	/* Argument		:
	/* Return			: なし
	/*************************************************************/
	void ply_next_pos_set(gameSystem.GameLib app, int x, int y, int talk_id) {

		if (app.sys_save[KEY_DIR_14] == 1) {
			// 左手モード
			ply_next_pos_set2(app, x, y, talk_id);
			return;
		}

		int tmp;

		// A talk_id of -3 clears every target field and the route, which stops tap movement.
		if (talk_id == -3) {
			// 移動しない
			app.ply_next_pos_x = -1;
			app.ply_next_pos_y = -1;
			app.ply_next_pos_start_x = -1;
			app.ply_next_pos_start_y = -1;
			app.ply_next_pos_old_x = -1;
			app.ply_next_pos_old_y = -1;
			app.ply_next_key_dir = -1;
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_hosei_x = -1;
			app.ply_next_hosei_y = -1;

			last_touch_pos_x[0] = last_touch_pos_y[0] = -1;

			GSYS.route_ctrl_init(0);
			return;
		}

		// On the first tap of a move, the player's place is snapped to the grid, and the start
		// offset decides which axis ply_next_pos_key_get tries first. With offsets of 30 and -10
		// the x axis wins (0); a tie picks the y axis (1).
		if (app.ply_next_pos_x == -1) {
			app.ply_next_hosei_x = (short)((app.gchr_x[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16);
			app.ply_next_hosei_y =(short)((app.gchr_y[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16);
		    
		    app.ply_next_pos_start_x = (short)(x - (app.gchr_x[app.plyIdx]+KEY_DIR_1)/KEY_DIR_16*KEY_DIR_16);
		    app.ply_next_pos_start_y = (short)(y - (app.gchr_y[app.plyIdx]+KEY_DIR_1)/KEY_DIR_16*KEY_DIR_16);
		    
		    tmp = app.ply_next_pos_start_x;
		    int tmp_y = app.ply_next_pos_start_y;
		    if (tmp < 0) {
		        tmp *= -1;
		    }
		    if (tmp_y < 0) {
		        tmp_y *= -1;
		    }
		    if (tmp > tmp_y) {
		        app.ply_next_key_dir = 0;
		    }
		    else {
		        app.ply_next_key_dir = 1;
		    }
		    
			app.ply_next_key_dir_cnt = 0;
		}
		// A repeat tap on the same target swaps in the next route point when next_map_posi_ctrl
		// returns one. talk_id -2 then keeps the displayed target and talk id from the first tap.
		if (app.ply_next_pos_x==(short)x && app.ply_next_pos_y==(short)y) {
		    if (app.ply_next_pos_disp_x!=-1) {
				Pnt.Point2D ptt = new Pnt.Point2D(0, 0);

		        ptt = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		        	    
		        if( ptt.x != -1 ) { x = ptt.x; y = ptt.y; }
		    }	
		    talk_id = -2;
		}

		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;

		if(talk_id != -2) {
		    app.ply_next_pos_disp_x = (short)x;
		    app.ply_next_pos_disp_y = (short)y;
		    app.ply_next_talk_id = (short)talk_id;
		}
	}

	/*************************************************************/
	/* Method			:ply_next_pos_init				 */
	/* Summary			:主人公の次の位置推移格納領域を初期化する
	/* Argument		:
	/* Return			: なし
	/*************************************************************/
	void ply_next_pos_init(gameSystem.GameLib app) {

		// Runs before the mode check, so the 3D fields are reset in both modes.
		ply_next_pos_init_3d( app );

		if (app.sys_save[KEY_DIR_14] == 1) {
			// 左手モード
			ply_next_pos_init2(app);
			return;
		}

		// Unlike ply_next_pos_init_3d, this also clears route_move, the start, old and grid-snap
		// fields, and the route itself.
		route_move = 0;
		app.ply_next_pos_before_x = -1;
		app.ply_next_pos_before_y = -1;

		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_start_x = -1;
		app.ply_next_pos_start_y = -1;
		app.ply_next_key_dir = -1;
		app.ply_next_pos_old_x = -1;
		app.ply_next_pos_old_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0;
		app.ply_next_hosei_x = -1;
		app.ply_next_hosei_y = -1;

		GSYS.route_ctrl_init(0);
	}

	/*************************************************************/
	/* Method			:ply_next_pos_key_get				 */
	/* Summary			:主人公のタッチ位置移動キー
	/* Argument		:
	/* Return			: 移動キー
	/*************************************************************/
	int ply_next_pos_key_get( gameSystem.GameLib app ) {

		// Returns direction bits toward the target: 128 or USER_KEY_BUTTON_MAX on x, and 1 or 8 on
		// y, for a decreasing or increasing coordinate. An axis moves only when its distance is at
		// least the player's speed spd.
		if (app.sys_save[KEY_DIR_14] == 1) {
			// 左手モード
			return ply_next_pos_key_get2(app);
		}
	    
	    int vol_difx,vol_dify,spd;
	    int d_x,d_y;
	    
	    int key=0;
	    vol_difx=vol_dify=0;
	    d_x=d_y=0;
	    
	    spd = app.gchr_spd[app.plyIdx];
	    
	    // The first phase walks to the snapped grid point, x before y, and clears it once both
	    // distances are 0. While it yields a key, the target is not yet pursued.
	    if( app.ply_next_hosei_x!=-1&&app.ply_next_hosei_y!=-1 ) {
	    	int tmpX = app.ply_next_hosei_x-app.gchr_x[app.plyIdx];
	    	int tmpY = app.ply_next_hosei_y-app.gchr_y[app.plyIdx];
	    	vol_difx = tmpX;
			if(vol_difx<0) vol_difx*=-1;
			vol_dify = tmpY;
			if(vol_dify<0) vol_dify*=-1;
		    if(vol_difx != 0) {
				if( tmpX<= -spd ) {
					d_x = -1;
					key |= 128;
				} else if( tmpX>= spd ) {
					d_x = 1;
					key |= USER_KEY_BUTTON_MAX;
				}
			}else{
				if(vol_dify != 0) {
					if( tmpY<= -spd ) {
						d_y = -1;
						key |= 1;
					} else if( tmpY>= spd ) {
						d_y = 1;
						key |= 8;
					}
				} else {
					app.ply_next_hosei_x= -1;
					app.ply_next_hosei_y= -1;
				}
			}
	    }
	    if( key!=0) {
	    	return key;
	    }
	    d_x = d_y = 0;
	    
		if( app.ply_next_pos_x!=-1 && app.ply_next_pos_y!=-1) {
			spd = app.gchr_spd[app.plyIdx];

			int tmpX = app.ply_next_pos_x-app.gchr_x[app.plyIdx];
			int tmpY = app.ply_next_pos_y-app.gchr_y[app.plyIdx];

			if(tmpX != 0 || tmpY != 0) {
		        // If the player has not moved since the last call, the preferred axis flips and a
		        // counter rises. Five stuck calls in a row abandon the move and return 0.
		        if(app.ply_next_pos_old_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_old_y == app.gchr_y[app.plyIdx]) {
		            app.ply_next_key_dir=(short)((app.ply_next_key_dir+1)&1);
		            app.ply_next_key_dir_cnt++;
		        }else{
		            app.ply_next_key_dir_cnt=0;
		        }
			} else {
				app.ply_next_key_dir_cnt=0;
			}
			if(app.ply_next_key_dir_cnt >= 5) {
				key = 0;
				ply_next_pos_init(app);
				return key;
			}
	        app.ply_next_pos_old_x = app.gchr_x[app.plyIdx];
	        app.ply_next_pos_old_y = app.gchr_y[app.plyIdx];
			vol_difx = tmpX;
			if(vol_difx<0) vol_difx*=-1;
			vol_dify = tmpY;
			if(vol_dify<0) vol_dify*=-1;

				int key_x = 0;
				int key_y = 0;
				if( vol_difx !=0 && app.ply_next_pos_x>=0) {
					if( tmpX<= -spd ) {
						key_x |= 128;
						d_x = -1;
					} else if( tmpX>= spd ) {
						d_x = 1;
						key_x |= USER_KEY_BUTTON_MAX;
					}
				}
				if( vol_dify!=0 && app.ply_next_pos_y>=0) {
					if( tmpY<= -spd ) {
						d_y = -1;
						key_y |= 1;
					} else if( tmpY>= spd ) {
						d_y = 1;
						key_y |= 8;
					}
				}

				if( key_x != 0 ) {
					// Only at exact grid points does easy_map_chk decide whether that axis is
					// open; a result of 0 drops the key.
					if( (app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0) && (app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0) ) {
						if(0 == GSYS.easy_map_chk( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], d_x, 0)) {
							key_x = 0;
						}
					}
				}
				if( key_y != 0 ) {
					if( (app.gchr_x[app.plyIdx] % KEY_DIR_16 == 0) && (app.gchr_y[app.plyIdx] % KEY_DIR_16 == 0) ) {
						if( 0 == GSYS.easy_map_chk( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0, d_y)) {
							key_y = 0;
						}
					}
				}
				// Resets when neither axis can move; key then stays 0.
				if( key_x == 0 && key_y == 0 ) {
					ply_next_pos_init(app);
				}
			// When both axes can move, ply_next_key_dir picks which single key is returned.
			if(app.ply_next_key_dir==0) {
				if( key_x != 0 ) { key=key_x; } else if( key_y != 0) { key=key_y; }
			}else{
				if( key_y != 0 ) { key=key_y; } else if( key_x!=0	) { key=key_x; }
			}
		}
	    return key;
	}

	/*************************************************************/
	/* Method			:touch_pos_chg_key_3d				 */
	/* Summary			:タッチの情報をキーにする			 */
	/* Argument		:
	/* Return			: なし
	/*************************************************************/
	void touch_pos_chg_key_3d( gameSystem.GameLib app ,ref int mjoy ,ref int deg ,int spd )
	{
		int talk_id = -1;

		app.ply_next_pos_key = 0;
	    if( ply_next_pos_vec!=Vector3.zero ) {
			// Field units become map units at 60 per unit. The z axis goes through YtoZ.
			int x = (int)(ply_next_pos_vec.x*60.0f);
			int y = (int)(FieldManager.YtoZ(ply_next_pos_vec.z) * 60.0f);

			// While ply_next_pos_wait is nonzero, a new tap is discarded and the screen touch
			// position is cleared.
			if( app.ply_next_pos_wait == 0 ) {
				ply_next_pos_set( app,x,y,talk_id );
				app.ply_next_pos_disp_vec = ply_next_pos_vec;
				// The way round the walls to it (GSYS.next_map_posi_get, as touch_pos_chg_key asks it) from the player's place
				// on the field, both on the route's half-cell grid (a field place x is the map place x*60 of a character there):
				// its points are walked to in turn.
				Vector3 p = FieldManager.ObjectPosGet( app.plyIdx );
				// A place off the map, one the route can't reach (a negative point, as touch_pos_chg_key takes it; on column 0
				// only its y is) or one whose first route point is not walked to in a straight line (the route found no way
				// there: it gives the place itself) drops the tap.
				Pnt.Point2D goal;
				// Rounds to the nearest half cell, then multiplies by 30: x = 2.3 gives round(4.6)
				// = 5, which is 150.
				int gx = Mathf.RoundToInt( ply_next_pos_vec.x*2 )*30, gy = Mathf.RoundToInt( FieldManager.YtoZ( ply_next_pos_vec.z )*2 )*30;
				route_move = 1;
				// Short-circuit order matters: the route is only searched once the bounds pass,
				// goal.y is only read after goal is set, and ply_next_route_point only runs for a
				// route that was found.
				if( gx < 0 || gy < 0 || gx >= app.map_size_x*60 || gy >= app.map_size_y*60
				 || ( goal = GSYS.next_map_posi_get( Mathf.RoundToInt( p.x*2 )*30,Mathf.RoundToInt( p.z*2 )*30,gx,gy,talk_id ) ).x < 0 || goal.y < 0
				 || !ply_next_route_point( app ) ) {
					route_move = 0;
					ply_next_pos_init_3d( app );
					FieldManager.TapClear();
				}
			} else {
				screen_touch_pos_x = -1;
				screen_touch_pos_y = -1;
			}
			ply_next_pos_vec = Vector3.zero;
	    }

		// Tap movement runs only while mjoy, which is only read here, is 0. Any other input
		// cancels it.
		if( mjoy == 0) {
			if( app.ply_next_pos_disp_vec != Vector3.zero ) {
				if(FieldManager.PlayerMoveTileCheck) {
					app.ply_next_pos_x = -1;
					app.ply_next_pos_y = -1;
					FieldManager.TapClear();
				} else {
					Vector3 p = FieldManager.ObjectPosGet3D( app.plyIdx );
					Vector3 p2 = app.ply_next_pos_disp_vec;
					// Setting the target's height to the player's makes the distance horizontal
					// only.
					p2.y = p.y;
					Vector3 dif = p2-p;
					FieldManager.SetTapPos( p2 );

					// On arrival, the next route point is taken while a route is active; otherwise
					// the tap is finished and cleared.
					if( dif.sqrMagnitude < gim_speed_tbl[0]*gim_speed_tbl[0] && route_move != 0 ) {
						ply_next_route_point( app );
					} else if( dif.sqrMagnitude < gim_speed_tbl[0]*gim_speed_tbl[0] ) {
						app.ply_next_pos_x = -1;
						app.ply_next_pos_y = -1;
						FieldManager.TapClear();
					} else {
					float difx,dify;
					float rad;

			        		difx = app.ply_next_pos_disp_vec.x - p.x;
			        		dify = app.ply_next_pos_disp_vec.z - p.z;

						// The angle of the z difference over the x difference is put in 0..359 and
						// then mapped with (360-deg+90)%360. Straight along +x gives 0, which
						// becomes 90; straight along +z gives 90, which becomes 0.
						rad = Mathf.Atan2( dify, difx );
						deg = (int)( rad * Mathf.Rad2Deg );

						deg %= 360;
		                		if(deg<0)	{ deg+=360;  }
						// 移動方向は90度反対
		                		// 左右逆になるので反転
						deg = (360-deg + 90)%360;
					}					
				}
			}
		} else {
			if( app.ply_next_pos_x!=-1 || app.ply_next_pos_y!=-1 ) {
				ply_next_pos_init_3d( app );
			}
		}


		// No target means the displayed target and talk id are cleared too.
		if( app.ply_next_pos_x==-1 && app.ply_next_pos_y==-1 ) {
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
			app.ply_next_pos_disp_vec = Vector3.zero;
		} else {
			app.ply_next_pos_key = mjoy;
		}
	}

	// The next point of the route to the tapped place (GSYS.next_map_posi_ctrl, map units from the player's place on
	// the field, on the route's half-cell grid) becomes the place walked to; after the route's last point the tapped place.
	// Whether that point is walked to in a straight line round the walls (GSYS.next_map_posi_straight).
	bool ply_next_route_point( gameSystem.GameLib app ) {
		Vector3 p = FieldManager.ObjectPosGet( app.plyIdx );
		// The player's place goes onto the route grid: x = 1.2 gives round(2.4) = 2, which is 60.
		int px = Mathf.RoundToInt( p.x*2 )*30, py = Mathf.RoundToInt( p.z*2 )*30;
		Pnt.Point2D v = GSYS.next_map_posi_ctrl( px,py );
		if( v.x != -1 ) {
			// A point (150, 90) becomes field x 2.5 and z YtoZ(1.5), keeping the current target
			// height.
			app.ply_next_pos_disp_vec = new Vector3( v.x/60.0f,app.ply_next_pos_disp_vec.y,FieldManager.YtoZ( v.y/60.0f ) );
			return GSYS.next_map_posi_straight( px,py,v.x,v.y );
		}
		route_move = 0;
		// After the last route point, the target is the exact tapped place, which was not rounded
		// to the half-cell grid, and the result is true.
		app.ply_next_pos_disp_vec = new Vector3( app.ply_next_pos_x/60.0f,app.ply_next_pos_disp_vec.y,FieldManager.YtoZ( app.ply_next_pos_y/60.0f ) );
		return true;
	}

	/*************************************************************/
	/* Method			:ply_next_pos_init_3d				 */
	/* Summary			:主人公の次の位置推移格納領域を初期化する
	/* Argument		:
	/* Return			: なし
	/*************************************************************/
	void ply_next_pos_init_3d( gameSystem.GameLib app ) {
		// Leaves route_move, the route and the grid-snap and start fields untouched;
		// ply_next_pos_init clears those as well.
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0;
		app.ply_old_pos_vec = Vector3.zero;
		app.ply_next_pos_disp_vec = Vector3.zero;
		ply_next_pos_vec = Vector3.zero;
	}
}
