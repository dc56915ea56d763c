using System;
using UnityEngine;

namespace Project3D
{
    //{ オブジェクトの当たり判定構造体
    /// <summary>
    /// フィールドオブジェクトの当たり判定用データ
    /// <para>当たり判定の情報取得用</para>
    /// <para>※何かしらあったときは:nullを返す</para>
    /// </summary>
    [Serializable]
    public struct HitObjectData
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="data"></param>
        public HitObjectData(FieldObject obj,HitData data,TileType tile = TileType.NONE)
        {
            this.obj = obj;
            this.hit = data;
            // A null obj gives neutral defaults, so Null-style data never touches the object.
            if (obj == null)
            {
                ObjectID = ObjectID.None;
                GimID = MapGimmickID.None;
                LaddersL = 0f;
                LaddersNormal = Vector3.zero;
            }
            else
            {
                ObjectID = obj.Type;
                GimID = obj.GimmickID;
                // For a ladder, its length comes from the object's Z size and its facing from the
                // object's forward.
                LaddersL = obj.Size.z;
                LaddersNormal = obj.forward;
            }
            // The tile type is stored for both null and non-null objects.
            Type = tile;
        }
        /// <summary>
        /// オブジェクト
        /// </summary>
        public FieldObject obj;
        /// <summary>
        /// 当たり判定情報
        /// </summary>
        public HitData hit;
        /// <summary>
        /// オブジェクトの種類 物体が存在しているかどうかの判定
        /// </summary>
        public ObjectID ObjectID;
        /// <summary>
        /// カメラで動かせるオブジェクトか取得する
        /// </summary>
        public MapGimmickID GimID;
        public TileType Type;
        public Vector3 LaddersNormal;
        public float LaddersL;

        /// <summary>
        /// 当たっているかの判定
        /// </summary>
        public bool isHit { get { return hit.isHit; } }

        /// <summary>
        /// 衝突地点座標
        /// </summary>
        public Vector3 pos { get { return hit.pos; } }

        /// <summary>
        /// X取得
        /// </summary>
        public float x { get { return obj.X; } }

        /// <summary>
        /// Y取得
        /// </summary>
        public float y { get { return obj.Y; } }

        /// <summary>
        /// Z取得
        /// </summary>
        public float z { get { return obj.Z; } }

        /// <summary>
        /// 衝突地点法線
        /// </summary>
        public Vector3 normal { get { return hit.normal; } }

        /// <summary>
        /// カメラとの距離
        /// </summary>
        public float L { get { return hit.L; } }

        /// <summary>
        /// キー取得
        /// </summary>
        public int Key { get { if (obj == null) return int.MinValue; else return obj.Key; } }

        /// <summary>
        /// 判定が見つからなかったときなどの返却用
        /// </summary>
        public static HitObjectData Null { get { return new HitObjectData(null, HitData.Null, TileType.NONE); } }
    }
    //} 

    //{ キャラの当たり判定を区別する構造体
    /// <summary>
    /// キャラの当たり判定を区別する構造体
    /// </summary>
    [System.Serializable]
    public struct HitCharaData
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="ID2"></param>
        public HitCharaData(int ID,int ID2=0)
        {
            this.ID = ID;
            this.ID2 = ID2;
        }

        /// <summary>
        /// 当たり判定
        /// <para>当てられてた側の当たり判定の対象になる</para>
        /// <para>Stage,ObjectとStageItem,ObjectItem,Objectは別種</para>
        /// <para>StageBullet,Playerが対象</para>
        /// </summary>
        public int ID;

        /// <summary>
        /// 当たり判定の種類
        /// <para>当てる側の当たった判定のある方が対象になる</para>
        /// <para>StageBullet,Playerがオブジェクトに当たった時に自分</para>
        /// </summary>
        public int ID2;

        /// <summary>
        /// 文字列
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("ID:{0} ID2:{1}",ID,ID2);
        }
    }
}
