// Stand-in for the Unity engine: the player loop that the host drives, time, logging and settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the engine: each Frame lasts one Time.fixedDeltaTime.
    /// </summary>
    public static class EngineLoop
    {
        internal static bool building;
        internal static bool inFrame;
        internal static readonly List<Object> doomed = new List<Object>();

        /// <summary>
        /// Set by Application.Quit: the host's loop ends.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Start, FixedUpdate, the physics step, Update and LateUpdate, then the destroys and a
        /// requested scene load.
        /// </summary>
        public static void Frame()
        {
            inFrame = true;
            foreach (MonoBehaviour script in Scripts().Where(script => script.running && !script.started))
            {
                script.started = true;
                script.Send("Start");
            }
            // FixedUpdate runs exactly once per Frame in this stub, unlike Unity, which runs it
            // zero or more times a frame to keep pace with the time that has passed.
            Run("FixedUpdate");
            Physics2D.Simulate(Time.fixedDeltaTime);
            Run("Update");
            Run("LateUpdate");
            foreach (Object obj in doomed.ToArray())
            {
                Object.DestroyImmediate(obj);
            }
            doomed.Clear();
            SceneManager.LoadRequested();
            Keyboard.current.EndFrame();
            inFrame = false;
        }

        /// <summary>
        /// Unloads everything and forgets the build list, the settings and the input.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject root in SceneManager.Objects().Where(go => go.transform.parent == null).ToArray())
            {
                Object.DestroyImmediate(root);
            }
            SceneManager.Clear();
            doomed.Clear();
            QuitRequested = false;
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 1;
            Screen.SetResolution(1920, 1080, true);
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
        }

        /// <summary>
        /// Objects are all wired before any Awake or OnEnable.
        /// </summary>
        internal static void Build(Action builder)
        {
            building = true;
            try
            {
                builder();
            }
            finally
            {
                building = false;
            }
            foreach (Component component in SceneManager.Objects().SelectMany(go => go.components).ToArray())
            {
                component.Refresh();
            }
        }

        private static void Run(string message)
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.running && script.started)
                    script.Send(message);
            }
        }

        /// <summary>
        /// Scripts on active objects, in [DefaultExecutionOrder] order.
        /// </summary>
        private static MonoBehaviour[] Scripts()
        {
            return SceneManager.ActiveComponents().OfType<MonoBehaviour>()
                .OrderBy(script => script.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0).ToArray();
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            // Quit only sets the flag that ends the host's loop, unlike Unity, where it closes the
            // player and is ignored in the Editor.
            EngineLoop.QuitRequested = true;
        }

        internal static void Report(object message, LogType type)
        {
            // The stack trace is always an empty string in this stub, whereas Unity passes the
            // logged call's stack trace to this event.
            logMessageReceived?.Invoke(message?.ToString() ?? "Null", "", type);
        }
    }

    /// <summary>
    /// Draw calls draw nothing: that is a renderer's job.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Report(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Report(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Report(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Report(exception.GetType().Name + ": " + exception.Message, LogType.Exception);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; private set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
