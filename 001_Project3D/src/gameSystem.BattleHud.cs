/*
 * Runs the battle screen's overlay and target picking on the shared GameLib state. Two timed
 * message lines are filled by the log setters, counted down once per call of btl_msg_log_ctrl and
 * drawn by btl_msg_log_draw. The first-target code picks a default ally or enemy for the chosen
 * command and fills the target list. The highlight code then dims, brightens and marks the
 * battlers in that list. The remaining methods draw enemy HP, weak-point and status gauges at
 * screen positions projected from each battler's 3D model.
 */
using UnityEngine;



///-------------------------------------///
//   ゲーム全体でのシステム的なもの


public partial class gameSystem {
	private short[][] btl_mon_tap_aera_ofs_tbl = System.Array.ConvertAll(new short[256][], _ => new short[4]);		// content not in the project; sized to the indexes read: rows btl_chr_img_no (enemy images 0..255), columns 0..3
	private short[] skl_hatudou_motion_type = new short[106];		// content not in the project; sized to the indexes read: skills 0..105 (skill_data_tbl rows)
	private int[] mon_zoku_icon_tbl = new int[1];		// content not in the project; sized to the indexes read: zoku attribute (no bound in the code; 0 is not drawn)
	// The four enemy areas shown on the HUD: the first two columns of the top two rows of the 3x3
	// enemy table (areas 5 up, j%3 column, j/3 row), the right column first.
	private int[] b_chk_area = { 5, 8, 6, 9 };
	private int[]  mon_icon_tbl = new int[256];		// content not in the project; sized to the indexes read: index btl_chr_img_no (enemy images 0..255)


	// idx:敵の位置、mode エフェクトの比較　wait アニメーションスピード

