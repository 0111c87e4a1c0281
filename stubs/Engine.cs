// Stand-in for the Unity engine: the player loop, scene loading and destruction, driven by a host program.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(GameObject target, double at)> doomed = new List<(GameObject, double)>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool held;
        internal static string pendingScene;
        internal static double now;

        // The host registers how each scene is built, as the editor's scene files would hold it.
        public static void AddScene(string name, Action build)
        {
            builders[name] = build;
        }

        // Destroys everything, kept objects too, and loads the scene afresh.
        public static void Start(string scene)
        {
            objects.ForEach(g => g.kept = false);
            coroutines.Clear();
            doomed.Clear();
            Input.Clear();
            Physics2D.Clear();
            Time.timeScale = 1f;
            now = 0;
            pendingScene = null;
            Load(scene);
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        private static void Frame()
        {
            Each(null);
            // FixedUpdate and the physics step run exactly once per frame while time runs, and
            // each frame adds a fixed 0.02 s scaled by timeScale. In Unity, the number of fixed
            // steps per frame follows the real elapsed time.
            if (Time.timeScale > 0f)
            {
                Each("FixedUpdate");
                Physics2D.Step();
            }
            Each("Update");
            now += 0.02 * Time.timeScale;
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                coroutine.Resume();
            }
            Input.EndFrame();
            foreach ((GameObject target, double at) entry in doomed.Where(d => d.at <= now + 1e-6).ToList())
            {
                doomed.Remove(entry);
                Kill(entry.target);
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        // Start where it is due, then the message, to every enabled behaviour on an active object.
        private static void Each(string message)
        {
            foreach (MonoBehaviour behaviour in Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                if (!behaviour.enabled || !behaviour.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
                if (message != null)
                {
                    Send(behaviour, message);
                }
            }
        }

        private static void Load(string scene)
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent is null && !g.kept).ToList())
            {
                Kill(go);
            }
            int first = objects.Count;
            held = true;
            builders[scene]();
            held = false;
            foreach (GameObject go in objects.Skip(first).Where(g => g.transform.parent is null && g.activeInHierarchy).ToList())
            {
                go.Notify(true);
            }
            SceneManager.Loaded(scene);
        }

        internal static IEnumerable<GameObject> Active() => objects.Where(g => g.activeInHierarchy);

        internal static void Wake(MonoBehaviour behaviour, bool active)
        {
            if (active && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled)
            {
                Send(behaviour, active ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>
        /// Only OnDisable is sent here; Unity also sends OnDestroy to the behaviours of a destroyed
        /// object.
        /// </summary>
        internal static void Kill(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                go.Notify(false);
            }
            go.transform.Detach();
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component component in go.components)
            {
                component.destroyed = true;
                if (component is Transform transform)
                {
                    transform.children.ForEach(c => MarkDestroyed(c.gameObject));
                }
            }
        }

        // The fields that a component's own classes declare, private ones too.
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        yield return field;
                    }
                }
            }
        }

        // Calls a message method by name, private ones too; an exception is printed and play goes on.
        internal static void Send(MonoBehaviour behaviour, string name, params object[] arguments)
        {
            (Type, string) key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}
