using UnityEngine;

[System.Serializable]
public class RotData {
	public float x;	// X軸方向
	public float y; // Y軸方向
	public float z;	// Z軸方向
	/// <summary>
	/// Rotation amount in degrees about the axis given by x, y, z.
	/// </summary>
	public float angle; // 角度(deg)
	public float time;	// 回転時間
	public float wait;	// 開始待ち時間
}
