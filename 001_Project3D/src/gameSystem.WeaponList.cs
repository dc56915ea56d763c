/*
 * Builds and orders the weapon and armour lists shown in the equipment menus, draws a weapon's
 * four skill slots in several menu layouts, and supplies weapon experience, skill caps and
 * bad-skill values. The list builders fill app.shop_item_list or app.have_item_list with indices
 * into the held-item variables (scr_hensu from 1750). Special or equipped entries go at the top,
 * and wep_sort_list then reorders only the held part. Flick paging runs in order: menu_flick_chk
 * or menu_flick_set starts a move in app.menu_pos_spd_x, and menu_flick_ctrl advances
 * app.menu_pos_add_x each frame until the page changes. The save/load screen starts with
 * menu_save_init, which snapshots the selection state and fills sav_tmp_dat. Its ctrl, draw and
 * ret handlers share app.genCnt: 0 means a row is being picked, and non-zero means the yes/no
 * confirmation is open.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public partial class gameSystem{
    private string[] wepSlotStr = System.Array.ConvertAll(new string[4], _ => "");		// content not in the project; sized to the indexes read: slots 0..3; empty strings
    /// <summary>
    /// Indexed by rank bucket: skill levels above 50 read entry 2, levels 26..50 read entry 1, and
    /// lower levels read entry 0.
    /// </summary>
    private string[] skill_lank = System.Array.ConvertAll(new string[3], _ => "");		// content not in the project; sized to the indexes read: ranks 0..2; empty strings
    /// <summary>
    /// In wep_option_draw mode 5, column 0 is the skill id and column 1 its level for the item
    /// under app.menu_csr.
    /// </summary>
    private int[,] custom_data_tbl = new int[ITEM_NUM_MAX, 2];		// content not in the project; sized to the indexes read: rows shop_item_list items (item numbers 0..ITEM_NUM_MAX-1), columns 0..1
    /// <summary>
    /// wep_yusen_option_set reads these columns: 0 is the effect id (-1 means none), 1 is the
    /// percent chance, 2 is the base amount and 3 is the random range.
    /// </summary>
    private sbyte[][] wep_yusen_kouka_tbl = System.Array.ConvertAll(new sbyte[120][], _ => new sbyte[4]);		// content not in the project; sized to the indexes read: weapons 100..219 (item_no - 100), columns 0..3
    /// <summary>
    /// set_wep_bskill turns this value into a row of its bad-skill table: 0..2, 3..5, or anything
    /// else.
    /// </summary>
    private int[] weapon_rank_tbl = new int[120];		// content not in the project; sized to the indexes read: weapons 100..219 (item_no - 100)
    
/*----------------------------------------------------------
	▼システム定義セクション
----------------------------------------------------------*/
private void wep_option_draw( GameLib app , int x , int y , int param_idx , int mode ) {
	int i , j , z;
	int chk_data ;
	
	int clmn = 0 ;
	int wep_data ;
	int wep_lv , lv_max , ptn ;
	int [] option_slot = new int[ 4 ] ;
	int slot_width , slot_width2 ;
	// Horizontal spacing between slots, indexed by mode; for example, slot 2 in mode 1 is drawn at
	// x + 2 * 96.
	int [] px = new int[]{ 70 , 96 , 175 , 80 ,78 ,110 , 110 };
	int sc ;
	slot_width = 0 ;
	string str;
	clmn = 0 ;
	// For each of the four slots, get_wep_param index 10+i gives the skill id and 2+i gives its
	// level.
	for( i = clmn ; i < 4 ; ++i ){
		wep_data = get_wep_param( app , param_idx , 10 + i );
		switch( mode ){
		
		//WEP_COM
		case 2:
			break;
		
		//WEP_CHG/GOUSEI4(合成確認)
		case 5:
			break;
		
		default:
			//未所持のスキルを表示しない
			if( mode != 6 && wep_data <= 0 ){ continue ;}
		break;
		}
		// Slots holding KEY_DIR_31 or -1 are skipped in every mode.
		if(wep_data==KEY_DIR_31 ||wep_data==-1){ continue; }
		
		switch( mode ){
		//バトルウィンドウ用表示
		case 1:
			sub_window_draw( app , x + i * px[mode] , y , 72 , 1 );
			__setColor( app , 0xFFFFFF );
			setShadowColor( app , 0x000000 );
			//スキルの最大値を取得
			lv_max = wep_option_lv_max( app , wep_data );
			
			//パーツを表示
			ptn = getPtnNum_para_icon_tbl( wep_data - 1 );
			sc = getPtnScale_para_icon_tbl( wep_data - 1 , 100 );
			draw_ptn_sub( app , ptn , x - 20 + i * px[mode] , y - 4 ,
				sc , sc , 0 );
			
			// setFont returns the previous size, which is restored after drawing.
			slot_width2 = setFont( 0 , 16 );
			//スキルのレベルを取得して配置
			wep_lv = get_wep_param( app , param_idx , 2 + i );
			// Skills KEY_DIR_13..KEY_DIR_15 show a rank string instead of a number; for example,
			// level 30 selects skill_lank[1].
			if( wep_data >= KEY_DIR_13 && wep_data <= KEY_DIR_15 ){
				//ランク表示
				drawString_sub( app , 
					skill_lank[(wep_lv>25)? (wep_lv>50)? 2 : 1 : 0] , 
					x + 30 + i * px[mode] , y + 4 , 8 );
			}else{
				draw_kazu_str_sub( app , wep_lv , 
					1 , x + 30 + i * px[mode] , y + 4 , 0 , 8 , 8 );
			}
			
			__setColor( app , 0x00FFFF );
			
			// Shows the pending bonus, capped so that level plus bonus does not pass lv_max: with
			// lv_max 100, level 90 and bonus 20, it shows 10.
			if( app.slot_param_lv[i] > 0 && wep_lv < lv_max ){
				if( app.slot_param_lv[i] + wep_lv > lv_max ) {
					wep_lv = lv_max - wep_lv;
				} else {
					wep_lv = app.slot_param_lv[i];
				}
				drawString_sub( app , 
					RENTALIN.TEXT.no9777 , 
					x + 30 + 8 + i * px[mode] , y + 4 , 8 );
				draw_kazu_str_sub( app , wep_lv , 
					1 , x + 30 + 32 + i * px[mode] , y + 4 , 0 , 8 , 8 );
			}
			
			setFont( 0 , slot_width2 );
			break;
		
		default:
			short [] wep_param ; 
			short [] wep_param_lv ;
			
			//装備選択や、装備用ウィンドウ用表示
			if( mode == 2 ){
				int px2 = x + 111 ;
				int px3 = x + 37 ;
				int j2 ;
				
				j2 = (i - clmn);
				__setColor( app , 0xFFFFFF );
				setShadowColor( app , 0x000000 );
				// Each slot has its own label string, drawn whether or not the slot holds a skill.
				str = wepSlotStr[i];
				drawString_sub( app , str , px2 + j2 * px[mode] , y + KEY_DIR_SC_DN , 9 );
				
				//スキルと効果量を表示
				if( wep_data > 0 ){
					//パーツを表示
					ptn = getPtnNum_para_icon_tbl( wep_data - 1 );
					sc = getPtnScale_para_icon_tbl( wep_data - 1 , 100 );
					draw_ptn_sub( app , ptn , px3 + j2 * px[mode] , y + 41 ,
						sc , sc , 0 );
					
					//スキルのレベルを取得して配置
					wep_lv = get_wep_param( app , param_idx , 2 + i );
					draw_kazu_str_sub( app , wep_lv , 1 , 
						x + 110 + j2 * px[mode] , y + 52 , 1 , 8 , 15 );
				}else{
					drawString_sub( app , 
						RENTALIN.TEXT.no9778 , px2 + j2 * px[mode] , y + 52 , 9 );
				}
			}else if( mode == 5 ){
				// A slot is drawn when it already has a skill or when it receives a bonus level.
				if( wep_data != 0 || app.slot_param_lv[i] > 0 ){
					//背景を描画
					sub_window_draw( app , x + i * px[mode] , y , 98 , 1 );
					__setColor( app , 0xFFFFFF );
					setShadowColor( app , 0x000000 );
				
					// 1 when the slot is empty and the preview comes from custom_data_tbl for the
					// highlighted item. It selects the highlight colour for the rank text.
					int original_flg = wep_data != 0 ? 0 : 1 ;
					
					if( wep_data == 0 ){
						//パーツを表示
						ptn = getPtnNum_para_icon_tbl( custom_data_tbl[app.shop_item_list[app.menu_csr],0]-1 );
						sc = getPtnScale_para_icon_tbl( custom_data_tbl[app.shop_item_list[app.menu_csr],0]-1 , 100 );
						
						//スキルの最大値を取得
						lv_max = wep_option_lv_max( app , custom_data_tbl[app.shop_item_list[app.menu_csr],0] );
						
						wep_lv = 0 ;
						
						if( custom_data_tbl[app.shop_item_list[app.menu_csr],0] >= KEY_DIR_13 && custom_data_tbl[app.shop_item_list[app.menu_csr],0] <= KEY_DIR_15 ){
							// wep_data is replaced, so the rank tests below apply to the incoming
							// skill. Its level is taken only for rank-type skills; other skills
							// show 0.
							wep_data = custom_data_tbl[app.shop_item_list[app.menu_csr],0];
							wep_lv = custom_data_tbl[app.shop_item_list[app.menu_csr],1];
						}
					}else{
						//パーツを表示
						ptn = getPtnNum_para_icon_tbl( wep_data - 1 );
						sc = getPtnScale_para_icon_tbl( wep_data - 1 , 100 );
						
						//スキルの最大値を取得
						lv_max = wep_option_lv_max( app , wep_data );
						
						//スキルのレベルを取得して配置
						wep_lv = get_wep_param( app , param_idx , 2 + i );
					}
					
					draw_ptn_sub( app , ptn , x - 6 + i * px[mode] , y ,
						sc , sc , 0 );
					
					slot_width2 = setFont( 0 , 20 );
					
					if( wep_data >= KEY_DIR_13 && wep_data <= KEY_DIR_15 ){
						//ランク表示
						if(original_flg != 0){ __setColor( app , 0x00B7EE ); }
						drawString_sub( app , 
							skill_lank[(wep_lv>25)? (wep_lv>50)? 2 : 1 : 0] , 
							x + 32 + i * px[mode] , y + 2 , 8 );
					}else{
						draw_kazu_str_sub( app , wep_lv , 
							1 , x + 42 + i * px[mode] , y + 2 , 0 , 8 , 10 );
						
					}
					
					// Additive bonus preview only for numeric skills, with the same clamp to
					// lv_max as mode 1.
					if( wep_data < KEY_DIR_13 || wep_data > KEY_DIR_15 ){
						__setColor( app , 0x00B7EE ); 
						if( app.slot_param_lv[i] > 0 && wep_lv < lv_max ){
							if( app.slot_param_lv[i] + wep_lv > lv_max ) {
								wep_lv = lv_max - wep_lv;
							} else {
								wep_lv = app.slot_param_lv[i];
							}
							drawString_sub( app , 
								RENTALIN.TEXT.no9779 , 
								x + 52 + i * px[mode] , y + 2 , 8 );
							
							draw_kazu_str_sub( app , wep_lv , 
								1 , x + 82 + i * px[mode] , y + 2 , 0 , 8 , 10 );
						}
					}
					
					//フォントサイズを元に戻す
					setFont( 0 , slot_width2 );
				}
			}else if( mode == 6 ){
				// The second parameter set is used when selSys is non-zero and selAsk is 1.
				wep_param = app.gousei_slot_param ; 
				wep_param_lv = app.gousei_slot_param_lv ;
				if( app.selSys != 0 && app.selAsk == 1 ){
					wep_param = app.gousei_slot_param2 ;
					wep_param_lv = app.gousei_slot_param_lv2 ;
				}
				
				//重複するスキルは表示しない
				do {
					z = 1 ;
					if(wep_data!=0){
						chk_data=wep_data;
					}else{
						chk_data = wep_param[clmn];
					}
					if( wep_option_lv_max( app , chk_data ) == 25 ){
						for( j = 0 ; j < 4 ; ++j ){
							if( option_slot[j] == chk_data ){
								z = 0;
								break;
							}
						}
						if( z==0 ){
							clmn+=1;
						}
						
					}
				} while( z == 0 && clmn < wep_param.Length);
				
				if(clmn>=wep_param.Length){
					continue;
				}
				
				// Draws the slot when the weapon has its own skill or the merge supplies a level
				// above 0.
				if( wep_data != 0 || wep_param_lv[clmn] > 0 ){
					//背景を描画
					sub_window_draw( app , x + i * px[mode] , y , 98 , 1 );
					__setColor( app , 0xFFFFFF );
					setShadowColor( app , 0x000000 );
				
					if( wep_data == 0 ){
						//パーツを表示
						ptn = getPtnNum_para_icon_tbl( wep_param[ clmn ]-1 );
						sc = getPtnScale_para_icon_tbl( wep_param[ clmn ]-1 , 100 );
						
						//スキルの最大値を取得
						lv_max = wep_option_lv_max( app , wep_param[ clmn ] );
						
						wep_lv = 0 ;
						
						// z keeps the shown skill id for the rank tests and for the duplicate
						// record at the end.
						z = wep_param[clmn];
						if( z >= KEY_DIR_13 && z <= KEY_DIR_15 ){
							wep_lv = wep_param_lv[clmn];
						}
					}else{
						//パーツを表示
						ptn = getPtnNum_para_icon_tbl( wep_data - 1 );
						sc = getPtnScale_para_icon_tbl( wep_data - 1 , 100 );
						
						//スキルの最大値を取得
						lv_max = wep_option_lv_max( app , wep_data );
						//スキルのレベルを取得して配置
						wep_lv = get_wep_param( app , param_idx , 2 + i );
						z = wep_data;
					}
					draw_ptn_sub( app , ptn , x - 6 + i * px[mode] , y ,
						sc , sc , 0 );
					
					slot_width2 = setFont( 0 , 20 );
					
					if( z >= KEY_DIR_13 && z <= KEY_DIR_15 ){
						//フォント色変更
						if(wep_data == 0){
							__setColor( app , 0x00B7EE ); 
						}
						//ランク表示
						drawString_sub( app , 
							skill_lank[(wep_lv>25)? (wep_lv>50)? 2 : 1 : 0] , 
							x + 32 + i * px[mode] , y + 2 , 8 );
					}else{
						draw_kazu_str_sub( app , wep_lv , 
							1 , x + 42 + i * px[mode] , y + 2 , 0 , 8 , 10 );
						
					}
					if( z < KEY_DIR_13 || z > KEY_DIR_15 ){
						__setColor( app , 0x00B7EE ); 
						if( wep_param_lv[ clmn ] > 0 && wep_lv < lv_max ){
							// Gain shown is the merge level minus the current level, capped at
							// lv_max. For example, current 20, merge 30 and cap 25 give 25 - 20 =
							// 5.
							slot_width = wep_param_lv[ clmn ] - wep_lv;
							if( wep_param_lv[ clmn ] > lv_max ) {
								slot_width = lv_max - wep_lv;
							}
							// Only positive gains are drawn.
							if( slot_width > 0 ){
							drawString_sub( app , 
								RENTALIN.TEXT.no9780 , 
								x + 52 + i * px[mode] , y + 2 , 8 );
							
								draw_kazu_str_sub( app , slot_width , 
									1 , x + 82 + i * px[mode] , y + 2 , 0 , 8 , 10 );
							}
						}
					}
					
					//フォントサイズを元に戻す
					setFont( 0 , slot_width2 );
					
					// Records the skill for the duplicate check of later slots. clmn advances only
					// when a slot is drawn or a duplicate is skipped.
					option_slot[i]=z;
					clmn++;
				}
			}else{
				//バトルメニュー用表示
				sub_window_draw( app , x + i * px[mode] , y , 58 , 1 );
				//パーツを表示
				ptn = getPtnNum_para_icon_tbl( wep_data - 1 );
				sc = getPtnScale_para_icon_tbl( wep_data - 1 , 100 );
				draw_ptn_sub( app , ptn , x - 20 + 10 + i * px[mode] , y ,
					sc , sc , 0 );
				
				slot_width2 = setFont( 0 , 20 );
				__setColor( app , 0xFFFFFF );
				if( wep_data >= KEY_DIR_13 && wep_data <= KEY_DIR_15 ){
					wep_lv = get_wep_param( app , param_idx , 2 + i );
					//ランク表示
					drawString_sub( app , 
						skill_lank[(wep_lv>25)? (wep_lv>50)? 2 : 1 : 0] , 
						x + 32 + i * px[mode] , y + 2 , 8 );
				}else{
					draw_kazu_str_sub( app , get_wep_param( app , param_idx , 2 + i ) , 
						1 , x + 42 + i * px[mode] , y + 2 , 0 , 8 , 10 );
				}
				
				setFont( 0 , slot_width2 );
			}
			break;
		}
	}
}

