/*
 * Player tuning values stored as a ScriptableObject asset. The field initializers only give
 * defaults to a newly created asset, because the serialized values replace them.
 */
using UnityEngine;

namespace Project3D
{
	public class PlayerData : ScriptableObject
	{
		public Vector3 Size = Vector3.one * 0.3f;

		public float[] GroundMoveSpeed;
		public int JumpEndTime = 4;
		public float[] JumpTime;
		public int[] JumpLength;
		public float[] JumpPower;
		public float MaxMoveSpeed = 0.8f;
		public float PushMoveSpeed = 0.08f;
		public float IceAcce;
		public float IceAcce2;
		public float IceFriction = 0.98f;
		public float IceFriction2;

		public float PushTileSpeed;
		public float PlayerTalkLength;
		[SerializeField]
		private float moveTileSpeed = 0.2f;
		/// <summary>
		/// Callers can read the serialized tile speed but cannot assign it.
		/// </summary>
		public float MoveTileSpeed { get { return moveTileSpeed; } }

		public float LaddersMoveSpeed = 0.2f;
		public float OnLaddersSpeed = 0.1f;
		public float OutLaddersSpeed = 0.3f;
		public int LaddersTime = 24;
		public int DamageInterval = 120;
		public int LiftUpWait = 20;
	}
}
