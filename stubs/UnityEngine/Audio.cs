// Stand-in for the Unity engine: AudioSource and AudioClip; playing prints the clip's name.
using System;
using System.Globalization;

namespace UnityEngine {

public class AudioClip : Object {
	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}
}

public class AudioSource : Behaviour {
	public float volume = 1f;
	public AudioClip clip;
	public bool loop;
	[NonSerialized] bool playing;

	public bool isPlaying { get { return playing; } }

	/// <summary>
	/// Only prints the clip's name and volume, unlike Unity, which plays the sound.
	/// </summary>
	public void Play() {
		playing = true;
		Print(clip, volume);
	}

	public void Stop() { playing = false; }

	public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

	public void PlayOneShot(AudioClip clip, float volumeScale) { Print(clip, volume * volumeScale); }

	static void Print(AudioClip clip, float volume) {
		Console.WriteLine("Sound: " + (clip ? clip.name : "(no clip)") + " (volume " + volume.ToString("0.##", CultureInfo.InvariantCulture) + ")");
	}
}

}
