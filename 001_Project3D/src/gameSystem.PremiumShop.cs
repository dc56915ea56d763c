/*
 * Runs the paid-point menu and the shops built on it, one frame per call. kakin_chk_ctrl is the
 * per-frame controller. With selSys 0 it handles the top button row; with selSys 1 it dispatches
 * on selGrp to the point shop, the gacha screens, the purchase and payment-status confirmations, a
 * web view and a plan explanation, each stepping through selItm states kept in GameLib. Shop stock
 * goes from shop_tbl through shop_menu_make into GameLib's parallel shop lists, and
 * select_shop_item walks the list, confirmation and payment; the gacha item-selection screen
 * reuses the same lists for box contents. kakin_chk_draw reads the same state and places the touch
 * keys the controller reads back.
 */
using UnityEngine;
using System;

// 課金/ステップガチャ
public partial class gameSystem {
	/// <summary>
	/// Only row 1 is read (cat_row in kakin_chk_ctrl). Values 0 and 1 get their own price checks
	/// and box-table halves (index 1 and 0). Every other value goes to the step-gacha checks at
	/// level 0, and 2 alone picks pool type 0 when boxes are rebuilt.
	/// </summary>
	int[,] gatya_category_tbl = new int[2, 3];		// [row, page 0..2]; the data is not in the project

//==========================================================================
//  ショップの品物
//==========================================================================
// カテゴリごとの品物: (アイテム番号, 値段) の組。9 は課金ポイントで買う品物。品ぞろえのデータはプロジェクトに無い
// 1 (map 0 の店の %H(301,1)): item 2, the first the item list takes (have_item_list_init), for 10; the farm's first seed (23,
// the seed list's KEY_DIR_9..KEY_DIR_18), the reborn stone (RebornItemID 30) and the reset stone (ResetStoneID 31), for 1 each;
// weapon 101 (weapons 100..219, the second row of wep_fast_kouka_tbl), for 5
short[][] shop_tbl = new short[10][] {
	new short[0], new short[] { 2, 10, 23, 1, 30, 1, 31, 1, 101, 5 }, new short[0], new short[0], new short[0],
	new short[0], new short[0], new short[0], new short[0], new short[0],
};

//!< カテゴリ cat の品ぞろえ: shop_item_list にアイテム, shop_price_list に値段, shop_buy_num_list に買う数 (1)。
//!< mode 0 は頭から、それ以外はカーソルをそのまま
private void shop_menu_make(GameLib app, int cat, int mode){
	// The count is zeroed first, so a category outside 0..9 gives an empty list instead of keeping
	// the previous one.
	app.have_item_list_max = 0;
	if(cat >= 0 && cat < shop_tbl.Length){
		// Entries are read as (item, price) pairs, and the i + 1 bound drops a trailing odd entry.
		// Category 1's ten shorts give five rows: item 2 at 10, 23 at 1, 30 at 1, 31 at 1 and 101
		// at 5.
		for(int i = 0; i + 1 < shop_tbl[cat].Length; i += 2){
			app.shop_item_list[app.have_item_list_max] = shop_tbl[cat][i];
			app.shop_price_list[app.have_item_list_max] = shop_tbl[cat][i + 1];
			app.shop_buy_num_list[app.have_item_list_max] = 1;
			// have_item_list gets the same item numbers because item_list_draw2 in
			// select_shop_item draws names from it, while the shop lists keep price and count per
			// row.
			app.have_item_list[app.have_item_list_max] = shop_tbl[cat][i];
			app.have_item_list_max++;
		}
	}
	// The cursor survives only when mode is nonzero and it still points inside the new list. With
	// 5 rows and itemIdx 7 it resets to 0 even in keep mode, and an empty list resets any
	// non-negative cursor.
	if(mode == 0 || app.itemIdx >= app.have_item_list_max){
		app.itemIdx = 0;
		app.itemIdxSta = 0;
	}
	// kakin_chk_ctrl tests shop_sel_flg 0 after calling select_shop_item to decide whether to
	// request the point-shop button.
	app.shop_sel_flg = 0;
}

//!< 品物を選んで買う・売る (selItm 2: 一覧, 3: 確かめ)。カテゴリ 9 は課金ポイント (kakin_hensu)、ほかはお金 (scr_hensu[308], time_gold_draw) で払う。
//!< 買い終わり・売り終わりと戻るは selItm 1 (買うか売るか) へ。selItm 0 と 1 はフィールドの店 (scr_hensu[301]) のもの: 課金ショップでは kakin_chk_ctrl が受け持つ
private void select_shop_item(GameLib app, short cat){
	// sel_flg is set when an already highlighted touch choice is touched again; it then counts as
	// a confirm, exactly like the select key.
	int sel_flg = 0;
	int w1;
	bool sell = cat != 9 && app.selOpt != 0;	//!< フィールドの店で selItm 1 に売る (1) と答えた
	//!< 買えなかったダイアログは閉じるまでキーを取る (課金ショップでは menu_ctrl が先に受け持つ)
	if(app.dialogFlg != 0){
		dialog_ctrl(app);
		dialog_draw(app);
		// Returning here means no shop state advances while dialogFlg is nonzero.
		return;
	}
	if(app.selItm == 0){
		//!< 店に入った: 品ぞろえを作って買うか売るかを聞く
		shop_menu_make(app, cat, 0);
		app.selItm = 1;
		app.selAsk = 0;
	}else if(app.selItm == 1){
		//!< 買う (selAsk 0) か売る (1) か: どちらも品ぞろえの一覧へ。戻るで店を出る (301 を消して歩けるように)
		app.shop_sel_flg = 1;
		// Touch answers are read only when none of the joyCnt bits in 2249 are held. A first touch
		// moves selAsk to the touched answer with the move sound, and a second touch on the same
		// answer confirms it.
		if((app.joyCnt & 2249) == 0 && (app.joyTrg & 49152) != 0){
			w1 = get_sc_key_idx(app.joyTrg & 49152);
			if(app.selAsk != w1){
				app.selAsk = w1;
				snd_req_sub(app, KEY_DIR_10, 1);
			}else{
				sel_flg = 1;
			}
		}else if((app.joyCnt & 9) != 0){
			snd_req_sub(app, KEY_DIR_10, 1);
			// Either joyCnt bit in 9 toggles between the two answers: (1 + 0) & 1 = 1 and (1 + 1)
			// & 1 = 0.
			app.selAsk = (1 + app.selAsk) & 1;
		}
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_flg != 0){
			snd_req_sub(app, KEY_DIR_11, 1);
			app.shop_sel_flg = 0;
			// SOFT1 leaves the shop: it clears scr_hensu[301], sets map_rewrite_flg and goes to
			// selItm 0, so the next entry rebuilds the stock. Select or a repeated touch copies
			// selAsk into selOpt, which decides buy or sell through the sell flag on later calls.
			if((app.joyTrg & _KEY_DIR_SOFT1) == 0){
				app.selOpt = app.selAsk;
				app.selItm = 2;
			}else{
				app.selOpt = 0;
				app.scr_hensu[301] = 0;
				app.selItm = 0;
				app.sftKeyChg = 0;
				app.map_rewrite_flg = 1;
				return;
			}
		}
		// This is the same two-answer window call that kakin_chk_draw makes, drawn every frame of
		// this state with selAsk highlighted.
		sel_window_draw(app, 146, 140, null, menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0, 0);
	}else if(app.selItm == 2){
		app.shop_sel_flg = 0;
		// SOFT1 from the list returns to selItm 1 with selAsk 1 highlighted. In the paid-point
		// shop, kakin_chk_ctrl's own selItm 1 handler picks up that state on the next frame.
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			snd_req_sub(app, KEY_DIR_11, 1);
			app.selItm = 1;
			app.selAsk = 1;
			return;
		}
		// With an empty list no row can be chosen, and only the empty list frame is drawn.
		if(app.have_item_list_max > 0){
			if((app.joyCnt & 2249) == 0 && (app.joyTrg & (0x3fL << 14)) != 0){
				// The touched slot counts from the top of the visible page, so itemIdxSta is
				// added: slot 3 on a page starting at 6 is row 9. A slot past have_item_list_max
				// is ignored.
				w1 = get_sc_key_idx(app.joyTrg & (0x3fL << 14)) + app.itemIdxSta;
				if(w1 == app.itemIdx){
					sel_flg = 1;
				}else if(w1 < app.have_item_list_max){
					snd_req_sub(app, KEY_DIR_10, 1);
					app.itemIdx = w1;
				}
			}else{
				// Without a touch, item_csr_ctrl3 moves itemIdx and the page start itemIdxSta by
				// ref. The 2 passed matches the two-column price layout drawn below.
				item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
			}
			if((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_flg != 0){
				// Cost is unit price times count, and shop_menu_make sets every count to 1. So
				// item 101 in category 1 costs 5 and is refused when scr_hensu[308] holds 4.
				int price = app.shop_price_list[app.itemIdx] * app.shop_buy_num_list[app.itemIdx];
				// Category 9 pays from slot 0 of kakin_hensu; any other category pays from
				// scr_hensu[308].
				int have = (cat == 9) ? sint_get(app, app.kakin_hensu, 0) : sint_get(app, app.scr_hensu, 308);
				//!< 売るときは持っている数を見る
				if(sell ? item_get(app, app.shop_item_list[app.itemIdx]) < app.shop_buy_num_list[app.itemIdx] : price > have){
					// dialogFlg 2 sends the following frames to dialog_ctrl at the top of this
					// method until the dialog clears it. The dialog shows the item's name.
					app.dialogFlg = 2;
					dialog(app, item_nam_tbl[app.shop_item_list[app.itemIdx]]);
					snd_req_sub(app, KEY_DIR_10, 1);
				}else{
					snd_req_sub(app, KEY_DIR_11, 1);
					// An affordable choice moves to the confirmation with selAsk 0 preselected,
					// the answer that completes the trade in selItm 3.
					app.selItm = 3;
					app.selAsk = 0;
					app.shop_sel_flg = 1;
				}
			}
		}
		item_list_draw2(app, 94, 206, 376, 72, 390, 80, app.have_item_list, item_nam_tbl, app.itemIdxSta, 6,
			app.have_item_list_max, 2, app.itemIdx, 0, 0, 0, 14, 0);
		for(w1 = 0; w1 < 6 && app.itemIdxSta + w1 < app.have_item_list_max; w1++){
			draw_kazu_str_sub(app, app.shop_price_list[app.itemIdxSta + w1], 1, 94 + (w1 % 2) * 390 + 360, 206 + (w1 / 2) * 80 + 46, 0, 8, 10);
		}
	}else if(app.selItm == 3){
		// The confirmation repeats selItm 1's touch-and-toggle handling on selAsk.
		app.shop_sel_flg = 1;
		if((app.joyCnt & 2249) == 0 && (app.joyTrg & 49152) != 0){
			w1 = get_sc_key_idx(app.joyTrg & 49152);
			if(app.selAsk != w1){
				app.selAsk = w1;
				snd_req_sub(app, KEY_DIR_10, 1);
			}else{
				sel_flg = 1;
			}
		}else if((app.joyCnt & 9) != 0){
			snd_req_sub(app, KEY_DIR_10, 1);
			app.selAsk = (1 + app.selAsk) & 1;
		}
		// SOFT1 and the non-zero answer both return to the list without changing money or items.
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			snd_req_sub(app, KEY_DIR_11, 1);
			app.selItm = 2;
		}else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_flg != 0){
			snd_req_sub(app, KEY_DIR_11, 1);
			if(app.selAsk == 0){
				int price = app.shop_price_list[app.itemIdx] * app.shop_buy_num_list[app.itemIdx];
				// item_chk_cnt is set to the row's count before item_chk runs, for both selling
				// and buying.
				app.item_chk_cnt = app.shop_buy_num_list[app.itemIdx];
				// sell is false whenever cat is 9, so the paid-point shop only buys.
				if(sell){
					//!< 一覧の値段で引き取る (売値の表はプロジェクトに無い)
					item_chk(app, app.shop_item_list[app.itemIdx], 0);
					hen_gold_add(app, price);
				}else{
					if(cat == 9){
						sint_add(app, app.kakin_hensu, 0, -price);
						// Paid purchases hand the whole kakin_hensu array to data_idx_save_short
						// and then call kakin_point_update. The money path changes only
						// scr_hensu[308].
						data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
						kakin_point_update(app);
					}else{
						sint_add(app, app.scr_hensu, 308, -price);
					}
					item_chk(app, app.shop_item_list[app.itemIdx], 1);
				}
				// selItm 4 is a one-frame step back to selItm 1 with selAsk 0. In the paid-point
				// shop that lands in kakin_chk_ctrl's confirmation, where selAsk 0 reopens the
				// list and the other answer compares the balance with keep_kakin_point.
				app.selItm = 4;
			}else{
				app.selItm = 2;
			}
		}
		// ans falls back to null when menu_sel_ans_str_tbl has fewer than five entries. The window
		// title is the chosen item's name.
		string[] ans = (menu_sel_ans_str_tbl != null && menu_sel_ans_str_tbl.Length > 4) ? menu_sel_ans_str_tbl[4] : null;
		sel_window_draw(app, 146, 140, new string[] { item_nam_tbl[app.shop_item_list[app.itemIdx]] }, ans, 2, app.selAsk, 14, 0, 0);
	}else if(app.selItm == 4){
		//!< 買い終わり・売り終わり: 買うか売るかをまた聞く
		app.shop_sel_flg = 0;
		app.selItm = 1;
		app.selAsk = 0;
	}
}

