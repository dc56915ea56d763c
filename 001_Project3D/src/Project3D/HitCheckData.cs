using System;
using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// 移動判定の問い合わせデータ
	/// <para>pos: 判定する箱の中心, v: この更新での移動量, size: 箱の半分の大きさ</para>
	/// <para>MeshType: 当たる面の種類 (マスク)</para>
	/// </summary>
	[Serializable]
	public struct HitCheckData
	{
		/// <summary>
		/// 問い合わせたオブジェクトのキー (自分自身とは判定しない)
		/// </summary>
		public int Key;
		public Vector3 pos;
		public Vector3 v;
		public Vector3 size;
		public MeshType MeshType;

		public HitCheckData(int key, Vector3 pos, Vector3 v, Vector3 size, MeshType meshType)
		{
			this.Key = key;
			this.pos = pos;
			this.v = v;
			this.size = size;
			this.MeshType = meshType;
		}

		public override string ToString()
		{
			return string.Format("Key:{0} pos:{1} v:{2} size:{3} type:{4}", Key, pos, v, size, MeshType);
		}
	}
}
