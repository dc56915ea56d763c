/*
 * Scales the acting object through a table of ScaleData steps, each easing localScale from the
 * scale it had when the step started toward its target. Awake delays each wait by req_efe_delay
 * and turns each target into a multiple of the object's base scale, so a target of 2 on a base of
 * 0.5 becomes 1.
 */
using System;
using UnityEngine;

[Serializable]
public class ScaleData
{
    public float x;
    public float y;
    public float z;
    public float wait;
    public float time;
}

[Serializable]
public class chr_scale : MonoBehaviour
{
    private GameObject kp_act_obj;
    private Vector3 kp_scale;
    private Vector3 now_scale;
    private Vector3[] st_scale;
    private float act_time;
    private int tbl_len;
    private bool[] fset_flg;
    private bool[] end_flg;
    public ScaleData[] sc_dat;

	private	void Awake()
	{
        kp_act_obj  = Glb.Wk.game_system.now_act_ply_obj;
        kp_scale    = Glb.Wk.game_system.now_act_ply_scale;
        tbl_len     = sc_dat.Length;

		for(int ii=0; ii<tbl_len; ii++)
		{
			sc_dat[ii].wait += Glb.Wk.game_system.req_efe_delay;
			sc_dat[ii].x *= kp_scale.x;
			sc_dat[ii].y *= kp_scale.y;
			sc_dat[ii].z *= kp_scale.z;
		}
    }

	private	void Start()
    {
        this.act_time = 0.0f;
        this.fset_flg = new bool[this.tbl_len];
        this.end_flg = new bool[this.tbl_len];
        this.st_scale = new Vector3[this.tbl_len];
    }

	private	void Update()
	{
        int ii;
        float act_time;
        float rate = 1.0f;

        for (ii = 0; ii < this.tbl_len; ++ii)
        {
            if (this.sc_dat[ii].wait <= this.act_time)
            {
                if (!this.fset_flg[ii])
                {
                    // A step with a wait of zero starts from the base scale; any other starts from
                    // the current scale, or from the last captured one if the object is gone.
                    if (this.sc_dat[ii].wait == 0)
                    {
                        this.now_scale = this.kp_scale;
                    }
                    else if (this.kp_act_obj != null)
                    {
                        this.now_scale = this.kp_act_obj.transform.localScale;
                    }
                    this.st_scale[ii] = this.now_scale;
                    this.fset_flg[ii] = true;
                }

                act_time = this.act_time - this.sc_dat[ii].wait;
                if (!this.end_flg[ii])
                {
                    // For example, a wait of 1, a time of 2 and an act_time of 2 give 0.5, and a
                    // time of 0 jumps to the target on the first frame.
                    if (this.sc_dat[ii].time != 0)
                    {
                        rate = (this.act_time - this.sc_dat[ii].wait) / this.sc_dat[ii].time;
                    }

                    if (rate >= 1 || this.sc_dat[ii].time == 0)
                    {
                        rate = 1;
                        this.end_flg[ii] = true;
                    }

                    if (this.kp_act_obj != null)
                    {
                        this.kp_act_obj.transform.localScale = Vector3.Lerp(this.st_scale[ii], new Vector3(this.sc_dat[ii].x, this.sc_dat[ii].y, this.sc_dat[ii].z), rate);
                    }
                }
            }
        }

        // Scaled by ply_speed, so a speed of 2 runs every step twice as fast.
        this.act_time += Time.deltaTime * Glb.Wk.game_system.ply_speed;
    }
}
