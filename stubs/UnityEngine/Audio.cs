// Stand-in for UnityEngine.AudioClip and AudioSource (Unity engine): no sound; the source keeps
// its play, pause and mute state. Like a source with "play on awake" it plays while enabled on an
// active object until paused.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }

    public sealed class AudioSource : Behaviour
    {
        internal bool playOnAwake = true;
        private bool paused;

        // The last one-shot clip played and its volume, for tests.
        internal AudioClip lastOneShot;
        internal float lastOneShotVolume;

        public bool isPlaying
        {
            get { return playOnAwake && !paused && enabled && gameObject.activeInHierarchy; }
        }

        public bool mute { internal get; set; }

        public void Pause()
        {
            paused = true;
        }

        public void UnPause()
        {
            paused = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
            lastOneShotVolume = volumeScale;
        }
    }
}
