/*
 * Loads a table of position entries from a Resources asset and sums chosen fields of their
 * parameters. The params accessors on PosData add one field over all given indices. Single-index
 * type and color return a bit mask instead.
 */
using System;
using UnityEngine;

namespace Project3D
{
	public class PosSetter : ScriptableObject
	{
		private static PosSetter m_Main = null;
		/// <summary>
		/// The asset is loaded on first use; while the load finds nothing, each access tries again.
		/// </summary>
		public static PosSetter Main{get{if(m_Main == null)m_Main = Resources.Load<PosSetter>("3D/PosSetter");return m_Main;}}

		public static PosData Get(int index)
		{
			return Main.list[index];
		}

		public PosData[] list;
	}

	[Serializable]
	public struct PosData
	{
		public int id(params int[] index)
		{
			return list.Get(index, x=>x.id);
		}

		public int x(params int[] index)
		{
			return list.Get(index, x=>x.pos.x);
		}

		public int y(params int[] index)
		{
			return list.Get(index, x=>x.pos.y);
		}

		public int w(params int[] index)
		{
			return list.Get(index, x=>x.size.x);
		}

		public int h(params int[] index)
		{
			return list.Get(index, x=>x.size.y);
		}

		public int type(params int[] index)
		{
			return list.Get(index, x=>x.type);
		}

		public int color(params int[] index)
		{
			return list.Get(index, x=>x.color);
		}

		public int font(params int[] index)
		{
			return list.Get(index, x=>x.font);
		}

		/// <summary>
		/// A call with one int binds here rather than to the params form, because normal form beats
		/// expanded form: a stored type of 3 gives 1 &lt;&lt; 3 = 8.
		/// </summary>
		public int type(int index)
		{
			return 1 << list[index].type;
		}

		public int color(int index)
		{
			return 1 << list[index].color;
		}

		public PosParam[] list;
	}

	public static class PosDataUtility
	{
		public static int Get(this PosParam[] self, int[] index, Func<PosParam, int> func)
		{
			int num = 0;

			// Duplicate indices are counted twice, and an empty index list gives 0.
			for (int i = 0; i < index.Length; i++)
			{
				num += func.Invoke(self[index[i]]);
			}

			return num;
		}
	}
}
