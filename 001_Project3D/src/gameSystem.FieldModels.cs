/*
 * Builds the field object for character slot num from the per-slot gchr_* arrays on GameLib, once
 * per slot. gchr_model_make first remaps some image numbers from script variables and seeds the
 * slot's height, zoom, image and facing while gchr_image is still -1. If gchr_load is -1, it then
 * creates either a map gimmick or an ordinary character through FieldManager.CreateObject. It then
 * sets the shadow, camera layer, alpha and battle-model material, makes the object the player when
 * mode is nonzero, and hides slots flagged 0x20. Setting gchr_load to 1 makes later calls return 1
 * without building again.
 */
using System.Xml.Serialization;
using UnityEngine;
using Project3D;

public partial class gameSystem
{
	/// <summary>
	/// Layer written to every Transform in a newly created field object's hierarchy.
	/// </summary>
	public int kp_3dcam_layer;

	private int[] chr_emy_col_tbl = new int[0];		// content not in the project; sized to the indexes read: read only below Length

	public string[][][] btl_mon_tex_tbl = System.Array.ConvertAll(new string[256][][], _ => new string[0][]);		// content not in the project; sized to the indexes read: rows battle model 0..255 (emy_chr_img is a byte), colours looped by Length

	/// <summary>
	/// Shadow modes handed to FieldManager.CreateObject, chosen per image in gchr_model_make.
	/// </summary>
	private static readonly int SHADOW_TYPE_DEFAULT;

	private static readonly int SHADOW_TYPE_NOSHADOW;

	private static readonly int SHADOW_TYPE_NOCAST;


	public static readonly string[] ModelNameList = System.Array.ConvertAll(new string[128 + 256], _ => "");		// content not in the project; sized to the indexes read: field images 0..127, battle models from 128 (emy_chr_img_tbl values 0..255); empty strings

	// Gimmick parameters by gim_id (gchr_model_make); content not in the project: one plain row each (gim_id 0).
	// Ladders: half height 1 and height scale 2 (a ladder two blocks high).
	public static float[][] MapGimParam_Ladders = { new float[] { 1f, 2f } };

	// Pendulum: its start count (PendulumObject prop[0]).
	public static float[][] MapGimParam_Pendulum = { new float[] { 0f } };

	// Rolling rock: 0.05 an update, turning 180 degrees a second (RollingRockObject prop[0], prop[1]).
	public static float[][] MapGimParam_RollingRock = { new float[] { 0.05f, 180f } };

	private static MANIME[] model_anime_tbl = System.Array.ConvertAll(new MANIME[128], _ => new MANIME());		// content not in the project; sized to the indexes read: index gchr_anime & 0x7F

