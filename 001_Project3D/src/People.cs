/*
 * Moves a character along a grid route. Node forms a singly linked list of waypoint cells, and
 * People keeps the head of that list, its goals and a log of visited waypoints, asking the shared
 * RouteSearch for straight-line checks, escape cells and route searches. The constructor picks an
 * optional intermediate stop, builds a start-to-goal list with setGoal and has searchRoute fill
 * it. On each step the caller passes the current cell to update, which writes the search window
 * into rs, lets update_sub advance or recover, and splits a diagonal result into two straight
 * legs.
 */
using UnityEngine;
using Pnt;

public class Node{
	public int x;
	public int y;
	public Node next;

	public Node() {
		this.x = 0;
		this.y = 0;   
		this.next = null;
	}

	// コンストラクタ
	public Node(Point2D p) {
		this.x = p.x;
		this.y = p.y;   
		this.next = null;
	}

	// 引数付コンストラクタ
	public Node(int x, int y) {
		this.x = x;
		this.y = y;    
		this.next = null;
	}

	// 次Nodeを取得
	public Node getNext() {
		return next;
	}

	// 次Nodeを設定
	public void setNext(Node next) {
		this.next = next;
	}

	// 後ろへ挿入
	public void insert(Node node) {
		// Splices node in directly after this one, and whatever followed this node now follows
		// node, so any list node already had is dropped.
		node.setNext(next);
		next = node;
	}

	// 後のNodeを削除
	public void removeNext() {
		// Unlinks the following node; next must not be null, or the call throws
		// NullReferenceException.
		next = next.getNext();
	}
}

public class People {
	public int finish_flg;
	public Node node;
	public int chr_id;		// キャラクター

	private RouteSearch rs;

	/// <summary>
	/// Ring of the last 50 waypoints handed out; set_point_idx is the next slot and wraps from 50
	/// to 0.
	/// </summary>
	public Point2D[] set_point_buff;
	public int set_point_idx;
	public int set_point_st;
	/// <summary>
	/// Counts failed straight checks of the head node since the last setGoal; above 10 an escape
	/// cell is tried.
	/// </summary>
	private int retryMax;
	/// <summary>
	/// Last cell passed to update_sub and how many calls in a row have repeated it, used to spot a
	/// character that is not moving.
	/// </summary>
	public int old_update_cnt;
    public int old_update_x;
    public int old_update_y;
    public Point2D one_time_goal = new Point2D(0, 0);
    public Point2D final_goal = new Point2D(0, 0);
    public Point2D pos = new Point2D(0, 0);
    public Point2D object_pos   = new Point2D(-1, -1);
    public Point2D pos_old      = new Point2D(0, 0);
	public Point2D next_pos_old = new Point2D(0, 0);
	/// <summary>
	/// Second leg of a split diagonal move, returned by the next update; an x of -1 means none is
	/// pending.
	/// </summary>
	public Point2D next_return = new Point2D(0, 0);
	public Point2D goal = new Point2D(0, 0);

