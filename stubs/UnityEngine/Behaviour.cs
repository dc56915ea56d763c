// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled (OnEnable/OnDisable follow).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		// OnEnable has been sent and no OnDisable since: the behaviour takes part in the frame loop.
		internal bool m_LiveEnabled;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				EngineLoop.EnabledChanged(this);
			}
		}

		internal override void ResetEngineState(GameObject owner)
		{
			base.ResetEngineState(owner);
			m_LiveEnabled = false;
		}
	}
}
