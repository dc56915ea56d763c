/*
 * Name entry screen that exchanges data through static fields. Callers set DefaultName and CharaID
 * before Init, and read InputText and EndFlag afterwards. Init loads the default name into the
 * field and shows the portrait for CharaID. Submitting opens a confirmation dialog, and confirming
 * sets EndFlag. OnInputEnd validates the text and swaps both the back handler and the submit
 * handler to match the result.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace uGUI
{
    public class TextInputMenu : BaseMenu
    {
        // 名前入力
        [SerializeField] BaseButton m_SubmitButton;
        // 入力
        [SerializeField] InputField InputField;
        // 説明テキスト
        [SerializeField] TextObject m_Text;

        // ダイアログ
        [SerializeField] GameObject m_Dialog;
        // 決定
        [SerializeField] BaseButton m_DialogSubmit;
        // 決定
        [SerializeField] BaseButton m_DialogCancel;
        // 説明テキスト
        [SerializeField] TextObject m_DialogText;
        // パートオブジェクト
        [SerializeField] Image m_Gra;
        // キャラクター画像
        [SerializeField] RawImage m_Cha;

        // デフォルトの名前
        public static string DefaultName;
        // 入力された名前
        public static string InputText;
        // 入力完了フラグ
        public static bool EndFlag;
        // キャラID
        public static int CharaID;
        
        /// <summary>画像表示フラグ</summary>
        public static bool GraFlag
        {
            get
            {
                // Always true, so the background and portrait are always shown and Init always
                // positions and loads the portrait.
                return true;
            }
        }
        
        // 初期化
        public override void Init()
        {
            // 初期化
            EndFlag = false;

            // 開始状態
            uGUIMenu.MenuID = MenuID.TextInput;
            // InputText starts as the default name, so reading it before any edit gives
            // DefaultName.
            string InitName = DefaultName;
            InputField.text = InitName;
            InputText = InitName;
            
            // 戻る
            onBackButton = delegate
            {
                InputField.text = string.Empty;
                OnInputEnd();
                return false;
            };

            // 名前入力決定
            m_SubmitButton.onSubmit = OnNameButton;

            // ダイアログ
            m_DialogSubmit.onSubmit = delegate{ EndFlag = true;};
            // The lambda reads onBackButton when pressed, so Cancel runs whichever back handler is
            // current at that moment, which is the dialog's own.
            m_DialogCancel.onSubmit = delegate{onBackButton();};

            // 背景と画像
            m_Gra.enabled = GraFlag;
            m_Cha.enabled = GraFlag;

            if(m_Cha.enabled)
            {
                RectTransform tra = m_Cha.rectTransform;
                Vector3 pos = tra.localPosition;
                // CharaID indexes the x table and must be 0 to 6; for example, CharaID 3 gives x
                // 190 and the texture "set1_003".
                pos.x = x[CharaID];
                tra.localPosition = pos;
                m_Cha.texture = uGUIMenu.Load<Texture2D>( string.Format("set1_{0}",CharaID.ToString("D3")));
            }
        }

        // 名前決定
        public void OnNameButton(int id)
        {
            m_Dialog.SetActive(true);
            m_DialogText.text = InputField.text;
            AutoSelect(m_DialogSubmit);
            // Backing out of the dialog closes it and returns focus to the submit button. It then
            // installs the same clear-and-revalidate back handler as Init.
            onBackButton = delegate
            {
                m_Dialog.SetActive(false);
                AutoSelect(m_SubmitButton);
                onBackButton = delegate
                {
                    InputField.text = string.Empty;
                    OnInputEnd();
                    return false;
                };
                return false;
            };
        }

        // 入力完了
        public void OnInputEnd()
        {
            // An empty entry falls back to DefaultName before it is stored and checked.
            if(InputField.text == string.Empty)
                InputField.text = DefaultName;
            InputText = InputField.text;
            if(Glb.Wk.game_system.CheckString(InputField.text))
            {
                m_Text.Color = Color.white;
                m_Text.text = string.Format(PrefabData.TEXT(26));
                // After a valid name, back ends the screen by setting EndFlag and returning true.
                onBackButton = delegate{EndFlag = true; return true;};
                m_SubmitButton.Color = Color.white;
                m_SubmitButton.onSubmit = OnNameButton;
            }
            else
            {
                m_Text.Color = Color.red;
                m_Text.text = string.Format(PrefabData.TEXT(32));
                // After an invalid name, back only returns false and submit is a greyed no-op, so
                // the screen cannot be ended until the text passes CheckString.
                onBackButton = delegate{return false;};
                m_SubmitButton.Color = Color.gray;
                m_SubmitButton.onSubmit = delegate{};
            }
        }

        /// <summary>メニューでの表示位置</summary>
        public static float[] x =
        {
            174,
            182, 182,
            190, 190, 190, 190
        };
    }
}
