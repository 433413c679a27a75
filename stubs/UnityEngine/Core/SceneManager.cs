// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are laid out by methods the host
// registers by name or path; a load replaces the objects of the old scene at the end of the frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public string path { get { return Engine.ScenePath(handle); } }

        public string name { get { return System.IO.Path.GetFileNameWithoutExtension(path); } }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.ActiveSceneHandle);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestSceneLoad(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.RequestSceneLoad(sceneName);
        }

        internal static void RaiseLoaded(Scene previous, Scene loaded)
        {
            // Unity passes the mode the load was made with, while this stub always reports Single.
            sceneLoaded?.Invoke(loaded, LoadSceneMode.Single);
            activeSceneChanged?.Invoke(previous, loaded);
        }

        internal static void Reset()
        {
            activeSceneChanged = null;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
