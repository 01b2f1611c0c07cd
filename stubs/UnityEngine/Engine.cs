// Stand-in for the Unity engine's player loop. Not part of Unity's API: the host drives it.
// LoadScene/StartScene bracket the scene's construction (Awake and OnEnable run once the scene is
// built), Step runs one frame: Start, Update, Rigidbody2D motion, coroutines and Invoke, OnGUI,
// coroutines waiting for the end of the frame, then the frame's Destroy calls. An exception in a
// callback is logged and the loop goes on.
// Callbacks posted to the main thread's SynchronizationContext run at the start of a frame, in order.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene's objects, coroutines, pending Invoke calls, deferred actions and destroy
    /// requests in static lists, which LoadScene empties and Step walks once per frame. Instantiate
    /// clones a hierarchy while holding lifecycle calls until the copy is complete. Of Unity's
    /// messages, only Awake, OnEnable, Start, Update, OnGUI, OnDisable and OnDestroy are ever sent.
    /// There is no FixedUpdate, LateUpdate, collision or trigger message.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, MethodInfo method, float at)> invokes = new List<(MonoBehaviour, MethodInfo, float)>();
        static readonly List<(int frame, Action action)> later = new List<(int, Action)>();
        static readonly HashSet<Object> toDestroy = new HashSet<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static readonly MainThreadContext mainThread = new MainThreadContext();

        /// <summary>The main thread's context: WebClient's async events are posted here.</summary>
        class MainThreadContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;
        }

        public static int FrameCount { get; private set; }
        /// <summary>True while the end-of-frame coroutines run, when the frame is drawn.</summary>
        internal static bool EndOfFrame { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>Forgets the previous scene and holds lifecycle calls until StartScene.</summary>
        public static void LoadScene()
        {
            foreach (var go in objects.Where(g => g.transform.parent is null).ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); later.Clear(); toDestroy.Clear(); mainThread.posted.Clear();
            SynchronizationContext.SetSynchronizationContext(mainThread);
            Time.Reset();
            Input.Release();
            Input.EndFrame();
            GUI.Reset();
            QuitRequested = false;
            FrameCount = 0;
            loading = true;
        }

        public static void StartScene()
        {
            loading = false;
            foreach (var go in objects.ToList()) Refresh(go);
        }

        /// <summary>Takes a built object out of the scene: a template for Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            foreach (Transform child in go.transform) MakePrefab(child.gameObject);
            return go;
        }

        internal static void Register(GameObject go) => objects.Add(go);
        public static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !g.isPrefab).ToList();

        internal static IEnumerable<Object> FindObjectsOfType(Type type)
            => SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType);

        /// <summary>Runs action at the start of a later frame (SDK stand-ins answer this way).</summary>
        public static void Later(Action action, int frames = 1) => later.Add((FrameCount + frames, action));

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m is null && t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static object Call(object target, MethodInfo method, params object[] args)
        {
            try
            {
                return method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        static void Message(MonoBehaviour b, string name)
        {
            var result = Call(b, Method(b.GetType(), name));
            if (result is IEnumerator routine) StartCoroutine(b, routine);
        }

        /// <summary>Brings every behaviour under go in line with its active and enabled state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (loading || go.isPrefab || go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Message(b, "Awake");
                }
                bool live = active && b.enabled && !b.destroyed;
                if (live == b.live) continue;
                b.live = live;
                Message(b, live ? "OnEnable" : "OnDisable");
            }
            if (!active) foreach (var b in go.components.OfType<MonoBehaviour>()) StopCoroutines(b);
            foreach (var source in go.components.OfType<AudioSource>().Where(a => !active || !a.enabled)) source.Stop();
            foreach (Transform child in go.transform) Refresh(child.gameObject);
        }

        public static void Step()
        {
            FrameCount++;
            Time.Advance();
            var due = later.Where(l => l.frame <= FrameCount).ToList();
            later.RemoveAll(l => l.frame <= FrameCount);
            foreach (var (_, action) in due)
            {
                try { action(); } catch (Exception e) { Debug.LogException(e); }
            }
            while (mainThread.posted.TryDequeue(out var post))
            {
                try { post.Item1(post.Item2); } catch (Exception e) { Debug.LogException(e); }
            }
            var behaviours = Live();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                if (!b.live) continue;
                b.started = true;
                Message(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.live && b.started && Method(b.GetType(), "Update") is not null)) Message(b, "Update");
            // Bodies move by velocity once per frame, after Update, with no gravity, drag or
            // collisions. Unity's Rigidbody2D is stepped in fixed time steps before Update and
            // falls under gravity by default.
            foreach (var rb in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()))
                rb.transform.position += (Vector3)rb.velocity * Time.deltaTime;
            RunCoroutines();
            foreach (var call in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (!call.owner.destroyed) Call(call.owner, call.method);
            }
            GUI.BeginFrame();
            // OnGUI runs once per frame here. Unity calls it for each GUI event, so it gets at
            // least a layout pass and a repaint pass every frame.
            foreach (var b in Live().Where(b => Method(b.GetType(), "OnGUI") is not null)) Message(b, "OnGUI");
            GUI.EndFrame();
            RunCoroutines(true);
            // Destroy requests are carried out only here, after the end-of-frame coroutines. Those
            // coroutines therefore still see objects destroyed earlier in the frame, while Unity
            // removes them before the frame is drawn.
            foreach (var obj in toDestroy.ToList()) DestroyNow(obj);
            toDestroy.Clear();
            Input.EndFrame();
        }

        static List<MonoBehaviour> Live()
            => SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.live).ToList();

        // ---------- coroutines and Invoke ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner)) co.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void RunCoroutines(bool endOfFrame = false)
        {
            EndOfFrame = endOfFrame;
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed || co.atEndOfFrame != endOfFrame || (co.waiting is not null && co.waiting())) continue;
                Resume(co);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            EndOfFrame = false;
        }

        static void Resume(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                co.waiting = Wait(top.Current);
                co.atEndOfFrame = top.Current is WaitForEndOfFrame;
                if (co.waiting == null && top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                return;
            }
        }

        /// <summary>The condition a yielded value waits on: true while still waiting.</summary>
        static Func<bool> Wait(object yielded)
        {
            int frame = FrameCount;
            switch (yielded)
            {
                case WaitForSeconds w:
                    float until = Time.time + w.seconds;
                    return () => Time.time < until;
                case WWW www:
                    return () => !www.isDone;
                case WaitForEndOfFrame:
                    return null;
                case Coroutine other:
                    return () => !other.done;
                case IEnumerator:
                    return null;
                default:
                    return () => FrameCount <= frame;
            }
        }

        internal static void Invoke(MonoBehaviour owner, string name, float delay)
        {
            var method = Method(owner.GetType(), name);
            if (method is null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add((owner, method, Time.time + delay));
        }

        internal static void CancelInvoke(MonoBehaviour owner) => invokes.RemoveAll(i => i.owner == (object)owner);

        // ---------- Destroy ----------

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is not GameObject && obj is not Component)
            {
                obj.destroyed = true;
                return;
            }
            if (obj is Component c && obj is not Transform)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.live) Message(b, "OnDisable");
                    if (b.awoken) Message(b, "OnDestroy");
                    StopCoroutines(b);
                    CancelInvoke(b);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            foreach (var b in go.components.OfType<MonoBehaviour>())
            {
                if (b.live) Message(b, "OnDisable");
                if (b.awoken) Message(b, "OnDestroy");
                StopCoroutines(b);
                CancelInvoke(b);
            }
            foreach (var part in go.components) part.destroyed = true;
            go.transform.parentTransform?.children.Remove(go.transform);
            go.transform.parentTransform = null;
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---------- Instantiate ----------

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasLoading = loading;
            loading = true;
            var copy = Clone(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            loading = wasLoading;
            Refresh(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1))
            {
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (Transform child in source.transform)
            {
                var childCopy = Clone(child.gameObject, map);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        /// <summary>Copies what Unity serializes: public and [SerializeField] fields of the game's
        /// classes, and the engine components' own state.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t is not null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t.Assembly != engineAssembly && !f.IsPublic && f.GetCustomAttribute<SerializeField>() is null) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string:
                    return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            // Delegates, core-library types such as Dictionary, and classes without [Serializable]
            // reach the clone as the very same reference. Unity does not serialize these, so its
            // clone keeps what the field's initializer set.
            if (value is Delegate || type.IsValueType || !type.IsSerializable || type.Assembly == typeof(object).Assembly) return value;
            var clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t is not null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly) f.SetValue(clone, CloneValue(f.GetValue(value), map));
                }
            }
            return clone;
        }
    }
}
