using UnityEngine;
using Xunit;

public class DeviceTests
{
	// Off Android there is no Java side: the EULA bridge can't be made, and without it the check
	// answers "not accepted" whatever is asked of it.
	[Fact]
	public void EulaCheckOffAndroidDoesNotPass()
	{
		EngineLoop.Reset();
		var eula = new GameObject("Eula").AddComponent<priritecEulaUnity>();

		Assert.ThrowsAny<System.Exception>(() => eula.eulaInit());
		eula.eulaCheckOK();

		Assert.False(eula.eulaCheck());
		Assert.Equal("", eula.eulaVer());
	}

	// The game's own start makes its EULA bridge (GSYS.eulaInit): off Android there is none, so the
	// check stays "not accepted" and accepting does nothing.
	[Fact]
	public void EulaStaysUnacceptedAfterTheGamesStart()
	{
		FieldTests.GameScene();
		GSYS.eulaCheckOK();

		Assert.False(GSYS.eulaCheck());
		Assert.Equal("", GSYS.eulaVer());
	}
}
