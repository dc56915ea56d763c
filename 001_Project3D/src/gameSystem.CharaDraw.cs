/*
 * Draws the map characters of a 2D field view and their speech balloons, and runs their hop and
 * height motion. gchr_disp turns one character's world position and height into screen coordinates
 * and picks a branch by image number: vehicles and carriers, placed map monsters, or ordinary
 * characters and the player. It resolves a pattern through chr_pat_get and draws it through
 * gchr_draw_chr, draw_chr or draw_chr_alpha, which read six-value records from chr_ptn. The draw
 * path shares state instead of passing it: app.trans_mode, chr_draw_scale_half_flg and
 * shared_data.alpha_mode are set just before a draw and reset after it. Top-layer sprites are
 * queued by top_draw_chr_req and drawn by top_draw_chr_flush, which empties the queue and restores
 * that state. fukidasi_ctrl ages balloon slots, and fukidasi_draw draws the pattern that
 * check_up_ptn picks.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Networking;
using System.Security.Cryptography;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class gameSystem {
	/// <summary>
	/// Nonzero makes draw_chr_alpha draw at 50% size, with the anchor scaled too. gchr_disp sets it
	/// to 1 around vehicle and character draws and puts it back to 0 afterwards. top_draw_chr_flush
	/// saves it, sets it per request and restores it.
	/// </summary>
	int chr_draw_scale_half_flg;



    //---- 共通で使うデータ

    // 画像関数 
    short[] chr_ptn = new short[0];					// キャラ画像動作パターン (content not in the project; sized to the indexes read: read only below Length (fukidasi_draw reads pat + 3))
    short[][] chr_ptn_tbl = System.Array.ConvertAll(new short[128][], _ => new short[16]);			//            向き (content not in the project; sized to the indexes read: pattern groups of image_ptn (image numbers 0..127, as chr_ptn_idx_tbl), columns muki*4 + cnt/6 (4 facings, 4 frames: chr_pat_get_sub_2); pattern 0)
    short[][] chr_ptn_idx_tbl = System.Array.ConvertAll(new short[128][], _ => new short[2]);		// キャラ全体に渡ってのパターン群 (content not in the project; sized to the indexes read: image numbers 0..127, columns 0..1)
    /// <summary>
    /// Column 0 holds a balloon's pattern. Column 1 is -1 for a still balloon; otherwise
    /// fukidasi_draw switches between columns 0 and 1 every 4 system ticks.
    /// </summary>
    int[, ] hukidasi_ptn_tbl = new int[127, 2];		// content not in the project; sized to the indexes read: balloon fuk - 1 (fuk an sbyte from the script, 1..127), columns 0..1
    /// <summary>
    /// chr_pyon_exec subtracts column 1 from a hopping character's vertical speed (gchr_object_z)
    /// on each active step, so it works as gravity for the row picked by the tens digit.
    /// </summary>
    int[][] pyon_spd_tbl = System.Array.ConvertAll(new int[10][], _ => new int[2]);		// content not in the project; sized to the indexes read: rows gchr_old_z / 10 (one digit), columns 0..1
    /**
     * バトルなしの画面でキャラを描画
     */
    void draw_chr_trans(GameLib app, int idx, int x, int y, short[] tbl, int flg, int alpha){
        int alpha_table, cut_x, cut_y;
        int[] cut = new int[4];

        // The texture path reads tbl[3] as the cut height, while the sprite path hands it to
        // IdrawImageNumCut as alpha. tbl[4] and tbl[5] are anchor offsets subtracted from x and y.
        alpha_table = tbl[3];
        cut_x = tbl[4];
        cut_y = tbl[5];

        
        if(flg == 8){
            shared_data.sprite_hanten_flg = 1;
        }

        // Image type 1 is drawn as a sprite and type 2 as a texture cut. Any other type draws
        // nothing.
        if(app.img_type_tbl[idx] == 1){
            // スプライト描画用
            IdrawImageNumCut(idx,  x - cut_x, y - cut_y, (short)tbl[0], (short)tbl[1], (short)tbl[2], alpha_table);

        } else {
            if(app.img_type_tbl[idx] == 2){
                // テクスチャ描画用を呼ぶ
                switch(flg){
                   // Maps one flag bit to a trans_mode value. A value that is not one of the
                   // listed bits, such as 0 or a mix like 3, gives mode 0 (no transform).
                   default:
                        app.trans_mode = 0;
                        break;
                     case 1:
                        app.trans_mode = 1;	// 左右反転
                        break;
                     case 2:
                        app.trans_mode = 2;	// 上下反転
                        break;
                     case 4:
                        app.trans_mode = 3;	// 左右回転
                        break;
                     case 8:
                        app.trans_mode = 4;	// 右上
                        break;
                     case 16:
                        app.trans_mode = 5;	// 左回転  0->90->180->270
                        break;
                     case 32:
                        app.trans_mode = 6;	// 右回転
                        break;
                     case 64:
                        app.trans_mode = 7;	// 180
                        break;
                }

                {
                    // Clips only for the visibility test. If the anchored position runs off the
                    // left or top edge, width or height shrinks by the overhang: set_x = -5 with w
                    // = 20 leaves w = 15. drawTex_cut still gets the unclipped position.
                    int set_x = x - cut_x;
                    int set_y = y - cut_y;
                    int w;
                    int h;
                    cut = new int[]{tbl[0], tbl[1], (w=tbl[2]), (h=tbl[3]),};
                    if(set_x < 0) {
                        w	+= set_x;
                        set_x = 0;
                    }
                    if(set_y < 0) {
                        h	+= set_y;
                        set_y = 0;
                    }
                    // Modes 1, 3, 5 and 7 swap width and height, using cut[2] as the temporary. In
                    // these modes the width inside cut becomes the clipped width instead of
                    // tbl[2].
                    if(app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7){
                        cut[2] = w;
                        w	= h;
                        h = cut[2];
                    }
                    // Nothing is drawn when no part is visible. In that case app.trans_mode keeps
                    // the value set above, because the reset happens only after a draw.
                    if(w > 0 && h > 0){
                        drawTex_cut(app, idx,  x - cut_x, y - cut_y, alpha, 0, 1, cut);
                        app.trans_mode = 0;
                    }
                }

            }
        }
        shared_data.sprite_hanten_flg = 0;
    }

    /// <summary>
    /// Uses the same table layout as draw_chr_trans but has no flip handling. The texture path
    /// always passes alpha 0 to drawTex_cut and leaves app.trans_mode as the caller set it.
    /// </summary>
    void draw_chr_tbl(GameLib app, int idx, int x, int y, short[] tbl){
        int alpha, ofx, ofy;
        int[] cut = new int[4];

        alpha = tbl[3];
        ofx = tbl[4];
        ofy = tbl[5];

        if(app.img_type_tbl[idx] == 1){
            // スプライト描画用
            IdrawImageNumCut(idx, x - ofx, y - ofy, (short)tbl[0], (short)tbl[1], (short)tbl[2], alpha);
           
        } else if(app.img_type_tbl[idx] == 2){
            // テクスチャ描画用を呼ぶ
            {
                int set_x = x - ofx;
                int set_y = y - ofy;
                int w;
                int h;
                cut = new int[]{tbl[0], tbl[1], (w=tbl[2]), (h=tbl[3]),};
                if(set_x < 0) {
                    w	+= set_x;
                    set_x = 0;
                }
                if(set_y < 0) {
                    h	+= set_y;
                    set_y = 0;
                }
                if(w > 0 && h > 0){
                    drawTex_cut(app, idx,  x - ofx, y - ofy, 0, 0, 1, cut);
                }
            }
        }
    }

    int chr_pat_get(GameLib app, int chr, int muki, int cnt){
        int pat;
        // app.image_ptn gives the pattern group for an image number, and chr_pat_get_sub then
        // narrows it to one frame for the facing and counter.
        pat = app.image_ptn[chr];

        pat = chr_pat_get_sub(app, pat, muki, cnt);

        return pat;
    }

    int chr_pat_get_sub(GameLib app, int pat, int muki, int cnt){
        // If the first lookup throws, the same call is made once more. An exception from that
        // second call goes on to the caller.
        try {
            return chr_pat_get_sub_2(app, pat, muki, cnt);
        } catch(Exception) {
            return chr_pat_get_sub_2(app, pat, muki, cnt);
        }
    }

    int chr_pat_get_sub_2(GameLib app, int pat, int muki, int cnt){
        // With bit 15 clear, pat is a row of chr_ptn_tbl and the column is muki*4 + cnt/6: muki 2
        // and cnt 13 give 8 + 2 = column 10. With bit 15 set, the low 15 bits are the pattern
        // itself and facing and counter are ignored, so 0x8005 gives 5.
        if( (pat & 0x8000) == 0){
            pat = chr_ptn_tbl[pat][muki*4 + cnt/2/3];
        }else{
            pat &= 0x7fff;
        }
        return pat;
    }

    /**
        * 透明度が入っていたら、Alpha判定を回す
        */
    void gchr_draw_chr(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy){

        // Only fully opaque, full-brightness draws outside additive mode take the plain path.
        // Additive passes set alpha_mode to 1, so even alpha 100 goes through draw_chr_alpha. Both
        // paths end in draw_chr_alpha, since draw_chr passes 100 and 100.
        if( alpha == 100 && rgb_alpha == 100 && shared_data.alpha_mode != 1) {
            // 単純描画を呼ぶ
            draw_chr(app, idx,  x, y, pat, kage, kage_ofy);
        } else {
            // alpha描画を呼ぶ
            draw_chr_alpha(app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofy);
        }
    }

    /**
     * キャラ一覧の中の一体分を描画
     */
    void gchr_disp(GameLib app, int num){
        // add_frame and ptn_num serve as tile offsets in the tiling loop and ptn_num also holds a
        // pattern number in the later branches.
        int add_frame, ptn_num, drw_x, drw_y, alpha, i, z_bake;
        int rgb_alpha = 100;
        // Set when the carrier body has been queued for the top layer, so the normal draw of it is
        // skipped.
        int child_flg = 0; // エアバイクの上に乗るプレイヤー描画
        // char_disp hands a symbol enemy in as 20000 + its slot: it stands on the 3D field as object 5000 + slot (emy_obj_make).
        if( num >= 20000 )
            return;
        // Image number 0 means the character has no picture and nothing is drawn.
        int image_num	= app.gchr_image_num[num];

        // eve中は描画しないようにする。
        if( (app.gchr_flg[num] & KEY_DIR_18) == 0 )
            if( image_num != 0 ) {
                // A character at exactly (0,0) counts as not placed and is skipped.
                if( (app.gchr_x[num] == 0 && app.gchr_y[num] == 0) )
                    return;

                // With this flag set, the character is drawn only when sysTim is odd, so it blinks
                // every other frame.
                if( (app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 ) {
                    if( (app.sysTim & 1) == 0 )
                        return;
                }
                {
                    z_bake = 0;		// Zがあるとき足元の余計な影を表示しないための物
                    // Only the low 8 bits of gchr_alpha are used as the alpha percent.
                    alpha		= app.gchr_alpha[num] & 255;
                    rgb_alpha = 100;

                    // Screen position is world position minus scroll, plus the map write offsets,
                    // minus the screen shake offsets. Height gchr_z is fixed point with 4096 per
                    // pixel, so z = 40960 lifts the sprite 10 px; gchr_ofy lifts it further.
                    drw_x = app.gchr_x[num]-app.scr_x+app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
                    drw_y = app.gchr_y[num]-app.scr_y+app.map_write_ofy	- screen_ofy;
                    drw_y -= (((int)((app.gchr_z[num])/ 4096.0f)) + app.gchr_ofy[num]);
                    // ---------- Yオフセットさせる
                    if( app.gchr_ofy_tim[num] > 0 ) {
                        app.gchr_ofy_tim[num]--;
                        if( app.gchr_ofy_tim[num] == 0 ) {
                            app.gchr_ofy[num] = 0;
                        }
                    }
                    
                    drw_x += app.gchr_ofs_x[num];
                    drw_y += app.gchr_ofs_y[num];

                    // Height in whole pixels minus 1, truncated toward zero. It is negative only
                    // below 1 px: z = 2000 gives 0 - 1 = -1, and z = 4096 gives 0. It is passed as
                    // kage_ofy, so draw_chr_alpha puts a foot shadow only under characters on the
                    // ground.
                    z_bake 	= ((int)((app.gchr_z[num])/ 4096.0f)) - 1;

                    // ブラブラ動作
                    if( app.gchr_add_pru_cnt[num] != 0 ) {
                        drw_x 	+= app.gchr_add_pru[num];
                    }
                    // キャラが目立つフラグ
                    if( (int)(app.gchr_flg[num] & 4194304) != 0 ) {	// CHR_FLG_TUYOKO
                        alpha = 10;

                        if(layer_zoom[1] >= 1.05f){
                            alpha	+= (int)(((layer_zoom[1] - 1) * 200));
                            if(alpha > 100)	alpha		= 100;
                        }
                    }
                }

                // This test comes first, so image numbers at or above KEY_DIR_ANA_ALL2 never reach
                // the KEY_DIR_ASTER branch. Whatever is left goes to the ordinary character
                // branch.
                if(image_num >= KEY_DIR_ANA_ALL2){
                    int chr_idx, pat;

                    chr_idx 	= chr_ptn_idx_tbl[image_num][1];
                    pat 	= chr_pat_get(app, image_num, app.gchr_muki[num],app.gchr_ptn_cnt[num]);

                    if( image_num >= 0 && image_num <= 0) // 草原～山岳
                    {
                        for(add_frame = 0; add_frame < app.gchr_atr_size_x[num]; add_frame+=60){
                            for(ptn_num	= 0; ptn_num < app.gchr_atr_size_y[num]; ptn_num+=60){
                                gchr_draw_chr(app, chr_idx,  drw_x + add_frame, drw_y + ptn_num, (short)pat, alpha, rgb_alpha, 0, 0);
                            }
                        }
                    } else {
                        // Any nonzero gchr_ang sets the transform directly. The branches below can
                        // override it for their images.
                        app.trans_mode = 0;
                        if(app.gchr_ang[num] != 0){
                            app.trans_mode = app.gchr_ang[num];
                        }
                        if(image_num == 0 || image_num == 0 || image_num == 67){
                            rgb_alpha = 100;
                            // Patterns 293 and 294 carry their state as brightness (70% or
                            // KEY_DIR_26). The pattern is then replaced by frame 0 of the current
                            // facing.
                            if(pat == 293){
                                rgb_alpha = 70;
                            } else if(pat == 294){
                                rgb_alpha = KEY_DIR_26;
                            }
                            pat = chr_pat_get(app, image_num, app.gchr_muki[num],0);	// 胴体の認識パターンを使う

                        } else if(image_num == 99){ // 空母
                            int shadow_idx, shadow_x, shadow_y;
                            shadow_idx = 119; // カゲ
                            shadow_x = 10;
                            shadow_y = 0;
                            if((app.gchr_z[num]/4096.0f) > 36){
                                shadow_idx = KEY_ALL_WORK_IDX;
                                shadow_x	= KEY_DIR_4;
                                shadow_y	= (int)(4);
                            }
                            // A front-facing carrier (muki 0) uses transform 4, or gchr_ang + 4
                            // when an angle is set.
                            if(app.gchr_muki[num] == 0){
                                app.trans_mode = 4;
                                if(app.gchr_ang[num] != 0){
                                    app.trans_mode = (short)(app.gchr_ang[num] +4);
                                }
                            }
                            if(app.scr_hensu[299] <= 0 && airship_top_chk(app, num)){
                                top_draw_chr_req(app, KEY_DIR_ANA_ALL3, drw_x + shadow_x, drw_y + shadow_y	+ KEY_DIR_22 + z_bake, (short)shadow_idx, 70, 100, 0, 1);
                                top_draw_chr_req(app, chr_idx, drw_x, drw_y, (short)pat, 100, 100, 0, 0);
                                child_flg = 1;
                            }else{
                                draw_ptn_sub2(app, shadow_idx, drw_x + shadow_x, drw_y + shadow_y	+ KEY_DIR_22 + z_bake, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                            }
                            chr_draw_scale_half_flg = 1;
                        } else if(image_num == 98 || image_num == 982){
                            if(app.gchr_muki[num] == 0){
                                app.trans_mode = 4;
                                if(app.gchr_ang[num] != 0){
                                    app.trans_mode = (short)(app.gchr_ang[num] +4);
                                }
                            }
                            chr_draw_scale_half_flg = 1;
                        }

                        if(child_flg == 0){
                            gchr_draw_chr(app, chr_idx, drw_x, drw_y, (short)pat, alpha, rgb_alpha, 0, 0);
                        }
                        chr_draw_scale_half_flg = 0;

                        app.trans_mode = 0;

                    }

                    // 加算回数分描画
                    if(app.gchr_blend_add_cnt[num] != 0){
                        shared_data.alpha_mode = 1;
                        app.trans_mode = 0;
                        if(app.gchr_ang[num] != 0){
                            app.trans_mode = app.gchr_ang[num];
                        }
                        for(i = 0; i < app.gchr_blend_add_cnt[num]; i++){
                            gchr_draw_chr(app, chr_idx, drw_x, drw_y, (short)pat, ((app.gchr_blend_add_num[num]*(alpha))/100),  rgb_alpha, 0, 0);
                        }
                        app.trans_mode = 0;
                        shared_data.alpha_mode = 0;
                    }

                } else if(image_num >= KEY_DIR_ASTER){
                    int add_ptn_num, map_mon_idx, tbl_idx, put_idx;
                    // put_idx selects a placed-monster record. A first value of 9999 marks an
                    // empty slot, which draws nothing.
                    put_idx = image_num - KEY_DIR_ASTER;

                    if(app.map_mon_put_dat[put_idx][0] != 9999){
                        map_mon_idx = app.map_mon_put_dat[put_idx][0];
                        // The low byte of the second value turns on mirrored drawing. The high
                        // byte picks the alpha argument 0 or 1 for draw_chr_trans. The first value
                        // is an image index, and its pattern table is map_mon_pat_tbl[index - 14].
                        add_ptn_num	= (app.map_mon_put_dat[put_idx][1] & 0xff);
                        tbl_idx = app.map_mon_put_dat[put_idx][1] & 0xff00;
                        ptn_num	= -1;
                        if(ptn_num < 0){
                            short[] tbl = app.map_mon_pat_tbl[map_mon_idx-14];

                            // A low byte of 0 draws the table plainly; any other value draws it
                            // with flag 8.
                            if(add_ptn_num == 0){
                                draw_chr_tbl(app, map_mon_idx, drw_x, drw_y, tbl);
                            } else if(tbl_idx == 0){
                                draw_chr_trans(app, map_mon_idx, drw_x, drw_y, tbl, 8, 0);
                            }else{
                                draw_chr_trans(app, map_mon_idx, drw_x, drw_y, tbl, 8, 1);
                            }
                        }else{
                            ptn_num = chr_pat_get(app, app.image_ptn[KEY_DIR_ASTER]+ ptn_num, app.gchr_muki[num], app.gchr_ptn_cnt[num]);
                            gchr_draw_chr(app, map_mon_idx,  drw_x, drw_y, (short)ptn_num,alpha, rgb_alpha, 0, 0);
                        }
                    }
                } else {
                    int chr_idx 	= chr_ptn_idx_tbl[image_num][1];
                    // A talking character faces its talk direction (gchr_talk_flg other than -1)
                    // instead of gchr_muki.
                    int dire 	= app.gchr_muki[num];
                    int kage = 0;
                    if( app.gchr_talk_flg[num] != -1 ) {
                        dire = app.gchr_talk_flg[num];
                    }
                    // A spinning character's stored facing advances 0→1→2→3→0 on every draw call,
                    // and that new facing is used.
                    if( (int)(app.gchr_flg[num] & 8388608) != 0 ) {	//CHR_FLG_ONE_SPIN
                        app.gchr_muki[num]++;
                        if( app.gchr_muki[num] > 3 ) app.gchr_muki[num]=0;
                        dire = app.gchr_muki[num];
                    }

                    ptn_num  = chr_pat_get(app, image_num, dire, app.gchr_ptn_cnt[num]);

                    // 送り先のシステムからカットシーンプレイヤー表示するようになるのでそれを書く
                    if(num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0) { // 操作プレイヤー専用 エアシップ描画中なら
                        app.trans_mode = 0;
                        if(app.scr_flg[KEY_DIR_23] == 1) { // 飛行機とかに乗ると影を表示する

                            int shadow_idx, shadow_y;
                            // The vehicle pattern comes from image 98, or image 100 while a
                            // submarine is shown. In that case an extra shadow is drawn and the
                            // vehicle rises by KEY_DIR_6. The image is always KEY_DIR_SC_UP.
                            shadow_idx	= 98;
                            shadow_y		= 0;

                            if(now_submarine_chk(app) != 0){
                                shadow_idx	= 100;		// 潜水艦表示中
                                shadow_y      	= KEY_DIR_6;	// 潜水艦なら上にはみ出る
                                draw_ptn_sub2(app, 119, drw_x + 10, drw_y + KEY_DIR_22, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                            }

                            chr_idx = KEY_DIR_SC_UP;// 12 天使
                            ptn_num	= chr_pat_get(app, shadow_idx, dire, app.gchr_ptn_cnt[num]);

                            app.trans_mode = 0;
                            // Front-facing images 1–42 and 98 use transform 4, or gchr_ang + 4
                            // when an angle is set.
                            if(dire == 0){ // 前向き
                                if(image_num >= 1 && image_num <= 42/* 42 */ || image_num == 98){
                                    app.trans_mode = 4;
                                    if(app.gchr_ang[num] != 0){ // 向きありのシステム
                                        app.trans_mode = (short)(app.gchr_ang[num] +4);
                                    }
                                }
                            }
                            chr_draw_scale_half_flg = 1;
                            // A submarine lifted at least KEY_DIR_6 goes to the top layer. Its
                            // mode argument is 0 because the half flag is set, so it flushes at
                            // half size. Anything else is drawn now, raised by air_ship_ofy and
                            // shadow_y.
                            if(shadow_idx == 100 &&  app.air_ship_ofy >= KEY_DIR_6){ // 潜水艦だったら
                                top_draw_chr_req(app, chr_idx, drw_x, drw_y - app.air_ship_ofy - shadow_y, (short)ptn_num, 100, 100, 0, chr_draw_scale_half_flg != 0 ? 0 : 2);
                            }else{
                                draw_chr(app, chr_idx, drw_x, drw_y - app.air_ship_ofy - shadow_y, (short)ptn_num, 0, 0);
                            }
                            chr_draw_scale_half_flg = 0;
                        }
                        else if(app.scr_flg[KEY_DIR_23] == 2){ // 空母で発艦中など
                            // Near the end of the switch (airship_chg_wait above 0) the carrier is
                            // drawn as an ordinary character with image 99, with a shadow and at
                            // half size.
                            if(app.airship_chg_wait > 0){ // 終わり間際だったら空母を通常表示にスイッチする
                                image_num = 99; // 空母
                                chr_idx = chr_ptn_idx_tbl[image_num][1];
                                ptn_num  = chr_pat_get(app, image_num, dire, app.gchr_ptn_cnt[num]);
                                app.trans_mode = 0;
                                if(app.gchr_ang[num] != 0){ // 向きありのシステム
                                    app.trans_mode = (short)(app.gchr_ang[num]);
                                }

                                if(dire == 0){ // 前向き
                                    if(image_num >= 1 && image_num <= 42/* 42 */ || image_num == 99){
                                        app.trans_mode = 4;
                                        if(app.gchr_ang[num] != 0){ // 向きありのシステム
                                            app.trans_mode = (short)(app.gchr_ang[num] +4);
                                        }
                                    }
                                }

                                if(image_num <= 10 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]) {
                                    if(app.gchr_image_num[num] != 1 || app.mini_map_wait == 0){
                                        ptn_num	= chr_pat_get_sub(app, app.image_ptn[image_num]+KEY_DIR_2, dire, app.gchr_ptn_cnt[num]);
                                    }
                                }

                                if(image_num >= 1 &&  image_num <= 42/* 42 */ && (app.gchr_flg[num] & 1073741824) == 0){ // KEY_ONEATR_NO_BLACK  歩いてない招待)
                                    kage = 1;
                                }

                                chr_draw_scale_half_flg = 1;
                                gchr_draw_chr(app, chr_idx, drw_x, drw_y, (short)ptn_num, alpha, rgb_alpha, kage, z_bake);
                                app.trans_mode = 0;
                                chr_draw_scale_half_flg = 0;
                            }else{
                                int shadow_idx2, shadow_x2, shadow_y2;
                                // Once the ship is raised more than KEY_DIR_22, the shadow
                                // switches to the other image with offsets KEY_DIR_4 and 4.
                                shadow_x2 = 10;
                                shadow_y2 = 0;
                                shadow_idx2 = 119;
                                if(app.air_ship_ofy > KEY_DIR_22){
                                    shadow_idx2 = KEY_ALL_WORK_IDX;
                                    shadow_x2 = KEY_DIR_4;
                                    shadow_y2 = 4;
                                }

                                int ship_num	= 99; // 空母
                                chr_idx = KEY_DIR_SC_UP; // 12 天使
                                ptn_num	= chr_pat_get(app, ship_num, dire, app.gchr_ptn_cnt[num]);
                                if(dire == 0){ // 前向き
                                    if(image_num >= 1 && image_num <= 42/* 42 */ || image_num == 99){
                                        app.trans_mode = 4;
                                        if(app.gchr_ang[num] != 0){ // 向きありのシステム
                                            app.trans_mode = (short)(app.gchr_ang[num] +4); // 天使1がいるから+4する
                                        }
                                    }
                                }
                                // While scr_flg[121] is set, the ship is drawn at alpha 60.
                                if(app.scr_flg[121] != 0) { // 艦載機中
                                    alpha = 60;
                                }
                                chr_draw_scale_half_flg = 1;
                                // With airship_top_chk passing, shadow and ship are queued for the
                                // top layer. Otherwise both are drawn now, the ship raised by
                                // air_ship_ofy.
                                if(airship_top_chk(app, num)){
                                    top_draw_chr_req(app, KEY_DIR_ANA_ALL3, drw_x + shadow_x2, drw_y + shadow_y2	+ KEY_DIR_22, (short)shadow_idx2, 70, 100, 0, 1);

                                    top_draw_chr_req(app, chr_idx, drw_x, drw_y - app.air_ship_ofy, (short)ptn_num,alpha, 100, 0, chr_draw_scale_half_flg != 0 ? 0 : 2);
                                }else{
                                    draw_ptn_sub2(app, shadow_idx2, drw_x + shadow_x2, drw_y + shadow_y2 + KEY_DIR_22, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);

                                    gchr_draw_chr(app, chr_idx, drw_x, drw_y - app.air_ship_ofy, (short)ptn_num, alpha,rgb_alpha, 0, 0);
                                    chr_draw_scale_half_flg = 0;
                                }
                                chr_draw_scale_half_flg = 0;
                            }

                        }
                        app.trans_mode = 0;
                    } else {		// NPCとかのキャラの処理
                        int set_image_num = image_num;
                        chr_idx 	= chr_ptn_idx_tbl[image_num][1];
                        ptn_num	= chr_pat_get(app, image_num, dire, app.gchr_ptn_cnt[num]);
                        app.trans_mode = 0;
                        // Any nonzero gchr_ang sets the transform. Front-facing images 1–42, 98
                        // and 99 override it with 4 or gchr_ang + 4.
                        if(app.gchr_ang[num] != 0){ // 向きありのシステム
                            app.trans_mode = app.gchr_ang[num];
                        }
                        if(dire == 0){ // 前向き
                            if(image_num >= 1 && image_num <= 42/* 42 */ || (image_num == 99 || image_num == 98)){
                                app.trans_mode = 4;
                                if(app.gchr_ang[num] != 0){ // 向きありのシステム
                                    app.trans_mode = (short)(app.gchr_ang[num] +4); // 天使1がいるから+4する
                                }
                            }
                        }

                        // Images up to 10 standing exactly on their target point use the group
                        // image_ptn + KEY_DIR_2 instead of the walking group. Image 1 keeps the
                        // walking group while mini_map_wait is nonzero. The raw group number still
                        // passes the bit 15 test in chr_pat_get_sub_2.
                        if(image_num <= 10 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]) {
                            if(app.gchr_image_num[num] != 1 || app.mini_map_wait == 0){
                                ptn_num	= chr_pat_get_sub(app, app.image_ptn[image_num]+KEY_DIR_2, dire, app.gchr_ptn_cnt[num]);
                            }
                        }

                        // Images 1–42, other than KEY_DIR_SC_UP and without bit 30, ask for a foot
                        // shadow. z_bake then limits it to characters on the ground.
                        if(image_num >= 1 &&  image_num <= 42/* 42 */ && image_num != KEY_DIR_SC_UP && (app.gchr_flg[num] & 1073741824) == 0){ // KEY_ONEATR_NO_BLACK  歩いてない招待)
                            kage = 1;
                        }

                        chr_draw_scale_half_flg = 1;
                        {
                            // Only the player is dimmed to 60 while scr_flg[121] is set; other
                            // characters keep their alpha.
                            if(num == app.plyIdx && app.scr_flg[121] != 0) { // プレイヤー側なら艦載機中，向こう側なら普通に表示
                                alpha = 60;
                            }
                            gchr_draw_chr(app, chr_idx, drw_x, drw_y, (short)ptn_num, alpha, rgb_alpha, kage, z_bake);

                            if(app.gchr_blend_add_cnt[num] != 0){
                                // 加算回数分描画
                                shared_data.alpha_mode = 1;

                                for(i = 0; i < app.gchr_blend_add_cnt[num]; i++){
                                    gchr_draw_chr(app, chr_idx, drw_x, drw_y, (short)ptn_num, ((app.gchr_blend_add_num[num]*alpha)/100),  rgb_alpha, 0, 0);
                                }
                                shared_data.alpha_mode = 0;
                            }
                        }
                        // The transform and half size are cleared so that later draws this frame
                        // start from defaults.
                        app.trans_mode = 0;
                        chr_draw_scale_half_flg = 0;
                    }
                }
            }
    }

    /**
     * カウンタを進める 上下移動とか 上下移動するのはプレイヤーと愛犬とか限定物っぽい
     */
    void gchr_cnt_ctrl(GameLib app, int num){
        // eveコマンド中はカウントアップしないようにする
        if( (int)(app.gchr_flg[num] & KEY_DIR_18) == 0 /*CHR_FLG_EVE_MOVE*/ )
            // ゲームフレーム分カウンタを更新する
            gchr_ptn_add(app, num, 1);
    }

    /**
     * ダミー
     */
    void gchr_ptn_add(GameLib app, int num, int add){
    }

    /**
        * 吹き出しの管理
        */
    void fukidasi_ctrl(GameLib app, int mode){
        // Works over the 200 balloon slots. Mode -1 clears every slot, and any other mode clears
        // the slots whose mode equals it, so mode 100 also clears slots with mode 100. Only a call
        // with mode 100 ages the other active slots.
        for(int i = 0; i < 200; i ++){
            if(app.gchr_fuk_mode[i] == (sbyte)mode || mode == -1){
                app.gchr_fuk[i] = -1;
                app.gchr_fuk_move_cnt[i] = 0;
                app.gchr_fuk_life_time[i] = 0;
            } else if(mode == 100){
                if(app.gchr_fuk[i] != -1 && app.gchr_fuk_mode[i] < 100){
                    // A slot's mode is a countdown. Modes -2, -3 and -4 (low bytes 254, 253, and
                    // -4) are held and never count down. A mode of 3 is cleared on the fourth
                    // aging call: 3→2→1→0→-1.
                    if((short)(app.gchr_fuk_mode[i] & 255) != 254 && (short)(app.gchr_fuk_mode[i] & 255) != 253 && app.gchr_fuk_mode[i] != -4){
                        app.gchr_fuk_mode[i]--;
                        if(app.gchr_fuk_mode[i] < 0){
                            app.gchr_fuk_mode[i] = -1;
                            app.gchr_fuk[i] = -1;
                            app.gchr_fuk_life_time[i] = 0;
                        }
                    }
                    // The finger-pointer counter and the lifetime also tick down here. When the
                    // lifetime reaches 0 the slot is cleared, even for held modes.
                    if(app.gchr_fuk_move_cnt[i] > 0){
                        app.gchr_fuk_move_cnt[i]--;
                    }
                    if(app.gchr_fuk_life_time[i] > 0){
                        app.gchr_fuk_life_time[i]--;
                        if(app.gchr_fuk_life_time[i] == 0){
                            app.gchr_fuk_mode[i] = -1;
                            app.gchr_fuk[i] = -1;
                        }
                    }

                }
            }
        }
    }

    /**
        * 吹き出しの描画
        */
    void fukidasi_draw(GameLib app){
        int wk4, i, offset_y, b, c, w;
        int[] wkOfsY = new int[]{0, 0, 0, 0};

        // Holds the X and Y offsets subtracted from the position for each wing pattern 87 + c.
        int[][] hane2 	= new int[][]{
            new int[]{ 0,  0},	// 下
            new int[]{ 0,  0},	// 上
            new int[]{ 0,  4},	// 左
            new int[]{ 0,  0},	// 右
            new int[]{ 0,  0},	//
        };

        // c is read from this table. With every entry 0, the wing is pattern 87 and hane2[0] adds
        // no offset.
        int[] hanenin = new int[]{0, 0, 0, 0};


        // Runs from the last character to the first, so lower-numbered characters' balloons are
        // drawn later.
        for(i = app.eveChrCnt -1; i >= 0; i--){
            if(gchr_chk_life(app, i)) {
                // Only live characters that are on screen and not in scripted movement (bit 32)
                // get a balloon or pointer.
                if( chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0) && (app.gchr_flg[i] & 32/*KEY_ONEATR_EVEMOVEING = 32*/) == 0) {

                    if(app.gchr_image_num[i] != 0){	// システムが自然キャラじゃないか？

                        int fuk = check_up_ptn(app, i);	// 表示すべきパターン番号を取りだす

                        if(fuk != -1){

                            // The balloon anchor is 4 px left of the character's screen X. Y uses
                            // the same scroll and height as gchr_disp, but without gchr_ofy or the
                            // display offsets.
                            wk4 = app.gchr_x[i]-app.scr_x+app.map_write_ofx + app.map_stop_err_ofx - screen_ofx - 4;
                            offset_y = app.gchr_y[i]-app.scr_y+app.map_write_ofy - screen_ofy;
                            offset_y -= (int)((float)(app.gchr_z[i])/4096.0f);

                            // Moves the balloon by half the character's pattern height. A half of
                            // 60 or more raises it by half - 60; a smaller half raises it by half
                            // - 30. Height 140 gives 70 and raises 10; height 40 gives 20 and
                            // lowers 10. Any exception leaves the position unchanged.
                            try
                            {
                                // 吹き出しのy軸をチップサイズの縦幅の半分の値から引く
                                int idx = app.gchr_image_num[i];//チップ
                                int pat = chr_pat_get(app, idx, app.gchr_muki[i], 0);
                                pat *= 6;
                                int wk5 = chr_ptn[pat + 3];
                                wk5 /= 2;

                                    if (wk5 >= 60) { offset_y -=wk5 - 60; }
                                    else { offset_y -= wk5 - 30; }
                            }
                            catch(Exception)
                            {
                            }


                            b = 0;
                            // Balloons 1–15 draw a wing and then the body; 16 and up draw the body
                            // alone. Both sit 60 px above the adjusted position.
                            if(fuk < 16){
                                // 吹き出しの羽
                                c=hanenin[app.sysTim/4%2];
                                w = offset_y - 60 - b;

                                draw_ptn(app, 87+c, wk4-hane2[c][0], w-hane2[c][1]); // 上の部分 明度が高いパス
                                // fuk is used with a base of 1 (fuk - 1). An animated balloon
                                // shows column 0 on ticks 0–3 and column 1 on ticks 4–7.
                                c=hukidasi_ptn_tbl[fuk-1, 0];
                                if(hukidasi_ptn_tbl[fuk-1, 1] != -1) {
                                    c=hukidasi_ptn_tbl[fuk-1, app.sysTim/4%2];
                                }
                                draw_ptn(app, c, wk4+1, w); // 吹き出し本体 明度低い
                            } else {
                                c=hukidasi_ptn_tbl[fuk-1, 0];
                                if(hukidasi_ptn_tbl[fuk-1, 1] != -1){
                                    c=hukidasi_ptn_tbl[fuk-1, app.sysTim/4%2];
                                }
                                w = offset_y - 60 - b;
                                draw_ptn(app, c, wk4+1, w+0);		// テキストシステム
                            }
                        }

                    }
                    // おた指示が出ているシステムか？
                    if((app.gchr_flg[i] & 2097152) != 0){
                        if(!Scr_lock_chk(app) && app.scr_msg_wait == 0){ // シナリオシステムがロック状態で入ってこないし描画されなくなる

                            int mc;
                            int mc2 = app.gchr_muki[app.plyIdx];
                            if(mc2 == 3){
                                mc2 = 1;
                            }else if(mc2 == 1){
                                mc2 = 3;
                            }else if(mc2 == 0){
                                mc2 = 2;
                            }else if(mc2 == 2){
                                mc2 = 0;
                            }
                            mc = 90;
                            if(get_distance(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[i], app.gchr_y[i]) < mc){ // キャラから画面サイズの一定距離以内

                                // On approach the counter starts at KEY_DIR_SC_UP and counts down
                                // once per draw. At 0 it becomes -1, the steady pointer state.
                                // Walking out of range resets it to 0.
                                if(app.gchr_fuk_move_cnt[i] == 0){ // 指の動作の最初の時
                                    app.gchr_fuk_move_cnt[i] = KEY_DIR_SC_UP;
                                } else if(app.gchr_fuk_move_cnt[i] > 0){
                                    app.gchr_fuk_move_cnt[i]--;
                                    if(app.gchr_fuk_move_cnt[i] == 0){
                                        app.gchr_fuk_move_cnt[i] = -1; // 指表示
                                    }
                                }
                                {
                                    int d100;
                                    wk4 = app.gchr_x[i]-app.scr_x+app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
                                    offset_y = app.gchr_y[i]-app.scr_y+app.map_write_ofy - screen_ofy;
                                    offset_y -= (int)((float)(app.gchr_z[i])/4096.0f);

                                    d100 = 0;

                                    d100 = 0;
                                    if(app.gchr_fuk_move_cnt[i] > 0){
                                        // While counting down, the frame comes from wkOfsY by
                                        // counter/4 mod 4. In the steady state it follows sysTim
                                        // every 4 ticks.
                                        c = wkOfsY[3-app.gchr_fuk_move_cnt[i]/4%4];
                                        if(c+87 != 89){
                                            d100 = 1;
                                            draw_ptn(app, 87+c, wk4-hane2[c][0], offset_y-60-hane2[c][1]);
                                        }
                                    } else {
                                        c=hanenin[app.sysTim/4%2];
                                        if(c+87 != 89){
                                            d100 = 1;
                                            draw_ptn(app, 87+c, wk4-hane2[c][0], offset_y-60-hane2[c][1]);
                                        }
                                    }
                                    // Pattern 89 is drawn over the wing when a wing with c = 0 was
                                    // drawn.
                                    if(d100 != 0 && c == 0){
                                        draw_ptn(app, 89, wk4, offset_y-60); // 指のパターン治す
                                    }
                                }
                            } else {
                                app.gchr_fuk_move_cnt[i] = 0;
                            }
                        }
                    }
                }
            }
        }
    }


    /**
     * 吹き出しの描画ptn決定
     */
    int check_up_ptn(GameLib app, int chr_num){
        int fuk = -1;
        // A negative index returns -1, which means no balloon.
        if(chr_num >= 0){
            if(app.gchr_eve[chr_num] != 0){
                // An event character's balloon is stored in script variable 602 + event - 1, so
                // event 3 reads scr_hensu[604]. A value of 0 means none, and scr_flg[178]
                // suppresses it.
                fuk  =  app.scr_hensu[602 + app.gchr_eve[chr_num]-1];
                if(fuk == 0) {
                    fuk = -1;
                }
                if(app.scr_flg[178] != 0) { // 初回スタート時だけは吹き出しを出さないで
                    fuk = -1;
                }
            }

            // A slot set by fukidasi_ctrl's owner (not -1) replaces the event balloon, even while
            // scr_flg[178] is set.
            if(app.gchr_fuk[chr_num] != -1){
                fuk = app.gchr_fuk[chr_num];
            }
        }
        return fuk;
    }

    //移動時間からの速度逆算
    float move_time_3d_calc(float frame){
        // Turns a move time in frames into a per-frame speed. The frame count is clamped to at
        // most 14, reduced by 3 and kept at least 1. Speed is 10 / frames * 0.144 + 0.001: 8
        // frames gives 5 and 0.289, 14 gives 11 and about 0.1319, and 4 or less gives 1.441.
        if(frame > 14) {
            frame = 14;
        }
        frame -= 3;
        if(frame <= 1) {
            frame = 1;
        }
        frame = 10/frame;
        frame = (frame*0.144f)+0.001f;
        return frame;
    }
    /**
        * 飛んでくるぴょんぴょん動作
        */
    int chr_pyon_exec(GameLib app, int num){
        int a, j, ret_no = 0;

        if(app.gchr_old_z[num] != 0){
            // gchr_old_z packs the gravity row in the tens digit and the bounces left in the units
            // digit: 23 means row 2 with 3 bounces.
            int work = app.gchr_old_z[num]/10;
            int jump = app.gchr_old_z[num]%10;
            j = 0;
            // Physics runs only on calls that start with the delay counter at 0. The counter wraps
            // at gchr_rot_add_frame, so a value of 3 steps every third call; 1 or less steps every
            // call.
            if(app.gchr_rot_add_frame_add[num] == 0) {
                j = 1;
            }
            app.gchr_rot_add_frame_add[num]++;
            // ディレイ
            if(app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num]){
                app.gchr_rot_add_frame_add[num] = 0;
            }

            if(j != 0){
                // gchr_bef_z spins the facing on each step. A value of 1 turns it backward and any
                // other nonzero value turns it forward, and & 3 keeps it within 0–3.
                if(app.gchr_bef_z[num] != 0){
                    a = 1;
                    if(app.gchr_bef_z[num] == 1) {
                        a = -1;
                    }
                    app.gchr_muki[num] += (sbyte)a;
                    app.gchr_muki[num] &= 3;
                }
                // gchr_object_z is the vertical speed: gravity from the table is taken off it,
                // then it is added to the height.
                app.gchr_object_z[num] -= pyon_spd_tbl[work][1];
                app.gchr_z[num] += app.gchr_object_z[num];

                // On landing the height is set to 0 and one bounce is used up. Any bounces left
                // relaunch with gchr_make_z, so 23 becomes 22. The last bounce sets the packed
                // state to 0, which stops the hop.
                if(app.gchr_z[num] <= 0){
                    app.gchr_z[num] = 0;
                    jump -= 1;
                    if(jump > 0){
                        app.gchr_object_z[num] = app.gchr_make_z[num];
                    }else{
                        work = jump = 0;
                        app.gchr_rot_add_frame_add[num] = 0;
                    }
                    app.gchr_old_z[num] = work *10 + jump;
                }
            }
            ret_no = 1;
        } else if(app.gchr_add_z[num] != 0){
            a = app.gchr_add_z[num]-app.gchr_add_zspd[num];
            j = app.gchr_add_zspd[num];
            if(j > 0 && a < 0){
                j = app.gchr_add_z[num];
                a = 0;
            }else if(j < 0 && a > 0){
                j = app.gchr_add_z[num];
                a = 0;
            }
            app.gchr_z[num] += j;
            app.gchr_add_z[num] = a;

            ret_no = 1;
        }
        return ret_no;
    }

    // 上層(マップと全キャラの上)に描くキャラの要求: top_draw_chr_req が積み、cock_disp の最初に
    // top_draw_chr_flush が描く。gchr_disp は1キャラにつき影と本体の2件まで積むので、16件で足りる。
    int top_chr_req_cnt;
    /// <summary>
    /// Each request is a new nine-int record read by position: image, x, y, pattern, alpha,
    /// brightness, kage, mode, and app.trans_mode at the time of the request.
    /// </summary>
    int[][] top_chr_req = new int[16][];

    /**
     * キャラを描画 (chr_ptn のパターン、アルファ・明るさ 100)
     */
    void draw_chr(GameLib app, int idx, int x, int y, short pat, int kage, int kage_ofy){
        // Draws at full alpha and full brightness through the same path as alpha drawing.
        draw_chr_alpha(app, idx, x, y, pat, 100, 100, kage, kage_ofy);
    }

    /**
     * キャラを描画: chr_ptn[pat*6..] = u, v, w, h, 基準点 x, y (fukidasi_draw reads [3] as the
     * height). alpha and rgb_alpha are percent; app.trans_mode turns or mirrors the image and
     * chr_draw_scale_half_flg draws it at half size. kage puts the ground shadow (pattern 119,
     * "カゲ" in gchr_disp) under the feet; kage_ofy is the height above ground minus 1, so a lifted
     * character (0 or more) casts none.
     */
    void draw_chr_alpha(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy){
        // Pattern 5 reads chr_ptn[30..35]. At half size a width of 40 becomes 20, and the anchor
        // offsets are halved too, so the sprite stays centred on the same point.
        int pd = pat * 6;
        int scale = (chr_draw_scale_half_flg != 0) ? 50 : 100;
        int w, h, dx, dy;
        float b;

        // An out-of-range pattern or image index draws nothing, including the shadow.
        if(chr_ptn == null || pd < 0 || pd + 5 >= chr_ptn.Length) return;
        if(idx < 0 || idx >= shared_data.all_img.Length) return;
        w = chr_ptn[pd + 2] * scale / 100;
        h = chr_ptn[pd + 3] * scale / 100;
        dx = x - chr_ptn[pd + 4] * scale / 100;
        dy = y - chr_ptn[pd + 5] * scale / 100;

        // The shadow is centred under the sprite, with its middle on the sprite's bottom edge. Its
        // alpha is 70% of the character's: alpha 50 gives 35.
        if(kage != 0 && kage_ofy < 0){
            draw_ptn_sub2(app, 119, dx + (w - get_ptn_width(app, 119)) / 2, dy + h - get_ptn_height(app, 119) / 2,
                          100, 100, 0, 70 * alpha / 100, 100, 0, 0, 0, 0, 0, 0);
        }
        // rgb_alpha becomes a gray tint that darkens the image: 70 gives 0.7. Transparency is
        // passed on its own as alpha.
        b = rgb_alpha / 100.0f;
        tex_trans_draw(app, shared_data.all_img[idx], dx, dy, chr_ptn[pd], chr_ptn[pd + 1], chr_ptn[pd + 2], chr_ptn[pd + 3],
                       scale / 100.0f, alpha, new Color(b, b, b, 1.0f));
    }

    /**
     * 上層に描くキャラを要求 (gchr_disp: 高く飛ぶ乗り物と潜水艦). mode 1 is a shadow: pat is a
     * pattern of the system images drawn like draw_ptn_sub2 (idx, kage unused); mode 0 and 2 are
     * character patterns, 0 at half size (gchr_disp passes 0 while chr_draw_scale_half_flg is set).
     * app.trans_mode is kept with the request.
     */
    void top_draw_chr_req(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int mode){
        // While the queue is full, further requests are dropped until a flush resets the count.
        if(top_chr_req_cnt >= top_chr_req.Length) return;
        top_chr_req[top_chr_req_cnt++] = new int[]{ idx, x, y, pat, alpha, rgb_alpha, kage, mode, app.trans_mode };
    }

    /// <summary>
    /// Draws the queued requests in the order they were made, then empties the queue.
    /// </summary>
    void top_draw_chr_flush(GameLib app){
        int i;
        // Each request overwrites the transform and the half-size flag, so the caller's values are
        // saved here and restored at the end.
        short trans_bk = app.trans_mode;
        int half_bk = chr_draw_scale_half_flg;

        for(i = 0; i < top_chr_req_cnt; i++){
            int[] r = top_chr_req[i];
            // Mode 1 draws a system pattern. The request's alpha goes in the same slot where
            // gchr_disp passes 70 for shadows.
            if(r[7] == 1){
                draw_ptn_sub2(app, r[3], r[1], r[2], 100, 100, 0, r[4], r[5], 0, 0, 0, 0, 0, 0);
            }else{
                app.trans_mode = (short)r[8];
                // Mode 0 draws at half size and mode 2 at full size. kage_ofy is 0, so no foot
                // shadow is drawn even when kage is set.
                chr_draw_scale_half_flg = (r[7] == 0) ? 1 : 0;
                draw_chr_alpha(app, r[0], r[1], r[2], (short)r[3], r[4], r[5], r[6], 0);
            }
        }
        // Only the count is reset. The old records stay in the array until later requests
        // overwrite them.
        top_chr_req_cnt = 0;
        app.trans_mode = trans_bk;
        chr_draw_scale_half_flg = half_bk;
    }
}
