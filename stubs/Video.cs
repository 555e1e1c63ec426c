// Stand-in for Unity's UnityEngine.Video: no decoding; a VideoPlayer is a clock that plays for the clip's length.
namespace UnityEngine.Video
{
	public enum VideoAudioOutputMode
	{
		AudioSource = 1,
		Direct = 2,
	}

	public sealed class VideoClip : Object
	{
		double m_Length;

		internal VideoClip(string name, double length) { this.name = name; m_Length = length; }

		public double length { get { return m_Length; } }
	}

	public sealed class VideoPlayer : Behaviour
	{
		[SerializeField] VideoClip m_VideoClip;
		PlayClock m_Clock;

		public VideoClip clip
		{
			get { return m_VideoClip; }
			set
			{
				if (value != m_VideoClip)
					m_Clock.Stop();
				m_VideoClip = value;
			}
		}

		public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;

		double Length { get { return m_VideoClip != null ? m_VideoClip.length : 0; } }

		public bool isPlaying { get { return m_VideoClip != null && m_Clock.Playing(Length, false, 1f); } }

		public double time
		{
			get { return m_VideoClip != null ? m_Clock.Position(Length, false, 1f) : 0; }
			set { m_Clock.Seek(value, Length, false, 1f); }
		}

		public void Prepare() { }

		public void Play()
		{
			if (m_VideoClip == null)
				return;
			if (!isPlaying)
				m_Clock.Play();
		}

		public void Pause() { m_Clock.Pause(Length, false, 1f); }
		public void Stop() { m_Clock.Stop(); }

		/// <summary>
		/// Audio track calls are ignored in this stub; in Unity they choose which tracks play and
		/// through which AudioSource.
		/// </summary>
		public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
		public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
	}
}
