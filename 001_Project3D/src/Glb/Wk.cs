using UnityEngine;

namespace Glb
{
	/// <summary>
	/// 全体で使うワーク
	/// </summary>
	public static class Wk
	{
		// 1 秒 = 30 フレーム: ゲームのフレーム数を秒にするとき 30 で割る (gameSystem.Draw3D.cs M_animate2_sub の
		// time / 30、gameSystem.BattleModels.cs PlayInFixedTime(... % KEY_DIR_16 / 30f))
		public static int			FPS = 30;
		public static int			GameMode;				// system_exec の状態 (Glb.En)
		public static int			sys_error_flg;
		public static string		app_dir;				// 書き出し先のフォルダ (区切り文字で終わる)
		public static GameObject	base_camera;			// "Main Camera"
		public static Camera		main_camear;
		public static gameSystem	game_system;
		public static ParticleScript	touch_particle;		// "TouchParticle"
		public static int			mv_req_flg;
		public static int			rnd_num;
	}
}
