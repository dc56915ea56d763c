/*
 * Draws image patterns and decimal numbers, packs multi-word values and bit flags into short and
 * sbyte arrays, and provides the play clock, a seeded random generator, distance and angle
 * helpers, flag ranges and the reset of per-map character state. Pattern draws pass through the
 * draw_ptn family down to IdrawImageNumCut, SprReqSub, drawTex3D_img or spr_req_core, chosen by
 * the image type in img_type_tbl. The number drawers split a value into decimal digits and draw
 * them right to left starting at psX. The packing helpers keep the lowest word or byte at the
 * first index, so a value must be read back with the same width and index order it was written
 * with. gchr_init clears the state on app and calls kakoi_init and the other reset helpers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Xml.Serialization;
using Random = System.Random;

public partial class gameSystem {
  /// <summary>
  /// Reset to 0 by gchr_init.
  /// </summary>
  int itemNumTbxTblMax;



  short[] map_bgm_tbl = new short[100];		// content not in the project; sized to the indexes read: index a map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl))

  int[] ptn_top_tbl = new int[4];		// content not in the project; sized to the indexes read: img_no / col 0..3 (as ptn_top_tbl_s)
  int[,] num_size_tbl = new int[4, 2];		// content not in the project; sized to the indexes read: img_no 0..3, columns 0..1

  int[] ptn_top_tbl_s = new int[4];		// content not in the project; sized to the indexes read: img_no 0..3
  int[] ptn_col_tbl = new int[4];		// content not in the project; sized to the indexes read: col 0..3 (as ptn_top_tbl)
  // The large (full-width) digits ０..９ that draw_kazu_str_sub mode 1 and get_str_large_num draw;
  // gameSystem_sub.cs turns the same characters (0xff10 + n) back into '0'..'9'.
  string[] num_str_large = { "\uff10", "\uff11", "\uff12", "\uff13", "\uff14", "\uff15", "\uff16", "\uff17", "\uff18", "\uff19" };

  /// <summary>
  /// Static, so every gameSystem instance shares it; gchr_init puts it back to 0.
  /// </summary>
  static int gchr_tbox_flg = 0;	// 宝箱ウインドウが開いているか

  /// <summary>
  /// Image type 1 is cut directly with the four all_ptn values of the pattern. Type 2 goes through
  /// drawTex3D_img with a trans_mode picked from flg. Any other type draws nothing.
  /// </summary>
  void draw_ptn_trans(GameLib app, int ptn, int x, int y, int flg, int alpha) {
    if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
      // all_ptn holds four ints per pattern, so pattern 5 starts at entry 20.
      int pd = ptn * 4;
      IdrawImageNumCut(app.all_idx[ptn],	// イメージIndex
			x, y,	//　表示座標
			app.all_ptn[pd],		// 処理READ 切り出しPattern
			app.all_ptn[pd + 1],		// 横座標
			app.all_ptn[pd + 2],		// 幅
			app.all_ptn[pd + 3]);	// 高さ
    } else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
      // flg must be a single bit: 1, 2, 4 … 64 map to trans_mode 1..7. Any other value, including
      // combined bits such as 3, gives 0. draw_ptn_img_scale reads the same mode numbers as
      // rotations and mirroring.
      switch(flg) {
      case 1:	app.trans_mode = 1;	break;
      case 2:	app.trans_mode = 2;	break;
      case 4:	app.trans_mode = 3;	break;
      case 8:	app.trans_mode = 4;	break;
      case 16:	app.trans_mode = 5;	break;
      case 32:	app.trans_mode = 6;	break;
      case 64:	app.trans_mode = 7;	break;
      default:	app.trans_mode = 0;	break;
      }
      drawTex3D_img(app,
		    app.all_idx[ptn],	// イメージIndex
		    ptn,	//　パターン番号
		    x, y,	//　表示座標
		    0, alpha, 100);
      // trans_mode lives on app, so it is set back to 0 here and later draws start from mode 0.
      app.trans_mode = 0;
    }
  }
  /// <summary>
  /// Same as draw_ptn_trans, except the caller gives the image index instead of it coming from
  /// all_idx[ptn]. Type 2 is drawn with no flag, alpha argument 0 and scale 100.
  /// </summary>
  void draw_ptn_img(GameLib app, int ptn, int x, int y, int img) {
    if (app.img_type_tbl[img] == 1) {
      int pd = ptn * 4;
      IdrawImageNumCut(img,	// イメージIndex
			x, y,	//　表示座標
			app.all_ptn[pd],		// 処理READ 切り出しPattern
			app.all_ptn[pd + 1],		// 横座標
			app.all_ptn[pd + 2],		// 幅
			app.all_ptn[pd + 3]);	// 高さ
    } else if (app.img_type_tbl[img] == 2) {
      drawTex3D_img(app,
		    img,	// イメージIndex
		    ptn,	//　パターン番号
		    x, y,	//　表示座標
		    0, 0,
		    100);
    }
  }
  /// <summary>
  /// For type 1, app.trans_mode becomes a rotation (hanten) plus the shared sprite_hanten_flg
  /// mirror flag. flg 2 or 4 becomes SprReqSub's reverse value 4096 or 8192. Type 2 passes flg and
  /// scale straight to drawTex3D_img.
  /// </summary>
  void draw_ptn_img_scale(GameLib app, int ptn, int x, int y, int img, int scale, int flg) {
    if (app.img_type_tbl[img] == 1) {
      int pd = ptn * 4;

      int hanten = 0;
      // Example: mode 6 gives rotation 180 with the mirror flag set. Mode 0, or any value above 7,
      // leaves both at 0.
      switch(app.trans_mode) {
      case 1:
	hanten = 90;
	break;
      case 2:
	hanten = 180;
	break;
      case 3:
	hanten = 270;
	break;
      case 4:
	shared_data.sprite_hanten_flg = 1;
	break;
      case 5:
	shared_data.sprite_hanten_flg = 1;
	hanten = 90;
	break;
      case 6:
	shared_data.sprite_hanten_flg = 1;
	hanten = 180;
	break;
      case 7:
	shared_data.sprite_hanten_flg = 1;
	hanten = 270;
	break;
      }
      int reverse = 0;	// flip
      if (flg == 2) {
	reverse = 4096;
      } else if (flg == 4) {
	reverse = 8192;
      }
      SprReqSub(shared_data.all_img[img],
		x, y,	//　表示座標
		app.all_ptn[pd],		// 処理READ 切り出しPattern
		app.all_ptn[pd + 1],		// 横座標
		app.all_ptn[pd + 2],		// 幅
		app.all_ptn[pd + 3],	// 高さ
		0, 0,
		scale,
		scale,
		hanten,
		-1,	// mono
		reverse,
		100,	// bri
		100);	// rgb
      // The mirror flag is shared through shared_data, so it is cleared right after this request
      // and does not carry over to the next sprite.
      shared_data.sprite_hanten_flg = 0;
    } else if (app.img_type_tbl[img] == 2) {
      drawTex3D_img(app,
		    img,	// イメージIndex
		    ptn,	//　パターン番号
		    x, y,	//　表示座標
		    0, flg, scale);
    }
  }

  // Pattern ptn of the system images (all_ptn holds u, v, w, h per pattern, all_idx its image) at
  // x, y. draw_ptn goes through draw_ptn_trans; the others take scale, alpha and colour.
  void draw_ptn(GameLib app, int ptn, int x, int y) {
    draw_ptn_trans(app, ptn, x, y, 0, 100);
  }

  // Scale in percent; the last argument counts tenths of transparency (0 opaque, 5 the
  // half-transparent digits of draw_kazu_img_sub).
  void draw_ptn_sub(GameLib app, int ptn, int x, int y, int sx, int sy, int alpha_lv) {
    // alpha_lv 5 gives alpha 100 - 50 = 50; brightness stays at 100.
    draw_ptn_sub2(app, ptn, x, y, sx, sy, 0, 100 - alpha_lv * 10, 100);
  }

  // draw_ptn_sub tinted with rgb (0xRRGGBB).
  void draw_ptn_sub_rgb(GameLib app, int ptn, int x, int y, int sx, int sy, int alpha_lv, int rgb) {
    // Each byte of rgb becomes a 0..1 channel; 0xff8000 gives red 1, green 128/255 (about 0.5),
    // blue 0.
    Color col = new Color((rgb >> 16 & 0xff) / 255.0f, (rgb >> 8 & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, 1.0f);
    draw_ptn_col(app, ptn, x, y, sx / 100.0f, sy / 100.0f, 0, 100 - alpha_lv * 10, col, 0, 0, 0, 0, 0);
  }

  void draw_ptn_sub2(GameLib app, int ptn, int x, int y, int sx, int sy, int flg, int alpha, int rgb_alpha) {
    // Short form with no cut offsets and no rotation.
    draw_ptn_sub2(app, ptn, x, y, sx, sy, flg, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
  }

  // (ptn, x, y, scale x %, scale y %, flag, alpha %, brightness %, u, v, w, h offsets of the cut,
  // rotation, rotation). The flag is SprReqSub's; the cut offsets widen or move the cut
  // (gameSystem.MenuCommon.cs widens a portrait by ofs_w about its centre); the two rotations add up
  // (gameSystem.BattleCockpit.cs turns its pointer by 270).
  void draw_ptn_sub2(GameLib app, int ptn, int x, int y, int sx, int sy, int flg, int alpha, int rgb_alpha,
		     int u_ofs, int v_ofs, int w_ofs, int h_ofs, int rot, int rot2) {
    draw_ptn_sub2f(app, ptn, x, y, sx / 100.0f, sy / 100.0f, flg, alpha, rgb_alpha, u_ofs, v_ofs, w_ofs, h_ofs, rot, rot2);
  }

  // draw_ptn_sub2 with scale factors (1 = same size).
  void draw_ptn_sub2f(GameLib app, int ptn, int x, int y, float sx, float sy, int flg, int alpha, int rgb_alpha,
		      int u_ofs, int v_ofs, int w_ofs, int h_ofs, int rot, int rot2) {
    // rgb_alpha becomes an equal grey tint on all three channels; 50 multiplies by 0.5.
    float b = rgb_alpha / 100.0f;
    draw_ptn_col(app, ptn, x, y, sx, sy, flg, alpha, new Color(b, b, b, 1.0f), u_ofs, v_ofs, w_ofs, h_ofs, rot + rot2);
  }

  /// <summary>
  /// The lowest-level pattern draw. It checks the pattern index, the pattern's size and its image
  /// index, then passes the offset cut to spr_req_core. It returns without drawing if any check
  /// fails.
  /// </summary>
  void draw_ptn_col(GameLib app, int ptn, int x, int y, float sx, float sy, int flg, int alpha, Color col,
		    int u_ofs, int v_ofs, int w_ofs, int h_ofs, int rot) {
    int pd = ptn * 4;
    int img;

    // pd + 3 must lie inside all_ptn so all four values of the pattern exist; pattern 10 needs at
    // least 44 entries.
    if (ptn < 0 || pd + 3 >= app.all_ptn.Length || ptn >= app.all_idx.Length) return;
    // A pattern without size is not loaded; a size of 0 would take the whole texture.
    if (app.all_ptn[pd + 2] <= 0 || app.all_ptn[pd + 3] <= 0) return;
    img = app.all_idx[ptn];
    // The image index taken from all_idx must also index shared_data.all_img.
    if (img < 0 || img >= shared_data.all_img.Length) return;
    // Offsets are added to the stored cut: a stored u of 16 with u_ofs -4 cuts from 12. The
    // rotation is applied once as rot.
    spr_req_core(shared_data.all_img[img], x, y,
		 app.all_ptn[pd] + u_ofs, app.all_ptn[pd + 1] + v_ofs,
		 app.all_ptn[pd + 2] + w_ofs, app.all_ptn[pd + 3] + h_ofs,
		 0, rot, sx, sy, 0, flg, alpha, col);
  }

  /// <summary>
  /// Colour 0 and image 0, drawn through draw_kazu_img at scale 100.
  /// </summary>
  void draw_kazu(GameLib app, long data, int zketa, int psX, int psY) {
    draw_kazu_img(app, data, zketa, psX, psY, 0,
		  0);
  }

  /// <summary>
  /// Draws the digits of data lowest first, starting at psX and moving left; each digit is pattern
  /// ptn_top_tbl[col] + digit. zketa is the minimum digit count, filled with zeros: 42 with zketa 4
  /// draws 2, 4, 0, 0 from right to left, and with zketa 0 draws only 2 and 4. With w_size 0, scale
  /// and step come from num_size_tbl[img_no]; otherwise scalex, scaley and w_size are used and the
  /// digits are opaque.
  /// </summary>
  void draw_kazu_img_sub(GameLib app, long data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size) {
    int ketasu;
    int alpha = 0;
    int minus_flg = 0;

    // 半透明文字
    if (app.draw_req_alpha != 100) {
      alpha = 5;
    }

    // The sign is dropped here so that data % 10 yields 0..9 for the pattern offset.
    if (data < 0) {
      minus_flg = 1;
      data *= -1;
    }

    // 初回は必ず数字
    do {
      ketasu = unchecked((int)(data % 10));
      data /= 10;

      if(w_size == 0) {
	// num_size_tbl[img_no, 0] is the scale in percent for both axes; [img_no, 1] is the step left
	// to the next digit.
	draw_ptn_sub(app, ptn_top_tbl[col] + ketasu, psX, psY, num_size_tbl[img_no, 0],
		     num_size_tbl[img_no, 0], alpha);
	psX -= num_size_tbl[img_no, 1];
      } else {
	draw_ptn_sub(app, ptn_top_tbl[col] + ketasu, psX, psY, scalex, scaley, 0);
	psX -= w_size;
      }

      // ケタ数補正
      if (zketa != 0) zketa --;
    } while(data != 0 || zketa != 0);
  }

  /// <summary>
  /// Same digit loop with a colour choice: col 0 is plain, col -1 uses col2 as 0xRRGGBB, and any
  /// other col uses ptn_col_tbl[col]. With w_size 0, digits come from ptn_top_tbl_s[img_no] and
  /// step by num_ofs[img_no]. Otherwise they come from ptn_top_tbl[img_no], step by w_size and are
  /// drawn opaque.
  /// </summary>
  void draw_kazu_ptn(GameLib app, long data, int zketa, int psX, int psY, int img_no, int w_size = 0,
		     int col = 0, int col2 = 0xffffff, int rgb_alpha = 100) {
    int ketasu;
    int alpha = 0;
    int minus_flg = 0;
    // Step per digit for img_no 0..3 when w_size is 0; img_no 2 steps 32.
    int[] num_ofs = {14, 12, 32, 16};

    // 半透明文字
    if (app.draw_req_alpha != 100) {
      alpha = 5;
    }

    // Only for col -1: each channel of col2 is scaled by rgb_alpha percent. For example, 0xff8040
    // at 50 becomes 0x7f4020 (255*50/100 = 127, 128 → 64, 64 → 32).
    if(col == -1 && rgb_alpha != 100) {	// カラーの指定
      // RR GG BB
      int r, g, b;
      r = (col2 >> 16) & 0xff;
      g = (col2 >> 8) & 0xff;
      b = col2 & 0xff;
      r = r * rgb_alpha / 100;
      g = g * rgb_alpha / 100;
      b = b * rgb_alpha / 100;
      col2 = ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
    }

    if (data < 0) {
      minus_flg = 1;
      data *= -1;
    }

    // 初回は必ず数字
    do {
      ketasu = unchecked((int)(data % 10));
      data /= 10;

      if(w_size == 0) {
	if(col == 0) {
	  // 通常の文字
	  draw_ptn_sub(app, ptn_top_tbl_s[img_no] + ketasu, psX, psY, 100, 100, alpha);
	} else if(col == -1) {
	  // カラー指定文字
	  draw_ptn_sub_rgb(app, ptn_top_tbl_s[img_no] + ketasu, psX, psY, 100, 100, alpha, col2);
	} else {
	  // カラー文字
	  draw_ptn_sub_rgb(app, ptn_top_tbl_s[img_no] + ketasu, psX, psY, 100, 100, alpha
	    , ptn_col_tbl[col]);
	}
	psX -= num_ofs[img_no];
      } else {
	if(col == 0) {
	  // 通常の文字
	  draw_ptn_sub(app, ptn_top_tbl[img_no] + ketasu, psX, psY, 100, 100, 0);
	} else if(col == -1) {
	  // カラー指定文字
	  draw_ptn_sub_rgb(app, ptn_top_tbl[img_no] + ketasu, psX, psY, 100, 100, 0, col2);
	} else {
	  // カラー文字
	  draw_ptn_sub_rgb(app, ptn_top_tbl[img_no] + ketasu, psX, psY, 100, 100, 0
	    , ptn_col_tbl[col]);
	}
	psX -= w_size;
      }

      // ケタ数補正
      if (zketa != 0) zketa --;
    } while(data != 0 || zketa != 0);
  }

  /// <summary>
  /// Scale 100 and w_size 0, so scale and step come from num_size_tbl[img_no].
  /// </summary>
  void draw_kazu_img(GameLib app, long data, int zketa, int psX, int psY, int col, int img_no) {
    draw_kazu_img_sub(app, data, zketa, psX, psY, 100, 100, col, img_no, 0);
  }

  /// <summary>
  /// Text version of the digit loop: each digit is drawn with _drawString, stepping left by the
  /// width of "1". A negative value gets "-" one step left of the highest digit or padding zero.
  /// </summary>
  void draw_kazu_str(GameLib app, int data, int zketa, int psX, int psY) {
    int ketasu;
    int minus_flg = 0;

    int w_size = get_str_width("1");

    if (data < 0) {
      minus_flg = 1;
      data *= -1;
    }

    // 初回は必ず数字
    do {
      ketasu = data % 10;
      data /= 10;
      _drawString("" + ketasu, psX, psY);
      psX -= w_size;

      // ケタ数補正
      if (zketa != 0) zketa --;
    } while(data != 0 || zketa != 0);

    if (minus_flg == 1) _drawString("-", psX, psY);
  }

  /// <summary>
  /// Width the digit loop of draw_kazu_str_sub covers, without the sign. Per digit it adds ofs when
  /// ofs &gt;= 0, otherwise the width of "1" for mode 0 or of that large digit for mode 1. It
  /// follows the same zketa rule, so 7 with zketa 3 counts three digits. data must already be
  /// non-negative, because the digit indexes num_str_large.
  /// </summary>
  int kazu_str_width_get(long data, int zketa, int mode, int ofs) {
    int ketasu;
    int w = 0;

    int w_size = get_str_width("1");

    // 初回は必ず数字
    do {
      ketasu = unchecked((int)(data % 10));
      data /= 10;

      if (ofs >= 0) {
        w += ofs;
      } else if (mode == 0) {
	w += w_size;
      } else {
	w += get_str_width(num_str_large[ketasu]);
      }

      // ケタ数補正
      if (zketa != 0) zketa --;
    } while(data != 0 || zketa != 0);

    return w;
  }

  /// <summary>
  /// mode 0 draws ASCII digits and mode 1 the large digits; ofs &gt;= 0 forces a fixed step. Bit 1
  /// of type centres the number on psX, and the other bits go on to drawString_sub.
  /// </summary>
  void draw_kazu_str_sub(GameLib app, long data, int zketa, int psX, int psY, int mode, int type, int ofs) {
    int ketasu;
    int minus_flg = 0;
    // Sign text indexed by mode: "-" for mode 0 and RENTALIN.TEXT.no104 for mode 1.
    string[] kaigyo = {"-", RENTALIN.TEXT.no104};

    int w_size = get_str_width("1");

    if (data < 0) {
      minus_flg = 1;
      data *= -1;
    }

    // Centring moves psX right by half the total width, then back one step, so the lowest digit
    // lands there. Example: three mode-0 digits of width 10 at psX 100 give 100 + 15 - 10 = 105,
    // then 95 and 85, covering 85..115. In mode 1 the step back uses the large zero's width, while
    // later steps use each digit's own width.
    if((type & 1) != 0) {
      psX += kazu_str_width_get(data, zketa, mode, ofs) / 2;
      if (ofs >= 0) {
        psX -= ofs;
      } else if (mode == 0) {
	psX -= w_size;
      } else {
	psX -= get_str_width(num_str_large[0]);
      }
      // The centring bit is cleared so only the remaining bits reach drawString_sub.
      type &= ~1;
    }

    // 初回は必ず数字
    do {
      ketasu = unchecked((int)(data % 10));
      data /= 10;

      if(mode == 0) {
	drawString_sub(app, "" + ketasu, psX, psY, type);
      } else {
	drawString_sub(app, "" + num_str_large[ketasu], psX, psY, type);
      }

      if (ofs >= 0) {
        psX -= ofs;
      } else if (mode == 0) {
	psX -= w_size;
      } else {
	psX -= get_str_width(num_str_large[ketasu]);
      }

      // ケタ数補正
      if (zketa != 0) zketa --;
    } while(data != 0 || zketa != 0);

    if (minus_flg == 1) drawString_sub(app, kaigyo[mode], psX, psY, type);
  }

  /// <summary>
  /// Saved play time from script variables 280..283, lowest word first. Each word is masked to 16
  /// bits so a negative short adds no sign bits.
  /// </summary>
  long get_game_time(GameLib app) {	// スクリプト用
    int i;
    short[] dat = new short[4];
    long temp;

    for(i = 0; i < 4; i ++) {
      dat[i] = app.scr_hensu[ 280 + i ];
    }
    temp = (dat[0] & 0xffffL);
    temp |= (dat[1] & 0xffffL) << KEY_DIR_2;
    temp |= (dat[2] & 0xffffL) << KEY_DIR_18;
    temp |= (dat[3] & 0xffffL) << KEY_DIR_SHARP;

    return temp;
  }

  /// <summary>
  /// Adds the milliseconds since app.startGameTime to the saved time, then caps the sum.
  /// </summary>
  long now_get_game_time(GameLib app) {	// スクリプト用
    long temp = get_game_time(app);
    temp += currentTimeMillis() - app.startGameTime;

    // (3,600,000 - 1) * 1000 = 3,599,999,000 ms, which is 999:59:59. It is below 2^32, so the mask
    // leaves it unchanged, and the cap keeps the result within 32 bits.
    long game_lim = (1000L * 60 * 60 - 1) * 1000;
    game_lim &= 0xffffffffL;
    if(temp >= game_lim) {
      temp = game_lim;
    }
    return temp;
  }

  // ビット処理
  void byte_bit_set(GameLib app, sbyte[] sdat, int idx, int len, int bit, int set) {
    int idx_ofs = 0;

    len --;
    idx_ofs = bit / 8;
    bit %= 8;
    if(len < idx_ofs) return;
    if(set == 0) {
      sdat[idx + idx_ofs] &= (sbyte)~(1 << bit);
    } else {
      sdat[idx + idx_ofs] |= (sbyte)(1 << bit);
    }
  }

  /// <summary>
  /// Reads the bit that byte_bit_set writes; returns 0 for a bit past the len bytes.
  /// </summary>
  int byte_bit_get(GameLib app, sbyte[] sdat, int idx, int len, int bit) {
    int idx_ofs = 0;

    len --;
    idx_ofs = bit / 8;
    bit %= 8;
    if(len < idx_ofs) return 0;	// fail safe
    if((sdat[ idx + idx_ofs ] & (1 << bit)) != 0) return 1;

    return 0;

  }

  /// <summary>
  /// Works on a run of len shorts, but bit numbers start at 1: bit 1 is the lowest bit of
  /// sdat[idx]. Each short takes KEY_DIR_2 bits, and a bit past the run is ignored.
  /// </summary>
  void sint_bit_set(GameLib app, short[] sdat, int idx, int len, int bit, int set) {
    int idx_ofs = 0;

    bit --;
    len --;
    idx_ofs = bit / KEY_DIR_2;
    bit %= KEY_DIR_2;
    if(len < idx_ofs) return;
    if(set == 0) {
      sdat[idx + idx_ofs] &= (short)~(1 << bit);
    } else {
      sdat[idx + idx_ofs] |= (short)(1 << bit);
    }
  }
  /// <summary>
  /// Reads the bit that sint_bit_set writes, with the same 1-based numbering.
  /// </summary>
  int sint_bit_get(GameLib app, short[] sdat, int idx, int len, int bit) {
    int idx_ofs = 0;

    bit --;
    len --;
    idx_ofs = bit / KEY_DIR_2;
    bit %= KEY_DIR_2;

    if(len < idx_ofs) return 0;	// bit値

    if((sdat[ idx + idx_ofs ] & (1 << bit)) != 0) return 1;

    return 0;
  }
  /// <summary>
  /// The shorts holding the bits are listed by index in para. The first KEY_DIR_2 bits go to
  /// sdat[para[0]], the next ones to sdat[para[1]]. A bit past para's end is ignored.
  /// </summary>
  void sint_bit_set2(GameLib app, short[] sdat, short[] para, int bit, int set) {
    int idx_ofs = 0;

    int len = para.Length;
    bit --;
    len --;
    idx_ofs = bit / KEY_DIR_2;
    bit %= KEY_DIR_2;
    if(len < idx_ofs) return;
    if(set == 0) {
      sdat[para[idx_ofs]] &= (short)~(1 << bit);
    } else {
      sdat[para[idx_ofs]] |= (short)(1 << bit);
    }
  }
  int sint_bit_get2(GameLib app, short[] sdat, short[] para, int bit) {
    int idx_ofs = 0;

    int len = para.Length;
    bit --;
    len --;
    idx_ofs = bit / KEY_DIR_2;
    bit %= KEY_DIR_2;
    if(len < idx_ofs) return 0;	// bit値

    if((sdat[para[idx_ofs]] & (1 << bit)) != 0) return 1;

    return 0;
  }

  /// <summary>
  /// Bits count from 0 as in byte_bit_set. Besides the len limit, an index past sdat's end is also
  /// ignored.
  /// </summary>
  void sint_bit_set3(GameLib app, short[] sdat, int idx, int len, int bit, int set) {
    int idx_ofs = 0;

    len --;
    idx_ofs = bit / KEY_DIR_2;
    bit %= KEY_DIR_2;
    if(len < idx_ofs) return;
    int idxx = idx + idx_ofs;
    if(idxx >= sdat.Length) return;
    if(set == 0) {
      sdat[idxx] &= (short)~(1 << bit);
    } else {
      sdat[idxx] |= (short)(1 << bit);
    }
  }
  int sint_bit_get3(GameLib app, short[] sdat, int idx, int len, int bit) {
    int idx_ofs = 0;

    len --;
    idx_ofs = bit / KEY_DIR_2;
    bit %= KEY_DIR_2;

    if(len < idx_ofs) return 0;	// bit値

    int idxx = idx + idx_ofs;
    if(idxx >= sdat.Length) return 0;

    if((sdat[ idxx ] & (1 << bit)) != 0) return 1;

    return 0;
  }

  /// <summary>
  /// Two shorts read as one int, lowest first. The low short is taken without sign and the high one
  /// with sign, so (-1, 0) reads 65535 and (0, -1) reads -65536.
  /// </summary>
  int sint_get(GameLib app, short[] sdat, int idx) {
    int dat = (sdat[idx] & 0xffff) + sdat[idx + 1] * 0x10000;
    return dat;
  }
  /// <summary>
  /// Writes the layout sint_get reads back.
  /// </summary>
  void sint_set(GameLib app, short[] sdat, int idx, int dat) {
    sdat[idx] = (short)(dat & 0xffff);
    sdat[idx + 1] = (short)((dat >> KEY_DIR_2) & 0xffff);
  }
  /// <summary>
  /// Read, add and write back in one step.
  /// </summary>
  void sint_add(GameLib app, short[] sdat, int idx, int add) {
    int dat = (sdat[idx] & 0xffff) + sdat[idx + 1] * 0x10000;
    dat += add;
    sdat[idx] = (short)(dat & 0xffff);
    sdat[idx + 1] = (short)((dat >> KEY_DIR_2) & 0xffff);
  }
  /// <summary>
  /// Returns the stored value minus chk; its sign orders the two as long as the difference fits an
  /// int.
  /// </summary>
  int sint_cmp(GameLib app, short[] sdat, int idx, int chk) {
    int dat = (sdat[idx] & 0xffff) + sdat[idx + 1] * 0x10000;
    dat -= chk;
    return dat;
  }

  // ４バイト
  long sint_get2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4) {
    long data;

    long[] temp = new long[4];
    temp[0] = sdat[idx];
    temp[1] = sdat[idx2];
    temp[2] = sdat[idx3];
    temp[3] = sdat[idx4];
    data = (temp[0] & 0xffff) | ((temp[1] & 0xffff) << KEY_DIR_2)
      | ((temp[2] & 0xffff) << KEY_DIR_18) | ((temp[3] & 0xffff) << KEY_DIR_SHARP);

    return data;
  }

  // ３バイト
  long sint_get2(GameLib app, short[] sdat, int idx, int idx2, int idx3) {
    long data;

    long[] temp = new long[3];
    temp[0] = sdat[idx];
    temp[1] = sdat[idx2];
    temp[2] = sdat[idx3];
    data = (temp[0] & 0xffff) | ((temp[1] & 0xffff) << KEY_DIR_2)
      | ((temp[2] & 0xffff) << KEY_DIR_18);

    return data;
  }
  // ２バイト
  int sint_get2(GameLib app, short[] sdat, int idx, int idx2) {
    int data = (sdat[idx] & 0xffff) | ((sdat[idx2] & 0xffff) << KEY_DIR_2);

    return data;
  }

  void sint_set2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long dat) {
    sdat[idx] = (short)(dat & 0xffff);
    sdat[idx2] = (short)((dat >> KEY_DIR_2) & 0xffff);
    sdat[idx3] = (short)((dat >> KEY_DIR_18) & 0xffff);
    sdat[idx4] = (short)((dat >> KEY_DIR_SHARP) & 0xffff);
  }
  void sint_set2(GameLib app, short[] sdat, int idx, int idx2, int idx3, long dat) {
    sdat[idx] = (short)(dat & 0xffff);
    sdat[idx2] = (short)((dat >> KEY_DIR_2) & 0xffff);
    sdat[idx3] = (short)((dat >> KEY_DIR_18) & 0xffff);
  }
  void sint_set2(GameLib app, short[] sdat, int idx, int idx2, int dat) {
    sdat[idx] = (short)(dat & 0xffff);
    sdat[idx2] = (short)((dat >> KEY_DIR_2) & 0xffff);
  }

  /// <summary>
  /// Reads, adds and writes back the same words; a carry beyond the top word is dropped when the
  /// sum is cut into shorts.
  /// </summary>
  void sint_add2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, int add) {
    long data;

    long[] temp = new long[4];
    temp[0] = sdat[idx];
    temp[1] = sdat[idx2];
    temp[2] = sdat[idx3];
    temp[3] = sdat[idx4];

    data = (temp[0] & 0xffff) | ((temp[1] & 0xffff) << KEY_DIR_2)
      | ((temp[2] & 0xffff) << KEY_DIR_18) | ((temp[3] & 0xffff) << KEY_DIR_SHARP);
    data += add;

    sdat[idx] = (short)(data & 0xffff);
    sdat[idx2] = (short)((data >> KEY_DIR_2) & 0xffff);
    sdat[idx3] = (short)((data >> KEY_DIR_18) & 0xffff);
    sdat[idx4] = (short)((data >> KEY_DIR_SHARP) & 0xffff);
  }
  void sint_add2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int add) {
    long data;
    long[] temp = new long[3];
    temp[0] = sdat[idx];
    temp[1] = sdat[idx2];
    temp[2] = sdat[idx3];

    data = (temp[0] & 0xffff) | ((temp[1] & 0xffff) << KEY_DIR_2) | ((temp[2] & 0xffff) << KEY_DIR_18);
    data += add;

    sdat[idx] = (short)(data & 0xffff);
    sdat[idx2] = (short)((data >> KEY_DIR_2) & 0xffff);
    sdat[idx3] = (short)((data >> KEY_DIR_18) & 0xffff);
  }
  void sint_add2(GameLib app, short[] sdat, int idx, int idx2, int add) {
    long data = (sdat[idx] & 0xffff) | ((sdat[idx2] & 0xffff) << KEY_DIR_2);
    data += add;

    sdat[idx] = (short)(data & 0xffff);
    sdat[idx2] = (short)((data >> KEY_DIR_2) & 0xffff);
  }

  /// <summary>
  /// Because every word is masked, the joined value is never negative; the result is that value
  /// minus chk.
  /// </summary>
  long sint_cmp2(GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long chk) {
    long data;

    long[] temp = new long[4];
    temp[0] = sdat[idx];
    temp[1] = sdat[idx2];
    temp[2] = sdat[idx3];
    temp[3] = sdat[idx4];

    data = (temp[0] & 0xffff) | ((temp[1] & 0xffff) << KEY_DIR_2)
      | ((temp[2] & 0xffff) << KEY_DIR_18) | ((temp[3] & 0xffff) << KEY_DIR_SHARP);
    data -= chk;

    return data;
  }

  long sint_cmp2(GameLib app, short[] sdat, int idx, int idx2, int idx3, long chk) {
    long data;

    long[] temp = new long[3];
    temp[0] = sdat[idx];
    temp[1] = sdat[idx2];
    temp[2] = sdat[idx3];

    data = (temp[0] & 0xffff) | ((temp[1] & 0xffff) << KEY_DIR_2) | ((temp[2] & 0xffff) << KEY_DIR_18);
    data -= chk;

    return data;
  }

  int sint_cmp2(GameLib app, short[] sdat, int idx, int idx2, int chk) {
    int data = (sdat[idx] & 0xffff) | ((sdat[idx2] & 0xffff) << KEY_DIR_2);
    data -= chk;

    return data;
  }

  // sbyte用
  int bdat_get(GameLib app, sbyte[] bdat, int idx, int siz) {
    int dat = 0;

    for(int i = siz - 1; i >= 0; i --) {
      dat <<= 8;
      dat |= (bdat[idx + i] & 0xff);
    }
    return dat;
  }

  /// <summary>
  /// Writes in the layout bdat_get reads. dat &gt;&gt;= 8 shifts arithmetically, so a negative dat
  /// fills the higher bytes with 0xff.
  /// </summary>
  void bdat_set(GameLib app, sbyte[] bdat, int idx, int dat, int siz) {
    for(int i = 0; i < siz; i ++) {
      bdat[idx] = (sbyte)(dat & 0xff);
      idx ++;
      dat >>= 8;
    }
  }

  // bit
  void bflg_set(GameLib app, int idx, int num, int bit) {
    int idx_ofs;

    idx_ofs = num / 8;
    num %= 8;
    if(bit != 0) {
      app.scr_flg[idx + idx_ofs] |= (sbyte)(1 << num);
    } else {
      app.scr_flg[idx + idx_ofs] &= (sbyte)~(1 << num);
    }

  }

  int bflg_chk(GameLib app, int idx, int num) {
    int idx_ofs;
    idx_ofs = num / 8;
    num %= 8;
    if((app.scr_flg[idx + idx_ofs] & (1 << num)) != 0) return 1;

    return 0;

  }

  /// <summary>
  /// Three consecutive shorts at idx, lowest first, each masked to 16 bits.
  /// </summary>
  long slong_get(GameLib app, short[] sdat, int idx) {
    long data;
    long[] temp = new long[3];

    temp[0] = sdat[idx];
    temp[1] = sdat[idx + 1];
    temp[2] = sdat[idx + 2];
    data = (temp[0] & 0xffff) + ((temp[1] & 0xffff) << KEY_DIR_2) + ((temp[2] & 0xffff) << KEY_DIR_18);
    return data;
  }

  void slong_set(GameLib app, short[] sdat, int idx, long dat) {
    sdat[idx] = unchecked((short)(dat & 0xffff));
    sdat[idx + 1] = unchecked((short)((dat >> KEY_DIR_2) & 0xffff));
    sdat[idx + 2] = unchecked((short)((dat >> KEY_DIR_18) & 0xffff));
  }

  void slong_add(GameLib app, short[] sdat, int idx, int add) {
    long data;
    long[] temp = new long[3];

    temp[0] = sdat[idx];
    temp[1] = sdat[idx + 1];
    temp[2] = sdat[idx + 2];
    data = (temp[0] & 0xffff) + ((temp[1] & 0xffff) << KEY_DIR_2) + ((temp[2] & 0xffff) << KEY_DIR_18);
    data += add;

    sdat[idx] = (short)(data & 0xffff);
    sdat[idx + 1] = (short)((data >> KEY_DIR_2) & 0xffff);
    sdat[idx + 2] = (short)((data >> KEY_DIR_18) & 0xffff);
  }

  // bdat2 ------------
  int bdat_cmp2(GameLib app, sbyte[] sdat, int idx, int idx2, int chk) {
    int data = (sdat[idx] & 0xff) | ((sdat[idx2] & 0xff) << 8);
    data -= chk;

    return data;
  }
  int bdat_get2(GameLib app, sbyte[] bdat, int idx, int idx2) {
    int dat = (bdat[idx] & 0xff) | ((bdat[idx2] & 0xff) << 8);

    return dat;
  }

  //bdat2
  void bdat_set2(GameLib app, sbyte[] bdat, int idx, int idx2, int dat) {
    bdat[idx] = (sbyte)(dat & 0xff);
    bdat[idx2] = (sbyte)((dat >> 8) & 0xff);
  }

  /// <summary>
  /// Vibrates only when sys_save[3] is non-zero and time is not 99; the time itself is not passed
  /// to vib_set.
  /// </summary>
  void vib_time_set(GameLib app, int time) {
    if(app.sys_save[3] != 0 && time != 99) {	// 振動あり && 値あり
      vib_set();
    }
  }

  int warp_use_chk(GameLib app,  int chr) {
    int ans = 0;

    return ans;
  }
  int all_warp_use_chk(GameLib app) {
    int ans = 0;

    return ans;
  }
  /// <summary>
  /// scr_hensu[89] holds a BGM number set by script. Negative means none, so the map's entry in
  /// map_bgm_tbl (index scr_hensu[299]) plays. 99 stops the music, and any other value plays that
  /// number. A set value is used once and then reset to -1.
  /// </summary>
  void map_bgm_req_set(GameLib app) {
    if(app.scr_hensu[ 89 ] < 0) {	// 値１つでの指定有り
      bgm_req(app, map_bgm_tbl[app.scr_hensu[ 299 ] ], 0, 1, 1);
    } else {
      if(app.scr_hensu[ 89 ] == 99) {
	bgm_stop(app);
      } else {
	bgm_req(app, app.scr_hensu[ 89 ], 0, 1, 1);
      }
      app.scr_hensu[ 89 ] = -1;
    }
  }

  /// <summary>
  /// Clears character, treasure box, warp and menu state held on app and in this class. It then
  /// calls move_chr_init, fukidasi_ctrl with -1, kakoi_init, kotei_flo_init, ship_btn_ctrl_init and
  /// eat_data_init.
  /// </summary>
  void gchr_init(GameLib app) {
    itemNumTbxTblMax = 0;
    gchr_tbox_flg = 0;
    gchr_rinsetu_idx = -1;
    app.mag_atk_cnt = 0;
    app.ply_atr_now_eve = -1;
    app.quick_save_flg = 0;
    app.movKey = app.magTrg = 0;
    app.scr_flg[ KEY_DIR_1 ] = 0;
    app.iniMesFlg = 0;
    app.selSys = app.selMnu = app.selItm = 0;
    app.cptDrw = 0;
    app.mnuFlg = 0;

    // The first 200 entries of each gchr array are cleared, and anime waits go to
    // DateTime.MinValue.
    for(int i = 0; i < 200; i ++) {
      app.gchr_flg[i] = 0;
      app.gchr_flg2[i] = 0;
      app.gchr_x[i] = 0;
      app.gchr_y[i] = 0;
      app.gchr_anime_wait[i] = DateTime.MinValue;
    }

    for(int i = 0; i < 4; i ++) {
      app.map_item_max_keep_tbl[i][0] = 0;	// チェスト max
      app.map_item_max_keep_tbl[i][1] = 0;	// 箱 max
    }

    for(int i = 0; i < USER_KEY_BUTTON_MAX; i ++) {
      app.tbox_map_idx_tbl[i] = 0;
    }

    app.pshChr = -1;
    app.player_walk_end_flg = 0;
    app.eveChrCnt = 0;

    app.tboxIdx = -1;
    app.map_tbox_idx = -1;
    app.mov_vec = app.mov_joy_old = 0;
    move_chr_init(app);
    for(int i = 0; i < KEY_ALL_WORK_IDX; i ++) {
      app.worp_flg[i] = 0;
    }
    app.worp_chr_idx = -1;
    app.worp_snd_flg = 0;
    app.mst_chr_idx = app.obj_chr_idx = 200;	// 敵一覧ウインドウで-1だと0が設定されてしまう為
    fukidasi_ctrl(app, -1);
    for(int i = 0; i < 8; i ++) {
      app.mimic_idx_tbl[i] = -1;
    }
    // Clears the 0x2000 marks and counters over all of map_data; rows that are null are skipped.
    kakoi_init(app);
    kotei_flo_init(app);
    ship_btn_ctrl_init(app);
    app.jidou_muki = -1;
    app.heal_auto_pha = 0;

    app.libra_mode_flg = 0;
    app.world_map_ret_flg = 0;
    app.map_trap_menu_flg = 0;
    app.air_submarine_pha = 0;
    eat_data_init(app);
    app.tbox_wep_param[0] = 0;
    app.ply_next_move_not_cnt = 0;
    app.zenmetu_bonus_item_cnt = 0;
    app.map_full_flg = 0;
    app.efe_end_next_pha = 0;
    app.tbox_wep_idx = 0;
    app.scr_flg[66] = 0;	// メインメニューキー禁止 0
  }

  /*
   * 乱数・時間・距離・角度
   */
  // The game's random numbers: xorshift128 over the four 32-bit words kept in srnd_x..srnd_w[0] (the
  // title screen saves and restores them). A state never seeded (all zero) starts from the
  // generator's usual seeds. The result is never negative.
  int srnd(GameLib app) {
    if ((app.srnd_x[0] | app.srnd_y[0] | app.srnd_z[0] | app.srnd_w[0]) == 0) {
      app.srnd_x[0] = 123456789;
      app.srnd_y[0] = 362436069;
      app.srnd_z[0] = 521288629;
      app.srnd_w[0] = 88675123;
    }
    // The words are handled as uint so >> shifts in zeros. t mixes the oldest word, the words then
    // move down one place, and w becomes the new value.
    uint x = (uint)app.srnd_x[0];
    uint w = (uint)app.srnd_w[0];
    uint t = x ^ (x << 11);
    app.srnd_x[0] = app.srnd_y[0];
    app.srnd_y[0] = app.srnd_z[0];
    app.srnd_z[0] = w;
    w = (w ^ (w >> 19)) ^ (t ^ (t >> 8));
    app.srnd_w[0] = w;
    // Masking the top bit gives 0..2147483647.
    return (int)(w & 0x7fffffff);
  }
  // One of the max - min + 1 numbers from 0: the gacha's pick (gameSystem.Gacha.cs) asks srnd_i(app, 1, total) and takes
  // weights off it until it goes below 0 (its example: weights 3 and 1, a roll of 3 picks the second), so it lands below total.
  int srnd_i(GameLib app, int min, int max) {
    // srnd_i(app, 3, 5) gives 0, 1 or 2. With max <= min, no number is drawn and the generator
    // state does not advance.
    if (max <= min) {
      return 0;
    }
    return srnd(app) % (max - min + 1);
  }
  // Milliseconds since 1970-01-01 UTC (what GSYS keeps in suspendTime).
  public long currentTimeMillis() {
    return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
  }
  /// <summary>
  /// The differences are stored as long so the squares do not overflow. The root is truncated:
  /// (0,0) to (3,4) gives 5, and (0,0) to (1,1) gives 1.
  /// </summary>
  int get_distance(int x1, int y1, int x2, int y2) {
    long dx = x2 - x1;
    long dy = y2 - y1;
    return (int)Math.Sqrt(dx * dx + dy * dy);
  }
  int sub_dis_get(GameLib app, int x1, int y1, int x2, int y2) {
    return get_distance(x1, y1, x2, y2);
  }
  int sub_dis_get_light(GameLib app, int x1, int y1, int x2, int y2) {
    return get_distance(x1, y1, x2, y2);
  }
  // Angle in degrees (0..359) from (x1, y1) to (x2, y2) on the map, counter-clockwise from +x with y
  // growing downward: 90 points up. ((deg / KEY_DIR_31 + 1) & 7) / 2 turns it into a facing (0 x+,
  // 1 y-, 2 x-, 3 y+ as muki_pos_get moves).
  short sub_deg_get(GameLib app, int x1, int y1, int x2, int y2) {
    // y1 - y2 flips screen y so that up is positive: a target straight above gives Atan2(positive,
    // 0), which is 90.
    int deg = (int)Math.Round(Math.Atan2(y1 - y2, x2 - x1) * 180.0 / Math.PI);
    if (deg < 0) {
      deg += 360;
    }
    return (short)(deg % 360);
  }
  // Facing from (x1, y1) toward (x2, y2); the same point keeps muki.
  int pos_vec_get(int x1, int y1, int x2, int y2, int muki) {
    if (x1 == x2 && y1 == y2) {
      return muki;
    }
    return ((sub_deg_get(gameLibWork, x1, y1, x2, y2) / KEY_DIR_31 + 1) & 7) / 2;
  }
  // Angle 0..4095 of (x1, y1) seen from (x2, y2) in screen units: 0 is +x and it turns toward +y
  // (gameSystem.KeyControl.cs: a touch right of the pad centre gives the right key).
  int search_deg4096(int x1, int y1, int x2, int y2, int mode) {
    // Radians times 2048/π gives 4096 steps per turn; a point with y1 greater than y2 and the same
    // x gives 1024.
    int deg = (int)Math.Round(Math.Atan2(y1 - y2, x1 - x2) * 2048.0 / Math.PI);
    // Atan2 ranges from -π to π, so one 4096 lifts any negative value. % 4096 keeps the result
    // within 0..4095.
    while (deg < 0) {
      deg += 4096;
    }
    return deg % 4096;
  }
  float absf(float v) {
    return Math.Abs(v);
  }
  double toRadians(double deg) {
    return deg * Math.PI / 180.0;
  }
  // A script variable holds one short (scr_hensu), so %A sums are kept within its range.
  int hensu_min_max_chk(int idx, int val) {
    if (val > short.MaxValue) {
      return short.MaxValue;
    }
    if (val < short.MinValue) {
      return short.MinValue;
    }
    return val;
  }

  // Flags from..to of scr_flg: the number of them that are set.
  int chk_flg_on(GameLib app, int from, int to) {
    int cnt = 0;

    // Indexes outside scr_flg are skipped; from > to counts 0.
    for(int i = from; i <= to; i ++) {
      if(i >= 0 && i < app.scr_flg.Length && app.scr_flg[i] != 0) {
        cnt ++;
      }
    }
    return cnt;
  }

  // Flags from..to of scr_flg take val.
  void chk_flg_set(GameLib app, int from, int to, int val) {
    // Only indexes inside scr_flg are written; from > to writes nothing.
    for(int i = from; i <= to; i ++) {
      if(i >= 0 && i < app.scr_flg.Length) {
        app.scr_flg[i] = (sbyte)val;
      }
    }
  }

  // The cells the characters of the old map held (map_data bit 0x2000, counted in map_atr_cnt by
  // set_hit_atr) are free again when the characters are cleared.
  void kakoi_init(GameLib app) {
    for(int x = 0; x < app.map_data.Length; x ++) {
      if(app.map_data[x] == null) {
        continue;
      }
      for(int y = 0; y < app.map_data[x].Length; y ++) {
        // Only bit 0x2000 is cleared; the other bits of each cell are kept.
        app.map_data[x][y] &= ~0x2000;
        app.map_atr_cnt[x][y] = 0;
      }
    }
  }
}
