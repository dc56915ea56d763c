/*
 * Turns Unity touch and mouse input into slot-based touch events and runs one pass of the game's
 * main loop, and also sets up the 2D canvas and queues sounds. onTouchEvent maps each contact from
 * screen pixels into the logical 960x640 area and gives it one of three slots. Changes between
 * passes become begin, move and end events, which onTouchEventSub stores in a double-buffered ring
 * (sys_touch_on_buff) and in the old_mv_* position arrays. game_exec runs its steps in a fixed
 * order: input (skipped while not_render_flg is set by not_flip_cnt_ctrl), sound and key control,
 * the Binding point-purchase flow, paint, the gameMode start-up steps and the on-screen pad
 * layout, and finally sys_key_ctrl_end. game_sys_init builds the work state and calls appCanvas,
 * which creates the layer cameras and request tables that drawing fills.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
	/// <summary>
	/// Offset used when canvas_rotate is 180: onTouchEventSub computes it from the system and
	/// touch-screen sizes only while calac_key_x holds -9999.
	/// </summary>
	int calac_key_x;
	int calac_key_y;
	/// <summary>
	/// Last canvas-space position written by onTouchEventSub, after offset and canvas_scale.
	/// </summary>
	int call_touch_x;
	int call_touch_y;
	public Color[] cam_flush_col = new Color[3];		// star2 fills 3
	public bool[] cam_flush_flg = new bool[3];
	public byte[] cam_flush_num = new byte[3];
	public int[] cam_flush_tim = new int[3];
	public int cam_shake_set_id;
	/// <summary>
	/// Compared with 180 in onTouchEventSub; any other value takes the plain offset path.
	/// </summary>
	int canvas_rotate;
	int canvas_scale = 1;		// divides touch positions (onTouchEventSub); no value in the code: 1, no scaling
	public bool[] cobj_data_del_flg = new bool[300];		// one per GSYS.cobj_data_obj slot (300)
	int disp_height = 640;		// gameSystem.Draw2D.cs flips y against 640 ("y = 640 - (y + h)")
	int disp_width = 960;		// gameSystem.MessageCodes.cs centres text at "480 - cur_msg_len / 2"
	int kakin_ans_flg;
	int kakin_cancel_flg;
	int kakin_req_flg;
	/// <summary>
	/// Per-slot (or per-touch) marks rebuilt for each phase to pick which slots get a begin or end
	/// event.
	/// </summary>
	int[] key_flgp = new int[3];		// three touch slots
	/// <summary>
	/// Slot chosen for each raw contact: 0..2, or -1 when getPointerId finds none.
	/// </summary>
	int[] key_newidx = new int[3];		// three touch slots
	int[] key_newx = new int[3];		// three touch slots
	int[] key_newy = new int[3];		// three touch slots
	int last_mv_timer;
	int last_mv_x;
	int last_mv_y;
	string model_name;
	public int not_render_flg;
	int old_ev_time;
	/// <summary>
	/// Distance between the first two touches this pass; pinch_old_dist holds 9999 while no earlier
	/// distance exists.
	/// </summary>
	float pinch_dist;
	/// <summary>
	/// 0 no pinch, 1 pinching but steady, 2 fingers closing, 3 fingers opening (set in
	/// onTouchEvent).
	/// </summary>
	static int pinch_flg;
	float pinch_old_dist;
	float[] screen_key_newx = new float[3];		// three touch slots
	float[] screen_key_newy = new float[3];		// three touch slots
	int screen_rotate;
	float screen_touch_pos_x;
	float screen_touch_pos_y;
	short sys_height;
	int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];		// [buffer 0/1 (sys_touch_swap), event, action/x/y]
	/// <summary>
	/// Write index per buffer; onTouchEventSub wraps it to 0 after SYS_TOUCH_MAX events, writing
	/// again from the start of the buffer.
	/// </summary>
	int[] sys_touch_on_cnt = new int[2];		// per buffer (sys_touch_swap 0/1)
	int sys_touch_swap;
	short sys_width;
	short touch_offheight;
	short touch_offwidth;
	/// <summary>
	/// Set to 4000 whenever a touch or mouse contact is read.
	/// </summary>
	public static int touch_req_flg;
	short touch_screen_height;
	short touch_screen_width;
	int view_x;
	int view_y;

	/// <summary>
	/// Works in two passes over the touches: the first converts each position and picks its slot,
	/// the second emits slot events by phase. Pinch tracking follows. Events go through
	/// onTouchEventSub, which keeps the per-slot old_mv_x/old_mv_y that later passes compare
	/// against.
	/// </summary>
	public void onTouchEvent ()
	{
		//--------------------------------------
		int i,j,k;
		int flip = 0, flip_point = -1;
		int x = 0, y = 0;
		int id = 0, num = 0;

		// Touch, first and last positions are reset to -1 each pass, so they only hold contacts
		// reported in this pass.
		touch_pos_clr();

		flick_end_flg = 0;

		if (Input.GetKeyDown ((KeyCode)KEY_DIR_13)) {
			onKeyEventBack (flip);
		} else if(Input.GetKeyDown (KeyCode.Menu)){
			onKeyEventMenu ();
		} else {
			icade_key_event_chk ();
		}

		int cx = 0;
		int cy = 0;

		if (flip == 0) {
			num = Input.touchCount;
			// Only three slots exist, so at most three touches are handled.
			if(num > 3){
				num = 3;
			}

			for(i=0;i<Input.touchCount;i++){
				if(i >= 3){
					break;
				}
				touch_req_flg = 4000;

				Touch t = Input.GetTouch(i);
				id = i;
				cx = (int)t.position.x;
				cy = (int)t.position.y;

				// Unity reports y from the bottom; flipping gives a top-down y like the 2D drawing
				// uses.
				cy = (int)camera.pixelHeight - cy;

				// A rotated screen mirrors both axes back.
				if(screen_rotate != 0){
				  cx = (int)camera.pixelWidth - cx;
				  cy = (int)camera.pixelHeight - cy;
				}

				// Removes the viewport origin and scale and adds the 2D camera offset; e.g. cx
				// 500, view_x 100, view_scale 2, offset 0 gives 200.
				key_newx[i] = (int)((cx - view_x) / view_scale) + G2dCameraOffsetX;
				key_newy[i] = (int)((cy - view_y) / view_scale) + G2dCameraOffsetY;
				screen_key_newx[i] = t.position.x;
				screen_key_newy[i] = t.position.y;

				// A moving touch asks getPointerId with addr 0 and range 80; any other phase
				// passes KEY_DIR_12 for both.
				int addr = 0;
				int range = 80;
				if(t.phase != TouchPhase.Moved){
				  addr = KEY_DIR_12;
				  range = KEY_DIR_12;
				}

				// With sys_save[KEY_DIR_4] at 0 the finger id is the slot. Ids of 3 or more are
				// looked up by getPointerId with addr and range times 1, then times 2, and fall
				// back to slot 2 if neither finds one.
				if(gameLibWork.sys_save[KEY_DIR_4] == 0){
					key_newidx [i] = t.fingerId;

					if(key_newidx[i] >= 3){
					  key_newidx[i] = -1;
					  for(j=1;key_newidx[i] == -1 && j<3;j++){
					    key_newidx[i] = getPointerId(key_newx[i], key_newy[i],addr*j,range*j);
					  }
					}

					if( key_newidx[i] == -1){
					  key_newidx[i] = 2;
					}

				}else{
				  key_newidx[i] = getPointerId(key_newx[i], key_newy[i],addr,range);
				}
			}
			
			for(i=0;i<num;i++){
				id = i;
				Touch t = Input.GetTouch(i);
				
				switch (t.phase)
				{
				case TouchPhase.Began: 
				case TouchPhase.Stationary:
					
					for(j=0;j<3;j++){
						key_flgp[j] = 0;
					}
					
					for(j=0;j<num;j++){
						x = key_newx[j];
						y = key_newy[j];
						k = key_newidx[j];
						
						if(k != -1) key_flgp[j] = 1;
					}
					
					if(sys_key_old_cnt < 0){
						sys_key_old_cnt = 0;
					}
					
					// A begin is sent only for a slot with no stored position (old_mv_x -1);
					// sys_key_old_cnt counts contacts that have begun.
					for(j=0;j<3;j++){
						if(key_flgp[j] != 0 && old_mv_x[key_newidx[j]] == -1){
							onTouchEventSub(key_newidx[j],key_newx[j],key_newy[j],0);
							sys_key_old_cnt++;
						}
					}
					
					// Only the first two touches update particles and the touch position arrays.
					if(i < 2){
					  if(gameLibWork.sys_save[KEY_DIR_MENU] != 0){
					    if (t.phase == TouchPhase.Began){
					      Glb.Wk.touch_particle.make_particle(x,y,1,499.9f);
					    }
					    Glb.Wk.touch_particle.make_particle(x,y,0,499.9f);
					  }

					  set_touch_pos(key_newidx [i],key_newx[i],key_newy[i]);
					  if (t.phase == TouchPhase.Began){
					    set_first_touch_pos(key_newidx [i],key_newx[i],key_newy[i]);
					  }

					  set_screen_touch_pos(screen_key_newx[i],screen_key_newy[i]);
					}
					
					break;
				case TouchPhase.Ended: 
				case TouchPhase.Canceled: 
                    {      
					// When at least num contacts have begun, every slot is marked, the slots still
					// held by reported touches are unmarked, and the ending touch's slot is marked
					// again. E.g. slots 0 and 1 active, slot 1 ending: {1,1,1} → {0,0,1} →
					// {0,1,1}; slot 2 has no position, so only slot 1 ends, num 2→1.
					int tmp_num = num;
					if(sys_key_old_cnt >= num){
						for(j=0;j<3;j++){
							key_flgp[j] = 1;
						}

						for(j=0;j<num;j++){
							x = key_newx[j];
							y = key_newy[j];
							k = key_newidx[j];

							if(k != -1) key_flgp[k] = 0;
						}

						if( key_newidx[id] != -1 ){
							key_flgp[key_newidx[id]] = 1;
						}

						for(j=0;j<3;j++){
							if(key_flgp[j] != 0 && old_mv_x[j] != -1){
								onTouchEventSub(j,old_mv_x[j],old_mv_y[j],1);

								num--;
							}
						}
					}else{
						// Fewer begun contacts than touches: only the ending touch's own slot is
						// closed.
						k = key_newidx[id];
						if(k != -1 && old_mv_x[k] != -1){
							onTouchEventSub(k, old_mv_x[k], old_mv_y[k], 1);
						}
					}

					set_last_touch_pos(key_newidx[i],key_newx[i],key_newy[i]);
					// sys_key_old_cnt keeps the remaining active count; num is restored so the
					// move loop below still covers every touch.
					sys_key_old_cnt = num;
					num = tmp_num;
					}
					break;
				}
				
				// id -1 lets the move loop check every touch; for other phases it skips the touch
				// just handled (id = i).
				if(t.phase == TouchPhase.Moved){
					id = -1;
				}
				
				for(j=0;j<num;j++){
					if(key_newidx[j] != -1){
						x = key_newx[j];
						y = key_newy[j];
						k = key_newidx[j];

						if(j != id && old_mv_x[k] != -1){

							// Sends a move when the position changed or the phase is Moved;
							// onTouchEventSub still drops shifts under 3 units.
							if(old_mv_x[k] != x || old_mv_y[k] != y || t.phase == TouchPhase.Moved){
							onTouchEventSub(k,x,y,2);
							if(j < 2){
							  if(gameLibWork.sys_save[KEY_DIR_MENU] != 0){
							    Glb.Wk.touch_particle.make_particle(x,y,0,499.9f);
							  }

							  set_touch_pos(key_newidx [j],key_newx[j],key_newy[j]);
							  set_screen_touch_pos(screen_key_newx[j],screen_key_newy[j]);
							}
							}
						}
					}
				}
			}
			
			// Before a pinch starts, pinch_old_dist stays at the first distance, so the change is
			// measured from it; once pinching it is updated each pass and the change is per pass.
			// E.g. 200 then 260: change 60 > 50 starts the pinch; 265 next pass: change 5 > 3
			// gives pinch_flg 3.
			if(Input.touchCount >= 2) {
				Touch t1 = Input.GetTouch(0);
				Touch t2 = Input.GetTouch(1);
				pinch_dist = Vector2.Distance(t1.position,t2.position);
				
				if(pinch_old_dist != 9999.0f){
					float dist_dif = pinch_dist - pinch_old_dist;
					
					if(pinch_flg == 0){
						
						if(dist_dif < 0){
							dist_dif *= -1.0f;
						}

						if(dist_dif > 50.0f){
							pinch_flg = 1;
							// Clearing positions keeps the start of a pinch from being read as a
							// tap or drag.
							touch_pos_clr();
						}
					}else{
						if(dist_dif > 3.0f){
							pinch_flg = 3;
						}else if(dist_dif < -3.0f){
							pinch_flg = 2;
						}else{
							pinch_flg = 1;
						}
					}
				}
				
				if(pinch_flg != 0 || pinch_old_dist == 9999.0f){
					pinch_old_dist = pinch_dist;
				}

			}else{
				// Ending a pinch clears positions again and restores the 9999 marker for the next
				// one.
				if(pinch_flg != 0){
					touch_pos_clr();
				}
				pinch_flg = 0;
				pinch_old_dist = 9999.0f;
			}
			
		}else if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) ||Input.GetMouseButton(0)) {
			// The mouse is one contact: slot 0 and num 1; a held button is treated like a moving
			// touch for addr and range.
			id = i = 0;
			num = 1;
			touch_req_flg = 4000;

			int addr = 0;
			int range = 80;
			if(!Input.GetMouseButton(0)){
			  addr = KEY_DIR_12;
			  range = KEY_DIR_12;
			}

			cx = (int)Input.mousePosition.x;
			cy = (int)Input.mousePosition.y;
			
			cy = (int)camera.pixelHeight - cy;
			
			if(screen_rotate != 0){
			  cx = (int)camera.pixelWidth - cx;
			  cy = (int)camera.pixelHeight - cy;
			}

			key_newx[i] = (int)((cx - view_x) / view_scale) + G2dCameraOffsetX;
			key_newy[i] = (int)((cy - view_y) / view_scale) + G2dCameraOffsetY;
			screen_key_newx[i] = Input.mousePosition.x;
			screen_key_newy[i] = Input.mousePosition.y;

			if(gameLibWork.sys_save[KEY_DIR_4] == 0){
				key_newidx [i] = 0;

				if( key_newidx[i] >= 3){
					key_newidx[i] = getPointerId(key_newx[i], key_newy[i],addr,range);
				}
				
			}else{
			  key_newidx[i] = getPointerId(key_newx[i], key_newy[i],addr,range);
			}
			
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0)) {
				
				for(i=0;i<3;i++){
					key_flgp[i] = 0;
				}
				
				for(j=0;j<num;j++){
					x = key_newx[j];
					y = key_newy[j];
					k = key_newidx[j];
					
					// Here the marks are indexed by slot, so the begin loop below walks slots
					// 0..2.
					if(k != -1) key_flgp[k] = 1;
				}
				
				if(sys_key_old_cnt < 0){
					sys_key_old_cnt = 0;
				}
				
				for(i=0;i<3;i++){
					if(key_flgp[i] != 0 && old_mv_x[i] == -1){
						onTouchEventSub(i,key_newx[i],key_newy[i],0);
						sys_key_old_cnt++;
					}
				}
				
				if(gameLibWork.sys_save[KEY_DIR_MENU] != 0){
				  if (Input.GetMouseButtonDown(0)){
				    Glb.Wk.touch_particle.make_particle(x,y,1,499.9f);
				  }
				  Glb.Wk.touch_particle.make_particle(x,y,0,499.9f);
				}
				set_touch_pos(key_newidx [0],key_newx[0],key_newy[0]);
				if (Input.GetMouseButtonDown(0)){
				  set_first_touch_pos(key_newidx [0],key_newx[0],key_newy[0]);
				}

				set_screen_touch_pos(screen_key_newx[0],screen_key_newy[0]);

			} else if (Input.GetMouseButtonUp(0)) {
				int tmp_num = num;
				if(sys_key_old_cnt >= num){
					for(i=0;i<3;i++){
						key_flgp[i] = 1;
					}

					for(i=0;i<num;i++){
						x = key_newx[i];
						y = key_newy[i];
						k = key_newidx[i];

						if(k != -1) key_flgp[k] = 0;
					}

					if( key_newidx[id] != -1 ){
						key_flgp[key_newidx[id]] = 1;
					}

					for(i=0;i<3;i++){
						if(key_flgp[i] != 0 && old_mv_x[i] != -1){
							onTouchEventSub(i,old_mv_x[i],old_mv_y[i],1);
							num--;
						}
					}
				}else{
					k = key_newidx[id];
					if(k != -1 && old_mv_x[k] != -1){
						onTouchEventSub(k,old_mv_x[k],old_mv_y[k],1);
					}
				}

				set_last_touch_pos(key_newidx [0],key_newx[0],key_newy[0]);
				sys_key_old_cnt = num;
				num = tmp_num;
			}
			
			// While the button is held, id -1 lets the move loop check slot 0 too.
			if(Input.GetMouseButton(0)){
				id = -1;
			}
			
			for(i=0;i<num;i++){
				if(key_newidx[i] != -1){
					x = key_newx[i];
					y = key_newy[i];
					k = key_newidx[i];

					if(i != id && old_mv_x[k] != -1){
						
						if(old_mv_x[k] != x || old_mv_y[k] != y){
							onTouchEventSub(k,x,y,2);
						}
					}

					if(i == 0){
					  if(gameLibWork.sys_save[KEY_DIR_MENU] != 0){
					    Glb.Wk.touch_particle.make_particle(x,y,0,499.9f);
					  }

					  set_touch_pos(key_newidx [i],key_newx[i],key_newy[i]);
					  set_screen_touch_pos(screen_key_newx[i],screen_key_newy[i]);
					}
				}
			}
		}
	}
	/// <summary>
	/// ev 0 begin, 1 end, 2 move. Stores the logical position in old_mv_x/old_mv_y, converts it to
	/// canvas space (rotation, offset, canvas_scale), and writes an action/x/y entry into the
	/// current buffer of sys_touch_on_buff.
	/// </summary>
	public void onTouchEventSub(int idx, int x, int y, int ev){
		int len_x;
		int len_y;

		// A move under 3 units on both axes is dropped without updating old_mv, so small drift
		// adds up: old (100,100), new (102,98) gives 2 and 2 and is ignored.
		if(ev == 2){
			len_x = old_mv_x[idx] - x;
			len_y = old_mv_y[idx] - y;
			
			if(len_x < 0) len_x *= -1;
			if(len_y < 0) len_y *= -1;
			
			if(len_x < 3 && len_y < 3){
				return;
			}
		}
		
		// old_mv keeps the logical position, which onTouchEvent reuses for end events;
		// old_mv_x2/old_mv_y2 keep the converted one.
		old_mv_x[idx] = x;
		old_mv_y[idx] = y;

		// 180°: the offset is removed, then the point is mirrored inside the touch screen size.
		if(canvas_rotate == 180.0f){
		  if(calac_key_x == -9999){
		    calac_key_x = (int)sys_width - (touch_offwidth + touch_screen_width);
		    calac_key_y = (int)sys_height - (touch_offheight + touch_screen_height);
		  }

		  x -= calac_key_x;
		  y -= calac_key_y;

		  x = (int)touch_screen_width - x;
		  y = (int)touch_screen_height - y;

		}else{
		  x -= (int)touch_offwidth;
		  y -= (int)touch_offheight;
		}

		// canvas_scale is an int, so this is integer division.
		x = (int)(x / canvas_scale);
		y = (int)(y / canvas_scale);

		old_mv_x2[idx] = x;
		old_mv_y2[idx] = y;

		call_touch_x = x;
		call_touch_y = y;
		// cnt is taken before the count advances, so each event writes its own entry.
		int cnt = sys_touch_on_cnt[sys_touch_swap];
		sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap] + 1) % SYS_TOUCH_MAX;
		switch(ev){
		case 0://BEGIN
		  // A begin also records last_key_pos_on as the press point.
		  shared_data.touch_sensor_flg = 1;
		  sys_touch_on_buff[sys_touch_swap,cnt,0] = 0;//down
		  sys_touch_on_buff[sys_touch_swap,cnt,1] = x;
		  sys_touch_on_buff[sys_touch_swap,cnt,2] = y;
		  last_key_pos_on_x = x;
		  last_key_pos_on_y = y;
		  break;
		case 1://END
		  last_key_pos_on_x = -1;
		  last_key_pos_on_y = -1;
		  sys_touch_on_buff[sys_touch_swap,cnt,0] = 2;// up
		  sys_touch_on_buff[sys_touch_swap,cnt,1] = x;
		  sys_touch_on_buff[sys_touch_swap,cnt,2] = y;
		  // Setting -1 marks the slot free, so the next contact on it gets a begin in
		  // onTouchEvent.
		  old_mv_x[idx] = -1;
		  old_mv_y[idx] = -1;
		  old_mv_x2[idx] = -1;
		  old_mv_y2[idx] = -1;
		  break;
		case 2://MOVE
		  // A move sets last_key_pos_on only when it holds 0 or less, e.g. the -1 an end leaves.
		  if(last_key_pos_on_x <= 0){
		    last_key_pos_on_x = x;
		    last_key_pos_on_y = y;
		  }
		  sys_touch_on_buff[sys_touch_swap,cnt,0] = 1;// hold
		  sys_touch_on_buff[sys_touch_swap,cnt,1] = x;
		  sys_touch_on_buff[sys_touch_swap,cnt,2] = y;
		  break;
		default:
		  break;
		}
	}
	/// <summary>
	/// Stores the current position of slot idx, clamped to [offset, disp + offset] on each axis;
	/// e.g. offset 0, x 1000 gives 960, x -5 gives 0.
	/// </summary>
	public void set_touch_pos(int idx, int x, int y){
		int ofs_x = G2dCameraOffsetX;
		int ofs_y = G2dCameraOffsetY;

		touch_pos_x[idx] = x;
		touch_pos_y[idx] = y;

		if(touch_pos_x[idx] < ofs_x){
			touch_pos_x[idx] = ofs_x;
		}else if(touch_pos_x[idx] > disp_width + ofs_x){//640 + ofs
			touch_pos_x[idx] = disp_width + ofs_x;
		}

		if(touch_pos_y[idx] < ofs_y){
			touch_pos_y[idx] = ofs_y;
		}else if(touch_pos_y[idx] > disp_height + ofs_y){//960
			touch_pos_y[idx] = disp_height + ofs_y;
		}

	}

	/// <summary>
	/// Same clamp as set_touch_pos, for the point where a contact ended.
	/// </summary>
	public void set_last_touch_pos(int idx, int x, int y){//ontouch_end
		int ofs_x = G2dCameraOffsetX;
		int ofs_y = G2dCameraOffsetY;

		last_touch_pos_x[idx] = x;
		last_touch_pos_y[idx] = y;

		if(last_touch_pos_x[idx] < ofs_x){
			last_touch_pos_x[idx] = ofs_x;
		}else if(last_touch_pos_x[idx] > disp_width + ofs_x){//640 + ofs
			last_touch_pos_x[idx] = disp_width + ofs_x;
		}

		if(last_touch_pos_y[idx] < ofs_y){
			last_touch_pos_y[idx] = ofs_y;
		}else if(last_touch_pos_y[idx] > disp_height + ofs_y){//960
			last_touch_pos_y[idx] = disp_height + ofs_y;
		}
	}

	/// <summary>
	/// Same clamp for the press point; also clears bit 2048 from joy when any _KEY_DIR_SELECT bit
	/// is set.
	/// </summary>
	public void set_first_touch_pos(int idx, int x, int y){//ontouch_begin
		int ofs_x = G2dCameraOffsetX;
		int ofs_y = G2dCameraOffsetY;

		first_touch_pos_x[idx] = x;
		first_touch_pos_y[idx] = y;

		if(first_touch_pos_x[idx] < ofs_x){
			first_touch_pos_x[idx] = ofs_x;
		}else if(first_touch_pos_x[idx] > disp_width + ofs_x){//640 + ofs
			first_touch_pos_x[idx] = disp_width + ofs_x;
		}

		if(first_touch_pos_y[idx] < ofs_y){
			first_touch_pos_y[idx] = ofs_y;
		}else if(first_touch_pos_y[idx] > disp_height + ofs_y){//960
			first_touch_pos_y[idx] = disp_height + ofs_y;
		}

		if((gameLibWork.joy & _KEY_DIR_SELECT) != 0){
		  gameLibWork.joy = gameLibWork.joy & ~2048L;
		}
	}

	public void set_screen_touch_pos(float x, float y){
		screen_touch_pos_x = x;
		screen_touch_pos_y = y;
	}

	/// <summary>
	/// -1 in every slot means no contact; the screen position is reset too.
	/// </summary>
	public void touch_pos_clr(){

		for(int idx = 0;idx < 3;idx++){
			touch_pos_x[idx] = -1;
			touch_pos_y[idx] = -1;

			last_touch_pos_x[idx] = -1;
			last_touch_pos_y[idx] = -1;

			first_touch_pos_x[idx] = -1;
			first_touch_pos_y[idx] = -1;
		}
		screen_touch_pos_x = -1f;
		screen_touch_pos_y = -1f;
	}

	/// <summary>
	/// Called once from the gameMode 0 step of game_exec.
	/// </summary>
	public void priritec_kakin_init(){
	  Binding.priritec_point_max_set(14999);
	}

	public void game_exec ()
	{

		int j;
		int key_disp = 0;

		// not_render_flg comes from not_flip_cnt_ctrl; input is not read in passes it skips.
		if(not_render_flg == 0){//read
		  onTouchEvent ();// process control
		  double_touch_ctrl();
		}

		Velroren.SndDrv.snd_drv_ctrl();//process control, draw shake
		sys_touch_ctrl();//process control
		key_ctrl();//process control

		icade_key_ctrl ();

		// sys_key_req with -2 comes before this pass's key requests; the -3 call near the end
		// follows them.
		sys_key_req (-2, -1, -1, -1, -1,0, 0);

		drag_area_reset ();
		// While the Binding dialog is up, the screen is filled and the pass returns early,
		// skipping paint, the gameMode steps and sys_key_ctrl_end.
		if (Binding.priritec_point_dialog () != -1) {
			fillRectRGB(0,0,screen_width,screen_height,-16777216,-1,1);
			return;
		}
		if (Binding.user_priritec_point_add_get (1) > 0) {
			kakin_point_set (gameLibWork, Binding.user_priritec_point_get (), 1);
		}

		// paint runs when nothing is requested or an answer or cancel arrived. Requests 6 (buy)
		// and 7 (check, pause) both move to 8; a later pass with 8 and no answer takes the last
		// branch, ends the plugin and resets to 0.
		if (kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0) {

		  paint(gameLibWork); // process control, draw
		} else if (kakin_req_flg == 6) {
			kakin_req_flg = 8;
			Binding.priritec_plugin_init ();
			Binding.priritec_point_buy (1, 0);
		} else if (kakin_req_flg == 7) {
			kakin_req_flg = 8;
			Binding.priritec_plugin_init ();
			Binding.priritec_point_chk ();
			GSYS.OnApplicationPauseSub (true);
		} else if (kakin_req_flg != 0) {
			Binding.priritec_plugin_end ();
			kakin_req_flg = 0;
		}
		
		vib_ctrl();//process control
		Velroren.SndDrv.jingle_play_chk();//process control

		// Start-up runs 0 → 1 → 3 → 4 (2 also goes to 3); every mode from 4 on takes default.
		switch (gameWork.gameMode) {
		case 0:
			shared_data.sys_window_flg = KEY_DIR_18;
			shared_data.syswindow_key_on_wait = 0;
			shared_data.crack_flg = crack_chk();
			model_name = Binding.model_name_get();
			xplay_ctrl_init();//process control
			notify_ctrl_init();
			priritec_kakin_init();
			// The system record (0) and the points record (6), as game_save and the others write them (whole records only).
			if (data_idx_load(gameLibWork, gameLibWork.any_buff, 0, 0x100) == 0x100) {
				data_move_byte2byte(gameLibWork.sys_save, gameLibWork.any_buff, 0, 0, 0x100);
			}
			// kakin_hensu holds shorts, so its record is two bytes per element.
			if (data_idx_load(gameLibWork, gameLibWork.any_buff, 6, gameLibWork.kakin_hensu.Length * 2) == gameLibWork.kakin_hensu.Length * 2) {
				data_move_byte2short(gameLibWork.kakin_hensu, gameLibWork.any_buff, 0, 0, gameLibWork.kakin_hensu.Length);
			}
			gameWork.gameMode = 1;
			break;
		case 1:
		  gameWork.gameMode = 3;
		  break;
		case 2:
		  gameWork.gameMode = 3;
		  break;
		case 3:
			// not_flip_cnt 2 makes not_flip_cnt_ctrl skip rendering for the next passes.
			gameLibWork.not_flip_cnt = 2;
			gameWork.gameMode = 4;
			break;
		default:
			key_disp = 0;

			xplay_ctrl();//process control
			
			int key = -1;
			int pad = -1;
			if(shared_data.key_spr_not_draw == 0){
			  int x;
			  int y;
			  int w;
			  int h;
			  int type;
			  int scale;
			  int flg = 0;
			  int grid_ofs = 0;
			  // + binds tighter than &, so the mask is 545.
			  if((shared_data.sys_window_flg & 1+32+512) != 0){
			    shared_data.syswindow_key_on_wait = 0;
			  }

			  // Screen keys are laid out only when every listed game state is idle and either a
			  // system-window wait is counting down or the window flags allow it.
			  if(gameLibWork.scr_hensu[301] == 0
			    && gameLibWork.mnuFlg == 0
			    && gameLibWork.heal_auto_pha == 0
			    && gameLibWork.libra_mode_flg == 0
			    && gameLibWork.world_map_ret_flg == 0
			    && gameLibWork.map_ask_flg == 0
			    && gameLibWork.zenmetu_bonus_item_cnt == 0
			    && gameLibWork.map_trap_menu_flg == 0
			    && gameLibWork.air_submarine_pha == 0
			    && !Scr_lock_chk(gameLibWork)
			    && gameLibWork.scr_msg_wait == 0
			    && (shared_data.syswindow_key_on_wait > 0
			      || ((shared_data.sys_window_flg & 257) == 0
			        && (((shared_data.sys_window_flg & KEY_DIR_18) == 0
			          && shared_data.precious_menu_flg == 0
			          && shared_data.result_menu_flg == 0
			          && (shared_data.sys_window_flg & KEY_DIR_2) != 0)
			          || (shared_data.sys_window_flg & KEY_DIR_ASTER) == 0)))){

			    int menu_type;

			    // The menu button is placed only for layouts 0 and 1 of sys_save[KEY_DIR_14].
			    menu_type = select_btn_typ_get(gameLibWork);

			    if(menu_type != 0 && gameLibWork.sys_save[KEY_DIR_14] <= 1){

					scale = 100;
					x = 726 + disp_size_ofs;
					y = 448 + screen_ofy;
					w = (get_sys_image_size(0, 0) + KEY_DIR_26) * scale / 100;
					h = (get_sys_image_size(0, 1) + KEY_DIR_26) * scale / 100;
					sys_key_req (11, x, y, w, h, 1, 2);

			    }
			    // Layouts above 1 show a pad: 3..6 use fixed positions, 4 and 6 on the right (628
			    // + screen_ofx), the rest on the left; above 2 the analogue touch is on.
			    if(gameLibWork.sys_save[KEY_DIR_14] > 1 && gameLibWork.sys_save[KEY_DIR_17] == 0){

			      if((shared_data.sys_window_flg & KEY_DIR_2) != 0){
						// Keeps keys active for at least KEY_DIR_SC_DN passes while the window
						// flag is set.
						if(shared_data.syswindow_key_on_wait < KEY_DIR_SC_DN){
						  shared_data.syswindow_key_on_wait = KEY_DIR_SC_DN;
						}
			      }

					scale = 100;
					x = 172;
					y = 127;


					// key_deg -1 when no move bit is held in joy.
					if((gameLibWork.joy & DEF_KEY_MOVE) == 0){
					  shared_data.key_deg = -1;
					}

					x = 60 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
					y = 390 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;
					if(gameLibWork.sys_save[KEY_DIR_14] == 3 || gameLibWork.sys_save[KEY_DIR_14] == 4 || gameLibWork.sys_save[KEY_DIR_14] == 5 || gameLibWork.sys_save[KEY_DIR_14] == 6){
					  x = 60 - screen_ofx + grid_ofs;
					  if(gameLibWork.sys_save[KEY_DIR_14] == 4 || gameLibWork.sys_save[KEY_DIR_14] == 6){
					    x = 628 + screen_ofx;
					  }
					  y = 390 + screen_ofy;
					}

					w = 600;
					
					type = 2;

					int bg_w;
					int bg_h;
					bg_w = get_sys_image_size(type, 0);
					bg_h = get_sys_image_size(type, 1);

					if(gameLibWork.sys_save[KEY_DIR_14] > 2){
						sys_touch_ana_on(1);
					}else{
					  sys_touch_ana_on(0);
					}
					set_key_def(gameLibWork);

					if(gameLibWork.sys_save[KEY_DIR_14] > 2){
					  int ana_w = 240;
					  w = (ana_w + KEY_DIR_2) * KEY_ALL_WORK_IDX / 100;
					  // Layouts 5 and 6 scale the width by KEY_ALL_WORK_IDX percent a second time.
					  if(gameLibWork.sys_save[KEY_DIR_14] == 5 || gameLibWork.sys_save[KEY_DIR_14] == 6){
					    w = w * KEY_ALL_WORK_IDX / 100;
					  }
					  ana_w = 140;
					  sys_ana_touch_set_flg = 1;
					  if(gameLibWork.sys_save[KEY_DIR_14] == 3 || gameLibWork.sys_save[KEY_DIR_14] == 5){
					    sys_key_req(11, 746 + screen_ofx - ((ana_w - get_sys_image_size(0, 0))/2), 468 + screen_ofy - ((ana_w - get_sys_image_size(0, 1))/2), ana_w, ana_w, 1, 2);
					    sys_key_req(KEY_DIR_22, 746 + screen_ofx - 10, 468 + screen_ofy - 80 - KEY_DIR_6, get_sys_image_size(0, 0)/2 + KEY_DIR_16, get_sys_image_size(0, 1)/2 + KEY_DIR_12, 1, 2);
					  }else{
					    sys_key_req(11, 88 - screen_ofx - ((ana_w - get_sys_image_size(0, 0))/2), 468 + screen_ofy - ((ana_w - get_sys_image_size(0, 1))/2), ana_w, ana_w, 1, 2);
					    sys_key_req(KEY_DIR_22, 88 - screen_ofx - 10, 468 + screen_ofy - 80 - KEY_DIR_6, get_sys_image_size(0, 0)/2 + KEY_DIR_16, get_sys_image_size(0, 1)/2 + KEY_DIR_12, 1, 2);
					  }
					}

					// Without the analogue flag the move area is put at -9999 with width 0, out of
					// reach.
					if(sys_ana_touch_set_flg != 0){
					  x = 60 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
					  y = 390 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;
					  if(gameLibWork.sys_save[KEY_DIR_14] == 3 || gameLibWork.sys_save[KEY_DIR_14] == 4 || gameLibWork.sys_save[KEY_DIR_14] == 5 || gameLibWork.sys_save[KEY_DIR_14] == 6){
					    x = 60 - screen_ofx + grid_ofs;
					    if(gameLibWork.sys_save[KEY_DIR_14] == 4 || gameLibWork.sys_save[KEY_DIR_14] == 6){
					      x = 628 + screen_ofx;
					    }
					    y = 390 + screen_ofy;
					  }
					}else{
					  x = -9999;
					  y = -9999;
					  w = 0;
					}

					key_disp = 1;
					sys_key_req_num_tag(0,6);
					// The move area is the pad image enlarged by w on each side, centred on (x,
					// y).
					sys_key_req(KEY_DIR_MOVE, x - w/2, y - w/2, bg_w + w, bg_h + w, 1, 3);


					if(shared_data.key_deg != -1){
					  int typ_ofs = KEY_DIR_26;
					  long[] dirs = {64L, 65L, 1L, 129L, 128L, 136L, 8L, 72L};
					  for(j = 0;j < 8;j++){
					    if(shared_data.analog_key_dir_flg == dirs[j]){
					      break;
					    }
					  }
					}

					if(gameLibWork.menu_return[0] == 0){
					  key = KEY_DIR_5;
					  pad = 8;
					  shared_data.menuKeyChk = _KEY_DIR_SOFT1;
					}
			      }

			      // Layout 1 places the analogue key on the right at fixed positions.
			      if(gameLibWork.sys_save[KEY_DIR_14] == 1 && gameLibWork.sys_save[KEY_DIR_17] == 0){

			      if((shared_data.sys_window_flg & KEY_DIR_2) != 0){
						if(shared_data.syswindow_key_on_wait < KEY_DIR_SC_DN){
						  shared_data.syswindow_key_on_wait = KEY_DIR_SC_DN;
						}
			      }

					scale = 100;
					x = 172;
					y = 127;

					type = 2;
					int bg_w;
					int bg_h;
					bg_w = get_sys_image_size(type, 0);
					bg_h = get_sys_image_size(type, 1);

					sys_touch_ana_on(0);
					set_key_def(gameLibWork);

			      int ana_w = 240;
			      w = (ana_w + KEY_DIR_2) * KEY_ALL_WORK_IDX / 100;
			      if(gameLibWork.sys_save[KEY_DIR_14] == 5 || gameLibWork.sys_save[KEY_DIR_14] == 6){
				w = w * KEY_ALL_WORK_IDX / 100;
			      }
			      ana_w = 140;
			      sys_ana_touch_set_flg = 1;
					sys_key_req(11, 746 + screen_ofx - ((ana_w - get_sys_image_size(0, 0))/2), 468 + screen_ofy - ((ana_w - get_sys_image_size(0, 1))/2), ana_w, ana_w, 1, 2);
					sys_key_req(KEY_DIR_22, 746 + screen_ofx, 468 + screen_ofy - 80, get_sys_image_size(0, 0)/2, get_sys_image_size(0, 1)/2, 1, 2);

					key_disp = 1;
					if(gameLibWork.menu_return[0] == 0){
					  key = KEY_DIR_5;
					  pad = 8;
					  shared_data.menuKeyChk = _KEY_DIR_SOFT1;
					}
			      }
			  }else{
			    // With the game busy and window flag bit 1 set, the whole screen is one key
			    // request.
			    if((shared_data.sys_window_flg & 1) != 0){
			      sys_key_req (11, - screen_ofx, - screen_ofy,  screen_width, screen_height, 2, 2);
			    }
			  }

			  if(gameLibWork.menu_return[0] == 1){
			    key = KEY_DIR_4;
			    pad = 8;
			    shared_data.menuKeyChk = _KEY_DIR_SOFT1;
			  }
			}else{
			  pad = 8;
			  shared_data.menuKeyChk = _KEY_DIR_SOFT1;
			}

			if(key != -1){
			}
			
			// These window flag bits last one pass and must be set again each pass.
			shared_data.sys_window_flg = shared_data.sys_window_flg & ~913;

			if(shared_data.syswindow_key_on_wait > 0){
				shared_data.syswindow_key_on_wait--;
			}

			break;
		}
		notify_ctrl();//process control
		
		// No pad was laid this pass, so the stored direction is dropped.
		if(key_disp == 0){
			shared_data.key_deg = -1;
		}
		// While key_off_stop_cnt counts down, the -3 key request is held back.
		if(shared_data.key_off_stop_cnt > 0){
			shared_data.key_off_stop_cnt--;
		}else{
			sys_key_req (-3, -1, -1, -1, -1,0, 0);
		}
		
		sys_key_ctrl_end ();//process control, draw, write los_code
		
		// Pairs with drag_area_reset at the start of the pass.
		drag_area_clr ();
		
	}//----Mainloop end----

	/// <summary>
	/// 改造チェック: ストアが正規のインストールと認めたときだけ 0 (認められないときは 1)
	/// </summary>
	private int crack_chk(){
		return Binding.install_chk() != 0 ? 1 : 0;
	}

	/// <summary>
	/// A count in not_flip_cnt becomes not_flip_cnt_w = count + 1, and each call after that sets
	/// not_render_flg. E.g. 2 gives 3, so three calls in a row report 1 and the fourth reports 0.
	/// </summary>
	public void not_flip_cnt_ctrl(){
	  not_render_flg = 0;

	  if(gameLibWork.not_flip_cnt > 0){
	    gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt + 1);
	    gameLibWork.not_flip_cnt = 0;
	  }
	  
	  if(gameLibWork.not_flip_cnt_w > 0){
	    gameLibWork.not_flip_cnt_w--;
	    not_render_flg = 1;
	  }
	}

	/// <summary>
	/// -1 marks each slot free; sys_key_old_cnt -1 is raised to 0 by onTouchEvent before it counts.
	/// </summary>
	private void key_old_posi_work_init(){
		for(int i = 0;i < 3;i++){
			old_mv_x[i] = old_mv_y[i] = -1;
		}
		old_ev_time = 0;
		sys_key_old_cnt = -1;
		last_mv_y = last_mv_x = -1;
		last_mv_timer = 0;
	}

	private void obj_del_flg_ini(){
	  int n;
	  for(n = 0;n < KEY_DIR_21;n++){
	    cobj_data_del_flg[n] = false;
	  }

	  // All 300 texture delete flags are cleared, along with the GSYS battle flags.
	  for(n = 0;n < 300; n++){
	    cobj_tex_del_flg[n] = false;
	  }
	  GSYS.btl_release_tex_flg = false;
	  GSYS.btl_release_tex_flg2 = false;
	  GSYS.game_btl_flg = false;
	}

	public void game_sys_init ()
	{
		// Starts at gameMode 0, so the next game_exec runs the start-up step.
		gameWork = new GameWork();	// the boot (game_exec, gameMode 0: the one-time start-up step) starts with the system
		backKeyTrg=backKeyChk=0;
		back_enable_flg=1;	// the back key may open the quit dialog (onKeyEventBack); nothing else sets it
		backKeyPadFlg=(byte) 0;
		backKeyOnFlg=(byte) 0;

		touch_time=0;
		req_efe_idx=0;
		req_efe_idx2=0;
		cam_shake_time=0;
		cam_shake_time2=0;
		cam_shake_set_id=-1;
		cam_shake_flg=false;
		cam_flush_flg[0]=cam_flush_flg[1]=cam_flush_flg[2]=false;

		menuKeyTrg=0;
		shared_data.menuKeyChk=0;

		// Must run before any touch: onTouchEvent reads old_mv_x as -1 to spot new contacts.
		key_old_posi_work_init ();

		sys_key_init (640, 960);
		sys_key_req_init ();

		obj_del_flg_ini();

		gameLibWork.vib_cnt = 0;

		sjis_tbl_set ();
		
		appCanvas (gameLibWork);
		
		menu_init ();
		initKakinShop(gameLibWork, 0);
		initThanksDialog(gameLibWork);
		initNotifySaveNow(gameLibWork);
		// The field manager lives from the start: paint (quit dialog) and GSYS (focus) reach it on every screen.
		Project3D.FieldManager.Init();
		// The pad buttons' defaults (sys_save 102..108) and their rows of icade_joy_tbl: only the options screen set them.
		if (icade_btn_data_init_chk()) icade_btn_data_init();
		icade_joy_data_work_set();
		// The map's directional light: light_obj_set (map read) and set_game_quality (game_load, field) set it up.
		gameLibWork.d_light = new GameObject("Directional Light").AddComponent<Light>();
		
		// pinch_flg is static, so it is reset here along with the instance state.
		pinch_flg = 0;
	}

	// Number of 2D layers: a layer is a camera and a mesh object on the engine layer of the same
	// number (gobj2d.layer = cam_layer, cullingMask = 1 << cam_layer), so at most 32.
	const int G2D_LAYER_MAX = 32;
	// Request slots: req_flush keeps a request index in the low 12 bits of its sort key and the
	// material tables hold one entry per request ("req index 0..1023", gameSystem.Draw2D.cs).
	const int G2D_REQ_MAX = 1024;

	/// <summary>
	/// The app's canvas (game_sys_init): the logical screen, the viewport of the 960x640 area in the
	/// camera, one 2D camera and mesh object per layer (switched on by g2d_req_init), the request and
	/// texture tables and the text font. When it is ready app._init_flg lets paint draw.
	/// </summary>
	public void appCanvas(GameLib app)
	{
		int i;
		UnityEngine.Rect rect;

		set_screen_size();
		rect = GetCameraRect();
		// Converts the camera rect (0..1) to pixels; e.g. rect.x 0.1 on 1000 pixels gives 100,
		// which onTouchEvent subtracts from each touch.
		view_x = (int)(rect.x * camera.pixelWidth);
		view_y = (int)(rect.y * camera.pixelHeight);

		gcam_tbl = new GameObject[G2D_LAYER_MAX];
		gcam_cam_tbl = new Camera[G2D_LAYER_MAX];
		gobj2d_tbl = new GameObject[G2D_LAYER_MAX];
		for (i = 0; i < G2D_LAYER_MAX; i++)
		{
			gcam_tbl[i] = new GameObject("g2d_camera" + i);
			gcam_cam_tbl[i] = gcam_tbl[i].AddComponent<Camera>();
			// Depth-only clearing with depth = i draws each layer over the lower ones without
			// erasing them.
			gcam_cam_tbl[i].clearFlags = CameraClearFlags.Depth;
			gcam_cam_tbl[i].orthographic = true;
			gcam_cam_tbl[i].depth = i;
			gcam_cam_tbl[i].cullingMask = 1 << i;
			gobj2d_tbl[i] = new GameObject("g2d_mesh" + i);
			gobj2d_tbl[i].AddComponent<MeshFilter>();
			gobj2d_tbl[i].AddComponent<MeshRenderer>();
			gobj2d_tbl[i].layer = i;
			// Every layer starts inactive; layer 0 becomes the default current set below.
			gcam_tbl[i].SetActive(false);
			gobj2d_tbl[i].SetActive(false);
		}
		gcam = gcam_tbl[0];
		gcam_cam = gcam_cam_tbl[0];
		gobj2d = gobj2d_tbl[0];

		req_tno = new int[G2D_REQ_MAX];
		req_vcnt = new int[G2D_REQ_MAX];
		req_flg = new int[G2D_REQ_MAX];
		req_vert = new Vector3[G2D_REQ_MAX][];
		req_uv = new Vector2[G2D_REQ_MAX][];
		req_col = new Color[G2D_REQ_MAX][];
		for (i = 0; i < G2D_REQ_MAX; i++)
		{
			// Four vertices, UVs and colours per request, one quad each.
			req_vert[i] = new Vector3[4];
			req_uv[i] = new Vector2[4];
			req_col[i] = new Color[4];
		}

		// Slots 0..298 are images; 299 holds the font texture (text_font_reload).
		if (tex_tbl == null) tex_tbl = new Texture2D[300];
		if (keep_read_tex_name == null) keep_read_tex_name = new string[300];
		keep_read_tex_name_reset();
		if (tex_font_res == null) tex_font_res = new Font[1];
		tex_font_init();
		font_init();
		// Taken after font_init so the height matches the loaded font.
		gameLibWork.fontHeight = str_getHeight();

		clip_enable_flg = true;
		req_init();
		app._init_flg = 1;
	}

	//--------------------------------------------
	public void vib_ctrl(){//process control
	  // One Handheld.Vibrate per pass while vib_cnt is positive.
	  if(gameLibWork.vib_cnt > 0){
	    Handheld.Vibrate();
	    gameLibWork.vib_cnt--;
	  }
	}

	/*
	 * サウンド要求 (Velroren.SndDrv に渡す)
	 */
	// Sound effects requested during a frame, one per channel (Glb.Def.ChMax); snd_req_ctrl hands them
	// to the driver at the start of the next paint.
	int[] snd_req_no = { -1, -1, -1, -1, -1 };

	public void snd_req_sub(GameLib app, int no, int ch)
	{
		// SndDrv.snd_req_wait holds sound off for a few frames after a map is set up (gameSystem.MapLoad.cs).
		if (Velroren.SndDrv.snd_req_wait > 0) return;
		// Negative numbers and channels outside the table are dropped; a later request in the same
		// frame replaces an earlier one on that channel.
		if (no < 0 || ch < 0 || ch >= snd_req_no.Length) return;
		snd_req_no[ch] = no;
	}
	// Like snd_req_sub, but leaves a sound already requested on the channel in place.
	void snd_req_sub_chk(GameLib app, int no, int ch)
	{
		// An out-of-range channel falls through to snd_req_sub, which rejects it.
		if (ch >= 0 && ch < snd_req_no.Length && snd_req_no[ch] != -1) return;
		snd_req_sub(app, no, ch);
	}
	/// <summary>
	/// Each channel is cleared before playing; numbers past audio_data are dropped, e.g. 40 with 30
	/// entries plays nothing.
	/// </summary>
	void snd_req_ctrl(GameLib app)
	{
		for (int ch = 0; ch < snd_req_no.Length; ch++) {
			int no = snd_req_no[ch];
			if (no == -1) continue;
			snd_req_no[ch] = -1;
			if (no < Velroren.SndDrv.audio_data.Length) {
				Velroren.SndDrv.se_req(no, ch);
			}
		}
	}
	// %M: kind 0 is the music (99 stops it), any other kind a sound effect on that channel.
	void scr_snd_req(GameLib app, int kind, int no)
	{
		if (kind == 0) {
			if (no == 99) {
				bgm_stop(app);
			} else {
				bgm_req(app, no, 0, 0, 1);
			}
		} else {
			// Kinds at or above Glb.Def.ChMax go to the sound effect channel.
			snd_req_sub(app, no, kind < Glb.Def.ChMax ? kind : Velroren.AudioTable.CH_SE);
		}
	}
	// Music no (mode, wait frames, loop flag as Velroren.SndDrv.bgm_req takes them). A negative number
	// stops the music; a number with no entry in the sound table is left alone.
	void bgm_req(GameLib app, int no, int mode, int wait, int loop)
	{
		if (no < 0) {
			bgm_stop(app);
			return;
		}
		if (no >= Velroren.SndDrv.audio_name.Length || Velroren.SndDrv.audio_name[no] == null) return;
		// shared_data.bgm_no is what a shop or menu saves (bk_bgm) to play again on return.
		shared_data.bgm_no = (short)no;
		Velroren.SndDrv.bgm_req(no, mode, wait, loop, 0);
	}
	void bgm_stop(GameLib app)
	{
		// bgm_no -1 tells savers no music is playing.
		Velroren.SndDrv.se_stop(Velroren.AudioTable.CH_BGM);
		shared_data.bgm_no = -1;
	}
	// One vibration; vib_ctrl calls Handheld.Vibrate while vib_cnt lasts.
	void vib_set()
	{
		gameLibWork.vib_cnt = 1;
	}
	// Voice clips loaded by voice_req_trans, kept until btl_voi_all_release.
	System.Collections.Generic.Dictionary<string, AudioClip> voi_clip_dict = new System.Collections.Generic.Dictionary<string, AudioClip>();
	// Voice no of the set named name, played on the sound effect source at the voice volume.
	void voice_req_trans(string name, int no)
	{
		AudioClip clip;
		// The clip path is the name plus the number, e.g. "v" and 3 give "v3".
		string path = name + no;

		// Requests made while sound is paused or waiting, or with no source, are dropped.
		if (Velroren.SndDrv.pause_flg != 0 || Velroren.SndDrv.req_wait > 0 || Velroren.SndDrv.audio_se == null) return;
		// Clips are cached by path; a missing or null entry is loaded again, and a failed load
		// plays nothing.
		if (!voi_clip_dict.TryGetValue(path, out clip) || clip == null) {
			clip = Resources.Load(path) as AudioClip;
			if (clip == null) return;
			voi_clip_dict[path] = clip;
		}
		// The volume stays on the shared source after this clip.
		Velroren.SndDrv.audio_se.volume = Velroren.SndDrv.voice_vol;
		Velroren.SndDrv.audio_se.PlayOneShot(clip);
	}
	void btl_voi_all_release()
	{
		// Each cached clip is unloaded before the cache is emptied, so the next request loads it
		// again.
		foreach (AudioClip clip in voi_clip_dict.Values) {
			if (clip != null) Resources.UnloadAsset(clip);
		}
		voi_clip_dict.Clear();
	}
}