//==========================================================================
//  Web ビュー (GSYS の webView* を通す)
//==========================================================================
//!< url を画面の (x, y, w, h) に開く。GSYS には端末ピクセルの余白 (左, 上, 右, 下) で渡す
private void web_view_req(string url, int x, int y, int w, int h){
	// Logical coordinates are scaled to device pixels by Screen size over screen_width and
	// screen_height. For instance, if screen_width were 960 on a screen 1920 pixels wide, sx would
	// be 2.
	float sx = (float)Screen.width / screen_width;
	float sy = (float)Screen.height / screen_height;
	// GSYS takes margins, not a rectangle: the right margin is what is left of the logical width
	// after x + w, the bottom margin what is left after y + h, each scaled and truncated by the
	// int cast. With the example above, x = 30 and w = 900 give left and right margins of 60
	// pixels.
	GSYS.webViewReq(url, (int)(x * sx), (int)(y * sy),
		(int)((screen_width - (x + w)) * sx), (int)((screen_height - (y + h)) * sy));
}

//!< 毎フレーム: 戻るキーで閉じる。閉じたら 0 以外
private int web_view_ctrl(GameLib app){
	// Only SOFT1 closes the view. Every other frame returns 0 and leaves it open, so
	// kakin_chk_ctrl stays in selGrp 4 until this returns nonzero.
	if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
		GSYS.webViewExit();
		return 1;
	}
	return 0;
}

//!< お知らせ (Web ビュー) を閉じる (中断時)
public void news_window_release(){
	// Unlike web_view_ctrl, this closes the view without reading keys and returns nothing.
	GSYS.webViewExit();
}

