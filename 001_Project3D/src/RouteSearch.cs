/*
 * Finds grid routes over a static 514×514 byte map built from a character image, where spaces are
 * free (0), '%' cells are 4 and all other characters are obstacles (1). A route is a chain of Node
 * objects linked by getNext; searchRoute recursively inserts relay nodes from searchRelayNode
 * between a node and its successor until each hop is an axis-aligned walkable line, the recursion
 * level reaches SEARCH_LEVEL_MAX, or limit_time seconds pass since chk_start_time. Every
 * walkability test reads the shared fields st/ed (bounds), now, goal and one_time_hit, so callers
 * set them before searching. chk_big_area separately walks along a corridor from a point to the
 * next side opening, scoring candidates with chk_near_dis.
 */
using UnityEngine;

public class RouteSearch {
	public int search_draw_level;
	private static int SEARCH_LEVEL = 1;
	private static int SEARCH_LEVEL_MAX = 65;
	/// <summary>
	/// Static, so every instance shares one map; each walkability test reads a 2×2 block at
	/// [x..x+1, y..y+1].
	/// </summary>
	private static byte[,] mapInfo = new byte[514,514];
	/// <summary>
	/// Set to 1 when searchRoute stops at SEARCH_LEVEL_MAX; cleared by RouteMapChg.
	/// </summary>
	public int level_over_flg;

	/// <summary>
	/// Largest chain length counted at the end of any searchRoute call, kept across all instances.
	/// </summary>
	private static int nodeMax = 0;
	private static int retryMax = 0;

	private static int goalCount = 0;

	/// <summary>
	/// Must be set from Time.realtimeSinceStartup before searchRoute, because searchRelayNode
	/// measures elapsed time from it.
	/// </summary>
	public float chk_start_time;
	private float chk_now_time;
	private static Pnt.Point2D root_old_pos = new Pnt.Point2D(0,0);

	private int old_x;
	private int old_y;

	public int move_add_ofsx;
	public int move_add_ofsy;

	public int chk_near_dis_mode;

	public RouteSearch(char[,] image, int szx, int szy, int map_set_flg) {
		// Starts one_time_hit at (-1,-1) before the map is built.
		one_time_hit.x = -1;
		one_time_hit.y = -1;
		RouteMapChg (image, szx, szy, map_set_flg);
	}

	/// <summary>
	/// Walkable coordinates satisfy st.x &lt;= x &lt; ed.x and st.y &lt;= y &lt; ed.y; while both
	/// stay (0,0), no point passes.
	/// </summary>
	public Pnt.Point2D st = new Pnt.Point2D(0,0);
	public Pnt.Point2D ed = new Pnt.Point2D(0,0);
	/// <summary>
	/// Cells marked 4 count as walkable in isStreet only within 2 of this position on at least one
	/// axis.
	/// </summary>
	public Pnt.Point2D now = new Pnt.Point2D(0,0);
	public Pnt.Point2D goal = new Pnt.Point2D(0,0);
	public Pnt.Point2D first = new Pnt.Point2D(0,0);
	public Pnt.Point2D route_old_pos = new Pnt.Point2D(0,0);
	public Pnt.Point2D big_area_next = new Pnt.Point2D(0,0);
	/// <summary>
	/// Held in half-resolution coordinates: a point (x,y) is blocked when (x/2, y/2) equals it.
	/// </summary>
	public Pnt.Point2D one_time_hit = new Pnt.Point2D(-1,-1);

	public float limit_time = 1.2f;

	/// <summary>
	/// Keeps the last nonzero offset per axis, so a zero argument leaves that axis unchanged.
	/// </summary>
	public void move_add_record(int ofsx,int ofsy) {
		if(ofsx !=0) {
			move_add_ofsx = ofsx;
		}
		if(ofsy !=0) {
			move_add_ofsy = ofsy;
		}
	}

