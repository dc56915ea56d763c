using System;
using System.Security.Cryptography;
using UnityEngine;
/**
 * メニューシステム
 */
public partial class gameSystem {
	bool actWaitGoKakinPointThread;
	string codeNotifySaveNow;
	int indexAutoSaveKakinShop;
	bool isCheckKakinPoint;
	bool isDrawButtonKakinPointShop;
	bool isKoukokuClear;
	int memoKakinPoint;
	int memoPhaseKakinShop;
	int retPhaGoKakinPointThread;
	float timerNotifySaveNow;

	// ポイントショップへのボタン (sys_save[149] が 0 以外なら 0, でなければ 1)。配置のデータはプロジェクトに無いので、
	// どちらも 1 つのボタン: 画面キー 40 (ショップの画面キー 14..18 と重ならない), 絵はショップで読む sys03 の先頭 465 (gameSystem.UguiBridge.cs)
	LayoutItem[][] layoutItemButtonKakinPointShop = {
		new LayoutItem[] { new LayoutItem(40, 465, 0, 0) },
		new LayoutItem[] { new LayoutItem(40, 465, 0, 0) },
	};

	byte touch_mode;
	short[] skill_fp_tbl = new short[106];		// content not in the project; sized to the indexes read: skills 0..105 (skill_data_tbl rows)
	short[] fld_menu_idx_tbl = new short[KEY_DIR_SC_UP + 5];		// content not in the project; sized to the indexes read: icons 0..11 and KEY_DIR_SC_UP + 0..4 (menu_sys_draw's five buttons)
	/**
	 * 融合スキル自動選択
	 */
	int fusion_skill_auto_set( GameLib app, short[] list, int mode, out int cnt ) {
		int allPrice = 0;
		int i, j, k;
		// One row per (character, owned skill) pair, holding score, skill id and character. The
		// table has room for 424 rows, and k must stay below that.
		int[,] fusion_skill_table = new int[424, 3];

		// Every slot starts at -1 so unused slots read as empty to later readers, which all test
		// ">= 0" or "!= -1".
		for( i = 0; i < 6; i++ ) {
			list[i] = -1;
		}

		k = 0;
		j = 0;
		cnt = 0;

		switch( mode ) {
		// 威力UP検索
		case 0:
			for( i = 0; i < player_num_get( app ); i++ ) {
				int lv = chr_para_get( app, app.scr_hensu[ 269+i ], 2 );		//レベル
				int intel = chr_para_get( app, app.scr_hensu[ 269+i ], 4 ); 	//知性

				use_skill_list_set( app, 0,app.scr_hensu[ 269+i ], 4 );
				for( j = 0; j < app.have_item_list_max; j++ ) {
					int skill_id = app.have_item_list[ j ];

					if( skill_data_tbl[ skill_id ][ 3 ] != 0 ) {
						continue;
					}

					if( skill_data_tbl[ skill_id ][ 2 ] != 0 && skill_data_tbl[ skill_id ][ 2 ] != 4 && skill_data_tbl[ skill_id ][ 2 ] != 2 ) {
						continue;
					}

					int point;
					// Physical skills scale with intelligence and the others with level. Example:
					// intelligence 30 and column 7 of 12 give 360. A status skill is also
					// multiplied by column 11.
					if( skill_data_tbl[ skill_id ][ 2 ] == 0 ) {	//物理は知性にて威力算出
						point = intel * skill_data_tbl[ skill_id ][ 7 ];
					} else {
						point = lv * skill_data_tbl[ skill_id ][ 7 ];
						if( skill_data_tbl[ skill_id ][ 2 ] == 2 ) {	//状態異常
							point *= skill_data_tbl[ skill_id ][ 11 ];
						}
					}

					fusion_skill_table[ k, 0 ] = point;
					fusion_skill_table[ k, 1 ] = skill_id;
					fusion_skill_table[ k, 2 ] = app.scr_hensu[ 269+i ];
					k++;
				}
			}

			// Swap sort by score, highest first. It is not stable, so the order of equal scores is
			// not kept.
			for( i = 0; i < k-1; i++ ) {
				for( j = i+1; j < k; j++ ) {
					if( fusion_skill_table[ i, 0 ] < fusion_skill_table[ j, 0 ] ) {
						int temp2 = fusion_skill_table[ i, 0 ];
						int temp1 = fusion_skill_table[ i, 1 ];
						int temp0 = fusion_skill_table[ i, 2 ];
						fusion_skill_table[ i, 0 ] = fusion_skill_table[ j, 0 ];
						fusion_skill_table[ i, 1 ] = fusion_skill_table[ j, 1 ];
						fusion_skill_table[ i, 2 ] = fusion_skill_table[ j, 2 ];
						fusion_skill_table[ j, 0 ] = temp2;
						fusion_skill_table[ j, 1 ] = temp1;
						fusion_skill_table[ j, 2 ] = temp0;
					}
				}
			}

			j = 0;
			i = 0;
			while( i < k ) {
				// Greedy fill in score order. A skill that would reach or pass the budget in
				// scr_hensu[179] is skipped, but cheaper ones later in the list can still be
				// taken. Example: with a budget of 100 and costs 60, 50, 30, the picks are 60 and
				// 30 (total 90). A total exactly equal to the budget is refused.
				if( allPrice + skill_fp_tbl[ fusion_skill_table[ i, 1 ] ] < app.scr_hensu[ 179 ] ) {
					// Each pick packs the owning character above KEY_DIR_SC_UP and the skill id in
					// the low bits. The other readers take them apart with ">> KEY_DIR_SC_UP &
					// KEY_DIR_1" and "& 0x0fff", so both fields must fit those masks.
					list[ j ] = ( short )( ( fusion_skill_table[ i, 2 ] << KEY_DIR_SC_UP ) | fusion_skill_table[ i, 1 ] );
					allPrice += skill_fp_tbl[ fusion_skill_table[ i, 1 ] ];
					j++;
					if( j >= 6 ) {
						break;
					}
				}
				i++;
			}
			break;
		// 命中UP検索
		case 1:
			for( i = 0; i < player_num_get( app ); i++ ) {
				use_skill_list_set( app, 0,app.scr_hensu[ 269+i ], 4 );
				for( j = 0; j < app.have_item_list_max; j++ ) {
					int i2;
					int skill_id = app.have_item_list[ j ];

					/* 命中UPで無ければ対象外 */
					if( skill_data_tbl[ skill_id ][ 8 ] < 8 || skill_data_tbl[ skill_id ][ 8 ] > 18 ) {
						continue;
					}

					int point = 0;

					// Hit score adds up fixed weights. Example: column 3 of 12 gives 6, plus
					// column 8 of 10 gives 5, plus column 9 of 15 gives 4, for 15 in total.
					if( skill_data_tbl[ skill_id ][ 3 ] == 12 ) {
						point += 6;
					} else if( skill_data_tbl[ skill_id ][ 3 ] != 0 ) {	//回避カウント
						point += 5;
					}
					for( i2 = 0; i2 < 2; i2++ ) {
						if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 10 ) {	//必中
							point += 5;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 15 ) {	//狙い撃ち
							point += 4;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 9 ) {	//2回行動
							point += 3;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 11 ) {	//1回確定
							point += 2;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 13 ) {	//必ず2回
							point += 1;
						}
					}
					fusion_skill_table[ k, 0 ] = point;
					fusion_skill_table[ k, 1 ] = skill_id;
					fusion_skill_table[ k, 2 ] = app.scr_hensu[ 269+i ];
					k++;
				}
			}

			for( i = 0; i < k-1; i++ ) {
				for( j = i+1; j < k; j++ ) {
					if( fusion_skill_table[ i, 0 ] < fusion_skill_table[ j, 0 ] ) {
						int temp2 = fusion_skill_table[ i, 0 ];
						int temp1 = fusion_skill_table[ i, 1 ];
						int temp0 = fusion_skill_table[ i, 2 ];
						fusion_skill_table[ i, 0 ] = fusion_skill_table[ j, 0 ];
						fusion_skill_table[ i, 1 ] = fusion_skill_table[ j, 1 ];
						fusion_skill_table[ i, 2 ] = fusion_skill_table[ j, 2 ];
						fusion_skill_table[ j, 0 ] = temp2;
						fusion_skill_table[ j, 1 ] = temp1;
						fusion_skill_table[ j, 2 ] = temp0;
					}
				}
			}

			j = 0;
			i = 0;
			while( i < k ) {
				if( allPrice + skill_fp_tbl[ fusion_skill_table[ i, 1 ] ] < app.scr_hensu[ 179 ] ) {
					list[ j ] = ( short )( ( fusion_skill_table[ i, 2 ] << KEY_DIR_SC_UP ) | fusion_skill_table[ i, 1 ] );
					allPrice += skill_fp_tbl[ fusion_skill_table[ i, 1 ] ];
					j++;
					if( j >= 6 ) {
						break;
					}
				}
				i++;
			}
			break;
		// 奥義検索
		case 2:
			for( i = 0; i < player_num_get( app ); i++ ) {
				int lv = chr_para_get( app, app.scr_hensu[ 269+i ], 2 );		//レベル
				int intel = chr_para_get( app, app.scr_hensu[ 269+i ], 4 ); 	//知性

				use_skill_list_set( app, 0,app.scr_hensu[ 269+i ], 4 );
				for( j = 0; j < app.have_item_list_max; j++ ) {
					int skill_id = app.have_item_list[ j ];

					/* 奥義でないなら対象外 */
					if( skill_data_tbl[ skill_id ][ 3 ] != 12 && skill_data_tbl[ skill_id ][ 3 ] != 13 ) {
						continue;
					}

					/* 物理 / 魔法 / 状態異常で無ければ対象外 */
					if( skill_data_tbl[ skill_id ][ 2 ] != 0 && skill_data_tbl[ skill_id ][ 2 ] != 4 && skill_data_tbl[ skill_id ][ 2 ] != 2 ) {
						continue;
					}

					int point;
					if( skill_data_tbl[ skill_id ][ 2 ] == 0 ) {	//物理は知性にて威力算出
						point = intel * skill_data_tbl[ skill_id ][ 7 ];
					} else {
						point = lv * skill_data_tbl[ skill_id ][ 7 ];
					}
					// Two kinds of skill are multiplied by column 11: type-13 secret skills and
					// status skills. This happens after the level or intelligence base has been
					// applied.
					if( skill_data_tbl[ skill_id ][ 3 ] == 13 || skill_data_tbl[ skill_id ][ 2 ] == 2 ) {	//必殺奥義 / 状態異常
						point *= skill_data_tbl[ skill_id ][ 11 ];
					}

					fusion_skill_table[ k, 0 ] = point;
					fusion_skill_table[ k, 1 ] = skill_id;
					fusion_skill_table[ k, 2 ] = app.scr_hensu[ 269+i ];
					k++;
				}
			}

			for( i = 0; i < k-1; i++ ) {
				for( j = i+1; j < k; j++ ) {
					if( fusion_skill_table[ i, 0 ] < fusion_skill_table[ j, 0 ] ) {
						int temp2 = fusion_skill_table[ i, 0 ];
						int temp1 = fusion_skill_table[ i, 1 ];
						int temp0 = fusion_skill_table[ i, 2 ];
						fusion_skill_table[ i, 0 ] = fusion_skill_table[ j, 0 ];
						fusion_skill_table[ i, 1 ] = fusion_skill_table[ j, 1 ];
						fusion_skill_table[ i, 2 ] = fusion_skill_table[ j, 2 ];
						fusion_skill_table[ j, 0 ] = temp2;
						fusion_skill_table[ j, 1 ] = temp1;
						fusion_skill_table[ j, 2 ] = temp0;
					}
				}
			}

			j = 0;
			i = 0;
			while( i < k ) {
				if( allPrice + skill_fp_tbl[ fusion_skill_table[ i, 1 ] ] < app.scr_hensu[ 179 ] ) {
					list[ j ] = ( short )( ( fusion_skill_table[ i, 2 ] << KEY_DIR_SC_UP ) | fusion_skill_table[ i, 1 ] );
					allPrice += skill_fp_tbl[ fusion_skill_table[ i, 1 ] ];
					j++;
					if( j >= 6 ) {
						break;
					}
				}
				i++;
			}
			break;
		// 攻撃技速度UP検索
		case 3:
			for( i = 0; i < player_num_get( app ); i++ ) {
				use_skill_list_set( app, 0,app.scr_hensu[ 269+i ], 4 );
				for( j = 0; j < app.have_item_list_max; j++ ) {
					int i2;
					int skill_id = app.have_item_list[ j ];

					// A skill is kept if either effect column (8 or 9) lies in 4..7.
					if( ( skill_data_tbl[ skill_id ][ 8 ] < 4 || skill_data_tbl[ skill_id ][ 8 ] > 7 ) &&
						( skill_data_tbl[ skill_id ][ 9 ] < 4 || skill_data_tbl[ skill_id ][ 9 ] > 7 ) ) {
						continue;
					}

					int point = 0;
					if( skill_data_tbl[ skill_id ][ 2 ] != 9 ) {
						point += 7;
					}
					if( skill_data_tbl[ skill_id ][ 3 ] == 12 ) {
						point += 6;
					} else if( skill_data_tbl[ skill_id ][ 3 ] != 0 ) {	//回避カウント
						point += 5;
					}

					for( i2 = 0; i2 < 2; i2++ ) {
						if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 5 ) {	//加速系の技なら
							point += 4;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 6 ) {
							point += 3;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 7 ) {
							point += 2;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 4 ) {
							point += 1;
						}
					}
					fusion_skill_table[ k, 0 ] = point;
					fusion_skill_table[ k, 1 ] = skill_id;
					fusion_skill_table[ k, 2 ] = app.scr_hensu[ 269+i ];
					k++;
				}
			}

