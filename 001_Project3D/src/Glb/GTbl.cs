using Velroren;

namespace Glb
{
	/// <summary>
	/// 全体で使うテーブル
	/// </summary>
	public static class GTbl
	{
		// コードが鳴らす効果音の番号:
		// 10, 11, 12: SndDrv.efe_snd_tbl / 13: gameSystem.ScriptEngine.cs / 24 (KEY_DIR_10), 25 (KEY_DIR_11): 選択・決定
		// 27 (KEY_DIR_13): gameSystem.SkillMenu.cs / 29 (KEY_DIR_15): gameSystem.ActionStart.cs / 31 (KEY_DIR_17): gameSystem.Player3D.cs, gameSystem_dq5.cs
		private static readonly int[] se_no_tbl = { 10, 11, 12, 13, 24, 25, 27, 29, 31 };
		// コードが鳴らす音楽の番号: 0 (map_bgm_tbl の値: GameSystem.script.cs map_bgm_req_set)
		private static readonly int[] bgm_no_tbl = { 0 };

		/// <summary>
		/// 初期音色 (番号で引く。名前は Resources のパス)
		/// </summary>
		public static AudioTable[] sample_table = make_sample_table();

		private static AudioTable[] make_sample_table()
		{
			AudioTable[] tbl = new AudioTable[se_no_tbl[se_no_tbl.Length - 1] + 1];
			foreach (int no in se_no_tbl) {
				tbl[no] = new AudioTable(string.Format("se{0:D3}", no), AudioTable.AFLG_SE);
			}
			foreach (int no in bgm_no_tbl) {
				tbl[no] = new AudioTable(string.Format("bgm{0:D3}", no), AudioTable.AFLG_BGM);
			}
			return tbl;
		}
	}
}
