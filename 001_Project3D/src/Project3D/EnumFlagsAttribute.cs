using UnityEngine;

/// <summary>
/// フラグの列挙型 (MeshType など) をインスペクタで複数選べるようにする印
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
	public EnumFlagsAttribute()
	{
	}
}
