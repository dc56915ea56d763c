/*
 * Name input field that checks its text with game_system.CheckString. The result recolours a hint
 * text and turns the submit button on or off. Selecting the field makes it uGUIMenu.AnimButton,
 * and its fade hooks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace uGUI
{
    public class TextInput : InputField,IFadeAnimation
    {
        // 決定ボタン
        [SerializeField] BaseButton SubmitButton;
        // 説明テキスト
        public TextObject m_text;
        
        public bool EndFlag
        {
            get
            {
                // The check runs again on every read, so the value always reflects the current
                // text.
                return Glb.Wk.game_system.CheckString(text);
            }
        }

        // 入力完了
        public void OnEndEdit()
        {
            // A passing name shows TEXT(26) in white and enables the submit button; a failing one
            // shows TEXT(32) in red and disables it.
            if(Glb.Wk.game_system.CheckString(text))
            {
                m_text.Color = Color.white;
                SubmitButton.enabled = true;
                m_text.text = string.Format(PrefabData.TEXT(26));
            }
            else
            {
                m_text.Color = Color.red;
                m_text.text = string.Format(PrefabData.TEXT(32));
                SubmitButton.enabled = false;
            }
        }
        public void FadeAnimation(int count)
        {
            
        }

        public void FadeCancel()
        {
            
        }

        public override void OnSelect(UnityEngine.EventSystems.BaseEventData data)
        {
            base.OnSelect(data);
            uGUIMenu.AnimButton = this;
        }
    }
}
