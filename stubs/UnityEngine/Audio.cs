// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener): playback state only, no sound.
using System;

namespace UnityEngine {
  public class AudioClip : Object {
    public readonly float length;
    // Stand-in factory: a silent clip of the given length in seconds.
    public AudioClip(string name, float length) { this.name = name; this.length = length; }
  }

  public class AudioSource : Behaviour {
    public AudioClip clip;
    public float volume = 1f, pitch = 1f;
    public bool mute, loop;
    [NonSerialized] bool playing;
    [NonSerialized] float startedAt;

    // A clip that is not looped stops at its end (real time, faster with a higher pitch).
    public bool isPlaying => playing && (loop || (Time.unscaledTime - startedAt) * pitch < clip.length);

    // Starts the clip from its beginning, also when it is already playing.
    public void Play() {
      playing = clip != null;
      startedAt = Time.unscaledTime;
    }
    public void Stop() { playing = false; }
  }

  public class AudioListener : Behaviour {
    // Master volume over every source.
    public static float volume = 1f;
  }
}
