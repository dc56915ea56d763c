using UnityEngine;

public partial class gameSystem {
	sbyte[] file_cash_buff;
	int map_name_pos_y;
	int spc_key_ed;
	int spc_key_st;

	private long[][] spc_key_buff = new long[8][];		// 8 entries (gctrl_mem_init makes the rows)
	public int[] file_cash_buff_size = new int[1];		// slot 0 is the only cache slot (file_cash_set)
	private int[][] vect_spd_tbl = System.Array.ConvertAll(new int[8][], _ => new int[2]);		// content not in the project; sized to the indexes read: vect 0..7 (key_vect_get), columns 0..1
	// Entry sizes of the character table (0) and the action table (1) of the scripts, and where in an
	// entry its flag lies (scr_chr_make, scr_action_chk_sub; the format is described at scr_init).
	private int[] tbl_make_base = { 14, 6 };
	private int[] tbl_make_makFlg = { 8, 4 };
	private string[][] map_png_name_tbl = new string[0][];		// content not in the project; sized to the indexes read: looped by Length
	private short[][] bos_war_item_stat_tbl = System.Array.ConvertAll(new short[ITEM_NUM_MAX][], _ => new short[10]);		// content not in the project; sized to the indexes read: item numbers 0..ITEM_NUM_MAX-1, columns 0..9
	private short[][] map_floor_num_tbl = System.Array.ConvertAll(new short[64][], _ => new short[10]);		// content not in the project; sized to the indexes read: rows mapNum >> 2 & 63, columns 0..9
	private short[][] map_floor_num_sp_tbl = new short[][] { new short[] { -1, 0, 0 } };		// content not in the project; sized to the indexes read: only the -1 end row, 3 columns
	private short[][][] map_floor_num_sp_data = new short[0][][];		// content not in the project; sized to the indexes read: rows picked by map_floor_num_sp_tbl (no rows)
	private static string[] eng_map_str = System.Array.ConvertAll(new string[100], _ => "");		// content not in the project; sized to the indexes read: as map_str (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)); empty strings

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

	/*
	 * Script engine: the events that scr_hensu[0] requests run here, one message page at
	 * a time, through the message interpreter _code_drawString (gameSystem.MessageCodes.cs).
	 *
	 * The scripts (the common file, then the map's, read into scr_data by coroutine_map_res_read)
	 * are records, numbers little-endian:
	 *   [0] kind: 1 message, 2 action table, 3 character table (0 is padding and skipped)
	 *   [1..2] label, [3..4] size n of the body, [5 .. 5+n) body
	 * A message body is Shift_JIS text with the % codes; form feeds (0x0C) part its pages and '\n'
	 * its lines. An action table holds tbl_make_base[1]-byte entries: character slot, event code
	 * (get_byte_code, scr_hensu[3]), label of its message (two bytes), and at tbl_make_makFlg[1] a
	 * flag (two bytes) that must be set for the entry to count, 0 for always. A character table
	 * holds tbl_make_base[0]-byte entries: slot, image, character type, facing, x and y in cells
	 * (two bytes each), at tbl_make_makFlg[0] the flag that makes the character (0 always), width
	 * and height in cells, move type, its height (gchr_h: tenths of a block above its ground, 100 and up
	 * a height of its own). A later label replaces an earlier one, so a map's labels
	 * override the common ones; the last action table is the map's (scr_hensu[15]).
	 *
	 * Events by scr_hensu[0]: 1 the system event scr_hensu[3] (its label is that number), 2 the
	 * talk event gctrl_Scr_event_go_chk_sub found for character scr_hensu[10], 3 the map's own
	 * script (label 0, or the label a jump to this map named), 4 the talk of character
	 * scr_hensu[11] (npc_eve_req). A page that names a jump (%J, %R, %Z, %j) goes on at that label,
	 * otherwise at the next page; after the last page the event ends, and a warp that the event left
	 * (makParDat, worpFlg) is made.
	 */
	const int SCR_REC_MSG = 1;
	const int SCR_REC_ACT = 2;
	const int SCR_REC_CHR = 3;

	int scr_data_top;				// loaded part of scr_data (scr_init)
	int scr_data_end;
	int scr_chr_tbl_label = -1;		// label of the map's character table
	int scr_next_label = -1;		// label a jump to another map runs there
	bool scr_next_adr;				// scr_next_label is the place of its record (a quoted label)
	string[] scr_pages;				// pages of the running message, null when none runs
	int scr_page_idx;
	int scr_page_pass;				// 0 until the page's first (LOCONNECT) command pass
	int scr_msg_win_hide;			// a page of moves only: no message window (checkHideScrWindow)
	int scr_choice_cnt;				// choices (%@ pairs) the page showed
	bool scr_msg_skip;				// the back key skips the running message (prologue_skip_chk)
	int scr_cur_label = -1;
	int code_put_len;				// plain characters of the string _code_drawString read last
	int[] scr_gosub_label = new int[8];		// %Z: where the calls return to
	int[] scr_gosub_page = new int[8];
	int[] scr_gosub_chr = new int[8];		// the event character (scr_hensu[10]) before the call
	int[] scr_gosub_ret = new int[8];		// label the return goes on at (wk_scr_gosub_ret_key), -1 the page after the call
	int scr_gosub_sp;
	bool[] scr_chr_tbl_made = new bool[200];	// characters the character table made

	int scr_u16(GameLib app, int pos) {
		return (app.scr_data[pos] & 0xff) | ((app.scr_data[pos + 1] & 0xff) << 8);
	}

	int scr_label_pos(GameLib app, int label) {
		if (label < 0 || label >= app.scr_label.Length) {
			return -1;
		}
		return app.scr_label[label];
	}