	/// <summary>
	/// Returns the Manhattan distance from (x,y) to goal, or to first when chk_near_dis_mode is 1,
	/// plus penalties. In goal mode, a step (sx,sy)-&gt;(x,y) that reverses the recorded move
	/// direction adds 2 (recorded negative, step positive) or 20 (recorded positive, step negative)
	/// on that axis. When sx==x and sy==y no penalty applies: goal (10,10), point (4,4) gives 12.
	/// </summary>
	public int chk_near_dis(int sx,int sy,int x,int y) {
		int w_p_gx,w_p_gy,w_gx,w_gy;
		int sdx,sdy;

		int t1 = sdx = x - sx;
		if(t1<0) t1*=-1;
		int t2 = sdy = y - sy;
		if(t2<0) t2*=-1;

		if(chk_near_dis_mode != 1) {
			w_p_gx = x - goal.x;
			if(w_p_gx<0) w_p_gx *= -1;
			w_p_gy = y - goal.y;
			if(w_p_gy<0) w_p_gy *= -1;
			w_gx = sx - goal.x;
			if(w_gx<0)w_gx *= -1;
			w_gy = sy - goal.y;
			if(w_gy<0)w_gy *= -1;

			if(move_add_ofsx < 0 && sdx > 0) {
				w_p_gx+=2;
			}
			else if(move_add_ofsx > 0 && sdx <0) {
				w_p_gx+=20;
			}
			if(move_add_ofsy < 0 && sdy > 0) {
				w_p_gy+=2;
			}
			else if(move_add_ofsy > 0 && sdy <0) {
				w_p_gy+=20;
			}
		}
		else {
			w_p_gx = x - first.x;
			if(w_p_gx<0) w_p_gx *= -1;
			w_p_gy = y - first.y;
			if(w_p_gy<0) w_p_gy *= -1;
			w_gx = sx - first.x;
			if(w_gx<0)w_gx *= -1;
			w_gy = sy - first.y;
			if(w_gy<0)w_gy *= -1;
		}
		// A start already on the target's column that steps vertically, or on its row that steps
		// horizontally, costs one extra.
		if(w_gx == 0 && t2 > 0) w_p_gy++;
		if(w_gy == 0 && t1 > 0) w_p_gx++;
		return w_p_gx + w_p_gy;
	}

	/// <summary>
	/// Walks from (x,y) by (addx,addy) for up to 26 steps until three cells in the
	/// (chkaddx,chkaddy) direction are walkable. It returns the steps taken, 26 if no opening
	/// appears, or 512 if it reaches a non-walkable cell first. Example: an opening found after one
	/// step returns 1.
	/// </summary>
	public int chk_near_move_dis(int x,int y,int addx,int addy,int chkaddx,int chkaddy) {
		int i;
		int ret = 0;
		for(i=0;i<26;i++) {
			if(isStreet(x+chkaddx, y+chkaddy) && isStreet(x+chkaddx*2, y+chkaddy*2) && isStreet(x+chkaddx*3, y+chkaddy*3)) {
				break;
			}
			// The opening is tested before the current cell, so a blocked cell with an opening
			// beside it still stops the walk.
			if(!isStreet(x, y)) {
				ret = 512;
				return ret;
			}
			ret++;
			x += addx;
			y += addy;
		}
		return i;
	}

	private Pnt.Point2D chk_big_area_w1 = new Pnt.Point2D(0,0);
	private Pnt.Point2D chk_big_area_w2 = new Pnt.Point2D(0,0);

