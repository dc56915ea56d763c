/*
 * Character status screen with a tab per party character, the selected character's portrait, HP
 * and MP gauges, weapon parameters, equipment, a rename dialog and a paged skill list. Init builds
 * the tabs, wires the buttons and shows the first character. Picking a tab calls ChangeCharacter,
 * which stores the character ID in the shared uGUIMenu.Index. The skills and rename sub-screens
 * each replace onBackButton with a delegate that undoes their changes, reinstalls the top-level
 * delegate (which returns true) and returns false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections.Generic;

namespace uGUI
{
    public class StatusMenu : BaseMenu
    {
        // キャラクター状態描画
        [SerializeField] StatusDrawer m_StatusDrawer;
        // HPゲージ
        [SerializeField] Gauge m_HPGauge;
        // MPゲージ
        [SerializeField] Gauge m_MPGauge;
        // アイテム・装備品
        [SerializeField] SplitImage[] m_ItemIcon;
        // 装備品
        [SerializeField] TextObject[] m_EquipName;
        // 武器情報
        [SerializeField] IconImage[] m_WepIcon;
        // 武器情報
        [SerializeField] TextObject[] m_WepParam;
        // 名前変更ボタン
        [SerializeField] BaseButton m_NameButton;
        // スキルボタン
        [SerializeField] BaseButton m_SkillButton;
        // ペインオブジェクト
        [SerializeField] GameObject m_StatusWindow;

        // スキルメニュー
        [SerializeField] SlideBox m_SkillMenu;
        // スキルボタン
        [SerializeField] ItemButton[] m_SkillButtons;

        // 名前変更ダイアログ
        [SerializeField] GameObject m_NameDialog;
        // テキスト入力
        [SerializeField] TextInput m_TextInput;
        // キャラクタータブ
        [SerializeField] TabList CharaTab;
        // テキスト
        [SerializeField] TextObject m_InputText;
        //　決定ボタン
        [SerializeField] BaseButton m_NameOKButton;
        // キャラクタ画像
        [SerializeField] UnityEngine.UI.RawImage m_CharaImage;
        
        // 選択状態
        public int Index
        {
            // The value lives on uGUIMenu, so other code reading uGUIMenu.Index sees it.
            // ChangeCharacter stores the character ID here, not the tab position.
            get{ return uGUIMenu.Index;}
            set{ uGUIMenu.Index = value;}
        }
        
        // 初期化
        public override void Init()
        {
            // ステータス
            uGUIMenu.MenuID = MenuID.Status_TOP;

            // 戻る
            onBackButton = delegate { return true;};

            // タブの作成
            Index = 0;
            // Builds one tab for each ID in uGUIMenu.Chara, marking the first character's tab as
            // selected.
            CharaTab.Init(uGUIMenu.Chara[Index].ID,uGUIMenu.Chara.Select(x=>x.ID).ToArray());
            // This must come after Init, because Init destroys and recreates the buttons and
            // SetAction only assigns to the buttons that exist.
            CharaTab.SetAction(ChangeCharacter);

            // ボタンの設定
            m_NameButton.onSubmit = OnNameButton;
            m_SkillButton.onSubmit = OnSkillButton;
            // Sets the initial handler; OnTextInputEndEdit later swaps it for a no-op or restores
            // it, depending on the name check.
            m_NameOKButton.onSubmit = OnNameOKButton;

            // キャラの設定
            ChangeCharacter(uGUIMenu.Chara[0].ID);

            // 自動フォーカス
            AutoSelect(m_SkillButton);
            
            // スキルパネルのスクロール
            m_Panel = m_SkillMenu.SlideObject;
            // Each flick changes the page, then refills the skill buttons with five skills per
            // page. For example, with 12 skills and Page 2, the offset is 10, so buttons 0 and 1
            // show skills 10 and 11 and the rest stay hidden.
            onFlick = delegate(int dir)
            {
                m_SkillMenu.OnFlick(dir);
                // The skill list is fetched again on every flick rather than cached.
                List<ItemData> SkillList = Glb.Wk.game_system.GetHaveSkills(Index).ToList();

                for (int i = 0; i < m_SkillButtons.Length;i++)
                {
                    m_SkillButtons[i].gameObject.SetActive(false);
                    m_SkillButtons[i].SlideFlag = m_SkillMenu.MaxPage > 1;

                    // Buttons whose slot is past the end of the list stay hidden.
                    if(i + m_SkillMenu.Page * 5 >= SkillList.Count)
                        continue;
                    m_SkillButtons[i].gameObject.SetActive(true);
                    m_SkillButtons[i].SetData(SkillList[i + m_SkillMenu.Page * 5]);
                    
                }
                m_SkillButtons.SetLoopSelectableHorizontal();
                // Focus is reset to the first skill button only when the object in
                // uGUIMenu.FlickPrevButton is inactive; otherwise the current selection is kept.
                if(!uGUIMenu.FlickPrevButton.gameObject.activeSelf)
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_SkillButtons[0].gameObject);
            };
        }    

        // 名前入力終了
        public void OnTextInputEndEdit()
        {
            // An emptied field reverts to the stored name before it is checked, so an empty name
            // never reaches validation.
            if(m_TextInput.text == string.Empty)
                m_TextInput.text = Glb.Wk.game_system.GetCharaName(Index);
            // EndFlag runs CheckString on the text. A passing name shows TEXT(26) in white and
            // re-arms the OK button. A failing one shows TEXT(32) in red, greys OK and gives it a
            // do-nothing handler, so it cannot be confirmed.
            if(m_TextInput.EndFlag)
            {
                m_InputText.Color = Color.white;
                m_InputText.text = PrefabData.TEXT(26);
                m_NameOKButton.Color = Color.white;
                m_NameOKButton.onSubmit = OnNameOKButton;
            }
            else
            {
                m_InputText.Color = Color.red;
                m_InputText.text = PrefabData.TEXT(32);
                m_NameOKButton.Color = Color.gray;
                m_NameOKButton.onSubmit = delegate{};
            }
        }
        
        // 名前変更OK
        private void OnNameOKButton(int num)
        {
            // After saving, the character is reloaded and the tab labels are refreshed so the new
            // name shows. Calling onBackButton then runs the rename dialog's back delegate, which
            // closes the dialog.
            Glb.Wk.game_system.SetName(Index,m_TextInput.text);
            ChangeCharacter(Index);
            CharaTab.SetText();
            onBackButton();
        }

        // スキルボタン
        private void OnSkillButton(int num)
        {
            uGUIMenu.MenuID = MenuID.Status_Skill;
            List<ItemData> SkillList = Glb.Wk.game_system.GetHaveSkills(Index).ToList();
            CharaTab.ActiveSet(false);

            // スキルメニュー
            m_SkillMenu.Init(Mathf.CeilToInt(SkillList.Count / 5f) ,5);
            // Flicking is turned on only above five skills, that is when there is more than one
            // page.
            if(SkillList.Count > 5)
                FlickFlag = true;

            // The first page shows SkillList from index 0. At least one skill button must exist,
            // since m_SkillButtons[0] is used right after.
            for (int i = 0; i < m_SkillButtons.Length; i++)
            {
                m_SkillButtons[i].gameObject.SetActive(false);
                m_SkillButtons[i].SlideFlag = m_SkillMenu.MaxPage > 1;
                if(i >= SkillList.Count)continue;
                m_SkillButtons[i].gameObject.SetActive(true);
                m_SkillButtons[i].SetData(SkillList[i]);
            }
            // Recorded so the flick handler can test whether this button is still active.
            uGUIMenu.FlickPrevButton = m_SkillButtons[0];
            AutoSelect(m_SkillButtons[0]);
            m_StatusWindow.SetActive(false);

            // Backing out of the skill list undoes each step: flicking is disabled, the tabs and
            // status window come back, and the skill menu is removed. MenuID and focus are
            // restored, then the top-level back handler is reinstalled.
            onBackButton = delegate
            {
                FlickFlag = false;
                CharaTab.ActiveSet(true);
                m_StatusWindow.SetActive(true);
                m_SkillMenu.Remove();
                uGUIMenu.MenuID = MenuID.Status_TOP;
                AutoSelect(m_SkillButton);
                onBackButton = delegate { return true;};    
                return false;
            };
        }

        // 名前ボタン
        private void OnNameButton(int num)
        {
            m_NameDialog.SetActive(true);
            // The dialog opens preloaded with the current name, and focus goes to OK rather than
            // to the field.
            m_TextInput.text = Glb.Wk.game_system.GetCharaName(Index);
            AutoSelect(m_NameOKButton);
            onBackButton = delegate
            {
                AutoSelect(m_NameButton);
                m_NameDialog.SetActive(false);
                onBackButton = delegate { return true; } ;
                return false;
            };
        }

        // キャラクター変更
        private void ChangeCharacter(int id)
        {
            // The portrait name pads the ID to three digits; for example, ID 3 loads "set1_003".
            Index = id;
            m_CharaImage.texture = uGUIMenu.Load<Texture>(string.Format("set1_{0}",Index.ToString("D3")));
            CharaStatus status = new CharaStatus(id);
            m_StatusDrawer.Set(status);
            m_HPGauge.Init(status.HP,status.MaxHP);
            m_MPGauge.Init(status.MP,status.MaxMP);

            WeaponData wep = Glb.Wk.game_system.GetCharaWeapon(Index);
            // Exactly four weapon slots are filled, so m_WepIcon and m_WepParam need at least four
            // entries. A slot whose Params value is 0 or less gets icon value -1 and empty text.
            for (int i = 0; i < 4; i++)
            {
                m_WepIcon[i].Set(wep.Params[i] > 0 ? wep.states[i] : -1);
                m_WepParam[i].text = wep.Params[i] > 0 ? wep.Params[i].ToString() : string.Empty;
            }
            
            // Slot 0 shows the weapon, and slot i from 1 up shows the character's item i-1.
            // m_ItemIcon must be at least as long as m_EquipName.
            for (int i = 0; i < m_EquipName.Length; i++)
            {
                if(i == 0)
                {
                    m_EquipName[i].text = wep.title;
                    m_ItemIcon[i].Set(wep.iconID);
                }
                else
                {
                    ItemData item = Glb.Wk.game_system.GetCharaItem(Index, i - 1);
                    m_EquipName[i].text = item.title;
                    m_ItemIcon[i].Set(item.iconID);
                }
            }
        }
    }
}
