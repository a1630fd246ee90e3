// Stand-in for the Unity engine (UnityEngine): only the members that the game's scripts and the example call.
// Objects live in a World (World.cs), which runs their frames as the Unity player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // At the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            if (obj is not null) World.Current.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).keep = true;

        public static T FindObjectOfType<T>() where T : Object => World.Current.Objects.SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        // A clone of the prefab, its children and components; the clone's fields point at the clone's own objects.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is GameObject g)
                    ((GameObject)pair.Value).transform.position = position + (g.transform.position - source.transform.position);
                else if (pair.Key is not Transform)
                    foreach (FieldInfo field in SerializedFields.Of(pair.Key.GetType()))
                    {
                        object value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object copy) ? copy : value);
                    }
            }
            clone.name = source.name + "(Clone)";
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { layer = source.layer, active = source.active };
            clone.transform.parent = parent;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
                map[c] = clone.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in source.transform.children)
                Clone(child.gameObject, clone.transform, map);
            return clone;
        }

        // Unity's null: a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object obj) => obj != null;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly World world = World.Current;
        internal bool active = true;
        internal bool keep;

        public int layer;
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            world?.objects.Add(this);
        }

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // By name, or by path ("Canvas/SelectButtons/Wood/Button"); active objects only.
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            return World.Current.Objects.FirstOrDefault(g => Matches(g, path, path.Length - 1));
        }

        static bool Matches(GameObject g, string[] path, int i) =>
            g.name == path[i] && (i == 0 || (g.transform.parent is not null && Matches(g.transform.parent.gameObject, path, i - 1)));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Runs to its first yield now, then a step each frame after Update.
        public void StartCoroutine(IEnumerator routine)
        {
            if (World.Safe(routine.MoveNext)) gameObject.world.coroutines.Add((this, routine));
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Sprite : Object { }

    public class Canvas : Component { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            float dx = target.x - current.x, dy = target.y - current.y, distance = (float)Math.Sqrt(dx * dx + dy * dy);
            if (distance <= maxDistanceDelta || distance == 0) return target;
            return new Vector2(current.x + dx / distance * maxDistanceDelta, current.y + dy / distance * maxDistanceDelta);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        // As loose as Unity's.
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
        }

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int Abs(int value) => Math.Abs(value);
    }

    // Shared by all the worlds of the process.
    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => minInclusive < maxExclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        // Printed with the world's name in front, and kept in the world's Log.
        public static void Log(object message)
        {
            World.Current?.Log.Add($"{message}");
            Console.WriteLine($"{World.Current?.Name}: {message}");
        }
    }

    public static class Application
    {
        public static void Quit() => World.Current.HasQuit = true;
    }

    // Handed on to Newtonsoft.Json.
    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
