// Stand-in for Unity's post-processing stack (behaviour, profile, depth of field and bloom),
// written from the game's calls. Nothing is drawn: the profile keeps the settings it is given.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public BloomModel bloom = new BloomModel();
    }

    /// <summary>Settings are a struct: a changed copy must be assigned back.</summary>
    public class DepthOfFieldModel
    {
        public Settings settings { get; set; }

        public struct Settings
        {
            public float focusDistance, aperture, focalLength;
        }
    }

    public class BloomModel
    {
        public Settings settings { get; set; }

        public struct Settings
        {
            public BloomSettings bloom;
        }

        public struct BloomSettings
        {
            public float intensity;
        }
    }
}