	// コンストラクタ
	public People(RouteSearch rs , int sx , int sy , int ex , int ey,int chrid) {
		int f_route = 0;

		int bx,by;
		Point2D c;

		this.rs = rs;
		this.object_pos.x = this.object_pos.y = -1;

		this.next_pos_old.x = -1;this.next_pos_old.y = -1;
		this.next_return.x = -1;this.next_return.y = -1;

		this.chr_id = chrid;

		this.pos.x = sx;
		this.pos.y = sy;
		this.pos_old.x = sx;
		this.pos_old.y = sy;

		this.finish_flg = 0;

		this.rs.now.x = sx;
		this.rs.now.y = sy;

		this.rs.move_add_ofsx=this.rs.move_add_ofsy=0;

		
		this.set_point_buff = new Point2D[50];
		for(int ii=0;ii<50;ii++){
			this.set_point_buff[ii] = new Point2D(0,0);
		}
		this.set_point_idx = 0;
		this.set_point_st  = 0;
		
		this.final_goal.x = ex;
		this.final_goal.y = ey;
		this.one_time_goal.x = -1;
		this.one_time_goal.y = -1;

		this.rs.limit_time = 0.42f;

		// bx,by stay -1 unless a stop beside the end is chosen. When start and end share a column
		// or row, a blocked line toward the end uses the cell just before the end as a stop if it
		// is a street, or else the cell two before it if that is a street in a straight line. For
		// example, start (5,2) and end (5,9): if (5,3)-(5,8) is not straight and (5,8) is a
		// street, the stop is (5,8).
		bx=by=-1;
		// 横上
		if( sx == ex || sy == ey ){
			if(sx == ex){
				// 縦並びの場合
				// 等間隔
				if( sy < ey ){
					// 縦下方向
					// 等間隔
					if( (sy+1) == ey || this.rs.isStraight( sx , sy+1 , ex , ey-1 ) == true ){
						f_route = 1;
						// 空いてる
					}else if( this.rs.isStreet( ex ,ey-1 ) == false ){
						if( this.rs.isStreet( ex ,ey-2 ) == true ){
							if( this.rs.isStraight( sx , sy+1 , ex , ey-2 ) ){
								f_route = 1;
								bx = ex;
								by = ey - 2;
							}
						}
					}else{
						f_route = 1;
						bx = ex;
						by = ey-1;
					}
				}else{
					// 縦上方向
					// 等間隔
					if( (sy-1) == ey || this.rs.isStraight( sx , sy-1 , ex , ey+1 ) == true ){
						f_route = 1;
						// 空いてる
					}else if( this.rs.isStreet( ex ,ey+1 ) == false ){
						if( this.rs.isStreet( ex ,ey+2 ) == true ){
							if( this.rs.isStraight( sx , sy-1 , ex , ey+2 ) ){
								f_route = 1;
								bx = ex;
								by = ey + 2;
							}
						}
					}else{
						f_route = 1;
						bx = ex;
						by = ey+1;
					}
				}
			}else{
				// 横並びの場合
				// 等間隔
				if( sx < ex ){
					// 横右方向
					// 等間隔
					if( (sx+1) == ex || this.rs.isStraight( sx+1 , sy , ex-1 , ey ) == true ){
						f_route = 1;
						// 空いてる
					}else if( this.rs.isStreet( ex-1 ,ey ) == false ){
						if( this.rs.isStreet( ex-2 ,ey ) == true ){
							if( this.rs.isStraight( sx+1 , sy , ex-2 , ey ) ){
								f_route = 1;
								bx = ex-2;
								by = ey;
							}
						}
					}else{
						f_route = 1;
						bx = ex-1;
						by = ey;
					}
				}else{
					// 横左方向
					// 等間隔
					if( (sx-1) == ex || this.rs.isStraight( sx-1 , sy , ex+1 , ey ) == true ){
						f_route = 1;
						// 空いてる
					}else if( this.rs.isStreet( ex+1 ,ey ) == false ){
						if( this.rs.isStreet( ex+2 ,ey ) == true ){
							if( this.rs.isStraight( sx-1 , sy , ex+2 , ey ) ){
								f_route = 1;
								bx = ex+2;
								by = ey;
							}
						}
					}else{
						f_route = 1;
						bx = ex+1;
						by = ey;
					}
				}
			}
			if(f_route!=0){
				// When a stop cell was chosen, the stop is held in one_time_goal and the end is
				// resumed once the stop is reached.
				if(bx!=-1){
					this.one_time_goal.x = bx;
					this.one_time_goal.y = by;
					setGoal(bx, by);
				}else{
					setGoal(ex, ey);
				}
			}
		}
		// Reached when start and end do not line up or no stop was found; a failed straight check
		// asks chk_big_area in mode 1 for a substitute cell, which becomes the one-time goal only
		// if it differs from the end.
		if(f_route==0){
			if( this.rs.isStraight( sx , sy ,  ex , ey ) == true ){
				setGoal(ex, ey);
			}else{
				c = this.rs.chk_big_area(ex,ey,1);
				if( c.x != ex || c.y != ey ){
					this.one_time_goal.x = c.x;
					this.one_time_goal.y = c.y;
					setGoal(c.x, c.y);
				}else{
					setGoal(ex, ey);
				}
			}
		}
		// 最初のまっすぐ
		Point2D fst;
		// Every branch above has called setGoal, so node holds the start-to-goal list here. If
		// chk_big_area in mode 2 gives another cell, it is inserted after the start node, primes
		// old_update_x/y, and the search begins from it.
		fst = this.rs.chk_big_area(sx,sy,2);
		if( fst.x != sx || fst.y != sy ){
			// 最初のは直に向かう
			int fstx , fsty;
			Node fstgoal;
			fstx = fst.x;
			fsty = fst.y;
			fstgoal = new Node(fstx, fsty);
			this.old_update_x = fstx;
			this.old_update_y = fsty;
			this.old_update_cnt = 0;
			this.node.insert(fstgoal);
			// Node最初から最後までを取得

			this.rs.searchRoute(this.node.next , 1);
		}else{
			// Node最初から最後までを取得
			this.rs.searchRoute(this.node , 1);
		}
	}
	public void old_stop_set(int x,int y) {
		// Records x,y in next_pos_old only when it lies more than 2 cells from object_pos on
		// either axis; from (10,10), the cell (13,10) is recorded and (12,11) is not.
		if( this.object_pos.x != x || this.object_pos.y != y ){
			int xx = this.object_pos.x - x;
			if( xx < 0 ){
				xx *= -1;
			}
			int yy = this.object_pos.y - y;
			if( yy < 0 ){
				yy *= -1;
			}
			if( xx > 2 || yy > 2 ){
				this.next_pos_old.x = x;
				this.next_pos_old.y = y;
			}
		}
	}
	
