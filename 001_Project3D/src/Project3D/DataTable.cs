using System;
using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// 番号付きのプレハブ (モデル・エフェクト)
	/// </summary>
	[Serializable]
	public struct PrefabEntry
	{
		public int ID;
		public GameObject Prefab;
	}

	/// <summary>
	/// フィールドで使うアセットの一覧 ("3D/DataTable")
	/// <para>マップ、タイルの形、配置物、テクスチャ、マーカー色、曲線、カメラの設定、モデル、エフェクト、効果音</para>
	/// </summary>
	public class DataTable : ScriptableObject
	{
		[SerializeField] MapData[] m_MapData;
		[SerializeField] TileTable m_TileTable;
		[SerializeField] GameObject[] m_MapObjects;
		[SerializeField] Texture[] m_MapTextures;
		[SerializeField] Color[] m_MarkerColors;
		/// <summary>
		/// 番号で引く曲線 (1: 視界やマス移動, 2 と 3: はしご・持ち上げ・ノックバックの水平と垂直)
		/// </summary>
		[SerializeField] AnimationCurve[] m_AnimationCurves;
		[SerializeField] AnimationCurve m_SpikeCurve;
		[SerializeField] GameObject m_TapObject;
		[SerializeField] GameObject m_MiniMapCamera;
		[SerializeField] Material m_DebugMeshMaterial;
		[SerializeField] Vector3 m_CameraOffset = new Vector3(0f, 6f, -6f);
		[SerializeField] float m_CameraSpeed = 0.2f;
		[SerializeField] PrefabEntry[] m_Models;
		[SerializeField] PrefabEntry[] m_Effects;
		[SerializeField] GameObject m_ShadowObject;
		[SerializeField] GameObject m_MarkerObject;
		/// <summary>
		/// GimmickSE の順
		/// </summary>
		[SerializeField] AudioClip[] m_GimmickSE;

		static DataTable s_Main;

		static DataTable Main
		{
			get
			{
				if (s_Main == null)
				{
					var key = "3D/DataTable";
					if (GSYS.assetBundleResources != null)
					{
						s_Main = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(key) + ".asset") as DataTable;
					}
					else
					{
						s_Main = Resources.Load<DataTable>(key);
					}
				}
				return s_Main;
			}
		}

		/// <summary>
		/// プレハブを parent の下に作り、子も含めて layer にする。プレハブがなければ null
		/// </summary>
		public static GameObject Create(GameObject prefab, Transform parent, int layer)
		{
			if (prefab == null) return null;
			var obj = Instantiate(prefab, parent);
			var trans = obj.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < trans.Length; i++)
			{
				trans[i].gameObject.layer = layer;
			}
			return obj;
		}

		public static GameObject GetTapObject()
		{
			return Main.m_TapObject;
		}

		public static MapData GetMapData(int mapID)
		{
			return Get(Main.m_MapData, mapID);
		}

		public static GameObject GetMapObject(int id)
		{
			return Get(Main.m_MapObjects, id);
		}

		public static Texture GetMapTexture(int modelID)
		{
			return Get(Main.m_MapTextures, modelID);
		}

		public static Color GetMarkerColor(int colorID)
		{
			var colors = Main.m_MarkerColors;
			if (colors == null || colorID < 0 || colorID >= colors.Length) return Color.white;
			return colors[colorID];
		}

		/// <summary>
		/// ない番号は null (直線で進む)
		/// </summary>
		public static AnimationCurve GetAnimationCurve(int id)
		{
			return Get(Main.m_AnimationCurves, id);
		}

		public static AnimationCurve SpikeCurve { get { return Main.m_SpikeCurve; } }

		public static TileTable TileTable { get { return Main.m_TileTable; } }

		public static GameObject MiniMapCamera { get { return Main.m_MiniMapCamera; } }

		public static Material DebugMeshMaterial { get { return Main.m_DebugMeshMaterial; } }

		public static Vector3 CameraOffset { get { return Main.m_CameraOffset; } }

		public static float CameraSpeed { get { return Main.m_CameraSpeed; } }

		/// <summary>
		/// モデル番号のプレハブ。ない番号は null
		/// </summary>
		public static GameObject GetModel(int modelID)
		{
			return Find(Main.m_Models, modelID);
		}

		/// <summary>
		/// エフェクト番号のプレハブ (0, 1: アクションのアイコン, 602, 603: 吹き出し)。ない番号は null
		/// </summary>
		public static GameObject GetEffect(int id)
		{
			return Find(Main.m_Effects, id);
		}

		public static GameObject ShadowObject { get { return Main.m_ShadowObject; } }

		public static GameObject MarkerObject { get { return Main.m_MarkerObject; } }

		public static AudioClip GetSE(GimmickSE se)
		{
			return Get(Main.m_GimmickSE, (int)se);
		}

		static T Get<T>(T[] array, int index) where T : class
		{
			if (array == null || index < 0 || index >= array.Length) return null;
			return array[index];
		}

		static GameObject Find(PrefabEntry[] array, int id)
		{
			if (array == null) return null;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].ID == id) return array[i].Prefab;
			}
			return null;
		}
	}
}
