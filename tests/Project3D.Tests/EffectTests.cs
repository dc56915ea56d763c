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

	// A method of the game that only the game's own code calls (the battle, the frame's sound hand-over ...).
	static object Call(object game, string method, params object[] args)
	{
		return game.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(game, args);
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

}
