// Stand-in for Unity's UnityEngine.SceneManagement: one scene built in code by the host, known by its name.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The lobby scene the code loads in portrait mode (GameManager.GoHome), where the login screen is.
        /// </summary>
        private const string FirstSceneName = "PortraitLevel1";

        private static string _activeSceneName = FirstSceneName;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(_activeSceneName);

        /// <summary>
        /// Renames the active scene and raises sceneLoaded at once; the objects stay as they are.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            _activeSceneName = sceneName;
            sceneLoaded?.Invoke(new Scene(sceneName), LoadSceneMode.Single);
            return new AsyncOperation();
        }

        internal static void ResetScene()
        {
            _activeSceneName = FirstSceneName;
        }
    }
}
