// Stand-in for the Unity engine: the player loop (Awake, Start, Update, LateUpdate, OnTriggerEnter, OnMouseEnter), Time and the host API.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Deltas are fixed per frame: frameTime (unscaled) and frameTime × timeScale, read at the frame's start.</summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>The real time a fixed step of fixedDeltaTime game time takes.</summary>
        public static float fixedUnscaledDeltaTime => timeScale > 0 ? fixedDeltaTime / timeScale : fixedDeltaTime;

        internal static void BeginFrame(float frameTime)
        {
            unscaledDeltaTime = frameTime;
            deltaTime = frameTime * timeScale;
        }
    }

    public static class EngineHost
    {
        /// <summary>Unscaled seconds per frame.</summary>
        public static float frameTime = 1f / 60f;
        static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>Runs count frames, each paced to frameTime of wall-clock time (an overrunning frame is not caught up).</summary>
        public static void RunFrames(int count)
        {
            double next = clock.Elapsed.TotalSeconds;
            for (int i = 0; i < count; i++)
            {
                EngineLoop.Frame();
                next += frameTime;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                else
                {
                    next = clock.Elapsed.TotalSeconds;
                }
            }
        }

        /// <summary>Every GameObject in the scene (not assets), parents before children, in creation/sibling order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform root in EngineLoop.roots)
            {
                Walk(root, list);
            }
            return list;
        }

        static void Walk(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                Walk(child, list);
            }
        }
    }

    /// <summary>
    /// The scene and its frame: (first frame only) every pending Awake in creation order; pending Starts; OnMouseEnter;
    /// Update; OnTriggerEnter; LateUpdate. Messages are found by name on the Behaviours (MonoBehaviours and engine ones such as Animator) of active scene objects.
    /// After the first frame has begun, Awake runs as soon as a behaviour is added to, instantiated into or activated in the scene.
    /// </summary>
    static class EngineLoop
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static long lastId;
        static bool running;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static Collider underMouse;

        internal static void AddRoot(Transform t)
        {
            if (!t.gameObject.isAsset)
            {
                roots.Add(t);
            }
        }

        internal static bool InScene(GameObject go)
        {
            Transform t = go.transform;
            while (t.parentT != null)
            {
                t = t.parentT;
            }
            return !go.destroyed && !t.gameObject.isAsset;
        }

        /// <summary>Not destroyed, on an active GameObject of the scene.</summary>
        internal static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && InScene(c.gameObject);

        internal static void Wake(GameObject go)
        {
            if (!running || !go.activeInHierarchy || !InScene(go))
            {
                return;
            }
            List<Behaviour> list = new List<Behaviour>();
            Gather(go.transform, list);
            Awake(list);
        }

        static void Awake(List<Behaviour> list)
        {
            foreach (Behaviour b in list)
            {
                if (!b.awoken && Live(b))
                {
                    b.awoken = true;
                    Send(b, "Awake", null);
                }
            }
        }

        static void Gather(Transform t, List<Behaviour> list)
        {
            if (!t.gameObject.active)
            {
                return;
            }
            foreach (Component c in t.gameObject.components)
            {
                if (c is Behaviour b)
                {
                    list.Add(b);
                }
            }
            foreach (Transform child in t.children)
            {
                Gather(child, list);
            }
        }

        static List<Behaviour> Behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (Transform root in roots)
            {
                Gather(root, list);
            }
            return list;
        }

        internal static void Frame()
        {
            Time.BeginFrame(EngineHost.frameTime);
            Input.BeginFrame();
            if (!running)
            {
                running = true;
                List<Behaviour> all = Behaviours();
                all.Sort((a, b) => a.id.CompareTo(b.id));
                Awake(all);
            }
            for (bool any = true; any;)
            {
                any = false;
                foreach (Behaviour b in Behaviours())
                {
                    if (b.awoken && !b.started && b.enabled && Live(b))
                    {
                        b.started = any = true;
                        Send(b, "Start", null);
                    }
                }
            }
            MouseEnter();
            foreach (Behaviour b in Behaviours())
            {
                if (b.started && b.enabled && Live(b))
                {
                    Send(b, "Update", null);
                }
            }
            Triggers();
            foreach (Behaviour b in Behaviours())
            {
                if (b.started && b.enabled && Live(b))
                {
                    Send(b, "LateUpdate", null);
                }
            }
        }

        /// <summary>OnTriggerEnter(other) to the behaviours of a trigger's GameObject when it starts to overlap another live collider.</summary>
        static void Triggers()
        {
            List<Collider> live = colliders.FindAll(c => c.enabled && Live(c));
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            foreach (Collider t in live)
            {
                if (!t.isTrigger)
                {
                    continue;
                }
                foreach (Collider o in live)
                {
                    if (o.gameObject != t.gameObject && t.Overlaps(o))
                    {
                        now.Add((t, o));
                        if (!touching.Contains((t, o)))
                        {
                            entered.Add((t, o));
                        }
                    }
                }
            }
            touching = now;
            foreach ((Collider t, Collider o) in entered)
            {
                if (Live(t) && Live(o))
                {
                    SendAll(t.gameObject, "OnTriggerEnter", o);
                }
            }
        }

        /// <summary>OnMouseEnter to the behaviours of the collider hit by a ray from Camera.main through the mouse, when that collider changes.</summary>
        static void MouseEnter()
        {
            Camera cam = Camera.main;
            Collider hit = null;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit info))
            {
                hit = info.collider;
            }
            if (!ReferenceEquals(hit, underMouse))
            {
                underMouse = hit;
                if (hit != null)
                {
                    SendAll(hit.gameObject, "OnMouseEnter", null);
                }
            }
        }

        static void SendAll(GameObject go, string message, Collider argument)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken && Live(b))
                {
                    Send(b, message, argument);
                }
            }
        }

        /// <summary>Calls the instance method of that name (any access, declared on the behaviour's class or a base) and logs what it throws, as Unity does.</summary>
        static void Send(Behaviour b, string message, Collider argument)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                Type[] signature = message == "OnTriggerEnter" ? new[] { typeof(Collider) } : Type.EmptyTypes;
                for (Type k = type; method == null && k != typeof(Behaviour); k = k.BaseType)
                {
                    method = k.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, signature, null);
                }
                methods[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(b, argument == null ? null : new object[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine("Exception in " + type.Name + "." + message + ": " + e.InnerException);
            }
        }
    }
}
