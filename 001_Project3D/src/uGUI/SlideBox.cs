/*
 * Paged indicator for a list. Init takes a page count and a group size Div, shows the arrows, page
 * icons and "n/max" text only when there is more than one page, and creates one PageButton per
 * group of Div pages. OnFlick steps Page with wraparound and passes it to OnChange, which updates
 * the text and every page button. Page-icon and arrow input go through uGUIMenu.OnFlick rather
 * than setting Page directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace uGUI
{
	public class SlideBox : Selectable
	{
		[SerializeField]
		private GameObject m_PageIcon;
		public int Page = 0;
		public int MaxPage;
		[SerializeField]
		private List<PageButton> PageButtons;
		public Transform SlideObject;
		[SerializeField]
		private Transform m_PageIconList;
		[SerializeField]
		private GameObject m_LeftArrow;
		[SerializeField]
		private GameObject m_RightArrow;

		[SerializeField]
		private TextObject m_PageText;

		/// <summary>
		/// ページエリア数(5で固定)
		/// </summary>
		public int Div = 5;

		public int SelectID
		{
			get
			{
				return uGUIMenu.Index;
			}
			set
			{
				uGUIMenu.Index = value;
			}
		}

		private void PageButtonInit()
		{
			PageButtons = new List<PageButton>();
			// There is one icon per group of Div pages, rounded up: MaxPage 12 with Div 5 gives 3
			// icons, whose Init receives 0, 5 and 10.
			for (int i = 0; i < Mathf.CeilToInt((float)MaxPage / (float)Div); i++)
			{
				var page = uGUIObject.Create<PageButton>(m_PageIcon);
				page.transform.SetParent(m_PageIconList,false);
				page.Init(i * Div);
				PageButtons.Add(page);
			}
			// This is integer division, so 3 icons give spacing 8 and more than 24 icons give 0.
			m_PageIconList.GetComponent<HorizontalLayoutGroup>().spacing = 24 / Mathf.CeilToInt((float)MaxPage / (float)Div);

			foreach(var page in PageButtons)
			{
				page.onSelect = (id) => {
					// セレクトするページが現在のページでなかったら
					if(id != Page)
					{

						// 0番目から現在のページに近いほうに進むなにかベクトル
						// 左からならVector = -1, 右からなら Vector = 1
						int vec = Page <= id ? 1 : -1;

						// 現在のページから近い方にSetPageから-1で減らす
						Page = id - vec;

						//一つ手前のページにセットして・・・
						uGUIMenu.PlaySound(SoundID.Cursor);
						// Page was set one step short of id so that a one-step flick of vec, added
						// by OnFlick, ends on id: Page 1 and id 5 give vec 1, then Page 4, then 5.
						uGUIMenu.OnFlick(vec);
					}
				};
			}
		}


		public void Init(int max,int div = 5)
		{
			gameObject.SetActive(true);
			Page = 0;
			MaxPage = max;
			Div = div;

			// A zero or negative count still yields one page, so OnFlick always wraps back to page
			// 0 and the arrows and icons stay hidden.
			if(MaxPage <= 0) { MaxPage = 1; }

			m_LeftArrow.SetActive(MaxPage > 1);
			m_RightArrow.SetActive(MaxPage > 1);
			m_PageIconList.gameObject.SetActive(MaxPage > 1);
			m_PageText.text = string.Format("{0,2}/{1,2}", 1, MaxPage);
			m_PageText.color = Color.gray;

			PageButtonInit ();
		}

		/// <summary>
		/// ページ番号を画像に反映する Pageボタンクリックしたときにスライドする奴
		/// </summary>
		public void OnChange(int id)
		{
			// アイコンの枠自体のスライド
			Page = id;
			// Rounds down to the first page of its group: Page 7 with Div 5 gives 5, the value
			// each page button was given in Init.
			id = (id / Div) * Div;

			m_PageText.text = string.Format("{0,2}/{1,2}", Page + 1, MaxPage);

			//ページボタンのほうのスライド
			foreach(var page in PageButtons)
			{
				page.OnChange(id);
			}
		}

		/// <summary>
		/// ページめくり(左右、上下の入力扱い)
		/// </summary>
		public void OnFlick(int dir)
		{
			// ページの数を進め
			Page += dir;
			
			//ページの最大を行ったらページを0に 一個戻ったらページを最大値にして
			if(Page >= MaxPage)
			{
				// Wraps by one step only: with MaxPage 3, Page 2 + 1 becomes 0 and Page 0 - 1
				// becomes 2.
				Page = 0; 
			}
			else if(Page < 0)
			{
				Page = MaxPage - 1;
			}
			
			OnChange(Page);
		}

		int cnt = 0;

		int count = 0;
		/// <summary>
		/// These are the per-step x shifts for the arrows; they sum to zero, so each full cycle of
		/// four steps returns the arrows to where they started.
		/// </summary>
		int[] offset = new int[]{ 2, 2, -2, -2};

		/// <summary>
		/// ページめくり矢印ボタン(スライドだけ)
		/// </summary>
		public void OnArrowButton(int dir)
		{
			BaseMenu.AutoSelect(this);
			uGUIMenu.OnFlick(dir);
		}

		/// <summary>
		/// Destroys the icons made by the last Init; Init only adds new ones under m_PageIconList,
		/// so each Init needs a Remove before the next.
		/// </summary>
		public void Remove()
		{
			gameObject.SetActive(false);
			foreach(var page in PageButtons)
			{
				GameObject.Destroy(page.gameObject);
			}
		}

		void Update()
		{
			if(m_LeftArrow.activeSelf)
			{
				// The arrows move once every sixth Update call while count cycles through the four
				// offsets, and the right arrow moves by the opposite amount to mirror the left.
				if(cnt > 4)
				{
					cnt = 0;
					count++;
					if(count >= 4)
					{
						count = 0;
					}

					{
						Vector3 pos = m_LeftArrow.transform.localPosition;
						pos.x += offset[count];
						m_LeftArrow.transform.localPosition = pos;

						pos = m_RightArrow.transform.localPosition;
						pos.x -= offset[count];
						m_RightArrow.transform.localPosition = pos;
					}
				}
				else
				{
					cnt++;
				}
			}
		}
	}
	
	public static class ListExtentins
	{
		/// <summary>
		/// リストをループを
		/// </summary>
		public static void SetLoopSelectableHorizontal<T>(this IEnumerable<T> list) where T:Selectable
		{
			var arr = list.ToArray();
			// The sequence needs at least one element; the first is linked up to the last, and
			// each later element up to its predecessor, which is linked down to it in turn.
			arr[0].SetUp(arr[arr.Length - 1]);
			for (int i = 1; i < arr.Length; i++)
			{
				arr[i].SetUp(arr[i - 1]);
				arr[i - 1].SetDown(arr[i]);
			}

			foreach (var item in list)
			{
				item.SetUp(item.GetUp());
				item.SetDown(item.GetDown());
			}
		}
	}
}
