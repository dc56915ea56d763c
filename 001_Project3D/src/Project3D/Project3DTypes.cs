using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// Powers of two so layers combine with |; None means no layer.
	/// </summary>
	[System.Flags]
	public enum CollisionLayer
	{
		None = 0,
		Player = 1,
		Event = 2,
		Wall = 4,
		Ground = 8,
		Enemy = 16,
		CollisionEvent = 32,
		MapObject = 64,
		CliffWall = 128,
	}

	public enum EnemyType
	{
		None,
		Random,
		Chase,
	}

	/// <summary>
	/// Implicit ordinals; reordering shifts the value of every later entry.
	/// </summary>
	public enum GimmickSE
	{
		HoldOn,
		HoldOff,
		HitPendulum,
		Damage,
		Jump,
		Landed,
	}

	public enum LogTiming
	{
		None,
		Start,
		Update,
		Finish,
		Dispose,
		Set,
	}

	public enum LogType
	{
		MovePos,
		MoveRot,
		MoveAlpha,
		MoveScale,
		CameraOffset,
		CameraTarget,
		DirLock,
	}

	public enum MapGimmickFlag
	{
		DarkFlag = 77,
	}

	/// <summary>
	/// Gimmick IDs run contiguous from 140 to 169; None stays 0.
	/// </summary>
	public enum MapGimmickID
	{
		None = 0,
		Ladders = 140,
		Rope = 141,
		SmallHole = 142,
		Arrow = 143,
		Water = 144,
		Ice = 145,
		Damage = 146,
		RollingRock = 147,
		BreakStone = 148,
		Trampoline = 149,
		Rope2 = 150,
		PullRope = 151,
		Pendulum = 152,
		Swicth = 153,
		TimeLeft = 154,
		Glide = 155,
		Wind = 156,
		BoxLadders = 157,
		BoxPush = 158,
		EnemyAlpha = 159,
		EnemyMarker = 160,
		DarkMap = 161,
		NightVision = 162,
		HoldObject = 163,
		AutoMove = 164,
		IceFriction = 165,
		JumpPower = 166,
		MoveSpeed = 167,
		JumpSE = 168,
		MoveObject = 169,
	}

	/// <summary>
	/// Also powers of two but without [Flags], so ToString of a combination prints a number.
	/// </summary>
	public enum MeshType
	{
		None = 0,
		Collision = 1,
		Ground = 2,
		EventTrigger = 4,
		Cliff = 8,
		Object = 16,
		JumpWall = 32,
		Enemy = 64,
		// Rope (cloud) side walls while its switch is off (RopeObject.SetMode).
		Rope = 128,
		// Slope and bridge edges, where a held block may not be put down (PlayerObject.OffHoldMove).
		Slope = 256,
		Bridge = 512,
		// Ceiling faces that stop a jump (FieldManager.GetCeil).
		Ceil = 1024,
		// What a moving block runs into besides walls (MoveObject probes): the boxes of plain objects.
		MoveObject = 2048,
		// Masks. A lift (TalkEventObject) uses one type for its walls and its top, so it blocks and carries.
		Lift = Collision | Ground,
		// A rock is stopped by walls and rolls on ground; 4096 marks walls that only rocks see.
		RollingRock = Collision | Ground | 4096,
		// What a person walks into and stands on; the top of a moving block is "Human | Object",
		// so ground queries (Ground) find it (FieldManager.GetMoveGround).
		Human = Collision | Ground | Object | JumpWall | Rope,
	}

	public enum MoveMode
	{
		Ground,
		Ladders,
		Push,
		Auto,
		Fly,
		Jump,
		Hold,
	}

	public enum ObjectID
	{
		None,
		Player,
		TalkEvent,
		CollisionEvent,
		Enemy,
		PushLadders,
		Pendulum,
		MapObject,
		RollingRock,
		TriggerEvent,
		AddForce,
		PushBox,
		Ladders,
		HoldObject,
		HoldLadders,
		Rope,
		Coin,
		TileMap,
		MoveObject,
	}

	[System.Serializable]
	public struct ObjectInitData
	{
		public int Key;
		public int ModelID;
		public ObjectID ObjectID;
		public MapGimmickID GimmickID;
		public Vector3 Pos;
		public Quaternion Rot;
		public Vector3 Scale;
		public Vector3 Size;
		public bool GravityFlag;
		public int MarkerID;
		public ShadowType ShadowType;
		public int fukidashiID;
		public float[] prop;
		public int AreaID;
	}

	[System.Serializable]
	public struct Option
	{
		public Transform m_target;
		public GameObject m_prefab;
	}

	[System.Serializable]
	public struct PosParam
	{
		public Vector2Int pos;
		public Vector2Int size;
		public int id;
		public int type;
		public int color;
		public int font;
	}

	public enum ShadowType
	{
		Default,
		NoShadow,
		NoCast,
	}

	/// <summary>
	/// Implicit ordinals from NONE 0 to Tunnel 25; append new tiles at the end so existing values
	/// stay.
	/// </summary>
	public enum TileType
	{
		NONE,
		Damage,
		Ice,
		Ladders,
		Ladders_2,
		L_Move,
		R_Move,
		U_Move,
		D_Move,
		L_Water,
		R_Water,
		U_Water,
		D_Water,
		UL_Water,
		UR_Water,
		DL_Water,
		DR_Water,
		L_Push,
		R_Push,
		U_Push,
		D_Push,
		AutoMove,
		Spike,
		NotPut,
		NotPutGround,
		Tunnel,
	}
}