	/// <summary>
	/// Runs the corridor walk twice, keeping the nearer branch at junctions (chk_mode 0) and then
	/// the farther one (chk_mode 1). If one walk did not move, the other is returned; otherwise the
	/// one closer to the target wins, with ties going to the second. big_area_next keeps whatever
	/// the last writing walk stored.
	/// </summary>
	public Pnt.Point2D chk_big_area(int x,int y,int mode) {
		chk_big_area_w1 = chk_big_area_sub(x,y,mode,0);
		chk_big_area_w2 = chk_big_area_sub(x,y,mode,1);
		if(chk_big_area_w1.x == x && chk_big_area_w1.y == y) {
			return chk_big_area_w2;
		}
		else if(chk_big_area_w2.x == x && chk_big_area_w2.y == y) {
			return chk_big_area_w1;
		}
		else {
			int n = chk_near_dis(chk_big_area_w1.x,chk_big_area_w1.y,chk_big_area_w1.x,chk_big_area_w1.y);
			int o = chk_near_dis(chk_big_area_w2.x,chk_big_area_w2.y,chk_big_area_w2.x,chk_big_area_w2.y);
			if(n < o) {
				return chk_big_area_w1;
			}
			else {
				return chk_big_area_w2;
			}
		}
	}

	/// <summary>
	/// Builds w_wc, a bit set of walkable neighbours (1 left, 2 right, 4 y-1, 8 y+1), and w_hc for
	/// neighbours that stay walkable three cells out. With mode &gt;= 1, a point with two or more
	/// walkable neighbours is returned unchanged.
	/// </summary>
	public Pnt.Point2D chk_big_area_sub(int x,int y,int mode,int chk_mode) {
		Pnt.Point2D ret = new Pnt.Point2D(x,y);
		int n,o,a,b;
		int w_oyc=0;
		int w_sc=0;
		int w_wc=0;
		int w_hc=0;
		int w_gc,nxt_next;
		int ofsx,ofsy,oks;
		int ofsx2,ofsy2;
		ofsx2 = ofsy2 = 0;

		chk_near_dis_mode = mode;

		nxt_next = 0;
		ofsx = x;
		ofsy = y;
		w_oyc = 0;
		w_sc= 0;
		if(isStreet(x-1,y)) {
			w_wc|=1;
			if(isStreet(x-2,y) && isStreet(x-3,y)) {
				w_hc|=1;
			}
			w_oyc++;
		}
		if(isStreet(x+1,y)) {
			w_wc|=2;
			if(isStreet(x+2,y) && isStreet(x+3,y)) {
				w_hc|=2;
			}
			w_oyc++;
		}

		if(isStreet(x,y-1)) {
			w_wc|=4;
			if(isStreet(x,y-2) && isStreet(x,y-3)) {
				w_hc|=4;
			}
			w_oyc++;
		}

		if(isStreet(x,y+1)) {
			w_wc|=8;
			if(isStreet(x,y+2) && isStreet(x,y+3)) {
				w_hc|=8;
			}
			w_oyc++;
		}
	
		if(w_oyc > 1 && mode >=1) {
			return ret;
		}


		// When left and right are both open, one side is dropped. chk_mode 0 keeps the side nearer
		// the target and chk_mode 1 the farther one; ties keep the right side. The w_hc test leads
		// to the same choice on both branches.
		if((w_wc&3) == 3) {
			if((w_hc&3) == 3) {
				n = chk_near_dis(x-1,y,x-1,y);
				o = chk_near_dis(x+1,y,x+1,y);
				// Equal distances are broken by which side reaches an opening toward the goal's
				// row in fewer steps.
				if(n == o) {
					a = b = 0;
					if(y < goal.y) {
						b = 1;
					}
					else {
						b = -1;
					}
					n = chk_near_move_dis(x-1,y,-1,0,0,b);
					o = chk_near_move_dis(x+1,y,1,0,0,b);
				}
				if(chk_mode == 0) {
					if(n<o) {
						w_wc&=~2;
						w_hc&=~2;
					}
					else {
						w_wc&=~1;
						w_hc&=~1;
					}
				}
				else {
					if(n>o) {
						w_wc&=~2;
						w_hc&=~2;
					}
					else {
						w_wc&=~1;
						w_hc&=~1;
					}
				}
			}
			else {
				n = chk_near_dis(x-1,y,x-1,y);
				o = chk_near_dis(x+1,y,x+1,y);
				if(n == o) {
					a = b = 0;
					if(y < goal.y) {
						b = 1;
					}
					else {
						b = -1;
					}
					n = chk_near_move_dis(x-1,y,-1,0,0,b);
					o = chk_near_move_dis(x+1,y,1,0,0,b);
				}
				if(chk_mode == 0) {
					if(n<o) {
						w_wc&=~2;
						w_hc&=~2;
					}
					else {
						w_wc&=~1;
						w_hc&=~1;
					}
				}
				else {
					if(n>o) {
						w_wc&=~2;
						w_hc&=~2;
					}
					else {
						w_wc&=~1;
						w_hc&=~1;
					}
				}
			}
		}

		// Same reduction for the y-1/y+1 pair; ties keep y+1, and equal distances compare openings
		// toward the goal's column.
		if((w_wc&12) == 12) {
			if((w_hc&12) == 12) {
				n = chk_near_dis(x,y-1,x,y-1);
				o = chk_near_dis(x,y+1,x,y+1);
				if(n == o) {
					a = b = 0;
					if(x < goal.x) {
						a = 1;
					}
					else {
						a = -1;
					}
					n = chk_near_move_dis(x,y-1,0,-1,a,0);
					o = chk_near_move_dis(x,y+1,0,1,a,0);
				}
				if(chk_mode == 0) {
					if(n<o) {
						w_wc&=~8;
						w_hc&=~8;
					}
					else {
						w_wc&=~4;
						w_hc&=~4;
					}
				}
				else {
					if(n>o) {
						w_wc&=~8;
						w_hc&=~8;
					}
					else {
						w_wc&=~4;
						w_hc&=~4;
					}
				}
			}
			else {
				n = chk_near_dis(x,y-1,x,y-1);
				o = chk_near_dis(x,y+1,x,y+1);
				if(n == o) {
					a = b = 0;
					if(x < goal.x) {
						a = 1;
					}
					else {
						a = -1;
					}
					n = chk_near_move_dis(x,y-1,0,-1,a,0);
					o = chk_near_move_dis(x,y+1,0,1,a,0);
				}
				if(chk_mode == 0) {
					if(n<o) {
						w_wc&=~8;
						w_hc&=~8;
					}
					else {
						w_wc&=~4;
						w_hc&=~4;
					}
				}
				else {
					if(n>o) {
						w_wc&=~8;
						w_hc&=~8;
					}
					else {
						w_wc&=~4;
						w_hc&=~4;
					}
				}
			}
		}

		// Turns the remaining bits into one unit step (a,b). For two perpendicular bits (5, 6, 9,
		// 10), the step is chosen by reversal-penalised distance from the start, and ties go by
		// which side of the start the goal's x lies on. A mask of 0 leaves the start point as the
		// result.
		a = b = 0;
		switch(w_wc) {
		case 1: a = -1; break;
		case 2: a = 1; break;
		case 3: break;
		case 4: b = -1; break;
		case 5:
			n = chk_near_dis(ofsx,ofsy,x-1,y);
			o = chk_near_dis(ofsx,ofsy,x,y-1);
			if(n == o) {
				if(goal.x - ofsx < 0) {
					a = -1;
				}
				else {
					b = -1;
				}
			}
			else if(n < o) {
				a = -1;
			}
			else {
				b = -1;
			}
			break;
		case 6:
			n = chk_near_dis(ofsx,ofsy,x+1,y);
			o = chk_near_dis(ofsx,ofsy,x,y-1);
			if(n == o) {
				if(goal.x - ofsx > 0) {
					a = 1;
				}
				else {
					b = -1;
				}
			}
			else if(n < o) {
				a = 1;
			}
			else {
				b = -1;
			}
			break;
		case 7: break;
		case 8: b = 1; break;
		case 9:
			n = chk_near_dis(ofsx,ofsy,x-1,y);
			o = chk_near_dis(ofsx,ofsy,x,y+1);
			if(n == o) {
				if(goal.x - ofsx < 0) {
					a = -1;
				}
				else {
					b = 1;
				}
			}
			else if(n < o) {
				a = -1;
			}
			else {
				b = 1;
			}
			break;
		case 10:
			n = chk_near_dis(ofsx,ofsy,x+1,y);
			o = chk_near_dis(ofsx,ofsy,x,y+1);
			if(n == o) {
				if(goal.x - ofsx > 0) {
					a = 1;
				}
				else {
					b = 1;
				}
			}
			else if(n < o) {
				a = 1;
			}
			else {
				b = 1;
			}
			break;
		}
		// The side offset points toward the goal on the axis perpendicular to travel and is 0 when
		// already aligned. Example: travel along x with y < goal.y gives ofsy2 = 1.
		if(a != 0 || b != 0) {
			if(a != 0 ) {
				if(y < goal.y) {
					ofsy2 = 1;
				}
				else if(y > goal.y) {
					ofsy2 = -1;
				}
			}
			else {
				if(x < goal.x) {
					ofsx2 = 1;
				}
				else if(x > goal.x) {
					ofsx2 = -1;
				}
			}
			w_sc = 0;
			// Each pass steps once. Reaching a non-walkable cell sets w_sc to 60 and ends the loop
			// with that cell as the result. A side opening three cells deep, or the goal one or
			// two side cells away (mode != 1), sets 100. Otherwise the walk runs up to 60 steps.
			do {
				w_gc = 0;

				x += a;
				y += b;
				if(isStreet(x,y)) {
					if(isStreet(x+ofsx2,y+ofsy2)) {
						if(mode != 1 && x+ofsx2 == goal.x && y+ofsy2 == goal.y) {
							w_sc = 100;
						}
						else if(mode != 1 && x+ofsx2*2 == goal.x && y+ofsy2*2 == goal.y) {
							w_sc = 100;
							ofsx2*=2;
							ofsy2*=2;
						}
						else {
							if(isStreet(x+ofsx2*2,y+ofsy2*2) &&  isStreet(x+ofsx2*3,y+ofsy2*3)) {
								w_sc = 100;
								// On an odd coordinate along the travel axis, one more step is
								// taken if walkable, so the stop falls on an even cell.
								if((a != 0 && (x &1) != 0) || (b != 0 && (y & 1) != 0)) {
									if(isStreet(x+a,y+b) && isStreet(x+ofsx2*2,y+ofsy2*2) && isStreet(x+ofsx2*3,y+ofsy2*3)) {
										x += a;
										y += b;
									}
								}
							}
						}
					}
				}
				else {
					w_sc = 60;
				}
				w_sc++;
			} while (w_sc < 60);
			ret.x = x;
			ret.y = y;
		}

		// Example: stop at (10,6) with side offset (0,1) stores (10,8).
		if(mode != 1 && w_sc >= 100) {
			big_area_next.x = x + ofsx2 * 2;
			big_area_next.y = y + ofsy2 * 2;
		}
		return ret;
	}


