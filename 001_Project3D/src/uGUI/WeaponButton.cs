/*
 * Holds one weapon's display data and draws it on a menu button: SetData sets the ID, title, text,
 * attack string and icon, then fills four parameter slots, each shown only when its parameter is
 * positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace uGUI
{
	[Serializable]
	public struct WeaponData
	{
		public string title;
		public string text;
		public string ATK;
		public int iconID;
		public int[] Params;
		public int[] states;
		public int ID;

		public WeaponData(int id, string title, string text, string atk, int icon, IEnumerable<int> param, IEnumerable<int> stat)
		{
			this.ID = id;
			this.title = title;
			this.text = text;
			this.ATK = atk;
			this.iconID = icon;
			// ToArray copies, so later changes to the passed sequences don't reach the struct.
			this.Params = param.ToArray();
			this.states = stat.ToArray();
		}

		// A weapon the party holds (gameSystem.GetHaveWeapons): no parameters or states of its own.
		public WeaponData(int id, string title, string atk, string text, int icon)
			: this(id, title, text, atk, icon, new int[4], new int[4] { -1, -1, -1, -1 })
		{
		}
	}

	public class WeaponButton : ItemButton
	{
		[SerializeField]
		private TextObject m_ATK;

		[SerializeField]
		private TextObject[] m_Params;

		[SerializeField]
		private IconImage[] m_Icons;

		public override void SetData(WeaponData data)
		{
			ID = data.ID;
			m_Title.text = data.title;
			m_Text.text = data.text;
			m_ATK.text = data.ATK;
			m_Icon.Set(data.iconID);

			// Params, states, m_Params and m_Icons each need at least four entries, or this throws
			// IndexOutOfRangeException.
			for (int i = 0; i < 4; i++)
			{
				m_Params[i].text = data.Params[i] > 0 ? data.Params[i].ToString() : string.Empty;
				// A parameter of 0 or below leaves the slot blank with icon -1, so a weapon from
				// the short constructor shows four empty slots; Params {5,0,0,0} shows "5" and
				// states[0]'s icon in slot 0 only.
				m_Icons[i].Set(data.Params[i] > 0 ? data.states[i] : -1);
			}
		}
	}
}
