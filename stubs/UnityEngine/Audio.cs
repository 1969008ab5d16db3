// Stand-in for the Unity engine (audio): not the real UnityEngine, a plain replacement so the game's scripts run. Nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		bool playing;
		double startedAt;

		// Playing until the clip's length has passed (a clip without a length, or a looping source, plays on).
		public bool isPlaying => playing && clip != null && (loop || clip.length <= 0 || Host.time - startedAt < clip.length);
		public void Play()
		{
			if (clip == null) { Debug.Log("AudioSource.Play: no AudioClip is set on '" + name + "'"); return; }
			playing = true; startedAt = Host.time; Host.Played.Add(clip);
		}
		public void Stop() => playing = false;
		public void PlayOneShot(AudioClip clip) { if (clip == null) Debug.Log("PlayOneShot was called with a null AudioClip."); else Host.Played.Add(clip); }
		public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);
	}
}
