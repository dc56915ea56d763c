using UnityEngine;

/// <summary>
/// エフェクトの発生位置. The parts_* followers look it up by name on their own effect object and
/// write into trigger, every time they place the effect, the point they put it at (the followed
/// part's position, plus their offset).
/// </summary>
public class Move : MonoBehaviour {
	public	Vector3	trigger;	// 発生位置
}
