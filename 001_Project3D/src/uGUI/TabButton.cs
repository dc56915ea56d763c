/*
 * A single tab in a TabList, showing a character icon and name. It swaps its background between
 * OnImage and OffImage according to whether its ID is the selected one. Selecting it, by
 * navigation or by a press and release that stays over it, runs onSubmit with its ID, tells its
 * parent list to switch, and registers it as uGUIMenu.AnimTab. FadeAnimation and FadeCancel tint
 * the icon and recolour the text for the focus pulse.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;

namespace uGUI
{
    public class TabButton : Selectable,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler,IFadeAnimation
    {
        // ボタンアイコン
        [SerializeField] Image m_Icon;
        // 非選択画像
        [SerializeField] Sprite OffImage;
        // 選択画像
        [SerializeField] Sprite OnImage;
        // テキスト
        [SerializeField] TextObject m_Text;
        
        // ID
        public int ID;
        // 親
        public TabList tabList;
        // オーバーフラグ
        bool OverFlag;
        // Submit時のイベント
        public Action<int> onSubmit;

        // フェード時のアニメーション
        float[] fade = new float[]{0.6f,0.75f,0.82f,0.9f,0.82f,0.75f,0.6f,0.5f};

        public void FadeAnimation(int count)
        {
            // The count picks a grey level from the fade table and must be 0 to 7; for example,
            // count 3 gives 0.9 on each colour channel.
            m_Icon.color = new Color(fade[count],fade[count],fade[count],1f);
            if(m_Text != null)m_Text.color = Color.yellow;
        }

        public void FadeCancel()
        {
            m_Icon.color = Color.white;
            if(m_Text != null)m_Text.color = Color.white;
        }

        // 初期化
        public void Init(int id)
        {
            ID = id;
            m_Icon.sprite = uGUIMenu.CharaImage[ID];
            // ID 5 takes its label from TEXT(1). Any other ID needs a matching entry in
            // uGUIMenu.Chara, or First throws.
            if(ID != 5)
                m_Text.text = uGUIMenu.Chara.First(x=>x.ID == ID).Name;
            else
                m_Text.text = PrefabData.TEXT(1);
            // Only ID 0 starts with the selected sprite, but TabList.Init then calls OnChange on
            // every tab, which repaints all of them.
            if(ID == 0)
                image.sprite = OnImage;
        }

        public void SetText()
        {
            // Unlike Init, this tolerates a missing label.
            if(m_Text != null)
            {
                if(ID != 5)
                    m_Text.text = uGUIMenu.Chara.First(x=>x.ID == ID).Name;
                else
                    m_Text.text = PrefabData.TEXT(1);
            }
        }
        // 移動
        public override void OnMove (AxisEventData data)
        {
            uGUIMenu.PlaySound(SoundID.Cursor);
            base.OnMove(data);
        }

        // フォーカスされている
        public override void OnSelect(BaseEventData data)
        {
            base.OnSelect(data);
            // onSubmit is called without a null check, so TabList.SetAction must have run before
            // any tab can be selected.
            onSubmit(ID);
            tabList.OnChange(ID);
            // Only one of AnimButton and AnimTab is left set, which moves the animated highlight
            // onto this tab.
            uGUIMenu.AnimButton = null;
            uGUIMenu.AnimTab = this;
        }

        // ボタン押した
        public void OnPointerDown(PointerEventData data)
        {
            // OnPointerDown and OnPointerExit bracket a press, so a release only counts when the
            // pointer did not leave the tab in between.
            OverFlag = true;
        }

        // ポインタが外れた
        public void OnPointerExit(PointerEventData data)
        {
            OverFlag = false;
        }

        // ボタンを離した
        public void OnPointerUp(PointerEventData data)
        {
            if(!OverFlag)
                return;
            // Makes this tab the EventSystem selection, then runs the selection logic with the
            // pointer event.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
            OnSelect(data);
        }

        // 変更
        public void OnChange(int id)
        {
            // Called for every tab on each change, so exactly the tab matching id shows OnImage.
            if (ID != id)
            {
                image.sprite= OffImage;
                return;
            }
            image.sprite = OnImage;
        }
    }
}
