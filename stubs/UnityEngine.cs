// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI). Unity itself is not rebuilt: this holds only the
// members that the game's scripts call, and the part of Unity's player loop that they rest on (Start, Update,
// coroutines, Invoke, trigger messages). Engine is the host's part: it starts an empty scene, advances the game in
// fixed frames and delivers OnTriggerEnter when an object enters a trigger.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.UI { }

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
        }

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * MathF.PI / 360f, s = MathF.Sin(half) / Vector3.Distance(axis, default);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v + 2w(q x v) + 2 q x (q x v), with q the vector part.
            Vector3 u = new Vector3(q.x, q.y, q.z), t = Cross(u, v) * 2;
            return v + t * q.w + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values stay in memory only, for this process; Unity's PlayerPrefs write them to disk so
        /// that they last between runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public class GameObject
    {
        public string name;
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain world position: moving a parent leaves its children where they are, unlike
        /// Unity, where children follow their parent.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        /// <summary>Turns position and rotation by angle degrees about the axis through point.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collider : Component { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class AudioClip
    {
        public string name;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, since clips here have no length. In Unity, a clip that
        /// is not looping stops playing on its own when it reaches its end.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine at once up to its first yield; Engine resumes it when its wait has run out.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.now + time));

        /// <summary>Calls a message method by name; as in Unity, an exception in it is logged and the game goes on.</summary>
        internal void Call(string method, params object[] args)
        {
            try
            {
                GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    /// <summary>The host's part: Unity's player loop and physics messages, in fixed frames.</summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame is 0.02 s, so deltaTime never changes; in Unity it varies with the frame
        /// rate.
        /// </summary>
        public const float frame = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(IEnumerator routine, double due, int frame)> waiting = new List<(IEnumerator, double, int)>();
        static int frames;
        internal static double now;

        public static void NewScene()
        {
            objects.Clear();
            invokes.Clear();
            waiting.Clear();
            frames = 0;
            now = 0;
        }

        public static void Advance(float seconds)
        {
            for (int n = (int)Math.Round(seconds / frame); n > 0; n--)
            {
                Step();
            }
        }

        /// <summary>Delivers OnTriggerEnter to the body's behaviours, as physics does when it enters an active trigger.</summary>
        public static void Enter(GameObject body, GameObject trigger)
        {
            Collider collider = trigger.GetComponent<Collider>();
            if (collider == null || !trigger.activeInHierarchy || !body.activeInHierarchy) return;
            // The message goes only to the body's scripts, and neither a Collider on the body nor
            // a Rigidbody is required. Unity needs a Rigidbody involved and sends OnTriggerEnter
            // to the scripts on both objects.
            foreach (MonoBehaviour behaviour in body.components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call("OnTriggerEnter", collider);
            }
        }

        static void Step()
        {
            frames++;
            now = frames * (double)frame;
            Time.deltaTime = frame;

            List<MonoBehaviour> live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
                .OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in live.Where(b => b.enabled && b.gameObject.activeInHierarchy))
            {
                behaviour.Call("Update");
            }

            foreach (var due in invokes.Where(i => i.due <= now + 1e-6).ToList())
            {
                invokes.Remove(due);
                due.owner.Call(due.method);
            }
            foreach (var due in waiting.Where(w => w.frame < frames && w.due <= now + 1e-6).ToList())
            {
                waiting.Remove(due);
                Resume(due.routine);
            }
        }

        internal static void Resume(IEnumerator routine)
        {
            bool running;
            try
            {
                running = routine.MoveNext();
            }
            catch (Exception e)
            {
                // As in Unity, the exception is logged and ends only this coroutine.
                Console.Error.WriteLine(e);
                running = false;
            }
            if (running)
            {
                waiting.Add((routine, now + ((routine.Current as WaitForSeconds)?.seconds ?? 0), frames));
            }
        }
    }
}