//==========================================================================
//  メニューコントロール
//==========================================================================
private void kakin_chk_ctrl(gameSystem.GameLib app){
	// w1 and w2 are scratch values reused for touch indexes, check results and loop counters. flag
	// serves both as the confirm-by-touch marker and as an inner loop counter in the box loops,
	// and it is not read after those loops.
	int w1 = 0;
	int w2 = 0;
	int flick_sel = 0;
	int max = 0;
	int idx = 0;
	int cat_row = 0;
	int lv = 0;

	int flag = 0;
	int flick_pitch = 80;	// ページ部分のタッチスライド位置補正用

	// キー受付
	checkWaitGoKakinPointThread(app);
	// Input is locked while the payment thread is pending or the thanks dialog is drawn. Both
	// exits from this method call returnLockJoy to pair with this.
	checkLockJoy(app, isWaitGoKakinPointThread() || isDrawThanksDialog());

	// メニュー表示
	app.cptDrw |= 0x04000000;
	// The 0x04000000 bit of cptDrw set just above is cleared in this file only when an event gacha
	// ends. Outside shop mode, an open menu goes to menu_ctrl unless a title jump is active, which
	// is how dialogs raised here get their keys first.
	if(app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0){
		menu_ctrl(app);
		returnLockJoy(app);
		return;
	}

	//------------------
	// メニュー選択操作
	//------------------
	if(app.selSys == 0){
		// SOFT1 on the top row leaves. Outside shop mode it sets scr_hensu[276] to 1 and [277] to
		// 0; in shop mode it sets kakin_shop_flg to 99. Either way not_flip_cnt becomes 1.
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			snd_req_sub(app, KEY_DIR_11, 1);
			if(app.kakin_shop_flg == 0){
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;	// ４４ページ戻り
			}else{
				// 終了
				app.kakin_shop_flg = 99;
			}
			app.not_flip_cnt = 1;
		}else if(app.sys_save[KEY_DIR_ASTER] == 0){
			if((app.joyTrg & 18432) != 0){
				snd_req_sub(app, KEY_DIR_11, 1);
				app.sys_save[KEY_DIR_ASTER] = 1;
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				menu_kakin_save_init(app);
			}
		}else{
			// A touch on a top button selects selGrp and resets that group's selection through
			// kakin_sel_ctrl_init; touching the selected button again confirms.
			if((app.joyCnt & 2249) == 0 && (app.joyTrg & 507904) != 0){
				w1 = get_sc_key_idx(app.joyTrg & 507904);
				if(app.selGrp != w1){
					app.selGrp = w1;
					kakin_sel_ctrl_init(app, app.selGrp);
					snd_req_sub(app, KEY_DIR_10, 1);
				}else{
					flag = 1;
				}
			}
			if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
				// Confirming group 2 with 15000 or more in kakin_hensu slot 0 sets w1 to 1, and
				// nothing else happens this frame. Every other confirm proceeds with w1 0.
				if(app.selGrp == 2){
					if(sint_get(app, app.kakin_hensu, 0) >= 15000){
						w1 = 1;
					}else{
						w1 = 0;
					}
				}else{
					w1 = 0;
				}
				if(w1 == 0){
					snd_req_sub(app, KEY_DIR_11, 1);
					// Every accepted confirm enters selSys 1 with selItm 0 and selAsk 1 before the
					// group-specific setup below.
					app.sftKeyChg = 3;
					app.selSys = 1;
					app.selItm = 0;
					app.selAsk = 1;
					if(app.selGrp == 0){
						shop_menu_make(app, 9, 0);	// 課金系アイテムカテゴリ＝９
						changePhaseItemShop(app);
					}else if(app.selGrp == 1){
						// Gacha entry resets the gacha state: selSys is set back to 0 and copied
						// into selOpt, kakin_gatya_flg becomes 1, and the page, cursor and reset
						// flags start at zero. changePhaseKakinShop(app, 1) runs last.
						app.menu_title = RENTALIN.TEXT.no888;
						app.selItm = 0;
						app.kakin_gatya_flg = 1;
						app.selSys = 0;
						app.selOpt = app.selSys;
						app.selUse = app.selGrp;
						app.selCurSubPos = 0;
						app.selBtl = 0;
						app.itemIdxSta = 0;
						app.gatya_reset_flg = 0;

						// メニューロゴを読み込む
						if(shared_data.all_img[KEY_DIR_SHARP] == -1){
							// Each logo is loaded only while its all_img slot holds -1.
							image_ptn_set_name_png(app, RENTALIN.TEXT.no889, KEY_DIR_SHARP, sys03_ptn, 465, KEY_DIR_6, KEY_ALL_WORK_IDX);
						}
						// ステップガチャロゴを読み込む
						if(shared_data.all_img[58] == -1){
							image_ptn_set_name_png(app, RENTALIN.TEXT.no890, 58, sys04_ptn, 468, KEY_DIR_12, KEY_ALL_WORK_IDX);
						}
						// 1 回分のガチャ BOX リスト取得
						app.kakin_gatya_level = 0;			// 恒常ガチャレベル０
						// Level 2 is tested first, so meeting both thresholds gives 2. For
						// example, scr_hensu[KEY_DIR_7] of 5 with scr_hensu[KEY_DIR_8] below
						// KEY_DIR_31 gives 1.
						if(app.scr_hensu[KEY_DIR_8] >= KEY_DIR_31){
							app.kakin_gatya_level = 2;		// 恒常ガチャレベル２
						}else if(app.scr_hensu[KEY_DIR_7] >= 5){
							app.kakin_gatya_level = 1;		// 恒常ガチャレベル１
						}
						app.kakin_gatya_mode = 0;			// ステップガチャ
						gatya_box_list_init(app, 1, app.kakin_gatya_level);	// GB_GTYPE_NORMAL
						// 排出アイテムが無くなったら初期化
						for(w1 = 0;w1 < app.gatya_box_list_max.Length;w1++){
							if(app.gatya_box_list_max[w1] > 0){
								break;
							}
						}
						// The search loop leaves w1 at the array length only when no box has
						// entries; counts {0, 0, 0} give w1 = 3. The limits are then cleared and
						// the type-1 pool is rebuilt once.
						if(w1 >= app.gatya_box_list_max.Length){
							// 上限消化クリア
							gatya_item_limit_clr(app, 1);
							// ガチャ BOX リスト再取得
							gatya_box_list_init(app, 1, app.kakin_gatya_level);	// GB_GTYPE_NORMAL
						}

						changePhaseKakinShop(app, 1);
					}else if(app.selGrp == 2 ||
							 app.selGrp == 3){
						// 購入確認表示判定
						w1 = getBitSysKakinPointIn(app.selGrp);
						// Groups 2 and 3 start the payment thread at once only when sys_save[109]
						// has the group's bit from getBitSysKakinPointIn. Otherwise they stay in
						// selSys 1, where their confirmation states below take over.
						if((app.sys_save[109] & (sbyte)w1) != 0){
							requestGoKakinPointThread(app, app.selGrp, -1);
						}
					}else if(app.selGrp == 4){
						// ウェブビュー起動
						var w = 900;
						var h = 500;
						// The 900 by 500 view is centred horizontally by halving the spare width
						// and placed at y KEY_DIR_26. selGrp 4 then waits on web_view_ctrl.
						var x = (screen_width-w)/2;
						var y = KEY_DIR_26;
						web_view_req(RENTALIN.TEXT.no891, x, y, w, h);
					}
				}
			}else{
				// Without a confirm, sel_ctrl supplies the highlighted group every frame.
				app.selGrp = (sbyte)sel_ctrl(app);
			}
		}
	//------------------
	// アイテムの追加
	//------------------
	}else if(app.selSys == 1){
		//--------------------
		// ポイントの追加
		//--------------------
		if(app.selGrp == 0){
		//--------------------
		// 購入画面
		//--------------------
			if(app.selItm == 0){
				// 前の画面へ
				if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
					// SOFT1 returns to the top row without calling kakin_sel_ctrl_init.
					snd_req_sub(app, KEY_DIR_11, 1);
					// ポイント追加選択
					app.selSys = 0;
					app.menu_title = RENTALIN.TEXT.no892;
				// ポイントを追加していく
				}else if((app.joyTrg & 18432) != 0){
					snd_req_sub(app, KEY_DIR_11, 1);
					// Starting a purchase snapshots the balance into keep_kakin_point and copies
					// the first 7000 scr_flg entries into mem_flg_btl. selItm 1 later compares the
					// balance with this snapshot.
					app.selItm = 2;
					app.selAsk = 0;
					app.keep_kakin_point = sint_get(app, app.kakin_hensu, 0);
					// 課金用フラグのコピー(開始前)
					for(w1 = 0;w1 < 7000;w1++){
						app.mem_flg_btl[w1] = app.scr_flg[w1];
					}
				}
			}else if(app.selItm == 1){
				// 前の画面へ
				if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
					// flag 2 marks SOFT1. The touch read below then needs flag 0 and is skipped,
					// and the answer is forced to selAsk 1.
					flag = 2;
				}
				if((app.joyCnt & 2249) == 0 && flag == 0 && (app.joyTrg & 49152) != 0){
					w1 = get_sc_key_idx(app.joyTrg & 49152);
					if(app.selAsk != w1){
						app.selAsk = w1;
						snd_req_sub(app, KEY_DIR_10, 1);
					}else{
						flag = 1;
					}
				}
				// 購入確認選択
				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
					if(flag == 2){
						app.selAsk = 1;
						snd_req_sub(app, KEY_DIR_11, 1);
					}else{
						snd_req_sub(app, KEY_DIR_11, 1);
					}
					// After the shop, selAsk 0 reopens the list. Otherwise a balance that differs
					// from keep_kakin_point leads to selItm 5, and an unchanged one returns to the
					// top row. Buying item 101 for 5 from a balance of 100 leaves 95, which
					// differs from the snapshot.
					if(app.selAsk == 0){
						// 購入しなおし
						app.selItm = 2;
						app.sftKeyChg = 3;
					}else if(app.keep_kakin_point != sint_get(app, app.kakin_hensu, 0)){
						// 買った/買えなかった
						app.selItm = 5;
						app.selAsk = 1;
						app.sftKeyChg = 3;
					}else{
						// 前の画面へ戻るボタン
						app.sftKeyChg = 4;
						app.selSys = 0;
						app.menu_title = RENTALIN.TEXT.no893;
						kakin_sel_ctrl_init(app, app.selGrp);
					}
				}else if((app.joyCnt & 9) != 0){
					snd_req_sub(app, KEY_DIR_10, 1);
					app.selAsk = (1+app.selAsk) & 1;
				}
			}else if(app.selItm >= 2 && app.selItm <= 4){
				// 購入可能商品選択
				select_shop_item(app, 9);
				// select_shop_item runs selItm 2 to 4 and hands back selItm 1 after a purchase or
				// SOFT1. The point-shop button is requested only while shop_sel_flg is 0, which is
				// the list state and not its yes/no windows.
				if(app.shop_sel_flg == 0){
					requestDrawButtonKakinPointShop(app,
						app.sys_save[149] != 0 ? 0 : 1);
				}
			}
		//--------------------
		// ガチャを回す
		//--------------------
		}else if(app.selGrp == 1){
			//--------------------
			// 確認画面
			//--------------------
			if(app.selItm == 8){
				// 通常カテゴリ
				if((app.joyCnt & 2249) == 0 && (app.joyTrg & 49152) != 0){
					w1 = get_sc_key_idx(app.joyTrg & 49152);
					if(app.kakin_gatya_mode != w1){
						app.kakin_gatya_mode = (byte)w1;
						snd_req_sub(app, KEY_DIR_10, 1);
					}else{
						flag = 1;
					}
				}
				// 前の画面へ
				if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
					snd_req_sub(app, KEY_DIR_11, 1);
					app.selSys = 0;
					app.menu_title = RENTALIN.TEXT.no895;
					app.sftKeyChg = 4;
					kakin_sel_ctrl_init(app, app.selGrp);
				}else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
					snd_req_sub(app, KEY_DIR_11, 1);
					app.selItm = 0;
					app.selAsk = 0;
				}else if((app.joyCnt & 9) != 0){
					snd_req_sub(app, KEY_DIR_10, 1);
					app.kakin_gatya_mode = (byte)((1+app.kakin_gatya_mode) & 1);
				}
			//--------------------
			// ガチャのカテゴリ選択
			//--------------------
			}else if(app.selItm == 1 || app.selItm == 7){
				// selItm 7 is a one-frame step into 1. In mode 0 with kakin_gatya_flg 2 it first
				// restores selOpt from kakin_gatya_level.
				if(app.selItm == 7){
					if(app.kakin_gatya_mode == 0 && app.kakin_gatya_flg == 2){
						app.selOpt = app.kakin_gatya_level;
					}
					app.selItm = 1;
				}
				// Nothing is read while genFlg is 0; keys are taken only once genFlg is 1.
				if(app.genFlg == 0){
				//------------------------
				// 選択中
				//------------------------
				}else{
					// selEqu holds the answer: 0 returns to the list, 1 draws, and 2 draws with
					// gatya_renzoku_flg set. Choice 2 is offered only when kakin_gatya_flg is not
					// 1 and no event runs.
					if((app.joyCnt & 2249) == 0 && (app.joyTrg & 114688) != 0){
						app.selEqu = get_sc_key_idx(app.joyTrg & 114688);
						flag = 1;
					}
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
						snd_req_sub(app, KEY_DIR_11, 1);
						app.genFlg = 0;
						app.selEqu = 0;
						app.selItm = 0;
					}else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
						snd_req_sub(app, KEY_DIR_11, 1);
						app.genFlg = 0;
						if(app.selEqu == 0){
							app.selEqu = 0;
							app.selItm = 0;
						}else if(app.selEqu >= 1){
							// Step-gacha and event draws go straight to selItm 10. Other draws
							// first get the selItm 9 confirmation, with selEqu reset to 1 so it
							// opens on the draw answer.
							if(app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0){
								app.genCnt = 0;
								app.selItm = 10;
								app.not_flip_cnt = 1;
							}else{
								app.selItm = 9;
								if(app.selEqu == 2){
									app.gatya_renzoku_flg = 1;
								}
								app.selEqu = 1;
							}
						}
					}else if((app.joyCnt & 1) != 0){
						snd_req_sub(app, KEY_DIR_10, 1);
						app.selEqu--;
						// Moving left from 0 wraps to the highest choice: 1 when there are two, 2
						// when there are three. Moving right past it wraps to 0.
						if(app.selEqu < 0){
							if(app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0){
								app.selEqu = 1;
							}else{
								app.selEqu = 2;
							}
						}
					}else if((app.joyCnt & 8) != 0){
						snd_req_sub(app, KEY_DIR_10, 1);
						app.selEqu++;
						if(app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0){
							w1 = 1;
						}else{
							w1 = 2;
						}
						if(app.selEqu > w1){
							app.selEqu = 0;
						}
					}
				}
			//--------------------
			// １枚引く/１０枚引く
			//--------------------
			}else if(app.selItm == 9){
				if((app.joyCnt & 2249) == 0 && (app.joyTrg & 49152) != 0){
					// In selItm 9 one touch both picks and confirms, unlike the other yes/no
					// states.
					app.selEqu = get_sc_key_idx(app.joyTrg & 49152);
					flag = 1;
				}

				w1 = 0;
				if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
					snd_req_sub(app, KEY_DIR_11, 1);
					w1 = 1;
				}else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
					snd_req_sub(app, KEY_DIR_11, 1);
					// Only selEqu 1 starts the draw. SOFT1 or the other answer clears
					// gatya_renzoku_flg and returns to the list.
					if(app.selEqu == 1){
						app.genCnt = 0;
						app.selItm = 10;	// ガチャ演出
						app.not_flip_cnt = 1;
					}else{
						w1 = 1;
					}
				}else if((app.joyCnt & 9) != 0){
					snd_req_sub(app, KEY_DIR_10, 1);
					app.selEqu = (1+app.selEqu) & 1;
				}
				if(w1 != 0){
					app.gatya_renzoku_flg = 0;
					app.genFlg = 0;
					app.selEqu = 0;
					app.selItm = 0;
				}
			//--------------------
			// ガチャを引く前
			//--------------------
			}else if(app.selItm == 6){
				// genCnt is set to 5 when this state is entered, so keys in mask 18688 are ignored
				// for five calls. The next such key returns to the list with kakin_gatya_flg 1.
				if(app.genCnt > 0){
					app.genCnt--;
				}else if((app.joyTrg & 18688) != 0){
					snd_req_sub(app, KEY_DIR_11, 1);
					app.selItm = 0;
					app.kakin_gatya_flg = 1;	// ステップガチャ
					app.genFlg = 0;
					app.selEqu = 0;
				}
			//--------------------
			// ガチャで引くアイテムを選択
			//--------------------
			}else if(app.selItm == 4){
				// 上限数を超えている時は初期化
				if(app.gatya_reset_flg != 0){
					// gatya_reset_flg counts confirmations. At 1 the first question is asked; a
					// yes makes it 2 and asks again with the no answer preselected; a second yes
					// makes it 3, which clears and rebuilds the box. At 3 the next key ends the
					// reset, and SOFT1 or no clears it at any earlier stage.
					if(app.gatya_reset_flg == 3){
						if((app.joyTrg & 18688) != 0){
							// 終了
							snd_req_sub(app, KEY_DIR_11, 1);
							app.gatya_reset_flg = 0;
						}
					}else if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
						app.gatya_reset_flg = 0;
						snd_req_sub(app, KEY_DIR_11, 1);
					}else{
						flag = 0;
						if((app.joyTrg & 49152) != 0){
							app.gatya_reset_sel = (sbyte)get_sc_key_idx(app.joyTrg & 49152);
							flag = 1;
						}
						if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
							snd_req_sub(app, KEY_DIR_11, 1);
							if(app.gatya_reset_sel == 0){
								app.gatya_reset_flg++;
								app.gatya_reset_sel = 1;
								if(app.gatya_reset_flg == 3){
									// 上限消化クリア
									if(
										gatya_category_tbl[1, app.selEqu] == 2
									){
										// The pool type follows the category of the page saved in
										// selEqu when this screen opened: category 2 rebuilds type
										// 0, any other category type 1.
										gatya_item_limit_clr(app, 0);
										// ガチャ BOX リスト再取得
										gatya_box_list_init(app, 0, app.kakin_gatya_level);
									}else{
										gatya_item_limit_clr(app, 1);
										// ガチャ BOX リスト再取得
										gatya_box_list_init(app, 1, app.kakin_gatya_level);	// GB_GTYPE_EVENT
									}
									short[][][][] box_item_tbl;
									if(
										gatya_category_tbl[1, app.selEqu] == 0
									){
										// Category 0 uses kakin_gatya_level with half 1 of the box
										// table, category 1 the same level with half 0, and
										// anything else level 0 with half 0. kakin_gatya_mode then
										// chooses gatya_box_item_tbl or gatya_box_item_tbl2.
										lv = app.kakin_gatya_level;
										idx = 1;
									}else if(
										gatya_category_tbl[1, app.selEqu] == 1
									){
										lv = app.kakin_gatya_level;
										idx = 0;
									}else{
										lv = 0;
										idx = 0;
									}
									if(app.kakin_gatya_mode == 0){
										box_item_tbl = gatya_box_item_tbl;
									}else{
										box_item_tbl = gatya_box_item_tbl2;
									}

									// 次の BOX 排出確率計算
									for(w1 = 0;w1 < app.gatya_box_per_tbl.Length;w1++){
										app.gatya_box_per_tbl[w1] = 0;
									}
									// 排出アイテム総数取得
									app.gatya_box_item_max = 0;
									// Each listed entry's remaining stock is its field 3 minus the
									// counter at scr_hensu[27215 + field 0]. The sum over all
									// boxes becomes gatya_box_item_max.
									for(w1 = 0;w1 < app.gatya_box_list_max.Length;w1++){
										for(flag = 0;flag < app.gatya_box_list_max[w1];flag++){
											app.gatya_box_item_max +=
												box_item_tbl[idx][w1][app.gatya_box_list[w1, flag]][3]
													- app.scr_hensu[27215+box_item_tbl[idx][w1][app.gatya_box_list[w1, flag]][0]];
										}
									}
									// 排出アイテム数から確率計算
									for(w1 = 0;w1 < app.gatya_box_list_max.Length;w1++){
										if(app.gatya_box_list_max[w1] == 0){
											app.gatya_box_per_tbl[w1] = 0;
										}else if(app.gatya_box_list_max[w1] > 0){
											max = 0;
											for(flag = 0;flag < app.gatya_box_list_max[w1];flag++){
												max +=
													box_item_tbl[idx][w1][app.gatya_box_list[w1, flag]][3]
														- app.scr_hensu[27215+box_item_tbl[idx][w1][app.gatya_box_list[w1, flag]][0]];
											}
											// Each box's share is its remaining stock over the
											// total, in percent, using float division so a zero
											// total does not throw. Boxes holding 30 and 10 out of
											// 40 give 75 and 25; boxes with no entries get 0.
											app.gatya_box_per_tbl[w1] = (float)(max*100) / app.gatya_box_item_max;
										}
									}
									//-----
									// 装備を取得判定
									//-----
									app.have_item_list_max = 0;
									// The list is rebuilt from the last box to the first and
									// includes every table entry whose field 1 is at most lv,
									// listed or not. The shop lists are reused: shop_item_list
									// holds the box index, the price the remaining stock, the
									// count the box's listed entries, and have_item_list the entry
									// index.
									for(w1 = box_item_tbl[idx].Length-1;w1 >= 0 ;w1--){
										// 装備
										for(flag = 0;flag < box_item_tbl[idx][w1].Length;flag++){
											// プレイヤーレベルが足りているか
											if(box_item_tbl[idx][w1][flag][1] <= lv){
												app.shop_item_list[app.have_item_list_max] = (short)w1;
												// 出るアイテムで限界到達を消化しているかで価格計算
												app.shop_price_list[app.have_item_list_max] =
													// 販売価格−限界到達時の割引
													box_item_tbl[idx][w1][flag][3]
													- app.scr_hensu[27215+box_item_tbl[idx][w1][flag][0]];
												app.shop_buy_num_list[app.have_item_list_max] =
														app.gatya_box_list_max[w1];
												// 登録数++
												app.have_item_list[app.have_item_list_max++] = (short)flag;
											}
										}
									}
								}
							}else{
								app.gatya_reset_flg = 0;
							}
						}else if((app.joyCnt & 9) != 0){
							snd_req_sub(app, KEY_DIR_10, 1);
							// 初期化しない/初期化する
							app.gatya_reset_sel = (sbyte)((1+app.gatya_reset_sel) & 1);
						}
					}
				//-------------
				// 排出アイテム選択
				//-------------
				}else{
					// max is the first index of the last page for page size KEY_DIR_16. If that
					// size were 10, 25 rows would give 20, and exactly 20 rows would give 10, so a
					// full last page is not followed by an empty one.
					max = (app.have_item_list_max/KEY_DIR_16) * KEY_DIR_16;
					if(max == app.have_item_list_max){
						max -= KEY_DIR_16;
					}
					// A zero from menu_flick_chk means no flick was made. page_window_touch_ctrl
					// may then return a page number plus one, which becomes a jump; flick results
					// 2 and 3 jump to the ends.
					flick_sel = menu_flick_chk(app, app.itemIdxSta, max);
					if(flick_sel == 0){
						// ページ送りのタッチ制御
						flick_sel = page_window_touch_ctrl(app, 480, flick_pitch+464, KEY_DIR_10, KEY_DIR_26,
							(app.have_item_list_max+KEY_DIR_16-1)/KEY_DIR_16, app.itemIdxSta/KEY_DIR_16, 1);
						if(flick_sel > 0) {
							page_window_touch_jump_set(app, flick_sel-1, app.itemIdxSta, KEY_DIR_16, 1);
						}
					}else if(flick_sel == 2/*左スライド*/){
						// 0ページへジャンプ
						menu_flick_set(app, 0, app.itemIdxSta, KEY_DIR_16, 1, 1);
					}else if(flick_sel == 3/*右スライド*/){
						// 最終ページへジャンプ
						menu_flick_set(app, max/KEY_DIR_16, app.itemIdxSta, KEY_DIR_16, 1, 1);
					}
					if(flick_sel == 0){
						// Keys are read only when no page change happened this frame. A touched
						// slot is offset by itemIdxSta.
						if((app.joyCnt & 2249) == 0 && (app.joyTrg & 70368744161280L) != 0){
							idx = get_sc_key_idx(app.joyTrg & 70368744161280L)
								+app.itemIdxSta;
							if(app.itemIdx != idx){
								snd_req_sub(app, KEY_DIR_10, 1);
								app.itemIdx = idx;
							}
						}
						// 終了
						if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
							snd_req_sub(app, KEY_DIR_11, 1);
							// ガチャ一覧画面
							app.selItm = 0;
							app.kakin_gatya_flg = 1;
							app.selAsk = app.selSubMnu;
							// itemIdxSta gets back the gacha page saved in selEqu when this screen
							// opened, and selAsk comes from selSubMnu.
							app.itemIdxSta = app.selEqu;
						}else if((app.joyTrg & 512) != 0 || Input_GetButtonDown(6)){
							// 排出ボックスの初期化確認
							snd_req_sub(app, KEY_DIR_11, 1);
							// Bit 512 of joyTrg or button 6 opens the reset confirmation with
							// answer 1 preselected.
							app.gatya_reset_flg = 1;
							app.gatya_reset_sel = 1;
						// アイテム欄
						}else{
							w1 = app.itemIdx;
							item_csr_ctrl3(
								app, 3, app.have_item_list_max, 10,
								ref app.itemIdx, ref app.itemIdxSta);
							// When item_csr_ctrl3 leaves the cursor unchanged, vertical keys are
							// handled here with rows of 10. Up adds KEY_DIR_16 - 10, steps back by
							// 10 until inside the list, and adds 10 back if that went below 0.
							// Down moves to the same column on the page's first row, itemIdxSta +
							// itemIdx % 10.
							if(w1 == app.itemIdx){
								if((app.joyCnt & 1) != 0){
									// 一つ上の段へ
									app.itemIdx += (KEY_DIR_16-10);
									while(app.itemIdx >= app.have_item_list_max){
										// １０行前のアイテム
										app.itemIdx -= 10;
									}
									if(app.itemIdx < 0){
										// 前の段のアイテムがないので一つ戻る
										app.itemIdx += 10;
									}
								}else if((app.joyCnt & 8) != 0){
									// 一つ下の段へ
									app.itemIdx = app.itemIdxSta + (app.itemIdx % 10);
								}
								// オート移動したなら音を鳴らす
								if(w1 != app.itemIdx){
									snd_req_sub(app, KEY_DIR_10, 1);
								}
							}
						}
					}
					w1 = app.itemIdxSta;
					// w1 keeps the old page start. After a page change, a touch jump sets page and
					// cursor from menu_flick_jump_idx and menu_flick_jump_csr and resets both to
					// -1; otherwise the cursor moves by the same amount as the page start.
					flick_sel = menu_flick_ctrl(
						app, ref app.itemIdxSta, KEY_DIR_16,
						0);
					if(flick_sel != 0){
						// タッチで指定するページ送りであれば
						if(app.menu_flick_jump_idx >= 0){
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if(app.menu_flick_jump_csr >= 0){
								app.itemIdx = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}else{
							app.itemIdx += (app.itemIdxSta - w1);
						}
						// The cursor is clamped to the last row, so landing on a short last page
						// cannot leave it past the list.
						if(app.itemIdx >= app.have_item_list_max){
							app.itemIdx = app.have_item_list_max-1;
						}
					}
				}
			//--------------------
			// ボックスリスト画面
			//--------------------
			}else if(app.selItm == 3){
				// 終了
				if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
					snd_req_sub(app, KEY_DIR_11, 1);
					app.selItm = 0;
					app.kakin_gatya_flg = 1;
				}
			//--------------------
			// ガチャ演出
			//--------------------
			}else if(app.selItm == 10){
				// selItm 10 draws within one frame: gatya_play returns the rarity into gatya_rare
				// and writes selUse through its out parameter. selItm 5 then shows the result,
				// starting at genCnt 0.
				app.selItm = 5;
				app.genCnt = 0;
				app.selEqu = 0;
				app.gatya_skip_flg = 0;
				app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
			//--------------------
			// ガチャを引いた商品の有無とガチャ終了
			//--------------------
			}else if(app.selItm == 5){
				if(app.genCnt == 0){
					// While req_efe_idx is nonzero, only a key in mask 264448 is read, and it
					// skips the effect.
					if(req_efe_idx != 0){
						// いずれかのボタンを押せばスキップする
						if((app.joyTrg & 264448) != 0){
							snd_req_sub(app, KEY_DIR_11, 1);
							draw_2d_req_init(app);
							string[][][] objName = {
								new string[][]{
									new string[]{RENTALIN.TEXT.no1039, RENTALIN.TEXT.no1040},
									new string[]{RENTALIN.TEXT.no1041, RENTALIN.TEXT.no1042},
									new string[]{RENTALIN.TEXT.no1043, RENTALIN.TEXT.no1044},
									new string[]{RENTALIN.TEXT.no1045, RENTALIN.TEXT.no1046},
									new string[]{RENTALIN.TEXT.no1047, RENTALIN.TEXT.no1048},
								}, new string[][]{
									new string[]{RENTALIN.TEXT.no1049, RENTALIN.TEXT.no1050},
									new string[]{RENTALIN.TEXT.no1051, RENTALIN.TEXT.no1052},
									new string[]{RENTALIN.TEXT.no1053, RENTALIN.TEXT.no1054},
									new string[]{RENTALIN.TEXT.no1055, RENTALIN.TEXT.no1056},
									new string[]{RENTALIN.TEXT.no1057, RENTALIN.TEXT.no1058},
								}
							};
							int m = 0;
							// Effect objects are found by name and destroyed. The name set is
							// picked by kakin_gatya_mode, then by gatya_rare plus 1 when
							// kakin_gatya_flg is not 1, and no1059 is appended. Mode 1, rarity 2
							// and kakin_gatya_flg 2 select the set at [1][3].
							if(app.kakin_gatya_flg != 1){
								m = 1;
							}
							for(int i = 0;i < objName[app.kakin_gatya_mode][app.gatya_rare+m].Length;i++)
							{
								UnityEngine.GameObject obj = UnityEngine.GameObject.Find(objName[app.kakin_gatya_mode][app.gatya_rare+m][i]+RENTALIN.TEXT.no1059);
								if(obj != null){
									UnityEngine.Object.Destroy(obj);
								}
							}
							// Clearing the effect and camera-shake state and setting genCnt 1
							// brings the skip to the same result display as a normal end.
							req_efe_idx = 0;
							req_efe_idx2 = 0;
							cam_shake_set_id = -1;
							cam_shake_flg = false;
							cam_shake_time = 0;

							app.genCnt = 1;
							app.gatya_skip_flg = 1;
							if(GatyaObject != null){GatyaObject.EndAnimation();}
						}
					// １回引く処理
					}else if(app.gatya_renzoku_flg == 0){
						// A single draw moves to genCnt 1 once the effect has ended; for a multi
						// draw this branch leaves genCnt at 0.
						app.genCnt = 1;
					}
					if(app.genCnt == 1){
						// For multi draws selUse encodes the shown result. Bit 4096 marks an item
						// whose number is the low 12 bits. Otherwise selUse indexes scr_hensu from
						// 1750: the entry's low byte plus 100 is the weapon number and bits 8 to
						// 15 the index given to the weapon lookups, so 0x0305 gives weapon 105
						// with index 3.
						if(app.gatya_renzoku_flg != 0){
							// ガチャで出たアイテムの名前
							if((app.selUse & 4096) != 0){
								app.generate_data[0] = (short)(app.selUse & 4095);
								app.code_put_work_str[0] = item_nam_tbl[app.generate_data[0]];
							}else{
								w1 = (app.scr_hensu[1750+app.selUse] & 0xFF) + 100;
								idx = (app.scr_hensu[1750+app.selUse] >> 8) & 0xFF;
								app.code_put_work_str[0] = string.Format(RENTALIN.TEXT.no1060,
									get_wep_name_code2(
									app,
									w1,
									get_wep_param(app, idx, 1),
									get_wep_slot_num(app, idx),
									0), get_str_large_num(
									app,
									get_wep_atk(app, w1, idx, 3, 0),1));
							}
						}else{
							// 武器 or アイテム
							if(
								app.generate_data[0] >= 100 && app.generate_data[0] < 220
							){
								// A single result is a weapon when generate_data[0] is 100 to 219.
								// Its shown strength is generate_data[1] plus wep_str_tbl at the
								// weapon's offset from 100.
								app.code_put_work_str[0] = string.Format(RENTALIN.TEXT.no1061,
									get_wep_name_code2(
									app,
									app.generate_data[0],
									app.generate_data[1],
									app.generate_data[2],
									0), get_str_large_num(
									app,
									app.generate_data[1]+
										wep_str_tbl[app.generate_data[0] - 100],
									1));
							}else{
								// アイテム
								app.code_put_work_str[0] = item_nam_tbl[app.generate_data[0]];
							}
						}
					}
				}else if(app.genCnt == 1){
					// A key in mask 18688 ends the result display. After an event gacha it ends
					// the whole shop: flags are cleared, scr_hensu[276] and [277] are set as on
					// leaving, and the cptDrw bit set at the top of this method is removed.
					if((app.joyTrg & 18688) != 0){
						snd_req_sub(app, KEY_DIR_11, 1);
						// ガチャの終了
						if(app.gatya_event_flg != 0){
							// ここで終了
							app.selSys = 0;
							app.kakin_gatya_flg = 0;
							app.kakin_shop_flg = 0;
							app.gatya_event_flg = 0;
							app.genFlg = 0;
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;	// ４４ページ戻り
							app.cptDrw &= ~0x04000000;
							app.not_flip_cnt = 1;
						}else{
							// When the weapon count has reached get_now_wep_have_max, the flow
							// stops at selItm 6 with genCnt 5. Otherwise genCnt 2 opens the
							// draw-again prompt with selPos 1 preselected. Mode 1 does the same
							// when get_have_gatya_item_max returns nonzero.
							if(app.kakin_gatya_mode == 0){
							// 装備
								if(get_have_wep_num(app) >= get_now_wep_have_max(app))
								{
									app.selItm = 6;	// 受け取り前
									app.genFlg = 1;
									app.genCnt = 2+3;
									app.sftKeyChg = 3;
								}else{
									// ひけるのであればそのまま続ける
									app.genCnt = 2;
									app.selPos = 1;
								}
							}else{
							// アイテム
								w1 = get_have_gatya_item_max(app, app.kakin_gatya_flg-1, 1);
								if(w1 != 0){
									app.selItm = 6;	// 受け取り前
									app.genFlg = 1;
									app.genCnt = 2+3;
									app.sftKeyChg = 3;
								}else{
									// ひけるのであればそのまま続ける
									app.genCnt = 2;
									app.selPos = 1;
								}
							}
							// ツイート通知
							if(app.gatya_renzoku_flg == 0){
								// twitter_req gets 1 + rarity - 2 for a single draw of rarity 2 or
								// more, so rarity 2 gives 1 and 3 gives 2. A multi draw gives 3
								// when gatya_rare_cnt is above 0.
								if(app.gatya_rare >= 2){
									twitter_req(app, 1+app.gatya_rare-2);
								}
							}else{
								if(app.gatya_rare_cnt > 0){
									twitter_req(app, 3);
								}
							}
						}
					}
				}else{
					// genCnt 2 and above is the draw-again prompt: selPos 1 draws again, while 0
					// or SOFT1 return to the list.
					if((app.joyCnt & 2249) == 0 && (app.joyTrg & 49152) != 0){
						app.selPos = (short)get_sc_key_idx(app.joyTrg & 49152);
						flag = 1;
					}
					if((app.joyTrg & 2304) != 0 || flag != 0){
						// Drawing again repeats the entry checks for the current mode and draw
						// count. Each refusal opens a dialogFlg 4 dialog and leaves selItm
						// unchanged; only when all checks pass is the state reset and gatya_play
						// called again.
						snd_req_sub(app, KEY_DIR_11, 1);
						// ひく
						if((app.joyTrg & _KEY_DIR_SOFT1) == 0 && app.selPos == 1){
							// ひけるかどうか判定
							if(app.gatya_renzoku_flg != 0){
								// Multi draws check three things: item 579's count against
								// gatya_10_price_tbl[0] for step gacha, room for 11 more weapons,
								// and, when kakin_gatya_flg is 2, the balance against
								// gatya_10_price_tbl[1]. With 40 weapons and a cap of 50 the draw
								// is refused, since 40 + 11 > 50.
								if(app.kakin_gatya_mode == 0){
									// 恒常リセットガチャでアイテム数足りてるかどうか
									if(app.kakin_gatya_flg == 1 && get_have_item_num(app, 579, 0, 0)
										- gatya_10_price_tbl[0] < 0){
										app.dialogFlg = 4;	// 終了ダイアログ
										dialog(app, RENTALIN.TEXT.no1066);
										app.not_flip_cnt = 1;
									}else if(get_have_wep_num(app) + 11 > get_now_wep_have_max(app)) {
										// ガチャを回す前に所持数を結果表示時点で判定する感じ
										app.dialogFlg = 4;	// 終了ダイアログ
										app.diaSubStr = RENTALIN.TEXT.no1067;
										dialog(app, RENTALIN.TEXT.no1068);
										app.not_flip_cnt = 1;
									}else if(app.kakin_gatya_flg == 2 && sint_get(app, app.kakin_hensu, 0)
										< gatya_10_price_tbl[1]){
										app.dialogFlg = 4;	// 終了ダイアログ
										app.diaSubStr = string.Format(RENTALIN.TEXT.no1072,
											get_str_small_num(app, 11, 1),
											get_str_small_num(app, gatya_10_price_tbl[1], 1));
										dialog(app, RENTALIN.TEXT.no1073);
										app.not_flip_cnt = 1;
									}else{
										app.selItm = 5;
										app.genFlg = 0;
										app.genCnt = 0;
										app.selEqu = 0;
										app.gatya_skip_flg = 0;
										app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
									}
								}else{
									// アイテムボックスで足りてるかどうか
									w1 = get_have_gatya_item_max(
										app, app.kakin_gatya_flg-1, 11);
									// get_have_gatya_item_max returns 0 when there is room.
									// Otherwise its low 16 bits are an item number for
									// item_nam_tbl and the 16 bits from KEY_DIR_2 up a count; a
									// count above 1 picks no1075, any other count no1076.
									if(w1 != 0){
										// 足りない
										app.dialogFlg = 4;	// 終了ダイアログ
										app.diaSubStr = RENTALIN.TEXT.no1074;
										// アイテム数
										if(((w1 >> KEY_DIR_2) & 0xFFFF) > 1){
											dialog(app, item_nam_tbl[w1&0xFFFF]+RENTALIN.TEXT.no1075);
										}else{
											dialog(app, item_nam_tbl[w1&0xFFFF]+RENTALIN.TEXT.no1076);
										}
										app.not_flip_cnt = 1;
									}else
									// ポイントが足りているかどうか
									if(app.kakin_gatya_flg == 2 && sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[2]){
										app.dialogFlg = 4;	// 終了ダイアログ
										app.diaSubStr = string.Format(RENTALIN.TEXT.no1077, get_str_small_num(app, 11, 1));
										app.dia_sub_str[0]  = string.Format(RENTALIN.TEXT.no1078, get_str_small_num(app, gatya_10_price_tbl[2], 1));
										dialog(app, RENTALIN.TEXT.no1079);
										app.not_flip_cnt = 1;
									}else{
										app.selItm = 5;
										app.genFlg = 0;
										app.genCnt = 0;
										app.selEqu = 0;
										app.gatya_skip_flg = 0;
										app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
									}
								}
							}else{
								if(app.kakin_gatya_mode == 0){
									// 恒常リセットガチャでアイテム数足りてるかどうか
									if(app.kakin_gatya_flg == 1 && get_have_item_num(app, 579, 0, 0) <= 0){
										app.dialogFlg = 4;	// 終了ダイアログ
										dialog(app, RENTALIN.TEXT.no1080);
										app.not_flip_cnt = 1;
									}else if(
										app.kakin_gatya_flg == 2
										&& sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[app.selOpt]
										&& GetTicket(app) <= 0
									){
										app.dialogFlg = 4;	// 終了ダイアログ
										app.diaSubStr = string.Format(RENTALIN.TEXT.no1081,
											get_str_small_num(app, gatya_price_tbl[app.selOpt], 1));
										dialog(app, RENTALIN.TEXT.no1082);
										app.not_flip_cnt = 1;
									}else{
										app.selItm = 5;
										app.genFlg = 0;
										app.genCnt = 0;
										app.selEqu = 0;
										app.gatya_skip_flg = 0;
										app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
									}
								}else{
									// ポイントが足りているかどうか
									if(
										app.kakin_gatya_flg == 2
										&& sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[3]
										&& GetTicket(app) <= 0
									){
										app.dialogFlg = 4;	// 終了ダイアログ
										app.diaSubStr = RENTALIN.TEXT.no1083;
										app.dia_sub_str[0] = string.Format(RENTALIN.TEXT.no1084, get_str_small_num(app, gatya_price_tbl[3], 1));
										dialog(app, RENTALIN.TEXT.no1085);
										app.not_flip_cnt = 1;
									}else{
										app.selItm = 5;
										app.genFlg = 0;
										app.genCnt = 0;
										app.selEqu = 0;
										app.gatya_skip_flg = 0;
										app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
									}
								}
							}
						}else{
							// トップ画面へ
							app.sftKeyChg = 3;
							app.gatya_renzoku_flg = 0;
							app.genFlg = 0;
							app.selEqu = 0;
							app.selItm = 0;
						}
					}else if((app.joyCnt & 9) != 0){
						snd_req_sub(app, KEY_DIR_10, 1);
						app.selPos = (short)((1+app.selPos) & 1);
					}
				}
			//--------------------
			// ガチャを回す前
			//--------------------
			}else{
				// The gacha list has three pages read through row 1 of gatya_category_tbl, with
				// itemIdxSta as the current page.
				max = 3;
				cat_row = 1;
				// ガチャ中にガチャとマイページの移動をしないように制御
				if(app.gatya_event_flg == 0){
					// During an event gacha no flick or page touch is read, so the page cannot
					// change.
					flick_sel = menu_flick_chk(app, app.itemIdxSta, max-1);
					if(flick_sel == 0){
						// ページ送りのタッチ制御
						flick_sel = page_window_touch_ctrl(app, 480, flick_pitch+306, KEY_DIR_10, KEY_DIR_26, max,
							app.itemIdxSta, 1);
						if(flick_sel > 0) {
							// Touching the current page's marker only resets the page-touch state;
							// another page starts a flick to it.
							if(flick_sel-1 != app.itemIdxSta){
								snd_req_sub(app, KEY_DIR_11, 1);
								menu_flick_set(app, flick_sel-1, app.itemIdxSta, 1, 0, 1);
							}else{
								page_window_touch_init(app);
							}
						}
					}else if(flick_sel == 2/*左スライド*/){
						// 0ページへジャンプ
						menu_flick_set(app, 0, app.itemIdxSta, 1, 1, 1);
					}else if(flick_sel == 3/*右スライド*/){
						// 最終ページへジャンプ
						menu_flick_set(app, max-1, app.itemIdxSta, 1, 1, 1);
					}
				}else{
					flick_sel = 0;
				}
				if(flick_sel == 0){
				w1 = app.selCurSubPos;
				// Touch indexes 0, 1 and 4 are taken as positions directly. Indexes 2 and 3 select
				// position 3 with selBtl 0 or 1.
				if((app.joyCnt & 2249) == 0 && (app.joyTrg & 1032192) != 0){
					idx = get_sc_key_idx(app.joyTrg & 1032192);
					if(idx < 2 || idx == 4){
						app.selCurSubPos = (short)idx;
					}else{
						app.selCurSubPos = 3;
						app.selBtl = (short)(idx-2);
					}
					flag = 1;
				}
				// 前の画面へ
				if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
					if(app.gatya_event_flg == 0){
						snd_req_sub(app, KEY_DIR_11, 1);
						app.selSys = 0;
						app.kakin_gatya_flg = 0;
						app.menu_title = RENTALIN.TEXT.no1107;
						app.sftKeyChg = 4;
						kakin_sel_ctrl_init(app, app.selGrp);
					}
				}else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
					// Position 2 plays no sound here. Instead it ORs bit 17592186044416L into this
					// frame's joyTrg.
					if(app.selCurSubPos != 2){
						snd_req_sub(app, KEY_DIR_11, 1);
					}
					w1 = 0;
					if(app.selCurSubPos == 0){
						// A single draw on a category-0 page is refused outside an event when the
						// weapon count is at the cap, or when the balance is below
						// gatya_price_tbl[0] with no ticket. An event gacha skips both checks.
						if(gatya_category_tbl[cat_row, app.itemIdxSta] == 0){
							if(
								app.gatya_event_flg == 0 &&
								get_have_wep_num(app) >= get_now_wep_have_max(app)
							){
								// 所持制限がいっぱいです
								app.dialogFlg = 4;	// しゅうりょう
								app.diaSubStr = RENTALIN.TEXT.no1114;
								dialog(app, RENTALIN.TEXT.no1115);

							}else
							if(app.gatya_event_flg == 0 && // ポイントが足りているかどうか
								sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[0] && GetTicket(app) <= 0){
								app.dialogFlg = 4;	// ポイントが足りないよ
								app.diaSubStr = string.Format(RENTALIN.TEXT.no1118, get_str_small_num(app, gatya_price_tbl[0],1));
								dialog(app, RENTALIN.TEXT.no1119);
							}else{
								app.kakin_gatya_flg = 2;
								app.genFlg = 1;
								app.selEqu = 1;
								w1 = 1;
							}
						// アイテムガチャ
						}else if(gatya_category_tbl[cat_row, app.itemIdxSta] == 1){
							// Category 1 asks get_have_gatya_item_max for room for one item and
							// checks gatya_price_tbl[3]. Other categories need weapon room and at
							// least one of item 579, and set kakin_gatya_flg 1 instead of 2.
							w2 = get_have_gatya_item_max(app, 1, 1);
							if(
								app.gatya_event_flg == 0 &&
								w2 != 0
							){
								app.dialogFlg = 4;
								app.diaSubStr = RENTALIN.TEXT.no1120;
								if(((w2 >> KEY_DIR_2) & 0xFFFF) > 1){
									dialog(app, item_nam_tbl[w2&0xFFFF]+RENTALIN.TEXT.no1121);
								}else{
									dialog(app, item_nam_tbl[w2&0xFFFF]+RENTALIN.TEXT.no1122);
								}
							}else
							// ポイントが足りているかどうか
							if(app.gatya_event_flg == 0 &&
								sint_get(app, app.kakin_hensu, 0) < gatya_price_tbl[3] && GetTicket(app) <= 0){
								app.dialogFlg = 4;	// ポイントが足りないよ
								app.diaSubStr = RENTALIN.TEXT.no1123;
								app.dia_sub_str[0] = string.Format(RENTALIN.TEXT.no1124, get_str_small_num(app, gatya_price_tbl[3], 1));
								dialog(app, RENTALIN.TEXT.no1125);

							}else{
								app.kakin_gatya_flg = 2;
								app.genFlg = 1;
								app.selEqu = 1;
								w1 = 1;
							}
						}else
						// ステップガチャは装備を持ち過ぎているか問題
						if(get_have_wep_num(app) >= get_now_wep_have_max(app))
						{
							app.dialogFlg = 4;	// しゅうりょう
							app.diaSubStr = RENTALIN.TEXT.no1126;
							dialog(app, RENTALIN.TEXT.no1127);

						}else
						// ステップガチャ
						if(get_have_item_num(app, 579, 0, 0) <= 0){
							app.dialogFlg = 4;	// しゅうりょう
							dialog(app, RENTALIN.TEXT.no1130);
						}else{
							app.kakin_gatya_flg = 1;
							app.genFlg = 1;
							app.selEqu = 1;
							w1 = 1;
						}
						// An accepted draw goes to the choice at selItm 1 with genFlg 1, or
						// straight to the selItm 9 confirmation when kakin_gatya_flg is 2. selOpt
						// takes the gacha level on category 0, and kakin_gatya_mode becomes 1 on
						// category 1.
						if(w1 != 0){
							app.selOpt = 0;
							app.selOdr = 0;
							app.selItm = 1;
							app.gatya_renzoku_flg = 0;
							app.kakin_gatya_mode = 0;
							if(app.kakin_gatya_flg == 2){
								app.selItm = 9;
								app.genFlg = 0;
							}
							if(gatya_category_tbl[cat_row, app.itemIdxSta] == 0){
								// ステップガチャレベルにする
								app.selOpt = app.kakin_gatya_level;
							}else if(gatya_category_tbl[cat_row, app.itemIdxSta] == 1){
								// アイテムガチャならアイテムガチャボタンを押下状態にする
								app.kakin_gatya_mode = 1;
							}
						}
					}else if(app.selCurSubPos == 1){
						// The eleven-draw path mirrors the single one, using the 11-count checks
						// and gatya_10_price_tbl, and sets gatya_renzoku_flg. Its checks do not
						// look at gatya_event_flg.
						if(gatya_category_tbl[cat_row, app.itemIdxSta] == 0){
							if(get_have_wep_num(app) + 11 > get_now_wep_have_max(app)) {
								// ガチャを回す前に所持数を結果表示時点で判定する感じ
								app.dialogFlg = 4;	// 終了ダイアログ
								app.diaSubStr = RENTALIN.TEXT.no1148;
								dialog(app, RENTALIN.TEXT.no1149);
								app.not_flip_cnt = 1;
								app.genFlg = 1;
							}else
							if(sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[1]){
								// ポイントが足りないよ
								app.dialogFlg = 4;	// 終了ダイアログ
								app.diaSubStr = string.Format(RENTALIN.TEXT.no1152,
									get_str_small_num(app, 11, 1),
									get_str_small_num(app, gatya_10_price_tbl[1], 1));
								dialog(app, RENTALIN.TEXT.no1153);
								app.not_flip_cnt = 1;
								app.genFlg = 1;
							}else{
								app.kakin_gatya_flg = 2;
								app.genFlg = 1;
								app.selEqu = 1;
								w1 = 1;
							}
						// アイテムガチャ
						}else if(gatya_category_tbl[cat_row, app.itemIdxSta] == 1){
							// アイテムボックスで足りてるかどうか
							w2 = get_have_gatya_item_max(
								app, 1, 11);
							if(w2 != 0){
								// 足りない
								app.dialogFlg = 4;	// 終了ダイアログ
								app.diaSubStr = RENTALIN.TEXT.no1154;
								// アイテム数
								if(((w2 >> KEY_DIR_2) & 0xFFFF) > 1){
									dialog(app, item_nam_tbl[w2&0xFFFF]+RENTALIN.TEXT.no1155);
								}else{
									dialog(app, item_nam_tbl[w2&0xFFFF]+RENTALIN.TEXT.no1156);
								}
							}else
							// ポイントが足りているかどうか
							if(sint_get(app, app.kakin_hensu, 0) < gatya_10_price_tbl[2]){
								app.dialogFlg = 4;	// 終了ダイアログ
								app.diaSubStr = string.Format(RENTALIN.TEXT.no1157, get_str_small_num(app, 11, 1));
								app.dia_sub_str[0]  = string.Format(RENTALIN.TEXT.no1158, get_str_small_num(app, gatya_10_price_tbl[2], 1));
								dialog(app, RENTALIN.TEXT.no1159);
							}else{
								app.kakin_gatya_flg = 2;
								app.genFlg = 1;
								app.selEqu = 1;
								w1 = 1;
							}
						// ステップガチャは装備を持ち過ぎているか問題
						}else if(get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
						{
							app.dialogFlg = 4;	// しゅうりょう
							app.diaSubStr = RENTALIN.TEXT.no1160;
							dialog(app, RENTALIN.TEXT.no1161);
						}else
						// ステップガチャ
						if(get_have_item_num(app, 579, 0, 0) - gatya_10_price_tbl[0] < 0){
							app.dialogFlg = 4;	// しゅうりょう
							dialog(app, RENTALIN.TEXT.no1165);
						}else{
							app.kakin_gatya_flg = 1;
							app.genFlg = 1;
							app.selEqu = 1;
							w1 = 1;
						}
						if(w1 != 0){
							app.selOpt = 0;
							app.selOdr = 0;
							app.selItm = 1;
							app.gatya_renzoku_flg = 1;
							app.kakin_gatya_mode = 0;
							if(app.kakin_gatya_flg == 2){
								app.selItm = 9;
								app.genFlg = 0;
							}
							if(gatya_category_tbl[cat_row, app.itemIdxSta] == 0){
								// ステップガチャレベルにする
								app.selOpt = app.kakin_gatya_level;
							}else if(gatya_category_tbl[cat_row, app.itemIdxSta] == 1){
								// アイテムガチャならアイテムガチャボタンを押下状態にする
								app.kakin_gatya_mode = 1;
							}
						}
					}else if(app.selCurSubPos == 2){
						app.joyTrg |= 17592186044416L;

					// 排出アイテムをみる
					}else if(app.selBtl == 0){
						// selBtl 0 opens the box list view, which only waits for SOFT1.
						app.selItm = 3;

					// 排出アイテム選択
					}else if(app.selBtl == 1){
						app.selItm = 4;
						app.selAsk = 0;
						app.selOpt = 0;
						app.selOdr = 0;
						// The current page is saved in selEqu before itemIdxSta is reset, because
						// the row list reuses the page fields; SOFT1 in selItm 4 restores it.
						app.selEqu = app.itemIdxSta;
						menu_flick_init(app);
						page_window_touch_init(app);
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						app.have_item_list_max = 0;
						app.mnuMax = 1;

						short[][][][] box_item_tbl;
						if(
							gatya_category_tbl[cat_row, app.selEqu] == 0
						){
							// Here the level filter comes from selOpt: kakin_gatya_level for
							// categories 0 and 1, and 0 otherwise. The percentages and the row
							// list are then built as in the reset path of selItm 4.
							app.selOpt = app.kakin_gatya_level;
							idx = 1;
						}else if(
							gatya_category_tbl[cat_row, app.selEqu] == 1
						){
							app.selOpt = app.kakin_gatya_level;
							idx = 0;
						}else{
							app.selOpt = 0;
							idx = 0;
						}
						if(app.kakin_gatya_mode == 0){
							box_item_tbl = gatya_box_item_tbl;
						}else{
							box_item_tbl = gatya_box_item_tbl2;
						}
						// 次の BOX 排出確率計算
						for(w1 = 0;w1 < app.gatya_box_per_tbl.Length;w1++){
							app.gatya_box_per_tbl[w1] = 0;
						}
						// 排出アイテム総数取得
						app.gatya_box_item_max = 0;
						for(w1 = 0;w1 < app.gatya_box_list_max.Length;w1++){
							for(flag = 0;flag < app.gatya_box_list_max[w1];flag++){
								app.gatya_box_item_max +=
									box_item_tbl[idx][w1][app.gatya_box_list[w1, flag]][3]
										- app.scr_hensu[27215+box_item_tbl[idx][w1][app.gatya_box_list[w1, flag]][0]];
							}
						}
						// 排出アイテム数から確率計算
						for(w1 = 0;w1 < app.gatya_box_list_max.Length;w1++){
							if(app.gatya_box_list_max[w1] == 0){
								app.gatya_box_per_tbl[w1] = 0;
							}else if(app.gatya_box_list_max[w1] > 0){
								max = 0;
								for(flag = 0;flag < app.gatya_box_list_max[w1];flag++){
									max +=
										box_item_tbl[idx][w1][app.gatya_box_list[w1, flag]][3]
											- app.scr_hensu[27215+box_item_tbl[idx][w1][app.gatya_box_list[w1, flag]][0]];
								}
								app.gatya_box_per_tbl[w1] = (float)(max*100) / app.gatya_box_item_max;
							}
						}
						//-----
						// 装備を取得判定
						//-----
						app.have_item_list_max = 0;
						for(w1 = box_item_tbl[idx].Length-1;w1 >= 0 ;w1--){
							// 装備
							for(flag = 0;flag < box_item_tbl[idx][w1].Length;flag++){
								// プレイヤーレベルが足りているか
								if(box_item_tbl[idx][w1][flag][1] <= app.selOpt){
									app.shop_item_list[app.have_item_list_max] = (short)w1;
									// 出るアイテムで限界到達を消化しているかで価格計算
									app.shop_price_list[app.have_item_list_max] =
										// 販売価格−限界到達時の割引
										box_item_tbl[idx][w1][flag][3]
										- app.scr_hensu[27215+box_item_tbl[idx][w1][flag][0]];
									app.shop_buy_num_list[app.have_item_list_max] =
											app.gatya_box_list_max[w1];
									// 登録数++
									app.have_item_list[app.have_item_list_max++] = (short)flag;
								}
							}
						}
					}
				}else if((app.joyCnt & 128) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0){
					// Up toggles selBtl on position 3 and moves from 1 to 0. From any other
					// position the cursor goes to 1, or to 0 on a category-0 page (0 for the SC_UP
					// key). A slide with menu_pos_spd_x +1 then starts when itemIdxSta is above 0;
					// otherwise a flick goes to the last page.
					w1 = 0;
					if(app.gatya_event_flg == 0){
						if((app.joyCnt & 128) != 0 && app.selCurSubPos == 3){
							app.selBtl = (short)((1+app.selBtl)&1);
							w1 = 1;
						}else if((app.joyCnt & 128) != 0 && app.selCurSubPos == 1){
							app.selCurSubPos--;
							w1 = 1;
						}else{
							if((app.joyCnt & 128) != 0){
								app.selCurSubPos = 1;
								if(gatya_category_tbl[cat_row, app.itemIdxSta] == 0){
									app.selCurSubPos = 0;
								}
							}else{
								app.selCurSubPos = 0;
							}
							if(app.itemIdxSta > 0){
								app.menu_pos_add_x = 0;
								app.menu_pos_spd_x = +1;
							}else{
								menu_flick_set(app, max-1, app.itemIdxSta, 1, 1, 1);
							}
							w1 = 1;
						}
					}
					if(w1 != 0){
						snd_req_sub(app, KEY_DIR_10, 1);
					}
				}else if((app.joyCnt & 64) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0){
					// Down toggles selBtl on position 3 and moves from 0 to 1, except on a
					// category-2 page, where it returns to 0 and changes page like the other
					// positions. Those start a slide with speed -1 before the last page, or flick
					// to page 0 from it.
					w1 = 0;
					if(app.gatya_event_flg == 0){
						if((app.joyCnt & 64) != 0 && app.selCurSubPos == 3){
							app.selBtl = (short)((1+app.selBtl)&1);
							w1 = 1;
						}else if((app.joyCnt & 64) != 0 && app.selCurSubPos == 0){
							app.selCurSubPos++;
							w1 = 1;

							if(gatya_category_tbl[cat_row, app.itemIdxSta] == 2){
								app.selCurSubPos = 0;
								if(app.itemIdxSta < max-1){
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = -1;
								}else{
									menu_flick_set(app, 0, app.itemIdxSta, 1, 1, 1);
								}
							}
						}else{
							app.selCurSubPos = 0;
							if(app.itemIdxSta < max-1){
								app.menu_pos_add_x = 0;
								app.menu_pos_spd_x = -1;
							}else{
								menu_flick_set(app, 0, app.itemIdxSta, 1, 1, 1);
							}
							w1 = 1;
						}
					}
					if(w1 != 0){
						snd_req_sub(app, KEY_DIR_10, 1);
					}
				}else{
					// Left and right cycle selCurSubPos over 0, 2 and 3, always skipping 1 and
					// also 2 during an event. Left from 0 wraps to 3; with an event running, left
					// from 3 passes 2 and 1 and stops at 0.
					if((app.joyCnt & 1) != 0){
						app.selCurSubPos--;
						if(app.gatya_event_flg != 0 && app.selCurSubPos == 2/*ボタン無し*/){
							app.selCurSubPos--;
						}
						if(app.gatya_event_flg != 0 && app.selCurSubPos == 1/*ボタン無し*/){
							app.selCurSubPos--;
						}
						if(app.selCurSubPos == 1){
							app.selCurSubPos--;
						}
						if(app.selCurSubPos < 0){
							app.selCurSubPos = 3;
						}
					}else if((app.joyCnt & 8) != 0){
						app.selCurSubPos++;
						if(app.gatya_event_flg != 0 && app.selCurSubPos == 1/*ボタン無し*/){
							app.selCurSubPos++;
						}
						if(app.gatya_event_flg != 0 && app.selCurSubPos == 2/*ボタン無し*/){
							app.selCurSubPos++;
						}
						if(app.selCurSubPos == 1){
							app.selCurSubPos++;
						}
						if(app.selCurSubPos >= 4){
							app.selCurSubPos = 0;
						}
					}
					// w1 holds the position from before this frame's keys. Entering 3 from any
					// position other than 2 starts selBtl at 0.
					if(w1 != app.selCurSubPos){
						if(w1 != 2 && app.selCurSubPos == 3){
							app.selBtl = 0;
						}
						snd_req_sub(app, KEY_DIR_10, 1);
					}
				}
				}

				// menu_flick_ctrl runs every frame of the list state, even after a handled key. A
				// nonzero result marks a page change, and a pending touch-jump index replaces the
				// page and is reset to -1.
				flick_sel = menu_flick_ctrl(app,
					ref app.itemIdxSta, 1,
						0);
				if(flick_sel != 0){
					if(app.menu_flick_jump_idx >= 0){
						app.itemIdxSta = app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					}
					// A page change resets the mode from the new page's category and rebuilds its
					// pool. An empty pool is cleared and rebuilt with the same pool type.
					app.kakin_gatya_mode = 0;
					if(gatya_category_tbl[cat_row, app.itemIdxSta] == 1){
						app.kakin_gatya_mode = 1;
					}
					// ガチャ BOX リスト再取得
					if(gatya_category_tbl[cat_row, app.itemIdxSta] == 2){
						gatya_box_list_init(app, 0, app.kakin_gatya_level);
					}else{
						gatya_box_list_init(app,
							1
							, app.kakin_gatya_level); // GB_GTYPE_EVENT
					}
					// 排出ボックスが無くなったら初期化
					for(w1 = 0;w1 < app.gatya_box_list_max.Length;w1++){
						if(app.gatya_box_list_max[w1] > 0){
							break;
						}
					}
					if(w1 >= app.gatya_box_list_max.Length){
						int gtype = gatya_category_tbl[cat_row, app.itemIdxSta] == 2 ? 0 : 1;
						// 上限消化クリア
						gatya_item_limit_clr(app,
						gtype
						);
						// ガチャ BOX リスト再取得
						gatya_box_list_init(app,
						gtype
						, app.kakin_gatya_level);
					}
				}
			// The point-shop button is requested on every frame of the list state except during an
			// event gacha.
			if(app.gatya_event_flg == 0){
				requestDrawButtonKakinPointShop(app, app.sys_save[149] != 0 ? 0 : 1);
			}
			}
		//--------------------
		// 詳細画面
		//--------------------
		}else if(app.selGrp == 2){
			// selGrp 2 is the purchase confirmation. Yes starts the payment thread with
			// memoPhaseKakinShop and records the balance in bk_kakin_point; no and SOFT1 call
			// returnPhasePointShop.
			if((app.joyCnt & 2249) == 0 && (app.joyTrg & 49152) != 0){
				w1 = get_sc_key_idx(app.joyTrg & 49152);
				if(app.selAsk != w1){
					app.selAsk = w1;
					snd_req_sub(app, KEY_DIR_10, 1);
				}else{
					flag = 1;
				}
			}
			// 前の画面へ
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
				snd_req_sub(app, KEY_DIR_11, 1);
				returnPhasePointShop(app);
			}else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
				snd_req_sub(app, KEY_DIR_11, 1);
				if(app.selAsk == 0){
					requestGoKakinPointThread(app,
						app.selGrp
						, memoPhaseKakinShop);
					app.bk_kakin_point = sint_get(app, app.kakin_hensu, 0);
				}else{
					returnPhasePointShop(app);
				}
			}else if((app.joyCnt & 9) != 0){
				snd_req_sub(app, KEY_DIR_10, 1);
				app.selAsk = (1+app.selAsk) & 1;
			}
		//--------------------
		// 決済状況確認中
		//--------------------
		}else if(app.selGrp == 3){
			// selGrp 3 handles payment status. Yes starts the thread with -1; no and SOFT1 return
			// to the top row with sftKeyChg 4.
			if((app.joyCnt & 2249) == 0 && (app.joyTrg & 49152) != 0){
				w1 = get_sc_key_idx(app.joyTrg & 49152);
				if(app.selAsk != w1){
					app.selAsk = w1;
					snd_req_sub(app, KEY_DIR_10, 1);
				}else{
					flag = 1;
				}
			}
			// 前の画面へ
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
				snd_req_sub(app, KEY_DIR_11, 1);
				app.selSys = 0;
				app.sftKeyChg = 4;
				app.menu_title = RENTALIN.TEXT.no1186;
			}else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
				snd_req_sub(app, KEY_DIR_11, 1);
				if(app.selAsk == 0){
					requestGoKakinPointThread(app,
						app.selGrp
						, -1);
				}else{
					app.selSys = 0;
					app.sftKeyChg = 4;
					app.menu_title = RENTALIN.TEXT.no1187;
				}
			}else if((app.joyCnt & 9) != 0){
				snd_req_sub(app, KEY_DIR_10, 1);
				app.selAsk = (1+app.selAsk) & 1;
			}
		//--------------------
		// 現状
		//--------------------
		}else if(app.selGrp == 4){

			// The web view opened when selGrp 4 was confirmed stays up until web_view_ctrl reports
			// SOFT1.
			if(0 != web_view_ctrl(app)){
				snd_req_sub(app, KEY_DIR_11, 1);
				app.selSys = 0;
				app.sftKeyChg = 4;
				app.menu_title = RENTALIN.TEXT.no1188;
			}
		//--------------------
		// 課金プラン解説
		//--------------------
		}else if(app.selGrp == 5){
			// selGrp 5 confirms on the first touch of any key in _KEY_DIR_0 and stores its index
			// in selAsk.
			if((app.joyCnt & 2249) == 0 && (app.joyTrg & _KEY_DIR_0) != 0){
				w1 = get_sc_key_idx(app.joyTrg & _KEY_DIR_0);
				app.selAsk = w1;
				flag = 1;
			}
			// 前の画面へ
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
				snd_req_sub(app, KEY_DIR_11, 1);
				// Without a title jump, SOFT1 returns to the page when scr_hensu[277] is 9 and to
				// the top row otherwise. With a title jump, the game phase and music are restored
				// from bk_gamPha and bk_bgm and title_jump is cleared.
				if(app.title_jump == 0){
					if(app.scr_hensu[277] == 9){
						// ４４ページ戻り
						app.scr_hensu[276] = 1;
						app.scr_hensu[277] = 0;
					}else{
						app.selSys = 0;
						app.sftKeyChg = 4;
					}
				}else{
					app.title_jump = 0;
					app.gamPha = app.bk_gamPha;
					bgm_req(app, app.bk_bgm, 0, 0, 1);
					app.selSys = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
				}
			}else if((app.joyTrg & _KEY_DIR_SELECT) != 0 || flag != 0){
				snd_req_sub(app, KEY_DIR_11, 1);
				if(app.title_jump == 0){
					kakin_menu_save_init(app, 0);
				}else{
					// Confirming runs kakin_menu_save_init(app, 0) normally. After a title jump it
					// runs review_jump_set and then the same restore as SOFT1.
					review_jump_set(app);
					app.title_jump = 0;
					app.gamPha = app.bk_gamPha;
					bgm_req(app, app.bk_bgm, 0, 0, 1);
					app.selSys = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
				}
			}
		}
	}
	// This pairs with checkLockJoy at the top; the menu_ctrl return also calls it.
	returnLockJoy(app);
}

