// Stand-in for the Post Processing Stack v1's PostProcessingProfile (the package is not available here): an asset holding one model per effect.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public VignetteModel vignette = new VignetteModel();
        public GrainModel grain = new GrainModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
    }
}
