// Unity's part, for the example and the tests: builds scenes, runs the frame loop, feeds input and resets the engine. The game's scripts never call it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Every Debug line, as "Log: ...", "Warning: ...", "Error: ..." or "Exception: ...".</summary>
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> ResourceFolders = new List<string>();
        public static readonly Dictionary<string, object> AndroidStatics = new Dictionary<string, object>();
        public static bool Echo = true;
        public static bool QuitRequested;
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static string DataPath = FindSourceFolder();
        public static string StreamingAssetsPath = Path.Combine(DataPath, "StreamingAssets");
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-persistent-data");

        /// <summary>The game's src/ folder: the first one up from here that holds Game.csproj.</summary>
        static string FindSourceFolder()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) return Path.Combine(dir.FullName, "src");
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src");
        }

        /// <summary>A fresh engine: no objects, time 0, input, screen and PlayerPrefs cleared, and each stand-in's state reset.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Input.Reset();
            EventSystem.Reset();
            Logs.Clear();
            OpenedUrls.Clear();
            ResourceFolders.Clear();
            StreamingAssetsPath = Path.Combine(DataPath, "StreamingAssets");
            AndroidStatics.Clear();
            QuitRequested = false;
            Platform = RuntimePlatform.LinuxPlayer;
            SetScreenSize(768, 1136);
            Resources.s_cache.Clear();
            PlayerPrefs.Reset();
            Random.InitState(0);
            AudioListener.volume = 1f;
            Application.targetFrameRate = -1;
            foreach (var type in typeof(Host).Assembly.GetTypes())
            {
                type.GetMethod("ResetState", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null)?.Invoke(null, null);
            }
        }

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
            RenderTexture.Screen = new RenderTexture(width, height, 0);
            RenderTexture.active = null;
        }

        public static void RegisterScene(string name, Action build) => Engine.sceneBuilders[name] = build;

        /// <summary>Loads a registered scene now, as the first scene of the game.</summary>
        public static void LoadScene(string name) => Engine.LoadScene(name);

        /// <summary>Builds objects into the current scene as a scene load does: fields set first, then Awake and OnEnable.</summary>
        public static void Build(Action build) => Engine.Build(build);

        public static string ActiveScene => Engine.activeScene;

        public static void Step(float dt = FrameTime) => Engine.Frame(dt);

        public static void Run(float seconds, float dt = FrameTime)
        {
            double end = Engine.time + seconds - 1e-6;
            while (Engine.time < end) Step(dt);
        }

        /// <summary>Steps until the condition holds; false if it still does not after maxSeconds.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f, float dt = FrameTime)
        {
            double end = Engine.time + maxSeconds;
            while (!condition())
            {
                if (Engine.time >= end) return false;
                Step(dt);
            }
            return true;
        }

        /// <summary>Presses at a screen point and runs the frame that sees it.</summary>
        public static void PointerDown(Vector2 screen)
        {
            Input.mousePosition = screen;
            Input.s_held = true;
            Input.s_down = true;
            Step();
        }

        public static void PointerMove(Vector2 screen)
        {
            Input.mousePosition = screen;
            Step();
        }

        public static void PointerUp(Vector2 screen)
        {
            Input.mousePosition = screen;
            Input.s_held = false;
            Input.s_up = true;
            Step();
        }

        public static void Tap(Vector2 screen)
        {
            PointerDown(screen);
            PointerUp(screen);
        }

        /// <summary>Presses and releases at the object's screen position, so whatever covers it gets the click.</summary>
        public static void Click(GameObject go) => Tap(ScreenPoint(go));

        public static void Drag(Vector2 from, Vector2 to, int steps = 10)
        {
            PointerDown(from);
            for (int i = 1; i <= steps; i++) PointerMove(Vector2.Lerp(from, to, i / (float)steps));
            PointerUp(to);
        }

        public static Vector2 ScreenPoint(GameObject go) => Camera.WorldToScreen(go.transform.position);

        public static void PressKey(KeyCode key)
        {
            Input.s_keysDown.Add(key);
            Step();
        }

        public static Vector3 Acceleration { get => Input.acceleration; set => Input.acceleration = value; }

        /// <summary>A main camera at z -10 (orthographic size 5.68: 100 pixels a unit).</summary>
        public static Camera NewCamera()
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0, 0, -10);
            return go.AddComponent<Camera>();
        }

        /// <summary>A canvas tagged "Canvas".</summary>
        public static Canvas NewCanvas()
        {
            var go = new GameObject("Canvas") { tag = "Canvas", layer = 5 };
            return go.AddComponent<Canvas>();
        }
    }
}
