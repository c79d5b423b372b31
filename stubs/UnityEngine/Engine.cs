// Stand-in for the Unity engine (UnityEngine): objects, components, the scene and its player loop, only as far as the scripts and the host need them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Here a destroyed object still compares unequal to null, because this stub does not
        /// override ==. Unity's Object overloads == so that a destroyed object equals null.
        /// </summary>
        internal bool destroyed;
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            // The clones get no Awake or OnEnable here, unlike Unity's Instantiate, which sends
            // Awake to each cloned MonoBehaviour and OnEnable to those that are active and
            // enabled.
            GameObject copy = source.Copy(map, null);
            copy.name = source.name + "(Clone)";
            return (T)map[original];
        }

        public static void Destroy(Object obj) { if (obj != null) Player.destroyQueue.Add(obj); }

        public static void DestroyImmediate(Object obj) { Player.DestroyNow(obj); }

        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;
        internal bool prefab;
        string _name;

        public GameObject(string name) : this(name, null) { }

        /// <summary>A scene object (a root when parent is null), or a prefab kept outside the scene.</summary>
        public GameObject(string name, Transform parent, bool prefab = false)
        {
            _name = name;
            this.prefab = prefab;
            var rect = new RectTransform();
            rect.gameObject = this;
            components.Add(rect);
            if (parent != null) rect.SetParent(parent);
            else if (!prefab) Player.roots.Add(this);
        }

        public override string name { get => _name; set => _name = value; }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy);
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = value ? Subtree().Where(g => !g.activeInHierarchy).ToList() : null;
            _activeSelf = value;
            // Deactivating sends no OnDisable in this stub. Unity calls OnDisable on every enabled
            // behaviour that stops being active in the hierarchy.
            if (!value) return;
            foreach (var g in before.Where(g => g.activeInHierarchy))
                foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
                    Player.Call(b, "OnEnable");
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.Subtree()) yield return g;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // No Awake or OnEnable is sent to the new component here. Unity calls Awake, and
            // OnEnable when the component is active and enabled, during AddComponent.
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public static GameObject Find(string path)
        {
            var parts = path.Trim('/').Split('/');
            if (parts.Length == 1)
                return Player.roots.SelectMany(r => r.Subtree()).FirstOrDefault(g => g.name == path && g.activeInHierarchy);
            GameObject current = Player.roots.FirstOrDefault(r => r.name == parts[0] && r.activeInHierarchy);
            for (int i = 1; i < parts.Length && current != null; i++)
                current = current.transform.children.Select(c => c.gameObject).FirstOrDefault(g => g.name == parts[i] && g.activeSelf);
            return current;
        }

        internal GameObject Copy(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(name, parent);
            copy._activeSelf = _activeSelf;
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyFrom(transform);
            foreach (var component in components.Skip(1))
            {
                var clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in transform.children) child.gameObject.Copy(map, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        /// <summary>A copy for Instantiate: same values, its own events (listeners the code adds stay on their object).</summary>
        internal virtual Component Clone() { return (Component)MemberwiseClone(); }

    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Quaternion rotation { get; set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this);
            else Player.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else Player.roots.Add(gameObject);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        internal virtual void CopyFrom(Transform source) { localScale = source.localScale; rotation = source.rotation; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 sizeDelta { get; set; }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            var rect = (RectTransform)source;
            anchoredPosition = rect.anchoredPosition; offsetMax = rect.offsetMax; sizeDelta = rect.sizeDelta;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this only stores the flag in this stub. In Unity, a change on an active object
        /// sends OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class Coroutine
    {
        internal Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal object waitingOn;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine();
            coroutine.routines.Push(routine);
            Player.coroutines.Add(coroutine);
            Player.Step(coroutine);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }
    }

    public class Animator : Behaviour
    {
        public string state { get; private set; } = "";
        public void Rebind() { state = ""; }
        public void Play(string stateName) { state = stateName; }
    }

    /// <summary>The player loop the host drives: one Frame() at a time.</summary>
    public static class Player
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        public const float FrameSeconds = 0.02f;
        public static float time { get; private set; }

        /// <summary>Empties the scene (a new start of the player).</summary>
        public static void Reset()
        {
            roots.Clear(); coroutines.Clear(); destroyQueue.Clear(); time = 0;
            Input.Hold();
            EventSystems.EventSystem.current = null;
        }

        public static IEnumerable<GameObject> Roots => roots;

        /// <summary>True while a request, a coroutine or a timed wait is pending.</summary>
        public static bool Pending => WWW.InFlight > 0 || coroutines.Count > 0;

        public static void Frame()
        {
            var behaviours = roots.ToList().SelectMany(r => r.Subtree()).Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours) Call(b, "Update");
            foreach (var c in coroutines.ToList()) if (Ready(c)) Step(c);
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            Input.EndFrame();
            time += FrameSeconds;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitingOn)
            {
                case WWW www: return www.isDone;
                case WaitForSeconds wait: return time >= wait.due;
                case Coroutine inner: return inner.done;
                default: return true;
            }
        }

        internal static void Step(Coroutine c)
        {
            try
            {
                while (c.routines.Count > 0)
                {
                    var routine = c.routines.Peek();
                    if (!routine.MoveNext()) { c.routines.Pop(); continue; }
                    c.waitingOn = routine.Current;
                    if (routine.Current is WaitForSeconds wait) wait.due = time + wait.seconds;
                    if (routine.Current is IEnumerator nested) { c.routines.Push(nested); continue; }
                    return;
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
            c.done = true;
            coroutines.Remove(c);
        }

        internal static void DestroyNow(Object obj)
        {
            // Destroying a component or an object here sends no OnDestroy, unlike Unity, which
            // calls OnDestroy on each destroyed MonoBehaviour.
            if (obj is Component component) { component.gameObject.components.Remove(component); component.destroyed = true; return; }
            if (!(obj is GameObject go)) { obj.destroyed = true; return; }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            roots.Remove(go);
            foreach (var g in go.Subtree()) g.destroyed = true;
        }

        /// <summary>Calls a message (Start, Update, OnEnable) as the engine does: an exception is printed and the rest goes on.</summary>
        internal static void Call(MonoBehaviour b, string message)
        {
            var method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null) return;
            try { method.Invoke(b, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        /// <summary>Prints an exception as Unity's console shows it: its type, message and the script method it came from.</summary>
        public static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string where = "";
            foreach (var frame in new System.Diagnostics.StackTrace(e).GetFrames() ?? new System.Diagnostics.StackFrame[0])
            {
                var method = frame.GetMethod();
                var type = method?.DeclaringType;
                if (type == null || type.Assembly.GetName().Name != "Assembly-CSharp") continue;
                string methodName = method.Name;
                while (type.DeclaringType != null && type.Name.StartsWith("<"))
                {
                    methodName = type.Name.Substring(1, Math.Max(0, type.Name.IndexOf('>') - 1));
                    type = type.DeclaringType;
                }
                if (methodName.StartsWith("<")) methodName = methodName.Substring(1, methodName.IndexOf('>') - 1);
                where = " at " + type.Name + "." + methodName;
                break;
            }
            Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message + where);
        }
    }
}
