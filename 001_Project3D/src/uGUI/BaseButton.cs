/*
 * Base uGUI button that reports submit, select and deselect to callbacks keyed by its ID. It keeps
 * uGUIMenu's shared selected button, animated button and swipe flag in step. Selecting a button
 * first deselects the previous uGUIMenu.SelectButton. In key mode, a submit on a button that is
 * not selected only selects it. On a SlideFlag button, left or right moves start a page flick. A
 * pointer press and release without leaving the button counts as a submit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;


/*----------------------------------------------------------------------
		uGUI
----------------------------------------------------------------------*/
namespace uGUI
{
    //----------------------------------------------------------------------
    // ボタンベースクラス
    //----------------------------------------------------------------------
    [DisallowMultipleComponent]
    public class BaseButton : Selectable,
	    IPointerDownHandler, IPointerUpHandler, IPointerExitHandler,
	    ISubmitHandler, IFadeAnimation
    {
        /// <summary>
        /// Sprite that FadeCancel restores when the highlight ends.
        /// </summary>
        [SerializeField]
        private Sprite DefaultImage;
        public Action<int> onSubmit;
        public Action<int> onSelect;
        public Action onDeselect;

        public int ID;

        public bool SlideFlag;

        protected bool OverFlag;

        [SerializeField]
        protected TextObject m_Text;

        [SerializeField]
        protected Color m_TextColor = Color.white;

        [SerializeField]
        protected Color m_SelectTextColor = Color.yellow;

        /// <summary>
        /// Write-only; sets the tint of the Selectable's image.
        /// </summary>
        public virtual Color Color
        {
            set { image.color = value; }
        }

        /*----------------------------------------------------------------------/
		//		FadeAnimation
		*/
        public virtual void FadeAnimation(int count)
        {
            if (m_Text != null)
            {
                m_Text.Color = m_SelectTextColor;
            }
            // count indexes uGUIMenu.Anim; BaseMenu.Update passes values from 0 to 3.
            image.sprite = uGUIMenu.Anim[count];
        }

        /*----------------------------------------------------------------------/
		//		FadeCancel
		*/
        public virtual void FadeCancel()
        {
            if(m_Text != null)
            {
                m_Text.Color = m_TextColor;
            }
            image.sprite = DefaultImage;
        }

        /*----------------------------------------------------------------------/
		//		Action to fire when the move code is triggered
		*/
        public override void OnMove(AxisEventData data)
        {
            // No move is handled while a flick is running, so the selection cannot change
            // mid-slide.
            if (uGUIMenu.SwaipeFlag)
            {
                return;
            }

            if (data.moveDir == MoveDirection.Left && SlideFlag)
            {
                // Normal navigation runs first, then this button is recorded as FlickPrevButton
                // and the flick starts with -1 for left or 1 for right.
                base.OnMove(data);
                uGUIMenu.FlickPrevButton = this;
                uGUIMenu.OnFlick(-1);
            }
            else if (data.moveDir == MoveDirection.Right && SlideFlag)
            {
                base.OnMove(data);
                uGUIMenu.FlickPrevButton = this;
                uGUIMenu.OnFlick(1);
            }
            else
            {
                // The cursor sound plays only when a neighbour is set for that direction, so a
                // move against an edge is silent.
                if(data.moveDir == MoveDirection.Left && navigation.selectOnLeft != null
                    || data.moveDir == MoveDirection.Right && navigation.selectOnRight != null
                    || data.moveDir == MoveDirection.Up && navigation.selectOnUp != null
                    || data.moveDir == MoveDirection.Down && navigation.selectOnDown != null)
                {
                    // カーソルSE
                    uGUIMenu.PlaySound(SoundID.Cursor);
                }

                base.OnMove(data);
            }
        }

        /*----------------------------------------------------------------------/
		//		Action to fire when the event key/buttons/actions are triggered
		*/
        public virtual void OnSubmit(BaseEventData data)
        {
            // In key mode, the first submit on an unselected button only selects it with a cursor
            // sound; a second submit then fires onSubmit.
            if(uGUIMenu.SelectButton != this && uGUIMenu.KeyMode)
            {
                uGUIMenu.PlaySound(SoundID.Cursor);

                OnSelect(data);
                
                return;
            }

            // The submit is dropped, with no sound, while a flick runs or when no handler is set.
            if (onSubmit != null && !uGUIMenu.SwaipeFlag)
            {
	            // 決定SE
	            uGUIMenu.PlaySound(SoundID.Submit);
                onSubmit(ID);
            }
        }

        /*----------------------------------------------------------------------/
		//		Action to fire when the selected code is triggered
		*/
        public override void OnSelect(BaseEventData data)
        {
	        // Deselecting the previous button first lets its onDeselect run before this button
	        // takes over SelectButton and AnimButton.
	        if (uGUIMenu.SelectButton != null)
	        {
                uGUIMenu.SelectButton.OnDeselect(data);
            }

            base.OnSelect(data);

            uGUIMenu.SelectButton = this;
            uGUIMenu.AnimButton = this;

            if (onSelect != null)
            {
                onSelect(ID);
            }
        }

        /*----------------------------------------------------------------------/
		//		Action to fire when the deselected code is triggered
		*/
        public override void OnDeselect(BaseEventData data)
        {
            base.OnDeselect(data);

            if(onDeselect != null)
            {
                onDeselect();
            }
        }

        /*----------------------------------------------------------------------/
		//		When the button is pressed, run the set action
		*/
        public void OnPointerDown(PointerEventData eventData)
        {
	        // Records that the press began on this button; OnPointerExit clears the flag, so a
	        // release after leaving the button does not submit.
	        OverFlag = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OverFlag = false;
        }

        /*----------------------------------------------------------------------/
		//		When the button is released once
		*/
        public virtual void OnPointerUp(PointerEventData data)
        {
            if (!OverFlag)
            {
	            return;
            }

            // Uses the same path as a key submit, including the key-mode rule that selects first.
            OnSubmit(data);

            OverFlag = false;
        }
    }
}
