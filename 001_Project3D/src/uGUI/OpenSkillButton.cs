/*
 * ItemButton variant whose highlight only recolors the title and the optional description, without
 * running the base fade. Left and right moves become page flicks through uGUIMenu.OnFlick when
 * SlideFlag is set, and are dropped otherwise. Up and down moves navigate with a cursor sound. All
 * moves are ignored while uGUIMenu.SwaipeFlag is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace uGUI
{
    public class OpenSkillButton : ItemButton
    {
        public List<ItemData> ItemList;

        public override void FadeAnimation(int count)
        {
            if (m_Text != null) {
                m_Text.Color = m_SelectTextColor;
            }
            m_Title.Color = m_SelectTextColor;
        }

        public override void FadeCancel()
        {
            if (m_Text != null)
            {
                m_Text.Color = m_TextColor;
            }
            m_Title.Color = m_TextColor;
        }

        public override void OnMove(AxisEventData data)
        {
            if (uGUIMenu.SwaipeFlag)
            {
                return;
            }

            // Left flicks by -1 and right by +1; both run the base move first.
            if (data.moveDir == MoveDirection.Left && SlideFlag)
            {
                base.OnMove(data);
                uGUIMenu.OnFlick(-1);
            }
            else if (data.moveDir == MoveDirection.Right && SlideFlag)
            {
                base.OnMove(data);
                uGUIMenu.OnFlick(1);
            }
            else if (data.moveDir != MoveDirection.Right && data.moveDir != MoveDirection.Left)
            {
                uGUIMenu.PlaySound(SoundID.Cursor);
                base.OnMove(data);
            }
        }
    }
}
