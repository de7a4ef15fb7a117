// Stand-in for the Post Processing Stack v1's PostProcessingBehaviour (the package is not available here): the camera component holding the profile; nothing is drawn.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
