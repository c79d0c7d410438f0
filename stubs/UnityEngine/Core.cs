// Stand-in for the Unity engine: Object (fake null, Instantiate, Destroy), GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform, TextAsset, Application, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        // Unity's fake null: a destroyed Object compares equal to null and is false.
        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>A GameObject or Component clones its whole GameObject hierarchy (see Cloner); other Objects are copied shallowly.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject || original is Component)
            {
                return Cloner.Instantiate(original);
            }
            return (T)((Object)original).MemberwiseClone();
        }

        /// <summary>Destroys at once (Unity waits for the end of the frame).</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.Detach();
                go.transform.Kill();
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject.components.Remove(c);
                c.Kill();
            }
            else if ((object)obj != null)
            {
                // A Transform passed here is marked destroyed, so it compares equal to null while
                // its GameObject lives on. Unity refuses to destroy a Transform and logs an error
                // instead.
                obj.destroyed = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;

        public GameObject(string name, params Type[] components) : this(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform), name)
        {
            EngineLoop.AddRoot(transform);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        // Outside the scene until placed (used by the cloner).
        internal GameObject(Type transformType, string name)
        {
            this.name = name;
            Attach((Component)Activator.CreateInstance(transformType, true));
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                EngineLoop.Wake(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            EngineLoop.Wake(this);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.id = ++EngineLoop.lastId;
            components.Add(c);
            if (c is Transform t)
            {
                transform = t;
            }
            else if (c is Collider col)
            {
                EngineLoop.colliders.Add(col);
            }
            else if (c is Camera cam)
            {
                EngineLoop.cameras.Add(cam);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            transform.Collect(list, includeInactive);
            return list.ToArray();
        }

        /// <summary>The first active scene object with this name, in hierarchy order.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                // Only whole names are matched. Unity also treats a name containing '/' as a path
                // through the hierarchy.
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal long id;
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        // Out of the registries first: once destroyed it equals every other destroyed Object.
        internal void Kill()
        {
            if (this is Collider col)
            {
                EngineLoop.colliders.Remove(col);
            }
            else if (this is Camera cam)
            {
                EngineLoop.cameras.Remove(cam);
            }
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag: setting it calls no OnEnable or OnDisable, as Unity would.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>World = parent's world matrix composed with the local translation, rotation and scale.</summary>
    public class Transform : Component
    {
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = new Vector3(1, 1, 1);
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 lossyScale => parentT == null ? localScl : Mul(parentT.lossyScale, localScl);
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * new Vector3(0, 1, 0);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPos + localRot * Mul(localScl, point);
            return parentT == null ? p : parentT.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(localRot) * ((parentT == null ? point : parentT.InverseTransformPoint(point)) - localPos);
            return new Vector3(Div(p.x, localScl.x), Div(p.y, localScl.y), Div(p.z, localScl.z));
        }

        /// <summary>Rotation only, as in Unity.</summary>
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == null)
            {
                parent = null;
            }
            if (parent == parentT)
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Detach();
            parentT = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                EngineLoop.AddRoot(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = parent == null ? scale : new Vector3(Div(scale.x, parent.lossyScale.x), Div(scale.y, parent.lossyScale.y), Div(scale.z, parent.lossyScale.z));
            }
            EngineLoop.Wake(gameObject);
        }

        public void SetAsFirstSibling()
        {
            List<Transform> siblings = parentT != null ? parentT.children : EngineLoop.roots;
            if (siblings.Remove(this))
            {
                siblings.Insert(0, this);
            }
        }

        /// <summary>A direct child by name.</summary>
        public Transform Find(string name)
        {
            foreach (Transform child in children)
            {
                // Unity's Transform.Find also follows '/'-separated paths down the hierarchy; here
                // only an exact direct child name matches.
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        internal void Detach()
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            else
            {
                EngineLoop.roots.Remove(this);
            }
            parentT = null;
        }

        internal void Kill()
        {
            gameObject.destroyed = true;
            foreach (Component c in gameObject.components)
            {
                c.Kill();
            }
            foreach (Transform child in children)
            {
                child.Kill();
            }
        }

        internal void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in gameObject.components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            foreach (Transform child in children)
            {
                child.Collect(list, includeInactive);
            }
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>Set by the host; the folder is created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Settable by the host in this stub, where Unity's property is read-only.
            set => dataPath = value;
        }
    }

    /// <summary>Writes to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        /// <summary>
        /// Only the endpoints are written out and color and duration are ignored, while Unity draws
        /// the line in the Scene view for duration seconds.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) => Console.Error.WriteLine("DrawLine " + start + " -> " + end);
    }

    /// <summary>
    /// Instantiate: clones a GameObject hierarchy with its components. Game classes: the fields Unity would serialize
    /// (public or [SerializeField], not [NonSerialized], not readonly, of a serializable type) are copied; the others keep
    /// what the parameterless constructor and field initializers give. Engine classes: every field is copied.
    /// References to objects of the cloned hierarchy point at the clone's own objects, other Objects stay shared;
    /// lists, arrays and dictionaries are new; plain class values ([Serializable] ones in game classes) are copied by value.
    /// </summary>
    static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Tree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            copy.name = source.name + "(Clone)";
            EngineLoop.AddRoot(copy.transform);
            EngineLoop.Wake(copy);
            return (T)map[original];
        }

        static GameObject Tree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.transform.GetType(), source.name);
            go.layer = source.layer;
            go.tag = source.tag;
            go.active = source.active;
            map[source] = go;
            Transform s = source.transform, t = go.transform;
            map[s] = t;
            t.localPos = s.localPos;
            t.localRot = s.localRot;
            t.localScl = s.localScl;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(n);
                    map[c] = n;
                }
            }
            foreach (Transform child in s.children)
            {
                Transform ct = Tree(child.gameObject, map).transform;
                ct.parentT = t;
                t.children.Add(ct);
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (Type type = source.GetType(); type != typeof(object) && type != typeof(Object) && type != typeof(Component) && type != typeof(Transform); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f))
                    {
                        f.SetValue(target, Copy(f.GetValue(source), map, depth));
                    }
                }
            }
        }

        static bool Serialized(FieldInfo f) => f.DeclaringType.Assembly == engine
            || !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return SerializableType(t.GetGenericArguments()[0]);
            }
            return t.Assembly == engine ? t.IsValueType : t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            Type type = value?.GetType();
            if (value == null || value is string || value is Delegate || type.IsValueType || depth >= 10)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object clone) ? clone : o;
            }
            if (value is Array array)
            {
                Array n = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    n.SetValue(Copy(array.GetValue(i), map, depth), i);
                }
                return n;
            }
            if (value is IList list)
            {
                IList n = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    n.Add(Copy(item, map, depth));
                }
                return n;
            }
            if (value is IDictionary dictionary)
            {
                IDictionary n = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dictionary)
                {
                    n.Add(e.Key, Copy(e.Value, map, depth));
                }
                return n;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(HashSet<>))
            {
                return Activator.CreateInstance(type, value);
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System"))
            {
                return value;
            }
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
