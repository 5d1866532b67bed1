// The stand-in's player loop, for the host (the example and the tests). It has no Unity
// counterpart: in Unity the engine itself loads the scene and runs the frames. It also keeps the
// scene's objects and sends the Unity messages that scripts declare (found by reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        private enum Message { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
        private static bool loaded;
        internal static bool quitting;

        // Lets the other stand-ins clear their own static state on Reset.
        internal static event Action Resetting;

        public static bool HasQuit { get; private set; }

        // From PLAYER_DATA_DIR, else "playerdata" in the current directory; created on demand.
        public static string DataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYER_DATA_DIR");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "playerdata" : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Awake and OnEnable for the scene built so far; from now on they run as objects change.
        public static void Load()
        {
            loaded = true;
            Debug.Log("Player: Awake for " + Declaring(Message.Awake, objects.SelectMany(go => go.components).Where(c => c.owner.activeInHierarchy)));
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    Refresh(c);
        }

        public static void Frame(float deltaTime)
        {
            if (!loaded)
                Load();
            Time.frame++;
            Time.deltaTime = deltaTime;
            Time.elapsed += deltaTime;
            List<Component> live = new List<Component>();
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components)
                    if (c.live)
                        live.Add(c);
            if (Time.frame == 1)
                Debug.Log("Player: Start for " + Declaring(Message.Start, live));
            foreach (Component c in live)
            {
                if (c.live && !c.started)
                {
                    c.started = true;
                    Send(c, Message.Start);
                }
            }
            foreach (Component c in live)
                if (c.live && c.started)
                    Send(c, Message.Update);
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (coroutine.Ready)
                    coroutine.Step();
            foreach (Component c in live)
                if (c.live)
                    Send(c, Message.LateUpdate);
            DestroyQueued();
            // Later calls to Frame still send Start, Update and LateUpdate after HasQuit is set;
            // only a host that checks HasQuit, such as the tests' Scene.Run, stops there, whereas
            // in Unity the application ends after OnApplicationQuit.
            if (quitting && !HasQuit)
            {
                foreach (GameObject go in objects.ToArray())
                    foreach (Component c in go.components.ToArray())
                        if (c.awoken && go.activeInHierarchy)
                            Send(c, Message.OnApplicationQuit);
                HasQuit = true;
            }
        }

        // Tests: drop every object at once and start again from an empty player.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            loaded = false;
            quitting = false;
            HasQuit = false;
            Time.frame = 0;
            Time.elapsed = 0;
            Time.deltaTime = 0;
            Input.Clear();
            PlayerPrefs.Reload();
            Resetting?.Invoke();
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!toDestroy.Contains(obj))
                toDestroy.Add(obj);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Refresh(c);
            foreach (Transform child in go.transform.children.ToArray())
                RefreshTree(child.gameObject);
        }

        // Brings a component's messages in line with its state: Awake on the first activation,
        // OnEnable/OnDisable as it goes live or not; an inactive object runs no coroutines.
        internal static void Refresh(Component c)
        {
            if (!loaded || c.destroyed)
                return;
            if (c.owner.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Send(c, Message.Awake);
            }
            bool active = c.owner.activeInHierarchy;
            if (!active)
                StopCoroutines(c);
            bool live = active && c.awoken && c.IsEnabled;
            if (live == c.live)
                return;
            c.live = live;
            Send(c, live ? Message.OnEnable : Message.OnDisable);
        }

        private static void StopCoroutines(Component c)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (ReferenceEquals(coroutine.owner, c))
                    coroutine.Stop();
        }

        private static void DestroyQueued()
        {
            while (toDestroy.Count > 0)
            {
                Object obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (obj.destroyed)
                    continue;
                if (obj is GameObject root)
                {
                    List<Component> all = new List<Component>();
                    foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                        all.AddRange(t.gameObject.components);
                    foreach (Component c in all)
                        Disable(c);
                    foreach (Component c in all)
                        Finish(c);
                    foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                    {
                        t.gameObject.destroyed = true;
                        objects.Remove(t.gameObject);
                    }
                    root.transform.Reparent(null);
                }
                else if (obj is Component c)
                {
                    Disable(c);
                    Finish(c);
                    c.owner.components.Remove(c);
                }
                else
                    obj.destroyed = true;
            }
        }

        private static void Disable(Component c)
        {
            StopCoroutines(c);
            if (c.live)
            {
                c.live = false;
                Send(c, Message.OnDisable);
            }
        }

        private static void Finish(Component c)
        {
            if (c.awoken)
                Send(c, Message.OnDestroy);
            c.destroyed = true;
        }

        // An exception from a script is logged and the frame goes on, as in Unity.
        private static void Send(Component c, Message message)
        {
            MethodInfo method = MessagesOf(c.GetType())[(int)message];
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
                // Any message that returns an IEnumerator is started here as a coroutine, Update
                // included, while Unity lets only some messages, such as Start, be coroutines.
                if (result is IEnumerator routine && c is MonoBehaviour behaviour)
                    behaviour.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        // The script types among the components that declare the message, for the log.
        private static string Declaring(Message message, IEnumerable<Component> components)
        {
            return string.Join(", ", components.Where(c => MessagesOf(c.GetType())[(int)message] != null).Select(c => c.GetType().Name).Distinct());
        }

        // The messages a type declares, with any visibility, itself or in a base class.
        private static MethodInfo[] MessagesOf(Type type)
        {
            if (messages.TryGetValue(type, out MethodInfo[] methods))
                return methods;
            string[] names = Enum.GetNames(typeof(Message));
            methods = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
                for (Type t = type; methods[i] == null && t != typeof(Component) && t != null; t = t.BaseType)
                    methods[i] = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[type] = methods;
            return methods;
        }
    }
}
