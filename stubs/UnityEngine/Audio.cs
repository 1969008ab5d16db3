// Stand-in for the Unity engine (audio): not the real UnityEngine, a plain replacement so the game's scripts run. Nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		bool playing;

		// Playing from Play until Stop.
		public bool isPlaying => playing && clip != null;
		public void Play()
		{
			if (clip == null) { Debug.Log("AudioSource.Play: no AudioClip is set on '" + name + "'"); return; }
			playing = true; Host.Played.Add(clip);
		}
		public void Stop() => playing = false;
		public void PlayOneShot(AudioClip clip) { if (clip == null) Debug.Log("PlayOneShot was called with a null AudioClip."); else Host.Played.Add(clip); }
	}
}
