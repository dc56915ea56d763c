using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using uGUI;

// The menus as the game opens them (gameSystem.OpenMenu, the field menu's icons 1, 5 and 10), used through their
// buttons and read back through the game's bridge (gameSystem.35.cs). Their prefabs are engine assets the project does
// not hold: each screen is built on the blank placeholder (uGUI.PrefabParts), its parts named after the fields.
public class MenuTests
{
	// The scene and the game as GSYS.Start leaves them for the menus (event system, camera, text table, the font), with a
	// save of two party members (0 and 1) and an empty weapon bag.
	static gameSystem NewGame()
	{
		EngineLoop.Reset();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		var cam = new GameObject("Main Camera").AddComponent<Camera>();
		XmlUtil.LoadTextFromJsonObject(Path.Combine(Application.streamingAssetsPath, "text.json"));
		var gs = new gameSystem();
		Glb.Wk.game_system = gs;
		Glb.Wk.main_camear = cam;
		gs.camera = cam;
		gs.tex_font_res = new[] { Resources.Load<Font>("font/ume-tgc5_0") };
		var app = gs.gameLibWork;
		for (int i = 0; i < 6; i++) app.scr_hensu[269 + i] = (short)(i < 2 ? i : -1);
		for (int i = 0; i < 150; i++) app.scr_hensu[1750 + i] = -1;
		app.player_max = 2;
		gs.SetName(0, "Aria");
		gs.SetName(1, "Bram");
		return gs;
	}

	// A weapon in the bag (weapon list slot: option record << 8 | weapon - 100) whose option record gives attack atk.
	static void GiveWeapon(gameSystem gs, int slot, int weapon, int atk)
	{
		var h = gs.gameLibWork.scr_hensu;
		h[1750 + slot] = (short)(((slot + 1) << 8) | (weapon - 100));
		h[1900 + slot * 9 + 1] = (short)atk;
	}

	static GameObject Part(string name) => uGUIMenu.Menu.transform.Find(name).gameObject;

	static T Part<T>(string name) => Part(name).GetComponent<T>();

	static void Tap(GameObject button) => PointerInjector.Click(button);

	// The back key on the open screen, as the game's menu frame takes it (menu_ctrl runs the top menu's ret).
	static void Back(gameSystem gs) =>
		typeof(gameSystem).GetMethod("menu_exec", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gs, new object[] { gs.gameLibWork, 2 });

