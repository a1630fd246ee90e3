// Stand-in for the Unity player, for the example and the tests: each World is one running copy of the game
// (its own objects, loaded scene, NetworkManager and signed-in player); scenes are builders that the example registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class World
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static World Current;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        internal readonly List<GameObject> objects = new List<GameObject>();
        internal readonly List<Object> destroyQueue = new List<Object>();
        internal readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal readonly List<Action> rpcs = new List<Action>();
        internal readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        internal string sceneToLoad;

        public readonly string Name;
        public readonly List<string> Log = new List<string>();
        public bool HasQuit { get; internal set; }

        public World(string name) => Name = name;

        // The active objects, in the order they were made.
        public IEnumerable<GameObject> Objects => objects.Where(g => g.activeInHierarchy);

        // Runs code as this world's; an exception is logged, as in Unity.
        public void Do(Action action)
        {
            World saved = Current;
            Current = this;
            Safe(action);
            Current = saved;
        }

        public T Get<T>(string path) where T : Component
        {
            T found = null;
            Do(() => found = GameObject.Find(path)?.GetComponent<T>());
            return found;
        }

        public void LoadScene(string scene) => Do(() => Load(scene));

        // OnMouseDown of an active object; false when there is none.
        public bool Click(string name)
        {
            GameObject target = null;
            Do(() => (target = GameObject.Find(name))?.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, "OnMouseDown")));
            return target is not null;
        }

        // One frame: RPCs that arrived, Start of new scripts, Update, coroutines, then what was destroyed or loaded.
        public void Step(float deltaTime)
        {
            if (HasQuit) return;
            World saved = Current;
            Current = this;
            Time.deltaTime = deltaTime;
            var routines = coroutines.ToList();
            var calls = rpcs.ToList();
            rpcs.Clear();
            calls.ForEach(call => Safe(call));
            var behaviours = Objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && Alive(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in behaviours)
                if (Alive(b)) Call(b, "Update");
            foreach (var r in routines)
                if (r.owner.destroyed || (r.owner.gameObject.activeInHierarchy && !Safe(r.routine.MoveNext))) coroutines.Remove(r);
            destroyQueue.ForEach(Kill);
            destroyQueue.Clear();
            if (sceneToLoad != null) Load(sceneToLoad);
            Current = saved;
        }

        // Destroys what is not kept, builds the scene and returns its objects.
        internal List<GameObject> Load(string scene)
        {
            sceneToLoad = null;
            objects.Where(g => !Root(g).keep).ToList().ForEach(Kill);
            int count = objects.Count;
            Scenes[scene]();
            return objects.GetRange(count, objects.Count - count);
        }

        static GameObject Root(GameObject g) => g.transform.parent is null ? g : Root(g.transform.parent.gameObject);

        static bool Alive(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        void Kill(Object o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)o;
            objects.Remove(g);
            g.components.ForEach(component => component.destroyed = true);
            g.transform.children.ForEach(child => Kill(child.gameObject));
        }

        internal T Service<T>() where T : new()
        {
            if (!services.ContainsKey(typeof(T))) services[typeof(T)] = new T();
            return (T)services[typeof(T)];
        }

        static void Call(object target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) Safe(() => method.Invoke(target, null));
        }

        internal static bool Safe(Func<bool> step)
        {
            try
            {
                return step();
            }
            catch (Exception e)
            {
                Debug.Log(e is TargetInvocationException ? e.InnerException : e);
                return false;
            }
        }

        internal static void Safe(Action action) => Safe(() => { action(); return true; });
    }

    // Sets a component's serialized field, as a scene file would.
    public static class SerializedFields
    {
        public static T Set<T>(this T component, string field, object value) where T : Component
        {
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
            return component;
        }

        // The fields that Unity copies: public or [SerializeField], and not [NonSerialized].
        internal static IEnumerable<FieldInfo> Of(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.DeclaringType.Assembly != typeof(Component).Assembly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.Attributes.HasFlag(FieldAttributes.NotSerialized));
    }
}