/// <summary>
/// Fills shop_item_list for the skill or merge pick. Up to three special entries (9998, 9997, 9999)
/// come first when items 87 or 999 are held, and clmn counts them so the sort leaves them in place.
/// Then come held items that pass chk_wep_slot_lv (skipped when mode is negative) and that the
/// character may equip.
/// </summary>
private void wep_list_set2( GameLib app , int	chr  , int sel_list_idx , int mode , int duplicate = 0 /*スキル重複*/ )
{
	//WEP_COMとGOUSEI4
	//武器・防具の表示設定1
	int	i , j  /* ワーク */;
	int clmn = 0 ;
	int slot_no ;

	// Column 0 maps the character to the bit index used in item_dat_tbl[...][3].
	int	[,]	item_idx = new int[,] {{0, 5}, {1, 4}, {2, 3}, {3, 3}};
	
	/*-----------------*/
	/*	アイテム情報登録 */
	/*-----------------*/
	app.mnuMax = 0 ;
	if( mode >= 0 && get_have_item_num( app , 87 , 0 , 0 ) > 0 )
	{
		app.shop_price_list[app.mnuMax]	= 0 ;
		app.shop_item_list[app.mnuMax++] = 9998;
		clmn = app.mnuMax ;
	}
	if( mode >= 0 && get_have_item_num( app , 999 , 0 , 0 ) > 0 )
	{
		app.shop_price_list[app.mnuMax]	= 0 ;
		app.shop_item_list[app.mnuMax++] = 9997;
		clmn = app.mnuMax ;
	}
	if( mode >= 0 && get_have_item_num( app , 999 , 0 , 0 ) > 0 )
	{
		app.shop_price_list[app.mnuMax]	= 0 ;
		app.shop_item_list[app.mnuMax++] = 9999;
		clmn = app.mnuMax ;
	}
	
	//選択状態だったら同じキャラの装備スロットに影響をいれる
	if( sel_list_idx < 150 )
	{
		j = chr ;
		chr = item_idx[ j , 0 ] ;
	}
	else
	{
		j = chr ;
		chr = item_idx[ j , 0 ] ;
	}
	
	for( i = 0 ; i < 150 ; ++i )
	{
		//同じ武器で比較しない。
		if( sel_list_idx < 150 && sel_list_idx == i){ continue ; }
		// -1 marks an empty held-item entry.
		if( app.scr_hensu[ 1750 + i] == -1 ){ continue ;}
		
		if( mode >= 0 && ! chk_wep_slot_lv( app , i , mode , 1 , sel_list_idx , duplicate )) {continue;}
		
		// The low byte plus 100 gives the item number used to index item_dat_tbl.
		slot_no = (short)( app.scr_hensu[ 1750 + i] & 255 ) + 100 ;
		
		//装備可能キャラかどうか
		if( (item_dat_tbl[slot_no][3] & (1 << chr)) != 0 )
		{
			{
				app.shop_price_list[app.mnuMax]	= 0 ;
				app.shop_item_list[app.mnuMax++] = (short)i;
			}
		}
	}
	wep_sort_list( app , app.shop_item_list , clmn , app.mnuMax );
}

