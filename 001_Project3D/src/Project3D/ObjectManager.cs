using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
namespace Project3D
{
    /// <summary>
    /// オブジェクト管理
    /// </summary>
    [Serializable]
    public class ObjectManager
    {
        /// <summary>
        /// オブジェクトリソース管理用ディクショナリ
        /// </summary>
        public Dictionary<int, FieldObject> ObjectDic;
        /// <summary>
        /// オブジェクトリソース管理用リスト
        /// </summary>
        public List<FieldObject> ObjectList;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ObjectManager()
        {
            //初期化
            ObjectDic = new Dictionary<int, FieldObject>();
            ObjectList = new List<FieldObject>();
        }
        /// <summary>
        /// オブジェクト取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public FieldObject GetObject(int key)
        {
            // Returns null for an unknown key instead of throwing, so callers must null-check.
            if (!ObjectDic.ContainsKey(key))
            {
                return null;
            }
            return ObjectDic[key];
        }
        /// <summary>
        /// オブジェクト生成
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T CreateObject<T>(int key) where T : FieldObject
        {
            // The new GameObject is parented under FieldManager.Transform with worldPositionStays
            // false, so it keeps local coordinates.
            T ret = new GameObject().AddComponent<T>();
            ret.transform.SetParent(FieldManager.Transform, false);
            // Dictionary.Add throws on a duplicate key; this happens before the list add, so a
            // failed create still leaves a stray GameObject in the scene.
            ObjectDic.Add(key, ret);
            ObjectList.Add(ret);
            return ret;
        }
        /// <summary>
        /// オブジェクト削除
        /// </summary>
        public void DeleteObject()
        {
            //処理対象を探索
            foreach (FieldObject obj in ObjectList.Where(x => x.Key != 9999))
            {
                //削除処理
                obj.Delete();
                // Destroy receives the FieldObject component, so the component is removed but its
                // GameObject stays in the scene.
                UnityEngine.Object.Destroy(obj);//死亡
            }
            ObjectList.RemoveAll(x => x.Key != 9999);//生存予定だったオブジェクトだけのリストを再生成
            // The dictionary is rebuilt from the surviving list, so a key owned by two survivors
            // makes ToDictionary throw.
            ObjectDic = ObjectList.ToDictionary(x => x.Key);//リストを基に辞書を
        }
        /// <summary>
        /// オブジェクト削除
        /// </summary>
        /// <param name="key"></param>
        public void DeleteObject(int key)
        {
            //削除処理
            if (ObjectDic.ContainsKey(key))
            {
                FieldObject obj = ObjectDic[key];
                obj.Delete();
                // Unlike the sweep, this path calls no Destroy; the object is only taken out of
                // both collections.
                ObjectList.Remove(obj);
                ObjectDic.Remove(key);
            }
        }
        /// <summary>
        /// オブジェクト追加
        /// </summary>
        /// <param name="key"></param>
        /// <param name="obj"></param>
        public void Add(int key,FieldObject obj)
        {
            // A duplicate key is ignored silently; otherwise the object goes into both the
            // dictionary and the list, so the sweep can delete it.
            if (ObjectDic.ContainsKey(key))
            {
                return;
            }
            ObjectDic.Add(key, obj);
            ObjectList.Add(obj);
        }
    }
}
