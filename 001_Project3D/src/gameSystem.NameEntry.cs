public partial class gameSystem
{
	/// <summary>
	/// Read in GetCameraRect for its pixel size, and switched on in name_input_init when the field
	/// manager was active.
	/// </summary>
	public UnityEngine.Camera camera;
	/// <summary>
	/// When nonzero and touch slot 0 is empty, both movement handlers put slot 0's last touch back
	/// into the live slot, so a tap that ends as a flick still sets a target.
	/// </summary>
	int flick_end_flg;
	/// <summary>
	/// Pixel target remembered while layer 1 is zoomed (layer_zoom[1] != 1). A value of -1 means
	/// none. touch_pos_chg_key uses it once the zoom is back to 1, and any fresh tap clears it.
	/// </summary>
	int zoom_tx;
	int zoom_ty;




	/// <summary>
	/// A value of -1 in slot 0 means no flick is under way. Both movement handlers need this before
	/// a touch in slot 0 counts as a tap target.
	/// </summary>
	private int[] flick_start_x = new int[4];		// loop i < 4

	/// <summary>
	/// A value of -1 in slot 0 means no current touch. touch_pos_chg_key clears it after a failed
	/// or blocked routing attempt.
	/// </summary>
	private int[] touch_pos_x = new int[3];		// touch slots 0..2 (key_newidx)

	private int[] touch_pos_y = new int[3];		// touch slots 0..2 (key_newidx)

	/// <summary>
	/// Previous touch in each slot. The movement handlers copy it back into touch_pos when
	/// flick_end_flg is set.
	/// </summary>
	private int[] last_touch_pos_x = new int[3];		// touch slots 0..2 (key_newidx)

	private int[] last_touch_pos_y = new int[3];		// touch slots 0..2 (key_newidx)


	private short[] bup00_ptn = plain_ptn(1);		// content not in the project; one plain rectangle a pattern: pattern 1877, the portrait's base (face_ptn_ofs_tbl adds 0)

	private short[] bup01_ptn = plain_ptn(1);		// content not in the project; one plain rectangle a pattern: pattern 1931, the portrait's base (face_ptn_ofs_tbl adds 0)

	private short[] bup02_ptn = plain_ptn(1);		// content not in the project; one plain rectangle a pattern: pattern 1985, the portrait's base (face_ptn_ofs_tbl adds 0)

	private short[] bup03_ptn = plain_ptn(1);		// content not in the project; one plain rectangle a pattern: pattern 2039, the portrait's base (face_ptn_ofs_tbl adds 0)

	private short[] bup04_ptn = plain_ptn(1);		// content not in the project; one plain rectangle a pattern: pattern 2093, the portrait's base (face_ptn_ofs_tbl adds 0)

	private short[] bup05_ptn = plain_ptn(1);		// content not in the project; one plain rectangle a pattern: pattern 2147, the portrait's base (face_ptn_ofs_tbl adds 0)


	/// <summary>
	/// Turns a tap into a routed destination and leaves direction bits in mjoy. Targets snap to
	/// 60-pixel tiles. The player counts as aligned on 30-pixel boundaries. GSYS supplies the route
	/// steps, and ply_next_pos_set_wait throttles them. When sys_save[28] is 1, the simpler direct
	/// version runs instead.
	/// </summary>
	private void touch_pos_chg_key(gameSystem.GameLib app, ref int mjoy, int spd)
	{
		if (app.sys_save[28] == 1)
		{
			touch_pos_chg_key2(app, ref mjoy, spd);
			return;
		}
		int num = 0;
		int num2 = -1;
		int num3 = -1;
		int num4 = -1;
		Pnt.Point2D v = new Pnt.Point2D(0, 0);
		// The old route position is recorded in 30-pixel units, and only while the player sits
		// exactly on that grid.
		if (app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0)
		{
			GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx] / 30, app.gchr_y[app.plyIdx] / 30);
		}
		// Cleared on every call. The final block sets it again only while a destination remains.
		app.ply_next_pos_key = 0L;
		if (this.flick_end_flg != 0 && this.touch_pos_x[0] == -1 && this.last_touch_pos_x[0] != -1)
		{
			this.touch_pos_x[0] = this.last_touch_pos_x[0];
			this.touch_pos_y[0] = this.last_touch_pos_y[0];
		}
		// Entered for one of two cases. Either a target stored during zoom is pending and the zoom
		// has returned to 1, or a fresh tap exists with no flick under way.
		if ((this.layer_zoom[1] == 1f && this.zoom_tx != -1) || (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1))
		{
			if (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1)
			{
				this.zoom_ty = (this.zoom_tx = -1);
			}
			// A stored target of 0 counts as absent here, just like -1, so the target is taken
			// from the touch instead.
			if (this.zoom_tx != -1 && this.zoom_tx != 0)
			{
				// Both waits are zeroed so the stored target routes on this same frame.
				if (this.layer_zoom[1] == 1f)
				{
					num3 = this.zoom_tx;
					num4 = this.zoom_ty;
					this.zoom_tx = (this.zoom_ty = -1);
					app.ply_next_pos_set_wait = 0;
					GSYS.route_key_wait = 0;
				}
			}
			else
			{
				// The touch is un-zoomed about the screen centre (480,320), moved into map space
				// by the scroll, and snapped down to 60 pixels. Example: touch (600,400) at zoom 2
				// with no scroll gives 120/2+480=540 and 80/2+320=360, so the target is (540,360),
				// tile (9,6).
				float num5 = (float)(this.touch_pos_x[0] - 480);
				float num6 = (float)(this.touch_pos_y[0] - 320);
				num5 = num5 / this.layer_zoom[1] + 480f;
				num6 = num6 / this.layer_zoom[1] + 320f;
				num3 = ((int)num5 + app.scr_x) / 60 * 60;
				num4 = ((int)num6 + app.scr_y) / 60 * 60;
				// While zoomed, the snapped target is also kept. Any later fresh tap discards it.
				if (this.layer_zoom[1] != 1f)
				{
					this.zoom_tx = num3;
					this.zoom_ty = num4;
				}
			}
			num = this.map_hit_get(app, app.plyIdx, num3 / 60, num4 / 60, 0);
			// When scr_flg[37] is 0, or it is 1 and now_submarine_chk is nonzero, box and
			// character hits are checked. Otherwise a tile attribute at or above atrWlk[1] alone
			// marks the target 9999.
			if (app.scr_flg[37] == 0 || (app.scr_flg[37] == 1 && this.now_submarine_chk(app) != 0))
			{
				// num2 becomes the id passed on to the router and ply_next_pos_set. It holds a box
				// hit first, then a character hit, then 1000 plus a warp index on walkable tiles.
				num2 = this.chr_box_hit_chk(app, app.plyIdx, (short)(num3 / 60 * 60), (short)(num4 / 60 * 60));
				if (num2 == -1)
				{
					num2 = this.chr_hit_chk(app, app.plyIdx, (short)(num3 / 60 * 60), (short)(num4 / 60 * 60), 0);
					if (num2 < 0)
					{
						// A tile attribute at or above atrWlk[1] gives no id here. Lower
						// attributes get a warp search.
						if (num >= app.atrWlk[1])
						{
							num2 = -1;
						}
						else
						{
							int num7 = this.gctrl_worp_idx_search(app, app.plyIdx, (short)(num3 / 60 * 60), (short)(num4 / 60 * 60));
							if (num7 >= 0)
							{
								num2 = 1000 + num7;
							}
						}
					}
					else if (num2 == 1)
					{
						if (num >= app.atrWlk[1])
						{
							num2 = -1;
						}
						else
						{
							num2 = -1;
						}
					}
				}
			}
			else if (num >= app.atrWlk[1])
			{
				num2 = 9999;
			}
			GSYS.next_map_old_set(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			// After a route step is accepted this wait is set to 8, which spaces out
			// recomputation.
			if (app.ply_next_pos_set_wait <= 0)
			{
				Pnt.Point2D v2 = new Pnt.Point2D(0, 0);
				v2 = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], num3, num4, num2);
				if (v2.x != -1 && v2.y != -1 && app.ply_next_pos_wait == 0)
				{
					// A negative result is negated on both axes and used as the target, and the
					// on-screen marker is hidden for it.
					if (v2.x < 0)
					{
						v2.x *= -1;
						v2.y *= -1;
						this.ply_next_pos_set(app, v2.x, v2.y, num2);
						app.ply_next_pos_disp_x = -1;
						app.ply_next_pos_disp_y = -1;
					}
					else
					{
						this.ply_next_pos_set(app, v2.x, v2.y, num2);
					}
					num3 = v2.x;
					num4 = v2.y;
					// The next route step is set straight away with id -2.
					v = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
					if (v.x != -1)
					{
						this.ply_next_pos_set(app, v.x, v.y, -2);
					}
					app.ply_next_pos_wait = 0;
					app.ply_next_pos_set_wait = 8;
				}
				else
				{
					// On failure, the current and remembered touches are both cleared, so the
					// flick replay above does not retry the same tap.
					this.touch_pos_x[0] = (this.touch_pos_y[0] = (this.last_touch_pos_x[0] = (this.last_touch_pos_y[0] = -1)));
				}
			}
			// While a move wait is active, the route is reset with 0 and the tap is dropped.
			if (app.ply_next_pos_wait != 0)
			{
				GSYS.route_ctrl_init(0);
				this.touch_pos_x[0] = -1;
				this.touch_pos_y[0] = -1;
			}
		}
		// The next route step is fetched in either of two cases. One is that no target is set and
		// the player is 30-aligned. The other is that the player stands exactly on the current
		// target.
		if (((app.ply_next_pos_x == -1 || app.ply_next_pos_y == -1) && app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0) || (app.ply_next_pos_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_y == app.gchr_y[app.plyIdx]))
		{
			v = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			if (v.x != -1)
			{
				// The step is skipped when it equals the player's own aligned cell. A router
				// result of -1 instead goes to ply_next_pos_set with id -3.
				if (v.x != app.gchr_x[app.plyIdx] / 30 * 30 || v.y != app.gchr_y[app.plyIdx] / 30 * 30)
				{
					this.ply_next_pos_set(app, v.x, v.y, -2);
				}
			}
			else
			{
				this.ply_next_pos_set(app, v.x, v.y, -3);
			}
		}
		// When no key is held and there is no wait, the keys come from the target. Any held key,
		// or a wait, cancels the touch route and resets the router with 1.
		if (mjoy == 0 && app.ply_next_pos_wait == 0)
		{
			mjoy = this.ply_next_pos_key_get(app);
		}
		else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
		{
			this.ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);
		}
		if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}
		else
		{
			app.ply_next_pos_key = (long)mjoy;
		}
	}

	/// <summary>
	/// Target and its on-screen marker are set to the same point, each narrowed to short.
	/// </summary>
	private void ply_next_pos_set2(gameSystem.GameLib app, int x, int y, int talk_id)
	{
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		app.ply_next_pos_disp_x = app.ply_next_pos_x;
		app.ply_next_pos_disp_y = app.ply_next_pos_y;
		app.ply_next_talk_id = (short)talk_id;
	}

	/// <summary>
	/// Shifts target and marker by the same offset so they stay together.
	/// </summary>
	private void ply_next_pos_add(gameSystem.GameLib app, int ofx, int ofy)
	{
		app.ply_next_pos_x += (short)ofx;
		app.ply_next_pos_y += (short)ofy;
		app.ply_next_pos_disp_x += (short)ofx;
		app.ply_next_pos_disp_y += (short)ofy;
	}

	/// <summary>
	/// Returns every touch-route field to its idle state. Across these methods, -1 means no target.
	/// </summary>
	private void ply_next_pos_init2(gameSystem.GameLib app)
	{
		route_move = 0;
		app.ply_next_pos_before_x = -1;
		app.ply_next_pos_before_y = -1;
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0L;
		app.ply_next_move_not_cnt = 0;
	}

	/// <summary>
	/// Builds direction bits from the target. A smaller x gives 128 and a larger x gives 64. A
	/// smaller y gives 1 and a larger y gives 8. An axis gets a bit only when it is at least one
	/// speed step away. Example: with speed 6, dx=-4 gives nothing, and dx=-6 gives 128.
	/// </summary>
	private int ply_next_pos_key_get2(gameSystem.GameLib app)
	{
		int num = 0;
		int num2 = (int)app.gchr_spd[(int)app.plyIdx];
		if ((int)app.ply_next_pos_x >= 0)
		{
			int num3 = (int)app.ply_next_pos_x - (int)app.gchr_x[(int)app.plyIdx];
			if (num3 <= -num2)
			{
				num |= 128;
			}
			else if (num3 >= num2)
			{
				num |= 64;
			}
		}
		if ((int)app.ply_next_pos_y >= 0)
		{
			int num3 = (int)app.ply_next_pos_y - (int)app.gchr_y[(int)app.plyIdx];
			if (num3 <= -num2)
			{
				num |= 1;
			}
			else if (num3 >= num2)
			{
				num |= 8;
			}
		}
		return num;
	}

	/// <summary>
	/// Direct tap movement with no zoom or router. The tapped 60-pixel tile becomes the target, and
	/// the player walks toward it one pixel threshold at a time.
	/// </summary>
	private void touch_pos_chg_key2(gameSystem.GameLib app, ref int mjoy, int spd)
	{
		int num = 0;
		int num2 = -1;
		app.ply_next_pos_key = 0L;
		if (this.flick_end_flg != 0 && this.touch_pos_x[0] == -1 && this.last_touch_pos_x[0] != -1)
		{
			this.touch_pos_x[0] = this.last_touch_pos_x[0];
			this.touch_pos_y[0] = this.last_touch_pos_y[0];
		}
		if (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1)
		{
			// Example: touch x 130 with scr_x 50 gives 180/60*60 = 180.
			int num3 = (this.touch_pos_x[0] + app.scr_x) / 60 * 60;
			int num4 = (this.touch_pos_y[0] + app.scr_y) / 60 * 60;
			num = this.map_hit_get(app, app.plyIdx, num3 / 60, num4 / 60, 0);
			if (app.scr_flg[37] == 0 || (app.scr_flg[37] == 1 && this.now_submarine_chk(app) != 0))
			{
				num2 = this.chr_hit_chk(app, app.plyIdx, (short)num3, (short)num4, 0);
				if (num2 < 0)
				{
					if (num >= app.atrWlk[1])
					{
						// In this version a blocked tile with no character on it is marked 9999.
						num2 = 9999;
					}
					else
					{
						int num5 = this.gctrl_worp_idx_search(app, app.plyIdx, (short)num3, (short)num4);
						if (num5 >= 0)
						{
							num2 = 1000 + num5;
						}
					}
				}
				else if (num2 == 1)
				{
					if (num >= app.atrWlk[1])
					{
						num2 = 9999;
					}
					else
					{
						num2 = -1;
					}
				}
			}
			else if (num >= app.atrWlk[1])
			{
				num2 = 9999;
			}
			if (app.ply_next_pos_wait == 0)
			{
				this.ply_next_pos_set(app, num3, num4, num2);
			}
			else
			{
				this.touch_pos_x[0] = -1;
				this.touch_pos_y[0] = -1;
			}
		}
		// An axis that already matches exactly has its target cleared to -1. Once both axes match,
		// the block below clears the marker and talk id.
		if (mjoy == 0)
		{
			if ((int)app.ply_next_pos_x >= 0)
			{
				int num6 = (int)app.ply_next_pos_x - (int)app.gchr_x[(int)app.plyIdx];
				if (num6 <= -1)
				{
					mjoy |= 128;
				}
				else if (num6 >= 1)
				{
					mjoy |= 64;
				}
				else
				{
					app.ply_next_pos_x = -1;
				}
			}
			if ((int)app.ply_next_pos_y >= 0)
			{
				int num6 = (int)app.ply_next_pos_y - (int)app.gchr_y[(int)app.plyIdx];
				if (num6 <= -1)
				{
					mjoy |= 1;
				}
				else if (num6 >= 1)
				{
					mjoy |= 8;
				}
				else
				{
					app.ply_next_pos_y = -1;
				}
			}
		}
		else if ((int)app.ply_next_pos_x != -1 || (int)app.ply_next_pos_y != -1)
		{
			this.ply_next_pos_init2(app);
		}
		if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}
		else
		{
			app.ply_next_pos_key = (long)mjoy;
		}
	}

	/// <summary>
	/// True when chk_input_string accepts the text. The trimmed result is dropped.
	/// </summary>
	public bool CheckString(string str)
	{
		return this.chk_input_string(str) != null;
	}

	/// <summary>
	/// Null when the entered name cannot be a name: empty once the blanks (half- and full-width)
	/// around it are cut, holding a control character, or longer than the 127 UTF-8 bytes that
	/// name_data_set's one length byte can read back; else the name with those blanks cut.
	/// </summary>
	private string chk_input_string(string str)
	{
		if (str == null)
		{
			return null;
		}
		// Only blanks at the ends are cut. Inner spaces stay.
		str = str.Trim(' ', '\u3000', '\t', '\r', '\n');
		if (str.Length == 0)
		{
			return null;
		}
		foreach (char c in str)
		{
			if (char.IsControl(c))
			{
				return null;
			}
		}
		// The limit counts UTF-8 bytes. Example: 42 three-byte CJK characters make 126 bytes and
		// pass, while 43 make 129 and fail.
		if (System.Text.Encoding.UTF8.GetByteCount(str) > 127)
		{
			return null;
		}
		return str;
	}

	/// <summary>
	/// Writes into the global game system's gameLibWork, not a passed instance. name_data_set runs
	/// before name_str_set.
	/// </summary>
	public void SetName(int chr, string name)
	{
		gameSystem.GameLib gameLibWork = Glb.Wk.game_system.gameLibWork;
		this.name_data_set(gameLibWork, name, chr);
		this.name_str_set(gameLibWork, chr);
	}

	/// <summary>
	/// app is not read. The result matches the one-argument overload.
	/// </summary>
	public bool CheckString(gameSystem.GameLib app, string str)
	{
		return this.chk_input_string(str) != null;
	}

	public void SetName(gameSystem.GameLib app, int chr, string name)
	{
		this.name_data_set(app, name, chr);
		this.name_str_set(app, chr);
	}

	/// <summary>
	/// Loads the portrait for characters 0 to 5 only. Each character's base pattern is 54 above the
	/// previous one, starting at 1877. Any other value loads nothing.
	/// </summary>
	private void set_bup_chr(gameSystem.GameLib app, int chr)
	{
		if (chr == 0)
		{
			this.image_ptn_set_name_png(app, RENTALIN.TEXT.no866, 4, this.bup00_ptn, 1877, 0, 120);
			return;
		}
		if (chr == 1)
		{
			this.image_ptn_set_name_png(app, RENTALIN.TEXT.no867, 4, this.bup01_ptn, 1931, 1, 120);
			return;
		}
		if (chr == 2)
		{
			this.image_ptn_set_name_png(app, RENTALIN.TEXT.no868, 4, this.bup02_ptn, 1985, 2, 120);
			return;
		}
		if (chr == 3)
		{
			this.image_ptn_set_name_png(app, RENTALIN.TEXT.no869, 4, this.bup03_ptn, 2039, 3, 120);
			return;
		}
		if (chr == 4)
		{
			this.image_ptn_set_name_png(app, RENTALIN.TEXT.no870, 4, this.bup04_ptn, 2093, 4, 120);
			return;
		}
		if (chr == 5)
		{
			this.image_ptn_set_name_png(app, RENTALIN.TEXT.no871, 4, this.bup05_ptn, 2147, 5, 120);
		}
	}

	/// <summary>
	/// Letterboxes the disp_width × disp_height screen inside the camera and returns a normalized
	/// viewport. It also sets view_scale to the smaller axis ratio. Example: a 1920×1080 camera
	/// with a 960×640 screen gives ratios 2 and 1.6875, so the scale is 1.6875. The content is
	/// 1620×1080, and x = 150/1920 = 0.078125, y = 0.
	/// </summary>
	public UnityEngine.Rect GetCameraRect()
	{
		float num = (float)this.camera.pixelWidth / (float)this.disp_width;
		float num2 = (float)this.camera.pixelHeight / (float)this.disp_height;
		if (num < num2)
		{
			this.view_scale = num;
		}
		else
		{
			this.view_scale = num2;
		}
		float width = (float)this.disp_width * this.view_scale;
		float height = (float)this.disp_height * this.view_scale;
		float num3 = ((float)this.camera.pixelWidth - width) / 2f;
		float num4 = ((float)this.camera.pixelHeight - height) / 2f;
		return new UnityEngine.Rect
		{
			x = num3 / (float)this.camera.pixelWidth,
			y = num4 / (float)this.camera.pixelHeight,
			width = width / (float)this.camera.pixelWidth,
			height = height / (float)this.camera.pixelHeight
		};
	}

	/// <summary>
	/// Loads the portrait and resets the selection to the edit group. Then NameInput opens with the
	/// current name and the letterboxed rect.
	/// </summary>
	private void name_input_init(gameSystem.GameLib app, int chr)
	{
		this.set_bup_chr(app, chr);
		int x = -196;
		int cut_y = -245 - this.screen_ofy;
		app.show_chr = (sbyte)chr;
		app.selGrp = 0;
		app.selPos = 0;
		// This block runs only while FieldManagerOn is set, and the flag is cleared right after.
		// Any exception from showing the input or enabling the battle camera is swallowed.
		if (GSYS.FieldManagerOn != 0)
		{
			GSYS.draw_pause_camera = 0;
			GSYS.draw_pause = 0;
			GSYS.focus_pause = 0;
			if (Glb.Wk.game_system != null)
			{
				this.g2d_camera_enable(-2);
				this.camera.enabled = true;
			}
			try
			{
				NameInput.ShowFlag = true;
				if (app.gamPha != 39)
				{
					this.btl_camera_enable(app, true);
				}
			}
			catch (System.Exception)
			{
			}
		}
		GSYS.FieldManagerOn = 0;
		float back_wide_ofx = 0f;
		// Any horizontal screen offset turns on the wide-back offset of 1.
		if (this.screen_ofx != 0)
		{
			back_wide_ofx = 1f;
		}
		NameInput.Init(this.get_chr_name(app, chr), this.GetCameraRect(), back_wide_ofx, x, cut_y);
	}

	/// <summary>
	/// Drives the three name-entry states in selGrp: 0 is editing, 1 is confirming, and 2 is
	/// finished, which stops all handling. Ending the game disables the input field.
	/// </summary>
	private void name_input_ctrl(gameSystem.GameLib app, int input_mode)
	{
		if (app.selGrp == 2)
		{
			return;
		}
		if (this.gameLibWork.game_end_flg != 0)
		{
			NameInput.Enabled = false;
			return;
		}
		NameInput.Enabled = (app.selGrp == 0);
		long num = (long)65536;
		app.cptDrw |= (int)num;
		NameInput.FontCheck();
		if (app.selGrp == 0)
		{
			// A trigger of 2097152 gives choice 0 and beats 4194304, which gives choice 1. Neither
			// gives -1. A trigger of 2048 takes the highlighted selPos as the choice instead,
			// while bits 1 or 8 toggle selPos between 0 and 1.
			int num2 = ((app.joyTrg & 2097152L) == 0L) ? (((app.joyTrg & 4194304L) == 0L) ? -1 : 1) : 0;
			if ((app.joyTrg & 2048L) != 0L)
			{
				num2 = (int)app.selPos;
			}
			else if ((app.joyTrg & 9L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				int num3 = (int)app.selPos;
				app.selPos = (short)((num3 + 1) % 2);
			}
			// Choice 0 or trigger 256 moves on to confirmation, but only for text that CheckString
			// accepts. Choice 1 opens the input field.
			if (num2 == 0 || (app.joyTrg & 256L) != 0L)
			{
				if (this.CheckString(NameInput.text))
				{
					this.snd_req_sub(app, 25, 1);
					app.selGrp = 1;
					app.selPos = 0;
				}
			}
			else if (num2 == 1)
			{
				NameInput.OnClick();
			}
		}
		else if (app.selGrp == 1)
		{
			int num2 = ((app.joyTrg & 2097152L) == 0L) ? (((app.joyTrg & 4194304L) == 0L) ? -1 : 1) : 0;
			if (num2 != -1)
			{
				app.selPos = (short)num2;
			}
			// In confirmation, trigger 256 goes back to editing.
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 25, 1);
				app.selPos = 0;
				app.selGrp = 0;
			}
			else if ((app.joyTrg & 9L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				int num3 = (int)app.selPos;
				app.selPos = (short)((num3 + 1) % 2);
			}
			else if ((app.joyTrg & 2048L) != 0L || num2 != -1)
			{
				this.snd_req_sub(app, 25, 1);
				if (app.selPos == 0)
				{
					app.selGrp = 2;
					this.SetName((int)app.show_chr, NameInput.text);
					NameInput.Delete();
					app.name_input_end_chk = 1;
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
					app.not_flip_cnt = 1;
					this.shared_data.key_spr_not_draw = 0;
					app.sftKeyChg = 0;
				}
				else
				{
					app.selGrp = 0;
				}
			}
		}
	}

	/// <summary>
	/// Draws the portrait and the editing or confirmation window to match name_input_ctrl. Nothing
	/// is drawn once selGrp is 2.
	/// </summary>
	private void name_input_draw(gameSystem.GameLib app, int input_mode)
	{
		if (app.selGrp == 2)
		{
			return;
		}
		this.req_flush(1);
		this.g2d_req_init(this.layer_zoom[this.cam_layer], -1);
		int[] array = new int[]
		{
			0,
			0,
			0,
			0,
			0,
			0
		};
		this.menu_bup_draw(app, 368 + array[(int)app.show_chr] + this.screen_ofx, -296, (int)app.show_chr, 0, 0, 100);
		if (app.selGrp == 0)
		{
			this.window_draw(app, 16, 188, 530, 262, 1, 11, 100);
			this.window_draw(app, 16, 188, 530, 262, 4, 11, 100);
			this.__setColor(app, 65280);
			this.setFont(0, 18);
			this.drawString_sub(app, RENTALIN.TEXT.no872, 281, 384, 9);
			this.drawString_sub(app, RENTALIN.TEXT.no873, 281, 410, 9);
			this.setFont(0, 32);
			this.__setColor(app, 16777215);
			// Invalid text gets different labels and a button drawn at 50 instead of 100, so
			// confirmation is shown as unavailable.
			if (this.CheckString(NameInput.text))
			{
				this.__setColor(app, 16777215);
				this.setShadowColor(app, 0);
				this.drawString_sub(app, RENTALIN.TEXT.no874, 281, 208, 9);
				if (app.sys_save[31] != 0 && app.selPos == 1)
				{
					this.window_draw(app, 154, 240, 257, 76, 16, 0, 100);
				}
				this.draw_button(app, 128, 316, 302, 56, 16, 21, app.selPos == 0, 100);
				this.__setColor(app, 16777215);
				if (app.sys_save[31] != 0 && app.selPos == 0)
				{
					this.__setColor(app, 16776960);
				}
				this.drawString_sub_key(app, RENTALIN.TEXT.no875, 279, 330, 9, 21L);
				this.__setColor(app, 16777215);
			}
			else
			{
				this.__setColor(app, 16777215);
				this.setShadowColor(app, 0);
				this.drawString_sub(app, RENTALIN.TEXT.no876, 281, 208, 9);
				if (app.sys_save[31] != 0 && app.selPos == 1)
				{
					this.window_draw(app, 154, 240, 257, 76, 16, 0, 100);
				}
				this.draw_button(app, 128, 316, 302, 56, 16, 21, app.selPos == 0, 50);
				this.__setColor(app, 16777215);
				this.drawString_sub(app, RENTALIN.TEXT.no877, 279, 330, 9);
				this.__setColor(app, 16777215);
			}
		}
		if (app.selGrp == 1)
		{
			this.window_draw(app, 16, 188, 530, 262, 1, 11, 100);
			this.window_draw(app, 16, 188, 530, 262, 4, 11, 100);
			this.__setColor(app, 16777215);
			this.drawString_sub(app, NameInput.text, 281, 220, 1);
			this.drawString_sub(app, RENTALIN.TEXT.no878, 281, 270, 9);
			this.setFont(0, 24);
			this.draw_button(app, 154, 312, 248, 54, 16, 21, app.selPos == 0, 100);
			this.__setColor(app, 16777215);
			if (app.sys_save[31] != 0 && app.selPos == 0)
			{
				this.__setColor(app, 16776960);
			}
			this.drawString_sub_key(app, RENTALIN.TEXT.no879, 278, 326, 9, 21L);
			this.__setColor(app, 16777215);
			this.draw_button(app, 154, 376, 248, 54, 16, 22, app.selPos == 1, 100);
			this.__setColor(app, 16777215);
			if (app.sys_save[31] != 0 && app.selPos == 1)
			{
				this.__setColor(app, 16776960);
			}
			this.drawString_sub_key(app, RENTALIN.TEXT.no880, 278, 389, 9, 22L);
			this.__setColor(app, 16777215);
		}
	}

	/// <summary>
	/// Empties the 50-line message history and its name marks.
	/// </summary>
	private void msg_rireki_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < 50; i++)
		{
			app.scr_keep_msg[i] = RENTALIN.TEXT.no881;
			app.scr_keep_name_idx[i] = -1;
		}
		app.keep_scr_name = RENTALIN.TEXT.no882;
		app.scr_keep_msg_idx = 0;
		app.keep_scr_name_idx = -1;
		app.rireki_enable = 0;
	}

	private void msg_rireki_set(gameSystem.GameLib app)
	{
		app.rireki_enable = 1;
		for (int i = 0; i < 11; i++)
		{
			if (app.save_now_scr_msg[i] != RENTALIN.TEXT.no883 && app.save_now_scr_msg[i] != RENTALIN.TEXT.no884)
			{
				if ((int)app.scr_keep_msg_idx == 50)
				{
					for (int j = 1; j < 50; j++)
					{
						app.scr_keep_msg[j - 1] = app.scr_keep_msg[j];
						app.scr_keep_name_idx[j - 1] = app.scr_keep_name_idx[j];
					}
					app.scr_keep_msg_idx -= 1;
				}
				app.scr_keep_msg[(int)app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
				app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = -1;
				if (i == 0)
				{
					app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = 1;
					app.keep_scr_name = app.save_now_scr_msg[i];
					app.keep_scr_name_idx = (int)app.name_win_cod;
				}
				app.save_now_scr_msg[i] = RENTALIN.TEXT.no885;
				app.scr_keep_msg_idx += 1;
			}
			app.now_scr_msg[i] = RENTALIN.TEXT.no886;
			app.key_zero_cnt_time = 0;
		}
	}

	/// <summary>
	/// Scroll is measured in pixels at 32 per line, with 17 lines visible, and starts at the
	/// bottom. Example: 20 lines give (20-17)*32 = 96. genFlg 10 starts the fade.
	/// </summary>
	private void rireki_init(gameSystem.GameLib app)
	{
		app.itemIdx = 0;
		app.itemIdxSta = ((int)app.scr_keep_msg_idx - 17) * 32;
		if (app.itemIdxSta < 0)
		{
			app.itemIdxSta = 0;
		}
		app.sftKeyChg2 = 0;
		app.sftKeyChg = 0;
		app.rireki_disp_flg = 1;
		app.scr_msg_skip_disp_flg = 0;
		app.genCnt = 0;
		app.genFlg = 10;
		app.menu_title = RENTALIN.TEXT.no887;
	}

	/// <summary>
	/// For ten frames the backdrop fades in at (10-genFlg)*8, up to 80. After that the history is
	/// drawn and scrolled, with scroll clamped to between 0 and count*32-544 (17 lines of 32
	/// pixels).
	/// </summary>
	private void rireki_draw(gameSystem.GameLib app)
	{
		int num2 = 92;
		int num3 = 382;
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = (app.scr_msg_draw_cnt = 0);
		this.shared_data.sys_window_flg &= -2;
		this.shared_data.sys_window_flg |= 32;
		if (app.genFlg > 0)
		{
			app.genFlg -= 1;
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, (10 - (int)app.genFlg) * 8, (10 - (int)app.genFlg) * 8, 0);
			if (app.genFlg == 0)
			{
				this.double_touch_init(false);
			}
		}
		else
		{
			int num4 = this.setFont(0, 999);
			if (!gameSystem.japan)
			{
				this.setFont(0, num4 - 2);
			}
			this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 80, 80, 0);
			int num5 = ((int)app.itemIdxSta + (int)app.itemIdx) / 32;
			int num6 = ((int)app.itemIdxSta + (int)app.itemIdx) % 32;
			int num7 = 17;
			if (num6 != 0)
			{
				num7++;
			}
			this.setClipPush();
			this.setClip(120, 60, 800, 552);
			for (int i = 0; i < num7; i++)
			{
				if (i >= (int)app.scr_keep_msg_idx)
				{
					break;
				}
				this.__setColor(app, 16777215);
				if (app.scr_keep_name_idx[i + num5] != -1)
				{
					this.__setColor(app, 16776960);
				}
				this.setFont(0, 20);
				this._drawString(app.scr_keep_msg[i + num5], 124, 60 + i * 32 - num6);
			}
			this.setClipPop();
			// The scroll bar and drag area appear only when there are at least 17 lines. The bar's
			// x depends on gameSystem.japan.
			if ((int)app.scr_keep_msg_idx >= 17)
			{
				if (gameSystem.japan)
				{
					this.draw_item_bar_analog(app, 740, num2, num3, (int)app.scr_keep_msg_idx * 32, 544, (int)app.itemIdxSta + (int)app.itemIdx);
					this.drag_area_set(0, 0, -this.screen_ofy, 960, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
				}
				else
				{
					this.draw_item_bar_analog(app, 850, num2, num3, (int)app.scr_keep_msg_idx * 32, 544, (int)app.itemIdxSta + (int)app.itemIdx);
					this.drag_area_set(0, 0, -this.screen_ofy, 960, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
				}
			}
			if (!gameSystem.japan)
			{
				this.setFont(0, num4);
			}
			app.sftKeyChg = 3;
			// Trigger 256 closes the history. It sets sftKeyChg2 to 41 under Scr_lock_chk and
			// restores the saved genFlg when one was kept.
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 25, 1);
				app.rireki_disp_flg = 0;
				if (this.Scr_lock_chk(app))
				{
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 41;
				}
				if (app.itemIdxKeepFlag && !app.menu_memo_jump)
				{
					app.genFlg = app.genFlgKeep;
					app.itemIdxKeepFlag = false;
				}
			}
			else if ((app.joy & 4503599627370496L) != 0L)
			{
				// The bar cursor becomes a fraction out of 65535 of the bar length (num3-65),
				// which is then scaled to the maximum scroll. Example: a cursor at 158 of 317
				// gives about 32662. With 30 lines the maximum is 416, so the scroll is about 207.
				int num8 = this.get_analog_item_bar_cur_pos(app, num2 + 12, num3 - 65, 0, 2);
				int num9 = num8 * 65535 / (num3 - 65);
				app.itemIdxSta = (int)((long)(((int)app.scr_keep_msg_idx - 17) * 32) * (long)num9 / 65535L);
				if (app.itemIdxSta < 0)
				{
					app.itemIdxSta = 0;
				}
			}
			else
			{
				int num8;
				int num9;
				int num11;
				int num12;
				int num13;
				// genCnt carries flick inertia scaled by 65535. Each frame the scroll moves by
				// -genCnt/65535, then genCnt decays to 85%. It stops once the per-frame step is 5
				// or less, or when a new drag begins (drag_start_y[0] != -1).
				int num10 = this.drag_ctrl(0, out num8, out num9, out num11, out num12, out num13, true, 7, 6);
				if (num9 != 0 || app.genCnt != 0)
				{
					if (app.genCnt != 0)
					{
						if (this.drag_start_y[0] != -1)
						{
							app.genCnt = 0;
						}
						else
						{
							app.itemIdxSta += (int)((long)app.genCnt * -1L / 65535L);
							app.genCnt = app.genCnt * 85 / 100;
							if (app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5)
							{
								app.genCnt = 0;
							}
						}
						if ((int)app.itemIdxSta + (int)app.itemIdx < 0)
						{
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.genCnt = 0;
							this.drag_ctrl_start_pos_set(0, 0, 0);
						}
						else if ((int)app.itemIdxSta + (int)app.itemIdx + 544 > (int)app.scr_keep_msg_idx * 32)
						{
							app.itemIdxSta = (int)(app.scr_keep_msg_idx * 32 - 544);
							app.itemIdx = 0;
							app.genCnt = 0;
							this.drag_ctrl_start_pos_set(0, 0, 0);
						}
					}
					else
					{
						// The drag delta is negated into itemIdx. A result of 0 commits it and
						// clamps. A result of 1 clamps while dragging. Results 6 to 9 and 14 to 17
						// start inertia of 20 to 50 pixels per frame. Example: 7 gives -30*65535,
						// which moves 30, then 25, then 21, and so on.
						num9 = -num9;
						app.itemIdx = (short)num9;
						if (num10 == 0)
						{
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
							if ((int)app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
							else if ((int)app.itemIdxSta + 544 > (int)app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = (int)(app.scr_keep_msg_idx * 32 - 544);
							}
						}
						else if (num10 == 1)
						{
							if ((int)app.itemIdxSta + (int)app.itemIdx < 0)
							{
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								this.drag_ctrl_start_pos_set(0, 0, 0);
							}
							else if ((int)app.itemIdxSta + (int)app.itemIdx + 544 > (int)app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = (int)(app.scr_keep_msg_idx * 32 - 544);
								app.itemIdx = 0;
								this.drag_ctrl_start_pos_set(0, 0, 0);
							}
						}
						else if (num10 >= 6 && num10 <= 9)
						{
							app.genCnt = -(20 + (num10 - 6) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
						else if (num10 >= 14 && num10 <= 17)
						{
							app.genCnt = (20 + (num10 - 14) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
					}
				}
				else if ((int)app.scr_keep_msg_idx > 17)
				{
					// Key bit 1 scrolls up a line and wraps to the bottom from the top. Bit 8
					// scrolls down and wraps to the top from the bottom.
					if ((app.joyCnt & 1L) != 0L)
					{
						if ((int)app.itemIdxSta > 0)
						{
							app.itemIdxSta -= 32;
							if ((int)app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
						}
						else
						{
							app.itemIdxSta = ((int)app.scr_keep_msg_idx - 17) * 32;
							if ((int)app.itemIdxSta < 0)
							{
								app.itemIdxSta = 0;
							}
						}
						app.itemIdx = 0;
					}
					else if ((app.joyCnt & 8L) != 0L)
					{
						if ((int)app.itemIdxSta + 544 == (int)app.scr_keep_msg_idx * 32)
						{
							app.itemIdxSta = 0;
						}
						else
						{
							app.itemIdxSta += 32;
							if ((int)app.itemIdxSta + 544 > (int)app.scr_keep_msg_idx * 32)
							{
								app.itemIdxSta = (int)(app.scr_keep_msg_idx * 32 - 544);
							}
						}
						app.itemIdx = 0;
					}
				}
			}
		}
		this.cock_waku_draw(app, 0);
	}

	/// <summary>
	/// Returns 11 whatever kakin_gatya_flg holds.
	/// </summary>
	private int gacha_renzoku_max_get(gameSystem.GameLib app)
	{
		int result = 11;
		if (app.kakin_gatya_flg == 1)
		{
			result = 11;
		}
		return result;
	}

	/// <summary>
	/// Selection group 0 with 4 entries.
	/// </summary>
	private void kakin_sel_ctrl_init(gameSystem.GameLib app, int sel)
	{
		int sel_max = 4;
		this.sel_ctrl_init(app, 0, sel, sel_max);
	}

	public void DrawInit2D(gameSystem.GameLib app)
	{
		this.draw_2d_req_init(app);
	}

	/// <summary>
	/// Forwards to draw_2d_req. wait defaults to 0.
	/// </summary>
	public void Draw2D(gameSystem.GameLib app, int efe_no, int x, int y, int wait = 0)
	{
		this.draw_2d_req(app, efe_no, x, y, wait);
	}
}
