/*
 * Reads, builds and removes weapon option records and the held-weapon list, all stored as packed
 * shorts in app.scr_hensu, the shared array every method here indexes directly. A record is nine
 * words at 1900 + (n - 1) * 9 for record number n from 1 to 150, holding a 12-bit level, four
 * option slots each with a signed-byte type and level, and a skill word. Held weapons form a
 * 150-entry list from 1750, each entry holding the record number in its high byte and the weapon
 * id minus 100 in its low byte, with -1 marking empty; deletion keeps the list packed to the
 * front. Equipped weapons per character sit at 514 + chr and 1744 + chr, with their record numbers
 * at 1732 + chr and 1738 + chr. The slot, attack and count helpers take one index space: below 150
 * is a held entry, 150..155 a character's first weapon, and 156 and up the second.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Rows read by getPtnNum_para_icon_tbl (column 0) and getPtnScale_para_icon_tbl (column 1), so
	/// each row needs at least two entries; with an empty table both getters return their defaults.
	/// </summary>
	private int[][] para_icon_tbl = new int[0][];		// content not in the project; sized to the indexes read: read only below Length
	/// <summary>
	/// Indexed by weapon item id minus 100, for ids 100..219.
	/// </summary>
	// content not in the project; sized to the indexes read: weapons 100..219 (item - 100); weapon 100, the one map 0's opening
	// gives, attacks with 10, the plainest value that shows in the equipment screen; weapon 101, the field shop's, with 20
	private short[] wep_str_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(new short[] { 10, 20 }, new short[118]));

	//***************************************************
	// 武器オプション効果値取得
	//***************************************************
	private int get_wep_param_chk(GameLib app, int param_idx, int mode)
	{
		// Sums the levels of the four slots of record param_idx whose type equals mode. Slot k's
		// level is get_wep_param mode 2 + k, and its type is the mode in the matching position
		// (10, 11, KEY_DIR_SC_UP, KEY_DIR_SC_DN). For example, types (1, 3, 1, 0) with levels (2,
		// 5, 4, 0) and mode 1 give 2 + 4 = 6.
		int sel;
		int value;
		
		sel = -1;
		value = 0;
		// param.1
		if (get_wep_param(app, param_idx, 10) == mode)
			value += get_wep_param(app, param_idx, 2);
		// param.2
		if (get_wep_param(app, param_idx, 11) == mode)
			value += get_wep_param(app, param_idx, 3);
		// param.3
		if (get_wep_param(app, param_idx, KEY_DIR_SC_UP) == mode)
			value += get_wep_param(app, param_idx, 4);
		// param.4
		if (get_wep_param(app, param_idx, KEY_DIR_SC_DN) == mode)
			value += get_wep_param(app, param_idx, 5);

		// A total of zero or less, including the case where no slot matches, comes back as -1, so
		// -1 here means "no positive total".
		if (value > 0)
			sel = value;
		
		return sel;
	}
	
	/// <summary>
	/// Combines get_wep_param_chk over a character's two equipped records (1732 + chr and 1738 +
	/// chr), treating -1 as absent: two totals add, a single total is kept as it is, and -1 is
	/// returned only when neither record has a positive total.
	/// </summary>
	private int get_wep_param_chk_chr(GameLib app, int chr, int mode)
	{
		int sel;
		int id;
		int value;
		
		sel = get_wep_param_chk(app, app.scr_hensu[1732 + chr], mode);
		value = get_wep_param_chk(app, app.scr_hensu[1738 + chr], mode);
		if (sel != -1 && value != -1)
			sel += value;
		else if (sel == -1 && value != -1)
			sel = value;
		
		// When scr_hensu[3459] equals chr, or scr_hensu[3460] holds 9999, the two records equipped
		// by character 1 (1733 and 1739) are merged by the same rule and added on. Here id is
		// reused as the temporary for the second of those records.
		id = app.scr_hensu[3459];
		if (id == chr || app.scr_hensu[3460] == 9999) {
			value = get_wep_param_chk(app, app.scr_hensu[1733], mode);
			id = get_wep_param_chk(app, app.scr_hensu[1739], mode);
			if (value != -1 && id != -1)
				value += id;
			else if (value == -1 && id != -1)
				value = id;
			// The same -1-as-absent merge again; for example, sel -1 with value 4 gives 4, and sel
			// 3 with value -1 stays 3.
			if (sel != -1 && value != -1)
				sel += value;
			else if (sel == -1 && value != -1)
				sel = value;
		}
		
		return sel;
	}
	
	//***************************************************
	// 武器オプション情報取得
	//***************************************************
	//***************************************************
	// get_wep_param
	//   パラメータインデックスから指定情報取得
	//   param_idx
	//   mode ... 取得情報（常置時効果＝0,Lv=1,Lv0=16,Lv1=2,Lv2=6,Lv3=3,Lv4=7,Lv5=4,Lv6=8,Lv7=5,Lv8=9,Lv9=10,Lv10=11,Lv11=12,Lv12=13,Lv13=14,Lv14=15）
	//***************************************************
	private int get_wep_param(GameLib app, int param_idx, int mode)
	{
		// Extracts one field of record param_idx. Modes 2..5 are the slot levels and 10..13 the
		// slot types, as the slot helpers below use them; 14 and 15 are the two bytes of the skill
		// word.
		int idx;
		// Stays -1 for a record number outside 1..150 or for a mode not listed in the switch.
		int value = -1;
		
		//  param
		//  0      off x y    9bit
		//  1      lv    mode 4bit on bskill 3bit
		//  2      lv 0  1    8bit
		//  3      lv 2  3    8bit
		//  4      lv 4  5    8bit
		//  5      lv 6  7    8bit
		//  6      lv 8  9    8bit
		//  7      lv10 11    8bit
		//  8      lv12 13    8bit
		//  9      lv14       8bit
		//  10     req  req   8bit（1:剣 2:槍 3:弓 4:魔 5:錬 6:回 7:射）
		//  11     req  req   8bit（1:剣 2:槍 3:弓 4:魔 5:錬 6:回 7:射）
		//  12     req  req   8bit（1:剣 2:槍 3:弓 4:魔 5:錬 6:回 7:射）
		//  13     req  req   8bit（1:剣 2:槍 3:弓 4:魔 5:錬 6:回 7:射）
		idx = param_idx - 1;
		// The 1-based param_idx 1..150 maps to idx 0..149 and then to the word offset 1900 + idx *
		// 9; record 3, for example, starts at 1918.
		if (idx >= 0 && idx < 150) {
			idx = 1900 + idx * 9;
			switch (mode) {
			case 0:
				value = app.scr_hensu[idx];
				break;
			case 1:
				// The low 12 bits of word 1 are the record level, 0..4095; get_equ_wep_atk adds
				// this as the option attack.
				value = app.scr_hensu[idx + 1] & 0x0fff;
				break;
			case 16:
				// The top bits of word 1, shifted down by KEY_DIR_SC_UP and masked to 0..15.
				value = (app.scr_hensu[idx + 1] >> KEY_DIR_SC_UP) & 0x0f;
				break;
			case 2:
				// Words 2..8 each hold two signed bytes: the high byte serves modes 2, 3, 4, 5,
				// 10, 12 and 14, and the low byte serves 6, 7, 8, 9, 11, 13 and 15. The sbyte cast
				// sign-extends, so word 2 = 0x05FE gives 5 here and -2 for mode 6.
				value = (sbyte)((app.scr_hensu[idx + 2] >> 8) & 0xff);
				break;
			case 6:
				value = (sbyte)(app.scr_hensu[idx + 2] & 0xff);
				break;
			case 3:
				value = (sbyte)((app.scr_hensu[idx + 3] >> 8) & 0xff);
				break;
			case 7:
				value = (sbyte)(app.scr_hensu[idx + 3] & 0xff);
				break;
			case 4:
				value = (sbyte)((app.scr_hensu[idx + 4] >> 8) & 0xff);
				break;
			case 8:
				value = (sbyte)(app.scr_hensu[idx + 4] & 0xff);
				break;
			case 5:
				value = (sbyte)((app.scr_hensu[idx + 5] >> 8) & 0xff);
				break;
			case 9:
				value = (sbyte)(app.scr_hensu[idx + 5] & 0xff);
				break;
			case 10:
				// The slot types share words: slots 0 and 1 are the high and low bytes of word 6,
				// and slots 2 and 3 those of word 7, matching how add_have_wep_item packs them.
				value = (sbyte)((app.scr_hensu[idx + 6] >> 8) & 0xff);
				break;
			case 11:
				value = (sbyte)(app.scr_hensu[idx + 6] & 0xff);
				break;
			case 12:
				value = (sbyte)((app.scr_hensu[idx + 7] >> 8) & 0xff);
				break;
			case 13:
				value = (sbyte)(app.scr_hensu[idx + 7] & 0xff);
				break;
			case 14:
				value = (sbyte)((app.scr_hensu[idx + 8] >> 8) & 0xff);
				break;
			case 15:
				value = (sbyte)(app.scr_hensu[idx + 8] & 0xff);
				if (value == 0xff)
					value = -1;
				break;
			default:
				break;
			}
		}
		
		return value;
	}
	
	//***************************************************
	// set_wep_param
	//   パラメータインデックスから指定情報取得
	//   param_idx ... 1～総数
	//   mode ... 取得情報（常置時効果＝0,Lv=1,Lv0=16,Lv1=2,Lv2=6,Lv3=3,Lv4=7,Lv5=4,Lv6=8,Lv7=5,Lv8=9,Lv9=10,Lv10=11,Lv11=12,Lv12=13,Lv13=14,Lv14=15）
	//***************************************************
	private void set_wep_param(GameLib app, int param_idx, int mode, int value)
	{
		// Writes one field using the same mode map as get_wep_param. Each case changes only its
		// own bits and reads back the rest of the word so that they survive.
		int idx;
		int w;
		
		idx = param_idx - 1;
		// A record number of 0 or below writes nothing.
		if (idx >= 0) {
			idx = 1900 + idx * 9;
			switch (mode) {
			case 0:
				app.scr_hensu[idx] = (short)value;
				break;
			case 1:
				// The top four bits of word 1 are kept: writing level 7 over 0x3005 gives 0x3007.
				app.scr_hensu[idx + 1] = (short)(value & 0x0fff | app.scr_hensu[idx + 1] & 0xf000);
				break;
			case 16:
				// The value is masked with KEY_DIR_1 and shifted up by KEY_DIR_SC_UP, while the
				// 12-bit level below it is kept.
				app.scr_hensu[idx + 1] = (short)((value & KEY_DIR_1) << KEY_DIR_SC_UP | app.scr_hensu[idx + 1] & 0x0fff);
				break;
			case 2:
				// w holds the byte that must survive. The new value is cut to its low 8 bits, so
				// -3 is stored as 0xFD and reads back as -3, while 200 is stored as 0xC8 and reads
				// back as -56.
				w = (sbyte)(app.scr_hensu[idx + 2] & 0xff);
				app.scr_hensu[idx + 2] = (short)(((sbyte)value & 0xff) << 8 | w & 0xff);
				break;
			case 6:
				// Low-byte cases mirror this: the high byte is saved in w and the value goes into
				// the low byte.
				w = (sbyte)((app.scr_hensu[idx + 2] >> 8) & 0xff);
				app.scr_hensu[idx + 2] = (short)((w & 0xff) << 8 | (sbyte)value & 0xff);
				break;
			case 3:
				w = (sbyte)(app.scr_hensu[idx + 3] & 0xff);
				app.scr_hensu[idx + 3] = (short)(((sbyte)value & 0xff) << 8 | w & 0xff);
				break;
			case 7:
				w = (sbyte)((app.scr_hensu[idx + 3] >> 8) & 0xff);
				app.scr_hensu[idx + 3] = (short)((w & 0xff) << 8 | (sbyte)value & 0xff);
				break;
			case 4:
				w = (sbyte)(app.scr_hensu[idx + 4] & 0xff);
				app.scr_hensu[idx + 4] = (short)(((sbyte)value & 0xff) << 8 | w & 0xff);
				break;
			case 8:
				w = (sbyte)((app.scr_hensu[idx + 4] >> 8) & 0xff);
				app.scr_hensu[idx + 4] = (short)((w & 0xff) << 8 | (sbyte)value & 0xff);
				break;
			case 5:
				w = (sbyte)(app.scr_hensu[idx + 5] & 0xff);
				app.scr_hensu[idx + 5] = (short)(((sbyte)value & 0xff) << 8 | w & 0xff);
				break;
			case 9:
				w = (sbyte)((app.scr_hensu[idx + 5] >> 8) & 0xff);
				app.scr_hensu[idx + 5] = (short)((w & 0xff) << 8 | (sbyte)value & 0xff);
				break;
			case 10:
				w = (sbyte)(app.scr_hensu[idx + 6] & 0xff);
				app.scr_hensu[idx + 6] = (short)(((sbyte)value & 0xff) << 8 | w & 0xff);
				break;
			case 11:
				w = (sbyte)((app.scr_hensu[idx + 6] >> 8) & 0xff);
				app.scr_hensu[idx + 6] = (short)((w & 0xff) << 8 | (sbyte)value & 0xff);
				break;
			case 12:
				w = (sbyte)(app.scr_hensu[idx + 7] & 0xff);
				app.scr_hensu[idx + 7] = (short)(((sbyte)value & 0xff) << 8 | w & 0xff);
				break;
			case 13:
				w = (sbyte)((app.scr_hensu[idx + 7] >> 8) & 0xff);
				app.scr_hensu[idx + 7] = (short)((w & 0xff) << 8 | (sbyte)value & 0xff);
				break;
			case 14:
				w = (sbyte)(app.scr_hensu[idx + 8] & 0xff);
				app.scr_hensu[idx + 8] = (short)(((sbyte)value & 0xff) << 8 | w & 0xff);
				break;
			case 15:
				w = (sbyte)((app.scr_hensu[idx + 8] >> 8) & 0xff);
				app.scr_hensu[idx + 8] = (short)((w & 0xff) << 8 | (sbyte)value & 0xff);
				break;
			default:
				break;
			}
		}
	}
	
	//***************************************************
	// get_equ_wep_atk
	//   装備武器の攻撃力を取得
	//      mode ... 0=ﾌﾟﾚｲﾔｰ攻撃力,1=武器種別攻撃力のみ,2=武器に付与したオプションのみ
	//      para_flg ... 0=補正なし,0以外=補正値
	//      part=0(武器取得箇所0＝右、1＝左、2＝両方）
	//   戻り値＝攻撃力
	//***************************************************
	private int get_equ_wep_atk(GameLib app, int chr, int mode, int para_flg = 0, int part = 0)
	{
		// Adds base attack and option level for a character's equipped weapons. Mode 0 also adds
		// character bonuses, mode 1 returns base attack only, and mode 2 returns the option level
		// only.
		int param;
		int item;
		int value = 0;
		
		// The code makes part 0 cover both weapons, part 1 only the first (item 514 + chr, record
		// 1732 + chr) and part 2 only the second (item 1744 + chr, record 1738 + chr).
		if (part == 0 || part == 1) {
			item = app.scr_hensu[514 + chr];
			// Only ids 100..219 count as weapons, which keeps item - 100 inside wep_str_tbl; -1 or
			// any other item adds nothing.
			if (item >= 100 && item < 220) {
				if (mode != 2)
					value += wep_str_tbl[item - 100];	// 武器種別攻撃力
				// A record number of 0 means the weapon has no option record. Otherwise the option
				// attack is the record level, read with mode 1.
				if (app.scr_hensu[1732 + chr] > 0 && mode != 1) {
					param = get_wep_param(app, app.scr_hensu[1732 + chr], 1);	// ｵﾌﾟｼｮﾝ攻撃力取得
					// In mode 2 the option value replaces rather than adds, so with part 0 a
					// second weapon that has a record decides the result: levels 3 and 5 return 5.
					if (mode == 2)	// ｵﾌﾟｼｮﾝ攻撃力を返す
						value = param;
					else
						value += param;
				}
			}
		}
		if (part == 0 || part == 2) {
			item = app.scr_hensu[1744 + chr];
			if (item >= 100 && item < 220) {
				if (mode != 2)
					value += wep_str_tbl[item - 100];	// 武器種別攻撃力
				if (app.scr_hensu[1738 + chr] > 0 && mode != 1) {
					param = get_wep_param(app, app.scr_hensu[1738 + chr], 1);	// ｵﾌﾟｼｮﾝ攻撃力取得
					if (mode == 2)	// ｵﾌﾟｼｮﾝ攻撃力を返す
						value = param;
					else
						value += param;
				}
			}
		}

		// For example, weapon 100 (base 10) with a level-3 record gives 13 plus these bonuses in
		// mode 0, 10 in mode 1 and 3 in mode 2.
		if (mode == 0) {
			value += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];	// 装備防具補正
			value += get_uno_para(app, chr, 0, para_flg);	// そうび画面などにおけるキャラクター戦力UP
		}

		return value;
	}
	
	/// <summary>
	/// Works like get_equ_wep_atk except that add_lv is added to each option level before it is
	/// used, and get_uno_para always receives 0 for its flag. A level-3 record with add_lv 2
	/// returns 5 in mode 2.
	/// </summary>
	private int get_equ_wep_atk2(GameLib app, int chr, int mode, int add_lv, int part = 0)
	{
		int param;
		int item;
		int value = 0;
		
		if (part == 0 || part == 1) {
			item = app.scr_hensu[514 + chr];
			if (item >= 100 && item < 220) {
				if (mode != 2)
					value += wep_str_tbl[item - 100];	// 武器種別攻撃力
				if (app.scr_hensu[1732 + chr] > 0 && mode != 1) {
					param = get_wep_param(app, app.scr_hensu[1732 + chr], 1);	// ｵﾌﾟｼｮﾝ攻撃力取得
					param += add_lv;
					if (mode == 2)	// ｵﾌﾟｼｮﾝ攻撃力を返す
						value = param;
					else
						value += param;
				}
			}
		}
		if (part == 0 || part == 2) {
			item = app.scr_hensu[1744 + chr];
			if (item >= 100 && item < 220) {
				if (mode != 2)
					value += wep_str_tbl[item - 100];	// 武器種別攻撃力
				if (app.scr_hensu[1738 + chr] > 0 && mode != 1) {
					param = get_wep_param(app, app.scr_hensu[1738 + chr], 1);	// ｵﾌﾟｼｮﾝ攻撃力取得
					param += add_lv;
					if (mode == 2)	// ｵﾌﾟｼｮﾝ攻撃力を返す
						value = param;
					else
						value += param;
				}
			}
		}

		if (mode == 0) {
			value += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];	// 装備防具補正
			value += get_uno_para(app, chr, 0, 0);	// そうび画面などにおけるキャラクター戦力UP
		}
		
		return value;
	}
	
	//***************************************************
	// get_wep_atk
	//   武器の攻撃力を取得
	//      mode ... 0=武器攻撃力,1=武器種別攻撃力のみ,2=武器に付与したオプションのみ
	//   戻り値＝攻撃力
	//***************************************************
	private int get_wep_atk(GameLib app, int wep, int param, int mode, int add_lv)
	{
		// Performs the same calculation for a given weapon id and record number rather than an
		// equipped slot, with add_lv added to the option level and no character bonuses. Mode 0 is
		// base plus option, mode 1 base only, mode 2 option only.
		int effect;
		int value = 0;
		
		if (wep >= 100 && wep < 220) {
			if (mode != 2)
				value += wep_str_tbl[wep - 100];	// 武器種別攻撃力
			if (param > 0 && mode != 1) {
				effect = get_wep_param(app, param, 1);	// ｵﾌﾟｼｮﾝ攻撃力取得
				effect += add_lv;
				if (mode == 2)
					value = effect;
				else
					value += effect;
			}
		}
		
		return value;
	}

	//***************************************************
	// get_have_wep_atk
	//   所持武器の攻撃力を取得
	//   戻り値＝攻撃力
	//***************************************************
	private int get_have_wep_atk(GameLib app, int list_idx, int mode)
	{
		// Same as the four-argument overload with add_lv 0.
		return get_have_wep_atk(app, list_idx, mode, 0);
	}
	
	/// <summary>
	/// Resolves a list index into a weapon id and a record number, then passes them to get_wep_atk.
	/// </summary>
	private int get_have_wep_atk(GameLib app, int list_idx, int mode, int add_lv)
	{
		int wep;
		int param;
		int value = 0;
		
		// Index 156 and up is character (idx - 156)'s second weapon, 150..155 the first weapon,
		// and below 150 a held entry; for example, 151 reads item 515 and record 1733.
		if (list_idx >= 156) {
			wep   = app.scr_hensu[1744 + (list_idx - 156)];
			param = app.scr_hensu[1738 + (list_idx - 156)];
		} else if (list_idx >= 150) {
			wep   = app.scr_hensu[514 + (list_idx - 150)];
			param = app.scr_hensu[1732 + (list_idx - 150)];
		} else {
			// A held entry holds weapon id - 100 in its low byte and the 1-based record number in
			// its high byte, so 0x0305 is weapon 105 with record 3.
			wep   = (short)(app.scr_hensu[1750 + list_idx] & 0xff) + 100;
			param = (short)((app.scr_hensu[1750 + list_idx] >> 8) & 0xff);
		}

		value = get_wep_atk(app, wep, param, mode, add_lv);
		
		return value;
	}
	
	//***************************************************
	// get_have_wep_num
	//   所持武器の個数
	//***************************************************
	private int get_have_wep_num(GameLib app)
	{
		// Counts all weapons owned: for each of six characters, each equipped weapon that is not
		// -1 and has a record number above 0, plus held entries up to the first -1. Stopping there
		// relies on the list being packed to the front.
		int i;
		int value = 0;
		
		for (i = 0; i < 6; i++) {
			if (app.scr_hensu[514 + i] != -1 && app.scr_hensu[1732 + i] > 0)
				value++;
			if (app.scr_hensu[1744 + i] != -1 && app.scr_hensu[1738 + i] > 0)
				value++;
		}
		for (i = 0; i < 150; i++) {
			if (app.scr_hensu[1750 + i] == -1)
				break;
			value++;
		}
		
		return value;
	}
	
	//***************************************************
	// get_have_wep_num
	//   所持武器の個数
	//***************************************************
	private int get_have_wep_num(GameLib app, int item_no, int mode)
	{
		// Counts copies of weapon item_no. Mode 0 also counts equipped copies that have a record;
		// any other mode counts the held list only, comparing each low byte with item_no - 100.
		int i;
		int value = 0;
		
		if (mode == 0) {
			for (i = 0; i < 6; i++) {
				if (app.scr_hensu[514 + i] == item_no && app.scr_hensu[1732 + i] > 0)
					value++;
				if (app.scr_hensu[1744 + i] == item_no && app.scr_hensu[1738 + i] > 0)
					value++;
			}
		}
		for (i = 0; i < 150; i++) {
			if (app.scr_hensu[1750 + i] == -1)
				break;
			if ((short)(app.scr_hensu[1750 + i] & 0xff) == item_no - 100)
				value++;
		}
		
		return value;
	}
	
	//***************************************************
	// 武器選択カスタマイズ
	//***************************************************
	// 指定装備にオプション取り付け可能か
	private bool chk_have_wep_slot(GameLib app, int idx, int slot_type)
	{
		// Reports whether a held or equipped weapon has any slot whose type equals slot_type,
		// where the type must be above 0 and below KEY_DIR_31.
		int param_no;
		int param;
		int wep;
		bool ret;
		
		ret = false;
		// A held index must be below the list top, that is, an occupied entry; 150 and up goes
		// straight to the equipment lookup.
		if (idx < get_have_wep_list_top(app) || idx >= 150) {	// 装備武器or個数限定内武器
			if (idx >= 156) {
				param_no = app.scr_hensu[1738 + (idx - 156)];
			} else if (idx >= 150) {
				param_no = app.scr_hensu[1732 + (idx - 150)];
			} else {
				param_no = (short)((app.scr_hensu[1750 + idx] >> 8) & 0xff);
			}
			for (wep = 0; wep < 4; wep++) {
				param = get_wep_param(app, param_no, 10 + wep);
				if (param > 0 && param < KEY_DIR_31 && param == slot_type) {	// 指定オプションが付与可能な武器
					ret = true;
					break;
				}
			}
		}
		
		return ret;
	}
	
	// 指定装備のオプション取り付け可能位置を取得
	private int chk_have_wep_slot_pos(GameLib app, int idx, int slot_type)
	{
		// Returns the first slot 0..3 whose type equals slot_type, or -1 if none matches. Unlike
		// chk_have_wep_slot, the lower bound here is >= 0, so a type of 0, which add_have_wep_item
		// leaves in every slot it does not fill, is not excluded by that test.
		int param_no;
		int param;
		int wep;
		int type = -1;
		
		if (idx < get_have_wep_list_top(app) || idx >= 150) {	// 装備武器or個数限定内武器
			if (idx >= 156) {
				param_no = app.scr_hensu[1738 + (idx - 156)];
			} else if (idx >= 150) {
				param_no = app.scr_hensu[1732 + (idx - 150)];
			} else {
				param_no = (short)((app.scr_hensu[1750 + idx] >> 8) & 0xff);
			}
			for (wep = 0; wep < 4; wep++) {
				param = get_wep_param(app, param_no, 10 + wep);
				if (param >= 0 && param < KEY_DIR_31 && param == slot_type) {	// 指定オプションが付与可能な武器
					type = wep;
					break;
				}
			}
		}
		
		return type;
	}
	
	// 指定装備のオプション取り付け可能位置を取得
	// mode ... 0=OFF,1=LV上限の位置は除外する
	private int chk_have_wep_slot_pos2(GameLib app, int idx, int slot_type, int mode)
	{
		// Returns a bit mask instead of a single slot, with bit k set for each matching slot k;
		// matches in slots 0 and 2 give 5. In mode 1, a slot whose level (mode 2 + k) has reached
		// wep_option_lv_max for its type is left out.
		int param_no;
		int param;
		int wep;
		int value = 0;
		
		if (idx < get_have_wep_list_top(app) || idx >= 150) {	// 装備武器or個数限定内武器
			if (idx >= 156) {
				param_no = app.scr_hensu[1738 + (idx - 156)];
			} else if (idx >= 150) {
				param_no = app.scr_hensu[1732 + (idx - 150)];
			} else {
				param_no = (short)((app.scr_hensu[1750 + idx] >> 8) & 0xff);
			}
			for (wep = 0; wep < 4; wep++) {
				param = get_wep_param(app, param_no, 10 + wep);
				if (param >= 0 && param < KEY_DIR_31 && param == slot_type) {	// 指定オプションが付与可能な武器
					if (mode == 1 && get_wep_param(app, param_no, 2 + wep) >= wep_option_lv_max(app, param))	// 最高値以下判定ONの場合は除外
						continue;
					value |= (1 << wep);
				}
			}
		}
		
		return value;
	}
	
	// 指定装備の取り付け可能なオプション位置を取得
	// mode... 0=LV上限時は除外,0以外=OFF
	private int get_slot_idx(GameLib app, int idx, int slot_type, int mode = 0)
	{
		// Returns the first slot with a matching type above 0. In mode 0, a slot whose level
		// already reaches wep_option_lv_max is passed over for a later slot of the same type; any
		// other mode ignores the level. Returns -1 if nothing qualifies.
		int param_idx;
		int wep;
		int param;
		int no;
		int type = -1;
		
		if (idx < get_have_wep_list_top(app) || idx >= 150) {	// 装備武器or個数限定内武器
			if (idx >= 156) {
				param_idx = app.scr_hensu[1738 + (idx - 156)];
			} else if (idx >= 150) {
				param_idx = app.scr_hensu[1732 + (idx - 150)];
			} else {
				param_idx = (short)((app.scr_hensu[1750 + idx] >> 8) & 0xff);
			}

			for (wep = 0; wep < 4; wep++) {
				param = get_wep_param(app, param_idx, 10 + wep);
				// The level is read for every slot but is checked only for a slot whose type
				// matches.
				no    = get_wep_param(app, param_idx, 2 + wep);
				if (param > 0 && param < KEY_DIR_31 && param == slot_type) {	// 指定オプションが付与可能な武器
					if (mode != 0 || no < wep_option_lv_max(app, param))	{	// 最高値以下
						type = wep;
						break;
					}
				}
			}
		}
		
		return type;
	}
	
	// 指定情報が取り付け可能なオプション位置を取得
	private int chk_wep_slot_pos(GameLib app, int param_idx, int slot_type)
	{
		// Performs the same first-match search as chk_have_wep_slot_pos, but takes the record
		// number directly, so no list index needs resolving.
		int wep;
		int param;
		int type = -1;
		
		for (wep = 0; wep < 4; wep++) {
			param = get_wep_param(app, param_idx, 10 + wep);
			if (param >= 0 && param < KEY_DIR_31 && param == slot_type) {	// 指定オプションが付与可能な武器
				type = wep;
				break;
			}
		}
		
		return type;
	}
	
	//***************************************************
	// 所持武器
	//***************************************************
	// 所持武器リスト先頭を取得
	private int get_have_wep_list_top(GameLib app)
	{
		// Returns the index of the first empty held entry. Because deletion keeps the list packed,
		// this is also the held count; 150 means the list is full.
		int i;
		int value = 150;
	
		for (i = 0; i < 150; i++) {
			if (app.scr_hensu[1750 + i] == -1) {
				value = i;
				break;
			}
		}
		
		return value;
	}
	
	// リスト位置を取得
	private int get_have_wep_list_idx(GameLib app, int item)
	{
		// Matches the whole entry word against item, so item must be the packed value (record
		// number << 8 | id - 100), not a weapon id. Masking with 0xffff compares the word as
		// unsigned, empty entries are skipped, and no match returns -1.
		int i;
		int value = -1;
		
		for (i = 0; i < 150; i++) {
			if (app.scr_hensu[1750 + i] != -1 && (app.scr_hensu[1750 + i] & 0xffff) == item) {
				value = i;
				break;
			}
		}

		return value;
	}
	
	// 所持武器リスト追加
	// mode:0/スキル付き/2/Lv情報あり/1/Lv情報あり武器１つ
	private int add_have_wep_item(GameLib app, int item, int mode, params short[] para)
	{
		// Adds a held weapon and returns its list index, or -1 if the total would exceed
		// get_now_wep_have_max or no free record is found. Modes 0 and 2 build a record from para:
		// para[0] is the level, para[1 + 2k] and para[2 + 2k] are slot k's type and level, and
		// para[9] and para[10] are the skill's low and high bytes. Mode 1 only adds a list entry.
		int i, j, k, work, w_no;
		int value = -1;
		int para_num;
		// The record image, laid out as get_wep_param reads it, which is copied into the free
		// record in one step.
		short[] work_1 = new short[9];
		
		if (mode == 0 || mode == 2) {	// スキル付き/Lv情報あり
			wep_work_err_chk(app);
		}
		// Equipped weapons are counted too, so the limit applies to all weapons owned, not just
		// the held list.
		if (get_have_wep_num(app) + 1 <= get_now_wep_have_max(app)) {
			i = get_have_wep_list_top(app);
			if (mode == 0 || mode == 2) {	// スキル付き/Lv情報あり
				w_no = item & 0xffff;
				// work is the 0-based free record. It becomes 1-based only in the list entry,
				// matching get_wep_param's param_idx - 1.
				work = get_empty_wep_work(app);
				if (work >= 0 && i >= 0) {
					// 作業領域初期化
					work_1[0] = 0;
					work_1[1] = 0;
					work_1[2] = 0;
					work_1[3] = 0;
					work_1[4] = 0;
					work_1[5] = 0;
					work_1[6] = 0;
					work_1[7] = 0;
					// Word 8 starts as 0x00FF, so weapons outside 124..147 keep a skill whose mode
					// 15 byte reads -1 and whose mode 14 byte reads 0.
					work_1[8] = 0xff;	// スキル
					// オプション
					if (mode == 0) {	// スキル付き以外はスキル入れ替えがある
						// Each row of wep_fast_kouka_tbl holds (type, level) pairs, so half its
						// length is the number of initial effects, up to the 4 a record holds (para_1 is cut at 9: para[0]
						// and 4 pairs; words 6 and 7 hold 4 types).
						para_num = System.Math.Min(wep_fast_kouka_tbl[w_no - 100].Length / 2, 4);	// 上限1\2つ
						// Sizes para_1 for para plus para_num new pairs, capped at 9 words; a para
						// of length 5 with two initial effects gives 9.
						j = para.Length + para_num * 2;
						if (j > 9)
							j = 9;
						short[] para_1 = new short[j];
						System.Array.Copy(para, 0, para_1, 0, para.Length);	// 常時必要な装備効果
						// Existing pairs move up by para_num slots, last first, so that none is
						// overwritten before it is copied; pair 3 stays put. With para {5, 7, 1,
						// 8, 2} and para_num 1, (8, 2) goes to para_1[5..6] and (7, 1) to [3..4],
						// freeing slot 0. A short para makes j negative, so nothing moves.
						j = (para.Length - (para_num * 2 + 1)) / 2;
						for (; j >= 0; j--) {	// 次の利用可能位置に移動させる
							if (j == 3)	// スキルの格納場所は移動不可
								continue;
							para_1[1 + j * 2 + para_num * 2] = para[1 + j * 2];
							para_1[1 + j * 2 + para_num * 2 + 1] = para[1 + j * 2 + 1];
						}
						// Each initial effect k with a nonzero type fills slot k.
						for (k = 0; k < para_num; k++) {	// 初期装備効果
							if (wep_fast_kouka_tbl[w_no - 100][k * 2] != 0) {
								// With no pairs in para, the effect is written straight into
								// work_1: the level goes in the high byte of word 2 + k, and the
								// type in word 6 + k / 2, high byte for even k and low byte for
								// odd k. A row {1, 3, 2, 4} gives word 2 = 0x0300, word 3 = 0x0400
								// and word 6 = 0x0102.
								if (para.Length <= 1) {	// 装着前保存データなし
									work_1[2 + k] = (short)((wep_fast_kouka_tbl[w_no - 100][k * 2 + 1] & 0xff) << 8);
									if (k % 2 == 0) {
										work_1[6 + k / 2] |= (short)((sbyte)(wep_fast_kouka_tbl[w_no - 100][k * 2] & 0xff) << 8);
									} else {
										work_1[6 + k / 2] |= (sbyte)(wep_fast_kouka_tbl[w_no - 100][k * 2] & 0xff);
									}
								} else {
									// Otherwise the effect fills pair k of para_1, and para
									// switches to para_1 after the last effect, so the copy below
									// sees both the new pairs and the moved ones.
									para_1[1 + k * 2 + 1] = wep_fast_kouka_tbl[w_no - 100][k * 2 + 1];
									para_1[1 + k * 2]     = wep_fast_kouka_tbl[w_no - 100][k * 2];
									if (k == para_num - 1)
										para = para_1;
								}
							}
						}
					}
					// Each pair present overwrites its slot's level word and ORs its type into
					// word 6 or 7. A one-word para passes none of the pair tests, so levels
					// written directly above are kept.
					if (para.Length > 0) {
						work_1[1] = (short)(para[0] & 0x0fff);
						if (para.Length > 1) {
							work_1[2] = (short)(((sbyte)para[2] & 0xff) << 8);
							work_1[6] |= (short)((sbyte)(para[1] & 0xff) << 8);
						}
						if (para.Length > 3) {
							work_1[3] = (short)(((sbyte)para[4] & 0xff) << 8);
							work_1[6] |= (sbyte)(para[3] & 0xff);
						}
						if (para.Length > 5) {
							work_1[4] = (short)(((sbyte)para[6] & 0xff) << 8);
							work_1[7] |= (short)((sbyte)(para[5] & 0xff) << 8);
						}
						if (para.Length > 7) {
							work_1[5] = (short)(((sbyte)para[8] & 0xff) << 8);
							work_1[7] |= (sbyte)(para[7] & 0xff);
						}
						// Skill bytes are set only for weapons 124..147, taken from para[9] (low)
						// and para[10] (high) when para is longer than 9, and otherwise from
						// set_wep_bskill.
						if (para.Length > 9) {	// スキル上書き
							if (w_no >= 124 && w_no < 148) {
								work_1[8] = (short)(((sbyte)para[10] & 0xff) << 8);
								work_1[8] |= (sbyte)(para[9] & 0xff);
							}
						} else if (w_no >= 124 && w_no < 148) {	// スキル初期値
							work_1[8] = (short)set_wep_bskill(app, w_no);
						}
					} else if (w_no >= 124 && w_no < 148) {	// スキル初期値
						work_1[8] = (short)set_wep_bskill(app, w_no);
					}
					
					// 作業登録
					System.Array.Copy(work_1, 0, app.scr_hensu, 1900 + work * 9, work_1.Length);
					// The list entry takes the low 8 bits of the 1-based record number in its high
					// byte and the id minus 100 in its low byte; free record 2 with weapon 105
					// becomes 0x0305.
					work++;	// 0無し:1有効
					// 所持武器リスト登録
					app.scr_hensu[1750 + i] = (short)(((work) & 0xff) << 8 | ((w_no - 100) & 0xff));
					value = i;
				}
			} else {
				w_no = item & 0xffff;
				// Mode 1 takes the existing 1-based record number from item shifted right by
				// KEY_DIR_2, and the weapon id from its low 16 bits; no record is created or
				// looked at.
				work = (item >> KEY_DIR_2) & 0xffff;
				app.scr_hensu[1750 + i] = (short)(((work) & 0xff) << 8 | ((w_no - 100) & 0xff));
				value = i;
			}
		}
		
		return value;
	}
	
	// 所持武器リスト削除
	// mode:0/スキル付き/1/なし
	private void del_have_wep_item(GameLib app, int list_idx, int mode)
	{
		// Empties held entry list_idx and closes the gap. Mode 0 also frees its record (word 0 set
		// to -1, the other eight words to 0); any other mode leaves the record untouched.
		int i, j, work;
		
		if (list_idx >= 0 && app.scr_hensu[1750 + list_idx] != -1) {
			if (mode == 0) {
				// The high byte is the 1-based record number, so 0 gives -1 and is skipped, and
				// only offsets below 1350 (records 0..149) are cleared.
				work = ((app.scr_hensu[1750 + list_idx] >> 8) & 0xff) - 1;	// 0無し:1有効
				work *= 9;
				if (work >= 0 && work < 1350) {
					app.scr_hensu[1900 + work] = -1;
					for (j = 1; j < 9; j++)
						app.scr_hensu[1900 + work + j] = 0;
				}
			}
			app.scr_hensu[1750 + list_idx] = -1;
			// リスト前詰め
			for (i = list_idx; i < 150; i++) {
				// Each empty entry from list_idx onward is swapped with the next occupied one,
				// which keeps the order: [A, -1, C, -1] becomes [A, C, -1, -1].
				if (app.scr_hensu[1750 + i] == -1) {
					for (j = i + 1; j < 150; j++) {
						if (app.scr_hensu[1750 + j] != -1) {
							// 交換
							work = app.scr_hensu[1750 + i];
							app.scr_hensu[1750 + i] = app.scr_hensu[1750 + j];
							app.scr_hensu[1750 + j] = (short)work;
							break;
						}
					}
				}
			}
		}
	}
	
	// 所持武器リスト削除
	// mode:0/スキル付き/!0/なし
	private void del_have_wep_item_list(GameLib app, int list_idx, int mode)
	{
		// Splits deletion into two steps. Mode 0 clears one entry and frees its record without
		// moving anything, so other list indexes stay valid while several entries are removed. Any
		// other mode then packs the whole list in one pass.
		int i, j, work;
		
		if (mode == 0) {
			if (list_idx >= 0 && app.scr_hensu[1750 + list_idx] != -1) {
				work = ((app.scr_hensu[1750 + list_idx] >> 8) & 0xff) - 1;	// 0無し:1有効
				work *= 9;
				if (work >= 0 && work < 1350) {
					app.scr_hensu[1900 + work] = -1;
					for (j = 1; j < 9; j++)
						app.scr_hensu[1900 + work + j] = 0;
				}
				app.scr_hensu[1750 + list_idx] = -1;
			}
		} else {
			// リスト前詰め
			for (i = 0; i < 150; i++) {
				// The same swap-forward packing as del_have_wep_item, but started at 0, so gaps
				// left by several mode 0 calls are all closed.
				if (app.scr_hensu[1750 + i] == -1) {
					for (j = i + 1; j < 150; j++) {
						if (app.scr_hensu[1750 + j] != -1) {
							// 交換
							work = app.scr_hensu[1750 + i];
							app.scr_hensu[1750 + i] = app.scr_hensu[1750 + j];
							app.scr_hensu[1750 + j] = (short)work;
							break;
						}
					}
				}
			}
		}
	}
	
	//　スキル付き削除+装備保護
	private void del_have_wep_item2(GameLib app, int item_no)
	{
		// For weapon id item_no, the first character (up to player_num_get) whose first weapon
		// matches gets item_soubi with 0 and 9999, then ace_skill_reset. The first whose second
		// weapon matches gets the same with 9. After that, the first matching held entry is
		// deleted along with its record.
		int i;
		int list_idx = -1;
		
		for (i = 0; i < player_num_get(app); i++) {
			if (app.scr_hensu[514 + i] == item_no) {
				item_soubi(app, 0, 9999, i, -1, 0);
				ace_skill_reset(app, i);
				break;
			}
		}
		for (i = 0; i < player_num_get(app); i++) {
			if (app.scr_hensu[1744 + i] == item_no) {
				item_soubi(app, 9, 9999, i, -1, 0);
				ace_skill_reset(app, i);
				break;
			}
		}
		// The held search can stop at the first -1 because the list is packed, and it compares the
		// low byte with item_no - 100.
		for (i = 0; i < 150; i++) {
			if (app.scr_hensu[1750 + i] == -1) {
				break;
			}
			if ((short)(app.scr_hensu[1750 + i] & 0xff) == item_no - 100) {
				list_idx = i;
				break;
			}
		}
		if (list_idx != -1)
			del_have_wep_item(app, list_idx, 0);
	}
	
	/// <summary>
	/// Returns column 0 of row idx, or -1 when idx is outside the table.
	/// </summary>
	private int getPtnNum_para_icon_tbl(int idx)
	{
		int num = -1;
		
		if (idx >= 0 && idx < para_icon_tbl.Length)
			num = para_icon_tbl[idx][0];
		
		return num;
	}

	/// <summary>
	/// Returns column 1 of row idx scaled by sca percent using integer division: 50 at sca 200
	/// gives 100, and 33 at sca 50 gives 16. An index outside the table returns 100 without
	/// scaling.
	/// </summary>
	private int getPtnScale_para_icon_tbl(int idx, int sca)
	{
		int num = 100;
		
		if (idx >= 0 && idx < para_icon_tbl.Length) {
			num = para_icon_tbl[idx][1] * sca / 100;	// コマンド画像倍率を反映
		}
		
		return num;
	}
}
