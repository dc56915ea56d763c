using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// ベクトルの補助
	/// <para>フィールドは XZ 平面で 2D の判定 (Segment2) をするので、Vector3 の (x,z) と Vector2 の (x,y) を行き来する</para>
	/// </summary>
	public static class Vector3Extentions
	{
		/// <summary>
		/// 各成分の絶対値 (回転させた大きさを正に戻す)
		/// </summary>
		public static Vector3 Abs(this Vector3 v)
		{
			return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		}

		/// <summary>
		/// 水平成分だけ (y = 0)
		/// </summary>
		public static Vector3 GetXZ(this Vector3 v)
		{
			return new Vector3(v.x, 0f, v.z);
		}

		/// <summary>
		/// (x,y,z) → (x,z)
		/// </summary>
		public static Vector2 ZtoY(this Vector3 v)
		{
			return new Vector2(v.x, v.z);
		}

		/// <summary>
		/// (x,y) → (x, 高さ y, y)
		/// </summary>
		public static Vector3 YtoZ(this Vector2 v, float y)
		{
			return new Vector3(v.x, y, v.y);
		}
	}

	/// <summary>
	/// 番号付きの要素
	/// </summary>
	public struct IndexedItem<T>
	{
		public T Element;
		public int Index;

		public IndexedItem(T element, int index)
		{
			Element = element;
			Index = index;
		}
	}

	public static class EnumerableExtentions
	{
		/// <summary>
		/// 要素に 0 からの番号を付ける
		/// </summary>
		public static IEnumerable<IndexedItem<T>> Indexed<T>(this IEnumerable<T> source)
		{
			return source.Select((x, i) => new IndexedItem<T>(x, i));
		}
	}

	public static class GameObjectExtentions
	{
		/// <summary>
		/// 向きを 8 方向に丸める
		/// <para>各成分は -1, 0, 1 (斜めは (1,0,1) のまま): forward * i を丸めると i マス先のセルになる</para>
		/// </summary>
		public static Vector3 AngleClump8(Vector3 forward)
		{
			var angle = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
			return AngleClump(Mathf.RoundToInt(angle / 45f) * 45f);
		}

		/// <summary>
		/// Y 軸の角度 (度) を 4 方向の単位ベクトルに丸める
		/// </summary>
		public static Vector3 AngleClump4(float angleY)
		{
			return AngleClump(Mathf.RoundToInt(angleY / 90f) * 90f);
		}

		static Vector3 AngleClump(float angle)
		{
			var rad = angle * Mathf.Deg2Rad;
			return new Vector3(Mathf.Round(Mathf.Sin(rad)), 0f, Mathf.Round(Mathf.Cos(rad)));
		}
	}

	public static class MeshExtentions
	{
		/// <summary>
		/// 2 つのメッシュを 1 つにまとめる (b の頂点番号は a の頂点数だけずらす)
		/// </summary>
		public static Mesh MeshCombine(Mesh a, Mesh b)
		{
			var mesh = new Mesh();
			var vertices = a.vertices.Concat(b.vertices).ToList();
			var offset = a.vertices.Length;
			var triangles = a.triangles.Concat(b.triangles.Select(x => x + offset)).ToArray();

			mesh.SetVertices(vertices);
			mesh.SetTriangles(triangles, 0);
			// Normals are kept only when both meshes carry one per vertex.
			if (a.normals.Length == a.vertices.Length && b.normals.Length == b.vertices.Length)
			{
				mesh.SetNormals(a.normals.Concat(b.normals).ToList());
			}
			return mesh;
		}
	}
}