/// <summary>
/// Lists 9999 at the top when item 999 is held, then any held items from item_list. The sort starts
/// after that top entry.
/// </summary>
private void wep_list_set3( GameLib app , int	chr, int sel_list_idx)
{
	int	i /* ワーク */ ;
	int clmn = 0 ;
	int []		item_list = new int[0] ;
	int	item_max = 0 ;
	
	app.mnuMax = 0;
	/*-----------------*/
	/*	アイテム情報登録 */
	/*-----------------*/
	if( get_have_item_num( app , 999 , 0 , 0 ) > 0 ) 
	{
		app.shop_price_list[app.mnuMax]	= 0 ;
		app.shop_item_list[app.mnuMax++] = 9999;
		clmn = app.mnuMax ;
	}
	for( i = 0 ; i < item_max ; ++i )
	{
		if( get_have_item_num( app , item_list[i] , 0 , 0 ) <= 0 ){ continue ;}
		
		app.shop_price_list[app.mnuMax]	= 0 ;
		app.shop_item_list[app.mnuMax++] = (short)item_list[i] ;
	}
	
	wep_sort_list( app , app.shop_item_list , clmn , app.mnuMax );
}

/// <summary>
/// Fills have_item_list with equipped entries first (150+chr or 156+chr for the two equipment
/// variables), then held items the character may equip. chr -1 means the whole party and lists
/// every held item.
/// </summary>
private void wep_list_set( GameLib app , int	chr  )
{
	//武器・防具の表示設定
	int	i , j  /* ワーク */;
	int cnt ;
	int	have_szfx = 0 ;
	int	[][]	item_use_idx = new int[][]{ 
		new int[2]{0, 0}, new int[2]{0, 0}, new int[2]{0, 0}, 
		new int[2]{0, 0}, new int[2]{0, 0}, new int[2]{0, 0} };

	// Column 1 adds one more character's equipment for row 1, so character 1 also lists character
	// 4's gear; -1 means none.
	int	[,]	item_idx = new int[,] {{0, -1}, {1, 4}, {2, -1}, {3, -1}};
	
	/*-----------------*/
	/*	アイテム情報登録 */
	/*-----------------*/
	app.have_item_list_max = 0 ;
	if( chr != -1 )
	{
		j = chr ;
		for(i = 0 ; i < 2 ; ++i )
		{
		chr = item_idx[ j , i ] ;
		if( chr != -1 )
		{
			// Only values in 100..219, the weapon number range, count as equipped.
			if(app.scr_hensu[514+chr]>=100&&app.scr_hensu[514+chr]<220 )
			{
				// The character must be in the battle order, or be character 1 while uno_event_chk
				// is non-zero.
				if( btl_narabi_idx_get2( app , chr) != -1 || (chr == 1 && uno_event_chk( app ) != 0) )
				{
					//途中で妙に表示がバグるので、一時的に仕掛ける処理
					if( item_use_idx[chr][0] == 0 || app.scr_hensu[ item_use_idx[chr][0] ] >= item_use_idx[chr][1] )
					{
						app.have_item_list[app.have_item_list_max++] = (short)(150 + chr);
						have_szfx++;
					}
				}
			}
		}
		if( chr != -1 )
		{
			if(app.scr_hensu[1744+chr]>=100&&app.scr_hensu[1744+chr]<220
				&& btl_narabi_idx_get2( app , chr) != -1 )
			{
				//途中で妙に表示がバグるので、一時的に仕掛ける処理
				if( item_use_idx[chr][0] == 0 || app.scr_hensu[ item_use_idx[chr][0] ] >= item_use_idx[chr][1] )
				{
					app.have_item_list[app.have_item_list_max++] = (short)(156 + chr);
					have_szfx++;
				}
			}
		}
		}
		// Restores chr to the bit index, because the loop above overwrote it.
		chr = item_idx[j,0] ;
	}
	else
	{
		for(i = 0 ; i < 6 ; ++i )
		{
			// Walks the six party slots in scr_hensu from 269; -1 marks an empty slot.
			if( app.scr_hensu[269+i] !=-1 )
			{
			if(app.scr_hensu[514+app.scr_hensu[269+i]]>=100&&app.scr_hensu[514+app.scr_hensu[269+i]]<220 )
			{
				if( item_use_idx[app.scr_hensu[269+i]][0] == 0 || app.scr_hensu[ item_use_idx[app.scr_hensu[269+i]][0] ] >= item_use_idx[app.scr_hensu[269+i]][1] )
				{
					app.have_item_list[app.have_item_list_max++] = (short)(150 + app.scr_hensu[269+i]);
					have_szfx++;
				}
			}
			if(app.scr_hensu[1744+app.scr_hensu[269+i]]>=100&&app.scr_hensu[1744+app.scr_hensu[269+i]]<220 )
			{
				if( item_use_idx[app.scr_hensu[269+i]][0] == 0 || app.scr_hensu[ item_use_idx[app.scr_hensu[269+i]][0] ] >= item_use_idx[app.scr_hensu[269+i]][1] )
				{
					app.have_item_list[app.have_item_list_max++] = (short)(156 + app.scr_hensu[269+i]);
					have_szfx++;
				}
			}
			}
		}
	}
	
	/*下に所持アイテムリストを登録する。*/
	for(i = 0 ; i < 150 ; ++i )
	{
		if(app.scr_hensu[1750+i]!=-1)
		{
			cnt = (short)(app.scr_hensu[1750+i]&255)+100;
			if( chr == -1 || ((item_dat_tbl[cnt][3]&(1<<chr))!=0) )
			{
				app.have_item_list[app.have_item_list_max++] = (short)i;
			}
		}
	}
	
	// have_szfx counts the equipped entries, so only the held items after them are reordered.
	wep_sort_list( app , app.have_item_list , have_szfx , app.have_item_list_max );
}

