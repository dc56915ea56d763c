using UnityEngine;

public partial class gameSystem {
	sbyte[] file_cash_buff;
	int map_name_pos_y;
	int spc_key_ed;
	int spc_key_st;

	private long[][] spc_key_buff;
	public int[] file_cash_buff_size;
	private int[][] vect_spd_tbl;
	private int[] tbl_make_base;
	private int[] tbl_make_makFlg;
	private string[][] map_png_name_tbl;
	private short[][] bos_war_item_stat_tbl;
	private short[][] map_floor_num_tbl;
	private short[][] map_floor_num_sp_tbl;
	private short[][][] map_floor_num_sp_data;
	private static string[] eng_map_str;

	// 話しかけたキャラクタのイベントが発生するかのチェック
	bool gctrl_Scr_event_go_chk_sub( gameSystem.GameLib app , short ev_num , sbyte mode ) {
		bool ret = false;

		// Set on every call, even when no event starts.
		app.scr_move_flg = 4;
		if ( ( app.gchr_flg[ev_num] & 0x20000000 ) == 0 && app.scr_flg[36] == 0 && app.scr_hensu[3] == 0 && app.gchr_char_type[ev_num] != 1 ) {
			app.scr_hensu[2] = app.scr_hensu[15];
			app.scr_hensu[10] = ev_num;
			// Player position is saved before the action check.
			app.scr_hensu[3714 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[3716 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
			int pos = scr_action_chk_sub( app , app.scr_label[app.scr_hensu[15]] , tbl_make_base[1] , tbl_make_makFlg[1] , mode , 0 );
			if ( pos >= 0 ) {
				int code = get_byte_code( app , pos + 1 );
				if ( code != 0 ) {
					int go = 1;
					if ( code == 22 && !eve_msg_go_chk( app ) ) {
						go = 0;
					}
					if ( go == 1 ) {
						if ( code == 4 && app.set_par_flg == 0 ) {
							app.makParCnt = 0;
						}
						// Nonzero mode only asks whether an event would start and returns true
						// without starting it. The code-4 reset above still runs.
						if ( mode == 0 ) {
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = ( short )code;
							app.scr_hensu[0] = 2;
							// Flag 36 blocks this check from starting a second event.
							app.scr_flg[36] = 1;
							app.scr_hensu[3704] = ( short )app.plyIdx;
							scr_eve_move_suikomi_init( app );
							app.scr_msg_next_cnt = 0;
						}
						ret = true;
					}
				}
			}
		}
		return ret;
	}

	// アイテム取得チェック
	void ply_getItem_chk( gameSystem.GameLib app , int num , int x , int y , int item ) {
		// Offset of 12 before an inclusive point-in-box test against the player's hit box.
		x += 12;
		y += 12;
		if ( x >= app.gchr_x[app.plyIdx] && x <= app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] && y >= app.gchr_y[app.plyIdx] && y <= app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] ) {
			// Bit 0x4000 marks a battle item, indexed by the low 12 bits. Both paths hide the
			// pickup.
			if ( ( item & 0x4000 ) != 0 ) {
				item &= 0xfff;
				bos_war_item_get( app , item );
				snd_req_sub( app , 13 , 1 );
				app.itemDspCnt[num] = 0;
				return;
			}
			int item_flg = item_dat_tbl[item][0];
			if ( ( item_flg & 16 ) != 0 ) {
				app.selUse = 0;
			} else {
				item_chk( app , item , 1 );
				app.scr_hensu[3] = 59;
				app.scr_hensu[0] = 1;
			}
			snd_req_sub( app , 13 , 1 );
			app.itemDspCnt[num] = 0;
		}
	}

	void bos_war_item_init( gameSystem.GameLib app ) {
		app.bosWarItemGetNum = -1;
		app.bosWarItemGetTim = 0;
		app.bosWarItemGetTimMax = 0;
	}