	/// <summary>
	/// Returns 0 only while the slot is unloaded and none of these holds: x and y both nonzero,
	/// get_flg nonzero, image_num 0; otherwise 1. gim_id indexes the MapGimParam tables, so it must
	/// stay within their row count.
	/// </summary>
	private int gchr_model_make(GameLib app, int mode, int num, int image_num, int char_type, int x, int y, int h, int angle, int size_x, int size_y, int zoom = 100, int get_flg = 0, int gim_id = 0)
	{
		int result = 1;
		int chr_kind = -1;
		int shadow_type = SHADOW_TYPE_DEFAULT;
		FieldObject fieldObject = null;
		int recovery_flag = 1;
		// While script variable 3460 is 9999, images 2, 4, 5 and 6 become 29, 30, 31 and 32, and
		// image 3 is kept; otherwise image 6 becomes 27 when script variable 121 is 1.
		if (app.scr_hensu[3460] == 9999 && image_num >= 2 && image_num <= 6 && image_num != 3)
		{
			if (image_num == 2)
			{
				image_num = 29;
			}
			else if (image_num == 4)
			{
				image_num = 30;
			}
			else if (image_num == 5)
			{
				image_num = 31;
			}
			else
			{
				image_num = 32;
			}
		}
		else if (image_num == 6 && app.scr_hensu[121] == 1)
		{
			image_num = 27;
		}
		// -1 marks an unseeded slot; only then are the arguments stored, so later calls keep the
		// first height, zoom, image and facing.
		if (app.gchr_image[num] == -1)
		{
			app.gchr_h[num] = (short)h;
			app.gchr_zoom[num] = (short)zoom;
			app.gchr_image[num] = (short)image_num;
			app.gchr_angle[num] = (short)angle;
			app.gchr_muki[num] = (sbyte)angle;
		}
		if (app.gchr_load[num] == -1)
		{
			result = 0;
			if ((x != 0 && y != 0) || get_flg != 0 || image_num == 0)
			{
				result = 1;
				// The stored image replaces the argument, so the remap above only counts when it
				// seeded the slot; a negative stored image becomes 0.
				image_num = app.gchr_image[num];
				if (image_num < 0)
				{
					image_num = 0;
				}
				// Facing replaces the passed angle: muki 1 gives 0, 2 gives 270, 3 gives 180, 4
				// gives 90; muki 0 masks to 3 and also gives 90.
				angle = (360 - ((app.gchr_muki[num] - 1) & 3) * 90) % 360;
				ObjectID eobj = ObjectID.None;
				// Unlisted char types keep chr_kind -1 and eobj None.
				switch (char_type)
				{
				case 0:
					if (num == app.plyIdx)
					{
						chr_kind = 0;
					}
					else
					{
						chr_kind = 1;
					}
					eobj = ObjectID.Player;
					// A pending new game clears recovery_flag and is consumed here; on the
					// character path that hides the object and sets flag 0x20.
					if (app.new_game_flg != 0)
					{
						recovery_flag = 0;
					}
					app.new_game_flg = 0;
					break;
				case 8:
				case 15:
					chr_kind = 1;
					eobj = ObjectID.TalkEvent;
					break;
				case 4:
					chr_kind = -1;
					eobj = ObjectID.CollisionEvent;
					break;
				case 2:
				case 5:
					chr_kind = -1;
					eobj = ObjectID.CollisionEvent;
					break;
				}
				int zoom_val = app.gchr_zoom[num];
				float height = (float)app.gchr_h[num] / 10f;
				// Heights from 100 up are negative: 115 gives -(15)/10 - 1 = -2.5, while 25 gives
				// 2.5.
				if (app.gchr_h[num] >= 100)
				{
					height = -(float)(app.gchr_h[num] - 100) / 10f - 1f;
				}
				Vector3 pos = new Vector3((float)x * FieldManager.chr_size, 9999f, (float)y * FieldManager.chr_size);
				// Size is halved, so size 3 by 1 gives (1.5, 0.5, 0.5).
				Vector3 col_size = new Vector3(size_x, 1f, size_y) * 0.5f;
				Vector3 scale = Vector3.one;
				MapGimmickID mapGimmickID = MapGimmickID.None;
				bool is_physics = false;
				// Event 0 means none; event 1 maps to 602 and event 3 to 604.
				int eve_no = ((app.gchr_eve[num] == 0) ? 0 : (602 + (app.gchr_eve[num] - 1)));
				float[] gim_param = new float[1];
				// Images 51 to 56 get chr_kind 2 for any char type, though the gimmick cases below
				// may change it.
				switch (image_num)
				{
				case 51:
				case 52:
				case 53:
				case 54:
				case 55:
				case 56:
					chr_kind = 2;
					break;
				}
				// Types 5 and 15 drop the shadow and let the image pick a gimmick; images 88 to 90
				// and unlisted images leave mapGimmickID None and go to the character path.
				if (char_type == 5 || char_type == 15)
				{
					shadow_type = SHADOW_TYPE_NOSHADOW;
					switch (image_num)
					{
					case 74:
						chr_kind = -1;
						eobj = ObjectID.AddForce;
						mapGimmickID = MapGimmickID.Wind;
						break;
					case 75:
						mapGimmickID = MapGimmickID.Rope;
						break;
					case 76:
						chr_kind = -1;
						mapGimmickID = MapGimmickID.Damage;
						break;
					case 77:
						eobj = ObjectID.RollingRock;
						mapGimmickID = MapGimmickID.RollingRock;
						col_size = new Vector3(0.3f, 0.5f, 0.3f);
						gim_param = MapGimParam_RollingRock[gim_id];
						is_physics = true;
						break;
					case 79:
						mapGimmickID = MapGimmickID.Trampoline;
						break;
					case 81:
						eobj = ObjectID.Pendulum;
						mapGimmickID = MapGimmickID.Pendulum;
						col_size = new Vector3(0.5f, 1.8f, 0.15f);
						chr_kind = -1;
						gim_param = MapGimParam_Pendulum[gim_id];
						break;
					case 82:
					case 110:
						eobj = ObjectID.Coin;
						shadow_type = SHADOW_TYPE_NOCAST;
						break;
					case 84:
					{
						mapGimmickID = MapGimmickID.Rope;
						eobj = ObjectID.Rope;
						// Rope length comes from z for angles 90 and 270 and from x for 0 and 180,
						// scaled by 2/1.5: size 3 halves to 1.5 and gives length 2.
						float rope_len = ((angle != 180 && angle != 0) ? col_size.z : col_size.x);
						rope_len = rope_len * 2f / 1.5f;
						scale = new Vector3(rope_len, 2f, 2f);
						if (angle == 0 || angle == 180)
						{
							// An even size along the rope's axis, such as 4 (halved 2, doubled 4,
							// remainder 0), shifts the rope back half a unit.
							if (col_size.x * 2f % 2f == 0f)
							{
								pos.x -= 0.5f;
							}
						}
						else if (col_size.z * 2f % 2f == 0f)
						{
							pos.z -= 0.5f;
						}
						break;
					}
					case 85:
						eobj = ObjectID.Ladders;
						mapGimmickID = MapGimmickID.Ladders;
						col_size = new Vector3(0.5f, MapGimParam_Ladders[gim_id][0], 0.15f);
						scale = new Vector3(1f, MapGimParam_Ladders[gim_id][1], 1f);
						break;
					case 86:
						mapGimmickID = MapGimmickID.BreakStone;
						break;
					case 87:
						mapGimmickID = MapGimmickID.SmallHole;
						break;
					case 91:
						eobj = ObjectID.HoldObject;
						mapGimmickID = MapGimmickID.HoldObject;
						col_size = new Vector3(0.5f, 0.5f, 0.5f);
						is_physics = true;
						break;
					case 92:
						eobj = ObjectID.HoldLadders;
						mapGimmickID = MapGimmickID.HoldObject;
						col_size = new Vector3(0.5f, 0.5f, 0.5f);
						is_physics = true;
						break;
					case 36:
						eobj = ObjectID.MoveObject;
						mapGimmickID = MapGimmickID.MoveObject;
						col_size = new Vector3(0.5f, 0.5f, 0.5f);
						is_physics = false;
						gim_param = new float[1] { 0.04f };
						break;
					case 88:
					case 89:
					case 90:
						break;
					}
				}
				if (image_num == 38)
				{
					shadow_type = SHADOW_TYPE_NOSHADOW;
				}
				// Char types 12 and 13 without a gimmick create nothing and leave fieldObject
				// null, yet the slot is still marked loaded below.
				if (mapGimmickID != MapGimmickID.None)
				{
					fieldObject = FieldManager.CreateObject(num, image_num, eobj, mapGimmickID, pos, angle, col_size, scale, height, chr_kind, is_physics, shadow_type, eve_no, gim_param);
				}
				else if (char_type != 12 && char_type != 13)
				{
					if (image_num == 0)
					{
						chr_kind = -1;
					}
					switch (image_num)
					{
					case 82:
					case 110:
						break;
					default:
						// Image 0 and images 51 to 110 lose the shadow, except coins 82 and 110,
						// which keep the mode set above.
						if (image_num == 0 || (image_num >= 51 && image_num < 111))
						{
							shadow_type = SHADOW_TYPE_NOSHADOW;
						}
						break;
					}
					if (image_num == 103 || image_num == 104)
					{
						shadow_type = SHADOW_TYPE_DEFAULT;
					}
					fieldObject = FieldManager.CreateObject(num, image_num, (int)eobj, (float)x * FieldManager.chr_size, 9999f, (float)y * FieldManager.chr_size, angle, size_x, size_y, height, zoom_val, chr_kind, shadow_type, eve_no);
					// The animation is reset, then set to "Reset", then to the slot's table entry;
					// the 0x7F mask keeps the index within the 128 rows.
					FieldManager.ObjectAnimeReset(num);
					FieldManager.ObjectAnimeSet(num, "Reset", true);
					FieldManager.ObjectAnimeSet(num, model_anime_tbl[app.gchr_anime[num] & 0x7F].animation, model_anime_tbl[app.gchr_anime[num] & 0x7F].anime_trg);
					if (recovery_flag == 0)
					{
						app.gchr_flg[num] |= 32;
						FieldManager.SetActive(num, false);
					}
					// Images 29 to 32 are the targets of the remap at the start of the method.
					if (image_num >= 29 && image_num <= 32)
					{
						uno_parts_set(app, -1, fieldObject.Model);
					}
				}
				float shadow_scale = 1f;
				// Images 111 to 124 get a 1.5 shadow; SetShadowScale is skipped for the default
				// scale of 1.
				switch (image_num)
				{
				case 111:
				case 112:
				case 113:
				case 114:
				case 115:
				case 116:
				case 117:
				case 118:
				case 119:
				case 120:
				case 121:
				case 122:
				case 123:
				case 124:
					shadow_scale = 1.5f;
					break;
				}
				if (shadow_scale != 1f)
				{
					FieldManager.SetShadowScale(num, shadow_scale);
				}
				if (fieldObject != null)
				{
					Transform[] componentsInChildren = fieldObject.GetComponentsInChildren<Transform>();
					foreach (Transform transform in componentsInChildren)
					{
						transform.gameObject.layer = kp_3dcam_layer;
					}
					// gchr_alpha is a percentage, so 50 gives 0.5.
					FieldManager.SetAlpha(num, 0.01f * (float)app.gchr_alpha[num]);
					// For images 111 to 127, the battle model is the first entry from 128 whose
					// name matches this image's name. The texture index is clamped to the model's
					// last colour: with 2 colours, index 5 becomes 1.
					if (image_num >= 111 && image_num <= 127 && app.gchr_col[num] < chr_emy_col_tbl.Length)
					{
						int mon_idx = -1;
						int tex_idx = chr_emy_col_tbl[app.gchr_col[num]];
						for (int j = 128; j < ModelNameList.Length; j++)
						{
							if (ModelNameList[j] == ModelNameList[image_num])
							{
								mon_idx = j - 128;
								break;
							}
						}
						if (mon_idx >= 0)
						{
							int tex_count = btl_mon_tex_tbl[mon_idx].Length;
							if (tex_count > 0)
							{
								if (tex_idx >= tex_count)
								{
									tex_idx = tex_count - 1;
								}
								GSYS.set_material_obj(fieldObject.Model, mon_idx, tex_idx);
							}
						}
					}
				}
				if (mode != 0)
				{
					// The created object is cast to PlayerObject, and the camera jumps to the
					// player slot; camera_offset_wait is set to 2.
					FieldManager.PlayerSet((PlayerObject)(object)fieldObject);
					FieldManager.SetCameraTarget(app.plyIdx, 0f);
					FieldManager.CameraJmpTarget();
					FieldManager.Transistreset();
					camera_offset_wait = 2;
				}
				// Flag 0x20 locks direction, hides the object, sets gchr_s_chr to 99 and restores
				// x and y from the stored object coordinates.
				if ((app.gchr_flg[num] & 0x20) != 0)
				{
					FieldManager.SetDirLock(num, true, 0);
					FieldManager.SetActive(num, false);
					app.gchr_s_chr[num] = 99;
					app.gchr_x[num] = app.gchr_object_x[num];
					app.gchr_y[num] = app.gchr_object_y[num];
				}
				app.gchr_load[num] = 1;
				// While FieldManagerOn is set, creating a model clears the manager's update and
				// show flags.
				if (GSYS.FieldManagerOn != 0)
				{
					FieldManager.UpdateFlag = false;
					FieldManager.ShowFlag = false;
				}
			}
		}
		else
		{
			// An already loaded slot returns 1 with nothing rebuilt.
			result = 1;
		}
		return result;
	}
}