	// True when a whole record of this kind starts at pos.
	bool scr_rec_chk(GameLib app, int pos, int kind) {
		if (pos < scr_data_top || pos + 5 > scr_data_end || (app.scr_data[pos] & 0xff) != kind) {
			return false;
		}
		return pos + 5 + scr_u16(app, pos + 3) <= scr_data_end;
	}

	// Reads the labels of the scripts in scr_data[start .. start + size).
	void scr_init(GameLib app, int start, int size) {
		int pos;

		for (int i = 0; i < app.scr_label.Length; i++) {
			app.scr_label[i] = -1;
		}
		scr_data_top = (start < 0) ? 0 : start;
		scr_data_end = (size < 0) ? scr_data_top : scr_data_top + size;
		if (scr_data_end > app.scr_data.Length) {
			scr_data_end = app.scr_data.Length;
		}
		scr_chr_tbl_label = -1;
		app.scr_hensu[15] = 0;
		pos = scr_data_top;
		while (pos + 5 <= scr_data_end) {
			int kind = app.scr_data[pos] & 0xff;
			if (kind == 0) {
				pos++;
				continue;
			}
			int label = scr_u16(app, pos + 1);
			int len = scr_u16(app, pos + 3);
			if (pos + 5 + len > scr_data_end) {
				break;
			}
			if (label < app.scr_label.Length) {
				app.scr_label[label] = pos;
				if (kind == SCR_REC_ACT) {
					app.scr_hensu[15] = (short)label;
				} else if (kind == SCR_REC_CHR) {
					scr_chr_tbl_label = label;
				}
			}
			pos += 5 + len;
		}
		scr_pages = null;
		scr_gosub_sp = 0;
		app.wk_scr_gosub_cnt = -1;
		app.scr_msg_idx = -1;
		app.chrMakChk = true;
	}

	int get_byte_code(GameLib app, int pos) {
		if (pos < 0 || pos >= app.scr_data.Length) {
			return 0;
		}
		return app.scr_data[pos] & 0xff;
	}

	// The entry of the event character (scr_hensu[10]) in the action table at pos, from entry sub
	// on, whose flag is set (entries base bytes long, flag at makFlg): its position, or -1. mode is
	// the caller's (it only asks, or starts the event) and changes nothing here.
	int scr_action_chk_sub(GameLib app, int pos, int base_size, int makFlg, sbyte mode, int sub) {
		if (!scr_rec_chk(app, pos, SCR_REC_ACT) || base_size <= 0) {
			return -1;
		}
		int end = pos + 5 + scr_u16(app, pos + 3);
		for (int p = pos + 5 + sub * base_size; p + base_size <= end; p += base_size) {
			if ((app.scr_data[p] & 0xff) != (app.scr_hensu[10] & 0xff)) {
				continue;
			}
			int flg = (makFlg + 1 < base_size) ? scr_u16(app, p + makFlg) : 0;
			if (flg != 0 && (flg >= app.scr_flg.Length || app.scr_flg[flg] == 0)) {
				continue;
			}
			return p;
		}
		return -1;
	}

	// Label of character chr's talk in the map's action table, or -1.
	int scr_act_label_get(GameLib app, int chr) {
		short keep = app.scr_hensu[10];
		app.scr_hensu[10] = (short)chr;
		int p = scr_action_chk_sub(app, scr_label_pos(app, app.scr_hensu[15]), tbl_make_base[1], tbl_make_makFlg[1], 0, 0);
		app.scr_hensu[10] = keep;
		return (p >= 0) ? scr_u16(app, p + 2) : -1;
	}

	// Event code 22 (and the opening message of iniMesFlg 2) starts only when its message exists:
	// label scr_hensu[3], or the talk of character scr_hensu[10] while no event is set.
	bool eve_msg_go_chk(GameLib app) {
		int label = (app.scr_hensu[3] != 0) ? app.scr_hensu[3] : scr_act_label_get(app, app.scr_hensu[10]);
		return scr_rec_chk(app, scr_label_pos(app, label), SCR_REC_MSG);
	}

	bool Scr_event_go_chk(GameLib app, short ev_num) {
		return gctrl_Scr_event_go_chk(app, ev_num);
	}

	// mode 1 only asks whether character ev_num has an event (gctrl_Scr_event_go_chk_sub); sub is
	// not needed.
	bool Scr_event_go_chk_sub(GameLib app, short ev_num, int mode, int sub) {
		return gctrl_Scr_event_go_chk_sub(app, ev_num, (sbyte)mode);
	}

	// The box of an event object counts as hit only while its event could start.
	public bool Scr_event_go_chk_sub_hit(GameLib app, short ev_num, int mode, int sub) {
		if (ev_num < 0 || ev_num >= app.gchr_flg.Length) {
			return false;
		}
		return Scr_event_go_chk_sub(app, ev_num, mode, sub);
	}

	// The field asks about the event object key it touches or faces (FieldManager.GetCharaID,
	// PlayerObject). A touch object (character types 2, 4, 5: collision events) starts its event at
	// once, but not before scr_go has done what the last event left to do between events (its warp,
	// the characters its flags make or take away); any other character only has to have one (it
	// starts when the player talks).
	public static bool event_chr_hit(int key) {
		gameSystem gs = Glb.Wk.game_system;
		if (gs == null || key < 0) {
			return false;
		}
		GameLib app = gs.gameLibWork;
		if (key >= app.eveChrCnt || !gs.gchr_chk_life(app, key)) {
			return false;
		}
		int type = app.gchr_char_type[key];
		if (type == 2 || type == 4 || type == 5) {
			if (gs.Scr_lock_chk(app) || app.scr_msg_wait != 0 || app.mnuFlg != 0 || event_hit_flg != 0 || app.worpFlg == 2 || app.chrMakChk) {
				return false;
			}
			app.scr_hensu[11] = (short)app.plyIdx;
			if (gs.gctrl_Scr_event_go_chk(app, (short)key)) {
				event_hit_flg = 2;
				return true;
			}
			return false;
		}
		return gs.gctrl_Scr_event_go_chk_sub(app, (short)key, 1);
	}