/// <summary>
/// Reorders list[start_idx..sort_max-1] so entries of the same kind (low byte) sit together. Kinds
/// are ordered by get_soubi_item_narabi_idx, and each group is ordered by the second byte's slot
/// count and then its parameter 1. Every entry in that range must be a held-item index 0..149.
/// </summary>
private void wep_sort_list( GameLib app , short[] list , int start_idx , int sort_max )
{
	int	item /* ワーク */;
	int idx ;
	int i ,  j , k  /* ワーク */;
		
	int	item_no_max = 0 ;
	int []	item_no_tbl = new int[150];
	
	var item_list2 = new List<short>(150);
	
	//アイテムの種類分のスロット増やしておく
	for( i = start_idx ; i < sort_max ; ++i )
	{
		for( j = 0; j < 150 ; ++j )
		{
			if( (j==item_no_max)||(item_no_tbl[j]==(short)(app.scr_hensu[ 1750 + list[i]] & 255)))
			{
				if( j == item_no_max )
				{
					item_no_tbl[j] = (short)(app.scr_hensu[ 1750 + list[i]] & 255) ;
					item_no_max++;
				}
				break ;
			}
		}
	}
	
	// Exchange sort of the kinds, ascending by display order.
	for( i = 0 ; i < item_no_max ; ++i )
	{
		for( j = i + 1 ; j < item_no_max ; ++j )
		{
			if( get_soubi_item_narabi_idx( app , item_no_tbl[i] + 100 ) >
				get_soubi_item_narabi_idx( app , item_no_tbl[j] + 100 ) )
			{
				k				= item_no_tbl[i];
				item_no_tbl[i]	= item_no_tbl[j] ;
				item_no_tbl[j]	= k;
			}
		}
	}
	
	//change
	for( i = start_idx ; i < sort_max ; ++i )
	{
		item = (short)( app.scr_hensu[ 1750 + list[i]] & 255 ) ;
		idx = item_list2.FindLastIndex(list_idx => (short)(app.scr_hensu[1750 + list_idx] & 255 ) == item);
		if( idx == -1 ){
			item_list2.Add(list[i]);
			continue ;
		}
		
		//同じのが以前にあった場合は、配置位置の下位配置場所へ挿入
		
		//装備中アイテムのスロット値が初期値なら、末端に挿入
		int spise1 = get_wep_slot_num( app , (short)( ( app.scr_hensu[ 1750 + list[i]]>>8) & 255 ) ) ;
		int spise2 = get_wep_param( app , (short)( (app.scr_hensu[ 1750 + list[i]]>>8) & 255 ) , 1 ) ;
		j = item_list2.FindIndex(list_idx => (short)(app.scr_hensu[1750 + list_idx] & 255 ) == item);
		for( k = idx ; k >= j ; --k )
		{
			if( spise1 >  get_wep_slot_num( app , (short)( ( app.scr_hensu[ 1750 + item_list2[k]]>>8) & 255 ) ) ||
				(spise1 == get_wep_slot_num( app , (short)( ( app.scr_hensu[ 1750 + item_list2[k]]>>8) & 255 ) ) &&
				spise2 >  get_wep_param( app , (short)( (app.scr_hensu[ 1750 + item_list2[k]]>>8) & 255 ) , 1 ) ) ) 
			{
				item_list2.Insert(k+1, list[i]);
				break ;
			}
		}
		// k fell below the group's first index j, so no smaller entry exists.
		if( k < j )
		{
			item_list2.Insert(j, list[i]);
			continue ;
		}
	}
	
	/* 追加分をlistに反映する。 */
	k = 0 ;
	// Copies each kind's contiguous run back into list in sorted kind order, overwriting from
	// start_idx.
	for( i = 0 ; i < item_no_max ; ++i )
	{
		idx = item_list2.FindIndex(list_idx => (short)(app.scr_hensu[ 1750 + list_idx] & 255 ) == item_no_tbl[i]);
		if( idx>=0 )
		{
			while ( item_list2.Count > idx && (short)( app.scr_hensu[ 1750 + item_list2[idx]] & 255 ) == item_no_tbl[i])
			{
				list[start_idx + k] = item_list2[idx];
				idx++;
				k++;
			}
		}
	}
}

