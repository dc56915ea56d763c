/*
 * Turns the saved quality choice into render-mode and shadow-flag script variables, then applies a
 * Unity quality level chosen by name, sets app.d_light's shadows and refreshes the frame rate when
 * the choice changed. With mode 0 the level is applied and last_quality is reset to -1, so that
 * call always refreshes the frame rate.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
    /// <summary>
    /// Saved choice that set_fps was last refreshed for; -1 forces the next refresh.
    /// </summary>
    static int last_quality;
    void set_game_quality(GameLib app, int mode = 0)
    {
        switch (gameLibWork.sys_save[142])
        {
            case 0:
                app.scr_hensu[5996] = 1; //1: 簡易モード
                app.scr_hensu[5997] = 1; //1: 影描画オフ
                break;
            case 1:
                app.scr_hensu[5996] = 2; //2: 美麗モード
                app.scr_hensu[5997] = 1; //1: 影描画オフ
                break;
            default:
                // Any other saved value, including 3, gives mode 0; value 3 only changes the level
                // name chosen below.
                app.scr_hensu[5996] = 0; //0: 標準モード,3:闇のみｏｆｆ
                app.scr_hensu[5997] = 1;
                break;
        }
        string name = string.Empty;
        string[] strarray = QualitySettings.names;
        switch (app.scr_hensu[5996])
        {
            case 0:
                if (gameLibWork.sys_save[142] == 3)
                {
                    name = "SFAST";
                }
                else
                {
                    name = "Fast";
                }
                break;
            case 1:
                name = "Simple";
                break;
            case 2:
                name = "Good";
                break;
        }
        if (mode == 0)
        {
            // Each level whose name matches is applied; with no match the current level stays.
            for (int i = 0; i < strarray.Length; i++)
            {
                if (strarray[i] == name)
                {
                    try
                    {
                        QualitySettings.SetQualityLevel(i, true);
                    }
                    catch (Exception)
                    {
                        Debug.LogError("## SetQualityLevelError=" + app.scr_hensu[5996]);
                    }
                }
            }
            last_quality = -1;
        }
        //ｎｏｒｍａｌ影時の処理
        if (app.scr_hensu[5996] == 0)
        {
            // Only mode 0 turns the light's shadows off; modes 1 and 2 use soft shadows.
            app.d_light.shadows = LightShadows.None;
        }
        else
        {
            app.d_light.shadows = LightShadows.Soft;
        }
        //fps更新
        if (last_quality != gameLibWork.sys_save[142])
        {
            GSYS.set_fps(-2, 0, 1);
            last_quality = gameLibWork.sys_save[142];
        }
    }
}
