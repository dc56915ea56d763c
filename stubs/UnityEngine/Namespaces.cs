// Stand-in for the engine's UnityEngine.Events, UnityEngine.SceneManagement and UnityEngine.Networking namespaces: the game's files import
// them (using directives) but call nothing in them beyond what is here.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.SceneManagement
{
	// The game loads no scenes; the class only gives the namespace a member.
	public static class SceneManager
	{
	}
}

namespace UnityEngine.Networking
{
	// The game's web access is WWW; the class only gives the namespace a member.
	public class UnityWebRequest
	{
	}
}