private void custom_item_list_set( GameLib app , int mode )
{
	app.mnuMax = 0 ;
	
	if( mode == 0 )
	{
		//武器
	}
	else if( mode == 1 )
	{
		//防具
	}
}

/// <summary>
/// Experience gain is atk times (0.5 + atk/200), capped at 999. Examples: atk 40 gives 28, atk 100
/// gives 100, atk 500 gives 1500, which is capped to 999.
/// </summary>
private int get_wep_next_exp( int atk )
{
	//剣武器と杖武器の熟練度上昇補正式
	float percent = 0.5f + ((float)atk / 100.0f) * 0.5f;
	int exp_plus = (int)((float)atk * percent);
	if( exp_plus > 999 )
	{
		exp_plus = 999 ;
	}
	return exp_plus ;
}
/// <summary>
/// Gain for the weapon the character has equipped.
/// </summary>
private int get_equ_wep_next_exp( GameLib app , int chr )
{
	int atk = get_equ_wep_atk( app , chr , 3 , 0 , 0 );
	
	return get_wep_next_exp( atk );
}
/// <summary>
/// Same, using the attack that get_equ_wep_atk2 returns for add_lv.
/// </summary>
private int get_equ_wep_next_exp( GameLib app , int chr , int add_lv )
{
	int atk = get_equ_wep_atk2( app , chr , 3 , add_lv , 0 );
	
	return get_wep_next_exp( atk );
}
/// <summary>
/// Gain for a held weapon, by list index.
/// </summary>
private int get_have_wep_next_exp( GameLib app , int list_idx )
{
	int atk = get_have_wep_atk( app , list_idx , 3 );
	
	return get_wep_next_exp( atk );
}
private int get_have_wep_next_exp( GameLib app , int list_idx , int add_lv )
{
	int atk = get_have_wep_atk( app , list_idx , 3 , add_lv );
	
	return get_wep_next_exp( atk );
}

/// <summary>
/// Maps list_idx to a weapon: 156 and up reads scr_hensu from 1738, 150..155 from 1732, and lower
/// values use the second byte of the held-item entry. In mode 1 it returns true once weapon
/// parameter 1 is 999 or more; in any other mode it returns false.
/// </summary>
private bool chk_wep_lv_max( GameLib app , int list_idx , int mode ) 
{
	int item ;
	bool ret = false ;
	
	if( list_idx >= 156 ){
		item = app.scr_hensu[ 1738 + (list_idx - 156) ];
	}else	if( list_idx >= 150 ){
		item = app.scr_hensu[ 1732 + (list_idx - 150) ];
	}else{
		//アイテム
		item = (short)(app.scr_hensu[ 1750 + list_idx ] >> 8 & 255) ;
	}

	if( mode == 1 )
	{
		//武器熟練度
		if( get_wep_param( app , item , 1 ) >= 999){
			ret = true ;
		}
	}
	else if( mode >= 2 && mode <= 5 )
	{
		//スキル系
	}
	
	return ret ;
}

/// <summary>
/// Checks whether a weapon has a usable skill slot with level at least lv. slot_type 0 accepts any
/// real skill, while another value needs that exact skill. With duplicate 0, skills that
/// sel_list_idx already has (chk_have_wep_slot) don't count.
/// </summary>
private bool chk_wep_slot_lv( GameLib app , int list_idx , int slot_type , int lv , int sel_list_idx , int duplicate = 0 )
{
	//装備可能かどうか
	
	//装備効果量
	int	i , j , item , k ;
	bool ret = false ;
		
	if( list_idx >= 156 ){
		item = app.scr_hensu[ 1738 + (list_idx - 156) ];
	}else if( list_idx >= 150 ){
		item = app.scr_hensu[ 1732 + (list_idx - 150) ];
	}else{
		//アイテム
		item = (short)(app.scr_hensu[ 1750 + list_idx ] >> 8 & 255) ;
	}
	if( slot_type == 0 )
	{
		for( i = 0 ; i < 4 ; ++i )
		{
			j = get_wep_param( app , item , 10 + i ) ;
			// With slot_type 0, the loop stops at the first qualifying skill that is not already
			// held. Held ones reset ret and the search continues.
			if( j > 0 && j != KEY_DIR_31
				&& get_wep_param( app , item , 2 + i ) >= lv ) {
				ret = true ;
				if(chk_have_wep_slot( app , sel_list_idx , j ) && duplicate==0 ){
					ret = false ;
				}else{
					break;
				}
			}
		}
	}else{
		for( i = 0 ; i < 4 ; ++i )
		{
			if( get_wep_param( app , item , 10 + i ) == slot_type
				&& get_wep_param( app , item , 2 + i ) >= lv )
			{
				ret = true ;
				break;
			}
		}
		if( ret && chk_have_wep_slot( app , sel_list_idx , slot_type ) && duplicate==0) {
			ret = false ;
		}
	}
	// Even when duplicates are allowed, the weapon is rejected when each of its skills is already
	// held by sel_list_idx and has cap 25.
	if( ret && duplicate != 0 )
	{
		k = 0 ;
		for( i = 0 ; i < 4 ; ++i )
		{
			j = get_wep_param( app , item , 10 + i ) ;
			if( j > 0 && j != KEY_DIR_31 )
			{
				if( !chk_have_wep_slot( app , sel_list_idx , j ) ||
				wep_option_lv_max( app , j ) != 25 )
				{
					k = 1 ;
				}
			}
		}
		if( k == 0 )
		{
			ret = false ;
		}
	}
	return ret ;
}

