/*
 * Serializable struct that records a FieldObject with a log text, kind and timing. The constructor
 * copies the object's GameObject name and Key at creation time, so later changes to the object are
 * not reflected in Name or Key.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace Project3D
{
	/// <summary>
	/// オブジェクト状態を確認するためのデータです
	/// </summary>
	[Serializable]
	public struct LogData
	{
		public int Key;				// オブジェクトの値
		public string Name;			// オブジェクトの名前
		public FieldObject obj;     // フィールドオブジェクトを格納
		public string str;			// ログにしたいテキストデータ
		public LogType Type;		// ログの種類
		public LogTiming Timing;	// ログを取る位置

		// コンストラクタ
		public LogData( FieldObject obj, LogType type, LogTiming timing, string str )
		{
			this.obj = obj;
			this.str = str;
			// obj is dereferenced here, so the constructor cannot take a null object.
			Name = obj.gameObject.name;
			Key = obj.Key;
			Type = type;
			Timing = timing;
		}
	}
}
