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
        private bool paused;

        public bool isPlaying
        {
            get { return !paused && enabled && gameObject.activeInHierarchy; }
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

        // No sound here.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
