// Stand-in for the engine's UnityEngine.Events, UnityEngine.SceneManagement and UnityEngine.Networking namespaces: the game's files import
// them (using directives) but call nothing in them beyond what is here (UnityEvent: the input field's end of edit).
namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// The listeners an event calls, in the order they were added.
	public class UnityEvent<T0>
	{
		event UnityAction<T0> m_Calls;

		public void AddListener(UnityAction<T0> call) { m_Calls += call; }

		public void Invoke(T0 arg0) { m_Calls?.Invoke(arg0); }
	}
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
