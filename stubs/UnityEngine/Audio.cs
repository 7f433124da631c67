// Stand-in of the Unity engine (headless): audio sources keep their state and play nothing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float time;
        bool playing;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = clip != null; time = 0f; }
        public void Pause() { playing = false; }
        public void Stop() { playing = false; time = 0f; }
        public void PlayOneShot(AudioClip shot) { }
        public void PlayOneShot(AudioClip shot, float volumeScale) { }
    }
}
