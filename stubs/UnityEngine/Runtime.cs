// Stand-in for the Unity engine: time, input, screen, application, logging, resources and scenes,
// fed by the start program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Touch[] touches = new Touch[0], last = new Touch[0];

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        internal static void EndFrame()
        {
            keys.Clear();
            last = touches;
            touches = new Touch[0];
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.log(message + ""); }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "wiw");

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(dataPath).FullName; }
            internal set { dataPath = value; }
        }

        /// <summary>
        /// Unlike Unity, where Quit closes the player, this only sets Engine.quit; nothing here
        /// ends the process.
        /// </summary>
        public static void Quit() { Engine.quit = true; }

        /// <summary>Nothing is opened or fetched: the URL is only printed.</summary>
        public static void OpenURL(string url) { Engine.log("OpenURL " + url); }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.LoadPrefab(path); }

        /// <summary>
        /// Unlike Unity, which frees unreferenced assets over later frames, this unloads nothing
        /// and returns an operation that is already done at progress 1.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1 }; }
    }

    public class AsyncOperation
    {
        internal string scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The scene changes at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.sceneLoad = new AsyncOperation { scene = sceneName };
        }

        public static Scene GetActiveScene() { return new Scene { name = Engine.sceneName }; }
    }
}
