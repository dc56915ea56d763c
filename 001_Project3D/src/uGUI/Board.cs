/*
 * Holds one growth board as a flat array of nodes, loads it from nodes or from per-node short
 * sequences, and flattens it back to shorts for saving. SetCost then finds, for each node
 * reachable from START through BoardObject.AllEdges, how many uncleared nodes lie on the way and
 * what they cost in total.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace uGUI
{
    [Serializable]
    public struct Board
    {
        public Node[] Nodes;

        public void Init(IEnumerable<Node> data)
        {
            Nodes = data.ToArray();
        }

        /// <summary>
        /// Allocates 121 slots and fills them in input order; slots past the last input sequence
        /// keep default Node values.
        /// </summary>
        public void Init(IEnumerable<IEnumerable<short>> data)
        {
            Nodes = new Node[121];
            int i = 0;
            foreach (var insideData in data)
            {
                Nodes[i] = new Node(insideData);
                i++;
            }
        }

        public short[] GetSaveData
        {
            // Each node gives 18 shorts in node order, so node k starts at index 18 * k.
            get { return Nodes.SelectMany(x => x.GetArray).ToArray(); }
        }

        public int GetCost(int id)
        {
            return Nodes[id].Cost;
        }

        public void PointOpen(int[] id)
        {
            foreach (int index in id)
            {
                Nodes[index].PointOpen();
            }
        }

        public string GetText(int id)
        {
            return Nodes[id].GetText();
        }

        public void SetCost()
        {
            // Stays 0 if no node is START; if several are, the last one wins.
            int StartID = 0;
            for (int i = 0; i < Nodes.Length; i++)
            {
                if (Nodes[i].Type == POINT.START)
                {
                    StartID = i;
                }
                Nodes[i].Range = int.MaxValue;
                Nodes[i].ClearCost = 0;
            }
            Nodes[StartID].Range = 0;

            // Label-correcting search: a node is pushed again whenever a smaller Range reaches it.
            // Example: START (Range 0) → uncleared Cost 5 (Range 1, ClearCost 5) → cleared node
            // (Range 1, ClearCost 5) → uncleared Cost 3 (Range 2, ClearCost 8).
            Stack<int> s = new Stack<int>();
            s.Push(StartID);
            while (s.Count > 0)
            {
                int num = s.Pop();
                for (int i = 0; i < Nodes[num].Edge.Length; i++)
                {
                    if (Nodes[num].Edge[i] == -1) continue;
                    if (BoardObject.AllEdges[num, i] == -1) continue;
                    // NONE nodes are never entered, and ClearCost follows the path with the fewest
                    // uncleared steps rather than the cheapest one.
                    if (Nodes[BoardObject.AllEdges[num, i]].Type != POINT.NONE && Nodes[BoardObject.AllEdges[num, i]].Range > ((Nodes[BoardObject.AllEdges[num, i]].ClearFlag == true) ? Nodes[num].Range : Nodes[num].Range + 1))
                    {
                        int wk = BoardObject.AllEdges[num, i];
                        s.Push(wk);
                        Nodes[wk].Range = (Nodes[wk].ClearFlag == true) ? Nodes[num].Range : Nodes[num].Range + 1;
                        if (Nodes[wk].ClearFlag == true)
                        {
                            Nodes[wk].ClearCost = Nodes[num].ClearCost;
                        }
                        else
                        {
                            Nodes[wk].ClearCost = Nodes[num].ClearCost + Nodes[wk].Cost;
                        }
                    }
                }
            }
        }
    }
}