	/// <summary>
	/// Resets movement and search state. When map_set_flg is nonzero, the whole map is cleared and
	/// the top-left szx×szy region is filled from image, so both sizes must fit 514 and the image
	/// bounds.
	/// </summary>
	public void RouteMapChg(char[,] image, int szx, int szy, int map_set_flg) {
		level_over_flg = 0;
		move_add_ofsx = move_add_ofsy = 0;
		move_add_record(0,0);
		big_area_next.x = big_area_next.y = -1;

		if(map_set_flg!=0) {
			for(int y=0;y <514;y++) {
				for(int x=0;x <514;x++) {
					mapInfo[x,y] = 0;
				}
			}
			for(int y=0;y <szy; y++) {
				for(int x=0;x <szx; x++) {
					if(image[x,y] == '%') {
						mapInfo[x,y]|=4;
					}
					else if(image[x,y] == '$') {
						mapInfo[x,y]|=1;
					}
					else if(image[x, y] !=' ') {
						mapInfo[x,y]|=1;
					}
				}
			}
		}
	}

	/// <summary>
	/// A stricter test used to place relay nodes. The 2×2 block must hold no 1, and the goal itself
	/// always passes. A cell marked 4 farther than 2 from now on both axes passes here, although
	/// isStreet rejects it. Otherwise, at least two of the four 2×2 blocks two cells away must be
	/// entirely 0.
	/// </summary>
	private bool isStreetNonTurn(int x,int y) {
		if(x >= st.x && x < ed.x && y >= st.y && y < ed.y) {
			int n,o;
			n = x - now.x;
			if(n<0) n*=-1;
			o = y - now.y;
			if(o<0) o*=-1;
			if(x/2 == one_time_hit.x && y/2 == one_time_hit.y) {
				return false;
			}
			if(mapInfo[x,y]==1 || mapInfo[x+1,y]==1 || mapInfo[x,y+1]==1 || mapInfo[x+1,y+1]==1) {//障害物は除外
				return false;
			}
			int zc = 0;
			if(x==goal.x && y==goal.y)return true;//すぐ先がゴールならtrue
			if(mapInfo[x,y]==4 && o >2 && n>2) return true;


			//横チェック
			x-=2;
			if(x>0 && mapInfo[x,y]==0 && mapInfo[x+1,y]==0 && mapInfo[x,y+1]==0 && mapInfo[x+1,y+1]==0) {
				zc++;
			}
			x+=4;
			if(x<510 && mapInfo[x,y]==0 && mapInfo[x+1,y]==0 && mapInfo[x,y+1]==0 && mapInfo[x+1,y+1]==0) {
				zc++;
			}

			//縦チェック
			x-=2;
			y-=2;
			if(y>=0 && mapInfo[x,y]==0 && mapInfo[x+1,y]==0 && mapInfo[x,y+1]==0 && mapInfo[x+1,y+1]==0) {
				zc++;
			}
			y+=4;
			if(y<510 && mapInfo[x,y]==0 && mapInfo[x+1,y]==0 && mapInfo[x,y+1]==0 && mapInfo[x+1,y+1]==0) {
				zc++;
			}

			//たて、よこに移動できるかチェック
			if(zc >1) {
				return true;
			}
		}
		return false;
	}

