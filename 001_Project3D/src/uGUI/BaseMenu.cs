/*
 * Abstract menu that slides its panel for page flicks and drives the highlight frames of
 * uGUIMenu's animated button and tab. OnFlick is a coroutine that eases the panel out and calls
 * onFlick so the subclass can change the page. It then reselects the current button and brings the
 * panel back in from the opposite side. uGUIMenu.SwaipeFlag stays set for the whole slide. Update
 * counts frames to step the highlight frames.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System;

/*----------------------------------------------------------------------
		uGUI
----------------------------------------------------------------------*/
namespace uGUI
{
    public abstract class BaseMenu : MonoBehaviour
    {
        public Action<int> onTabButton;

        public Func<bool> onBackButton;

        public Action<int> onFlick;

        public Transform m_Panel;

        public bool FlickFlag;

        private int cnt;

        private int count;

        /// <summary>
        /// Frames per button-highlight step; with the default 0, the step advances every frame.
        /// </summary>
        [SerializeField]
        private int max = 0;

        /// <summary>
        /// The tab highlight steps every 2 frames through 8 frames.
        /// </summary>
        private int tab_max = 2;

        private int tab_cnt;

        private int tab_count;

        //----------------------------------------------------------------------
		// メニュー生成時のボタンID登録
		//----------------------------------------------------------------------
		public abstract void Init();

        /*----------------------------------------------------------------------/
		//		OnFlick
		*/
        public IEnumerator OnFlick(int dir)
        {
	        // Returns at once when flicks are off for this menu or another slide is running.
	        if (!FlickFlag)
	        {
		        yield break;
	        }

	        if (uGUIMenu.SwaipeFlag)
	        {
		        yield break;
            }

            // カーソルSE
            uGUIMenu.PlaySound(SoundID.Cursor);

            uGUIMenu.SwaipeFlag = true;

            float t = 0f;

	        bool flag = false;

	        var panel = m_Panel;

	        // The panel slides 640 units against dir: dir 1 moves it left and dir -1 moves it
	        // right.
	        var adjust = new Vector3(-dir * 640, 0, 0);

	        var startPos = panel.localPosition;

	        var pos = startPos + adjust;

	        for (; !flag;)
	        {
		        // Yielding a number waits one frame; t grows by 0.1 per frame and the loop ends
		        // once t passes 0.5.
		        panel.localPosition = uGUIObject.EaseInOut(panel.localPosition, pos, t, 0.5f);
		        if (t > 0.5f)
		        {
			        break;
		        }

		        yield return t += 0.1f;
	        }

	        // onFlick is called without a null check, so it must be set whenever FlickFlag is on.
	        onFlick(dir);

	        AutoSelect(uGUIMenu.SelectButton);

	        flag = false;

	        t = 0;

	        // The panel jumps to the mirrored offset and eases back to startPos, so the new page
	        // enters from the side opposite to where the old page left.
	        panel.localPosition = startPos - adjust;
	        for (; !flag;)
	        {
		        panel.localPosition = uGUIObject.EaseInOut(panel.localPosition, startPos, t, 0.5f);
		        if (t > 1.0f)
		        {
			        break;
		        }

		        yield return t += 0.1f;
	        }

	        // Snaps to startPos, because the eased steps can stop short of it.
	        panel.localPosition = startPos;

	        uGUIMenu.SwaipeFlag = false;

	        yield return null;
        }

        public static void AutoSelect(Selectable obj)
        {
	        if (obj == null)
	        {
		        return;
	        }
	        // When the object is a BaseButton, it is also stored as uGUIMenu.SelectButton, keeping
	        // the shared selection in step with the EventSystem.
	        EventSystem.current.SetSelectedGameObject(obj.gameObject);

	        var button = obj.GetComponent<BaseButton>();
	        if (button != null)
	        {
                uGUIMenu.SelectButton = button;
            }
        }

        private void Update()
        {
            // The button frame (0–3) is passed on every frame in key mode; the tab frame (0–7) is
            // passed only when it changes.
            if (uGUIMenu.KeyMode && uGUIMenu.AnimButton != null)
            {
                cnt++;
                if(cnt >= max)
                {
                    count++;
                    if (count >= 4)
                    {
                        count = 0;
                    }
                    cnt = 0;
                }
                uGUIMenu.AnimButton.FadeAnimation(count);
            }

            if (uGUIMenu.AnimTab != null)
            {
                tab_cnt++;
                if (tab_cnt >= tab_max)
                {
                    tab_count++;
                    if (tab_count >= 8)
                    {
                        tab_count = 0;
                    }
                    tab_cnt = 0;
                    uGUIMenu.AnimTab.FadeAnimation(tab_count);
                }
            }
        }

        public void OnPointerDown()
        {
            if (uGUIMenu.SelectButton == null)
            {
                return;
            }

            // Restores the remembered button when the EventSystem has nothing selected.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                EventSystem.current.SetSelectedGameObject(uGUIMenu.SelectButton.gameObject);
            }
        }
    }
}
