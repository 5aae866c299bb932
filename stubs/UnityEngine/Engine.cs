// Stand-in for the Unity engine's player loop and its global state (Time, Input, Screen,
// Application, SystemInfo, QualitySettings, LayerMask, Debug). The host program builds the scene,
// then calls Engine.Step once a frame; Engine sends the scripts their messages in the engine's
// order. Engine, Input.Press/Release and the setters are the host's side, not the engine's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        internal static List<(MonoBehaviour behaviour, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static double time;
        static double fixedTime;
        static long frame;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public long yieldedAt;
            public double resumeAt;
        }

        // Forgets the whole scene and its timers, as a fresh start of the engine.
        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            objects = new List<GameObject>();
            doomed = new List<GameObject>();
            invokes = new List<(MonoBehaviour, string, double)>();
            routines = new List<Routine>();
            time = fixedTime = 0;
            frame = 0;
            Input.EndFrame();
            GUI.drawn.Clear();
        }

        // A prefab: an object the scene keeps to clone, which gets no messages and is never seen.
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.prefab = true;
            return prefab;
        }

        internal static List<T> Live<T>() where T : Component
        {
            var live = new List<T>();
            foreach (GameObject go in objects)
                if (go.activeInHierarchy)
                    foreach (Component component in go.components)
                        if (component is T found) live.Add(found);
            return live;
        }

        static List<MonoBehaviour> Running() => Live<MonoBehaviour>().Where(b => b.enabled && b.started).ToList();

        public static void Step(float deltaTime)
        {
            frame++;
            time += deltaTime;
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.enabled && !b.started).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            while (fixedTime + Time.fixedDeltaTime <= time + 1e-9)
            {
                fixedTime += Time.fixedDeltaTime;
                foreach (MonoBehaviour b in Running()) Call(b, "FixedUpdate");
                Physics.Step();
            }
            // No LateUpdate follows Update here, whereas Unity sends LateUpdate to every running
            // behaviour after Update.
            foreach (MonoBehaviour b in Running()) Call(b, "Update");
            foreach (var due in invokes.Where(i => i.at <= time).ToList())
            {
                invokes.Remove(due);
                if (due.behaviour.alive) Call(due.behaviour, due.method);
            }
            foreach (Routine r in routines.ToList())
            {
                if (!r.owner.alive) routines.Remove(r);
                else if (r.yieldedAt < frame && r.resumeAt <= time) Advance(r);
            }
            Camera camera = Camera.main;
            foreach (Renderer r in Live<Renderer>())
            {
                bool visible = camera != null && camera.Sees(r.transform);
                if (visible && !r.wasVisible)
                    foreach (MonoBehaviour b in r.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(b, "OnBecameVisible");
                r.wasVisible = visible;
            }
            GUI.drawn.Clear();
            // OnGUI runs once a frame here, while Unity calls it at least twice a frame, for the
            // layout and repaint events.
            foreach (MonoBehaviour b in Running()) Call(b, "OnGUI");
            foreach (GameObject go in doomed.ToList()) Remove(go);
            doomed.Clear();
            Input.EndFrame();
        }

        // Sends a message by name to every active behaviour that declares it.
        public static void Send(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.enabled)) Call(b, message, args);
        }

        internal static void Call(MonoBehaviour behaviour, string name, params object[] args)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                methods[(type, name)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                // As in the engine, a script's exception is logged and the frame goes on.
                Debug.LogError(e.InnerException);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Advance(routine)) routines.Add(routine);
        }

        static bool Advance(Routine routine)
        {
            bool more;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(routine);
                return false;
            }
            routine.yieldedAt = frame;
            // Any yielded value other than WaitForSeconds, including another coroutine or
            // WaitForEndOfFrame, resumes on the next frame, whereas Unity waits for a nested
            // coroutine to finish.
            routine.resumeAt = routine.body.Current is WaitForSeconds wait ? time + wait.seconds : 0;
            return true;
        }

        static void Remove(GameObject go)
        {
            if (go.destroyed) return;
            go.transform.parent?.children.Remove(go.transform);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        // Instantiate: the whole hierarchy, every component with the original's settings, as a
        // root object at the original's position and scale; its behaviours get Awake at once.
        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component component) ((Component)pair.Value).CopyFrom(component, map);
            copy.transform.localPosition = source.transform.position;
            copy.transform.localScale = source.transform.lossyScale;
            foreach (MonoBehaviour b in copy.GetComponentsInChildren<MonoBehaviour>()) Call(b, "Awake");
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer };
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null)
            {
                go.transform.SetParent(parent);
                go.transform.localPosition = source.transform.localPosition;
                go.transform.localScale = source.transform.localScale;
            }
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                clone.gameObject = go;
                go.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at Unity's default of 0.02 s, which Unity lets scripts change.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Input
    {
        static bool down, up;

        public static Vector3 mousePosition { get; set; }

        // The host presses or releases the pointer for the next frame.
        public static void Press() => down = true;
        public static void Release() => up = true;

        internal static void EndFrame() => down = up = false;

        /// <summary>
        /// The button name is ignored: every name reports the host's one pointer press, unlike
        /// Unity, which reads the named button from its input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => down;
        public static bool GetButtonUp(string buttonName) => up;
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; }
        public static string streamingAssetsPath { get; set; }
        public static string identifier { get; set; }
        public static string version { get; set; }
        /// <summary>
        /// Only stored: frames run at whatever pace the host steps them, while Unity caps the frame
        /// rate with this value.
        /// </summary>
        public static int targetFrameRate { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Returns the machine name here, where Unity gives a device-specific id string.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static string deviceModel => System.Runtime.InteropServices.RuntimeInformation.OSArchitecture + " " + Environment.MachineName;
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
    }

    public static class LayerMask
    {
        // The scene's layer table, by number; the host declares it.
        public static readonly string[] names = new string[32];

        /// <summary>
        /// The built-in layers have no names here, so NameToLayer("Default") gives -1 where Unity
        /// gives 0.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
    }
}