	//指定のポイントが選択可能なエリアかどうかを調べる
	public bool isStreet(int x,int y) {
		if(x/2 == one_time_hit.x && y/2 == one_time_hit.y) {
			return false;
		}
		if(x >= st.x && x < ed.x && y >= st.y && y < ed.y) {
			if(mapInfo[x,y]==1 || mapInfo[x+1,y]==1 || mapInfo[x,y+1]==1 || mapInfo[x+1,y+1]==1) {//障害物は除外
				return false;
			}
			if(mapInfo[x,y]==4) {
				int n,o;
				n = x - now.x;
				if(n<0) n*=-1;
				o = y - now.y;
				if(o<0) o*=-1;
				if(n>2 && o>2) return false;
			}
			return true;
		}
		return false;
	}

	//指定のポイントが選択可能なエリアかどうかを調べる
	private bool isStreetQ(int x,int y) {
		if(x >= st.x && x < ed.x && y >= st.y && y < ed.y) {
			if(x==route_old_pos.x || x+1==route_old_pos.x) {
				if(y==route_old_pos.y || y+1==route_old_pos.y) {
					return false;
				}
			}
			if(mapInfo[x,y]==0 && mapInfo[x+1,y]==0 && mapInfo[x,y+1]==0 && mapInfo[x+1,y+1]==0) {
				return true;
			}
		}
		return false;
	}

