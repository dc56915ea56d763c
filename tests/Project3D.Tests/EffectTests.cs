// Effects and sound as the program asks for them, from its start (Host.BuildScene, then the game's own requests):
// an effect prefab is built on its blank placeholder from the shipped description (Effect/EffectPrefab,
// uGUI.PrefabParts.Effect), plays and ends itself (star or star2, once its particles' time has run out).
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectTests
{
	static Component[] Effects() => EngineLoop.AllComponents.Where(c => c is star || c is star2).ToArray();

	// The new game's opening message puts a 2D picture (%c no723: effect 4 at the screen's centre) on its first pass: the
	// effect plays once on the 2D layer and ends.
	[Fact]
	public void TheOpeningMessagesPictureEffectPlaysOnceAndEnds()
	{
		Play.NewGame();
		Assert.True(Play.StepUntil(() => Effects().Length > 0));
		Component efe = Assert.Single(Effects());
		Assert.Equal("no22094(Clone)", efe.gameObject.name);
		Assert.Equal(480f, efe.transform.position.x);
		Assert.True(efe.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(Play.StepUntil(() => Effects().Length == 0));
		EngineLoop.Step(30);
		Assert.Empty(Effects());
		Assert.Empty(EngineLoop.Errors);
	}

	// The field's music (map 0's %M, music 0) stops while the app is out of focus and plays again once it is back.
	[Fact]
	public void TheMusicPausesWithTheFocusAndResumes()
	{
		Play.NewGame();
		AudioSource bgm = GameObject.Find("Main Camera").GetComponent<AudioSource>();
		Assert.True(Play.StepUntil(() => bgm.isPlaying));
		Assert.Equal("bgm000", bgm.clip.name);

		EngineLoop.SendApplicationFocus(false);
		EngineLoop.Step(5);
		Assert.False(bgm.isPlaying);
		EngineLoop.SendApplicationFocus(true);
		Assert.True(Play.StepUntil(() => bgm.isPlaying));
		Assert.Equal("bgm000", bgm.clip.name);
		Assert.Empty(EngineLoop.Errors);
	}
}
