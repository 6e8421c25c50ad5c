// Stand-in for the Unity engine: the one process-wide world the host drives. It keeps the scene
// objects, runs the frame loop (Start, FixedUpdate and physics, Update, coroutines, Invoke,
// visibility, end of frame, Destroy, scene loads) and wakes objects as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name;
        public int buildIndex;
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    internal interface IInstantiateCopy { object CopyForInstantiate(); }

    internal static class World
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static SceneData activeScene = new SceneData("", -1);
        internal static SceneData ddolScene = new SceneData("DontDestroyOnLoad", -1);
        internal static List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData building;
        internal static Dictionary<string, KeyValuePair<int, Action>> builders = new Dictionary<string, KeyValuePair<int, Action>>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        static List<Object> toDestroy = new List<Object>();
        static List<Tuple<string, LoadSceneMode, AsyncOperation>> loads = new List<Tuple<string, LoadSceneMode, AsyncOperation>>();
        static float fixedAccumulator;
        static Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();

        // ---- registration and activation ----
        internal static SceneData SceneOf(GameObject g)
        {
            while (g.transform.parentT != null) g = g.transform.parentT.go;
            return g.scene;
        }

        static bool Live(GameObject g) => !g.isPrefab && SceneOf(g) != null && SceneOf(g) != building;

        internal static void Register(GameObject g)
        {
            g.scene = building ?? activeScene;
            roots.Add(g);
            if (Live(g) && g.activeInHierarchy) Activate(g);
        }

        internal static void ComponentAdded(MonoBehaviour mb)
        {
            if (mb.go.scene == null && mb.go.transform.parentT == null) return;
            if (Live(mb.go) && mb.go.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabledFlag && !mb.onEnabled && mb.go.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable"); }
        }

        static void Activate(GameObject g)
        {
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                if (g.activeInHierarchy) Wake(mb);
            foreach (var c in g.transform.children.ToList())
                if (c.go.activeInHierarchy) Activate(c.go);
        }

        static void Deactivate(GameObject g)
        {
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                StopCoroutines(mb);
                if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            }
            foreach (var c in g.transform.children.ToList())
                if (c.go.activeSelfFlag) Deactivate(c.go);
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (!Live(g)) return;
            bool now = g.activeInHierarchy;
            if (now && !was) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || !Live(mb.go) || !mb.go.activeInHierarchy) return;
            if (mb.enabledFlag && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); }
            else if (!mb.enabledFlag && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }

        internal static void Reparent(Transform t, Transform p)
        {
            var scene = SceneOf(t.go);
            if (t.parentT != null) t.parentT.children.Remove(t); else roots.Remove(t.go);
            t.parentT = p;
            if (p != null) p.children.Add(t);
            else if (scene != null && !t.go.isPrefab) { t.go.scene = scene; roots.Add(t.go); }
        }

        internal static IEnumerable<GameObject> All()
        {
            foreach (var r in roots.ToList())
                foreach (var g in r.SelfAndChildren(true)) yield return g;
        }

        internal static IEnumerable<GameObject> AllActive()
        {
            foreach (var r in roots.ToList())
                if (r.activeInHierarchy && Live(r))
                    foreach (var g in r.SelfAndChildren(false)) yield return g;
        }

        static List<MonoBehaviour> Behaviours() => AllActive().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        // ---- messages ----
        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methods.TryGetValue(key, out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
            return methods[key] = list.ToArray();
        }

        internal static void Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            var m = Methods(mb.GetType(), name).FirstOrDefault(x => !withArg || x.GetParameters().Length == 1) ?? Methods(mb.GetType(), name).FirstOrDefault();
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void SendMessage(GameObject g, string name, object arg)
        {
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) Call(mb, name, arg, arg != null);
        }

        internal static void Broadcast(string name, object arg)
        {
            foreach (var mb in Behaviours()) if (!mb.destroyed) Call(mb, name, arg, true);
        }

        // ---- instantiate, destroy, don't destroy on load ----
        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent, bool keepLocal)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and components can be copied, and anything else throws, whereas
            // Unity's Instantiate also clones other objects such as materials or
            // ScriptableObjects.
            if (src == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            var copy = Clone(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (parent != null) Reparent(copy.transform, parent);
            if (!keepLocal) { copy.transform.position = position; copy.transform.rotation = rotation; }
            if (parent == null) { copy.scene = building ?? activeScene; roots.Add(copy); }
            if (Live(copy) && copy.activeInHierarchy) Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
        {
            var g = src.transform is RectTransform ? new GameObject(src.name, true, typeof(RectTransform)) : new GameObject(src.name, true);
            g.tag = src.tag; g.layer = src.layer; g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g; map[src.transform] = g.transform;
            g.transform.localPos = src.transform.localPos; g.transform.localRot = src.transform.localRot; g.transform.localScl = src.transform.localScl;
            foreach (var comp in src.components.Where(c => !(c is Transform)))
            {
                var c = (Component)Activator.CreateInstance(comp.GetType());
                c.go = g;
                if (comp is Behaviour b) ((Behaviour)c).enabledFlag = b.enabledFlag;
                g.components.Add(c);
                map[comp] = c;
            }
            foreach (var child in src.transform.children)
            {
                var cc = Clone(child.go, map);
                cc.transform.parentT = g.transform;
                g.transform.children.Add(cc.transform);
            }
            return g;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(dst, MapValue(f.GetValue(src), map));
                }
            }
        }

        static object MapValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is IInstantiateCopy ic) return ic.CopyForInstantiate();
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) na.SetValue(MapValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(MapValue(e, map));
                return nl;
            }
            // Any other value, including instances of plain classes and dictionaries, is shared by
            // reference with the original, whereas Unity deep-copies serializable classes and
            // leaves fields it cannot serialize at the clone's defaults.
            return v;
        }

        internal static void Destroy(Object o)
        {
            if (o == null || toDestroy.Contains(o)) return;
            toDestroy.Add(o);
        }

        static void ProcessDestroys()
        {
            while (toDestroy.Count > 0)
            {
                var o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            // A Transform passed on its own leads to no action below, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (o is GameObject g)
            {
                if (g.activeInHierarchy && Live(g)) Deactivate(g);
                DestroyTree(g);
                if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform); else roots.Remove(g);
            }
            else if (o is Transform) { }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.transform.children.ToList()) DestroyTree(c.go);
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                StopCoroutines(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            foreach (var c in g.components) c.destroyed = true;
            g.destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null) return;
            while (g.transform.parentT != null) g = g.transform.parentT.go;
            // A child is handled by moving its whole root hierarchy, whereas Unity only warns for
            // an object that is not a root and leaves it in its scene.
            g.scene = ddolScene;
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c, false);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var c in coroutines) if (c.owner == (object)mb) c.done = true;
        }

        static void Advance(Coroutine c, bool atEndOfFrame)
        {
            c.stepFrame = Time.frameCount; c.stepEof = atEndOfFrame;
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!moved) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if ((c.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (c.stepFrame == Time.frameCount && (!endOfFrame || c.stepEof)) continue;
                bool ready = c.wait is WaitForSeconds ? Time.time >= c.waitUntil
                    : c.wait is AsyncOperation op ? op.isDone
                    : c.wait is Coroutine other ? other.done : true;
                if (ready) Advance(c, endOfFrame);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Invoke(MonoBehaviour mb, string name, float delay) { invokes.Add(Tuple.Create(mb, name, Time.time + delay)); }
        internal static void CancelInvoke(MonoBehaviour mb) { invokes.RemoveAll(i => i.Item1 == (object)mb); }

        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => Time.time >= i.Item3).ToList())
            {
                invokes.Remove(i);
                if (!i.Item1.destroyed) Call(i.Item1, i.Item2);
            }
        }

        // ---- scenes ----
        internal static AsyncOperation Load(string name, LoadSceneMode mode)
        {
            // An unknown scene throws here, whereas Unity logs an error and loads nothing.
            if (!builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            var op = new AsyncOperation();
            loads.Add(Tuple.Create(name, mode, op));
            return op;
        }

        internal static string SceneName(int index) => builders.FirstOrDefault(b => b.Value.Key == index).Key;

        static void ProcessLoads()
        {
            while (loads.Count > 0)
            {
                var l = loads[0];
                loads.RemoveAt(0);
                var entry = builders[l.Item1];
                var scene = new SceneData(l.Item1, entry.Key);
                if (l.Item2 == LoadSceneMode.Single)
                {
                    foreach (var r in roots.ToList()) if (r.scene != ddolScene) DestroyNow(r);
                    loadedScenes.Clear();
                    activeScene = scene;
                }
                loadedScenes.Add(scene);
                building = scene;
                try { entry.Value(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { building = null; }
                foreach (var r in roots.ToList())
                    if (r.scene == scene && r.activeInHierarchy) Activate(r);
                l.Item3.isDone = true;
            }
        }

        // ---- the frame ----
        internal static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = UnityEngine.StandIn.Engine.FrameTime;
            Time.unscaledTime += Time.unscaledDeltaTime;
            Time.scaledDelta = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.scaledDelta;
            RunStarts();
            fixedAccumulator += Time.scaledDelta;
            // There is no cap on catch-up, so a long frame runs as many fixed steps as fit, while
            // Unity stops at its maximum allowed timestep.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    foreach (var mb in Behaviours()) if (Runs(mb)) Call(mb, "FixedUpdate");
                    Physics2D.Step(Time.fixedDeltaTime);
                }
                finally { Time.inFixedStep = false; }
                RunStarts();
            }
            foreach (var mb in Behaviours()) if (Runs(mb)) Call(mb, "Update");
            Resume(false);
            RunInvokes();
            Animator.Tick();
            foreach (var mb in Behaviours()) if (Runs(mb)) Call(mb, "LateUpdate");
            Renderer.CheckVisibility();
            Resume(true);
            // Destroys are carried out only after end-of-frame coroutines have run, whereas Unity
            // destroys objects after the Update loop and before rendering, so before
            // WaitForEndOfFrame resumes.
            ProcessDestroys();
            ProcessLoads();
            ProcessDestroys();
        }

        /// <summary>Destroyed before its first frame (in Awake, say): Unity never starts it.</summary>
        static bool PendingDestroy(MonoBehaviour mb)
        {
            if (toDestroy.Contains(mb)) return true;
            for (var t = mb.go.transform; t != null; t = t.parentT) if (toDestroy.Contains(t.go)) return true;
            return false;
        }

        static bool Runs(MonoBehaviour mb) => mb.started && !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy;

        static void RunStarts()
        {
            foreach (var mb in Behaviours())
                if (!mb.started && mb.awoken && !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy && !PendingDestroy(mb))
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
        }
    }
}
