// Stand-in for Unity's video player: a clip "plays" for its length in game time; nothing is decoded.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; private set; }

        internal VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;
        public VideoClip clip;
        public RenderTexture targetTexture;
        public bool isLooping;
        public double time;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        /// <summary>At the clip's end: loopPointReached, then the clip starts over or stops.</summary>
        void Update()
        {
            if (!isPlaying || (time += Time.deltaTime) < clip.length)
            {
                return;
            }
            VideoClip ended = clip;
            loopPointReached?.Invoke(this);
            if (clip == ended && isPlaying)
            {
                time = 0;
                isPlaying = isLooping;
            }
        }
    }
}
