// The engine stand-in keeps one scene and one clock for the process, as the engine does: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: FreshDevice]

// Every test starts on a device of its own: a fresh persistent data folder, so no save of a host run or of another
// test is found at the start.
public class FreshDevice : Xunit.Sdk.BeforeAfterTestAttribute
{
	public override void Before(System.Reflection.MethodInfo test) =>
		UnityEngine.EngineLoop.PersistentDataPath = System.IO.Directory.CreateTempSubdirectory("Project3D").FullName;
}
