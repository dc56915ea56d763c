/*
 * Runs the 3D side of battle scenes and battle effects for gameSystem. Tables place enemy models
 * by area and size, choose the battle map with its background, skybox, shadow flags and rotation,
 * and name the Animator parameters for party and enemy models. Model slots in GSYS.cobj_data_obj
 * below 9 are treated as party models, and slots from 9 up as enemies (9 + battler index −
 * btl_ply_max). Animation requests either fire at once or wait in fixed-size GameLib queues whose
 * check methods count a wait down and act at zero. cobj_ani_type records the looping bool
 * animation each slot holds. Effects are prefabs that efe_obj_make instantiates and efe_work_tbl
 * tracks by handle, with positions passed through app.efe_pos in hundredths of a unit.
 */
using System;
using System.Text;
using Project3D;
using UnityEngine;

public partial class gameSystem
{
	/*システムの初期化系
	game関連の関数達と、
	グローバル変数glbの定義
	BGSYSなどの管理システムの初期化
	などを担当
	*/

	public byte[] cobj_ani_type = new byte[300];		// one per GSYS.cobj_data_obj slot (300)
	/// <summary>
	/// Set to true for slot 121 when the battle map is read. cobj_ani_type beside it holds, per
	/// slot, the anime_name_tbl index of the looping (type 1) animation that slot should keep
	/// playing. A value of 0 means none, and chr_ani_chg_chk skips that slot.
	/// </summary>
	public bool[] cobj_ani_loop_flg = new bool[300];		// one per GSYS.cobj_data_obj slot (300)


	/// <summary>
	/// Per enemy image number (app.btl_chr_img_no), emy_pos_get_sub adds these values to the x/y/z
	/// column it returns. For example, image 2, area 1, size 0, column 1 gives −2 + 430 = 428.
	/// </summary>
	private float[][] monster_pos_hosei = new float[][]
	{
		new float[]{ 0f, 1100f, 0f },
		new float[]{ 0f, 980f, 0f },
		new float[]{ 0f, 430f, 0f },
		new float[]{ 0f, 1300f, 0f },
		new float[]{ 0f, 700f, 0f },
		new float[]{ 0f, 510f, 0f },
		new float[]{ 0f, 250f, 0f },
		new float[]{ 0f, 320f, 0f },
		new float[]{ 0f, 500f, 0f },
		new float[]{ 0f, 1300f, 0f },
		new float[]{ 0f, 1520f, 0f },
		new float[]{ 0f, 800f, 0f },
		new float[]{ 0f, 800f, 0f },
		new float[]{ 0f, 800f, 0f },
		new float[]{ 0f, 800f, 0f },
		new float[]{ 0f, 500f, 0f },
		new float[]{ 0f, 1000f, 0f },
		new float[]{ 0f, 1000f, 0f },
		new float[]{ 0f, 400f, 0f },
		new float[]{ 0f, 400f, 0f },
		new float[]{ 0f, 4300f, 0f }
	};

	/// <summary>
	/// Animator parameter names for party models, indexed by animation number. anime_type_tbl below
	/// has a matching index and decides whether a name is fired with SetTrigger (0) or held with
	/// SetBool (1).
	/// </summary>
	public string[] anime_name_tbl = new string[]
	{
		RENTALIN.TEXT.no1713,
		RENTALIN.TEXT.no1714,
		RENTALIN.TEXT.no1715,
		RENTALIN.TEXT.no1716,
		RENTALIN.TEXT.no1717,
		RENTALIN.TEXT.no1718,
		RENTALIN.TEXT.no1719,
		RENTALIN.TEXT.no1720,
		RENTALIN.TEXT.no1721,
		RENTALIN.TEXT.no1722
	};

	/// <summary>
	/// Type 0 entries are sent as one-shot triggers. Type 1 entries are bools that stay true until
	/// obj_ani_end_set or chr_btl_animation_all_stop clears them.
	/// </summary>
	public byte[] anime_type_tbl = new byte[]
	{
		0,
		0,
		0,
		1,
		0,
		1,
		1,
		1,
		0,
		0
	};

	/// <summary>
	/// Enemy counterpart of anime_name_tbl, used for model slots 9 and up, with the types read from
	/// emy_anime_type_tbl.
	/// </summary>
	private string[] emy_anime_name_tbl = new string[]
	{
		RENTALIN.TEXT.no1723,
		RENTALIN.TEXT.no1724,
		RENTALIN.TEXT.no1725,
		RENTALIN.TEXT.no1726,
		RENTALIN.TEXT.no1727,
		RENTALIN.TEXT.no1728,
		RENTALIN.TEXT.no1729,
		RENTALIN.TEXT.no1730,
		RENTALIN.TEXT.no1731,
		RENTALIN.TEXT.no1732,
		RENTALIN.TEXT.no1733,
		RENTALIN.TEXT.no1734,
		RENTALIN.TEXT.no1735,
		RENTALIN.TEXT.no1736,
		RENTALIN.TEXT.no1737,
		RENTALIN.TEXT.no1738,
		RENTALIN.TEXT.no1739,
		RENTALIN.TEXT.no1740,
		RENTALIN.TEXT.no1741,
		RENTALIN.TEXT.no1742,
		RENTALIN.TEXT.no1743
	};

	//アニメのタイプ(0:アニメーション 1:整合性のあるモーション)
	public byte[] emy_anime_type_tbl = new byte[]
	{
		0,
		0,
		0,
		1,
		0,
		1,
		1,
		1,
		1,
		1
	};

	/// <summary>
	/// The rows hold the x, y, z of an enemy. Row = area (0..8) for size 0, area + 9 for size 1,
	/// and area + 18 for size 3, as emy_pos_get_sub selects. Column 1 of rows 9..17 is −60, so a
	/// size 1 enemy in area 0 reads y = −60 + its monster_pos_hosei value.
	/// </summary>
	public float[,] btl_mon_pos_dat = new float[,]
	{
		{ 5.8f, -2f, 6.8f },
		{ 0f, -2f, 9.3f },
		{ -5.8f, -2f, 14.3f },
		{ 7.4f, -2f, 3.8f },
		{ -3.4f, -2f, 6.8f },
		{ -12.8f, -2f, 9.8f },
		{ 7.4f, -2f, 3.8f },
		{ -3.4f, -2f, 6.8f },
		{ -12.8f, -2f, 9.8f },
		{ 0f, -60f, 0f },
		{ 0f, -60f, 0f },
		{ 0f, -60f, 0f },
		{ 0f, -60f, 0f },
		{ 0f, -60f, 0f },
		{ 0f, -60f, 0f },
		{ 0f, -60f, 0f },
		{ 0f, -60f, 0f },
		{ 0f, -60f, 0f },
		{ -0.4f, 0f, 2.5f },
		{ -0.4f, 0f, 4.3f },
		{ -0.4f, 0f, 5.9f },
		{ -0.4f, 0f, 7f },
		{ -15.2f, -0f, 7f },
		{ -0.4f, 0f, 7f },
		{ -0.4f, 0f, 7f },
		{ -0.4f, 0f, 7f },
		{ 5.8f, -2f, 6.8f },
		{ 0f, -2f, 9.3f },
		{ -5.8f, -2f, 14.3f }
	};

	//b_bg再設定する用
	private float[][] btbg_rotate_tbl = new float[][]
	{
		//x,y,z 回転なので代入ではない
		new float[]{ 180f, 0f, 0f },
		new float[]{ 180f, 90f, 0f },
		new float[]{ 180f, 180f, 0f },
		new float[]{ 180f, 270f, 0f },
		
		new float[]{ 180f, 0f, 0f },
		new float[]{ 180f, 90f, 0f },
		new float[]{ 180f, 180f, 0f },
		new float[]{ 180f, 270f, 0f }
	};