	// True while an event is asked for or runs, or its message is shown: the player waits.
	public bool Scr_lock_chk(GameLib app) {
		return app.scr_hensu[0] != 0 || scr_pages != null || app.scr_msg_idx != -1;
	}

	// Label the event that scr_hensu[0] asks for runs.
	int scr_event_label(GameLib app) {
		int label;

		switch (app.scr_hensu[0]) {
		case 1:
			return app.scr_hensu[3];
		case 2:
			return scr_act_label_get(app, app.scr_hensu[10]);
		case 3:
			label = (scr_next_label >= 0) ? scr_next_label : 0;
			scr_next_label = -1;
			if (scr_next_adr) {
				scr_next_adr = false;
				label = scr_rec_chk(app, label, SCR_REC_MSG) ? scr_u16(app, label + 1) : -1;
			}
			return label;
		case 4:
			app.eve_chr_num = app.scr_hensu[11];
			return scr_act_label_get(app, app.scr_hensu[11]);
		}
		return -1;
	}

	// Runs the events (run_scr_sub calls it every frame). Between events it makes the warps left
	// behind, keeps scr_msg_wait at 3 while scripted paths run (move_play_chk, move_char_chk and
	// view_scrl_ctrl move them only then), and (re)makes the characters.
	void scr_go(GameLib app, int mode) {
		if (scr_pages != null) {
			// The history (rireki_ctrl opens it on its key, rireki_draw shows and closes it) holds the page.
			if (app.rireki_disp_flg == 0 && rireki_ctrl(app) == 0) {
				scr_msg_ctrl(app);
			}
			return;
		}
		if (app.scr_hensu[0] == 0) {
			if (app.scr_hensu[6] == 6 || app.worpFlg == 2) {
				scr_warp_exec(app);
				return;
			}
			// Paths left running by an event go on to their end (looping ones wait for the next
			// event, so they do not hold the player).
			bool run = false;
			for (int i = 0; i < KEY_DIR_2; i++) {
				if (app.MoveChr[i] != -1 && app.move_lop_flg[i] == 0) {
					run = true;
				}
			}
			if (run) {
				app.scr_msg_wait = 3;
			} else if (app.scr_msg_wait == 3) {
				app.scr_msg_wait = 0;
			}
		}
		if (app.chrMakChk || app.eveChrCnt == 0) {
			scr_chr_make(app);
		}
		if (app.scr_hensu[0] != 0) {
			if (!scr_msg_start(app, scr_event_label(app))) {
				scr_event_end(app);
			}
		}
	}

	bool scr_msg_start(GameLib app, int label) {
		return scr_msg_start_at(app, scr_label_pos(app, label));
	}

	// Starts the message whose record is at pos (its label is the record's own).
	bool scr_msg_start_at(GameLib app, int pos) {
		if (!scr_rec_chk(app, pos, SCR_REC_MSG)) {
			return false;
		}
		int label = scr_u16(app, pos + 1);
		int len = scr_u16(app, pos + 3);
		byte[] buf = new byte[len];
		System.Buffer.BlockCopy(app.scr_data, pos + 5, buf, 0, len);
		string text = (sjis_enc != null) ? sjis_enc.GetString(buf) : System.Text.Encoding.UTF8.GetString(buf);
		scr_pages = text.Split('\f');
		scr_cur_label = label;
		scr_page_idx = 0;
		scr_page_set(app);
		return true;
	}

	// Clears the once-per-scan counters of the codes; with page also their once-per-message bits.
	void scr_msg_flg_clr(GameLib app, bool page) {
		app.mes_flg_cnt = app.mes_hen_cnt = app.mes_flg_hen_rnd_cnt = app.mes_fuki_cnt = 0;
		app.item_clr_cnt = app.item_set_cnt = app.tefe_set_cnt = app.top_msg_set_cnt = 0;
		if (!page) {
			return;
		}
		app.mes_flg_bit = app.mes_hen_bit = app.mes_flg_hen_rnd_bit = app.mes_fuki_bit = 0;
		app.item_clr_flg = app.item_set_flg = app.tefe_set_flg = app.top_msg_set_flg = 0;
		app.mes_medal_flg = app.mes_gold_flg = app.mes_worp_flg = app.mes_kakin_point_flg = 0;
		app.mes_vib_flg = app.mes_clear_save_flg = 0;
		app.scr_yad_flg = app.scr_voice_req_flg = app.scr_snd_req_flg = app.scr_bgm_req_flg = 0;
		app.msg_jmp_flg = 0;
		app.msg_if_jyoken = -1;
		app.msg_if_jmp_cnt = 0;
	}

	// Starts page scr_page_idx: its lines for the history (the count of characters it reveals comes with its first pass).
	void scr_page_set(GameLib app) {
		string page = scr_pages[scr_page_idx];
		string[] lines = page.Replace("\\n", "\n").Split('\n');

		scr_msg_flg_clr(app, true);
		scr_page_pass = 0;
		scr_msg_win_hide = 0;
		scr_choice_cnt = 0;
		app.uin_cnt = 0;
		app.sel_idx = 0;
		app.scr_msg_put_cnt = 0;
		app.scr_msg_cnt_max = 0;
		app.now_scr_msg[0] = RENTALIN.TEXT.no883;
		for (int i = 1; i < app.now_scr_msg.Length; i++) {
			app.now_scr_msg[i] = (i - 1 < lines.Length) ? lines[i - 1] : RENTALIN.TEXT.no883;
		}
	}

