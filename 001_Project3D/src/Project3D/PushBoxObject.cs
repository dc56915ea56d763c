using UnityEngine;

namespace Project3D
{
	/// <summary>
	/// 押せるブロック
	/// </summary>
	public class PushBoxObject : FieldObject
	{

	}

	/// <summary>
	/// 押せるブロック　梯子
	/// </summary>
	public class PushLaddersObject : PushBoxObject
	{

	}
}
