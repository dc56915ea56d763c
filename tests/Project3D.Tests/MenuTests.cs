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

	static bool Menu(gameSystem gs, string ret) =>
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
		Assert.True(Menu(gs, "menu_ugui_ret"));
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
		Assert.False(Menu(gs, "menu_ugui_ret"));
	}
}
public class MenuProbe
{
	readonly Xunit.Abstractions.ITestOutputHelper o;
	public MenuProbe(Xunit.Abstractions.ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void P()
	{
		var gs = (gameSystem)typeof(MenuTests).GetMethod("NewGame", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		var h = gs.gameLibWork.scr_hensu;
		h[1750] = (1 << 8) | 5; h[1901] = 12; h[1751] = (2 << 8) | 6; h[1910] = 20;
		o.WriteLine("have " + string.Join(",", gs.GetHaveWeapons(0).Select(w => w.ID)));
		gs.AutoEquip(0);
		o.WriteLine($"514={h[514]} 1732={h[1732]} atk={new CharaStatus(0).ATK} list={h[1750]},{h[1751]}");
	}
}
