using UnityEngine;

public partial class gameSystem
{
	public float req_efe_delay;
	public int req_efe_idx;
	public int req_efe_idx2;
	public float req_efe_size;

	private int[][] anime_link_tbl;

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
}
