/*
 * Draws the game's text, 2D shapes and 3D objects in Unity, and sets up the per-layer cameras they
 * are seen through. Text goes from drawString and drawString_sub through drawString_wt to
 * tex_font_req; draw_dynamic_str_tex queues each glyph in font_str_req_dict under the current
 * req_cnt, and dynamic_font_pos_recalc later turns each queued glyph into a clipped, textured quad
 * in the req_ arrays at that same slot. fillRect, fillTriangle and drawLine write straight into
 * the next req_ slot, while g3d_req tags whole GameObjects with a layer and a render queue number.
 * draw3d_start sets the layer's camera up for 3D through g3d_req_init, and draw3d_end calls
 * req_flush(1) and hands back to g2d_req_init. The rest colours battle characters through their
 * materials, sets animation times from frame counts, shakes and flashes the camera, and formats
 * numbers and strings for display.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public partial class gameSystem
{
    bool _disp_turn_flg;
    /// <summary>
    /// Packed RGB colour of the outline that drawString_wt draws: bits 8-15 give green, bits 0-7
    /// blue, and the value shifted by KEY_DIR_2 gives red; drawString_sub (GameLib overload) fills
    /// it from app.huti_col.
    /// </summary>
    int bold_col;
    /// <summary>
    /// Together with bold_type == 1, makes drawString_wt draw each string four extra times, one
    /// pixel off on each side, before the string itself.
    /// </summary>
    bool bold_flg;
    int bold_type;
    float btl_3d_camera_scale_factor;
    /// <summary>
    /// While true, shake_cam_chk runs the strong shake and counts cam_shake_time up by one per
    /// call; the weaker cam_shake_time2 shake only runs while this is false.
    /// </summary>
    public bool cam_shake_flg;
    public int cam_shake_time;
    int cam_shake_time2;
    int font_size;
    /// <summary>
    /// Glyphs waiting for placement, keyed by the req_cnt slot they were queued at, so a key is
    /// also the index into req_vert, req_uv, req_col, req_vcnt, req_flg and req_tno;
    /// dynamic_font_pos_recalc fills those slots and then empties the dictionary.
    /// </summary>
    System.Collections.Generic.Dictionary<int, FontStrReqPos> font_str_req_dict;
    /// <summary>
    /// Next render queue number that g3d_req hands out; each object it tags takes the current value
    /// and moves the counter on by one.
    /// </summary>
    int g3d_req_cnt;
    GameObject gcam;
    Camera gcam_cam;
    /// <summary>
    /// Index of the next free request slot; fillRect, fillTriangle, drawLine and
    /// draw_dynamic_str_tex each take one slot and add one, so the count must stay below the length
    /// of the req_ arrays.
    /// </summary>
    int req_cnt;
    public int screen_height;
    int screen_ofx;
    int screen_ofy;
    public int screen_width;

    /// <summary>
    /// Per-layer tables indexed by cam_layer; g3d_req_init copies the current layer's entries into
    /// gcam, gobj2d and gcam_cam.
    /// </summary>
    GameObject[] gcam_tbl;
    GameObject[] gobj2d_tbl;
    Camera[] gcam_cam_tbl;
    /// <summary>
    /// Parallel per-slot arrays: texture number, corner positions, texture coordinates, corner
    /// colours, vertex count (4 for a quad, 3 for a triangle) and flags.
    /// </summary>
    int[] req_tno;
    Vector3[][] req_vert;
    Vector2[][] req_uv;
    Color[][] req_col;
    int[] req_vcnt;
    int[] req_flg;
    public string[] keep_read_tex_name; // 300File tex file_name only
    public Font[] tex_font_res;
    public short[] cobj_ani_tim = new short[300];		// one per GSYS.cobj_data_obj slot (300)
    public short[] cobj_ani_st = new short[300];		// one per GSYS.cobj_data_obj slot (300)
    public short[] cobj_ani_ed = new short[300];		// one per GSYS.cobj_data_obj slot (300)
    public short[] cobj_ani_stop = new short[300];		// one per GSYS.cobj_data_obj slot (300)
    public int[] cobj_req_cnt = new int[300];		// one per GSYS.cobj_data_obj slot (300)
    public int[] cobj_req_layer = new int[300];		// one per GSYS.cobj_data_obj slot (300)
    float[][] btl_chr_amb_light_col_tbl = System.Array.ConvertAll(new float[1][], _ => new float[4]);		// content not in the project; sized to the indexes read: row keep_btl_field, which nothing sets (0), columns 0..3

    void set_font_type(int type)
    {
        // Type 0 takes its size from the constants KEY_DIR_6 (japan) or KEY_DIR_5, type 1 gives 14
        // in both languages; any other type leaves font_size as it was.
        switch (type)
        {
            case 0:
                if (gameSystem.japan)
                {
                    font_size = KEY_DIR_6;
                }
                else
                {
                    font_size = KEY_DIR_5;
                }
                break;

            case 1:
                if (gameSystem.japan)
                {
                    font_size = 14;
                }
                else
                {
                    font_size = 14;
                }
                break;
        }
    }

    void set_font_type_eng(int size)
    {
        // Japanese text keeps its current size; only the other language takes the new one.
        if (!gameSystem.japan)
        {
            font_size = size;
        }
    }


    void set_font_type2(int size)
    {
        if (gameSystem.japan)
        {
            // Both languages get the size reduced by 2, e.g. 16 gives 14.
            font_size = size - 2;
        }
        else
        {
            font_size = size - 2;
        }
    }

    /// <summary>
    /// Copies up to moji_max characters, draws them when write_flg is set, and returns x moved
    /// right by the width of the copied part. Example: "ABCDE" with moji_max 3 draws "ABC" and
    /// returns x + width of "ABC". A moji_max of 0 or less copies nothing and returns x unchanged;
    /// a null string returns 0 rather than x.
    /// </summary>
    int drawString_sub(string str, int x, int y, bool write_flg,
                        int moji_max)
    {

        string mozisu_str = "";
        int now_mozisu_cnt = 0;
        int i;
        Color org_col = req_col2;

        if (str == null)
        {
            return 0;
        }


        for (i = 0; i < str.Length; i++)
        {
            char mozi = str[i];

            // Only true when moji_max is 0 or negative, since reaching the limit inside the loop
            // breaks out below; every character is then skipped.
            if (now_mozisu_cnt >= moji_max)
            {
                continue;
            }
            mozisu_str = mozisu_str + mozi;
            now_mozisu_cnt++;

            if (now_mozisu_cnt >= moji_max)
            {
                break;
            }

        }

        if (mozisu_str != string.Empty)
        {
            if (write_flg)
            {
                drawString_wt(mozisu_str, x, y);
            }
            x += (str_getWidth(mozisu_str));
        }
        // req_col2 is put back after drawing, so the caller's colour is the same afterwards.
        req_col2 = org_col;
        return x;
    }

    void drawString(string str, int x, int y)
    {
        // Caps a plain call at 255 characters.
        drawString_sub(str, x, y, true,
                        255);
    }

    void drawString_wt(string str, int x, int y)
    {
       
        // The four one-pixel offsets are queued first and the string in req_col2 last, so the main
        // text comes after its outline. Example: bold_col 0x00FF00 unpacks to green 1.0 and blue
        // 0.
        if (bold_flg && bold_type == 1)
        {
            Color bold_col2 = new Color((((float)((bold_col >> KEY_DIR_2) & 0xff)) / 255), (((float)((bold_col >> 8) & 0xff)) / 255),
                                       (((float)(bold_col & 0xff)) / 255), 1);
            tex_font_req(str, x - 1, y, bold_col2);
            tex_font_req(str, x + 1, y, bold_col2);
            tex_font_req(str, x, y - 1, bold_col2);
            tex_font_req(str, x, y + 1, bold_col2);

        }
        tex_font_req(str, x, y, req_col2);
    }

    void _drawStringCenter(string str, int x, int y)
    {
        // Integer halving: a width of 101 moves x left by 50.
        x -= (str_getWidth(str) / 2);
        drawString(str, x, y);
    }

    void drawStringRight(string str, int x, int y)
    {
        x -= str_getWidth(str);
        drawString(str, x, y);
    }

    //文字列書きだし
    // fontで指定した文字列を( x, y)の位置に描画する(x, yはStringの左下).
    void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo, int font_idx)
    {
        float x1, y1;
        float rvx, uvy, dvy;
        float lvw2 = 0.5f;
        uvy = cinfo.vert.x;
        dvy = cinfo.vert.y;
        rvx = cinfo.width;
        lvw2 = 28; // ※固定値
        // x, y and the glyph width are moved by draw_pofs before the glyph's box is worked out.
        x -= draw_pofs;
        y -= draw_pofs;
        rvx += draw_pofs;
        lvw2 += draw_pofs;


        Rect rect = cinfo.uv;

        Rect rect2 = cinfo.vert;
        bool flipped = cinfo.flipped;

        // The box runs from the glyph's left bearing to its right edge and upward from the
        // baseline, as y grows downward. Example with sx = sy = 1, x = 100, y = 200 and vert (2,
        // 10, 12, 14): x = 102, y = 190, x1 = 114, y1 = 176.
        x += rect2.x * sx;
        y -= rect2.y * sy;
        x1 = x + rect2.width * sx;
        y1 = y - rect2.height * sy;
        FontStrReqPos font_req_pos = new FontStrReqPos();
       
        font_req_pos.x = (x);
        font_req_pos.y = (y);
        font_req_pos.r = (x1);
        font_req_pos.b = (y1);
        font_req_pos.col = (col);
        font_req_pos.flg = (flg);
        // Only the character is kept, not the UVs in cinfo: dynamic_font_pos_recalc looks the
        // glyph up again after RequestCharactersInTexture, which can rebuild a dynamic font's
        // texture and move every glyph.
        font_req_pos.str = ((char)cinfo.index).ToString();
        // The clip rectangle in force now is stored with the glyph, so later changes to
        // clip_x..clip_h do not reach it.
        font_req_pos.cx = clip_x;
        font_req_pos.cy = clip_y;
        font_req_pos.cw = clip_w;
        font_req_pos.ch = clip_h;
        font_req_pos.font_idx = font_idx;

        // Dictionary.Add throws on a key already present; keys stay unique because req_cnt only
        // grows between clears.
        font_str_req_dict.Add(req_cnt, font_req_pos);

        req_cnt++;
        float_req_cnt += 0.1f;
    }

    void dynamic_font_pos_recalc()
    {
        // Every queued character is requested before any UV is read, so all lookups below see the
        // same, final texture layout.
        if (font_render_flg == 0)
        {

            foreach (FontStrReqPos font_req_pos in font_str_req_dict.Values)
            {
                tex_font_res[font_req_pos.font_idx].RequestCharactersInTexture(font_req_pos.str);
            }
        }
        foreach (int key in font_str_req_dict.Keys)
        {
            FontStrReqPos font_req_pos = font_str_req_dict[key];
 
            CharacterInfo cinfo;
            // A character the font cannot give leaves its slot's arrays untouched.
            if (tex_font_res[font_req_pos.font_idx].GetCharacterInfo(font_req_pos.str[0], out cinfo))
            {
                Rect rect = cinfo.uv;
                float lvw2 = 0.5f;
                float lvx, rvx, uvy, dvy;
                float x_dis, y_dis;
                float toji;
                int i, tno;

                lvx = uvy = dvy = rvx = 0.0f;





                toji = 0;
                y_dis = 0;
                x_dis = 0;
                // The box is cut to the clip rectangle one side at a time, keeping the amount cut:
                // x_dis from the left, y_dis from the top, toji from the right and rvx from the
                // bottom. Example: x = 90 with cx = 100 gives x_dis = 10 and x = 100.
                if (font_req_pos.x < font_req_pos.cx)
                {
                    x_dis = font_req_pos.cx - font_req_pos.x;
                    font_req_pos.x = font_req_pos.cx;
                }
                if (font_req_pos.y < font_req_pos.cy)
                {
                    y_dis = font_req_pos.cy - font_req_pos.y;
                    font_req_pos.y = font_req_pos.cy;
                }
                if (font_req_pos.r > (font_req_pos.cx + font_req_pos.cw))
                {
                    toji = (font_req_pos.r - (font_req_pos.cx + font_req_pos.cw));
                    font_req_pos.r = font_req_pos.cx + font_req_pos.cw;
                }
                if (font_req_pos.b > font_req_pos.cy + font_req_pos.ch)
                {
                    rvx = (font_req_pos.b - (font_req_pos.cy + font_req_pos.ch)); //フォントは下にいくほど値が増えていくので、まずは加算

                    font_req_pos.b = font_req_pos.cy + font_req_pos.ch;
                }

                // Font textures sit in tex_tbl from index 299, one per font_idx.
                tno = 299 + font_req_pos.font_idx;
                req_tno[key] = tno;

                // The x/y overload of set_vert builds the clipped quad, its bottom edge lowered by
                // lvw2 (0.5 pixel).
                set_vert(req_vert[key],
                font_req_pos.x, font_req_pos.y,
                font_req_pos.r, font_req_pos.y,
                font_req_pos.r, font_req_pos.b + lvw2,
                font_req_pos.x, font_req_pos.b + lvw2);


                // The cut pixel amounts become texture fractions and move the matching UV corners,
                // so a clipped glyph shows only its visible part rather than a squeezed whole. A
                // flipped glyph lies sideways in the texture, so width and height swap roles: e.g.
                // x_dis 10 on a 512-high texture becomes about 0.0195.
                if (cinfo.flipped)
                {
                    lvw2 /= tex_tbl[tno].width;
                    if (x_dis != 0)
                    {
                        x_dis /= tex_tbl[tno].height;
                    }
                    if (y_dis != 0)
                    {
                        y_dis /= tex_tbl[tno].width;
                    }
                    if (toji != 0)
                    {
                        toji /= tex_tbl[tno].height;
                    }
                    if (rvx != 0)
                    {
                        rvx /= tex_tbl[tno].width;
                    }

                    req_uv[key][0] = new Vector2(rect.x + rect.width - y_dis, rect.y - x_dis);
                    req_uv[key][1] = new Vector2(rect.x + rect.width - y_dis, rect.y + rect.height + toji);
                    req_uv[key][2] = new Vector2(rect.x - lvw2 + rvx, rect.y + rect.height + toji);
                    req_uv[key][3] = new Vector2(rect.x - lvw2 + rvx, rect.y - x_dis);
                }
                else
                {
                    lvw2 /= tex_tbl[tno].height;
                    if (x_dis != 0)
                    {
                        x_dis /= tex_tbl[tno].width;
                    }
                    if (y_dis != 0)
                    {
                        y_dis /= tex_tbl[tno].height;
                    }
                    if (toji != 0)
                    {
                        toji /= tex_tbl[tno].width;
                    }
                    if (rvx != 0)
                    {
                        rvx /= tex_tbl[tno].height;
                    }

                    req_uv[key][0] = new Vector2(rect.x + x_dis, rect.y + rect.height + y_dis);
                    req_uv[key][1] = new Vector2(rect.x + rect.width - toji, rect.y + rect.height + y_dis);
                    req_uv[key][2] = new Vector2(rect.x + rect.width - toji, rect.y + lvw2 - rvx);
                    req_uv[key][3] = new Vector2(rect.x + x_dis, rect.y + lvw2 - rvx);
                }

                for (i = 0; i < 4; i++)
                {
                    req_col[key][i] = font_req_pos.col;
                }
                req_vcnt[key] = 4;
                // Bit 0 is set on every glyph slot, while fillRect and fillTriangle pass their flg
                // through unchanged.
                req_flg[key] = (font_req_pos.flg | 1);


            }
        }
        // Emptied so each queued glyph is built once.
        font_str_req_dict.Clear();
    }




    void g3d_init()
    {
    }

    void g3d_camera_init(float x, float y, float w, float h, float near, float far)
    {
        // Depth orders this layer's camera among the others, and the culling mask limits it to
        // objects on the same layer number.
        gcam_cam.depth = cam_layer; // zソートの値を決定する値

        gcam_cam.cullingMask = 1 << cam_layer; // このビットで描画対象だったら表示する、対象でなかったら非表示にする。そのためのビット演算のフィルター

        // The pixel rectangle becomes viewport fractions of the main camera: x = 480 on a
        // 960-pixel-wide camera gives 0.5.
        gcam_cam.rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);
        gcam_cam.orthographic = false;
        // Perspective is used here; orthographicSize only takes effect if the camera is switched
        // to orthographic later.
        gcam_cam.orthographicSize = (3.0f / btl_3d_camera_scale_factor);
        gcam_cam.nearClipPlane = near;
        gcam_cam.farClipPlane = far;


        gcam_cam.transform.position = new Vector3(0f, 0f, 0f);
        gcam_cam.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
    }

    // The 2D camera of the current layer (gcam_cam, set by g2d_req_init): orthographic over the w x h
    // request space (pixels, y growing downward, each request a little nearer: set_vert z), centred
    // on (cx, cy) and zoomed by zoom, shown in the screen rectangle x, y, pw, ph. layer -1 means
    // cam_layer.
    void g2d_camera_init(float zoom, float x, float y, float pw, float ph, float w, float h, float cx, float cy, int layer)
    {
        if (layer == -1)
        {
            layer = cam_layer;
        }
        gcam_cam.depth = layer;
        gcam_cam.cullingMask = 1 << layer;
        gcam_cam.rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, pw / camera.pixelWidth, ph / camera.pixelHeight);
        gcam_cam.orthographic = true;
        // The orthographic size is half the visible height: h = 640 with zoom 2 gives 160, so 320
        // units are shown.
        gcam_cam.orthographicSize = h / 2f / zoom;
        // From z = 1000 looking down -z, these limits see z from 999.9 down to -1000, where
        // request vertices must lie.
        gcam_cam.nearClipPlane = 0.1f;
        gcam_cam.farClipPlane = 2000f;
        // Turned half round the x axis: looking down -z from in front of every request, with screen
        // y growing downward.
        gcam_cam.transform.position = new Vector3(cx, cy, 1000f);
        gcam_cam.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
    }

    // A pause turns the 2D layer cameras off (g2d_camera_disable(-3), GSYS) and the resume back on
    // (g2d_camera_enable(-2)); a layer number from 0 turns only that layer's camera.
    public void g2d_camera_enable(int layer)
    {
        g2d_camera_active(layer, true);
    }

    public void g2d_camera_disable(int layer)
    {
        g2d_camera_active(layer, false);
    }

    void g2d_camera_active(int layer, bool on)
    {
        for (int i = 0; i < gcam_cam_tbl.Length; i++)
        {
            // A negative layer acts on every camera in the table; empty entries are skipped.
            if ((layer < 0 || layer == i) && gcam_cam_tbl[i] != null)
            {
                gcam_cam_tbl[i].enabled = on;
            }
        }
    }

    void g3d_req_init(float x, float y, float w, float h, float near, float far)
    {

        gcam = gcam_tbl[cam_layer];
        gobj2d = gobj2d_tbl[cam_layer];
        gcam_cam = gcam_cam_tbl[cam_layer];

        // Callers give y from the top; the camera rectangle measures from the bottom. Example:
        // screen_height 640, y 100, h 200 gives 340.
        y = screen_height - (y + h);

        // Game coordinates are scaled by view_scale and moved by view_x and view_y into display
        // pixels.
        g3d_camera_init((view_x + x * view_scale),
                        (view_y + y * view_scale),
                        (w * view_scale),
                        (h * view_scale), near, far);

        gcam.SetActiveRecursively(true);
        gobj2d.SetActiveRecursively(true);
    }

    /// <summary>
    /// The array must have at least four elements; the corners are written in the order given.
    /// </summary>
    void set_vert(Vector3[] vert, float x0, float y0, float z0,
        float x1, float y1, float z1,
        float x2, float y2, float z2,
        float x3, float y3, float z3)
    {

        vert[0] = new Vector3(x0, y0, z0);
        vert[1] = new Vector3(x1, y1, z1);
        vert[2] = new Vector3(x2, y2, z2);
        vert[3] = new Vector3(x3, y3, z3);
    }

    void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3,
                int flg,
                Color col0, Color col1, Color col2, Color col3)
    {
        set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, ver3.x, ver3.y, ver3.z);
        req_col[req_cnt][0] = col0;

        req_col[req_cnt][1] = col1;

        req_col[req_cnt][2] = col2;

        req_col[req_cnt][3] = col3;

        req_vcnt[req_cnt] = 4;
        // fillRect and fillTriangle store one colour per corner and pass flg unchanged.
        req_flg[req_cnt] = (flg | 0);
        req_cnt++;
    }

    void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2,
                        int flg,
                        Color col0, Color col1, Color col2)
    {
        // A triangle fills three corners; the fourth is zeroed and its colour slot left as it was,
        // and req_vcnt of 3 marks it.
        set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 0, 0, 0);
        req_col[req_cnt][0] = col0;

        req_col[req_cnt][1] = col1;

        req_col[req_cnt][2] = col2;

        req_vcnt[req_cnt] = 3;
        req_flg[req_cnt] = (flg | 0);
        req_cnt++;
    }

    void drawLine(Vector3 ver0, Vector3 ver1, Color col0, Color col1, float h)
    {

        // Both ends are projected to viewport space, where z is the distance from the camera, then
        // to pixels with y flipped to grow downward.
        ver0 = gcam_cam.WorldToViewportPoint(ver0);
        ver1 = gcam_cam.WorldToViewportPoint(ver1);
        float x1 = ver0.x * screen_width;
        float y1 = (1.0f - ver0.y) * screen_height;
        float x2 = ver1.x * screen_width;
        float y2 = (1.0f - ver1.y) * screen_height;
        x1 -= 0.5f;
        x2 -= 0.5f;
        y1 -= h / 2;
        y2 -= h / 2;
        // The line is built as a flat box as long as the distance between the ends plus one and h
        // thick, then turned by rad degrees around its start point. Example: ends (0, 0) and (3,
        // 4) give w = 6 and rad = atan2(-4, 3), about -53.13.
        float w = (float)System.Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)) + 1;
        float x3 = x1 + w; float y3 = y1 + h;
        float rad = (float)(System.Math.Atan2(y1 - y2, x2 - x1) / (System.Math.PI / 180));
        set_vert(req_vert[req_cnt], x1, y1, x3, y1, x3, y3, x1, y3);
        if (rad != 0)
        {
            roll_vert(req_vert[req_cnt], rad, x1 + 0.5f, y1 + h / 2);
        }

        // 投影座標（スクリーン座標）→　ワールド座標
        req_vert[req_cnt][0] = gcam_cam.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][0].x / screen_width,
                                                                        1.0f - req_vert[req_cnt][0].y / screen_height, ver0.z));

        req_vert[req_cnt][1] = gcam_cam.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][1].x / screen_width,
                                                                        1.0f - req_vert[req_cnt][1].y / screen_height, ver1.z));

        req_vert[req_cnt][2] = gcam_cam.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][2].x / screen_width,
                                                                        1.0f - req_vert[req_cnt][2].y / screen_height, ver1.z));

        req_vert[req_cnt][3] = gcam_cam.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][3].x / screen_width,
                                                                        1.0f - req_vert[req_cnt][3].y / screen_height, ver0.z));

        // Colour col0 goes on the start corners and col1 on the end corners, blending along the
        // line.
        req_col[req_cnt][0] = req_col[req_cnt][3] = col0;

        req_col[req_cnt][1] = req_col[req_cnt][2] = col1;
        req_vcnt[req_cnt] = 4;
        req_flg[req_cnt] = 0;
        req_cnt++;
    }



    void g3d_req(GameObject gobj, int layer = -1, int idx = -1)
    {
        int i;
        int j;

        int cnt;
        Renderer[] Renderers;
        Transform[] Transforms;

        int cam_layer_temp = cam_layer;

        // If this object slot was tagged last time at the same layer with the same counter value,
        // its layer and queue already match, so only the counter moves on and later objects keep
        // their previous numbers.
        if (idx != -1 && Glb.Wk.game_system.cobj_req_layer[idx] == layer &&
            Glb.Wk.game_system.cobj_req_cnt[idx] == g3d_req_cnt)
        {
            g3d_req_cnt++;
            return;
        }

        if (idx != -1)
        {
            Glb.Wk.game_system.cobj_req_cnt[idx] = g3d_req_cnt;
            Glb.Wk.game_system.cobj_req_layer[idx] = layer;
        }
            

        // layer -1 keeps the current cam_layer; any other value tags the object for that layer's
        // camera instead.
        if (layer != -1)
        {
           
            cam_layer_temp = layer;
           
        }
            

        if (gobj != null)
        {

            gobj.layer = cam_layer_temp; //保険で追記

            // The layer is set on the object and on every child, since each camera's culling mask
            // checks each object's own layer.
            Transforms = gobj.GetComponentsInChildren<Transform>();
            cnt = Transforms.Length;
            for (i = 0; i < cnt; i++)
            {
                Transforms[i].gameObject.layer = cam_layer_temp;
            }
            Renderers = gobj.GetComponentsInChildren<Renderer>();
            cnt = Renderers.Length;
            for (i = 0; i < cnt; i++)
            {
                // Renderer.materials gives each renderer its own material instances, so the queue
                // number does not carry over to other objects sharing the material. Objects tagged
                // earlier get lower numbers.
                for (j = 0; j < Renderers[i].materials.Length; j++)
                {
                    Renderers[i].materials[j].renderQueue = g3d_req_cnt;
                }
            }
            // A null object neither changes nor moves the counter.
            g3d_req_cnt++;
        }
    }


    void g3d_del_req(GameObject gobj)
    {

        if (gobj != null)
        {

            // Sets layer 20 and render queue 200 on the object and each child; a camera set by
            // these init methods sees only its own layer through cullingMask 1 << layer.
            gobj.layer = 20; //保険で追記

            int i;
            int j;

            int cnt;
            Renderer[] Renderers;
            Transform[] Transforms;

            Transforms = gobj.GetComponentsInChildren<Transform>();
            cnt = Transforms.Length;
            for (i = 0; i < cnt; i++)
            {
                Transforms[i].gameObject.layer = 20;
            }
            Renderers = gobj.GetComponentsInChildren<Renderer>();
            cnt = Renderers.Length;
            for (i = 0; i < cnt; i++)
            {
                for (j = 0; j < Renderers[i].materials.Length; j++)
                {
                    Renderers[i].materials[j].renderQueue = 200;
                }
            }
        }
    }


    void g3d_col_set_chr(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs)
    {
        g3d_col_set_chr_sub(app, chr_idx, r, g, b, a, max_ofs, -1, "");
    }

    /// <summary>
    /// Colours a battle character: the light row of btl_chr_amb_light_col_tbl times r, g, b, a goes
    /// on all its materials, or with ren_name only on renderers of that name. With max_ofs 0 it
    /// also sets the shadow object, the _OverColor alpha and the visibility of the shadow and limit
    /// effect objects. hako_idx is used only in the branch for chr_idx - btl_ply_max == 5.
    /// </summary>
    void g3d_col_set_chr_sub(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs, int hako_idx, string ren_name)
    {
        int gobj_idx;
        int gobj_idx2;
        float alpha = a;

        // Characters below btl_ply_max + max_ofs take their object index from scr_hensu[269 +
        // chr_idx]; the others are counted from 9. Example: btl_ply_max 4 and chr_idx 6 give
        // object 11.
        if (chr_idx < app.btl_ply_max + max_ofs)
        {
            gobj_idx = app.scr_hensu[269 + chr_idx]; //BT_CHR1_OBJ

            if (ren_name == "")
            {
                g3d_col_set(gobj_idx,
                new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a
                ));
            }
            else
            {
                g3d_col_set2(gobj_idx,
                new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a
                ), ren_name);
            }

           
        }
        else
        {
            gobj_idx = 9 + chr_idx - app.btl_ply_max; //BT_CHR10_OBJ
            if (ren_name == "")
            {
                g3d_col_set(gobj_idx,
            new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a
            ));
            }
            else
            {
                g3d_col_set2(gobj_idx,
            new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b,
                        btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a
            ), ren_name);
            }
        }

        //影オブジェクト
        if (max_ofs == 0 && app.shadow_use_flg == false)
        {
            if (chr_idx < app.btl_ply_max + max_ofs)
            {
                gobj_idx2 = 132 + app.scr_hensu[269 + chr_idx]; //BT_CHR1_KAGE_OBJ
            }
            else
            {
                gobj_idx2 = 140 + chr_idx - app.btl_ply_max; //BT_CHR1_KAGE_OBJ
            }

            g3d_col_set(gobj_idx2, new Color(1.0f, 1.0f, 1.0f, a * 0.7f)); //※α値は固定で0.7
        }

        //案内人以外の場合は、シェーダをいじる
        if (chr_idx - app.btl_ply_max != 5)
        {
            if (max_ofs == 0)
            {
                // Both branches write the same alpha into each material that has _OverColor; they
                // differ in switching the shadow and limit effect objects off at alpha 0 and back
                // on otherwise.
                if (alpha == 0.0f)
                {
                    if (GSYS.cobj_data_obj[gobj_idx] != null)
                    {
                        // Uses the cached renderer list of the character's object.
                        Renderer[] renderers = GSYS.obj_renderer[gobj_idx];
                        int key = 0;
                        int key2 = 0;
                        for (int key1 = renderers.Length; key < key1; key++)
                        {
                            for (key2 = 0; key2 < renderers[key].materials.Length; key2++)
                            {
                                if (renderers[key].materials[key2].HasProperty("_OverColor"))
                                {
                                    Color color = renderers[key].materials[key2].GetColor("_OverColor");
                                    color.a = alpha;
                                    renderers[key].materials[key2].SetColor("_OverColor", color);
                                }
                            }
                        }

                        // gobj_idx is reused for the shadow object from here on.
                        if (chr_idx < app.btl_ply_max + max_ofs)
                        {
                            gobj_idx = 132 + app.scr_hensu[269 + chr_idx]; //BT_CHR1_KAGE_OBJ
                        }
                        else
                        {
                            gobj_idx = 140 + chr_idx - app.btl_ply_max;
                        }

                        if (GSYS.cobj_data_obj[gobj_idx] != null)
                        {
                            GSYS.cobj_data_obj[gobj_idx].active = false;
                        }


                        if (app.limit_efe_obj_id[chr_idx] != null)
                        {
                            app.limit_efe_obj_id[chr_idx].active = false;
                        }
                    }
                }
                else
                {
                    if (GSYS.cobj_data_obj[gobj_idx] != null)
                    {
                        Renderer[] renderers = GSYS.obj_renderer[gobj_idx];
                        int key = 0;
                        int key2 = 0;
                        for (int key1 = renderers.Length; key < key1; key++)
                        {
                            for (key2 = 0; key2 < renderers[key].materials.Length; key2++)
                            {
                                if (renderers[key].materials[key2].HasProperty("_OverColor"))
                                {
                                    Color color = renderers[key].materials[key2].GetColor("_OverColor");
                                    color.a = alpha;
                                    renderers[key].materials[key2].SetColor("_OverColor", color);
                                }
                            }
                        }

                        if (chr_idx < app.btl_ply_max + max_ofs)
                        {
                            gobj_idx = 132 + app.scr_hensu[269 + chr_idx]; //BT_CHR1_KAGE_OBJ
                        }
                        else
                        {
                            gobj_idx = 140 + chr_idx - app.btl_ply_max;
                        }
                        if (GSYS.cobj_data_obj[gobj_idx] != null)
                        {
                            GSYS.cobj_data_obj[gobj_idx].active = true;
                        }
                        if (app.limit_efe_obj_id[chr_idx] != null)
                        {
                            app.limit_efe_obj_id[chr_idx].active = true;
                        }
                    }
                }
                // The alpha is recorded per character; the else branch below compares a stored
                // value with 0 to see whether the character was hidden.
                app.btl_chr_alpha_now[chr_idx] = alpha;
            }
        }
        else
        { //案内人の場合

            // Without a hako_idx nothing is done for this character beyond the colour and shadow
            // above.
            if (hako_idx != -1)
            {
                if (max_ofs == 0)
                {
                    if (alpha == 0.0f)
                    {
                        if (GSYS.cobj_data_obj[gobj_idx] != null)
                        {

                            // 出現を「-10.0」から「-7.0」に変更
                            Vector3 vec = GSYS.cobj_data_obj[gobj_idx].transform.position;
                            vec.y = -7.0f;
                            GSYS.cobj_data_obj[gobj_idx].transform.position = vec;
                        }
                    }
                    else if (app.btl_chr_alpha_now[hako_idx] == 0.0f && alpha != 0.0f)
                    {

                        if (GSYS.cobj_data_obj[gobj_idx] != null)
                        {

                            Vector3 vec = GSYS.cobj_data_obj[gobj_idx].transform.position;
                            vec.y = emy_pos_get(app, hako_idx, app.btl_chr_area[hako_idx] - 5, 1);
                            GSYS.cobj_data_obj[gobj_idx].transform.position = vec;

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only r, g and b of _OverColor are replaced; each material keeps its own alpha. Object
    /// indexes follow the same split as g3d_col_set_chr_sub with max_ofs 0.
    /// </summary>
    void g3d_col_set_chr(GameLib app, int chr_idx, Color col)
    {

        int gobj_idx;

        if (chr_idx < app.btl_ply_max)
        {
            gobj_idx = app.scr_hensu[269 + chr_idx]; //BT_CHR1_OBJ

            g3d_col_set3(gobj_idx, col);
        }
        else
        {
            gobj_idx = 9 + chr_idx - app.btl_ply_max; //BT_CHR10_OBJ
            g3d_col_set3(gobj_idx, col);
        }
    }


    void g3d_col_set3(int gobj_idx, Color col)
    {
        g3d_col_set_sub3(GSYS.cobj_data_obj[gobj_idx], col);
    }

    void g3d_col_set_sub3(GameObject obj, Color col)
    {
        if (obj != null)
        {

            // The renderers are searched under obj on each call rather than read from
            // GSYS.obj_renderer.
            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                for (int j = 0; j < renderers[i].materials.Length; j++)
                {
                    if (renderers[i].materials[j].HasProperty("_OverColor"))
                    {
                        Color col2 = renderers[i].materials[j].GetColor("_OverColor");
                        col2.r = col.r;
                        col2.g = col.g;
                        col2.b = col.b;

                        renderers[i].materials[j].SetColor("_OverColor", col2);
                    }
                }
            }
        }
    }



    void g3d_col_set(int gobj_idx, Color col)
    {
        g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx], col, gobj_idx);
    }

    /// <summary>
    /// Sets the main colour of each material of the object; the renderer list cached for the slot
    /// is used when present, else the children are searched. The loops run from the last element
    /// back.
    /// </summary>
    void g3d_col_set_sub(GameObject obj, Color col, int ren_obj_idx)
    {
        if (obj != null)
        {
            int i, j;
            Renderer[] renderers = GSYS.obj_renderer[ren_obj_idx];
            if (renderers == null)
            {
                renderers = obj.GetComponentsInChildren<Renderer>();
            }
            for (i = renderers.Length, i--; i >= 0; i--)
            {
                for (j = renderers[i].materials.Length, j--; j >= 0; j--)
                {
                    renderers[i].materials[j].color = col;
                }
            }
        }
    }

    void g3d_col_set2(int gobj_idx, Color col, string ren_name)
    {
        g3d_col_set_sub2(GSYS.cobj_data_obj[gobj_idx], col, ren_name, gobj_idx);
    }

    void g3d_col_set_sub2(GameObject obj, Color col, string ren_name, int ren_obj_idx)
    {
        if (obj != null)
        {
            int i, j;
            Renderer[] renderers = GSYS.obj_renderer[ren_obj_idx];
            if (renderers == null)
            {
                renderers = obj.GetComponentsInChildren<Renderer>();
            }
            for (i = renderers.Length, i--; i >= 0; i--)
            {
                // Renderer.name is the name of its GameObject, so only parts with exactly that
                // name change.
                if (ren_name == renderers[i].name)
                {
                    for (j = renderers[i].materials.Length, j--; j >= 0; j--)
                    {
                        renderers[i].materials[j].color = col;
                    }
                }
            }
        }
    }



    //その遭遇相手のアニメーションを再生する
    void g3d_animation(GameObject gobj, float time, bool loop)
    {
        // Sets the playing time of the Animation's default clip; the object must have an Animation
        // component with a clip. With loop the time wraps: a 2.0-second clip at 5.0 plays at 1.0.
        // Without loop it is passed on as given.
        if (gobj != null)
        {
            if (loop)
            {
                time = (time % (gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].length));
            }
            gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].time = time;
        }
    }





    void M_animate2(int cobj_num)
    {
        // Frame count = start frame plus elapsed frames; with the stop flag set it holds at the
        // end frame. Example: st 10, tim 25, ed 30, stop 1 gives 30.
        int time = (cobj_ani_tim[cobj_num] + cobj_ani_st[cobj_num]);
        if ((cobj_ani_st[cobj_num] + cobj_ani_tim[cobj_num]) >= cobj_ani_ed[cobj_num] && cobj_ani_stop[cobj_num] != 0)
        {
            time = cobj_ani_ed[cobj_num];
        }
        M_animate2_sub(cobj_num, time, cobj_ani_loop_flg[cobj_num]);
    }

    void M_animate2_sub(int cobj_num, int time, bool loop)
    {

        // Frames become seconds at 30 per second: frame 30 is 1.0.
        float _time = ((float)time / 30);
        g3d_animation(GSYS.cobj_data_obj[cobj_num], _time, loop);
    }


    void draw3d_start_sub(int x, int y, int w, int h, float c_near, float c_far)
    {
        // Flushed before the camera is rebuilt, as draw3d_end flushes again before g2d_req_init,
        // so the 3D section sits between two flushes.
        req_flush(1);


        if (_disp_turn_flg)
        {
        }
        g3d_req_init(x, y, w, h, c_near, c_far);
    }

    void draw3d_start(int x, int y, int w, int h)
    {
        // The default 3D depth range runs from 2 to 1000 units in front of the camera.
        draw3d_start_sub(x, y, w, h, 2.0f, 1000f);
    }

    void draw3d_end(int layer_add = -1)
    {
        req_flush(1);
        g2d_req_init(1, layer_add);

        return;
    }



    Vector3 draw3d_camera_pos_get()
    {
        return gcam_cam.transform.position;
    }

    Quaternion draw3d_camera_rot_get()
    {
        return gcam_cam.transform.rotation;
    }

    // The battle camera (btl_cam_obj_res, on the centre battle_cam_rotate turns) where the battle's requests and the
    // effects put it (_cam, _rot, field_of_view: btl_chr_trans_req_chk, cam_set), shaken while an effect shakes it
    // (shake_cam_chk), under the effects' flashes.
    void btl_camera_draw(GameLib app)
    {
        if (app.btl_cam_obj_res == null)
        {
            return;
        }
        app.btl_cam_obj_res.transform.localPosition = shake_cam_chk(_cam);
        app.btl_cam_obj_res.transform.localRotation = _rot;
        app.btl_cam_obj_res.GetComponent<Camera>().fieldOfView = field_of_view;
        cam_flush_draw();
    }

    // The effects' flashes (star2.flash_chk: colour, count and time of each slot): the screen takes the colour on the
    // first 2 of every 4 frames until the count has been shown (the 2-frame step of shake_cam_chk).
    void cam_flush_draw()
    {
        for (int i = 0; i < 3; i++)
        {
            if (!cam_flush_flg[i])
            {
                continue;
            }
            // Bit 1 of the count is clear on frames 0-1, 4-5 and so on: a count of 3 shows the
            // colour on 6 of the 12 frames before the flag drops.
            if ((cam_flush_tim[i] & 2) == 0)
            {
                Color32 c = cam_flush_col[i];
                // The colour is packed as ARGB over the whole 960 by 640 screen.
                fillRectRGB(0, 0, 960, 640, (c.a << 24) | (c.r << 16) | (c.g << 8) | c.b, 0, 1);
            }
            cam_flush_tim[i]++;
            if (cam_flush_tim[i] >= cam_flush_num[i] * 4)
            {
                cam_flush_flg[i] = false;
            }
        }
    }

    Vector3 shake_cam_chk(Vector3 cam_vec)
    {
        if (cam_shake_flg)
        {
            // Each pattern lasts two calls over an eight-call cycle: 0 moves z by +0.1, 2 moves x
            // by +0.2 and z by -0.1, and 1 and 3 leave the position as given. Example: time 5
            // gives 2.
            int pat = (cam_shake_time / 2) & 0x03;

            if (pat == 0)
            {
                cam_vec.z += 0.1f;
            }
            else if (pat == 2)
            {
                cam_vec.x += 0.2f;
                cam_vec.z -= 0.1f;
            }
            cam_shake_time++;
        }

        else if (cam_shake_time2 != 0)
        {
            // The weaker shake runs only while the strong one is off; masking with 0x02 gives 0 or
            // 2, 0 nudges x and z by +0.01, and the count falls to 0 to end it.
            int pat = cam_shake_time2 & 0x02;

            if (pat == 0)
            {
                cam_vec.z += 0.01f;
                cam_vec.x += 0.01f;
            }
            else if (pat == 1)
            {
                cam_vec.x -= 0.01f;
                cam_vec.z -= 0.01f;
            }

            cam_shake_time2--;
        }

        // Vector3 is a value type, so the caller's vector is unchanged and only the returned one
        // carries the shake.
        return cam_vec;
    }


    void cam_aspect_chk()
    {

        float screen_aspect = ((float)screen_height) / ((float)screen_width);
        // The rectangle is reset to the full display first so pixelWidth and pixelHeight measure
        // the whole display.
        gcam_cam.rect = new Rect(0, 0, 1, 1);
        float disp_aspect = ((float)gcam_cam.pixelHeight) / ((float)gcam_cam.pixelWidth);
        float disp_type_size;

        // The view keeps the screen_width by screen_height shape, centred with bars at the sides
        // or top and bottom. Example: 960 by 640 on 1920 by 1080 gives 0.5625 / 0.6667 = 0.84375
        // wide, starting at 0.078.
        if (screen_aspect > disp_aspect)
        {
            disp_type_size = disp_aspect / screen_aspect;
            gcam_cam.rect = new Rect((1.0f - disp_type_size) * 0.5f, 0, disp_type_size, 1);
        }
        else
        {
            disp_type_size = screen_aspect / disp_aspect;
            gcam_cam.rect = new Rect(0, (1.0f - disp_type_size) * 0.5f, 1, disp_type_size);
            // Y軸基準
        }
    }

    void draw3d_camera2(Vector3 cam, Quaternion rot, Vector3 up, float fov)
    {



        // Shake is added to this camera's position each call; rot then sets the final orientation.
        gcam_cam.transform.position = shake_cam_chk(cam);
        gcam_cam.transform.up = up;

        gcam_cam.transform.rotation = rot;

        gcam_cam.fieldOfView = fov;


        cam_aspect_chk();
    }

    void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up)
    {

        gcam_cam.transform.position = cam;
        gcam_cam.transform.up = up;
        gcam_cam.transform.LookAt(look);

    }


    void draw3d_camera(Matrix4x4 mat)
    {

        // Once set, Unity keeps using this matrix instead of the camera's transform until
        // ResetWorldToCameraMatrix is called.
        gcam_cam.worldToCameraMatrix = mat;
    }



    /// <summary>
    /// The four M_post methods act on object slots of GSYS.cobj_data_obj and skip empty slots: a
    /// world position, a turn added to the current one in Euler degrees, an absolute rotation, and
    /// a local scale.
    /// </summary>
    void M_postTranslate2(int cobj_num, float x, float y, float z)
    {
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x, y, z);
        }
    }

    void M_postRotate2(int cobj_num, float x, float y, float z)
    {
        Vector3 vec = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.Rotate(vec);
        }
    }

    void M_postRotate(int cobj_num, float x, float y, float z)
    {
        Vector3 vec = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler(vec);
        }
    }


    void M_postScale(int cobj_num, float x, float y, float z)
    {
        Vector3 vec = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.localScale = vec;
        }
    }

    void keep_read_tex_name_reset()
    {
        // Fixed at 300 entries, so keep_read_tex_name must have at least 300.
        for (int i = 0; i < 300; i++)
        {
            keep_read_tex_name[i] = "";
        }
    }


    int hard_shadow_chk(int mode)
    {
        string ostype;
        int shadow_use_flg = 0;



        // Only mode 0 checks the device: it reads the OS and graphics device names and matches
        // them against the listed names; a match sets the result to 0, the value it starts with,
        // so every path returns 0.
        if (mode == 0)
        {
            ostype = SystemInfo.operatingSystem;

            if (ostype.Contains("OS 2"))
            {
                shadow_use_flg = 0;
            }

            ostype = SystemInfo.graphicsDeviceName;
            if (ostype.Contains("Tegra"))
            {
                shadow_use_flg = 0;
            }
            if ((ostype.Contains("Adreno (TM) 205")) || (ostype.Contains("Adreno (TM) 220")))
            {
                shadow_use_flg = 0;
            }
            if (ostype.Contains("PowerVR"))
            {
                shadow_use_flg = 0;
            }

        }
        return shadow_use_flg;
    }

    /*
     * 文字: フォント、色、描画
     */
    // Colour of the shadow that drawString_sub (GameLib overload) puts under a text with type bit 8.
    int shadow_col;
    // Shift_JIS (code page 932) for the game's byte strings, made ready by sjis_tbl_set.
    System.Text.Encoding sjis_enc;

    // Face 0 is the only font; size is the pixel size (font_size, 28 = the font's own size). Returns
    // the size before the call so it can be put back; 999 only reads it (gameSystem.NameEntry.cs).
    int setFont(int face, int size)
    {
        int old = font_size;

        // 999, 0 and negative sizes leave the font alone; fontHeight is refreshed only when the
        // size changes.
        if (size != 999 && size > 0)
        {
            font_size = size;
            gameLibWork.fontHeight = str_getHeight();
        }
        return old;
    }

    void setShadowColor(GameLib app, int rgb)
    {
        shadow_col = rgb;
    }

    // Outline (縁) colour; app.huti_col is saved and restored by its callers (gameSystem.MenuCommon.cs).
    void setHutiColor(GameLib app, int rgb)
    {
        app.huti_col = rgb;
    }

    int get_str_width(string str)
    {
        // A null string measures 0 instead of reaching str_getWidth.
        if (str == null) return 0;
        return str_getWidth(str);
    }

    void _drawString(string str, int x, int y)
    {
        drawString(str, x, y);
    }

    // drawString with the two extra arguments of drawString_sub(str, x, y, write_flg, moji_max):
    // at most moji_max characters (a negative count has no limit), drawn when write is nonzero.
    void drawString(string str, int x, int y, int moji_max, int write)
    {
        // A negative count becomes int.MaxValue (no limit); 0 draws nothing and returns x.
        drawString_sub(str, x, y, write != 0, moji_max < 0 ? int.MaxValue : moji_max);
    }

    // Text in the current colour. type bits (the callers pass 1, 5, 8 and 9): 1 centres the text on
    // x (draw_kazu_str_sub clears it after centring itself), 4 outlines it in app.huti_col, 8 puts a
    // shadow 2 pixels down and right in the setShadowColor colour.
    void drawString_sub(GameLib app, string str, int x, int y, int type)
    {
        Color bk;

        // Null or empty text draws nothing, not even its shadow.
        if (string.IsNullOrEmpty(str)) return;
        if ((type & 1) != 0)
        {
            x -= str_getWidth(str) / 2;
        }
        if ((type & 8) != 0)
        {
            // The shadow takes shadow_col but keeps the current alpha, so fading text fades its
            // shadow too; the colour is restored before the main text.
            bk = req_col2;
            setColor(shadow_col);
            req_col2.a = bk.a;
            drawString_sub(str, x + 2, y + 2, true, int.MaxValue);
            req_col2 = bk;
        }
        // Outline state is set only for this call and cleared after it, so later plain drawString
        // calls are not outlined; bold_type 1 is the value drawString_wt checks.
        bold_flg = (type & 4) != 0;
        bold_type = 1;
        bold_col = app.huti_col;
        drawString_sub(str, x, y, true, int.MaxValue);
        bold_flg = false;
    }

    // The label of a button registered under key (draw_button, draw_win_cur_area): while the key is
    // held but not newly pressed the label moves 3 pixels with its button, as draw_win_cur_area and
    // window_draw_key move the window. A key of 0 draws it in place.
    void drawString_sub_key(GameLib app, string str, int x, int y, int type, long key)
    {
        // Keys 1 to 63 fit the 64-bit masks. Example: key 5 tests bit 32, set in joy (held) and
        // clear in joyTrg (not pressed this frame).
        if (key > 0 && key < 64 && ((1L << (int)key) & app.joyTrg) == 0 && ((1L << (int)key) & app.joy) != 0)
        {
            x += 3;
            y += 3;
        }
        drawString_sub(app, str, x, y, type);
    }

    // Numbers as text for the message and shop strings. mode is the least number of digits (the
    // callers pass 1). small: ASCII digits; large: the full-width digits of num_str_large.
    string get_str_small_num(GameLib app, int num, int mode)
    {
        // The value is widened to long before Math.Abs, which throws for int.MinValue as an int.
        // Example: -7 with mode 3 gives "007" and then "-007"; a mode of 0 or less pads to one
        // digit.
        string str = System.Math.Abs((long)num).ToString().PadLeft(mode > 0 ? mode : 1, '0');

        return num < 0 ? "-" + str : str;
    }

    string get_str_large_num(GameLib app, int num, int mode)
    {
        string str = System.Math.Abs((long)num).ToString().PadLeft(mode > 0 ? mode : 1, '0');
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        if (num < 0) sb.Append(RENTALIN.TEXT.no104);	// the large minus sign (draw_kazu_str_sub kaigyo[1])
        foreach (char c in str)
        {
            // Each ASCII digit picks its full-width form by its value: 42 becomes num_str_large[4]
            // followed by num_str_large[2].
            sb.Append(num_str_large[c - '0']);
        }
        return sb.ToString();
    }

    // Shift_JIS conversion: .NET keeps code page 932 in the code-pages provider, which is registered
    // once here (game_sys_init) so the game's byte strings can be turned into text.
    void sjis_tbl_set()
    {
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        // GetEncoding(932) works only once the code-pages provider is registered, so the
        // registration line must come first.
        sjis_enc = System.Text.Encoding.GetEncoding(932);
    }
}