	/// <summary>
	/// Columns of bos_war_item_stat_tbl: 7 is the HP percent, 8 the MP percent (negative lowers
	/// MP), 9 the duration. A duration of 0 or less clears any active item. Player stats use
	/// scr_hensu 3718/3720 (HP, max HP) and 3722/3724 (MP, max MP) plus the slot.
	/// </summary>
	void bos_war_item_get( gameSystem.GameLib app , int item ) {
		int tim = bos_war_item_stat_tbl[item][9];
		if ( tim > 0 ) {
			app.bosWarItemGetNum = ( short )item;
			app.bosWarItemGetTim = app.bosWarItemGetTimMax = ( short )tim;
		} else {
			bos_war_item_init( app );
		}

		// HP回復
		int rate = bos_war_item_stat_tbl[item][7];
		if ( rate > 0 ) {
			int heal = 0;
			int pidx = app.plyIdx;
			int slot = app.scr_hensu[269 + pidx];
			if ( slot >= 0 && slot < 2 ) {
				int max = app.scr_hensu[3720 + slot];
				if ( app.gchr_hp[pidx] < max ) {
					// Max 200 at 25% heals 50, clipped so HP never passes max. Sound plays only if
					// HP actually changed.
					int val = max * rate / 100;
					int hp = app.gchr_hp[pidx];
					if ( hp + val > max ) {
						val = max - hp;
					}
					hp += val;
					app.gchr_hp[pidx] = ( short )hp;
					app.scr_hensu[3718 + slot] = app.gchr_hp[pidx];
					heal = 1;
				}
			}
			if ( heal != 0 ) {
				snd_req_sub( app , 25 , 1 );
			}
		}

		// MP回復・減少
		rate = bos_war_item_stat_tbl[item][8];
		if ( rate != 0 ) {
			if ( rate > 0 ) {
				int heal = 0;
				int pidx = app.plyIdx;
				int slot = app.scr_hensu[269 + pidx];
				if ( slot >= 0 && slot < 2 ) {
					int max = app.scr_hensu[3724 + slot];
					if ( app.scr_hensu[3722 + slot] < max ) {
						int val = max * rate / 100;
						int mp = app.scr_hensu[3722 + slot];
						if ( mp + val > max ) {
							val = max - mp;
						}
						mp += val;
						app.scr_hensu[3722 + slot] = ( short )mp;
						heal = 1;
					}
				}
				if ( heal != 0 ) {
					snd_req_sub( app , 25 , 1 );
				}
			} else {
				int down = 0;
				int down_rate = rate * -1;
				int pidx = app.plyIdx;
				int slot = app.scr_hensu[269 + pidx];
				// Max MP 200 at -30 removes 60, floored at 0. Skipped when MP is already 0.
				if ( slot >= 0 && slot < 2 && app.scr_hensu[3722 + slot] > 0 ) {
					int val = app.scr_hensu[3724 + slot];
					val = val * down_rate / 100;
					int mp = app.scr_hensu[3722 + slot];
					mp -= val;
					if ( mp < 0 ) {
						mp = 0;
					}
					app.scr_hensu[3722 + slot] = ( short )mp;
					down = 1;
				}
				if ( down != 0 ) {
					snd_req_sub( app , 25 , 1 );
				}
			}
		}
	}

	int bos_war_item_spc_chk( gameSystem.GameLib app , int chk_item_work ) {
		int item;
		int ret = 0;
		item = app.bosWarItemGetNum;
		// Only items 0..4 are read. After bos_war_item_init the number is -1, so this returns 0.
		if ( item >= 0 && item < 5 ) {
			ret = bos_war_item_stat_tbl[item][chk_item_work];
		}
		return ret;
	}

	void scr_eve_move_suikomi_init( gameSystem.GameLib app ) {
		app.scr_eve_move_suikomi_eve = -1;
		app.scr_eve_move_suikomi_chr = -1;
	}

	void scr_eve_move_suikomi_req( gameSystem.GameLib app , int eve , int idx ) {
		app.scr_eve_move_suikomi_eve = ( short )eve;
		app.scr_eve_move_suikomi_chr = ( short )idx;
	}

	void scr_eve_move_suikomi_clr( gameSystem.GameLib app , int idx ) {
		if ( app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx ) {
			scr_eve_move_suikomi_init( app );
		}
	}

