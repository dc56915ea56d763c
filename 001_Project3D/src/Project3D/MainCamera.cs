using System;
using UnityEngine;
using UniRx;

namespace Project3D
{
	/// <summary>
	/// フィールドのカメラ
	/// <para>注目するオブジェクトを追いかけ、オフセットの位置から見る。スクリプトが位置を決めている間 (CameraSetPosFlg) は動かさない</para>
	/// </summary>
	public class MainCamera : MonoBehaviour
	{
		/// <summary>
		/// 着地したとき立つ: 高さだけゆっくり追う。追いついたら下ろす
		/// </summary>
		public static bool SpeedDownFlag;

		[SerializeField]
		Vector3 m_DefaultOffset;
		[SerializeField]
		float m_Speed;
		[SerializeField]
		Vector3 m_Offset;
		[SerializeField]
		Vector3 m_LookPos;

		IDisposable m_Stream;
		IDisposable m_OffsetStream;
		IDisposable m_TargetStream;

		public FieldObject TargetObject { get; private set; }

		/// <summary>
		/// 注目点のずれ
		/// </summary>
		public Vector3 TargetOffset { get; set; }

		/// <summary>
		/// オフセットが変わっている途中
		/// </summary>
		public bool LerpFlag { get; private set; }

		public Vector3 NowPosition { get { return transform.position; } }
		public Quaternion NowRotation { get { return transform.rotation; } }
		public Vector3 forward { get { return transform.forward; } }
		public Vector3 right { get { return transform.right; } }

		/// <summary>
		/// offset: 注目点からカメラへ, speed: 1 回の更新で残りの距離を詰める割合
		/// </summary>
		public void Init(Vector3 offset, float speed)
		{
			m_DefaultOffset = offset;
			m_Speed = speed;
			m_Offset = Vector3.zero;
			TargetOffset = Vector3.zero;
			if (m_Stream != null) m_Stream.Dispose();
			// Objects move in the update; the camera follows after them.
			m_Stream = FieldManager.LateUpdateStream.Subscribe(_ => Follow()).AddTo(this);
			SetPos();
		}

		Vector3 TargetPoint
		{
			get
			{
				if (TargetObject == null) return m_LookPos;
				return TargetObject.transform.position + TargetObject.OffsetY + TargetOffset;
			}
		}

		/// <summary>
		/// 注目するオブジェクトを変える。time 秒かけて移る (0 ならすぐ)
		/// </summary>
		public void SetTarget(FieldObject target, float time)
		{
			TargetObject = target;
			if (m_TargetStream != null) m_TargetStream.Dispose();
			m_TargetStream = null;
			if (time <= 0f)
			{
				SetPos();
				return;
			}
			var start = m_LookPos;
			m_TargetStream = FieldManager.UpdateStream.CurveStream(DataTable.GetAnimationCurve(1), time)
				.Subscribe(t => m_LookPos = Vector3.Lerp(start, TargetPoint, t), () => m_TargetStream = null)
				.AddTo(this);
		}

		/// <summary>
		/// カメラのずれを time 秒かけて変える (0 ならすぐ)
		/// </summary>
		public void SetOffset(Vector3 offset, float time)
		{
			if (m_OffsetStream != null) m_OffsetStream.Dispose();
			m_OffsetStream = null;
			if (time <= 0f)
			{
				LerpFlag = false;
				m_Offset = offset;
				Apply();
				return;
			}
			LerpFlag = true;
			var start = m_Offset;
			m_OffsetStream = FieldManager.UpdateStream.CurveStream(DataTable.GetAnimationCurve(1), time)
				.Subscribe(t => m_Offset = Vector3.Lerp(start, offset, t), () => { LerpFlag = false; m_OffsetStream = null; })
				.AddTo(this);
		}

		/// <summary>
		/// 注目点へすぐ移る
		/// </summary>
		public void CameraJmpTarget()
		{
			if (m_TargetStream != null) m_TargetStream.Dispose();
			m_TargetStream = null;
			SetPos();
		}

		/// <summary>
		/// いまの注目点に置く
		/// </summary>
		public void SetPos()
		{
			m_LookPos = TargetPoint;
			Apply();
		}

		/// <summary>
		/// 動きの途中を捨てて注目点に置き直す
		/// </summary>
		public void ResetPosition()
		{
			if (m_TargetStream != null) m_TargetStream.Dispose();
			m_TargetStream = null;
			SpeedDownFlag = false;
			SetPos();
		}

		void Follow()
		{
			if (m_TargetStream == null)
			{
				var target = TargetPoint;
				var next = Vector3.Lerp(m_LookPos, target, m_Speed);
				if (SpeedDownFlag)
				{
					// After a landing the height catches up at a quarter of the speed.
					next.y = Mathf.Lerp(m_LookPos.y, target.y, m_Speed * 0.25f);
					if (Mathf.Abs(target.y - next.y) < 0.01f) SpeedDownFlag = false;
				}
				m_LookPos = next;
			}
			Apply();
		}

		void Apply()
		{
			// While a script holds the camera (FieldManager.CameraSetPosFlg), it stays where it was put.
			if (FieldManager.CameraGetPosFlg()) return;
			var offset = m_DefaultOffset + m_Offset;
			transform.position = m_LookPos + offset;
			if (offset != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(-offset);
			}
		}
	}
}
