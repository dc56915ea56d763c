using UnityEngine;

public partial class gameSystem
{
	public float req_efe_delay;
	public int req_efe_idx;
	public int req_efe_idx2;
	public float req_efe_size;

	private int[][] anime_link_tbl = System.Array.ConvertAll(new int[8][], _ => new int[] { -1, 0 });		// content not in the project; sized to the indexes read: rows efe_no - 5100 (rarity, +1; no bound in the code: 8), each only the -1 end marker

	void draw_2d_req(GameLib app, int efe_no, int x, int y, int wait = 0)
	{
		int i, j;
		// 5100 and up name a chain row; 5103 is row 3.
		if (efe_no >= 5100)
		{
			int link_no = efe_no-5100;
			// Rows hold (effect, delay) pairs ended by -1; their delays replace wait.
			for ( i=0; anime_link_tbl[link_no][i*2]!=-1; ++i )
			{
				efe_no = anime_link_tbl[link_no][i*2];
				if ( efe_no<0 )
				{
					efe_no *= -1;
				}
				for ( j=0; j<10; j++ )
				{
					if ( app.draw_2d_req_efe_tbl[j][0]==-1 )
					{
						app.draw_2d_req_efe_tbl[j][0] = efe_no;
						app.draw_2d_req_efe_tbl[j][1] = x;
						app.draw_2d_req_efe_tbl[j][2] = y;
						app.draw_2d_req_efe_tbl[j][3] = anime_link_tbl[link_no][i*2+1];
						req_efe_idx++;
						break;
					}
				}
			}
		}
		else
		{
			// Slots are free when -1; if all ten are full, nothing is queued.
			for ( i=0; i<10; i++ )
			{
				if ( app.draw_2d_req_efe_tbl[i][0]==-1 )
				{
					app.draw_2d_req_efe_tbl[i][0] = efe_no;
					app.draw_2d_req_efe_tbl[i][1] = x;
					app.draw_2d_req_efe_tbl[i][2] = y;
					app.draw_2d_req_efe_tbl[i][3] = wait;
					break;
				}
			}
		}

	}

	/*
	 * 画面エフェクト (efe_draw_flg): effect number in the low 7 bits, 0x80 once it has run its time.
	 * disp_efe_ctrl runs it a frame at a time and efe_draw draws it: 1 a red flash (floor damage),
	 * 7 a shake (the map drawing shakes itself, gameSystem.MapTiles.cs), 3 and 11 fade in from black (a new
	 * map), 12, 14 and 22 fade out to black (warp, quit, encounter); after a fade out the screen stays
	 * black (efe_fade_draw_flg) until the next fade in.
	 */
	// Starts screen effect no over time frames. Of the four numbers the %E code gives, the last is the
	// background after the effect (efe_draw_next_bg; 99 none, 9 the one in scr_hensu[1090]).
	void efe_set(GameLib app, int no, int time, int prm1, int prm2, int prm3)
	{
		app.efe_draw_flg = no & 0x7f;
		app.efe_draw_st_time = app.efe_draw_time = (time > 0) ? time : 1;
		app.efe_draw_next_bg = (short)prm3;
	}

	void disp_efe_ctrl(GameLib app)
	{
		int no = app.efe_draw_flg & 0x7f;

		if (no == 0 || (app.efe_draw_flg & 0x80) != 0)	return;
		if (app.efe_draw_time > 0)	app.efe_draw_time--;
		if (app.efe_draw_time == 0)
		{
			app.efe_draw_flg |= 0x80;
			if (no == 12 || no == 14 || no == 22)	app.efe_fade_draw_flg = 1;
			else if (no == 3 || no == 11)			app.efe_fade_draw_flg = 0;
		}
	}

	void efe_draw(GameLib app)
	{
		int no = app.efe_draw_flg & 0x7f;
		int st = (app.efe_draw_st_time > 0) ? app.efe_draw_st_time : 1;
		int alpha = 0;
		int rgb = 0;

		switch (no)
		{
			case 12:
			case 14:
			case 22:
				alpha = 255 * (st - app.efe_draw_time) / st;
				break;
			case 3:
			case 11:
				alpha = 255 * app.efe_draw_time / st;
				break;
			case 1:
				if ((app.efe_draw_flg & 0x80) == 0)
				{
					alpha = 128;
					rgb = 0xff0000;
				}
				break;
			case 0:
				if (app.efe_fade_draw_flg != 0)	alpha = 255;
				break;
		}
		if (alpha > 0)
		{
			fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, (alpha << 24) | rgb, 0, 1);
		}
	}

	// An effect that holds the field (efe_wait_pha; run_scr_sub only runs the effect meanwhile).
	// Phase 1 keeps the warps the scripts ask for (chara_worp stores them in efe_wait_worp_*) and
	// makes the last one when its effect ends; phase 2 then starts the next effect
	// (efe_wait_set(app, 3, 1, 4) in run_scr_sub); any other phase just ends with its effect.
	void efe_wait_set(GameLib app, int no, int time, int pha)
	{
		efe_set(app, no, time, 0, 0, 0);
		app.efe_wait_pha = pha;
		if (pha == 1)	app.efe_wait_worp_muki = -1;
		// The map name banner waits while the effect runs (map_name_ctrl).
		efe_wait_set_wait = app.efe_draw_time;
	}

	void efe_wait_ctrl(GameLib app)
	{
		if (efe_wait_set_wait > 0)	efe_wait_set_wait--;
		if (app.efe_wait_pha == 0 || app.efe_wait_pha == 2)	return;
		if (app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x80) == 0)	return;

		app.efe_draw_flg = 0;
		if (app.efe_wait_pha == 1)
		{
			app.efe_wait_pha = 2;
			if (app.efe_wait_worp_muki != -1)
			{
				chara_worp(app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki);
			}
		}
		else
		{
			app.efe_wait_pha = 0;
		}
	}

	// The player's own effect (ply_efe_num / ply_efe_cnt) ends, as when its move finishes.
	void ply_efe_draw_clr(GameLib app)
	{
		app.ply_efe_num = app.ply_efe_cnt = -1;
	}
}
