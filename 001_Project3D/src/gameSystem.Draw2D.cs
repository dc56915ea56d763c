using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スプライト・フォント描画部分の処理
/// </summary>
public partial class gameSystem
{
	public int cam_layer;
	int clip_h;
	int clip_w;
	float clip_x;
	float clip_y;
	public bool[] cobj_tex_del_flg = new bool[300];		// one per tex_tbl slot (loops to 300)
	float draw_ofx;
	float draw_ofy;
	float draw_pofs;
	System.Collections.Generic.Dictionary<int, string> dynamic_font_tex_dict;
	public int end_cam_layer;
	float float_req_cnt;
	int font_render_flg;
	int font_reset_flg;
	GameObject gobj2d;
	System.Collections.Generic.Dictionary<long, int> mtl_dict = new System.Collections.Generic.Dictionary<long, int>();		// material hash -> mtl_tbl index
	int[] mtl_flg = new int[1024];		// one per submesh, at most one per request (req index 0..1023)
	int mtl_idx;
	int[] mtl_s = new int[1024];		// one per submesh, at most one per request (req index 0..1023)
	Material[] mtl_tbl = new Material[500];		// deleteMaterial clears 500
	int[] mtl_tcnt = new int[1024];		// one per submesh, at most one per request (req index 0..1023)
	int[] mtl_tno = new int[1024];		// one per submesh, at most one per request (req index 0..1023)
	float pofs;
	Color req_col2;
	int[] req_mtl = new int[1024];		// one per request (req index 0..1023)
	// clip rectangles pushed by setClipPush (x, y, w, h); no depth in the code: 8
	int[][] save_clip = { new int[4], new int[4], new int[4], new int[4], new int[4], new int[4], new int[4], new int[4] };
	int save_clip_idx;
	int tex_font_ed;
	int tex_font_st;
	int text_font_start_flg;
	float view_scale;

