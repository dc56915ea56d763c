using UnityEngine;

public partial class gameSystem
	{
	//移動地点のベクトルを持つテーブル
	sbyte[][] move_point_tbl=new sbyte[][]{
	new sbyte[]{0,1},new sbyte[]{2,1},new sbyte[]{0,2},new sbyte[]{1,2},new sbyte[]{0,1,3},new sbyte[]{0,1,2},new sbyte[]{0,2,3}
	,new sbyte[]{1,2,3},new sbyte[]{2,1},new sbyte[]{2,2},new sbyte[]{1,2},new sbyte[]{3,3},new sbyte[]{2,3},new sbyte[]{1,0}
	};
	sbyte[][] move_point_tbl2=new sbyte[][]{
	new sbyte[]{0,1},new sbyte[]{2,3},new sbyte[]{0,2},new sbyte[]{1,3}
	};
	short[][] jmp_chk_hosei_tbl = System.Array.ConvertAll(new short[8][], _ => new short[2]);		// content not in the project; sized to the indexes read: vec 0..7, x and y

	/// <summary>
	/// 壁等があるかチェック
	/// </summary>
	/// <returns>判定したキャラがいる場木をセット (8192がセットされていたら引っかかっている)</returns>
	/// <param name="app">アプリケーションオブジェクト</param>
	/// <param name="num">番号</param>
	/// <param name="x">補正値</param>
	/// <param name="y">補正値</param>
	int mov_hit_chk(GameLib app, int num, short x, short y, sbyte vec,int mod)
		{
		int			i;
		int			souX, souY;
		int			disX, disY;
		int			vecCnt;
		int			sizX, sizY;
		int			mapX, mapY;
		int			toti;
		int			point;
		int			mizu;
		int			anaMapX=-1,anaMapY=-1;
		int			hedge_f,L_hit_f,blk_f;
		int			wlk_tmp = 0;
		int			hei_tmp;
		int			[]toti_tmp = new int[3];
		int			[]hei_work = new int[3];

		//地面にいる障害物キャラは移動しない
		if(app.gchr_move_type[num]==5)	return 0;

		vecCnt = 2;
		if(vec>=4)	vecCnt=3;
		sizX = app.gchr_atr_size_x[num] -1;
		sizY = app.gchr_atr_size_y[num] -1;
		anaMapX = anaMapY = -1;
		mizu = -1;
		toti = point = wlk_tmp = 0;
		hedge_f = L_hit_f = blk_f = 0;

		if(app.gchr_move_type[num]==11)	hedge_f = 1;		//キャラは障害物を地形としない


		for(i=0;i<vecCnt;i++)
		{
			// sou is the target point from x,y, and dis is the character's current position on the
			// same corner.
			souX = (int)x;   souY = (int)y;
			disX = (int)app.gchr_object_x[num];
			disY = (int)app.gchr_object_y[num];
			switch(move_point_tbl[vec][i])
			{
			case 1:	souX +=sizX;	disX +=sizX;	break;
			case 2:	souY +=sizY;	disY +=sizY;	break;
			case 3:	souX +=sizX;	souY +=sizY;
					disX +=sizX;	disY +=sizY;	break;
			}
			// Tiles are 60 px. Corner code 1 adds sizX, 2 adds sizY and 3 adds both. For example,
			// x=119 with sizX 59 checks tiles 1 and 2.
			mapX = souX/60;
			mapY = souY/60;
			// The sign test must stay ahead of the division. Integer division truncates toward
			// zero, so x = -30 would give tile 0 and pass as on the map.
			if( souX<0 || souY<0 || map_over_chk(app,num,mapX,mapY) == true)
			{	wlk_tmp = app.atrWlk[1];		//配列内に入ってない場合は壁があることにする
				break;
			}
			wlk_tmp =toti_tmp[i] = map_hit_get(app,num,mapX,mapY,0);
			toti = app.map_hit_base;
			mizu = app.map_dat_height[mapX][mapY]&0x0f;
			hei_work[i] = (app.gchr_height[num][move_point_tbl[vec][i]]);
			// A corner whose stored height differs from the tile's height may only move by exactly
			// one level, onto a stair tile. When the target is higher, the stair test uses the
			// tile the corner currently stands on.
			if(hei_work[i] != mizu && hedge_f==0)
			{	mizu = hei_work[i] - mizu;
				if(mizu<0)
				{	toti_tmp[i] = map_hit_get(app,num,(int)disX/60,(int)disY/60,0);
					toti = app.map_hit_base;
					mizu *= -1;
				}
				if(mizu!=1 || toti_kaidan_chk(app,toti_tmp[i])==false)
				{	wlk_tmp = app.atrWlk[1];
					toti = wlk_tmp;
				}
				else
				{
					hei_work[i] = (int)(app.map_dat_height[mapX][mapY]&0x0f);
				}
			}
			if(wlk_tmp>app.atrWlk[22])		//配列外・壊れる壁以上なら判定入る
			{	int	toti_max;
				// If atrWlk[11] is 0, the upper bound falls back to the first nonzero value of
				// atrWlk[10] or atrWlk[9]. If all are 0, toti_max stays 0.
				toti_max = app.atrWlk[11];
				if(toti_max==0)
				{	for(int n=10;toti_max==0 && n>8;n--)	toti_max = app.atrWlk[n];
				}
				if(wlk_tmp<=toti_max && app.atrCnt_hedge_hit>0)
				{		//横方向の当たり
					if(hedge_hit_chk(app,wlk_tmp,move_point_tbl[vec][i],
						disX,disY,souX,souY,mapX,mapY)<0)	wlk_tmp &= 8192;
				}
				else if(wlk_tmp<=app.atrWlk[15] && app.atrCnt_L_hit>0)
				{		//挟む方向の当たり
					if(L_hit_chk(app,wlk_tmp,move_point_tbl[vec][i],
						disX,disY,souX,souY,mapX,mapY)<0)	wlk_tmp &= 8192;
				}
				else if(wlk_tmp<=app.atrWlk[19] && app.atrCnt_blk_hit>0)
				{		//上から被さる方向の当たり
					if(blk_hit_chk(app,wlk_tmp,move_point_tbl[vec][i],
						x,y,sizX,sizY,mapX,mapY)<0)	wlk_tmp &= 8192;
				}
			}
			// Values at or above atrWlk[1] are walls, and bit 8192 means a character or warp
			// blocked the move. For the player, on the first corner of a straight move, the second
			// corner is then tested for a character.
			if(wlk_tmp>=app.atrWlk[1] || (wlk_tmp&8192)!=0)	//もう移動できないので抜ける
			{	if(app.gchr_char_type[num]==0				//プレイヤー
					 && (wlk_tmp&8192)==0 && i==0 && vec<=3)
				{	souX = (int)x;   souY = (int)y;
					switch(move_point_tbl[vec][1])
					{
					case 1:	souX +=sizX;	break;
					case 2:	souY +=sizY;	break;
					case 3:	souX +=sizX;	souY +=sizY;	break;
					}
					if(chr_hit_chk(app,num,(short)souX,(short)souY,0)>0)
					{	app.ply_hit_mst = 1;
						wlk_tmp = 8192;				//当たるキャラがいるので
					}
					else if(gctrl_ex_worp_hit_chk(app,num,(short)souX,(short)souY)==0)	//ワープ床にいるか
					{										//ワープしていなかったらワープまで移動
						wlk_tmp |= 8192;
					}
				}
				break;
			}

			// Enemies other than bombs treat the atrWlk[21]..atrWlk[3] band as a wall, but only
			// when atrWlk[3] is nonzero.
			if(app.gchr_char_type[num]==1				//敵キャラ
				&& app.gchr_move_type[num]!=9			//爆弾類は判定無し
				&& app.atrWlk[21]<=wlk_tmp
				&& app.atrWlk[3]>0						//障害判定無しで
				&& wlk_tmp<=app.atrWlk[3])	//下記の障害物なら
			{	wlk_tmp = app.atrWlk[1];		//移動できない
				break;
			}

			int	chrNum;
			if((chrNum=chr_hit_chk(app,num,(short)souX,(short)souY,2))>=0)
			{	if(num==app.plyIdx && app.gchr_char_type[chrNum]==1)
				{	app.ply_hit_mst = 1;
				}
				wlk_tmp |= 8192;
				break;
			}
			else if(gctrl_ex_worp_hit_chk(app,num,(short)souX,(short)souY)==0)		//ワープ床にいるか
			{										//ワープしていなかったら行けないことにする
				wlk_tmp |= 8192;
				break;
			}
		}

		if(wlk_tmp<app.atrWlk[1] && (wlk_tmp&8192)==0)
		{	for(i=1;i<vecCnt;i++)
			{	if(toti_tmp[0]>=app.atrWlk[23] && toti_tmp[i]>=app.atrWlk[23] && hei_work[0]!=hei_work[i])		//二重扉
				{	return 0x000f|0x0030;
				}
			}
			if(mod==0)
			{	for(i=0;i<vecCnt;i++)	app.gchr_height[num][move_point_tbl[vec][i]] = (sbyte)hei_work[i];
			}
		}
        // Bit 0x4000 is cleared here. Bit 8192 remains for callers to test.
        return  (wlk_tmp & ~0x4000);						//判定用なので0x4000のビットを消して返す
	}

	void gchr_hig_get(GameLib app,int num,short x,short y)
		{
		}

	/// <summary>
	/// 判定したキャラを取得(足もとのキャラを判定する)
	/// </summary>
	/// <returns>キャラIdx(-1なら無し)</returns>
	/// <param name="app">アプリケーションオブジェクト</param>
	/// <param name="num">番号</param>
	/// <param name="pos">補正値</param>
	/// <param name="muki">0:左 1:下 2:右 3:上</param>
	/// <param name="mode">0:会話 0x08:押している間</param>
	int talk_chk(GameLib app,int num,UnityEngine.Vector3 pos,float muki,int mode)
		{
		int idx;			//作業用
		int ret = -1;	//返り値(-1:該当キャラ無し)
		int buttonFl = 0;		//TDS:ボタンON/OFF考慮

		// The button bit is removed so the mode comparisons below see only the mode value. It is
		// passed on to the search only in the mode-0 case.
		if((mode&SYS_KEY_BUTTON_ON)!=0)		//TDS:ボタンON/OFF考慮
		{	mode &= ~SYS_KEY_BUTTON_ON;
			buttonFl |= SYS_KEY_BUTTON_ON;
		}

		//足の下のキャラを調べる

		if(ret==-1)
		{	if(mode==0)
			{	if((idx=gctrl_chr_idx_search(app,num,pos
							   ,(128|buttonFl|mode)))!=-1)
	//調べた位置にキャラがいたら
				{	if((mode!=0 && app.gchr_char_type[idx]!=2
							 && app.gchr_char_type[idx]!=9
							 && app.gchr_char_type[idx]!=5
							 && app.gchr_char_type[idx]!=15
							 && app.gchr_char_type[idx]!=11
							 && app.gchr_char_type[idx]!=12)		//2重ダッシュ
					 || (mode==0 && (app.gchr_char_type[idx]==2
							 || app.gchr_char_type[idx]==5
							 || app.gchr_char_type[idx]==15
							 || app.gchr_char_type[idx]==9
							 || app.gchr_char_type[idx]==11
							 || app.gchr_char_type[idx]==12)))	//2重ダッシュ
					{	ret = idx;		//返り値にセット
					}
				}
			}
			else
			{	if((idx=gctrl_chr_idx_search(app,num,pos,mode))!=-1)
				{	ret = idx;			//返り値にセット
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 判定したキャラを取得(指定した方向にキャラが無いか調べる＆プレイヤーの座標を保存する)
	/// </summary>
	/// <returns>キャラIdx(-1なら無し)</returns>
	/// <param name="app">アプリケーションオブジェクト</param>
	/// <param name="num">番号</param>
	/// <param name="x">補正値</param>
	/// <param name="y">補正値</param>
	/// <param name="vec">0:左 1:下 2:右 3:上</param>
	/// <param name="mode">0:会話 0x08:押している間</param>
	int talk_chk(GameLib app,int num,short x,short y,sbyte vec,int mode)
	{
		int	chk;
		chk = talk_chk_sub(app, num, x, y, vec, mode,-1,-1);
		// Only characters 0 and 1 record the fall position, and only on a positive result.
		if(mode!=99 && chk>0 && num<2)		//押された足場でゲーム終了判定
		{	app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
			app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
		}
		return chk;
	}

	int talk_chk_sub(GameLib app,int num,short x,short y,sbyte vec,int mode,int not_chk,int dist)
		{
		return -1;
		}

	/// <summary>
	/// キャラと壁の当たり判定
	/// </summary>
	/// <returns>0:当たり  !0:無し</returns>
	/// <param name="app">アプリケーションオブジェクト</param>
	/// <param name="num">番号</param>
	/// <param name="x">補正値</param>
	/// <param name="y">補正値</param>
	int map_floor_chk(GameLib app,int num,int x,int y,int vec,int flg)
		{
		int i, sx, sy;			//X,Y一時保存用
		int work = 0;					//作業用
		int wlk;						//地面種類
		int sizx, sizy;

		sizx = app.gchr_atr_size_x[num] - 1;
		sizy = app.gchr_atr_size_y[num] - 1;

		for(i=0;i<4;i++)
			{
			sx = x;
			sy = y;
			// Each corner in turn (flg 1 counts all four; a move_point_tbl2 row names only the two of one edge).
			switch(i)
				{
				case 1:	sx +=sizx;	break;
				case 2:	sy +=sizy;	break;
				case 3:	sx +=sizx;	sy +=sizy;	break;
				}

			// Only the low 12 bits of a tile are its ground type. The same mask is used at 484 and
			// 680.
			wlk = app.map_data[sx/60][sy/60] & 0x0fff;
			// && binds tighter than ||. When atrWlk[7] is 0, the range runs from atrWlk[21] to
			// atrWlk[3].
			if(wlk>=app.atrWlk[21] && wlk<=app.atrWlk[7] ||
			   app.atrWlk[7]==0 && wlk>=app.atrWlk[21] && wlk<=app.atrWlk[3])
			{	if(wlk<=app.atrWlk[3])	continue;
				if(wlk<=app.atrWlk[5])
				{	work++;
					// With flg 1, returns 1 only when all 4 corners lie in the
					// atrWlk[3]..atrWlk[5] band.
					if(flg == 1 && work >= 4)	return 1;
				}
				else if((sbyte)app.atrWlk[7]!=-1 && wlk<=app.atrWlk[7] && flg==2)	return 1;
			}
			}
		return 0;
		}

	/// <summary>
	/// 移動する際にはしごに当たっているか調べる
	/// </summary>
	int hedge_hit_chk(GameLib app,int toti,int point,int souX,int souY,int disX,int disY,int mapX,int mapY)
		{
		int		temp;
		// The two points are sorted so sou is the smaller coordinate and dis the larger. This is
		// why callers may pass them in either order.
		if(souX>disX){	temp = disX;	disX = souX;	souX = temp;}
		if(souY>disY){	temp = disY;	disY = souY;	souY = temp;}
		mapX *= 60;	mapY *= 60;
		// Bands are tested in rising order of atrWlk[8..11]. Each bar is a strip 60/cel_move_cnt
		// wide along one tile edge; with 6, that is mapY..mapY+10 for up and from mapY+40 for
		// down. -1 means the swept span misses the strip.
		if(toti<=app.atrWlk[8] && app.atrWlkCnt[8]>0)	//上への梯子
			{if(souY>mapY+60/cel_move_cnt || disY<mapY)
				{if((point&2)==0 || souY-(mapY+60/cel_move_cnt)>60)
					{return -1;		//判定無し
					}
				}
			}
		else if(toti<=app.atrWlk[9] && app.atrWlkCnt[9]>0)	//下への梯子
			{if(souY>mapY+60 || disY<mapY+(60-60/cel_move_cnt*2))
				{if((point&2)==2 || mapY+(60-60/cel_move_cnt*2)-souY>60)
					{return -1;		//判定無し
					}
				}
			}

		else if(toti<=app.atrWlk[10] && app.atrWlkCnt[10]>0)	//左への梯子
			{if(souX>mapX+60/cel_move_cnt || disX<mapX)
				{if((point&1)==0 || souX-(mapX+60/cel_move_cnt)>60)
					{return -1;		//判定無し
					}
				}
			}
		else if(toti<=app.atrWlk[11] && app.atrWlkCnt[11]>0)	//右への梯子
			{if(souX>mapX+60 || disX<mapX+(60-60/cel_move_cnt*2))
				{if((point&1)==1 || mapX+(60-60/cel_move_cnt*2)-souX>60)
					{return -1;		//判定無し
					}
				}
			}
		return toti;
		}

	/// <summary>
	/// 挟む形の当たり判定
	/// </summary>
	int L_hit_chk(GameLib app,int toti,int point,int souX,int souY,int disX,int disY,int mapX,int mapY)
		{
		int		temp;
		if(souX>disX){	temp = disX;	disX = souX;	souX = temp;}
		if(souY>disY){	temp = disY;	disY = souY;	souY = temp;}
		mapX *= 60;	mapY *= 60;
		// This returns -1 only when both the vertical strip and the horizontal strip are missed.
		// atrWlk[12] or atrWlk[14] splits each band into left and right.
		if(toti<=app.atrWlk[13] && app.atrWlkCnt[13]>0)	//L字→
			{if(souY>mapY+60/cel_move_cnt || disY<mapY)
				{if((point&2)==0 || souY-(mapY+60/cel_move_cnt)>60)
					{if(toti<=app.atrWlk[12])
						{	if(souX>mapX+60/cel_move_cnt || disX<mapX)
							{if((point&1)==0 || souX-(mapX+60/cel_move_cnt)>60)
								{return -1;		//判定無し
								}
							}
						}
					else
						{	if(souX>mapX+60 || disX<mapX+(60-60/cel_move_cnt*2))
							{if((point&1)==1 || mapX+(60-60/cel_move_cnt*2)-souX>60)
								{return -1;		//判定無し
								}
							}
						}
					}
				}
			}
		else if(toti<=app.atrWlk[15] && app.atrWlkCnt[15]>0)	//L字↓
			{if(souY>mapY+60 || disY<mapY+(60-60/cel_move_cnt*2))
				{if((point&2)==2 || mapY+(60-60/cel_move_cnt*2)-souY>60)
					{if(toti<=app.atrWlk[14])
						{	if(souX>mapX+60/cel_move_cnt || disX<mapX)
							{if((point&1)==0 || souX-(mapX+60/cel_move_cnt)>60)
								{return -1;		//判定無し
								}
							}
						}
					else
						{	if(souX>mapX+60 || disX<mapX+(60-60/cel_move_cnt*2))
							{if((point&1)==1 || mapX+(60-60/cel_move_cnt*2)-souX>60)
								{return -1;		//判定無し
								}
							}
						}
					}
				}
			}
		return toti;
		}

	/// <summary>
	/// 移動する際にブロックに当たっているか調べる
	/// </summary>
	int blk_hit_chk(GameLib app,int toti,int point,int x,int y,int sizX,int sizY,int mapX,int mapY)
		{
		mapX *= 60;
		mapY *= 60;
		// Compares the full box x..x+sizX, y..y+sizY with one corner square of the tile. -1 means
		// there is no overlap.
		if(toti<=app.atrWlk[16] && app.atrWlkCnt[16]>0)	//左
			{if(x>mapX+60/cel_move_cnt || x+sizX<mapX
				|| y>mapY+60/cel_move_cnt || y+sizY<mapY)
				{
					return -1;
				}
			}
		else if(toti<=app.atrWlk[17] && app.atrWlkCnt[17]>0)	//右
			{if(x>mapX+60 || x+sizX<mapX+(60-60/cel_move_cnt*2)
				|| y>mapY+60/cel_move_cnt || y+sizY<mapY)
				{
					return -1;
				}
			}
		else if(toti<=app.atrWlk[18] && app.atrWlkCnt[18]>0)	//上
			{if(x>mapX+60/cel_move_cnt || x+sizX<mapX
				|| y>mapY+60 || y+sizY<mapY+(60-60/cel_move_cnt*2))
				{
					return -1;
				}
			}
		else if(toti<=app.atrWlk[19] && app.atrWlkCnt[19]>0)	//下
			{if(x>mapX+60 || x+sizX<mapX+(60-60/cel_move_cnt*2)
				|| y>mapY+60 || y+sizY<mapY+(60-60/cel_move_cnt*2))
				{
					return -1;
				}
			}
		return toti;
		}

	/// <summary>
	/// プレイヤージャンプ判定
	/// </summary>
	/// <returns>0未満は当たって-1以外は判定あり　-1判定無し</returns>
	int ply_jump_chk(GameLib app,int x,int y,sbyte vec)
		{return ply_jump_chk_sub(app,x,y,vec,0);
		}

	public int ply_jump_chk_sub(GameLib app,int x,int y,sbyte vec,int mode)
		{
		int			i, j;
		int			souX, souY;
		int			disX = 0, disY = 0;
		int			sizX, sizY;
		int			jump_cnt;
		int			jump_masu = 0;
		int			mapX = 0,mapY = 0;
		int			toti = 0;
		int			d_mapX = -1,d_mapY = -1;
		int			ret = -1;
		int			jumpFlg = 0;
		int			hei_temp;
		int			[]hei_work = new int[2];

		if(mode==0 && vec!=3)
			{return -1;}
		if(app.plyIdx==0 && app.ply_efe_num>=0)		{return -1;}			//バグ処理のため

		sizX = app.gchr_atr_size_x[app.plyIdx] -1;
		sizY = app.gchr_atr_size_y[app.plyIdx] -1;

		disX = disY = d_mapX = d_mapY = jumpFlg = jump_masu = 0;

		for(i=0;i<2;i++)
		{
			souX = (int)x;	souY = (int)y;
			jump_cnt = jump_masu = 1;
			switch(move_point_tbl[vec][i])
			{
			case 1:	souX +=sizX;	break;
			case 2:	souY +=sizY;	break;
			case 3:	souX +=sizX;	souY +=sizY;	break;
			}

			d_mapX = souX/60;
			d_mapY = souY/60;
			disX = souX;
			disY = souY;
			if(souX<0 || souY<0 || map_over_chk(app,app.plyIdx,d_mapX,d_mapY)==true)	break;
			toti = app.map_data[d_mapX][d_mapY] & 0x0fff;
			if(app.atrWlk[20]==1499 || toti>app.atrWlk[20]
				 || (vec&1)==0 && toti>=app.atrWlk[1])
			{	ret = -2;						//判定入れない
				break;
			}

			hei_temp = app.map_dat_height[d_mapX][d_mapY]&0x0f;
			hei_work[i] = app.gchr_height[app.plyIdx][move_point_tbl[vec][i]];
			if(hei_work[i] != hei_temp)
			{	hei_temp = hei_work[i] - hei_temp;
				if(hei_temp<0)
				{	if((vec&1)==1 && toti>=app.atrWlk[1] && toti<=app.atrWlk[20])	//2Dは横方向だけ
					{while(true)												//ループ脱出用
						{	ret = 0;
							disX = (int)app.gchr_object_x[app.plyIdx];
							disY = (int)app.gchr_object_y[app.plyIdx];
							if(i>0)
							{	disX += jmp_chk_hosei_tbl[vec][0];
								disY += jmp_chk_hosei_tbl[vec][1];
							}
							disX = muki_pos_get(app,0,(short)disX,vec,60*jump_cnt);
							disY = muki_pos_get(app,1,(short)disY,vec,60*jump_cnt);
							d_mapX = disX/60;		d_mapY = disY/60;
							if(disX<0 || disY<0 || map_over_chk(app,app.plyIdx,d_mapX,d_mapY))
							{//地面外はだめ
								ret = -2;
							}
							else
							{	toti = map_data_get(app,d_mapX,d_mapY);
								if(toti>=app.atrWlk[1])
								{if(toti<=app.atrWlk[20])			//2Dは障害物のみチェック	青珠なら
									{	jump_cnt++;
										if(jump_cnt<=2)	continue;	//もう1ブロック先を判定
									}
									ret = -2;	//障害物判定入れない
								}
								else if(hei_work[i]-(app.map_dat_height[d_mapX][d_mapY]&0x0f)>0)
								{	jumpFlg++;							//高さが違えば特殊判定
								}
								else	ret = -1;	//判定入れる
							}
						break;
						}
						// jumpFlg counts lower corners in its units digit and higher corners in
						// its tens digit. %10==2 means both corners found lower ground, so the
						// jump goes jump_cnt tiles down.
						if(ret<0)	break;
						disX = muki_pos_get(app,0,(short)x,vec,60*(jump_cnt-1));	//1マス先移動前の座標をセット
						disY = muki_pos_get(app,1,(short)y,vec,60*(jump_cnt-1));
						if(jumpFlg%10==2)
						{	jump_masu = jump_cnt;
							ret = 1;							//下に降りる場合は２Ｆまでジャンプさせる
						}
					}
					else
					{	ret = -1;	//判定入れる
						break;
					}
				}
				else
				{	if(jumpFlg/10==1)	ret = 2;	//上る場合は1Fだけジャンプさせる
					jumpFlg += 10;
				}
			}
		// Runs 60/(60/cel_move_cnt) sub-steps along the jump path. With cel_move_cnt 6 that is 6
		// steps of 10 px. A character hit anywhere on the path gives -3.
		for(jump_cnt=0;jump_cnt<60/(60/cel_move_cnt);jump_cnt++)		//動く途中に壁や障害物がいないか
			{
			souX = muki_pos_get(app,0,(short)disX,vec,60/cel_move_cnt * jump_cnt);
			souY = muki_pos_get(app,1,(short)disY,vec,60/cel_move_cnt * jump_cnt);
			if(chr_hit_chk(app,app.plyIdx,(short)souX,(short)souY,0)>=0)	{ret = -3;	break;}
			}
			if(ret==-3)		break;
		}

		if(ret==2 && hei_work[0]!=hei_work[1])		//上の場合はまっすぐ上る時のみ
		{	ret = -1;
		}

		// The target goes to slots (plyIdx+1)*2 and the next one, so player 0 uses 2,3 and player
		// 1 uses 4,5. Slots 0,1 belong to the bomb.
		if(ret>0 && mode==0)
			{	app.ply_act_mov_pos[(app.plyIdx+1)*2] = muki_pos_get(app,0,
					app.gchr_object_x[app.plyIdx],vec,60*jump_masu);
				app.ply_act_mov_pos[(app.plyIdx+1)*2+1] = muki_pos_get(app,1,
					app.gchr_object_y[app.plyIdx],vec,60*jump_masu);
			}

		return ret;
		}

	/// <summary>
	/// 持っている物を投げた時の判定
	/// </summary>
	int chr_throw_chk(GameLib app,int num,int masu,int ofsy)
		{int ret = chr_throw_chk_sub(app,num,masu,ofsy,(int)app.plyIdx);
		if(ret==1)
			{if(num<2)
				{app.ply_act_mov_pos[(num+1) * 2] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[(num+1) * 2 + 1] = app.throw_chk_pos[1];
				}
			else		//爆弾士の爆弾
				{app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
				}
			}
		return ret;
		}

	/// <summary>
	/// 持っている物を投げた時の判定
	/// </summary>
	int chr_throw_chk_sub(GameLib app,int num,int masu,int ofsy,int oya)
		{
		int 	chkX,chkY,disX,disY,posX,posY,baseX,baseY,sizX,sizY,mapX,mapY;
		int		floorLv,skipCnt,pt,heiDiff,dist,result,step,sameCnt,stepMax,err;
		int		muki;
		int	[]hei_chk = new int[2];
		int	[]hei_chk2 = new int[2];
		int	[]toti_chk = new int[2];
		int	[]toti_chk2 = new int[2];
		//持たれるキャラのサイズを判定で使用
		sizX = app.gchr_atr_size_x[num] -1;
		sizY = app.gchr_atr_size_y[num] -1;
		posX = posY = 0;
		heiDiff = result = 0;
		floorLv = sameCnt = skipCnt = err = 0;
		muki = app.gchr_muki[oya];		//持つキャラの向き

		baseX = (int)app.gchr_object_x[oya];		//回転する中心点を持
		baseY = (int)app.gchr_object_y[oya] + ofsy;//  つキャラの座標に設定

		int work1,work2;
		
		int iCulyDat_sec = 30;
		if(num== app.ply_sub_num)		//爆弾士が投げた
			iCulyDat_sec = 30;
		// Snaps the throw origin to the nearest multiple of iCulyDat_sec. work1 is the distance
		// down and work2 the distance up. For example, 100 gives 10 and 20, so it becomes 90. 110
		// gives 20 and 10, so it becomes (110+29)/30*30 = 120.
		work1 = baseX - (baseX/iCulyDat_sec)*iCulyDat_sec;
		if(work1 < 0)	work1 *= -1;
		work2 = (baseX/iCulyDat_sec+1)*iCulyDat_sec - baseX;
		if(work2 < 0)	work2 *= -1;
		if(work1<work2)
		{	if(work1<iCulyDat_sec)	baseX = (baseX/iCulyDat_sec)*iCulyDat_sec;	//マスの中心に無ければ
		}
		else
		{	if(work2<iCulyDat_sec)	baseX = (baseX + iCulyDat_sec-1)/iCulyDat_sec*iCulyDat_sec;
		}

		work1 = baseY - (baseY/iCulyDat_sec)*iCulyDat_sec;
		if(work1 < 0)	work1 *= -1;
		work2 = (baseY/iCulyDat_sec+1)*iCulyDat_sec - baseY;
		if(work2 < 0)	work2 *= -1;
		if(work1<work2)
		{	if(work1<iCulyDat_sec)	baseY = (baseY/iCulyDat_sec)*iCulyDat_sec;	//マスの中心に無ければ
		}
		else
		{	if(work2<iCulyDat_sec)	baseY = (baseY + iCulyDat_sec-1)/iCulyDat_sec*iCulyDat_sec;
		}
		int startX = baseX, startY = baseY;

		//投げ位置が敵キャラの足もとなら ok
		if(masu == 0)		//持つキャラと同じ位置にいるのでoK
		{
			if(num<2 || app.bomb_chr_idx!=-1 && num==app.bomb_chr_idx)
			{
				app.throw_chk_pos[0] = app.gchr_x[oya];
				app.throw_chk_pos[1] = app.gchr_y[oya];
				return 1;
			}
		}

		// For example, masu 2 gives 14 steps, and dist is clamped to 120 px so the last step lands
		// on a tile edge.
		stepMax = masu*6+2;		//敵爆弾は 斜め進みを考慮しない

		for(step=0;step<stepMax;step++)
			{dist = 60/cel_move_cnt * (step+skipCnt);
			if(dist>=masu*60)	dist = masu*60;		//最後はキッチリ割り切れる値にする
			posX = muki_pos_get(app,0,(short)startX,(sbyte)muki,dist);
			posY = muki_pos_get(app,1,(short)startY,(sbyte)muki,dist);
			toti_chk[0] = toti_chk[1] = err = 0;

			for(pt=0;pt<2;pt++)
				{chkX = posX; chkY = posY;
				disX = baseX;
				disY = baseY;
				switch(move_point_tbl[muki][pt])
					{
					case 1:		chkX +=sizX;	disX +=sizX;					break;
					case 2:		chkY +=sizY;	disY +=sizY;					break;
					case 3:		chkX +=sizX;	chkY +=sizY;	disX +=sizX;	disY +=sizY;	break;
					}
				mapX = chkX/60;		mapY = chkY/60;

				if(chkX<0 || chkY<0 || map_over_chk(app,num,mapX,mapY)==true)			//キャラなら画面外は無し
				{	if(skipCnt==0)
					{toti_chk[pt] = result = -1;
					break;
					}
					stepMax = step;
					err = -1;
				}
				else
				{
				toti_chk2[pt] = app.map_data[mapX][mapY] & 0x0fff;		//地面種類
				if(toti_chk2[pt] > app.atrWlk[20])
					{toti_chk[pt] = -2;							//判定なしをセット
					if(toti_chk2[pt] > app.atrWlk[22])
						{	if(toti_chk2[pt] <= app.atrWlk[11])
							{if(hedge_hit_chk(app,toti_chk2[pt],move_point_tbl[muki][pt],
									disX,disY,chkX,chkY,mapX,mapY) < 0)	toti_chk[pt] = 0;		//移動できない
							}
						else if(toti_chk2[pt] <= app.atrWlk[15])
							{if(L_hit_chk(app,toti_chk2[pt],move_point_tbl[muki][pt],
									disX,disY,chkX,chkY,mapX,mapY) < 0)	toti_chk[pt] = 0;		//移動できない
							}
						else if(toti_chk2[pt] <= app.atrWlk[19])
							{if(blk_hit_chk(app,toti_chk2[pt],move_point_tbl[muki][pt],
									posX,posY,sizX,sizY,mapX,mapY) < 0)	toti_chk[pt] = 0;		//移動できない
							}
						}
					if(toti_chk[pt] < 0)
						{	stepMax = step;			//マックス値を現在値にセットして
							err = -1;
						}
					}
				// Bombs ignore the holder, ply_sub_num and type-1 characters. Thrown characters
				// stop on any hit. Step 0 is never tested, so the start cannot block.
				if(num>=2)			//爆弾なら
				{	int	hitNum;
					if(step>0 && (hitNum=chr_hit_chk_throw(app,num,(short)chkX,(short)chkY,1))>=0
						   && hitNum!=oya 
						   && hitNum!=app.ply_sub_num
						   && app.gchr_char_type[hitNum]!=1)		//プレイヤー以外
					{	stepMax = step;			//マックス値を現在値にセットして
						err = -2;
					}
				}
				else			//キャラが投げた時には
				{	if(step>0 && chr_hit_chk_throw(app,num,(short)chkX,(short)chkY,1)>=0)
						{	stepMax = step;			//マックス値を現在値にセットして
							err = -2;
						}
				}
				hei_chk[pt] = (int)app.map_dat_height[mapX][mapY]&0x0f;
				// Marks each corner: 888 for a one-level rise, 99 for a climbable rise on a
				// vertical direction that lies at least 6 steps before the end, and 999 for the
				// same or lower floor. Other rises end the throw.
				if(hei_chk[pt]!=app.gchr_height[oya][move_point_tbl[muki][pt]]
					 && heiDiff!=888 && toti_chk[pt]>=0 && err>=0)
					{heiDiff = hei_chk[pt]-app.gchr_height[oya][move_point_tbl[muki][pt]];
					if(heiDiff>0)
						{if(toti_chk2[pt]>=app.atrWlk[1] && toti_chk2[pt]<=app.atrWlk[20])	//横梯子
							{if(stepMax-step>=6 && (muki&1)==1)
								{toti_chk[pt] = 99;	//もう1マス先ならまだ判定
								}
							else
								{stepMax = step;			//マックス値を現在値にセットして終了
								err = -3;
								}
							}
						else if(step>1 || heiDiff!=1)
							{stepMax = step;
							err = -4;
							}
						if(heiDiff==1)	toti_chk[pt] = 888;
						}
					else
						{if(app.oldMapX[pt]!=mapX || app.oldMapY[pt]!=mapY)
							{if(hei_chk2[pt]!=hei_chk[pt])
								{if(stepMax-step<6)
									{stepMax = step;		//マックス値を現在値にセットして
									err = -5;
									}
								}
							app.oldMapX[pt] = mapX;
							app.oldMapY[pt] = mapY;
							hei_chk2[pt] = hei_chk[pt];
							sameCnt = 0;				//違う床なら初期化
							}
						toti_chk[pt] = 999;
						}
					}
				}
				}
			// pt is below 2 only after the off-map break on the first pass. That -1 is returned at
			// once.
			if(pt<2)		//物が当たったら
			{
				posX = baseX;		posY = baseY;
				return toti_chk[pt];
			}

			floorLv = app.atrWlk[23];		//２重床判定
			if(err>=0)
			{	if(toti_chk2[0]<app.atrWlk[23] || toti_chk2[1]<app.atrWlk[23])
					floorLv = app.atrWlk[23] - 1;
			}

			if(err>=0)
			{	if(toti_chk[0]==888 || toti_chk[1]==888)	heiDiff = 888;
			}
			if(toti_chk[0]==999 || toti_chk[1]==999)	sameCnt++;

			if(hei_chk[0]!=hei_chk[1]			//高さ違い同士の判定
				&& (stepMax-step<6 || toti_chk2[0]<app.atrWlk[23] && toti_chk2[1]<app.atrWlk[23]))
				{if(floorLv==app.atrWlk[23] || heiDiff==888)
					{posX = baseX;		posY = baseY;		//投げるキャラ
					if(heiDiff==888)	result = -4;
					break;
					}
				}
			else if(err<0)
			{	posX = baseX;		posY = baseY;
				if(heiDiff==888)
				{	heiDiff = 0;
					result = -4;
					break;
				}
			}
			else if(hei_chk[0]==hei_chk[1])
			{	if(toti_chk[0]!=99 && toti_chk[1]!=99)
				{	if(sameCnt==0 || sameCnt >= 6)	//一定数マスを移動したら着地点を探す
					{baseX = posX;
					baseY = posY;
					}
				}
			}

			// A skip advances the throw by one step without using one up: step is re-run, skipCnt
			// grows so dist = unit*(step+skipCnt) moves on, and stepMax drops by one, so the final
			// distance stays the same.
			if(toti_chk[0]==99 || toti_chk[1]==99)
				{	if(muki==1 || muki==3)
						{	skipCnt++;
							stepMax--;
							step--;
						}
				}
			else if(heiDiff==888)
				stepMax = 7;

			}

		if(result<0)	return result;
		// Fails when the whole throw covers less than one 60-pixel tile.
		if(stepMax*(60/cel_move_cnt)<60)			//投げの移動がマス２つ無かったら
			return -5;

		// A landing point equal to the holder's own position also fails.
		if(posX==app.gchr_object_x[oya] && posY==app.gchr_object_y[oya])
			return -5;

		app.throw_chk_pos[0] = (short)posX;
		app.throw_chk_pos[1] = (short)posY;
		return 1;
		}

	/// <summary>
	/// プレイヤーの変数初期化
	/// </summary>
	void ply_status_init(GameLib app)
		{
		int i;

		// Clears the per-corner tile memory used by chr_throw_chk_sub.
		for(i=0;i<2;i++)	app.oldMapX[i] = app.oldMapY[i] = 0;		//地形の高さを調べる時に初期化
		for(i=0;i<6;i++)	app.ply_act_mov_sub[i] = 0;
		}

	/// <summary>
	/// タッチダッシュ可能なキャラかどうか
	/// </summary>
	/// <param name="app">アプリケーションオブジェクト</param>
	/// <param name="num">番号</param>
	bool psh_chk(GameLib app,int num)
		{
		return (true);
		}

	/// <summary>
	/// 判定したキャラを取得(キャラ同士の当たり判定をする)
	/// </summary>
	/// <returns>キャラIdx(-1なら無し)</returns>
	/// <param name="app">アプリケーションオブジェクト</param>
	/// <param name="num">番号</param>
	/// <param name="x">補正値</param>
	/// <param name="y">補正値</param>
	/// <param name="mod">0:移動 1:会話 2:攻撃 0x08:押してる間</param>
	public int chr_hit_chk(GameLib app,int num,short x,short y,int mod)
		{return chr_hit_chk_sub(app,num,x,y,mod,0,-1);
		}

	/// <summary>
	/// 判定したキャラを取得(キャラ同士の当たり判定をする)
	/// </summary>
	/// <returns>キャラIdx(-1なら無し)</returns>
	/// <param name="app">アプリケーションオブジェクト</param>
	/// <param name="num">番号</param>
	/// <param name="x">補正値</param>
	/// <param name="y">補正値</param>
	/// <param name="mod">0:移動 1:会話 2:攻撃 0x08:押してる間</param>
	int chr_hit_chk_throw(GameLib app,int num,short x,short y,int mod)
		{return chr_hit_chk_sub(app,num,x,y,mod,1,-1);
		}

	int chr_hit_chk_sub(GameLib app,int num,short x,short y,int mod,int chk_mode,int not_chk)
	{	int				chr, bombX, bombY, edge, start, end, step;
		int				plus = 1;
		// Throw checks scan from the last character to the first. Move type 11 scans only indices
		// 1 and 0.
		if(chk_mode==1)		plus = 0;

		//プライオリティの関係でキャラの処理方向を変える(爆弾は及ばない 上から降るのでは)
		if(plus==0)	{start = (app.eveChrCnt-1);	end = 0;	step = -1;	edge = start;}
		else		{start = 0;	end = (app.eveChrCnt-1);	step = 1;		edge = end;}
		if(app.gchr_move_type[num]==11)	{start = 1;	end = 0;	step = -1;		edge = start;}		//キャラは地面以外当たらない

		for(chr=start;(step>0 && chr<=end) || (step<0 && chr>=end);chr+=step)
			{
			if(chr==not_chk){	continue;	}				//分けた時に自分が当たらないように
			if(app.gchr_move_type[chr]==9 && chk_mode!=0)	{	continue;	}//爆弾は投げる時のみの当たり判定
			if(chr==num || chr==app.ply_act_num 				//攻撃中はプレイヤーは無し
				|| (num==app.ply_sub_num && chr==app.plyIdx)
				|| (ply_npc_chk(app)!=0 && ply_npc_get(app)==chr && num==app.plyIdx)
				|| app.gchr_char_type[chr]==14)		{continue;}
			// ply_sub_num never blocks movement or attacks, and blocks other modes only when bit 2
			// of scr_hensu[3700] is set.
			if(chr==app.ply_sub_num && app.gchr_move_type[num]!=5)
			{	switch(mod)
				{
				case 0:							//移動
				case 2:							//攻撃
					continue;
				default:						//個人で動く時
					if((app.scr_hensu[3700] & 2)==0)
						continue;
					break;
				}
			}
			//降り注ぐ攻撃中のオブジェクトは判定しない
			if((app.gchr_flg[num] & 131072)!=0){
				if(app.gchr_bur_chr[num] == chr)
				{	continue;
				}
			}

			if((app.gchr_flg2[num] & 128)!=0)	continue;

			// When edge is 1, the on-screen, alive and flag tests are skipped for every character.
			if(edge==1 || (chk_scr_area(app,chr,(int)app.gchr_x[chr],(int)app.gchr_y[chr],KEY_ALL_WORK_IDX,0)
				&& gchr_chk_life(app,chr)!=false
				&& (app.gchr_flg2[chr] & 128)==0
				&& (app.gchr_flg[chr] & KEY_DIR_18)==0))		//無敵中は当たらない	アイテム掴み中は無効に
			{	bombX = bombY = 0;
				// A bomb uses its corrected position on one axis. bos_correc_pos returning 0 means
				// that axis is not used.
				if(app.gchr_move_type[num]==9 )							//爆弾なら
				{	bombX = bos_correc_pos(app,num,0,x);						//補正位置を加えた爆弾座標
					bombY = bos_correc_pos(app,num,1,y);						//やられ判定は補正位置+サイズ
					if(bombX!=0)
					{
						if(bombX>=app.gchr_x[chr] && bombX<(app.gchr_x[chr]+app.gchr_atr_size_x[chr])
							 && y>=app.gchr_y[chr] && y<(app.gchr_y[chr]+app.gchr_atr_size_y[chr]))
						{
							break;											//爆弾と同じ座標なら もう抜けてOK->ダメージ
						}
					}
					else if(bombY!=0)
					{
						if(x>=app.gchr_x[chr] && x<(app.gchr_x[chr]+app.gchr_atr_size_x[chr])
							 && bombY>=app.gchr_y[chr] && bombY<(app.gchr_y[chr]+app.gchr_atr_size_y[chr])
							 )
						{
							break;											//爆弾と同じ座標なら もう抜けてOK->会話
						}
					}
				}

				if(app.gchr_char_type[chr]!=2 && app.gchr_char_type[chr]!=9
					&& app.gchr_char_type[chr]!=11 && app.gchr_char_type[chr]!=12	//2重ダッシュ
					&& x>=app.gchr_x[chr] && x<(app.gchr_x[chr]+app.gchr_atr_size_x[chr])
					 && y>=app.gchr_y[chr] && y<(app.gchr_y[chr]+app.gchr_atr_size_y[chr]))
				{
						bool block_hit=false;

						// If either character has SYS_KEY_BUTTON_OFF set, they only collide when
						// some corner heights match.
						if((app.gchr_flg2[num]&SYS_KEY_BUTTON_OFF)!=0 || (app.gchr_flg2[chr]&SYS_KEY_BUTTON_OFF)!=0)
					{	for(int i=0;i<4;i++){for(int j=0;j<4;j++){if(app.gchr_height[num][i]==app.gchr_height[chr][j])block_hit=true;}}
					}else{
							block_hit=true;
					}

					if(block_hit==true
					   && (app.gchr_image_num[chr]!=0 || app.gchr_char_type[chr]==3
						   || app.gchr_char_type[chr]==10 || nul_floor_chk(app,app.gchr_x[chr],app.gchr_y[chr])!=false))
						break;	//判定入れるキャラなら抜ける
				}
				else if(app.gchr_char_type[num]==1		//もし調べるキャラがプレイヤーで
				 && mod==2				//抜けている状態なら 攻撃判定の時
				 && (app.gchr_char_type[chr]==2 || app.gchr_char_type[chr]==9
				 	|| app.gchr_char_type[chr]==11 || app.gchr_char_type[chr]==12)	//2重ダッシュ
				 && (x>=app.gchr_x[chr] && x<(app.gchr_x[chr]+app.gchr_atr_size_x[chr])
					 && y>=app.gchr_y[chr] && y<(app.gchr_y[chr]+app.gchr_atr_size_y[chr])))				//攻撃も弾かない
				{
					break;
				}
			}
			}
		// An ascending scan with no hit ends at end+1, which is mapped to -1. A descending scan
		// already ends at -1.
		if(step>0 && chr>end)			//判定でない事を分かるようにする
			chr = -1;
			
		// While the player is in the air with this flag, only type-10 characters count as hits.
		if(app.air_ship_ofy>0 && num==app.plyIdx && app.scr_flg[KEY_DIR_23]==2)	//空中反映中
		{	if(chr>=0 && app.gchr_char_type[chr]==10)	return (chr);		//プレイヤーなら影とだけ判定
			else		return -1;					//影以外には当たらない
		}
        return (chr);
		}
	
	// talk_chk for callers that hold the position in ints (gameSystem.Player3D.cs).
	int talk_chk(GameLib app,int num,int x,int y,sbyte vec,int mode)
	{
		return talk_chk(app,num,(short)x,(short)y,vec,mode);
	}
}
