// Stand-in for the Unity engine (not Unity's code): time, input, camera, data folder and inspector tooltips.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Time passes only when the host says that a frame passed.
    /// </summary>
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        /// <summary>
        /// For the host: a frame of that many real seconds passed.
        /// </summary>
        public static void Step(float seconds)
        {
            realtimeSinceStartup += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
    }

    public enum KeyCode { LeftArrow, RightArrow, Escape, P }

    public enum TouchPhase { Began, Stationary }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Reports the keys and touches that the host hands it for the current frame.
    /// </summary>
    public static class Input
    {
        private static HashSet<KeyCode> touches = new HashSet<KeyCode>();
        private static Touch[] contacts = new Touch[0];

        /// <summary>
        /// For the host: the keys pressed and the screen touches of this frame.
        /// </summary>
        public static void SetFrame(IEnumerable<KeyCode> keys, Touch[] touches)
        {
            Input.touches = new HashSet<KeyCode>(keys);
            contacts = touches;
        }

        public static bool GetKeyDown(KeyCode key) { return touches.Contains(key); }
        public static int touchCount { get { return contacts.Length; } }
        public static Touch GetTouch(int index) { return contacts[index]; }
    }

    /// <summary>
    /// An orthographic camera whose screen centre shows its position.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5;
        public int pixelWidth = 1280, pixelHeight = 720;

        /// <summary>
        /// The camera of the active scene's object tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
                    if (go.tag == "MainCamera")
                        return go.GetComponent<Camera>();
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unite = 2 * orthographicSize / pixelHeight;
            return new Vector3(transform.position.x + (position.x - pixelWidth / 2f) * unite, transform.position.y + (position.y - pixelHeight / 2f) * unite, position.z);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The application's own data folder, made when first asked for.
        /// </summary>
        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Asteroides")).FullName; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