/// <summary>
/// Held-weapon capacity: 100 plus 10 per item 567 held, capped at 150. For example, 3 held gives
/// 130 and 6 held gives 150.
/// </summary>
private int get_now_wep_have_max( GameLib app )
{
	int num = 100 ;
	
	//スロット増設装置を所持しているか
	num += get_have_item_num( app , 567 , 0 , 0 ) * 10 ;
	if( num > 150 ){ num = 150 ; }
	
	return num ;
}

/// <summary>
/// With the table's chance, puts a preset effect into data slot 0 and returns 1; otherwise it
/// returns 0. data holds id/level pairs, item_no must be 100..219, and mode 0 needs at least 8
/// entries.
/// </summary>
private int wep_yusen_option_set( GameLib app , int item_no , short[] data , int mode = 0 )
{
	//特殊攻撃武器価格計算優先設定受け取り／ データは effect[2]
	int	i /* ワーク */;
	int	bonus_flg = 0 ;
	
	item_no -= 100 ;
	
	if( wep_yusen_kouka_tbl[item_no][0] != -1
		&& (srnd(app) % 100 ) < wep_yusen_kouka_tbl[item_no][1] )
	{
		//スロットを移動して開ける
		if( mode == 0 ) {
			// Shifts pairs 0..2 up one slot, working from the back so nothing is overwritten
			// before it is copied; the old pair 3 is dropped. Other modes overwrite slot 0 in
			// place.
			for( i = 2 ; i >= 0 ; --i )
			{
				//i 2の情報をスロットi+1へ移動させる
				data[(i+1)*2]		= data[i*2] ;
				data[(i+1)*2 + 1]	= data[i*2 + 1] ;
			}
		}
		//空いてる場所に 防御属性
		data[0]		= wep_yusen_kouka_tbl[item_no][0] ;
		// Amount is srnd % column 3 plus column 2; for example, base 10 and range 5 give 10..14
		// when srnd is non-negative.
		data[1]		= (short)(srnd(app) % wep_yusen_kouka_tbl[item_no][3] + wep_yusen_kouka_tbl[item_no][2]) ;
		
		bonus_flg = 1 ;
	}
	return bonus_flg ;
}

/// <summary>
/// Skill level cap: 25 for skills 22, 7, 8 and 21, and 100 for all others.
/// </summary>
private int wep_option_lv_max( GameLib app , int slot_type ) 
{
	//スキルの最大値取得
	int lv_max = 100;
	
	//スキルの最大値を取得
	if( slot_type == 22 /*ジャマー*/ || slot_type == 7 /*封魔吸収*/
		|| slot_type == 8 /*特殊封印*/ || slot_type == 21 /*撹乱吸収*/)
	{
		lv_max = 25 ;
	}
	return lv_max ;
}

/// <summary>
/// Returns parameter 15 of the weapon in scr_hensu[1733] plus 106. It applies only to character 1,
/// the character in scr_hensu[3459], or anyone when scr_hensu[3460] is 9999; otherwise, or when the
/// parameter is -1, it returns -1.
/// </summary>
private int get_bskill_num( GameLib app , int chr )
{
	int ret = -1 ;
	//バッドスキル
	if( chr == 1 || app.scr_hensu[3459] == chr || app.scr_hensu[3460] == 9999 )
	{
		ret = get_wep_param( app , app.scr_hensu[1733] , 15) ;
	}
	//数値補正
	if( ret != -1 )
	{
		ret = ret + 106 ;
	}
	return ret ;
}

/// <summary>
/// Same condition as get_bskill_num, but returns parameter 14, with -1 turned into 0.
/// </summary>
private int get_bskill_lv( GameLib app , int chr )
{
	int ret = -1 ;
	//バッドスキル
	if( chr == 1 || app.scr_hensu[3459] == chr || app.scr_hensu[3460] == 9999 )
	{
		ret = get_wep_param( app , app.scr_hensu[1733] , 14) ;
	}
	if( ret == -1 )
	{
		ret = 0 ;
	}
	return ret ;
}


/// <summary>
/// Picks a random bad skill from the rank row and subtracts 106 to make it zero-based, the reverse
/// of get_bskill_num's +106. For example, entry 113 becomes 7.
/// </summary>
private int set_wep_bskill( GameLib app , int item_no )
{
	int bs_t = weapon_rank_tbl[item_no-100] ;
	int	bs ;

	int [][]bs_tbl = new int[][]{ new int[]{106,107,108,109,110} , new int[]{111,112,113,114} , new int[]{115,116,117,118} , new int[]{119,KEY_ALL_WORK_IDX,121,122,123} };
	// Ranks 0..2 use row 0 and 3..5 use row 1; any other value, negative ones included, uses row
	// 2.
	if( bs_t >= 0 && bs_t < 3 ){
		bs = 0 ;
	}else if( bs_t >= 0 && bs_t < 6 ){
		bs = 1 ;
	}else{
		bs = 2 ;
	}
	bs = bs_tbl[bs][srnd(app)%bs_tbl[bs].Length] - 106 ;
	return bs ;
}

/// <summary>
/// Starts a page flick only when no flick is moving. It returns 0 for no action, 1 when a flick
/// started or is still running, 2 for a forward flick on the last page (sel == max), and 3 for a
/// back flick on the first page.
/// </summary>
private int menu_flick_chk( GameLib app , int sel , int max )
{
	//開始フリック
	
	int ret = 0 ;
	if( app.menu_pos_spd_x == 0 ) {
		int type;
		
		type = drag_ctrl( 0, out _, out _, out _, out _, out _, true , 15 , 6 );
	
		// Drag types 0 and 19 stop the motion. Types 10..13 flick forward (speed -1) and 2..5
		// flick back (speed +1).
		if( type == 0 || type == 19 ) {
			//動きストップ
			app.menu_pos_add_x = 0 ;
	   	}else{
			if( max > 0 ) {
				if( type >= 10 && type <= 13 ) {
					if( sel == max ) {
						ret = 2 ;
					} else {
						app.menu_pos_add_x = 0 ;
						app.menu_pos_spd_x = -1 ;
						ret = 1;
					}
				} else if ( type >= 2 && type <= 5 ) {
					if( sel == 0 ) {
						ret = 3 ;
					} else {
						app.menu_pos_add_x = 0 ;
						app.menu_pos_spd_x = 1 ;
						ret = 1 ;
					}
				}
			}
	   	}
	}else{
		ret = 1;
	}
	return ret ;
}

