using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// 押せるブロック
	/// </summary>
	public class PushBoxObject : FieldObject
	{
		// A block stands in the way of whoever walks into it (walls, Collision), as of moving blocks.
		protected override MeshType SolidType { get { return MeshType.MoveObject | MeshType.Collision; } }
	}

	/// <summary>
	/// 押せるブロック　梯子
	/// </summary>
	public class PushLaddersObject : PushBoxObject
	{

	}
}
