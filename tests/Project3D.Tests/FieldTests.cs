// Jobs of the 3D field (namespace Project3D) through its own classes, joined as the game joins them: the field is
// started (FieldManager.Init, SetMapObject, SetCamera, TransistMap), objects are made with the CreateObject calls of
// gameSystem.gchr_model_make, the player is moved by the game's input calls (InputMove, OnActionButton,
// OnJumpButton), and FieldManager.OnUpdate runs once a frame as GSYS.Update does. Map: Resources/3D/Map/field00.
using System;
using Project3D;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class FieldTests
{
	// GSYS.Update ends each frame with FieldManager.OnUpdate().
	class FieldTicker : MonoBehaviour
	{
		void Update()
		{
			FieldManager.OnUpdate();
		}
	}

	// Stick angles of FieldManager.InputMove (the camera looks along +z): 0 is +z, 90 is +x, 270 is -x.
	const float Right = 90f, Left = 270f, Up = 0f;

	// Map rows as the game gives them (FieldManager.YtoZ turns a row into z).
	static float Row(float z)
	{
		return FieldManager.YtoZ(z);
	}

	static gameSystem.GameLib StartField()
	{
		EngineLoop.Reset();
		Glb.Wk.game_system = new gameSystem();
		var app = Glb.Wk.game_system.gameLibWork;
		// The gimmick switches of this map (script variables 140..169, FieldManager.CheckGimmick).
		app.scr_hensu[(int)MapGimmickID.Ladders] = 1;
		app.scr_hensu[(int)MapGimmickID.RollingRock] = 1;
		app.scr_hensu[(int)MapGimmickID.Pendulum] = 1;
		app.scr_hensu[(int)MapGimmickID.HoldObject] = 1;

		var camera = new GameObject("Main Camera", typeof(Camera), typeof(VignetteAndChromaticAberration));
		new GameObject("GSYS").AddComponent<FieldTicker>();
		FieldManager.Init();
		FieldManager.SetMapObject();
		FieldManager.SetCamera(camera);
		FieldManager.TransistMap(0, 0f, 0f, 0f);
		EngineLoop.Step();
		return app;
	}

	// gchr_model_make, char_type 0: the player, then PlayerSet and the camera on it.
	static PlayerObject CreatePlayer(int x, int z, float dir)
	{
		var obj = FieldManager.CreateObject(0, 0, (int)ObjectID.Player, x, 9999f, Row(z), dir, 1, 1, 0f, 100, 0, (int)ShadowType.Default, 0);
		FieldManager.PlayerSet((PlayerObject)obj);
		FieldManager.SetCameraTarget(0, 0f);
		FieldManager.CameraJmpTarget();
		return (PlayerObject)obj;
	}

	// gchr_model_make for a field gimmick (char_type 5): the CreateObject call with its MapGimmickID.
	static FieldObject CreateGimmick(int key, ObjectID obj, MapGimmickID gim, int x, int z, float dir, Vector3 size, Vector3 scale, bool physics, params float[] prop)
	{
		return FieldManager.CreateObject(key, 0, obj, gim, new Vector3(x, 9999f, Row(z)), dir, size, scale, 0f, -1, physics, (int)ShadowType.NoShadow, 0, prop);
	}

	// The game's entry of a field character (what the map's character table gives): alive, of that type. No
	// message is shown (scr_msg_idx -1, as after the map's scripts are read).
	static void GameCharacter(gameSystem.GameLib app, int key, int charType)
	{
		app.eveChrCnt = Math.Max(app.eveChrCnt, key + 1);
		app.gchr_flg[key] |= 1;
		app.gchr_char_type[key] = (sbyte)charType;
		app.scr_msg_idx = -1;
	}

	[Fact]
	public void PlayerWalksAndStopsAtWall()
	{
		StartField();
		var player = CreatePlayer(1, 1, Right);

		FieldManager.InputMove(Right);
		EngineLoop.Step(30);
		Assert.InRange(player.X, 3.5f, 5f);
		EngineLoop.Step(50);

		// The wall between the areas is the column x = 7 (face at 6.5); the player's half width is 0.26.
		Assert.InRange(player.X, 6.2f, 6.25f);
		Assert.InRange(player.Y, -0.01f, 0.01f);
		Assert.InRange(player.Z, 0.99f, 1.01f);
		Assert.True(player.isGround);
		var cell = FieldManager.PlayerCellPos;
		Assert.Equal(6, cell.x);
		Assert.Equal(1, (int)Row(cell.z));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void PlayerJumpsOntoStepAndLands()
	{
		StartField();
		var player = CreatePlayer(1, 6, Right);

		FieldManager.InputMove(Right);
		EngineLoop.Step(2);
		FieldManager.OnJumpButton();
		EngineLoop.Step(3);
		Assert.True(FieldManager.PlayerJumpFlag);
		Assert.False(player.isGround);
		FieldManager.InputMoveClear();
		float top = 0f;
		for (int i = 0; i < 30; i++)
		{
			EngineLoop.Step();
			top = Math.Max(top, player.Y);
		}

		// The step at (3, 6) is one block high; the arc rises above it and lands on its top.
		Assert.False(FieldManager.PlayerJumpFlag);
		Assert.True(player.isGround);
		Assert.True(top > 1.01f);
		Assert.InRange(player.Y, 0.99f, 1.01f);
		Assert.InRange(player.X, 2.9f, 3.1f);
		Assert.InRange(player.Z, 5.99f, 6.01f);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void PlayerClimbsLadder()
	{
		StartField();
		var player = CreatePlayer(4, 4, Right);
		// gchr_model_make image 85: a ladder of the wall's height (half size y 1) against the wall x = 7, facing -x.
		CreateGimmick(10, ObjectID.Ladders, MapGimmickID.Ladders, 6, 4, 270f, new Vector3(0.5f, 1f, 0.15f), new Vector3(1f, 2f, 1f), false, 0f);

		FieldManager.InputMove(Right);
		EngineLoop.Step(30);
		// The ladder stands in the way.
		Assert.InRange(player.X, 5.9f, 6f);
		FieldManager.InputMoveClear();
		EngineLoop.Step();
		FieldManager.OnActionButton();
		EngineLoop.Step(15);
		Assert.True(FieldManager.PlayerLaddersFlag);

		FieldManager.InputMove(Right);
		bool climbed = false;
		for (int i = 0; i < 60 && !(climbed && player.MoveMode == MoveMode.Ground); i++)
		{
			EngineLoop.Step();
			if (FieldManager.PlayerLaddersFlag) Assert.InRange(player.X, 5.6f, 5.7f);
			climbed |= player.Y > 1.2f;
		}
		FieldManager.InputMoveClear();
		EngineLoop.Step(5);

		// On top of the wall (two blocks high).
		Assert.Equal(MoveMode.Ground, player.MoveMode);
		Assert.InRange(player.Y, 1.99f, 2.01f);
		Assert.InRange(player.X, 6.6f, 7.4f);
		Assert.True(player.isGround);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void PlayerLiftsAndPutsDownBlock()
	{
		StartField();
		var player = CreatePlayer(3, 3, Left);
		// gchr_model_make image 91: a block to lift (gravity on).
		var block = CreateGimmick(11, ObjectID.HoldObject, MapGimmickID.HoldObject, 1, 3, 0f, new Vector3(0.5f, 0.5f, 0.5f), Vector3.one, true, 0f);

		FieldManager.InputMove(Left);
		EngineLoop.Step(20);
		// The block stands in the way.
		Assert.InRange(player.X, 1.7f, 1.75f);
		FieldManager.InputMoveClear();
		EngineLoop.Step();
		FieldManager.OnActionButton();
		EngineLoop.Step(30);

		Assert.Equal(11, FieldManager.PlayerLiftID);
		Assert.Equal(MoveMode.Hold, player.MoveMode);
		Assert.Same(player.transform, block.transform.parent);
		Assert.InRange(block.transform.position.y, 0.99f, 1.01f);

		// Carry it a little along +z and put it down in the cell ahead.
		FieldManager.InputMove(Up);
		EngineLoop.Step(3);
		FieldManager.InputMoveClear();
		EngineLoop.Step();
		FieldManager.OnActionButton();
		EngineLoop.Step(40);

		Assert.Equal(-1, FieldManager.PlayerLiftID);
		Assert.Equal(MoveMode.Ground, player.MoveMode);
		Assert.Same(FieldManager.Transform, block.transform.parent);
		Assert.InRange(block.X, 1.99f, 2.01f);
		Assert.InRange(block.Y, -0.01f, 0.01f);
		Assert.InRange(block.Z, 3.99f, 4.01f);
		Assert.True(block.isGround);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void RollingRockRollsBouncesAndIsHandedToGame()
	{
		var app = StartField();
		GameCharacter(app, 12, 5);
		// gchr_model_make image 77: a rock rolling along +z (0.05 a step) between the blocks at z = 0 and z = 7.
		var rock = CreateGimmick(12, ObjectID.RollingRock, MapGimmickID.RollingRock, 10, 2, 0f, new Vector3(0.3f, 0.5f, 0.3f), Vector3.one, true, 0.05f, 180f);
		var player = CreatePlayer(10, 4, Right);
		float start = rock.Z, max = rock.Z;
		bool touched = false;
		for (int i = 0; i < 150; i++)
		{
			EngineLoop.Step();
			max = Math.Max(max, rock.Z);
			// The game's event check holds the number of the character it is asked about (scr_hensu[10]).
			touched |= app.scr_hensu[10] == 12;
		}

		Assert.True(max > start + 3.5f);
		// It turned at the block (face at 6.5, rock half size 0.3) and rolls back.
		Assert.InRange(max, 6.1f, 6.2f);
		Assert.True(rock.Z < max - 0.5f);
		Assert.True(rock.Velocity.z < 0f);
		Assert.InRange(rock.Y, -0.01f, 0.01f);
		// On its way it went through the player: the touch is handed to the game (whose event pushes the player).
		Assert.True(touched);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void PendulumSwingsAndKnocksPlayerBack()
	{
		StartField();
		// gchr_model_make image 81: a pendulum swinging along x.
		var pendulum = CreateGimmick(13, ObjectID.Pendulum, MapGimmickID.Pendulum, 3, 3, 0f, new Vector3(0.5f, 1.8f, 0.15f), Vector3.one, false, 0f);
		var player = CreatePlayer(5, 3, Left);
		float x0 = player.X;
		float swingMin = float.MaxValue, swingMax = float.MinValue;
		bool knocked = false;
		for (int i = 0; i < 20; i++)
		{
			EngineLoop.Step();
			swingMin = Math.Min(swingMin, pendulum.Box.pos.x);
			swingMax = Math.Max(swingMax, pendulum.Box.pos.x);
			knocked |= player.MoveFlag;
		}

		Assert.True(swingMax - swingMin > 0.3f);
		Assert.True(knocked);
		// Pushed away from the pendulum (+x) and turned to face it.
		Assert.True(player.X > x0 + 0.5f);
		Assert.True(player.forward.x < -0.9f);
		EngineLoop.Step(60);
		Assert.False(player.MoveFlag);
		// The wall (face 6.5) stopped the push.
		Assert.True(player.X <= 6.25f);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void TouchEventHandsItsNumberToGame()
	{
		var app = StartField();
		var player = CreatePlayer(2, 1, Up);
		// gchr_model_make char_type 4: an event that starts on touch, at (2, 3).
		GameCharacter(app, 21, 4);
		FieldManager.CreateObject(21, 0, (int)ObjectID.CollisionEvent, 2f, 9999f, Row(3), 0f, 1, 1, 0f, 100, -1, (int)ShadowType.NoShadow, 0);
		EngineLoop.Step(5);
		// Not touched yet: the game was not asked.
		Assert.Equal(0, app.scr_hensu[10]);

		FieldManager.InputMove(Up);
		EngineLoop.Step(15);
		FieldManager.InputMoveClear();
		EngineLoop.Step();
		// The event does not stand in the way: the player is on it, and the game's event check was asked about
		// character 21 (scr_hensu[10], gameSystem.gctrl_Scr_event_go_chk_sub).
		Assert.InRange(player.Z, 2.3f, 3.5f);
		Assert.Equal(21, app.scr_hensu[10]);
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void AreaChangeMovesPlayerIntoNextArea()
	{
		StartField();
		var player = CreatePlayer(1, 1, Right);
		var here = FieldManager.CreateObject(30, 1, (int)ObjectID.TalkEvent, 3f, 9999f, Row(3), 0f, 1, 1, 0f, 100, 1, (int)ShadowType.Default, 0);
		var there = FieldManager.CreateObject(31, 1, (int)ObjectID.TalkEvent, 11f, 9999f, Row(3), 0f, 1, 1, 0f, 100, 1, (int)ShadowType.Default, 0);
		EngineLoop.Step();
		Assert.Equal(0, FieldManager.AreaID);
		Assert.True(here.gameObject.activeSelf);
		Assert.False(there.gameObject.activeSelf);

		// gameSystem.26: the player goes to (9, row 2) of the same map, facing +x.
		FieldManager.TransistArea(new Vector3(9f, 0f, Row(2)), 90f);
		FieldManager.CameraJmpTarget();
		EngineLoop.Step();

		Assert.Equal(1, FieldManager.AreaID);
		Assert.Equal(1, FieldManager.MapObject.AreaID);
		Assert.StartsWith("field00_1", FieldManager.MapObject.Model.name);
		Assert.InRange(player.X, 8.99f, 9.01f);
		Assert.InRange(player.Z, 1.99f, 2.01f);
		Assert.InRange(player.Y, -0.01f, 0.01f);
		Assert.Equal(1, FieldManager.GetMapArea(FieldManager.ObjectPosGet(0)));
		Assert.False(here.gameObject.activeSelf);
		Assert.True(there.gameObject.activeSelf);
		// The camera was put on the player.
		var cam = FieldManager.GetCameraPosition();
		Assert.InRange(cam.x, 8.9f, 9.1f);

		// It walks on in the new area.
		FieldManager.InputMove(Right);
		EngineLoop.Step(10);
		Assert.True(player.X > 9.3f);
		Assert.Equal(1, FieldManager.GetMapArea(FieldManager.ObjectPosGet(0)));
		Assert.Empty(EngineLoop.Errors);
	}

	// The scene the host builds (Host.BuildScene); the first frame runs GSYS.Start.
	internal static GSYS GameScene()
	{
		GSYS gsys = Host.BuildScene();
		EngineLoop.Step();
		return gsys;
	}

	// The game's map read (gameSystem.coroutine_map_res_read) of map, place, started as GSYS.coroutine_make
	// starts it; its first frames reach the field.
	static void ReadMap(GSYS gsys, int map, int place)
	{
		gameSystem gs = Glb.Wk.game_system;
		gs.gameLibWork.scr_hensu[299] = (short)map;
		gs.gameLibWork.scr_hensu[300] = (short)place;
		gs.coroutine_pha = 1;
		gsys.StartCoroutine(gs.coroutine_map_res_read(gs.gameLibWork));
		EngineLoop.Step(3);
	}

	[Fact]
	public void FieldStartedByTheGamesMapReadIsLive()
	{
		GSYS gsys = GameScene();
		// A place other than the one loaded: the read goes to the map of the field (map 0, field00).
		ReadMap(gsys, 0, 1);

		Assert.StartsWith("field00", FieldManager.MapObject.Model.name);
		GameObject cam = GameObject.Find("Main Camera");
		Assert.Same(cam, FieldManager.Camera.gameObject);
		Assert.True(cam.GetComponent<VignetteAndChromaticAberration>().enabled);
		// A frame of the field (GSYS.Update ends with FieldManager.OnUpdate): it shows while the game's
		// camera draws in perspective and hides when it turns orthographic.
		FieldManager.OnUpdate();
		Assert.True(FieldManager.ShowFlag);
		cam.GetComponent<Camera>().orthographic = true;
		FieldManager.OnUpdate();
		Assert.False(FieldManager.ShowFlag);
	}

	[Fact]
	public void BattlePropsGoWhenTheGameReadsTheFieldAgain()
	{
		GSYS gsys = GameScene();
		ReadMap(gsys, 0, 1);
		// A battle's map props, as gameSystem.btl_3d_map_read makes them.
		FieldManager.CreateBattleMapObject(Resources.Load<MapData>("3D/Map/field00"));
		GameObject prop = GameObject.Find("prop00(Clone)");
		Assert.NotNull(prop);

		ReadMap(gsys, 0, 2);
		Assert.True(prop == null);
	}
}
