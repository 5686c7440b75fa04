// Stand-in for the Unity engine (not Unity's code): scenes and the UI components that the scripts use.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A scene is its name and the objects made while it was active.
    /// </summary>
    public class Scene
    {
        internal readonly List<GameObject> objets = new List<GameObject>();

        public string name { get; }

        internal Scene(string name)
        {
            this.name = name;
        }

        public GameObject[] GetRootGameObjects() { return objets.ToArray(); }
    }

    public static class SceneManager
    {
        private static Scene active = new Scene("");

        /// <summary>
        /// Records the scene and drops the loaded scene's objects; the host builds the new scene's objects.
        /// </summary>
        public static void LoadScene(string sceneName) { active = new Scene(sceneName); }

        public static Scene GetActiveScene() { return active; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}
