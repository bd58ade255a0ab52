// Stand-in for Unity's UnityEngine.AudioSource, AudioClip, AudioListener and AudioRolloffMode: silent, but a playing source plays for its clip's length.
namespace UnityEngine
{
    /// <summary>
    /// Silent audio types: every clip here is one second long, where Unity gives the clip's real
    /// length, and PlayOneShot does nothing, where Unity plays the clip.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        float endTime = -1f;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        public bool isPlaying
        {
            get { return endTime >= 0f && Time.time < endTime; }
        }

        public void Play()
        {
            if (clip != null)
            {
                endTime = Time.time + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        // Unity makes a temporary object that plays the clip and goes away when it ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null)
            {
                return;
            }
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length);
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1
    }
}
