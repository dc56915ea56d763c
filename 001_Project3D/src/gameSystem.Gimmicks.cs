public partial class gameSystem
{
	//--------------------------------
    //親のGameSystemの変数
    //--------------------------------
	private sbyte[] [] map_flo_max_tbl = System.Array.ConvertAll(new sbyte[100][], _ => new sbyte[4]);		// content not in the project; sized to the indexes read: one row per map (maps 0..99 (scr_hensu[299], as map_ptn_file_tbl)), places scr_hensu[300] 0..3
    /// <summary>
    /// Columns as read by the floor code: 0 is the map-and-place key built in mov_flor_init, 1 the
    /// floor's order index, 2 the axis, 3 and 4 the two end cells, 5 the wait count set at each
    /// end, 6 half the base speed, and 7 an scr_flg index (999 means always moving). Every search
    /// over the rows stops at the first row whose column 0 is -1.
    /// </summary>
    private short[] [] flo_thk_tbl = new short[][] { new short[] { -1, 0, 0, 0, 0, 0, 0, 0 } };  //流れ床の思考テーブル (content not in the project; sized to the indexes read: only the -1 end row the search loop stops at, 8 columns)

	//---------------
	//主にキャラクタ同志の当たり判定
	//---------------
	private int chr_hit_chk2(GameLib app, int num, int x, int y)
	{
		// Scans from the last character down, so the result is the highest index whose box
		// overlaps the box at (x, y). When nothing overlaps, the loop runs out with i at -1, and
		// that is the "no hit" value returned.
		int i;
		int seX, seY, feX, feY;

		//当たり判定

		seX = x + app.gchr_atr_size_x[num];
		seY = y + app.gchr_atr_size_y[num];
		for(i = app.eveChrCnt - 1; i >= 0; i--)
		{
			if(i == num || i == app.ply_act_num || i == app.ply_sub_num
			|| (app.gchr_char_type[i] == 14))
			{
				continue;
			}

			// Far edges of the moving box. The filters above and below skip the mover, both player
			// slots, type 14, dead characters, those with KEY_DIR_18 set and types 2, 9, 11 and
			// 12.
			feX = seX;	feY = seY;

			if(gchr_chk_life(app, i))
			{
				if((app.gchr_flg[i] & KEY_DIR_18) == 0)	//飛んでいる敵キャラはのぞく
				{
					if(app.gchr_char_type[i] != 2 && 
					   app.gchr_char_type[i] != 9 &&
					   app.gchr_char_type[i] != 11 &&
					   app.gchr_char_type[i] != 12)
					{
						int l_feX, l_feY;
						l_feX = app.gchr_x[i] + app.gchr_atr_size_x[i];
						l_feY = app.gchr_y[i] + app.gchr_atr_size_y[i];

						// Strict comparisons, so touching edges are not a hit: x 0 with width 60
						// gives feX 60, and a character at x 60 fails 60 > 60.
						if(x < l_feX	&&
						   feX > app.gchr_x[i]	&&
						   y < l_feY &&
						   feY > app.gchr_y[i])
						{
							break;
						}
					}
				}
			}
		}

		return i;
	}

	//---------------
    //本体と宝箱の当たり判定
    //---------------
	public int chr_box_hit_chk(GameLib app, int num, int x, int y)
{
		// Unlike chr_hit_chk2, both boxes are a fixed 60 by 60 whatever the attribute sizes. Only
		// image numbers 51 to 58 count, and the first match in descending index order is returned.
		int i, feX, feY, flg;

		int seX = x + 60;
		int seY = y + 60;

		for(i = app.eveChrCnt - 1; i >= 0; i--)
		{
			if(i == num || i == app.ply_act_num || i == app.ply_sub_num
			|| (app.gchr_char_type[i] == 14))
			{
				continue;
			}

			flg = 0;
			feX = seX;	feY = seY;

			if(gchr_chk_life(app, i))
			{
				switch(app.gchr_image_num[i])
				{
				case 51://四角い宝箱
				case 52:
				case 53:
				case 54:
				case 55:
				case 56:
				case 57:
				case 58:
					flg = 1;
					break;
				}

				if(flg != 0) {
					int l_feX, l_feY;
					l_feX = app.gchr_x[i] + 60;
					l_feY = app.gchr_y[i] + 60;

					// Same strict overlap as chr_hit_chk2: boxes that only share an edge do not
					// collide.
					if(x < l_feX	&& feX  > app.gchr_x[i]	&&  y < l_feY && feY  >  app.gchr_y[i]) {
						return i;	//最初に見つけた宝箱を返す
					}
				}
			}
		}

		return -1;	//宝箱とぶつかってない
	}

	//---------------
	//ウェポンと当たり判定
	//---------------
	public int chr_hit_chk3(GameLib app, int num, int x, int y)
	{
		// Same filters and descending scan as chr_hit_chk2, but both boxes are fixed at 60 by 60.
		// Returns the hit index, or -1 once the loop has run out.
		int i, seX, seY;
		int feX, feY;

		//当たり判定

		seX = x + (60);
		seY = y + (60);
		for(i = app.eveChrCnt - 1; i >= 0; i--)
		{
			if(i == num || i == app.ply_act_num || i == app.ply_sub_num
			|| (app.gchr_char_type[i] == 14))
			{
				continue;
			}

			feX = seX;	feY = seY;

			if(gchr_chk_life(app, i))
			{
				if((app.gchr_flg[i] & KEY_DIR_18) == 0)	//飛んでいる敵キャラはのぞく
				{
					if(app.gchr_char_type[i] != 2 && 
					   app.gchr_char_type[i] != 9 &&
					   app.gchr_char_type[i] != 11 &&
					   app.gchr_char_type[i] != 12)
					{
						int l_feX, l_feY;
						l_feX = app.gchr_x[i] + (60);
						l_feY = app.gchr_y[i] + (60);

						if(x < l_feX	&&
						   feX > app.gchr_x[i]	&&
						   y < l_feY &&
						   feY > app.gchr_y[i])
						{
							break;
						}
					}
				}
			}
		}

		return i;
	}

	//--------------------------
	// エリア内に入っているかのチェック（通信用）
	//--------------------------
	//--------------------------
	// パラメータ
	//--------------------------
	// x		座標
	// y		座標
	// chk		エリア内での当たり判定取るかもしれないキャラ名
	// par		エリア内に入っていたと判定する範囲（指定幅*par / 100）：画像幅で指定できる
	// 			chkが入っていたら、入り口のキャラクタ番号を返す
	//--------------------------
	private int chr_area_hit_chk(GameLib app, int num, int x, int y, int chk, int par)

	{
		// Tests only the one character chk, not a scan. Returns chk when it is close enough,
		// otherwise -1.
		int i;
		int mx, my, ex, ey;
		int dis;
		int flg;

		flg = -1;

		//--------------------------
		// 初めに死んでいるかチェック
		//--------------------------
		if(gchr_chk_life(app, chk))
		{
			if((app.gchr_flg[chk] & KEY_DIR_18) == 0)	//飛んでいる敵キャラはのまない
			{
				if(app.gchr_char_type[chk] != 2 && 
				   app.gchr_char_type[chk] != 9 &&
				   app.gchr_char_type[chk] != 11 &&
				   app.gchr_char_type[chk] != 12)
				{
					// The threshold is the mean of the two widths scaled by par percent: widths 60
					// and 40 give 50, and par 80 gives 40.
					i = (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
					i = i * par / 100;
						
					mx = x + app.gchr_atr_size_x[num] / 2;
					my = y + app.gchr_atr_size_y[num] / 2;

					ex = app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2;
					ey = app.gchr_y[chk] + app.gchr_atr_size_y[chk] / 2;

					// Compares the value sub_dis_get gives for the two box centres against the
					// threshold. A value equal to the threshold still counts as inside.
					dis = sub_dis_get(app, mx, my, ex, ey);

					if(dis <= i)
					{
						flg = chk;
					}
				}
			}
		}

		return(flg);

	}

	//---------------
	//通信キャラの押下状態セット
	//---------------
	private void switch_on_chr_chk(GameLib app, int num)
	{
		// Each bit of sts is set when a player character is inside num's area: character 0 sets
		// bit 1 (value 2) and character 1 sets bit 2 (value 4). That matches the layout of
		// scr_flg[6].
		var sts = 0;

		var lif_flg = 0;//スイッチキャラの生存してるだけのフラグ
        var val = app.scr_hensu[269 + app.ply_sub_num];

		//押される物体のタイプは関係ないので、座標同士で判断
		//自キャラの押下状態は自キャラが判断する
		var ply_x = app.gchr_x[app.plyIdx] << 16;
		// Fixed-point form of the player's whole-pixel position. The method goes on only when
		// ply_fmov holds exactly that value, meaning the player is resting on an integer
		// coordinate. mov_flor_hit_chk writes ply_fmov this way after carrying a player.
		var ply_y = app.gchr_y[app.plyIdx] << 16;

		if(app.ply_fmov_x[app.plyIdx] != ply_x || app.ply_fmov_y[app.plyIdx] != ply_y)
		{
			return;
		}

		//操作キャラの転送判定
		for(var i = 0 ; i < 2 ; i++)
        {
	        //自キャラと、通信対応の時は相手キャラも判定
            if(i == app.plyIdx || (val >= 0 && val < 2 && (app.scr_hensu[3700] & 2) != 0)) {

				//スイッチ系の判定はアナログ入力も含めて判定
				var key_hantei = KEY_DIR_ANA_ALL;
				//既に押されていたら、判定サイズを少し大きくしておく
				if((app.scr_flg[6]&(1 << (1 + i))) != 0) {
					// A character whose bit is already set in scr_flg[6] is tested with 80 as the
					// par percentage. Otherwise KEY_DIR_ANA_ALL is used as par.
					key_hantei = 80;	//80％で判定
				}

				// chr_area_hit_chk is called with the player index i as chk, so the area test
				// measures from num's box to player i.
				if(chr_area_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], i, key_hantei) != -1) {
					sts |= 1 << (1 + i);
				}

				// Set for every character tested, whether or not it hit. So scr_flg[6] is
				// rewritten, and may be cleared, whenever at least one character was examined.
				lif_flg = 1;
			}
		}

		if(lif_flg != 0) {
			int te_hito_kan_num;
			te_hito_kan_num = -1;
			// An event fires only on a change between zero and non-zero. A change from one pressed
			// pattern to another, such as 2 to 4, fires nothing.
			if(app.scr_flg[6] == 0) {
				if(sts != 0) {
					te_hito_kan_num = num;
				}
			}else{
				if(sts == 0) {
					te_hito_kan_num = num;
				}
			}
			app.scr_flg[6] = (sbyte)sts;

			//関連したスイッチが変化したら、変化フラグを立てておく
			if(te_hito_kan_num != -1) {
				// The change mark is set before Scr_event_go_chk runs for this switch.
				app.scr_hensu[KEY_DIR_SC_DN] = 1;
				Scr_event_go_chk(app, (short)num);
			}
		}
	}

	//----------------
	//宝箱の出現待ちチェック
	//----------------
	private void tbox_tmp_think(GameLib app, int num)
	{
		// Counts gchr_think_cnt down while the KEY_DIR_2 flag is clear. Once the count reaches 0
		// it sets KEY_DIR_2, which stops any further ticks.
		if((app.gchr_flg[num] & KEY_DIR_2) == 0)	//見えない時
		{
			if(app.gchr_think_cnt[num] > 0)
			{
				app.gchr_think_cnt[num]--;

				// KEY_DIR_18 is cleared on every tick and set again only on even counts below 6.
				// From 7 it is therefore set at 4, 2 and 0 and clear at 6, 5, 3 and 1.
				app.gchr_flg[num] &= ~(KEY_DIR_18);

				if(app.gchr_think_cnt[num] < 6 && (app.gchr_think_cnt[num] & 1) == 0)
				{
					app.gchr_flg[num] |= (KEY_DIR_18);
				}
				if(app.gchr_think_cnt[num] == 0)
				{
					app.gchr_flg[num] |= (KEY_DIR_2);
				}
			}

		}
	}

	//----------------
	//指定された座標の床データが床かどうか
	//指定できる座標は60で割れる物
	//床ならFalseを返す
	//----------------
	private bool nul_floor_chk(GameLib app, int x, int y)
	{
		// Returns false when the cell is in the attribute range atrWlk[KEY_DIR_7] to atrWlk[3],
		// and true otherwise. x and y must fall on a cell inside map_data.
		int i;
		int w, h;

		w = x / 60;
		h = y / 60;

		// Only the low 12 bits of the map word are compared.
		i = app.map_data[w] [h] & 4095;

		if(i >= app.atrWlk[KEY_DIR_7] && i <= app.atrWlk[3])
		{
			return false;
		}

		return true;
	}

	//------------
	//流れ床の高さ調べ
	//------------
	private int mov_flo_dis_chk(GameLib app, int  num, int ofsx, int ofsy)
{
		// Finds a live floor (move type 5) under a probe point, scanning from the highest index.
		// It returns that floor's index, or -1 when none matches.
		int i, px, py, py2;

		px = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + ofsx;

		// With a negative ofsy the probe sits above the top edge and py2 is -1, so the
		// bottom-limit tests below always pass.
		if(ofsy < 0)
		{
			py = app.gchr_y[num] + ofsy;
			py2 = -1;
		}
		else
		{
			// Otherwise the probe is one step (60 / cel_move_cnt pixels) above the bottom edge,
			// moved by ofsy, and py2 is the bottom edge itself. With cel_move_cnt 4 the step is
			// 15.
			py = app.gchr_y[num] + (app.gchr_atr_size_y[num] - (60 / cel_move_cnt)) + ofsy;
			py2 = app.gchr_y[num] + app.gchr_atr_size_y[num];
		}

		for(i = app.eveChrCnt - 1; i >= 0; i--)
		{
			if(app.gchr_move_type[i] == 5 && gchr_chk_life(app, i))
			{
				int ex, ey;

				// The player's own character uses only this branch. The probe must be inside the
				// floor box, and the feet may hang below its bottom by three steps when
				// now_mov_flg is 0, or by one step otherwise. Floors that fail this are skipped.
				if(app.plyIdx == num) {

					ex = app.gchr_atr_size_x[i];		//エリアの高さをキャラのサイズからきめる
					ey = app.gchr_atr_size_y[i];

					if(px >= app.gchr_x[i] && px <= app.gchr_x[i] + ex &&
					   py >= app.gchr_y[i] && py <= app.gchr_y[i] + ey)
					{
						if(app.now_mov_flg == 0) {
							if(py2 <= app.gchr_y[i] + ey + (60 / cel_move_cnt) * 3) {
								return(i);
							}else{
								continue;
							}
						}else{
							if(py2 <= app.gchr_y[i] + ey + (60 / cel_move_cnt)) {
								return(i);
							}else{
								continue;
							}
						}
					}
				}else if(app.lif_thw_flg == 0) {
					// Only the horizontal position and one step below the probe are tested here.
					// For the two player slots with no offset, the test window depends on which
					// half of the floor the probe is in.
					ex = app.gchr_atr_size_x[i];		//エリアの高さをキャラのサイズからきめる
					ey = app.gchr_atr_size_y[i];

					if(px >= app.gchr_x[i] && px <= app.gchr_x[i] + ex) {
						if(num == app.plyIdx || num == app.ply_sub_num) {
							if(ofsy == 0 && ofsx == 0) {
								if(py <= app.gchr_y[i] + ey / 2) {
									if((py + (60 / cel_move_cnt) >= app.gchr_y[i] && (py + (60 / cel_move_cnt) <= app.gchr_y[i] + ey))) {
										return(i);
									}
								}else {
									if((py - (60 / cel_move_cnt) >= app.gchr_y[i] && (py - (60 / cel_move_cnt) <= app.gchr_y[i] + ey / 2 + (60 / cel_move_cnt) * 2))) {
										return(i);
									}
								}
							}else {
								if((py + (60 / cel_move_cnt) >= app.gchr_y[i] && (py + (60 / cel_move_cnt) <= app.gchr_y[i] + ey))) {
									return(i);
								}
							}
						}else if((py + (60 / cel_move_cnt) >= app.gchr_y[i] && (py + (60 / cel_move_cnt) <= app.gchr_y[i] + ey))) {
							return(i);
						}
					}
				}else if(app.gchr_char_type[num] == 0) {
					// Strictly inside the floor box, for type 0 characters while lif_thw_flg is
					// set.
					ex = app.gchr_atr_size_x[i];		//エリアの高さをキャラのサイズからきめる
					ey = app.gchr_atr_size_y[i];

					if(px > app.gchr_x[i] && px < app.gchr_x[i] + ex &&
					   py > app.gchr_y[i] && py < app.gchr_y[i] + ey) {
						return(i);
					}
				}else {
					// Any other character gives -1 as soon as the first live floor is reached.
					return(-1);
				}
			}
		}

		return i;
	}

	//------------	
	//床が抜けるかどうかチェック
	//------------
	private int map_fal_chk(GameLib app, int num)
{
		int x, y;
		int ret;

		// Nothing is checked while scr_hensu[3] equals KEY_DIR_MENU or ply_ent_flg is set.
		if(app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0) return 0;

		x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
		y = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;

		x /= 60;
		y /= 60;

		// Tests the cell under the box centre. Only when that cell is in the atrWlk[KEY_DIR_7] to
		// atrWlk[3] range is a second cell tested, at three quarters of the height.
		ret = map_hit_get(app, num, x, y, 0);

		if(ret >= app.atrWlk[KEY_DIR_7] && ret <= app.atrWlk[3])
		{
			y = app.gchr_y[num] + app.gchr_atr_size_y[num] * 3 / 4;

			y /= 60;

			ret = map_hit_get(app, num, x, y, 0);

			// Returns 1 only when both tested cells fall in that range. For example, y 120 with
			// height 60 gives 150 and 165, which are both cell 2.
			if(ret >= app.atrWlk[KEY_DIR_7] && ret <= app.atrWlk[3])
			{
				return 1;
			}else {
				return 0;
			}
		}

		return 0;
	}

	//-------------------------
	//プレイヤーが引っかかっていないかの確認
	//指定の方向で引っ掛かっていればspdが縮む
	//-------------------------
	private int mov_srp_chk(GameLib app, int num, int spd, int mod)
{
		// Returns the step to use this frame. In mode 0 the result is always spd or spd / 2. In
		// other modes spd is replaced by the distance to a cell edge when the cell ahead is above
		// atrWlk[3].
		int work;		    //作業エリア
		int x, y, mx, my;
		int mu;
		
		//モードによって判定方法を分ける（プレイヤーは構造上値を整数しか持ってないので、後ずさするマップが作れない）
		if(mod == 0) {
			mu = app.gchr_move_muki[num];
        }else {
		    mu = app.gchr_muki[num];
        }

		//座標の取得
		x = muki_pos_get2(app, 0, app.gchr_x[num], (sbyte)mu, spd);
		// The probe starts from the position muki_pos_get2 gives after spd pixels in direction mu.
		y = muki_pos_get2(app, 1, app.gchr_y[num], (sbyte)mu, spd);

		// Mode 0 probes the centre of the moved box, shifted one pixel for directions 1, 2, 4, 5
		// and 6 as the branches below show.
		if(mod == 0)
		{
			//進行方向の座標を求める
			//ジャンプ台用対応 上方向にあるジャンプ台を上る時はｙ座標を上げて判定する
			if(mu == 1 || mu == 5 || mu == 4)
			{
				y--;
			}

			//ジャンプ台用対応 左方向にあるジャンプ台を上る時はｙ座標を上げて判定する
			if(mu == 2 || mu == 5 || mu == 6)
			{
				x--;
			}

			//ジャンプ台用対応 右方向にあるジャンプ台を上る時はｘ座標を上げて判定する
			if(mu == 4)
			{
				x++;
			}

			//足元か首と体を含めて判定するか
			mx = x + (app.gchr_atr_size_x[num] / 2);
			my = y + (app.gchr_atr_size_y[num] / 2);
		}else{
			// Other modes probe the middle of an edge. Even directions add half the height, and
			// direction 0 also adds width - 1, so it lands on the right edge. Odd directions add
			// half the width, and direction 3 also adds height - 1, so it lands on the bottom
			// edge.
			if((mu & 1) == 0)
         {
				y += (app.gchr_atr_size_y[num] / 2);
         }else{
				x += (app.gchr_atr_size_x[num] / 2);
         }

         if(mu == 0)
         {
				x += (app.gchr_atr_size_x[num]  - 1);
         }

         if(mu == 3)
         {
				y += (app.gchr_atr_size_y[num]  - 1);
         }

         mx = x;
         my = y;
		}

		//作業エリアでマップ判定取得
		mx /= 60;
		my /= 60;

		// The cell value is masked before the comparisons below.
		work = app.map_data[mx] [my] & 8447;

		//区切り座標の調整
		if(mod == 0)
		{
			//床はスリ抜け
			if(work > app.atrWlk[3] && work <= app.atrWlk[5])
			{
				// Cells in the range (atrWlk[3], atrWlk[5]] allow the full step. Every other cell
				// halves it.
				return(spd);
			}	
		}else{
			if(work > app.atrWlk[3])
			{
				if((mu & 1) == 0)
				{
					// Distance from the current position back to its cell's left or top edge: x
					// 130 gives |120 - 130| = 10.
					spd = (app.gchr_x[num] / 60) * 60 - app.gchr_x[num];
	         		if(spd < 0)	spd *= -1;
				}else{
					spd = (app.gchr_y[num] / 60) * 60 - app.gchr_y[num];
					if(spd < 0)	spd *= -1;
				}

				// For directions 0 and 3 this becomes the distance to the far edge: 60 - 10 = 50,
				// reaching 180. A position already on an edge gives 0 in every direction.
				if(mu == 0 || mu == 3)
				{
					if(spd > 0) spd = 60 - spd;
				}
			}
			return(spd);
		}

		return(spd / 2);
	}

	//--------------
	// モードと現在のキャラクタの位置から移動位置を補正する（分解能が粗いマップチップタイプのキャラクタのバグ対策）
	//--------------
	// num					キャラ番号
	// cod                  補正をかける基準（0はｘ、1はｙ）
	// pos					基準座標
	// 戻り値は補正後の値
	private int bos_correc_pos(GameLib app, int num, int cod, int pos)

	{
		// Returns 0 rather than pos when no correction applies.
		int ret;
		ret = 0;

		// When cod is 0 and move_muki is odd, a pos that lies right of gchr_x is pulled back one
		// cell: x 120 with pos 180 gives 120.
		if(cod == 0 && (app.gchr_move_muki[num] & 1) == 1)
		{
			if(pos - app.gchr_x[num] > 0)
			{
				ret = pos - 60;
			}
		}else if(cod == 1 && (app.gchr_move_muki[num] & 1) == 0) {
            if(pos - app.gchr_y[num] > 0)
            {
				ret = pos - 60;
			}
		}

		// The cod 1 case mirrors this for y when move_muki is even.
		return(ret);
	}

	//-----------------
	// 自分の座標にある床の高さ取得
	//-----------------
	private void chr_height_set(GameLib app, int num)
{
		int i, x, y;
        // width - 1 and height - 1, so corner 1 and corner 3 stay inside the box: a 60-pixel box
        // at x 120 samples x 120 and 179, both in cell 2.
        int w = app.gchr_atr_size_x[num] - 1;	//求める中心位置
        int h = app.gchr_atr_size_y[num] - 1;	//求める中心位置
		
		//スクロール中にキャラクタを載せたら高さが変になってしまうバグの対処
		if((app.gchr_flg2[num] & SYS_KEY_BUTTON_MOVE_END) != 0) {	//ボタン以外で移動が終了しているか
			// No heights are updated while this gchr_flg2 bit is set.
			return;
		}

		// Samples the four corners of the object box in order: top-left, top-right, bottom-left,
		// bottom-right. Each result goes into gchr_height[num][i].
		for(i = 0; i < 4; i++)
		{
			x = app.gchr_object_x[num];
			y = app.gchr_object_y[num];
			switch (i) {
                            case 0 : break;
                            case 1 : x += w; break;
                            case 2 : y += h; break;
                            case 3 : x += w; y += h; break;
                        }

			int hx, hy;

			hx = x / 60;
			hy = y / 60;

			// A corner outside the map leaves its previous height. Integer division truncates
			// toward zero, so x from -59 to -1 still gives cell 0 and passes this test.
			if((hx >= 0) && (hx < app.map_size_x) && (hy >= 0) && (hy < app.map_size_y))
			{
				// Only the low four bits of the height word are kept.
				app.gchr_height[num] [i] = (sbyte)(app.map_dat_height[hx] [hy] & 15);
			}
		}
	}

	//---------------------
    //プレイヤーナンバー指定のTableから移動制御キャラ数を算出する
    //---------------------
	private int get_map_item_num2(GameLib app, int map, int pla, int  mod)
{
		// Sums the first pla entries of the map's row: pla 2 gives entries 0 and 1. Any mod other
		// than 0 gives 0. pla must be at most 4, the row length.
		int i, max;

		max = 0;

		for(i = 0; i < pla; i++)
		{
			if(mod == 0)
			{
				max += map_flo_max_tbl[map] [i];
			}
		}

		return(max);
	}

	//-----------------
	//特定キャラクタの初期化
	//-----------------
	private void sp_chr_init(GameLib app)
	{
		int i;

		for(i = 0; i < 20; i++)
		{
			// Only the character-number slots and the count are cleared. The saved x, y, image and
			// direction slots keep their old values until rewritten.
			app.scr_hensu[3780 + i] = 0;//SP_CHR_NUM_TOP
		}
		app.scr_hensu[3736] = 0;    //SP_CHR_MAX_NUM
	}

	//------------------
	//特定キャラクタのリクエスト
	//------------------
	private void sp_chr_req(GameLib app, int num)
	{
		// The slot table in scr_hensu has a count at 3736, and 20 slots each of x (3740), y
		// (3760), character number (3780), image low byte (3800) and direction low byte (3820).
		int i, max;
		int j = 0;

		max = app.scr_hensu[3736];
		for(i = 0; i < max; i++)
		{
			j = i;
			// A character already registered gets its saved position, image and direction restored
			// into the live arrays.
			if(app.scr_hensu[3780 + j] == num)	//ソートチェック
			{
				//更新
				app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3740 + j];
				app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3760 + j];
				app.gchr_image_num[num] = (sbyte)(app.scr_hensu[3800 + j] & 0xFF);
				app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(app.scr_hensu[3820 + j] & 0xFF);
				break;
			}
		}
		// A character not yet registered is appended, recording its object position, when fewer
		// than 20 slots are used. With a full table nothing happens.
		if(i == max && i < 20)
		{
			j = i;
			app.scr_hensu[3780 + j] = (short)num;
			app.scr_hensu[3740 + j] = app.gchr_object_x[num];
			app.scr_hensu[3760 + j] = app.gchr_object_y[num];
			app.scr_hensu[3800 + j] = (short)(app.gchr_image_num[num] & 0xFF);
			app.scr_hensu[3820 + j] = (short)(app.gchr_muki[num] & 0xFF);
			app.scr_hensu[3736]++;
		}
	}

	//-----------------
	//指定キャラクタのサーチ対象idxを返す処理
	//-----------------
	//パラメータ
	// num				サーチ番号
	//戻り値は引っかかったところ指定したキャラクタが居なければ-1;
	private int sp_chr_idx_get(GameLib app, int num)
	{
		int i, max;
		var ret = -1;

		max = app.scr_hensu[3736];

		for(i = 0; i < max; i++)
		{
			int j = app.scr_hensu[3780 + i];
			// Slots holding 0 never match, so character 0 is never found. The result is the slot
			// index or -1.
			if(j != 0 && j == num)
			{
				ret = i;
				break;
			}
		}

		return(ret);
	}

	//-----------------
	//特定キャラクタの値を書き替える
	//-----------------
	private void sp_chr_hensu_set(GameLib app, int num)
	{
		// Copies the live position and low bytes of image and direction into the character's slot,
		// but only if it is registered.
		var idx = sp_chr_idx_get(app, num);

		if(idx >= 0)
		{
			app.scr_hensu[3740 + idx] = app.gchr_x[num];
			app.scr_hensu[3760 + idx] = app.gchr_y[num];
			app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[num] & 0xFF);
			app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[num] & 0xFF);
		}
	}

	//--------------
	// 特定キャラの座標情報を保存するかの判断。通信との連動で見る値が変わるのが嫌なので、ここに移動させた
	//--------------
	private int sp_chr_save_chk(GameLib app)
	{
		// Returns 1 as soon as any moving floor or registered character differs from its saved
		// values, and 0 when all match. Its comparisons mirror exactly what sp_chr_save writes.
		int i, max;
		int num, map, pla;
		int w;
		int cnt = 0;

		// Current map and place select the row of map_flo_max_tbl. Floors are checked only when
		// that entry is positive.
		map = app.scr_hensu[299];
		pla = app.scr_hensu[300];
		max = map_flo_max_tbl[map] [pla];

		if(max > 0) {
			// Scanning starts at index 2. Once flo_idx_max floors have been compared, any further
			// live floors are skipped.
			for(i = 2; i < app.eveChrCnt; i++)
			{
				if(app.gchr_move_type[i] == 5 && gchr_chk_life(app,i))
				{
					if(cnt == app.flo_idx_max){
						continue;
					}
						
					// Each floor uses three consecutive words from flo_start_idx + 3 × its table
					// column 1.
					w = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[i]] [1] * 3;

					if(app.scr_hensu[3737 + w] != app.gchr_x[i] || 
					   app.scr_hensu[3738 + w] != app.gchr_y[i])
					{
						return(1);
					}
		
					// Speed and direction are packed together: speed 4 and direction 2 give (4 <<
					// 8) | 2 = 1026.
					if(app.scr_hensu[3739 + w] != (short)((app.gchr_spd[i] << 8) | app.gchr_move_muki[i]))
					{
						return(1);
					}

					cnt++;
				}
			}
		}

		max = app.scr_hensu[3736];

		for(i = 0; i < max; i++)
		{
			var idx = i;
			num = app.scr_hensu[3780 + idx];

			// Slots holding character 0 are ignored.
			if(num > 0)
			{
				if(app.scr_hensu[3740 + idx] != app.gchr_x[num] || 
				   app.scr_hensu[3760 + idx] != app.gchr_y[num])
				{
					return(1);
				}
					
				if(app.scr_hensu[3800 + idx] != (app.gchr_image_num[num] & 0xFF))
				{
					return(1);
				}
					
				if(app.scr_hensu[3820 + idx] != (app.gchr_muki[num] & 0xFF))
				{
					return(1);
				}
			}
		}

		return(0);
	}

	//--------------
	// 流れ床と特定キャラの座標情報を保存
	//--------------
	private void sp_chr_save(GameLib app, int map, int pla)
	{
		int i, max;
		int num, w;
		int cnt = 0;

		// Writes the same floor slots and registered-character slots that sp_chr_save_chk
		// compares, so straight afterwards that check returns 0 until something moves.
		max = map_flo_max_tbl[map] [pla];

		if(max > 0) {
			for(i = 2; i < app.eveChrCnt; i++)
			{
				if(app.gchr_move_type[i] == 5 && gchr_chk_life(app, i))
				{
					if(cnt == app.flo_idx_max){
						continue;
					}

					w = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[i]] [1] * 3;

					// A floor's slot is flo_start_idx plus three times column 1 of its row; 3737, 3738 and
					// 3739 hold x, y and speed with direction.
					app.scr_hensu[3737 + w] = app.gchr_x[i];
					app.scr_hensu[3738 + w] = app.gchr_y[i];
					app.scr_hensu[3739 + w] = (short)((app.gchr_spd[i] << 8) | app.gchr_move_muki[i]);

					cnt++;
				}
			}
		}

		max = app.scr_hensu[3736];

		for(i = 0; i < max; i++)
		{
			var idx = i;
			num = app.scr_hensu[3780 + idx];

			if(num > 0)
			{
				app.scr_hensu[3740 + idx] = app.gchr_x[num];
				app.scr_hensu[3760 + idx] = app.gchr_y[num];
				app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[num] & 0xFF);
				app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[num] & 0xFF);
			}
		}
	}

	//--------------
	// 特定キャラの座標情報を保存（mode 0:全部 それ以外:指定キャラのみ）
	//--------------
	private void chr_lift_save(GameLib app, int map, int pla, int num, int mode)
	{
		// Writes live position, image and direction into the registered slots.
		int i, max;

		max = app.scr_hensu[3736];

		for(i = 0; i < max; i++)
		{
			var idx = i;
			int chr = app.scr_hensu[3780 + idx];

			// Mode 0 updates every slot with a non-zero character.
			if(mode == 0)
			{
				if(chr != 0)
				{
					app.scr_hensu[3740 + idx] = app.gchr_x[chr];
					app.scr_hensu[3760 + idx] = app.gchr_y[chr];
					app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[chr] & 0xFF);
					app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[chr] & 0xFF);
				}
			}
			else if(chr != 0 && chr == num)
			{
				// Other modes update only the slot holding num. num 0 never matches.
				app.scr_hensu[3740 + idx] = app.gchr_x[chr];
				app.scr_hensu[3760 + idx] = app.gchr_y[chr];
				app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[chr] & 0xFF);
				app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[chr] & 0xFF);
				break;
			}
		}
	}

	//--------------
	// 指定範囲に他の特定キャラやプレイヤーが居ないか
	// 居なければtrueを返す
	//--------------
	private bool lift_suc_chk(GameLib app, int num, int x, int y, int sizX, int sizY)
	{
		// Returns false when the box at (x, y) meets any other registered character or the player,
		// and true when it meets none.
		int i, max, chr;
		int sx, sy, ex, ey;
		int lx, ly, lex, ley;

		// Bounds are inclusive, so the tested box spans sizX + 1 pixels. A box at x 0 with sizX 60
		// reaches 60, and counts as blocked by a character saved at x 60.
		sx = x;
		sy = y;
		ex = sx + sizX;
		ey = sy + sizY;

		max = app.scr_hensu[3736];

		for(i = 0; i < max; i++)
		{
			chr = app.scr_hensu[3780 + i];

			if(chr != 0 && chr != num)
			{
				lx = app.scr_hensu[3740 + i];
				ly = app.scr_hensu[3760 + i];
				// Registered characters use their saved slot position with a fixed 60 by 60 box,
				// not their live position.
				lex = lx + 59;
				ley = ly + 59;

				if(sx <= lex && ex >= lx && sy <= ley && ey >= ly)
				{
					return false;
				}
			}
		}

		// The player's live box is also tested, unless num is the player.
		if(num != app.plyIdx)
		{
			lx = app.gchr_x[app.plyIdx];
			ly = app.gchr_y[app.plyIdx];
			lex = lx + (app.gchr_atr_size_x[app.plyIdx] - 1);
			ley = ly + (app.gchr_atr_size_y[app.plyIdx] - 1);

			if(sx <= lex && ex >= lx && sy <= ley && ey >= ly)
			{
				return false;
			}
		}

		return true;
	}

	//--------------
	// 固定床の初期化
	//--------------
	private void kotei_flo_init(GameLib app)
	{
		// Sets 16 empty slots (-1) and a count of 0.
		int i;

		app.kotei_flo_cnt = 0;

		for(i = 0; i < 16; i++)
		{
			app.kotei_flo_num[i] = -1;
		}
	}

	//--------------
	// 固定床のリクエスト
	//--------------
	private void kotei_flo_req(GameLib app, int num)
	{
		int i;
		int idx = -1;

		// Remembers the first free slot, but stops early when num is already registered.
		for(i = 0; i < 16; i++)
		{
			if(app.kotei_flo_num[i] == -1 && idx == -1)
			{
				idx = i;
			}
			else if(app.kotei_flo_num[i] == num)	//登録済み
			{
				idx = i;
				break;
			}
		}

		// A new entry is written only when the loop ran all 16 slots (so num was not found) and a
		// free slot exists. A full table adds nothing.
		if(i == 16 && idx != -1)
		{
			app.kotei_flo_num[idx] = (short)num;
			// Position and size are stored in whole cells, truncated: a width of 100 becomes 1
			// cell.
			app.kotei_flo_x[idx] = (short)(app.gchr_x[num] / 60);
			app.kotei_flo_y[idx] = (short)(app.gchr_y[num] / 60);
			app.kotei_flo_sx[idx] = (short)(app.gchr_atr_size_x[num] / 60);
			app.kotei_flo_sy[idx] = (short)(app.gchr_atr_size_y[num] / 60);
			app.kotei_flo_cnt++;
		}
	}

	//--------------
	// 固定床の解放
	//--------------
	private void kotei_flo_free(GameLib app, int num)
	{
		int i;
		int idx = -1;

		for(i = 0; i < 16; i++)
		{
			if(app.kotei_flo_num[i] == num)
			{
				idx = i;
				break;
			}
		}

		if(idx != -1)
		{
			app.kotei_flo_num[idx] = -1;
			app.kotei_flo_cnt--;

			// A count that would go negative resets the whole table.
			if(app.kotei_flo_cnt < 0)
			{
				kotei_flo_init(app);
			}
		}
	}

	//--------------
	// 指定セルが固定床の上かどうか
	// 上なら1を返す
	//--------------
	private int kotei_flo_chk(GameLib app, int mx, int my)
	{
		int i, cnt;
		int ret = 0;

		// Stops after kotei_flo_cnt occupied slots, so that count must equal the number of slots
		// not holding -1.
		for(i = 0, cnt = 0; cnt < app.kotei_flo_cnt && i < 16; i++)
		{
			if(app.kotei_flo_num[i] != -1)
			{
				// Cell ranges exclude their upper end: x 3 with sx 2 covers cells 3 and 4.
				if(mx >= app.kotei_flo_x[i] && mx < app.kotei_flo_x[i] + app.kotei_flo_sx[i] &&
				   my >= app.kotei_flo_y[i] && my < app.kotei_flo_y[i] + app.kotei_flo_sy[i])
				{
					ret = 1;
					break;
				}
				cnt++;
			}
		}

		return(ret);
	}

	//--------------
	// 流れ床の初期化
	//--------------
	private void mov_flor_init(GameLib app, int num)
	{
		// Gives num the next moving-floor row for this map and place. When no row matches, num is
		// registered as a fixed floor instead.
		int i, muki, pos, w, spd, key;
		int flg = 0;

		// Key of map (low 6 bits) and place: map 5, place 2 gives (5 << 2) | 2 = 22.
		key = ((app.scr_hensu[299] & 63) << 2) | app.scr_hensu[300];

		for(i = 0; flo_thk_tbl[i] [0] != -1; i++)
		{
			// Rows are matched in order of column 1, so floors must be initialised in that order.
			// Each match increments flo_idx_max.
			if(flo_thk_tbl[i] [0] == key && flo_thk_tbl[i] [1] == app.flo_idx_max)
			{
				flg = 1;

				app.gchr_think_val[num] = (short)i;
				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[i] [5];
				// Column 6 is doubled to get the base speed. Bit 128 of gchr_flg is set on the
				// floor.
				app.gchr_bas_spd[num] = (short)(flo_thk_tbl[i] [6] * 2);
				app.gchr_flg[num] |= 128;
				app.gchr_spd[num] = app.gchr_bas_spd[num];

				//フラグが立っていなければ止めておく
				if(flo_thk_tbl[i] [7] != 999 && app.scr_flg[flo_thk_tbl[i] [7]] == 0)
				{
					// A floor whose start flag (column 7, not 999) is clear starts with speed 0.
					// mov_flor_flg_chk starts it later.
					app.gchr_spd[num] = 0;
				}

				// Even column 2 gives direction 0 or 2, odd gives 3 or 1. The first of each pair
				// is chosen when end 3 is not beyond end 4.
				if((flo_thk_tbl[i] [2] & 1) == 0)
				{
					muki = (flo_thk_tbl[i] [3] <= flo_thk_tbl[i] [4]) ? 0 : 2;
				}else{
					muki = (flo_thk_tbl[i] [3] <= flo_thk_tbl[i] [4]) ? 3 : 1;
				}
				app.gchr_move_muki[num] = (sbyte)muki;

				// The first target is end 4, in pixels.
				pos = flo_thk_tbl[i] [4] * 60;

				w = app.flo_start_idx + app.flo_idx_max * 3;
				spd = (app.scr_hensu[3739 + w] >> 8) & 0xFF;

				// A slot with x -1 or a saved speed byte of 0 counts as unsaved and takes the
				// current position. A stopped floor saved with speed 0 therefore restarts from
				// where it now is.
				if(app.scr_hensu[3737 + w] == -1 || spd <= 0)
				{
					//保存されていなければ現在の座標を保存
					app.scr_hensu[3737 + w] = app.gchr_object_x[num];
					app.scr_hensu[3738 + w] = app.gchr_object_y[num];
				}else{
					//保存されている座標から復帰
					app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3737 + w];
					app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3738 + w];
					app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[3739 + w] & 0xFF);
					app.gchr_think_cnt[num] = 0;

					// A restored direction that differs from the computed one means the floor was
					// heading back, so end 3 becomes the target.
					if(muki != app.gchr_move_muki[num])
					{
						pos = flo_thk_tbl[i] [3] * 60;
					}
				}

				// Column 2 equal to 0 stores the target in gchr_bef_x. Any other value stores it
				// in gchr_bef_y.
				if(flo_thk_tbl[i] [2] == 0)
				{
					app.gchr_bef_x[num] = (short)pos;
				}else{
					app.gchr_bef_y[num] = (short)pos;
				}

				app.flo_idx_max++;
				break;
			}
		}

		//テーブルに無ければ固定床
		if(flg == 0)
		{
			kotei_flo_req(app, num);
		}
	}

	//--------------
	// 流れ床の動作開始フラグチェック
	// 動き出したら1を返す
	//--------------
	private int mov_flor_flg_chk(GameLib app, int num)
	{
		// Returns 1 only on the call where a stopped floor's flag is found set and its base speed
		// is restored. Every other call returns 0.
		int ret = 0;
		int idx = app.gchr_think_val[num];

		if(flo_thk_tbl[idx] [7] != 999 && app.gchr_spd[num] == 0 && app.scr_flg[flo_thk_tbl[idx] [7]] != 0)
		{
			app.gchr_spd[num] = app.gchr_bas_spd[num];
			ret = 1;
		}

		return(ret);
	}

	//--------------
	// 流れ床に乗っているキャラを一緒に移動させる
	// modeが0以外なら乗っているかどうかだけを返す
	//--------------
	private int mov_flor_hit_chk(GameLib app, int num, int x, int y, int mode)
	{
		int i, ex, ey, px, py, h;
		sbyte muki = app.gchr_move_muki[num];

		// The floor's box is a fixed 60 by 60 from its position.
		ex = app.gchr_x[num] + 59;
		ey = app.gchr_y[num] + 59;

		for(i = app.eveChrCnt - 1; i >= 0; i--)
		{
			// Skips num itself, the active player slot, and other floors. It also skips the sub
			// player unless bit value 2 of scr_hensu[3700] is set, and character 0 while
			// ply_efe_num is 1 with ply_efe_cnt running.
			if(i == num || i == app.ply_act_num || app.gchr_move_type[i] == 5
			|| (i == app.ply_sub_num && (app.scr_hensu[3700] & 2) == 0)
			|| (i == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0))
			{
				continue;
			}

			if(gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_18) == 0)
			{
				//足元の位置で判定
				px = app.gchr_x[i] + 30;
				// The rider's foot point is 30 pixels in and one step above its 60-pixel bottom.
				py = app.gchr_y[i] + (60 - 60 / cel_move_cnt);

				if(px >= app.gchr_x[num] && px <= ex && py >= app.gchr_y[num] && py <= ey)
				{
					// In a non-zero mode the first rider found gives 1 and nothing is moved.
					if(mode != 0)
					{
						return(1);
					}

					app.now_mov_flg = 4;
					app.gchr_flg[i] |= 128;

					if(app.plyIdx == i)
					{
						app.flo_ply_sub_flg = 2;
					}

					// Moves the rider in the floor's direction at the floor's speed. Bit 128 is
					// set only around this call.
					gctrl_gchr_move(app, i, muki, app.gchr_spd[num], 4, app.gchr_spd[num], 1);

					app.gchr_flg[i] &= ~128;

					//乗っているキャラも一緒に移動させる
					if(i == 0 && ply_status_chk(app, 0))
					{
						// When character 0 passes ply_status_chk, the active character is placed
						// on top of it: it shares its x, and its bottom lands 8 pixels below
						// character 0's top.
						h = app.gchr_y[i] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
						app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[i];
						app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)h;

						if(app.ply_act_num < 2)
						{
							// Keeps the fixed-point position equal to the pixel position shifted
							// left by 16, the state switch_on_chr_chk requires.
							app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] << 16;
							app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] << 16;
						}
					}

					if(i == app.ply_sub_num)
					{
						app.ply_sub_mov_flg = 1;
					}
				}
			}
		}

		return(0);
	}

	//--------------
	// 流れ床の思考（端まで来たら折り返す）
	//--------------
	private void mov_flor_think(GameLib app, int num, int x, int y)
	{
		int pos;
		int idx = app.gchr_think_val[num];
		sbyte muki = app.gchr_move_muki[num];

		// A floor whose column 2 is 0 turns around on x, using gchr_bef_x as its target. Any other
		// value uses y and gchr_bef_y.
		if(flo_thk_tbl[idx] [2] == 0)
		{
			pos = app.gchr_bef_x[num];

			// Reaching or passing the target snaps the floor onto it.
			if((muki == 2 && x <= pos) || (muki == 0 && x >= pos))
			{
				app.gchr_x[num] = app.gchr_object_x[num] = (short)pos;

				pos /= 60;
				// The next target is the other end: with ends 2 and 6, arriving at 360 (cell 6)
				// gives cell 2, so the target becomes 120.
				pos = (pos != flo_thk_tbl[idx] [3]) ? flo_thk_tbl[idx] [3] : flo_thk_tbl[idx] [4];

				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[idx] [5];
				app.gchr_bef_x[num] = (short)(pos * 60);
				// Reverses direction (0↔2, 1↔3) and reloads the wait count from column 5.
				app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
			}
		}else{
			pos = app.gchr_bef_y[num];

			if((muki == 1 && y <= pos) || (muki == 3 && y >= pos))
			{
				app.gchr_y[num] = app.gchr_object_y[num] = (short)pos;

				pos /= 60;
				pos = (pos != flo_thk_tbl[idx] [3]) ? flo_thk_tbl[idx] [3] : flo_thk_tbl[idx] [4];

				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[idx] [5];
				app.gchr_bef_y[num] = (short)(pos * 60);
				app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
			}
		}
	}

	//--------------
	// キャラクタ同士が重なっているかのチェック
	// mod 0:中心同士の距離で判定 それ以外:矩形で判定
	// 重なっていれば1を返す
	//--------------
	private int chr_succes_chk(GameLib app, int num, int idx, int mod)
	{
		// Returns 1 when num and idx overlap, else 0. Mode 0 does not check whether idx is alive.
		int dis, mx, my, ex, ey;

		if(mod == 0)
		{
			// A size of 0 or below is treated as 60. Otherwise the centre uses size - 1: a width
			// of 60 puts the centre 29 pixels in.
			int w = (app.gchr_atr_size_x[num] <= 0) ? 60 : app.gchr_atr_size_x[num] - 1;
			int h = (app.gchr_atr_size_y[num] <= 0) ? 60 : app.gchr_atr_size_y[num] - 1;

			mx = app.gchr_x[num] + w / 2;
			my = app.gchr_y[num] + h / 2;

			w = (app.gchr_atr_size_x[idx] <= 0) ? 60 : app.gchr_atr_size_x[idx] - 1;
			h = (app.gchr_atr_size_y[idx] <= 0) ? 60 : app.gchr_atr_size_y[idx] - 1;

			ex = app.gchr_x[idx] + w / 2;
			ey = app.gchr_y[idx] + h / 2;

			dis = sub_dis_get(app, mx, my, ex, ey);

			// Overlap in mode 0 means the distance value is 16 or less.
			if(dis <= 16)
			{
				return(1);
			}
		}else{
			// Inclusive box corners, so boxes sharing an edge pixel overlap.
			mx = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
			my = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);

			// In this mode idx must be alive and have KEY_DIR_18 clear.
			if(gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_18) == 0)
			{
				ex = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
				ey = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);

				if(app.gchr_x[num] <= ex && mx >= app.gchr_x[idx] &&
				   app.gchr_y[num] <= ey && my >= app.gchr_y[idx])
				{
					return(1);
				}
			}
		}

		return(0);
	}

}
