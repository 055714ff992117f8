// Stand-in for UnityEngine.SceneManagement: no scene assets exist, so a load only records the scene and, in Single mode, destroys every root object (on the next frame, as Unity loads).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_Name;
        readonly int m_BuildIndex;
        internal Scene(string name, int buildIndex) { m_Name = name; m_BuildIndex = buildIndex; }
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
    }

    public static class SceneManager
    {
        // The one scene of the stand-in's build: the scene the program starts in.
        const string FirstScene = "Main";
        static Scene s_Active = new Scene(FirstScene, 0);
        static Scene? s_Pending;
        static LoadSceneMode s_PendingMode;

        /// <summary>
        /// Always 1 in this stub, unlike Unity, which gives the number of scenes in the build
        /// settings.
        /// </summary>
        public static int sceneCountInBuildSettings { get { return 1; } }
        public static Scene GetActiveScene() { return s_Active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// Any name is accepted here, and a name other than FirstScene gets build index -1; Unity
        /// logs an error and loads nothing for a scene not in the build settings.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Request(new Scene(sceneName, sceneName == FirstScene ? 0 : -1), mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= sceneCountInBuildSettings)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Request(new Scene(FirstScene, sceneBuildIndex), mode);
        }

        static void Request(Scene scene, LoadSceneMode mode)
        {
            s_Pending = scene;
            s_PendingMode = mode;
        }

        internal static void ApplyPendingLoad()
        {
            if (s_Pending == null) return;
            Scene scene = s_Pending.Value;
            s_Pending = null;
            if (s_PendingMode == LoadSceneMode.Additive) return;
            foreach (GameObject go in GameObject.s_All.ToArray())
                if (go.m_Transform.m_Parent == null) go.DestroyNow();
            s_Active = scene;
        }

        internal static void ResetScenes()
        {
            s_Active = new Scene(FirstScene, 0);
            s_Pending = null;
        }
    }
}
