// Stand-in for UnityEngine.Video.VideoPlayer: there are no frames to show, so a video that is
// played reaches its end on the next frame and raises loopPointReached.
namespace UnityEngine.Video
{
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        bool m_bPlaying;

        public void Play() { m_bPlaying = true; }

        void Update()
        {
            if (!m_bPlaying) return;
            m_bPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
