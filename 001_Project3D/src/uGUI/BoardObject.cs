/*
 * Builds a board of node buttons and connecting line objects under one parent, places them from
 * fixed coordinate and edge tables, and keeps their states in step with a Board. Init creates one
 * line per Edges row and one button per NodePos entry, then calls SetData. SetData walks each
 * node's six slots, reading the line index from LineID and the neighbour from AllEdges, to mark
 * each line as used and open. OpenPoint chooses lines to light and stores them in AnimList, and
 * Update blinks them while AnimationFlag is set. SetNavi, SetAction and SetSelect then give every
 * created button the same target or callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace uGUI
{
	/// <summary>
	/// Three index spaces are used throughout: a node index is a position in NodePos, in Nodes and
	/// in the rows of AllEdges and LineID; a line index is an Edges row and a position in Lines; a
	/// slot from 0 to 5 is a column of AllEdges and of LineID for the same node.
	/// </summary>
	public class BoardObject : MonoBehaviour
	{
		/// <summary>
		/// Prefab cloned by uGUIObject.Create&lt;NodeButton&gt; once for each NodePos entry in
		/// Init.
		/// </summary>
		[SerializeField]
		private GameObject m_NodeObject;
		/// <summary>
		/// Prefab cloned once for each Edges row in Init.
		/// </summary>
		[SerializeField]
		private GameObject m_LineObject;
		/// <summary>
		/// Replaced by a new list in Init, where position k holds the button for node k;
		/// GetNodeButton and SetData index it by node number.
		/// </summary>
		[SerializeField]
		private List<NodeButton> Nodes;
		/// <summary>
		/// Replaced in Init, where position k holds the line for Edges row k, the number that
		/// LineID entries refer to.
		/// </summary>
		[SerializeField]
		private List<LineObject> Lines;

		/// <summary>
		/// Parent of every created node and line, so the local positions set in Init are measured
		/// in this transform's space.
		/// </summary>
		[SerializeField]
		private Transform m_Parent;

		/// <summary>
		/// Init reads LineImage[type] and LineImage[type + 3] with type from 0 to 2, so at least
		/// six sprites are needed.
		/// </summary>
		[SerializeField]
		private Sprite[] LineImage;

		/// <summary>
		/// While false, Update returns at once and neither count nor AnimFlag changes.
		/// </summary>
		public bool AnimationFlag = false;
		/// <summary>
		/// Frames since the last toggle; it is not reset when AnimationFlag is turned off, so a
		/// resumed blink continues from the old value.
		/// </summary>
		public int count = 0;
		/// <summary>
		/// Value handed to every line in AnimList, flipped each time count passes 8.
		/// </summary>
		public bool AnimFlag = false;

		/// <summary>
		/// Null until OpenPoint assigns it, and Update enumerates it once count passes 8, so
		/// OpenPoint must run before AnimationFlag is set to true.
		/// </summary>
		public IEnumerable<LineObject> AnimList;

		/// <summary>
		/// Edges rows below this index get type 0 in Init; row 0, {119, 120}, joins nodes at (-200,
		/// -600) and (-100, -600), which share a y value.
		/// </summary>
		public const int EDGE_0MAX = 108;
		/// <summary>
		/// Rows from EDGE_0MAX up to this index get type 1 and all later rows type 2; the type
		/// picks the sprite pair and the position offset in Init.
		/// </summary>
		public const int EDGE_1MAX = 216;

		/// <summary>
		/// ボタンの取得
		/// </summary>
		/// <param name="id">座標</param>
		/// <returns>自分</returns>
		public NodeButton GetNodeButton(int id)
		{
			// The List indexer throws ArgumentOutOfRangeException for an id outside 0 to
			// Nodes.Count - 1, and the list holds the created buttons only after Init.
			return Nodes[id];
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="data">ボードデータ</param>
		public void Init(Board data)
		{
			//線配置
			Lines = new List<LineObject>();
			// One LineObject per Edges row, added in order, so Lines[i] is the line for row i and
			// matches the numbers stored in LineID.
			for (int i = 0; i < Edges.GetLength(0); i++)
			{
				// For example, i = 107 gives type 0, i = 108 gives type 1, and i = 216 gives type
				// 2.
				int type = i < EDGE_0MAX ? 0 : i < EDGE_1MAX ? 1 : 2;
				var obj = uGUIObject.Create<LineObject>(m_LineObject);
				// Passing false keeps the clone's local transform, so the localPosition assigned
				// below is relative to m_Parent.
				obj.transform.SetParent(m_Parent, false);
				// 座標挿入
				Vector2 fix = new Vector2(NodePos[Edges[i, 0]].x / 100.0f * 96, -(NodePos[Edges[i, 0]].y / 100.0f) * 80);
				// The base point is the first endpoint scaled by 0.96 in x and -0.8 in y. Row 0
				// starts at node 119 (-200, -600), which maps to (-192, 480). Type 0 adds 50 to
				// give (-142, 480), which lies between that node and node 120 at (-96, 480).
				fix.x += type == 0 ? 50 : type == 1 ? -22 : 22;
				// Row 108, {119, 89}, is type 1 and lands at (-192 - 22, 480 - 40) = (-214, 440);
				// row 216, {119, 90}, is type 2 and lands at (-170, 440).
				fix.y += type == 0 ? 0 : -40;
				obj.transform.localPosition = fix;
				// The line receives the sprite at index type and the one three places later, for
				// example sprites 1 and 4 for type 1.
				obj.Init(LineImage[type], LineImage[type + 3]);
				Lines.Add(obj);
			}
			// Runs before the buttons exist; SetData, called at the end of Init, calls SetCost
			// again before it reads node state.
			data.SetCost();

			// ノード配置
			Nodes = new List<NodeButton>();
			// data.Nodes is indexed with the same i, so it needs at least NodePos.Length entries
			// or the indexer throws.
			for (int i = 0; i < NodePos.Length; i++)
			{
				var obj = uGUIObject.Create<NodeButton>(m_NodeObject);
				obj.transform.SetParent(m_Parent, false);
				// 座標挿入
				Vector2 fix = new Vector2(NodePos[i].x / 100.0f * 96, -(NodePos[i].y / 100.0f) * 80);
				// Same scaling as the lines but with no offset: node 1 at (50, -100) is placed at
				// (48, 80).
				obj.transform.localPosition = fix;
				// Gives the button its node index, the same value used to index Nodes and the
				// tables.
				obj.Init(i);
				// SetData below sets each button from the same node data again.
				obj.Set(data.Nodes[i]);
				Nodes.Add(obj);
			}

			// Must come after both loops, because SetData indexes Nodes and Lines by node and line
			// number.
			SetData(data);
		}

		/// <summary>
		/// Reads line as consecutive (node, slot) pairs and looks each pair up in LineID. An odd
		/// trailing element is ignored and an empty list leaves AnimList empty. Each pair must name
		/// a slot whose LineID entry is not -1, because Lines[-1] throws.
		/// </summary>
		public void OpenPoint(List<int> line)
		{

			List<LineObject> list = new List<LineObject>();
			// With Count 5, i takes 0 and 2, so elements 0 to 3 form two pairs and element 4 is
			// unused.
			for (int i = 0; i < line.Count - 1; i += 2)
			{
				// The second value is a slot, not a node: the pair (119, 2) gives LineID[119][2] =
				// 0, which is Lines[0], the line between nodes 119 and 120.
				var id = LineID[line[i]][line[i + 1]];
				var obj = Lines[id];
				// Marks the line both used and open, the same pair of values SetData passes for a
				// used line whose two ends qualify.
				obj.Set(true, true);
				list.Add(obj);
			}
			// Replaces the earlier set: lines from a previous call keep their last look but Update
			// no longer animates them.
			AnimList = list;
		}

		/// <summary>
		/// データ挿入
		/// </summary>
		/// <param name="board"></param>
		public void SetData(Board board)
		{
			// Refreshes costs before the loop copies node state into the buttons.
			board.SetCost();
			// Loops over board.Nodes.Length and indexes the buttons with the same i, so Nodes must
			// hold at least that many buttons; Init creates NodePos.Length of them.
			for (int i = 0; i < board.Nodes.Length; i++)
			{
				Nodes[i].Set(board.Nodes[i]);
				// Each LineID value is passed into hw together with its slot index, and entries
				// whose lineID is -1 are dropped. After that, line.ID is the slot used on the
				// node's Edge array and on AllEdges, and line.lineID is the index into Lines.
				IEnumerable<hw<int, int>> iLine = LineID[i].Select((x, id) => new hw<int, int>(x, id)).Where(x => x.lineID != -1);
				foreach(var line in iLine)
				{
					// A value other than -1 in the node's Edge at this slot marks the line as
					// used; an unused line stays closed.
					bool useLine = board.Nodes[i].Edge[line.ID] != -1;
					bool openLine = false;
					if (useLine)
					{
                        // Open only when this node is cleared and the neighbour in the same
                        // AllEdges slot is cleared or is the START point; for node 119, slot 2,
                        // the neighbour is node 120.
                        openLine = board.Nodes[i].ClearFlag && (board.Nodes[AllEdges[i, line.ID]].ClearFlag || board.Nodes[AllEdges[i, line.ID]].Type == POINT.START);
					}
					Lines[line.lineID].Set(useLine, openLine);
				}
			}
		}

		/// <summary>
		/// Passes the same Selectable to all four direction setters of every button, so each
		/// direction from any node leads to next.
		/// </summary>
		public void SetNavi(UnityEngine.UI.Selectable next)
		{
			foreach(var obj in Nodes)
			{
				obj.SetLeft(next);
				obj.SetRight(next);
				obj.SetUp(next);
				obj.SetDown(next);
			}
		}

		/// <summary>
		/// Assignment replaces any earlier handler on each button; call this after Init so the
		/// newly created buttons receive it.
		/// </summary>
		public void SetAction(Action<int> action)
		{
			foreach(var obj in Nodes)
			{
				obj.onSubmit = action;
			}
		}

		/// <summary>
		/// Same as SetAction but for onSelect, and it also replaces earlier handlers.
		/// </summary>
		public void SetSelect(Action<int> action)
		{
			foreach (var obj in Nodes)
			{
				obj.onSelect = action;
			}
		}

		/// <summary>
		/// Counts frames only while AnimationFlag is true and toggles the animated lines every
		/// ninth frame.
		/// </summary>
		private void Update()
		{
			if (AnimationFlag == false)
			{
				return;
			}
			count++;
			// Starting from 0, the ninth frame brings count to 9 and triggers the toggle, so one
			// full on-and-off cycle takes 18 frames.
			if (count > 8)
			{
				AnimFlag = !AnimFlag;
				count = 0;
				// AnimList must already have been set by OpenPoint, or this foreach throws on
				// null.
				foreach (var obj in AnimList)
				{
					obj.Animation(AnimFlag);
				}
			}
		}

		/// <summary>
		/// 全辺の接続状態(-1 == 無し)、STARTは通らない
		/// </summary>
		public static readonly int[,] AllEdges = new int[,]
		{
			{ 6, 1, 2, 3, 4, 5 },
			{ 7, 8, 9, 2, 0, 6 },
			{ 1, 9, 10, 11, 3, 0 },
			{ 0, 2, 11, 12, 13, 4 },
			{ 5, 0, 3, 13, 14, 15 },
			{ 17, 6, 0, 4, 15, 16 },
			{ 18, 7, 1, 0, 5, 17 },
			{ 36, 19, 8, 1, 6, 18 },
			{ 19, 20, 21, 9, 1, 7 },
			{ 8, 21, 22, 10, 2, 1 },
			{ 9, 22, 23, 24, 11, 2 },
			{ 2, 10, 24, 25, 12, 3 },
			{ 3, 11, 25, 26, 27, 13 },
			{ 4, 3, 12, 27, 28, 14 },
			{ 15, 4, 13, 28, 29, 30 },
			{ 16, 5, 4, 14, 30, 31 },
			{ 33, 17, 5, 15, 31, 32 },
			{ 34, 18, 6, 5, 16, 33 },
			{ 35, 36, 7, 6, 17, 34 },
			{ 37, 38, 20, 8, 7, 36 },
			{ 38, 39, 40, 21, 8, 19 },
			{ 20, 40, 41, 22, 9, 8 },
			{ 21, 41, 42, 23, 10, 9 },
			{ 22, 42, 43, 44, 24, 10 },
			{ 10, 23, 44, 45, 25, 11 },
			{ 11, 24, 45, 46, 26, 12 },
			{ 12, 25, 46, 47, 48, 27 },
			{ 13, 12, 26, 48, 49, 28 },
			{ 14, 13, 27, 49, 50, 29 },
			{ 30, 14, 28, 50, 51, 52 },
			{ 31, 15, 14, 29, 52, 53 },
			{ 32, 16, 15, 30, 53, 54 },
			{ 56, 33, 16, 31, 54, 55 },
			{ 57, 34, 17, 16, 32, 56 },
			{ 58, 35, 18, 17, 33, 57 },
			{ 59, 60, 36, 18, 34, 58 },
			{ 60, 37, 19, 7, 18, 35 },
			{ 61, 62, 38, 19, 36, 60 },
			{ 62, 63, 39, 20, 19, 37 },
			{ 63, 64, 65, 40, 20, 38 },
			{ 39, 65, 66, 41, 21, 20 },
			{ 40, 66, 67, 42, 22, 21 },
			{ 41, 67, 68, 43, 23, 22 },
			{ 42, 68, 69, 70, 44, 23 },
			{ 23, 43, 70, 71, 45, 24 },
			{ 24, 44, 71, 72, 46, 25 },
			{ 25, 45, 72, 73, 47, 26 },
			{ 26, 46, 73, 74, 75, 48 },
			{ 27, 26, 47, 75, 76, 49 },
			{ 28, 27, 48, 76, 77, 50 },
			{ 29, 28, 49, 77, 78, 51 },
			{ 52, 29, 50, 78, 79, 80 },
			{ 53, 30, 29, 51, 80, 81 },
			{ 54, 31, 30, 52, 81, 82 },
			{ 55, 32, 31, 53, 82, 83 },
			{ 85, 56, 32, 54, 83, 84 },
			{ 86, 57, 33, 32, 55, 85 },
			{ 87, 58, 34, 33, 56, 86 },
			{ 88, 59, 35, 34, 57, 87 },
			{ 89, 90, 60, 35, 58, 88 },
			{ 90, 61, 37, 36, 35, 59 },
			{ 120, 91, 62, 37, 60, 90 },
			{ 91, 92, 63, 38, 37, 61 },
			{ 92, 93, 64, 39, 38, 62 },
			{ 93, -1, 94, 65, 39, 63 },
			{ 64, 94, 95, 66, 40, 39 },
			{ 65, 95, 96, 67, 41, 40 },
			{ 66, 96, 97, 68, 42, 41 },
			{ 67, 97, 98, 69, 43, 42 },
			{ 68, 98, -1, 99, 70, 43 },
			{ 43, 69, 99, 100, 71, 44 },
			{ 44, 70, 100, 101, 72, 45 },
			{ 45, 71, 101, 102, 73, 46 },
			{ 46, 72, 102, 103, 74, 47 },
			{ 47, 73, 103, -1, 104, 75 },
			{ 48, 47, 74, 104, 105, 76 },
			{ 49, 48, 75, 105, 106, 77 },
			{ 50, 49, 76, 106, 107, 78 },
			{ 51, 50, 77, 107, 108, 79 },
			{ 80, 51, 78, 108, -1, 109 },
			{ 81, 52, 51, 79, 109, 110 },
			{ 82, 53, 52, 80, 110, 111 },
			{ 83, 54, 53, 81, 111, 112 },
			{ 84, 55, 54, 82, 112, 113 },
			{ 114, 85, 55, 83, 113, -1 },
			{ 115, 86, 56, 55, 84, 114 },
			{ 116, 87, 57, 56, 85, 115 },
			{ 117, 88, 58, 57, 86, 116 },
			{ 118, 89, 59, 58, 87, 117 },
			{ -1, 119, 90, 59, 88, 118 },
			{ 119, 120, 61, 60, 59, 89 },
			{ -1, -1, 92, 62, 61, 120 },
			{ -1, -1, 93, 63, 62, 91 },
			{ -1, -1, -1, 64, 63, 92 },
			{ -1, -1, -1, 95, 65, 64 },
			{ 94, -1, -1, 96, 66, 65 },
			{ 95, -1, -1, 97, 67, 66 },
			{ 96, -1, -1, 98, 68, 67 },
			{ 97, -1, -1, -1, 69, 68 },
			{ 69, -1, -1, -1, 100, 70 },
			{ 70, 99, -1, -1, 101, 71 },
			{ 71, 100, -1, -1, 102, 72 },
			{ 72, 101, -1, -1, 103, 73 },
			{ 73, 102, -1, -1, -1, 74 },
			{ 75, 74, -1, -1, -1, 105 },
			{ 76, 75, 104, -1, -1, 106 },
			{ 77, 76, 105, -1, -1, 107 },
			{ 78, 77, 106, -1, -1, 108 },
			{ 79, 78, 107, -1, -1, -1 },
			{ 110, 80, 79, -1, -1, -1 },
			{ 111, 81, 80, 109, -1, -1 },
			{ 112, 82, 81, 110, -1, -1 },
			{ 113, 83, 82, 111, -1, -1 },
			{ -1, 84, 83, 112, -1, -1 },
			{ -1, 115, 85, 84, -1, -1 },
			{ -1, 116, 86, 85, 114, -1 },
			{ -1, 117, 87, 86, 115, -1 },
			{ -1, 118, 88, 87, 116, -1 },
			{ -1, -1, 89, 88, 117, -1 },
			{ -1, -1, 120, 90, 89, -1 },
			{ -1, -1, 91, 61, 90, 119 }
		};

		/// <summary>
		/// 辺を表すID配列
		/// </summary>
		public static readonly int[][] LineID = new int[][]
		{
			new int[] { 264, 156, 54, 275, 167, 53 },
			new int[] { 253, 146, 44, 265, 156, 43 },
			new int[] { 265, 157, 55, 276, 168, 54 },
			new int[] { 275, 168, 65, 287, 178, 64 },
			new int[] { 274, 167, 64, 286, 177, 63 },
			new int[] { 263, 155, 53, 274, 166, 52 },
			new int[] { 252, 145, 43, 264, 155, 42 },
			new int[] { 242, 135, 33, 253, 145, 32 },
			new int[] { 243, 136, 34, 254, 146, 33 },
			new int[] { 254, 147, 45, 266, 157, 44 },
			new int[] { 266, 158, 56, 277, 169, 55 },
			new int[] { 276, 169, 66, 288, 179, 65 },
			new int[] { 287, 179, 76, 298, 189, 75 },
			new int[] { 286, 178, 75, 297, 188, 74 },
			new int[] { 285, 177, 74, 296, 187, 73 },
			new int[] { 273, 166, 63, 285, 176, 62 },
			new int[] { 262, 154, 52, 273, 165, 51 },
			new int[] { 251, 144, 42, 263, 154, 41 },
			new int[] { 241, 134, 32, 252, 144, 31 },
			new int[] { 233, 126, 24, 243, 135, 23 },
			new int[] { 234, 127, 25, 244, 136, 24 },
			new int[] { 244, 137, 35, 255, 147, 34 },
			new int[] { 255, 148, 46, 267, 158, 45 },
			new int[] { 267, 159, 57, 278, 170, 56 },
			new int[] { 277, 170, 67, 289, 180, 66 },
			new int[] { 288, 180, 77, 299, 190, 76 },
			new int[] { 298, 190, 86, 308, 199, 85 },
			new int[] { 297, 189, 85, 307, 198, 84 },
			new int[] { 296, 188, 84, 306, 197, 83 },
			new int[] { 295, 187, 83, 305, 196, 82 },
			new int[] { 284, 176, 73, 295, 186, 72 },
			new int[] { 272, 165, 62, 284, 175, 61 },
			new int[] { 261, 153, 51, 272, 164, 50 },
			new int[] { 250, 143, 41, 262, 153, 40 },
			new int[] { 240, 133, 31, 251, 143, 30 },
			new int[] { 231, 124, 22, 241, 133, 21 },
			new int[] { 232, 125, 23, 242, 134, 22 },
			new int[] { 224, 117, 15, 233, 125, 14 },
			new int[] { 225, 118, 16, 234, 126, 15 },
			new int[] { 226, 119, 17, 235, 127, 16 },
			new int[] { 235, 128, 26, 245, 137, 25 },
			new int[] { 245, 138, 36, 256, 148, 35 },
			new int[] { 256, 149, 47, 268, 159, 46 },
			new int[] { 268, 160, 58, 279, 171, 57 },
			new int[] { 278, 171, 68, 290, 181, 67 },
			new int[] { 289, 181, 78, 300, 191, 77 },
			new int[] { 299, 191, 87, 309, 200, 86 },
			new int[] { 308, 200, 95, 317, 208, 94 },
			new int[] { 307, 199, 94, 316, 207, 93 },
			new int[] { 306, 198, 93, 315, 206, 92 },
			new int[] { 305, 197, 92, 314, 205, 91 },
			new int[] { 304, 196, 91, 313, 204, 90 },
			new int[] { 294, 186, 82, 304, 195, 81 },
			new int[] { 283, 175, 72, 294, 185, 71 },
			new int[] { 271, 164, 61, 283, 174, 60 },
			new int[] { 260, 152, 50, 271, 163, 49 },
			new int[] { 249, 142, 40, 261, 152, 39 },
			new int[] { 239, 132, 30, 250, 142, 29 },
			new int[] { 230, 123, 21, 240, 132, 20 },
			new int[] { 222, 115, 13, 231, 123, 12 },
			new int[] { 223, 116, 14, 232, 124, 13 },
			new int[] { 217, 110, 7, 224, 116, 6 },
			new int[] { 218, 111, 8, 225, 117, 7 },
			new int[] { 219, 112, 9, 226, 118, 8 },
			new int[] { 220, -1, 10, 227, 119, 9 },
			new int[] { 227, 120, 18, 236, 128, 17 },
			new int[] { 236, 129, 27, 246, 138, 26 },
			new int[] { 246, 139, 37, 257, 149, 36 },
			new int[] { 257, 150, 48, 269, 160, 47 },
			new int[] { 269, 161, -1, 280, 172, 58 },
			new int[] { 279, 172, 69, 291, 182, 68 },
			new int[] { 290, 182, 79, 301, 192, 78 },
			new int[] { 300, 192, 88, 310, 201, 87 },
			new int[] { 309, 201, 96, 318, 209, 95 },
			new int[] { 317, 209, 103, -1, 215, 102 },
			new int[] { 316, 208, 102, 323, 214, 101 },
			new int[] { 315, 207, 101, 322, 213, 100 },
			new int[] { 314, 206, 100, 321, 212, 99 },
			new int[] { 313, 205, 99, 320, 211, 98 },
			new int[] { 312, 204, 98, 319, -1, 97 },
			new int[] { 303, 195, 90, 312, 203, 89 },
			new int[] { 293, 185, 81, 303, 194, 80 },
			new int[] { 282, 174, 71, 293, 184, 70 },
			new int[] { 270, 163, 60, 282, 173, 59 },
			new int[] { 259, 151, 49, 270, 162, -1 },
			new int[] { 248, 141, 39, 260, 151, 38 },
			new int[] { 238, 131, 29, 249, 141, 28 },
			new int[] { 229, 122, 20, 239, 131, 19 },
			new int[] { 221, 114, 12, 230, 122, 11 },
			new int[] { -1, 108, 5, 222, 114, 4 },
			new int[] { 216, 109, 6, 223, 115, 5 },
			new int[] { -1, -1, 2, 218, 110, 1 },
			new int[] { -1, -1, 3, 219, 111, 2 },
			new int[] { -1, -1, -1, 220, 112, 3 },
			new int[] { -1, -1, -1, 228, 120, 10 },
			new int[] { 228, -1, -1, 237, 129, 18 },
			new int[] { 237, -1, -1, 247, 139, 27 },
			new int[] { 247, -1, -1, 258, 150, 37 },
			new int[] { 258, -1, -1, -1, 161, 48 },
			new int[] { 280, -1, -1, -1, 183, 69 },
			new int[] { 291, 183, -1, -1, 193, 79 },
			new int[] { 301, 193, -1, -1, 202, 88 },
			new int[] { 310, 202, -1, -1, 210, 96 },
			new int[] { 318, 210, -1, -1, -1, 103 },
			new int[] { 323, 215, -1, -1, -1, 107 },
			new int[] { 322, 214, 107, -1, -1, 106 },
			new int[] { 321, 213, 106, -1, -1, 105 },
			new int[] { 320, 212, 105, -1, -1, 104 },
			new int[] { 319, 211, 104, -1, -1, -1 },
			new int[] { 311, 203, 97, -1, -1, -1 },
			new int[] { 302, 194, 89, 311, -1, -1 },
			new int[] { 292, 184, 80, 302, -1, -1 },
			new int[] { 281, 173, 70, 292, -1, -1 },
			new int[] { -1, 162, 59, 281, -1, -1 },
			new int[] { -1, 140, 38, 259, -1, -1 },
			new int[] { -1, 130, 28, 248, 140, -1 },
			new int[] { -1, 121, 19, 238, 130, -1 },
			new int[] { -1, 113, 11, 229, 121, -1 },
			new int[] { -1, -1, 4, 221, 113, -1 },
			new int[] { -1, -1, 0, 216, 108, -1 },
			new int[] { -1, -1, 1, 217, 109, 0 }
		};

		/// <summary>
		/// 辺の本数
		/// </summary>
		public static readonly int[,] Edges = new int[,]
		{
			{ 119, 120 },
			{ 120, 91 },
			{ 91, 92 },
			{ 92, 93 },
			{ 118, 89 },
			{ 89, 90 },
			{ 90, 61 },
			{ 61, 62 },
			{ 62, 63 },
			{ 63, 64 },
			{ 64, 94 },
			{ 117, 88 },
			{ 88, 59 },
			{ 59, 60 },
			{ 60, 37 },
			{ 37, 38 },
			{ 38, 39 },
			{ 39, 65 },
			{ 65, 95 },
			{ 116, 87 },
			{ 87, 58 },
			{ 58, 35 },
			{ 35, 36 },
			{ 36, 19 },
			{ 19, 20 },
			{ 20, 40 },
			{ 40, 66 },
			{ 66, 96 },
			{ 115, 86 },
			{ 86, 57 },
			{ 57, 34 },
			{ 34, 18 },
			{ 18, 7 },
			{ 7, 8 },
			{ 8, 21 },
			{ 21, 41 },
			{ 41, 67 },
			{ 67, 97 },
			{ 114, 85 },
			{ 85, 56 },
			{ 56, 33 },
			{ 33, 17 },
			{ 17, 6 },
			{ 6, 1 },
			{ 1, 9 },
			{ 9, 22 },
			{ 22, 42 },
			{ 42, 68 },
			{ 68, 98 },
			{ 84, 55 },
			{ 55, 32 },
			{ 32, 16 },
			{ 16, 5 },
			{ 5, 0 },
			{ 0, 2 },
			{ 2, 10 },
			{ 10, 23 },
			{ 23, 43 },
			{ 43, 69 },
			{ 113, 83 },
			{ 83, 54 },
			{ 54, 31 },
			{ 31, 15 },
			{ 15, 4 },
			{ 4, 3 },
			{ 3, 11 },
			{ 11, 24 },
			{ 24, 44 },
			{ 44, 70 },
			{ 70, 99 },
			{ 112, 82 },
			{ 82, 53 },
			{ 53, 30 },
			{ 30, 14 },
			{ 14, 13 },
			{ 13, 12 },
			{ 12, 25 },
			{ 25, 45 },
			{ 45, 71 },
			{ 71, 100 },
			{ 111, 81 },
			{ 81, 52 },
			{ 52, 29 },
			{ 29, 28 },
			{ 28, 27 },
			{ 27, 26 },
			{ 26, 46 },
			{ 46, 72 },
			{ 72, 101 },
			{ 110, 80 },
			{ 80, 51 },
			{ 51, 50 },
			{ 50, 49 },
			{ 49, 48 },
			{ 48, 47 },
			{ 47, 73 },
			{ 73, 102 },
			{ 109, 79 },
			{ 79, 78 },
			{ 78, 77 },
			{ 77, 76 },
			{ 76, 75 },
			{ 75, 74 },
			{ 74, 103 },
			{ 108, 107 },
			{ 107, 106 },
			{ 106, 105 },
			{ 105, 104 },
			{ 119, 89 },
			{ 120, 90 },
			{ 91, 61 },
			{ 92, 62 },
			{ 93, 63 },
			{ 118, 117 },
			{ 89, 88 },
			{ 90, 59 },
			{ 61, 60 },
			{ 62, 37 },
			{ 63, 38 },
			{ 64, 39 },
			{ 94, 65 },
			{ 117, 116 },
			{ 88, 87 },
			{ 59, 58 },
			{ 60, 35 },
			{ 37, 36 },
			{ 38, 19 },
			{ 39, 20 },
			{ 65, 40 },
			{ 95, 66 },
			{ 116, 115 },
			{ 87, 86 },
			{ 58, 57 },
			{ 35, 34 },
			{ 36, 18 },
			{ 19, 7 },
			{ 20, 8 },
			{ 40, 21 },
			{ 66, 41 },
			{ 96, 67 },
			{ 115, 114 },
			{ 86, 85 },
			{ 57, 56 },
			{ 34, 33 },
			{ 18, 17 },
			{ 7, 6 },
			{ 8, 1 },
			{ 21, 9 },
			{ 41, 22 },
			{ 67, 42 },
			{ 97, 68 },
			{ 85, 84 },
			{ 56, 55 },
			{ 33, 32 },
			{ 17, 16 },
			{ 6, 5 },
			{ 1, 0 },
			{ 9, 2 },
			{ 22, 10 },
			{ 42, 23 },
			{ 68, 43 },
			{ 98, 69 },
			{ 84, 113 },
			{ 55, 83 },
			{ 32, 54 },
			{ 16, 31 },
			{ 5, 15 },
			{ 0, 4 },
			{ 2, 3 },
			{ 10, 11 },
			{ 23, 24 },
			{ 43, 44 },
			{ 69, 70 },
			{ 83, 112 },
			{ 54, 82 },
			{ 31, 53 },
			{ 15, 30 },
			{ 4, 14 },
			{ 3, 13 },
			{ 11, 12 },
			{ 24, 25 },
			{ 44, 45 },
			{ 70, 71 },
			{ 99, 100 },
			{ 82, 111 },
			{ 53, 81 },
			{ 30, 52 },
			{ 14, 29 },
			{ 13, 28 },
			{ 12, 27 },
			{ 25, 26 },
			{ 45, 46 },
			{ 71, 72 },
			{ 100, 101 },
			{ 81, 110 },
			{ 52, 80 },
			{ 29, 51 },
			{ 28, 50 },
			{ 27, 49 },
			{ 26, 48 },
			{ 46, 47 },
			{ 72, 73 },
			{ 101, 102 },
			{ 80, 109 },
			{ 51, 79 },
			{ 50, 78 },
			{ 49, 77 },
			{ 48, 76 },
			{ 47, 75 },
			{ 73, 74 },
			{ 102, 103 },
			{ 78, 108 },
			{ 77, 107 },
			{ 76, 106 },
			{ 75, 105 },
			{ 74, 104 },
			{ 119, 90 },
			{ 120, 61 },
			{ 91, 62 },
			{ 92, 63 },
			{ 93, 64 },
			{ 118, 88 },
			{ 89, 59 },
			{ 90, 60 },
			{ 61, 37 },
			{ 62, 38 },
			{ 63, 39 },
			{ 64, 65 },
			{ 94, 95 },
			{ 117, 87 },
			{ 88, 58 },
			{ 59, 35 },
			{ 60, 36 },
			{ 37, 19 },
			{ 38, 20 },
			{ 39, 40 },
			{ 65, 66 },
			{ 95, 96 },
			{ 116, 86 },
			{ 87, 57 },
			{ 58, 34 },
			{ 35, 18 },
			{ 36, 7 },
			{ 19, 8 },
			{ 20, 21 },
			{ 40, 41 },
			{ 66, 67 },
			{ 96, 97 },
			{ 115, 85 },
			{ 86, 56 },
			{ 57, 33 },
			{ 34, 17 },
			{ 18, 6 },
			{ 7, 1 },
			{ 8, 9 },
			{ 21, 22 },
			{ 41, 42 },
			{ 67, 68 },
			{ 97, 98 },
			{ 114, 84 },
			{ 85, 55 },
			{ 56, 32 },
			{ 33, 16 },
			{ 17, 5 },
			{ 6, 0 },
			{ 1, 2 },
			{ 9, 10 },
			{ 22, 23 },
			{ 42, 43 },
			{ 68, 69 },
			{ 84, 83 },
			{ 55, 54 },
			{ 32, 31 },
			{ 16, 15 },
			{ 5, 4 },
			{ 0, 3 },
			{ 2, 11 },
			{ 10, 24 },
			{ 23, 44 },
			{ 43, 70 },
			{ 69, 99 },
			{ 113, 112 },
			{ 83, 82 },
			{ 54, 53 },
			{ 31, 30 },
			{ 15, 14 },
			{ 4, 13 },
			{ 3, 12 },
			{ 11, 25 },
			{ 24, 45 },
			{ 44, 71 },
			{ 70, 100 },
			{ 112, 111 },
			{ 82, 81 },
			{ 53, 52 },
			{ 30, 29 },
			{ 14, 28 },
			{ 13, 27 },
			{ 12, 26 },
			{ 25, 46 },
			{ 45, 72 },
			{ 71, 101 },
			{ 111, 110 },
			{ 81, 80 },
			{ 52, 51 },
			{ 29, 50 },
			{ 28, 49 },
			{ 27, 48 },
			{ 26, 47 },
			{ 46, 73 },
			{ 72, 102 },
			{ 110, 109 },
			{ 80, 79 },
			{ 51, 78 },
			{ 50, 77 },
			{ 49, 76 },
			{ 48, 75 },
			{ 47, 74 },
			{ 73, 103 },
			{ 79, 108 },
			{ 78, 107 },
			{ 77, 106 },
			{ 76, 105 },
			{ 75, 104 }
		};

		/// <summary>
		/// ノードの座標一覧
		/// </summary>
		public static readonly Vector2[] NodePos = new Vector2[]
		{
			new Vector2(0, 0),
			new Vector2(50, -100),
			new Vector2(100, 0),
			new Vector2(50, 100),
			new Vector2(-50, 100),
			new Vector2(-100, 0),
			new Vector2(-50, -100),
			new Vector2(0, -200),
			new Vector2(100, -200),
			new Vector2(150, -100),
			new Vector2(200, 0),
			new Vector2(150, 100),
			new Vector2(100, 200),
			new Vector2(0, 200),
			new Vector2(-100, 200),
			new Vector2(-150, 100),
			new Vector2(-200, 0),
			new Vector2(-150, -100),
			new Vector2(-100, -200),
			new Vector2(50, -300),
			new Vector2(150, -300),
			new Vector2(200, -200),
			new Vector2(250, -100),
			new Vector2(300, 0),
			new Vector2(250, 100),
			new Vector2(200, 200),
			new Vector2(150, 300),
			new Vector2(50, 300),
			new Vector2(-50, 300),
			new Vector2(-150, 300),
			new Vector2(-200, 200),
			new Vector2(-250, 100),
			new Vector2(-300, 0),
			new Vector2(-250, -100),
			new Vector2(-200, -200),
			new Vector2(-150, -300),
			new Vector2(-50, -300),
			new Vector2(0, -400),
			new Vector2(100, -400),
			new Vector2(200, -400),
			new Vector2(250, -300),
			new Vector2(300, -200),
			new Vector2(350, -100),
			new Vector2(400, 0),
			new Vector2(350, 100),
			new Vector2(300, 200),
			new Vector2(250, 300),
			new Vector2(200, 400),
			new Vector2(100, 400),
			new Vector2(0, 400),
			new Vector2(-100, 400),
			new Vector2(-200, 400),
			new Vector2(-250, 300),
			new Vector2(-300, 200),
			new Vector2(-350, 100),
			new Vector2(-400, 0),
			new Vector2(-350, -100),
			new Vector2(-300, -200),
			new Vector2(-250, -300),
			new Vector2(-200, -400),
			new Vector2(-100, -400),
			new Vector2(-50, -500),
			new Vector2(50, -500),
			new Vector2(150, -500),
			new Vector2(250, -500),
			new Vector2(300, -400),
			new Vector2(350, -300),
			new Vector2(400, -200),
			new Vector2(450, -100),
			new Vector2(500, 0),
			new Vector2(450, 100),
			new Vector2(400, 200),
			new Vector2(350, 300),
			new Vector2(300, 400),
			new Vector2(250, 500),
			new Vector2(150, 500),
			new Vector2(50, 500),
			new Vector2(-50, 500),
			new Vector2(-150, 500),
			new Vector2(-250, 500),
			new Vector2(-300, 400),
			new Vector2(-350, 300),
			new Vector2(-400, 200),
			new Vector2(-450, 100),
			new Vector2(-500, 0),
			new Vector2(-450, -100),
			new Vector2(-400, -200),
			new Vector2(-350, -300),
			new Vector2(-300, -400),
			new Vector2(-250, -500),
			new Vector2(-150, -500),
			new Vector2(0, -600),
			new Vector2(100, -600),
			new Vector2(200, -600),
			new Vector2(350, -500),
			new Vector2(400, -400),
			new Vector2(450, -300),
			new Vector2(500, -200),
			new Vector2(550, -100),
			new Vector2(550, 100),
			new Vector2(500, 200),
			new Vector2(450, 300),
			new Vector2(400, 400),
			new Vector2(350, 500),
			new Vector2(200, 600),
			new Vector2(100, 600),
			new Vector2(0, 600),
			new Vector2(-100, 600),
			new Vector2(-200, 600),
			new Vector2(-350, 500),
			new Vector2(-400, 400),
			new Vector2(-450, 300),
			new Vector2(-500, 200),
			new Vector2(-550, 100),
			new Vector2(-550, -100),
			new Vector2(-500, -200),
			new Vector2(-450, -300),
			new Vector2(-400, -400),
			new Vector2(-350, -500),
			new Vector2(-200, -600),
			new Vector2(-100, -600),
		};
	}
}
