// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): objects that compare equal to null once destroyed, tags, activity, components that are
// added on demand for the UI that the scenes held, and Instantiate copying serialized fields like Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        /// <summary>
        /// Equals here compares references only, unlike Unity, where a destroyed object also equals
        /// null through Equals as it does through ==.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject copy = Serializer.CloneTree(source, null, copies);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Serializer.CopyFields(copies);
            Engine.AwakeTree(copy);
            return (T)copies[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene = true;
        private bool active = true;
        private string objectTag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            Engine.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public string tag
        {
            get => objectTag;
            // Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
            // defined in the project's tag list.
            set
            {
                if (objectTag == "Untagged")
                {
                    Engine.tagged.Add(this);
                }
                objectTag = value;
            }
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
            {
                Engine.AwakeTree(this);
            }
        }

        internal void SetActiveQuietly(bool value)
        {
            active = value;
        }

        internal T GetExisting<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T GetComponent<T>()
        {
            T existing = GetExisting<T>();
            if (existing != null)
            {
                return existing;
            }
            // the scenes' UI layout is not in the source: engine components a script asks for are supplied
            if (typeof(Component).IsAssignableFrom(typeof(T)) && typeof(T).Assembly == typeof(Object).Assembly
                && typeof(T) != typeof(Component) && typeof(T) != typeof(Behaviour) && typeof(T) != typeof(MonoBehaviour))
            {
                return (T)(object)AddComponent(typeof(T));
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            Component c = Serializer.Create(type, this);
            Engine.Awake(c);
            return c;
        }

        public static GameObject FindWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// An unknown tag just gives an empty array here, while Unity throws for a tag that is not
        /// defined; FindWithTag inherits this and gives null.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject g in Engine.tagged)
            {
                if (g.objectTag == tag && g.inScene && !g.destroyed && g.activeInHierarchy)
                {
                    found.Add(g);
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // engine components copy their own state when instantiated
        internal virtual void CopyFrom(Component source)
        {
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// Position is stored as given and never follows the parent, unlike Unity, where a child's
        /// world position moves with its parent's.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent => parentTransform;

        public int childCount => children.Count;

        public void SetParent(Transform newParent)
        {
            if (parentTransform is null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent is null)
            {
                Engine.roots.Add(gameObject);
                SetInScene(true);
            }
            else
            {
                newParent.children.Add(this);
                SetInScene(newParent.gameObject.inScene);
            }
        }

        private void SetInScene(bool inScene)
        {
            gameObject.inScene = inScene;
            foreach (Transform child in children)
            {
                child.SetInScene(inScene);
            }
        }

        internal Transform FindExisting(string childName)
        {
            foreach (Transform child in children)
            {
                if (child.gameObject.name == childName)
                {
                    return child;
                }
            }
            return null;
        }

        // the scenes' UI layout is not in the source: a child that a script looks for is supplied
        public Transform Find(string childName) => FindExisting(childName) ?? CreateChild(childName);

        /// <summary>
        /// An index past the last child makes new children named Label, Child1, Child2 and so on
        /// until it exists, unlike Unity, which throws for an out-of-bounds index; a negative index
        /// is not guarded here either.
        /// </summary>
        public Transform GetChild(int index)
        {
            while (children.Count <= index)
            {
                CreateChild(children.Count == 0 ? "Label" : "Child" + children.Count);
            }
            return children[index];
        }

        private Transform CreateChild(string childName)
        {
            GameObject child = new GameObject(childName);
            child.transform.SetParent(this);
            return child.transform;
        }

        internal List<Transform> Children => children;

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }

    // Unity's serializer: what Instantiate and a fresh component hold
    internal static class Serializer
    {
        internal static Component Create(Type type, GameObject owner)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = owner;
            owner.components.Add(c);
            foreach (FieldInfo field in SerializedFields(type))
            {
                if (field.GetValue(c) == null && (field.FieldType.IsArray || IsList(field.FieldType)))
                {
                    field.SetValue(c, Activator.CreateInstance(field.FieldType, field.FieldType.IsArray ? new object[] { 0 } : new object[0]));
                }
            }
            if (c is MonoBehaviour b)
            {
                Engine.behaviours.Add(b);
            }
            return c;
        }

        internal static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> copies)
        {
            GameObject copy = new GameObject(source.name);
            if (parent != null)
            {
                copy.transform.SetParent(parent);
            }
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.position = source.transform.position;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            if (source.tag != "Untagged")
            {
                copy.tag = source.tag;
            }
            copy.SetActiveQuietly(source.activeSelf);
            for (int i = 1; i < source.components.Count; i++)
            {
                Component original = source.components[i];
                copies[original] = Create(original.GetType(), copy);
            }
            foreach (Transform child in source.transform.Children)
            {
                CloneTree(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        internal static void CopyFields(Dictionary<object, object> copies)
        {
            foreach (KeyValuePair<object, object> pair in copies)
            {
                if (pair.Key is Component original && !(original is Transform))
                {
                    Component copy = (Component)pair.Value;
                    copy.CopyFrom(original);
                    foreach (FieldInfo field in SerializedFields(original.GetType()))
                    {
                        field.SetValue(copy, CopyValue(field.GetValue(original), copies));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value is Object obj)
            {
                return copies.TryGetValue(obj, out object copy) ? copy : obj;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return copy;
            }
            if (value != null && IsList(value.GetType()))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, copies));
                }
                return copy;
            }
            return value;
        }

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        // public fields of the kinds Unity serializes: values, strings, engine structs, object references, lists and arrays
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Only public instance fields are taken, while Unity also serializes private fields
            // marked SerializeField and nested Serializable classes, which this stub shares by
            // reference rather than copying.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = field.FieldType.IsArray ? field.FieldType.GetElementType() : IsList(field.FieldType) ? field.FieldType.GetGenericArguments()[0] : field.FieldType;
                if (!field.IsInitOnly && (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                    || (t.IsValueType && t.Assembly == typeof(Object).Assembly)))
                {
                    yield return field;
                }
            }
        }
    }
}