//==========================================================================
//  メニュー描画 (menu_kakin_draw): kakin_chk_ctrl の読むキーを置く
//==========================================================================
//!< 見出しと残り (time_gold_draw) のほか、窓とボタン (その文字はプロジェクトに無い)。キー 14.. は kakin_chk_ctrl が読む順
private void kakin_chk_draw(GameLib app){
	// The title and remaining amount are drawn in every state, before any state-specific windows
	// and keys.
	menu_title_draw(app, KEY_DIR_4, 0, app.menu_title, 521);
	time_gold_draw(app, 0, 486);
	// While a dialog is open, none of this screen's own keys are placed.
	if(app.dialogFlg != 0){
		//!< ダイアログ (menu_ctrl の dialog_draw) がキー 14 を取る
	}else if(app.selSys == 0){
		// The guidance screen puts one key over the whole screen, offset by -screen_ofx and
		// -screen_ofy, so any tap reaches the first-time check in kakin_chk_ctrl.
		if(app.sys_save[KEY_DIR_ASTER] == 0){
			//!< 初めての案内: 画面のどこでも (キー 14) で進む
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}else{
			// Five top buttons are drawn, with the highlighted one following selGrp.
			kakin_button_draw(app, 5, app.selGrp);
		}
	}else if(app.selGrp == 0){
		if(app.selItm == 0){
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}else if(app.selItm == 1){
			sel_window_draw(app, 146, 140, null, menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0, 0);
		}
	}else if(app.selGrp == 1){
		// The list highlights button selCurSubPos, or 2 + selBtl on position 3; position 3 with
		// selBtl 1 highlights button 3.
		if(app.selItm == 0){
			//!< 1 回, 11 回, 出るものを見る, 選ぶ (selCurSubPos 0, 1, 3 の selBtl 0, 1)
			kakin_button_draw(app, 4, (app.selCurSubPos == 3) ? 2 + app.selBtl : app.selCurSubPos);
		}else if(app.selItm == 9){
			sel_window_draw(app, 146, 140, null, menu_sel_ans_str_tbl[4], 2, app.selEqu, 14, 0, 0);
		}else if(app.selItm == 5 && app.genCnt == 0){
			//!< 演出中: どこでも (キー 18) で飛ばす
			sys_key_req(18, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}else if((app.selItm == 5 && app.genCnt == 1) || app.selItm == 6){
			// The result text and a full-screen key are shown both for the result display (genCnt
			// 1) and for the weapon-full wait (selItm 6), since both advance on a key.
			setFont(0, 20);
			__setColor(app, 0xffffff);
			drawString_sub(app, app.code_put_work_str[0], 480, 300, 1);
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}else if(app.selItm == 5){
			// Any later genCnt shows the draw-again prompt with selPos highlighted.
			sel_window_draw(app, 146, 140, null, menu_sel_ans_str_tbl[4], 2, app.selPos, 14, 0, 0);
		}
	}else if(app.selGrp == 2 || app.selGrp == 3){
		sel_window_draw(app, 146, 140, null, menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0, 0);
	}else if(app.selGrp == 5){
		sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
	}
	// These run last in every state, and sys_save[149] chooses the button variant, as in
	// kakin_chk_ctrl's requests.
	drawButtonKakinPointShop(app, false, app.sys_save[149] != 0 ? 0 : 1);
	ctrlNotifySaveNow(app);
}

//!< n 個のボタンを横に並べる (cur が光る)。ボタン i はキー 14 + i
private void kakin_button_draw(GameLib app, int n, int cur){
	// Buttons start at x 60, are 160 wide and sit 170 apart, so n = 5 spans 60 to 900. Each button
	// gets a touch key over the same rectangle, and the highlighted one is drawn with 16384
	// instead of 1.
	for(int i = 0; i < n; i++){
		window_draw(app, 60 + i * 170, 200, 160, 120, (i == cur) ? 16384 : 1, 0, 100);
		sys_key_req(14 + i, 60 + i * 170, 200, 160, 120, 1, 2);
	}
}
}
