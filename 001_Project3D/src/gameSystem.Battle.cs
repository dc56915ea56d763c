using UnityEngine;

public partial class gameSystem{
    string del_motion_name;
    public GameObject now_act_ply_obj;
    public Vector3 now_act_ply_pos;
    public Vector3 now_act_ply_scale;
    string now_ply_motion_name;
    public GameObject now_tag_obj;
    public Vector3 now_tag_pos;



    //**************************************
    //追撃を受けた順にタグへ攻撃要求する数値を作る
    //と同時に　要求フラグもクリアする
    //**************************************
    void tag_req_wait_set( GameLib app , int tag )
    {
        int loop;
        int tag_idx;
        int req_wait = 0;

        // Delays are built only when no auto-flag change is pending, sys_save[22] is 1 and auto
        // battle is off. Otherwise the previous delay table is left untouched.
        if( app.btl_auto_flg_chg_chk_flg == false && app.sys_save[22] == 1 && app.btl_auto_flg == false )
        {
            for( loop = 0 ; loop < KEY_DIR_SC_UP   ; loop++ )
            {
                app.btl_req_wait_time_chk[ loop ] = false;
            }

            //プレイヤーがタグ攻撃した場合と敵がタグ攻撃した場合場所を選択しないといけない
            //プレイヤーがタグ攻撃した場合は敵の前列に対して追撃フラグを見る
            //敵がタグ攻撃した場合はプレイヤーの前列に対して見る
            int tag_st,tag_ed;
            tag_st = 0;tag_ed = app.btl_ply_max;

            // The slots scanned depend on whether tag is a player or an enemy index. Enemy tags
            // scan slots 5 to 10.
            if( tag >= app.btl_ply_max )
            {
                tag_st = 5;tag_ed = 11;
            }

            for( loop = tag_st ; loop < tag_ed ; loop++ )
            {
                tag_idx = area_emy_idx_get( app , loop );
                if( tag_idx != -1 )
                {
                    // Only the first matching entry in the tag table counts. A combatant already
                    // given a delay keeps its earlier, smaller value.
                    for( int i = 0 ; i < app.tag_set_idx_max ; i++ )
                    {
                        if( app.btl_tag_set_tbl[i] == tag_idx )
                        {
                            //すでに追撃が入っている場合は入れるのをやめる
                            if( app.btl_req_wait_time_chk[ tag_idx ] == false )
                            {
                                app.btl_req_wait_time[ tag_idx ] = (sbyte)req_wait;
                                app.btl_req_wait_time_chk[ tag_idx ] = true;
                                     
                                // Delays follow the scan order. The first hit target gets 0, the
                                // second 6, the third 12.
                                req_wait += 6;//次の追撃被弾遅延は6フレーム後
                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    //**************************************
    //敵ターン開始時に　現オブジェクトの状態と
    //テーブルにあるデータが一致しているかチェックする
    //**************************************
    int tag_emy_chr_chg_chk( GameLib app )
    {
        // Returns 1 when tag judgement applies and 0 when it doesn't. Selections other than 3, 99,
        // 1 and 4 always return 1.
        int check = 1;

        //アイテムを使用したか
        if( app.selBtl == 3 )
        {
            // For items, the effect-table bitmask in column 2 alone decides.
            if( ( item_effect_no_tbl[ (int)app.have_item_list[ app.itemIdx ] ][2] & 1075511808 ) != 0 )
            {
                check = 0;
            }
        }
        else if( app.selBtl == 99 || app.selBtl == 1 || app.selBtl == 4 )
        {
            //変身中はタグ判定なし
            if( app.skillIdxSta >= 106 && app.skillIdxSta < 124 )
            {
                check = 0;
            }
            else
            {
                //フォーム中はタグ判定なし
                if( ( skill_data_tbl[ app.skillIdxSta ][3] == 13 ||
                        skill_data_tbl[ app.skillIdxSta ][3] == 15 || 
                        skill_data_tbl[ app.skillIdxSta ][3] == 11 || 
                        skill_data_tbl[ app.skillIdxSta ][3] == 8 ||
                        skill_data_tbl[ app.skillIdxSta ][3] == 6 ||
                        ( skill_data_tbl[ app.skillIdxSta ][2] == 2 && skill_data_tbl[ app.skillIdxSta ][3] == 12 ) ||
                        ( skill_data_tbl[ app.skillIdxSta ][2] == 1 && skill_data_tbl[ app.skillIdxSta ][3] == 12 ) )
                        && app.skillIdxSta >= 48 && app.skillIdxSta < 106 )
                {
                    if( living_chr_get( app , 0 ) <= 1 )        //最後の仲間
                    {
                        return 0;
                    }
                }

                if( skill_data_tbl[ app.skillIdxSta ][8] == 25 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 63 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 150 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 88 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 179 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 95 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 70 ||
                    skill_data_tbl[ app.skillIdxSta ][3] == 2 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 227 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 169 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 97 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 40 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 39 ||
                    skill_data_tbl[ app.skillIdxSta ][8] == 154 )
                {
                    check = 0;
                }
                else if( skill_data_tbl[ app.skillIdxSta ][3] == 4 ||
                         skill_data_tbl[ app.skillIdxSta ][3] == 6 ||
                         skill_data_tbl[ app.skillIdxSta ][3] == 5 )
                {
                    check = 0;

                    //敵が全滅しているか？
                    for( int loop = 0 ; loop < app.btl_ply_max ; loop++ )
                    {
                        if( app.btl_chr_pos[ loop ] == 0  && 
                            app.btl_chr_hp[ loop ] > 0 )
                        {
                            check = 1;break;
                        }
                    }
                }
            }
        }

        return check;
    }

    void btl_data_ini( GameLib app )
    {
        bool b_wk;

        // The auto flag is restored from its kept value. The motion change runs only if that
        // actually changed it.
        b_wk = app.btl_auto_flg;
        app.btl_auto_flg = app.btl_auto_flg_keep;

        if( b_wk != app.btl_auto_flg )
        {
            btl_auto_motion_chg( app );
        }

        app.trans_action_time = 0;      //変身アクションのタイマー
        app.trans_chg_flg = false;
        app.ret_btl_pha_idx = 0;        //戻る先のカウンター
        app.skillIdxSta = 0;            //戦闘回数
        app.moji_time = 0;              //帰る先チェック用
        app.btl_moji_flg = 0;
        app.selBtl = 0;                 //選択中の戦闘指定
        app.selBtlBk = get_btl_com_to_idx( app , 0 , 1 );     //選択中の戦闘指定のバックアップ
        app.other_flg = 0;              //攻撃タイプに関わるフラグ
        app.btlemyTime = 0;
        app.itemIdx = 0;                //使用アイテム
        app.itemIdxSta = 0;             //使用アイテム戻る用
        app.nor_atk_num = 1;            //通常攻撃の回数

        // Turn counting, gauge gain and the combo reset all happen only when bit 4 of the actor's
        // flag is clear. When it is set, only the combo reset can run, and only if the actor
        // changed.
        if( (app.btl_chr_flg[ app.btl_act_que_tbl[0] ] & 4) == 0 )
        {
            //同じキャラクターの場合は行動回数を増やさない
            //サブメンバー追加
            //スキル発動中の場合はスキル発動中でターンは増やさない
			if( app.bcombo_ply_flg == false && app.turn_through_chr != app.btl_act_que_tbl[0] &&
                app.btl_fusion_act_flg == 0 )
			{
                //合使中で２回目の時はターンを増やさない
                app.btl_chr_turn[ app.btl_act_que_tbl[0] ]++;

                if( app.btl_act_que_tbl[0] >= app.btl_ply_max )
	            {
		            //全滅ターン増やす
		            if( app.btl_act_que_tbl[0] == ( 999 + app.btl_ply_max ) )
		            {
			            for( int ii = app.btl_ply_max ; ii < app.btl_chr_max ; ii++ )
			            {
				            if( app.btl_chr_hp[ii] <= 0 )
				            {
					            app.btl_chr_death_turn[ii-app.btl_ply_max]++;
				            }
			            }
		            }
		
		            //ターン開始時発動するスキル　敵のキャラのオートフラグを見るようにした
		            for( int ii = 0 ; ii < 4 ; ii++ )
		            {
			            // The think tables are indexed relative to the enemy slot. All 4 target
			            // entries are cleared and the skill is reset to -1.
			            app.emy_chk_think_target[app.btl_act_que_tbl[0]-app.btl_ply_max, 0, ii] = 0;
                        app.emy_chk_think_skill[app.btl_act_que_tbl[0]-app.btl_ply_max, 0] = -1;
		            }
	            }
	            else
	            {
                    // A player gets 5 gauge with equipment effect 103, otherwise 1.
                    if( soubi_kouka_chk( app , app.btl_act_que_tbl[0] , 103 ) != 0 )
                    {
                        tr_gauge_add( app , 5 , app.btl_act_que_tbl[0] );
                    }
                    else
                    {
                        tr_gauge_add( app , 1 , app.btl_act_que_tbl[0] );
                    }
	            }

	            //戦闘開始ターン増やす
	            app.btl_all_trun++;

	            //戦闘だったら意識回数も増やす
	            if( app.keep_act_chr_idx < app.btl_ply_max )
	            {
		            if( app.btl_high_total_dam2 < app.btl_total_dam2 )
		            {
			            app.btl_high_total_dam2 = app.btl_total_dam2;
		            }
	            }
	            app.btl_total_dam2 = 0;
			}

			//本来はここだけでよいのだが、合使でターンを回すと　絶影が、常時化
			//してしまうバグがあるようなので、ここに対策を入れる
            //	合使判定がタイミング悪く通らないことがあるらしい　ので　ここで途中の判定
            //	に入った場合は、とりあえず合使判定でコンボを0にしない処理を打ち切らせてみる

            if( app.skl_combo_num_flg == false && app.bcombo_ply_flg == false )
            {
                app.skl_combo_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;      //コンボ数0
            }
        }
        else
        {
            //変身などによるパーティ表示変更
            if( app.keep_act_chr_idx != app.btl_act_que_tbl[0] && app.skl_combo_num_flg == false && app.bcombo_ply_flg == false )
            {
                app.skl_combo_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;      //コンボ数0
            }
        }

        //メッセージクリアも　同キャラの場合はクリアしないようにする
        if( app.btl_code_msg_draw_flg )
        {
            btl_msg_log_clear( app );
        }

        // keep_act_chr_idx still holds the previous actor up to this point. The damage-record
        // check above and the combo reset in the else branch both compare against it, so this
        // assignment must stay after them.
        app.keep_act_chr_idx = (sbyte)app.btl_act_que_tbl[0];

        for( int ii = 0 ; ii < 4 ; ii ++ )
        {
            //連携攻撃クリアフラグ
            app.renkei_atk_clr_flg[ii] = false;
            //属性フラグ
            app.ply_zoku_chg_flg[ii] = 0;
        }

        //追撃消滅フラグ保存領域
        for( int ii = 0 ; ii < 4 ; ii++ )
        {
            app.fa_tuika_dam_flg2[ii,0] = false;
            app.fa_tuika_dam_flg2[ii,1] = false;
            app.fa_tuika_dam_flg2[ii,2] = false;
            app.fa_tuika_dam_flg2[ii,3] = false;
            app.fa_tuika_dam_flg2[ii,4] = false;
        }
        app.btl_tuika_atk_flg = false;

        for( int i = 0 ; i < 12 ; i++ )
        {
            app.btl_chr_drain_damage[ i ] = 0;
            app.btl_req_wait_time[ i ] = 0;
            app.buki_kouka_chk_flg[ i ] = false;
            app.tuigeki_chk_flg[ i ] = false;
            app.tuigeki_tag_keep[ i ] = 0;

            for( int ii = 0 ; ii < app.btl_chr_dam_gauge_cnt.GetLength( 1 ) ; ii++ )
            {
                app.btl_chr_dam_gauge_cnt[ i , ii ] = 0;
            }

            app.btl_chr_repeat_cnt[ i ] = 0;
        }

        //自分がスキルを発動中か
        //スキル発動中は判定ループに入らないようにする
        if( app.bcombo_ply_flg == false && 
            app.btl_fusion_act_flg == 0 )
        {
            //コンボ数を増やさないように
            for( int i = 0 ; i < 12 ; i++ )
            {
                app.dam_keep_tbl[ i ] = 0;
                app.over_kill_num[ i ] = 0;
            }

            app.btl_auto_flg_chg_chk_flg = false;
            app.subsuteyu_flg = false;
            app.skill_act_flg = false;
            app.skl_death_set_flg = false;
            app.bcombo_num_idx = 0;
            app.stan_chk_dam_idx = -1;
        }
        else
        {
            app.moji_time = app.btlaniTime = 30;
            app.skill_act_flg = false;
        }

        app.emy_attack_flg = false;
        app.btl_damage_point = 0;
        app.battle_efe_idx = -1;
        app.selUse = 0;
        app.damage_wait = 0;
        shared_data.effect_data_num = 0;
        app.reflect_cnt = 0;
        app.reflect_cnt_keep = 0;
        app.double_atk_death_time = -1;
        app.mov_chk_cnt = app.efe_chk_cnt = 0;
        app.btlaniTime2 = -1;
        app.btl_shouhi_hp = app.btl_shouhi_ep = 0;
        for( int i = 0 ; i < 16 ; i++ )
        {
            app.steal_item_no[ i ] = -1;
            app.steal_msg[ i ] = RENTALIN.TEXT.no2277;
        }
        app.kibako_idx = 0;

        app.top_tag_idx = -1;
    
        app.get_bskill_num = -1;        //負け時に覚えたスキルの番号

        bool shade;
	    shade = false;
    
        app.dam_req_num = 0;            //覚醒が発動したキャラクターのダメージ要求数
        app.dam_req_idx = -1;           //覚醒が発動したキャラクターのダメージ要求番号
        app.steal_msg_draw_idx = app.steal_msg_idx = -1;

        shared_data.wait_ofs = 0;       //ウエイトを見た目上だけのオフセットを足す

        app.ref_dam_pt = 0;				//反射したダメージの値

        app.btl_keep_sp = 0;            //戦闘開始時点で回復したSPを記録しておく
        app.btl_keep_bp = 0;            //戦闘開始時点で回復したBPを記録しておく

        app.stan_button_draw_time = 0;  //操作説明を覚醒中止で表示

        app.btl_menu_flg = false;
        app.kaiwa_flg = false;
        app.inferno_flg = false;	//flagment_aチェック
        app.d_dnt_chk = shade;	//影走り使用済み
        app.esc_win_flg = false;
        app.death_set_flg = false;
        app.non_act_flg = false;
        app.mahi_sleep_flg = false;
        app.rand_dam_req_flg = false;
        app.dam_limit_flg = false;
        app.dam_ref_flg = false;
        app.non_pos_reset_flg = false;
        app.ran_dam_flg = false;
        app.nor_atk_heel_flg = false;
        app.tag_set_flg = false;
        app.nakama_kougeki_flg = false;
        app.steal_msg_flg = false;
        app.semi_auto_flg = false;
        app.trust_skill_flg = false;
        app.she_hit_flg = false;
        app.jyogai_flg = false;
        app.atk_tuigeki_flg = false;
        shared_data.efe_chr_draw_flg = 0;

        app.now_turn_chr = app.btl_act_que_tbl[0];
        app.item_show_mode = 0;         //使用アイテムのアップを見せない

        if( app.bcombo_ply_flg == false )
        {
            app.skl_combo_num_flg = false;
        }

        app.skill_miss_flg = false;

        //ターゲットカーソルの初期化
        if( app.btl_act_que_tbl[0] < app.btl_ply_max )
        {
            sel_ctrl_sub_init( app , 0 , app.selBtlBk , 
                5 , 
                1 , 
                1 
                );
        }

        if( app.btl_msg_log_time < 0 && app.bcombo_ply_flg == false )
        {
            btl_msg_log_clear( app );
        }

        for( int ii = 0 ; ii < 35 ; ii++ )
        {
            shared_data.one_draw_efe_idx[ii] = -1;
        }

        app.ply_stat_draw_flg = 1;

        app.dam_ref_cnt = 0;
        app.skill_dam_up_flg = false;
        app.atk_critical_flg = false;
        app.hoshoku_flg = false;        //捕食フラグ
        app.ncall_idx = 0;              //この敵の１行動の暗器の種類を覚える	通常Ｓ攻ともに8種類
        app.btl_counter_use_idx = -1;
        app.btl_emy_sum_damage = 0;
        app.btl_skill_idx_bak = -1;
        app.btl_acm_mov_wait = 0;
        app.death_voi_wait = 0;
        app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
        app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
        app.dam_draw_num = 0;
        app.btl_efe_cam_roll_flg = false;
        app.tag_chg_flg = false;
        app.atk_rot_req_flg = false;
        app.tag_area_draw_wait = 0;
        app.drop_item_msg_idx = 0;

        app.keep_snd_wait = app.keep_atk_wait = 0;
        app.btl_com_pha = 0;
        app.btl_over_kill_max = 0;
        app.btl_damage_max = 0;
        app.btl_item_use_cnt = 0;
        app.kp_tag_lock_idx = -1;
        app.btl_menu_move_set_time = 0;
        app.voice_req_dat = -1;
        app.voice_req_wait = 0;
        app.ran_critical_flash_wait = 0;
        app.learning_skill_no = -1;
        app.learning_msg_wait = 0;
        app.moshasu_chg_idx = 0;
        app.moshasu_wait = 0;
        app.tuigeki_tag_keep_idx = 0;

        app.brave_arts_use = false;
        app.btl_menu_move_set_flg = false;

        app.dcounter_end_flg = false;
        app.dcounter_chk_flg = false;
        app.hinshi_hit_flg = false;

        now_act_ply_obj    =
        now_tag_obj        = null;
        del_motion_name    = RENTALIN.TEXT.no2278;
        now_act_ply_pos    =
        now_tag_pos        =
        now_act_ply_scale  = Vector3.zero;
        now_ply_motion_name = RENTALIN.TEXT.no2279;

        // From the second counted turn on, each turn init releases voices, requests a resource
        // unload and forces a full garbage collection.
        if( app.btl_all_trun > 1 )
        {
            btl_voi_all_release();
            GSYS.res_unload_req_flg = 1;
            System.GC.Collect();
        }

        app.atk_spd_up_flg = false;
		app.efe_req_wait_chk = false;
		app.two_active_flg = false;			//ツーアクティブフラグ

        app.kiri_kouka_set_flg = false;		//桐夜効果クリアフラグ
        app.stat_wep_kouka_chk = false;
		app.blvup_efe_req_flg = false;		//死後エフェクト出した時のみ使用
        app.tap_key_select = false;

        //追加入れ替えフラグクリア
        app.fa_tuika_dam_flg[0] = false;
        app.fa_tuika_dam_flg[1] = false;
        app.fa_tuika_dam_flg[2] = false;
        app.fa_tuika_dam_flg[3] = false;
        app.fa_tuika_dam_flg[4] = false;
        
		app.pre_action_csr = 5;//先行入力ターゲットの挙動を戻す
        // A value of 2 is preserved across turns; any other value is reset.
        if( app.taihou_csr_flg != 2 )
        {
            app.taihou_csr_flg = 0;                 //対峙コマンド選択処理完了フラグ
        }

        app.skill_use_flg = false;              //スキル使用チェックフラグ

        app.doubling_flg = false;               //ジャッジメント小研究  スキル終了チェック
        app.btl_hatudou_motion_end_flg = false;
        app.btl_hatudou_motion_end_flg2 = false;

        app.kanden_skill_cancel = 0;            //覚醒演出の開始番号と終了番号に割り込むスキルの番号
        cam_shake_flg    = false;               //プロテウスのカメラ振動フラグ

        app.skl_first_dam_up_flg = 0;           //stat_ok1_flg 「逃走リストにより敵が逃走から身を守る」発動後は解除
    }

    //**************************************
    //指定キャラのHPが0になっているかチェックする
    //**************************************
    int chr_death_get( GameLib app , int chr )
    {
        int loop;
        // Returns 0 when any living player slot maps to chr through scr_hensu[269 + slot],
        // otherwise 1. With no player slots it returns 1.
        int death = 1;

        for( loop = 0 ; loop < app.btl_ply_max ; loop++ )
        {
            if( app.btl_chr_hp[loop] > 0 && app.scr_hensu[269+loop] == chr )
            {
                death = 0;
                break;
            }
        }   

        return death;
    }

    //************************************************************
    //ダメージ表示要求( ＋　オーバーキル　＋　ダメージ蓄積)
    //************************************************************
    int dam_draw_req_sub( GameLib app , int idx , int dam , int wait , int dam_flg )
    {	
	    int r_dam;
	    int dflg;
	
	    // A dam_flg of 0 selects the default flag 22.
	    if( dam_flg == 0 )
	    {
		    dflg = 22;
	    }
	    else
	    {
		    dflg = dam_flg;
	    }
        //オーバーキル回数が０じゃない=二回目以降の追撃ではない
        //かつ回復ではない
	    if( app.over_kill_num[idx] != 0 && dam < 0 )
        {
            //敵　または　仲間
            if( ( idx >= app.btl_ply_max &&
                  app.scr_hensu[317] != 999 &&
                  app.btl_emy_no[ idx - app.btl_ply_max ] != 999 &&
                  app.btl_emy_no[ idx - app.btl_ply_max ] != 999 &&
                  app.btl_emy_no[ idx - app.btl_ply_max ] != 999 &&
                  app.btl_emy_no[ idx - app.btl_ply_max ] != 999 ) || idx < app.btl_ply_max )
            {
                //２回目以降の追撃がはいるときはコンボを立てない
                dam_draw_req( app , idx , 0 , 21 , 10 , wait );

                //味方の場合は 1/20表示
                if( idx < app.btl_ply_max )
                {
                    // Allies show one twentieth of the damage. Integer division truncates toward
                    // zero, so -100 becomes -5 and -15 becomes 0, which is then forced to -1. A
                    // hit never shows as zero. r_dam is this scaled value, not what dam_draw_req
                    // returns.
                    dam /= 20;
                    if( dam == 0 )
                    {
                        dam = -1;
                    }
                    dam_draw_req( app , idx , dam , 20 , 14 , wait + 4 );
                    r_dam = dam;
                }
                else
                {
                    r_dam = dam_draw_req( app , idx , dam , dflg , 14 , wait + 4 );
                }
            }
            else
            {
                r_dam  = dam_draw_req( app , idx , dam , dflg , 14 , wait );
            }
        }
        else
        {
            r_dam  = dam_draw_req( app , idx , dam , dflg , 14 , wait );
        }
	
	    // Damage is kept only for enemy slots, only when the request returned a nonzero value,
	    // only when non_death_chk is 0, and never for flags 1, 27, 28 or 29.
	    if( r_dam != 0 && 
            non_death_chk( app , idx ) == 0 &&     //一段階死亡ではなかったら
            dflg != 1 && 
            dflg != 27 && 
            dflg != 29 && 
            dflg != 28 && 
            idx >= app.btl_ply_max )			//敵専用
        {
            // A negative r_dam is damage and is added as a positive amount. A positive r_dam
            // lowers the kept total, but only before the first overkill.
            if( app.over_kill_num[idx] == 0 || r_dam < 0 )
            {
                app.dam_keep_tbl[idx] += ( r_dam * -1 );
                // The running total is clamped at 99,999,999.
                if( app.dam_keep_tbl[idx] > 99999999 )
                {
                    app.dam_keep_tbl[idx] = 99999999;
                }
            
                //	通常攻撃でダメージを受け　ＨＰが１になり死亡扱いになる場合は次の攻撃で死亡する
                if( dflg == 8 && app.over_kill_num[idx] == 0 && app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] )
                {
                    app.dam_keep_tbl[idx] = app.btl_chr_hp[idx] - 1;
                }

                // Overkill is counted each time the accumulated damage reaches or passes current
                // HP. For example, HP 500 with 480 already kept and a 40 hit gives 520, so
                // over_kill_num becomes 1. Flags 24, 8 and 30 never add overkill here.
                if( app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] &&
				    dflg != 24 &&
                    dflg != 8 &&
					dflg != 30 )
                {
                    app.over_kill_num[idx]++;
                }
            }
        }
	
	    return (r_dam);
    }	

    //************************************************************	
    //ノーマル攻撃スキルにより状態付与
    //************************************************************
    void all_stat_set( GameLib app , int idx , int mode , int rnd , int wait )
    {
        // dflg records whether the first status roll hit. The later btl_status_set calls may
        // change attack_hit_flg, so the flag is restored from dflg at the end. A mode outside 0 to
        // 3 leaves attack_hit_flg false.
        int dflg = 0;
        int stat_wait = 5;
        int pos_wait = 5;

        app.attack_hit_flg = false;

        if( mode == 0 )
	    {
            btl_status_set( app , idx , 10 , rnd );
            if( app.attack_hit_flg == true ){
                dflg = 1;
                stat_counter_set( app , idx , 2 , stat_wait , pos_wait );
                //　　剥がれ
                btl_status_set( app , idx , 9 , 200 );
                stat_counter_set( app , idx , 1 , stat_wait , pos_wait );

                btl_mini_dat_set( app , idx );
                efe_pos_set( app , idx , 0 );
            }
	    }
	    else if( mode == 1 )
	    {
		    btl_status_set( app , idx , 10 , rnd );
            if( app.attack_hit_flg == true ){
                dflg = 1;
                stat_counter_set( app , idx , 2 , stat_wait , pos_wait );
                //　　剥がれ
                btl_status_set( app , idx , 9 , 200 );
                stat_counter_set( app , idx , 1 , stat_wait , pos_wait );

                btl_status_set( app , idx , 11 , 200 );
                stat_counter_set( app , idx , 4 , stat_wait , pos_wait );
                app.btl_chr_flg[ idx ] |= 262144;
                btl_status_set( app , idx , 15 , 200 );
                stat_counter_set( app , idx , 38 , stat_wait , pos_wait );
		        efe_pos_set( app , idx , 0 );
            }
	    }
	    else if( mode == 2 )
	    {
            btl_status_set( app , idx , 10 , rnd );
            if( app.attack_hit_flg == true ){
                dflg = 1;
                stat_counter_set( app , idx , 2 , stat_wait , pos_wait );
                //　　剥がれ
                btl_status_set( app , idx , 9 , 200 );
                stat_counter_set( app , idx , 1 , stat_wait , pos_wait );

                btl_status_set( app , idx , 11 , 200 );
                stat_counter_set( app , idx , 4 , stat_wait , pos_wait );
                app.btl_chr_flg[ idx ] |= 262144;
                efe_pos_set( app , idx , 0 );

                //混乱合体
                para_all_down_set( app , idx , 25 , 200 , wait + 24 , 0 );
            }
	    }
        else if( mode == 3 )
        {
            btl_status_set( app , idx , 10 , rnd );
            if( app.attack_hit_flg == true ){
                dflg = 1;
                stat_counter_set( app , idx , 2 , stat_wait , pos_wait );
                //　　剥がれ
                btl_status_set( app , idx , 9 , 200 );
                stat_counter_set( app , idx , 1 , stat_wait , pos_wait );

                btl_status_set( app , idx , 11 , 200 );
                stat_counter_set( app , idx , 4 , stat_wait , pos_wait );
                app.btl_chr_flg[ idx ] |= 262144;
                //止めの後に止め行動アニメスキル（固定スキル）を入れると、帰り先のｗ値がずれる為、
                //止めの時点では　キャラキャラクター位置を解除しない
                efe_pos_set( app , idx , 0 );
            }
        }

        if( dflg == 1 )	//ミスしたわけではない
        {
            app.attack_hit_flg = true;
        }
    }

    //************************************************************	
    //混乱や即死を混乱↓可変にして行うスキルのため
    //	戦闘中のみ回避レート　＋２５にする
    //************************************************************
    void para_all_down_set( GameLib app , int idx , int dat , int rnd , int wait , int mode )
    {
        // The roll compares srnd % 100 against rnd, so an rnd of 100 or more passes for any
        // non-negative srnd. A failed roll leaves attack_hit_flg unchanged.
        if( ( srnd( app ) % 100 ) < rnd ){
		    int dat2 = -25;							// 回避修正 = -25%
		    if( app.btl_esc_flg == false && idx >= app.btl_ply_max &&
		        rnd != 200 )
		    {
                dat2 = -25;
            }

            // dat is given as a positive amount and applied negated. Each parameter is staggered 6
            // frames apart.
            int dat_mnus = dat * -1;
		    // Mode 2 lowers three parameters. Mode 1 lowers 4, 5 and 7, and any other mode also
		    // lowers 6.
		    if( mode == 2 ){
			    para_chg_dat_set( app , idx , dat_mnus , wait , 4 , 5 , 8 , 15 , dat2 , 1 );
			    para_chg_dat_set( app , idx , dat_mnus , wait+6 , 5 , 5 , 8 , 16 , dat2 , 1 );
			    para_chg_dat_set( app , idx , dat_mnus , wait+12 , 6 , 5 , 8 , 17 , dat2 , 1 );
		    }else{
			    para_chg_dat_set( app , idx , dat_mnus , wait , 4 , 5 , 8 , 15 , dat2 , 1 );
                para_chg_dat_set( app, idx, dat_mnus, wait + 6, 5, 5, 8, 16, dat2, 1 );
                para_chg_dat_set( app, idx, dat_mnus, wait + 12, 7, 5, 8, 18, dat2, 1 );
                if( mode != 1 )
                {
                    para_chg_dat_set(app, idx, dat_mnus, wait + 18, 6, 5, 8, 17, dat2, 1);
                }
		    }
		    app.attack_hit_flg = true;
	    }
    }

    //************************************************************	
    //防御、攻撃、精神をランダム付与
    //************************************************************
    void para_rand_down_set( GameLib app , int idx , int dat , int rnd , int wait )
    {
        if( ( srnd( app ) % 100 ) < rnd ){
		    int dat2 = -25;							// 回避修正 = -25%
		    if( app.btl_esc_flg == false && idx >= app.btl_ply_max &&
		        rnd != 200 )
		    {
                dat2 = -25;
            }

            int dat_mnus = dat * -1;
		    // The parameter is picked by a second, independent roll, 25% each.
		    int sel_rnd = srnd( app ) % 100;
		    if( sel_rnd < 25 ){
			    para_chg_dat_set( app , idx , dat_mnus , wait , 4 , 5 , 8 , 15 , dat2 , 1 );
		    }else if( sel_rnd < 50 ){
			    para_chg_dat_set( app , idx , dat_mnus , wait , 5 , 5 , 8 , 16 , dat2 , 1 );
		    }else if( sel_rnd < 75 ){
			    para_chg_dat_set( app , idx , dat_mnus , wait , 7 , 5 , 8 , 18 , dat2 , 1 );
		    }else{
			    para_chg_dat_set( app , idx , dat_mnus , wait , 6 , 5 , 8 , 17 , dat2 , 1 );
		    }
		    app.attack_hit_flg = true;
	    }
    }

    //************************************************************	
    //防御、攻撃、精神、回避上昇
    //************************************************************
    void para_all_up_set( GameLib app , int idx , int dat , int wait )
    {
        // All four parameters rise by dat with a fixed 25 modifier, 6 frames apart.
        para_chg_dat_set( app , idx , dat , wait , 0 , 3 , 3 , 11 , 25 , 1 );
	    para_chg_dat_set( app , idx , dat , wait+6 , 1 , 3 , 3 , 12 , 25 , 1 );
        para_chg_dat_set( app , idx , dat , wait+12 , 2 , 3 , 3 , 13 , 25 , 1 );
        para_chg_dat_set( app , idx , dat , wait+18 , 3 , 3 , 3 , 14 , 25 , 1 );
    }

    //************************************************************	
    //ランダム　攻撃、防御、精神、回避　上昇
    //************************************************************
    void para_rand_up_set( GameLib app , int idx , int dat , int wait )
    {
	    // Only one of the four parameters rises, chosen with 25% each.
	    int rnd = srnd( app ) % 100;
	    if( rnd < 25){
		    para_chg_dat_set( app , idx , dat , wait , 0 , 3 , 3 , 11 , 25 , 1 );
	    }else if( rnd < 50 ){
		    para_chg_dat_set( app , idx , dat , wait , 1 , 3 , 3 , 12 , 25 , 1 );
	    }else if( rnd < 75 ){
		    para_chg_dat_set( app , idx , dat , wait , 2 , 3 , 3 , 13 , 25 , 1 );
	    }else{
		    para_chg_dat_set( app , idx , dat , wait , 3 , 3 , 3 , 14 , 25 , 1 );
	    }
    }

    //************************************************************	
    //飛行状態が解除されるかのチェック
    //************************************************************
    int fly_down_chk( GameLib app , int idx )
    {
        // Returns 0 when equipment effect 69 is present, otherwise 1.
        int add = 1;

        if( soubi_kouka_chk( app , idx , 69 ) != 0 )
        {
            add = 0;
        }

        return add;
    }

    //************************************************************	
    //因りある影運搾り
    //************************************************************
    int ace_shade_chk( GameLib app , int idx , int mode )
    {
        // Returns 1 when the effect triggers, and requests effect 437 on players or 440 on
        // enemies.
        int rec_num = 0;

        if( app.btl_com_dat == 2 )
        {
            if( ( app.btl_chr_flg[idx] & 17317888 ) != 0 || 
                soubi_kouka_chk( app , idx , 65 ) != 0 )
            {
                rec_num = 1;
                efe_pos_set( app , idx , 0 );
                if( idx < app.btl_ply_max )
                {
                    effect_request( 437 , app.efe_pos[0] ,app.efe_pos[1] ,app.efe_pos[2] ,
                                    idx+1 , 0 , btl_efe_size_get( app , idx ) ,
                                    tag_pos_vec_get( app , idx ) , tag_pos_vec_get( app , idx ) );
                }
                else
                {
                    effect_request( 440 , app.efe_pos[0] ,app.efe_pos[1] ,app.efe_pos[2] ,
                                    idx+1 , 0 , btl_efe_size_get( app , idx ) ,
                                    tag_pos_vec_get( app , idx ) , tag_pos_vec_get( app , idx ) );
                }
            }
        }
        else if( app.btl_com_dat == 9 ||
                 app.btl_com_dat == 1 )
        {
            // For commands 9 and 1, the flag bit counts only in mode 0. Equipment effect 126
            // counts only for command 9 and only before brave_arts_use is set.
            if( ( ( app.btl_chr_flg3[idx] & 1048576 ) != 0 && mode == 0 ) || 
                ( app.btl_com_dat == 9 && soubi_kouka_chk( app , idx , 126 ) != 0 && app.brave_arts_use == false ) )
            {
                rec_num = 1;
                efe_pos_set( app , idx , 0 );
                if( idx < app.btl_ply_max )
                {
                    effect_request( 437 , app.efe_pos[0] ,app.efe_pos[1] ,app.efe_pos[2] ,
                                    idx+1 , 0 , btl_efe_size_get( app , idx ) ,
                                    tag_pos_vec_get( app , idx ) , tag_pos_vec_get( app , idx ) );
                }
                else
                {
                    effect_request( 440 , app.efe_pos[0] ,app.efe_pos[1] ,app.efe_pos[2] ,
                                    idx+1 , 0 , btl_efe_size_get( app , idx ) ,
                                    tag_pos_vec_get( app , idx ) , tag_pos_vec_get( app , idx ) );
                }
            }
        }

        return rec_num;
    }

    //************************************************************	
    //アタック系解除とおまけ
    //************************************************************
    void bad_stat_del( GameLib app , int idx )
    {
		if( app.btl_chr_add_agl[idx] < 0 ){
			app.btl_chr_add_agl[idx] = 0;
		}
		if( app.btl_chr_add_str[idx] < 0 ){
			app.btl_chr_add_str[idx] = 0;
		}
		if( app.btl_chr_add_def[idx] < 0 ){
			app.btl_chr_add_def[idx] = 0;
		}
		if( app.btl_chr_add_mnd[idx] < 0 ){
			app.btl_chr_add_mnd[idx] = 0;
		}
        btl_stat_flg_set( app , idx , 16 , 1 );
        btl_stat_flg_set( app , idx , 32 , 1 );
        btl_stat_flg_set( app , idx , 64 , 1 );
		btl_stat_flg_set( app , idx , 128 , 1 );
    }

    //************************************************************
    //ダメージ表示要求テーブル
    //************************************************************
    // One damage/heal number waiting to be shown. Requests of one action are kept in
    // dam_draw_req_tbl[0 .. dam_draw_num-1]; btl_data_ini clears dam_draw_num for the next action.
    public class DAM_DRAW_REQ
    {
        public int idx;         // battler
        public int dam;         // negative = damage, positive = recovery, 0 = miss / no effect
        public int kind;        // display kind (the dam_flg of dam_draw_req_sub, 20 = ally 1/20 ...)
        public int col;         // colour set
        public int wait;        // frames before it appears
        public int pos;         // dam_draw_position (0..6) when requested
    }
    // 64 = 16 hits (ran_dam / plu_hit) x 4 targets, the most one action queues in the code.
    const int DAM_DRAW_REQ_MAX = 64;
    public DAM_DRAW_REQ[] dam_draw_req_tbl = new DAM_DRAW_REQ[DAM_DRAW_REQ_MAX];

    //************************************************************
    //ダメージ表示要求
    //************************************************************
    /// <summary>
    /// Queues the number dam over battler idx (kind, colour col, after wait frames) and returns the
    /// value queued, which callers add to their damage totals. The HP gauge of a damaged battler
    /// shows the damage colour for 30 draws (btl_chr_dam_gauge_cnt[idx, 0]). HP itself is not
    /// changed here. An index outside the battlers queues nothing and returns 0; a full table
    /// still returns dam so the totals stay right.
    /// </summary>
    int dam_draw_req( GameLib app , int idx , int dam , int kind , int col , int wait )
    {
        if( idx < 0 || idx >= app.btl_chr_max )
        {
            return 0;
        }
        if( app.dam_draw_num < DAM_DRAW_REQ_MAX )
        {
            if( dam_draw_req_tbl[ app.dam_draw_num ] == null )
            {
                dam_draw_req_tbl[ app.dam_draw_num ] = new DAM_DRAW_REQ();
            }
            DAM_DRAW_REQ req = dam_draw_req_tbl[ app.dam_draw_num ];
            req.idx = idx;
            req.dam = dam;
            req.kind = kind;
            req.col = col;
            req.wait = wait + app.btl_req_wait_time[ idx ];
            req.pos = app.dam_draw_position;
            app.dam_draw_num++;
        }
        if( dam < 0 )
        {
            app.btl_chr_dam_gauge_cnt[ idx , 0 ] = 30;
        }
        return dam;
    }

    //************************************************************
    //ステータス付与
    //************************************************************
    /// <summary>
    /// Gives status kind (bit 1 &lt;&lt; kind of btl_chr_stat) to battler idx with a chance of rnd
    /// percent (100 or more always lands) and reports the result in attack_hit_flg. A dead battler
    /// or a kind outside 0..31 never takes it.
    /// </summary>
    void btl_status_set( GameLib app , int idx , int kind , int rnd )
    {
        app.attack_hit_flg = false;
        if( idx < 0 || idx >= app.btl_chr_max || kind < 0 || kind >= 32 || app.btl_chr_hp[ idx ] <= 0 )
        {
            return;
        }
        if( ( srnd( app ) % 100 ) < rnd )
        {
            app.btl_chr_stat[ idx ] |= ( 1 << kind );
            app.attack_hit_flg = true;
        }
    }

    /// <summary>
    /// Sets how many turns counter kind of battler idx runs: cnt_min, or a random count from cnt_min
    /// to cnt_max when cnt_max is larger (5, 8 gives 5 to 8).
    /// </summary>
    void stat_counter_set( GameLib app , int idx , int kind , int cnt_min , int cnt_max )
    {
        if( idx < 0 || idx >= app.btl_chr_max || kind < 0 || kind >= app.btl_chr_stat_counter[ idx ].Length )
        {
            return;
        }
        int cnt = cnt_min;
        if( cnt_max > cnt_min )
        {
            cnt += srnd( app ) % ( cnt_max - cnt_min + 1 );
        }
        app.btl_chr_stat_counter[ idx ][ kind ] = cnt;
    }

    /// <summary>
    /// Sets (mode 0) or clears (any other mode) the bits flg of btl_chr_stat of battler idx. The
    /// parameter change bits 16, 32, 64 and 128 are the down marks that bad_stat_del clears.
    /// </summary>
    void btl_stat_flg_set( GameLib app , int idx , int flg , int mode )
    {
        if( idx < 0 || idx >= app.btl_chr_max )
        {
            return;
        }
        if( mode == 0 )
        {
            app.btl_chr_stat[ idx ] |= flg;
        }
        else
        {
            app.btl_chr_stat[ idx ] &= ~flg;
        }
    }

    //************************************************************
    //パラメータ変化
    //************************************************************
    /// <summary>
    /// Changes a battle parameter of battler idx by dat percent. para 0..3 raise and 4..7 lower
    /// defence, attack, spirit and evasion (para % 4: btl_chr_add_def, _str, _mnd, _agl, the order of
    /// para_all_up_set). The total stays within lim (25 up, -25 down in every call). Bits 0..3 of
    /// btl_chr_stat mark a raised parameter and bits 4..7 a lowered one, the pairs 0x11, 0x22,
    /// 0x44, 0x88 that st_icon_draw_num_get counts. Counter cnt_no runs cnt_min..cnt_max turns.
    /// With disp 1 the change is queued as a number (kind cnt_no) after wait frames.
    /// </summary>
    void para_chg_dat_set( GameLib app , int idx , int dat , int wait , int para , int cnt_min , int cnt_max , int cnt_no , int lim , int disp )
    {
        if( idx < 0 || idx >= app.btl_chr_max || app.btl_chr_hp[ idx ] <= 0 || para < 0 || para > 7 )
        {
            return;
        }
        int[][] add_tbl = { app.btl_chr_add_def , app.btl_chr_add_str , app.btl_chr_add_mnd , app.btl_chr_add_agl };
        int p = para % 4;
        int val = add_tbl[ p ][ idx ] + dat;

        if( lim > 0 && val > lim )
        {
            val = lim;
        }
        else if( lim < 0 && val < lim )
        {
            val = lim;
        }
        add_tbl[ p ][ idx ] = val;

        app.btl_chr_stat[ idx ] &= ~( ( 1 << p ) | ( 1 << ( p + 4 ) ) );
        if( val > 0 )
        {
            app.btl_chr_stat[ idx ] |= ( 1 << p );
        }
        else if( val < 0 )
        {
            app.btl_chr_stat[ idx ] |= ( 1 << ( p + 4 ) );
        }
        stat_counter_set( app , idx , cnt_no , cnt_min , cnt_max );

        if( disp == 1 )
        {
            dam_draw_req( app , idx , dat , cnt_no , 20 , wait );
        }
    }

    /// <summary>
    /// Status ups shown as icons: kind 0 attack (status 10, counter 2), 1 defence (11, 4), 2 evasion
    /// (9, 1), 3 resistance (KEY_DIR_1, KEY_DIR_24), the pairs rand_ijyou_set gives. Returns the
    /// turns left while the status is on, at least 1, else 0. mode -1, the only one used, asks for
    /// that count.
    /// </summary>
    int btl_chr_status_up_get( GameLib app , int idx , int kind , int mode )
    {
        int[] stat_tbl = { 10 , 11 , 9 , KEY_DIR_1 };
        int[] cnt_tbl = { 2 , 4 , 1 , KEY_DIR_24 };

        if( idx < 0 || idx >= app.btl_chr_max || kind < 0 || kind >= stat_tbl.Length )
        {
            return 0;
        }
        if( ( app.btl_chr_stat[ idx ] & ( 1 << stat_tbl[ kind ] ) ) == 0 )
        {
            return 0;
        }
        int cnt = app.btl_chr_stat_counter[ idx ][ cnt_tbl[ kind ] ];
        return ( cnt > 0 ) ? cnt : 1;
    }

    //************************************************************
    //トラストゲージ (BP) 加算
    //************************************************************
    /// <summary>
    /// Adds add to the gauge (btl_chr_bp_write) of player battler idx, kept within 0 and the
    /// character's maximum scr_hensu[792 + chr] (the value a full recovery copies into 800 + chr).
    /// Enemies have no gauge.
    /// </summary>
    void tr_gauge_add( GameLib app , int add , int idx )
    {
        if( idx < 0 || idx >= app.btl_ply_max )
        {
            return;
        }
        int chr = app.scr_hensu[ 269 + idx ];
        if( chr < 0 )
        {
            return;
        }
        int max = app.scr_hensu[ 792 + chr ];
        int bp = app.btl_chr_bp_write[ idx ] + add;
        if( bp > max )
        {
            bp = max;
        }
        if( bp < 0 )
        {
            bp = 0;
        }
        app.btl_chr_bp_write[ idx ] = bp;
    }

    /// <summary>
    /// After btl_auto_flg changed: every party animator runs at the auto battle speed 2 or at
    /// ply_speed (the speeds btl_atk_snd_flg_set reckons with), and each living member's looping
    /// motion is requested again.
    /// </summary>
    void btl_auto_motion_chg( GameLib app )
    {
        float speed = 1f * ply_speed;
        if( app.btl_auto_flg )
        {
            speed = 2f;
        }
        for( int i = 0 ; i < app.btl_ply_max ; i++ )
        {
            int chr = app.scr_hensu[ 269 + i ];
            if( chr < 0 || chr >= GSYS.obj_animator.Length )
            {
                continue;
            }
            if( GSYS.obj_animator[ chr ] != null )
            {
                foreach( Animator ani in GSYS.obj_animator[ chr ] )
                {
                    if( ani != null )
                    {
                        ani.speed = speed;
                    }
                }
            }
            if( app.btl_chr_hp[ i ] > 0 && GSYS.cobj_data_obj[ chr ] != null )
            {
                btl_animation_req( chr , cobj_ani_type[ chr ] , 0.0f , 0 );
            }
        }
    }

    //************************************************************
    //コマンドボタンと戦闘コマンドの対応
    //************************************************************
    // Command of each button: column 0 (right) and column 1 (left), top to bottom, as the
    // commandTables of btl_cock_draw place them.
    static readonly int[][] btl_com_btn_tbl = {
        new int[] { 3 , 2 , 1 , 0 , 4 },
        new int[] { 5 , 6 , 7 , 8 , 9 },
    };

    /// <summary>
    /// Command of a button. mode 0: idx is a button of the column in use (btl_com_pha); mode 1: idx
    /// counts through both columns (5 + button for column 1); mode 2: idx is a button of column 1.
    /// -1 for a button that does not exist.
    /// </summary>
    int get_btl_idx_to_com( GameLib app , int idx , int mode )
    {
        int col = 0;
        if( mode == 0 )
        {
            col = app.btl_com_pha;
        }
        else if( mode == 1 )
        {
            col = idx / 5;
            idx %= 5;
        }
        else if( mode == 2 )
        {
            col = 1;
        }
        if( col < 0 || col >= btl_com_btn_tbl.Length || idx < 0 || idx >= btl_com_btn_tbl[ col ].Length )
        {
            return -1;
        }
        return btl_com_btn_tbl[ col ][ idx ];
    }

    /// <summary>
    /// Button of command com: mode 0 gives the button inside its column, mode 1 counts through both
    /// columns (5 + button for column 1). -1 for an unknown command.
    /// </summary>
    int get_btl_com_to_idx( GameLib app , int com , int mode )
    {
        for( int col = 0 ; col < btl_com_btn_tbl.Length ; col++ )
        {
            for( int i = 0 ; i < btl_com_btn_tbl[ col ].Length ; i++ )
            {
                if( btl_com_btn_tbl[ col ][ i ] == com )
                {
                    return ( mode == 1 ) ? col * 5 + i : i;
                }
            }
        }
        return -1;
    }

    //************************************************************
    //戦闘開始
    //************************************************************
    /// <summary>
    /// Starts the battle of encounter group scr_hensu[317] (paint_sub phase KEY_DIR_18): the party,
    /// the group's enemies, their models and the background, the brains and the first turn.
    /// </summary>
    void btl_init( GameLib app )
    {
        int i, j, idx, chr;

        app.battle_flg = true;
        GSYS.game_btl_flg = true;
        // The field stands still under the battle (as the focus pause stops it; run_scr_sub starts it again), and the
        // map read after it puts the player back where it stood: scr_hensu[3732]/[3734], its place times 60 (gctrl_chara_worp_3d).
        Project3D.FieldManager.UpdateFlag = false;
        Vector3 ply_pos = Project3D.FieldManager.ObjectPosGet( app.plyIdx );
        app.scr_hensu[ 3732 + app.plyIdx ] = (short)( ply_pos.x * 60.0f );
        app.scr_hensu[ 3734 + app.plyIdx ] = (short)( ply_pos.z * 60.0f );
        app.btl_esc_flg = true;         //逃げられる戦闘 (the HUD offers command 6 only then)
        app.btl_result_flg = app.result_start_flg = app.btl_end_flg = false;
        app.btl_auto_flg = app.btl_auto_flg_keep = app.btl_start_mov = app.bcombo_ply_flg = false;
        app.btl_fusion_act_flg = 0;
        app.btl_all_trun = 0;
        app.btl_retry_flg = 0;
        app.com_set_selUse = -1;        //先行入力なし (fast_tag_set_sub and tag_sel_draw read -1 as none)
        app.btl_pha = 0;

        //パーティ: slots 0..3 of scr_hensu[269..] up to the first empty one (btl_chr_fbx_road: 4 and up stand outside the party)
        app.btl_ply_max = 0;
        while( app.btl_ply_max < 4 && app.scr_hensu[ 269 + app.btl_ply_max ] != -1 )
        {
            app.btl_ply_max++;
        }
        for( i = 0 ; i < app.btl_ply_max ; i++ )
        {
            chr = app.scr_hensu[ 269 + i ];
            app.btl_chr_hp[i] = sint_get2( app , app.scr_hensu , 394 + chr , 1115 + chr );
            app.btl_chr_hp_max[i] = chr_para_get( app , chr , 8 , 0 );
            app.btl_chr_sp[i] = get_chr_sp( app , chr );
            app.btl_chr_sp_max[i] = chr_para_get( app , chr , 9 , 0 );
            app.btl_chr_str[i] = chr_para_get( app , chr , 0 , 0 );
            app.btl_chr_def[i] = chr_para_get( app , chr , 1 , 0 );
            app.btl_chr_mnd[i] = chr_para_get( app , chr , 4 , 0 );
            app.btl_chr_agl[i] = chr_para_get( app , chr , 5 , 0 );
            app.btl_chr_area[i] = i;    //味方のエリアは 0..4 (area_emy_idx_get)
        }

        //敵
        area_data_del( app , -1 );
        monster_data_all_read( app );
        // mode 0 takes the touched symbol's own party (emy_btl_no_tbl), which encounter_chk_3d uses only when the symbol has a group.
        now_monster_set( app , app.scr_hensu[317] , ( app.btl_emy_pos_num >= 0 && app.emy_btl_group[ app.btl_emy_pos_num ] >= 0 ) ? 0 : 1 );
        monster_set( app , app.scr_hensu[317] );
        btl_mon_name_get( app , app.scr_hensu[317] );
        app.btl_emy_max = 0;
        for( i = 0 ; i < 4 ; i++ )
        {
            if( app.now_monster_group_tbl[i] < 0 )
            {
                continue;
            }
            j = app.btl_emy_max++;      //monster_set packs monster_dat_tbl in this order
            idx = app.btl_ply_max + j;
            int[] m = app.monster_dat_tbl[j];
            app.btl_emy_no[j] = app.now_monster_group_tbl[i];
            // Monster data columns 6..11 as the party's (HP, SP, attack, defence, spirit, speed): monster_set keeps column 9 raw at -1, the defence btl_damage_get reads as metal, and then column 6 unscaled.
            app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] = m[6];
            app.btl_chr_sp[idx] = app.btl_chr_sp_max[idx] = m[7];
            app.btl_chr_str[idx] = m[8];
            app.btl_chr_def[idx] = m[9];
            app.btl_chr_mnd[idx] = m[10];
            app.btl_chr_agl[idx] = m[11];
            app.btl_chr_size[idx] = m[1];       //emy_pos_get_sub reads column 1 as the size
            app.btl_chr_img_no[idx] = emy_chr_img_tbl[ app.btl_emy_no[j] * 3 ];     //the image the symbol and btl_mon_fbx_road take
            if( app.btl_emy_no[j] < monster_skill_tbl.Length )
            {
                monster_skill_tbl_set( app , idx , app.btl_emy_no[j] , monster_skill_tbl[ app.btl_emy_no[j] ].Length );
            }
            //配置: the first free area in area_free_chk's order (column 2 is never an anchor)
            for( app.btl_chr_area[idx] = 5 ; app.btl_chr_area[idx] < 14 ; app.btl_chr_area[idx]++ )
            {
                if( ( app.btl_chr_area[idx] - 5 ) % 3 != 2 && area_chr_chk( app , app.btl_chr_area[idx] , 1 ) == 0 )
                {
                    break;
                }
            }
            if( area_free_chk( app , app.btl_chr_size[idx] , 1 ) != 0 )
            {
                area_emy_idx_set( app , app.btl_chr_area[idx] , idx , app.btl_chr_size[idx] );
            }
            for( int k = 0 ; k < 4 ; k++ )
            {
                app.steal_end_chk[j][k] = false;
            }
        }
        app.btl_chr_max = app.btl_ply_max + app.btl_emy_max;
        app.btl_mst_max = (short)app.btl_emy_max;
        app.btl_chr_death = 0;
        app.takara_num = 0;

        for( i = 0 ; i < app.btl_chr_max ; i++ )
        {
            app.btl_chr_hp_write[i] = app.btl_chr_hp[i];
            app.btl_chr_sp_write[i] = app.btl_chr_sp[i];
            app.btl_chr_flg[i] = app.btl_chr_flg2[i] = app.btl_chr_flg3[i] = app.btl_chr_stat[i] = 0;
            app.btl_chr_add_str[i] = app.btl_chr_add_def[i] = app.btl_chr_add_mnd[i] = app.btl_chr_add_agl[i] = 0;
            app.btl_chr_turn[i] = 0;
            app.btl_chr_pos[i] = 0;
            app.btl_chr_alpha[i] = 100;
            app.btl_chr_alpha_now[i] = 1.0f;
            app.btl_chr_col[i,0] = app.btl_chr_col[i,1] = app.btl_chr_col[i,2] = 1.0f;
            app.btl_chr_scale[i,0] = app.btl_chr_scale[i,1] = app.btl_chr_scale[i,2] = 1.0f;
            System.Array.Clear( app.btl_chr_stat_counter[i] , 0 , app.btl_chr_stat_counter[i].Length );
        }
        //演出リクエストは全部空き (column 0 of -1 marks a free row in every req_chk)
        for( i = 0 ; i < KEY_DIR_16 ; i++ )
        {
            app.btl_chr_color_req[i,0] = app.btl_chr_alpha_req[i,0] = app.btl_chr_trans_req[i,0] = -1;
            app.btl_chr_rotate_req[i,0] = app.btl_chr_scale_req[i,0] = app.btl_chr_scale_req2[i,0] = -1;
        }
        app.dam_draw_num = 0;

        //モデル・背景・カメラ
        for( i = 0 ; i < app.btl_ply_max ; i++ )
        {
            // read_mode 2: loads (any mode but 1) and places (any mode but 0), the two halves btl_chr_fbx_road_idx tests apart.
            btl_chr_fbx_road_idx( app , 0 , i , 2 );
        }
        for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ )
        {
            btl_emy_model_set( app , i , app.btl_chr_area[i] , app.monster_dat_tbl[ i - app.btl_ply_max ][ KEY_DIR_7 ] );
        }
        btl_map_png_set( app , btl_map_num_set( app , app.scr_hensu[299] ) );
        // The centre battle_cam_rotate turns and the camera on it (btl_camera_enable); nothing else makes them.
        app.btl_cam_obj_res_center = new GameObject();
        app.btl_cam_obj_res = new GameObject();
        app.btl_cam_obj_res.AddComponent<Camera>();
        app.btl_cam_obj_res.transform.parent = app.btl_cam_obj_res_center.transform;
        // Its place now is its rest, where the effects' cam_set brings it back (def_cam_pos, def_cam_rot) and the battle draws it from (_cam, _rot).
        def_cam_pos = _cam = app.btl_cam_obj_res.transform.localPosition;
        def_cam_rot = _rot = app.btl_cam_obj_res.transform.localRotation;
        field_of_view = app.btl_cam_obj_res.GetComponent<Camera>().fieldOfView;
        btl_brain_set( app );

        //行動順
        app.btl_act_que_tbl = new int[ app.btl_chr_max ];
        btl_que_set( app );
        btl_turn_start( app );
    }

    //************************************************************
    //行動順
    //************************************************************
    // One round: each living battler once, the fastest first (btl_chr_agl, the speed atk_hit_chk
    // weighs), the party first at equal speed; -1 fills the rest (que_tbl_move_draw skips it).
    void btl_que_set( GameLib app )
    {
        int i, j, n = 0;

        for( i = 0 ; i < app.btl_act_que_tbl.Length ; i++ )
        {
            app.btl_act_que_tbl[i] = -1;
        }
        for( i = 0 ; i < app.btl_chr_max ; i++ )
        {
            if( app.btl_chr_hp[i] <= 0 )
            {
                continue;
            }
            for( j = n++ ; j > 0 && app.btl_chr_agl[ app.btl_act_que_tbl[j-1] ] < app.btl_chr_agl[i] ; j-- )
            {
                app.btl_act_que_tbl[j] = app.btl_act_que_tbl[j-1];
            }
            app.btl_act_que_tbl[j] = i;
        }
    }

    //************************************************************
    //ターン開始
    //************************************************************
    // The battler at the head of the queue takes its turn: a player chooses a command (phase 2),
    // one in auto battle takes auto_brain_set's action, an enemy one of its skills; both go to 5.
    void btl_turn_start( GameLib app )
    {
        btl_data_ini( app );
        int act = app.btl_act_que_tbl[0];

        if( act < app.btl_ply_max )
        {
            semi_auto_msg_get( app , act );
            app.btl_pha = 2;
            if( app.btl_auto_flg )
            {
                auto_brain_set( app , act );
                app.btl_pha = 5;
            }
            return;
        }

        // A skill of btl_emy_skill at random; 0 (skill_data_tbl row 0, 通常攻撃) and skills without a row (200, monster_skill_tbl_set's nameless ones) are the normal attack.
        int num = app.btl_emy_no[ act - app.btl_ply_max ];
        num = ( num < monster_skill_tbl.Length && monster_skill_tbl[num].Length > 0 ) ? monster_skill_tbl[num].Length : 1;
        int skl = app.btl_emy_skill[act][ srnd( app ) % num ];
        //狙う味方は konran_skl_tag_chk のように無作為
        int tag = target_reset( app , srnd( app ) % app.btl_ply_max , 0 );
        btl_target_reset( app );
        if( skl == 0 || skl >= skill_data_tbl.Length )
        {
            // As the target loop of nor_atk_tag_set (its approach motions are the party's: scr_hensu[269 + actor]).
            btl_attack_dat_set( app );
            app.Attack_Target = (short)tag;
            skl_target_set( app , tag , 0 );
            atk_hit_chk( app , act , tag , 0 );
            app.nor_atk_hit_flg[tag] = app.attack_hit_flg;
            app.battle_efe_idx = (short)btl_nor_atk_efe_set( app , act , tag + 1 , 0 , Vector3.zero , 0 );
            btl_emy_animation_req( act - app.btl_ply_max , 0 , 0.0f , 0 );
        }
        else
        {
            app.skillIdxSta = app.k_skl_idx = skl;
            app.btl_com_dat = btl_com_dat_get( app , skl );
            app.btl_chr_skill[act] = (short)skl;
            skl_target_set( app , tag , skill_data_tbl[skl][3] );
        }
        app.btl_pha = 5;
    }

    //************************************************************
    //戦闘制御 (paint_sub phase KEY_DIR_20, before the HUD)
    //************************************************************
    void btl_ctrl( GameLib app )
    {
        int i, n, act;
        long trg = app.joyTrg;

        btl_chr_color_req_chk( app );
        btl_chr_alpha_req_chk( app );
        btl_chr_trans_req_chk( app );
        btl_chr_rotate_req_chk( app );
        btl_chr_scale_req_chk( app );
        btl_chr_scale_req_chk2( app );
        btl_obj_animation_chk( app );
        battle_cam_rotate( app );
        dam_draw_ctrl( app );

        act = app.btl_act_que_tbl[0];
        switch( app.btl_pha )
        {
        case 2:     //コマンド入力
            n = -1;
            for( i = 0 ; i < 10 ; i++ )
            {
                if( ( trg & ( 1L << b_key_tbl[ i / 5 ][ i % 5 ] ) ) != 0 )
                {
                    app.btl_com_pha = i / 5;
                    app.selNum = app.selBtlBk = i % 5;
                    n = get_btl_idx_to_com( app , i , 1 );
                }
            }
            if( n == -1 )
            {
                // Left and right change the column: column 1 is drawn on the left (x KEY_DIR_2), column 0 on the right (x 876).
                if( ( app.joyCnt & 128 ) != 0 )
                {
                    app.btl_com_pha = 1;
                }
                else if( ( app.joyCnt & 64 ) != 0 )
                {
                    app.btl_com_pha = 0;
                }
                app.selBtlBk = sel_ctrl( app );
                app.selNum = app.selBtlBk;
                if( ( trg & _KEY_DIR_SELECT ) != 0 )
                {
                    n = get_btl_idx_to_com( app , app.selBtlBk , 0 );
                }
            }
            if( n == 0 || n == 6 )
            {
                snd_req_sub( app , KEY_DIR_11 , 1 );
                app.ret_btl_pha[ app.ret_btl_pha_idx++ ] = app.btl_pha;
            }
            if( n == 0 )            //たたかう: the command btl_data_ini puts the cursor on
            {
                btl_attack_dat_set( app );
                app.btl_pha = 7;
                fast_tag_set( app , 1 );
            }
            else if( n == 6 )       //逃げる: shown only in a battle one can flee (btl_esc_flg)
            {
                app.genFlg = 0;
                app.btl_pha = KEY_DIR_MOVE;
            }
            break;

        case 6:     //味方を選ぶ
        case 7:     //敵を選ぶ
            tag_sel_draw( app );
            n = -1;
            for( i = 0 ; i < 4 ; i++ )
            {
                // The picker's keys: 14 + member (phase 6), KEY_DIR_5 + area - 5 for the enemy areas of b_chk_area (phase 7).
                int area = ( app.btl_pha == 6 ) ? i : b_chk_area[i];
                int key = ( app.btl_pha == 6 ) ? 14 + i : KEY_DIR_5 + area - 5;
                if( ( trg & ( 1L << key ) ) != 0 && area_chr_idx_get( app , area ) != -1 )
                {
                    n = area_chr_idx_get( app , area );
                }
            }
            if( n == -1 && ( trg & _KEY_DIR_SELECT ) != 0 )
            {
                n = app.selUse + ( ( app.btl_pha == 7 ) ? app.btl_ply_max : 0 );
            }
            if( n == -1 && ( app.joyTrg & DEF_KEY_MOVE ) != 0 )
            {
                n = ( app.btl_pha == 7 ) ? app.btl_ply_max : 0;
                app.selUse = target_reset( app , app.selUse + n + 1 , 0 ) - n;
                n = -1;
            }
            if( n != -1 )
            {
                snd_req_sub( app , KEY_DIR_11 , 1 );
                app.selUse = n - ( ( app.btl_pha == 7 ) ? app.btl_ply_max : 0 );
                if( app.btl_com_dat == 1 )
                {
                    app.Attack_Target = (short)nor_atk_tag_set( app , act , n );
                }
                else
                {
                    btl_target_reset( app );
                    skl_target_set( app , n , skill_data_tbl[ app.skillIdxSta ][3] );
                }
                app.btl_pha = 5;
            }
            else if( ( trg & _KEY_DIR_CANCEL ) != 0 && app.ret_btl_pha_idx > 0 )
            {
                app.btl_pha = app.ret_btl_pha[ --app.ret_btl_pha_idx ];
            }
            break;

        case 5:     //行動決定: the hit and damage checks for each target
            btl_act_dam_set( app , act );
            app.btl_pha = 4;
            break;

        case 4:     //行動表示
        case 23:
        case 32:    //能力変化表示 (stat_chg_draw)
            tag_sel_draw( app );
            if( app.btlaniTime > 0 )
            {
                app.btlaniTime -= (int)( 1.0f * ply_speed );
                break;
            }
            for( i = 0 ; i < app.dam_draw_num ; i++ )
            {
                if( dam_draw_req_tbl[i].wait >= 0 )
                {
                    break;
                }
            }
            if( i >= app.dam_draw_num )
            {
                btl_act_end( app );
            }
            break;

        case KEY_DIR_24:        //感動のチャート
            btl_chart_draw( app );
            break;

        case KEY_DIR_MOVE:      //逃げる はい・いいえ: genFlg 1 is the first answer (the HUD draws the cursor at genFlg + 1 & 1)
            if( ( app.joyCnt & ( 128 | 64 ) ) != 0 )
            {
                app.genFlg ^= 1;
            }
            i = get_tap_key_idx( trg , KEY_DIR_5 - 1 , 2 );     //the first answer takes key KEY_DIR_5, the second KEY_DIR_5 - 1 (sel_window_draw, mode 1)
            if( i >= 0 )
            {
                app.genFlg = (short)i;
                trg |= _KEY_DIR_SELECT;
            }
            if( ( trg & _KEY_DIR_SELECT ) != 0 )
            {
                snd_req_sub( app , KEY_DIR_11 , 1 );
                if( app.genFlg == 0 )
                {
                    app.btl_pha = app.ret_btl_pha[ --app.ret_btl_pha_idx ];
                }
                else
                {
                    app.scr_hensu[1106]++;      //escape_flg (encounter_init clears it)
                    btl_end( app );
                }
            }
            break;
        }
    }

    //************************************************************
    //行動のダメージ
    //************************************************************
    // Each target of btl_tag_set_tbl: a miss shows 0; a hit takes btl_damage_get (physical for the
    // normal attack and techniques, spirit for spells, btl_com_dat_get 2) through the equipment
    // checks of a normal attack, in nor_atk_num or skl_atk_num_get hits; then the followers' blows.
    void btl_act_dam_set( GameLib app , int act )
    {
        int i, tag, dam, num;
        int flg = ( app.btl_com_dat == 1 ) ? 8 : 0;        //8: 通常攻撃 (dam_draw_req_sub)
        int wait = skill_draw_dam_wait_get( app , app.skillIdxSta , 0 , 1 );

        app.dam_draw_position = 0;
        app.keep_atk_wait = 0;
        for( i = 0 ; i < app.tag_set_idx_max ; i++ )
        {
            tag = app.btl_tag_set_tbl[i];
            // 防御 (0) aims at the actor itself; only the other side takes damage.
            if( tag == -1 || app.btl_com_dat == 0 || ( tag < app.btl_ply_max ) == ( act < app.btl_ply_max ) )
            {
                continue;
            }
            if( app.btl_com_dat != 1 )
            {
                atk_hit_chk( app , act , tag , app.btl_com_dat );
                app.nor_atk_hit_flg[tag] = app.attack_hit_flg;
            }
            if( !app.nor_atk_hit_flg[tag] )
            {
                dam_draw_req_sub( app , tag , 0 , wait , flg );
                continue;
            }
            if( app.btl_com_dat == 1 )
            {
                dam = nor_atk_dam_chk_chk( app , act , tag , btl_damage_get( app , act , tag , 0 , 0 ) );
                num = app.nor_atk_num;
            }
            else
            {
                dam = btl_damage_get( app , act , tag , app.skillIdxSta , ( app.btl_com_dat == 2 ) ? 1 : 0 );
                num = skl_atk_num_get( app , app.skillIdxSta , app.btl_chr_hp[act] , get_btl_chr_sp_write( app , act ) , 0 , act );
            }
            plu_hit_dam_set( app , tag , dam , wait , num , 1 , act , flg );
            renkei_dam_set( app , tag );
        }
        app.btlaniTime = 30 + app.keep_atk_wait;       //30: the wait btl_data_ini gives a combo's turn
    }

    //************************************************************
    //ダメージ表示 (dam_draw_req の読み手)
    //************************************************************
    // Each queued number waits its frames, then lowers (or raises) the HP of its battler, the
    // damage and recovery of dam_draw_req_sub (colour 14); parameter changes (20) and the overkill
    // mark (10) only show. A number stays 30 frames (the damage colour of the gauge) over its
    // battler; wait runs below 0 while it shows.
    void dam_draw_ctrl( GameLib app )
    {
        for( int i = 0 ; i < app.dam_draw_num ; i++ )
        {
            DAM_DRAW_REQ req = dam_draw_req_tbl[i];
            if( req.wait < -30 )
            {
                continue;
            }
            if( req.wait-- > 0 )
            {
                continue;
            }
            if( req.wait == -1 && req.col == 14 )
            {
                int hp = app.btl_chr_hp[ req.idx ] + req.dam;
                app.btl_chr_hp[ req.idx ] = app.btl_chr_hp_write[ req.idx ] = System.Math.Max( 0 , System.Math.Min( hp , app.btl_chr_hp_max[ req.idx ] ) );
            }
            setColor( ( req.dam < 0 ) ? 0xffffff : 0x80ff80 );
            draw_kazu_str_sub( app , System.Math.Abs( req.dam ) , 1 ,
                pos_x_get( app , req.idx , app.btl_chr_down_x[ req.idx ] ) ,
                pos_y_get( app , req.idx , app.btl_chr_down_y[ req.idx ] ) - 40 - req.pos * 4 , 0 , 1 , KEY_DIR_SC_UP );
        }
    }

    //************************************************************
    //行動終了
    //************************************************************
    // After the action: a side with nobody left ends the battle, else the next battler's turn.
    void btl_act_end( GameLib app )
    {
        emy_zenmetu_chk( app );
        if( living_chr_get( app , 1 ) == 0 )
        {
            //勝利
            app.btl_act_que_tbl[0] = 999 + app.btl_ply_max;    //敵全滅の印 (btl_data_ini)
            app.btl_result_flg = app.result_start_flg = true;
            app.steal_msg_idx = 0;
            for( int i = app.btl_ply_max ; i < app.btl_chr_max ; i++ )
            {
                skill_steal_set( app , i , 0 );     //敵の持ち物 (monster_dat_tbl 16..18)
            }
            btl_end( app );
            return;
        }
        if( living_chr_get( app , 0 ) == 0 )
        {
            //全滅
            btl_end( app );
            return;
        }
        do
        {
            for( int i = 1 ; i < app.btl_act_que_tbl.Length ; i++ )
            {
                app.btl_act_que_tbl[i-1] = app.btl_act_que_tbl[i];
            }
            app.btl_act_que_tbl[ app.btl_act_que_tbl.Length - 1 ] = -1;
            if( app.btl_act_que_tbl[0] == -1 )
            {
                btl_que_set( app );
            }
        } while( app.btl_chr_hp[ app.btl_act_que_tbl[0] ] <= 0 );
        btl_turn_start( app );
    }

    //************************************************************
    //戦闘終了
    //************************************************************
    // The party keeps its HP and SP (written back where btl_init read them); the battlers go down
    // out of sight (btl_end_fbx_mov) and the field comes back through the map read.
    void btl_end( GameLib app )
    {
        for( int i = 0 ; i < app.btl_ply_max ; i++ )
        {
            int chr = app.scr_hensu[ 269 + i ];
            sint_set2( app , app.scr_hensu , 394 + chr , 1115 + chr , app.btl_chr_hp[i] );
            app.scr_hensu[ 410 + chr ] = (short)app.btl_chr_sp[i];
        }
        btl_end_fbx_mov( app );
        app.btl_end_flg = true;
        app.battle_flg = false;
        GSYS.game_btl_flg = false;
        Object.Destroy( app.btl_cam_obj_res_center );
        app.btl_cam_obj_res = app.btl_cam_obj_res_center = null;
        app.btl_emy_pos_num = -1;       //symbols come back only then (emy_pop_ctrl)
        coroutine_make_flg = 1;
        app.gamPha = KEY_DIR_SC_DN;
    }
}