	int scr_eve_move_suikomi_chk( gameSystem.GameLib app , int idx , int pcnt , int vec ) {
		int ret = 0;
		if ( app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx ) {
			int eve = app.scr_eve_move_suikomi_eve;
			if ( app.gchr_atr_size_x[eve] == 60 && app.wk_move_pos_x[pcnt] != app.gchr_x[eve] ) {
				app.wk_move_pos_x[pcnt] = app.gchr_x[eve];
				scr_eve_move_suikomi_init( app );
			}
			if ( app.gchr_atr_size_y[eve] == 60 && app.wk_move_pos_y[pcnt] != app.gchr_y[eve] ) {
				app.wk_move_pos_y[pcnt] = app.gchr_y[eve];
				scr_eve_move_suikomi_init( app );
			}
		}
		return ret;
	}

	short monster_status_get( gameSystem.GameLib app , int statIdx , int typ ) {
		short ret = 0;
		return ret;
	}

	int soubi_status_chk( gameSystem.GameLib app , int pidx , int status ) {
		int ret = 0;
		return ret;
	}

	/// <summary>
	/// Timers are interleaved per attribute: player 0 at 3874 + 2*zokusei, player 1 right after.
	/// Returns 0 unless slot is 0 or 1 and the timer is positive.
	/// </summary>
	int chk_ply_spc( gameSystem.GameLib app , int pidx , int zokusei ) {
		int addr;
		int slot = app.scr_hensu[269 + pidx];
		if ( slot >= 0 && slot < 2 ) {
			addr = 3874 + ( pidx + zokusei * 2 );
			if ( app.scr_hensu[addr] > 0 ) {
				return app.scr_hensu[addr];
			}
		}
		return 0;
	}

	void chk_ply_spc_ctrl( gameSystem.GameLib app ) {
		int addr, spc, ply;
		int slot = app.scr_hensu[269 + app.plyIdx];
		int chr;

		// Regeneration runs every 10th tick only while idle. Rounding is up, so max 150 at 3%
		// gives 5.
		if ( app.sysTim % 10 == 0 && ( app.joy & 2249L ) == 0L && app.movKey == 0 && app.worpWalk == 0 ) {
			int rate = soubi_status_chk( app , app.plyIdx , 0x8000 );
			if ( rate > 0 ) {
				int max_hp = app.scr_hensu[3720 + slot];
				int val = ( max_hp * rate + 99 ) / 100;
				app.gchr_hp[app.plyIdx] += ( short )val;
				if ( app.gchr_hp[app.plyIdx] > max_hp ) {
					app.gchr_hp[app.plyIdx] = ( short )max_hp;
				}
				app.scr_hensu[3718 + slot] = app.gchr_hp[app.plyIdx];
			}
			rate = soubi_status_chk( app , app.plyIdx , 0xA000 );
			if ( rate > 0 ) {
				int max_mp = app.scr_hensu[3724 + slot];
				int val = ( max_mp * rate + 99 ) / 100;
				app.scr_hensu[3722 + slot] += ( short )val;
				if ( app.scr_hensu[3722 + slot] > max_mp ) {
					app.scr_hensu[3722 + slot] = ( short )max_mp;
				}
			}
		}

		// Nine attribute timers per player count down once per call while that character's HP is
		// positive and are zeroed at 0 HP.
		for ( spc = 0 ; spc < 9 ; spc++ ) {
			addr = 3874 + spc * 2;
			for ( ply = 0 ; ply < 2 ; ply++ ) {
				chr = app.scr_hensu[269 + ply];
				if ( chr < 0 ) {
					continue;
				}
				if ( app.scr_hensu[3718 + chr] > 0 ) {
					if ( app.scr_hensu[addr + ply] > 0 ) {
						app.scr_hensu[addr + ply]--;
					}
				} else {
					app.scr_hensu[addr + ply] = 0;
				}
			}
		}
	}

	void spc_key_init( gameSystem.GameLib app ) {
		spc_key_st = spc_key_ed = 0;
		app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
		app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0L;
		app.suberi_key[0] = app.suberi_key[1] = 0L;
	}