/// <summary>
/// Advances the current flick one frame and returns 1 when it lands, after shifting sel by the page
/// step.
/// </summary>
private int menu_flick_ctrl( GameLib app , ref int sel , int add , int mode = 0 )
{

	int ret = 0 ;
	
	if( app.battle_flg ){
		mode = 1 ;
	}
	
	//指の動きで動かす
	if( app.menu_pos_spd_x != 0 ){
		// px is the remaining distance to a full 960-pixel page. Mode 0 moves 85% of it, capped at
		// ±100: from px -960 the step is -100, and so on. Battle or mode 1 moves the full distance
		// and lands next frame.
		int px = (960 * app.menu_pos_spd_x - app.menu_pos_add_x) ;
		int pxx = px * 85 / 100 ;
		
		if( mode != 0 ){
			pxx = px ;
			app.not_flip_cnt = 2 ;
		}else if( pxx > 100 ) {
			pxx = 100 ;
		}else if ( pxx < -100 ) {
			pxx = -100 ;
		}
		
		app.menu_pos_add_x += pxx ;
		
		// Lands when less than 10 pixels remain; a speed of -1 with add 1 raises sel by 1.
		if( app.menu_pos_spd_x < 0 && px > -10 || app.menu_pos_spd_x > 0 && px < 10 ) {
			sel = sel - (short)(app.menu_pos_spd_x * add) ;
			app.menu_pos_add_x = 0 ;
			app.menu_pos_spd_x = 0 ;
			ret = 1 ;
		}
	}
	return ret ;
}

/// <summary>
/// Starts an animated jump to page jump_idx, whose index is jump_idx * disp_max * page (for
/// example, 2 * 6 * 1 = 12). A target past idx_start moves like a forward flick, and a non-zero
/// loop reverses both directions.
/// </summary>
private void menu_flick_set( GameLib app , int jump_idx , int idx_start , int disp_max , int loop , int page = 1 )
{
	app.menu_flick_jump_idx = jump_idx * disp_max * page ;
	if( app.menu_flick_jump_idx > idx_start ) {
		if( loop == 0 ) {
			app.menu_pos_add_x = 0 ;
			app.menu_pos_spd_x = -1 ;
		} else {
			app.menu_pos_add_x = 0 ;
			app.menu_pos_spd_x = 1 ;
		}
	} else {
		if( loop == 0 ) {
			app.menu_pos_add_x = 0 ;
			app.menu_pos_spd_x = 1 ;
		} else {
			app.menu_pos_add_x = 0 ;
			app.menu_pos_spd_x = -1 ;
		}
	}
	
}


private void menu_flick_init( GameLib app )
{
	app.menu_pos_add_x = 0 ;//タイトルX座標
	app.menu_pos_spd_x = 0 ;	//スクロール方向
	app.menu_flick_jump_idx = -1 ;
	app.menu_flick_jump_csr = -1 ;
}

private void draw_menu_back( GameLib app )
{
	// 480 is half the 960-pixel width, so pattern 1503 is centred horizontally.
	draw_ptn( app , 1503 , 480 - (get_ptn_width( app , 1503 ) / 2) , -18 ) ;
	
}

private void title_menu_back( GameLib app )
{
	// Draws the back only while menu_act_time is non-zero or the title menu has not ended.
	if( app.menu_act_time != 0 || app.title_menu_end_flg == 0 ) {
		draw_menu_back( app ) ;
	}
}

private void title_menu_back_end( GameLib app )
{
}

//!< セーブ画面の行 e (0..selEqu-1) のセーブ番号: 0-2 はそのまま, 3 は 4 (sys_save[4] は 4 を 3 と記録する), 4 は 3 (自動セーブ, ロードだけ)
private int save_menu_no_get( int e )
{
	if( e < 3 ) {
		return e ;
	}
	return ( e == 3 ) ? 4 : 3 ;
}

//!< セーブ / ロード画面 (title_jump 0 以外はタイトルからのロード、空いた行は新しいゲーム)。行はキー 14 から、確認は 0: はい 1: いいえ
private void menu_save_ctrl( GameLib app )
{
	// Rows: selEqu (5 after menu_save_init) from the title, or 4 from the menu, so the autosave
	// row appears only at the title.
	int max = ( app.title_jump != 0 ) ? app.selEqu : 4 ;
	int sel_flg = 0 ;

	if( app.dialogFlg != 0 ) {
		dialog_ctrl( app ) ;
		return ;
	}
	//!< タイトルからのときはメニューに積まれていないので戻るキーもここで見る
	//!< 戻るボタンはソフトキー1 (onKeyEventBack が backKeyChk を渡す; 抜けるときに消す)
	if( app.title_jump != 0 ) {
		backKeyChk = _KEY_DIR_SOFT1 ;
	}
	if( app.title_jump != 0 && ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
		snd_req_sub( app, KEY_DIR_11, 1 ) ;
		menu_save_ret( app ) ;
		return ;
	}
	if( app.genCnt == 0 ) {
		// Touch row keys are read only while none of the joyCnt bits in 0x8C9 are held. Tapping
		// the highlighted row selects it, and tapping another row only moves the cursor.
		if( ( app.joyCnt & 0x8C9L ) == 0 && ( app.joyTrg & ( 0x1fL << 14 ) ) != 0 ) {
			int idx = get_sc_key_idx( app.joyTrg & ( 0x1fL << 14 ) ) ;
			if( idx == app.menu_csr ) {
				sel_flg = 1 ;
			} else if( idx >= 0 && idx < max ) {
				snd_req_sub( app, KEY_DIR_10, 1 ) ;
				app.menu_csr = idx ;
			}
		} else if( ( app.joyCnt & 1 ) != 0 && app.menu_csr > 0 ) {
			snd_req_sub( app, KEY_DIR_10, 1 ) ;
			app.menu_csr-- ;
		} else if( ( app.joyCnt & 8 ) != 0 && app.menu_csr < max - 1 ) {
			snd_req_sub( app, KEY_DIR_10, 1 ) ;
			app.menu_csr++ ;
		}
		if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || sel_flg != 0 ) {
			snd_req_sub( app, KEY_DIR_11, 1 ) ;
			app.selAsk = 0 ;
			app.genCnt = 1 ;
		}
	} else {
		// Confirmation touch keys map to answer 0 or 1. The joyCnt bits in 0xC9 toggle the answer
		// with (selAsk + 1) & 1.
		if( ( app.joyCnt & 0x8C9L ) == 0 && ( app.joyTrg & 0xC000L ) != 0 ) {
			int idx = get_sc_key_idx( app.joyTrg & 0xC000L ) ;
			if( idx == app.selAsk ) {
				sel_flg = 1 ;
			} else {
				snd_req_sub( app, KEY_DIR_10, 1 ) ;
				app.selAsk = idx ;
			}
		} else if( ( app.joyCnt & 0xC9L ) != 0 ) {
			snd_req_sub( app, KEY_DIR_10, 1 ) ;
			app.selAsk = ( app.selAsk + 1 ) & 1 ;
		}
		if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || sel_flg != 0 ) {
			snd_req_sub( app, KEY_DIR_11, 1 ) ;
			app.genCnt = 0 ;
			if( app.selAsk == 0 ) {
				int no = save_menu_no_get( app.menu_csr ) ;
				if( app.title_jump != 0 ) {
					//!< データのある行はロードしてフィールドへ、空いた行は新しいゲームの名前入力へ (タイトルでセーブが無いときと同じ)
					bool load_flg = ( app.sav_tmp_dat[ no ][ 0 ] != 0 ) ;
					if( load_flg ) {
						game_load( app, no ) ;
					}
					app.title_jump = 0 ;
					backKeyChk = 0 ;
					app.sftKeyChg = 0 ;
					app.sftKeyChg2 = 0 ;
					app.mnuFlg = 0 ;
					kill_menu_all() ;
					app.gamPha = load_flg ? KEY_DIR_SC_DN : KEY_DIR_25 ;
				} else {
					//!< セーブして控え (スロット 3) も取る
					long use_time = now_get_game_time( app ) ;
					int res = game_save( app, use_time, no ) ;
					// The same play time is written to the chosen slot and to slot 3.
					// save_item_make then refreshes the row data; a result of 0 or less opens the
					// error dialog.
					game_save( app, use_time, 3 ) ;
					save_item_make( app ) ;
					if( res > 0 ) {
						requestNotifySaveNow( app, true ) ;
					} else {
						app.dialogFlg = 2 ;
						dialog( app, sysFile.err_msg ?? "" ) ;
					}
				}
			}
		}
	}
}

