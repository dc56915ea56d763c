/*
 * Panel for rebirthing one board node. It shows a centre NodeButton, up to six neighbour
 * NodeButtons joined by lines, the skill text, a countdown and a percentage. Init must run first
 * to bind the board node and the RebornData list. Set(int) then picks an entry by ID, sets the
 * skill text and highlights neighbours. Update refreshes the countdown every frame from node.Time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace uGUI
{
    public class RebornObject : MonoBehaviour
    {
        [SerializeField]
        private List<NodeButton> Nodes;

        [SerializeField]
        private List<LineObject> Lines;

        [SerializeField]
        private TextObject m_SkillText;

        [SerializeField]
        private TextObject m_ProbabilityText;

        [SerializeField]
        private TextObject m_TimeText;

        public float Minutes = 60.0f;

        public float second = 60.0f;

        public List<RebornData> RebornList;

        public string SkillTextALL = string.Empty;

        public int ID;

        public float pro;

        public bool TestFlag = false;

        RebornData data;

        [SerializeField]
        Node node;
        /// <summary>
        /// Neighbour slot i uses Nodes[i + 1] and Lines[i]. A slot is hidden when the node's Edge
        /// entry or BoardObject.AllEdges[id, i] is -1; otherwise it shows the node at AllEdges[id,
        /// i]. SkillTextALL starts with this node's UP text and gains one more text for each
        /// cleared neighbour.
        /// </summary>
        public void Init(Board board,int id, List<RebornData> list)
        {
            node = board.Nodes[id];
            RebornList = list;
            ID = id;
            m_SkillText.text = string.Empty;
            SkillTextALL = node.GetRebornText(POINT.UP);

            Nodes[0].Set(node);
            Nodes[0].FadeAnimation(0);
            for (int i = 0; i < board.Nodes[id].Edge.Length; i++)
            {
                var edge = board.Nodes[id].Edge[i];
                if (edge == -1)
                {
                    Nodes[i + 1].enabled = false;
                    Nodes[i + 1].gameObject.SetActive(false);
                    Lines[i].gameObject.SetActive(false);
                    continue;
                }

                if (BoardObject.AllEdges[id, i] == -1)
                {
                    Nodes[i + 1].enabled = false;
                    Nodes[i + 1].gameObject.SetActive(false);
                    Lines[i].gameObject.SetActive(false);
                    continue;
                }
                var node = board.Nodes[BoardObject.AllEdges[id, i]];
                Lines[i].gameObject.SetActive(true);
                Nodes[i + 1].Set(node);
                // The line lights for a cleared or START neighbour, but only cleared neighbours
                // keep the component enabled. Set(int) relies on that enabled state to pick which
                // neighbours to highlight.
                Lines[i].Set(true, node.ClearFlag || node.Type == POINT.START);
                Nodes[i + 1].enabled = node.ClearFlag;
                if (Nodes[i + 1].enabled)
                {
                    SkillTextALL += node.GetRebornText(POINT.UP);
                }
            }
        }

        void Update()
        {
            // bt is the time left until node.Time, and it turns negative once that time has
            // passed.
            var time = node.Time;
            var bt = time.Subtract(System.DateTime.Now);
            if(!TestFlag)
            {
                Minutes = bt.Minutes;
                second = bt.Seconds;
            }

            float all = (float)bt.TotalSeconds;
            // Progress over a one-hour window, capped at 100. With 900 seconds left it is (3600 -
            // 900) / 3600 * 100 = 75.
            pro = ((3600f - all) / 3600f) * 100f;
            if(pro >= 100)
            {
                pro = 100;
            }
            int pros = (int)pro;

            var jiText = string.Format(PrefabData.TEXT(12), bt.Hours, bt.Minutes, bt.Seconds);

            var results = System.DateTime.Compare(System.DateTime.Now, time);
            // Shows 100 with no countdown once the time is reached, or for a Kakin entry whose
            // type is not Reset. data stays the default struct until Set has been called.
            if (results >= 0 || (data.Kakin && data.Type != POINT.Reset))
            {
                jiText = string.Empty;
                pro = pros = 100;
            }

            m_TimeText.text = jiText;

            m_ProbabilityText.text = string.Format(PrefabData.TEXT(11), pros);
        }
        public RebornData GetRebornData { get { return data; } }

        public Node GetNodeData { get { return node; } }

        public void Set(RebornData data)
        {
            this.data = data;
            // Shows only the chosen type's text when the node is at its maximum for the current
            // character or the entry has PosNum 0; otherwise shows the combined text built in
            // Init.
            m_SkillText.text = POINTExtentions.isMaxFlag(node.Type, uGUIMenu.Chara[uGUIMenu.Index].ID, node.Value, 0) || data.PosNum == 0 ?  node.GetRebornText(data.Type) : SkillTextALL;
        }

        public void Set(int id)
        {
            // First throws if no entry has this ID. With an empty list only the text is cleared,
            // and the loop below uses whatever data was set earlier.
            if (RebornList.Count > 0) {
                Set(RebornList.First(x => x.ID == id));
            }
            else
            {
                m_SkillText.text = string.Empty;
            }


            int num = data.PosNum;
            // Clears all six neighbours, then highlights the first PosNum enabled ones in slot
            // order. An enabled START neighbour uses up one from the count without lighting. With
            // PosNum 2 and enabled slots 1, 3 and 4, slots 1 and 3 light.
            for(int i = 0;i < 6;i++)
            {
                Nodes[i + 1].FadeCancel();

                if (Nodes[i + 1].enabled)
                {
                    if (num > 0)
                    {
                        if (Nodes[i + 1].NotStart) {
                            Nodes[i + 1].FadeAnimation(0);
                        }
                        num--;
                    }
                }
            }
        }
    }
}
