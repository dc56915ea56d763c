// The shops as a player reaches them from the program's start: the field shop through map 0's shopkeeper, the points shop on
// the field menu's icon 11 (refused on this unverified install: MenuTests) and its gacha behind a paid store, which a test alone sets
// (Binding.paid).
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static int Points(gameSystem.GameLib app) => (app.kakin_hensu[0] & 0xffff) + app.kakin_hensu[1] * 0x10000;

	// Button i of the points shop's rows (kakin_button_draw: 160 x 120 from x 60 + 170 i, y 200), yes / no of its questions
	// (sel_window_draw at 146, 140: keys 14 and 15), each tapped twice (the first picks it).
	static void Button(int i) { for (int t = 0; t < 2; t++) { Play.Tap(140 + 170 * i, 640 - 260); EngineLoop.Step(6); } }
	static void Answer(int i) { for (int t = 0; t < 2; t++) { Play.Tap(318 + 314 * i, 640 - 204); EngineLoop.Step(6); } }

	static int Gold(gameSystem.GameLib app) => app.scr_hensu[308];
	static int Held(gameSystem.GameLib app) => app.scr_hensu[4932 + 2];		// item 2 (shop_tbl row 1): ITEM_NUM_HENSU + item

	// A tap on the field's place (x, 0, z), where the camera shows it.
	static void Tap(float x, float z)
	{
		Vector3 at = Project3D.FieldManager.Camera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(x, 0f, z));
		Play.Tap(at.x, at.y);
	}

	// One tap on what is already chosen (the first answer, the first row) confirms it.
	static void Once(float x, float y) { Play.Tap(x, y); EngineLoop.Step(6); }
	static void Ask(int i) => Once(318 + 314 * i, 640 - 204);		// the shop's question: buy 0, sell 1 (as Answer)
	static void Row() => Once(282, 640 - 242);						// row 0 of item_list_draw2 (94, 206, 376 x 72)
	static void SoftKey() => Once(30, 60);							// the cockpit's soft key (menu_ckpt_item_draw: key 8, back)

	// The player walks to map 0's shopkeeper (character 3 at cell 5, 1 of its script) and talks; its message sets
	// %H(301,1) and the shop asks buy or sell. The opening gave 15 gold: one item at 10, then a refusal whose dialog (the item's
	// name) shows and closes; back to the question, the item sold; then the same by keys, and the player walks again.
	[Fact]
	public void ShopkeeperOpensTheShopToBuyAndSell()
	{
		var app = Play.Field();
		Play.Key(KeyCode.RightArrow, 21);						// to cell (5, 1), row 1 is z 6 on the field: right, up, and facing it
		Play.Key(KeyCode.UpArrow, 21);
		Play.Key(KeyCode.RightArrow, 5);
		Play.Key(KeyCode.Return);								// the first key after a touch only wakes the keys
		Play.Key(KeyCode.Return);
		Assert.True(Play.StepUntil(() => app.scr_hensu[301] == 1, 60));	// its message sets it as it begins; the page, once written, closes on a tap
		EngineLoop.Step(10);
		Once(480, 320);
		Assert.Equal(1, app.selItm);
		Assert.Equal(new[] { "menu_sel_ans_str_tbl4_0  menu_sel_ans_str_tbl4_1" }, Host.Texts());	// buy or sell
		Ask(0);
		Row();
		Ask(0);
		Assert.Equal((5, 1), (Gold(app), Held(app)));
		Ask(0);
		Row();
		Assert.Equal(new[] { nameof(RENTALIN.TEXT.no2336) }, Host.Texts());
		Once(480, 320);
		Assert.Equal(0, app.dialogFlg);
		SoftKey();
		Ask(1);
		Row();
		Ask(0);
		Assert.Equal((15, 0), (Gold(app), Held(app)));

		// By keys (the first only wakes them): Down picks sell, whose list the menu key leaves; Up picks buy, Down on the
		// item's question no, which buys nothing; the menu key leaves each screen, the shop last.
		Play.Key(KeyCode.Return);
		Play.Key(KeyCode.DownArrow);
		Assert.Equal((1, 1), (app.selItm, app.selAsk));
		Play.Key(KeyCode.Return);
		Assert.Equal((2, 1), (app.selItm, app.selOpt));
		Play.Key(KeyCode.Menu);
		Assert.Equal(1, app.selItm);
		Play.Key(KeyCode.UpArrow);
		Play.Key(KeyCode.Return);
		Assert.Equal((2, 0), (app.selItm, app.selOpt));
		Play.Key(KeyCode.Return);
		Play.Key(KeyCode.DownArrow);
		Assert.Equal((3, 1), (app.selItm, app.selAsk));
		Play.Key(KeyCode.Return);
		Assert.Equal((2, 15, 0), (app.selItm, Gold(app), Held(app)));
		Play.Key(KeyCode.Menu);
		Assert.Equal(1, app.selItm);
		Play.Key(KeyCode.Menu);
		Assert.Equal(0, app.scr_hensu[301]);
		var at = Project3D.FieldManager.Player.transform.position;
		Tap(2f, 4f);											// where a new game starts
		Assert.True(Play.StepUntil(() => Project3D.FieldManager.Player.transform.position != at, 120));
		Assert.Empty(EngineLoop.Errors);
	}

	// A paid store: the first visit's notice leads to the save screen (menu key back), group 2 buys points through the
	// store, group 4 opens the web view, group 1's eleven draw takes them and shows its eleven results through Gatya.Object (the box's items by their weights).
	[Fact]
	public void PaidPointsBuyAnElevenDrawShownThroughGatyaObject()
	{
		Binding.paid = 1500;
		try
		{
			var app = Play.FieldMenu();
			Play.Icon(11);
			Assert.Equal(1, app.kakin_shop_flg);
			EngineLoop.Step(5);
			Play.Tap(480, 320);
			EngineLoop.Step(6);
			Play.Key(KeyCode.Menu);
			EngineLoop.Step(6);
			Button(2);
			Answer(0);
			Assert.True(Play.StepUntil(() => Points(app) == 1500));
			Button(4);											// the web view (pack_name its bundle), shut on the menu key
			var web = EngineLoop.AllComponents.OfType<WebViewObject>().Single();
			Assert.True(web.Visibility);
			Assert.Equal(nameof(RENTALIN.TEXT.no891), web.Url);
			Assert.Equal(Glb.Wk.game_system.pack_name, web.BundleName);
			Play.Key(KeyCode.Menu);
			Assert.False(web.Visibility);
			Button(4);											// opened again: the shut one is gone
			Assert.True(EngineLoop.AllComponents.OfType<WebViewObject>().Single().Visibility);
			Play.Key(KeyCode.Menu);
			Button(1);
			Button(1);
			Answer(1);
			var draw = EngineLoop.AllComponents.OfType<Gatya.Object>().Single();
			var drawn = draw.GetList().Select(i => (int)i.ItemID).ToList();	// the box's eleven: item 2 eight times, item 3 three
			Assert.Equal((8, 3, 11), (drawn.Count(i => i == (0x1000 | 2)), drawn.Count(i => i == (0x1000 | 3)), drawn.Count));
			Assert.True(Play.StepUntil(() => draw.endFlag, 900));	// the opening effect 266, then each result's (267 + rarity) while the 10 slots last
			Assert.Equal(266, app.draw_2d_req_efe_tbl[0][0]);
			Assert.All(app.draw_2d_req_efe_tbl.Skip(1), e => Assert.InRange(e[0], 267, 272));
			Assert.Equal(0, Points(app));
			Assert.Empty(EngineLoop.Errors);
		}
		finally
		{
			Binding.paid = 0;
		}
	}
}
