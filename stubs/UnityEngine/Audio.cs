// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener): data only, no sound.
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
    public void Play() { }
  }

  public class AudioListener : Behaviour {
    // Master volume over every source.
    public static float volume = 1f;
  }
}
