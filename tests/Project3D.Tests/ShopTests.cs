// The shops as a player reaches them from the program's start: the points shop on the field menu's icon 11 (refused
// on this unverified install) and its gacha behind a paid store, which a test alone sets (Binding.paid).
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

	[Fact]
	public void PointsShopIsRefusedOnAnUnverifiedInstall()
	{
		var app = Play.FieldMenu();
		Play.Icon(11);
		Assert.Equal(0, app.kakin_shop_flg);
		Assert.Empty(EngineLoop.Errors);
	}

	// A paid store: the first visit's notice leads to the save screen (menu key back), group 2 buys points through the
	// store, group 4 opens the web view, group 1's eleven draw takes them and shows its eleven results through Gatya.Object (the one box's item 2).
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
			Button(1);
			Button(1);
			Answer(1);
			var draw = EngineLoop.AllComponents.OfType<Gatya.Object>().Single();
			Assert.Equal(Enumerable.Repeat(0x1000 | 2, 11), draw.GetList().Select(i => (int)i.ItemID));
			Assert.Equal(0, Points(app));
			Assert.Empty(EngineLoop.Errors);
		}
		finally
		{
			Binding.paid = 0;
		}
	}
}
