// Stand-in for AVPro Movie Capture: picks the camera a capture follows; nothing to pick here.
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    public class CameraSelector : MonoBehaviour
    {
    }
}