	// デストラクタ
	~People(){
		if(set_point_buff!=null){
			for(int ii=0;ii<50;ii++){
				set_point_buff[ii] = null;
			}
            set_point_buff = null;
		}
		node = null;
	}

    // move_add記録
    public void move_add_record(int sx, int sy, int dx, int dy) {

        // Forwards the step as a delta, and only when the cells differ, so (3,4) to (5,4) records
        // (2,0).
        if (sx != dx || sy != dy) {

            rs.move_add_record(dx - sx, dy - sy);

        }
    }


	// 更新
	public Point2D update( int x , int y){
		int route_connect = 0;

		Point2D c;
		c = new Point2D(this.pos.x , this.pos.y);

		if(this.rs!=null){
			this.rs.level_over_flg = 0;
			this.rs.now.x = this.pos.x;
			this.rs.now.y = this.pos.y;

			// Search window of 25 cells around x,y, clamped to 0..512: x = 10 gives 0..35, and x =
			// 500 gives 475..512.
			this.rs.st.x = x - 25;
			if( this.rs.st.x < 0 ){
				this.rs.st.x = 0;
			}
			this.rs.ed.x = x + 25;
			if( this.rs.ed.x >= 512 ){
				this.rs.ed.x = 512;
			}

			this.rs.st.y = y - 25;
			if( this.rs.st.y < 0 ){
				this.rs.st.y = 0;
			}
			this.rs.ed.y = y + 25;
			if( this.rs.ed.y >= 512 ){
				this.rs.ed.y = 512;
			}

		}

		// 一発次だよ
		if( this.next_return.x != -1 ){
			c.x = this.next_return.x;
			c.y = this.next_return.y;
			this.next_return.x = -1;
			this.next_return.y = -1;

			this.object_pos.x = c.x;
			this.object_pos.y = c.y;
			
			return c;
		}

		this.rs.search_draw_level = 0;
		c = this.update_sub( x ,y );

		bool f_route = false;

		f_route = true;

		// ★過去のにくっつく
		if( x != c.x || y != c.y ){
			// 行かれない
			this.next_pos_old.x = x;
			this.next_pos_old.y = y;
		}


		// 直角でお任せの場合
		if( x != c.x && y != c.y ){
			f_route = false;
			if( this.rs.level_over_flg == 0 && this.finish_flg == 0 &&  this.rs.isStraight( x , y , c.x , y ) == true  &&this.rs.isStraight( c.x , y , c.x , c.y ) == true ){
				f_route = true;
				route_connect = 1;
			}
			if( f_route == false &&  this.rs.level_over_flg == 0 && this.finish_flg == 0 && this.rs.isStraight( x , y ,  x,c.y ) == true  &&this.rs.isStraight( x , c.y ,  c.x , c.y ) == true ){
				f_route = true;
				route_connect = 2;
			}

			if(f_route){
				if(route_connect==1){
					this.next_return.x = c.x;
					this.next_return.y = c.y;

					c.x = c.x;
					c.y = y;
					this.finish_flg = 0;
				}else if(route_connect==2){
					this.next_return.x = c.x;
					this.next_return.y = c.y;

					c.x = x;
					c.y = c.y;
					this.finish_flg = 0;
				}else{
					c.x = x;
					c.y = y;
					this.finish_flg = 1;
				}
			}
		}

		this.rs.route_old_pos.x = -1;
		this.rs.route_old_pos.y = -1;

		// level_over_flg is set by rs during the calls above; when set, it replaces the result
		// with the final goal and ends the walk.
		if( this.rs.level_over_flg != 0 ){
			c.x = this.final_goal.x;
			c.y = this.final_goal.y;
			this.finish_flg = 1;
		}

		this.object_pos.x = c.x;
		this.object_pos.y = c.y;
		
		return c;
	}
	public Point2D update_sub( int x , int y){
        int ii;
        Point2D c = new Point2D(this.pos.x, this.pos.y);
		Node node_buff;
		Point2D node_buff2;

		node_buff2 = new Point2D(this.node.x , this.node.y);
		if(this.rs!=null){
			this.rs.chk_start_time = Time.realtimeSinceStartup;
		}
		this.rs.one_time_hit.x = this.next_pos_old.x / 2;
		this.rs.one_time_hit.y = this.next_pos_old.y / 2;

		// 目的地なら
		if( this.final_goal.x == -1 || (x == this.final_goal.x && y == this.final_goal.y) ){
			this.finish_flg = 1;
			node_buff2.x = x;
			node_buff2.y = y;
			return node_buff2;
		}
		// 目的地が途中から変わる
		if(this.one_time_goal.x!=-1){
			if( x == this.one_time_goal.x && y == this.one_time_goal.y ){
				this.pos.x = x;
				this.pos.y = y;
				setGoal( this.final_goal.x , this.final_goal.y );
		    		node.setNext(new Node(goal));
				this.rs.searchRoute(node , 1);
				node_buff2.x = this.final_goal.x;
				node_buff2.y = this.final_goal.y;
				return node_buff2;
			}
		}


		
		// こっち優先
		if( this.old_update_x != x || this.old_update_y != y ){
			this.old_update_cnt = 0;
		}else{
			this.old_update_cnt++;
			if( this.old_update_cnt > 4 ){
				this.pos = this.rs.chk_big_area(x , y , 0);
				if( this.pos.x != x || this.pos.y != y ){
					int gx , gy;
					int cx , cy;
					gx = this.pos.x - this.goal.x;
					if( gx < 0 ){
						gx *= -1;
					}
					gy = this.pos.y - this.goal.y;
					if( gy < 0 ){
						gy *= -1;
					}
					cx = x - this.goal.x;
					if( cx < 0 ){
						cx *= -1;
					}
					cy = y - this.goal.y;
					if( cy < 0 ){
						cy *= -1;
					}
					if( gx > cx + 10 || gy > cy + 10 ){
						node_buff2.x = x;
						node_buff2.y = y;
						this.node.x = x;
						this.node.y = y;
						this.finish_flg = 1;
						return node_buff2;
					}else{
						int backx,backy;
						backx = x;
						backy = y;
						// Otherwise the walker jumps to the offered cell and searches again; if
						// the new route's first step leads back to the stuck cell, it stays there
						// and finishes.
						x = this.pos.x;
						y = this.pos.y;

						node_buff2.x = x;
						node_buff2.y = y;
						this.node.x = x;
						this.node.y = y;
						this.old_update_cnt = 0;
						this.node.setNext(new Node(this.goal));
						// Node最初から最後までを取得

						this.rs.searchRoute(this.node , 1);
						node_buff = this.node.getNext();
						if( node_buff.x == this.old_update_x && node_buff.y == this.old_update_y  ){
							// 前に戻ってる
							x = backx;
							y = backy;

							node_buff2.x = x;
							node_buff2.y = y;
							this.node.x = x;
							this.node.y = y;
							this.finish_flg = 1;
						}
						this.old_update_x = x;
						this.old_update_y = y;
						return node_buff2;
					}
				}
			}
		}
		this.old_update_x = x;
		this.old_update_y = y;
		// 次回のために記憶しとくぞ
		this.pos_old.x = this.pos.x;
		this.pos_old.y = this.pos.y;
		this.pos.x = x;
		this.pos.y = y;
		// 到着済み
		if( this.pos.x == this.node.x && this.pos.y == this.node.y  ){ // 次回へ
            if (this.rs.big_area_next.x != -1)
            {
				x = this.rs.big_area_next.x;
				y = this.rs.big_area_next.y;

                this.rs.big_area_next.x = this.rs.big_area_next.y = -1;
				
				node_buff2.x = x;
				node_buff2.y = y;
				this.old_update_x = x;
				this.old_update_y = y;
				this.old_update_cnt = 0;
				
				this.node.x = x;
				this.node.y = y;
				this.node.setNext(new Node(this.goal));
				// 既に行ったところならFinish
				for( ii = 0 ; ii < this.set_point_idx ; ++ii){
					if( this.node.x != this.rs.first.x && this.node.y != this.rs.first.y && this.node.x == this.set_point_buff[ii].x && this.node.y == this.set_point_buff[ii].y ){
						this.finish_flg = 1;
						node_buff2.x = this.set_point_buff[this.set_point_idx - 1].x;
						node_buff2.y = this.set_point_buff[this.set_point_idx - 1].y;
						return node_buff2;
					}
				}
				// ログに追加
				if( (this.set_point_idx == 0) || (this.node.x != this.set_point_buff[this.set_point_idx - 1].x || this.node.y != this.set_point_buff[this.set_point_idx - 1].y) ){
					this.set_point_buff[this.set_point_idx].x = this.node.x;
					this.set_point_buff[this.set_point_idx].y = this.node.y;
					++this.set_point_idx;
					if( this.set_point_idx >= 50 ){
						this.set_point_idx = 0;
					}
				}
				return node_buff2;
			}

            node_buff = this.node.getNext();		// 次のノードへ

			// When the list is used up or a finish is flagged, the final goal is handed out once
			// and final_goal.x becomes -1, so the next call stops at the first check.
			if(this.final_goal.x!=-1){
				if( this.finish_flg != 0 || node_buff == null ){
					x = this.final_goal.x;
					y = this.final_goal.y;
					
					node_buff2.x = x;
					node_buff2.y = y;
					this.old_update_x = x;
					this.old_update_y = y;
					this.old_update_cnt = 0;
					
					this.node.x = x;
					this.node.y = y;
					this.node.setNext(new Node( this.final_goal));
					// Node最初から最後までを取得
					this.rs.searchRoute(this.node , 1);
					this.final_goal.x=-1;
					return node_buff2;
				}
			}
            
			// 終わってる
			if( node_buff == null ){
				this.finish_flg = 1;
				return node_buff2;
			}
            
			// このルートを進む
			if( this.rs.isStraight( this.node ) == false ){
				//ありえないはずなんだが..直す処理
				retryMax++;
				if(retryMax > 10){
					this.pos = this.rs.chk_big_area(x , y , 0);
					if( this.pos.x != x || this.pos.y != y ){
						x = this.pos.x;
						y = this.pos.y;
						
						node_buff2.x = x;
						node_buff2.y = y;
						this.old_update_x = x;
						this.old_update_y = y;
						this.old_update_cnt = 0;
						
						this.node.x = x;
						this.node.y = y;
						this.node.setNext(new Node(this.goal));
						// 既に行ったところならFinish
						for( ii = 0 ; ii < this.set_point_idx ; ++ii){
							if( this.node.x != this.rs.first.x && this.node.y != this.rs.first.y && this.node.x == this.set_point_buff[ii].x && this.node.y == this.set_point_buff[ii].y ){
								this.finish_flg = 1;
								node_buff2.x = this.set_point_buff[this.set_point_idx - 1].x;
								node_buff2.y = this.set_point_buff[this.set_point_idx - 1].y;
								return node_buff2;
							}
						}
						// ログに追加
						if( (this.set_point_idx == 0) || (this.node.x != this.set_point_buff[this.set_point_idx - 1].x || this.node.y != this.set_point_buff[this.set_point_idx - 1].y) ){
							this.set_point_buff[this.set_point_idx].x = this.node.x;
							this.set_point_buff[this.set_point_idx].y = this.node.y;
							++this.set_point_idx;
							if( this.set_point_idx >= 50 ){
								this.set_point_idx = 0;
							}
						}
						return node_buff2;
					}else{
						this.finish_flg = 1;
						return node_buff2;
					}
				}else{
					// Node始めから
					this.node.setNext(new Node(this.goal));
					this.rs.searchRoute(this.node , 1);
				}
			}
			// Advances the head, then checks and logs it like the other new heads before returning
			// its cell.
			this.node = this.node.getNext();
			if( this.node != null ){
				// 既に行ったところならFinish
				for( ii = 0 ; ii < this.set_point_idx ; ++ii){
					if( this.node.x != this.rs.first.x && this.node.y != this.rs.first.y && this.node.x == this.set_point_buff[ii].x && this.node.y == this.set_point_buff[ii].y ){
						this.finish_flg = 1;
						node_buff2.x = this.set_point_buff[this.set_point_idx - 1].x;
						node_buff2.y = this.set_point_buff[this.set_point_idx - 1].y;
						return node_buff2;
					}
				}
				// ログに追加
				if( (this.set_point_idx == 0) || (this.node.x != this.set_point_buff[this.set_point_idx - 1].x || this.node.y != this.set_point_buff[this.set_point_idx - 1].y) ){
					this.set_point_buff[this.set_point_idx].x = this.node.x;
					this.set_point_buff[this.set_point_idx].y = this.node.y;
					++this.set_point_idx;
					if( this.set_point_idx >= 50 ){
						this.set_point_idx = 0;
					}
				}
				node_buff2.x = this.node.x;
				node_buff2.y = this.node.y;
			}
		}
		if( this.node == null ){
			this.finish_flg = 1;
		}
		return node_buff2;
	}
	public void setGoal(int ex, int ey) {
		// ゴール設定
		this.goal = new Point2D( ex ,ey);
		this.node = null;
		this.node = new Node(this.pos);
        this.node.setNext(new Node( this.goal));
		this.retryMax = 0;
	}
}