//!< セーブ / ロード画面の描画: 行ごとにレベルとプレイ時間 (save_item_make の sav_tmp_dat)
private void menu_save_draw( GameLib app )
{
	int max = ( app.title_jump != 0 ) ? app.selEqu : 4 ;
	int x = KEY_DIR_18 ;
	int y = 80 ;

	if( app.title_jump != 0 ) {
		draw_menu_back( app ) ;
	}
	menu_title_draw( app, KEY_DIR_4, 0, app.menu_title, 521 ) ;
	setFont( 0, 20 ) ;
	for( int e = 0 ; e < max ; e++ ) {
		int no = save_menu_no_get( e ) ;
		// Entries 1, 2 and 3 are read as the time and level fields; entry 0 non-zero means the
		// slot has data.
		int[] dat = app.sav_tmp_dat[ no ] ;
		int ey = y + e * 92 ;
		bool cur = ( e == app.menu_csr ) ;
		window_draw( app, x, ey, 896, 84, cur ? 16384 : 1, 0, 100 ) ;
		__setColor( app, cur ? 0xffff00 : 0xffffff ) ;
		draw_kazu_str_sub( app, e + 1, 1, x + 40, ey + 30, 0, 8, 10 ) ;
		if( dat[ 0 ] != 0 ) {
			//!< 名前, レベル, 時間:分
			drawString_sub( app, sav_tmp_name[ no ], x + 100, ey + 30, 8 ) ;
			draw_kazu_str_sub( app, dat[ 3 ], 1, x + 300, ey + 30, 0, 8, 10 ) ;
			draw_kazu_str_sub( app, dat[ 1 ], 1, x + 700, ey + 30, 0, 8, 10 ) ;
			drawString_sub( app, ":", x + 712, ey + 30, 8 ) ;
			draw_kazu_str_sub( app, dat[ 2 ], 2, x + 760, ey + 30, 0, 8, 10 ) ;
		}
		if( app.genCnt == 0 && app.dialogFlg == 0 ) {
			// Registers the row touch keys that menu_save_ctrl reads, but only while no
			// confirmation or dialog is open.
			sys_key_req( 14 + e, x, ey, 896, 84, 1, 2 ) ;
		}
	}
	__setColor( app, 0xffffff ) ;
	if( app.genCnt != 0 ) {
		// Uses answer set 4 when the table has it, otherwise null.
		string[] ans = ( menu_sel_ans_str_tbl != null && menu_sel_ans_str_tbl.Length > 4 ) ? menu_sel_ans_str_tbl[ 4 ] : null ;
		// Dims the screen with semi-transparent black behind the yes/no window.
		fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 ) ;
		sel_window_draw( app, 146, 140, new string[] { app.menu_title }, ans, 2, app.selAsk, 14, 0, 0 ) ;
	}
	dialog_draw( app ) ;
}

//!< 戻る: 確認中は確認を閉じる。タイトルからならタイトルへ、メニューからなら元のカーソルに戻して閉じる
private void menu_save_ret( GameLib app )
{
	if( app.genCnt != 0 ) {
		app.genCnt = 0 ;
		return ;
	}
	app.sys_menu_pha = 0 ;
	if( app.title_jump != 0 ) {
		app.title_jump = 0 ;
		backKeyChk = 0 ;
		app.sftKeyChg = 0 ;
		app.gamPha = app.bk_gamPha ;
	} else {
		// Restores the selection state that menu_save_init stored in the bk_ fields.
		sel_ctrl_sub_init( app, app.bk_selVec, app.bk_selNum, app.bk_selMax, app.bk_selXlen, app.bk_selLoopMode ) ;
		app.sub_cock_draw_cancel_flg = 0 ;
		//!< メニューの見出しに戻す (フィールドのメニューを開くときの見出し, gameSystem.Player3D.cs)
		app.menu_title = japan ? "メニュー" : "Menu" ;
		kill_menu() ;
	}
}

private void menu_save_init( GameLib app )
{
	//スキームからウィンドウ表示で複数シーンで利用されるため、まとめる
	app.sftKeyChg = 3;
	
	// Snapshot of the selection state, restored by menu_save_ret when the menu closes.
	app.bk_selNum = app.selNum ;
	app.bk_selVec = app.selVec ;
	app.bk_selMax = (int)app.selMax ;
	app.bk_selXlen = app.selXlen ;
	app.bk_selLoopMode = app.selLoopMode ;
	
	app.selSys = 0;
	
	// The cursor starts on the row recorded in sys_save[4].
	app.menu_csr = app.sys_save[ 4 ] ;
	app.menu_idx_start = app.menu_csr ;
	
	//アイテムセット
	save_item_make( app );
	
	if(app.title_jump==0)
	{
		// From the menu, the screen is pushed as a stacked menu. From the title, no menu is pushed
		// and only the game phase changes.
		add_menu( new Delegate(menu_save_ctrl) , new Delegate(menu_save_draw) , new Delegate( menu_save_ret ) );
		app.sub_cock_draw_cancel_flg = 1 ;
		
		//知人に教えるでは動画の読み込みを防止する
		app.save_admob_req_flg = 0 ;
	}
	else
	{
		app.sftKeyChg2	= 0 ;
		app.gamPha		= KEY_DIR_11 ;
	}
	if( app.clr_save_flg != 0 )
	{
		// Clear and trial saves replace soft key mode 3 with 9.
		app.sftKeyChg = 9;
		app.sftKeyChg2 = 0 ;
	}
	if( app.taiken_save_flg != 0 )
	{
		//技傾倒セーブに移行
		app.sftKeyChg = 9;
		app.sftKeyChg2 = 0 ;
	}
	
	app.genCnt				= 0 ;
	app.genFlg				= 0 ;
	app.selGrp				= 1 ;
	
	app.selEqu				= 3 ;
	app.selEqu = 5 ;
	// Keeps the restored cursor within the rows.
	if( app.menu_csr >= app.selEqu )
	{
		app.menu_csr = 0 ;
	}
	app.menu_title			= RENTALIN.TEXT.no9781 ;
	
	menu_flick_init( app ) ;
	page_window_touch_init( app );
	app.sys_menu_pha		= KEY_DIR_11 ;
}
}