	//指定のノードが直線で結ばれいるかどうか調べる
	public bool isStraight(Node node) {

		if(node == null) {
			return false;
		}

		return isStraight(node, node.getNext());
	}

	//指定のノードが直線で結ばれいるかどうか調べる
	public bool isStraight(Node node, Node nextNode) {
		if(node == null || nextNode == null) {
			return false;
		}

		return isStraight(node.x, node.y, nextNode.x, nextNode.y);
	}

	//指定のポイントが直線で結ばれているかどうか調べる
	public bool isStraight(int x1, int y1, int x2, int y2) {
		int i;
		int min;
		int max;

		//x軸上必要な数値だけチェックする
		if(x1 == x2) {
			if(y1 < y2) {
				min = y1;
				max = y2 + 1;
			} else {
				min = y2;
				max = y1 + 1;
			}
			for(i = min; i < max; i++) {
				if(isStreet(x1, i) == false) {
					return false;
				}
			}
			return true;
		}
		//y軸上必要な数値だけチェックする
		if(y1 == y2) {
			if(x1 < x2) {
				min = x1;
				max = x2 + 1;
			} else {
				min = x2;
				max = x1 + 1;
			}
			for(i = min; i < max; i++) {
				if(isStreet(i, y1) == false) {
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null once limit_time has elapsed. node must have a successor, which searchRoute
	/// guarantees.
	/// </summary>
	private Node searchRelayNode(Node node) {

		chk_now_time = Time.realtimeSinceStartup - chk_start_time;
		if(chk_now_time >= limit_time) {
			return null;
		}

		Node next = node.getNext();

		int x, y;
		int relayX, relayY;
		int ofsX, ofsY;
		int ofsRange;

		//2マス区切りに合わせるため
		x = (node.x + next.x);
		y = (node.y + next.y);
		// (a+b)*2/4 is the midpoint rounded down for non-negative sums: (2,4)-(8,4) gives (5,4).
		x = x * 2 / 4;
		y = y * 2 / 4;

		ofsRange = 0;
		ofsX = ofsY = 0;

		relayX = x;
		relayY = y;

		Node relayNode = new Node(relayX, relayY);

		//同じ列にあるとき
		if(node.x == next.x) {

			//マスまで横にずらしながら調べる
			for(ofsX = 0; ofsX < 54; ofsX++) {
				if(isStreetNonTurn(relayNode.x + ofsX, relayNode.y)) {
					relayNode.x = relayNode.x + ofsX;
					break;
				}
				if(isStreetNonTurn(relayNode.x - ofsX, relayNode.y)) {
					relayNode.x = relayNode.x - ofsX;
					break;
				}
			}
		} else if(node.y == next.y) {
		//同じ段にあるとき

			//マスまで上か下にずらしながら調べる
			for(ofsY = 0; ofsY < 54; ofsY++) {
				if(isStreetNonTurn(relayNode.x, relayNode.y + ofsY)) {
					relayNode.y = relayNode.y + ofsY;
					break;
				}
				if(isStreetNonTurn(relayNode.x, relayNode.y - ofsY)) {
					relayNode.y = relayNode.y - ofsY;
					break;
				}
			}
		//軸がずれているとき
		} else {
			//移動可能かどうか調べるだけ
			int nextX, nextY;

			if(node.x < next.x) {
				nextX = -1;
			} else {
				nextX = 1;
			}

			if(node.y < next.y) {
				nextY = -1;
			} else {
				nextY = 1;
			}

			// An L-shaped corner is preferred when both legs are straight, trying the
			// vertical-first corner before the horizontal-first one.
			if(isStraight(node.x, node.y, node.x, next.y) && isStraight(node.x, next.y, next.x, next.y)) {
				relayNode.x = node.x;
				relayNode.y = next.y;
			} else if(isStraight(node.x, node.y, next.x, node.y) && isStraight(next.x, node.y, next.x, next.y)) {
				relayNode.x = next.x;
				relayNode.y = node.y;
			} else {

				//斜めに移動できる不可能を調べる
				for(ofsY = 0;ofsY < 33; ofsY++) {
					relayX = ofsY;
					// The product of nextX and nextY makes the slide run across the node-to-next
					// direction: for a node up-left of next, the offsets are (+k,-k) and (-k,+k).
					relayY = -ofsY * (nextX * nextY);	//斜め移動なので増加方向が反転する
					if(isStreetNonTurn(relayNode.x + relayX, relayNode.y + relayY)) {
						relayNode.x += relayX;
						relayNode.y += relayY;
						break;
					}
					
					relayX = -ofsY;
					relayY = ofsY * (nextX * nextY);	//斜め移動なので増加方向が反転する
					if(isStreetNonTurn(relayNode.x + relayX, relayNode.y + relayY)) {
						relayNode.x += relayX;
						relayNode.y += relayY;
						break;
					}
				}
				if(ofsY == 33) {
					return null;
				}
			}
		}

		return relayNode;
	}

	/// <summary>
	/// Refines the hop from node to its successor. A non-walkable successor ends the search; if
	/// that successor is the goal, it is first moved 2 cells along the axis of smaller difference.
	/// Example: node (4,0), goal (6,10) tries (4,10), then (8,10).
	/// </summary>
	public void searchRoute(Node node, int level) {

		search_draw_level = level;

		if(node == null) {
			return;
		}

		Node nextNode = node.getNext();
		if(nextNode == null) {
			return;
		}

		int i;
		int x;
		int y;

		//移動不能地点から探すのは終了
		if(isStreet(nextNode.x, nextNode.y) == false) {
			//もらったノードが目的地点と同じかどうか調べる
			if(nextNode.x == goal.x && nextNode.y == goal.y) {
				//マス移動用にオフセット
				if(isStreet(nextNode.x, nextNode.y) == false) {
					int x1, y1;
					int x2, y2;
					int xa, ya;
					int xb, yb;

					x1 = x2 = nextNode.x;
					y1 = y2 = nextNode.y;
					x = node.x - nextNode.x;
					if(x < 0) x *= -1;
					y = node.y - nextNode.y;
					if(y < 0) y *= -1;
					if(x <= y) {
						if(node.x - nextNode.x < 0) {
							xa = nextNode.x - 2;
							ya = nextNode.y;
							xb = nextNode.x + 2;
							yb = nextNode.y;
						} else {
							xa = nextNode.x + 2;
							ya = nextNode.y;
							xb = nextNode.x - 2;
							yb = nextNode.y;
						}
					} else {
						if(node.y - nextNode.y < 0) {
							xa = nextNode.x;
							ya = nextNode.y - 2;
							xb = nextNode.x;
							yb = nextNode.y + 2;
						} else {
							xa = nextNode.x;
							ya = nextNode.y + 2;
							xb = nextNode.x;
							yb = nextNode.y - 2;
						}
					}
					x1 = xa;
					y1 = ya;
					if(isStreet(x1, y1) == false) {
						x1 = xb;
						y1 = yb;
					}
					if(isStreet(x1, y1) == false) {
						return;
					}
					nextNode.x = x1;
					nextNode.y = y1;
					node.setNext(nextNode);
				}
			}
			return;
		} else {
			//直線なら終了
			if(isStraight(node) == true) {
				return;
			}
		}

		// Marks level overflow, letting callers know the route may still contain non-straight
		// hops.
		if(level >= SEARCH_LEVEL_MAX) {
			level_over_flg = 1;
			return;
		}

		//次の中継地点を探す
		Node store = searchRelayNode(node);

		if(store != null) {
			//先にnodeから指定区間を探す
			node.insert(store);

			// If the relay reaches the node after nextNode directly, nextNode is removed from the
			// chain.
			if(isStraight(store, nextNode.getNext())) {
				store.removeNext();
			}
			// Below SEARCH_LEVEL, the relay-to-next hop is not refined. level is pre-incremented
			// for each call, so the second call runs one level deeper.
			if(level >= SEARCH_LEVEL)searchRoute(store, ++level);

			searchRoute(node, ++level);
		}

		//ノードの最大数を記録
		int ndc = countNode(node);
		nodeMax = System.Math.Max(nodeMax,ndc);

	}

	/// <summary>
	/// Counts node and every node after it; node must be non-null.
	/// </summary>
	private int countNode(Node node) {
		int count = 1;

		while((node = node.getNext()) != null) {
			count++;
		}

		return count;
	}
}
