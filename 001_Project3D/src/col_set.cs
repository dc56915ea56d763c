/*
 * Fades the colours of every material on the renderers of this object and its children toward the
 * RGBA targets of a table of ColSet steps. On a step's first frame, each material's current
 * colour, from _TintColor or else _Color, is kept in kp_col by step, renderer and material index.
 * Each later frame lerps from that colour toward the step's target until the rate reaches 1.
 */
using System;
using UnityEngine;

[Serializable]
public class ColSet
{
    public int r;
    public int g;
    public int b;
    public int a;
    public float time;
    public float wait;
}

[Serializable]
public class col_set : MonoBehaviour
{
    public ColSet[] c_set;

    private Renderer[] ren;
    private bool[] fset_flg;
    private bool[] end_flg;
    private Color[][][] kp_col;
    private float act_time;
    private int tbl_len;
    private int r_len;


	private	void Start()
    {
        this.act_time = 0.0f;

        this.ren = this.gameObject.GetComponentsInChildren<Renderer>();
        this.r_len = this.ren.Length;
        this.tbl_len = this.c_set.Length;

        this.kp_col = new Color[this.tbl_len][][];
        for (int ii = 0; ii < this.tbl_len; ++ii)
        {
            this.kp_col[ii] = new Color[this.r_len][];
            for (int jj = 0; jj < this.r_len; ++jj)
            {
                // kp_col is sized from the material counts seen here, so no renderer may gain
                // materials afterwards.
                this.kp_col[ii][jj] = new Color[this.ren[jj].materials.Length];
            }
        }

        this.fset_flg = new bool[this.tbl_len];
        this.end_flg = new bool[this.tbl_len];
    }

	private	void Update()
	{
        int ii, kk, ll, mm;
        float rate;
        Color color = new Color(0, 0, 0, 0);
        bool get_col_flg;

        for (ii = 0; ii < this.tbl_len; ++ii)
        {
            if (this.c_set[ii].wait <= this.act_time && !this.end_flg[ii])
            {
                // A time of 0 gives NaN at the start or infinity after it, and both end the step
                // with a rate of 1; a wait of 1, a time of 4 and an act_time of 2 give 0.25.
                rate = (this.act_time - this.c_set[ii].wait) / this.c_set[ii].time;
                if (float.IsNaN(rate) || rate >= 1)
                {
                    rate = 1;
                    this.end_flg[ii] = true;
                }

                for (kk = 0; kk < this.r_len; ++kk)
                {
                    mm = this.ren[kk].materials.Length;
                    for (ll = 0; ll < mm; ++ll)
                    {
                        get_col_flg = true;
                        if (this.ren[kk].materials[ll].HasProperty("_TintColor"))
                        {
                            color = this.ren[kk].materials[ll].GetColor("_TintColor");
                        }
                        else if (this.ren[kk].materials[ll].HasProperty("_Color"))
                        {
                            color = this.ren[kk].materials[ll].GetColor("_Color");
                        }
                        else
                        {
                            get_col_flg = false;
                        }

                        if (get_col_flg)
                        {
                            if (!this.fset_flg[ii])
                            {
                                this.kp_col[ii][kk][ll] = color;
                            }
                            // Targets are ints from 0 to 255 scaled to 0..1, so 255 becomes 1 and
                            // 0 stays 0.
                            this.ren[kk].materials[ll].SetColor("_TintColor", Color.Lerp(this.kp_col[ii][kk][ll], new Color(this.c_set[ii].r / 255f, this.c_set[ii].g / 255f, this.c_set[ii].b / 255f, this.c_set[ii].a / 255f), rate));
                        }
                    }
                }

                // Set only after all renderers are handled, so every material stores its start
                // colour on the same first frame.
                this.fset_flg[ii] = true;
            }
        }

        this.act_time += Time.deltaTime * Glb.Wk.game_system.ply_speed;
    }
}
