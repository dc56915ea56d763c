/*
 * Equipment screen: the top level shows a character's equipped weapon and item slots on Buttons,
 * and a slot button opens a paged list of candidates from game_system, shown four per page with a
 * SlideBox. Moving onto a candidate previews the stat change by equipping it and then re-equipping
 * prevEquipID; submitting equips it and returns to the top. onBackButton is swapped as the state
 * changes: the default returns true, while the list and dialog handlers return false and restore
 * the default. The auto-equip and unequip-all buttons share one confirmation dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

namespace uGUI
{
	/// <summary>
	/// 装備メニュー
	/// </summary>
	public class SoubiMenu : BaseMenu
	{
		/// <summary>
		/// 一括装備ボタン
		/// </summary>
		[SerializeField]
		private BaseButton AutoButton;

		/// <summary>
		/// 全て外すボタン
		/// </summary>
		[SerializeField]
		private BaseButton AllButton;
		/// <summary>
		/// 確認用
		/// </summary>
		[SerializeField]
		private GameObject Dialog;
		/// <summary>
		/// 確認用の OK
		/// </summary>
		[SerializeField]
		private BaseButton Dialog_Submit;
		/// <summary>
		/// 確認用の Cancel
		/// </summary>
		[SerializeField]
		private BaseButton Dialog_Cancel;

		[SerializeField]
		private TextObject Dialog_Text;
		/// <summary>
		/// 装備選択場所
		/// </summary>
		[SerializeField]
		private GameObject m_TOPMenu;

		/// <summary>
		///  武器のページ
		/// </summary>
		[SerializeField]
		private SlideBox m_WeaponMenu;

		/// <summary>
		/// どうぐのページ
		/// </summary>
		[SerializeField]
		private SlideBox m_ItemMenu;

		/// <summary>
		/// 装備選択場所
		/// </summary>
		[SerializeField]
		private ItemButton[] Buttons;

		/// <summary>
		/// 武器リスト (4つまでページ毎に表示)
		/// </summary>
		[SerializeField]
		private WeaponButton[] m_WeaponButtons;

		/// <summary>
		/// どうぐリスト (4つまでページ毎に表示)
		/// </summary>
		[SerializeField]
		private ItemButton[] m_ItemButtons;

		/// <summary>
		/// キャラトグ
		/// </summary>
		[SerializeField]
		private TabList CharaTab;
		/// <summary>
		/// ステータス
		/// </summary>
		[SerializeField]
		private StatusDrawer m_Drawer;

		/// <summary>
		/// 選択中のアイテムのステータス
		/// </summary>
		[SerializeField]
		private StatusDrawer m_Drawer2;

		/// <summary>
		/// 一括装備ボタンの説明文
		/// </summary>
		[SerializeField]
		private TextObject m_AutoButtonText;

		/// <summary>
		/// ページ数
		/// </summary>
		[SerializeField]
		private Transform m_PageList;

		/// <summary>
		/// 継続して表示されていると重くなるので
		/// 装備リストは作る毎に保存しておく
		/// </summary>
		[SerializeField]
		private List<WeaponData> WeaponList;

		/// <summary>
		/// 継続して表示されていると重くなるので
		/// 装備リストは作る毎に保存しておく
		/// </summary>
		private List<ItemData> ItemList;

		/// <summary>
		/// キャラID(0 ~ 8)
		/// </summary>
		public int Index = 0;

		/// <summary>
		/// Holds the ID of the slot's item when its list was opened; each preview in
		/// OnSelectEquipButton equips it again afterwards.
		/// </summary>
		[SerializeField]
		private int prevEquipID;

		// 子パネルに移るときに呼ばれる
		public override void Init()
		{
			onBackButton = () => { return true; };
			
			onTabButton = ChangeCharacter;

			// 装備ボタンを持つ場所
			MenuID[] menus = new MenuID[]{ MenuID.Soubi_Wep, MenuID.Soubi_Amr, MenuID.Soubi_Acc, MenuID.Soubi_Acc2 };
			for(int i = 0; i < Buttons.Length; i++)
			{
				// Buttons[i] opens the list for menus[i], so Buttons must not hold more than these
				// four entries.
				Buttons[i].onSubmit = OnButtonSet(menus[i]);
			}
			
			// 実際のチェンジボタン
			foreach(var button in m_WeaponButtons)
			{
				button.SlideFlag = true;
				button.onSubmit = OnEquipButton;
				button.onSelect = OnSelectEquipButton;
			}
			
			// 実際のチェンジボタン
			foreach(var button in m_ItemButtons)
			{
				button.SlideFlag = true;
				button.onSubmit = OnEquipButton;
				button.onSelect = OnSelectEquipButton;
			}
			
			//初期化

			Index = 0;

			// ChangeCharacter stores the first character's ID in Index, which then serves both as
			// the position in uGUIMenu.Chara and as the id passed to game_system.
			CharaTab.Init(uGUIMenu.Chara[Index].ID,uGUIMenu.Chara.Select(x=>x.ID).ToArray());

			CharaTab.SetAction(ChangeCharacter);

			ChangeCharacter(uGUIMenu.Chara[Index].ID);

			AutoButton.onSubmit = OnAutoButton;
			AllButton.onSubmit = OnAllButton;
			BaseMenu.AutoSelect(Buttons[0]);

			// Flicks are routed by the current MenuID: to the weapon list while in Soubi_Wep, and
			// to the item list otherwise.
			onFlick = delegate(int dir) {
				if(uGUIMenu.MenuID == MenuID.Soubi_Wep)
				{
					m_WeaponMenu.OnFlick(dir);

					var list = WeaponList;

					{
						for(int i = 0; i < m_WeaponButtons.Length; i++)
						{
							m_WeaponButtons[i].gameObject.SetActive(false);
							m_WeaponButtons[i].SlideFlag = m_WeaponMenu.MaxPage > 1;

							// Buttons show entries from Page * 4 onward: Page 2 puts list[8] to
							// list[11] on buttons 0 to 3, and buttons past the end of the list
							// stay hidden.
							if(i + m_WeaponMenu.Page * 4 >= list.Count) { continue; }

							m_WeaponButtons[i].gameObject.SetActive(true);
							
							m_WeaponButtons[i].SetData(list[i + m_WeaponMenu.Page * 4]);
						}
					}

					// The navigation links are set again over every button, shown or hidden.
					m_WeaponButtons.SetLoopSelectableHorizontal();
				
					if(!uGUIMenu.FlickPrevButton.gameObject.activeSelf)
					{
						EventSystem.current.SetSelectedGameObject(m_WeaponButtons[0].gameObject);
					}
				}
				else
				{
					m_ItemMenu.OnFlick(dir);

					var list = ItemList;

					{
						for(int i = 0; i < m_ItemButtons.Length; i++)
						{
							m_ItemButtons[i].gameObject.SetActive(false);
							m_ItemButtons[i].SlideFlag = m_ItemMenu.MaxPage > 1;

							if(i + m_ItemMenu.Page * 4 >= list.Count) { continue; }

							m_ItemButtons[i].gameObject.SetActive(true);
							
							m_ItemButtons[i].SetData(list[i + m_ItemMenu.Page * 4]);
						}
					}

					m_ItemButtons.SetLoopSelectableHorizontal();
				
					if(!uGUIMenu.FlickPrevButton.gameObject.activeSelf)
					{
						EventSystem.current.SetSelectedGameObject(m_ItemButtons[0].gameObject);
					}
				}
			};
		}

		private void OnAutoButton(int id)
		{
			Dialog.gameObject.SetActive(true);
			Dialog_Text.text = string.Format(PrefabData.TEXT(20)+ "\n" + PrefabData.TEXT(21), uGUIMenu.Chara[Index].Name);
			BaseMenu.AutoSelect(Dialog_Cancel);
			
			// Confirming runs AutoEquip for Index, restores the default back handler and redraws
			// the character through ChangeCharacter.
			Dialog_Submit.onSubmit = delegate (int _) {
				Dialog.gameObject.SetActive(false);
				BaseMenu.AutoSelect(AutoButton);

				Glb.Wk.game_system.AutoEquip (Index);
				onBackButton = () => { return true; };

				ChangeCharacter(Index);
			};
			
			// Cancel calls whatever onBackButton is when pressed, which is the dialog handler
			// assigned just below, so it hides the dialog and restores the default.
			Dialog_Cancel.onSubmit = delegate (int _) {
				Dialog.gameObject.SetActive(false);
				BaseMenu.AutoSelect(AutoButton);
				
				onBackButton();
			};

			onBackButton = delegate
			{
				Dialog.gameObject.SetActive(false);
				onBackButton = () => { return true; };
				return false;
			};
		}

		private void OnAllButton(int id)
		{
			Dialog.gameObject.SetActive(true);
			// Uses the same dialog as OnAutoButton, but the text takes TEXT(18) instead of a name,
			// and confirming runs AllEquip with no character index.
			Dialog_Text.text = string.Format(PrefabData.TEXT(20)+ "\n" + PrefabData.TEXT(21), PrefabData.TEXT(18));
			BaseMenu.AutoSelect(Dialog_Cancel);

			Dialog_Submit.onSubmit = delegate (int _) {
				Dialog.gameObject.SetActive(false);
				BaseMenu.AutoSelect(AllButton);
				
				Glb.Wk.game_system.AllEquip ();
				onBackButton = () => { return true; };
				
				ChangeCharacter(Index);
			};
			
			Dialog_Cancel.onSubmit = delegate (int _) {
				Dialog.gameObject.SetActive(false);
				BaseMenu.AutoSelect(AllButton);

				onBackButton();
			};

			onBackButton = delegate
			{
				Dialog.gameObject.SetActive(false);
				onBackButton = () => { return true; };
				return false;
			};
		}

		bool NotCancelFlag = false;


		/// <summary>
		/// システムと同期してステータス、アイテムリストを書き換える
		/// </summary>
		private System.Action<int> OnButtonSet(MenuID menu)
		{
			// (int)menu - offset is the item slot index for GetCharaItem and GetHaveItems, while
			// the SetEquip calls use MenuID - 5, one higher.
			int offset = 6;

			if(menu == MenuID.Soubi_Wep)
			{
				return delegate(int id)
				{
					CharaTab.ActiveSet(false);

					//メニューIDを武器にする
					uGUIMenu.MenuID = menu;
						
					m_Panel = m_WeaponMenu.SlideObject;

					// Recorded before any preview so that OnSelectEquipButton can put the original
					// weapon back.
					prevEquipID = Glb.Wk.game_system.GetCharaWeapon(uGUIMenu.Chara[Index].ID).ID;

					// 全ての武器リストを取得
					WeaponList = new List<WeaponData>(
						Glb.Wk.game_system.GetHaveWeapons(uGUIMenu.Chara[Index].ID)
                        );
					// The list is kept in WeaponList for the flick handler. Its page count is
					// Count / 4 rounded up: 9 weapons give 3 pages, and none gives 0, which
					// SlideBox.Init raises to 1. FlickFlag turns on only past four entries.
					var list = WeaponList;


					// ページ数を更新して、5ページごとに(下に出る○)
					m_WeaponMenu.Init(Mathf.CeilToInt(list.Count / 4.0f),5);

					// 4こより多かったらページ切り替え表示
					if(list.Count > 4) { FlickFlag = true;	}

					{
						// ボタンを一旦リセットする
						for(int i = 0; i < m_WeaponButtons.Length; i++)
						{
							// On the first page, button i shows list[i] and buttons beyond the
							// list stay hidden; SlideFlag is on only when there is more than one
							// page.
							m_WeaponButtons[i].gameObject.SetActive(false);
							m_WeaponButtons[i].SlideFlag = m_WeaponMenu.MaxPage > 1;

							//武器になくなったら反映しない
							if(i >= list.Count) continue;
							
							m_WeaponButtons[i].gameObject.SetActive(true);
							m_WeaponButtons[i].SetData(list[i]);
						}
					}


					//再設定
					m_WeaponButtons.SetLoopSelectableHorizontal();
					
					// フリックしてないときの左右は武器選択の最初のものにセットしておく
					uGUIMenu.FlickPrevButton = m_WeaponButtons[0];
					
					// そして
					BaseMenu.AutoSelect(m_WeaponButtons[0]);

					// 全体の武器とかのもじ消えなきゃいけないので
					m_TOPMenu.SetActive(false);

					// Going back from the list restores the slot buttons and tab, reads the status
					// from game_system again to drop any preview, clears the difference drawer,
					// destroys the page icons and restores the default handler.
					onBackButton = delegate
					{
						CharaTab.ActiveSet(true);

						uGUIMenu.MenuID = MenuID.Soubi_TOP;
						m_TOPMenu.SetActive(true);
						BaseMenu.AutoSelect(Buttons[0]);

						uGUIMenu.Chara[Index] = new CharaStatus(uGUIMenu.Chara[Index].ID);
						m_Drawer.Set(uGUIMenu.Chara[Index]);
						m_Drawer2.Hide();
						m_WeaponMenu.Remove();
						
						onBackButton = () => { return true; };
						FlickFlag = false;

						return false;
					};
				};
			}
			else
			{
				return delegate(int id)
				{
					CharaTab.ActiveSet(false);

					//メニューIDを防具にする
					uGUIMenu.MenuID = menu;
						
					m_Panel = m_ItemMenu.SlideObject;
					
					prevEquipID = Glb.Wk.game_system.GetCharaItem(uGUIMenu.Chara[Index].ID,(int)menu - offset).ID;

					// 全ての装備リストを取得
					ItemList = new List<ItemData>(
						Glb.Wk.game_system.GetHaveItems(Index,(int)menu - offset)
                        );
					var list = ItemList;


					// ページ数を更新して、5ページごとに(下に出る○)
					m_ItemMenu.Init(Mathf.CeilToInt(list.Count / 4.0f),5);

					// 4こより多かったらページ切り替え表示
					if(list.Count > 4) { FlickFlag = true;	}

					{
						// ボタンを一旦リセットする
						for(int i = 0; i < m_ItemButtons.Length; i++)
						{
							m_ItemButtons[i].gameObject.SetActive(false);
							m_ItemButtons[i].SlideFlag = m_ItemMenu.MaxPage > 1;

							//武器になくなったら反映しない
							if(i >= list.Count) continue;
							
							m_ItemButtons[i].gameObject.SetActive(true);
							m_ItemButtons[i].SetData(list[i]);
						}
					}


					//再設定
					m_ItemButtons.SetLoopSelectableHorizontal();
					
					// フリックしてないときの左右は武器選択の最初のものにセットしておく
					uGUIMenu.FlickPrevButton = m_ItemButtons[0];
					
					// そして
					BaseMenu.AutoSelect(m_ItemButtons[0]);

					// 全体の武器とかのもじ消えなきゃいけないので
					m_TOPMenu.SetActive(false);

					onBackButton = delegate
					{
						CharaTab.ActiveSet(true);

						uGUIMenu.MenuID = MenuID.Soubi_TOP;
						m_TOPMenu.SetActive(true);
						// Focus returns to Buttons[slot + 1], matching ChangeCharacter, where
						// Buttons[i] shows item slot i - 1.
						BaseMenu.AutoSelect(Buttons[(int)menu - offset + 1]);

						uGUIMenu.Chara[Index] = new CharaStatus(uGUIMenu.Chara[Index].ID);
						m_Drawer.Set(uGUIMenu.Chara[Index]);
						m_Drawer2.Hide();
						m_ItemMenu.Remove();
						
						onBackButton = () => { return true; };

						NotCancelFlag = false;
						FlickFlag = false;
						return false;
					};
				};
			}
		}

		/// <summary>
		/// 5 ~ 8ボタンを押したときの装備欄
		/// 左から装備、頭、体、アクセの1, アクセの2
		/// システム値に合わせて存在するものを表示しておく
		/// </summary>
		private void ChangeCharacter(int num)
		{
			// Rebuilds the top level for num: it takes a fresh status snapshot, puts the weapon in
			// Buttons[0] and item slot i - 1 in each later button, and sets the auto-equip caption
			// with the name.
			Index = num;

			// キャラのステータスを取得

			uGUIMenu.Chara[Index] = new CharaStatus(Index);
			m_Drawer.Set(uGUIMenu.Chara[Index]);

			for(int i = 0; i < Buttons.Length; i++)
			{
				// 武器
				if(i == 0)
				{
					Buttons[i].SetData(Glb.Wk.game_system.GetCharaWeapon(uGUIMenu.Chara[Index].ID));
				}
				// 防具
				else
				{
					Buttons[i].SetData(Glb.Wk.game_system.GetCharaItem(Index, i - 1));
				}
			}

			m_AutoButtonText.text = string.Format("{0}\n"+PrefabData.TEXT(19),Glb.Wk.game_system.GetCharaName(Index));
		}

		// 装備替え画面上のボタンの捜査

		private void OnSelectEquipButton(int id)
		{
			// To preview, the code equips the candidate, snapshots the stats, then equips
			// prevEquipID again. The order matters because CharaStatus reads game_system when it
			// is built, between the two calls.
			Glb.Wk.game_system.SetEquip (Index,
		                             id,
			            (int)uGUIMenu.MenuID - 5, //武器、防具、アクセの1,アクセの2の順番に番号が振られている、装備種類IDを求める
		                             false);


			// 計算上の装備後ステータスを更新する
			var next = new CharaStatus(uGUIMenu.Chara[Index].ID); 
			m_Drawer2.Set(uGUIMenu.Chara[Index],next);

			Glb.Wk.game_system.SetEquip (Index,
			                             prevEquipID,
			                             (int)uGUIMenu.MenuID - 5, //武器、防具、アクセの1,アクセの2の順番に番号が振られている、装備種類IDを求める
			                             false);
		}

		// 装備替えボタンを押したとき
		private void OnEquipButton(int id)
		{
			// Equips for real with true as the last argument, then uses the list's back handler to
			// return to the top and ChangeCharacter to refresh the slot buttons.
			Glb.Wk.game_system.SetEquip (
            			  Index,
            			  id,
		                  (int)uGUIMenu.MenuID - 5, //武器、防具、アクセの1,アクセの2の順番に番号が振られている、装備種類IDを求める
            			  true
               			);
			
			// 計算済みのステを取得する
			uGUIMenu.Chara[Index] = new CharaStatus(uGUIMenu.Chara[Index].ID); 

			NotCancelFlag = true;
			//装備替えして、ちゃんと値を更新しておく
			onBackButton();
			ChangeCharacter(Index);

		}
	}
}
