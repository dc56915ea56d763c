/*
 * CharaStatus is a value snapshot of a character's stats, taken from game_system.GetCharaStatus
 * when it is built; it does not follow later changes, so callers build a new one after equipping.
 * StatusDrawer writes a snapshot to text fields: Set(status) shows full values, Set(status, add)
 * shows only signed differences with colours, and Hide clears the difference fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace uGUI
{
	/// <summary>
	/// 装備らんのステータス用のデータ構造体
	/// </summary>
	[System.Serializable]
	public struct CharaStatus
	{
		public int ID;

		public int HP; //現在HP
		public int MP; //現在MP

		public int MaxHP; //MaxHP
		public int MaxMP; //MaxMP

		public int Level;
		public int Next;

		public int ATK;
		public int DEF;
		public int STR;
		public int VIT;
		public int INT;
		public int SPD;

		/// <summary>
		/// Reads a fixed index layout from the returned array: SPD comes from 9 and INT from 10,
		/// index 11 is not read, and Next comes from 12, so the array needs at least 13 entries.
		/// </summary>
		public CharaStatus(int id)
		{
			//装備の合計済みの値を取得する
			int[] stat = Glb.Wk.game_system.GetCharaStatus(id);
			
			//各代入
			ID = id;
			
			Level = stat[0];

			HP = stat[1];
			MaxHP = stat[2];

			MP = stat[3];
			MaxMP = stat[4];

			ATK = stat[5];
			DEF = stat[6];
			STR = stat[7];
			VIT = stat[8];
			SPD = stat[9];
			INT = stat[10];

			Next = stat[12];
		}

		public CharaStatus(CharaStatus c)
		{
			ID = c.ID;

			HP = c.HP;
			MP = c.MP;

			MaxHP = c.MaxHP;
			MaxMP = c.MaxMP;

			Level = c.Level;
			Next = c.Next;

			ATK = c.ATK;
			DEF = c.DEF;
			STR = c.STR;
			VIT = c.VIT;
			INT = c.INT;
			SPD = c.SPD;
		}
		
		/// <summary>
		/// Name is looked up from game_system on each read rather than stored.
		/// </summary>
		public string Name { get { return Glb.Wk.game_system.GetCharaName(ID); } }
		/// <summary>
		/// MND is another name for INT, so writing it changes INT.
		/// </summary>
		public int MND { get { return INT; } set { INT = value; } }


		/// <summary>
		/// ステータスの演算子 引く
		/// </summary>
		public static CharaStatus operator - (CharaStatus a, CharaStatus b)
		{
			// a is a copy of the caller's struct; only MaxHP, MaxMP and the six battle stats are
			// subtracted, while ID, HP, MP, Level and Next keep a's values.
			a.MaxHP -= b.MaxHP;
			a.MaxMP -= b.MaxMP;

			a.ATK -= b.ATK;
			a.DEF -= b.DEF;
			a.STR -= b.STR;
			a.VIT -= b.VIT;
			a.INT -= b.INT;
			a.SPD -= b.SPD;

			return a;
		}
	}
	
	/// <summary>
	/// 装備らんのステータス
	/// </summary>
	public class StatusDrawer : MonoBehaviour 
	{
		/// <summary>
		/// Name
		/// </summary>
		[SerializeField]
		private TextObject m_CharaName;

		/// <summary>
		/// Lv
		/// </summary>
		[SerializeField]
		private TextObject m_Level;
		
		/// <summary>
		/// HP
		/// </summary>
		[SerializeField]
		private TextObject m_HP;

		/// <summary>
		/// MP
		/// </summary>
		[SerializeField]
		private TextObject m_MP;

		/// <summary>
		/// 上限HP
		/// </summary>
		[SerializeField]
		private TextObject m_MaxHP;

		/// <summary>
		/// 上限MP
		/// </summary>
		[SerializeField]
		private TextObject m_MaxMP;
		 
		/// <summary>
		/// 攻撃力
		/// </summary>
		[SerializeField]
		private TextObject m_ATK;

		/// <summary>
		/// 防御
		/// </summary>
		[SerializeField]
		private TextObject m_DEF;
		/// <summary>
		/// 力
		/// </summary>
		[SerializeField]
		private TextObject m_STR;

		/// <summary>
		/// 体力
		/// </summary>
		[SerializeField]
		private TextObject m_VIT;
			
		/// <summary>
		/// 魔力
		/// </summary>
		[SerializeField]
		private TextObject m_INT;
			
		/// <summary>
		/// 素早さ
		/// </summary>
		[SerializeField]
		private TextObject m_SPD;

		/// <summary>
		/// Next
		/// </summary>
		[SerializeField]
		private TextObject m_Next;

		/// <summary>
		/// ステータスは変化しないのでそのまま画面に反映
		/// </summary>
		public void Set(CharaStatus status)
		{
			// The name, level and next fields are optional and are skipped when unassigned.
			if(m_CharaName != null)
			{
				m_CharaName.text = status.Name;
			}
			
			// Without m_HP, the drawer shows MaxHP alone in m_MaxHP, so each drawer needs one of
			// the two; MP works the same way.
			if(m_HP != null)
			{
				m_HP.text = string.Format(PrefabData.TEXT(39),status.HP +"/"+status.MaxHP);
			}
			else
			{
				m_MaxHP.text = string.Format(PrefabData.TEXT(41),status.MaxHP);
			}
			if(m_MP != null)
			{
				m_MP.text = string.Format(PrefabData.TEXT(40),status.MP +"/"+status.MaxMP);
			}
			else
			{
				m_MaxMP.text = string.Format(PrefabData.TEXT(42),status.MaxMP);
			}


			// The six battle stat fields are always written, so they must be assigned.
			m_ATK.text = string.Format(PrefabData.TEXT(43),status.ATK);
			m_DEF.text = string.Format(PrefabData.TEXT(44),status.DEF);
			m_STR.text = string.Format(PrefabData.TEXT(45),status.STR);
			m_VIT.text = string.Format(PrefabData.TEXT(46),status.VIT);
			m_INT.text = string.Format(PrefabData.TEXT(47),status.INT);
			m_SPD.text = string.Format(PrefabData.TEXT(48),status.SPD);

			if(m_Level != null)
			{
				m_Level.text = string.Format(PrefabData.TEXT(49),status.Level);
			}
			if(m_Next != null)
			{
				m_Next.text = string.Format(PrefabData.TEXT(50),status.Next);
			}
		}

		/// <summary>
		/// 変化する時にこっちの書き方で
		/// </summary>
		public void Set(CharaStatus status,CharaStatus add)
		{
			//プラスマイナス計算
			add -= status;

			//変化する(はず)のステータスだけ反映する
			m_MaxHP.text = string.Format("{0,13}", add.MaxHP <= 0 ? (add.MaxHP >= 0 ? string.Empty : "-" + (add.MaxHP * -1)) : "+" + add.MaxHP);
			// After the subtraction, add holds next minus current. Each stat prints "+n" when
			// positive, "-n" when negative and nothing when zero, right-aligned to 13 characters
			// for MaxHP and MaxMP and 12 for the rest, so ATK going from 10 to 13 shows "+3".
			m_MaxMP.text = string.Format("{0,13}", add.MaxMP <= 0 ? (add.MaxMP >= 0 ? string.Empty : "-" + (add.MaxMP * -1)) : "+" + add.MaxMP);

			m_ATK.text = string.Format("{0,12}", add.ATK <= 0 ? (add.ATK >= 0 ? string.Empty : "-" + (add.ATK * -1)) : "+" + add.ATK);
			m_DEF.text = string.Format("{0,12}", add.DEF <= 0 ? (add.DEF >= 0 ? string.Empty : "-" + (add.DEF * -1)) : "+" + add.DEF);
			m_STR.text = string.Format("{0,12}", add.STR <= 0 ? (add.STR >= 0 ? string.Empty : "-" + (add.STR * -1)) : "+" + add.STR);
			m_VIT.text = string.Format("{0,12}", add.VIT <= 0 ? (add.VIT >= 0 ? string.Empty : "-" + (add.VIT * -1)) : "+" + add.VIT);
			m_INT.text = string.Format("{0,12}", add.INT <= 0 ? (add.INT >= 0 ? string.Empty : "-" + (add.INT * -1)) : "+" + add.INT);
			m_SPD.text = string.Format("{0,12}", add.SPD <= 0 ? (add.SPD >= 0 ? string.Empty : "-" + (add.SPD * -1)) : "+" + add.SPD);

			//変化する(はず)ステータスだけ、色をつける
			m_MaxHP.Color = add.MaxHP <= 0 ? (add.MaxHP >= 0 ? Color.white : Color.red) : Color.cyan;
			// Colours follow the same sign test: cyan for a gain, red for a loss and white for no
			// change.
			m_MaxMP.Color = add.MaxMP <= 0 ? (add.MaxMP >= 0 ? Color.white : Color.red) : Color.cyan;

			m_ATK.Color = add.ATK <= 0 ? (add.ATK >= 0 ? Color.white : Color.red) : Color.cyan;
			m_DEF.Color = add.DEF <= 0 ? (add.DEF >= 0 ? Color.white : Color.red) : Color.cyan;
			m_STR.Color = add.STR <= 0 ? (add.STR >= 0 ? Color.white : Color.red) : Color.cyan;
			m_VIT.Color = add.VIT <= 0 ? (add.VIT >= 0 ? Color.white : Color.red) : Color.cyan;
			m_INT.Color = add.INT <= 0 ? (add.INT >= 0 ? Color.white : Color.red) : Color.cyan;
			m_SPD.Color = add.SPD <= 0 ? (add.SPD >= 0 ? Color.white : Color.red) : Color.cyan;
		}

		/// <summary>
		/// 値を渡す代わりにこっちを渡す全部非表示にする
		/// </summary>
		public void Hide()
		{
			// Only the eight difference fields are cleared; their colours and the name, level and
			// current HP and MP fields keep what they had.
			m_MaxHP.text = string.Empty;
			m_MaxMP.text = string.Empty;

			m_ATK.text = string.Empty;
			m_DEF.text = string.Empty;
			m_STR.text = string.Empty;
			m_VIT.text = string.Empty;
			m_INT.text = string.Empty;
			m_SPD.text = string.Empty;
		}
	}
}
