using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;
using uGUI;

public class MenuTests
{
	readonly ITestOutputHelper o;
	public MenuTests(ITestOutputHelper o) { this.o = o; }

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
		var app = gs.gameLibWork;
		for (int i = 0; i < 6; i++) app.scr_hensu[269 + i] = (short)(i < 2 ? i : -1);
		for (int i = 0; i < 150; i++) app.scr_hensu[1750 + i] = -1;
		app.player_max = 2;
		return gs;
	}

	static GameObject Part(string path) => uGUIMenu.Menu.transform.Find(path).gameObject;

	[Fact]
	public void Probe()
	{
		var gs = NewGame();
		foreach (var id in new[] { MenuID.Status_TOP, MenuID.Soubi_TOP })
		{
			try { gs.OpenMenu(id); EngineLoop.Step(3); o.WriteLine(id + " ok " + uGUIMenu.Menu); } catch (Exception e) { o.WriteLine(id + " " + e); }
			foreach (var e in EngineLoop.Errors) o.WriteLine("ERR " + e);
		}
	}
}
