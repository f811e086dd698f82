// Stand-in for the Unity player's loop: the scene's objects, the messages found by name, coroutines,
// deferred destroys and level loads, and the Host class through which a test or the example does
// what Unity's player does. Own code, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waiting;
        internal float resumeAt;
        internal bool done;
        internal string methodName;

        internal static Coroutine Begin(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, done = routine == null };
            if (routine == null) return c;
            owner.coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal bool Ready
        {
            get
            {
                if (waiting is WaitForSeconds) return Time.time >= resumeAt;
                Coroutine inner = waiting as Coroutine;
                if (inner != null) return inner.done;
                WWW www = waiting as WWW;
                if (www != null) return www.isDone;
                AsyncOperation op = waiting as AsyncOperation;
                if (op != null) return op.isDone;
                return true;
            }
        }

        internal void Advance()
        {
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
                waiting = routine.Current;
                WaitForSeconds wait = waiting as WaitForSeconds;
                if (wait != null) resumeAt = Time.time + wait.seconds;
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Jumps from 0 to 1 when done; Unity reports progress in between while loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
        public static float realtimeSinceStartup { get; internal set; }
    }

    static class Messages
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) { found = m; break; }
            cache[key] = found;
            return found;
        }

        internal static object Invoke(object target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            return Call(target, m, value);
        }

        internal static object Call(object target, MethodInfo m, object value)
        {
            try
            {
                ParameterInfo[] parameters = m.GetParameters();
                if (parameters.Length == 1 && value is IConvertible && parameters[0].ParameterType.IsPrimitive && value.GetType() != parameters[0].ParameterType)
                    value = Convert.ChangeType(value, parameters[0].ParameterType);
                return m.Invoke(target, parameters.Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = Find(c.GetType(), name);
                if (m == null) continue;
                received = true;
                Call(c, m, value);
            }
            return received;
        }
    }

    static class Scene
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static string pendingLevel;
        internal static bool quitting;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (found != null) break;
            }
            types[name] = found;
            return found;
        }

        static void Message(MonoBehaviour b, string name)
        {
            MethodInfo m = Messages.Find(b.GetType(), name);
            if (m != null) Messages.Call(b, m, null);
        }

        internal static void Wake(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Message(b, "Awake"); }
            if (b.enabled && !b.destroyed) Message(b, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool nowActive = go.activeInHierarchy;
            if (wasActive == nowActive) return;
            foreach (Transform t in go.transform.SelfAndDescendants())
            {
                if (t.gameObject != go && !t.gameObject.selfActive) continue;
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null || b.destroyed) continue;
                    if (nowActive) Wake(b);
                    else
                    {
                        if (b.enabled) Message(b, "OnDisable");
                        b.coroutines.Clear();
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else Message(b, "OnDisable");
        }

        internal static void QueueDestroy(Object obj, float when)
        {
            obj.pendingDestroy = true;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, when));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToArray())
                {
                    foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c, t.gameObject.activeInHierarchy);
                    t.gameObject.destroyed = true;
                    Objects.Remove(t.gameObject);
                }
                go.transform.SetParentLocal(null);
            }
            else if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && !b.destroyed)
            {
                if (active && b.enabled) Message(b, "OnDisable");
                if (b.awoken) Message(b, "OnDestroy");
                b.coroutines.Clear();
            }
            c.destroyed = true;
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> all = new List<MonoBehaviour>();
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && b.enabled && !b.destroyed) all.Add(b);
                }
            }
            return all;
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        /// <summary>Destroyed before its Start: Unity gives it no Start, and so no Update.</summary>
        static bool Doomed(MonoBehaviour b)
        {
            if (b.pendingDestroy) return true;
            for (Transform t = b.transform; t != null; t = t.parent) if (t.gameObject.pendingDestroy) return true;
            return false;
        }

        internal static void Frame(float step)
        {
            // Takes the whole step however long it is; Unity caps deltaTime at
            // Time.maximumDeltaTime.
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            // Moves forward by the host's step instead of reading the real clock as Unity does, so
            // it keeps pace with the simulated frames.
            Time.realtimeSinceStartup += step;

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started || !Live(b) || Doomed(b)) continue;
                b.started = true;
                MethodInfo start = Messages.Find(b.GetType(), "Start");
                if (start == null) continue;
                IEnumerator routine = Messages.Call(b, start, null) as IEnumerator;
                if (routine != null) Coroutine.Begin(b, routine);
            }
            foreach (MonoBehaviour b in Behaviours()) if (b.started && Live(b)) Message(b, "Update");
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null) StepCoroutines(b);
                    Animation anim = c as Animation;
                    if (anim != null && anim.enabled && !anim.destroyed) anim.Advance(Time.deltaTime);
                    ParticleSystem ps = c as ParticleSystem;
                    if (ps != null && !ps.destroyed) ps.Advance(Time.deltaTime);
                }
            }
            foreach (MonoBehaviour b in Behaviours()) if (b.started && Live(b)) Message(b, "LateUpdate");

            foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
            {
                if (d.Value > Time.time) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }

            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                foreach (GameObject go in Objects.ToArray())
                    if (go && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
                destroyQueue.RemoveAll(d => d.Key.destroyed);
                Application.loadedLevelName = level;
                if (Host.SceneLoader != null) Host.SceneLoader(level);
            }
            if (quitting) Quit();
        }

        /// <summary>
        /// The player quits at the end of the frame: every behaviour hears OnApplicationQuit, the
        /// loaded scene's before those kept across loads, then every object is torn down.
        /// </summary>
        static void Quit()
        {
            quitting = false;
            foreach (MonoBehaviour b in Behaviours().OrderBy(b => b.transform.root.gameObject.keepOnLoad))
                if (Live(b)) Message(b, "OnApplicationQuit");
            foreach (GameObject go in Objects.ToArray())
                if (go && go.transform.parent == null) DestroyNow(go);
            destroyQueue.Clear();
            Host.HasQuit = true;
        }

        static void StepCoroutines(MonoBehaviour b)
        {
            if (b.coroutines.Count == 0) return;
            foreach (Coroutine c in b.coroutines.ToArray())
            {
                if (b.destroyed) break;
                if (!c.done && c.Ready) c.Advance();
            }
            b.coroutines.RemoveAll(c => c.done);
        }

        internal static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && !b.destroyed && b.awoken && b.enabled && go.activeInHierarchy) Message(b, "OnDisable");
                }
            foreach (GameObject go in Objects.ToArray())
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            Objects.Clear();
            destroyQueue.Clear();
            pendingLevel = null;
            quitting = false;
        }
    }

    /// <summary>
    /// The host's part, which Unity's player does: runs frames, resets the scene, feeds Input, loads
    /// scenes through a loader that the host gives, and keeps the log for the host to read.
    /// </summary>
    public static class Host
    {
        public static Action<string> SceneLoader;
        public static bool HasQuit { get; internal set; }
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> Errors = new List<string>();

        public static void Step(float seconds) { Scene.Frame(seconds); Input.EndFrame(); }

        public static void Run(float seconds, float step = 1f / 30f)
        {
            for (float t = 0f; t < seconds; t += step) Step(step);
        }

        public static void Reset()
        {
            Scene.Reset();
            Resources.Unload();
            Random.Reset();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Input.touchList.Clear();
            Input.keys.Clear();
            Log.Clear();
            Errors.Clear();
            SceneLoader = null;
            HasQuit = false;
            Application.loadedLevelName = "";
        }

        public static string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
            set { Application.persistentDataPath = value; }
        }

        public static void Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Input.touchList.RemoveAll(t => t.fingerId == fingerId);
            Input.touchList.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        public static void Key(KeyCode key, bool down)
        {
            if (down) Input.keys.Add(key); else Input.keys.Remove(key);
        }
    }
}
