/*
 * Turns buffered touch events, soft-key labels and back or menu key events into the per-frame key
 * bitmasks of gameLibWork and gameWork, and runs up to three touch drag areas. sys_touch_ctrl
 * replays the on, move and off events from one half of a double buffer while the other half is
 * emptied for new events. key_on_proc_ana turns the virtual stick's touch into an eight-way
 * direction in shared_data. key_ctrl merges that direction with sys_key_ctrl's bits and passes
 * them through _key_set and _key_make, which derive press, release and repeat triggers.
 * onKeyEventBack and onKeyEventMenu only leave pending bits in backKeyTrg and menuKeyTrg, which
 * the next _key_make adds once and then clears.
 */
using UnityEngine;
using System.Security.Cryptography;

public partial class gameSystem {
	/// <summary>
	/// A key value waiting to be sent. onKeyEventBack moves it into backKeyTrg and zeroes it, but
	/// only when no menu, cancel or select case takes precedence.
	/// </summary>
	long backKeyChk;
	/// <summary>
	/// _key_make sets this to 1 for a frame in which a pending back trigger and backKeyPadFlg were
	/// both present, and to 0 otherwise.
	/// </summary>
	byte backKeyOnFlg;
	/// <summary>
	/// Set by each onKeyEventBack call that is not refused for suspend. Cleared by the next
	/// _key_make after it is read.
	/// </summary>
	byte backKeyPadFlg;
	/// <summary>
	/// One-shot bits filled by onKeyEventBack; _key_make ORs them into joyTrg and zeroes this
	/// field.
	/// </summary>
	long backKeyTrg;
	/// <summary>
	/// Must be nonzero before a plain back key press (mode 0, nothing pending) can start the
	/// game-end sequence.
	/// </summary>
	int back_enable_flg;
	int[] drag_area_ht = new int[3];
	int[] drag_area_ht2 = new int[3];
	int[] drag_area_wh = new int[3];
	int[] drag_area_wh2 = new int[3];
	/// <summary>
	/// Rectangles for area 1 and area 2 of each drag area. x and y already include screen_ofx and
	/// screen_ofy; drag_ctrl adds G2dCameraOffsetX and G2dCameraOffsetY each time it reads them.
	/// </summary>
	int[] drag_area_x = new int[3];
	int[] drag_area_x2 = new int[3];
	int[] drag_area_y = new int[3];
	int[] drag_area_y2 = new int[3];
	int[] drag_end_x = new int[3];		// drag areas 0..2 (drag_*_init loops to 3)
	int[] drag_end_y = new int[3];
	int[] drag_idx = new int[3];
	/// <summary>
	/// Tap grid of a drag area: cell k lies in column k % xlen and row k / xlen, is shifted by ofx
	/// and ofy, and is spaced by addx and addy; a max of 0 turns the grid test off.
	/// </summary>
	int[] drag_key_area_addx = new int[3];
	int[] drag_key_area_addy = new int[3];
	int[] drag_key_area_height = new int[3];
	int[] drag_key_area_max = new int[3];
	int[] drag_key_area_ofx = new int[3];
	int[] drag_key_area_ofy = new int[3];
	int[] drag_key_area_width = new int[3];
	int[] drag_key_area_xlen = new int[3];
	/// <summary>
	/// Set by drag_area_reset and acted on by drag_area_clr; each drag_ctrl call that gets past the
	/// wait clears it again.
	/// </summary>
	int[] drag_reset_flg = new int[3];
	/// <summary>
	/// Absolute offsets recorded by drag_ctrl_start_pos_set; drag_ctrl subtracts them from the
	/// flick distance.
	/// </summary>
	int[] drag_sub_dist_x = new int[3];
	int[] drag_sub_dist_y = new int[3];
	/// <summary>
	/// Frames the current pointer has held the drag, capped at 100 and compared with flick_time.
	/// </summary>
	int[] drag_time = new int[3];
	/// <summary>
	/// Number of drag_ctrl calls to ignore; drag_area_init and drag_area_clr set it to 5.
	/// </summary>
	int[] drag_wait = new int[3];
	int key_ctrl_move_flg;
	int key_reset_buff_idx;
	/// <summary>
	/// Before this time, a release in key_on_proc_ana places the stick anchor without the select
	/// check; each anchor placement pushes it 280 ms ahead.
	/// </summary>
	System.DateTime key_start_on_time;
	/// <summary>
	/// End of the 300 ms window opened by a _KEY_DIR_SOFT1 press. Until it passes, mode 768 events
	/// compute no direction, and a release near the centre can count as select.
	/// </summary>
	System.DateTime key_start_wait_time;
	int key_up_down_flg;
	/// <summary>
	/// Works like backKeyTrg, but onKeyEventMenu fills it from shared_data.menuKeyChk.
	/// </summary>
	long menuKeyTrg;
	/// <summary>
	/// Last eight-way direction from key_on_proc_ana, replayed once when the touch sits inside the
	/// dead zone; key_ctrl clears it whenever joy holds a DEF_KEY_MOVE bit.
	/// </summary>
	long old_key;
	// Soft-key labels, picked by sftKeyChg (0..9) and sftKeyChg2 / menu_item_ptn_tbl (up to KEY_DIR_27, 41); their text is
	// not in the project: empty, but the ones key_ctrl tells apart (1 the end label, 3 and 4 the menu labels), placeholders naming their place.
	string[] sftKeyTbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 42), i => i == 1 || i == 3 || i == 4 ? "sftKeyTbl" + i : ""));
	/// <summary>
	/// Static, so all gameSystem instances share it. Set to 1 by a release within 200 of the stick
	/// centre inside the wait window; it then blocks anchor placement and mode 768 directions until
	/// the next press clears it.
	/// </summary>
	static int sys_move_key_to_select_flg;
	/// <summary>
	/// When nonzero, _key_make adds _KEY_DIR_SELECT to joy, joyTrg and joyNowTrg for one frame;
	/// both _key_make and sys_touch_ctrl reset it.
	/// </summary>
	int sys_move_key_to_select_set;
	/// <summary>
	/// Static frame countdown, lowered once per sys_touch_ctrl call. While it is nonzero, a release
	/// in key_on_proc_ana places no anchor and clears sys_move_key_to_select_flg.
	/// </summary>
	static int sys_msg_key_wait;
	/// <summary>
	/// The buffer half replayed by the current sys_touch_ctrl call; new events go to the other
	/// half, sys_touch_swap.
	/// </summary>
	int sys_touch_now_idx;
	int[] sys_touch_off_cnt = new int[2];		// per buffer (sys_touch_swap 0/1)


	/// <summary>
	/// Handles one touch event on stick button key_idx. A _KEY_DIR_SOFT1 press opens the wait
	/// window and reads a direction from slot 0 of sys_button_set_move; mode 768 events read one
	/// from slot 2 once the wait is over. A 512 or _KEY_DIR_CANCEL release clears the direction and
	/// may place a new anchor from slot 1, or turn a short release into select.
	/// </summary>
	public void key_on_proc_ana( int key_idx , int key_mode )
	{
		int	on_flg=0;

		int		chk_mode;
		int		first_ana_set=0;
		int		dist;

		chk_mode=0;

		if( key_mode==_KEY_DIR_SOFT1 )
		{
			sys_move_key_to_select_flg=0;
			chk_mode=1;
			first_ana_set=0;

			key_start_wait_time = System.DateTime.Now;
			key_start_wait_time= key_start_wait_time.AddMilliseconds(300);

			sys_ana_touch_set_chk=1;
		}
		else if( key_mode==768 )
		{
			sys_ana_touch_set_chk=1;

			if(( sys_move_key_to_select_flg==0 )&&( System.DateTime.Compare(key_start_wait_time,System.DateTime.Now)<0 ))
			{
				chk_mode=2;
				first_ana_set=2;

				key_start_on_time = System.DateTime.Now;
			}
		}
		else if(( key_mode==512 )||( key_mode==_KEY_DIR_CANCEL ))
		{
			shared_data.analog_key_dir_flg=0;
			shared_data.analog_key_dir_flg_old=0;
			shared_data.analog_key_dir_idx_old=0;

			// A release caps sys_ana_touch_on_time at KEY_DIR_6; placing an anchor below sets it
			// to 60 instead.
			if( sys_ana_touch_on_time > KEY_DIR_6 )
			{
				sys_ana_touch_on_time=KEY_DIR_6;
			}

			if( sys_msg_key_wait==0 )
			{
				if( System.DateTime.Compare(key_start_on_time,System.DateTime.Now)<0 )
				{
					int		cx,cy,dx,dy,st2;

					// Button centre is [4] - [8] + ([6] + [8]) / 2 with integer division, e.g. 100
					// - 10 + (200 + 10) / 2 = 195; p0 and y below use the same formula.
					cx=(int)(sys_button_key[key_idx,4] - sys_button_key[key_idx,8] + (sys_button_key[key_idx,6] + sys_button_key[key_idx,8])/2);
					cy=(int)(sys_button_key[key_idx,5] - sys_button_key[key_idx,9] + (sys_button_key[key_idx,7] + sys_button_key[key_idx,9])/2);

					dx=sys_button_set_move[key_idx,1,0] - cx;	if(dx < 0)	{	dx*=-1;	}
					dy=sys_button_set_move[key_idx,1,1] - cy;	if(dy < 0)	{	dy*=-1;	}
					st2=(int)Mathf.Sqrt(dx*dx + dy*dy);

					//待ち時間中に近くで離した場合は選択扱い
					if(( System.DateTime.Compare(key_start_wait_time,System.DateTime.Now)>0 )&&( sys_touch_ana_off_time==0 )&&( sys_ana_touch_set_flg!=0 ))
					{
						if( st2<200 )
						{
							sys_move_key_to_select_flg=1;
						}
						// Ends the wait window at once, so this select test runs at most once per
						// press.
						key_start_wait_time=System.DateTime.Now;
					}

					// The anchor is placed only when slot 1 has positive coordinates and
					// sys_ana_touch_set_flg is not already 1.
					if(( sys_move_key_to_select_flg==0 )&&( sys_button_set_move[key_idx,1,0]>0 )&&( sys_button_set_move[key_idx,1,1]>0 )&&( sys_ana_touch_set_flg!=1 ))
					{
						sys_ana_touch_set_x=sys_button_set_move[key_idx,1,0];
						sys_ana_touch_set_y=sys_button_set_move[key_idx,1,1];

						key_start_on_time = System.DateTime.Now;
						key_start_on_time= key_start_on_time.AddMilliseconds(280);

						sys_ana_touch_set_flg=1;
						sys_ana_touch_on_time=60;
						on_flg=1;
					}
				}
				else if(( sys_button_set_move[key_idx,1,0]>0 )&&( sys_button_set_move[key_idx,1,1]>0 )&&( sys_ana_touch_set_flg!=1 ))
				{
					sys_ana_touch_set_x=sys_button_set_move[key_idx,1,0];
					sys_ana_touch_set_y=sys_button_set_move[key_idx,1,1];

					key_start_on_time = System.DateTime.Now;
					key_start_on_time= key_start_on_time.AddMilliseconds(280);

					sys_ana_touch_set_flg=1;
					sys_ana_touch_on_time=60;
					on_flg=1;
				}
			}
			else
			{
				sys_move_key_to_select_flg=0;
			}
		}

		// Only the press and post-wait mode 768 events reach this point; a release stops above.
		if( chk_mode!=0 )
		{
			int		p0,y,x2,x3;
			int		key_r=KEY_DIR_16;
			int		st;

			if( sys_ana_touch_on_flg!=0 )
			{
				p0=(int)(sys_button_key[key_idx,4] - sys_button_key[key_idx,8] + (sys_button_key[key_idx,6] + sys_button_key[key_idx,8])/2);
				y=(int)(sys_button_key[key_idx,5] - sys_button_key[key_idx,9] + (sys_button_key[key_idx,7] + sys_button_key[key_idx,9])/2);
			}
			else
			{
				// -9999 marks an untouched stick. st then becomes -1, which fails the ring test,
				// so the direction is cleared.
				p0=-9999;
				y=-9999;
			}

			if( p0!=-9999 )
			{
				x2=sys_button_set_move[key_idx,first_ana_set,0] - p0;	if(x2 < 0)	{	x2*=-1;	}
				x3=sys_button_set_move[key_idx,first_ana_set,1] - y;	if(x3 < 0)	{	x3*=-1;	}
				st=(int)Mathf.Sqrt(x2*x2 + x3*x3);
			}
			else
			{
				st=-1;
			}

			// A direction is read only when the point is at least KEY_DIR_16 from the centre and
			// no farther than the button's [6] value.
			if(( st>=KEY_DIR_16 )&&( st<=sys_button_key[key_idx,6] ))
			{
				int		deg;
				long	key_dir=0;
				int		div8,div4;

				key_r=5;

				dist=get_distance( p0 , y , sys_button_set_move[key_idx,first_ana_set,0] , sys_button_set_move[key_idx,first_ana_set,1] );

				//遊びの範囲内なら前回の方向を維持
				if( dist < key_r )
				{
					// old_key is zeroed after this use, so a second dead-zone event in a row
					// reports direction 0.
					shared_data.analog_key_dir_flg=old_key;
					shared_data.analog_key_dir_flg_old=old_key;
					old_key=0;
					return;
				}

				// The wrap below treats deg as a 4096-unit circle. gameWork.key_dis is always set
				// to 1000 here.
				deg=search_deg4096( p0 , y , sys_button_set_move[key_idx,first_ana_set,0] , sys_button_set_move[key_idx,first_ana_set,1] , 0 );
				shared_data.key_deg=deg;
				gameWork.key_dis=1000;

				//角度から８方向のキーに変換
				div8=E_DIR_8DIR;
				div4=E_DIR_4DIR;

				// Adding half a div4 sector centres the first sector on angle 0; the two loops
				// wrap the result back into 0..4095.
				deg+=div4/2;
				while( deg < 0 )	{	deg+=4096;	}
				while( deg >= 4096 )	{	deg-=4096;	}

				// Eight sectors alternate div4 and div8 widths. Each in-between value is its
				// neighbours ORed together, e.g. 72 = 64 | 8, 136 = 128 | 8, 129 = 128 | 1 and 65
				// = 64 | 1.
				if( deg < div4 )
				{
					key_dir|=64;
				}
				else if( deg < div4+div8 )
				{
					key_dir|=72;
				}
				else if( deg < div4+div8+div4 )
				{
					key_dir|=8;
				}
				else if( deg < div4+div8+div4+div8 )
				{
					key_dir|=136;
				}
				else if( deg < div4+div8+div4+div8+div4 )
				{
					key_dir|=128;
				}
				else if( deg < div4+div8+div4+div8+div4+div8 )
				{
					key_dir|=129;
				}
				else if( deg < div4+div8+div4+div8+div4+div8+div4 )
				{
					key_dir|=1;
				}
				else
				{
					key_dir|=65;
				}

				old_key=key_dir;
				shared_data.analog_key_dir_flg=key_dir;
				shared_data.analog_key_dir_flg_old=key_dir;
				// Stores the shifted angle, not a sector number.
				shared_data.analog_key_dir_idx_old=deg;
			}
			else
			{
				// Outside the ring the anchor is dropped, unless this call placed it; idx_old
				// becomes -1 and every direction flag becomes 0.
				if( on_flg==0 )
				{
					sys_ana_touch_set_flg=0;
				}
				if( shared_data.analog_key_dir_idx_old!=-1 )
				{
					shared_data.analog_key_dir_flg=shared_data.analog_key_dir_flg_old;
				}
				old_key=0;
				shared_data.analog_key_dir_idx_old=-1;
				shared_data.analog_key_dir_flg=0;
				shared_data.analog_key_dir_flg_old=0;
			}
		}
	}

	///<summary>
	///アナログ座標のボタン番号を調べる
	///</summary>
	private	int last_move_chk( int sx , int sy , int ex , int ey )
	{
		int		i;

		int		touch=0;

		// Returns 1 as soon as a slot in use (old_mv_x != -1) has its old_mv_x2/old_mv_y2 point in
		// the half-open box sx <= x < ex, sy <= y < ey; otherwise returns 0.
		for( i=0; i<3; i++ )
		{
			if( old_mv_x[i] != -1 )
			{
				if( ( sx <= old_mv_x2[i] )&&( ex>old_mv_x2[i] ) && ( sy <= old_mv_y2[i] )&&( ey>old_mv_y2[i] ) )
				{
					return 1;
				}
			}
		}
		return touch;
	}
	/// <summary>
	/// Matches a touch to one of three pointer slots. (0,0) gives -1. An occupied slot within ofs +
	/// ofs_add on both axes wins at once. Otherwise a nonzero ofs picks the first free slot, else
	/// the nearest slot by |dx| + |dy| wins, or -1 if every slot is free. E.g. slot 0 at (100,100),
	/// slot 1 free, ofs 2, ofs_add 3: (104,98) gives 0; (150,100) gives 1, or 0 when ofs is 0.
	/// </summary>
	private int getPointerId(int x , int y , int ofs , int ofs_add)
	 {
		 if(( x==0 )&&( y==0 ))
		 {
			 return -1;
		 }

		 int	i;

		 int	x2,y2,d;
		 int	keep_idx=9999;
		 int	near_id=-1;
		 int	empty_idx=-1;

		 ofs_add += ofs;

		 for( i=0; i<3; i++ )
		 {
			 if( old_mv_x[i] == -1 )
			 {
				if( empty_idx==-1 )
				{
					empty_idx=i;
				}
				continue;
			 }

			 x2=old_mv_x[i]-x;	if(x2 < 0)	{	x2*=-1;	}
			 y2=old_mv_y[i]-y;	if(y2 < 0)	{	y2*=-1;	}

			 if(( x2<=ofs_add )&&( y2<=ofs_add ))
			 {
				 return i;
			 }

			 d=x2+y2;
			 if( keep_idx > d )
			 {
				 near_id=i;
				 keep_idx=d;
			 }
		 }
		if( ofs != 0 )
		{
			if( empty_idx != -1 )
			{
				return empty_idx;
			}
		}
		return near_id;
	}

	//キーの処理部分
	private void sys_touch_ctrl()
	{
		if( sys_msg_key_wait > 0 )
		{
			sys_msg_key_wait-= 1;
		}
		
		old_ev_time+=1;

		key_up_down_flg=0;						//設定が変わった事を判別するフラグ
		// This flag is 1 only while the buffered events are being replayed.
		key_ctrl_move_flg=1;
		sys_move_key_to_select_set=0;

		// Double buffer: this call replays the half filled so far and zeroes the counts of the
		// other half, so new events are written there.
		sys_touch_now_idx=sys_touch_swap;

		sys_touch_swap = (sys_touch_swap + 1) & 1;

		sys_touch_on_cnt[sys_touch_swap] = 0;
		sys_touch_off_cnt[sys_touch_swap] = 0;

		in_key_work=0;
		out_key_work=0;

		key_reset_buff_idx=0;

		// Each buffered event is {kind, x, y}. Kind 0 goes to sys_key_button_on, 1 to
		// sys_key_button_move and 2 to sys_key_button_off; any other kind is skipped.
		for( int i=0; i<(int)sys_touch_on_cnt[sys_touch_now_idx]; i++ )
		{
			if( sys_touch_on_buff[sys_touch_now_idx,i,0]==0 )
			{
				sys_key_button_on( sys_touch_on_buff[sys_touch_now_idx,i,1] , sys_touch_on_buff[sys_touch_now_idx,i,2] , 1 );
			}
			else if( sys_touch_on_buff[sys_touch_now_idx,i,0]==1 )
			{
				sys_key_button_move( sys_touch_on_buff[sys_touch_now_idx,i,1] , sys_touch_on_buff[sys_touch_now_idx,i,2] , 1 );
			}
			else if( sys_touch_on_buff[sys_touch_now_idx,i,0]==2 )
			{
				sys_key_button_off( sys_touch_on_buff[sys_touch_now_idx,i,1] , sys_touch_on_buff[sys_touch_now_idx,i,2] , 1 );
			}
		}

		//アナログ十字キーの範囲を見て、触れていなければ方向キーの入力をクリアする
		if( sys_button_key[KEY_DIR_MOVE,4]!=-1 )
		{

			int		key_x3,key_y3,key_dist;
			int		chk_a;

			key_x3=(int)sys_button_key[KEY_DIR_MOVE,4];
			key_y3=(int)sys_button_key[KEY_DIR_MOVE,5];
			key_dist=key_x3+((int)sys_button_key[KEY_DIR_MOVE,6]);

			// The stick rectangle starts at [4],[5] and spans [6] by [7]. If no tracked pointer
			// lies inside it while a direction is held, the direction and both sys_on_key_buff
			// entries are cleared.
			chk_a = last_move_chk( key_x3 , key_y3 , key_dist , key_y3+(int)sys_button_key[KEY_DIR_MOVE,7] );

			if( (chk_a == -1)||( ( chk_a==0 )&&( shared_data.analog_key_dir_flg!=0 ) ))
			{
				shared_data.analog_key_dir_flg=0;
				shared_data.analog_key_dir_flg_old=0;
				shared_data.analog_key_dir_idx_old=0;

				for( int i=0; i<2; i++ )
				{
					sys_on_key_buff[i]=0;
				}
			}
		}

		key_ctrl_move_flg=0;
	}

	///<summary>
	///キーコントロール
	///</summary>
	/// 
	private void key_ctrl()
	{
		// Builds this frame's keys in order: soft-label flags, then the stick direction, then
		// sys_key_ctrl's bits; finally _key_set and _key_make derive the triggers.
		shared_data.analog_gage_y=shared_data.analog_gage_y_w[0];

		gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
		gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;

		// The first soft key shows the label the screen names (sftKeyChg).
		gameLibWork.soft_label[0] = sftKeyTbl[gameLibWork.sftKeyChg];

		if( gameLibWork.soft_label[0] != null ){
		// The first key is flagged as return by sftKeyTbl[3], sftKeyTbl[4] or the literal
		// "Return", and as end by sftKeyTbl[1] or "EXIT".
		if(( gameLibWork.soft_label[0] == sftKeyTbl[3] )||( gameLibWork.soft_label[0] == sftKeyTbl[4] )){			//MENUキーの場合
			gameLibWork.menu_return[0] = 1;
		}

		if( gameLibWork.soft_label[0] == sftKeyTbl[1] ){
			gameLibWork.menu_end[0] = 1;
		}

		if( gameLibWork.soft_label[0] == "Return" ){
			gameLibWork.menu_return[0] = 1;
		}

		if( gameLibWork.soft_label[0] == "EXIT" ){
			gameLibWork.menu_end[0] = 1;
		}}

		if( gameLibWork.soft_label[1] != null ){
		// The second key is flagged as return only by sftKeyTbl[3], not by [4].
		if( gameLibWork.soft_label[1] == sftKeyTbl[3] ){			//MENUキーの場合
			gameLibWork.menu_return[1] = 1;
		}

		if( gameLibWork.soft_label[1] == sftKeyTbl[1] ){
			gameLibWork.menu_end[1] = 1;
		}

		if( gameLibWork.soft_label[1] == "Return" ){
			gameLibWork.menu_return[1] = 1;
		}

		if( gameLibWork.soft_label[1] == "EXIT" ){
			gameLibWork.menu_end[1] = 1;
		}}

		int touch_swap=sys_key_buff_idx_chg();
		
		if( chk_key_req_ana()==0 )
		{
			shared_data.analog_key_dir_flg=0;
		}

		sys_katamui_sensor_ctrl();

		gameWork.key = shared_data.analog_key_dir_flg;

		long	p0,p1;

		// p1 becomes gameWork.up_key. A p0 of -1 discards the whole frame, zeroing key, key_trg,
		// joyTrg and joyNowTrg before _key_make runs.
		p0=sys_key_ctrl( touch_swap , out p1 );

		if( p0==-1 )
		{
			shared_data.analog_key_dir_flg=0;
			gameWork.key=0;
			gameWork.key_trg=0;

			gameLibWork.joyTrg=0;
			gameLibWork.joyNowTrg=0;

			p0=0;
			p1=0;
		}

		gameWork.key |= p0;

		gameWork.up_key=p1;

		_key_set( gameLibWork , gameWork.key , gameWork.up_key );
		_key_make( gameLibWork );

		gameWork.key_trg = (long)gameLibWork.joyTrg;

		if( shared_data.not_sel_cnt > 0 )
		{
			shared_data.not_sel_cnt --;
		}

		if( ( gameLibWork.joy & DEF_KEY_MOVE ) != 0 )
		{	//アナログ入力がある時は前回の方向をクリア
			old_key=0;
		}
	}

	public void _key_set(GameLib app , long now_key , long up_key )
	{
		// joyKeyOld keeps the previous joy. joyOffTrg holds up_key, which _key_make turns into
		// joyTrg.
		app.joyKeyOld = app.joy;
		app.joy = now_key;
		app.joyOffTrg = up_key;
	}

	public void _key_make(GameLib app )
	{
		// key is captured before the select injection and the blanking, and joyOld stores it at
		// the end. Next frame's edge test therefore compares against real input, even on blanked
		// frames.
		long key = app.joy;

		if( key != 0 ){
			touch_req_flg = 4000;
		}

		// Press edge: bits held now but not last frame. E.g. joyOld 0101 and key 0110 give 0011 &
		// 0110 = 0010.
		app.joyTrg =
			(key ^ app.joyOld) & key;

		app.joyAdd = key | app.joyOld;
		app.joyAddTrg =
			(app.joyAdd ^ app.joyAddOld) & app.joyAdd;

		backKeyOnFlg = 0;
		if( (backKeyTrg != 0) && (backKeyPadFlg != 0) ) {
			backKeyOnFlg = 1;
		}
		backKeyPadFlg = 0;

		// joyNowTrg keeps the press edge. joyTrg is then rebuilt from the up_key bits still
		// present in joy, plus the one-shot back and menu bits.
		app.joyNowTrg = app.joyTrg;

		app.joyTrg = app.joyOffTrg & app.joy;

		app.joyTrg |= backKeyTrg;
		backKeyTrg = 0;

		app.joyTrg |= menuKeyTrg;
		menuKeyTrg = 0;

		if( sys_move_key_to_select_set!=0 ){
			app.joyTrg |= _KEY_DIR_SELECT;
			app.joyNowTrg |= _KEY_DIR_SELECT;
			app.joy |= _KEY_DIR_SELECT;
			
			sys_move_key_to_select_set=0;
		}

		app.joyJustTrg = app.joyTrg;	//リトライ用に未処理のキーデータを残しておきます

		// While either not_flip counter is nonzero, every output is zeroed and joy_wait is set to
		// 7. Once both counters are 0, the wait counts down and keeps blanking while it stays
		// above 0, so 7 gives six more blank frames (7→6 … 2→1).
		if( ( app.joy_wait > 0 )&&( (gameLibWork.not_flip_cnt==0)&&(gameLibWork.not_flip_cnt_w==0) ) ) {
			app.joy_wait--;
			if( app.joy_wait > 0 ) {
				app.joyTrg = 0;
				app.joy = 0;

				app.joyAdd = 0;
				app.joyAddTrg = 0;
				app.joyNowTrg = 0;
			}
		} else {
			if( (gameLibWork.not_flip_cnt != 0) || (gameLibWork.not_flip_cnt_w != 0) ) {
				app.joyTrg = 0;
				app.joy = 0;
				app.joy_wait = 7;

				app.joyAdd = 0;
				app.joyAddTrg = 0;
				app.joyNowTrg = 0;
			}
		}

		// joyCnt, the cursor keys of the menus: the direction keys (the screen's in key, the pad's and the keyboard's in
		// chk_real_ana_key, as the field joins them in gameSystem.Player3D.cs) on their press, then while held again 6 frames
		// later and every 5 after, at the pace of the pad's repeat (joyCntPad, gameSystem.KeyCursor.cs); none while input is held off.
		long dir = ( key | chk_real_ana_key ) & DEF_KEY_MOVE;
		if( dir == 0 || ( dir & ~( app.joyOld | chk_real_ana_key_old ) ) != 0 ) {
			app.joyCntCnt = 0;
		}
		app.joyCnt = 0;
		// The first fire skips the decrement, because the joyCntCnt == 0 test short-circuits, and
		// loads 10. Later frames decrement and fire when the count drops to 4, reloading it to 9.
		// joyCntCnt keeps counting while joy_wait holds joyCnt at 0.
		if( dir != 0 && ( app.joyCntCnt == 0 || --app.joyCntCnt < 5 ) ) {
			app.joyCntCnt += ( app.joyCntCnt == 0 ) ? 10 : 5;
			app.joyCnt = ( app.joy_wait > 0 ) ? 0 : dir;
		}

		app.joyAddOld = app.joyAdd;
		// joyOld gets the raw key, not app.joy, so an injected _KEY_DIR_SELECT never creates a
		// press edge next frame.
		app.joyOld = key;
	}

	/// <summary>
	/// バックキーの処理
	/// mode = 0 ... バックキー
	///      !0 ... その他からのキー入力(suspend/retry)
	/// </summary>
	public void	onKeyEventBack( int mode ){
		// Turns one back or suspend/retry event into pending bits, and the first match wins: first
		// return label gives _KEY_DIR_SOFT1, second return label gives 512, an open dialog or
		// ret_sel_flg gives _KEY_DIR_SELECT, and a pending backKeyChk gives its own value. Only a
		// plain back key (mode 0) can reach the game-end handling.
		int back_key_on=0;

		// A refused call also leaves backKeyPadFlg unset, so _key_make raises no backKeyOnFlg for
		// it.
		if( (mode != 0) && (GSYS.suspend_camera_disable != 0) ) {
			// サスペンドの時にリトライカメラ出力無効の場合はキー入力はしません
			return;
		}

		if( gameLibWork.menu_return[0] == 1 ) {	//Menu
			backKeyTrg |= _KEY_DIR_SOFT1;
			back_key_on=1;
		} else {
			if( gameLibWork.menu_return[1] == 1 ) {	//Cancel
				backKeyTrg |= 512;
				back_key_on=1;
			} else {
				if( (gameLibWork.dialogFlg != 0) || (gameLibWork.ret_sel_flg != 0) ) {	//Select
					backKeyTrg |= _KEY_DIR_SELECT;
					back_key_on=1;
				} else {
					if( backKeyChk != 0 ){
						backKeyTrg |= backKeyChk;
						backKeyChk = 0;
						back_key_on=1;
					}else if( mode == 0 ){
						// twitter通信中はキャンセルしか聞かない
						int twit = 0;
						if( twitter_req_stat != 0 ){
							backKeyTrg |= _KEY_DIR_SOFT1;
							twit = 1;
						}

						if( twit == 0 )
						{
							// game_end_flg 0 with back_enable_flg set starts ending at flag 1 and
							// loads joy_wait 3, which _key_make's countdown turns into two blank
							// frames. Values above 2, except 5, move to 4 and restore cursor or
							// camera state according to gamPha.
							if( (gameLibWork.game_end_flg == 0) && (back_enable_flg != 0) ) {
								//通常通りゲーム終了
								gameLibWork.game_end_flg = 1;
								gameLibWork.joy_wait = 3;
								
							} else if( (gameLibWork.game_end_flg > 2) && (gameLibWork.game_end_flg != 5) ) {
								gameLibWork.game_end_flg = 4;

								if( gameLibWork.gamPha == 7 ){
									sys_key_work_init();
									check_dem_key_csr_pos_set( gameLibWork.selNum , -1 );
								}

								// The saved camera pose is reapplied only in the KEY_DIR_SC_DN
								// phase and only when scr_hensu[299] is positive.
								if( (gameLibWork.gamPha == KEY_DIR_SC_DN) && (gameLibWork.scr_hensu[299] > 0) ) {
									Project3D.FieldManager.CameraSetPosFlg(
									true,
									1,
									(Vector3?)gameLibWork.bk_camera_pos , (Quaternion?)gameLibWork.bk_camera_rot );
									obj_set_active( gameLibWork , true );
								} else if( gameLibWork.gamPha == KEY_DIR_20 ) {
									btl_camera_compo_active( gameLibWork , true );
								}
							}
						}

					}
				}
			}
		}

		backKeyPadFlg = 1;
		//戻るキーが押されたことを記録
	}

	public void	onKeyEventMenu(){
		// Zeroing the source means each value is sent by only one _key_make; values from several
		// calls made before that are ORed together.
		if( shared_data.menuKeyChk != 0 ){
			menuKeyTrg |= shared_data.menuKeyChk;
			shared_data.menuKeyChk = 0;
		}
	}

	//ドラッグエリアのリセット
	//全てのエリアで初期化
	public void drag_area_init()
	{
		int		i;

		// Resets every area, whether set or not. drag_wait 5 makes the first five drag_ctrl calls
		// after the area is set return 0.
		for( i=0; i<3; i++ )
		{
			drag_set_flg[i]=0;

			drag_reset_flg[i]=0;
			drag_start_x[i]=-1;
			drag_start_y[i]=-1;
			drag_end_x[i]=-1;
			drag_end_y[i]=-1;
			drag_idx[i]=-1;
			drag_mode[i]=0;
			drag_time[i]=0;

			drag_key_area_max[i]=0;

			drag_wait[i]=5;

			drag_sub_dist_x[i]=0;
			drag_sub_dist_y[i]=0;
		}
	}
	///<summary>
	///ドラッグエリアのリセットを設定
	///</summary>
	public void drag_area_reset()
	{
		// Only marks the areas; nothing is freed until drag_area_clr, and any area that drag_ctrl
		// polls in between is unmarked and survives.
		for( int i=0; i<3; i++ )
		{
			drag_reset_flg[i]=1;
		}
	}

	///<summary>
	///ドラッグエリアのリセット
	///</summary>
	public void drag_area_clr()
	{
		for( int i=0; i<3; i++ )
		{
			// Frees only areas that are both set and still marked.
			if( (drag_set_flg[i]==1)&&(drag_reset_flg[i]==1) )
			{
				drag_set_flg[i]=0;

				drag_start_x[i]=-1;
				drag_start_y[i]=-1;
				drag_end_x[i]=-1;
				drag_end_y[i]=-1;
				drag_idx[i]=-1;
				drag_mode[i]=0;
				drag_time[i]=0;

				drag_key_area_max[i]=0;

				drag_wait[i]=5;

				drag_sub_dist_x[i]=0;
				drag_sub_dist_y[i]=0;
			}
		}
	}


	//ドラッグエリアの入力判定の待ち時間設定
	//		drag_id=ドラッグエリアの番号
	//		wait=入力判定を止めるフレーム数
	public void drag_ctrl_wait_set( int drag_id , int wait )
	{
		// There is no range check, so drag_id must be 0..2. The wait counts drag_ctrl calls, not
		// time.
		drag_wait[drag_id] = wait;
	}

	//ドラッグ中に入力判定の開始地点を変更する
	//		drag_id=ドラッグエリアの番号
	//		ofx=X軸方向オフセット
	//		ofy=Y軸方向オフセット
	public void drag_ctrl_start_pos_set( int drag_id , int ofx , int ofy )
	{
		// Acts only while a drag is running, and only for the pointer that owns this area and lies
		// strictly inside area 1. The start becomes that pointer's position plus (ofx, ofy). An
		// offset of at least 5 by get_distance forces drag_mode 1 and records |ofx| and |ofy| for
		// the flick test.
		if( drag_start_x[drag_id] != -1 ){
			int i;
			int ax , ay , a_wh , a_ht;

			ax=drag_area_x[drag_id] + G2dCameraOffsetX;
			ay=drag_area_y[drag_id] + G2dCameraOffsetY;
			a_wh=drag_area_wh[drag_id];
			a_ht=drag_area_ht[drag_id];

			for( i=0; i<3; i++ ){
				if( (touch_pos_x[i] != -1)&&(last_touch_pos_x[i] == -1)
				&& ( ( drag_idx[drag_id] == -1 )||( drag_idx[drag_id] == i ) )
				&&((drag_idx[drag_id] != -1)&&((touch_pos_x[i] > ax)&&(touch_pos_x[i] < ax + a_wh)&&(touch_pos_y[i] > ay)&&(touch_pos_y[i] < ay + a_ht))) ) {
					break;
				}
			}

			if( i < 3 ){
				drag_start_x[drag_id] = touch_pos_x[i] + ofx;
				drag_start_y[drag_id] = touch_pos_y[i] + ofy;

				drag_sub_dist_x[drag_id]=0;
				drag_sub_dist_y[drag_id]=0;

				if( (ofx != 0)||(ofy != 0) )
				{
					if( get_distance( drag_start_x[drag_id] , drag_start_y[drag_id] , touch_pos_x[i] , touch_pos_y[i] ) >= 5 )
					{
						drag_mode[drag_id]=1;

						drag_sub_dist_x[drag_id]=ofx;
						if( drag_sub_dist_x[drag_id] < 0 )
						{
							drag_sub_dist_x[drag_id]*=-1;
						}
						drag_sub_dist_y[drag_id]=ofy;
						if( drag_sub_dist_y[drag_id] < 0 )
						{
							drag_sub_dist_y[drag_id]*=-1;
						}
					}
				}
			}
		}
	}

	///<summary>
	///ドラッグエリアの設定
	///</summary>
	public void drag_area_set( int drag_id , int x , int y , int wh , int ht ,
								int key_area_ofx , int key_area_ofy , int key_area_max , int key_area_xlen , int key_area_width , int key_area_height , int key_area_addx , int key_area_addy )
	{
		// Area 2 is set equal to area 1, so leaving area 1 ends ownership of the drag.
		drag_area_set_sub( drag_id , 	x , y , wh , ht , 
										x , y , wh , ht , 
										key_area_ofx , key_area_ofy , key_area_max , key_area_xlen , key_area_width , key_area_height , key_area_addx , key_area_addy );
	}

	///<summary>
	///ドラッグエリアの  エリア２  も設定出来るようにする。
	///いつものエリアから外に出てしまった時用
	///	・エリア１が優先で取得する
	///		drag_id=ドラッグエリアの番号
	///	・ST
	///		x=ドラッグエリアのX座標
	///		y=ドラッグエリアのY座標
	///		wh=ドラッグエリアのX座標方向幅
	///		ht=ドラッグエリアのY座標方向幅
	///	・ E
	///		x2=ドラッグエリアのX座標
	///		y2=ドラッグエリアのY座標
	///		wh2=ドラッグエリアのX座標方向幅
	///		ht2=ドラッグエリアのY座標方向幅
	///	・その他の設定
	///		key_area_ofx=keyパットが並んでいる物の先頭を揃える為の引き算
	///		key_area_ofy=keyパットが並んでいる物の先頭を揃える為の引き算
	///		key_area_max=複数並んでいるkeyパットの総数
	///		key_area_xlen=keyパットを並べる時の１列ずらす境界線
	///		key_area_width=keyパットの横のサイズ
	///		key_area_height=keyパットの縦のサイズ
	///		key_area_addx=keyパットを並べる時の横の間隔
	///		key_area_addy=keyパットを並べる時の縦の間隔
	///</summary>
	public void drag_area_set_sub( int drag_id , int x , int y , int wh , int ht , 
													int x2 , int y2 , int wh2 , int ht2 ,
													int key_area_ofx , int key_area_ofy , int key_area_max , int key_area_xlen , int key_area_width , int key_area_height , int key_area_addx , int key_area_addy )
	{
		// Registering an area leaves drag_wait unchanged.
		drag_set_flg[drag_id]=1;

		drag_reset_flg[drag_id]=0;
		drag_area_x[drag_id] = x + screen_ofx;
		drag_area_y[drag_id] = y + screen_ofy;
		drag_area_wh[drag_id] = wh;
		drag_area_ht[drag_id] = ht;

		drag_area_x2[drag_id] = x2 + screen_ofx;
		drag_area_y2[drag_id] = y2 + screen_ofy;
		drag_area_wh2[drag_id] = wh2;
		drag_area_ht2[drag_id] = ht2;

		drag_key_area_max[drag_id]=key_area_max;
		drag_key_area_xlen[drag_id]=key_area_xlen;
		drag_key_area_addx[drag_id]=key_area_addx;
		drag_key_area_addy[drag_id]=key_area_addy;
		drag_key_area_width[drag_id]=key_area_width;
		drag_key_area_height[drag_id]=key_area_height;
		drag_key_area_ofx[drag_id]=key_area_ofx;
		drag_key_area_ofy[drag_id]=key_area_ofy;
	}

	///<summary>
	///ドラッグエリアの制御
	///</summary>
	//	初期設定：アプリ起動後、drag_area_init()を１回だけ実行
	//	drag_area_set()で入力範囲を１つ設定する
	//	drag_area_clr()はリセット指定されたエリアを解放する
	//	drag_area_reset()は移動中に入力範囲から外れた場合などに全エリアをリセット指定にする
	public int drag_ctrl( int drag_id , out int move_add_pos_x , out int move_add_pos_y , out int key_on_area , out int move_ofs_x , out int move_ofs_y , bool flick_on , int flick_time , int dist )
	{
		// Returns 0 when idle or waiting, 1 while dragging past dist, KEY_DIR_5 when a
		// DEF_KEY_MOVE bit is held (the drag is dropped), KEY_DIR_4 for a tap on a grid cell, and
		// 2–5, 6–9, 10–13 or 14–17 for flicks.
		int		i;

		int		x1,y1,x2,y2,area_wh,area_ht,area_wh2,area_ht2;

		int		k;

		int		ret=0;
		int		cx;

		int		x3,y3;

		move_ofs_x=-1;
		move_ofs_y=-1;

		key_on_area=-1;
		move_add_pos_x=0;
		move_add_pos_y=0;

		if( drag_set_flg[drag_id] == 0 )
		{
			return 0;
		}

		if( drag_wait[drag_id] > 0 )
		{
			drag_wait[drag_id]--;
			return 0;
		}

		x1=drag_area_x[drag_id] + G2dCameraOffsetX;
		y1=drag_area_y[drag_id] + G2dCameraOffsetY;
		area_wh=drag_area_wh[drag_id];
		area_ht=drag_area_ht[drag_id];
		x2=drag_area_x2[drag_id] + G2dCameraOffsetX;
		y2=drag_area_y2[drag_id] + G2dCameraOffsetY;
		area_wh2=drag_area_wh2[drag_id];
		area_ht2=drag_area_ht2[drag_id];

		drag_reset_flg[drag_id]=0;

		if( ( gameLibWork.joy & DEF_KEY_MOVE ) != 0 )	//アナログパットが入力されている時はクリアする
		{
			drag_start_x[drag_id]=-1;
			drag_start_y[drag_id]=-1;

			drag_idx[drag_id]=-1;
			drag_mode[drag_id]=0;
			drag_time[drag_id]=0;

			return KEY_DIR_5;
		}

		//ドラッグの始まりの座標を探す
		for( i=0; i<3; i++ )
		{
			if( ( touch_pos_x[i]!=-1 )&&( last_touch_pos_x[i]==-1 ) )
			{
				if( ( drag_idx[drag_id]==-1 )||( drag_idx[drag_id]==i ) )
				{
					if(
						( (first_touch_pos_x[i] > x1) && ( first_touch_pos_x[i] < x1 + area_wh ) && ( first_touch_pos_y[i] > y1 ) && ( first_touch_pos_y[i] < y1 + area_ht ) )
					||( ( drag_idx[drag_id]!=-1 )&&( ( touch_pos_x[i] > x2 )&&( touch_pos_x[i] < x2 + area_wh2 )&&( touch_pos_y[i] > y2 )&&( touch_pos_y[i] < y2 + area_ht2 ) ) )
					){
						break;
					}
				}
			}
		}

		if( i < 3 )	//入力用エリア内で触られてたか
		{
			drag_idx[drag_id]=i;
			if( drag_time[drag_id] < 100 )
			{
				drag_time[drag_id]++;
			}

			x3=touch_pos_x[i];
			y3=touch_pos_y[i];

			drag_end_x[drag_id]=x3;
			drag_end_y[drag_id]=y3;

			// move_ofs is measured from area 1's camera-adjusted corner.
			move_ofs_x=x3-x1;
			move_ofs_y=y3-y1;

			if( drag_start_x[drag_id] == -1 )
			{
				drag_start_x[drag_id] = x3;
				drag_start_y[drag_id] = y3;
			}
			else
			{
				move_add_pos_x=x3-drag_start_x[drag_id];
				move_add_pos_y=y3-drag_start_y[drag_id];

				// Below dist the motion reads as 0 and drag_mode stays 0. Once dist is reached,
				// mode 1 holds until release, and move_add is the full offset from the start.
				if( drag_mode[drag_id] == 0 )
				{
					if( get_distance( drag_start_x[drag_id] , drag_start_y[drag_id] , x3 , y3 ) >= dist )
					{
						drag_mode[drag_id]=1;
					}
					else
					{
						move_add_pos_x=0;
						move_add_pos_y=0;
					}
				}
			}
			ret = drag_mode[drag_id];
		}
		else
		{
			if( ( drag_mode[drag_id] == 0 )&&( drag_start_x[drag_id] != -1 ) )
			{
				move_ofs_x = drag_end_x[drag_id] - x1;
				move_ofs_y = drag_end_y[drag_id] - y1;

				if( drag_key_area_max[drag_id] > 0 )	//複数並んでる初期入力エリアの判定を行う
				{
					x1+=drag_key_area_ofx[drag_id];
					y1+=drag_key_area_ofy[drag_id];

					cx=drag_key_area_max[drag_id];

					// With xlen 4, cell 5 is column 1, row 1: x lies strictly between x1 + addx
					// and x1 + addx + width, and y likewise. The first hit wins, and xlen must be
					// nonzero whenever max is positive.
					for( k=0; k<cx; k++ )
					{
						if( ( drag_end_x[drag_id] > x1 + ( k % drag_key_area_xlen[drag_id] ) * drag_key_area_addx[drag_id] )&&
						( drag_end_x[drag_id] < x1 + ( k % drag_key_area_xlen[drag_id] ) * drag_key_area_addx[drag_id] + drag_key_area_width[drag_id] )&&
						( drag_end_y[drag_id] > ( y1 + ( k / drag_key_area_xlen[drag_id] ) * drag_key_area_addy[drag_id] ) )&&
						( drag_end_y[drag_id] <( y1 + ( k / drag_key_area_xlen[drag_id] ) * drag_key_area_addy[drag_id] ) + drag_key_area_height[drag_id] ) )
						{
							key_on_area=k;
							break;
						}
					}
					if( key_on_area >= 0 )
					{
						ret = KEY_DIR_4;
					}
				}
			}
			else if( ( flick_on )&&( drag_time[drag_id] < flick_time )&&( drag_mode[drag_id]==1 ) )	//フリック判定
			{
				for( i=0; i<3; i++ )
				{
					if( ( last_touch_pos_x[i]!=-1 )&&( drag_idx[drag_id] == i ) ) 
					{
						break;
					}
				}
				if( i < 3 )
				{
					x3=drag_start_x[drag_id] - last_touch_pos_x[i];
					if( x3 < 0 )
					{
						x3*= -1;
					}
					y3=drag_start_y[drag_id] - last_touch_pos_y[i];
					if( y3 < 0 )
					{
						y3*= -1;
					}
				
					if( drag_sub_dist_x[drag_id] != 0 )
					{
						x3-=drag_sub_dist_x[drag_id];
					}
					if( drag_sub_dist_y[drag_id] != 0 )
					{
						y3-=drag_sub_dist_y[drag_id];
					}

					// Example: start x 200, release x 80, y unchanged. x3 = 120 ≥ y3 = 0 and start
					// minus release is positive, so the base is 10, and 120 > 100 adds 3 for 13,
					// provided 120 exceeds KEY_DIR_6. The same move to the right gives base 2, so
					// 5.
					if( ( x3 > KEY_DIR_6 )||( y3 > KEY_DIR_6 ) )
					{
						if( x3 >= y3 )	//横か縦か判定
						{
							ret = 10;

							if( drag_start_x[drag_id] - last_touch_pos_x[i] < 0 )	//どっち方向なのか判定
							{
								ret = 2;
							}

							if( x3 > 100 )
							{
								ret+=3;
							}
							else if( x3 > 70 )
							{
								ret+=2;
							}
							else if( x3 > KEY_DIR_16 )
							{
								ret+=1;
							}
						}
						else
						{
							ret = 6;

							if( drag_start_y[drag_id] - last_touch_pos_y[i] < 0 )	//どっち方向なのか判定
							{
								ret = 14;
							}

							if( y3 > 100 )
							{
								ret+=3;
							}
							else if( y3 > 70 )
							{
								ret+=2;
							}
							else if( y3 > KEY_DIR_16 )
							{
								ret+=1;
							}
						}
					}
				}
				// A flick also reports the full drag offset in move_add.
				move_add_pos_x=drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y=drag_end_y[drag_id] - drag_start_y[drag_id];
			}
			else if( drag_mode[drag_id]==1 )
			{
				move_add_pos_x=drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y=drag_end_y[drag_id] - drag_start_y[drag_id];
				move_ofs_x = drag_end_x[drag_id] - x1;
				move_ofs_y = drag_end_y[drag_id] - y1;
			}

			// Any release or loss of the pointer frees ownership and the start point; drag_end
			// keeps the last point.
			drag_idx[drag_id]=-1;
			drag_time[drag_id]=0;
			drag_start_x[drag_id]=-1;
			drag_start_y[drag_id]=-1;

			drag_sub_dist_x[drag_id]=0;
			drag_sub_dist_y[drag_id]=0;

			drag_mode[drag_id]=0;
		}
		return ret;
	}

	//ドラッグボタンの制御の初期化
	//		drag_id=ドラッグID
	//		mode=モード
	//		width=１ボタンの横の数
	//		height=１ボタンの縦の数
	//		list_all_num=総数
	//		dsp_max=表示数
	//		retu=タテに表示する数
	//		idx=最初から何番目を中心に表示するか
	private void drag_button_init( int drag_id , int mode , int width , int height , int list_all_num , int dsp_max , int retu , int idx )
	{
		// Only stores the layout and zeroes all motion and correction state. dsp_max goes to
		// drag_btn_gyo, retu goes to drag_btn_retu, and idx becomes the starting index.
		drag_btn_mode[drag_id]=mode;
		drag_btn_width[drag_id]=width;
		drag_btn_height[drag_id]=height;
		drag_btn_list_all_num[drag_id]=list_all_num;
		drag_btn_retu[drag_id]=retu;
		drag_btn_gyo[drag_id]=dsp_max;
		drag_btn_stat[drag_id]=0;
		drag_btn_idx[drag_id]=idx;
		drag_btn_add_idx[drag_id]=0;
		drag_btn_spdx[drag_id]=0;
		drag_btn_spdy[drag_id]=0;
		drag_btn_addx[drag_id]=0;
		drag_btn_addy[drag_id]=0;
		drag_btn_hoseix[drag_id]=0;
		drag_btn_hoseiy[drag_id]=0;
		drag_btn_hosei_addx[drag_id]=0;
		drag_btn_hosei_addy[drag_id]=0;
		drag_btn_add_posx[drag_id]=0;
		drag_btn_add_posy[drag_id]=0;
	}

	///<summary>
	///ドラッグボタンのidx設定の制御
	///	ポインターの入力が続いていてどちらかがONの場合、他の物からのidxの設定書き込み禁止
	///		drag_id=ドラッグエリアの番号
	///		list_start=list先頭が何番になるか
	///</summary>
	private void drag_button_idx_chk( int drag_id , int list_start )
	{
		if( drag_set_flg[drag_id] == 0 )
		{
			return;
		}
		// An outside index is accepted only while the area is set, no button state is active, and
		// every speed and correction is zero, so a scroll in progress keeps its own index.
		if( ( drag_btn_stat[drag_id] == 0 )&&( drag_btn_spdx[drag_id] == 0 )&&( drag_btn_spdy[drag_id] == 0 )&&( drag_btn_hoseix[drag_id] == 0 )&&( drag_btn_hoseiy[drag_id] == 0 ) && ( list_start != drag_btn_idx[drag_id] ) )
		{	//指が離れてスピードが0でボタンずれ補正が無ければ
			drag_btn_idx[drag_id]=list_start;
		}
	}
}
