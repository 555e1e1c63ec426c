// Stand-in for Unity's Animator: states are the controller's clips by name (the first clip is the default state);
// Play/PlayInFixedTime switch state, and the state's normalizedTime runs from Time.time / the clip length (1 s if none).
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		string m_Name;
		float m_NormalizedTime;
		float m_Length;

		internal AnimatorStateInfo(string name, float normalizedTime, float length)
		{
			m_Name = name;
			m_NormalizedTime = normalizedTime;
			m_Length = length;
		}

		public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		float m_Speed = 1f;
		RuntimeAnimatorController m_StateController;
		string m_State;
		float m_StateStart;

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

		public float speed { get { return m_Speed; } set { m_Speed = value; } }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

		// With no normalizedTime, playing the current state again does not restart it.
		public void Play(string stateName, int layer, float normalizedTime = float.NegativeInfinity)
		{
			PlayInFixedTime(stateName, layer, float.IsNegativeInfinity(normalizedTime) ? normalizedTime : normalizedTime * ClipLength(stateName));
		}

		public void PlayInFixedTime(string stateName) { PlayInFixedTime(stateName, -1, float.NegativeInfinity); }

		public void PlayInFixedTime(string stateName, int layer, float fixedTime = float.NegativeInfinity)
		{
			Sync();
			if (float.IsNegativeInfinity(fixedTime))
			{
				if (stateName == m_State)
					return;
				fixedTime = 0f;
			}
			Enter(stateName, fixedTime);
		}

		public void StopPlayback() { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sync();
			float length = ClipLength(m_State);
			return new AnimatorStateInfo(m_State, (Time.time - m_StateStart) * m_Speed / length, length);
		}

		void Enter(string state, float seconds)
		{
			m_State = state;
			m_StateStart = Time.time - (m_Speed != 0f ? seconds / m_Speed : 0f);
		}

		// A new controller starts in its default state.
		void Sync()
		{
			if (m_StateController == m_Controller)
				return;
			m_StateController = m_Controller;
			AnimationClip[] clips = m_Controller != null ? m_Controller.animationClips : null;
			Enter(clips != null && clips.Length > 0 ? clips[0].name : null, 0f);
		}

		float ClipLength(string state)
		{
			if (m_Controller != null)
				foreach (AnimationClip c in m_Controller.animationClips)
					if (c.name == state && c.length > 0f)
						return c.length;
			return 1f;
		}
	}
}