	// The top of the game's menu stack (add_menu / kill_menu) by its ret.
	static bool TopMenuIs(gameSystem gs, string ret) =>
		Equals(((Delegate[][])typeof(gameSystem).GetField("menu_func_tbl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gs))
			.Select(m => m[2]).LastOrDefault(d => d != null)?.Method.Name, ret);

	[Fact]
	public void EquippingAWeaponRaisesTheAttack()
	{
		var gs = NewGame();
		GiveWeapon(gs, 0, 105, 12);
		int atk = new CharaStatus(0).ATK;
		gs.OpenMenu(MenuID.Soubi_TOP);
		Assert.Equal(9999, Part<ItemButton>("Buttons0").ID);		// no weapon in hand

		Tap(Part("Buttons0"));									// the weapon slot opens the bag's weapons
		Assert.Equal(MenuID.Soubi_Wep, uGUIMenu.MenuID);
		var weapon = Part("m_WeaponButtons1");					// after "none"
		Assert.True(weapon.activeSelf);
		Tap(weapon);											// the first tap picks it (key mode) ...
		Tap(weapon);											// ... the second equips it

		Assert.Equal(MenuID.Soubi_TOP, uGUIMenu.MenuID);
		Assert.Equal(atk + 12, new CharaStatus(0).ATK);
		Assert.Equal(gs.GetCharaWeapon(0).ID, Part<ItemButton>("Buttons0").ID);
		Assert.Equal(new[] { 9999 }, gs.GetHaveWeapons(0).Select(w => w.ID));
	}

	// The second button (commented "全て外す" in SoubiMenu) runs AllEquip: every party member gets the best they can hold.
	[Fact]
	public void AutoEquipArmsOneMemberAndAllEquipArmsTheParty()
	{
		var gs = NewGame();
		var h = gs.gameLibWork.scr_hensu;
		GiveWeapon(gs, 0, 105, 12);
		GiveWeapon(gs, 1, 106, 20);
		int atk0 = new CharaStatus(0).ATK, atk1 = new CharaStatus(1).ATK;
		gs.OpenMenu(MenuID.Soubi_TOP);

		Tap(Part("AutoButton"));								// asks first
		Assert.True(Part("Dialog").activeSelf);
		Tap(Part("Dialog_Submit"));
		Assert.False(Part("Dialog").activeSelf);
		Assert.Equal(106, h[514 + 0]);							// the stronger weapon
		Assert.Equal(atk0 + 20, new CharaStatus(0).ATK);
		Assert.Equal(atk1, new CharaStatus(1).ATK);

		Tap(Part("AllButton"));
		Tap(Part("Dialog_Submit"));
		Assert.Equal(106, h[514 + 0]);
		Assert.Equal(105, h[514 + 1]);							// the other member takes what is left
		Assert.Equal(atk1 + 12, new CharaStatus(1).ATK);
	}

	[Fact]
	public void StatusTabsAndSkillPagesThenBackToTheMainMenu()
	{
		var gs = NewGame();
		for (int skill = 0; skill < 7; skill++) gs.SetSkill(0, skill);
		gs.OpenMenu(MenuID.Status_TOP);
		Assert.True(TopMenuIs(gs, "menu_ugui_ret"));
		var name = Part("m_StatusDrawer").transform.Find("m_CharaName").GetComponent<Text>();
		Assert.Equal("Aria", name.text);

		var tabs = Part("CharaTab").GetComponentsInChildren<TabButton>();
		Tap(tabs.First(t => t.ID == 1).gameObject);				// the second member's tab
		Assert.Equal(1, uGUIMenu.Index);
		Assert.Equal("Bram", name.text);
		PointerInjector.Move(MoveDirection.Right);				// the tabs wrap round
		Assert.Equal(0, uGUIMenu.Index);
		Assert.Equal("Aria", name.text);

		Tap(Part("m_SkillButton"));								// 7 skills: pages of 5
		Assert.Equal(MenuID.Status_Skill, uGUIMenu.MenuID);
		var skills = gs.GetHaveSkills(0).Select(s => s.ID).ToArray();
		var pages = Part<SlideBox>("m_SkillMenu");
		Assert.Equal(2, pages.MaxPage);
		Assert.Equal(skills[0], Part<ItemButton>("m_SkillButtons0").ID);
		PointerInjector.Move(MoveDirection.Right);				// flick to page 2
		EngineLoop.Step(30);
		Assert.False(uGUIMenu.SwaipeFlag);
		Assert.Equal(1, pages.Page);
		Assert.Equal(skills[5], Part<ItemButton>("m_SkillButtons0").ID);
		Assert.Equal(skills[6], Part<ItemButton>("m_SkillButtons1").ID);
		Assert.False(Part("m_SkillButtons2").activeSelf);

		Back(gs);												// back from the skills to the status page
		Assert.Equal(MenuID.Status_TOP, uGUIMenu.MenuID);
		Assert.True(uGUIMenu.ActiveFlag);
		Back(gs);												// and out to the main menu
		Assert.False(uGUIMenu.ActiveFlag);
		Assert.False(TopMenuIs(gs, "menu_ugui_ret"));
	}

	// A board in the save, laid out as CreateGrowthBoard leaves one (18 shorts a node, GetBoardData's slot): START at node
	// 0 linked to its six neighbours, the given nodes, every other place empty (NONE).
	static void SaveBoard(gameSystem gs, params (int id, POINT type, int value, int cost, bool open, DateTime time)[] nodes)
	{
		var data = new short[121 * 18];
		for (int n = 0; n < 121; n++)
		{
			var node = nodes.FirstOrDefault(x => x.id == n);
			var type = n == 0 ? POINT.START : node.id == n ? node.type : POINT.NONE;
			var time = n > 0 && node.id == n ? node.time : new DateTime(2000, 1, 1);
			short edge = (short)(type == POINT.NONE ? -1 : 0);
			new short[] { (short)type, (short)node.value, (short)node.cost, (short)(node.open ? 1 : 0), edge, edge, edge, edge, edge, edge,
				(short)time.Year, (short)time.Month, (short)time.Day, (short)time.Hour, (short)time.Minute, (short)time.Second, 0, 0 }
				.CopyTo(data, n * 18);
		}
		gs.SetBoardData(0, 0, data);
		gs.gameLibWork.scr_flg[86] = 1;							// member 0 has a board (GetBoardNum)
	}

	static GameObject Node(int id) => Part("m_Board").GetComponentsInChildren<NodeButton>(true).First(n => n.ID == id).gameObject;

	[Fact]
	public void GrowthBoardOpensANodeForItsCost()
	{
		var gs = NewGame();
		SaveBoard(gs, (1, POINT.STR, 5, 10, false, new DateTime(2000, 1, 1)), (2, POINT.VIT, 3, 50, false, new DateTime(2000, 1, 1)));
		gs.gameLibWork.scr_hensu[26403 + 0] = 30;				// GP of member 0
		int str = new CharaStatus(0).STR;
		gs.OpenMenu(MenuID.GrowthBoard_TOP);
		Assert.False(uGUIMenu.CockDrawFlag);					// the main menu's panels stay hidden under the board

		Tap(Node(1));											// the first tap shows the node and its cost
		Assert.Equal("10", Part<Text>("m_CostText").text);
		Tap(Node(1));											// the second asks
		Assert.True(Part("m_OpenDialog").activeSelf);
		Tap(Part("m_OpenSubmit"));
		Assert.False(Part("m_OpenDialog").activeSelf);
		Assert.Equal(20, gs.GetGP(0));
		Assert.True(gs.GetBoardData(0, 0).Nodes[1].ClearFlag);
		Assert.Equal(str + 5, new CharaStatus(0).STR);
		Assert.True(Node(1).GetComponent<NodeButton>().ClearFlag);

		Tap(Node(2));											// 50 GP: more than is left
		Tap(Node(2));
		Assert.False(Part("m_OpenDialog").activeSelf);
		Assert.Equal(20, gs.GetGP(0));
		Assert.False(gs.GetBoardData(0, 0).Nodes[2].ClearFlag);
	}

	// The stones' tables (RebornItemID.., ResetStoneID) are not in the project; with them empty, item 0 answers as the
	// reset stone, which brings an opened node's waiting time an hour forward.
	[Fact]
	public void RebornSpendsAStoneOnAnOpenedNode()
	{
		var gs = NewGame();
		var now = DateTime.Now.AddHours(1);
		var time = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
		SaveBoard(gs, (1, POINT.STR, 5, 0, true, time));
		gs.SetItem(new[] { 31, 30 });
		Assert.Equal(2, gs.GetRebornItemNum(true));
		gs.OpenMenu(MenuID.GrowthBoard_TOP);

		Tap(Node(1));
		Tap(Node(1));											// an opened node goes to reborn
		Assert.Equal(MenuID.GrowthBoard_Reborn, uGUIMenu.MenuID);
		Assert.True(Part("m_RebornWindow").activeSelf);
		var stone = Part("m_RebornButtons0");
		Assert.Equal(30, stone.GetComponent<ItemButton>().ID);
		stone = Part("m_RebornButtons1");
		Assert.Equal(31, stone.GetComponent<ItemButton>().ID);
		Tap(stone);
		Tap(stone);

		Assert.Equal(1, gs.GetRebornItemNum(true));
		Assert.Equal(time.AddHours(-1), gs.GetBoardData(0, 0).Nodes[1].Time);
		Assert.False(Part("m_RebornWindow").activeSelf);
		Assert.Equal(MenuID.GrowthBoard_TOP, uGUIMenu.MenuID);
	}

	// Phase 39, the name entry of a new game (NameInput on its blank prefab), through the steps paint_sub runs for it
	// (name_input_init, then name_input_ctrl each frame; its drawing needs game_sys_init's renderer): the hero has no
	// name yet, so an emptied field falls back to nothing and the code refuses it; a name goes through the confirmation
	// into the save.
	[Fact]
	public void NameEntryRefusesAnEmptyNameAndKeepsAGivenOne()
	{
		var gs = NewGame();
		var app = gs.gameLibWork;
		gs.SetName(0, "");
		void Run(string step) => typeof(gameSystem).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gs, new object[] { app, 0 });
		Run("name_input_init");
		var input = GameObject.Find("NameInput").GetComponent<NameInput>();
		void Type(string text) { input.Field.text = text; input.OnEndEdit(); }
		void Press(long key) { EngineLoop.Step(); app.joyTrg = key; Run("name_input_ctrl"); app.joyTrg = 0; }

		Type("");
		Press(gameSystem._KEY_DIR_SELECT);
		Assert.Equal(0, app.selGrp);							// still editing
		Type("Aria");
		Press(gameSystem._KEY_DIR_SELECT);
		Assert.Equal(1, app.selGrp);							// the confirmation
		Press(gameSystem._KEY_DIR_SELECT);
		Assert.Equal("Aria", gs.GetCharaName(0));
		Assert.True(NameInput.Null);
	}

	// gatya_play's display of a multi-draw: the opening effect 266, then each item's effect (267 + rarity) in its place,
	// then the end.
	[Fact]
	public void GachaDisplayPlaysEveryItemToTheEnd()
	{
		var gs = NewGame();
		var app = gs.gameLibWork;
		var gacha = Gatya.Object.Init(480, 320, 266);
		foreach (int rarity in new[] { 1, 3, 2 }) gacha.SetItemList(new Gatya.Item(rarity, 100 + rarity));
		gacha.StartAnimation();
		gacha.StartAnimation();
		(int, int)[] Effects() => app.draw_2d_req_efe_tbl.Where(e => e[0] != -1).Select(e => (e[0], e[1])).ToArray();

		EngineLoop.Step(60);									// 2 s: the opening only
		Assert.Equal(new[] { (266, 480) }, Effects());
		Assert.False(gacha.endFlag);
		EngineLoop.Step(100);									// 3 s, 3 x 0.1 s and 1.6 s later
		Assert.Equal(new[] { (266, 480), (268, 480), (270, 556), (269, 404) }, Effects());
		Assert.True(gacha.endAnimation);
		Assert.True(gacha.endFlag);
	}
}