	/// <summary>
	/// Indexed by field number and then by renderer order from GetComponentsInChildren on map slot
	/// 121. Each row gives one castShadows flag for each of eight renderers.
	/// btbg_layer_receive_shadows_tbl below has the same shape and sets receiveShadows.
	/// </summary>
	private bool[][] btbg_layer_cast_shadows_tbl = new bool[][]
	{
		new bool[]{ true, true, true, true, true, true, true, false },
		new bool[]{ true, true, true, true, false, false, true, false },
		new bool[]{ true, true, true, true, false, false, true, false },
		new bool[]{ true, true, true, true, false, false, true, false },
		new bool[]{ true, true, true, true, false, false, true, false },
		new bool[]{ true, true, true, true, false, false, true, false },
		new bool[]{ true, true, true, true, true, true, false, false },
		new bool[]{ true, true, true, true, true, true, false, false },
		new bool[]{ true, true, true, true, true, true, false, false },
		new bool[]{ true, true, true, true, false, false, true, false },
		new bool[]{ true, true, true, true, false, false, true, false },
		new bool[]{ true, true, true, true, false, false, true, false },
		new bool[]{ true, false, false, true, true, true, false, false },
		new bool[]{ false, false, false, false, true, true, true, true},
		new bool[]{ true, false, false, true, true, true, false, false},
		new bool[]{ false, true, true, true, true, false, false, false }
	};

	private bool[][] btbg_layer_receive_shadows_tbl = new bool[][]
	{
		new bool[]{ true, false, true, true, true, true, false, false },
		new bool[]{ true, false, true, true, false, false, false, false },
		new bool[]{ true, false, true, true, false, false, false, false },
		new bool[]{ true, false, true, true, false, false, false, false },
		new bool[]{ true, false, true, true, false, false, false, false },
		new bool[]{ true, false, true, true, false, false, false, false },
		new bool[]{ true, false, true, true, true, true, false, false },
		new bool[]{ true, false, true, true, true, true, false, false },
		new bool[]{ true, false, true, true, true, true, false, false },
		new bool[]{ true, false, true, true, false, false, false, false },
		new bool[]{ true, false, true, true, false, false, false, false },
		new bool[]{ true, false, true, true, false, false, false, false },
		new bool[]{ false, false, false, false, false, false, false, false },
		new bool[]{ false, false, false, false, false, false, false, false },
		new bool[]{ false, false, false, false, false, false, false, false },
		new bool[]{ false, false, false, true, false, false, false, false }
	};

	//マップfbxの名前 lib直下のパスは書かない
	private string[] map_fbx_name_tbl = new string[]
	{
		RENTALIN.TEXT.no1744, 
		RENTALIN.TEXT.no1745, 
		RENTALIN.TEXT.no1746, 
		RENTALIN.TEXT.no1747, 
		RENTALIN.TEXT.no1748, 
		RENTALIN.TEXT.no1749 
	};

	//ポジションをチェックするアニメーションの名前テーブル
	private int[] chk_ani_name_tbl_idx_list = new int[]
	{
		2,
		3,
		5,
		6,
		7
	};

	//場所ごとの背景 p_battle_info参照 1,連鎖 2,廃棄場 3,下水 4,地鎮祭 5,音楽祭 6,ゼロ施設 7,否定空間
	// Map 0 has background 0 (it had -1, none, and map 0's symbols start battles).
	private sbyte[] btl_btbg_tbl = new sbyte[]
	{
		0,
		0,
		1,
		2,
		3,
		4,
		5,
		6
	};

	//間に配列が入るのは、場所によって背景明るさが変わるから
	//場所 エリア
	//3 123
	//その他 1234
	private sbyte[][] btl_btbg_chg_tbl = new sbyte[][]
	{
		new sbyte[]{ -1 },
		new sbyte[]{ -1 },
		new sbyte[]{ -1 },
		new sbyte[]{ 2, 0, 1, 5 },
		new sbyte[]{ -1 },
		new sbyte[]{ -1 },
		new sbyte[]{ -1 },
		new sbyte[]{ -1 }
	};

	/// <summary>
	/// Indexed by gameLibWork.keep_btl_field. Element 0 of each row is the texture path that
	/// btl_3d_map_read puts on every renderer of skybox slot 123.
	/// </summary>
	private string[][] btl_skybox_tbl = new string[][]
	{
		new string[]{ RENTALIN.TEXT.no1755 },
		new string[]{ RENTALIN.TEXT.no1757 }
	};

	//中心座標を自動で取りたくないエフェクト(カメラに向く癖があるので地面につけたい場合とか)
	private short[] non_center_mov_efe_tbl = new short[] {};
	//反対に取ってほしいもの
	private short[] chr_center_mov_efe_tbl = new short[] {};

	/// <summary>
	/// Returns one coordinate (pos 0..2) of an enemy's battle position. The row is picked from
	/// btl_mon_pos_dat by area and size, then the monster_pos_hosei correction for the enemy's
	/// image is added. Example: area 0, size 3, pos 2 reads row 18, 2.5, then adds the image's z
	/// correction of 0, giving 2.5.
	/// </summary>
	private float emy_pos_get_sub(gameSystem.GameLib app, int emy_idx, int area, int pos, int size)
	{
		// Columns 3..5, the turn btl_mon_fbx_road asks for, are not in the table: no turn.
		if (pos >= this.btl_mon_pos_dat.GetLength(1))
		{
			return 0f;
		}
		float num = this.btl_mon_pos_dat[area, pos];
		// A size 1 enemy moves to the second block of nine rows. This test stands apart from the
		// chain below, so it is checked before the size 3 and larger cases.
		if (size == 1 && area < 9)
		{
			num = this.btl_mon_pos_dat[area + 9, pos];
		}
		if (size == 3 && area < 9)
		{
			num = this.btl_mon_pos_dat[area + 18, pos];
		}
		else if (size == 4 && area < 9)
		{
			num = this.btl_mon_pos_dat[area + 27, pos];
		}
		else if (size == 2 && area < 9)
		{
			num = this.btl_mon_pos_dat[area + 36, pos];
		}
		else if (size == 8 && area < 9)
		{
			num = this.btl_mon_pos_dat[area + 45, pos];
		}
		// Always true by this point, because any pos of 3 or more has already returned 0.
		if (pos < 3)
		{
			num += this.monster_pos_hosei[(int)app.btl_chr_img_no[emy_idx]][pos];
		}
		return num;
	}

	/// <summary>
	/// If soubi_kouka_chk for effect 124 returns 0, the battler gets flag 0x04000000 and stat
	/// counter 16 is set to num. Otherwise only a damage display of kind 14 is queued after wait.
	/// </summary>
	private void dcount_dat_set(gameSystem.GameLib app, int idx, int num, int wait)
	{
		if (this.soubi_kouka_chk(app, idx, 124) == 0)
		{
			this.btl_chr_flg_set(app, idx, 0x04000000);

			this.stat_counter_set(app, idx, 16, num, num);
		}
		else
		{
			this.dam_draw_req(app, idx, 0, 0, 14, wait);
		}
	}

	private void btl_chr_material_load()
	{
	}

