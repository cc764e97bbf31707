// Stand-in for UnityEngine.SceneManagement: LoadScene takes effect at the end of the frame, with
// the scene builder that the host registered for that index.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestScene(sceneBuildIndex);
    }
}
