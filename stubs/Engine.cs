// Stand-in for the Unity engine: the loaded scene, the frame loop with its messages, and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<(MonoBehaviour owner, double due, Action run)> schedule =
            new List<(MonoBehaviour, double, Action)>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// One frame of the given length: Start, trigger messages, Update, due invokes and coroutines,
        /// then destroys. Objects created, hidden or destroyed meanwhile don't disturb it.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds;
            // Kept to whole microseconds, so that frames of a float length add up to their game time.
            Time.time = Math.Round(Time.time + seconds, 6);
            List<GameObject> objects = Active(roots).ToList();
            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }

            List<Collider2D> colliders = objects.Select(o => o.GetComponent<Collider2D>()).Where(c => c != null).ToList();
            HashSet<(Collider2D, Collider2D)> overlapping = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Vector3 a = colliders[i].transform.position, b = colliders[j].transform.position;
                    float reach = colliders[i].radius + colliders[j].radius;
                    // Each object's first Collider2D is treated as a circle, and overlapping pairs
                    // get trigger messages whether or not either has a Rigidbody2D. Unity sends 2D
                    // trigger messages only when a Rigidbody2D is involved.
                    if ((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < reach * reach)
                    {
                        overlapping.Add((colliders[i], colliders[j]));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in overlapping)
            {
                foreach (string message in touching.Contains((a, b))
                             ? new[] { "OnTriggerStay2D" }
                             : new[] { "OnTriggerEnter2D", "OnTriggerStay2D" })
                {
                    SendAll(a.gameObject, message, b);
                    SendAll(b.gameObject, message, a);
                }
            }
            // A pair that a message hid stops touching; shown again, it enters anew.
            overlapping.RemoveWhere(pair => !pair.Item1.gameObject.activeInHierarchy || !pair.Item2.gameObject.activeInHierarchy);
            touching = overlapping;

            foreach (MonoBehaviour behaviour in behaviours)
            {
                Send(behaviour, "Update");
            }

            for (int due; (due = schedule.FindIndex(s => s.due <= Time.time)) >= 0;)
            {
                (MonoBehaviour owner, _, Action run) = schedule[due];
                schedule.RemoveAt(due);
                if (owner)
                {
                    run();
                }
            }

            toDestroy.ForEach(o => (o.transform.parent?.children ?? roots).Remove(o.transform));
            toDestroy.ForEach(o => Kill(o.transform));
            toDestroy.Clear();
        }

        internal static IEnumerable<GameObject> Active(IEnumerable<Transform> level) =>
            level.Where(t => t.gameObject.activeSelf)
                .SelectMany(t => Active(t.children).Prepend(t.gameObject));

        /// <summary>Calls the message by name, as the engine does, on a live behaviour of an active object.</summary>
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (behaviour && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.GetType().GetMethod(message, Flags)?.Invoke(behaviour, args);
            }
        }

        static void SendAll(GameObject target, string message, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                Send(behaviour, message, other);
            }
        }

        internal static void Kill(Transform transform)
        {
            transform.gameObject.destroyed = true;
            transform.children.ForEach(Kill);
        }

        internal static void Clear()
        {
            roots.ForEach(Kill);
            roots.Clear();
            schedule.Clear();
            toDestroy.Clear();
            touching.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// A double here; Unity's Time.time is a float.
        /// </summary>
        public static double time { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The scenes that the start registers, by name.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Scene active;

        public static Scene GetActiveScene() => active;

        /// <summary>Destroys the loaded scene and builds the named one.</summary>
        public static void LoadScene(string sceneName)
        {
            // The old scene is destroyed and the new one built during this call, whereas Unity
            // completes a LoadScene in the next frame.
            Engine.Clear();
            active = new Scene { name = sceneName };
            scenes[sceneName]();
        }
    }
}
