/*
 * Sets up battle models and picks the actions of auto battle. Player characters and enemies are
 * each loaded into a GSYS.cobj_data_obj slot: the character number for players, 9 + no for
 * enemies, and KEY_DIR_7 / KEY_DIR_8 + chrNo * KEY_DIR_2 for weapons. Each then gets its
 * animators, textures, materials, shadow, position and fade. The Animator arrays are cached in
 * GSYS.obj_animator, and later steps and btl_atk_snd_flg_set read that cache, so a model must be
 * loaded before those run. auto_brain_set first finds a target, then draws actions until attack,
 * defend, a skill or an item is settled. It writes the result into GameLib through the *_dat_set
 * helpers and falls back to attack or defend on any exception.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Each character's row holds pairs: an even entry is compared with Animator.name, and the odd
    /// entry after it names the controller file loaded for that animator.
    /// </summary>
    private string[][] btl_chr_ani_file_tbl = System.Array.ConvertAll(new string[9][], _ => new string[0]);		// content not in the project; sized to the indexes read: characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs), pairs looped by Length
    /// <summary>
    /// Only the first of the three entries per image (img_no * 3) is read here, as an offset added
    /// to 128 into ModelNameList.
    /// </summary>
    private short[] emy_chr_img_tbl = new short[256 * 3];		// content not in the project; sized to the indexes read: three per enemy image 0..255 (emy_chr_img is a byte)
    /// <summary>
    /// Column 0 is the time of the first hit mark and column 1 of the second; -1 in column 1
    /// switches the second off. btl_atk_snd_flg_set divides both by the playback speed.
    /// </summary>
    private float[,] btl_atk_snd_req_tbl = new float[9, 2];		// content not in the project; sized to the indexes read: characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs), columns 0..1
    /// <summary>
    /// Item numbers tried in table order by the auto item choice; the first one held in
    /// have_item_list is used.
    /// </summary>
    private short[] revival_item_tbl = new short[0];		// content not in the project; sized to the indexes read: looped by Length
    /// <summary>
    /// Row 1 is used when the character equals scr_hensu[3459] or scr_hensu[3460] is 9999, and row
    /// 0 otherwise. The value is appended to the model name passed to fbx_data_read.
    /// </summary>
    public static int[,] btl_player_model_tbl = new int[2, 9];		// content not in the project; sized to the indexes read: rows 0..1, characters 0..8 (battle objects 0..8 precede the enemies at 9, gameSystem.BattleScene.cs)
    /// <summary>
    /// Matched against child object names in uno_parts_set; the index also picks a group of three
    /// texture slots, 148 + index * 3.
    /// </summary>
    public static readonly string[] uno_parts_tex_name = System.Array.ConvertAll(new string[1], _ => "");		// content not in the project; sized to the indexes read: index wep_fbx_idx / amr_fbx_idx values (0 in their plain form); empty strings

    /// <summary>
    /// Prepares the model of the character in battle slot idx. On a first load (btl_retry_flg 0)
    /// with read_mode other than 1, mode 0 reads the model and fits its controllers; read_mode 1
    /// only rereads the animators of the object already loaded. Weapons, part textures, materials
    /// and the round shadow follow. On a retry only animator speed and rotation are touched.
    /// read_mode other than 0 then places and colours the model.
    /// </summary>
    private void btl_chr_fbx_road_idx(GameLib app, int mode, int idx, int read_mode)
    {
        // A slot value of -1 means no character stands there; only the unload request at the end
        // runs.
        if (app.scr_hensu[269 + idx] != -1)
        {
            int chrNo = app.scr_hensu[269 + idx];
            if (app.btl_retry_flg == 0)
            {
                // With read_mode 1 the object is used without a null check, so it must already be
                // loaded.
                if (read_mode != 1)
                {
                    // Any mode other than 0 skips reading the model but still runs
                    // btl_animation_gobj_set below.
                    if (mode == 0)
                    {
                        // The three model choices follow. Character 4 with scr_hensu[121] == 1 has
                        // its own name pair in both branches. Example: chrNo 2 with
                        // scr_hensu[3459] == 2 reads no1791 + btl_player_model_tbl[1, 2].
                        if (chrNo == app.scr_hensu[3459] || app.scr_hensu[3460] == 9999)
                        {
                            if (app.scr_hensu[121] == 1 && chrNo == 4)
                                GSYS.fbx_data_read(chrNo, RENTALIN.TEXT.no1789, RENTALIN.TEXT.no1790);
                            else
                                GSYS.fbx_data_read(chrNo, RENTALIN.TEXT.no1791 + btl_player_model_tbl[1, chrNo], RENTALIN.TEXT.no1792);
                        }
                        else if (app.scr_hensu[121] == 1 && chrNo == 4)
                        {
                            GSYS.fbx_data_read(chrNo, RENTALIN.TEXT.no1793, RENTALIN.TEXT.no1794);
                        }
                        else
                        {
                            GSYS.fbx_data_read(chrNo, RENTALIN.TEXT.no1795 + btl_player_model_tbl[0, chrNo], RENTALIN.TEXT.no1796);
                        }

                        // fbx_data_read can leave the slot null; all fitting below is then
                        // skipped, though btl_animation_gobj_set still runs.
                        if (GSYS.cobj_data_obj[chrNo] != null)
                        {
                            GSYS.cobj_data_obj[chrNo].AddComponent<AnimatorUpdate>();
                            Animator[] animators = GSYS.cobj_data_obj[chrNo].GetComponentsInChildren<Animator>();
                            for (int i = 0; i < animators.Length; i++)
                            {
                                int fileIdx = 0;
                                // Steps by two over the name/controller pairs. When no name
                                // matches, fileIdx ends at Length and the test below fails.
                                for (; fileIdx < btl_chr_ani_file_tbl[chrNo].Length; fileIdx += 2)
                                {
                                    if (animators[i].name == btl_chr_ani_file_tbl[chrNo][fileIdx])
                                        break;
                                }
                                // An animator whose name is not in the table keeps its own
                                // controller but still gets the speed parameter.
                                if (fileIdx < btl_chr_ani_file_tbl[chrNo].Length)
                                {
                                    string path = RENTALIN.TEXT.no1797 + btl_chr_ani_file_tbl[chrNo][fileIdx + 1];
                                    // The asset bundle is preferred when one is loaded, otherwise
                                    // Resources.Load with the same path; the "as" casts leave the
                                    // controller null if the asset is of another type.
                                    if (GSYS.assetBundleResources != null)
                                        animators[i].runtimeAnimatorController = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(path) + RENTALIN.TEXT.no1798) as RuntimeAnimatorController;
                                    else
                                        animators[i].runtimeAnimatorController = Resources.Load(path) as RuntimeAnimatorController;
                                }
                                // Every path in this method sets this speed parameter to spd_base
                                // * ply_speed, so the model follows the current play speed from
                                // its load on.
                                animators[i].SetFloat(RENTALIN.TEXT.no1799, spd_base * ply_speed);
                            }
                            // Later steps here (culling mode) and btl_atk_snd_flg_set, which takes
                            // element 0, iterate this cached array.
                            GSYS.obj_animator[chrNo] = animators;
                            // Same test as the model row choice; mode 1 shows only the equipped
                            // parts and records them under slot idx.
                            if (chrNo == app.scr_hensu[3459] || app.scr_hensu[3460] == 9999)
                                uno_parts_set(app, idx, GSYS.cobj_data_obj[chrNo], 1);
                            Project3D.CharacterOptionSetting option = GSYS.cobj_data_obj[chrNo].GetComponent<Project3D.CharacterOptionSetting>();
                            if (option != null)
                                option.SetOption2();
                        }
                    }
                    btl_animation_gobj_set(chrNo);
                }
                else
                {
                    Animator[] animators = GSYS.cobj_data_obj[chrNo].GetComponentsInChildren<Animator>();
                    for (int i = 0; i < animators.Length; i++)
                        animators[i].SetFloat(RENTALIN.TEXT.no1804, spd_base * ply_speed);
                    GSYS.obj_animator[chrNo] = animators;
                    btl_animation_gobj_set(chrNo);
                }

                // Weapon index: an equipment value of 100 or more that fits wep_fbx_idx is used
                // minus 100; otherwise the character's base item minus 100, and character 4 stays
                // at 0. Example: scr_hensu[516] == 105 for chrNo 2 gives wepIdx 5.
                int wepIdx = 0;
                if (app.scr_hensu[514 + chrNo] >= 100 && app.scr_hensu[514 + chrNo] - 100 < wep_fbx_idx.Length)
                    wepIdx = app.scr_hensu[514 + chrNo] - 100;
                else if (chrNo != 4)
                    wepIdx = item_base_tbl[9 + chrNo] - 100;

                // Characters 1 and 4 get no weapon object; character 2 uses its own name pair and
                // the others share one. The object goes to slot KEY_DIR_7 + chrNo * KEY_DIR_2 and
                // is parented to the character.
                switch (chrNo)
                {
                    case 1:
                    case 4:
                        break;
                    default:
                        if (chrNo == 2)
                            GSYS.fbx_data_read(KEY_DIR_7 + chrNo * KEY_DIR_2, RENTALIN.TEXT.no1807 + wep_fbx_idx[wepIdx] % 10 + RENTALIN.TEXT.no1808 + wep_fbx_idx[wepIdx] / 10, RENTALIN.TEXT.no1809);
                        else
                            GSYS.fbx_data_read(KEY_DIR_7 + chrNo * KEY_DIR_2, RENTALIN.TEXT.no1810 + wep_fbx_idx[wepIdx] % 10 + RENTALIN.TEXT.no1811 + wep_fbx_idx[wepIdx] / 10, RENTALIN.TEXT.no1812);
                        GSYS.obj_parent_set(chrNo, KEY_DIR_7 + chrNo * KEY_DIR_2, RENTALIN.TEXT.no1813);
                        break;
                }

                // Character 0 gets a second weapon object in the KEY_DIR_8 slot, built from the
                // same digits and shrunk to 0.01 of its size.
                if (chrNo == 0)
                {
                    GSYS.fbx_data_read(KEY_DIR_8 + chrNo * KEY_DIR_2, RENTALIN.TEXT.no1814 + wep_fbx_idx[wepIdx] % 10 + RENTALIN.TEXT.no1815 + wep_fbx_idx[wepIdx] / 10 + RENTALIN.TEXT.no1816, RENTALIN.TEXT.no1817);
                    GSYS.obj_parent_set(chrNo, KEY_DIR_8 + chrNo * KEY_DIR_2, RENTALIN.TEXT.no1818);
                    if (GSYS.cobj_data_obj[KEY_DIR_8 + chrNo * KEY_DIR_2] != null)
                        GSYS.cobj_data_obj[KEY_DIR_8 + chrNo * KEY_DIR_2].transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                }

                // The swap texture goes to slot 138 + chrNo and is looked up by the raw equipment
                // value minus 100, which is not clamped like wepIdx; nothing is made when the
                // table entry is 0 or less.
                if (app.scr_hensu[514 + chrNo] >= 100 && wep_tex_chg_tbl[app.scr_hensu[514 + chrNo] - 100] > 0)
                {
                    makeTexture_png(138 + chrNo, RENTALIN.TEXT.no1819 + wep_fbx_idx[wepIdx] % 10 + RENTALIN.TEXT.no1820 + wep_fbx_idx[wepIdx] / 10 + RENTALIN.TEXT.no1821 + wep_tex_chg_tbl[app.scr_hensu[514 + chrNo] - 100], 1);
                }

                // Each part index owns three texture slots (weapon, armour, second armour at
                // 148/149/150 + part * 3). Example: part 1 uses 151, 152 and 153.
                if (chrNo == app.scr_hensu[3459] || app.scr_hensu[3460] == 9999)
                {
                    if (app.scr_hensu[515] >= 100)
                    {
                        int partIdx = wep_fbx_idx[app.scr_hensu[515] - 100];
                        makeTexture_png(148 + partIdx * 3, RENTALIN.TEXT.no1822 + uno_parts_tex_name[partIdx] + wep_tex_chg_tbl[app.scr_hensu[515] - 100], 1);
                    }
                    if (app.scr_hensu[523] >= 220)
                    {
                        int partIdx = amr_fbx_idx[app.scr_hensu[523] - 220];
                        makeTexture_png(149 + partIdx * 3, RENTALIN.TEXT.no1823 + uno_parts_tex_name[partIdx] + amr_tex_chg_tbl[app.scr_hensu[523] - 220], 1);
                    }
                    if (app.scr_hensu[3393] >= 220)
                    {
                        int partIdx = amr_fbx_idx[app.scr_hensu[3393] - 220];
                        makeTexture_png(150 + partIdx * 3, RENTALIN.TEXT.no1824 + uno_parts_tex_name[partIdx] + amr_tex_chg_tbl[app.scr_hensu[3393] - 220], 1);
                    }
                }

                GSYS.set_material(chrNo, -2, 0, 1, mode);
                // The round shadow is only used when shadow_use_flg is off; the character's shadow
                // object is slot 132 + chrNo.
                if (!app.shadow_use_flg)
                    btl_obj_marukage_set(chrNo, 132 + chrNo, 1f);
            }
            else
            {
                // A retry keeps the objects already loaded and only renews the animator speed and
                // cache.
                if (GSYS.cobj_data_obj[chrNo] != null)
                {
                    Animator[] animators = GSYS.cobj_data_obj[chrNo].GetComponentsInChildren<Animator>();
                    for (int i = 0; i < animators.Length; i++)
                        animators[i].SetFloat(RENTALIN.TEXT.no1840, spd_base * ply_speed);
                    GSYS.obj_animator[chrNo] = animators;
                    GSYS.cobj_data_obj[chrNo].transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
                }
            }

            // read_mode 0 ends here, leaving position and colour to later calls.
            if (read_mode != 0)
            {
                if (mode == 0)
                {
                    // Slots below 4 are shifted along by btl_chr_pos[idx] * 0.4; higher slots
                    // stand at 0.
                    if (idx < 4)
                        btl_chr_pos_reset(app, idx, 0, app.btl_chr_pos[idx] * 0.4f, 1f, 1f, 1f);
                    else
                        btl_chr_pos_reset(app, idx, 0, 0f, 1f, 1f, 1f);
                    // Resets colour to white at alpha 1, using the mode 6 of g3d_col_set_chr.
                    g3d_col_set_chr(app, idx, 1f, 1f, 1f, 1f, 6);

                    // For slots 4 and up the object is passed to g3d_del_req. Its animators are
                    // set to AlwaysAnimate so that Unity keeps updating them even when they are
                    // not on screen.
                    if (idx >= 4)
                    {
                        if (GSYS.cobj_data_obj[chrNo] != null)
                        {
                            g3d_del_req(GSYS.cobj_data_obj[chrNo]);
                            foreach (Animator animator in GSYS.obj_animator[chrNo])
                                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                        }
                    }
                    else
                    {
                        app.btl_chr_alpha_now[idx] = 1f;
                        // On a retry the character's running animations are stopped first.
                        if (app.btl_retry_flg != 0 && GSYS.cobj_data_obj[chrNo] != null)
                            chr_btl_animation_all_stop(app, chrNo, -1);
                        if (GSYS.cobj_data_obj[chrNo] != null)
                        {
                            foreach (Animator animator in GSYS.obj_animator[chrNo])
                                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                            // The renderer cache includes inactive children (true), so parts shown
                            // later are faded too.
                            GSYS.obj_renderer[chrNo] = GSYS.cobj_data_obj[chrNo].GetComponentsInChildren<Renderer>(true);
                            Renderer[] renderers = GSYS.obj_renderer[chrNo];
                            for (int i = 0; i < renderers.Length; i++)
                            {
                                for (int j = 0; j < renderers[i].materials.Length; j++)
                                {
                                    // Every material that has the named colour gets alpha 0 and
                                    // keeps its RGB.
                                    if (renderers[i].materials[j].HasProperty(RENTALIN.TEXT.no1844))
                                    {
                                        Color color = renderers[i].materials[j].GetColor(RENTALIN.TEXT.no1845);
                                        color.a = 0f;
                                        renderers[i].materials[j].SetColor(RENTALIN.TEXT.no1846, color);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Other modes restore the stored colour and current alpha of the battler, with
                    // mode 2.
                    g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], app.btl_chr_alpha_now[idx], 2);
                }
            }
        }
        // Set on every call, including one for an empty slot.
        GSYS.res_unload_req_flg = 1;
    }

    /// <summary>
    /// Sets the playback speed of every ParticleSystem under the eight status effect objects to
    /// ply_speed, so effects already running follow a speed change.
    /// </summary>
    private void btl_jyou_efe_speed_reset(GameLib app)
    {
        for (int i = 0; i < 8; i++)
        {
            // Empty effect slots are skipped.
            if (app.btl_efe_obj_id_ijou[i] != null)
            {
                Transform[] transforms = app.btl_efe_obj_id_ijou[i].GetComponentsInChildren<Transform>();
                for (int j = 0; j < transforms.Length; j++)
                {
                    // The component is looked up by name string; children without one return null
                    // and are passed over.
                    ParticleSystem particle = (ParticleSystem)transforms[j].gameObject.GetComponent(RENTALIN.TEXT.no1847);
                    if (particle != null)
                        particle.playbackSpeed = ply_speed;
                }
            }
        }
    }

    // The model of enemy battler idx standing at area (5 up; btl_mon_fbx_road places by emy_pos_get's
    // count from 0, as btl_fbx_tex_reset places with area - 5): btl_mon_fbx_road loads monster btl_emy_no with
    // the colour in the low byte of its monster data flags (monster_dat_tbl[..][KEY_DIR_7]; bit 256 is
    // another flag, gameSystem.Monsters.cs).
    private void btl_emy_model_set(GameLib app, int idx, int area, int flg)
    {
        // no is the enemy's index counted from the first enemy battler. Example: btl_ply_max 3 and
        // idx 5 give no 2, which is object slot 11.
        int no = idx - app.btl_ply_max;
        // Only the low byte of flg is the colour: flg 0x105 passes 5. Area 5 becomes position 0.
        btl_mon_fbx_road(app, app.btl_emy_no[no], flg & 0xff, no, area - 5);
    }

    // The round shadow (BT_CHR1_KAGE_OBJ, object slot kage) laid under battle object chr at its feet,
    // scaled by size; g3d_col_set_chr fades and hides it with the character.
    private void btl_obj_marukage_set(int chr, int kage, float size)
    {
        GameObject obj = GSYS.cobj_data_obj[chr];
        GameObject shadow = GSYS.cobj_data_obj[kage];
        // If either object is missing nothing is changed.
        if (obj == null || shadow == null)
            return;
        // Parenting first makes the local reset below put the shadow at the character's origin,
        // and it then moves with the character.
        shadow.transform.parent = obj.transform;
        shadow.transform.localPosition = Vector3.zero;
        shadow.transform.localRotation = Quaternion.identity;
        shadow.transform.localScale = new Vector3(size, size, size);
        shadow.SetActive(true);
    }

    // Layer the battle objects of battler idx are drawn in: the layer of the current request
    // (cam_layer), where the battle camera set up by the caller draws.
    private int get_btl_obj_layer(GameLib app, int idx, int mode)
    {
        // idx and mode do not affect the result.
        return cam_layer;
    }

    // The uno character's model shows the parts it wears: each child named after a part
    // (uno_parts_tex_name) is shown only for the equipped weapon (scr_hensu[515]) and armours
    // (scr_hensu[523], [3393]), as gameSystem.BattleModels.cs picks their textures. In battle (slot idx) the
    // shown parts are kept in btl_chr_uno_obj for uno_obj_reset; the field passes -1.
    private void uno_parts_set(GameLib app, int idx, GameObject model, int mode = 0)
    {
        // One entry each for weapon, armour and second armour; -1 stays when nothing is equipped
        // there and matches no part, since IndexOf returns 0 or more for a named part.
        int[] parts = { -1, -1, -1 };
        int n = 0;

        if (model == null || uno_parts_tex_name == null)
            return;
        if (app.scr_hensu[515] >= 100)
            parts[0] = wep_fbx_idx[app.scr_hensu[515] - 100];
        if (app.scr_hensu[523] >= 220)
            parts[1] = amr_fbx_idx[app.scr_hensu[523] - 220];
        if (app.scr_hensu[3393] >= 220)
            parts[2] = amr_fbx_idx[app.scr_hensu[3393] - 220];
        // Inactive children are included, so a hidden part can be shown again on a later call.
        foreach (Transform tr in model.GetComponentsInChildren<Transform>(true))
        {
            // Children whose names are not in the table are left as they are.
            int part = Array.IndexOf(uno_parts_tex_name, tr.gameObject.name);
            if (part < 0)
                continue;
            // A part is shown when any of the three equipped indices equals it. Example: weapon
            // value 105 shows the part wep_fbx_idx[5].
            bool show = Array.IndexOf(parts, part) >= 0;
            tr.gameObject.SetActive(show);
            // Shown parts are recorded only while a column is free and idx is not negative; any
            // further parts are shown but not recorded.
            if (show && idx >= 0 && n < app.btl_chr_uno_obj.GetLength(1))
                app.btl_chr_uno_obj[idx, n++] = tr.gameObject;
        }
    }

    /// <summary>
    /// Loads or refreshes enemy no in object slot 9 + no. pos -1 reuses the loaded object, places
    /// nothing and uses material mode 1. Images below 999 get colour textures and materials; images
    /// from 999 only get the model and animators, at 1 * ply_speed without spd_base.
    /// </summary>
    private void btl_mon_fbx_road(GameLib app, int img_no, int col, int no, int pos)
    {
        // Base texture slots: the i-th texture of a colour goes to texIdxTbl[i] + no, so at most
        // five textures per colour. Example: no 1, i 1 gives slot 115.
        int[] texIdxTbl = new int[] { 108, 114, KEY_ALL_WORK_IDX, 126, 132 };
        int materialMode = 0;
        if (pos == -1 || GSYS.btl_release_tex_flg2)
            materialMode = 1;

        if (img_no < 999)
        {
            if (pos != -1)
            {
                // The model name comes from ModelNameList at 128 plus the first table entry of the
                // image.
                GSYS.fbx_data_read(9 + no, RENTALIN.TEXT.no1848 + ModelNameList[128 + emy_chr_img_tbl[img_no * 3]], RENTALIN.TEXT.no1849);
                if (GSYS.cobj_data_obj[9 + no] != null)
                    GSYS.cobj_data_obj[9 + no].AddComponent<AnimatorUpdate>();
            }
            if (GSYS.cobj_data_obj[9 + no] != null)
            {
                Animator[] animators = GSYS.cobj_data_obj[9 + no].GetComponentsInChildren<Animator>();
                for (int i = 0; i < animators.Length; i++)
                {
                    animators[i].SetFloat(RENTALIN.TEXT.no1854, spd_base * ply_speed);
                    // State hash 0 keeps the current state and only moves its time, to srnd %
                    // KEY_DIR_16 / 30 seconds, so enemies of one model do not start in step.
                    animators[i].PlayInFixedTime(0, -1, srnd(app) % KEY_DIR_16 / 30f);
                }
                GSYS.obj_animator[9 + no] = animators;
                Project3D.CharacterOptionSetting option = GSYS.cobj_data_obj[9 + no].GetComponent<Project3D.CharacterOptionSetting>();
                if (option != null)
                    option.SetOption2();

                // An image with no colour rows gets neither textures nor set_material. A colour
                // past the end falls back to 0: col 3 with two rows uses row 0.
                int colMax = btl_mon_tex_tbl[img_no].Length;
                if (colMax > 0)
                {
                    if (col >= colMax)
                        col = 0;
                    for (int i = 0; i < btl_mon_tex_tbl[img_no][col].Length; i++)
                        makeTexture_png(texIdxTbl[i] + no, RENTALIN.TEXT.no1855 + btl_mon_tex_tbl[img_no][col][i], 1);
                    // The material index is -(2 + no): enemy 0 uses -2 and enemy 1 uses -3.
                    GSYS.set_material(9 + no, -(2 + no), 0, 1, materialMode);
                }
            }
        }
        else if (pos != -1)
        {
            GSYS.fbx_data_read(9 + no, RENTALIN.TEXT.no1862 + ModelNameList[128 + emy_chr_img_tbl[img_no * 3]], RENTALIN.TEXT.no1863);
            if (GSYS.cobj_data_obj[9 + no] != null)
            {
                Animator[] animators = GSYS.cobj_data_obj[9 + no].GetComponentsInChildren<Animator>();
                for (int i = 0; i < animators.Length; i++)
                {
                    animators[i].SetFloat(RENTALIN.TEXT.no1864, 1f * ply_speed);
                    animators[i].PlayInFixedTime(0, -1, srnd(app) % KEY_DIR_16 / 30f);
                }
                GSYS.obj_animator[9 + no] = animators;
            }
        }

        // Placement: emyIdx turns no back into a battler index. Columns 0–2 of emy_pos_get are the
        // translation, 3–5 the rotation, and the scale comes from btl_chr_scale.
        if (pos >= 0)
        {
            int emyIdx = no + app.btl_ply_max;
            cobj_ani_type[9 + no] = 0;
            M_postTranslate2(9 + no, emy_pos_get(app, emyIdx, pos, 0), emy_pos_get(app, emyIdx, pos, 1), emy_pos_get(app, emyIdx, pos, 2));
            M_postRotate2(9 + no, emy_pos_get(app, emyIdx, pos, 3), emy_pos_get(app, emyIdx, pos, 4), emy_pos_get(app, emyIdx, pos, 5));
            M_postScale(9 + no, app.btl_chr_scale[emyIdx, 0], app.btl_chr_scale[emyIdx, 1], app.btl_chr_scale[emyIdx, 2]);
            // The renderer cache includes inactive children. One named colour is set fully opaque
            // and another fully transparent on every material that has it.
            if (GSYS.cobj_data_obj[9 + no] != null)
            {
                foreach (Animator animator in GSYS.obj_animator[9 + no])
                    animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                GSYS.obj_renderer[9 + no] = GSYS.cobj_data_obj[9 + no].GetComponentsInChildren<Renderer>(true);
                Renderer[] renderers = GSYS.obj_renderer[9 + no];
                for (int i = 0; i < renderers.Length; i++)
                {
                    for (int j = 0; j < renderers[i].materials.Length; j++)
                    {
                        if (renderers[i].materials[j].HasProperty(RENTALIN.TEXT.no1876))
                        {
                            Color color = renderers[i].materials[j].GetColor(RENTALIN.TEXT.no1877);
                            color.a = 1f;
                            renderers[i].materials[j].SetColor(RENTALIN.TEXT.no1878, color);
                        }
                        if (renderers[i].materials[j].HasProperty(RENTALIN.TEXT.no1879))
                        {
                            Color color = renderers[i].materials[j].GetColor(RENTALIN.TEXT.no1880);
                            color.a = 0f;
                            renderers[i].materials[j].SetColor(RENTALIN.TEXT.no1881, color);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing; a call has no effect.
    /// </summary>
    private void obj_size_set(GameLib app)
    {
    }

    /// <summary>
    /// Returns eani_idx unchanged; app and eidx do not affect it.
    /// </summary>
    private int btl_emy_ani_idx_chk(GameLib app, int eidx, int eani_idx)
    {
        return eani_idx;
    }

    /// <summary>
    /// Does nothing; a call has no effect.
    /// </summary>
    private void btl_emy_ani_ctrl(GameLib app, int emy_idx, int type)
    {
    }

    /// <summary>
    /// Passes each loaded object of slots 0–3 to g3d_del_req; empty slots are skipped.
    /// </summary>
    private void btl_chr_obj_layer_reset()
    {
        for (int i = 0; i < 4; i++)
        {
            if (GSYS.cobj_data_obj[i] != null)
                g3d_del_req(GSYS.cobj_data_obj[i]);
        }
    }

    /// <summary>
    /// Does nothing; a call has no effect.
    /// </summary>
    private void btl_chr_ani_ctrl(GameLib app, int cha, int mode)
    {
    }

    /// <summary>
    /// Raises the two hit marks of an attack once its animation has run long enough. The elapsed
    /// time (normalizedTime * length, in seconds) of the character's first animator is compared
    /// with the table times divided by the speed. Auto battle uses speed 2 in place of ply_speed.
    /// Example: a table time of 0.6 at speed 2 fires at 0.3 s. Each mark is raised once, while its
    /// _chk flag stays set.
    /// </summary>
    private void btl_atk_snd_flg_set(GameLib app, int idx)
    {
        float speed = 1f * ply_speed;
        if (app.btl_auto_flg)
            speed = 2f;
        // Needs the slot's character to have at least one cached animator.
        int chrNo = app.scr_hensu[269 + idx];
        // Uses the elapsed time of the first animator's layer-0 state.
        Animator animator = GSYS.obj_animator[chrNo][0];
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        float length = stateInfo.normalizedTime * stateInfo.length;
        // The second mark is checked only when its table time is not -1.
        if (btl_atk_snd_req_tbl[chrNo, 1] != -1f && !app.atk_hit_draw_flg_chk2 && length >= btl_atk_snd_req_tbl[chrNo, 1] / speed)
        {
            app.atk_hit_draw_flg_chk2 = app.atk_hit_draw_flg2 = true;
        }
        if (!app.atk_hit_draw_flg_chk && length >= btl_atk_snd_req_tbl[chrNo, 0] / speed)
        {
            app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg = true;
        }
    }

    /// <summary>
    /// Chooses the auto battle action of the character in slot chr_idx. It finds a first enemy
    /// target, then loops: it draws an action from job_brain_tbl and tries it (0 attack, 6 defend,
    /// 1–3 skills, 5 items). A failed skill or item falls back to a random attack or defend, or to
    /// another draw. Any exception ends in a defend or a normal attack.
    /// </summary>
    private void auto_brain_set(GameLib app, int chr_idx)
    {
        int skillType = 4;
        int chrNo = app.scr_hensu[269 + chr_idx];
        app.skillIdxSta = 0;
        app.k_skl_idx = 0;
        int action = -1;
        btl_target_reset(app);
        int emySlot = 5;
        short target = -1;
        try
        {
            int zokuMask = -1;
            // Fills use_zoku_tbl with the skill groups this character can use in battle (mode 2).
            use_zoku_set(app, chrNo, 2);
            for (int i = 0; i < app.use_zoku_max; i++)
                zokuMask |= 1 << app.use_zoku_tbl[i];

            // Scans enemy areas 5 to 9 for the first one that is filled. If all are empty,
            // btl_ply_max (the first enemy battler) is used. Example: areas 5 and 6 empty and 7
            // filled give the enemy in 7.
            do
            {
                target = (short)area_emy_idx_get(app, emySlot);
                emySlot++;
                if (emySlot > 9 && target == -1)
                {
                    target = app.btl_ply_max;
                    break;
                }
            } while (target == -1);
            // The first target is kept in the local copy, which restores Attack_Target before each
            // fallback below.
            target = app.Attack_Target = target_reset(app, target, 0);

            // Left only by the break after the switch, once an action other than -1 remains;
            // otherwise a new draw follows.
            while (true)
            {
                bool preset = false;
                // If the previous turns strayed from the action in column 1 of job_brain_tbl
                // (counter above 0) and scr_hensu[1013 + chrNo] is 0 or 6, that action is taken
                // directly and the counter cleared. Skills 1–3 become an attack under bit 33554432
                // of btl_chr_flg2 or the scr_flg[142] test. Example: values 1 and 2 give 1 * 3 + 2
                // == 5.
                if (!app.bcombo_ply_flg && (app.scr_hensu[1013 + chrNo] == 0 || app.scr_hensu[1013 + chrNo] == 6) && app.auto_brain_hosei_chk[chr_idx] > 0)
                {
                    action = app.job_brain_tbl[chrNo, 1];
                    app.auto_brain_hosei_chk[chr_idx] = 0;
                    if ((action == 1 || action == 2 || action == 3)
                        && ((app.btl_chr_flg2[chr_idx] & 33554432) != 0 || (app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 5)))
                    {
                        action = 0;
                    }
                    preset = true;
                }

                if (!preset)
                {
                    // Weighted draw over the seven (rate, action) pairs, in table order, where the
                    // first hit wins. rate grows by (rate + 9) / 10, the rate in tens rounded up,
                    // times the sakusen value. Example: rate 35 and value 2 give 35 + 4 * 2 = 43,
                    // so a roll of 1..100 hits on 1..42. A skill blocked by the scr_flg[142] test
                    // is dropped and the scan goes on.
                    while (action == -1)
                    {
                        for (int i = 0; i < 7; i++)
                        {
                            int rate = app.job_brain_tbl[chrNo, i * 2];
                            int brainAction = app.job_brain_tbl[chrNo, i * 2 + 1];
                            rate += (rate + 9) / 10 * sakusen_num_chg_get(app, brainAction, 4, chr_idx);
                            if (srnd(app) % 100 + 1 < rate)
                            {
                                action = brainAction;
                                if ((action == 1 || action == 2 || action == 3)
                                    && app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 5)
                                {
                                    action = -1;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // Bit 33554432 of btl_chr_flg2 forces an attack over any choice. scr_hensu[1013 +
                // chrNo] of 4 or 10 turns an attack into a defend.
                if ((app.btl_chr_flg2[chr_idx] & 33554432) != 0)
                {
                    action = 0;
                }
                else if (app.scr_hensu[1013 + chrNo] == 4 || app.scr_hensu[1013 + chrNo] == 10)
                {
                    if (action == 0)
                        action = 6;
                }

                if (action != -1)
                {
                    app.have_item_list_max = 0;
                    app.itemIdx = app.itemIdxSta = 0;
                    bool forceAttack = false;
                    int tag;
                    switch (action)
                    {
                        // Normal attack: the target is recomputed from selUse among the enemies
                        // and then adjusted by nor_atk_tag_set for the acting battler.
                        case 0:
                            btl_attack_dat_set(app);
                            btl_target_reset(app);
                            fast_tag_set(app, 1);
                            app.Attack_Target = target_reset(app, app.selUse + app.btl_ply_max, 0);
                            app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.Attack_Target);
                            break;

                        // Defend also charges the gauge by 10 and moves the battle phase to 5.
                        case 6:
                            def_action_set(app);
                            ply_charge(app, app.btl_act_que_tbl[0], 10);
                            app.btl_pha = 5;
                            break;

                        // Healing skills, tried in order. First an ally below the KEY_DIR_16 level
                        // gets the best healing skill. Next, an ally found at level 0 gets list
                        // entry 999. Next, any status ailment takes itemIdx as the skill.
                        // Otherwise an ally below the sakusen threshold gets the best healing
                        // skill, and last a target of skill_all_up_kouka_tag_chk takes itemIdx. A
                        // success breaks with action 2 kept.
                        case 2:
                            app.have_item_list_max = 0;
                            use_skill_list_set(app, zokuMask, chrNo, skillType);
                            // Any of these status or flag bits on the acting battler empties the
                            // list, so no skill is chosen.
                            if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 1081344) != 0 || (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1107298560) != 0)
                                app.have_item_list_max = 0;
                            if (app.have_item_list_max != 0)
                            {
                                have_skill_list_data_get(app, 10, 11);
                                if (app.bh_item_list_max != 0)
                                {
                                    app.skillIdxSta = -1;
                                    app.k_skl_idx = -1;
                                    int skill = -1;

                                    tag = hp_down_chr_get(app, KEY_DIR_16, -1);
                                    if (tag != -1)
                                    {
                                        sakusen_num_chg_get(app, 0, 3, chr_idx);
                                        skill = best_heel_skill_get(app, tag, 0, chr_idx);
                                        if (skill != -1)
                                            target = app.Attack_Target = (short)tag;
                                    }
                                    if (skill == -1)
                                    {
                                        tag = hp_down_chr_get(app, 0, -1);
                                        if (tag != -1)
                                        {
                                            skill = have_item_list_idx_get(app, 999);
                                            if (skill == -1)
                                                skill = have_item_list_idx_get(app, 999);
                                            if (skill != -1)
                                                target = app.Attack_Target = (short)tag;
                                        }
                                    }
                                    if (skill == -1)
                                    {
                                        if (stat_abnormal_chr_get(app, 1) != -1)
                                        {
                                            skill = app.itemIdx;
                                        }
                                        else
                                        {
                                            tag = hp_down_chr_get(app, sakusen_num_chg_get(app, 0, 1, chr_idx), -1);
                                            if (tag != -1)
                                            {
                                                skill = best_heel_skill_get(app, tag, 0, chr_idx);
                                                if (skill != -1)
                                                    target = app.Attack_Target = (short)tag;
                                            }
                                            if (skill == -1)
                                            {
                                                tag = skill_all_up_kouka_tag_chk(app, 0);
                                                if (tag != -1)
                                                {
                                                    target = app.Attack_Target = (short)tag;
                                                    skill = app.itemIdx;
                                                }
                                            }
                                        }
                                    }

                                    if (skill != -1)
                                    {
                                        app.k_skl_idx = app.have_item_list[skill];
                                        app.skillIdxSta = app.have_item_list[skill];
                                        // The skill is used only when koudou_ply_chk accepts it.
                                        // During a combo only the skill indexes are set, with no
                                        // target or use data, but action 2 is still kept.
                                        if (koudou_ply_chk(app, action, app.Attack_Target, chr_idx) != 0)
                                        {
                                            if (!app.bcombo_ply_flg)
                                            {
                                                app.selUse = app.Attack_Target;
                                                btl_target_set(app, app.Attack_Target);
                                                btl_skill_use_dat_set(app, skill, app.Attack_Target);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            // Reached only without a chosen skill: the indexes are cleared and
                            // action -1 sends control to the fallback below.
                            app.k_skl_idx = 0;
                            app.skillIdxSta = 0;
                            action = -1;
                            break;

                        case 1:
                        case 3:
                            // Both skill actions list with skill type 4; they differ only in the
                            // group mask passed.
                            if (action == 1)
                            {
                                app.have_item_list_max = 0;
                                use_skill_list_set(app, zokuMask, chrNo, skillType);
                            }
                            else
                            {
                                app.have_item_list_max = 0;
                                use_skill_list_set(app, -1, chrNo, 4);
                            }
                            if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 1081344) != 0 || (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1107298560) != 0)
                                app.have_item_list_max = 0;
                            if (app.have_item_list_max != 0)
                            {
                                int waitTime = 6;
                                bool useBest = false;
                                // The best-skill list is used when scr_hensu[1013 + chrNo] is 4,
                                // or outside a combo when the character waited 6 turns or is on
                                // turn 1, is not escaping, and a roll of 0..99 is below 60.
                                // Example: 6 turns waited and a roll of 30 take the best list and
                                // reset the wait.
                                if (!app.bcombo_ply_flg && ((app.brain_action_time[chr_idx] >= waitTime || app.btl_chr_turn[chr_idx] == 1) && (!app.btl_esc_flg && srnd(app) % 100 < 60)) || app.scr_hensu[1013 + chrNo] == 4)
                                {
                                    have_skill_list_data_get_sub(app, action, 0, chr_idx);
                                    app.brain_action_time[chr_idx] = 0;
                                    useBest = true;
                                }
                                else
                                {
                                    have_skill_list_data_get_sub(app, action, 1, chr_idx);
                                }
                                if (app.bh_item_list_max != 0)
                                {
                                    app.k_skl_idx = -1;
                                    app.skillIdxSta = -1;
                                    int sakusenNum = sakusen_num_chg_get(app, 0, 2, chr_idx);
                                    chk_use_auto_skill(app, sakusenNum, chr_idx, useBest, action);
                                    // chk_use_auto_skill leaves skillIdxSta at -1 when no entry
                                    // was taken; otherwise action stays and the switch is left.
                                    if (app.skillIdxSta != -1)
                                        break;
                                }
                                else if (app.scr_hensu[1013 + chrNo] != 3 && app.scr_hensu[1013 + chrNo] != 9)
                                {
                                    // With no usable skill the fallback must attack, except when
                                    // scr_hensu[1013 + chrNo] is 3 or 9.
                                    forceAttack = true;
                                }
                            }
                            else if (app.scr_hensu[1013 + chrNo] != 3 && app.scr_hensu[1013 + chrNo] != 9)
                            {
                                forceAttack = true;
                            }
                            app.k_skl_idx = 0;
                            app.skillIdxSta = 0;
                            action = -1;
                            break;

                        // Items, tried in order. A low-HP ally gets the best healing item. Any
                        // status ailment ends the search with no item. An ally below the
                        // KEY_DIR_ANA_ALL SP level gets an SP item, and an ally below the sakusen
                        // HP threshold a healing item. An ally at level 0 gets the first held
                        // revival item, and after enough waiting a support item is tried.
                        case 5:
                            app.have_item_list_max = 0;
                            btl_item_list_set(app, 100, 1, KEY_DIR_19);
                            app.itemIdx = -1;
                            if (app.have_item_list_max != 0)
                            {
                                // The do/while(false) lets each success break straight to the use
                                // step.
                                do
                                {
                                    tag = hp_down_chr_get(app, KEY_DIR_16, -1);
                                    if (tag != -1)
                                    {
                                        app.itemIdx = best_heel_item_get(app, tag, 0);
                                        if (app.itemIdx != -1)
                                        {
                                            target = app.Attack_Target = (short)tag;
                                            break;
                                        }
                                    }
                                    if (stat_abnormal_chr_get(app, 0) != -1)
                                        break;
                                    tag = sp_down_chr_get(app, KEY_DIR_ANA_ALL, -1);
                                    if (tag != -1)
                                    {
                                        app.itemIdx = best_heel_item_get(app, tag, 1);
                                        if (app.itemIdx != -1)
                                        {
                                            target = app.Attack_Target = (short)tag;
                                            break;
                                        }
                                    }
                                    tag = hp_down_chr_get(app, sakusen_num_chg_get(app, 0, 1, chr_idx), -1);
                                    if (tag != -1)
                                    {
                                        app.itemIdx = best_heel_item_get(app, tag, 0);
                                        if (app.itemIdx != -1)
                                        {
                                            target = app.Attack_Target = (short)tag;
                                            break;
                                        }
                                    }
                                    tag = hp_down_chr_get(app, 0, -1);
                                    if (tag != -1)
                                    {
                                        for (int i = 0; i < revival_item_tbl.Length; i++)
                                        {
                                            app.itemIdx = have_item_list_idx_get(app, revival_item_tbl[i]);
                                            if (app.itemIdx != -1)
                                                break;
                                        }
                                        if (app.itemIdx != -1)
                                        {
                                            target = app.Attack_Target = (short)tag;
                                            break;
                                        }
                                    }
                                    // Support items wait 2 turns normally and 4 while escaping.
                                    int waitTime = 4;
                                    if (!app.btl_esc_flg)
                                        waitTime = 2;
                                    if (app.brain_action_time[chr_idx] >= waitTime)
                                    {
                                        app.itemIdx = support_item_tag_set(app);
                                        if (app.itemIdx != -1)
                                        {
                                            target = app.Attack_Target;
                                            break;
                                        }
                                    }
                                } while (false);

                                // A chosen item is used once (count 1) on the target, and its list
                                // index is kept in itemIdxKeep.
                                if (app.itemIdx != -1)
                                {
                                    app.selUse = app.Attack_Target;
                                    btl_target_set(app, app.Attack_Target);
                                    btl_item_use_dat_set(app, app.itemIdx, 1, app.Attack_Target);
                                    app.itemIdxKeep = app.itemIdx;
                                    break;
                                }
                            }
                            action = -1;
                            break;
                    }

                    if (action != -1)
                        break;

                    // Fallback after a failed skill or item, aimed at the first target found. 90
                    // of 100 rolls, or a forced attack, attack. Otherwise a defend needs both a 5
                    // in 100 roll and a roll below KEY_DIR_ANA_ALL, else action stays -1 and the
                    // loop draws again. During a combo nothing is set here, so the loop repeats.
                    app.Attack_Target = target;
                    if (!app.bcombo_ply_flg)
                    {
                        if (srnd(app) % 100 < 90 || forceAttack)
                            action = 0;
                        else if (srnd(app) % 100 < 5 && srnd(app) % 100 < KEY_DIR_ANA_ALL)
                            action = 6;
                        // When sakusen mode 4 of action 6 is 2, a further roll below defRate can
                        // turn the result into a defend.
                        if (sakusen_num_chg_get(app, 6, 4, chr_idx) == 2)
                        {
                            int defRate = sakusen_num_chg_get(app, 0, 5, chr_idx);
                            if (srnd(app) % 100 < defRate)
                                action = 6;
                        }
                    }
                }
            }

            // Counts turns not spent on attack or defend; the best-skill and support item waits
            // read it, and the best-skill pick resets it.
            if (!app.bcombo_ply_flg && action != 0 && action != 6)
                app.brain_action_time[chr_idx]++;
            // Grows whenever the chosen action differs from column 1 of job_brain_tbl; the next
            // call then takes that action directly.
            if (!app.bcombo_ply_flg && (app.scr_hensu[1013 + chrNo] == 0 || app.scr_hensu[1013 + chrNo] == 6))
            {
                if (action != app.job_brain_tbl[chrNo, 1])
                    app.auto_brain_hosei_chk[chr_idx]++;
            }
        }
        catch (Exception)
        {
            // Any exception while choosing falls back to the same steps as the defend or attack
            // cases, chosen by scr_hensu[1013 + chrNo].
            if (app.scr_hensu[1013 + chrNo] == 4 || app.scr_hensu[1013 + chrNo] == 10)
            {
                def_action_set(app);
                ply_charge(app, app.btl_act_que_tbl[0], 10);
                app.btl_pha = 5;
            }
            else
            {
                btl_attack_dat_set(app);
                btl_target_reset(app);
                fast_tag_set(app, 1);
                app.Attack_Target = target_reset(app, app.selUse + app.btl_ply_max, 0);
                app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.Attack_Target);
            }
        }
    }

    /// <summary>
    /// Normal attack of the acting battler: command 1 (the normal attack in get_fast_chr_idx and
    /// btl_pha_com_sel_emy_set), skill row 0 (通常攻撃), one blow, hit and critical marks cleared.
    /// </summary>
    private void btl_attack_dat_set(GameLib app)
    {
        int act = app.btl_act_que_tbl[0];
        app.btl_com_dat = 1;
        app.selBtl = 0;
        app.skillIdxSta = 0;
        app.k_skl_idx = 0;
        app.nor_atk_num = 1;
        app.atk_critical_flg = false;
        // Clears the hit marks that btl_atk_snd_flg_set raises during the attack.
        nor_atk_flg_reset(app);
        // The skill record is written only for a valid battler index.
        if (act >= 0 && act < app.btl_chr_max)
            app.btl_chr_skill[act] = 0;
    }

    /// <summary>
    /// Defend for the acting battler: no target but itself, and flag bit 18 (guard, the bit the
    /// defence-up of rand_ijyou_set raises) until its next turn.
    /// </summary>
    private void def_action_set(GameLib app)
    {
        int act = app.btl_act_que_tbl[0];
        app.btl_com_dat = 0;
        app.skillIdxSta = 0;
        app.k_skl_idx = 0;
        // The targets are cleared before the range check, so an invalid actor leaves no target at
        // all.
        btl_target_reset(app);
        if (act < 0 || act >= app.btl_chr_max)
            return;
        btl_target_set(app, act);
        // Bit 18 (262144) is set without clearing other flags.
        app.btl_chr_flg[act] |= 1 << 18;
    }

    /// <summary>
    /// Charge of battler idx (defend charges by 10): the amount goes into its gauge through
    /// tr_gauge_add.
    /// </summary>
    private void ply_charge(GameLib app, int idx, int num)
    {
        // num and idx are passed to tr_gauge_add in swapped order.
        tr_gauge_add(app, num, idx);
    }

    /// <summary>
    /// Auto battle skill choice: tries the first num entries of bh_item_list (strongest or support
    /// first, as the caller sorted them). Each is taken with the chance sakusen_num_chg_get gives
    /// for it (100 for the best-skill pick, use_best) and only when koudou_ply_chk accepts it for
    /// action; it then gets its targets (allies for column 2 of 10 or 11, else enemies) and its use
    /// data. Without a choice skillIdxSta and k_skl_idx stay -1.
    /// </summary>
    private void chk_use_auto_skill(GameLib app, int num, int chr_idx, bool use_best, int action)
    {
        // num is clamped to the list length: asking for 5 of 3 entries tries 3.
        if (num > app.bh_item_list_max)
            num = app.bh_item_list_max;
        for (int i = 0; i < num; i++)
        {
            // bh_item_list holds indexes into have_item_list, which holds the skill numbers.
            int list_idx = app.bh_item_list[i];
            int skill = app.have_item_list[list_idx];
            // Each rank i has its own chance. Example: rate 40 means rolls 0..39 of 0..99 try the
            // skill.
            int rate = use_best ? 100 : sakusen_num_chg_get(app, i, 0, chr_idx);
            if (srnd(app) % 100 >= rate)
                continue;
            app.k_skl_idx = skill;
            app.skillIdxSta = skill;
            app.btl_com_dat = btl_com_dat_get(app, skill);
            // A rejected skill leaves its indexes set until the next entry or the final reset
            // below.
            if (koudou_ply_chk(app, action, app.Attack_Target, chr_idx) != 0)
            {
                if (skill_data_tbl[skill][2] == 10 || skill_data_tbl[skill][2] == 11)
                    fast_tag_set(app, 0);
                else
                    fast_tag_set(app, 1);
                // When targets were set, the first one becomes the attack target.
                if (app.tag_set_idx_max > 0)
                    app.Attack_Target = (short)app.btl_tag_set_tbl[0];
                btl_skill_use_dat_set(app, list_idx, app.Attack_Target);
                return;
            }
        }
        app.k_skl_idx = -1;
        app.skillIdxSta = -1;
    }

    /// <summary>
    /// Battle item list: held items below item_max (item_get above 0); mode 1 keeps only items
    /// usable in battle (item_dat_tbl column 0 bit 128, the test of semi_auto_msg_get). At most
    /// list_max entries.
    /// </summary>
    private void btl_item_list_set(GameLib app, int item_max, int mode, int list_max)
    {
        app.have_item_list_max = 0;
        // Clamped to the item table, so item_max past its end reads no entries beyond it.
        if (item_max > item_dat_tbl.Length)
            item_max = item_dat_tbl.Length;
        // Stops at list_max or when have_item_list is full, whichever comes first.
        for (int i = 0; i < item_max && app.have_item_list_max < list_max && app.have_item_list_max < app.have_item_list.Length; i++)
        {
            if (item_get(app, i) <= 0)
                continue;
            if (mode == 1 && (item_dat_tbl[i][0] & 128) == 0)
                continue;
            app.have_item_list[app.have_item_list_max++] = (short)i;
        }
    }

    /// <summary>
    /// Item use by the acting battler: entry list_idx of have_item_list, num of them, on tag
    /// (command 3, the item command).
    /// </summary>
    private void btl_item_use_dat_set(GameLib app, int list_idx, int num, short tag)
    {
        app.itemIdx = list_idx;
        // use_item_num is the item number held at that list entry, while itemIdx keeps the list
        // index.
        app.use_item_num = app.have_item_list[list_idx];
        app.btl_item_use_cnt = num;
        app.btl_com_dat = 3;
        app.selBtl = 3;
        app.Attack_Target = tag;
    }

    /// <summary>
    /// Skill use by the acting battler: entry list_idx of have_item_list on tag. The command comes
    /// from btl_com_dat_get and the skill is kept in btl_chr_skill.
    /// </summary>
    private void btl_skill_use_dat_set(GameLib app, int list_idx, short tag)
    {
        int act = app.btl_act_que_tbl[0];
        // have_item_list here holds skill numbers, as filled by the skill list code.
        int skill = app.have_item_list[list_idx];
        app.itemIdx = list_idx;
        app.skillIdxSta = skill;
        app.k_skl_idx = skill;
        app.btl_com_dat = btl_com_dat_get(app, skill);
        app.selBtl = 1;
        app.Attack_Target = tag;
        // The skill record is written only for a valid battler index.
        if (act >= 0 && act < app.btl_chr_max)
            app.btl_chr_skill[act] = (short)skill;
    }

    /// <summary>
    /// Skill groups (zoku, the ranges of skl_start_tbl / skl_max_tbl) that character chr can use:
    /// group 0 (総合) always first, then each other group holding a skill chr has learned (the
    /// learned bits at 26409 + chr * 32). mode 2 (battle) counts only skills usable in battle,
    /// column 2 below 12. The list is use_zoku_tbl[0 .. use_zoku_max-1].
    /// </summary>
    private void use_zoku_set(GameLib app, int chr, int mode)
    {
        app.use_zoku_max = 0;
        // Group 0 is added even when chr is negative, so the list is never empty.
        app.use_zoku_tbl[app.use_zoku_max++] = 0;
        if (chr < 0)
            return;
        // Groups are scanned from 1 upward and the scan stops once use_zoku_tbl is full.
        for (int z = 1; z < skl_start_tbl.Length && app.use_zoku_max < app.use_zoku_tbl.Length; z++)
        {
            for (int s = skl_start_tbl[z]; s < skl_start_tbl[z] + skl_max_tbl[z] && s < skill_data_tbl.Length; s++)
            {
                // The learned bit of skill s is bit s + 1 of a block at 26409 + chr * 32; chr 1
                // starts at 26441.
                if (sint_bit_get(app, app.scr_hensu, 26409 + chr * 32, 32, s + 1) == 0)
                    continue;
                if (mode == 2 && skill_data_tbl[s][2] >= 12)
                    continue;
                app.use_zoku_tbl[app.use_zoku_max++] = (short)z;
                // The first usable skill is enough, so each group is added at most once.
                break;
            }
        }
    }
}
