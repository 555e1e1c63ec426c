// Stand-in for Unity's AudioSource, FFTWindow and AudioMixerGroup: no sound; playback is a clock on Time.time, so
// isPlaying stays true for the clip's length (for ever when looping) and time advances (times pitch). The spectrum
// has only its lowest bin: the magnitude of the DFT's bin 0 (the mean, rectangular window) of the clip's own samples
// in the channel, over twice as many samples as bins around the play position; the other bins stay 0. A mixer group
// is a plain named asset (a `.mixer` file under Resources).
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum FFTWindow
	{
		Rectangular = 0,
	}

	// Shared with VideoPlayer: position in seconds from a start time, or frozen while paused or stopped.
	internal struct PlayClock
	{
		bool m_Running;
		float m_Start;
		double m_Offset;

		public double Position(double length, bool loop, float rate)
		{
			double p = m_Running ? m_Offset + (Time.time - m_Start) * rate : m_Offset;
			if (loop)
				return length > 0 ? p % length : 0;
			return p < length ? p : 0;
		}

		public bool Playing(double length, bool loop, float rate)
		{
			return m_Running && (loop || m_Offset + (Time.time - m_Start) * rate < length);
		}

		// Restarts when already started (playing or run to the end); resumes a pause or a seek made while stopped.
		public void Play()
		{
			if (m_Running)
				m_Offset = 0;
			m_Start = Time.time;
			m_Running = true;
		}

		public void Pause(double length, bool loop, float rate) { m_Offset = Position(length, loop, rate); m_Running = false; }
		public void Stop() { m_Running = false; m_Offset = 0; }

		public void Seek(double seconds, double length, bool loop, float rate)
		{
			if (m_Running && !Playing(length, loop, rate))
				m_Running = false;
			m_Offset = seconds;
			m_Start = Time.time;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_audioClip;
		[SerializeField] AudioMixerGroup OutputAudioMixerGroup;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool Loop;
		PlayClock m_Clock;

		public AudioClip clip
		{
			get { return m_audioClip; }
			set
			{
				if (value != m_audioClip)
					m_Clock.Stop();
				m_audioClip = value;
			}
		}

		public AudioMixerGroup outputAudioMixerGroup { get { return OutputAudioMixerGroup; } set { OutputAudioMixerGroup = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return Loop; } set { Loop = value; } }

		float Length { get { return m_audioClip != null ? m_audioClip.length : 0f; } }

		public bool isPlaying { get { return m_audioClip != null && m_Clock.Playing(Length, Loop, m_Pitch); } }

		public float time
		{
			get { return m_audioClip != null ? (float)m_Clock.Position(Length, Loop, m_Pitch) : 0f; }
			set { m_Clock.Seek(value, Length, Loop, m_Pitch); }
		}

		public void Play() { m_Clock.Play(); }

		public void Stop() { m_Clock.Stop(); }
		public void Pause() { m_Clock.Pause(Length, Loop, m_Pitch); }

		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			System.Array.Clear(samples, 0, samples.Length);
			if (!isPlaying || m_audioClip.m_Data == null || samples.Length == 0)
				return;
			float[] data = m_audioClip.m_Data;
			int channels = m_audioClip.m_Channels, c = System.Math.Min(channel, channels - 1), n = 2 * samples.Length;
			int first = (int)(time * m_audioClip.m_Frequency) - n / 2;
			double sum = 0;
			for (int i = System.Math.Max(0, first); i < first + n && i * channels < data.Length; i++)
				sum += data[i * channels + c];
			samples[0] = (float)System.Math.Abs(sum / n);
		}

		void OnEnable()
		{
			if (m_PlayOnAwake && m_audioClip != null)
				Play();
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