			for( i = 0; i < k-1; i++ ) {
				for( j = i+1; j < k; j++ ) {
					if( fusion_skill_table[ i, 0 ] < fusion_skill_table[ j, 0 ] ) {
						int temp2 = fusion_skill_table[ i, 0 ];
						int temp1 = fusion_skill_table[ i, 1 ];
						int temp0 = fusion_skill_table[ i, 2 ];
						fusion_skill_table[ i, 0 ] = fusion_skill_table[ j, 0 ];
						fusion_skill_table[ i, 1 ] = fusion_skill_table[ j, 1 ];
						fusion_skill_table[ i, 2 ] = fusion_skill_table[ j, 2 ];
						fusion_skill_table[ j, 0 ] = temp2;
						fusion_skill_table[ j, 1 ] = temp1;
						fusion_skill_table[ j, 2 ] = temp0;
					}
				}
			}

			j = 0;
			i = 0;
			while( i < k ) {
				if( allPrice + skill_fp_tbl[ fusion_skill_table[ i, 1 ] ] < app.scr_hensu[ 179 ] ) {
					list[ j ] = ( short )( ( fusion_skill_table[ i, 2 ] << KEY_DIR_SC_UP ) | fusion_skill_table[ i, 1 ] );
					allPrice += skill_fp_tbl[ fusion_skill_table[ i, 1 ] ];
					j++;
					if( j >= 6 ) {
						break;
					}
				}
				i++;
			}
			break;
		// 敵速度DOWN検索
		case 4:
			for( i = 0; i < player_num_get( app ); i++ ) {
				use_skill_list_set( app, 0,app.scr_hensu[ 269+i ], 4 );
				for( j = 0; j < app.have_item_list_max; j++ ) {
					int i2;
					int skill_id = app.have_item_list[ j ];

					if( skill_data_tbl[ skill_id ][ 2 ] != 11 ) { continue; }	//能力変化技以外は対象外
					// A skill is kept if either effect column (8 or 9) lies in 0..3.
					if( ( skill_data_tbl[ skill_id ][ 8 ] < 0 || skill_data_tbl[ skill_id ][ 8 ] > 3 ) &&
						( skill_data_tbl[ skill_id ][ 9 ] < 0 || skill_data_tbl[ skill_id ][ 9 ] > 3 ) ) {
						continue;
					}

					int point = 0;

					if( skill_data_tbl[ skill_id ][ 3 ] == 12 ) {
						point += 6;
					} else if( skill_data_tbl[ skill_id ][ 3 ] != 0 ) {	//回避カウント
						point += 5;
					}

					for( i2 = 0; i2 < 2; i2++ ) {
						if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 1 ) {
							point += 4;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 2 ) {
							point += 3;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 3 ) {
							point += 2;
						} else if( skill_data_tbl[ skill_id ][ 8 + i2 ] == 0 ) {
							point += 1;
						}
					}
					fusion_skill_table[ k, 0 ] = point;
					fusion_skill_table[ k, 1 ] = skill_id;
					fusion_skill_table[ k, 2 ] = app.scr_hensu[ 269+i ];
					k++;
				}
			}

			for( i = 0; i < k-1; i++ ) {
				for( j = i+1; j < k; j++ ) {
					if( fusion_skill_table[ i, 0 ] < fusion_skill_table[ j, 0 ] ) {
						int temp2 = fusion_skill_table[ i, 0 ];
						int temp1 = fusion_skill_table[ i, 1 ];
						int temp0 = fusion_skill_table[ i, 2 ];
						fusion_skill_table[ i, 0 ] = fusion_skill_table[ j, 0 ];
						fusion_skill_table[ i, 1 ] = fusion_skill_table[ j, 1 ];
						fusion_skill_table[ i, 2 ] = fusion_skill_table[ j, 2 ];
						fusion_skill_table[ j, 0 ] = temp2;
						fusion_skill_table[ j, 1 ] = temp1;
						fusion_skill_table[ j, 2 ] = temp0;
					}
				}
			}

			j = 0;
			i = 0;
			while( i < k ) {
				if( allPrice + skill_fp_tbl[ fusion_skill_table[ i, 1 ] ] < app.scr_hensu[ 179 ] ) {
					list[ j ] = ( short )( ( fusion_skill_table[ i, 2 ] << KEY_DIR_SC_UP ) | fusion_skill_table[ i, 1 ] );
					allPrice += skill_fp_tbl[ fusion_skill_table[ i, 1 ] ];
					j++;
					if( j >= 6 ) {
						break;
					}
				}
				i++;
			}
			break;
		}

		// cnt counts the picks before trimming. The loop below lowers it for each slot it clears.
		cnt = j;
		// Slots past fusion_skill_set_max are emptied after the greedy fill, and their cost and
		// count are taken back out. The returned price and cnt therefore describe only the slots
		// actually allowed.
		for( i = 0; i < 6; i++ ) {
			if( i >= fusion_skill_set_max( app ) && list[ i ] != -1 ) {
				allPrice -= skill_fp_tbl[ list[ i ]& 0x0fff ];
				list[ i ] = -1;
				cnt--;
			}
		}

		return allPrice;
	}

	/**
	 * 融合スキルグループ分けパラメータセット
	 */
	void fusion_skill_group_set( GameLib app, short[] list, int mode ) {
		// The price is reset first, so an unknown mode leaves it at 0 and does not touch list.
		app.shop_all_price = 0;

		switch( mode ) {
		case 0:
		case 1:
		case 2:
		case 3:
		case 4:
			int cnt;
			app.shop_all_price = fusion_skill_auto_set( app, list, mode, out cnt );
			break;
		// 決定したスキルを設定
		case 5:
			// Mode 5 reloads the confirmed set from scr_hensu[3491..3496]. Only non-negative
			// entries add their cost.
			for( int i = 0; i < 6; i++ ) {
				list[ i ] = ( short )app.scr_hensu[ 3491+i ];
				if( app.scr_hensu[ 3491+i ] >= 0 ) {
					app.shop_all_price += skill_fp_tbl[ app.scr_hensu[ 3491+i ] & 0x0fff ];
				}
			}
			break;
		}
	}

	/**
	 * 購入前のスキル構成とのチェック
	 * @return 1 = 変更あり / 0 = 変更無し
	 */
	int fusion_skill_chg_chk( GameLib app ) {
		int ret = 0;
		int i;

		for( i = 0; i < 6; i++ ) {
			// The first slot that differs is enough to report a change. The order of slots counts.
			if( app.shop_buy_num_list[ i ] != app.shop_item_list[ i ] ) {
				ret = 1;
				break;
			}
		}

		return ret;
	}

	/**
	 * 融合スキルにスキルをセットしているかチェック
	 */
	int fusion_skill_set_chk( GameLib app, int chr, int skill_no ) {
		int j;
		int ret = 0;

		for( j = 0; j < 6; j++ ) {
			// Negative entries are empty slots and are not decoded.
			if( app.shop_item_list[ j ] >= 0 ) {
				int i = ( app.shop_item_list[ j ] >> KEY_DIR_SC_UP ) & KEY_DIR_1;
				int temp = app.shop_item_list[ j ] & 0x0fff;
				if( i == chr && temp == skill_no ) {
					ret = 1;
					break;
				}
			}
		}

		return ret;
	}

	/**
	 * 融合スキルにセットしてはいけないスキルかチェック
	 */
	int fusion_skill_non_set_chk( GameLib app, int skill_no ) {
		int[] kakinOnlySkillTbl = new int[] { 113,  62, 63, USER_KEY_BUTTON_MAX, 65, 66,  87, 138, 139, 140 };
		int i;
		int ret = 0;

		for( i = 0; i < kakinOnlySkillTbl.Length; i++ ) {
			if( kakinOnlySkillTbl[ i ] == skill_no ) {
				break;
			}
		}
		// i reaches Length only when no entry matched.
		if( i < kakinOnlySkillTbl.Length ) {
			ret = 1;
		}

		return ret;
	}

	/**
	 * 外した仲間のスキルをリセット
	 */
	void fusion_skill_chr_reset( GameLib app ) {
		for( int i = 0; i < 6; i++ ) {
			if( btl_narabi_idx_get2( app, i ) == -1 ) {
				for( int j = 0; j < 6; j++ ) {
					// Clears every saved slot whose character field equals i, so no pick is left
					// pointing at a character with no battle position.
					if( app.scr_hensu[ 3491+j ] >= 0 && ( ( app.scr_hensu[ 3491+j ] >> KEY_DIR_SC_UP ) & KEY_DIR_1 ) == i ) {
						app.scr_hensu[ 3491+j ] = -1;
					}
				}
			}
		}
	}

	void menu_sys_init( GameLib app ) {
		app.sftKeyChg = 3;
		app.selSys    = 0;
		app.selGrp    = 0;
		app.selOpt    = 0;
		app.bk_gamPha = app.gamPha;
		app.bk_bgm    = shared_data.bgm_no;
		app.genCnt    = 0;

		app.ttlDsp    = 0;
		// save_item_make must run first so that sav_tmp_dat is filled. Then ttlDsp is 1 when any
		// of the five save slots has a non-zero first byte.
		save_item_make( app );
		for( int i = 0; i < 5; i++ ) {
			if( app.sav_tmp_dat[i][0] != 0 ) {
				app.ttlDsp = 1;
				break;
			}
		}

		sel_ctrl_sub_init( app, 2, app.selSys, 5, 3, 1 );
		app.menu_title = RENTALIN.TEXT.no10200;	//ｼｽﾃﾑ

		add_menu( menu_sys_ctrl, menu_sys_draw, menu_sys_ret );
	}

	void menu_sys_ctrl( GameLib app ) {
		int sndFlg = 0;

		if( app.efe_draw_flg == 0 ) {
			// Direct button input is read only while none of the 0x8C9 hold keys are down.
			if( ( app.joyCnt & 0x000008C9L ) == 0 ) {
				if( app.genCnt == 0 ) {
					/* キー選択 */
					if( ( app.joyTrg & 0x0007C000L ) != 0 ) {
						int wkIdx = get_sc_key_idx( app.joyTrg & 0x0007C000L );
						if( app.selSys != wkIdx ) {
							app.selSys = wkIdx;
							sel_ctrl_sub_init( app, 2, app.selSys, 5, 3, 1 );
							sndFlg = 1;
						} else {
							sndFlg = 1;
						}
					}
				} else {
					// Only two touch bits are live while the quit dialog is open.
					if( ( app.joyTrg & 0x0000C000L ) != 0 ) {
						int wkIdx = get_sc_key_idx( app.joyTrg & 0x0000C000L );
						if( app.selAsk != wkIdx ) {
							app.selAsk = wkIdx;
							if( touch_mode == 0 ) {
								snd_req_sub( app, KEY_DIR_10, 1 ); //cursor
							} else {
								sndFlg = 1;
							}
						} else {
							sndFlg = 1;
						}
					}
				}
			}

			if( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) || ( sndFlg != 0 ) ) {
				snd_req_sub( app, KEY_DIR_11, 1 ); //cancel
				if( app.genCnt == 0 ) {
					// Items 0..3 open the help, encyclopedia, history and option submenus, and
					// selMnu becomes 12..15. Item 4 opens the quit dialog instead.
					if( app.selSys < 4 ) {
						app.not_flip_cnt = 1;
						app.selMnu = app.selSys + 12;
						Delegate[] init = new Delegate[] { menu_help_init, menu_zukan_init , menu_rireki_init, menu_option_init };
						if( init[ app.selSys ] != null){
							init[ app.selSys ]( app );
						}else{
							app.selMnu = 8;
						}
					} else {
						app.selAsk = 0;
						app.genCnt = 1;
					}
				} else {
					// In the quit dialog, any non-zero choice starts effect 14 and choice 0 closes
					// the dialog.
					if( app.selAsk != 0 ) {
						efe_set( app, 14, 10, 0, 0, 0 );
					} else {
						app.genCnt = 0;
					}
				}
			} else if( app.genCnt == 0 ) {	//通常
				int wkIdx = app.selSys;
				app.selSys = sel_ctrl( app );
				if( wkIdx == app.selSys ) {
					// When the cursor did not move and a 0x9 key is held, the cursor jumps
					// straight to item 4.
					if( ( app.joyCnt & 0x00000009L ) != 0 ) {
						snd_req_sub( app, KEY_DIR_10, 1 ); //cursor
						app.selSys = 4;
						sel_ctrl_sub_init( app, 2, app.selSys, 5, 3, 1 );
					}
				}
			} else {	//ゲーム終了
				if( ( app.joyCnt & 0x00000009L ) != 0 ) {	//ｶｰｿﾙ移動
					// The quit dialog has two choices, so the cursor toggles between 0 and 1.
					app.selAsk = ( app.selAsk + 1 ) & 1;
					snd_req_sub( app, KEY_DIR_10, 1 ); //cursor
				}
			}
		} else {
			disp_efe_ctrl( app );
			// Bit 0x80 means the effect accepts cancel.
			if( ( app.efe_draw_flg & 0x80 ) != 0 ) {	//キャンセル受付
				app.efe_draw_flg = 0;
				if( app.selEqu == 1 ) {	//ゲーム終了メッセージ終了
					app.selEqu = 0;
				} else {
					// When leaving from battle, any paid points spent there are added back to
					// kakin_hensu and saved before every menu is closed.
					if( app.btl_jump != 0 && app.btl_shouhi_agp_num != 0 ) {
						sint_add( app, app.kakin_hensu, 0, app.btl_shouhi_agp_num );
						data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
						kakin_point_update( app );
						app.btl_shouhi_agp_num = 0;
					}
					kill_menu_ret_all( app );
					app.gamPha = 5;
				}
			}
		}
	}

	void menu_sys_draw( GameLib app ) {
		int i, ptn, col, x, y;

		int y2 = 80;
		window_draw(app,KEY_DIR_18, y2, 896, 402);

		menu_title_draw( app, KEY_DIR_4, y2-80, null, 521 );	//ｼｽﾃﾑ

		for( i = 0; i < 5; i++ ) {
			// Three buttons sit on the first row and two on the second, moved right by 90 to
			// centre them. The x positions are 270, 440 and 610, then 360 and 530.
			x = 270 + ( i % 3 ) * 170;
			y = y2+94 + ( i / 3 ) * 114;
			if( i >= 3 ) {
				x += 90;
			}
			ptn = fld_menu_idx_tbl[ KEY_DIR_SC_UP+i ];
			col = 100;
			__setColor(app,0xFFFFFF);
			if( i == app.selSys ) {
				if( app.sys_save[ KEY_DIR_17 ] != 0 ) {
					col = icade_col_par_get();
					__setColor(app,0xFFF100);
				}
			}
			int kid = 14+i;
			// A touch id of 0 disables the button while any dialog is shown.
			if(app.dialogFlg != 0 || app.genCnt != 0){	//ダイアログ表示中or終了ダイアログ表示中であればボタン無効化
				kid = 0;
			}
			draw_menu_icon_button( app, ptn, x, y, 100, kid , 100, col,0,0,0,0);
			if(kid != 0){
				sys_key_req(kid,x+KEY_DIR_MOVE-70,y,140,100,1,2);
			}

			if( i == 2 ) {
				if( rireki_trophy_chk( app )!=0) {
					int[] trophyMove = new int[] { 0, -1, -2, -1, 0, 1, 2, 1 };
					// The trophy bobs through 8 offsets, one step every 6 ticks, so one cycle is
					// 48 ticks.
					draw_ptn_sub2( app, 551, x-get_ptn_width( app, 551 )/2, y-get_ptn_height( app, 551 )/2 + trophyMove[ ( app.sysTim / 6 ) % 8 ], 100, 100, 0, 100, col);
				}
			}
		}

		if( app.genCnt != 0 ) {
			fillRectRGB( 0,0,960,640,0x7f000000, 0,1);
			// The highlighted index passed here is the opposite of selAsk.
			sel_window_draw( app, 146, 140, menu_sel_str_tbl[4], menu_sel_ans_str_tbl[4], 2, ( app.selAsk + 1 ) & 1, KEY_DIR_1, 1, 0 );
		}

		if( app.efe_draw_flg != 0 ) {
			efe_draw( app );
		}
	}

	void menu_sys_ret( GameLib app ) {
		// While the effect runs, cancel only raises menu_ret_snd_cancel_flg and nothing else
		// changes.
		if( app.efe_draw_flg == 0 ) {
			// Cancel inside the quit dialog closes only the dialog.
			if( app.genCnt != 0 ) {
				app.genCnt = 0;
			} else {
				/* ゲーム終了系 */
				if( app.btl_jump == 0 ) {	//ﾏｯﾌﾟ上
					app.sftKeyChg2 = 0;
					sel_ctrl_sub_init( app, 2, app.selMnu, KEY_DIR_SC_UP, 6, 1 );
					app.selSys = 0;
					app.selGrp = 0;
					app.selOpt = 0;
				} else {	//戦闘中
					app.btl_jump   = 0;
					app.sftKeyChg  = 0;
					app.sftKeyChg2 = 6;
					sel_ctrl_sub_init( app, 0, app.selBtlBk, 5, 1, 1 );
					app.ply_stat_draw_flg = 1;
					app.sync_time = 80;
					app.ply_stat_draw_flg = 2;
					shared_data.key_spr_not_draw = 1;
					shared_data.sys_window_flg |= KEY_DIR_18;
					menu_bup_sub_img_del( app );
				}
				
				app.menu_title = RENTALIN.TEXT.no10201;
				kill_menu();
			}
		} else {
			menu_ret_snd_cancel_flg = 1;
		}
	}

	//==========================================================================
	// システムの下の画面: ヘルプ・図鑑・オプション (履歴は gameSystem.SkillMenu.cs)
	//==========================================================================

	// ヘルプの頁: 頁ごとの行。文面はプロジェクトに無い: 送りが見える最少の 2 頁、各 1 行 (その場所の名の仮文字)
	string[][] help_str_tbl = { new string[] { "help_str_tbl0_0" }, new string[] { "help_str_tbl1_0" } };

	/**
	 * ヘルプ: 頁 (selOpt) を左右で送る
	 */
	void menu_help_init( GameLib app ) {
		app.sftKeyChg = 3;
		app.selOpt = 0;
		app.sub_cock_draw_cancel_flg = 1;
		add_menu( menu_help_ctrl, menu_help_draw, menu_sys_sub_ret );
	}

	void menu_help_ctrl( GameLib app ) {
		int max = help_str_tbl.Length;
		if( max <= 1 ) {
			return;
		}
		if( ( app.joyCnt & 128 ) != 0 || Input_GetButtonDown( Input_Button.Left ) ) {
			snd_req_sub( app, KEY_DIR_10, 1 );
			app.selOpt = ( app.selOpt + max - 1 ) % max;
		} else if( ( app.joyCnt & 64 ) != 0 || Input_GetButtonDown( Input_Button.Right ) ) {
			snd_req_sub( app, KEY_DIR_10, 1 );
			app.selOpt = ( app.selOpt + 1 ) % max;
		}
	}

	void menu_help_draw( GameLib app ) {
		window_draw( app, KEY_DIR_18, 80, 896, 402, 1, 0, 100 );
		menu_title_draw( app, KEY_DIR_4, 0, (string)null, fld_menu_idx_tbl != null && fld_menu_idx_tbl.Length > KEY_DIR_SC_UP ? fld_menu_idx_tbl[ KEY_DIR_SC_UP ] : -1 );
		if( app.selOpt < help_str_tbl.Length ) {
			setFont( 0, 20 );
			__setColor( app, 0xffffff );
			for( int i = 0; i < help_str_tbl[ app.selOpt ].Length; i++ ) {
				drawString_sub( app, help_str_tbl[ app.selOpt ][ i ], 64, 110 + i * 30, 8 );
			}
			if( help_str_tbl.Length > 1 ) {
				page_window_draw( app, 480, 500, KEY_DIR_10, KEY_DIR_26, help_str_tbl.Length, app.selOpt, 0, 960, 1 );
			}
		}
	}

	/**
	 * システムの下の画面から戻る (システムのアイコン 8 に戻る)
	 */
	void menu_sys_sub_ret( GameLib app ) {
		app.sub_cock_draw_cancel_flg = 0;
		app.genCnt = 0;
		app.selMnu = 8;
		app.zukan_jump_flg = 0;
		kill_menu();
	}

	// 図鑑: 会ったモンスターの印 (1 体 1 ビット, monster_name_tbl の番号 + 1)
	const int ZUKAN_HENSU = 4881;		// no code uses scr_hensu[4881..4899] (the symbol enemies start at 4900)
	const int ZUKAN_WORDS = 19;		// 19 * 16 = 304 bits, more than the monsters of monster_name_tbl
	int monster_zukan_cnt;

	/**
	 * 図鑑の数え直し (ロードの後)
	 */
	void monster_zukan_ctrl_all_init() {
		GameLib app = gameLibWork;
		monster_zukan_cnt = 0;
		for( int i = 0; i < monster_name_tbl.Length && i < ZUKAN_WORDS * 16; i++ ) {
			if( sint_bit_get( app, app.scr_hensu, ZUKAN_HENSU, ZUKAN_WORDS, i + 1 ) != 0 ) {
				monster_zukan_cnt++;
			}
		}
	}

	/**
	 * 出会った敵の群れ (now_monster_group_tbl) を図鑑に付ける (毎フレーム)
	 */
	void monster_zukan_info_set_ctrl( GameLib app ) {
		for( int i = 0; i < app.now_monster_group_tbl.Length; i++ ) {
			int no = app.now_monster_group_tbl[ i ];
			if( no < 0 || no >= monster_name_tbl.Length || no >= ZUKAN_WORDS * 16 ) {
				continue;
			}
			if( sint_bit_get( app, app.scr_hensu, ZUKAN_HENSU, ZUKAN_WORDS, no + 1 ) == 0 ) {
				sint_bit_set( app, app.scr_hensu, ZUKAN_HENSU, ZUKAN_WORDS, no + 1, 1 );
				monster_zukan_cnt++;
			}
		}
	}

	/**
	 * 図鑑: 会ったモンスターの一覧 (2 列 8 個で 1 頁)。決定でその能力 (zukan_monster_dat_tbl) と住む所の地図
	 */
	void menu_zukan_init( GameLib app ) {
		app.sftKeyChg = 3;
		app.sub_cock_draw_cancel_flg = 1;
		app.zukan_jump_flg = 0;
		app.have_item_list_max = 0;
		for( int i = 0; i < monster_name_tbl.Length && i < ZUKAN_WORDS * 16; i++ ) {
			if( sint_bit_get( app, app.scr_hensu, ZUKAN_HENSU, ZUKAN_WORDS, i + 1 ) != 0 ) {
				app.have_item_list[ app.have_item_list_max++ ] = (short)i;
			}
		}
		app.itemIdx = app.itemIdxSta = 0;
		menu_flick_init( app );
		page_window_touch_init( app );
		add_menu( menu_zukan_ctrl, menu_zukan_draw, menu_zukan_ret );
	}

	void menu_zukan_ctrl( GameLib app ) {
		int sel_flg = 0;
		if( app.zukan_jump_flg != 0 || app.have_item_list_max <= 0 ) {
			return;
		}
		if( ( app.joyCnt & 0x8C9L ) == 0 && ( app.joyTrg & ( 0xffL << 14 ) ) != 0 ) {
			int idx = get_sc_key_idx( app.joyTrg & ( 0xffL << 14 ) ) + app.itemIdxSta;
			if( idx == app.itemIdx ) {
				sel_flg = 1;
			} else if( idx < app.have_item_list_max ) {
				snd_req_sub( app, KEY_DIR_10, 1 );
				app.itemIdx = idx;
			}
		} else {
			item_csr_ctrl3( app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
		}
		if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || sel_flg != 0 ) {
			snd_req_sub( app, KEY_DIR_11, 1 );
			int no = app.have_item_list[ app.itemIdx ];
			for( int i = 0; i < app.zukan_monster_dat_tbl.Length && i < monster_dat_tbl2[ no ].Length; i++ ) {
				app.zukan_monster_dat_tbl[ i ] = monster_dat_tbl2[ no ][ i ];
			}
			app.zukan_jump_flg = get_now_world( app ) + 1;
		}
	}

	void menu_zukan_draw( GameLib app ) {
		if( app.zukan_jump_flg != 0 ) {
			world_map_show( app );
			return;
		}
		window_draw( app, KEY_DIR_18, 80, 896, 402, 1, 0, 100 );
		menu_title_draw( app, KEY_DIR_4, 0, (string)null, fld_menu_idx_tbl != null && fld_menu_idx_tbl.Length > KEY_DIR_SC_UP + 1 ? fld_menu_idx_tbl[ KEY_DIR_SC_UP + 1 ] : -1 );
		item_list_draw2( app, 94, 110, 376, 72, 390, 80, app.have_item_list, monster_name_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 0, 0, 14, 0 );
		setFont( 0, 20 );
		__setColor( app, 0xffffff );
		draw_kazu_str_sub( app, monster_zukan_cnt, 1, 880, 450, 0, 8, 10 );
		if( app.have_item_list_max > 8 ) {
			page_window_draw( app, 480, 500, KEY_DIR_10, KEY_DIR_26, ( app.have_item_list_max + 7 ) / 8, app.itemIdxSta / 8, app.menu_pos_add_x, 960, 1 );
		}
	}

	void menu_zukan_ret( GameLib app ) {
		// Back from the habitat map returns to the list; from the list it leaves the book.
		if( app.zukan_jump_flg != 0 ) {
			app.zukan_jump_flg = 0;
		} else {
			menu_sys_sub_ret( app );
		}
	}

	// オプションの行ごとの sys_save の番号 (-1: 無い行)。行 0 はタッチのパーティクル (gameSystem.GameLoop.cs: sys_save[KEY_DIR_MENU] != 0 で出す)、行 4 はパッドの種類 (gameSystem.SaveLoad.cs pad_chg_chk)
	short[] opt_syssave_idx = { KEY_DIR_MENU, -1, -1, -1, 0x1c };

	/**
	 * オプション: 行 (selOpt) を上下で選び、値 (sys_save) を左右で変えて保存する
	 */
	void menu_option_init( GameLib app ) {
		app.sftKeyChg = 3;
		app.sub_cock_draw_cancel_flg = 1;
		app.selOpt = 0;
		while( app.selOpt < opt_syssave_idx.Length && ( opt_syssave_idx[ app.selOpt ] < 0 || opt_idx_cnt[ app.selOpt ] <= 0 ) ) {
			app.selOpt++;
		}
		add_menu( menu_option_ctrl, menu_option_draw, menu_sys_sub_ret );
	}

	void menu_option_ctrl( GameLib app ) {
		int n = opt_syssave_idx.Length;
		int row = app.selOpt;
		int sel_flg = 0;
		if( row >= n ) {
			return;
		}
		// A tap on a row (key 14 + row, as menu_option_draw registers them) takes it; on the row taken, steps its value.
		if( ( app.joyCnt & 0x8C9L ) == 0 && ( app.joyTrg & ( 0x1fL << 14 ) ) != 0 ) {
			int idx = get_sc_key_idx( app.joyTrg & ( 0x1fL << 14 ) );
			if( idx == row ) {
				sel_flg = 1;
			} else if( idx >= 0 && idx < n ) {
				snd_req_sub( app, KEY_DIR_10, 1 );
				app.selOpt = idx;
			}
		} else if( ( app.joyCnt & 9 ) != 0 ) {
			int step = ( ( app.joyCnt & 1 ) != 0 ) ? -1 : 1;
			for( int r = row + step; r >= 0 && r < n; r += step ) {
				if( opt_syssave_idx[ r ] >= 0 && opt_idx_cnt[ r ] > 0 ) {
					snd_req_sub( app, KEY_DIR_10, 1 );
					app.selOpt = r;
					break;
				}
			}
		} else if( ( app.joyCnt & 0xC0 ) != 0 ) {
			sel_flg = 1;
		}
		if( sel_flg != 0 ) {
			int idx = opt_syssave_idx[ row ];
			int cnt = opt_idx_cnt[ row ];
			int v = app.sys_save[ idx ] + ( ( ( app.joyCnt & 128 ) != 0 ) ? -1 : 1 );
			v = ( v + cnt ) % cnt;
			snd_req_sub( app, KEY_DIR_10, 1 );
			app.sys_save[ idx ] = (sbyte)v;
			data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
		}
	}

	void menu_option_draw( GameLib app ) {
		int y = 110;
		window_draw( app, KEY_DIR_18, 80, 896, 402, 1, 0, 100 );
		menu_title_draw( app, KEY_DIR_4, 0, (string)null, fld_menu_idx_tbl != null && fld_menu_idx_tbl.Length > KEY_DIR_SC_UP + 3 ? fld_menu_idx_tbl[ KEY_DIR_SC_UP + 3 ] : -1 );
		setFont( 0, 20 );
		for( int r = 0; r < opt_syssave_idx.Length; r++ ) {
			if( opt_syssave_idx[ r ] < 0 || opt_idx_cnt[ r ] <= 0 ) {
				continue;
			}
			window_draw( app, 64, y, 832, 60, ( r == app.selOpt ) ? 16384 : 1, 0, 100 );
			sys_key_req( 14 + r, 64, y, 832, 60, 1, 2 );
			__setColor( app, ( r == app.selOpt ) ? 0xffff00 : 0xffffff );
			draw_kazu_str_sub( app, r + 1, 1, 100, y + 18, 0, 8, 10 );
			draw_kazu_str_sub( app, app.sys_save[ opt_syssave_idx[ r ] ], 1, 820, y + 18, 0, 8, 10 );
			y += 70;
		}
		__setColor( app, 0xffffff );
	}

	/**
	 * 融合スキルを入れられる数: 隊列にいる仲間の数 (btl_narabi_idx_get2)
	 */
	int fusion_skill_set_max( GameLib app ) {
		int cnt = 0;
		for( int i = 0; i < 6; i++ ) {
			if( btl_narabi_idx_get2( app, i ) != -1 ) {
				cnt++;
			}
		}
		return cnt;
	}

	/// <summary>
	/// 広告クリア後保存の保留処理用
	/// </summary>
	/// <param name="app"></param>
	/// <param name="mode">0:初期化 / 1:初期化せず</param>
	void initKakinShop(GameLib app, int mode) {
		// 1回目の広告視聴クリア後を初期化するのを防ぐ
		if (mode == 0) {
			isKoukokuClear = false;
		}
		indexAutoSaveKakinShop = -1;
		memoPhaseKakinShop = -1;
		isDrawButtonKakinPointShop = false;

		isCheckKakinPoint = false;
		actWaitGoKakinPointThread = false;
		retPhaGoKakinPointThread = -1;
	}

	/// <summary>
	/// 課金画面を閉じた際の初期化
	/// </summary>
	/// <param name="app"></param>
	void exitKakinShop(GameLib app) {
		// 広告関係の初期化を行う
		initKakinShop(app, 0);
	}

	/// <summary>
	/// 広告視聴クリア後のセーブ実行
	/// </summary>
	/// <param name="bdraw"></param>
	void requestSaveKakinShop(GameLib app, bool bdraw = false) {
		// 広告視聴クリア後のセーブがあれば
		int slot = indexAutoSaveKakinShop;
		// A slot of -1 means no save is pending.
		if (slot != -1) {
			// セーブを実行する
			long use_time = now_get_game_time(app);
			// Play time is measured before the start time is reset. Both saves use the same value,
			// and slot 3 holds the backup copy.
			app.startGameTime = currentTimeMillis();
			game_save(app, use_time, slot);
			// バックアップ取る
			game_save(app, use_time, 3);
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			kakin_point_update(app);
			requestNotifySaveNow(app, bdraw);
		}
	}

	/// <summary>
	/// 課金ポイント購入の確認を開始する
	/// </summary>
	/// <param name="app"></param>
	/// <param name="pha"></param>
	void startCheckKakinPoint(GameLib app, int pha) {
		// Only group 2 starts tracking, and it records the balance to compare against later.
		if (pha == 2) {
			isCheckKakinPoint = true;
			memoKakinPoint = sint_get(app, app.kakin_hensu, 0);
		}
	}

	/// <summary>
	/// 課金ポイントが購入されたか
	/// </summary>
	/// <returns></returns>
	bool isBuyKakinPoint(GameLib app) {
		bool bret = false;

		// 確認中で課金リクエストが終わっている場合
		if (isCheckKakinPoint && kakin_req_flg == 0) {
			// 課金ポイントが増えていた
			if (memoKakinPoint < sint_get(app, app.kakin_hensu, 0)) {
				bret = true;
			}
		}
		return bret;
	}

	/// <summary>
	///  課金ショップ画面中
	/// </summary>
	/// <returns></returns>
	bool isKakinShop(GameLib app) {
		return app.kakin_shop_flg != 0;
	}

	/// <summary>
	/// 広告が有効になっているか
	/// </summary>
	/// <returns></returns>
	bool isActiveKoukoku(GameLib app) {
		return false;
	}
	/// <summary>
	/// 広告視聴が終わったら
	/// </summary>
	/// <param name="app"></param>
	void menu_koukoku_clear_init(GameLib app) {
		menu_kakin_save_init(app);
		isKoukokuClear = true;
	}

	/// <summary>
	/// 課金ショップでセーブ画面を開く
	/// </summary>
	/// <param name="app"></param>
	void menu_kakin_save_init(GameLib app) {
		if (app.kakin_shop_flg == 0) {
			menu_kakin_init(app);
		}
		// The save screen opens only when sys_save[KEY_DIR_ASTER] is set. Otherwise only the shop
		// is opened.
		if (app.sys_save[ KEY_DIR_ASTER ] != 0) {
			initKakinShop(app, 1);
			kakin_menu_save_init(app, 2);
			app.kakin_shop_flg = 2;
		}
	}

	/// <summary>
	/// 課金ショップトップメニューに戻る
	/// </summary>
	/// <param name="app"></param>
	void returnKakinTopMenu(GameLib app) {
		app.sftKeyChg = 4;
		app.selSys = 0;
		kakin_sel_ctrl_init(app, app.selGrp);
	}

	/// <summary>
	/// アイテムショップへ移行。課金ポイントとフラグを保持しておく
	/// </summary>
	/// <param name="app"></param>
	void changePhaseItemShop(GameLib app) {
		app.selItm = 2;
		app.selAsk = 0;
		// Keeps the point balance and the first 7000 scenario flags so they can be compared or
		// restored after the item shop.
		app.keep_kakin_point = sint_get(app, app.kakin_hensu, 0);

		for (int i = 0; i < 7000; i++) {
			app.mem_flg_btl[i] = app.scr_flg[i];
		}
	}

	/// <summary>
	/// 課金ショップへ移行
	/// </summary>
	/// <param name="app"></param>
	/// <param name="pha"></param>
	void changePhaseKakinShop(GameLib app, int pha) {
		// リンク先の画面情報を保持する
		app.selGrp = pha;
		app.selSys = 1;
	}

	/// <summary>
	/// ポイントショップへ移行
	/// </summary>
	/// <param name="app"></param>
	void changePhasePointShop(GameLib app) {
		// Remembers the current group so returnPhasePointShop can go back to it.
		memoPhaseKakinShop = app.selGrp;
		app.selGrp = 2;
		int wkIdx = getBitSysKakinPointIn(app.selGrp);
		// Bit set means the point shop was already shown once. Only then does it jump straight to
		// the purchase flow.
		if ((app.sys_save[109] & wkIdx) != 0) {
			requestGoKakinPointThread(app, app.selGrp, memoPhaseKakinShop);
		}
	}

	/// <summary>
	/// ポイントショップから戻る
	/// </summary>
	void returnPhasePointShop (GameLib app){
		// 元の場所へ戻る
		if (memoPhaseKakinShop != -1) {
			app.selGrp = memoPhaseKakinShop;
			memoPhaseKakinShop = -1;
		} else {
			app.selSys = 0;
			app.sftKeyChg = 4;
		}
	}
	/// <summary>
	/// ポイントショップ表示済みフラグのビット取得
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	int getBitSysKakinPointIn(int idx) {
		int ret = 0;
		// Group 2 maps to bit 0 and group 3 to bit 1. Any other group gives 0, which never matches
		// a flag.
		if (idx == 2) {
			ret = 1 << 0;
		} else if (idx == 3) {
			ret = 1 << 1;
		}
		return ret;
	}
	bool isWaitGoKakinPointThread() {
		return actWaitGoKakinPointThread;
	}
	void checkWaitGoKakinPointThread(GameLib app) {
		if(actWaitGoKakinPointThread){
			// Waits until the save notice is gone before leaving for the purchase flow.
			if(!isDrawNotifySaveNow()){
				goKakinPointThread(app, retPhaGoKakinPointThread);
				actWaitGoKakinPointThread = false;
			}
		}
	}

	/// <summary>
	/// 保存してからに遷移させる
	/// </summary>
	/// <param name="app"></param>
	/// <param name="selGrp"></param>
	/// <param name="retPha"></param>
	void requestGoKakinPointThread(GameLib app, int selGrp, int retPha = -1) {
		if (retPha != -1) {
			app.selGrp = retPha;
		} else {
			app.selSys = 0;
		}
		// Group 3 uses jump flag 2 and every other group uses 1. goKakinPointThread adds 5 to form
		// the request code.
		if (selGrp == 3) {
			app.kakin_jump_flg = 2;
		} else {
			app.kakin_jump_flg = 1;
		}
		// The save runs first and the jump is held until checkWaitGoKakinPointThread sees the
		// notice finished.
		requestSaveKakinShop(app, true);
		actWaitGoKakinPointThread = true;
		retPhaGoKakinPointThread = retPha;
	}

	/* 課金ポイントスレッドへ */
	void goKakinPointThread( GameLib app , int retPha = -1 ) {
		// No request is made while review_flg is set or the jump flag is 3.
		if( app.review_flg == 0 && app.kakin_jump_flg != 3 ) {	//特殊コンテンツを起動してない時
			kakin_req_flg = app.kakin_jump_flg + 5;
			back_draw_cnt = 3;
		}
		int retGrp = 0;
		// A given return phase forces request 6 and treats the visit as group 2, so purchase
		// tracking starts.
		if( retPha != -1 ) {
			kakin_req_flg = 6;
			app.selGrp = retPha;
			retGrp = 2;
		} else {
			app.selSys = 0;
			retGrp = app.selGrp;
		}
		app.kakin_jump_flg = 0;
		if( app.kakin_shop_flg == 0 ) {
			app.mnuFlg = 0;
			app.cptDrw &= ~32;
			app.scr_hensu[ 7] = 0;
		} else {
			app.kakin_shop_flg = 1;
		}
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		if( app.review_flg != 0 ) {
			review_jump_set( app );
		} else {
			startCheckKakinPoint(app, retGrp);
		}
		kakin_sel_ctrl_init( app , app.selGrp );

		int wkIdx = getBitSysKakinPointIn( retGrp );
		// The first-visit bit is written and saved only once for each group.
		if( wkIdx != 0 && ( app.sys_save[ 109 ] & wkIdx ) == 0 ) {
			app.sys_save[ 109 ] |= ( sbyte )wkIdx;
			data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
		}
	}

	void initNotifySaveNow(GameLib app) {
		// init and the notice's end leave the code isDrawNotifySaveNow reads as none (set as no10204 / no10206, read as no10205)
		codeNotifySaveNow = RENTALIN.TEXT.no10205;
		timerNotifySaveNow = 0f;
	}
	/// <summary>
	/// 保存中と黒で画面を覆う
	/// </summary>
	void requestNotifySaveNow(GameLib app, bool bdraw = false) {
		Pos2Int _pos_cache;
		int _cache;

		_pos_cache = new Pos2Int(100, 574);
		_cache = 0;
		int _alp_cache = 100;
		int _rgb_cache = 0xffffff;
		codeNotifySaveNow = RENTALIN.TEXT.no10203;
		// The text fades in from alpha 0 to 100 over 0.25 s, and the timer gives the notice 1 s in
		// total.
		reqImgCtrl(codeNotifySaveNow, _pos_cache, new Pos2Int(100, 100), _cache, _rgb_cache, 0f, "easeOutExpo");
		reqImgCtrl(codeNotifySaveNow, _pos_cache, new Pos2Int(100, 100), _alp_cache, _rgb_cache, 0.25f, "easeOutExpo");

		setTimer(ref timerNotifySaveNow, 1f);

		// bdraw also covers the whole screen in black, starting from the screen offset.
		if (bdraw) {
			string wkCode = RENTALIN.TEXT.no10202;
			_pos_cache = new Pos2Int(-screen_ofx, -screen_ofy);
			Pos2Int _sca_cache = new Pos2Int(screen_width, screen_height);
			_cache = 0;
			_alp_cache = KEY_DIR_ANA_ALL;
			_rgb_cache = 0;
			reqImgCtrl(wkCode, _pos_cache, _sca_cache, _cache, _rgb_cache, 0f, "easeOutExpo");
			reqImgCtrl(wkCode, _pos_cache, _sca_cache, _alp_cache, _rgb_cache, 0.25f, "easeOutExpo");
		}
	}
	bool isDrawNotifySaveNow() {
		return (!codeNotifySaveNow.Equals(RENTALIN.TEXT.no10205));
	}
	void ctrlNotifySaveNow(GameLib app) {
		if (isDrawNotifySaveNow()) {
			string bgCode = RENTALIN.TEXT.no10202;
			countdownTimer(ref timerNotifySaveNow);
			ImgCtrl ictrl = getClassImgCtrl(codeNotifySaveNow);
			ImgCtrl bctrl = getClassImgCtrl(bgCode);

			if (ictrl != null) {
				if (bctrl != null) {
					drawFillRect(bctrl);
				}
				drawNotifySaveNow(app, ictrl);
				// With 0.25 s or less left and the text still aiming at full alpha, a fade-out
				// over the remaining time starts. Example: 0.25 s in, about 0.5 s held, 0.25 s
				// out.
				if(ictrl.alpDst == 100 && timerNotifySaveNow <= 0.25f){
					int _cache = 0;
					reqImgCtrl(codeNotifySaveNow, ictrl.pos, ictrl.sca, _cache, ictrl.rgb, timerNotifySaveNow, "easeOutExpo");
					if (bctrl != null) {
						reqImgCtrl(bgCode, bctrl.pos, bctrl.sca, _cache, bctrl.rgb, timerNotifySaveNow, "easeOutExpo");
					}
				}
			}

			// A missing image also ends the notice so it cannot stay active forever.
			if (ictrl == null || isCompletedTimer(ref timerNotifySaveNow)) {
				offImgCtrl(codeNotifySaveNow);
				offImgCtrl(bgCode);
				codeNotifySaveNow = RENTALIN.TEXT.no10205;
				timerNotifySaveNow = 0f;
			}
		}
	}

	/// <summary>
	/// アイコンテキストの描画
	/// </summary>
	/// <param name="ictrl"></param>
	void drawNotifySaveNow(GameLib app, ImgCtrl ictrl) {
		if (ictrl != null) {
			int idx_init = 0;
			int x;
			int y;
			int a;
			Pos2Int[] _pos = new Pos2Int[] {
				new Pos2Int(0, 0),
				new Pos2Int(0, 0),
				new Pos2Int(208, -8)
			};

			x = ictrl.pos.x;
			y = ictrl.pos.y;
			a = ictrl.alp;

			Pos2Int pos = _pos[idx_init];

			// Nothing is drawn while the alpha is at or below KEY_DIR_16.
			if (a > KEY_DIR_16) {
				window_draw(app, x+pos.x, y+pos.y, 180, KEY_DIR_22, KEY_DIR_18);
				__setColor(app, 0xffffff);
				if (japan) {
					setFont(0, KEY_DIR_6);
					drawString_sub(app, RENTALIN.TEXT.no10207, x + pos.x + 90, y + pos.y + (KEY_DIR_ANA_ALL3 - font_size) / 2, 9);
				} else {
					setFont(0, KEY_DIR_5);
					// Text that is not Japanese uses font KEY_DIR_5 and sits 1 pixel higher. The
					// font is set back to KEY_DIR_6 afterwards.
					drawString_sub(app, RENTALIN.TEXT.no10207, x + pos.x + 90, -1 + y + pos.y + (KEY_DIR_ANA_ALL3 - font_size) / 2, 9);
				}
				setFont(0, KEY_DIR_6);
			}
		}
	}
	void drawFillRect(ImgCtrl bctrl) {
		fillRectRGB( bctrl.pos.x, bctrl.pos.y, bctrl.sca.x, bctrl.sca.y, bctrl.GetRGBA(),0,1);
	}

	/// <summary>
	/// ガチャチケットの枚数 (ストアのアカウントにあり、Binding を通して読む)
	/// </summary>
	int GetTicket(GameLib app) {
		return Binding.user_ticket_get();
	}

	/// <summary>
	/// チケットを n 枚増やす (使う時は負)
	/// </summary>
	void AddTicket(GameLib app, int n) {
		Binding.user_ticket_add(n);
	}

	// checkLockJoy が取っておいた入力 (returnLockJoy で戻す)
	bool lock_joy_flg;
	long lock_joy_bk;
	long lock_joy_trg_bk;
	long lock_joy_cnt_bk;

	/// <summary>
	/// lock の間はこのフレームの入力を消す (ポイント購入待ち・お礼ダイアログ中)
	/// </summary>
	void checkLockJoy(GameLib app, bool lockFlg) {
		lock_joy_flg = lockFlg;
		if (lockFlg) {
			lock_joy_bk = app.joy;
			lock_joy_trg_bk = app.joyTrg;
			lock_joy_cnt_bk = app.joyCnt;
			app.joy = app.joyTrg = app.joyCnt = 0;
		}
	}

	/// <summary>
	/// checkLockJoy で消した入力を戻す
	/// </summary>
	void returnLockJoy(GameLib app) {
		if (lock_joy_flg) {
			app.joy = lock_joy_bk;
			app.joyTrg = lock_joy_trg_bk;
			app.joyCnt = lock_joy_cnt_bk;
			lock_joy_flg = false;
		}
	}

	/// <summary>
	/// ボタン群を (x, y) を基準に描く。alpha は透明度 (%), rgb は色。disactive のときはキーを置かない。flip_x / flip_y で配置を左右・上下に返す
	/// </summary>
	void drawLayoutItem(GameLib app, LayoutItem[] items, bool disactive, int x, int y, int alpha, int rgb, int ofx, int ofy, bool flip_x, bool flip_y) {
		if (items == null) {
			return;
		}
		__setColor(app, rgb);
		foreach (LayoutItem it in items) {
			int w = get_ptn_width(app, it.ptn);
			int h = get_ptn_height(app, it.ptn);
			int px = x + ofx + (flip_x ? -it.x - w : it.x);
			int py = y + ofy + (flip_y ? -it.y - h : it.y);
			draw_ptn_sub2(app, it.ptn, px, py, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			if (!disactive) {
				sys_key_req(it.key, px, py, w, h, 1, 2);
			}
		}
		__setColor(app, 0xffffff);
	}

	/// <summary>
	/// keys (joyTrg) がボタン群のどれかのキーに当たるか
	/// </summary>
	bool isKeyOnLayoutItem(long keys, LayoutItem[] items) {
		if (items == null) {
			return false;
		}
		foreach (LayoutItem it in items) {
			if ((keys & (1L << it.key)) != 0) {
				return true;
			}
		}
		return false;
	}

	void requestDrawButtonKakinPointShop(GameLib app, int mode) {
		isDrawButtonKakinPointShop = true;
		// The point shop button works only while the balance is below 15000.
		if (sint_get(app, app.kakin_hensu, 0) < 15000 &&
			isKeyOnLayoutItem(app.joyTrg, layoutItemButtonKakinPointShop[mode])) {
			snd_req_sub(app, KEY_DIR_11, 1);
			changePhasePointShop(app);
		}
	}

	/*
	 * 画像表示の制御 (ImgCtrl): the notices drawn by code name, with an alpha that moves to alpDst
	 * over a given time.
	 */
	System.Collections.Generic.Dictionary<string, ImgCtrl> img_ctrl_dict = new System.Collections.Generic.Dictionary<string, ImgCtrl>();

	// Shows the notice code at pos with size sca and colour rgb, its alpha (0..100) moving from where
	// it is now to alp over time seconds along the easing ease; time 0 sets it at once.
	void reqImgCtrl(string code, Pos2Int pos, Pos2Int sca, int alp, int rgb, float time, string ease) {
		ImgCtrl ictrl = getClassImgCtrl(code);
		if( ictrl == null ) {
			ictrl = new ImgCtrl();
			img_ctrl_dict[code] = ictrl;
		}
		ictrl.pos = pos;
		ictrl.sca = sca;
		ictrl.rgb = rgb;
		ictrl.alpSrc = ictrl.alp;
		ictrl.alpDst = alp;
		ictrl.tweenStart = Time.realtimeSinceStartup;
		ictrl.tweenTime = time;
		ictrl.ease = ease;
		if( time <= 0f ) {
			ictrl.alp = alp;
		}
	}
	// The notice shown under code with its alpha brought up to now; null when none is shown.
	ImgCtrl getClassImgCtrl(string code) {
		ImgCtrl ictrl;
		if( !img_ctrl_dict.TryGetValue(code, out ictrl) ) {
			return null;
		}
		if( ictrl.alp != ictrl.alpDst ) {
			float t = 1f;
			if( ictrl.tweenTime > 0f ) {
				t = Mathf.Clamp01((Time.realtimeSinceStartup - ictrl.tweenStart) / ictrl.tweenTime);
			}
			// easeOutExpo: fast at first, settling on the target (1 - 2^(-10t)); other names move evenly.
			if( ictrl.ease == "easeOutExpo" && t < 1f ) {
				t = 1f - (float)Math.Pow(2.0, -10.0 * t);
			}
			ictrl.alp = ictrl.alpSrc + Mathf.RoundToInt((ictrl.alpDst - ictrl.alpSrc) * t);
		}
		return ictrl;
	}
	void offImgCtrl(string code) {
		img_ctrl_dict.Remove(code);
	}

	// Timers in seconds, run down by the frame time.
	void setTimer(ref float timer, float sec) {
		timer = sec;
	}
	void countdownTimer(ref float timer) {
		if( timer > 0f ) {
			timer -= Time.deltaTime;
			if( timer < 0f ) {
				timer = 0f;
			}
		}
	}
	bool isCompletedTimer(ref float timer) {
		return timer <= 0f;
	}
}
