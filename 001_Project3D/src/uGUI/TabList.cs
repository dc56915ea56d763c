/*
 * A row of TabButtons built from a prefab, one per ID. Left and right navigation wraps around the
 * ends, and up and down are copied from the list's own navigation. SelectID and SelectTab track
 * the current tab. OnChange, called by a tab when it is selected, updates both and repaints every
 * tab. The list is itself a Selectable: when focus lands on it, OnSelect and Update pass it on to
 * the remembered tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace uGUI
{
    public class TabList :  Selectable
    {
        // タブボタンのプレハブ
        [SerializeField] GameObject m_TabButtonObject;        
        // 選択されたボタンのID
        public int SelectID;
        // メニュー数
        public int TabMax;

        [SerializeField]
        // 選択
        TabButton SelectTab;
        // タブ
        [SerializeField]
        List<TabButton> TabButtons = new List<TabButton>();

        public void SetText()
        {
            foreach (var item in TabButtons)
            {
                item.SetText();
            }
        }

        // 初期化
        public void Init(int id,int[] list)
        {
            // Old buttons are destroyed and the list is replaced, so Init can be run again without
            // duplicating tabs.
            SelectID = 0;
            TabMax = list.Length;
            
            // 今あるのを削除しちゃえ
            foreach (var item in TabButtons)
            {
                Destroy(item.gameObject);
            }
            TabButtons = new List<TabButton>();

            for (int i = 0; i < TabMax;i++)
            {
                // ボタンを生成
                TabButton btn = uGUIObject.Create<TabButton>(m_TabButtonObject);
                btn.transform.SetParent(this.transform,false);
                // 値のセット
                btn.Init(list[i]);
                btn.tabList = this;
                // Up and down are copied from the TabList's own navigation, so leaving the row
                // vertically goes where the list would.
                btn.SetUp(navigation.selectOnUp);
                btn.SetDown(navigation.selectOnDown);
                if (i != 0)
                {
                    // Each new tab is linked both ways with the previous one. For example, three
                    // tabs give 0↔1↔2, and the lines after the loop add 2→0 to the right and 0→2
                    // to the left.
                    btn.SetLeft(TabButtons[i - 1]);
                    TabButtons[i - 1].SetRight(btn);
                }
                TabButtons.Add(btn);
            }
            // 左右スクロールを可にしたい
            TabButtons[0].SetLeft(TabButtons[TabButtons.Count - 1]);
            TabButtons[TabButtons.Count - 1].SetRight(TabButtons[0]);

            // SelectID is set only after the tabs exist. Each tab's OnChange is called directly
            // rather than this list's OnChange, so no submit sound plays during setup.
            SelectID = id;
            // 初期フォーカス
            foreach (var item in TabButtons)
            {
                item.OnChange(id);
                if(item.ID == SelectID)
                {
                    SelectTab = item;
                    uGUIMenu.AnimTab = SelectTab;
                }                    
            }
        }

        // タブの追加
        public void AddTab(TabButton btn)
        {
            // The added tab is spliced into the wrap between the last and first tabs. It is last
            // in list order but placed first among the transform's children. Its ID is fixed at 8,
            // and it gets no onSubmit unless SetAction is called again.
            TabButtons[0].SetLeft(btn);
            TabButtons[TabButtons.Count - 1].SetRight(btn);
            btn.SetLeft(TabButtons[TabButtons.Count - 1]);
            btn.SetRight(TabButtons[0]);
            btn.SetUp(navigation.selectOnUp);
            btn.SetDown(navigation.selectOnDown);
            btn.ID = 8;
            btn.tabList = this;
            TabButtons.Add(btn);
            btn.transform.SetParent(this.transform,false);
            btn.transform.SetSiblingIndex(0);            
        }

        // Submit時イベントを設定
        public void SetAction(Action<int> action)
        {
            for (int i = 0; i < TabButtons.Count; i++)
            {
                // Only tabs present at the call are covered, so tabs built later by Init or added
                // by AddTab need this again.
                TabButtons[i].onSubmit =action;
            }
        }

        // 選択
        public override void OnSelect(BaseEventData data)
        {
            // Focus on the list itself is forwarded to the remembered tab.
            SelectTab.OnSelect(data);
        }
    
        // タブ変更
        public void OnChange(int id)
        {
            // The submit sound plays only when the ID actually changes, so reselecting the current
            // tab is silent.
            if(id != SelectID)
                uGUIMenu.PlaySound(SoundID.Submit);            
            SelectID = id;
            
            foreach (var item in TabButtons)
            {
                item.OnChange(id);
                if(item.ID == SelectID)
                {
                    SelectTab = item;
                }
            }
        }
    
        // タブの有効非有効
        public void ActiveSet(bool value)
        {
            // The list and all its tabs are enabled or disabled together; StatusMenu uses this to
            // freeze the tabs while the skill list is open.
            enabled = value;
            foreach (var item in TabButtons)
            {
                item.enabled = value;
            }
        }

        private void Update()
        {
            // タブで選択状態を保持するため
            if(EventSystem.current.currentSelectedGameObject == gameObject)
            {
                // Any frame in which the list itself holds focus, focus moves to SelectTab, and
                // uGUIMenu.SoundID is set to -1 in that same frame.
                EventSystem.current.SetSelectedGameObject(SelectTab.gameObject);
                uGUIMenu.SoundID = -1;
            }
        }
    }
}
