// Stand-in for Unity's VideoPlayer (headless: it holds its url, nothing plays).
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public string url;
    }
}
