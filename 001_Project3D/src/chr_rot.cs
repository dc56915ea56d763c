/*
 * Turns the object that game_system marks as acting, following a table of RotData steps; each step
 * starts once its wait has passed on a clock that advances by deltaTime times ply_speed. A step
 * with a zero axis eases the object back to the kept rotation kp_qua. A step with an axis turns it
 * by angle, about its own axis when only y is set and otherwise about a child named body. kp_qua
 * and kp_pos are captured by the first axis step that runs and serve every later step, and Awake
 * delays every wait by req_efe_delay before Start sizes the per-step flags.
 */
using System;
using UnityEngine;

[Serializable]
public class RotData
{
    public float x;
    public float y;
    public float z;
    public float angle;
    public float wait;
    public float time;
}

[Serializable]
public class chr_rot : MonoBehaviour
{
    private GameObject kp_act_obj;
    private Quaternion kp_qua;
    private Quaternion now_qua;
    private Vector3 kp_pos;
    private Vector3 now_pos;
    private Vector3 body_pos;
    private float act_time;
    private int tbl_len;
    private bool[] fset_flg;
    private bool[] end_flg;
    private byte[] plus_cnt;
    private bool body_pos_get_flg;
    private Transform[] trans;
    public RotData[] r_dat;

	private	void Awake()
	{
        kp_act_obj  = Glb.Wk.game_system.now_act_ply_obj;
        tbl_len     = r_dat.Length;

		for(int ii=0; ii<tbl_len; ii++)
		{
			// After this, a wait is zero only when the table value plus the delay is zero, which
			// the return step checks.
			r_dat[ii].wait += Glb.Wk.game_system.req_efe_delay;
		}
    }

	private	void Start()
    {
        this.act_time = 0.0f;
        this.body_pos_get_flg = false;

        this.trans = this.kp_act_obj.GetComponentsInChildren<Transform>();

        this.fset_flg = new bool[this.tbl_len];
        this.end_flg = new bool[this.tbl_len];
        this.plus_cnt = new byte[this.tbl_len];
    }

	private	void Update()
	{
        int ii;
        float rate;

        for (ii = 0; ii < this.tbl_len; ++ii)
        {
            if (this.r_dat[ii].wait <= this.act_time && !this.end_flg[ii])
            {
                if (this.r_dat[ii].x == 0 && this.r_dat[ii].y == 0 && this.r_dat[ii].z == 0)
                {
                    // On its first frame a return step picks its start rotation: kp_qua when its
                    // wait is zero, else the current rotation. While no axis step has run, kp_qua
                    // is the current rotation, so the step changes nothing visible.
                    if (!this.fset_flg[ii])
                    {
                        if (this.r_dat[ii].wait == 0)
                        {
                            this.now_qua = this.kp_qua;
                        }
                        else
                        {
                            this.now_qua = this.kp_act_obj.transform.rotation;
                        }
                        if (!this.body_pos_get_flg)
                        {
                            this.kp_qua = this.kp_act_obj.transform.rotation;
                            this.now_qua = this.kp_qua;
                        }
                        this.fset_flg[ii] = true;
                    }

                    // A positive time is in seconds. For example, a wait of 0.5, a time of 2 and
                    // an act_time of 1.5 give a rate of 0.5. Otherwise the rate counts frames.
                    if (this.r_dat[ii].time > 0)
                    {
                        rate = (this.act_time - this.r_dat[ii].wait) / this.r_dat[ii].time;
                    }
                    else
                    {
                        // A time of zero or less counts frames instead: a time of -4 gives 0.25,
                        // 0.5, 0.75 and then 1 on the fourth frame, and a time of 0 gives 1 at
                        // once.
                        ++this.plus_cnt[ii];
                        rate = (this.r_dat[ii].time * -1 <= this.plus_cnt[ii]) ? 1 : this.plus_cnt[ii] / (this.r_dat[ii].time * -1);
                    }
                    if (rate >= 1)
                    {
                        rate = 1;
                        this.kp_act_obj.transform.rotation = this.kp_qua;
                        this.end_flg[ii] = true;
                    }
                    else
                    {
                        this.kp_act_obj.transform.rotation = Quaternion.Lerp(this.now_qua, this.kp_qua, rate);
                    }
                }
                else
                {
                    // body_pos is the first child named body, searched again every frame; if there
                    // is none, it keeps its last value.
                    this.trans = this.kp_act_obj.GetComponentsInChildren<Transform>();
                    for (int jj = 0, t_len = this.trans.Length; jj < t_len; ++jj)
                    {
                        if (string.Compare(this.trans[jj].gameObject.name, "body") == 0)
                        {
                            this.body_pos = this.trans[jj].position;
                            break;
                        }
                    }

                    if (!this.body_pos_get_flg)
                    {
                        this.body_pos_get_flg = true;
                        this.kp_qua = this.kp_act_obj.transform.rotation;
                        this.kp_pos = this.kp_act_obj.transform.position;
                    }

                    float angle = this.r_dat[ii].angle;
                    // A timed step resets the object to kp_qua (and a swing around the body to kp_pos)
                    // on every frame and then applies angle*rate, so the angle is absolute from that
                    // pose and does not add up. For
                    // example, an angle of 90 at a rate of 0.25 gives 22.5.
                    if (this.r_dat[ii].time > 0)
                    {
                        rate = (this.act_time - this.r_dat[ii].wait) / this.r_dat[ii].time;
                        if (rate >= 1)
                        {
                            rate = 1;
                            this.kp_act_obj.transform.rotation = this.kp_qua;
                            this.end_flg[ii] = true;
                        }
                        else
                        {
                            angle = this.r_dat[ii].angle * rate;
                        }
                        this.kp_act_obj.transform.rotation = this.kp_qua;
                        if (!(this.r_dat[ii].x == 0 && this.r_dat[ii].y != 0 && this.r_dat[ii].z == 0))
                        {
                            this.kp_act_obj.transform.position = this.kp_pos;
                        }
                    }

                    // An axis with only y set turns the object about its own local axis, which is
                    // why its position was not reset above.
                    if (this.r_dat[ii].x == 0 && this.r_dat[ii].y != 0 && this.r_dat[ii].z == 0)
                    {
                        this.kp_act_obj.transform.Rotate(new Vector3(this.r_dat[ii].x, this.r_dat[ii].y, this.r_dat[ii].z), angle);
                    }
                    else
                    {
                        this.kp_act_obj.transform.RotateAround(this.body_pos, new Vector3(this.r_dat[ii].x, this.r_dat[ii].y, this.r_dat[ii].z), angle);
                    }

                    // An untimed axis step applies the full angle every frame without resetting,
                    // so the turns add up: a time of -3 and an angle of 10 turn 30 degrees over
                    // three frames, and a time of 0 turns once.
                    if (this.r_dat[ii].time > 0)
                    {
                        if (this.r_dat[ii].wait + this.r_dat[ii].time < this.act_time)
                        {
                            this.end_flg[ii] = true;
                        }
                    }
                    else
                    {
                        ++this.plus_cnt[ii];
                        if (this.r_dat[ii].time * -1 <= this.plus_cnt[ii])
                        {
                            this.end_flg[ii] = true;
                        }
                    }
                }
            }
        }

        // The clock moves after the steps run, so the first frame sees an act_time of 0.
        this.act_time += Time.deltaTime * Glb.Wk.game_system.ply_speed;
    }
}
