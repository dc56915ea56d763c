using System.IO;
using System.Reflection;
using UnityEngine;
using Velroren;
using Xunit;

public class EffectTests
{
	const float Eps = 1e-3f;

	static gameSystem NewGame()
	{
		var gs = new gameSystem();
		gs.ply_speed = 1f;
		Glb.Wk.game_system = gs;
		return gs;
	}

	// An effect object as the game makes one from its prefab: its tables are in place before Awake,
	// which runs when the object goes live and reads the game's req_efe_* / now_* settings.
	static GameObject Effect(string name, System.Action<GameObject> fill)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		fill(go);
		go.SetActive(true);
		return go;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < Eps, "expected " + expected + ", got " + actual);
	}

	static string ResourcesDir(string name)
	{
		string dir = Path.Combine(Path.GetTempPath(), "Project3D", "tests", name, "Resources");
		Directory.CreateDirectory(dir);
		return dir;
	}

	[Fact]
	public void CameraEffectMovesAndTurnsTheCameraAsItsTableSays()
	{
		EngineLoop.Reset();
		var gs = NewGame();
		gs.def_cam_pos = new Vector3(0, 1, -10);
		gs.def_cam_rot = Quaternion.identity;
		gs.field_of_view = 30f;
		var camObj = new GameObject("Main Camera");
		var cam = camObj.AddComponent<Camera>();
		camObj.transform.position = gs.def_cam_pos;

		Effect("efe_cam", go => {
			var c = go.AddComponent<cam_set>();
			c.now_cam_obj = camObj;
			c.c_dat = new[] {
				new CamData { PosMode = "pos", camPosY = 2, camPosZ = -5, LookMode = "pos", wait = 0, camFov = 40, moveTime = 1 },
				new CamData { PosMode = "end", LookMode = "end", wait = 1.5f, moveTime = 0.5f },
			};
		});

		EngineLoop.Step(16);	// the 16th Update runs at 15/30 = 0.5 s: half way
		Near(new Vector3(0, 1.5f, -7.5f), cam.transform.position);
		Assert.Equal(35f, cam.fieldOfView, 2);

		EngineLoop.Step(20);	// 1.2 s: at the point, looking at the origin
		Near(new Vector3(0, 2, -5), cam.transform.position);
		Near(new Vector3(0, 2, -5), gs._cam);
		Near(new Vector3(0, -2, 5).normalized, cam.transform.forward);
		Assert.Equal(40f, cam.fieldOfView, 3);
		Assert.True(Quaternion.Angle(cam.transform.rotation, gs._rot) < 0.01f);

		EngineLoop.Step(30);	// 2.2 s: the "end" step has brought the game's camera back
		Near(gs.def_cam_pos, gs._cam);
		Assert.True(Quaternion.Angle(gs.def_cam_rot, gs._rot) < 0.01f);
	}

	[Fact]
	public void ActorEffectMovesTurnsScalesAndTintsThenEnds()
	{
		EngineLoop.Reset();
		var gs = NewGame();
		var actor = new GameObject("actor");
		new GameObject("body").transform.SetParent(actor.transform);
		gs.now_act_ply_obj = actor;
		gs.now_act_ply_pos = actor.transform.position;
		gs.now_act_ply_scale = actor.transform.localScale;
		Material mat = null;

		Effect("efe_act", go => {
			go.AddComponent<chr_mov>().mv_dat = new[] { new MoveData { x = 2, wait = 0, time = 0.5f } };
			go.AddComponent<chr_rot>().r_dat = new[] { new RotData { y = 1, angle = 90, wait = 0, time = 0.5f } };
			go.AddComponent<chr_scale>().sc_dat = new[] { new ScaleData { x = 2, y = 2, z = 2, wait = 0, time = 0.5f } };
			var glow = new GameObject("glow");
			glow.transform.SetParent(go.transform);
			var ren = glow.AddComponent<MeshRenderer>();
			ren.material = new Material(Shader.Find("Particles/Additive"));
			ren.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
			mat = ren.material;
			go.AddComponent<col_set>().c_set = new[] { new ColSet { r = 255, g = 0, b = 0, a = 255, wait = 0, time = 0.5f } };
		});

		EngineLoop.Step(8);		// 7/30 s
		Assert.InRange(actor.transform.position.x, 0.9f, 1f);
		Assert.InRange(actor.transform.localScale.y, 1.45f, 1.5f);

		EngineLoop.Step(12);	// past 0.5 s: every step has ended on its target
		Near(new Vector3(2, 0, 0), actor.transform.position);
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), actor.transform.rotation) < 0.01f);
		Near(new Vector3(2, 2, 2), actor.transform.localScale);
		Assert.Equal(Color.red, mat.GetColor("_TintColor"));

		actor.transform.position = new Vector3(5, 0, 0);
		EngineLoop.Step(5);		// ended: the effect no longer drives the actor
		Near(new Vector3(5, 0, 0), actor.transform.position);
		Near(new Vector3(2, 2, 2), actor.transform.localScale);
	}

	[Fact]
	public void PartFollowerSticksToItsBone()
	{
		EngineLoop.Reset();
		var gs = NewGame();
		var hero = new GameObject("hero");
		var arm = new GameObject("arm");
		arm.transform.SetParent(hero.transform);
		arm.transform.localPosition = new Vector3(0.5f, 1, 0);
		var hand = new GameObject("hand");
		hand.transform.SetParent(arm.transform);
		hand.transform.localPosition = new Vector3(0, 0, 0.5f);
		gs.now_act_ply_obj = hero;
		Move move = null;

		var efe = Effect("efe_hand", go => {
			go.AddComponent<parts_stalker2>().parts_name = "hand";
			move = go.AddComponent<Move>();
		});

		EngineLoop.Step();
		Near(new Vector3(0.5f, 1, 0.5f), efe.transform.position);
		Near(efe.transform.position, move.trigger);

		hero.transform.position = new Vector3(3, 0, 1);
		hero.transform.rotation = Quaternion.Euler(0, 90, 0);
		EngineLoop.Step();
		Near(hand.transform.position, efe.transform.position);
		Assert.True(Quaternion.Angle(hand.transform.rotation, efe.transform.rotation) < 0.01f);
		Near(hand.transform.position, move.trigger);
	}

	[Fact]
	public void StarAndShakeShakeTheCameraAndEndTheEffect()
	{
		EngineLoop.Reset();
		var gs = NewGame();
		gs.req_efe_idx = 5;
		gs.req_efe_size = 1f;
		gs.req_efe_delay = 0f;
		gs.cam_shake_set_id = -1;
		GSYS.res_unload_req_flg = 0;
		ParticleSystem ps = null;

		var efe = Effect("efe_hit", go => {
			ps = go.AddComponent<ParticleSystem>();
			go.AddComponent<star2>();
			var shk = new GameObject("shk");
			shk.transform.SetParent(go.transform);
			var s = shk.AddComponent<shake>();
			s.shake_wait = 0.1f;
			s.shake_time = 0.2f;
		});
		Assert.Equal(5, gs.cam_shake_set_id);

		EngineLoop.Step(2);
		Assert.False(gs.cam_shake_flg);
		EngineLoop.Step(3);		// 0.13 s
		Assert.True(gs.cam_shake_flg);
		EngineLoop.Step(8);		// 0.4 s: the shake window is over
		Assert.False(gs.cam_shake_flg);

		ps.Stop();				// the particles have died out
		EngineLoop.Step();
		Assert.True(efe == null);
		Assert.Equal(4, gs.req_efe_idx);
		Assert.Equal(-1, gs.cam_shake_set_id);
		Assert.Equal(1, GSYS.res_unload_req_flg);
	}

	[Fact]
	public void SndDrvPlaysBgmAndSePausesAndResumes()
	{
		EngineLoop.Reset();
		string old = EngineLoop.ResourcesPath;
		string res = ResourcesDir("snd");
		File.WriteAllBytes(Path.Combine(res, "bgm_field.ogg"), new byte[0]);
		File.WriteAllBytes(Path.Combine(res, "se_ok.wav"), new byte[0]);
		EngineLoop.ResourcesPath = res;
		try {
			// The scene as GSYS finds it: BGM on "Main Camera", SE on its child "SEObject".
			var camObj = new GameObject("Main Camera");
			Glb.Wk.base_camera = camObj;
			Glb.Wk.main_camear = camObj.AddComponent<Camera>();
			var bgm = camObj.AddComponent<AudioSource>();
			var seObj = new GameObject("SEObject");
			seObj.transform.SetParent(camObj.transform);
			var se = seObj.AddComponent<AudioSource>();

			SndDrv.init_flg = 0;
			SndDrv.pause_flg = 0;
			SndDrv.resume_no = -1;
			SndDrv.snd_init();
			var tbl = new AudioTable[3];
			tbl[1] = new AudioTable("se_ok", AudioTable.AFLG_SE);
			tbl[2] = new AudioTable("bgm_field", AudioTable.AFLG_BGM);
			SndDrv.snd_table_set(tbl, 0, 0, 0);
			SndDrv.snd_table_trans();
			for (int i = 0; i < 5; i++) SndDrv.snd_drv_ctrl();	// the hold-off after init

			SndDrv.bgm_req(2);
			Assert.True(bgm.isPlaying);
			Assert.Equal("bgm_field", bgm.clip.name);
			Assert.True(bgm.loop);
			SndDrv.se_req(1, AudioTable.CH_SE);
			Assert.Equal("se_ok", Assert.Single(se.oneShots).name);

			// Pause as on focus loss, then resume as on focus gain.
			SndDrv.snd_drv_pause(1);
			SndDrv.se_stop(-1);
			Assert.False(bgm.isPlaying);
			SndDrv.se_req(1, AudioTable.CH_SE);
			Assert.Single(se.oneShots);
			SndDrv.snd_drv_pause(0);
			SndDrv.snd_resume(GSYS.back_bgm, 2);
			SndDrv.snd_drv_ctrl();
			Assert.False(bgm.isPlaying);
			SndDrv.snd_drv_ctrl();
			Assert.True(bgm.isPlaying);
			Assert.Equal("bgm_field", bgm.clip.name);
		} finally {
			EngineLoop.ResourcesPath = old;
		}
	}

	[Fact]
	public void SysFileReadsADataFile()
	{
		EngineLoop.Reset();
		string old = EngineLoop.ResourcesPath;
		string res = ResourcesDir("file");
		byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8 };
		File.WriteAllBytes(Path.Combine(res, "map01.bytes"), data);
		EngineLoop.ResourcesPath = res;
		GSYS.assetBundleResources = null;
		try {
			byte[] buf = new byte[16];
			Assert.Equal(12, sysFile.fread("map01.bin", buf, 4, 8));
			Assert.Equal(data, buf[4..12]);
			Assert.Equal(data, sysFile.fread("map01"));
			Assert.Null(sysFile.fread("map99"));
		} finally {
			EngineLoop.ResourcesPath = old;
		}
	}

	// A method of the game that only the game's own code calls (the battle, the frame's sound hand-over ...).
	static object Call(object game, string method, params object[] args)
	{
		return game.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(game, args);
	}

	[Fact]
	public void GamesEffectRequestMovesTheCameraAndTheActorThenEnds()
	{
		EngineLoop.Reset();
		var gs = NewGame();
		var app = gs.gameLibWork;
		// In battle: battler 0 acts (first in the action queue), its model in slot scr_hensu[269].
		app.btl_ply_max = 1;
		app.btl_chr_max = 2;
		app.btl_act_que_tbl[0] = 0;
		app.scr_hensu[269] = 0;
		var hero = new GameObject("hero");
		GSYS.cobj_data_obj[0] = hero;
		// Effect prefab 19 as its asset holds it: particles whose end ends it (star2), a camera that it flies
		// (cam_set) and a move of the actor (chr_mov).
		var prefab = (GameObject)Resources.Load(RENTALIN.TEXT.no2209 + 19);
		prefab.AddComponent<ParticleSystem>();
		prefab.AddComponent<star2>();
		prefab.AddComponent<Camera>();
		var cs = prefab.AddComponent<cam_set>();
		cs.now_cam_obj = prefab;
		cs.c_dat = new[] { new CamData { PosMode = "pos", camPosY = 2, camPosZ = -5, LookMode = "pos", camFov = 40, moveTime = 0.5f } };
		prefab.AddComponent<chr_mov>().mv_dat = new[] { new MoveData { x = 2, time = 0.5f } };

		// The game's request: effect 19 on battler 0, after 6 frames (0.2 s).
		int handle = (int)Call(gs, "effect_request", 19, 0, 0, 0, 1, 6, 1f, hero.transform.position, hero.transform.position);
		Assert.True(handle > 0);
		Assert.Equal(1, gs.req_efe_idx);
		EngineLoop.Step(5);
		Near(Vector3.zero, hero.transform.position);
		EngineLoop.Step(25);	// 1 s: both steps are over; the game's battle camera (_cam, field_of_view) is where the table says
		Near(new Vector3(0, 2, -5), gs._cam);
		Assert.Equal(40f, gs.field_of_view, 3);
		Near(new Vector3(2, 0, 0), hero.transform.position);

		GameObject efe = GameObject.Find(prefab.name + "(Clone)");
		efe.GetComponent<ParticleSystem>().Stop();
		EngineLoop.Step();
		Assert.True(efe == null);
		Assert.Equal(0, gs.req_efe_idx);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void GamesSoundRequestsPlayOnTheScenesAudioSources()
	{
		string res = ResourcesDir("gamesnd");
		File.WriteAllBytes(Path.Combine(res, "se025.wav"), new byte[0]);
		File.WriteAllBytes(Path.Combine(res, "bgm01.ogg"), new byte[0]);
		string old = EngineLoop.ResourcesPath;
		SndDrv.init_flg = 0;	// the driver as at the program's start
		SndDrv.pause_flg = 0;
		SndDrv.resume_no = -1;
		SndDrv.snd_req_wait = 0;
		try {
			EngineLoop.ResourcesPath = res;
			FieldTests.GameScene();	// GSYS.Start: snd_init finds the scene's sources; the game's sound table is set and read
			GameObject cam = GameObject.Find("Main Camera");
			var bgm = cam.GetComponent<AudioSource>();
			var se = cam.transform.Find("SEObject").GetComponent<AudioSource>();
			gameSystem gs = Glb.Wk.game_system;
			for (int i = 0; i < 5; i++) SndDrv.snd_drv_ctrl();	// game_exec's tick, over the hold-off after init

			// The decide sound (25) on channel 1, handed to the driver at the next paint.
			gs.snd_req_sub(gs.gameLibWork, 25, 1);
			Call(gs, "snd_req_ctrl", gs.gameLibWork);
			Assert.Equal("se025", Assert.Single(se.oneShots).name);

			// Music 1, once the sound table names it.
			SndDrv.snd_table_set(new[] { new AudioTable("bgm01", AudioTable.AFLG_BGM) }, 1, 0, 0);
			Call(gs, "bgm_req", gs.gameLibWork, 1, 0, 0, 1);
			Assert.True(bgm.isPlaying);
			Assert.Equal("bgm01", bgm.clip.name);
		} finally {
			EngineLoop.ResourcesPath = old;
		}
	}

	[Fact]
	public void GamesFileReadGoesThroughSysFileToResources()
	{
		EngineLoop.Reset();
		string old = EngineLoop.ResourcesPath;
		string res = ResourcesDir("gamefile");
		File.WriteAllBytes(Path.Combine(res, "map01.bytes"), new byte[] { 1, 2, 3, 4, 5 });
		EngineLoop.ResourcesPath = res;
		GSYS.assetBundleResources = null;
		try {
			// gameSystem.file_read as map_data_read asks for a map file: name, buffer, offset, limit, mode.
			var buf = new sbyte[8];
			Assert.Equal(5, (int)Call(new gameSystem(), "file_read", "map01.bin", buf, 2, 8, 0));
			Assert.Equal(new sbyte[] { 0, 0, 1, 2, 3, 4, 5, 0 }, buf);
		} finally {
			EngineLoop.ResourcesPath = old;
		}
	}
}
