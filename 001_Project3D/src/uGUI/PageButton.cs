/*
 * Page indicator that shows OnImage for the current page and OffImage otherwise, and reports its
 * ID when tapped. Init lights only page 0. OnChange relights the indicator by comparing the given
 * page with ID.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

namespace uGUI
{
    public class PageButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public int ID;

        [SerializeField]
        Image Image;

        [SerializeField]
        Sprite OffImage;

        [SerializeField]
        Sprite OnImage;

        bool OverFlag = false;

        public Action<int> onSelect;

        public void Init(int id)
        {
            ID = id;
            Image.sprite = id == 0 ? OnImage : OffImage;

        }

        public void OnChange(int id)
        {
            Image.sprite = id == ID ? OnImage : OffImage;
        }

        public void OnPointerDown(PointerEventData data)
        {
            OverFlag = true;
        }

        public void OnPointerExit(PointerEventData data)
        {
            OverFlag = false;
        }

        /// <summary>
        /// Fires only if the pointer went down on this button and has not left since. onSelect is
        /// called without a null check, so it must be assigned before the first tap.
        /// </summary>
        public void OnPointerUp(PointerEventData data)
        {
            if (!OverFlag)
                return;

            onSelect(ID);
        }
    }
}
