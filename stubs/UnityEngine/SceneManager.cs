// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): a scene is built by the builder the
// host registered under its name (EngineHost.RegisterScene), at the start of the next frame. Single destroys every
// object but those kept by DontDestroyOnLoad; Additive keeps them. An asynchronous load is done on that next frame.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        public static void LoadScene (string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Runtime.requestLoad (sceneName, mode, null);
        }

        public static AsyncOperation LoadSceneAsync (string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation ();
            return Runtime.requestLoad (sceneName, mode, operation) ? operation : null;
        }
    }
}
