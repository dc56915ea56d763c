/*
 * Draws the main field menu and its status panels, finds quests by their flag state, works out a
 * skill's speed cost, and moves characters across two kinds of special floor tile. One kind sends
 * a character one 60-pixel cell in a direction fixed by the tile; the other keeps the character
 * going in its current facing until something blocks it. Both floor routines share two tracking
 * slots (mov_yuka_chk_chr with its per-slot vectors mov_yuka_x/mov_yuka_y). mov_yuka_chk_init puts
 * the player in slot 0, the ctrl helpers fill and empty slots, and the per-slot checks act only on
 * a tracked character at rest. They write that slot's vector and move the character's
 * gchr_object_x/gchr_object_y target on by it.
 */
using UnityEngine;
using uGUI;

public partial class gameSystem {
	/// <summary>
	/// In the shown code this is only read: when nonzero, the highlight and colour scaling leave
	/// the selected grid icon and go to the extra button drawn under the grid.
	/// </summary>
	int twitter_button_flg;

	//
	private short[][] MyukaTbl=new short[][]{
	new short[]{-1,3,1},//"​ｸﾞﾗﾌｨｯｸ無し"
	new short[]{-1,1,1},
	new short[]{-1,2,1},
	new short[]{-1,1,2},//[5]
	new short[]{-1,3,1},
	new short[]{0,3,1},//"（街ダンジョン　扉には無し＞境界線　あり/あり"
	new short[]{-1,3,1},
	new short[]{0,3,1},//"（街ダンジョン　扉には無し＞境界線　あり/あり"
	new short[]{-1,1,1},
	new short[]{-1,1,1},// "グラ"
	new short[]{-1,3,1},//[10]
	new short[]{4,3,1},//"（細かい氷　グラ"
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{14,3,1},//"飛行機城入り口"
	new short[]{-1,3,1},//[15]
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,2,1},//"火山　グラ"
	new short[]{-1,2,1},// "グラ"
	new short[]{-1,3,1},//[20]
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},//[25]（世界地図ちょっと左
	new short[]{-1,3,1},
	new short[]{-1,3,1},//（世界地図ちょっと右
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},//[30]（世界地図ちょっと下
	new short[]{30,3,1},//"（グラ　エフェクトあり　右上がり1段の壁（世界地図：幽霊城"
	new short[]{30,3,1},//"（グラ　エフェクトあり　右上がり1段の壁（世界地図：幽霊城"
	new short[]{-1,1,1},//[33]
	new short[]{-1,1,1},
	new short[]{-1,1,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},//[38]
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{30,3,1},//"（グラ　エフェクトあり　右上がり1段の壁（世界地図：幽霊城"
	new short[]{54,3,1},//"マリアベル屋敷"
	new short[]{-1,3,1},//[47]
	new short[]{-1,1,1},
	new short[]{-1,1,1},
	new short[]{30,2,1},//"魔城　緑の壁　グラ"
	new short[]{30,2,1},//"エフェクトあり"
	new short[]{-1,2,1},
	new short[]{-1,1,1},//"魔城　　塔　グラ"
	new short[]{-1,2,1},//"エフェクトあり"
	new short[]{30,2,1},//"（グラ　エフェクトあり　右上がり1段の壁（世界地図：幽霊城"
	new short[]{-1,3,1},
	new short[]{-1,3,1},//[57]
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,1,1},//[69]
	new short[]{-1,1,1},
	new short[]{-1,3,1},//[71]
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,1,2},//[75]
	new short[]{-1,2,2},
	new short[]{-1,2,2},
	new short[]{-1,2,2},
	new short[]{-1,2,1},
	new short[]{-1,2,1},//[80]
	new short[]{-1,2,1},
	new short[]{-1,3,1},
	new short[]{-1,1,1},
	new short[]{-1,3,1},
	new short[]{-1,2,2},//[85]
	new short[]{-1,1,1},
	new short[]{-1,1,1},
	new short[]{-1,2,1},
	new short[]{-1,2,1},
	new short[]{-1,2,1},//[90]
	new short[]{-1,2,1},
	new short[]{-1,2,1},
	new short[]{-1,3,2},
	new short[]{-1,3,1},
	new short[]{-1,3,1},//[95]
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},//[100]
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},
	new short[]{-1,3,1},//[105]
	new short[]{-1,3,1},
	};
	//
	private short[][] KyukaTbl=new short[][]{
	new short[]{-1,4},//"通常大地マップ"
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[5]
	new short[]{-1,4},
	new short[]{-1,4},//"（つるつる床　鉄なし"
	new short[]{68,4},//"（つるつる床　鉄あり"
	new short[]{-1,4},//"（つるつる床　鉄なし"
	new short[]{-1,4},
	new short[]{-1,4},//[10]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{8,4},//"飛行機城入り口"
	new short[]{-1,4},//[15]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[20]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[25]（世界地図ちょっと左
	new short[]{-1,4},
	new short[]{-1,4},//（世界地図ちょっと右
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[30]（世界地図ちょっと下
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[35]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//マリアベル屋敷
	new short[]{-1,4},//"ブラムバーグ巨大ビルの上"
	new short[]{-1,4},//[40]
	new short[]{-1,4},
	new short[]{54,4},//"ブラムバーグの中"
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[45]
	new short[]{-1,4},
	new short[]{-1,4},//マリアベル屋敷
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[50]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[55]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[60]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[65]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[69]
	new short[]{-1,4},
	new short[]{93,4},//"碧き星"//[71]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[87]
	new short[]{-1,4},
	new short[]{-1,4},//[89]
	new short[]{-1,4},
	new short[]{-1,4},//[91]
	new short[]{-1,4},
	new short[]{-1,4},//[93]
	new short[]{-1,4},
	new short[]{-1,4},//[95]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[99]
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},
	new short[]{-1,4},//[104]
	new short[]{-1,4},//[105]
	};
	//
	private sbyte[][] chr_soubi_wep_tbl=new sbyte[][]{
	new sbyte[]{1,2,0},
	new sbyte[]{3,4,0},
	new sbyte[]{5,6,0},
	new sbyte[]{7,8,0},
	new sbyte[]{9,10,0},
	new sbyte[]{0,0,0},
	new sbyte[]{0,0,0},
	new sbyte[]{0,0,0},
	new sbyte[]{0,0,0},
	new sbyte[]{0,0,0},
	new sbyte[]{11,12,0},
	new sbyte[]{13,14,15},
	new sbyte[]{16,17,18},
	new sbyte[]{19,20,21},
	new sbyte[]{22,23,24},
	new sbyte[]{25,26,27},
	new sbyte[]{28,29,0},
	new sbyte[]{30,31,0},
	new sbyte[]{0,0,0}};
	//
	private short[][] quest_narabi_tbl=new short[][]{
		new short[]{2,3,4,15,13,11,12,40,41,39,46,45,44,42,43,38,14,7,37,35,36,2501,33,34,25,26,28,2502,94,90,76,92,97,2503,32,31,30,80,57,47,98,2504,101,128,127,133,131,134,132,130,135,139,137,140,141,136,138,142,143,144,129,126,124,148,149,145,147,146,120,121,122,119,116,115,113,177,120,99,104,109,111,166,118,114,112,164,169,167,172,163,150,158,162,151,103,163,155,157},
		new short[]{103,155,157},
	};
	//
	private void  menu_main_draw(GameLib app ,int mode ,int flg ){
		// Draws the menu background and then one of two layouts: a twelve-icon grid, or, when
		// show_chr_sel is set, a full-screen choice window. Then come the time/gold strip, the
		// party status panel and the battle confirm window, each by its own flags. All queued 2D
		// requests are issued last.
		int i=0,j,dat,xx,yy,tmp=0;
		int ii,jj;
		// Vertical offset of the grid window; icon rows and the extra button are placed relative
		// to yy+yoff.
		int yoff=0x50;
		//----------
		int[] men_idx_tbl={-1,0,1,-1,-1,33,3,-1,-1,-1,25,-1};
		// Percent of the way each icon has moved toward the gather point, indexed by
		// -menu_act_time: 0, 5, 25, 40, 60, then 100.
		int[] cel_ofsz_idx={0,5,25,40,0x3c,100,100};
		// Twelve (x, y) pairs, one per icon: six across the top row (y 0x2c or 0x18) and six
		// across the bottom row (y 0xc2 or 0xd6), x from 110 to 752.
		int[] cel_ofsz_tbl={
		  110,0x2c,238,0x18,368,0x18,496,0x18,624,0x18,752,0x2c
		 	,110,0x0c2,238,0x0d6,368,0x0d6,496,0x0d6,624,0x0d6,752,0x0c2
		};
		//----------
		int yj_ofsz=0;
		int yj_ofsy=0;
		int yj_zm=1;
		int ss=0;
		ss=0;
		//----------
		int mnu_pt,cnt,sy=0,ey=0;
		//----
		draw_menu_back(app);
		xx=yy=0;
		// When any of the bits 0x00082010 is set in flg, neither the grid nor the choice window is
		// drawn.
		if ((flg&0x00082010)==0){
			if (app.show_chr_sel==0){
				ss=0;
				ey=ss * 4;
				if (ey > 84) ey=84;
				window_draw(app, xx+32+0, yy+yoff, 896, 402, 1, 0, 100);		//ｳｨﾝﾄﾞｳの描画
				menu_title_draw(app, xx+18+0, (yy+yoff)-80, null, 0x0212);
				// Walks icons from 11 down to 0; dat indexes cel_ofsz_tbl pairs, fld_menu_idx_tbl
				// and the lock check alike.
				for (dat=11;dat>=0;dat--) {
					jj=xx+cel_ofsz_tbl[dat*2+0];
					ii=yy+yoff+cel_ofsz_tbl[dat*2+1];
					// While menu_act_time is negative, each icon is pulled toward (xx+448,
					// yy+yoff+70) by the table percent; e.g. icon 0 at time -2 (25%): x 110 +
					// (338*25)/100 = 194, y 124 + (26*25)/100 = 130. Both branches apply this same
					// interpolation.
					if (app.menu_act_time<0){
						if ((dat%4)<2){
							jj+=(((xx+448-jj)*cel_ofsz_idx[app.menu_act_time*-1])/100);
							ii+=(((yy+yoff+70-ii)*cel_ofsz_idx[app.menu_act_time*-1])/100);
						} else {
							jj+=(((xx+448-jj)*cel_ofsz_idx[app.menu_act_time*-1])/100);
							ii+=(((yy+yoff+70-ii)*cel_ofsz_idx[app.menu_act_time*-1])/100);
						}
					}
					// j is the brightness percent handed to the icon draw: 100 normally, or
					// icade_col_par_get() for the selected icon when the menu is settled and
					// sys_save[0x1f] is set.
					j=100;
					if (dat==app.selMnu ){
						mnu_pt=0;
						sy=0;
						if ((app.menu_act_time==0)&&(app.sys_save[0x1f]!=0)
						&&(twitter_button_flg==0)&&(twitter_req_stat==0)){
							j=icade_col_par_get();
							mnu_pt=0x4000;
							sy=0;
							__setColor(app, 0xfff100);
						}
					} else {
						__setColor(app, 0xffffff);
					}
					// Locked icons (slot 11 under crack_flg, or any slot main_menu_lock_chk
					// rejects) drop to 50; a selected locked icon is further scaled by the pulse
					// percent, e.g. 80 gives 50*80/100 = 40.
					if ((shared_data.crack_flg!=0 && dat==11) || main_menu_lock_chk(app, dat)==0){
						j=0x32;
						if ((dat==app.selMnu )&&(app.sys_save[0x1f]!=0)
						&&(twitter_button_flg==0)&&(twitter_req_stat==0)){
							j=((j*(icade_col_par_get()))/100);
						}
					}
					// Key id for the icon's touch area, 0x0e+dat or 0x14+dat; the checks below
					// force 0 during a dialog, animation, pending request, battle confirm or
					// special job menu, which disables input.
					cnt=(app.show_chr_sel!=0) ?(0x14+dat):(0x0e+dat);
					if (app.dialogFlg!=0 || app.menu_act_time!=0){
						cnt=0;
					}
					if (twitter_req_stat!=0){
						cnt=0;
					}
					if (app.menu_btl_flg!=0 || app.menu_spe_job_flg!=0){
						cnt=0;
					}
					draw_menu_icon_button(app, fld_menu_idx_tbl[dat] ,jj ,ii ,100 ,cnt ,100 ,j ,screen_ofx ,screen_ofy ,0 ,0);
					// yj_ofsz and yj_ofsy are still 0 inside the loop, so the key area starts at
					// jj-21, ii.
					if (cnt!=0){
						sys_key_req(cnt ,jj+yj_ofsz+0x31-70 ,ii+yj_ofsy ,0x8c ,100 ,1 ,2);
					}
					// Slot 2 gets a bouncing marker while farm_syuukaku_chk reports something;
					// (sysTim/6)%8 steps through pic_ofs every 6 ticks, a full bob of -2..+2
					// pixels every 48 ticks.
					if ((dat == 2) && (farm_syuukaku_chk(app) != 0)) {
						int[] pic_ofs={ 0, -1, -2, -1, 0, 1, 2, 1};
						draw_ptn_sub2(app, 551, jj - get_ptn_width(app,551) / 2, ii - (get_ptn_height(app,551)/2) + pic_ofs[ (app.sysTim / 6) % 8 ], 100, 100, 0, 100, j, 0, 0, 0, 0, 0, 0);
					}
					if ((dat == 8) && (rireki_trophy_chk(app) != 0)) {
						int[] pic_ofs={ 0, -1, -2, -1, 0, 1, 2, 1};
						draw_ptn_sub2(app, 551, jj - get_ptn_width(app,551) / 2, ii - (get_ptn_height(app,551)/2) + pic_ofs[ (app.sysTim / 6) % 8 ], 100, 100, 0, 100, j, 0, 0, 0, 0, 0, 0);
					}
				}
				// Extra button under the grid, shown only when sys_save[72] is set; with ss fixed
				// at 0, ey is 0 and the box sits at yy+yoff+342, 376 wide and 0x2e high.
				if (app.sys_save[72]!=0){
					dat=0x10;
					j=0;
					__setColor(app, 0xffffff);
					setShadowColor(app ,0);							//影色
					if ((twitter_button_flg!=0)&&(app.sys_save[0x1f]!=0)&&(twitter_req_stat==0)){
						__setColor(app, 0xffff00);
						dat|=0x4000;
						j=0;
					}
					ey=ss * 4;
					if (ey > 180) ey=180;
					yj_ofsz=yy+yoff+342+ey;
					yj_ofsy=0x2e;
					draw_win_cur_area(app, xx+32+260, yj_ofsz, 376, yj_ofsy, 0, 0, dat, j, 100, (app.menu_act_time!=0)?0:0x22);
					setFont(0, 0x14);
					// Text is centred at x+188 (half the 376 box width) and vertically by (0x2e -
					// font_size)/2.
					drawString_sub_key(app, RENTALIN.TEXT.no555, (xx+32+260)+(188), yj_ofsz+((yj_ofsy-font_size)/ 2), 9, (app.menu_act_time!=0)?0:0x22);
					setFont(0, 0x14);
				}
				j=100;
				if (app.player_max==1){
					j=0x32;
				}
			} else {
				// Choice-window layout; men_idx_tbl picks the question and answer strings for the
				// current menu slot, and the cursor key id becomes -1 while a dialog is open.
				window_draw(app, 0, 0, 960, 640, 0x20, 11, 100);
				sel_window_draw_sub(app ,8 ,205 ,menu_sel_str_tbl[men_idx_tbl[app.selMnu]] ,menu_sel_ans_str_tbl[men_idx_tbl[app.selMnu]] ,null ,app.player_max ,app.show_chr ,((app.dialogFlg!=0)?( - 1):(0x0e)) ,0 ,0 ,0, 0);
			}
		}
		// i and j are the two character indices passed to party_stat_draw, -1 meaning none; in
		// slot 1, i keeps show_chr only when selSys is 2 and sys_save[0x1f] is set, while j always
		// does.
		j=i=-1;
		if (app.show_chr_sel!=0){
			i=app.show_chr;
			if (app.selMnu==1){
				j=i;
				if ((app.selSys!=2)||(app.sys_save[0x1f]==0)){
					i=( - 1);
				}
			}
		}
		if (mode==0 && app.sub_cock_draw_cancel_flg==0){
			bool uguiMenuUnactiveFlag = true;
			// While a uGUI menu is active, the status panels are drawn only if that menu's
			// CockDrawFlag allows it.
			if (uGUI.uGUIMenu.ActiveFlag){
				fillRectRGB(0, 0, 1, 1, 0, 0, 1);
				uguiMenuUnactiveFlag = uGUI.uGUIMenu.CockDrawFlag;
			}
			if (uguiMenuUnactiveFlag){
				// The time/gold strip shows with the grid (no 0x10 in flg, no character select),
				// and always for menu slot 8.
				if (((flg&0x10)==0)&&(app.show_chr_sel==0) || (app.selMnu==8)){
					ey=ss * 4;
					if (ey > 200) ey=282;
					time_gold_draw(app, xx+0, yy+486);
				}
				if ((flg&0x00000010)==0){
					ey=ss * 4;
					if (ey > 106) ey=106;
					party_stat_draw(app ,i ,j ,0 ,0 ,ey ,yj_zm);
				} else {
					// With mnuFlg bits 0x2080 and no dialog, the highlighted character becomes
					// selUse, or 99 for item_use_mode 6 or 2.
					if ((((app.mnuFlg & 0x00002080)!=0) && (app.dialogFlg==0))){
						if ((app.item_use_mode==6)||(app.item_use_mode==2)){
							i=99;
						} else {
							i=app.selUse;
						}
					}
					// In the 0x10 case the panel is drawn only when mnuFlg has none of 0x10002080
					// and the slot is below 12 other than 5, or is 17 or 18.
					if ((app.mnuFlg&0x10002080)==0){
						if ((12 > app.selMnu)&&(app.selMnu!=5) || (app.selMnu==18 || app.selMnu==17)){
							party_stat_draw(app ,i ,j ,0 ,tmp ,0 ,yj_zm);
						}
					}
				}
			}
		}
		//
		if (app.menu_btl_flg!=0){
			// unchecked is needed because 0xb2000000 is above int.MaxValue; the full 960x640 fill
			// is drawn before the two-choice window from row 51.
			fillRectRGB(0, 0, 960, 640, ( unchecked((int)(0xb2000000))), 0, 1);
			sel_window_draw(app,8 ,205 ,menu_sel_str_tbl[51] ,menu_sel_ans_str_tbl[51] ,2 ,app.selAsk ,0x0e ,0 ,0);
		}
		// Runs on every path, after all drawing requests of this method have been queued.
		draw_2d_req_draw(app);
	}
    /// <summary>
    /// Returns an index into have_item_list, not a quest number, or -1. Entries of 9000 or more
    /// match in the first pass; otherwise quest flag 1 wins over 3, and 3 over 2. E.g. list {5,
    /// 9001} with scr_flg[405] != 1 returns 1.
    /// </summary>
    private short get_top_quest_no(GameLib app) {
        int i;
        short ret = -1;
        for (i = 0; i < app.have_item_list_max; i++) {
            // The >= 9000 test comes first so that large entries never index scr_flg at 400+value.
            if (app.have_item_list[i] >= 9000 || app.scr_flg[400 + (int) app.have_item_list[i]] == 1) {
                ret = (short) i;
                break;
            }
        }
        if (ret == -1) {
            for (i = 0; i < app.have_item_list_max; i++) {
                if (app.have_item_list[i] >= 9000 || app.scr_flg[400 + (int) app.have_item_list[i]] == 3) {
                    ret = (short) i;
                    break;
                }
            }
            if (ret == -1) {
                for (i = 0; i < app.have_item_list_max; i++) {
                    if (app.have_item_list[i] >= 9000 || app.scr_flg[400 + (int) app.have_item_list[i]] == 2) {
                        ret = (short) i;
                        break;
                    }
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Scans quest_narabi_tbl row mode in table order and returns the first quest number whose
    /// flg[400+quest] is 1, or -1. mode must be 0 or 1, the only rows, and flg must reach past
    /// index 400 + 2504 for row 0.
    /// </summary>
    private short get_now_quest(GameLib app, sbyte[] flg, int mode) {
        int i;
        int k = 0;
        int p = quest_narabi_tbl[0].Length;
        if (mode != 0) {
            k = 0;
            p = quest_narabi_tbl[1].Length;
        }
        short r = -1;
        for (i = k; i < p; i++) {
            if (flg[400 + (int) quest_narabi_tbl[mode][i]] == 1) {
                r = quest_narabi_tbl[mode][i];
                break;
            }
        }
        return r;
    }
    /// <summary>
    /// Returns 0 when a menu slot is locked, 1 otherwise. warubi_hensu holds one (variable index,
    /// minimum) pair per slot; only slot 2 has one, locked while scr_hensu[20] is below 85. Slots 9
    /// and 11 are also locked while scr_hensu[261] is nonzero.
    /// </summary>
    private int main_menu_lock_chk(GameLib app, int menu_idx) {
        int[] warubi_hensu = {-1, -1, -1, -1, 20, 85, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1};
        if (warubi_hensu[menu_idx * 2] != -1 && app.scr_hensu[(int) warubi_hensu[menu_idx * 2]] < warubi_hensu[
                                             menu_idx * 2 + 1])
            return 0;
        if (
            (menu_idx == 99 && app.scr_hensu[299] == 999) ||
            (menu_idx == 11 && app.scr_hensu[261] != 0) ||
            (menu_idx == 9 && app.scr_hensu[261] != 0)
        ) {
            return 0;
        }
        return 1;
    }
    /// <summary>
    /// Clears both tracking slots to empty (200) with zero vectors, then claims slot 0 for the
    /// player; the floor checks assume the player uses slot 0.
    /// </summary>
    private void mov_yuka_chk_init(GameLib app) {
        int i;
        for (i = 0; i < 2; i++) {
            app.mov_yuka_x[i] = 0;
            app.mov_yuka_y[i] = 0;
            app.mov_yuka_chk_chr[i] = 200;
        }
        app.mov_yuka_chk_chr[0] = ( short ) app.plyIdx;
    }
    /// <summary>
    /// Returns the slot tracking cidx, or -1 if it has none.
    /// </summary>
    private int mov_yuka_ctrl_idx_get(GameLib app, int cidx) {
        int i;
        int ret = -1;
        for (i = 0; i < 2; i++) {
            if (app.mov_yuka_chk_chr[i] == cidx) {
                ret = i;
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// A slot already holding cidx wins even if an earlier slot is empty; otherwise the first empty
    /// slot is used. E.g. slots {3, 200}: set(7) takes slot 1, set(3) returns 0. Returns -1 with
    /// both slots taken by others.
    /// </summary>
    private int mov_yuka_ctrl_chr_set(GameLib app, int cidx) {
        int i;
        int ret = -1;
        for (i = 0; i < 2; i++) {
            if (app.mov_yuka_chk_chr[i] == 200) {
                if (ret == -1) ret = i;
            } else if (app.mov_yuka_chk_chr[i] == cidx) {
                ret = i;
                break;
            }
        }
        if (ret != -1) app.mov_yuka_chk_chr[ret] = ( short ) cidx;
        return ret;
    }
    /// <summary>
    /// Frees the slot of cidx and zeroes its vector so a later owner starts at rest; returns the
    /// slot or -1.
    /// </summary>
    private int mov_yuka_ctrl_chr_clr(GameLib app, int cidx) {
        int i;
        for (i = 0; i < 2; i++) {
            if (app.mov_yuka_chk_chr[i] == cidx) {
                app.mov_yuka_chk_chr[i] = 200;
                app.mov_yuka_x[i] = 0;
                app.mov_yuka_y[i] = 0;
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns 1 while cidx stands on or is being moved by either floor kind, or is still between
    /// cells; 0 otherwise. The player always uses slot 0 without a lookup, and any other character
    /// must already hold a slot.
    /// </summary>
    private int mov_yuka_chk(GameLib app, int cidx) {
        int i, png_no, tmp, off_r;
        int ctrl_idx = 0;
        if (cidx != app.plyIdx) {
            ctrl_idx = mov_yuka_ctrl_idx_get(app, cidx);
            if (ctrl_idx == -1) return 0;
        }
        off_r = 0;
        // scr_hensu[299] must be positive for either floor to act; for the player, scr_hensu[304]
        // or [1109] being set also turns the floors off.
        if (app.scr_hensu[299] <= 0) return 0;
        if (cidx == app.plyIdx && (app.scr_hensu[304] != 0 || app.scr_hensu[1109] != 0)) return 0;
        if ((png_no = gctrl_map_png_idx_get(app)) == -1) return 0;
        // Samples the tile at the character's own coordinates on the layer from MyukaTbl column 2;
        // the per-slot routines instead sample the cell centre.
        tmp = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], MyukaTbl[png_no][2]);
        // && binds tighter than ||, so this reads (row has a base tile and tile is in
        // base..base+column 1) or the slot's vector is active; e.g. row {30,3,1} covers tiles
        // 30..33.
        if (MyukaTbl[png_no][0] != -1 && tmp >= MyukaTbl[png_no][0] && tmp <= MyukaTbl[png_no][0] + MyukaTbl[png_no][1] ||
            (app.mov_yuka_x[ctrl_idx] != 0 || app.mov_yuka_y[ctrl_idx] != 0)) {
            // Only grid-aligned positions count, and only tiles base..base+3 (the four push
            // directions) return at once.
            if ((app.gchr_x[cidx] % 60) == 0 && (app.gchr_y[cidx] % 60) == 0) {
                for (i = 0; i < 4; i++) {
                    if (tmp == MyukaTbl[png_no][0] + i) {
                        off_r = 1;
                        break;
                    }
                }
                if (off_r != 0) return off_r;
            }
        }
        // KyukaTbl row: column 0 is the single tile to match, column 1 the layer.
        if (KyukaTbl[png_no][0] != -1 || app.mov_yuka_x[ctrl_idx] != 0 || app.mov_yuka_y[ctrl_idx] != 0) {
            tmp = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], KyukaTbl[png_no][1]);
            if ((app.gchr_x[cidx] % 60) == 0 && (app.gchr_y[cidx] % 60) == 0) {
                if (tmp == KyukaTbl[png_no][0]) {
                    off_r = 1;
                }
            }
        }
        // Any vector still set, or a target that differs from the current position, also counts as
        // on the floor.
        if (off_r == 0 &&
            (app.mov_yuka_x[ctrl_idx] != 0 || app.mov_yuka_y[ctrl_idx] != 0 || (
                 app.gchr_object_x[cidx] != app.gchr_x[cidx] || app.gchr_object_y[cidx] != app.gchr_y[cidx]))) {
            off_r = 1;
        }
        return off_r;
    }
    /// <summary>
    /// Runs the push check for each tracked character whose target equals its position, i.e. one
    /// not mid-step.
    /// </summary>
    private void jidou_yuka_mov_chk(GameLib app) {
        int i, tmp;
        for (i = 0; i < 2; i++) {
            tmp = app.mov_yuka_chk_chr[i];
            if (tmp == 200) continue;
            if (i == app.plyIdx) continue;
            if (app.gchr_object_x[tmp] == app.gchr_x[tmp] && app.gchr_object_y[tmp] == app.gchr_y[tmp]) {
                jidou_yuka_mov_chk_sub(app, tmp, i);
            }
        }
    }
    /// <summary>
    /// Reads the tile under the cell centre (x+30, y+30). On a push tile it snaps the cross axis to
    /// the grid and picks a one-cell vector from base+0..3. It then moves the target one cell and
    /// sets the walk speed. A vector already running carries on until a non-push tile is reached
    /// with SYS_KEY_BUTTON_MOVE_END set.
    /// </summary>
    private void jidou_yuka_mov_chk_sub(GameLib app, int cidx, int midx) {
        int png_no, t, len, off_r;
        sbyte say = 0;
        len = 60;
        if ((png_no = gctrl_map_png_idx_get(app)) == -1) return;
        t = map_ptn_no_get(app, app.gchr_x[cidx] + (len / 2), app.gchr_y[cidx] + (len / 2), MyukaTbl[png_no][2]);
        if (MyukaTbl[png_no][0] != -1 && t >= MyukaTbl[png_no][0] && t <= MyukaTbl[png_no][0] + MyukaTbl[png_no][1] ||
            (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)) {
            // Any pending route and next-position data are reset so the push replaces them.
            GSYS.route_ctrl_init(1);
            ply_next_pos_init(app);
            off_r = 0;
            if (app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0) {
                // Horizontal tiles (base, base+2) snap y to the nearest row, e.g. y 95 becomes
                // ((95+30)/60)*60 = 120; vertical tiles snap x instead.
                if (t == MyukaTbl[png_no][0] || t == MyukaTbl[png_no][0] + 2) {
                    app.gchr_object_y[cidx] = ( short ) (((app.gchr_y[cidx] + (len / 2)) / len) * len);
                } else if (t == MyukaTbl[png_no][0] + 1 || t == MyukaTbl[png_no][0] + 3) {
                    app.gchr_object_x[cidx] = ( short ) (((app.gchr_x[cidx] + (len / 2)) / len) * len);
                }
                // A push starts only when the cross axis is already aligned; otherwise only the
                // snap happens this time.
                if (( (t == MyukaTbl[png_no][0] + 1 || t == MyukaTbl[png_no][0] + 3) && (app.gchr_x[cidx] % len) == 0) ||
                    ((t == MyukaTbl[png_no][0] || t == MyukaTbl[png_no][0] + 2) && (app.gchr_y[cidx] % len) == 0)) {
                    off_r = 1;
                }
            } else {
                off_r = 1;
            }
            if (off_r != 0) {
                // Tile base+0 sends right (+60, 0, facing 0), +1 up (0, -60, facing 1), +2 left
                // (-60, 0, facing 2), +3 down (0, +60, facing 3).
                if (t == MyukaTbl[png_no][0]) {
                    app.mov_yuka_x[midx] = 60;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_move_muki[cidx] = 0;
                    // say lets the move apply even though flag 0x800 is set, which otherwise
                    // blocks it below.
                    if ((app.gchr_flg[cidx] & 0x800) != 0)
                        say = 1;
                } else if (t == MyukaTbl[png_no][0] + 1) {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = -60;
                    app.gchr_move_muki[cidx] = 1;
                    if ((app.gchr_flg[cidx] & 0x800) != 0)
                        say = 1;
                } else if (t == MyukaTbl[png_no][0] + 2) {
                    app.mov_yuka_x[midx] = -60;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_move_muki[cidx] = 2;
                    if ((app.gchr_flg[cidx] & 0x800) != 0)
                        say = 1;
                } else if (t == MyukaTbl[png_no][0] + 3) {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 60;
                    app.gchr_move_muki[cidx] = 3;
                    if ((app.gchr_flg[cidx] & 0x800) != 0)
                        say = 1;
                } else if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) != 0) {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_flg[cidx] &= ~(0x400 | 0x040);
                }
            }
        }
        if ((app.gchr_flg[cidx] & 0x800) == 0 || say == 1) {
            if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0) {
                app.gchr_object_x[cidx] += ( short ) app.mov_yuka_x[midx];
                app.gchr_object_y[cidx] += ( short ) app.mov_yuka_y[midx];
                // Targets are rounded to the 60-pixel grid so repeated pushes stay on cell
                // boundaries.
                app.gchr_object_x[cidx] = ( short ) (((app.gchr_object_x[cidx] + (len / 2)) / len) * len);
                app.gchr_object_y[cidx] = ( short ) (((app.gchr_object_y[cidx] + (len / 2)) / len) * len);
                // Speed is twice one step, e.g. with cel_move_cnt 6: (60/6)*2 = 20.
                app.gchr_spd[cidx] = ( short ) ((len / cel_move_cnt) * 2);
                app.gchr_flg[cidx] |= (0x400 | 0x040);
                // For the player, pending key changes and the automatic facing are dropped so
                // input does not fight the push.
                if (cidx == app.plyIdx) {
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                    app.jidou_muki = -1;
                }
            }
        }
    }
    /// <summary>
    /// Same slot walk as the push check, but it also stops when scr_hensu[299] is not positive and
    /// skips a slot when that slot number equals plyIdx while scr_hensu[304] or [1109] is set.
    /// </summary>
    private void ice_yuka_mov_chk(GameLib app) {
        int i, tmp;
        if (app.scr_hensu[299] <= 0) return;
        for (i = 0; i < 2; i++) {
            tmp = app.mov_yuka_chk_chr[i];
            if (tmp == 200) continue;
            if (i == app.plyIdx && (app.scr_hensu[304] != 0 || app.scr_hensu[1109] != 0)) continue;
            if (app.gchr_object_x[tmp] == app.gchr_x[tmp] && app.gchr_object_y[tmp] == app.gchr_y[tmp]) {
                ice_yuka_mov_chk_sub(app, tmp, i);
            }
        }
    }
    /// <summary>
    /// Keeps a character going in its current facing while the cell-centre tile is KyukaTbl's tile.
    /// It tries the full cell first and backs off one step at a time when blocked. A blocked
    /// diagonal falls back to a single axis. Leaving the tile stops the slide and records the
    /// target in ply_old_x/y.
    /// </summary>
    private void ice_yuka_mov_chk_sub(GameLib app, int cidx, int midx) {
        if ((app.mnuFlg & 0x20) != 0) return;
        int i, png_no, t, len;
        int min_f = 0;
        int tx;
        int ty;
        int no;
        int see_f;
        int cnt;
        int mov_xx;
        int mov_yy;
        int chk_xx;
        int chk_yy;
        len = 60;
        if (app.scr_hensu[299] <= 0) return;
        if ((png_no = gctrl_map_png_idx_get(app)) == -1) return;
        // tx and ty stay 0, so the test below also matches when the row's tile number is 0.
        t = map_ptn_no_get(app, app.gchr_x[cidx] + (len / 2), app.gchr_y[cidx] + (len / 2), KyukaTbl[png_no][1]);
        tx = 0;
        ty = 0;
        if (KyukaTbl[png_no][0] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0) {
            if (t == KyukaTbl[png_no][0] || tx == KyukaTbl[png_no][0] || ty == KyukaTbl[png_no][0]) {
                mov_xx = mov_yy = 0;
                // ply_next_talk_id is saved across the two resets and restored, so only the route
                // and position data are cleared.
                i = app.ply_next_talk_id;
                GSYS.route_ctrl_init(1);
                ply_next_pos_init(app);
                app.ply_next_talk_id = ( short ) i;
                // Facing to vector: 0 right, 1 up, 2 left, 3 down, 4 up-right, 7 down-right, 5
                // up-left, 6 down-left, each component one full cell.
                if (app.gchr_move_muki[cidx] == 0) {
                    mov_xx = len;
                    mov_yy = 0;
                } else if (app.gchr_move_muki[cidx] == 1) {
                    mov_xx = 0;
                    mov_yy = -len;
                } else if (app.gchr_move_muki[cidx] == 2) {
                    mov_xx = -len;
                    mov_yy = 0;
                } else if (app.gchr_move_muki[cidx] == 3) {
                    mov_xx = 0;
                    mov_yy = len;
                } else if (app.gchr_move_muki[cidx] == 4) {
                    mov_xx = len;
                    mov_yy = -len;
                } else if (app.gchr_move_muki[cidx] == 7) {
                    mov_xx = len;
                    mov_yy = len;
                } else if (app.gchr_move_muki[cidx] == 5) {
                    mov_xx = -len;
                    mov_yy = -len;
                } else if (app.gchr_move_muki[cidx] == 6) {
                    mov_xx = -len;
                    mov_yy = len;
                }
                min_f = 0;
                // A mov_hit_chk result at or above atrWlk[1], or with bit 0x2000, is blocked. Each
                // blocked try shortens every nonzero component by len/cel_move_cnt toward 0, e.g.
                // 60, 50, 40… with step 10. The first free try breaks with min_f 0; min_f 1 after
                // the loop means every try failed.
                for (i = 0; i < cel_move_cnt; i++) {
                    min_f = mov_hit_chk(app, cidx, ( short ) (app.gchr_x[cidx] + mov_xx),
                                        ( short ) (app.gchr_y[cidx] + mov_yy), app.gchr_move_muki[cidx], 0);
                    if (min_f >= app.atrWlk[1] || (min_f & 0x2000) != 0) {
                        min_f = 1;
                    } else {
                        min_f = 0;
                        break;
                    }
                    if (min_f != 0) {
                        if (mov_xx != 0) {
                            if (mov_xx > 0) mov_xx -= len / cel_move_cnt;
                            else mov_xx += len / cel_move_cnt;
                        }
                        if (mov_yy != 0) {
                            if (mov_yy > 0) mov_yy -= len / cel_move_cnt;
                            else mov_yy += len / cel_move_cnt;
                        }
                    }
                }
                // For a blocked diagonal, one step along x is tested first. If it is free, facing
                // becomes 0 or 2 and the y part is dropped. Otherwise one step along y is tried,
                // turning facing to 1 or 3 and dropping x.
                if (min_f != 0 &&
                    (app.gchr_move_muki[cidx] == 4 || app.gchr_move_muki[cidx] == 7 || app.gchr_move_muki[cidx] == 5 ||
                     app.gchr_move_muki[cidx] == 6)) {
                    min_f = 0;
                    if (app.gchr_move_muki[cidx] == 4) {
                        mov_xx = len;
                        mov_yy = -len;
                        chk_xx = len / cel_move_cnt;
                        chk_yy = -(len / cel_move_cnt);
                        no = 1;
                        see_f = 0;
                    } else if (app.gchr_move_muki[cidx] == 7) {
                        mov_xx = len;
                        mov_yy = len;
                        chk_xx = len / cel_move_cnt;
                        chk_yy = (len / cel_move_cnt);
                        no = 3;
                        see_f = 0;
                    } else if (app.gchr_move_muki[cidx] == 5) {
                        mov_xx = -len;
                        mov_yy = -len;
                        chk_xx = -(len / cel_move_cnt);
                        chk_yy = -(len / cel_move_cnt);
                        no = 1;
                        see_f = 2;
                    } else {
                        mov_xx = -len;
                        mov_yy = len;
                        chk_xx = -(len / cel_move_cnt);
                        chk_yy = (len / cel_move_cnt);
                        no = 3;
                        see_f = 2;
                    }
                    min_f = mov_hit_chk(app, cidx, ( short ) (app.gchr_x[cidx] + chk_xx), app.gchr_y[cidx],
                                        app.gchr_move_muki[cidx], 0);
                    if (min_f >= app.atrWlk[1] || (min_f & 0x2000) != 0) {
                        min_f = mov_hit_chk(app, cidx, app.gchr_x[cidx], ( short ) (app.gchr_y[cidx] + chk_yy),
                                            app.gchr_move_muki[cidx], 0);
                        if (min_f >= app.atrWlk[1] || (min_f & 0x2000) != 0) {
                            min_f = 1;
                        } else {
                            min_f = 0;
                            app.gchr_move_muki[cidx] = ( sbyte ) no;
                            mov_xx = 0;
                        }
                    } else {
                        min_f = 0;
                        app.gchr_move_muki[cidx] = ( sbyte ) see_f;
                        mov_yy = 0;
                    }
                    if (min_f == 0) {
                        // Same shrinking search as above, now on the single-axis vector chosen by
                        // the fallback.
                        for (i = 0; i < cel_move_cnt; i++) {
                            min_f = mov_hit_chk(app, cidx, ( short ) (app.gchr_x[cidx] + mov_xx),
                                                ( short ) (app.gchr_y[cidx] + mov_yy), app.gchr_move_muki[cidx], 0);
                            if (min_f >= app.atrWlk[1] || (min_f & 0x2000) != 0) {
                                min_f = 1;
                            } else {
                                min_f = 0;
                                break;
                            }
                            if (min_f != 0) {
                                if (mov_xx != 0) {
                                    if (mov_xx > 0) mov_xx -= len / cel_move_cnt;
                                    else mov_xx += len / cel_move_cnt;
                                }
                                if (mov_yy != 0) {
                                    if (mov_yy > 0) mov_yy -= len / cel_move_cnt;
                                    else mov_yy += len / cel_move_cnt;
                                }
                            }
                        }
                    }
                }
                // A found vector is stored. Total blockage clears the vector, flags 0x800|0x40 and
                // route_key_wait, which stops the slide.
                if (min_f == 0) {
                    app.mov_yuka_x[midx] = ( short ) mov_xx;
                    app.mov_yuka_y[midx] = ( short ) mov_yy;
                } else {
                    GSYS.route_key_wait = 0;
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_flg[cidx] &= ~(0x800 | 0x40);
                }
            } else {
                // Off the sliding tile, a character still flagged 0x800 stops, and its target
                // becomes ply_old_x/y for any cidx.
                if ((app.gchr_flg[cidx] & 0x800) != 0) {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_flg[cidx] &= ~(0x800 | 0x40);
                    app.ply_old_x = app.gchr_object_x[cidx];
                    app.ply_old_y = app.gchr_object_y[cidx];
                }
            }
        }
        // Only straight facings snap the travel axis. A shortened vector is rounded to the nearest
        // cell, e.g. from x 120 with +30: (150+30)/60*60 = 180; with +20: (140+30)/60*60 = 120.
        if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) == 0) {
            if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0) {
                app.gchr_object_x[cidx] += ( short ) app.mov_yuka_x[midx];
                app.gchr_object_y[cidx] += ( short ) app.mov_yuka_y[midx];
                if (app.gchr_move_muki[cidx] == 0 || app.gchr_move_muki[cidx] == 2) {
                    app.gchr_object_x[cidx] = ( short ) (((app.gchr_object_x[cidx] + (len / 2)) / len) * len);
                } else if (app.gchr_move_muki[cidx] == 1 || app.gchr_move_muki[cidx] == 3) {
                    app.gchr_object_y[cidx] = ( short ) (((app.gchr_object_y[cidx] + (len / 2)) / len) * len);
                }
                app.gchr_flg[cidx] |= (0x800 | 0x040);
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
            }
        }
    }
    /// <summary>
    /// Computes a speed cost. A starting sp of -1 is fetched: in battle from get_btl_chr_sp_write,
    /// otherwise from scr_hensu[410 + character id at scr_hensu[269+idx]]. Equipment percentages
    /// are then applied in sequence, each on the running value, and the result is clamped at 0.
    /// </summary>
    private int ace_shouhi_sp_get(GameLib app,int idx ,int sp ,int skl_idx ,int lv=0) {
        if (sp == -1) {
            if (app.battle_flg) {
                sp = get_btl_chr_sp_write(app, idx);
            } else {
                sp = app.scr_hensu[410 + (int) app.scr_hensu[269 + idx]];
            }
        }
        // bskill_pw_get adjusts sp outside battle, or in battle only for idx below btl_ply_max.
        if (!app.battle_flg || idx < app.btl_ply_max) {
            sp = bskill_pw_get(app, ( int ) app.scr_hensu[269 + idx], skl_idx, sp, 3, lv);
        }
        if (skl_idx < 0x30 || (skl_idx >= 200 && skl_idx < 200)) {
            // Each step is integer percent on the running value, e.g. 100 with +10 gives 110, then
            // -20 gives 110-22 = 88.
            sp += (sp * soubi_kouka_chk(app, idx, 99)) / 100;
            sp -= (sp * soubi_kouka_chk(app, idx, 135)) / 100;
            sp += (sp * soubi_kouka_chk(app, idx, 196)) / 100;
        }
        //アクセ　ｽﾋﾟｰﾄﾞ計算
        sp -= ( sp * soubi_kouka_chk( app, idx, 0x3f)) /100;
        if (sp < 0) sp = 0;
        if (app.battle_flg) {
            // In battle, skills 0x30..105 take a further cut from effect 1 and are clamped again
            // before the halving.
            if (skl_idx >= 0x30 && skl_idx < 106) {
                sp -= (sp * soubi_kouka_chk(app, idx, 1)) / 100;
                if (sp < 0) sp = 0;
            }
            //これ以下は消費ｽﾋﾟｰﾄﾞ用
            if ((app.btl_chr_flg2[idx] & 0x20) != 0) {//ためる
                sp /= 2;
            }
        }
        return sp;
    }
    /// <summary>
    /// Returns a character's first weapon type from chr_soubi_wep_tbl; app and mode are not used.
    /// </summary>
    private int get_wep_type(GameLib app, int chr, int mode) {
        return chr_soubi_wep_tbl[chr][0];
    }
    /// <summary>
    /// Returns the column (0..2) of chr's row holding type, or 0 when none does; type -1 means the
    /// first type, giving 0. E.g. row {13,14,15}: type 15 gives 2, type 99 gives 0.
    /// </summary>
    private int get_wep_type_tbl_idx(GameLib app, int chr, int type) {
        int i;
        if (type == -1) type = get_wep_type(app, chr, 0);
        for (i = 0; i < 3; i++) {
            if (chr_soubi_wep_tbl[chr][i] == type) break;
        }
        if (i == 3) i = 0;
        return i;
    }
	//
	private void  time_draw(GameLib app, int x ,int y ,int mode ,int hour ,int minute ,int second ){
		// Draws h, m, s right-aligned at x-72, x-36 and x, with the no556 and no557 texts between
		// them. An hour of -1 draws minus_draw_str placeholders in all three fields.
		__setColor(app,0xffffff);//白
		if (hour==-1){
			minus_draw_str(app ,x-72 ,y ,3 ,0 ,0x08 ,0x0c);
		} else {
			draw_kazu_str_sub(app ,hour ,1 ,x-72 ,y ,0 ,0x08 ,0x0c);
		}
		drawString_sub(app ,RENTALIN.TEXT.no556 ,x-60 ,y ,0x08);
		//
		if (hour==-1){
			minus_draw_str(app ,x-0x24 ,y ,2 ,0 ,0x08 ,0x0c);
		} else {
			draw_kazu_str_sub(app ,minute ,2 ,x-0x24 ,y ,0 ,0x08 ,0x0c);
		}
		drawString_sub(app ,RENTALIN.TEXT.no557 ,x-0x0a ,y ,0x08);
		//
		if (hour==-1){
			minus_draw_str(app ,x ,y ,2 ,0 ,0x08 ,0x0c);
		} else {
			draw_kazu_str_sub(app ,second ,2 ,x ,y ,0 ,0x08 ,0x0c);
		}
	}
	//
	private void time_gold_draw( GameLib app ,int x ,int y ) {
        // Draws five adjacent 0x32-high panels at x+82, +250, +404, +534 and +664, each with an
        // icon and a number, and elapsed game time in the last.
        int i = 0;
		int j;
		setFont(0, 0x14);
		__setColor(app, 0xffffff);		//白
		setShadowColor(app,0);
		//
		window_draw( app, x+82 ,y ,162 ,0x32 ,1 ,0 ,100);
		window_draw( app, x+250 ,y ,148 ,0x32 ,1 ,0 ,100);
		window_draw( app, x+404 ,y ,124 ,0x32 ,1 ,0 ,100);
		window_draw( app, x+534 ,y ,124 ,0x32 ,1 ,0 ,100);
		window_draw( app, x+664 ,y ,204 ,0x32 ,1 ,0 ,100);
		//
		draw_ptn( app, 365, x+82+0x0c, y+10 );
		draw_kazu_str_sub(app ,sint_get(app ,app.scr_hensu ,308) ,1 ,x+82+0x80 ,y+14 ,0 ,0x08 ,0x0c );
		//
		draw_ptn( app, 366, x+250+0x0e ,y+10 );
		if (!app.battle_flg) {
			draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, x + 250 + 0x76, y + 14, 0, 0x08, 0x0c);
		} else {
			// In battle, btl_shouhi_agp_num is added to the kakin_hensu value shown.
			draw_kazu_str_sub(app, sint_get(app ,app.kakin_hensu ,0)+app.btl_shouhi_agp_num ,1 ,x+250+0x76 ,y+14 ,0 ,0x08 ,0x0c);
		}
		//
		draw_ptn( app, 367, x+404+0x16, y+10 );
		// sint_get2 reads a value over two scr_hensu indices (255 and 1249, then 1262 and 1263).
		draw_kazu_str_sub(app ,sint_get2(app ,app.scr_hensu ,255 ,1249) ,1 ,x+404+0x5a ,y+14 ,0 ,0x08 ,0x0c );
		//
		draw_ptn( app, 368, x+534+0x16 ,y+10 );
		draw_kazu_str_sub(app ,sint_get2(app, app.scr_hensu, 1262, 1263) ,1 ,x+534+0x5a ,y+14 ,0 ,0x08 ,0x0c );
		//
		long iii = now_get_game_time(app);
		iii = iii / 1000;
		i = ( int ) (iii / 3600);
		iii = iii % 3600;
		j = ( int ) (iii / 60);
		iii = iii % 60;
		drawString_sub(app ,RENTALIN.TEXT.no566 ,x+664+0x16 ,y+14 ,0x08);
		time_draw( app, x+664+174, y + 14,0 ,i ,j , ( int ) iii );
	}
}
