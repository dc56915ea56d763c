/*
 * List button for item, skill and rebirth entries. It fills a title, description, count and split
 * icon from ItemData or RebornData, and recolors the title as the base button highlights or
 * selects it. It can also be grayed out: graying only tints the image and blocks OnSubmit, while
 * selection and movement still work. When filled from ItemData, the count wording depends on the
 * current uGUIMenu.MenuID.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace uGUI
{
    public class ItemButton : BaseButton, IGrayDown
    {
        [SerializeField]
        protected TextObject m_Title;

        [SerializeField]
        protected SplitImage m_Icon;

        [SerializeField]
        protected TextObject m_NumText;

        protected bool isGrayDown = false;

        public override void FadeAnimation(int count)
        {
            m_Title.Color = m_SelectTextColor;
            base.FadeAnimation(count);
        }

        public override void FadeCancel()
        {
            m_Title.Color = m_TextColor;
            base.FadeCancel();
        }

        /// <summary>
        /// Does nothing in this class; being virtual, it lets a subclass supply weapon handling.
        /// </summary>
        public virtual void SetData(WeaponData data)
        {

        }

        public void SetData(ItemData data)
        {
            ID = data.ID;
            m_Title.text = data.title;
            m_Text.text = data.text;
            // Count rules: on Soubi_TOP no count is shown. On Status_Skill only positive counts
            // are shown, using text 34. Elsewhere any non-zero count is shown, negatives included,
            // using text 33. For example, num 3 on Status_Skill formats TEXT(34) with 3, while num
            // -2 there shows nothing.
            if (uGUIMenu.MenuID == MenuID.Soubi_TOP)
            {
                m_NumText.text = string.Empty;
            }
            else if (uGUIMenu.MenuID == MenuID.Status_Skill)
            {
                m_NumText.text = data.num > 0 ? string.Format(PrefabData.TEXT(34), data.num) : string.Empty;
            }
            else
                m_NumText.text = data.num != 0 ? string.Format(PrefabData.TEXT(33),data.num) : string.Empty;
            m_Icon.Set(data.iconID);
        }

        public void SetData(RebornData data)
        {
            // Clears any earlier gray-out, so a row refilled with another entry starts enabled.
            GrayDownCancel();
            ID = data.ID;
            m_Title.text = data.title;
            m_Text.text = data.text;
            m_NumText.text = data.Num != 0 ? string.Format(PrefabData.TEXT(33), data.Num) : string.Empty;
            m_Icon.Set(data.iconID);
        }

        public void GrayDown()
        {
            isGrayDown = true;
            image.color = Color.gray;
        }

        public void GrayDownCancel()
        {
            isGrayDown = false;
            image.color = Color.white;
        }

        public virtual void Init(int id)
        {
            ID = id;
        }

        public override void OnSubmit(BaseEventData data)
        {
            if(!isGrayDown)
                base.OnSubmit(data);
        }

        public override void OnSelect(BaseEventData data)
        {
            base.OnSelect(data);
            // The title is highlighted on select only in key mode, while OnDeselect always
            // restores the normal color.
            if (uGUIMenu.KeyMode)
            {
                m_Title.Color = m_SelectTextColor;
            }
        }

        public override void OnDeselect(BaseEventData data)
        {
            base.OnDeselect(data);
            m_Title.Color = m_TextColor;
        }
    }

    public struct ItemData
    {
        public int ID;
        public string text;
        public string title;
        public int iconID;
        public int num;

        /// <summary>
        /// Argument order differs from field order: title comes before text, and num before icon.
        /// </summary>
        public ItemData(int id, string title, string text, int num,int icon)
        {
            ID = id;
            this.title = title;
            this.text = text;
            this.num = num;
            iconID = icon;
        }
    }
}