	private void rand_ijyou_set(gameSystem.GameLib app,int idx,int mode,int wait)
	{
		// idx is used unchanged as i; effects go to battler i+1 because effect_request2 counts
		// battlers from 1.
		int i;
		int cnt,val,num,chk;
		bool[] rand_flg_tbl = new bool[5];

		for(i=0; i<rand_flg_tbl.Length; i++){
			rand_flg_tbl[i] = false;
		}
		// chk is the number of buff kinds that can be rolled: mode 1 rolls 0..2, mode 2 rolls
		// 0..3, and modes 3 and 4 roll 0..4. num is how many distinct kinds are applied, two only
		// in mode 3.
		chk	= 6;
		num = 1;
		if(mode == 1){	//通常戦あるいはLC
			chk = 3;
		}
		else if(mode == 2){//AT
			chk = 4;
		}
		else if(mode == 3){//MT
			chk = 5;
			num = 2;
		}
		else if(mode == 4){//MT
			chk = 5;
			num = 1;
		}

		val	= 0;
		i	= idx;
		// This fills app.efe_pos, which every effect below uses as its position.
		efe_pos_set(app,idx,0);

		cnt = 0;
		while(cnt < num){
			val = srnd(app) % chk;
			// A kind that was already picked is rolled again, so the two picks of mode 3 always
			// differ.
			if(rand_flg_tbl[val] != false){
				continue;
			}
			// This is cleared before each btl_status_set, so the counter and the effect follow
			// only when that call sets it again.
			app.attack_hit_flg = false;

			//0 と 1 と 2 と 3
			if(val == 0){//攻撃力アップ
				btl_status_set(app,i,10,100);//ステータスセット
				if(app.attack_hit_flg){
					stat_counter_set(app,i,2,5,5);//ステータスカウンターセット
					effect_request2(KEY_DIR_SC_UP,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i+1,wait,btl_efe_size_get(app,i),new UnityEngine.Vector3(0,0,0),new UnityEngine.Vector3(0,0,0));
				}
			}
			else if(val == 1){//防御力アップ					
				btl_status_set(app,i,11,100);
				if(app.attack_hit_flg){
					stat_counter_set(app,i,4,5,5);
					app.btl_chr_flg[i] |= (1<<18);
					effect_request2(KEY_DIR_SC_DN,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i+1,wait,btl_efe_size_get(app,i),new UnityEngine.Vector3(0,0,0),new UnityEngine.Vector3(0,0,0));
				}
			}
			else if(val == 2){//回避力アップ					
				btl_status_set(app,i,9,100);
				if(app.attack_hit_flg){
					stat_counter_set(app,i,1,5,5);
					effect_request2(11,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i+1,wait,btl_efe_size_get(app,i),new UnityEngine.Vector3(0,0,0),new UnityEngine.Vector3(0,0,0));
				}
			}
			else if(val == 3){//抵抗力アップ
				btl_status_set(app,i,KEY_DIR_1,100);
				if(app.attack_hit_flg){
					stat_counter_set(app,i,KEY_DIR_24,5,5);
					effect_request2(KEY_DIR_1,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],i+1,wait,btl_efe_size_get(app,i),new UnityEngine.Vector3(0,0,0),new UnityEngine.Vector3(0,0,0));
				}
			}
			// The flag is set for every roll that is taken, including 4, which matches no branch
			// and uses up a pick without changing anything.
			rand_flg_tbl[val] = true;
			cnt++;
		}
	}

	// ■---------------------------------------------■
	// ■  メッセージボックスへ文字を送る
	// ■---------------------------------------------■
	private void btl_msg_log_set(gameSystem.GameLib app, string msg, string msg2, int time)
	{
		// Both parts go into one formatted line. The bold-box path passes its own second text here
		// when auto battle is on.
		app.btl_msg_log_tbl = string.Format( RENTALIN.TEXT.no2082, msg, msg2);
		app.btl_msg_log_time	= (short)time;
		if(0 < time){
			app.btl_msg_log_time	+= 5;								//ボールド文字をセットするとき、別処理で時間を変更するため5秒プラスする
		}
		app.btl_skl_msg_flg		= false;
		// moji_time always gets the extra 5, even when time is 0 or less and the log timer stays
		// unpadded.
		app.moji_time = time + 5;							//オート文字メッセージセット時、メッセージのアウトと同時に文字がオートで進むのを防ぐ
	}

	private void btl_msg_log_set2(gameSystem.GameLib app, string msg, int time)	//ボールド文字ボックスへセット
	{
		// In auto battle the bold text replaces the whole log in the first box. Otherwise it goes
		// to the separate second line and the first line is kept.
		if(app.btl_auto_flg){
			btl_msg_log_clear(app);
			btl_msg_log_set(app, msg, RENTALIN.TEXT.no2083, time);
		}
		else{
			app.btl_msg_log_tbl2	= msg;
			app.btl_msg_log_time2	= (short)time;
			if(0 < time){
				app.btl_msg_log_time2	+= 5;								//ボールド文字をセットするとき、意図的に時間を長くする。
			}

			// The local time is also padded here, but nothing reads it after this line.
			app.moji_time = time = time + 5;							//声なし文字メッセージセット時、メッセージのアウトと同時に文字がオートで進むのを防ぐ
		}
	}


	/// <summary>
	/// Each timer drops by ply_speed per call. When it reaches 0, its text is replaced and the box
	/// stops showing, because btl_msg_log_draw draws only nonzero timers.
	/// </summary>
	private void btl_msg_log_ctrl(gameSystem.GameLib app)
	{
		if(0 < app.btl_msg_log_time){
			app.btl_msg_log_time -= (short)(1 * ply_speed);

			if(app.btl_msg_log_time <= 0){
				app.btl_msg_log_time	= 0;
				app.btl_msg_log_tbl		= RENTALIN.TEXT.no2084;
				app.btl_skl_msg_flg		= false;
			}
		}
		if(0 < app.btl_msg_log_time2){
			app.btl_msg_log_time2 -= (short)(1 * ply_speed);

			if(app.btl_msg_log_time2 <= 0){
				app.btl_msg_log_time2	= 0;
				app.btl_msg_log_tbl2	= RENTALIN.TEXT.no2085;
			}
		}
	}



	// ■---------------------------------------------■
	// ■  メッセージボックス内の文字などを描画
	// ■---------------------------------------------■
	private void btl_msg_log_draw(gameSystem.GameLib app)
	{
		// y becomes the backing height: KEY_DIR_10 per active line, plus 1 when just one line is
		// active.
		int y	= 0;
		var col = req_col2;
		int		msg_cnt = 0;
		int		msg_ofs = -3;
		int w= 152;

		if(app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0)
		{
			
			if(app.btl_msg_log_time != 0){
				y += KEY_DIR_10;// 24;
				msg_ofs = 0;
				msg_cnt++;
			}

			if(app.btl_msg_log_time2 != 0){
				y += KEY_DIR_10;// 24;
				msg_ofs = 0;
				msg_cnt++;
			}

			if(msg_cnt == 1){
				y++;
			}

			col = req_col2;
			// The three strips sit side by side. The left strip covers 152..232, the middle
			// 232..712 (152+80+480) and the right 712..792, since w+80+620-140 is 712.
			fillRectGradationRGB( w,  USER_KEY_BUTTON_MAX - screen_ofy,  80, y,  0,0,0,70,  1);
			fillRectGradationRGB( w+80,  USER_KEY_BUTTON_MAX - screen_ofy,  480, y,  0,0,70,70,  1);
			fillRectGradationRGB( w+80+620-140,  USER_KEY_BUTTON_MAX - screen_ofy,  80, y,  0,0,70,0,  1);
			// req_col2 is saved before the fills and put back afterwards, so the gradient calls
			// leave the requested colour unchanged.
			req_col2=col;
		}

		setFont(0,KEY_DIR_6);

		if(app.btl_msg_log_time != 0)
		{
			int	 msg_col	= 9;
			if(app.btl_skl_msg_flg){
				// Skill announcements use a different text colour from ordinary log lines.
				msg_col		= 3+3;
			}
			y	= 0;
			_code_drawString2(app, app.btl_msg_log_tbl,  480, (USER_KEY_BUTTON_MAX - screen_ofy)+(KEY_DIR_10-font_size)/2+y,  msg_col,1,0);
		}
		if(app.btl_msg_log_time2 != 0)
		{
			y		= 0;
			if(app.btl_msg_log_time != 0){
				// When both lines are shown, the second one is drawn one row (KEY_DIR_10) below
				// the first.
				y	= KEY_DIR_10;
			}
			int	 msg_col	= 9;
			_code_drawString2(app, app.btl_msg_log_tbl2,  480, (USER_KEY_BUTTON_MAX - screen_ofy)+(KEY_DIR_10-font_size)/2+y+msg_ofs,  msg_col,1,0);
		}
		setFont(0,KEY_DIR_6);
	}

	// ■---------------------------------------------■
	// ■  メッセージボックスをクリア
	// ■---------------------------------------------■
	private void btl_msg_log_clear(gameSystem.GameLib app)
	{
		// Besides the texts and timers, this also clears the skill, code-message and
		// no-acceleration flags. Callers such as btl_msg_log_set2 depend on this before they write
		// a new line.
		app.btl_msg_log_tbl				= RENTALIN.TEXT.no2086;
		app.btl_msg_log_time			= 0;
		app.btl_msg_log_tbl2			= RENTALIN.TEXT.no2087;
		app.btl_msg_log_time2			= 0;

		app.btl_skl_msg_flg				= false;
		app.btl_code_msg_draw_flg	= false;
		app.auto_moji_non_kasoku_flg = false;
	}

	// ■---------------------------------------------■
	// ■  先制判定チェック
	// ■---------------------------------------------■
	private int fast_area_tag_get(gameSystem.GameLib app, int mode, int hp_chk_mode,int forward_chk_flg)
	{
		// The method returns a battler index into the shared arrays, not an area number. mode 0
		// always gives -1. In any other mode it gives btl_ply_max when no enemy qualifies.
		int i;
		int cnt	= 0;
		int chk_flg;
		int idx		= -1;

		if(mode != 0){			//敵先制チェック
			idx	= app.btl_ply_max;
			// Areas from 5 up to KEY_DIR_4 are enemy areas, and the scan keeps the first match in
			// area order. Battlers with flag bit 17 are never chosen.
			for(i = 5; i < KEY_DIR_4; i++){
				cnt	= area_emy_idx_get(app, i);
				if(cnt != -1 && (app.btl_chr_flg[cnt]&(1<<17)) == 0){
					// chk_flg starts at 1 and only hp_chk_mode 0 or 1 can clear it, so any other
					// mode never matches. forward_chk_flg 1 further requires btl_chr_pos 0.
					chk_flg	= 1;
					if(hp_chk_mode == 0){	//生存していること
						if(0 < app.btl_chr_hp[cnt]){
							chk_flg	= 0;
						}
					}
					else if(hp_chk_mode == 1){	//死亡していること
						if(app.btl_chr_hp[cnt] <= 0){
							chk_flg	= 0;
						}
					}
					if(chk_flg == 0){
						if(forward_chk_flg == 0 || app.btl_chr_pos[cnt] == 0){
							idx	= cnt;
							break;
						}
					}
				}
			}
		}
		return	idx;
	}

	// ■---------------------------------------------■
	// ■  標的達
	// ■---------------------------------------------■

	private void	fast_tag_set(gameSystem.GameLib app, int mode)
	{
		// Column 3 of the skill row is its target kind (2 the user, 4/5/6 position-limited, and so
		// on), which fast_tag_set_sub and skl_target_set branch on.
		fast_tag_set_sub(app,mode,0,skill_data_tbl[app.skillIdxSta][3]);
	}
	private void	fast_tag_set_sub(gameSystem.GameLib app, int mode,int sel_mode,int target)
	{
		int		i	= 0;
		btl_target_reset(app);
		app.area_check	= 0;
		if(mode == 0){	//味方
			if(sel_mode == 0){
				while(true){
					// A self-targeting kind, or skill column 11 of -102, always picks the acting
					// battler at the head of the action queue.
					if(target == 2 || skill_data_tbl[app.skillIdxSta][11] == -102){
						app.selUse	= (sbyte)app.btl_act_que_tbl[0];
						break;
					}
					// Allies with flag bit 24 or bit 19 are skipped in every case below.
					if(0 <= i && (app.btl_chr_flg[i]&((1<<24)|(1<<19))) == 0){
						// Items whose effect column is KEY_DIR_31 or 79 take the first unflagged
						// ally, whatever its HP.
						if(app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79)){
							app.selUse	= i;
							break;
						}
						if( ( app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_19 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_20)) ||
							( (app.btl_com_dat == 2 || app.btl_com_dat == 10) && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11) ){	//蘇生アイテム特定効果
							// Revive items and revive skills take the first ally at 0 HP or below.
							// Other actions take the first living ally, and target kinds 4, 5 and
							// 6 also require btl_chr_pos 0.
							if(app.btl_chr_hp[i] <= 0 && (app.btl_chr_flg[i]&(1<<19)) == 0){
								app.selUse	= i;
								break;
							}
						}
						else if(0 < app.btl_chr_hp[i]){
							if((target != 4 && target != 5 && target != 6) || app.btl_chr_pos[i] == 0){
								app.selUse	= i;
								break;
							}
						}
					}
					i++;
					// When the scan runs past the last ally, the first living unflagged ally is
					// chosen instead. If there is none, selUse keeps its earlier value.
					if(app.btl_ply_max <= i){
						i			= 0;
						for(i = 0; i < app.btl_ply_max; i++){
							if(0 < app.btl_chr_hp[i]){
								if((app.btl_chr_flg[i]&((1<<24)|(1<<19))) == 0){
									app.selUse	= i;
									break;
								}
							}
						}
						break;
					}
				}//while
			}//if
			// Revives mark only the one chosen battler through btl_target_set. All other actions
			// spread the target through skl_target_set by their target kind.
			if( (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 79)) ||
				( app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_19 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_20)) ||
				( (app.btl_com_dat == 2 || app.btl_com_dat == 10) && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11) ){	//蘇生
				btl_target_set(app,app.selUse);
			}
			else{
				skl_target_set(app,app.selUse,target);
			}
			app.area_check	= (sbyte)app.btl_chr_area[app.selUse];
		}
		else{		//敵
			//先制攻撃 
			if(app.com_set_selUse != -1){
				// A preset enemy target from command input takes priority over the automatic pick.
				app.selUse	= app.com_set_selUse;
				app.area_check	= app.com_set_area_check;
			}
			else{
				if(sel_mode == 0){
					if(target == 4 || target == 6){
						// fast_area_tag_get returns btl_ply_max when nothing is found, so the
						// subtraction gives slot 0. For example, with 4 allies and no enemy found,
						// 4 - 4 = 0.
						app.selUse = fast_area_tag_get(app,1,0,1) - app.btl_ply_max;
					}
					else{
						app.selUse = fast_area_tag_get(app,1,0,0) - app.btl_ply_max;
					}
				}
				if(0 <= app.selUse){
					// Enemy areas start at 5, so area_check holds the enemy-side area 0 up.
					app.area_check	= (sbyte)(app.btl_chr_area[app.btl_ply_max+app.selUse]-5);
				}
				else{
					// A negative selUse can only remain when sel_mode is nonzero and the caller
					// left it negative. It falls back to the first enemy slot.
					app.selUse		= 0;
					app.area_check	= 0;
				}
			}
			skl_target_set(app,(app.btl_ply_max+app.selUse),target);
		}
	}

	// ■---------------------------------------------■
	// ■  アクションカード選択時の標的突き止め
	// ■---------------------------------------------■
	private void tag_sel_draw(gameSystem.GameLib app)
	{
		// Phases 6 and 7 rebuild the target list and its highlight for an ally or an enemy target.
		// Phases 4 and 23 only redraw the list. Phase 2 marks the preset enemy target when no
		// message, save flag 88 or fusion turn is active.
		switch(app.btl_pha){
			case 6:		//▼アクション選択カードを味方どれかにタックルさせて、どれを選択しているのか見せている場所
				btl_pha_com_sel_chr_set(app);
				break;
			case 7:		//　同様に敵に
				btl_pha_com_sel_emy_set(app);
				break;
			case 4:
			case 23:
				tag_area_draw_sub(app,0);
				break;
			case 2:
				if(app.com_set_selUse != -1 && (app.btl_chr_flg[app.btl_act_que_tbl[0]]&(1<<2)) == 0
					&& app.btl_msg_log_time == 0 && app.btl_msg_log_time2 == 0 && app.sys_save[88] == 0 
					&& app.btl_fusion_act_flg == 0/*召喚獣ターン選択中はセットしない*/){	
					//▼アクション選択カードを選んで敵どれかにタックルさせて、どれを選択しているのか見せている場所
					btl_chr_icade_reset(app);					//これ入れないと敵キャラが明滅しない。
					tag_area_draw(app,app.com_set_selUse+app.btl_ply_max,0);		//青いアンテナ
				}
				break;
		}
		// This is set after every phase, including phases with no case.
		app.tag_set_flg	= true;
	}

	private void btl_pha_com_sel_chr_set(gameSystem.GameLib app)
	{
		btl_target_reset(app);
		btl_chr_icade_reset(app);
		if(app.btl_com_dat == 3){
			// For items, the target kind comes from column 1 of the item's effect row. For skills,
			// it comes from column 3 of the skill row.
			skl_target_set(app,app.selUse,item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
			//アクション（キャラ選択）←popup
			tag_area_draw_sub(app,0);
		}
		else{
			//スキルターゲット
			skl_target_set(app,app.selUse,skill_data_tbl[app.skillIdxSta][3]);
			//アクション（キャラ選択）←popup
			tag_area_draw_sub(app,0);
		}
	}
	private void btl_pha_com_sel_emy_set(gameSystem.GameLib app)
	{
		btl_target_reset(app);
		btl_chr_icade_reset(app);
		int i;
		if(app.btl_com_dat == 3){
			for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
				// With an item of effect kind 4, 5 or 6, enemies that are not size 2 and not at
				// position 0 are drawn at half their colour.
				if(
					app.btl_chr_size[i] != 2 && 
					(
					 item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] == 4 ||
					 item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] == 5 ||
					 item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] == 6
					) && 
					app.btl_chr_pos[i] != 0)
				{
					g3d_col_set_chr(app,i,app.btl_chr_col[i,0]*0.5f,app.btl_chr_col[i,1]*0.5f,app.btl_chr_col[i,2]*0.5f,app.btl_chr_alpha_now[i],0);
				}
			}
			skl_target_set(app,app.selUse+app.btl_ply_max,item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
		}
		else{
			for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
				// Normal attacks and target kind 5 halve the enemies for which btl_atk_chk returns
				// 0. Other commands with kind 4 or 6 halve enemies that are not size 2 and not at
				// position 0.
				if(
						(app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][3] == 5) && btl_atk_chk(app,i) == 0
					|| 
					(
					app.btl_com_dat != 1 &&
					app.btl_chr_size[i] != 2 &&
					(skill_data_tbl[app.skillIdxSta][3] == 4/*単体レンジ選択スキル*/ || skill_data_tbl[app.skillIdxSta][3] == 6) && 
					app.btl_chr_pos[i] != 0)
				)
				{
					g3d_col_set_chr(app, i, app.btl_chr_col[i,0]*0.5f, app.btl_chr_col[i,1]*0.5f, app.btl_chr_col[i,2]*0.5f,app.btl_chr_alpha_now[i],0);
				}
			}
			// selUse counts enemies from 0, so btl_ply_max is added to get the battler index.
			skl_target_set(app,app.selUse+app.btl_ply_max,skill_data_tbl[app.skillIdxSta][3]);
		}
		tag_area_draw_sub(app,0);
	}
	private void	tag_area_draw_sub(gameSystem.GameLib app, int mode)
	{
		int		i;
		// Only the first tag_set_idx_max entries are read, and -1 entries are skipped.
		for(i = 0; i < app.tag_set_idx_max; i++){
			if(app.btl_tag_set_tbl[i] != -1){
				tag_area_draw(app,app.btl_tag_set_tbl[i],mode);
			}
		}
	}
	private	void	btl_chr_icade_reset(gameSystem.GameLib app)
	{
		int	i;
		for(i = 0; i < app.btl_chr_max; i++){
				// Allies are always restored to full colour. Enemies are restored only while
				// btl_short_cut_num is below KEY_DIR_2.
				if(app.btl_short_cut_num < KEY_DIR_2 || i < app.btl_ply_max){
					g3d_col_set_chr(app,i,app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],app.btl_chr_alpha_now[i],0);//明るくセット
					btl_chr_tag_sel_col_reset(app,i);//シェーダーも明るくセット
				}
		}
	}
	
	private void tag_area_draw(gameSystem.GameLib app, int idx, int mode)
	{
		int		px,py;

		// Allies are drawn without the screen offset. The offset is put back at the end of the
		// method, so both calls must stay paired.
		if(idx < app.btl_ply_max){
			set_draw_ofs(0,0);
		}

		// Marking happens only in phases 7, KEY_DIR_9 and 2, in phase 6 unless the skill targets
		// its user, and in phase 4 when message bit 11 is set.
		if(app.btl_pha == 7 || app.btl_pha == KEY_DIR_9 || app.btl_pha == 2 || ((app.btl_pha == 6 && skill_data_tbl[app.skillIdxSta][11] != -102 && skill_data_tbl[app.skillIdxSta][3] != 2) || (app.btl_pha == 4 && (app.btl_moji_flg&(1<<11)) != 0))){
			// The projection also updates btl_chr_down_x and btl_chr_down_y, which emy_hp_bar_draw
			// reads later.
			px	= pos_x_get(app, idx,app.btl_chr_down_x[idx]);
			py	= (pos_y_get(app, idx,app.btl_chr_down_y[idx]));

			if(mode == 0){
				app.Attack_Target	= (sbyte)idx;
			}

			if(app.btl_pha == 7 || app.btl_pha == KEY_DIR_9 || app.btl_pha == 6 || app.btl_pha == 2){

				if((app.btl_moji_flg&((1<<24)|(1<<13))) == 0 && app.btl_pha != KEY_DIR_9 && mode == 0){

					// mode 0 outside phase KEY_DIR_9 sets this message bit once, unless bit 24 or
					// bit 13 is already set.
					app.btl_moji_flg |=	SYS_KEY_BUTTON_OFF;
					app.moji_time = 1;//メッセージポインターの表示さなさ予防

				}
			}

			if(app.btl_fusion_act_flg == 0 || app.btl_fusion_act_flg == 2){
				if(app.btl_auto_flg == false && app.btl_auto_flg_keep == false){	//オートターンの時は暗くしない
					btl_chr_tag_sel_col_fade(app,idx);
				}
			}
		}

		if(idx < app.btl_ply_max){
			set_draw_ofs(screen_ofx,screen_ofy);	//念には念を
		}
	}

	private void	stat_emy_hp_draw(gameSystem.GameLib app,int num , int num_max , int zoku , int x , int y, int idx)
	{
		int	dmgg = 0;

		// Column 0 of btl_chr_dam_gauge_cnt is decremented on every draw, so the HP gauge shows in
		// the damage colour for that many calls.
		if (0 < app.btl_chr_dam_gauge_cnt[idx, 0]) {
			dmgg = 1;
			app.btl_chr_dam_gauge_cnt[idx, 0]--;
		}
		btl_hp_gage_draw(app,num, num_max, x, y, zoku, dmgg);

	}
	private void	stat_emy_hp_draw2(gameSystem.GameLib app,int num , int num_max , int zoku , int x , int y, int idx)
	{
		if(zoku != 0){
			// An element of 0 draws pattern 0 instead of an entry from the element icon table.
			draw_ptn_sub(app, mon_zoku_icon_tbl[zoku], x-KEY_DIR_6-KEY_DIR_6,  y-4, 27, 27, 0);
			stat_gage_draw2(app, num    , num_max , x+KEY_DIR_ANA_ALL, y   , 0,   100);
		}
		else{
			draw_ptn_sub(app, 0, x-KEY_DIR_6-KEY_DIR_6,  y-4, 27, 27, 0);
			stat_gage_draw2(app, num    , num_max , x+KEY_DIR_ANA_ALL, y   , 0,   100);
		}
	}

	private void emy_hp_bar_draw(gameSystem.GameLib app, int idx)
	{
		// The bar starts 40 pixels left of the projected feet (+2 then -42) and 21 pixels above
		// them.
		int x  = app.btl_chr_down_x[idx] + 2;
		int y  = app.btl_chr_down_y[idx] - 24 +3;//表示場所
		x		-= 42;
		int ofs_x	= btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][2];
		int	ofs_y	= btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[idx]][3];

		// Only models at scale 1 or less are raised, by 90 pixels per unit of their z position
		// offset.
		if(app.btl_chr_scale[idx, 0] <= 1){
			y -= (int)(app.btl_chr_pos_ofsz[idx] * 90);
		}

		// The position is clamped to the screen before the raise for size 4 or size 8, so large
		// enemies can still end above 0.
		if(x < 0){
			x = 0;
		}
		if(y < 0){
			y = 0;
		}
		else if(500 + screen_ofy < y){
			y	= 500 + screen_ofy;
		}
		if(app.btl_chr_size[idx] == 4){
			y -= KEY_DIR_26;
		}
		else if(app.btl_chr_size[idx] == 8){
			y -= 76;
		}

		// While flag2 bit 21 or flag bit 17 is set, the gauge shows 0 HP, unless bcombo_ply_flg is
		// on.
		if ((app.btl_chr_flg2[idx] & (1<<21)) != 0 || (app.btl_chr_flg[idx] & (1<<17)) != 0)
		{
				if(!app.bcombo_ply_flg)
				{
					stat_emy_hp_draw(app, 0, app.btl_chr_hp_max[idx], app.btl_mst_zoku[(idx - app.btl_ply_max)],  x, y, idx);
				}
				else
				{
					stat_emy_hp_draw(app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[(idx - app.btl_ply_max)],  x, y, idx);
				}
		}
		else
		{
			stat_emy_hp_draw(app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[(idx - app.btl_ply_max)],  x, y, idx);
		}

		btl_stat_ptn_draw(app, idx, x-KEY_DIR_6 + 66, y+KEY_DIR_16-5,  app.btl_chr_stat[idx]);
	}



	/// <summary>
	/// Any nonzero dmg switches to colour 2. The gauge is 218 wide and KEY_DIR_2 high, offset from
	/// (x, y).
	/// </summary>
	private void btl_hp_gage_draw(gameSystem.GameLib app, int num, int num_max, int x, int y, int zoku, int dmg = 0)
	{
		int dmg_col = 0;

		if (dmg != 0)
		{
			dmg_col = 2;
		}

		stat_gage_draw3(app, num, num_max, x+KEY_DIR_13, y+KEY_DIR_ANA_ALL, dmg_col, 218, KEY_DIR_2);
	}

	private void emy_hp_stat_draw(gameSystem.GameLib app, int idx, int bx, int by)
	{
		int		px,py;

		int i,chr = -1;
		// The loop looks for idx among the four HUD areas. Its slot i chooses the panel, and an
		// enemy outside those areas gets no panel.
		for(i = 0; i < 4; i++){
			chr	= area_emy_idx_get(app,b_chk_area[i]);
			if(chr == idx && app.btl_chr_area[chr] == b_chk_area[i]){
				break;
			}
		}
		if(i >= 4){
			chr = -1;
		}

		setFont(0,KEY_DIR_6);

		if(chr != -1 && 0 < app.btl_chr_hp[chr]){
			int img_no	= mon_icon_tbl[(int)app.btl_chr_img_no[chr]];

			// Slots 0 and 1 are drawn in the right column (bx+246), and slots 2 and 3 in the left
			// column, with 68 pixels between rows. For example, slot 3 is drawn at (bx, by+68).
			px	= bx+246-(i/2)*246;
			py	= by + (i%2)*68;//間隔

			int w = 100;
			int h = 100;

			draw_ptn_sub(app, img_no,px+13+16,py+7,w,h,0);
			// The name is drawn only when no status mark was drawn, because the marks take its
			// place.
			int gcol	= btl_stat_ptn_draw(app, chr,px+62+16+96, py+7,  app.btl_chr_stat[chr]);

			__setColor(app, (0xffffff));

			if(gcol == 0){

				setFont(0,KEY_DIR_4);
				drawString_sub(app, emy_name_get(app,chr),px+64+16,py+9+1,8);
				setFont(0,KEY_DIR_6);
			}

			if ((app.btl_chr_flg2[chr] & (1<<21)) != 0 || (app.btl_chr_flg[chr] & (1<<17)) != 0)
			{
					if(!app.bcombo_ply_flg)
					{
						stat_emy_hp_draw(app, 0, app.btl_chr_hp_max[chr], app.btl_mst_zoku[(chr - app.btl_ply_max)],  px, py, chr);
					}
					else
					{
						stat_emy_hp_draw(app, app.btl_chr_hp_write[chr], app.btl_chr_hp_max[chr], app.btl_mst_zoku[(chr - app.btl_ply_max)],  px, py, chr);
					}
			}
			else
			{
				stat_emy_hp_draw(app, app.btl_chr_hp_write[chr], app.btl_chr_hp_max[chr], app.btl_mst_zoku[(chr - app.btl_ply_max)],  px, py, chr);
			}

			//属性アイコン表示
			if(app.btl_mst_zoku[chr - app.btl_ply_max] != 0){
				// Element icon patterns start at 761 for element 1.
				draw_ptn_sub(app, 761 + app.btl_mst_zoku[chr - app.btl_ply_max] - 1,px+10,py+10,100,100,0);
			}

			//◎敵の弱点表示
			setFont(0,KEY_DIR_4);
			// Each of the three weak-point columns is skipped when it holds -1. A value of 0 draws
			// the crossed-out label. Its gauge uses damage counter column 1, 2 or 3.
			if(app.btl_emy_weak_point[chr - app.btl_ply_max] != 0){	//敵の弱点があった時だけ表示
				if(app.btl_emy_weak_write[chr - app.btl_ply_max, 0] != -1){
					draw_ptn_sub(app, 758,px+10,py+33,100,100,0);
					if(app.btl_emy_weak_write[chr - app.btl_ply_max, 0] == 0){
						draw_ptn_sub(app, 811,px+10,py+33,100,100,0);//弱点の文字消し
					}
					int col = 0;
					if (app.btl_chr_dam_gauge_cnt[chr, 1] > 0)
					{
						col = 2;
						app.btl_chr_dam_gauge_cnt[chr, 1]--;
					}
					stat_gage_draw3(app, app.btl_emy_weak_write[chr - app.btl_ply_max, 0],app.btl_emy_weak_write_max[chr - app.btl_ply_max,0],px+KEY_DIR_13,py+33,col,KEY_DIR_14,KEY_DIR_2);
					// The shown percent is rounded down, but any amount left shows at least 1. For
					// example, 2 of 300 gives 200/300 = 0, which becomes 1.
					col = app.btl_emy_weak_write[chr - app.btl_ply_max, 0] * 100 / app.btl_emy_weak_write_max[ chr - app.btl_ply_max, 0];
					if (app.btl_emy_weak_write[chr - app.btl_ply_max, 0] > 0 && col == 0)
					{
						col = 1;
					}
					draw_kazu_str_sub(app, col,1,px+75,py+32,0,8,9);
				}

				if(app.btl_emy_weak_write[chr - app.btl_ply_max, 1] != -1){
					draw_ptn_sub(app, 759,px+89,py+33,100,100,0);
					if(app.btl_emy_weak_write[chr - app.btl_ply_max, 1] == 0){
						draw_ptn_sub(app, 811,px+89,py+33,100,100,0);//弱点の文字消し
					}
					int col = 0;
					if (app.btl_chr_dam_gauge_cnt[chr, 2] > 0)
					{
						col = 2;
						app.btl_chr_dam_gauge_cnt[chr, 2]--;
					}
					stat_gage_draw3(app, app.btl_emy_weak_write[chr - app.btl_ply_max, 1],app.btl_emy_weak_write_max[chr - app.btl_ply_max,1],px+106,py+33,col,KEY_DIR_14,KEY_DIR_2);
					col = app.btl_emy_weak_write[chr - app.btl_ply_max, 1] * 100 / app.btl_emy_weak_write_max[chr - app.btl_ply_max, 1];
					if (app.btl_emy_weak_write[chr - app.btl_ply_max, 1] > 0 && col == 0)
					{
						col = 1;
					}
					draw_kazu_str_sub(app, col,1,px+153,py+32,0,8,9);
				}

				if(app.btl_emy_weak_write[chr - app.btl_ply_max, 2] != -1){
					draw_ptn_sub(app, 760,px+169,py+33,100,100,0);
					if(app.btl_emy_weak_write[chr - app.btl_ply_max, 2] == 0){
						draw_ptn_sub(app, 811,px+169,py+33,100,100,0);//弱点の文字消し
					}
					int col = 0;
					if (app.btl_chr_dam_gauge_cnt[chr, 3] > 0)
					{
						col = 2;
						app.btl_chr_dam_gauge_cnt[chr, 3]--;
					}
					stat_gage_draw3(app, 
						app.btl_emy_weak_write[chr - app.btl_ply_max, 2], //val
						app.btl_emy_weak_write_max[chr - app.btl_ply_max, 2],//val_max
						px+186,//x
						py+33,//y
						col,//col
						KEY_DIR_14,//width
						KEY_DIR_2//height
						);
					col = app.btl_emy_weak_write[chr - app.btl_ply_max, 2] * 100 / app.btl_emy_weak_write_max[chr - app.btl_ply_max, 2];
					if (app.btl_emy_weak_write[chr - app.btl_ply_max, 2] > 0 && col == 0)
					{
						col = 1;
					}
					draw_kazu_str_sub(app, col,1,px+234,py+32,0,8,9);
				}
			}

		}
		setFont(0,KEY_DIR_6);
	}

	private void	btl_com_pha_reset(gameSystem.GameLib app)
	{
		app.sftKeyChg		= 0;
		app.btl_com_pha		= 0;
		// The camera is reset to its initial animation state before the default battle camera is
		// set up.
		btl_cha_alpha_reset(app,2);

		btl_cam_anime_ini_state_reset(app);

		set_3d_camera(app,btl_default_cam_type_get(app,1));

		app.not_flip_cnt		= 1;
	}
	private void	btl_skl_motion_reset(gameSystem.GameLib app)
	{
		// This only runs for an ally at the head of the queue, and only while other_flg bit 4 is
		// clear.
		if(app.btl_act_que_tbl[0] < app.btl_ply_max && (app.other_flg&(1<<4)) == 0){
			if(skl_hatudou_motion_type[app.skillIdxSta] == 0){
				// Any of status bits 8 to 13 or 15 to 18, or HP below a fifth of its maximum,
				// plays motion 4 instead of the skill motion. For example, with a maximum of 500,
				// an HP of 99 counts as low.
				if((app.btl_chr_stat[(int)app.btl_act_que_tbl[0]]&((1<<18)|(1<<17)|(1<<16)|(1<<15)|(1<<13)|(1<<12)|(1<<11)|(1<<10)|(1<<9)|(1<<8))) != 0 || app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] < app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]]/5){
					btl_animation_req(app.scr_hensu[269+app.btl_act_que_tbl[0]],4,0.0f,0);
				}
				else if(app.skillIdxSta != 106 && app.skillIdxSta != 110){
					btl_animation_req(app.scr_hensu[269+app.btl_act_que_tbl[0]] ,motion_chg_chk(app, app.btl_act_que_tbl[0] ,KEY_DIR_9 ),0.0f,0);		//スキル発動
				}
			}
			else{
				if((app.btl_chr_stat[(int)app.btl_act_que_tbl[0]]&((1<<18)|(1<<17)|(1<<16)|(1<<15)|(1<<13)|(1<<12)|(1<<11)|(1<<10)|(1<<9)|(1<<8))) != 0 || app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] < app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]]/5){
					btl_animation_req(app.scr_hensu[269+app.btl_act_que_tbl[0]],4,0.0f,0);
				}
				else{
					btl_animation_req(app.scr_hensu[269+app.btl_act_que_tbl[0]] ,motion_chg_chk(app, app.btl_act_que_tbl[0] ,KEY_DIR_9 ),0.0f,0);		//スキル発動
				}
			}
		}
	}

	private	void	uno_obj_reset(gameSystem.GameLib app , int chr)
	{
		// The row of btl_chr_uno_obj comes from btl_narabi_idx_get, while the GSYS entries below
		// are indexed by chr directly.
		int	i = btl_narabi_idx_get(app, chr);
		//OBJを消し
		for(int j = 0; j < 11; j++){
			if(app.btl_chr_uno_obj[i,j] != null){
				GameObject.Destroy(app.btl_chr_uno_obj[i,j]);
				app.btl_chr_uno_obj[i,j] = null;
			}
		}

		//DDOLのオブジェクトリセット
		GSYS.gobj3d_tbl[chr] = null;
		GSYS.obj_animator[chr] = null;
		GSYS.obj_renderer[chr] = null;
		// The load names are reset along with the objects, so a later load of the same model does
		// not treat it as already loaded.
		GSYS.obj_color[chr] = Color.black;

		GameObject.Destroy(GSYS.cobj_data_obj[chr]);
		GSYS.cobj_data_obj[chr] = null;

		GSYS.keep_read_fbx_name[chr] = RENTALIN.TEXT.no2088;
		GSYS.cobj_ply_motion_name[chr] = RENTALIN.TEXT.no2089;
	}

	// ■---------------------------------------------■
	// ■  戦闘キャラの画面位置
	// ■---------------------------------------------■
	// The object of battler idx: a player's model is GSYS.cobj_data_obj[chr], an enemy's is
	// 9 + its enemy slot (as btl_fuyuu_pos_reset uses them). null when there is none.
	private GameObject btl_chr_obj_get(gameSystem.GameLib app, int idx)
	{
		int ix;
		// An out-of-range idx, or a model slot outside cobj_data_obj, gives null. Callers then
		// keep their old position.
		if(idx < 0 || idx >= app.btl_chr_max){
			return null;
		}
		if(idx < app.btl_ply_max){
			ix	= app.scr_hensu[269+idx];
		}
		else{
			ix	= 9+(idx-app.btl_ply_max);
		}
		if(ix < 0 || ix >= GSYS.cobj_data_obj.Length){
			return null;
		}
		return GSYS.cobj_data_obj[ix];
	}

	/// <summary>
	/// Screen x (960 wide layout) of the feet of battler idx, from its model through the camera the
	/// battle is seen with (btl_cam_obj_res; the main camera when there is none); kept in btl_chr_down_x
	/// for the drawings that read it directly. Without a model or a camera, or behind the camera, x
	/// comes back unchanged.
	/// </summary>
	private int pos_x_get(gameSystem.GameLib app, int idx, int x)
	{
		GameObject obj	= btl_chr_obj_get(app, idx);
		Camera cam		= (app.btl_cam_obj_res != null) ? app.btl_cam_obj_res.GetComponent<Camera>() : Camera.main;
		if(obj == null || cam == null || Screen.width <= 0){
			return x;
		}
		// WorldToScreenPoint gives pixels from the bottom left. A negative z means the point is
		// behind the camera.
		Vector3 p	= cam.WorldToScreenPoint(obj.transform.position);
		if(p.z < 0){
			return x;
		}
		// The pixel x is scaled to the 960-wide layout. For example, 960 on a 1920-pixel screen
		// gives 480.
		x	= (int)(p.x * 960 / Screen.width);
		app.btl_chr_down_x[idx]	= x;
		return x;
	}

	/// <summary>
	/// Screen y (640 high layout, 0 at the top) of the feet of battler idx, as pos_x_get; kept in
	/// btl_chr_down_y.
	/// </summary>
	private int pos_y_get(gameSystem.GameLib app, int idx, int y)
	{
		GameObject obj	= btl_chr_obj_get(app, idx);
		Camera cam		= (app.btl_cam_obj_res != null) ? app.btl_cam_obj_res.GetComponent<Camera>() : Camera.main;
		if(obj == null || cam == null || Screen.height <= 0){
			return y;
		}
		Vector3 p	= cam.WorldToScreenPoint(obj.transform.position);
		if(p.z < 0){
			return y;
		}
		// Unity's screen y counts up from the bottom, so it is flipped. For example, 270 on a
		// 1080-pixel screen gives 640 - 160 = 480.
		y	= 640 - (int)(p.y * 640 / Screen.height);
		app.btl_chr_down_y[idx]	= y;
		return y;
	}

	// ■---------------------------------------------■
	// ■  ゲージ
	// ■---------------------------------------------■
	// Gauge colours by col: 0 HP (green), 1 SP (blue), 2 just damaged (red), 3 and up yellow.
	static readonly int[] stat_gage_col_tbl = { 0x30d040, 0x3080f0, 0xf03030, 0xf0d030 };

	private void stat_gage_draw_sub(gameSystem.GameLib app, int num, int num_max, int x, int y, int col, int w, int h, int alpha)
	{
		int fill = 0;
		if(num_max > 0 && num > 0){
			// The product is computed in long so that w times a large num cannot overflow. For
			// example, w 218 with 5000 of 9999 gives 109.
			fill	= (int)((long)w * num / num_max);
			// Any positive num with a positive maximum fills at least 1 pixel, and a num above the
			// maximum is capped at the full width.
			if(fill <= 0){
				fill	= 1;		// a remainder shows at least one pixel
			}
			if(fill > w){
				fill	= w;
			}
		}
		// col is clamped to the table, so values of 3 and up all use the last colour.
		if(col < 0){
			col	= 0;
		}
		if(col >= stat_gage_col_tbl.Length){
			col	= stat_gage_col_tbl.Length - 1;
		}
		// alpha arrives in percent and is mapped to 0..255. For example, 100 gives 255 and 50
		// gives 127.
		alpha	= alpha * 255 / 100;
		// The dark backing always spans the full width, and the fill is drawn over it from the
		// left.
		fillRect_halfRGB(x, y, w, h, 0x202020, alpha, 0);
		if(fill > 0){
			fillRect_halfRGB(x, y, fill, h, stat_gage_col_tbl[col], alpha, 0);
		}
	}

	/// <summary>
	/// Small gauge, 100 x 8 at (x, y): num of num_max in colour col, alpha percent.
	/// </summary>
	private void stat_gage_draw2(gameSystem.GameLib app, int num, int num_max, int x, int y, int col, int alpha)
	{
		stat_gage_draw_sub(app, num, num_max, x, y, col, 100, 8, alpha);
	}

	/// <summary>
	/// Gauge w x h at (x, y): num of num_max in colour col (0 HP, 1 SP, 2 damage), opaque.
	/// </summary>
	private void stat_gage_draw3(gameSystem.GameLib app, int num, int num_max, int x, int y, int col, int w, int h)
	{
		stat_gage_draw_sub(app, num, num_max, x, y, col, w, h, 100);
	}

	// ■---------------------------------------------■
	// ■  状態表示
	// ■---------------------------------------------■
	/// <summary>
	/// Status marks of battler idx in a row from (x, y), 12 x 12 each, 14 apart: one per raised
	/// (red) or lowered (blue) parameter of stat, as st_icon_draw_num_get counts them, then one per
	/// other status bit 8 up (purple; the status ups red). Returns how many were drawn.
	/// </summary>
	private int btl_stat_ptn_draw(gameSystem.GameLib app, int idx, int x, int y, int stat)
	{
		int cnt	= 0;
		// Each of parameters 0 to 3 gives at most one mark. The raised bit p takes priority over
		// the lowered bit p+4, so stat 0x11 draws only a red mark.
		for(int p = 0; p < 4; p++){
			if((stat & (1<<p)) != 0){
				fillRect_halfRGB(x + cnt*14, y, 12, 12, 0xe04040, 255, 0);
				cnt++;
			}
			else if((stat & (1<<(p+4))) != 0){
				fillRect_halfRGB(x + cnt*14, y, 12, 12, 0x4060e0, 255, 0);
				cnt++;
			}
		}
		// Bits 4 to 7 are read only as lowered flags above. Every set bit from 8 up adds its own
		// mark after the parameter marks.
		for(int b = 8; b < 32; b++){
			if((stat & (1<<b)) != 0){
				// The status ups of btl_chr_status_up_get (9, 10, 11, KEY_DIR_1) are red like
				// the raised parameters.
				int rgb	= (b == 9 || b == 10 || b == 11 || b == KEY_DIR_1) ? 0xe04040 : 0xa040c0;
				fillRect_halfRGB(x + cnt*14, y, 12, 12, rgb, 255, 0);
				cnt++;
			}
		}
		return cnt;
	}

	/// <summary>
	/// 1 when battler idx is in the target list of the action being chosen, else 0.
	/// </summary>
	private int target_set_chk(gameSystem.GameLib app, int idx)
	{
		// Only the first tag_set_idx_max entries of the target list are searched.
		for(int i = 0; i < app.tag_set_idx_max; i++){
			if(app.btl_tag_set_tbl[i] == idx){
				return 1;
			}
		}
		return 0;
	}
}