	// One frame of the running page: its codes (the first pass with LOCONNECT starts moves,
	// effects and portraits; later passes drive them), then the waits for an effect, for the moves
	// of an action, for the reveal of the text, for the key or the choice.
	void scr_msg_ctrl(GameLib app) {
		string page = scr_pages[scr_page_idx];
		bool key;

		scr_msg_flg_clr(app, false);
		if (scr_page_pass == 0) {
			scr_page_pass = 1;
			_code_drawString(app, page, 0, 0, 48, 490 + screen_ofy, 0, 1048575);
			// The characters the page shows: those the interpreter read as text (its codes and their
			// arguments, line breaks and escapes are not).
			app.scr_msg_cnt_max = code_put_len;
		} else {
			_code_drawString(app, page, 0, 0, 48, 490 + screen_ofy, 0, 65534);
		}
		if (app.efe_draw_flg != 0) {
			if ((app.efe_draw_flg & 0x80) == 0) {
				// %E drives its own effect on every pass; any other effect showing is driven here,
				// since run_scr_sub leaves effects alone while the event holds the field.
				if (page.IndexOf("%E", System.StringComparison.Ordinal) < 0) {
					disp_efe_ctrl(app);
				}
				return;
			}
			app.efe_draw_flg = 0;
		}
		if (app.move_chr_cnt > 0) {
			app.scr_msg_wait = 3;
			if (app.move_act_flg != 0) {
				return;
			}
		} else if (app.scr_msg_wait == 3) {
			app.scr_msg_wait = 0;
		}
		bool locked = app.msg_next_lock != 0;
		key = (app.joyTrg & 0x4800) != 0 && !locked;
		app.msg_next_lock = 0;
		if (app.scr_msg_cnt_max > 0 && scr_msg_win_hide == 0) {
			app.scr_msg_idx = scr_page_idx;
			// While prologue_skip_chk allows it (events 4 and 22), the back key (soft key 1 through backKeyChk) skips the
			// message: its pages go by at once, each still running its codes, up to a choice or the event's end.
			if (prologue_skip_chk(app) != 0) {
				backKeyChk = _KEY_DIR_SOFT1;
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					scr_msg_skip = true;
				}
			}
			// A page that holds a choice (its %@ pairs, counted by the draw only once shown) stops the skip.
			if (scr_msg_skip && (scr_choice_cnt > 0 || page.IndexOf("%@", System.StringComparison.Ordinal) >= 0)) {
				scr_msg_skip = false;
			} else if (scr_msg_skip) {
				app.scr_msg_put_cnt = app.scr_msg_cnt_max;
				key = true;
			}
			if (app.scr_msg_put_cnt < app.scr_msg_cnt_max) {
				app.scr_msg_put_cnt = key ? app.scr_msg_cnt_max : app.scr_msg_put_cnt + 2;
				if (app.scr_msg_put_cnt > app.scr_msg_cnt_max) {
					app.scr_msg_put_cnt = app.scr_msg_cnt_max;
				}
				return;
			}
			if (scr_choice_cnt > 0) {
				if ((app.joyCnt & 1) != 0 && app.sel_idx > 0) {
					app.sel_idx--;
					snd_req_sub(app, KEY_DIR_10, 1);
				} else if ((app.joyCnt & 8) != 0 && app.sel_idx < scr_choice_cnt - 1) {
					app.sel_idx++;
					snd_req_sub(app, KEY_DIR_10, 1);
				}
				// The decide key takes the row under the cursor, a tap on a row (key 14 + row) that row.
				key = (app.joyTrg & _KEY_DIR_SELECT) != 0 && !locked;
				for (int r = 0; r < scr_choice_cnt && !locked; r++) {
					if ((app.joyTrg & (1L << (14 + r))) != 0) {
						app.sel_idx = r;
						key = true;
					}
				}
				if (!key) {
					return;
				}
				// The choice made is left in variable 1 for the conditions of the next pages.
				app.scr_hensu[1] = (short)app.sel_idx;
			} else if (!key) {
				return;
			}
			snd_req_sub(app, KEY_DIR_11, 1);
		}
		scr_page_end(app);
	}

	// The page is read: it goes to the history, then the event goes on where the page says.
	void scr_page_end(GameLib app) {
		if (app.scr_msg_idx != -1) {
			for (int i = 0; i < app.now_scr_msg.Length && i < app.save_now_scr_msg.Length; i++) {
				app.save_now_scr_msg[i] = app.now_scr_msg[i];
			}
			msg_rireki_set(app);
		}
		app.scr_msg_idx = -1;
		scr_msg_win_hide = 0;
		if (app.msg_jmp_flg != 0) {
			int kind = app.msg_jmp_flg;
			app.msg_jmp_flg = 0;
			if (app.scr_msg_wait == 6) {
				app.scr_msg_wait = 0;
			}
			if (kind == 4) {
				// %Z without a label returns from the last call.
				if (!scr_gosub_return(app)) scr_event_end(app);
				return;
			}
			// %Z(label, character, return label) calls the label as the talk of that character (scr_hensu[10], the
			// event character; kept while calls nest, wk_scr_gosub_cnt counting them from -1) and comes back to the
			// page after the call, or to the return label when one is given (wk_scr_gosub_ret_key).
			if (kind == 5 && scr_gosub_sp < scr_gosub_label.Length) {
				scr_gosub_label[scr_gosub_sp] = scr_cur_label;
				scr_gosub_page[scr_gosub_sp] = scr_page_idx + 1;
				scr_gosub_chr[scr_gosub_sp] = app.scr_hensu[10];
				scr_gosub_ret[scr_gosub_sp] = app.wk_scr_gosub_ret_key;
				app.wk_scr_gosub_cnt = scr_gosub_sp++;
				if (app.wk_scr_gosub_chr >= 0) {
					app.scr_hensu[10] = (short)app.wk_scr_gosub_chr;
				}
			}
			// Kind 3 (a quoted label) names the place of its record in the scripts instead of a label number.
			if (kind == 5) {
				scr_jump(app, app.scr_hensu[299], -1, -1, -1, app.msg_jmp_lavel, false);
			} else {
				scr_jump(app, app.msg_jmp_map, app.msg_jmp_x, app.msg_jmp_y, app.msg_jmp_muki, app.msg_jmp_lavel, kind == 3);
			}
			return;
		}
		if (app.msg_if_jyoken >= 0 && app.msg_if_jyoken < app.msg_if_jmp_cnt) {
			int n = app.msg_if_jyoken;
			scr_jump(app, app.msg_if_jmp_map[n], app.msg_if_jmp_x[n], app.msg_if_jmp_y[n], app.msg_if_jmp_muki[n], app.msg_if_jmp_lavel[n], app.msg_if_jmp_lavel_adr[n] != 0);
			return;
		}
		if (app.worpFlg == 2 || app.scr_hensu[6] == 6) {
			scr_event_end(app);
			return;
		}
		scr_page_idx++;
		if (scr_page_idx < scr_pages.Length) {
			scr_page_set(app);
			return;
		}
		if (!scr_gosub_return(app)) scr_event_end(app);
	}

	// Goes back to the page after the last %Z call; false when there is none to go back to.
	bool scr_gosub_return(GameLib app) {
		if (scr_gosub_sp > 0) {
			scr_gosub_sp--;
			app.wk_scr_gosub_cnt = scr_gosub_sp - 1;
			app.scr_hensu[10] = (short)scr_gosub_chr[scr_gosub_sp];
			if (scr_gosub_ret[scr_gosub_sp] >= 0) {
				return scr_msg_start(app, scr_gosub_ret[scr_gosub_sp]);
			}
			if (scr_msg_start(app, scr_gosub_label[scr_gosub_sp])) {
				scr_page_idx = scr_gosub_page[scr_gosub_sp];
				if (scr_page_idx < scr_pages.Length) {
					scr_page_set(app);
					return true;
				}
			}
		}
		return false;
	}

	// Goes on at label of map (x, y in cells and facing, -1 where not given; with adr the label is the
	// place of its record). Another map is warped to and the label runs there as its map script.
	void scr_jump(GameLib app, int map, int x, int y, int muki, int label, bool adr) {
		if (map >= 0 && map != app.scr_hensu[299]) {
			app.worpMap = map << 2;
			app.worpPosX = (x >= 0) ? x * 60 : app.gchr_x[app.plyIdx];
			app.worpPosY = (y >= 0) ? y * 60 : app.gchr_y[app.plyIdx];
			app.worpMuki = (sbyte)((muki >= 0) ? muki : app.gchr_muki[app.plyIdx]);
			app.worpFlg = 2;
			scr_next_label = label;
			scr_next_adr = adr;
			scr_event_end(app);
			return;
		}
		if (x >= 0 && y >= 0) {
			scr_ply_worp(app, x * 60, y * 60, (muki >= 0) ? muki : app.gchr_muki[app.plyIdx]);
		}
		if (!(adr ? scr_msg_start_at(app, label) : scr_msg_start(app, label))) {
			scr_event_end(app);
		}
	}

	// The event is over: the player is free again, and the warp its parameters named is made
	// (makParDat: x, y in cells, facing, and with 5 values map and place).
	void scr_event_end(GameLib app) {
		// The opening (system event 4 or 22 that iniMesFlg started) frees its pictures (prologue_img_set).
		if (app.scr_hensu[0] == 1 && (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8)) {
			prologue_img_clr(app);
		}
		if (backKeyChk == _KEY_DIR_SOFT1) {
			backKeyChk = 0;
		}
		scr_msg_skip = false;
		scr_pages = null;
		scr_gosub_sp = 0;
		app.wk_scr_gosub_cnt = -1;
		scr_msg_win_hide = 0;
		app.scr_msg_idx = -1;
		if (app.scr_msg_wait != 3) {
			app.scr_msg_wait = 0;
		}
		app.uin_cnt = 0;
		app.scr_hensu[0] = 0;
		app.scr_hensu[3] = 0;
		app.scr_flg[36] = 0;
		// The decide key that closed the last page is not the field's as well: gctrl_player_main_3d takes it out of
		// this frame's keys while sys_msg_key_wait lasts (sys_touch_ctrl counts it down a frame at a time).
		sys_msg_key_wait = 1;
		if (app.makParCnt >= 3) {
			app.worpPosX = app.makParDat[0] * 60;
			app.worpPosY = app.makParDat[1] * 60;
			app.worpMuki = (sbyte)app.makParDat[2];
			app.worpMap = (app.makParCnt >= 5) ? (app.makParDat[3] << 2 | (app.makParDat[4] & 3)) : (app.scr_hensu[299] << 2 | (app.scr_hensu[300] & 3));
			app.worpFlg = 2;
			app.makParCnt = 0;
		}
	}

	// The warp asked for through worpFlg 2 or scr_hensu[6] 6: on this map the player is moved,
	// another map is read (coroutine_map_res_read) with the party at the target.
	void scr_warp_exec(GameLib app) {
		int map = app.worpMap >> 2;
		int pla = app.worpMap & 3;
		int ply = app.plyIdx;

		app.worpFlg = 0;
		app.scr_hensu[6] = 0;
		// -1 (the item warp) names no place: the party takes the place the map entry starts it from (gctrl_play_pos_set).
		if (app.worpPosX == -1 || app.worpPosY == -1) {
			app.worpPosX = app.scr_hensu[3732 + ply];
			app.worpPosY = app.scr_hensu[3734 + ply];
		}
		if (map == app.scr_hensu[299] && pla == app.scr_hensu[300] && app.eveChrCnt > 0) {
			scr_ply_worp(app, app.worpPosX, app.worpPosY, app.worpMuki);
			return;
		}
		app.scr_hensu[299] = (short)map;
		app.scr_hensu[300] = (short)pla;
		for (int n = 0; n < 2; n++) {
			app.scr_hensu[3732 + n] = (short)app.worpPosX;
			app.scr_hensu[3734 + n] = (short)app.worpPosY;
		}
		app.scr_hensu[3873] = (short)((app.worpMuki & 0xff) | ((app.worpMuki & 0xff) << 8));
		app.eveChrCnt = 0;
		coroutine_make_flg = 1;
	}

	// Moves the player on this map (units): the 3D player, while the field has one, through chara_worp_3d (its
	// area, camera, sky and darkness; from the player's own height, as OnAreaChange finds the ground below it),
	// else the 2D one.
	void scr_ply_worp(GameLib app, int x, int y, int muki) {
		if (Project3D.FieldManager.Player != null) {
			chara_worp_3d(app, (short)x, (short)(Project3D.FieldManager.Player.Y * 60f), (short)y, (short)muki);
		} else {
			gctrl_chara_worp(app, app.plyIdx, (short)x, (short)y, (short)muki);
		}
	}

	// Party images: 2, 4, 5 and 6 are the party's figures (gchr_model_make replaces exactly these
	// for the costume of scr_hensu[3460]).
	static readonly int[] scr_party_image_tbl = { 2, 4, 5, 6 };

	// Makes the characters: the party (slots 0 and 1) on a new map, at its stored place
	// (scr_hensu[3732 + n], [3734 + n], facing bytes of [3873]; with none stored, by the table), and the map's characters whose flag
	// is set; characters of the table whose flag went off are taken away.
	void scr_chr_make(GameLib app) {
		bool enter = app.eveChrCnt == 0;

		app.chrMakChk = false;
		if (enter) {
			for (int n = 0; n < 2; n++) {
				int chr = app.scr_hensu[269 + n];
				if (n > 0 && chr < 0) {
					break;
				}
				// No stored place (a new game: gchr_model_make makes no one at 0, 0): the table places it.
				if (app.scr_hensu[3732 + n] == 0 && app.scr_hensu[3734 + n] == 0) {
					continue;
				}
				scr_gchr_set(app, n, scr_party_image_tbl[(chr < 0 ? 0 : chr) & 3], 0,
					app.scr_hensu[3732 + n], app.scr_hensu[3734 + n], (app.scr_hensu[3873] >> (n * 8)) & 0xff, 1, 1, 0, 0);
				if (chr >= 0 && chr < 8) {
					int hp = sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
					app.gchr_hp[n] = (short)((hp < 1) ? 1 : (hp > 32767) ? 32767 : hp);
				}
				app.eveChrCnt = n + 1;
				scr_chr_tbl_made[n] = false;
			}
		}
		int pos = scr_label_pos(app, scr_chr_tbl_label);
		int size = tbl_make_base[0];
		int end = scr_rec_chk(app, pos, SCR_REC_CHR) ? pos + 5 + scr_u16(app, pos + 3) : pos;
		for (int p = pos + 5; p + size <= end; p += size) {
			int num = app.scr_data[p] & 0xff;
			if (num >= 200) {
				continue;
			}
			int flg = scr_u16(app, p + tbl_make_makFlg[0]);
			bool on = (flg == 0) || (flg < app.scr_flg.Length && app.scr_flg[flg] != 0);
			if (on && (app.gchr_flg[num] & 1) == 0) {
				int x = scr_u16(app, p + 4) * 60, y = scr_u16(app, p + 6) * 60;
				// The airship (gchr 2) stands where the party set it down while the world keeps it there (flag 58,
				// scr_hensu[93], [94]: world_ride_pos_set at the landing).
				if (num == 2 && world_flg_ride_map_get(app, 2) != 0) {
					x = world_ride_pos_get(app, 1, 0);
					y = world_ride_pos_get(app, 1, 1);
				}
				scr_gchr_set(app, num, app.scr_data[p + 1] & 0xff, app.scr_data[p + 2] & 0xff,
					x, y, app.scr_data[p + 3] & 0xff,
					app.scr_data[p + 10] & 0xff, app.scr_data[p + 11] & 0xff, app.scr_data[p + 12] & 0xff, app.scr_data[p + 13] & 0xff);
				scr_chr_tbl_made[num] = true;
				if (app.eveChrCnt <= num) {
					app.eveChrCnt = num + 1;
				}
			} else if (!on && scr_chr_tbl_made[num] && (app.gchr_flg[num] & 1) != 0) {
				app.gchr_flg[num] = 0;
				app.gchr_image[num] = -1;
				app.gchr_load[num] = -1;
				scr_chr_tbl_made[num] = false;
				if (Project3D.FieldManager.MapObject != null) {
					Project3D.FieldManager.DeleteObject(num);
				}
			}
		}
		// The player (of the party, or on a new game of the table) enters the 3D map as a warp sets it down: area,
		// camera, sky and darkness of its place, its own effect ended.
		if (enter && Project3D.FieldManager.Player != null) {
			scr_ply_worp(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
		}
	}

	// One character on the field at x, y (units), size in cells, and its object when the 3D field
	// runs (the player's becomes the player object).
	void scr_gchr_set(GameLib app, int num, int image, int type, int x, int y, int muki, int size_x, int size_y, int move_type, int h) {
		int cx, cy;

		if (size_x <= 0) {
			size_x = 1;
		}
		if (size_y <= 0) {
			size_y = 1;
		}
		app.gchr_flg[num] = 1;
		app.gchr_flg2[num] = 0;
		app.gchr_char_type[num] = type;
		app.gchr_image_num[num] = (sbyte)image;
		app.gchr_move_type[num] = move_type;
		app.gchr_x[num] = app.gchr_object_x[num] = app.gchr_old_x[num] = app.gchr_make_x[num] = app.gchr_bef_x[num] = (short)x;
		app.gchr_y[num] = app.gchr_object_y[num] = app.gchr_old_y[num] = app.gchr_make_y[num] = app.gchr_bef_y[num] = (short)y;
		app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;
		app.gchr_make_muki[num] = muki;
		app.gchr_atr_size_x[num] = (short)(size_x * 60);
		app.gchr_atr_size_y[num] = (short)(size_y * 60);
		app.gchr_spd[num] = app.gchr_bas_spd[num] = (short)(60 / cel_move_cnt);
		app.gchr_hp[num] = 1;
		app.gchr_alpha[num] = 100;
		app.gchr_zoom[num] = 100;
		app.gchr_z[num] = 0;
		app.gchr_eve[num] = 0;
		app.gchr_act_cnt[num] = 0;
		cx = x / 60;
		cy = y / 60;
		for (int j = 0; j < 4; j++) {
			app.gchr_height[num][j] = (cx >= 0 && cy >= 0 && cx < app.map_dat_height.Length && cy < app.map_dat_height[cx].Length) ? (sbyte)(app.map_dat_height[cx][cy] & 0x0f) : (sbyte)0;
		}
		app.gchr_image[num] = -1;
		app.gchr_load[num] = -1;
		if (Project3D.FieldManager.MapObject != null) {
			gchr_model_make(app, (num == app.plyIdx) ? 1 : 0, num, image, type, cx, cy, h, muki, size_x, size_y);
		}
	}

	// Draws the window and text of the shown page (paint_scr) and returns 1, so effects and the
	// field's panels are drawn as well; 0 while a message's own screen (scr_hensu[276], its kind in
	// [277]) holds it. The name entry, the shop and the gacha end with 276 1 and 277 0, "back to the
	// page" (gameSystem.PremiumShop.cs ４４ページ戻り): the page is shown again.
	int msg_game_ctrl(GameLib app) {
		if (app.scr_hensu[276] != 0) {
			if (app.scr_hensu[277] != 0) {
				return 0;
			}
			app.scr_hensu[276] = 0;
		}
		// The message history holds the screen as well (0) while it shows.
		if (app.rireki_disp_flg != 0) {
			rireki_draw(app);
			return 0;
		}
		if (scr_pages == null || app.scr_msg_idx == -1 || scr_msg_win_hide != 0 || app.mnuFlg != 0) {
			return 1;
		}
		int wy = (app.scr_msg_disp_up_flg != 0) ? 16 - screen_ofy : 470 + screen_ofy;
		int put = (app.scr_msg_put_cnt < app.scr_msg_cnt_max) ? app.scr_msg_put_cnt : app.scr_msg_cnt_max;
		if (put >= 65534) {
			put = 65533;
		}
		window_draw(app, 16, wy, 928, 154, 1, 0, 100);
		__setColor(app, 0xffffff);
		app.uin_cnt = 0;
		if (put > 0) {
			_code_drawString(app, scr_pages[scr_page_idx], 0, 0, 48, wy + 20, 0, put);
		}
		scr_choice_cnt = (app.uin_cnt + 1) / 2;
		app.uin_cnt_max = scr_choice_cnt;
		// Touch keys: the screen moves the page on (key 14, as the popups of gameSystem.MissionMenu.cs and .BattleCamera.cs);
		// once the choices show, only their rows (the %@ pairs in uin_posi) are keys, row i key 14 + i
		// (as the option rows of gameSystem_sub.cs).
		if (scr_choice_cnt == 0 || put < app.scr_msg_cnt_max) {
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		} else {
			for (int r = 0; r < scr_choice_cnt; r++) {
				short[] row = app.uin_posi[r];
				app.sys_key_req_hosei_flg = 0;
				sys_key_req(14 + r, row[0], row[1], System.Math.Max(row[2] - row[0], 1), app.fontHeight, 1, 1);
				app.sys_key_req_hosei_flg = 1;
			}
		}
		return 1;
	}

	/*
	 * Map cells. map_data holds the attribute of each cell (its number among atrWlk's
	 * groups) in the low 12 bits and 0x2000 while a character stands on it (set_hit_atr).
	 */

	// Attribute of cell x, y; outside the map a wall (atrWlk[1]).
	public int map_data_get(GameLib app, int x, int y) {
		if (x < 0 || y < 0 || x >= app.map_size_x || y >= app.map_size_y) {
			return app.atrWlk[1];
		}
		return app.map_data[x][y] & 0x0fff;
	}

	// What stops character num at cell x, y: the attribute (kept in map_hit_base), or with mode 0
	// a wall where another character stands. Outside the map a wall.
	public int map_hit_get(GameLib app, int num, int x, int y, int mode) {
		if (x < 0 || y < 0 || x >= app.map_size_x || y >= app.map_size_y) {
			app.map_hit_base = app.atrWlk[1];
			return app.atrWlk[1];
		}
		app.map_hit_base = app.map_data[x][y] & 0x0fff;
		if (mode == 0 && (app.map_data[x][y] & 0x2000) != 0 && app.map_hit_base < app.atrWlk[1]) {
			return app.atrWlk[1];
		}
		return app.map_hit_base;
	}

	// Stairs: the attributes of codes 20 and 22 (up and down stairs, right after code 1 in the
	// numbering of gctrl_map_png_set) and 21 (stairs right after code 2).
	bool toti_kaidan_chk(GameLib app, int toti) {
		return (toti > app.atrWlk[1] && toti <= app.atrWlk[KEY_DIR_8]) || (toti > app.atrWlk[2] && toti <= app.atrWlk[KEY_DIR_7]);
	}

	// The partial cell of the other side: seen from the sea a coast piece blocks where it lets a
	// walker through, so each of the twelve hit groups (GSYS.char_map_hit_tbl) becomes the group
	// with the opposite quarters.
	int map_toti_hanten(GameLib app, int toti) {
		int[] rev = { 1, 0, 3, 2, 11, 10, 9, 8, 7, 6, 5, 4 };
		int grp = map_hit_grp_chk(app, toti);

		if (grp < 0) {
			return toti;
		}
		return app.atrWlk[8 + rev[grp]];
	}

	/*
	 * Vehicles: scr_flg[37] is the ride (0 on foot, 1 ship, 2 airship, 5 the other flying
	 * vehicle); the ship stands at gchr 1, the airship at gchr 2.
	 */

	// The ride the party arrives with by air (scr_flg[62]): the airship, or the other flying
	// vehicle when only that one is kept on this world.
	int airship_typ_get(GameLib app) {
		if (world_flg_ride_map_get(app, 3) != 0 && world_flg_ride_map_get(app, 2) == 0) {
			return 5;
		}
		return 2;
	}

	// Cell under the player's centre, or false when it lies outside the map. On the 3D field the player walks there
	// (gchr holds where a warp last set it down): its place is the field's first, as chara_worp_3d takes it.
	bool ride_cell_get(GameLib app, out int cx, out int cy) {
		if (Project3D.FieldManager.Player != null) {
			Vector3 pos = Project3D.FieldManager.ObjectPosGet(app.plyIdx);
			app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)(pos.x * 60.0f);
			app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)(pos.z * 60.0f);
		}
		cx = (app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60;
		cy = (app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60;
		return cx >= 0 && cy >= 0 && cx < app.map_size_x && cy < app.map_size_y;
	}

	// Ground a vehicle may set the party down on: not water (height 0x0F) and no wall.
	bool ride_land_chk(GameLib app, int cx, int cy) {
		return (app.map_dat_height[cx][cy] & 0x0f) != 0x0f && map_hit_get(app, app.plyIdx, cx, cy, 0) < app.atrWlk[1];
	}

	// Landing of the airship where it is (mode 2 asks before it comes down, 0 at touchdown):
	// 0 not here, 3 onto the ship (the party boards it), 1 on ground.
	int airship_oriru_chk(GameLib app, int mode) {
		int cx, cy;

		if (!ride_cell_get(app, out cx, out cy)) {
			return 0;
		}
		if (world_flg_ride_map_get(app, 1) != 0 && app.gchr_x[1] / 60 == cx && app.gchr_y[1] / 60 == cy) {
			return 3;
		}
		return ride_land_chk(app, cx, cy) ? 1 : 0;
	}

	// Landing of the other flying vehicle: 1 on ground, else 0 (it does not set down on the ship).
	int rikka_oriru_chk(GameLib app, int mode) {
		int cx, cy;

		if (!ride_cell_get(app, out cx, out cy)) {
			return 0;
		}
		return ride_land_chk(app, cx, cy) ? 1 : 0;
	}

	// Leaving the ship: the cell ahead of it must be ground.
	int ship_oriru_chk(GameLib app) {
		int cx, cy;

		if (!ride_cell_get(app, out cx, out cy)) {
			return 0;
		}
		cx = muki_pos_get(app, 0, (short)cx, app.gchr_muki[app.plyIdx], 1);
		cy = muki_pos_get(app, 1, (short)cy, app.gchr_muki[app.plyIdx], 1);
		if (cx < 0 || cy < 0 || cx >= app.map_size_x || cy >= app.map_size_y) {
			return 0;
		}
		return ride_land_chk(app, cx, cy) ? 1 : 0;
	}

	// A landing vehicle comes down on the middle of its cell.
	void airship_ori_pos_hosei(GameLib app) {
		int ply = app.plyIdx;
		int x = (app.gchr_x[ply] + 30) / 60 * 60;
		int y = (app.gchr_y[ply] + 30) / 60 * 60;

		app.gchr_x[ply] = app.gchr_object_x[ply] = (short)x;
		app.gchr_y[ply] = app.gchr_object_y[ply] = (short)y;
		app.ply_fmov_x[ply] = x * 65536;
		app.ply_fmov_y[ply] = y * 65536;
		if (Project3D.FieldManager.MapObject != null) {
			Project3D.FieldManager.ObjectPosSet(ply, x / 60f, 9999f, y / 60f, 9999f);
		}
	}

	// The airship (gchr 2), or the player riding a flying vehicle, while it is in the air: it is
	// drawn on the top layer.
	bool airship_top_chk(GameLib app, int num) {
		if (app.air_ship_ofy <= 0) {
			return false;
		}
		return num == 2 || (num == app.plyIdx && (app.scr_flg[37] == 2 || app.scr_flg[37] == 5));
	}
}
