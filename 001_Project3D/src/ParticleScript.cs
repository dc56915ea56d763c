using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タッチした位置にパーティクルを出す ("TouchParticle" に付く)。
/// 出したパーティクルはこのオブジェクトの子になり、終わったら消す。
/// </summary>
public class ParticleScript : MonoBehaviour {

	// 種類ごとのパーティクル (0: タッチ中、1: タッチ開始)
	public Particle[] particle_tbl;

	private List<Particle> particle_list = new List<Particle>();

	/// <summary>
	/// x, y はゲーム画面の座標 (2D 描画と同じ座標)、z はその奥行き
	/// </summary>
	public void make_particle(int x, int y, int type, float z)
	{
		if (particle_tbl == null || type < 0 || type >= particle_tbl.Length || particle_tbl[type] == null) {
			return;
		}
		Particle particle = Instantiate(particle_tbl[type], transform);
		particle.Pos = new Vector3(x, y, z);
		particle.Play();
		particle_list.Add(particle);
	}

	void Update()
	{
		for (int i = particle_list.Count - 1; i >= 0; i--) {
			Particle particle = particle_list[i];
			if (particle == null) {
				particle_list.RemoveAt(i);
			} else if (!particle.IsAlive) {
				particle.Destroy();
				particle_list.RemoveAt(i);
			}
		}
	}
}