	/// <summary>
	/// Drops every visible party model and, when btl_short_cut_num is below 16, every enemy model
	/// 60 units below its battle spot. btl_end_fbx_mov_reset puts them back with the same x and z.
	/// </summary>
	private void btl_end_fbx_mov(gameSystem.GameLib app)
	{
		for (int num = 0; num < app.btl_ply_max; num++)
		{
			if (app.btl_chr_alpha[num] != 0)
			{
				// The party x adds 0.4 times btl_chr_pos[num], the same offset that efe_pos_set
				// and btl_alpha_pos_reset use. For example, a stored x of 1.0 with btl_chr_pos 2
				// lands at 1.8.
				this.M_postTranslate2(app.scr_hensu[269 + num], app.btl_chr_pos_dat[num, 0] + app.btl_chr_pos[num] * 0.4f, app.btl_chr_pos_dat[num, 1] - 60f, app.btl_chr_pos_dat[num, 2]);
			}
		}

		if (app.btl_short_cut_num < 16)
		{
			for (int num = app.btl_ply_max; num < app.btl_chr_max; num++)
			{
				// Enemy areas start at 5, so btl_chr_area − 5 is the btl_mon_pos_dat area row.
				// btl_chr_pos_ofsz shifts depth on top of the table position.
				this.M_postTranslate2(0x9 + num - app.btl_ply_max, this.emy_pos_get(app, num, app.btl_chr_area[num] - 5, 0), this.emy_pos_get(app, num, app.btl_chr_area[num] - 5, 1) - 60f, this.emy_pos_get(app, num, app.btl_chr_area[num] - 5, 2) + app.btl_chr_pos_ofsz[num]);
			}
		}
	}

	private void btl_end_fbx_mov_reset(gameSystem.GameLib app)
	{
		for (int num = 0; num < app.btl_ply_max; num++)
		{
			if (app.btl_chr_alpha[num] != 0)
			{
				this.M_postTranslate2(app.scr_hensu[269 + num], app.btl_chr_pos_dat[num, 0] + app.btl_chr_pos[num] * 0.4f, app.btl_chr_pos_dat[num, 1], app.btl_chr_pos_dat[num, 2]);
			}
		}
		// Unlike btl_end_fbx_mov, enemies are restored whatever btl_short_cut_num is.
		for (int num = app.btl_ply_max; num < app.btl_chr_max; num++)
		{
			this.M_postTranslate2(0x9 + num - app.btl_ply_max, this.emy_pos_get(app, num, app.btl_chr_area[num] - 5, 0), this.emy_pos_get(app, num, app.btl_chr_area[num] - 5, 1), this.emy_pos_get(app, num, app.btl_chr_area[num] - 5, 2) + app.btl_chr_pos_ofsz[num]);
		}
	}

	//3dマップfbx読込み、ついでに背景をskyboxにセット
	private void btl_3d_map_read(int field_num, int mode)
	{
		// Mode 0 loads the map model into slot 121 and the skybox model into slot 123, then builds
		// the field map object. If the named map is missing from slot 121 it falls back to map
		// name 0. Any other mode only reapplies shadows, skybox texture, offset and rotation to
		// what is already loaded.
		if (mode == 0)
		{
			GSYS.fbx_data_read(121, RENTALIN.TEXT.no1713 + this.map_fbx_name_tbl[field_num] + RENTALIN.TEXT.no1714, RENTALIN.TEXT.no1715);

			if (GSYS.cobj_data_obj[121] == null)
			{
				GSYS.fbx_data_read(121, RENTALIN.TEXT.no1716 + this.map_fbx_name_tbl[0] + RENTALIN.TEXT.no1717, RENTALIN.TEXT.no1718);
			}
			GSYS.fbx_data_read(123, RENTALIN.TEXT.no1719, RENTALIN.TEXT.no1720);

			this.cobj_ani_loop_flg[121] = true;
			this.M_postScale(121, 1, 1, 1);


			//fbx3dマップ読み込み
			var loadFilePath = RENTALIN.TEXT.no1721 + map_fbx_name_tbl[field_num];
			// When an asset bundle is open, assets come from it and the path is mapped through
			// getFileNameAssetBundleResources plus a suffix. Otherwise they come from Resources
			// with the bare path. Effects and skybox textures below follow the same pattern.
			if(GSYS.assetBundleResources!=null)
			{
				FieldManager.CreateBattleMapObject(GSYS.assetBundleResources.LoadAsset(
					GSYS.getFileNameAssetBundleResources(loadFilePath) + RENTALIN.TEXT.no1722) as MapData);
			}
			else
			{
				FieldManager.CreateBattleMapObject(Resources.Load<MapData>(loadFilePath));
			}
			
		}

		//3dマップの影設定
		GSYS.obj_renderer[121] = GSYS.cobj_data_obj[121].GetComponentsInChildren<Renderer>();

		// Renderer i takes flag i of the field's row, so the row's eight entries cover the map's
		// renderers in GetComponentsInChildren order.
		int layer_num = GSYS.obj_renderer[121].Length;

		for (int layer = 0; layer < layer_num; layer++)
		{
			GSYS.obj_renderer[121][layer].castShadows = btbg_layer_cast_shadows_tbl[field_num][layer];
			GSYS.obj_renderer[121][layer].receiveShadows = btbg_layer_receive_shadows_tbl[field_num][layer];
		}

		//skyboxセット
		if (GSYS.cobj_data_obj[123] != null)
		{
			GSYS.obj_renderer[123] = GSYS.cobj_data_obj[123].GetComponentsInChildren<Renderer>();

			for (int layer = 0; layer < GSYS.obj_renderer[123].Length; layer++)
			{
				if(GSYS.assetBundleResources!=null)
				{
					GSYS.obj_renderer[123][layer].material.SetTexture(RENTALIN.TEXT.no1723,
						GSYS.assetBundleResources.LoadAsset<Texture>(
						GSYS.getFileNameAssetBundleResources(this.btl_skybox_tbl[(int)this.gameLibWork.keep_btl_field][0])));
				}
				else
				{ 
					GSYS.obj_renderer[123][layer].material.SetTexture(RENTALIN.TEXT.no1724, 
						Resources.Load<Texture>(this.btl_skybox_tbl[(int)this.gameLibWork.keep_btl_field][0]));
				}
			}
		}

		//バックグラウンドマップ位置調整
		Vector3 position = GSYS.cobj_data_obj[121].transform.position;
		// The map is lowered by 2 units each time this runs. Transform.Rotate adds to the current
		// rotation instead of setting it, so a second call with mode 1 shifts and turns the map
		// again.
		position.y -= 2f;
		GSYS.cobj_data_obj[121].transform.position = position;
		GSYS.cobj_data_obj[121].transform.Rotate(new Vector3(this.btbg_rotate_tbl[field_num][0], this.btbg_rotate_tbl[field_num][1], this.btbg_rotate_tbl[field_num][2]));
	}

	private void btl_map_png_set(gameSystem.GameLib app, int field_num)
	{
		this.btl_3d_map_read(field_num, 0);
	}

