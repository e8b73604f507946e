using UnityEngine;
using UnityEngine.Video;
using System.IO;

public class VideoLoader : MonoBehaviour
{
    /// <summary>
    /// Sets the path every time the object is enabled. It needs a VideoPlayer on the same object.
    /// </summary>
    void OnEnable()
    {
        // Getting our video clip ready to play from our streaming assets folder.
        string filename = "Tuto" + ".mp4";
        GetComponent<VideoPlayer>().url = Path.Combine(Application.streamingAssetsPath, filename);
    }
}
