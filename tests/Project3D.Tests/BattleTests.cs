// Battles from the program's start: a new game, the opening message tapped away, the player walked into map 0's
// symbol (at (6, 6) or (6, 1) of its enemy file: field (6, 1) or (6, 6)), right of where a new game starts and down or up by the wall; the battle's command buttons and enemy picker tapped where the HUD registers their keys.
using UnityEngine;
using Xunit;

public class BattleTests
{
	static readonly Vector2 Attack = new Vector2(878, 332), Enemy = new Vector2(891, 297), Escape = new Vector2(25, 490);
	static readonly Vector2 Yes = new Vector2(318, 376), No = new Vector2(632, 376);

	static void Tap(Vector2 p) => Play.Tap(p.x, p.y);

	// Taps the new game's opening message away while it shows (no map read after a battle runs it), then walks right to the wall and up or down toward
	// the symbol until it is touched and the battle waits for a command.
	static gameSystem.GameLib Encounter(gameSystem.GameLib app)
	{
		Play.StepUntil(() => Glb.Wk.game_system.Scr_lock_chk(app));
		for (int i = 0; i < 20 && Glb.Wk.game_system.Scr_lock_chk(app); i++)
		{
			EngineLoop.Step(10);
			Tap(new Vector2(480, 320));
		}
		if (Project3D.FieldManager.Player.X < 6f) Play.Key(KeyCode.RightArrow, 45);
		Project3D.FieldObject Symbol() => System.Linq.Enumerable.FirstOrDefault(Project3D.FieldManager.Objects, o => o.Key >= 5000);
		Assert.True(Play.StepUntil(() => Symbol() != null));
		for (int f = 0; f < 10 && !app.battle_flg; f++) Play.Key(Symbol().Z < Project3D.FieldManager.Player.Z ? KeyCode.DownArrow : KeyCode.UpArrow, 35);
		Assert.True(Play.StepUntil(() => app.battle_flg && app.btl_pha == 2), $"{Project3D.FieldManager.Player.X} {Project3D.FieldManager.Player.Z} {Host.Phase} {app.battle_flg} " + string.Join(";", System.Linq.Enumerable.Select(Project3D.FieldManager.Objects, o => o.Key + ":" + o.X + "," + o.Z + ":" + o.gameObject.activeSelf)));
		return app;
	}

	static bool BackInField(gameSystem.GameLib app) =>
		Play.StepUntil(() => Host.Phase == gameSystem.KEY_DIR_SC_DN && Glb.Wk.game_system.coroutine_pha == 0 && !app.battle_flg, 200);

	// Attack and the enemy are tapped on each of the party's turns until the battle ends.
	static void Fight(gameSystem.GameLib app)
	{
		for (int turn = 0; turn < 20 && app.battle_flg; turn++)
		{
			Tap(Attack);
			Tap(Enemy);
			Play.StepUntil(() => !app.battle_flg || app.btl_pha == 2, 200);
		}
	}

	// The damage a battler took shows on the screen (the battle camera's view of the battler hit) within a few frames.
	static bool NumberShown(int dam) =>
		Play.StepUntil(() => System.Linq.Enumerable.Any(Host.TextsAt(), t => t.text == dam.ToString() && t.x >= 0 && t.x < 960 && t.y >= 0 && t.y < 640), 5);

	[Fact]
	public void AttackLowersTheEnemysHpTheEnemyStrikesBackAndTheWinReturnsToTheField()
	{
		var app = Encounter(Play.NewGame());
		float x = Project3D.FieldManager.Player.X;
		Assert.Equal(new[] { 40, 30 }, new[] { app.btl_chr_hp[0], app.btl_chr_hp[1] });
		Tap(Attack);
		Assert.Equal(7, app.btl_pha);
		Tap(Enemy);
		Assert.True(Play.StepUntil(() => app.btl_chr_hp[1] < 30));
		Assert.True(NumberShown(30 - app.btl_chr_hp[1]));
		Assert.True(Play.StepUntil(() => app.btl_chr_hp[0] < 40, 100));
		Assert.True(NumberShown(40 - app.btl_chr_hp[0]));
		Fight(app);
		Assert.True(BackInField(app));
		Assert.Equal(0, app.btl_chr_hp[1]);
		Assert.True(app.btl_chr_hp[0] > 0);
		Assert.Equal(app.btl_chr_hp[0], app.scr_hensu[394]);
		Assert.Equal(x, Project3D.FieldManager.Player.X, 1);
		EngineLoop.Step(30);
		Play.Menu(app);											// the monster book (the system menu's second button) lists the one fought
		Play.Icon(8);
		Play.Tap(445, 640 - 184);
		EngineLoop.Step(5);
		Assert.Equal((3, "1"), (Host.Texts().Count, Host.Texts()[2]));
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void EscapeAnsweredNoGoesBackToTheCommandsAndYesLeavesForTheField()
	{
		var app = Encounter(Play.NewGame());
		Tap(Escape);
		Assert.Equal(gameSystem.KEY_DIR_MOVE, app.btl_pha);
		Tap(No);
		Assert.Equal(2, app.btl_pha);
		Assert.True(app.battle_flg);
		Tap(Escape);
		Tap(Yes);
		Assert.True(BackInField(app));
		Assert.Equal(1, app.scr_hensu[1106]);
		Assert.Equal(40, app.scr_hensu[394]);
		Assert.Empty(EngineLoop.Errors);
	}

	// The party keeps its HP from battle to battle; the battle it falls in ends and the field comes back. After a battle the
	// map read puts the symbol back on its place away from the player (emy_pos_get), where the player touches it again.
	[Fact]
	public void AWipedOutPartyEndsTheBattle()
	{
		var app = Play.NewGame();
		for (int battle = 0; battle < 4 && app.scr_hensu[394] > 0; battle++)
		{
			Encounter(app);
			Fight(app);
			Assert.True(BackInField(app));
		}
		Assert.Equal(0, app.scr_hensu[394]);
		Assert.True(app.btl_chr_hp[1] > 0);
		Assert.Empty(EngineLoop.Errors);
	}
}
