// Stand-in for the Unity engine (Unity cannot be had here): the in-memory object model —
// Object, GameObject, Component, Transform, Behaviour and MonoBehaviour. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId;
        internal bool destroyed;
        string objectName;
        readonly int instanceId = ++nextId;

        public virtual string name { get => objectName; set => objectName = value; }
        public override string ToString() => $"{name} ({GetType().Name})";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => instanceId;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            if (t <= 0f) EngineLoop.pendingDestroy.Add(obj);
            else EngineLoop.Schedule(t, () => { if (obj) EngineLoop.pendingDestroy.Add(obj); });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object sends its whole root hierarchy to the DontDestroy scene here, unlike
            // Unity, which only accepts root objects for DontDestroyOnLoad and leaves a child
            // where it is.
            if (go != null) go.transform.root.gameObject.scene = SceneManagement.Scene.DontDestroy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Clone(original, null, false);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            // Awake and OnEnable already ran inside Clone with the source's transform, so they see
            // the copied position, unlike Unity, where the clone is placed at the given position
            // and rotation before Awake.
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) { Object copy = (Object)original.MemberwiseClone(); copy.objectName = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<Object, Object>();
            GameObject clone = srcGo.CloneTree(parent, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Value is Component c && !(c is Transform)) CopySerialized(kv.Key, c, map);
            clone.ActivateTree();
            return original is GameObject ? clone : map[original];
        }

        // Unity makes a clone's components anew and copies their serialized data deeply, pointing
        // references inside the copied hierarchy at the copies; references outside it stay. The
        // engine's own components are copied whole; a game class copies its public and
        // [SerializeField] fields, and its other fields keep their initial values.
        static void CopySerialized(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(target, RemapValue(f.GetValue(source), map, depth));
                }
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object RemapValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 8) return v;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : v;
            Type type = v.GetType();
            if (v is Array arr)
            {
                if (type.GetElementType().IsPrimitive || type.GetElementType() == typeof(string)) return v;
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) copy.Add(RemapValue(e, map, depth + 1));
                return copy;
            }
            if (type.IsClass && type.IsSerializable && !(v is Delegate) && type.Namespace?.StartsWith("System") != true)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : memberwiseClone.Invoke(v, null);
                CopySerialized(v, copy, map, depth + 1);
                return copy;
            }
            return v;
        }


        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public partial class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool selfActive = true;
        internal bool awoken;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public SceneManagement.Scene scene { get; internal set; }
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            scene = SceneManagement.SceneManager.loadingScene;
            transform = rect ? new RectTransform() : new Transform();
            transform.attach(this);
            components.Add(transform);
            all.Add(this);
        }

        public bool activeSelf => selfActive;
        internal bool isAsset;
        public bool activeInHierarchy => !destroyed && !isAsset && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // A prefab held as an asset: out of every scene, never awake; its clones are live objects.
        internal void MakeAsset()
        {
            isAsset = true;
            all.Remove(this);
            foreach (Transform child in transform.children) child.gameObject.MakeAsset();
        }

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            if (!value && parentActive) DeactivateTree();
            selfActive = value;
            if (value && parentActive) ActivateTree();
        }

        // Awake and OnEnable run for every component that now becomes active, parents before children.
        internal void ActivateTree()
        {
            if (!activeInHierarchy || EngineLoop.Suspended) return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) mb.BecameActive();
            awoken = true;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.ActivateTree();
        }

        void DeactivateTree()
        {
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.selfActive) child.gameObject.DeactivateTree();
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) mb.BecameInactive();
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(name, transform is RectTransform);
            go.selfActive = selfActive;
            go.tag = tag; go.layer = layer;
            map[this] = go;
            map[transform] = go.transform;
            transform.CopyTo(go.transform);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.attach(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.CloneTree(go.transform, map);
            return go;
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            if (activeInHierarchy) DeactivateTree();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && awoken) mb.Invoke("OnDestroy");
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                c.destroyed = true;
            }
            transform.parent?.children.Remove(transform);
            destroyed = true;
            all.Remove(this);
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (activeInHierarchy && mb.enabled) mb.BecameInactive();
                // OnDestroy is called here even for a behaviour whose Awake never ran, unlike
                // Unity, which calls it only on objects that were active at some point.
                mb.Invoke("OnDestroy");
                mb.StopAllCoroutines();
            }
            components.Remove(c);
            c.destroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in req.types)
                    if (GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.attach(this);
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy && !EngineLoop.Suspended) mb.BecameActive();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        internal List<object> GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<object>();
            if (!includeInactive && !activeInHierarchy) return list;
            list.AddRange(components.Where(c => type.IsInstanceOfType(c)));
            foreach (Transform child in transform.children)
                if (includeInactive || child.gameObject.selfActive) list.AddRange(child.gameObject.GetComponentsInChildren(type, includeInactive));
            return list;
        }
        /// <summary>
        /// Inactive game objects are searched too, unlike Unity's default GetComponentInParent,
        /// which skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }


        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        /// <summary>
        /// Every behaviour receives the message even when the object is inactive, unlike Unity,
        /// which sends no messages to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) received |= mb.Invoke(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        // Active objects only, as in Unity; a name with '/' is a path from a root.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    if (go.transform.parent == null && path.StartsWith(go.name + "/"))
                    {
                        Transform t = go.transform.Find(path.Substring(go.name.Length + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                    else if (go.transform.parent == null && path == go.name) return go;
                }
                else if (go.name == name) return go;
            }
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public partial class Component : Object
    {
        GameObject owner;
        internal void attach(GameObject go) { owner = go; }

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public partial class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) mb.BecameActive(); else mb.BecameInactive();
                }
            }
        }
        public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal void BecameActive()
        {
            if (!awoken) { awoken = true; EngineLoop.Register(this); Invoke("Awake"); }
            if (enabled && !onEnableCalled && gameObject.activeInHierarchy) { onEnableCalled = true; Invoke("OnEnable"); }
        }

        internal void BecameInactive()
        {
            if (onEnableCalled) { onEnableCalled = false; Invoke("OnDisable"); }
            if (!gameObject.activeInHierarchy) StopAllCoroutines();
        }

        // Calls a message method (public or private, with or without one argument) if the class has one.
        internal bool Invoke(string method, object arg = null)
        {
            MethodInfo m = MessageMethod(GetType(), method);
            if (m == null) return false;
            object r;
            try { r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
            if (r is IEnumerator routine) StartCoroutine(routine);
            return true;
        }

        // The player loop asks every behaviour for Update and the rest each frame: look each up once per class.
        static readonly Dictionary<(Type, string), MethodInfo> messageMethods = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo MessageMethod(Type type, string method)
        {
            if (messageMethods.TryGetValue((type, method), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
            return messageMethods[(type, method)] = found;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return new Coroutine(this, routine) { finished = true };
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(routine);
        }
        public void StopCoroutine(Coroutine co) { if (co != null) { co.finished = true; coroutines.Remove(co); } }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.routine == routine).ToArray()) StopCoroutine(co);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) co.finished = true;
            coroutines.Clear();
        }

        public static void print(object message) => Debug.Log(message);
    }
}