	/// <summary>
	/// Chooses the battle background for map_num. It starts from btl_btbg_tbl and can be overridden
	/// by btl_btbg_chg_tbl, whose rows are groups of a background followed by area IDs, with −1
	/// closing a group. Trace map 3, row {2, 0, 1, 5}: background 2 is read, then areas 0, 1 and 5
	/// are compared with FieldManager.AreaID. If one matches, 2 is returned; if none does, the row
	/// ends and btl_btbg_tbl[3], also 2, is kept.
	/// </summary>
	private int btl_map_num_set(gameSystem.GameLib app, int map_num)
	{
		int num = (int)this.btl_btbg_tbl[map_num];

		if (this.btl_btbg_chg_tbl[map_num][0] >= 0)
		{
			int num2 = 0;
			int num3 = 0;
			while (num2 < this.btl_btbg_chg_tbl[map_num].Length)
			{
				int num4 = (int)this.btl_btbg_chg_tbl[map_num][num2++];
				// The increment in this condition also consumes the −1 that closes a group, so the
				// outer loop next reads the following group's background.
				while (num2 < this.btl_btbg_chg_tbl[map_num].Length && this.btl_btbg_chg_tbl[map_num][num2++] != -1)
				{
					if (this.btl_btbg_chg_tbl[map_num][num2 - 1] == FieldManager.AreaID)
					{
						num3 = -1;
						break;
					}
				}
				if (num3 == -1)
				{
                    num = num4;
					break;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Queues a delayed obj_ani_end_set into the first free slot of the 50-slot table (column 0 is
	/// −1 when free). When all 50 slots are taken the request is silently dropped.
	/// </summary>
	private void obj_ani_end_set2(gameSystem.GameLib app, int obj_idx, string ani_name, int wait)
	{
		for (int num = 0; num < 50; num++)
		{
			if (app.obj_ani_end_req_dat[num, 0] == -1)
			{
				app.obj_ani_end_req_dat[num, 0] = obj_idx;
				app.obj_ani_end_req_dat[num, 1] = wait;
				app.obj_ani_end_req_name[num] = ani_name;
				break;
			}
		}
	}

	/// <summary>
	/// Counts each queued request down by one per call and fires it when its wait reaches 0. A wait
	/// of 2 fires on the third call. The slot is freed whether or not the model still exists.
	/// </summary>
	private void obj_ani_end_set_chk(gameSystem.GameLib app)
	{
		for (int num = 0; num < 50; num++)
		{
			if (app.obj_ani_end_req_dat[num, 0] != -1)
			{
				if (app.obj_ani_end_req_dat[num, 1] == 0)
				{
					if (GSYS.cobj_data_obj[app.obj_ani_end_req_dat[num, 0]] != null)
					{
						this.obj_ani_end_set(app, app.obj_ani_end_req_dat[num, 0], app.obj_ani_end_req_name[num]);
					}
					app.obj_ani_end_req_dat[num, 0] = -1;
					app.obj_ani_end_req_dat[num, 1] = 0;
					app.obj_ani_end_req_name[num] = RENTALIN.TEXT.no1750;
				}
				else
				{
					app.obj_ani_end_req_dat[num, 1]--;
				}
			}
		}
	}

	private int motion_chg_chk(gameSystem.GameLib app, int idx, int mmode)
    {
		int ret = mmode;
		return ret;
	}

	/// <summary>
	/// Keeps each living party member's looping animation going. flag bit 4 clear, hp above 0, and
	/// a non-zero cobj_ani_type are required. It stops the legacy Animation clips listed in
	/// chk_ani_name_tbl_idx_list that differ from the held type, then re-requests the held one if
	/// anything was stopped or it is no longer playing.
	/// </summary>
	private void chr_ani_chg_chk(gameSystem.GameLib app)
	{
		for (int num = 0; num < app.btl_ply_max; num++)
		{
			int num2 = app.scr_hensu[269 + num];
			if ((app.btl_chr_flg[num] & 4) == 0 && app.btl_chr_hp[num] > 0 && this.cobj_ani_type[num2] > 0)
			{
				int num3 = 0;

				for (int j = 0; j < chk_ani_name_tbl_idx_list.Length; j++)
				{
					// motion_chg_chk returns its mmode argument, so each listed index is compared
					// directly with the held type. With five distinct indices, at least four
					// differ whenever the model exists, and those are stopped.
					if (GSYS.cobj_data_obj[num2] != null && this.motion_chg_chk(app, num, chk_ani_name_tbl_idx_list[j]) != (int)this.cobj_ani_type[num2])
					{
						GSYS.cobj_data_obj[num2].GetComponent<Animation>().Stop(this.anime_name_tbl[this.motion_chg_chk(app, num, chk_ani_name_tbl_idx_list[j])]);
						num3++;
					}
				}

				if (num3 != 0 || (GSYS.cobj_data_obj[num2] != null && !GSYS.cobj_data_obj[num2].GetComponent<Animation>().IsPlaying(this.anime_name_tbl[(int)this.cobj_ani_type[num2]])))
				{
					this.btl_obj_animation_req(num2, this.anime_name_tbl[(int)this.cobj_ani_type[num2]], 0f, 0);
				}
			}
		}
	}

	//アニメを止めて、リセットしたいときはこれ
	private void obj_ani_end_set(gameSystem.GameLib app, int obj_idx, string ani_name)
	{
		if (GSYS.cobj_data_obj[obj_idx] != null)
		{
			// The slot number alone decides which table applies: below 9 uses the party names, 9
			// and up uses the enemy names.
			if (obj_idx < 9)
			{
				int num = this.btl_chr_ani_name_idx_get(ani_name);
				if (this.anime_type_tbl[num] == 1)
				{
					foreach (var ani in GSYS.obj_animator[obj_idx])
					{
						ani.SetBool(this.anime_name_tbl[num], false);
					}
				}
			}
			else
			{
				int num = this.btl_emy_ani_name_idx_get(ani_name);
				if (this.emy_anime_type_tbl[num] == 1)
				{
					foreach (var ani in GSYS.obj_animator[obj_idx])
					{
						ani.SetBool(this.emy_anime_name_tbl[num], false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Drains chr_ani_end_req: column 0 holds the anime_name_tbl index, column 1 the model slot,
	/// and column 2 the wait. Each call lowers a non-zero wait by one. At zero the animation is
	/// ended and the slot is freed by setting column 0 to −1.
	/// </summary>
	private void obj_ani_end_chk(gameSystem.GameLib app)
	{
		for (int num = 0; num < 50; num++)
		{
			if (app.chr_ani_end_req[num, 0] != -1)
			{
				if (app.chr_ani_end_req[num, 2] != 0)
				{
					app.chr_ani_end_req[num, 2]--;
				}
				else
				{
					this.obj_ani_end_set(app, (int)app.chr_ani_end_req[num, 1], this.anime_name_tbl[(int)app.chr_ani_end_req[num, 0]]);
					app.chr_ani_end_req[num, 0] = -1;
					app.chr_ani_end_req[num, 2] = 0;
					app.chr_ani_end_req[num, 1] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Queues an animation end in chr_ani_end_req. The table is sbyte, so no, obj_idx and wait must
	/// fit in −128..127. If the ended animation is the one held in cobj_ani_type, the slot's type
	/// is cleared to 0 at once so chr_ani_chg_chk stops restarting it.
	/// </summary>
	private void obj_ani_end_set(gameSystem.GameLib app, int no, int obj_idx, int wait)
	{
		for (int num = 0; num < 50; num++)
		{
			if (app.chr_ani_end_req[num, 0] == -1)
			{
				app.chr_ani_end_req[num, 0] = (sbyte)no;
				app.chr_ani_end_req[num, 1] = (sbyte)obj_idx;
				app.chr_ani_end_req[num, 2] = (sbyte)wait;
				if (this.cobj_ani_type[obj_idx] == no)
				{
					this.cobj_ani_type[obj_idx] = 0;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Puts party member idx back on its stored spot, x shifted by ofsx. A member with hp 0 or less
	/// is placed 0.1 higher. Mode 0 first sets the rotation to identity, so the stored angles in
	/// columns 3..5 are applied from a known start. Scale is then set, and the mini and floating
	/// offsets are zeroed.
	/// </summary>
	private void btl_chr_pos_reset(gameSystem.GameLib app, int idx, int mode, float ofsx, float sx, float sy, float sz)
	{
		if (app.btl_chr_hp[idx] > 0)
		{
			this.M_postTranslate2(app.scr_hensu[269 + idx], app.btl_chr_pos_dat[idx, 0] + ofsx, app.btl_chr_pos_dat[idx, 1], app.btl_chr_pos_dat[idx, 2]);
		}
		else
		{
			this.M_postTranslate2(app.scr_hensu[269 + idx], app.btl_chr_pos_dat[idx, 0] + ofsx, app.btl_chr_pos_dat[idx, 1] + 0.1f, app.btl_chr_pos_dat[idx, 2]);
		}
		if (mode == 0)
		{
			if (GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]] != null)
			{
				GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].transform.rotation = Quaternion.identity;
			}
			this.M_postRotate2(app.scr_hensu[269 + idx], app.btl_chr_pos_dat[idx, 3], app.btl_chr_pos_dat[idx, 4], app.btl_chr_pos_dat[idx, 5]);
		}
		this.M_postScale(app.scr_hensu[269 + idx], sx, sy, sz);
		app.kp_add_mini_ofs_x[idx] = 0f;
		app.kp_add_fuyuu_ofs_y[idx] = 0f;
	}

	/// <summary>
	/// Drops every pending delayed animation request for obj_idx, so nothing queued fires on it
	/// later.
	/// </summary>
	private void btl_obj_animation_req_clear(gameSystem.GameLib app, int obj_idx)
	{
		for (int i = 0; i < KEY_DIR_ANA_ALL; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx == obj_idx)
			{
				app.btl_obj_ani_req[i].obj_idx = -1;
				app.btl_obj_ani_req[i].mode = 0;
				app.btl_obj_ani_req[i].wait = 0;
				app.btl_obj_ani_req[i].fade_time = 0f;
				app.btl_obj_ani_req[i].ani_name = RENTALIN.TEXT.no1751;
			}
		}
	}

	/// <summary>
	/// Queues an animation request in the first free btl_obj_ani_req entry (obj_idx −1). The
	/// request is dropped when all KEY_DIR_ANA_ALL entries are in use.
	/// </summary>
	private void btl_obj_animation_req2(gameSystem.GameLib app, int obj_idx, string ani_name, float fade_time, int mode, int wait)
	{
		for (int i = 0; i < KEY_DIR_ANA_ALL; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx == -1)
			{
				app.btl_obj_ani_req[i].obj_idx = obj_idx;
				app.btl_obj_ani_req[i].mode = mode;
				app.btl_obj_ani_req[i].wait = wait;
				app.btl_obj_ani_req[i].fade_time = fade_time;
				app.btl_obj_ani_req[i].ani_name = ani_name;
				break;
			}
		}
	}

	/// <summary>
	/// Each call counts pending requests down. A request with wait 0 is played through
	/// btl_obj_animation_req and its entry is freed. For example, wait 1 plays on the second call.
	/// </summary>
	private void btl_obj_animation_chk(gameSystem.GameLib app)
	{
		for (int i = 0; i < KEY_DIR_ANA_ALL; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx != -1)
			{
				if (app.btl_obj_ani_req[i].wait == 0)
				{
					this.btl_obj_animation_req(app.btl_obj_ani_req[i].obj_idx, app.btl_obj_ani_req[i].ani_name, app.btl_obj_ani_req[i].fade_time, app.btl_obj_ani_req[i].mode);
					app.btl_obj_ani_req[i].obj_idx = -1;
					app.btl_obj_ani_req[i].mode = 0;
					app.btl_obj_ani_req[i].wait = 0;
					app.btl_obj_ani_req[i].fade_time = 0f;
					app.btl_obj_ani_req[i].ani_name = RENTALIN.TEXT.no1752;
				}
				else
				{
					app.btl_obj_ani_req[i].wait--;
				}
			}
		}
	}

	/// <summary>
	/// Returns 0 when the name is not found, which cannot be told apart from a match on entry 0.
	/// btl_chr_ani_name_idx_get2 returns −1 instead. string.Compare here is the culture-sensitive
	/// comparison, while the other lookups use ordinal ==.
	/// </summary>
	public int btl_chr_ani_name_idx_get(string ani_name)
	{
		int num;
		num = this.anime_name_tbl.Length;
		int result = 0;
		for (int i = 0; i < num; i++)
		{

			if (string.Compare(ani_name, this.anime_name_tbl[i]) == 0)
			{
				result = i;
				break;
			}
		}

		return result;
	}

	public int btl_chr_ani_name_idx_get2(string ani_name)
	{
		int num;
		num = this.anime_name_tbl.Length;

		int result = -1;
		for (int i = 0; i < num; i++)
		{

			if (ani_name == this.anime_name_tbl[i])
			{
				result = i;
				break;
			}
		}

		return result;
	}

	public int btl_emy_ani_name_idx_get(string ani_name)
	{
		int num;
		num = this.emy_anime_name_tbl.Length;
		int result = 0;
		for (int i = 0; i < num; i++)
		{

			if (ani_name == this.emy_anime_name_tbl[i])
			{
				result = i;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// キャラのアニメーションを設定＋attach対象gobj作成
	/// </summary>
	/// <param name="chr_idx">キャラインデックス</param>
	private void btl_animation_gobj_set(int chr_idx)
	{
	}

	/// <summary>
	/// キャラのアニメーションを設定＋attach対象gobj作成
	/// </summary>
	/// <param name="chr_idx">キャラインデックス</param>
	/// <param name="model_idx">モデルインデックス</param>
	private void btl_animation_gobj_set2(int chr_idx, int model_idx)
	{
	}

	private void btl_animation_obj_chg(int obj_idx, int anime_idx)
	{
	}

	/// <summary>
	/// Plays ani_name on every Animator of the slot, taking the party or enemy table by slot
	/// number. Type 0 sets a trigger and type 1 sets the bool true. The name is recorded in
	/// cobj_ply_motion_name whatever its type, as long as the model exists.
	/// </summary>
	private void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode)
	{
		if (GSYS.cobj_data_obj[obj_idx] != null)
		{
			if (obj_idx < 9)
			{
				Animator[] childArray = GSYS.obj_animator[obj_idx];

				// Unknown names resolve to index 0, which is type 0, so they fire entry 0's
				// trigger.
				int num = this.btl_chr_ani_name_idx_get(ani_name);

				if (this.anime_type_tbl[num] == (byte)0)
				{
					for (int i = 0; i < childArray.Length; i++)
					{
						childArray[i].SetTrigger(Glb.Wk.game_system.anime_name_tbl[num]);
					}
				}
				else if (this.anime_type_tbl[num] == (byte)1)
				{
					for (int i = 0; i < childArray.Length; i++) 
					{
						childArray[i].SetBool(Glb.Wk.game_system.anime_name_tbl[num], true);
					}
				}
			}
			else
			{
				Animator[] childArray = GSYS.obj_animator[obj_idx];

				int num = this.btl_emy_ani_name_idx_get(ani_name);

				if (this.emy_anime_type_tbl[num] == (byte)0)
				{
					for (int i = 0; i < childArray.Length; i++)
					{
						childArray[i].SetTrigger(Glb.Wk.game_system.emy_anime_name_tbl[num]);
					}
				}
				else if (this.emy_anime_type_tbl[num] == (byte)1)
				{
					for (int i = 0; i < childArray.Length; i++)
					{
						childArray[i].SetBool(Glb.Wk.game_system.emy_anime_name_tbl[num], true);
					}
				}
			}
			GSYS.cobj_ply_motion_name[obj_idx] = ani_name;
		}
	}

	//アニメを重ねないため、ループするモーションを止める
	private void chr_btl_animation_all_stop(gameSystem.GameLib app, int chr, int non_ani_idx)
	{
		if (GSYS.cobj_data_obj[chr] != null)
		{
			int num;
			Animator[] childArray = GSYS.obj_animator[chr];

			for (num = 0; num < this.anime_name_tbl.Length; num++)
			{
				if (this.anime_type_tbl[num] == (byte)1)
				{
					if (non_ani_idx == -1 || non_ani_idx != num)
					{
						if (num != KEY_DIR_7 && num != KEY_DIR_5)
						{
							for (int i = 0; i < childArray.Length; i++)
							{
								childArray[i].SetBool(anime_name_tbl[num], false);
							}
						}
					}
				}
			}
		}
	}

	private int btl_obj_animation_idx_chk(gameSystem.GameLib app, int chr, int ani_idx)
	{
		int num = this.btl_narabi_idx_get(app, chr);

		return ani_idx;
	}

	/// <summary>
	/// Queues the animation for after wait. The slot's held looping type is updated at once, even
	/// though the animation itself is delayed. Index 6 is never recorded as held, so
	/// chr_ani_chg_chk does not restart it.
	/// </summary>
	private void btl_animation_req2(gameSystem.GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait)
	{
		this.btl_obj_animation_req2(app, chr, this.anime_name_tbl[ani_idx], fade_time, mode, wait);
		if (GSYS.cobj_data_obj[chr] != null && this.anime_type_tbl[ani_idx] == 1 && ani_idx != 6)
		{
			this.cobj_ani_type[chr] = (byte)ani_idx;
		}
	}

	/// <summary>
	/// Immediate form of btl_animation_req2. It applies the same cobj_ani_type rule, excluding
	/// index 6.
	/// </summary>
	private void btl_animation_req(int chr, int ani_idx, float fade_time, int mode)
	{
		this.btl_obj_animation_req(chr, this.anime_name_tbl[ani_idx], fade_time, mode);
		if (GSYS.cobj_data_obj[chr] != null && this.anime_type_tbl[ani_idx] == 1 && ani_idx != 6)
		{
			this.cobj_ani_type[chr] = (byte)ani_idx;
		}
	}

	/// <summary>
	/// chr is an enemy number counted from 0, so its model is slot 9 + chr. Every bool-type enemy
	/// animation is recorded as held.
	/// </summary>
	private void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode)
	{
		this.btl_obj_animation_req(0x9 + chr, this.emy_anime_name_tbl[ani_idx], fade_time, mode);
		if (GSYS.cobj_data_obj[0x9 + chr] != null && this.emy_anime_type_tbl[ani_idx] == 1)
		{
			this.cobj_ani_type[0x9 + chr] = (byte)ani_idx;
		}
	}

	/// <summary>
	/// Writes battler idx's position into app.efe_pos in hundredths. A party member uses the stored
	/// spot plus 0.4 × btl_chr_pos, so x 1.25 with pos 2 gives (1.25 + 0.8) × 100 = 205. Mode 2
	/// takes the model's live transform instead. An enemy uses its table position. Indices at or
	/// beyond btl_chr_max leave efe_pos unchanged.
	/// </summary>
	private void efe_pos_set(gameSystem.GameLib app, int idx, int mode)
	{
		if (idx < app.btl_ply_max)
		{
			app.efe_pos[0] = (int)((app.btl_chr_pos_dat[idx, 0] + app.btl_chr_pos[idx] * 0.4f) * 100f);
			app.efe_pos[1] = (int)(app.btl_chr_pos_dat[idx, 1] * 100f);
			app.efe_pos[2] = (int)(app.btl_chr_pos_dat[idx, 2] * 100f);

			if (mode == 2)
			{
				if (GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]] != null)
				{
					app.efe_pos[0] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].transform.position.x * 100f);
					app.efe_pos[1] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].transform.position.y * 100f);
					app.efe_pos[2] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].transform.position.z * 100f);
				}
			}
		}
		else if (idx < app.btl_chr_max)
		{
			app.efe_pos[0] = (int)(this.emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 0) * 100f);
			app.efe_pos[1] = (int)(this.emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 1) * 100f);
			app.efe_pos[2] = (int)((this.emy_pos_get(app, idx, app.btl_chr_area[idx] - 5, 2) + app.btl_chr_pos_ofsz[idx]) * 100f);
			// When script variable 317 holds 999, enemy effects are raised by 200, that is 2
			// units. A size 8 enemy is raised a further 50.
			if (app.scr_hensu[317] == 999)
			{
				app.efe_pos[1] += 200;
			}
			if (app.btl_chr_size[idx] == 8)
			{
				app.efe_pos[1] += 50;
			}
		}
	}

	/*
	 * 3D エフェクト: each request instantiates the effect prefab of its number and keeps it in
	 * efe_work_tbl under a handle until it ends (the prefab's star / star2 .. scripts destroy it) or
	 * efe_kill takes it away. The prefab scripts read req_efe_size, req_efe_delay, req_efe_idx and
	 * now_act_ply_* / now_tag_* in Awake, so those are set before each instantiation.
	 */
	class EfeWork
	{
		/// <summary>
		/// Each entry lives until its object is destroyed (efe_control then drops it) or efe_kill
		/// removes it.
		/// </summary>
		public GameObject	obj;
		public int			handle;
		public int			layer;			// the draw layer given to efe_particle_set (draw_req_effect)
		public bool			cnt_idx;		// counted in req_efe_idx by effect_request (star2 gives it back)
		public bool			cnt_idx2;		// counted in req_efe_idx2 (star3 / star4 give it back)
	}
	System.Collections.Generic.List<EfeWork> efe_work_tbl = new System.Collections.Generic.List<EfeWork>();
	int efe_handle_cnt;

	// World position of battler idx as the effects take it (efe_pos_set mode 2: a party member's
	// model where it stands now), leaving app.efe_pos as it was.
	private Vector3 tag_pos_vec_get(gameSystem.GameLib app, int idx)
	{
		int x = app.efe_pos[0];
		int y = app.efe_pos[1];
		int z = app.efe_pos[2];

		this.efe_pos_set(app, idx, 2);
		Vector3 pos = new Vector3(app.efe_pos[0] / 100f, app.efe_pos[1] / 100f, app.efe_pos[2] / 100f);
		app.efe_pos[0] = x;
		app.efe_pos[1] = y;
		app.efe_pos[2] = z;
		return pos;
	}

	// Instantiates effect prefab name + no at pos. Returns the handle, or -1 when there is no prefab.
	private int efe_obj_make(string name, int no, Vector3 pos, Quaternion rot, float scale, int layer, int obj_layer, bool cnt_idx)
	{
		string path = name + no;
		GameObject prefab;
		if (GSYS.assetBundleResources != null)
		{
			prefab = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(path) + ".prefab") as GameObject;
		}
		else
		{
			prefab = Resources.Load(path) as GameObject;
		}
		if (prefab == null)
		{
			return -1;
		}
		// star2 takes req_efe_idx as its id in Awake and gives one back when it ends.
		if (cnt_idx)
		{
			// Raised before Instantiate because star2 reads it in Awake. It is taken back at once
			// if the object turns out to have no star2, since nothing would return it.
			this.req_efe_idx++;
		}
		GameObject obj = UnityEngine.Object.Instantiate(prefab, pos, rot) as GameObject;
		uGUI.PrefabParts.Effect(obj, path);
		EfeWork work = new EfeWork();
		work.obj = obj;
		work.layer = layer;
		work.cnt_idx = cnt_idx && obj.GetComponent<star2>() != null;
		if (cnt_idx && !work.cnt_idx)
		{
			this.req_efe_idx--;
		}
		work.cnt_idx2 = obj.GetComponent<star3>() != null || obj.GetComponent<star4>() != null;
		if (work.cnt_idx2)
		{
			this.req_efe_idx2++;
		}
		if (scale != 1f)
		{
			obj.transform.localScale *= scale;
		}
		if (obj_layer >= 0)
		{
			this.efe_layer_set(obj, obj_layer);
		}
		// Handles cycle 1, 2, …, 32767, then back to 1 (32767 % 32767 + 1), so 0 is never a
		// handle. After 32767 effects a number can repeat, and efe_kill removes the first entry
		// that carries it.
		this.efe_handle_cnt = this.efe_handle_cnt % 32767 + 1;
		work.handle = this.efe_handle_cnt;
		this.efe_work_tbl.Add(work);
		return work.handle;
	}

	private void efe_layer_set(GameObject obj, int layer)
	{
		// The true argument includes inactive children, so parts that switch on later also draw on
		// the chosen layer.
		foreach (Transform tr in obj.GetComponentsInChildren<Transform>(true))
		{
			tr.gameObject.layer = layer;
		}
	}

	// Battle effect no at (x, y, z) in hundredths of a unit on battler tag - 1, starting after wait
	// frames at size; act_pos and tag_pos are where the actor and the target stand (EfeEventControl,
	// tag_mv). The effects share the prefab names of efe_particle_set (RENTALIN.TEXT.no2209 + number).
	// Returns the handle for efe_kill (app.battle_efe_idx), -1 when the effect has no prefab.
	private int effect_request(int no, int x, int y, int z, int tag, int wait, float size, Vector3 act_pos, Vector3 tag_pos)
	{
		// tag is 1-based (tag − 1 is the battler), and the actor is the head of btl_act_que_tbl.
		// wait frames become seconds through FPS: at an FPS of 30, wait 15 gives 0.5. x, y and z
		// are hundredths, so 250 becomes 2.5 units.
		gameSystem.GameLib app = this.gameLibWork;

		this.now_act_ply_obj = this.btl_chr_obj_get(app, (int)app.btl_act_que_tbl[0]);
		this.now_act_ply_pos = act_pos;
		this.now_tag_obj = this.btl_chr_obj_get(app, tag - 1);
		this.now_tag_pos = tag_pos;
		this.req_efe_size = size;
		this.req_efe_delay = wait / (float)Glb.Wk.FPS;
		return this.efe_obj_make(RENTALIN.TEXT.no2209, no, new Vector3(x / 100f, y / 100f, z / 100f), Quaternion.identity, 1f, 0, -1, true);
	}

	/// <summary>
	/// Same as effect_request but drops the handle, so this effect cannot be killed early through
	/// efe_kill.
	/// </summary>
	private void effect_request2(int no, int x, int y, int z, int tag, int wait, float size, Vector3 act_pos, Vector3 tag_pos)
	{
		this.effect_request(no, x, y, z, tag, wait, size, act_pos, tag_pos);
	}

	// Particle effect id of the prefab set name at (x, y, z) + pos in the space of the current layer
	// (draw_2d_req_draw_sub: screen pixels on the 2D camera of cam_layer), turned by rot, started
	// after delay frames with particle size size and object scale scale; layer is the group that
	// draw_req_effect draws. Its callers count it in req_efe_idx where they wait for it (draw_2d_req
	// for a linked row, the farm).
	private void efe_particle_set(int id, int x, int y, int z, int delay, float size, float scale, int layer, Vector3 pos, Vector3 rot, string name)
	{
		this.req_efe_size = size;
		this.req_efe_delay = delay / (float)Glb.Wk.FPS;
		// Unlike effect_request, x, y and z are used as given without dividing by 100. The object
		// is moved onto cam_layer at creation, and it is not counted in req_efe_idx.
		this.efe_obj_make(name, id, new Vector3(x, y, z) + pos, Quaternion.Euler(rot), scale, layer, this.cam_layer, false);
	}

	// Takes effect handle away before it ends (the %e lock release), giving back what it holds in
	// req_efe_idx / req_efe_idx2.
	private void efe_kill(int handle)
	{
		for (int i = 0; i < this.efe_work_tbl.Count; i++)
		{
			EfeWork work = this.efe_work_tbl[i];
			if (work.handle != handle)
			{
				continue;
			}
			// A destroyed object has already handed back its counts through its own scripts, so
			// the counters are only lowered when the object is still alive. The entry is removed
			// either way.
			if (work.obj != null)
			{
				if (work.cnt_idx)
				{
					this.req_efe_idx--;
				}
				if (work.cnt_idx2)
				{
					this.req_efe_idx2--;
				}
				UnityEngine.Object.Destroy(work.obj);
			}
			this.efe_work_tbl.RemoveAt(i);
			break;
		}
	}

	// Once a frame on the field: forgets the effects that have ended.
	private void efe_control()
	{
		// Unity's null test is true for destroyed objects, so entries whose prefab has finished
		// and destroyed itself are removed here.
		this.efe_work_tbl.RemoveAll(work => work.obj == null);
	}

	// Draws the effects of group layer with the current 2D layer, at depth z in front of its requests.
	private void draw_req_effect(int layer, int z)
	{
		foreach (EfeWork work in this.efe_work_tbl)
		{
			if (work.obj == null || work.layer != layer)
			{
				continue;
			}
			// Moves the effect onto the current cam_layer each time it is drawn and replaces only
			// its z, keeping x and y.
			this.efe_layer_set(work.obj, this.cam_layer);
			Vector3 pos = work.obj.transform.position;
			work.obj.transform.position = new Vector3(pos.x, pos.y, z);
		}
	}

	// A new map: every effect still running is taken away, and the black left by a fade out too.
	private void effect_work_init()
	{
		this.gameLibWork.efe_fade_draw_flg = 0;
		// efe_kill always removes the entry it is given (index 0 is the first match for its own
		// handle), so the list shrinks by one per pass and the loop ends.
		while (this.efe_work_tbl.Count > 0)
		{
			this.efe_kill(this.efe_work_tbl[0].handle);
		}
	}

	// The sky of the field map: skybox number no (the script's sky command, or the area the player
	// enters) becomes gameSystem.map_skybox_mat, which GSYS puts back after a pause. map_skybox_tbl names
	// the materials by number; the project holds none, so the sky stays as the camera clears it.
	static readonly string[] map_skybox_tbl = { };
	private void map_skybox_set(gameSystem.GameLib app, int map, int no)
	{
		Material mat = null;
		// An out-of-range or negative number, or sys_skybox_flg being false, gives a null
		// material, which clears RenderSettings.skybox.
		if (this.sys_skybox_flg && no >= 0 && no < map_skybox_tbl.Length)
		{
			mat = Resources.Load(map_skybox_tbl[no]) as Material;
		}
		map_skybox_mat = mat;
		RenderSettings.skybox = mat;
	}

    //エフェクトセット直前のエフェクト位置設定用に、キャラごとのセンターのボーン位置を記録
    private void efe_pos_hosei_data_init(gameSystem.GameLib app, int chr_idx)
    {
        // Records, for each battler (or only chr_idx when it is not −1), the index of its named
        // centre bone within GetComponentsInChildren order, or −1 when it is missing.
        // efe_pos_hosei_chk reads that index into a fresh GetComponentsInChildren call, so it
        // holds only while the hierarchy keeps the same order.
        int num;
        int num4;
        int num3;
        int num5;
        if (chr_idx != -1)
        {
            num3 = chr_idx;
            num4 = chr_idx + 1;
        }
        else
        {
            num3 = 0;
            num4 = app.btl_chr_max;
        }
        for (num5 = num3; num5 < num4; num5++)
        {
            app.center_trans_idx_keep[num5] = -1;
            if (num5 >= app.btl_ply_max)
            {


                if (GSYS.cobj_data_obj[0x9 + num5 - app.btl_ply_max] != null)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Length = 0;
                    stringBuilder.Append(RENTALIN.TEXT.no1753);
                    Transform[] componentsInChildren = GSYS.cobj_data_obj[0x9 + num5 - app.btl_ply_max].GetComponentsInChildren<Transform>();
                    // num3 is reused here as the child count. The outer loop's start bound was
                    // already used, so nothing breaks.
                    num3 = componentsInChildren.Length;
                    num = 0;
                    while (num < num3)
                    {
                        StringBuilder stringBuilder2 = new StringBuilder();
                        stringBuilder2.Append(componentsInChildren[num].gameObject.name);
                        if (stringBuilder.Equals(stringBuilder2))
                        {
                            app.center_trans_idx_keep[num5] = (short)num;
                            break;
                        }
                        num++;
                    }
                }
            }
            else if (GSYS.cobj_data_obj[(int)app.scr_hensu[269 + num5]] != null)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Length = 0;
                stringBuilder.Append(RENTALIN.TEXT.no1754);
                Transform[] componentsInChildren = GSYS.cobj_data_obj[(int)app.scr_hensu[269 + num5]].GetComponentsInChildren<Transform>();
                num3 = componentsInChildren.Length;
                num = 0;
                while (num < num3)
                {
                    StringBuilder stringBuilder2 = new StringBuilder();
                    stringBuilder2.Append(componentsInChildren[num].gameObject.name);
                    if (stringBuilder.Equals(stringBuilder2))
                    {
                        app.center_trans_idx_keep[num5] = (short)num;
                        break;
                    }
                    num++;
                }
            }
        }
    }

    /// <summary>
    /// Moves efe_pos onto battler idx's recorded centre bone and returns 1, or returns 0 leaving it
    /// unchanged. This only happens in battle, when a bone was found and the model exists.
    /// </summary>
    private int efe_pos_hosei_chk(gameSystem.GameLib app, int idx, int efe_no)
    {
        int ret = 0;
        int hash_idx;
        int num;

        if (app.battle_flg && app.center_trans_idx_keep[idx] != -1)
        {
            if (idx >= app.btl_ply_max)
            {
				if (GSYS.cobj_data_obj[0x9 + idx - app.btl_ply_max] == null)
				{
					return ret;
				}
				// Enemies: an effect number listed in non_center_mov_efe_tbl stops the search
				// early (hash_idx < num) and gets no correction. An unlisted one ends with
				// hash_idx == num and is corrected. With the table empty, num is 0, so every enemy
				// effect is corrected.
				num = this.non_center_mov_efe_tbl.Length;
				hash_idx = 0;
				while (hash_idx < num)
				{
					if ((int)this.non_center_mov_efe_tbl[hash_idx] == efe_no)
					{
						break;
					}
					hash_idx++;
				}
			}
			else
			{
				if (GSYS.gobj3d_tbl[(int)app.scr_hensu[269 + idx]] == null)
				{
					return ret;
				}
				num = this.chr_center_mov_efe_tbl.Length;
				hash_idx = 0;
				while (hash_idx < num)
				{
					if ((int)this.chr_center_mov_efe_tbl[hash_idx] == efe_no)
					{
						break;
					}
					hash_idx++;
				}
				// Party: a listed effect is forced to num (corrected), and an unlisted one to num
				// − 1 (not corrected). With chr_center_mov_efe_tbl empty, hash_idx becomes −1, so
				// party effects are corrected only when efe_no is −1.
				if (hash_idx != num)
				{
					hash_idx = num;
				}
				else
				{
					hash_idx = num - 1;
				}
			}
			if (hash_idx == num || efe_no == -1)
			{
				Transform[] componentsInChildren;
				if (idx >= app.btl_ply_max)
				{
					componentsInChildren = GSYS.cobj_data_obj[0x9 + idx - app.btl_ply_max].GetComponentsInChildren<Transform>();
				}
				else
				{
					componentsInChildren = GSYS.cobj_data_obj[(int)app.scr_hensu[269 + idx]].GetComponentsInChildren<Transform>();
				}
				Vector3 position = componentsInChildren[(int)app.center_trans_idx_keep[idx]].gameObject.transform.position;
				// efe_no −1 turns efe_pos into an offset from the bone in x and y, leaving z
				// unchanged. For example, 300 − (int)(1.2 × 100) = 180. Any other efe_no replaces
				// all three coordinates with the bone position.
				if (efe_no == -1)
				{
					app.efe_pos[0] = app.efe_pos[0] - (int)(position.x * 100f);
					app.efe_pos[1] = app.efe_pos[1] - (int)(position.y * 100f);
				}
				else
				{
					app.efe_pos[0] = (int)(position.x * 100f);
					app.efe_pos[1] = (int)(position.y * 100f);
					app.efe_pos[2] = (int)(position.z * 100f);
				}
				ret = 1;
			}
		}
		return ret;
	}


    /// <summary>
    /// Restores the stored colour at full alpha and sets btl_chr_alpha to 100. Mode 0 covers the
    /// party, 1 the enemies, and 2 both. Party members are always restored; enemies only when alive
    /// or when non_jaaku_mon_chk is non-zero.
    /// </summary>
    private void btl_cha_alpha_reset(gameSystem.GameLib app, int mode)
    {
		int num;
		int num2 = 0;
		int num3 = app.btl_ply_max;

 		if (mode == 1) //敵だけ
 		{
			num2 = app.btl_ply_max;
			num3 = app.btl_chr_max;
		}
		else if (mode == 2) //味方と敵
		{
			num3 = app.btl_chr_max;
		}
		
        for (num = num2; num < num3; num++)
        {
			if (non_jaaku_mon_chk(app, num) != 0 || app.btl_chr_hp[num] > 0 || num < app.btl_ply_max)
            {
				//マテリアルの色戻す
				g3d_col_set_chr(app, num, app.btl_chr_col[num, 0], app.btl_chr_col[num,1], app.btl_chr_col[num, 2], 1f, 0);
                app.btl_chr_alpha[num] = 100;
            }
        }
    }

    private void btl_alpha_pos_reset(gameSystem.GameLib app)
    {
        int num;
		for (num = 0; num < app.btl_ply_max; num++)
		{

			if (num >= app.btl_ply_max)
			{
				continue;
			}
			// Flag 0x80000 makes a member fade to 0 instead of to 100 (0x64).
			if ((app.btl_chr_flg[num] & 0x80000) == 0)
			{
				this.btl_chr_alpha_req_set(app, num, 0x64, 1, 0);
			}
			else
			{
				this.btl_chr_alpha_req_set(app, num, 0, 1, 0);
			}
		}
        for (num = 0; num < app.btl_ply_max; num++)
        {
            // Only visible members without flag 0x1000000 are put back, with mode 1 so the current
            // rotation is kept. When btl_efe_cam_roll_flg is set, the acting member alone is asked
            // to turn back to its stored angles.
            if (app.btl_chr_alpha[num] != 0 && (app.btl_chr_flg[num] & 0x1000000) == 0)
            {
                this.btl_chr_pos_reset(app, num, 1, app.btl_chr_pos[num] * 0.4f, app.btl_chr_scale[num, 0], app.btl_chr_scale[num, 1], app.btl_chr_scale[num, 2]);
                if (app.btl_efe_cam_roll_flg && num == (int)app.btl_act_que_tbl[0])
                {
                    this.btl_chr_rotate_req_set(app, num, new Vector3(app.btl_chr_pos_dat[num, 3], app.btl_chr_pos_dat[num, 4], app.btl_chr_pos_dat[num, 5]), 8, 0);
                }
            }
        }
    }

    private void btl_alpha_pos_rreset(gameSystem.GameLib app)
    {
        // For camera types 31, 35 and 36 only the acting battler's colour is restored. Otherwise,
        // and only in btl_pha 6, each visible party member gets alpha 1 or 0 by flag 0x80000 and
        // the same position and rotation reset as btl_alpha_pos_reset.
        if (app.btl_gcam_type == 31 || app.btl_gcam_type == 36 || app.btl_gcam_type == 35)
        {
            this.g3d_col_set_chr(app, (int)app.btl_act_que_tbl[0], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 0], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 1], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 2], 1f, 0);
        }
        else if (app.btl_pha == 6)
        {
            for (int i = 0; i < app.btl_ply_max; i++)
            {
                if (app.btl_chr_alpha[i] != 0)
                {
                    if ((app.btl_chr_flg[i] & 0x80000) == 0)
                    {
                        this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1f, 0);
                    }
                    else
                    {
                        this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 0f, 0);
                    }
                    if ((app.btl_chr_flg[i] & 0x1000000) == 0)
                    {
                        this.btl_chr_pos_reset(app, i, 1, app.btl_chr_pos[i] * 0.4f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
                        if (app.btl_efe_cam_roll_flg && i == (int)app.btl_act_que_tbl[0])
                        {
                            this.btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
                        }
                    }
                }
            }
        }
    }

}
