/*
 * Drives a shared camera-shake flag. When created, it registers the current effect index as the
 * shake id. It then counts time scaled by play speed, turns the flag on once shake_wait is
 * reached, and turns it off with the shake time reset after shake_time more.
 */
using System;
using UnityEngine;

[Serializable]
public class shake : MonoBehaviour
{
    public float shake_time;
    public float shake_wait;
    bool shake_dat_set_flg = false;
    bool shake_dat_end_set_flg = false;
    float act_time = 0;
    void Awake()
    {
        // シェイク処理登録
        Glb.Wk.game_system.cam_shake_set_id = Glb.Wk.game_system.req_efe_idx;
    }


    // Update is called once per frame
    void Update()
    {
        if (shake_wait <= act_time)
        {   // 開始時間に入ったら
            if (!shake_dat_set_flg)
            {   // シェイク情報をセットする
                Glb.Wk.game_system.cam_shake_flg = true;
                shake_dat_set_flg = true;
            }
            // The flags make each switch happen once. Checks run before time advances, so with
            // wait 1, time 0.5 and speed 1, the flag drops on the first frame starting at 1.5 or
            // later.
            if (!shake_dat_end_set_flg && act_time - shake_wait >= shake_time)
            {   // 終了時間に達したら
                Glb.Wk.game_system.cam_shake_flg = false;
                Glb.Wk.game_system.cam_shake_time = 0;
                shake_dat_end_set_flg = true;
            }
        }

        act_time += Time.deltaTime * Glb.Wk.game_system.ply_speed;
    }
}
