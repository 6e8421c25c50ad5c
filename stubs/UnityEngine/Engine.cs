// Stand-in for the Unity engine: the surface the host program (example/) and the tests use to play
// Unity's part. Not part of Unity's API; the game's scripts never call it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// <summary>One frame is 1/60 s of real time.</summary>
        public const float FrameTime = 1f / 60f;
        /// <summary>Application.version (a setting, "1.0" unless the GAME_VERSION variable says otherwise).</summary>
        public static string Version = Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0";
        /// <summary>Where Debug.Log goes; null drops it.</summary>
        public static TextWriter Log = Console.Error;
        /// <summary>Where the stand-ins print what a device or service would show.</summary>
        public static TextWriter Out = Console.Out;
        /// <summary>Every line the stand-ins printed, in order.</summary>
        public static List<string> Printed = new List<string>();
        /// <summary>Exceptions thrown by the game's callbacks (Unity logs them and goes on).</summary>
        public static List<Exception> Errors = new List<Exception>();

        public static void Print(string line) { Printed.Add(line); Out?.WriteLine(line); }

        /// <summary>Registers a scene: its name, build index and the builder that creates its objects.</summary>
        public static void RegisterScene(string name, int buildIndex, Action builder) { World.builders[name] = new KeyValuePair<int, Action>(buildIndex, builder); }

        /// <summary>Runs frames.</summary>
        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) World.Step(); }

        /// <summary>Runs frames for that many seconds of real time.</summary>
        public static void Run(float seconds) { Step(Math.Max(1, (int)Math.Round(seconds / FrameTime))); }

        /// <summary>A prefab: a GameObject that belongs to no scene and never wakes; Instantiate copies it.</summary>
        public static GameObject NewPrefab(string name, Transform parent = null, params Type[] components)
        {
            var g = new GameObject(name, true, components) { isPrefab = true };
            if (parent != null) World.Reparent(g.transform, parent);
            return g;
        }

        /// <summary>Every object of the loaded scenes, in hierarchy order.</summary>
        public static IEnumerable<GameObject> Objects => World.All().Where(g => !g.destroyed);

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool paused) { World.Broadcast("OnApplicationPause", paused); }
        public static void Focus(bool focus) { World.Broadcast("OnApplicationFocus", focus); }
        public static void Quit() { World.Broadcast("OnApplicationQuit", null); PlayerPrefs.Save(); }

        /// <summary>
        /// Starts afresh, as a new run of the program would: every object goes and the static state of
        /// the stand-ins and of the given assemblies is set back to its initial values.
        /// </summary>
        public static void Reset(params Assembly[] assemblies)
        {
            var all = new[] { typeof(Engine).Assembly }.Concat(assemblies).Distinct().SelectMany(a => a.GetTypes())
                .Where(t => !t.IsGenericTypeDefinition && !t.IsDefined(typeof(CompilerGeneratedAttribute)) && !t.IsInterface).ToList();
            foreach (var t in all)
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            foreach (var t in all.Where(t => t.TypeInitializer != null))
            {
                // Reflection does not run a type initializer twice; a call emitted to it does.
                var rerun = new DynamicMethod("Reinitialize", null, Type.EmptyTypes, t.Module, true);
                var il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                ((Action)rerun.CreateDelegate(typeof(Action)))();
            }
        }
    }
}
