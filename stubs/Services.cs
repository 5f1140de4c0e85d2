// Stand-ins for the outside services and assets that the game's scripts call: the Standard
// Assets blur effect (a renderer effect: only its enabled flag), the ad service, which only prints
// what it would show, and the empty scene-management namespace.
namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : UnityEngine.Behaviour { }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool initialized;
        public static void Initialize(string gameId) => initialized = true;
        public static bool IsReady(string placementId) => initialized;
        public static void Show(string placementId) => Debug.Log("Ad shown: " + placementId);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
