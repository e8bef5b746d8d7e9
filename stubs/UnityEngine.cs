// Stand-in for the Unity engine's core (UnityEngine): objects, components, behaviours, the frame
// loop with coroutines, Time, Screen, PlayerPrefs, Debug and Application. Nothing is rendered; the
// host (example/) builds the scene and drives the loop through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This only sets the flag. Unity also calls OnEnable or OnDisable on the object's
        /// behaviours, which this stub never does.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public IEnumerable<Component> GetComponents() => components;

        // Calls the method of that name on every behaviour of this object, as Unity does.
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
                return;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
                Engine.Invoke(behaviour, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Vector3 position
        {
            // Only parent positions are added. Unity's world position also applies each parent's
            // rotation and scale, which this stub ignores.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class Coroutine { }

    public class MonoBehaviour : Component
    {
        internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        public static void print(object message) => Debug.Log(message);

        // Runs the body up to its first yield at once; the rest runs one step a frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The yielded value is ignored, so a yielded WaitForSeconds or nested routine lasts
            // one frame here, while Unity waits for it.
            if (routine.MoveNext())
                coroutines.Add(routine);
            return new Coroutine();
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopAllCoroutines() => coroutines.Clear();
    }

    // The part of Unity that runs a loaded scene: Awake, Start, then frames of Update and coroutines.
    public static class Engine
    {
        public const int FramesPerSecond = 60;
        public static readonly List<GameObject> objects = new List<GameObject>();

        private static IEnumerable<MonoBehaviour> Behaviours =>
            objects.SelectMany(o => o.GetComponents()).OfType<MonoBehaviour>().ToList();

        public static void Reset()
        {
            objects.Clear();
            Time.timeScale = 1;
        }

        public static void Launch()
        {
            // Awake and Start reach behaviours on inactive objects too, which Unity skips until
            // activation. Behaviours added after Launch get neither.
            foreach (MonoBehaviour behaviour in Behaviours)
                Invoke(behaviour, "Awake", null);
            foreach (MonoBehaviour behaviour in Behaviours)
                Invoke(behaviour, "Start", null);
        }

        public static void Frame()
        {
            List<MonoBehaviour> active = Behaviours.Where(b => b.gameObject.activeInHierarchy).ToList();
            foreach (MonoBehaviour behaviour in active)
                Invoke(behaviour, "Update", null);
            // Coroutines also advance on inactive objects. Unity stops a behaviour's coroutines
            // when its object is deactivated.
            foreach (MonoBehaviour behaviour in Behaviours)
                foreach (IEnumerator routine in behaviour.coroutines.ToList())
                    if (behaviour.coroutines.Contains(routine) && !routine.MoveNext())
                        behaviour.coroutines.Remove(routine);
        }

        internal static void Invoke(MonoBehaviour behaviour, string methodName, object value)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
                return;
            method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// This is a fixed step of timeScale sixtieths of a second, where Unity measures the real
        /// frame time.
        /// </summary>
        public static float deltaTime => timeScale / Engine.FramesPerSecond;
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// This only raises quitting, while Unity's Quit also ends the player.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    // Saved values, kept in PlayerPrefs.txt in the working directory (one "key<TAB>value" a line).
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FileName))
                        foreach (string line in File.ReadAllLines(FileName))
                            values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
                }
                return values;
            }
        }

        private static void Write() => File.WriteAllLines(FileName, Values.Select(v => v.Key + "\t" + v.Value));

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Write();
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static int GetInt(string key) => HasKey(key) ? int.Parse(GetString(key)) : 0;

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }
    }
}
