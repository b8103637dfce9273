// Stand-in for Unity's UnityEngine.SceneManagement SceneManager, Scene and LoadSceneMode: scenes are made by builders registered with Host.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneRec r;
        internal Scene(SceneRec r) { this.r = r; }
        public string name => r?.name;
        public bool isLoaded => r is { loaded: true };
        public GameObject[] GetRootGameObjects() => Host.Roots(r).ToArray();
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Host.QueueLoad(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Host.QueueLoad(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) { var r = scene.r; return Host.Queue(() => Host.Unload(r)); }
        public static Scene GetSceneByName(string name) => new Scene(Host.s_scenes.FirstOrDefault(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Host.s_active = scene.r;
            return true;
        }
    }
}
