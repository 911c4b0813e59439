// Stand-in for the Unity 4 engine's audio: AudioSource, AudioClip, AudioListener, AudioSettings (written for this project from the game's calls).
namespace UnityEngine {
	public class AudioClip : Object {
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }
		/// <summary>
		/// Channels, _3D and stream are ignored and the clip holds no sample data, unlike Unity's
		/// clip, which keeps its channel count.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			AudioClip c = new AudioClip { samples = lengthSamples, frequency = frequency };
			c.name = name;
			return c;
		}
	}

	public static class AudioSettings {
		/// <summary>
		/// Follows the game clock here; Unity's dspTime is the audio system's own clock, counted
		/// from the samples it has processed.
		/// </summary>
		public static double dspTime { get { return Time.time; } }
	}

	public class AudioListener : Behaviour {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, pan;
		public bool loop;
		double pos, startAt = -1, endAt = double.MaxValue;
		bool playing, paused;

		public bool isPlaying { get { return playing || startAt >= 0; } }
		public int timeSamples { get { return (int)pos; } set { pos = value; } }

		// resumes after Pause, else starts from the beginning
		public void Play() {
			if(clip == null) return;
			if(!paused) pos = 0;
			playing = true; paused = false;
			startAt = -1; endAt = double.MaxValue;
		}
		public void Pause() {
			if(!playing) return;
			playing = false; paused = true;
		}
		public void Stop() {
			playing = paused = false;
			pos = 0; startAt = -1; endAt = double.MaxValue;
		}
		public void PlayScheduled(double time) {
			if(clip == null) return;
			Stop();
			startAt = time;
			Schedule();
		}
		public void SetScheduledEndTime(double time) {
			endAt = time;
			Schedule();
		}
		void Schedule() {
			double now = AudioSettings.dspTime;
			if(startAt >= 0 && now >= startAt) { startAt = -1; playing = true; pos = 0; }
			if(now >= endAt && isPlaying) Stop();
		}
		protected internal override void OnEngineFrame() {
			Schedule();
			if(!playing) return;
			if(clip == null || clip.samples <= 0) { Stop(); return; }
			pos += Time.deltaTime * clip.frequency * Mathf.Abs(pitch);
			if(pos < clip.samples) return;
			if(loop) pos %= clip.samples;
			else Stop();
		}
	}
}
