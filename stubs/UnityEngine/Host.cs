// Stand-in for the Unity player loop (not Unity's API): builds scenes and assets, steps frames, feeds input and pointer events; used by player/ and tests/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneRec { public string name; public bool loaded = true; }

    public static class Host
    {
        /// <summary>
        /// Only these messages are ever sent. Unity also calls LateUpdate, FixedUpdate and the
        /// physics, collision and rendering callbacks, and this host never calls any of them.
        /// </summary>
        internal enum Msg { Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnApplicationQuit }
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Dictionary<int, string> LayerNames = new Dictionary<int, string> { [0] = "Default", [1] = "TransparentFX", [2] = "Ignore Raycast", [4] = "Water", [5] = "UI" };
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<SceneRec> s_scenes = new List<SceneRec>();
        internal static SceneRec s_active, s_buildScene, s_ddol = new SceneRec { name = "DontDestroyOnLoad" };
        internal static bool s_building;
        internal static readonly List<ScriptableObject> s_assets = new List<ScriptableObject>();
        static List<ScriptableObject> s_newAssets;
        internal static readonly List<Object> s_destroyQ = new List<Object>();
        static List<Component> s_startQ = new List<Component>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(AsyncOperation op, Action run)> s_sceneQ = new List<(AsyncOperation, Action)>();
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static readonly Dictionary<Type, MethodInfo[]> s_msgCache = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static bool QuitRequested { get; internal set; }
        internal static SceneRec NewObjectScene => s_building ? s_buildScene : s_active;

        public static void RegisterScene(string name, Action build) => s_builders[name] = build;

        public static void BuildAssets(Action build)
        {
            var made = s_newAssets = new List<ScriptableObject>();
            try { Build(null, build); } finally { s_newAssets = null; }
            foreach (var so in made) (so as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            foreach (var so in made) { Send(so, Msg.Awake); Send(so, Msg.OnEnable); }
        }

        static void Build(SceneRec scene, Action build)
        {
            s_building = true;
            s_buildScene = scene;
            try { build(); } finally { s_building = false; s_buildScene = null; }
        }

        public static void SetField(object target, string fieldName, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(fieldName, All);
                if (f == null) continue;
                f.SetValue(target, value is IConvertible && f.FieldType.IsPrimitive ? Convert.ChangeType(value, f.FieldType) : value);
                return;
            }
            throw new ArgumentException($"{target.GetType()} has no field '{fieldName}'");
        }

        public static void Start(string firstScene)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic || !a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")) continue;
                // Every method marked with the attribute runs here, before the first scene is
                // built, whatever its loadType says. In Unity, the default AfterSceneLoad methods
                // run only after the first scene has loaded and its objects have had Awake.
                foreach (var t in a.GetTypes())
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!t.ContainsGenericParameters && m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) m.Invoke(null, null);
            }
            Load(firstScene, LoadSceneMode.Single);
        }

        public static void Step(float deltaTime)
        {
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.s_time += Time.deltaTime;
            Time.s_unscaledTime += deltaTime;
            Time.frameCount++;
            Input.Apply();

            var q = s_startQ;
            s_startQ = new List<Component>();
            foreach (var c in q)
            {
                if (c.m_destroyed) continue;
                if (!c.m_onEnabled) { s_startQ.Add(c); continue; }
                c.m_started = true;
                Send(c, Msg.Start);
            }

            foreach (var go in s_objects.ToArray())
            {
                if (go.m_destroyed) continue;
                var cs = go.m_comps;
                for (int i = 0; i < cs.Count; i++) if (cs[i].m_onEnabled && cs[i].m_started) Send(cs[i], Msg.Update);
            }

            foreach (var co in s_coroutines.ToArray())
            {
                // Any yielded value not matched below, null included, resumes one frame later.
                // Unity resumes WaitForEndOfFrame later in the same frame and WaitForFixedUpdate
                // after a physics step, and this loop has neither.
                if (co.done || co.frame == Time.frameCount) continue;
                if (!co.owner) { Stop(co); continue; }
                bool ready = co.wait switch
                {
                    WaitForSeconds _ => Time.s_time >= co.until,
                    AsyncOperation a => a.isDone,
                    Coroutine k => k.done,
                    _ => true
                };
                if (ready) Advance(co);
            }

            do
            {
                while (s_destroyQ.Count > 0)
                {
                    var d = s_destroyQ.ToArray();
                    s_destroyQ.Clear();
                    foreach (var o in d) DestroyNow(o);
                }
                // Each queued load is built whole and synchronously at the end of the step. Its
                // AsyncOperation goes straight from not done to done, where Unity can spread a
                // load over several frames with progress in between.
                if (s_sceneQ.Count > 0)
                {
                    var (op, run) = s_sceneQ[0];
                    s_sceneQ.RemoveAt(0);
                    run();
                    op.isDone = true;
                }
            } while (s_destroyQ.Count > 0 || s_sceneQ.Count > 0);
            s_objects.RemoveAll(g => g.m_destroyed);
        }

        public static void Run(float seconds, float frame = 1f / 30)
        {
            for (int n = (int)Math.Ceiling(seconds / frame - 1e-4); n > 0; n--) Step(frame);
        }

        public static void PressKey(KeyCode key) => Input.s_taps.Add(key);
        public static void SetKey(KeyCode key, bool held) { if (held) Input.s_held.Add(key); else Input.s_held.Remove(key); }
        public static void SetMousePosition(Vector3 screenPos) => Input.mousePosition = screenPos;
        public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);
        public static void Scroll(Vector2 delta) => Input.s_scroll += delta;
        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetLayerName(int layer, string name) => LayerNames[layer] = name;

        public static void Click(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            var data = new PointerEventData { position = Input.mousePosition, pointerCurrentRaycast = new RaycastResult { worldPosition = go.transform.position } };
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
        }

        public static bool SendPointerEvent<T>(GameObject go, PointerEventData data) where T : IEventSystemHandler =>
            go.activeInHierarchy && ExecuteEvents.ExecuteHierarchy<T>(go, data, (h, d) => typeof(T).GetMethods()[0].Invoke(h, new object[] { d })) != null;

        public static void Reset()
        {
            foreach (var go in s_objects.ToArray())
                foreach (var c in go.m_comps.ToArray()) if (c.m_onEnabled) Send(c, Msg.OnApplicationQuit);
            foreach (var go in s_objects.ToArray()) if (go.transform.m_parent is null && go.InWorld) DestroyNow(go);
            foreach (var co in s_coroutines.ToArray()) Stop(co);
            // Prefabs and assets stay; leftovers of scenes go.
            foreach (var go in s_objects) if (go.Scn != null) { go.m_destroyed = true; foreach (var c in go.m_comps) c.m_destroyed = true; }
            s_objects.RemoveAll(g => g.m_destroyed);
            s_scenes.Clear(); s_builders.Clear();
            s_destroyQ.Clear(); s_startQ.Clear(); s_sceneQ.Clear();
            s_active = null;
            s_ddol = new SceneRec { name = "DontDestroyOnLoad" };
            s_building = false;
            Time.s_time = Time.s_unscaledTime = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.Reset();
            PlayerPrefs.s_prefs = null;
            QuitRequested = false;
        }

        // Scenes.
        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            if (!s_builders.ContainsKey(name)) { Debug.LogError($"Scene '{name}' couldn't be loaded: no builder is registered."); return null; }
            return Queue(() => Load(name, mode));
        }
        internal static AsyncOperation Queue(Action run)
        {
            var op = new AsyncOperation();
            s_sceneQ.Add((op, run));
            return op;
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (var s in s_scenes.ToArray()) Unload(s);
            var scene = new SceneRec { name = name };
            s_scenes.Add(scene);
            if (mode == LoadSceneMode.Single || s_active == null) s_active = scene;
            int first = s_objects.Count;
            Build(scene, s_builders[name]);
            foreach (var go in s_objects.Skip(first).ToArray()) Refresh(go, false);
        }

        internal static void Unload(SceneRec s)
        {
            if (s is not { loaded: true } || s == s_ddol) return;
            foreach (var go in Roots(s).ToArray()) DestroyNow(go);
            s.loaded = false;
            s_scenes.Remove(s);
            if (s_active == s) s_active = s_scenes.FirstOrDefault();
        }

        internal static IEnumerable<GameObject> Roots(SceneRec s) =>
            s_objects.Where(g => s is { loaded: true } && !g.m_destroyed && g.transform.m_parent is null && g.m_scene == s);

        // Messages and lifecycle.
        internal static void Send(Object o, Msg m)
        {
            // The method is invoked and its return value dropped. A Start declared as IEnumerator
            // therefore runs only to its first yield and never continues as a coroutine, unlike
            // Unity, which starts it as one.
            var mi = (o.m_msgs ??= Messages(o.GetType()))[(int)m];
            if (mi == null) return;
            try { mi.Invoke(o, null); }
            catch (Exception e) { Debug.LogException(e, o); }
        }

        static MethodInfo[] Messages(Type type)
        {
            if (s_msgCache.TryGetValue(type, out var r)) return r;
            var names = Enum.GetNames(typeof(Msg));
            r = new MethodInfo[names.Length];
            for (int i = 0; i < r.Length; i++)
                for (var t = type; t != null && r[i] == null; t = t.BaseType)
                    r[i] = t.GetMethod(names[i], All, null, Type.EmptyTypes, null);
            return s_msgCache[type] = r;
        }

        internal static bool Live(GameObject go) => !go.m_dying && go.InWorld && go.activeInHierarchy;

        internal static void Refresh(GameObject go, bool deep = true)
        {
            if (s_building) return;
            for (int i = 0; i < go.m_comps.Count; i++) RefreshComp(go.m_comps[i]);
            if (!Live(go)) foreach (var co in s_coroutines.ToArray()) if (ReferenceEquals(co.owner.gameObject, go)) Stop(co);
            if (deep) foreach (var ch in go.transform.m_children.ToArray()) Refresh(ch.gameObject);
        }

        internal static void RefreshComp(Component c)
        {
            if (s_building || c.m_destroyed) return;
            if (!c.m_awoken && !c.m_dying && Live(c.gameObject))
            {
                c.m_awoken = true;
                s_startQ.Add(c);
                Send(c, Msg.Awake);
            }
            bool on = c.m_awoken && !c.m_dying && Live(c.gameObject) && (c is not Behaviour b || b.m_enabled);
            if (on == c.m_onEnabled) return;
            c.m_onEnabled = on;
            Send(c, on ? Msg.OnEnable : Msg.OnDisable);
        }

        internal static void NewAsset(ScriptableObject so)
        {
            s_assets.Add(so);
            if (s_newAssets != null) s_newAssets.Add(so);
            else { Send(so, Msg.Awake); Send(so, Msg.OnEnable); }
        }

        static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject g)
            {
                var all = g.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                foreach (var x in all) x.m_dying = true;
                Refresh(g);
                foreach (var x in all) foreach (var c in x.m_comps.ToArray()) if (c.m_awoken) Send(c, Msg.OnDestroy);
                foreach (var x in all) { x.m_destroyed = true; foreach (var c in x.m_comps) c.m_destroyed = true; }
                g.transform.m_parent?.m_children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored here, while Unity logs an error
                // telling the caller to destroy the GameObject instead.
                if (c is Transform) return;
                c.m_dying = true;
                RefreshComp(c);
                foreach (var co in s_coroutines.ToArray()) if (co.owner == c) Stop(co);
                if (c.m_awoken) Send(c, Msg.OnDestroy);
                c.m_destroyed = true;
                c.gameObject.m_comps.Remove(c);
            }
            else
            {
                Send(o, Msg.OnDisable);
                Send(o, Msg.OnDestroy);
                o.m_destroyed = true;
            }
        }

        // Coroutines.
        internal static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (!co.done)
            {
                var e = co.stack.Peek();
                bool more;
                co.running = true;
                try { more = e.MoveNext(); }
                catch (Exception x)
                {
                    co.running = false;
                    Debug.LogException(x, co.owner);
                    co.stack.Pop();
                    Stop(co);
                    return;
                }
                co.running = false;
                if (co.done) { Dispose(co); return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; s_coroutines.Remove(co); }
                    continue;
                }
                co.wait = e.Current;
                if (co.wait is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (co.wait is WaitForSeconds w) co.until = Time.s_time + w.m_seconds;
                return;
            }
        }

        internal static void Stop(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            s_coroutines.Remove(co);
            if (!co.running) Dispose(co);
        }

        static void Dispose(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                try { (co.stack.Pop() as IDisposable)?.Dispose(); }
                catch (Exception e) { Debug.LogException(e, co.owner); }
            }
        }

        // Instantiate: serialized fields are copied, references into the copied hierarchy point at the copies.
        internal static Object Clone(Object original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is not GameObject && original is not Component)
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.m_name = original.m_name + "(Clone)";
                (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                if (copy is ScriptableObject so) NewAsset(so);
                return copy;
            }
            var src = original as GameObject ?? ((Component)original).gameObject;
            var root = CloneTree(src, map);
            foreach (var kv in map.ToArray())
                if (kv.Key is Component sc)
                {
                    // Only OnAfterDeserialize is called on the copy. Unity also calls
                    // OnBeforeSerialize on the original before cloning, which this host never
                    // does.
                    CopyFields(sc, kv.Value, map, 0);
                    (kv.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                }
            root.m_name += "(Clone)";
            if (parent) root.transform.SetParent(parent, false);
            else
            {
                if (src.transform.m_parent is not null) { root.transform.localPosition = src.transform.position; root.transform.localRotation = src.transform.rotation; }
                root.m_scene = NewObjectScene;
                Refresh(root);
            }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, object> map)
        {
            var g = new GameObject(null, s.m_name, s.transform.GetType()) { m_active = s.m_active, layer = s.layer };
            map[s] = g;
            foreach (var c in s.m_comps)
            {
                if (c is Transform) { map[c] = g.transform; continue; }
                var n = (Component)New(c.GetType());
                n.gameObject = g;
                g.m_comps.Add(n);
                map[c] = n;
            }
            foreach (var ch in s.transform.m_children)
            {
                var cg = CloneTree(ch.gameObject, map);
                cg.transform.m_parent = g.transform;
                g.transform.m_children.Add(cg.transform);
            }
            return g;
        }

        static object New(Type t) => t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_fieldCache.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)) l.Add(f);
            return s_fieldCache[type] = l.ToArray();
        }

        /// <summary>
        /// Jagged arrays and lists of arrays or lists pass this test and get copied. Unity's
        /// serializer skips nested collections, so their fields stay at their defaults in a Unity
        /// clone.
        /// </summary>
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t) ||
            (t.IsArray ? t.GetArrayRank() == 1 && Serializable(t.GetElementType())
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serializable(t.GetGenericArguments()[0])
            : !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
              && (t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly));

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the copy. Unity's serializer gives a null field of a
                // plain serializable class a fresh instance instead.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case UnityEventBase e: return e.CloneFor(map);
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(CopyValue(x, map, depth));
                    return list;
            }
            var t = v.GetType();
            // Structs are copied whole, non-serialized fields included, where Unity carries over
            // only their serialized fields. Classes from the UnityEngine assembly are shared by
            // reference between original and copy, where Unity gives the clone its own
            // AnimationCurve or Gradient.
            if (t.IsValueType || t.Assembly == typeof(Object).Assembly) return v;
            if (depth >= 10) return null;
            var r = New(t);
            CopyFields(v, r, map, depth + 1);
            return r;
        }
    }
}