	/// <summary>
	/// Pops one tick from the head of the 8-entry ring buffer: -1 when the queue is empty or the
	/// head count is 0, the queued key otherwise, and -2 on the tick that drains the last entry.
	/// </summary>
	long spc_key_chk( gameSystem.GameLib app ) {
		int st, ed;
		long key = -1L;

		st = spc_key_st;
		ed = spc_key_ed;
		if ( st != ed && spc_key_buff[st][1] > 0L ) {
			key = spc_key_buff[st][0];
			spc_key_buff[st][1]--;
			if ( spc_key_buff[st][1] <= 0L ) {
				spc_key_buff[st][1] = 0L;
				st++;
				if ( st >= 8 ) {
					st = 0;
				}
				if ( st == ed ) {
					key = -2L;
				}
			}
		}
		spc_key_st = st;
		return key;
	}

	int spc_key_info( gameSystem.GameLib app ) {
		int st, ed;

		st = spc_key_st;
		ed = spc_key_ed;
		if ( st != ed && spc_key_buff[st][1] > 0L ) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Mode 2, or the player being moved by a scripted move, clears the whole queue. Mode 4 only
	/// shortens a move already queued, and mode 0 always replaces the queue. cel_move_cnt must be
	/// between 1 and 60, or the divisions below divide by zero.
	/// </summary>
	void spc_key_set( gameSystem.GameLib app , long key , int cnt , int mode ) {
		int st, ed;
		int reset = 0;
		long old_key;

		st = spc_key_st;
		ed = spc_key_ed;
		if ( mode == 2 || ( app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx ) ) {
			app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0L;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			app.suberi_key[0] = app.suberi_key[1] = 0L;
			spc_key_st = spc_key_ed = 0;
			return;
		}
		if ( mode == 4 && st == ed ) {
			return;
		}
		if ( mode == 0 ) {
			reset = 1;
		} else if ( st == ed ) {
			reset = 1;
		} else {
			if ( mode == 4 ) {
				if ( spc_key_buff[st][1] > 2L ) {
					spc_key_buff[st][1] = 2L;
				}
				spc_key_buff[st][1]--;
				if ( spc_key_buff[st][1] <= 0L ) {
					spc_key_buff[st][1] = 1L;
				}
			}
			// With cel_move_cnt 6: base speed 10, count cap 360/10 = 36, and speed is halved once
			// fewer than 34 ticks remain.
			int spd = 60 / cel_move_cnt;
			if ( app.scr_hensu[3871] > 0 ) {
				spd *= 2;
			}
			if ( spc_key_buff[st][1] < 360 / ( 60 / cel_move_cnt ) - 2 ) {
				spd /= 2;
			}
			app.ply_spd_chg[app.plyIdx] = ( short )spd;
			if ( ( app.scr_hensu[3700] & 2 ) != 0 && ( app.scr_hensu[3700] & 128 ) != 0 ) {
				app.ply_spd_chg[app.ply_sub_num] = ( short )spd;
			}
			// A new direction halves the speed and locks the pattern. After more than 9 changes to
			// the same new key, the queue restarts with that key at half the count.
			if ( ( key & DEF_KEY_MOVE ) != 0L ) {
				old_key = spc_key_buff[st][0] & DEF_KEY_MOVE;
				key &= DEF_KEY_MOVE;
				if ( key != old_key ) {
					app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
					app.ply_spd_chg[app.plyIdx] = ( short )( 60 / cel_move_cnt / 2 );
					app.chr_ptn_lock[app.plyIdx] = key;
					if ( ( app.scr_hensu[3700] & 4 ) != 0 ) {
						app.suberi_key[app.ply_sub_num] = key;
					}
					if ( ( app.scr_hensu[3700] & 2 ) != 0 && ( app.scr_hensu[3700] & 128 ) != 0 ) {
						app.ply_spd_chg[app.ply_sub_num] = ( short )( 60 / cel_move_cnt / 2 );
						app.gchr_spd[app.ply_sub_num] = ( short )( 60 / cel_move_cnt / 2 );
						app.chr_ptn_lock[0] = key;
						app.chr_ptn_lock[1] = key;
						spc_key_buff[st][1] -= 60 / ( 60 / cel_move_cnt ) / 2;
						if ( spc_key_buff[st][1] <= 0L ) {
							spc_key_buff[st][1] = 1L;
						}
					}
					if ( key == spc_key_buff[st][3] ) {
						spc_key_buff[st][2]++;
					} else {
						spc_key_buff[st][2] = 0L;
						spc_key_buff[st][3] = key;
					}
					if ( spc_key_buff[st][2] > 9L ) {
						reset = 1;
						cnt /= 2;
					}
				} else {
					app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0L;
					// The same direction extends the run by 60/(60/cel_move_cnt) ticks, 6 when
					// cel_move_cnt is 6, up to the cap. Sound 25 plays only on the first cap hit
					// while first_suberi_flg is 0.
					spc_key_buff[st][1] += 60 / ( 60 / cel_move_cnt );
					if ( spc_key_buff[st][1] > 360 / ( 60 / cel_move_cnt ) ) {
						if ( app.first_suberi_flg == 0 ) {
							snd_req_sub( app , 25 , 1 );
						}
						app.first_suberi_flg = 4;
						spc_key_buff[st][1] = 360 / ( 60 / cel_move_cnt );
					}
					spc_key_buff[st][2] = 0L;
					spc_key_buff[st][3] = key;
					app.suberi_key[app.plyIdx] = key;
					if ( ( app.scr_hensu[3700] & 2 ) == 0 ) {
						app.suberi_key[app.ply_sub_num] = key;
					}
				}
				if ( spc_key_buff[st][1] <= 0L ) {
					reset = 1;
				}
			}
		}
		if ( reset != 0 ) {
			app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			spc_key_st = spc_key_ed = 0;
			ed = 0;
			// Only entry 0 is refilled, so the queue holds at most one entry after a reset. The
			// vector adds cnt times the direction speed to what slot 0 already held.
			spc_key_buff[ed][3] = spc_key_buff[ed][0] = key;
			spc_key_buff[ed][1] = cnt;
			spc_key_buff[ed][2] = 0L;
			long[] vect = new long[2];
			vect[0] = spc_key_buff[ed][4];
			vect[1] = spc_key_buff[ed][5];
			spc_key_vect_get( app , key , cnt , vect );
			spc_key_buff[ed][4] = vect[0];
			spc_key_buff[ed][5] = vect[1];
			ed++;
			if ( ed >= 8 ) {
				ed = 0;
			}
			spc_key_ed = ed;
		}
	}

	// キー入力から向きを取得
	int key_vect_get( long key ) {
		int vect = -1;

		if ( ( key & 128L ) != 0L && ( key & 1L ) != 0L ) {
			vect = 5;
		} else if ( ( key & 128L ) != 0L && ( key & 8L ) != 0L ) {
			vect = 6;
		} else if ( ( key & 64L ) != 0L && ( key & 1L ) != 0L ) {
			vect = 4;
		} else if ( ( key & 64L ) != 0L && ( key & 8L ) != 0L ) {
			vect = 7;
		} else if ( ( key & 128L ) != 0L ) {
			vect = 2;
		} else if ( ( key & 64L ) != 0L ) {
			vect = 0;
		} else if ( ( key & 1L ) != 0L ) {
			vect = 1;
		} else if ( ( key & 8L ) != 0L ) {
			vect = 3;
		}
		if ( vect == -1 && gameLibWork.jidou_muki != -1 ) {
			vect = gameLibWork.jidou_muki;
		}
		return vect;
	}

	void spc_key_vect_get( gameSystem.GameLib app , long key , int cnt , long[] _p_vect ) {
		int i;
		int vect = key_vect_get( key );

		if ( vect != -1 ) {
			for ( i = 0 ; i < 2 ; i++ ) {
				long val = cnt;
				val *= vect_spd_tbl[vect][i];
				val += _p_vect[i];
				_p_vect[i] = val;
			}
		}
	}

	// マップ番号からフロア情報を取得
	void map_floor_num_get( gameSystem.GameLib app , int mapNum ) {
		// Low 2 bits pick the floor column and bits 2..7 the row, so mapNum 45 gives row 11,
		// column 1. Column 9 holds the name index.
		int i, tbl_idx;
		int floor_idx = mapNum & 3;

		tbl_idx = mapNum >> 2 & 63;
		app.map_floor_num_flo = map_floor_num_tbl[tbl_idx][floor_idx];
		app.map_floor_num_nam = map_floor_num_tbl[tbl_idx][9];
		app.map_floor_num_typ = 0;
		app.map_floor_num_idx = 0;
		// The special table ends at a -1 in column 0, and the first match wins.
		for ( i = 0 ; map_floor_num_sp_tbl[i][0] != -1 ; i++ ) {
			if ( map_floor_num_sp_tbl[i][0] == mapNum ) {
				app.map_floor_num_typ = map_floor_num_sp_tbl[i][1];
				app.map_floor_num_idx = map_floor_num_sp_tbl[i][2];
				break;
			}
		}
	}

	void map_floor_num_sp_get( gameSystem.GameLib app ) {
		int typ = app.map_floor_num_typ;
		int idx = app.map_floor_num_idx;
		int sel = -1;
		int num = 0;

		if ( typ != 0 && idx >= 0 ) {
			// Counts entries up to the 99 sentinel. A selector outside that range keeps the values
			// from map_floor_num_get.
			for ( num = 0 ; map_floor_num_sp_data[idx][num][0] != 99 ; num++ ) {
			}
		}
		switch ( typ ) {
		case 1:
			sel = app.scr_stop_idx;
			break;
		case 2:
			sel = app.gchr_height[app.plyIdx][app.gchr_muki[app.plyIdx] & 3];
			break;
		}
		if ( sel >= 0 && sel < num ) {
			app.map_floor_num_flo = map_floor_num_sp_data[idx][sel][0];
			app.map_floor_num_nam = map_floor_num_sp_data[idx][sel][1];
		}
	}

	// マップ名とフロア数の表示
	void map_floor_num_draw( gameSystem.GameLib app ) {
		int disp = 1;

		if ( app.map_floor_num_flo == 0 || app.scr_msg_wait == 3 || app.scr_msg_wait == 9 || Scr_lock_chk( app ) || app.scr_flg[15] != 0 ) {
			disp = 0;
		}
		if ( disp > 0 ) {
			string str;
			int floor = app.map_floor_num_flo;
			int name_idx = app.map_floor_num_nam;
			if ( japan ) {
				str = map_str[name_idx];
			} else {
				str = eng_map_str[name_idx];
			}
			int x, y, w, h, u, v, uw, vh;
			// A floor of 0 hides the label, and negative floors show a B prefix, so -2 gives
			// "B2F".
			if ( floor > 0 ) {
				str = str + " : " + floor + "F";
			} else {
				floor *= -1;
				str = str + " : B" + floor + "F";
			}
			shared_data.sys_2d_ofs_x = 0;
			shared_data.sys_2d_ofs_y = 0;
			w = get_str_width( str ) + 32;
			h = 40;
			x = ( screen_width - w ) / 2;
			y = app.cock_draw_alpha - 100;
			// Saves the bottom edge of the box for other drawing. The two end caps come from the
			// same texture at rows 0 and 50, centred on the box edges.
			map_name_pos_y = y + h;
			fillRectRGB( x , y , w , h , -2145378272 , -1 , 1 );
			u = 0;
			v = 0;
			uw = 160;
			vh = 50;
			SprReqSub( shared_data.sys_tex_font[2] , x - uw / 2 , y , u , v , uw , vh , 0 , 0 , 100 , 100 , 0 , -1 , 0 , 100 , 100 );
			v = vh;
			SprReqSub( shared_data.sys_tex_font[2] , x + w - uw / 2 , y , u , v , uw , vh , 0 , 0 , 100 , 100 , 0 , -1 , 0 , 100 , 100 );
			__setColor( app , 0xffffff );
			drawString_sub( app , str , x + w / 2 , y + 4 , 1 );
		}
	}

	void gctrl_mem_init( gameSystem.GameLib app ) {
		int i;

		// spc_key_buff must be allocated here before any spc_key_* call.
		for ( i = 0 ; i < 200 ; i++ ) {
			app.gchr_height[i] = new sbyte[4];
		}
		for ( i = 0 ; i < 12 ; i++ ) {
			app.ply_pos_buf[i] = new short[2];
		}
		for ( i = 0 ; i < 256 ; i++ ) {
			app.map_data[i] = new int[256];
			app.map_data_put[i] = new int[256];
			app.map_atr_cnt[i] = new sbyte[256];
			app.map_dat_height[i] = new sbyte[256];
		}
		for ( i = 0 ; i < 8 ; i++ ) {
			spc_key_buff[i] = new long[6];
		}
		for ( i = 0 ; i < 2 ; i++ ) {
			app.hako_nose_chr[i] = new sbyte[9];
		}
	}

	int file_cash_set( string fname ) {
		int idx, size;
		// The cache shares any_buff rather than copying it, so later writes to any_buff change
		// cached data. Returns -1 when nothing was read, and index 0 is the only slot.
		sbyte[] buf = Glb.Wk.game_system.gameLibWork.any_buff;

		size = file_read( fname , buf , 0 , 524288 , 0 );
		idx = -1;
		if ( size > 0 ) {
			idx = 0;
			file_cash_buff = buf;
			file_cash_buff_size[idx] = size;
		}
		return idx;
	}

	sbyte[] file_cash_buff_get( int fidx ) {
		// Always the single cache buffer, whatever fidx is.
		sbyte[] buf = file_cash_buff;
		return buf;
	}

	int file_cash_size_get( int fidx ) {
		return file_cash_buff_size[fidx];
	}

	int map_ptn_no_get( gameSystem.GameLib app , int x , int y , int layer ) {
		return -1;
	}

	int gctrl_map_png_idx_get( gameSystem.GameLib app ) {
		int i, j;
		int idx = -1;

		for ( i = 0 ; i < map_png_name_tbl.Length ; i++ ) {
			for ( j = 0 ; j < map_png_name_tbl[i].Length ; j++ ) {
				if ( map_atr_file_table[app.scr_hensu[299]][1] == map_png_name_tbl[i][j] ) {
					idx = i;
					// Setting i ends the outer loop, so the first group holding the current map's
					// file name wins.
					i = map_png_name_tbl.Length;
					break;
				}
			}
		}
		return idx;
	}

	void ship_btn_ctrl_init( gameSystem.GameLib app ) {
		app.ship_btn_ctrl_typ = 0;
	}

	// 乗り物に応じたボタンの種類
	void ship_btn_ctrl( gameSystem.GameLib app , int tid ) {
		int ride = app.scr_flg[37] & 255;

		app.ship_btn_ctrl_typ = 0;
		if ( ride == 0 ) {
			if ( tid == 2 || ( tid == 3 && app.gchr_image_num[tid] == 99 ) ) {
				app.ship_btn_ctrl_typ = 2;
			} else if ( tid == 1 ) {
				app.ship_btn_ctrl_typ = 3;
			} else if ( tid == 999 ) {
				app.ship_btn_ctrl_typ = 3;
			}
		} else if ( ride == 1 ) {
			if ( ( now_submarine_chk( app ) == 0 && ship_oriru_chk( app ) != 0 ) || now_submarine_chk( app ) == 1 ) {
				if ( now_submarine_chk( app ) == 1 ) {
					int i;
					for ( i = 0 ; i < 4 ; i++ ) {
						// Probes a 2x2 set of points at x+15/x+44 and y+35/y+55 from the player.
						// Pattern 147 at any of them sets tid to 0.
						int ptn = map_ptn_no_get( app , app.gchr_x[app.plyIdx] + 30 - 15 + i % 2 * 29 , app.gchr_y[app.plyIdx] + 50 - 15 + i / 2 * 20 , 0 );
						if ( ptn == 147 ) {
							break;
						}
					}
					if ( i < 4 ) {
						tid = 0;
					}
				}
				if ( app.scr_hensu[299] != 99 || tid == -1 ) {
					app.ship_btn_ctrl_typ = 1;
				}
			} else if ( app.scr_hensu[299] == 0 ) {
				if ( app.scr_flg[75] == 3 ) {
					app.ship_btn_ctrl_typ = 5;
				} else if ( app.scr_flg[75] == 2 ) {
					app.ship_btn_ctrl_typ = 4;
				}
			}
		} else if ( ride == 2 ) {
			if ( airship_oriru_chk( app , 2 ) != 0 ) {
				app.ship_btn_ctrl_typ = 1;
			}
		} else if ( ride == 5 && rikka_oriru_chk( app , 2 ) != 0 ) {
			app.ship_btn_ctrl_typ = 1;
		}
	}

	int select_btn_typ_get( gameSystem.GameLib app ) {
		int typ = 0;
		int ride = app.scr_flg[37] & 255;

		if ( ride == 2 ) {
			if ( app.ship_btn_ctrl_typ == 1 ) {
				typ = 5;
			}
		} else if ( ride == 1 ) {
			if ( app.ship_btn_ctrl_typ == 1 ) {
				typ = 7;
			} else if ( app.ship_btn_ctrl_typ == 4 ) {
				typ = 8;
			} else if ( app.ship_btn_ctrl_typ == 5 ) {
				typ = 9;
			}
		} else if ( ride == 5 ) {
			if ( app.ship_btn_ctrl_typ == 1 ) {
				typ = 7;
			}
		} else if ( app.ship_btn_ctrl_typ == 2 ) {
			typ = 2;
		} else if ( app.ship_btn_ctrl_typ == 3 ) {
			typ = 6;
		}
		return typ;
	}

	void select_btn_draw( gameSystem.GameLib app , int btnTyp , int wx , int wy , int alpha , int on_off = -1 ) {
		int tex;
		int on = 0;

		if ( on_off != -1 ) {
			if ( on_off != 0 ) {
				on = 1;
			}
		} else if ( app.not_flip_cnt == 0 && ( app.joy & _KEY_DIR_SELECT ) != 0L ) {
			on = 1;
		}
		if ( btnTyp == 1 ) {
			if ( on != 0 ) {
				tex = shared_data.sys_tex_font[1];
			} else {
				tex = shared_data.sys_tex_font[0];
			}
			SprReqSub( tex , wx , wy , 0 , 0 , Iget_image_width( tex ) , Iget_image_height( tex ) , 0 , 0 , 100 , 100 , 0 , -1 , 0 , alpha , 100 );
			if ( ( app.joyNowTrg & _KEY_DIR_22 ) != 0L ) {
				tex = shared_data.sys_tex_font[16];
			} else {
				tex = shared_data.sys_tex_font[15];
			}
			SprReqSub( tex , wx , wy - 80 , 0 , 0 , Iget_image_width( tex ) , Iget_image_height( tex ) , 0 , 0 , 50 , 50 , 0 , -1 , 0 , alpha , 100 );
		} else if ( btnTyp != 0 ) {
			int[] btn_tex_tbl = new int[] { -1 , -1 , 0 , -1 , -1 , 0 , 0 , 0 , 0 , 0 };
			tex = btn_tex_tbl[btnTyp];
			if ( tex != -1 ) {
				SprReqSub( shared_data.sys_tex_font[0] , wx , wy , 0 , 0 , Iget_image_width( shared_data.sys_tex_font[0] ) , Iget_image_height( shared_data.sys_tex_font[0] ) , 0 , 0 , 100 , 100 , 0 , -1 , 0 , alpha , 100 );
			}
		}
		if ( btnTyp != 0 ) {
			int[] btn_ptn_idx_tbl = new int[] { -1 , -1 , 0 , -1 , -1 , 1 , 0 , 1 , 2 , 4 };
			int[] btn_ptn_tbl = new int[] { 500 , 500 , 500 , 500 , 500 };
			// The pattern icon follows the current ride state, not the btnTyp argument. Both
			// tables need 10 entries for types 0..9.
			btnTyp = select_btn_typ_get( app );
			tex = btn_ptn_idx_tbl[btnTyp];
			if ( tex != -1 && tex < btn_ptn_tbl.Length ) {
				__setColor( app , 0xffffff );
				if ( now_submarine_chk( app ) == 1 && tex == 1 ) {
					tex = 3;
				}
				draw_ptn( app , btn_ptn_tbl[tex] , wx , wy );
			}
		}
	}

	// 当たり属性のグループを取得
	public int map_hit_grp_chk( gameSystem.GameLib app , int hit ) {
		if ( hit > app.atrWlk[22] ) {
			// Returns the first group from 8..19 whose threshold is at least hit and whose count
			// is nonzero, as 0..11, or -1 otherwise.
			for ( int i = 8 ; i <= 19 ; i++ ) {
				if ( hit <= app.atrWlk[i] && app.atrWlkCnt[i] > 0 ) {
					return i - 8;
				}
			}
		}
		return -1;
	}

	public int map_num_get( gameSystem.GameLib app ) {
		return app.scr_hensu[299];
	}

	public int get_ride_num( gameSystem.GameLib app ) {
		return app.scr_flg[37];
	}
}