	/*
	 * 2Dオブジェクト描画準備 
	 */
	public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy,int layer_add = -1)
	{
		// Per-layer objects are picked before the layer number is applied to gobj2d.
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		gcam_cam = gcam_cam_tbl[cam_layer];

		// Flips y against a height of 640 so the rectangle's bottom edge becomes its origin.
		// Example: y 0 and h 100 give 540.
		y = 640 - (y + h);
		if (layer_add != -1)
		{
			g2d_camera_init(zoom, view_x + x * view_scale, view_y + y * view_scale, w * view_scale, h * view_scale, w, h, cx, cy, cam_layer + layer_add);
			gobj2d.layer = cam_layer + layer_add;
		}
		else
		{
			g2d_camera_init(zoom, view_x + x * view_scale, view_y + y * view_scale, w * view_scale, h * view_scale, w, h, cx, cy, -1);
			gobj2d.layer = cam_layer;

		}
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}
	
	public int KasanMaterialChk(string mat_name)	//加算マテリアルか判定
	{
		int		i;
		int		rt = 0;
		// Unity appends " (Instance)" to the names of instantiated materials, so the listed names
		// match that form.
		string[] effect_material_name ={ "mon08_2 (Instance)","mon08_g_2 (Instance)", };	//加算の必要なエフェクト

		for (i=0;i < effect_material_name.Length;i++)
		{
			if (effect_material_name[i] == mat_name)	rt = 1;
		}

		return rt;
	}
	public Material loadMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx)
	{
		string		sname = string.Empty;
		Material	smat = null;
		// The shader name gets "zw0" only when zwrite is 0 and gets "co" only when bound. Example:
		// zwrite 1, dblend 2, bind 1, combine 0 gives "db2bi1co0".
		if (zwrite_idx == 0)	sname += "zw" + zwrite_idx;
		sname += "db" + dblend_idx;
		sname += "bi" + bind_idx;
		if (bind_idx == 1)		sname += "co" + combine_idx;

		try
		{
			// Returns null unless cull_idx is 1 and light_idx is 0, and also when creation throws.
			if (cull_idx == 1 && light_idx == 0)
			{
				smat = new Material(Shader.Find(sname));
			}
		}
		catch (Exception e)
		{
		}

		return smat;
	}
	public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode)
	{
		Material smat;
		// Each index takes one decimal digit, then the total is shifted three digits to hold tno.
		// Keys are unique only while every index is below 10 and tno below 1000. Example: zwrite
		// 1, dblend 2, cull 1, bind 1 and tno 5 give 11210 * 1000 + 5 = 11210005.
		Int64 hash = ((Int64)properties_idx + zwrite_idx * 10 + dblend_idx * 100 + cull_idx * 1000 + bind_idx * 10000 + combine_idx * 100000 + light_idx * 1000000) * 1000 + tno;
		int old_idx = -1;
		//リセットモード時
		if (reset_mode != 0)
		{
			//テクスチャが古いマテリアルがあるときは、そのマテリアルを削除
			if (mtl_dict.ContainsKey(hash))
			{
				// Reset mode drops the cached entry but keeps its slot, so the rebuilt material
				// reuses the same index.
				old_idx = mtl_dict[hash];
				mtl_tbl[old_idx] = null;
				mtl_dict.Remove(hash);
			}
		}
		if (mtl_dict.ContainsKey(hash))
		{
			int idx = mtl_dict[hash];
			smat = mtl_tbl[idx];
		}
		else
		{
			//テクスチャが古い物がなかった場合は、新規に登録
			if (old_idx == -1)
			{
				mtl_dict.Add(hash, mtl_idx);
				smat = mtl_tbl[mtl_idx] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
				mtl_idx++;
			}
			//テクスチャが古い物があったの場合は、新規に登録後メインテクスチャを設定
			else
			{
				mtl_dict.Add(hash, old_idx);

				smat = mtl_tbl[old_idx] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx);
			}
		}
		// Set on every call, including cache hits, so a texture replaced in tex_tbl is picked up
		// by the cached material.
		if (bind_idx == 1)	smat.mainTexture = tex_tbl[tno];

		return smat;
	}
	//2dオブジェクト削除
	public void deleteGameObjectRec(int no)
	{
		// Only flags the object. Deletion happens where the flag is read.
		if (GSYS.cobj_data_obj[no] != null)	cobj_data_del_flg[no] = true;
	}
	//テクスチャ削除
	public void deleteTexRec(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			cobj_tex_del_flg[no] = true;
		}
	}
	//2d用マテリアル削除(ゲーム終了時のみ使用予定)
	private void deleteMaterial()
	{
		int i;

		for (i = 0; i< 500; i++)
		{
			if (mtl_tbl[i] != null)
			{
				mtl_tbl[i] = null;
			}
		}
	}
	//描画リクエストをクリア
	public void req_flush(int mode)
	{
		int i,j;

		MeshRenderer	mr = gobj2d.GetComponent<MeshRenderer>();
		MeshFilter		mf = gobj2d.GetComponent<MeshFilter>();
		Mesh		mesh = mf.mesh;
		Vector3[] vertices;
		Vector2[] uv;
		Color[] colors;
		int[][] triangles;
		Material[] materials;
		int tvcnt = 0;
		int ttcnt = 0;
		int total_mtl = 0;

		int bk_mtl = -1;
		int vert_ofs = 0;
		int tri_ofs = 0;
		int[] 		sort_idx = new int[1];

		//ダイナミック版
		dynamic_font_pos_recalc();

		mesh.Clear();

		if (mode == 0)
		{
			sort_idx = new int[req_cnt];

			//depthソート
			for (i=0;i < req_cnt;i++)
			{
				int		dep;
				// Sort key: bit 0x02000000 marks a request with any vertex alpha below 1 or
				// additive blend, bit 0x01000000 marks a textured request, the texture number sits
				// above them, and the request index fills the low 12 bits. Ascending order puts
				// opaque untextured first, groups textured requests by texture, and draws
				// translucent ones last.
				int		req_type = (req_flg[i] & KEY_DIR_1);
				int		blend_type = (req_flg[i] & 0xf0);

				dep = 0;

				for (j = 0; j < req_vcnt[i]; j++)
				{
					if (req_col[i][j].a != 1.0){
						dep |= 0x02000000;
						break;
					}
				}

				if (blend_type == KEY_DIR_2)	dep |= 0x02000000;	//加算ﾌﾞﾚﾝﾄﾞ

				if (req_type == 1)
				{
					dep |= 0x01000000;
					dep |= (req_tno[i] << KEY_DIR_SC_UP);		//tnoをｿｰﾄﾃﾞｰﾀに含むように
				}
				// The index in the low bits keeps equal keys in submission order and is read back
				// with mask 0xfff, so req_cnt must stay below 4096.
				dep |= (i << 0);

				sort_idx[i] = dep;
			}
			Array.Sort(sort_idx);
		}

		//メッシュ作成
		for (i = 0; i < req_cnt; i++)
		{
			int			idx,nxt_idx;

			//表示順別に取得
			if (mode == 0)
			{
				idx = (sort_idx[i] & 0x00000fff) >> 0;		//0から1023はreq_cntのindex
				if (i < req_cnt - 1)
				{
					nxt_idx = (sort_idx[i + 1] & 0x00000fff) >> 0;		//0から1023はreq_cntのindex
				}
				else
				{
					nxt_idx = 0;
				}

			}
			//登録順に取得
			else
			{
				idx = i;
				nxt_idx = i + 1;
			}
			int req_type = (req_flg[idx] & KEY_DIR_1);
			// Recorded before any split, so the request belongs to the submesh still being
			// counted.
			req_mtl[idx] = total_mtl;
			tvcnt += req_vcnt[idx];
			// A quad adds 6 triangle indices and a triangle adds 3, from (vcnt - 2) * 3.
			ttcnt += (req_vcnt[idx] - 2) * 3;
			if (i == req_cnt - 1)
			{
				mtl_tcnt[total_mtl] = ttcnt;
				mtl_flg[total_mtl] = req_flg[idx];
				mtl_tno[total_mtl] = req_tno[idx];
                if (mode == 0)
                {
                    // Only the flag bits of the key are kept. They decide zwrite below.
                    mtl_s[total_mtl] = (sort_idx[i] & 0x7f000000) >> 0;
                }
                else
                {
                    // Mode 1 always takes the translucent path, so zwrite is 1.
                    mtl_s[total_mtl] = 0x02000000;
                }
                total_mtl++;
				ttcnt = 0;
			}
			else
			{
				// A new submesh starts whenever flags change, or the texture changes for a
				// textured request. In mode 0 the sort keeps like requests adjacent. In mode 1,
				// alternating flags produce one submesh per request.
				if (req_flg[idx] != req_flg[nxt_idx] || (req_type == 1 && req_tno[idx] != req_tno[nxt_idx]))
				{
					mtl_tcnt[total_mtl] = ttcnt;
					mtl_flg[total_mtl] = req_flg[idx];
					mtl_tno[total_mtl] = req_tno[idx];
                    if (mode == 0)
                    {
                        mtl_s[total_mtl] = (sort_idx[i] & 0x7f000000) >> 0;
                    }
                    else
                    {
                        mtl_s[total_mtl] = 0x02000000;
                    }
                    total_mtl++;
					ttcnt = 0;
				}
			}
		}

		mesh.subMeshCount = total_mtl;

		vertices 	= new Vector3[tvcnt];
		uv 			= new Vector2[tvcnt];
		colors		= new Color[tvcnt];

		triangles = new int[total_mtl][];
		for (i = 0; i < total_mtl; i++)
		{
			triangles[i] = new int[mtl_tcnt[i]];
		}

		materials = new Material[total_mtl];

		//多分想像以上に重い
		for (i = 0; i < req_cnt; i++)
		{
			int			idx;

			//表示順別に取得
			if (mode == 0)
			{
				idx = (sort_idx[i] & 0x00000fff) >> 0;		//0から1023はreq_cntのindex
			}
			//登録順に取得
			else
			{
				idx = i;
			}

			int req_type = (req_flg[idx] & KEY_DIR_1);
			int blend_type = (req_flg[idx] & 0xf0);

			// Offsets restart per submesh. This relies on this loop visiting requests in the same
			// order as the counting loop.
			if (bk_mtl != req_mtl[idx])
			{
				tri_ofs = 0;
				bk_mtl = req_mtl[idx];
			}
			for (j = 0; j < req_vcnt[idx]; j++)
			{
				vertices[vert_ofs + j] = req_vert[idx][j];
			}
			if (req_type == 1)
			{
				for (j = 0; j < req_vcnt[idx]; j++)
				{
					uv[vert_ofs + j] = req_uv[idx][j];
				}
			}
			for (j = 0; j < req_vcnt[idx]; j++)
			{
				colors[vert_ofs + j] = req_col[idx][j];
			}

			triangles[bk_mtl][tri_ofs + 0] = (vert_ofs + 0);
			triangles[bk_mtl][tri_ofs + 1] = (vert_ofs + 1);
			triangles[bk_mtl][tri_ofs + 2] = (vert_ofs + 2);
			// A quad becomes triangles (0,1,2) and (2,3,0). A triangle uses only the first three
			// vertices.
			if (req_vcnt[idx] == 4)
			{
				triangles[bk_mtl][tri_ofs + 3] = (vert_ofs + 2);
				triangles[bk_mtl][tri_ofs + 4] = (vert_ofs + 3);
				triangles[bk_mtl][tri_ofs + 5] = (vert_ofs + 0);
			}
			vert_ofs += req_vcnt[idx];
			tri_ofs += (req_vcnt[idx] - 2) * 3;
		}
		mesh.vertices 	= vertices;
		mesh.uv 		= uv;
		mesh.colors 	= colors;

		for (i = 0; i < total_mtl; i++)
		{
			int			type = (mtl_flg[i] & KEY_DIR_1);
			int			blend_type = (mtl_flg[i] & 0xf0);
			int			dblend_idx = blend_type >> 4;
			Material	mat = null;

			int zwrite;
			mesh.SetTriangles(triangles[i], i);

            if ((mtl_s[i] & 0x02000000) == 0)
            {
                zwrite = 0;
            }
            else
            {
                zwrite = 1;
            }
			if (type == 1)
			{
				int		bind_w;
				// Slot 299 holds the font texture (see text_font_reload), so the font material is
				// built with combine 1.
				if (mtl_tno[i] < 299)	bind_w = 0;
				else					bind_w = 1;
				mat = makeMaterial(0, zwrite, dblend_idx, 1, 1, bind_w, 0, mtl_tno[i], 0);		//UIテクスチャ
			}
			else
			{
				mat = makeMaterial(0, zwrite, dblend_idx, 1, 0, 0, 0, 0, 0);		//UIテクスチャ
			}
			materials[i] = mat;
		}
		mr.materials = materials;

		//終了処理
		if (req_cnt > 0 || g3d_req_cnt > 0)
		{
			req_cnt = 0;
			g3d_req_cnt = 0;
			cam_layer++;
		}
	}
	/*
	 * テクスチャ
	 */
	private int makeTexture(int no,string name, int type)
	{
		int rt = -1;

		try
		{

			// The old texture is destroyed before loading, so a failed load leaves the slot empty
			// and returns -1.
			deleteTexture(no);

			if (type == 0)
			{
				// The 4x4 size is a placeholder. LoadImage resizes the texture to the image.
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			}
			else
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}

			byte[] obj_buff;
			int size;

			obj_buff = sysFile.fread_buff(name,out size, japan);
			tex_tbl[no].LoadImage(obj_buff);

			cobj_tex_del_flg[no] = false;	//新規作成物なのでリセットしておく

			rt = no;
		}
		catch (Exception e)
		{
		}

		return rt;
	}
	//バッファからテクスチャ作成(png/jpg)
	private int makeTexture(int no, byte[] buff, int type)
	{
		int rt = -1;

		try
		{

			deleteTexture(no);

			if (type == 0)
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			}
			else
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}

			tex_tbl[no].LoadImage(buff);

			cobj_tex_del_flg[no] = false;	//新規作成物なのでリセットしておく

			rt = no;
		}
		catch (Exception e)
		{
		}

		return rt;
	}
	//マテリアルにセットするテクスチャを読み込み
	private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg,int reset_mode)
	{
		int		i;
		int		set_tex_idx = -1;

		//既に同じテクスチャを使用しているかチェック
		for (i = 0; i < 300; i++)
		{
			// Reuses any of the first 300 slots already loaded from the same name.
			if (String.Compare(keep_read_tex_name[i], tex_name) == 0)
			{
				set_tex_idx = i;
				break;
			}
		}

		//同じテクスチャがなかった場合
		if (set_tex_idx == -1)
		{
			makeTexture_png(tex_idx, tex_name, 1);
			// The name is recorded under tex_idx so later calls reuse this slot.
			keep_read_tex_name[tex_idx] = tex_name;
			set_tex_idx = tex_idx;
		}

		GSYS.set_material(obj_idx, set_tex_idx, dblend, flg,reset_mode);
	}
	/*
	 * テクスチャ
	 */
	private int makeTexture_png(int no, string name, int type)
	{
		int rt = -1;

		try
		{

			deleteTexture2(no);

			if (GSYS.assetBundleResources != null)
			{
				// Bundle assets are looked up with a ".png" suffix, while Resources.Load takes the
				// name without an extension.
				tex_tbl[no] = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(name) + ".png") as Texture2D;
			}
			else
			{
				tex_tbl[no] = Resources.Load(name) as Texture2D;
			}

			// Not found returns -1 and leaves the slot null.
			if (tex_tbl[no] == null)	return (-1);

            cobj_tex_del_flg[no] = false;   //新規作成物なのでリセットしておく

            rt = no;
		}
		catch (Exception e)
		{
		}

		return rt;
	}
	//テクスチャ削除
	public void deleteTexture(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			UnityEngine.Object.Destroy(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}
	public void deleteTexture2(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			// Loaded assets are released with UnloadAsset, unlike textures created by makeTexture,
			// which deleteTexture destroys.
			Resources.UnloadAsset(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}
	//テクスチャサイズ取得
	private int tex_getWidth(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			return tex_tbl[no].width;
		}
		return 0;
	}
	private int tex_getHeight(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			return tex_tbl[no].height;
		}
		return 0;
	}
	/*
	 * 画像番号ごとの読み込み・解放 (image_*)
	 * Image number n (0..80) keeps its texture in tex_tbl[n], below the model textures from 100.
	 * shared_data.all_img[n] is n while it is loaded and -1 while it is free; img_type_tbl[n] 1 draws
	 * it cut from the sheet through the all_ptn patterns (draw_ptn_trans, draw_ptn_img).
	 */
	const int SYS_TEX_TOP = 81;		// image_set_tbl: the system textures follow the image numbers 0..80 in tex_tbl

	// GSYS.system_exec calls this once before the first game_exec with the number of system textures.
	public void image_set_tbl(int num)
	{
		// tex_tbl: 0..80 images, 81.. system textures, 100..298 models and effects (GSYS frees 100..299),
		// 299 the font (map_img_set).
		if (tex_tbl == null)			tex_tbl = new Texture2D[300];
		if (keep_read_tex_name == null)
		{
			keep_read_tex_name = new string[300];
			keep_read_tex_name_reset();
		}
		// shared_data.sys_tex_font[i] is the tex_tbl slot of system texture i (SprReqSub, Iget_image_width).
		for (int i = 0; i < num && i < shared_data.sys_tex_font.Length; i++)
		{
			shared_data.sys_tex_font[i] = SYS_TEX_TOP + i;
		}
	}
	// Loads resource res as image img unless img already holds it. false when the resource is missing;
	// the image then stays free, which the drawing code checks (all_img == -1).
	private bool image_load(GameLib app, string res, int img)
	{
		if (shared_data.all_img[img] != -1 && keep_read_tex_name[img] == res)	return true;
		image_delete(app, img);
		if (makeTexture_png(img, res, 1) < 0)	return false;
		keep_read_tex_name[img] = res;
		shared_data.all_img[img] = img;
		app.img_type_tbl[img] = 1;
		return true;
	}
	// Patterns ptn_top.. of image img: four values each (x, y, w, h on the sheet) into all_ptn, and
	// all_idx pointing them at the image.
	private void image_ptn_set(GameLib app, int img, short[] ptn, int ptn_top)
	{
		if (ptn == null || ptn_top < 0)	return;
		for (int i = 0; i < ptn.Length / 4; i++)
		{
			app.all_idx[ptn_top + i] = img;
			Array.Copy(ptn, i * 4, app.all_ptn, (ptn_top + i) * 4, 4);
		}
	}
	// n patterns that are each one plain rectangle: the corner 4 x 4 of a sheet (the size of blank placeholder art).
	static short[] plain_ptn(int n)
	{
		short[] ptn = new short[n * 4];
		for (int i = 0; i < n; i++)
		{
			ptn[i * 4 + 2] = 4;
			ptn[i * 4 + 3] = 4;
		}
		return ptn;
	}
	// name is the sheet, file_no its number, joined as the loaders join names and numbers (map_img_set:
	// font name + number). pal is a palette number; KEY_ALL_WORK_IDX means none, and a recoloured sheet
	// is its own resource "name + file_no + _ + pal".
	public void image_ptn_set_name_png(GameLib app, string name, int img, short[] ptn, int ptn_top, int file_no, int pal)
	{
		string res = name + file_no;
		if (pal != KEY_ALL_WORK_IDX)	res += "_" + pal;
		if (image_load(app, res, img))
		{
			image_ptn_set(app, img, ptn, ptn_top);
		}
	}
	// The paletted form: gameSystem.ItemList.cs passes the monster image as 9999 + number (and takes 9999 off
	// again itself); the pattern is given by name, and every caller passes none.
	private void image_ptn_set_name(GameLib app, string name, int img, string ptn_name, int ptn_top, int file_no, int pal)
	{
		if (file_no >= 9999)	file_no -= 9999;
		image_ptn_set_name_png(app, name, img, null, ptn_top, file_no, pal);
	}
	// One whole PNG as image img.
	private void image_set_png(GameLib app, string name, int img)
	{
		image_load(app, name, img);
	}
	public void image_delete(GameLib app, int img)
	{
		if (shared_data.all_img[img] == -1)	return;
		// Loaded through makeTexture_png, so unloaded rather than destroyed.
		deleteTexture2(shared_data.all_img[img]);
		keep_read_tex_name[img] = "";
		shared_data.all_img[img] = -1;
		app.img_type_tbl[img] = 0;
	}
	private void Iimage_free(int img)
	{
		image_delete(gameLibWork, img);
	}
	// Size of the texture in tex_tbl slot tno (callers pass shared_data.sys_tex_font entries).
	private int Iget_image_width(int tno)
	{
		return tex_getWidth(tno);
	}
	private int Iget_image_height(int tno)
	{
		return tex_getHeight(tno);
	}
	// The field screen's own images (image number, resource name): app_image_load loads them in the
	// field phase and app_image_delate frees them. The project holds no names for them, so the table is
	// empty until those resources exist.
	static readonly int[] app_image_no_tbl = { };
	static readonly string[] app_image_name_tbl = { };
	private void app_image_load()
	{
		for (int i = 0; i < app_image_no_tbl.Length; i++)
		{
			image_load(gameLibWork, app_image_name_tbl[i], app_image_no_tbl[i]);
		}
	}
	private void app_image_delate(GameLib app)
	{
		for (int i = 0; i < app_image_no_tbl.Length; i++)
		{
			image_delete(app, app_image_no_tbl[i]);
		}
	}
	// Closes the requests of the current layer and opens the next 2D layer, the pairing the callers use
	// around 3D objects (req_flush(1), then g2d_req_init).
	private void i3d_flush(GameLib app)
	{
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer], -1);
	}
	private void set_pofs(float ofs)
	{
		pofs = ofs;
	}
	private void set_draw_ofs(float ofx, float ofy)
	{
		draw_ofx = ofx + G2dCameraOffsetX;
		draw_ofy = ofy + G2dCameraOffsetY;
	}
	/*
	 * フォント
	 */
	public void text_font_reload(int mode = 0)
	{
		if (mode != 0)
		{
			// A nonzero mode reloads only after the font has been started once.
			if (text_font_start_flg == 0)	return;
		}
		font_reset_flg = 1;
		text_font_start_flg = 1;
		for (int i = 0; i < 1; i++)
		{
			tex_font_res[i] = null;
			string tex_font_path;
			tex_font_path = "font/ume-tgc5_" + i;
			if (GSYS.assetBundleResources != null)
			{
				tex_font_res[i] = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(tex_font_path)) as Font;

				//マテリアル設定
				GSYS.setMaterialAssetBundleResources(tex_font_res[i].material);
			}
			else
			{
				tex_font_res[i] = Resources.Load(tex_font_path) as Font;
			}
			// The font's texture occupies slot 299, which makes it drawable through tex_tbl.
			tex_tbl[299 + i] = (Texture2D)tex_font_res[i].material.mainTexture;
		}
	}
	//テクスチャフォント初期化(ゲーム起動時)
	private void tex_font_init()
	{
		dynamic_font_tex_dict = new Dictionary<int, string>();
		font_str_req_dict = new Dictionary<int, FontStrReqPos>();
		tex_font_st = 0;
		tex_font_ed = 0;

		text_font_reload();

		font_render_flg = 0;
		for (int i = 0; i < 1; i++)
		{
			CharacterInfo info;
			// If 'A' is already present, the font is treated as pre-rendered and per-character
			// requests are skipped.
			if (tex_font_res[i].GetCharacterInfo('A', out info))
			{
				font_render_flg = 1;
				break;
			}
		}

		font_reset_flg = 1;
	}
	//テクスチャの1文字描画
	////////テクスチャフォント
	private void tex_font_req(string str, float x, float y, Color col)
	{
		int i, j;
		// Sizes are relative to a 28-pixel base. font_size 14 gives scale 0.5.
		float scale = font_size / 28.0f;
		float scale_offset;
		if (japan) scale_offset = ((float)font_size + 2)/ 28.0f;
		else scale_offset = ((float)font_size + 1)/ 28.0f;

        y += 25 * scale_offset;         //y軸補正

        for (i = 0; i < str.Length; i++)
		{
			if (font_render_flg == 0)
			{
				// With a dynamic font, each character must be requested into the font texture
				// before its info can be read.
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
			}
			for (j = 0; j < 1; j++)
			{
				CharacterInfo info;
				if (tex_font_res[j].GetCharacterInfo(str[i], out info))
				{
					//全角スペースは全角幅にしておく
					draw_dynamic_str_tex(299, x, y, scale, scale, col, 0, info, j);
					if(str[i] == '　')
					{
						x += 28 * scale;
					}
					else
					{
						x += info.width * scale;
					}
					break;
				}
			}
			//存在しない文字はズレないように補正
			if (j >= 1)
			{
				x += 28 * scale;
			}
		}
	}
	//文字幅判定
	private int str_getWidth(string str)
	{
		int i,j;
		float scale = font_size / 28.0f;
		float w=0;
		float matrix;

		for (i = 0; i < str.Length; i++)
		{
			if (font_render_flg == 0)
			{
				tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
			}
			for(j = 0; j < 1; j++)
			{
				CharacterInfo info;
				if (tex_font_res[j].GetCharacterInfo(str[i], out info))
				{
					// Characters missing from the font add no width here, unlike in tex_font_req.
					w += info.width;
					break;
				}
			}
		}
		// Rounds half up. Example: w 50 at scale 0.5 gives 25.5 before the cast, so 25.
		matrix = (w * scale + 0.5f);
		return (int)(matrix);
	}
	//文字基本高さ判定
	private int str_getHeight()
	{
		float scale = font_size / 28.0f;
		return (int)(28 * scale + 0.5f);
	}
	//基本描画ルーチン
	//座標セット
	private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
    {

        vert[0] = new Vector3(x0+draw_ofx, y0+draw_ofy, float_req_cnt);
        vert[1] = new Vector3(x1+draw_ofx, y1+draw_ofy, float_req_cnt);
        vert[2] = new Vector3(x2+draw_ofx, y2+draw_ofy, float_req_cnt);
        vert[3] = new Vector3(x3+draw_ofx, y3+draw_ofy, float_req_cnt);

    }
	//回転座標セット
	private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
	{
		int i;

		rcx += draw_ofx;
		rcy += draw_ofy;
		for (i = 0;i < 4;i++)
		{
			 float dx = vert[i].x - rcx;
			 float dy = vert[i].y - rcy;
			 float x2 = (float)(rcx + dx * Math.Cos(toRadians(roll)) + dy * Math.Sin(toRadians(roll)));
			 float y2 = (float)(rcy - dx * Math.Sin(toRadians(roll)) + dy * Math.Cos(toRadians(roll)));
			 vert[i] = new Vector3(x2, y2, vert[i].z);
		}
	}
	//uvセット
	private void set_uv(Vector2[] uv,int tno, float x, float y, float w, float h, int hanten)
	{
		// UVs are inset by pofs on each edge. v is flipped because texture v runs bottom-up.
		float u0 = (x + pofs) / tex_tbl[tno].width;
		float v0 = 1.0f - (y + pofs) / tex_tbl[tno].height;
		float u1 = (x + w - pofs) / tex_tbl[tno].width;
		float v1 = 1.0f - (y + h - pofs) / tex_tbl[tno].height;

		// hanten swaps u0 and u1 to mirror horizontally.
		if (hanten == 0)
		{
			uv[0] = new Vector2(u0, v0);
			uv[1] = new Vector2(u1, v0);
			uv[2] = new Vector2(u1, v1);
			uv[3] = new Vector2(u0, v1);
		}
		else
		{
			uv[0] = new Vector2(u1, v0);
			uv[1] = new Vector2(u0, v0);
			uv[2] = new Vector2(u0, v1);
			uv[3] = new Vector2(u1, v1);
		}
	}
	//指定拡大描画
	private void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy, float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten)
	{
		if (tex_tbl[tno] == null)	return;

        // Pads the quad by draw_pofs on every side before clipping.
        x -= draw_pofs;
        y -= draw_pofs;
        w += draw_pofs;
        h += draw_pofs;

        // Clipping applies only to unrotated images. Overshoot in screen pixels is divided by the
        // scale to get texels. Example: x -10, clip_x 0 and sx 2 trim 5 texels from w and advance
        // u by 5.
        if (clip_enable_flg && roll == 0.0f) {
			if (x < clip_x)
			{
				w -= (clip_x - x) / sx;
				// When mirrored, trimming the left screen edge removes texels from the right of
				// the source, so u stays put. The right-edge case moves u instead.
				if (hanten == 0)	u += (clip_x - x) / sx;
				x = clip_x;
			}
			if (y < clip_y)
			{
				h -= (clip_y - y) / sy;
				v += (clip_y - y) / sy;
				y = clip_y;
			}
			if (x + w * sx > clip_x + clip_w)
			{
				if (hanten != 0)	u += w - (clip_x + clip_w - x) / sx;
				w = (clip_x + clip_w - x) / sx;
			}
			if (y + h * sy > clip_y + clip_h)
			{
				h = (clip_y + clip_h - y) / sy;
			}
			if (w <= 0 || h <= 0)	return;
		}

		float xw = x + w * sx;
		float yh = y + h * sy;

		req_tno[req_cnt] = tno;
		set_vert(req_vert[req_cnt],x, y, xw, y, xw, yh, x, yh);
		if (roll != 0)
		{
			// roll_vert turns the opposite way, so the angle is inverted here.
			roll = 360 - roll;
			roll_vert(req_vert[req_cnt],roll, x + rcx * sx, y + rcy * sy);
		}
        
		set_uv(req_uv[req_cnt],tno, u, v, w, h, hanten);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = (flg | 1);
		req_cnt++;
		// Each request gets a z 0.1 higher than the previous one, following submission order.
		float_req_cnt += 0.1f;

	}
	//矩形塗りつぶし
	private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3)
	{
		if (clip_enable_flg)
		{
			if (x < clip_x)
			{
				w -= clip_x - x;
				x = clip_x;
			}
			if (y < clip_y)
			{
				h -= clip_y - y;
				y = clip_y;
			}
			if (x + w > clip_x + clip_w)
			{
				w = clip_x + clip_w - x;
			}
			if (y + h > clip_y + clip_h)
			{
				h = clip_y + clip_h - y;
			}
			if (w <= 0 || h <= 0)	return;
		}

		float		xw = x + w;
		float		yh = y + h;

		set_vert(req_vert[req_cnt],x, y, xw, y, xw, yh, x, yh);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = (flg | 0);
		req_cnt++;
		float_req_cnt += 0.1f;
	}
	//矩形枠描画
	private void drawRect(float x, float y, float w, float h, Color col)
	{
		drawLine(x, y, x + w, y, col);
		drawLine(x, y + h, x + w, y + h, col);
		drawLine(x, y, x, y + h, col);
		drawLine(x + w, y, x + w, y + h, col);
	}

	private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col0, Color col1, Color col2)
	{
		if (flg == Glb.Def.SPR_BLEND_ADD)	flg = KEY_DIR_2;

		// The fourth vertex is filled but never used, since vcnt is 3.
		set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = (flg | 0);
		req_cnt++;
		float_req_cnt += 0.1f;
	}
	private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2,int flg,Color col)
	{
		//これだと、若干拙いが、ラインでしょうがないでしょう.....
		if (flg == Glb.Def.SPR_BLEND_ADD)	flg = KEY_DIR_2;

		drawLine(x0, y0, x1, y1, col,1,flg);
		drawLine(x1, y1, x2, y2, col,1,flg);
		drawLine(x0, y0, x2, y2, col,1,flg);
	}
	private void drawLine(float x0, float y0, float x1, float y1, Color col,float h, int flg)
	{
		// Shifts y so a line of thickness h is centred on its endpoints. A line with h 1 is not
		// moved.
		y0 -= (h / 2 - 0.5f);
		y1 -= (h / 2 - 0.5f);
		int i;

		// A line is drawn as a quad 1.4 longer than the segment, rotated about its start.
		// 0.017453292519943295 is pi/180, so rol is in degrees.
		float w = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.4f;
		float xw = x0 + w;
		float yh = y0 + h;
		float rol = (float) (Math.Atan2((y0 - y1), (x1 - x0)) / 0.017453292519943295);
		set_vert(req_vert[req_cnt], x0, y0, xw, y0, xw, yh, x0, yh);
		if (rol != 0)
		{
			roll_vert(req_vert[req_cnt],rol, x0 + 0.5f, y0 + h / 2);
		}
		for (i = 0; i < 4; i++)
		{
			req_col[req_cnt][i] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = (flg | 0);
		req_cnt++;
		float_req_cnt += 0.1f;
	}
	private void drawLine(float x0, float y0, float x1, float y1, Color col)
	{
		drawLine(x0, y0, x1, y1, col, 1.0f, 0);
	}

	private void setClip(int x, int y, int sx, int sy)
	{
		// Clamps the clip rectangle to the screen. setClip2 stores values without clamping.
		if (x < -screen_ofx)
		{
			sx += x - (-screen_ofx);
			x = -screen_ofx;
		}
		if (y < -screen_ofy)
		{
			sy += y - (-screen_ofy);
			y = -screen_ofy;
		}
		if (x + sx > screen_width)
		{
			sx = screen_width - x;
		}
		if (y + sy > screen_height)
		{
			sy = screen_height - y;
		}
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	//バトル用
	private void setClip2(int x, int y, int sx, int sy)
	{
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	private void setClipPush()
	{
		save_clip[save_clip_idx][0] = (int)clip_x;
		save_clip[save_clip_idx][1] = (int)clip_y;
		save_clip[save_clip_idx][2] = (int)clip_w;
		save_clip[save_clip_idx][3] = (int)clip_h;
		save_clip_idx++;
	}
	/// <summary>
	/// Restoring goes through setClip, so a saved rectangle is clamped again and was truncated to
	/// int on push.
	/// </summary>
	private void setClipPop()
	{
		save_clip_idx--;
		setClip(save_clip[save_clip_idx][0], save_clip[save_clip_idx][1], save_clip[save_clip_idx][2], save_clip[save_clip_idx][3]);
	}

	//自分自身でカメラセットアップしたなら、終了時に呼ぶ
	public void req_end()
	{
		int ll = cam_layer;
		if (gameLibWork.btl_cam_obj_res != null)		ll = cam_layer + KEY_DIR_2 + 1 + 1;
		if (ll > 1) ll--;
		end_cam_layer = ll;
	}
	//イメージ描画
	private void setColor(int rgb)
	{
		// Blue is the low byte and green the next. Alpha in the two-argument form is 0 to 255.
		req_col2 = new Color((rgb >> KEY_DIR_2 & 0xff) / 255.0f, (rgb >> 8 & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, 1.0f);
	}
	private void setColor(int rgb,int a)
	{
		req_col2 = new Color((rgb >> KEY_DIR_2 & 0xff) / 255.0f, (rgb >> 8 & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, a / 255.0f);
	}
	private int ptn_getWidth(int num)
	{
		// Numbers of 200 and above select entry num - 200 in all_ptn, four ints per entry: x, y,
		// w, h. Lower numbers are tex_tbl slots.
		if (num >= 200)
		{
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 2];
		}
		else
		{
			return tex_getWidth(num);
		}
	}
	private int ptn_getHeight(int num)
	{
		if (num >= 200)
		{
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 3];
		}
		else
		{
			return tex_getHeight(num);
		}
	}

	private void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha)
	{
		int idx;
		float w, h, x2, y2;

		if (num >= 200)
		{
			num -= 200;
			idx = shared_data.all_img[(int)gameLibWork.all_idx[num]];
			w = gameLibWork.all_ptn[num * 4 + 2];
			h = gameLibWork.all_ptn[num * 4 + 3];
			x2 = gameLibWork.all_ptn[num * 4 + 0];
			y2 = gameLibWork.all_ptn[num * 4 + 1];
		}
		else
		{
			idx = num;
			w = ptn_getWidth(num);
			h = ptn_getHeight(num);
			x2 = 0;
			y2 = 0;
		}

		Color col = new Color(rgb_alpha,rgb_alpha,rgb_alpha,alpha);
		drawImage(idx, x, y, x2, y2, w, h, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);
	}
	private void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha)
	{
		// Percentages become fractions, so 50 becomes 0.5.
		_drawImage_f(num, x, y, perx / 100.0f, pery / 100.0f, alpha / 100.0f, rgb_alpha / 100.0f);
	}
	private void _drawImage(int num, int x, int y, int perx, int pery)
	{
		_drawImage(num, x, y, perx, pery, 100, 100);
	}
	private void _drawImage(int num, int x, int y)
	{
		_drawImage(num, x, y, 100, 100);
	}
	private void _drawImageCenter(int num, int x, int y)
	{
		// Centres horizontally only.
		x = x - ptn_getWidth(num) / 2;
		_drawImage(num, x, y);
	}
	//矩形塗りつぶし(基本は裏バッファへ。screen_bgの場合はmain wind対応)
	private void fillRect(int x, int y, int w, int h, int flg)
	{
		fillRect(x, y, w, h, flg, req_col2, req_col2, req_col2, req_col2);
	}
	private void __fillRect(int x, int y, int w, int h)
	{
		fillRect(x, y, w, h, 0);
	}
	private void fillRect_half(int x, int y, int w, int h, int alpha)
	{
		// Alpha here is 0 to 100. fillRect_halfRGB takes 0 to 255.
		Color col = new Color(req_col2.r, req_col2.g, req_col2.b, (float)alpha / 100);
		fillRect(x, y, w, h, 0, col, col, col, col);
	}
	//矩形塗りつぶし(基本は裏バッファへ。screen_bgの場合はmain wind対応)色指定
	private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend)
	{
		float r = (rgb >> KEY_DIR_2 & 0xff) / 255.0f;
		float g = (rgb >> 8 & 0xff) / 255.0f;
		float b = (rgb & 0xff) / 255.0f;
		Color col = new Color(r, g, b, (float)alpha / 255);

		int flg = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD)	flg = KEY_DIR_2;

		fillRect(x, y, w, h, flg, col, col, col, col);
	}
	//矩形塗りつぶし
	private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec)
	{
		Color col0 = new Color((rgb0 >> KEY_DIR_2 & 0xff) / 255.0f, (rgb0 >> 8 & 0xff) / 255.0f, (rgb0 & 0xff) / 255.0f, alpha0 / 100.0f);
		Color col1 = new Color((rgb1 >> KEY_DIR_2 & 0xff) / 255.0f, (rgb1 >> 8 & 0xff) / 255.0f, (rgb1 & 0xff) / 255.0f, alpha1 / 100.0f);
		int flg = 0;
		if (blend == Glb.Def.SPR_BLEND_ADD)	flg = KEY_DIR_2;
		// vec 0 gives col0 to the corners on the y edge and col1 to those on the y + h edge.
		// Otherwise the gradient runs from x to x + w. Alpha is 0 to 100.
		if (vec == 0)	fillRect(x, y, w, h, flg, col0, col0, col1, col1);
		else			fillRect(x, y, w, h, flg, col0, col1, col1, col0);
	}
	//矩形枠描画(基本は裏バッファへ。screen_bgの場合はmain wind対応)
	private void drawRect(int x, int y, int w, int h)
	{
		drawRect(x, y, w, h, req_col2);
	}
	private void drawLine(int x0, int y0, int x1, int y1)
	{
		drawLine(x0, y0, x1, y1, req_col2);
	}
	private void drawLineWidth(int x, int y, int w)
	{
		drawLine(x, y, x + w - 1, y);
	}
	private void drawLineHeight(int x, int y, int h)
	{
		drawLine(x, y, x, y + h - 1);
	}

	/*
 * フォント
 */
	private void font_init()
	{
		set_font_type(0);
	}

	/*
	 * 描画要求: フレーム開始、全画面の2D準備、色、矩形、スプライト要求
	 */
	// SprReqSort asks the next SprReqTrans to hand over the queue sorted (req_flush mode 0).
	bool spr_req_sort_flg;

	// Start of a frame's drawing, before g2d_req_init (GSYS.Update): the queue is empty, the layers
	// restart at 0, every layer set up last frame is switched off until g2d_req_init takes it again,
	// and the clip is the whole screen.
	public void req_init()
	{
		int i;

		req_cnt = 0;
		g3d_req_cnt = 0;
		float_req_cnt = 0;
		cam_layer = 0;
		shared_data.spr_req_cnt = 0;
		spr_req_sort_flg = false;
		if (font_str_req_dict != null) font_str_req_dict.Clear();
		if (gcam_tbl != null)
		{
			for (i = 0; i < gcam_tbl.Length; i++)
			{
				if (gcam_tbl[i] != null) gcam_tbl[i].SetActive(false);
				if (gobj2d_tbl[i] != null) gobj2d_tbl[i].SetActive(false);
			}
		}
		save_clip_idx = 0;
		setClip(-screen_ofx, -screen_ofy, screen_width, screen_height);
	}

	// The whole 960x640 canvas, centred on (480, 320) as paint_scr places the 2D camera.
	public void g2d_req_init(float zoom, int layer_add)
	{
		g2d_req_init(zoom, 0, 0, disp_width, disp_height, disp_width / 2, disp_height / 2, layer_add);
	}

	// Current colour for fills, lines and text (0xRRGGBB); shared_data.now_col keeps it for the
	// callers that save and restore it (gameSystem.MenuCommon.cs wep_name_draw).
	void __setColor(GameLib app, int rgb)
	{
		shared_data.now_col = rgb;
		setColor(rgb);
	}

	void _fillRect(int x, int y, int w, int h)
	{
		__fillRect(x, y, w, h);
	}

	// argb carries the alpha in its top byte (0x7F000000 is half-transparent black, -16777216
	// opaque black). blend Glb.Def.SPR_BLEND_ADD adds, as does shared_data.alpha_mode set to it by
	// top_half_draw's table; alpha_on 0 ignores the alpha byte (every caller passes 1).
	public void fillRectRGB(int x, int y, int w, int h, int argb, int blend, int alpha_on)
	{
		int alpha = (argb >> 24) & 0xff;

		if (alpha_on == 0) alpha = 255;
		if (shared_data.alpha_mode == Glb.Def.SPR_BLEND_ADD) blend = Glb.Def.SPR_BLEND_ADD;
		fillRect_halfRGB(x, y, w, h, argb & 0xffffff, alpha, blend);
	}

	// Alphas in percent; vec 0 runs the gradient from the top edge down, otherwise left to right.
	void fillRectGradationRGB(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
	{
		fill_gradation(x, y, w, h, rgb0, rgb1, alpha0, alpha1, 0, vec);
	}

	// Pads every quad drawn by drawImage by ofs pixels (gctrl_scr_map_write sets it around the map
	// and puts it back to 0 on every exit).
	void set_draw_pofs(int ofs)
	{
		draw_pofs = ofs;
	}

	// Insets the UVs by ofs texels (0.91 while map tiles are drawn, so neighbouring tiles do not bleed).
	void set_tex_pofs(float ofs)
	{
		set_pofs(ofs);
	}

	// Common part of the sprite requests. tex is a tex_tbl slot. u or v below 0 start at the texture
	// edge and w or h of 0 or less take the rest of the texture (the title passes -1 for "whole").
	// turn mirrors, as do flag 4096 and shared_data.sprite_hanten_flg; flag 8192 flips upside down
	// (mirror and half turn); flag 0x08 adds (blend); rot and rot2 turn clockwise in degrees about the
	// sprite centre; sx, sy are scale factors; alpha is 0..100 and col the tint.
	void spr_req_core(int tex, float x, float y, int u, int v, int w, int h, int turn, int rot, float sx, float sy, int rot2, int flg, int alpha, Color col)
	{
		int hanten;
		int blend = 0;
		float roll;

		if (tex_tbl == null || tex < 0 || tex >= tex_tbl.Length || tex_tbl[tex] == null) return;
		if (alpha <= 0) return;
		if (u < 0) u = 0;
		if (v < 0) v = 0;
		if (w <= 0) w = tex_tbl[tex].width - u;
		if (h <= 0) h = tex_tbl[tex].height - v;
		if (w <= 0 || h <= 0) return;

		hanten = (turn != 0 || (flg & 4096) != 0 || shared_data.sprite_hanten_flg != 0) ? 1 : 0;
		roll = rot + rot2;
		if ((flg & 8192) != 0)
		{
			hanten ^= 1;
			roll += 180;
		}
		roll %= 360;
		if (roll < 0) roll += 360;
		if ((flg & 0x08) != 0) blend = KEY_DIR_2;
		if (alpha > 100) alpha = 100;
		col.a = alpha / 100.0f;
		drawImage(tex, x, y, u, v, w, h, sx, sy, roll, w / 2, h / 2, col, col, col, col, blend, hanten);
		shared_data.spr_req_cnt++;
	}

	// Sprite request: (tex, x, y, u, v, w, h, turn, rot, scale x %, scale y %, rot2, mono, flag,
	// alpha %, brightness %). mono is -1 at every call and selects nothing.
	void SprReqSub(int tex, int x, int y, int u, int v, int w, int h, int turn, int rot, int sx, int sy, int rot2, int mono, int flg, int alpha, int bri)
	{
		SprReqSubF(tex, x, y, u, v, w, h, turn, rot, sx / 100.0f, sy / 100.0f, rot2, mono, flg, alpha, bri);
	}

	// SprReqSub with scale factors (1 = same size).
	void SprReqSubF(int tex, int x, int y, int u, int v, int w, int h, int turn, int rot, float sx, float sy, int rot2, int mono, int flg, int alpha, int bri)
	{
		float b = bri / 100.0f;

		spr_req_core(tex, x, y, u, v, w, h, turn, rot, sx, sy, rot2, flg, alpha, new Color(b, b, b, 1.0f));
	}

	// SprReqSubF with a tint colour 0xRRGGBB in place of the brightness.
	void SprReqSubRGB(int tex, int x, int y, int u, int v, int w, int h, int turn, int rot, float sx, float sy, int rot2, int mono, int flg, int alpha, int rgb)
	{
		Color col = new Color((rgb >> 16 & 0xff) / 255.0f, (rgb >> 8 & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, 1.0f);

		spr_req_core(tex, x, y, u, v, w, h, turn, rot, sx, sy, rot2, flg, alpha, col);
	}

	// SprReqSub at full alpha and brightness.
	void SprReq(int tex, int x, int y, int u, int v, int w, int h, int turn, int rot, int sx, int sy, int rot2, int mono, int flg)
	{
		SprReqSub(tex, x, y, u, v, w, h, turn, rot, sx, sy, rot2, mono, flg, 100, 100);
	}

	// The requests are already queued in drawing order; sorting means handing them to req_flush in
	// mode 0 (opaque first, grouped by texture, translucent last) at the next SprReqTrans.
	void SprReqSort(int layer, int cnt)
	{
		if (cnt > 0) spr_req_sort_flg = true;
	}

	// Hands the queued sprites to the current layer and starts the next one with the same zoom.
	void SprReqTrans(int layer, int cnt, int mode)
	{
		if (req_cnt > 0)
		{
			req_flush(spr_req_sort_flg ? 0 : 1);
			g2d_req_init(layer_zoom[cam_layer < layer_zoom.Length ? cam_layer : layer_zoom.Length - 1], -1);
		}
		spr_req_sort_flg = false;
		shared_data.spr_req_cnt = 0;
	}

	// A cut (u, v, w, h) of image img (shared_data.all_img) at x, y.
	void IdrawImageNumCut(int img, int x, int y, int u, int v, int w, int h)
	{
		if (img < 0 || img >= shared_data.all_img.Length) return;
		SprReqSub(shared_data.all_img[img], x, y, u, v, w, h, 0, 0, 100, 100, 0, -1, 0, 100, 100);
	}

	// Draws a cut of tex turned as app.trans_mode asks: 1..3 turn by 90, 180, 270 degrees, 4..7
	// mirror and turn by 0, 90, 180, 270 (the mapping of draw_ptn_img_scale).
	void tex_trans_draw(GameLib app, int tex, int x, int y, int u, int v, int w, int h, float scale, int alpha, Color col)
	{
		int mode = app.trans_mode;
		int turn = 0;
		int rot = 0;

		if (mode >= 4 && mode <= 7)
		{
			turn = 1;
			mode -= 4;
			rot = mode * 90;
		}
		else if (mode >= 1 && mode <= 3)
		{
			rot = mode * 90;
		}
		spr_req_core(tex, x, y, u, v, w, h, turn, rot, scale, scale, 0, 0, alpha, col);
	}

	// Cut (cut[0..3] = u, v, w, h) of image img through the texture path: alpha_lv counts tenths of
	// transparency (0 opaque), flg is the blend flag of SprReqSub and scale a factor (1 = same size).
	void drawTex_cut(GameLib app, int img, int x, int y, int alpha_lv, int flg, int scale, int[] cut)
	{
		int alpha = 100 - alpha_lv * 10;

		if (img < 0 || img >= shared_data.all_img.Length || cut == null || cut.Length < 4) return;
		if (scale <= 0) scale = 1;
		if ((flg & 0x08) != 0)
		{
			SprReqSub(shared_data.all_img[img], x, y, cut[0], cut[1], cut[2], cut[3], 0, 0, scale * 100, scale * 100, 0, -1, flg, alpha, 100);
			return;
		}
		tex_trans_draw(app, shared_data.all_img[img], x, y, cut[0], cut[1], cut[2], cut[3], scale, alpha, Color.white);
	}

	// Pattern ptn (all_ptn) of image img through the texture path, turned by app.trans_mode; alpha
	// in percent (0 draws opaque, as draw_ptn_img passes it for a plain draw), scale in percent.
	void drawTex3D_img(GameLib app, int img, int ptn, int x, int y, int rot, int alpha, int scale)
	{
		int pd = ptn * 4;

		if (img < 0 || img >= shared_data.all_img.Length || pd < 0 || pd + 3 >= app.all_ptn.Length) return;
		if (alpha <= 0 || alpha > 100) alpha = 100;
		tex_trans_draw(app, shared_data.all_img[img], x, y, app.all_ptn[pd], app.all_ptn[pd + 1], app.all_ptn[pd + 2], app.all_ptn[pd + 3], scale / 100.0f, alpha, Color.white);
	}

	// The whole of image img at x, y (the version image of the title).
	void _drawImageNum(GameLib app, int img, int x, int y)
	{
		if (img < 0 || img >= shared_data.all_img.Length) return;
		SprReqSub(shared_data.all_img[img], x, y, 0, 0, 0, 0, 0, 0, 100, 100, 0, -1, 0, 100, 100);
	}

	// Map tiles are 60x60 cells of the map parts image, which gctrl_map_png_set loads into image
	// KEY_DIR_ANA_ALL (map_atr_file_table[][1]); tiles run left to right, then down. The cell part
	// (ofx, ofy, w, h) is drawn at x, y; a tile of -1 fills the part with the current colour.
	void draw_map_tile(GameLib app, int num, int x, int y, int ofx, int ofy, int w, int h, int scale)
	{
		int tex = shared_data.all_img[KEY_DIR_ANA_ALL];
		int cols = tex_getWidth(tex) / 60;

		if (num < 0)
		{
			__fillRect(x, y, w * scale / 100, h * scale / 100);
			return;
		}
		if (cols <= 0) return;
		SprReqSub(tex, x, y, (num % cols) * 60 + ofx, (num / cols) * 60 + ofy, w, h, 0, 0, scale, scale, 0, -1, 0, 100, 100);
	}

	void drawImageMap(GameLib app, int num, int x, int y, int ofx, int ofy, int w, int h)
	{
		draw_map_tile(app, num, x, y, ofx, ofy, w, h, 100);
	}

	// The mini map draws the same tiles reduced by app.mini_map_zoom.
	void drawImageMapSml(GameLib app, int num, int x, int y, int ofx, int ofy, int w, int h)
	{
		int zoom = app.mini_map_zoom > 0 ? app.mini_map_zoom : 1;

		draw_map_tile(app, num, x, y, ofx, ofy, w, h, 100 / zoom);
	}

	// Upper (kabuse) tiles come from map_ex_data and are never -1 here (gctrl_map_write skips them).
	void drawImageMapUP(GameLib app, int num, int x, int y, int ofx, int ofy, int w, int h)
	{
		if (num < 0) return;
		draw_map_tile(app, num, x, y, ofx, ofy, w, h, 100);
	}

	// Drops the capture redraw requests of cptDrw (map 0x1, warp 0x2, effect 0x8 and portraits 0x0200)
	// when the message history opens over a message; with bup_not_clr set the portrait redraw
	// (0x0201, set with a portrait change in gameSystem.MessageCodes.cs) stays.
	void cptDraw_clr(GameLib app, int bup_not_clr)
	{
		int mask = 0x1 | 0x2 | 0x8 | 0x0200;

		if (bup_not_clr != 0) mask &= ~0x0201;
		app.cptDrw &= ~mask;
		app.map_rewrite_flg = 1;
	}
}
