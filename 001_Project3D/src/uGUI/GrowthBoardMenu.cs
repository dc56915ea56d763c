using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace uGUI
{
	/// <summary>
	/// Growth board menu (MenuID.GrowthBoard_TOP): shows one character's board, opens nodes for GP and uses
	/// reborn stones on opened nodes. The board, GP, status, skills, items and stones are read and written
	/// through the game's bridge (gameSystem.UguiBridge.cs).
	/// </summary>
	public class GrowthBoardMenu : BaseMenu
	{
		/// <summary>
		/// Nodes cost nothing (Node.GetCost) and GrowthBoardData.InitData keeps the saved clear flags.
		/// </summary>
		public static bool CheatMode;

		/// <summary>
		/// Character whose board is shown; Node.OpenFlag reads its open level.
		/// </summary>
		public static int GetID { get; private set; }

		/// <summary>
		/// Which board of the character is shown: the id of gameSystem.GetBoardData(chr, id). Set by the opener.
		/// </summary>
		public static int BoardID;

		// キャラクタータブ
		[SerializeField] TabList CharaTab;
		// ボード
		[SerializeField] BoardObject m_Board;
		// ボードの窓 (スクロールとピンチ)
		[SerializeField] BoardWindow m_BoardWindow;
		// 所持GP
		[SerializeField] TextObject m_GPText;
		// 選択中のノードの説明
		[SerializeField] TextObject m_NodeText;
		// 選択中のノードまで開くのに要るGP
		[SerializeField] TextObject m_CostText;

		// 開放の確認
		[SerializeField] GameObject m_OpenDialog;
		[SerializeField] TextObject m_OpenText;
		[SerializeField] BaseButton m_OpenSubmit;
		[SerializeField] BaseButton m_OpenCancel;

		// 転生
		[SerializeField] GameObject m_RebornWindow;
		[SerializeField] RebornObject m_Reborn;
		[SerializeField] ItemButton[] m_RebornButtons;

		static readonly System.Random s_Random = new System.Random();

		Board board;

		// 初期化
		public override void Init()
		{
			uGUIMenu.MenuID = MenuID.GrowthBoard_TOP;
			onBackButton = delegate { return true; };
			onTabButton = ChangeCharacter;
			NodeButton.Selected = null;

			// Only the members who have a board (gameSystem.GetBoardNum) get a tab. The node buttons read the character while
			// they are built, so it is set first.
			uGUIMenu.Chara = uGUIMenu.Chara.FindAll(x => Glb.Wk.game_system.GetBoardNum(x.ID));
			uGUIMenu.Index = 0;
			GetID = uGUIMenu.Chara[0].ID;
			CharaTab.Init(GetID, uGUIMenu.Chara.Select(x => x.ID).ToArray());
			CharaTab.SetAction(ChangeCharacter);

			// The buttons are built once; a change of character only refills them.
			m_BoardWindow.Init();
			m_Board.Init(Glb.Wk.game_system.GetBoardData(GetID, BoardID));
			m_Board.SetSelect(ShowNode);
			m_Board.SetAction(OnNodeButton);

			m_OpenDialog.SetActive(false);
			m_RebornWindow.SetActive(false);

			ChangeCharacter(GetID);
			ToTop();
		}

		// キャラクター変更
		private void ChangeCharacter(int id)
		{
			uGUIMenu.Index = uGUIMenu.Chara.FindIndex(x => x.ID == id);
			GetID = id;
			board = Glb.Wk.game_system.GetBoardData(id, BoardID);
			m_Board.AnimationFlag = false;
			m_Board.SetData(board);
			ShowNode(-1);
		}

		// GPと選択中のノードの表示 (-1: 選択なし)
		private void ShowNode(int id)
		{
			m_GPText.text = Glb.Wk.game_system.GetGP(GetID).ToString();
			if (id < 0)
			{
				m_NodeText.text = string.Empty;
				m_CostText.text = string.Empty;
				return;
			}
			var node = board.Nodes[id];
			m_NodeText.text = node.OpenFlag(GetID) ? node.GetText() : node.GetNotOpenText(GetID);
			var route = GetRoute(id, null);
			m_CostText.text = route == null || route.Count == 0 ? string.Empty : route.Sum(x => board.Nodes[x].GetCost).ToString();
		}

		/// <summary>
		/// A second press on a node: an opened node goes to reborn, another one is opened together with the
		/// nodes on the way to it, after a confirmation, when every one of them may open and the GP suffice.
		/// </summary>
		private void OnNodeButton(int id)
		{
			if (board.Nodes[id].ClearFlag)
			{
				if (board.Nodes[id].Type != POINT.START)
				{
					OpenReborn(id);
				}
				return;
			}

			var lines = new List<int>();
			var route = GetRoute(id, lines);
			if (route == null)
			{
				uGUIMenu.PlaySound(SoundID.Cancel);
				return;
			}
			foreach (var n in route)
			{
				// A scenario node opens with the story only; its text then tells what it waits for.
				if (board.Nodes[n].Type.isScript() || !board.Nodes[n].OpenFlag(GetID))
				{
					m_NodeText.text = board.Nodes[n].Type.isScript() ? board.Nodes[n].GetText() : board.Nodes[n].GetNotOpenText(GetID);
					uGUIMenu.PlaySound(SoundID.Cancel);
					return;
				}
			}
			int cost = route.Sum(x => board.Nodes[x].GetCost);
			if (cost > Glb.Wk.game_system.GetGP(GetID))
			{
				uGUIMenu.PlaySound(SoundID.Cancel);
				return;
			}

			uGUIMenu.MenuID = MenuID.GrowthBoard_Open;
			CharaTab.ActiveSet(false);
			m_BoardWindow.PinchFlag = false;
			m_OpenDialog.SetActive(true);
			m_OpenText.text = string.Join("\n", route.Select(x => board.Nodes[x].GetText()));
			AutoSelect(m_OpenCancel);

			m_OpenSubmit.onSubmit = delegate (int _)
			{
				m_OpenDialog.SetActive(false);
				OpenNodes(route, lines, cost);
				ToTop();
			};
			m_OpenCancel.onSubmit = delegate (int _) { onBackButton(); };
			onBackButton = delegate
			{
				m_OpenDialog.SetActive(false);
				ToTop();
				return false;
			};
		}

		/// <summary>
		/// The unopened nodes from the opened part of the board to id, in opening order (empty when id is
		/// open), or null when nothing open leads there. It walks back along Board.SetCost's ranges, each step to
		/// the linked neighbour one range nearer with the lowest total cost; lines gets the (node, direction)
		/// pairs of the links passed, as BoardObject.OpenPoint reads them.
		/// </summary>
		private List<int> GetRoute(int id, List<int> lines)
		{
			var route = new List<int>();
			for (int t = id; !board.Nodes[t].ClearFlag;)
			{
				if (board.Nodes[t].Range == int.MaxValue)
				{
					return null;
				}
				route.Insert(0, t);
				int prev = -1, dir = -1;
				for (int i = 0; i < 6; i++)
				{
					int p = BoardObject.AllEdges[t, i];
					if (p == -1 || board.Nodes[p].Range != board.Nodes[t].Range - 1)
					{
						continue;
					}
					// The link counts from the neighbour's side, as in SetCost.
					for (int j = 0; j < 6; j++)
					{
						if (BoardObject.AllEdges[p, j] == t && board.Nodes[p].Edge[j] != -1 && (prev == -1 || board.Nodes[p].ClearCost < board.Nodes[prev].ClearCost))
						{
							prev = p;
							dir = i;
						}
					}
				}
				if (prev == -1)
				{
					return null;
				}
				if (lines != null)
				{
					lines.Add(t);
					lines.Add(dir);
				}
				t = prev;
			}
			return route;
		}

		// ノードの開放: GPを払い、能力値・技・道具を得る
		private void OpenNodes(List<int> route, List<int> lines, int cost)
		{
			int chr = GetID;
			Glb.Wk.game_system.SubGP(chr, cost);

			var add = new CharaStatus { ID = chr };
			var skills = new List<int>();
			var items = new List<int>();
			foreach (var n in route)
			{
				var node = board.Nodes[n];
				if (node.Type == POINT.ITEM)
				{
					items.Add(node.Value);
				}
				else if (node.Type.isSkill())
				{
					skills.Add(node.Value);
				}
				else
				{
					AddStatus(ref add, node.Type, node.Value);
				}
			}
			board.PointOpen(route.ToArray());
			Glb.Wk.game_system.SetCharaStatus(chr, add, skills.ToArray());
			Glb.Wk.game_system.SetItem(items);
			Save();

			m_Board.OpenPoint(lines);
			m_Board.AnimationFlag = true;
			uGUIMenu.PlaySound(SoundID.Effect);
		}

		private static void AddStatus(ref CharaStatus add, POINT type, int value)
		{
			switch (type)
			{
				case POINT.STR: add.STR += value; break;
				case POINT.VIT: add.VIT += value; break;
				case POINT.INT: add.INT += value; break;
				case POINT.SPD: add.SPD += value; break;
				case POINT.HP: add.MaxHP += value; break;
				case POINT.MP: add.MaxMP += value; break;
			}
		}

		// 転生: 開放済みのノードに使える石の一覧
		private void OpenReborn(int id)
		{
			var list = Glb.Wk.game_system.GetRebornData(board.Nodes[id]);
			int count = Mathf.Min(list.Count, m_RebornButtons.Length);
			if (count == 0)
			{
				uGUIMenu.PlaySound(SoundID.Cancel);
				return;
			}

			uGUIMenu.MenuID = MenuID.GrowthBoard_Reborn;
			CharaTab.ActiveSet(false);
			m_BoardWindow.PinchFlag = false;
			m_RebornWindow.SetActive(true);
			m_Reborn.Init(board, id, list);

			for (int i = 0; i < m_RebornButtons.Length; i++)
			{
				m_RebornButtons[i].gameObject.SetActive(i < count);
				if (i >= count) continue;
				m_RebornButtons[i].SetData(list[i]);
				// A stone this node can't take is greyed out and ignores submit.
				if (list[i].Type.isNotUse(board.Nodes[id]))
				{
					m_RebornButtons[i].GrayDown();
				}
				m_RebornButtons[i].onSelect = m_Reborn.Set;
				m_RebornButtons[i].onSubmit = OnRebornButton;
			}
			m_RebornButtons.Take(count).SetLoopSelectableHorizontal();
			AutoSelect(m_RebornButtons[0]);

			onBackButton = delegate
			{
				m_RebornWindow.SetActive(false);
				ToTop();
				ShowNode(m_Reborn.ID);
				return false;
			};
		}

		/// <summary>
		/// Uses a stone: it is spent, then a reset stone brings the node's waiting time one hour forward, and
		/// any other stone works with the odds RebornObject shows.
		/// </summary>
		private void OnRebornButton(int itemID)
		{
			int id = m_Reborn.ID;
			m_Reborn.Set(itemID);
			var data = m_Reborn.GetRebornData;
			if (data.Type.isNotUse(board.Nodes[id]))
			{
				uGUIMenu.PlaySound(SoundID.Cancel);
				return;
			}

			Glb.Wk.game_system.RebornUsed(data.ID);
			if (data.Type == POINT.Reset)
			{
				board.Nodes[id].UseResetStone();
			}
			else if (s_Random.Next(100) < m_Reborn.pro)
			{
				Reborn(id, data);
			}
			Save();
			uGUIMenu.PlaySound(SoundID.Effect);
			onBackButton();
		}

		/// <summary>
		/// The stone works on the node and on its first PosNum opened neighbours, in the order RebornObject
		/// marks them (a START neighbour uses up one but takes nothing). An element stone changes the element
		/// of a skill; UP raises a skill one level or adds a status node's value again (the node's value then
		/// grows); an element UP stone raises a skill one level, two for its own element.
		/// </summary>
		private void Reborn(int id, RebornData data)
		{
			var targets = new List<int> { id };
			int num = data.PosNum;
			for (int i = 0; i < 6 && num > 0; i++)
			{
				int n = BoardObject.AllEdges[id, i];
				if (n == -1 || board.Nodes[id].Edge[i] == -1 || !board.Nodes[n].ClearFlag) continue;
				if (board.Nodes[n].Type != POINT.START)
				{
					targets.Add(n);
				}
				num--;
			}

			int chr = GetID;
			var add = new CharaStatus { ID = chr };
			var skills = new List<int>();
			foreach (var n in targets)
			{
				if (data.Type.isNotUse(board.Nodes[n])) continue;
				if (!data.Type.isElement())
				{
					if (board.Nodes[n].Type.isMaxFlag(chr, board.Nodes[n].Value)) continue;
					if (board.Nodes[n].Type.isSkill())
					{
						skills.Add(board.Nodes[n].Value);
						if (data.Type.SkillCheck(board.Nodes[n].Type))
						{
							skills.Add(board.Nodes[n].Value);
						}
					}
					else
					{
						AddStatus(ref add, board.Nodes[n].Type, board.Nodes[n].GetRebornValue);
					}
				}
				// Changes the element for an element stone; every stone starts a new waiting time.
				board.Nodes[n].Reborn(data);
			}
			Glb.Wk.game_system.SetCharaStatus(chr, add, skills.ToArray());
		}

		// ボードを保存して、キャラクターの値を読み直す
		private void Save()
		{
			Glb.Wk.game_system.SetBoardData(GetID, BoardID, board.GetSaveData);
			uGUIMenu.Chara[uGUIMenu.Index] = new CharaStatus(GetID);
			m_Board.SetData(board);
			ShowNode(-1);
		}

		// ボードの操作に戻る
		private void ToTop()
		{
			uGUIMenu.MenuID = MenuID.GrowthBoard_TOP;
			CharaTab.ActiveSet(true);
			m_BoardWindow.PinchFlag = true;
			onBackButton = delegate { return true; };
			AutoSelect(m_BoardWindow);
		}
	}
}
