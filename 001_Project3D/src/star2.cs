/*
 * Runs one spawned particle effect. Its size, id and start delay are copied from game_system in
 * Awake, so they must be set before the object is instantiated. Start scales every particle system
 * in the hierarchy and pauses them while a delay is pending. Each LateUpdate hands camera flash
 * and shake requests from the "flush" and "shake" children to game_system, plays everything once
 * the delay has passed, and destroys the object when the root system dies or its time stops
 * moving.
 */
using UnityEngine;

public class star2 : MonoBehaviour {

	ParticleSystem ps;
	ParticleSystem ps2;
	ParticleSystem [] psf = new ParticleSystem[3];
	int		pr_id;
	float	e_delay;
	float	now_time;
	float	d_time;
	float	e_size;
	bool	shake_dat_set_flg;
	bool[]	flush_dat_set_flg = new bool[3];
	bool	t_render_flg;
	byte	non_mov_time_cnt;

	void Awake () {
		e_size = Glb.Wk.game_system.req_efe_size;
		pr_id = Glb.Wk.game_system.req_efe_idx;
		e_delay = Glb.Wk.game_system.req_efe_delay;
	}
	// Use this for initialization
	void Start () {
		ps = (ParticleSystem)GetComponent("ParticleSystem");
		shake_dat_set_flg = false;
		flush_dat_set_flg[0] = false;
		flush_dat_set_flg[1] = false;
		flush_dat_set_flg[2] = false;

		// GetComponentsInChildren includes the root's own Transform, so the root system is scaled
		// and paused here as well; the local ps below hides the field.
		Transform[] tr = this.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform child in tr) {
			if (string.Compare (child.gameObject.name.ToString (), "shake") == 0) {
				ps2 = (ParticleSystem)child.gameObject.GetComponent ("ParticleSystem");
				shake_dat_set_flg = true;
			} else if (string.Compare (child.gameObject.name.ToString (), "flush") == 0) {
				// Up to three "flush" children are stored; any beyond the third are ignored.
				for(int i = 0;i < 3;i++){
					if(flush_dat_set_flg[i] == false ){
						psf[i] = (ParticleSystem)child.gameObject.GetComponent ("ParticleSystem");
						flush_dat_set_flg[i] = true;
						break;
					}
				}
			}

			ParticleSystem ps = (ParticleSystem)child.gameObject.GetComponent ("ParticleSystem");
			if (ps != null) {
				ps.playbackSpeed *= Glb.Wk.game_system.ply_speed;
				ps.startSize *= e_size;
				if (e_delay != 0) {
					ps.Pause ();
				}
			}
		}
		now_time = d_time = 0;
		non_mov_time_cnt = 0;
		t_render_flg = false;

		//パーティクル発生インターバル中の処理
		if (e_delay != 0) {
			ps.Pause();
		}
	}
	void	flash_chk()
	{
		for(int i = 0;i < 3;i++){
			// A nonzero time is taken to mean the child system has started; each flash is handed
			// over once.
			if (flush_dat_set_flg [i] && psf [i].time != 0) {
				Glb.Wk.game_system.cam_flush_col[i] = psf[i].startColor;
				// startSize is cut to a byte flash count, so 2.7 gives 2, and 0 is raised to 1.
				Glb.Wk.game_system.cam_flush_num [i]= (byte)(psf [i].startSize);
				if( Glb.Wk.game_system.cam_flush_num[i] <= 0 ) Glb.Wk.game_system.cam_flush_num[i] = 1;
				Glb.Wk.game_system.cam_flush_tim[i] = 0;
				Glb.Wk.game_system.cam_flush_flg[i] = true;
				flush_dat_set_flg [i] = false;
			}
		}
	}
	void	shake_chk()
	{
		if (shake_dat_set_flg == true && ps2.time != 0) {
			Glb.Wk.game_system.cam_shake_set_id = pr_id;
			Glb.Wk.game_system.cam_shake_flg = true;
			Glb.Wk.game_system.cam_shake_time = 0;
			shake_dat_set_flg = false;
		}
		//　パーティクルが終わったら
		if ((ps2 != null) && !(ps2.IsAlive()) && Glb.Wk.game_system.cam_shake_set_id == pr_id) {
			Glb.Wk.game_system.cam_shake_set_id = -1;
			Glb.Wk.game_system.cam_shake_flg = false;
			Glb.Wk.game_system.cam_shake_time = 0;
		}
	}
	// Update is called once per frame
	void LateUpdate () {
		flash_chk ();
		shake_chk ();
		
		//パーティクル発生インターバル中の処理
		if (e_delay != 0) {
			// d_time grows by unscaled deltaTime, unlike the particle playback speed. Zeroing
			// e_delay sends later frames to the else branch.
			if (d_time >= e_delay) {
				ParticleSystem _ps;
				Transform[] trns;
				trns = this.gameObject.GetComponentsInChildren<Transform> ();
				foreach (Transform child in trns) {
					_ps = (ParticleSystem)child.gameObject.GetComponent ("ParticleSystem");
					if (_ps != null) {
						_ps.Play ();
					}
					if (!t_render_flg) {
						TrailRenderer _t = (TrailRenderer)child.gameObject.GetComponent ("TrailRenderer");
						if (_t != null) {
							_t.enabled = true;
						}
					}
				}
				t_render_flg = true;
				e_delay = d_time = 0;
				ps.Play ();
			}
			d_time += Time.deltaTime;
		} else {

			//パーティクル表示中の処理
			if (ps != null && now_time != ps.time) {
				now_time = ps.time;
				non_mov_time_cnt = 0;
			} else {
				non_mov_time_cnt++;
			}

			//パーティクル終了時の処理 or 止まっていたら
			if ( non_mov_time_cnt >= 75 || (ps != null && !(ps.IsAlive()))){
				if( Glb.Wk.game_system.cam_shake_set_id == pr_id ){
					Glb.Wk.game_system.cam_shake_set_id = -1;
					Glb.Wk.game_system.cam_shake_flg = false;
					Glb.Wk.game_system.cam_shake_time = 0;
				}
				Glb.Wk.game_system.req_efe_idx--;
				Object.Destroy(this.gameObject);
				GSYS.res_unload_req_flg = 1;
			}
		}
	}
}
