// Stand-in for the Unity engine: SceneManager and Scene; loads take effect at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings { get { return Engine.SceneCount; } }
        public static Scene GetActiveScene()
        {
            var (name, index) = Engine.ActiveScene;
            return new Scene { name = name, buildIndex = index };
        }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
    }
}
