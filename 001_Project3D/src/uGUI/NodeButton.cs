/*
 * Tappable node that passes drags through to a shared ScrollRect, so the view scrolls when a drag
 * starts on a node. The static Selected holds the one selected node. A first tap selects and rings
 * a node, and a second tap on the same node fires onSubmit. Set fills the button from a Node
 * record. The m_Select ring replaces the base fade animation as the highlight.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace uGUI
{
    public class NodeButton : BaseButton,IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Shared by every NodeButton. It must be assigned before any drag reaches a node, because
        /// drag events are forwarded to it without a check.
        /// </summary>
        public static ScrollRect rect;

        public static NodeButton Selected;

        [SerializeField]
        private Image m_Image;

        [SerializeField]
        private Image m_LockIcon;

        [SerializeField]
        private Image m_Select;

        /// <summary>
        /// True for every node type except START, NONE included.
        /// </summary>
        public bool NotStart = false;

        bool DragFlag = false;
        public bool ClearFlag = false;

        public override void FadeAnimation(int count)
        {
            m_Select.enabled = true;
        }

        public override void FadeCancel()
        {
            m_Select.enabled = false;
        }

        public void SelectCancel()
        {
            m_Select.enabled = false;
        }

        /// <summary>
        /// Forwarding keeps the scroll view moving, and DragFlag stops a release during the drag
        /// from counting as a tap.
        /// </summary>
        public void OnBeginDrag(PointerEventData data)
        {
            rect.OnBeginDrag(data);
            DragFlag = true;
        }

        public void OnDrag(PointerEventData data)
        {
            rect.OnDrag(data);
            DragFlag = true;
        }

        public void OnEndDrag(PointerEventData data)
        {
            rect.OnEndDrag(data);
            DragFlag = false;
        }

        public void Init(int id)
        {
             ID = id;
        }

        public void Set(Node Node)
        {
            NotStart = Node.Type != POINT.START;
            if (Node.Type == POINT.NONE)
            {
                gameObject.SetActive(false);
                return;
            }
            else
                gameObject.SetActive(true);

            m_Image.sprite = PrefabData.GetNodeImage(Node.Type);
            ClearFlag = Node.ClearFlag;
            // Background sprite 1 marks a cleared node and 0 an uncleared one.
            image.sprite = PrefabData.GetSprite(ClearFlag ? 1 : 0);
            if (m_Select != null) {
                m_Select.enabled = false;
            }
            if (m_LockIcon != null)
            {
                // The lock icon shows while the node is not open for the board id from
                // GrowthBoardMenu.GetID.
                m_LockIcon.gameObject.SetActive(!Node.OpenFlag(GrowthBoardMenu.GetID));
            }

            if (m_Text != null)
            {
                m_Text.text = Node.GetNodeText();
            }
        }

        /// <summary>
        /// A release submits only when OverFlag is set and no drag is in progress. Both flags are
        /// reset only after a successful submit.
        /// </summary>
        public override void OnPointerUp(PointerEventData data)
        {
            if (!OverFlag)
            {
                return;
            }

            if (DragFlag)
            {
                return;
            }

            OnSubmit(data);
            OverFlag = false;
            DragFlag = false;
        }

        /// <summary>
        /// Empty override, so arrow-key or stick moves never shift selection between nodes.
        /// </summary>
        public override void OnMove(AxisEventData data)
        {
        }

        /// <summary>
        /// Skips the base OnSelect. It deselects and unrings the previous node itself, records this
        /// one and reports the ID. The ring is lit by OnSubmit, not here.
        /// </summary>
        public override void OnSelect(BaseEventData data)
        {
            if (Selected != null) {
                Selected.OnDeselect(data);
                Selected.SelectCancel();
            }
            Selected = this;
            if (onSelect != null) {
                onSelect(ID);
            }
        }

        public override void OnSubmit(BaseEventData data)
        {
            // A second tap on the already selected node submits, unless uGUIMenu.SwaipeFlag is
            // set.
            if (Selected == this)
            {
                if (onSubmit != null && !uGUIMenu.SwaipeFlag) {
                    onSubmit(ID);
                }
            }
            else
            {

                // First tap: plays the cursor sound, selects through OnSelect, then lights the
                // ring. OnSelect has already made this node Selected, so the SelectCancel below
                // clears this node's own ring before it is turned back on.
                uGUIMenu.PlaySound(SoundID.Cursor);
                OnSelect(data);

                if (Selected != null)
                    Selected.SelectCancel();

                Selected = this;
                m_Select.enabled = true;
            }
        }

        public override void OnDeselect(BaseEventData data)
        {
            base.OnDeselect(data);
            m_Select.enabled = false;
        }
    }
}
