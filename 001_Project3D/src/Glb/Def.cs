namespace Glb
{
	/// <summary>
	/// 全体で使う定数
	/// </summary>
	public static class Def
	{
		// サウンド: 番号はスクリプト %M の 2 桁 (00..99) なので 100 個。
		// SndDrv: audio_data[SeMax2] と audio_name[SoundFileMax] は番号で引き、SeMax まで読み込む (SeMax <= SeMax2 <= SoundFileMax)
		public const int	SeMax = 100;
		public const int	SeMax2 = 100;
		public const int	SoundFileMax = 100;
		// チャンネル: 0 BGM、1..3 SE、4 ジングル (Velroren.AudioTable.CH_ZIN)
		public const int	ChMax = 5;

		// マップ画像の作り直しの段階 (GSYS.Update: map_img_set_cnt は 0 から、BTL はバトル画像の解放、
		// 残りは map_img_set の順 FONT, JYOU, HIJYOU。MAX で終わり)
		public const int	IMG_MAP_SET_BTL = 0;
		public const int	IMG_MAP_SET_FONT = 1;
		public const int	IMG_MAP_SET_JYOU = 2;
		public const int	IMG_MAP_SET_HIJYOU = 3;
		public const int	IMG_MAP_SET_MAX = 4;

		// 加算合成: fillRectRGB はすべて 1 (半透明の黒で暗くする = 通常の合成) を渡すので 1 ではない。0 は合成なし
		public const int	SPR_BLEND_ADD = 2;
	}
}
