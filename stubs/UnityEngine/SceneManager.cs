// Stands in for Unity's scene loading (UnityEngine.SceneManagement): scenes are built by the host's builders.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        /// <summary>The old scene goes and the new one is built at the start of the next frame; the operation is then done.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueSceneLoad(sceneName);

        public static void LoadScene(string sceneName) => Engine.QueueSceneLoad(sceneName);
    }
}
