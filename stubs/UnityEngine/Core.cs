// Stand-in for the engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform, ScriptableObject and the inspector attributes). Not the engine: just
// enough for the game's scripts to run for real; Engine.cs sends them their messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Builds the scene graph. Every GameObject starts as a root with a RectTransform as its first
    /// component. Transform parent links move an object between the root list and a parent's
    /// children. Activity, parenting and copying changes are reported to Engine so components get
    /// their messages. Instantiate copies a tree through CloneTree, then rewrites each copied
    /// component's fields to point at the copies.
    /// </summary>
    public class Object
    {
        string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>Deep copy of the original's objects and components; the copy is a new root.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component ? ((Component)(Object)original).gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Value is Component) ((Component)pair.Value).RemapReferences(map);
            }
            Engine.HierarchyChanged(copy, false);
            return (T)map[original];
        }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        /// <summary>Frees what the object holds; the game destroys only textures and sprites it made.</summary>
        public static void Destroy(Object obj) { if (obj != null) obj.Release(); }

        /// <summary>
        /// Object's own Release does nothing, so destroying a GameObject leaves it in place here.
        /// The engine removes it at the end of the frame. The == operator is not overloaded either,
        /// so a destroyed object does not compare equal to null.
        /// </summary>
        internal virtual void Release() { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool isActiveSelf = true;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            // Unity gives a new object a plain Transform, but here every object gets a
            // RectTransform.
            var rectTransform = new RectTransform();
            rectTransform.gameObject = this;
            components.Add(rectTransform);
            Engine.roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return isActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return isActiveSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (isActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            isActiveSelf = value;
            Engine.HierarchyChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) Engine.Activate(new List<Component> { component });
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is T) return components[i] as T;
            }
            return null;
        }

        /// <summary>This object's and its active descendants' components of that type, depth first.</summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            var found = new List<T>();
            CollectInChildren(this, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(GameObject gameObject, List<T> found) where T : class
        {
            foreach (Component component in gameObject.components)
            {
                if (component is T) found.Add(component as T);
            }
            foreach (Transform child in gameObject.transform.children)
            {
                if (child.gameObject.activeSelf) CollectInChildren(child.gameObject, found);
            }
        }

        /// <summary>The first active object of that name, depth first from the roots.</summary>
        public static GameObject Find(string name)
        {
            // A name containing slashes is matched whole here, not walked as a path as in Unity.
            foreach (GameObject root in Engine.roots)
            {
                GameObject found = FindActive(root, name);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindActive(GameObject gameObject, string name)
        {
            if (!gameObject.activeSelf) return null;
            if (gameObject.name == name) return gameObject;
            foreach (Transform child in gameObject.transform.children)
            {
                GameObject found = FindActive(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name);
            copy.tag = tag;
            copy.isActiveSelf = isActiveSelf;
            map[this] = copy;
            RectTransform copyTransform = (RectTransform)copy.transform;
            RectTransform sourceTransform = (RectTransform)transform;
            copyTransform.localPosition = sourceTransform.localPosition;
            copyTransform.localScale = sourceTransform.localScale;
            copyTransform.localEulerAngles = sourceTransform.localEulerAngles;
            copyTransform.sizeDelta = sourceTransform.sizeDelta;
            map[sourceTransform] = copyTransform;
            if (parent != null) copyTransform.AttachTo(parent);
            for (int i = 1; i < components.Count; i++)
            {
                var component = (Component)components[i].ShallowCopy();
                component.gameObject = copy;
                component.ResetRuntimeState();
                copy.components.Add(component);
                map[components[i]] = component;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneTree(copyTransform, map);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool enabledState;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }

        internal void ResetRuntimeState()
        {
            awoken = false;
            enabledState = false;
            started = false;
        }

        /// <summary>
        /// After a copy: references to objects of the copied tree point at their copies, lists are
        /// the copy's own, and listeners bound to copied components are bound to their copies.
        /// </summary>
        internal void RemapReferences(Dictionary<Object, Object> map)
        {
            for (Type type = GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (field.Name == "<gameObject>k__BackingField") continue;
                    object value = field.GetValue(this);
                    if (value is Object && map.ContainsKey((Object)value))
                    {
                        field.SetValue(this, map[(Object)value]);
                    }
                    else if (value is Events.UnityEvent)
                    {
                        field.SetValue(this, ((Events.UnityEvent)value).CopyFor(map));
                    }
                    else if (value is IList && !(value is Array))
                    {
                        var list = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in (IList)value)
                        {
                            list.Add(item is Object && map.ContainsKey((Object)item) ? map[(Object)item] : item);
                        }
                        field.SetValue(this, list);
                    }
                }
            }
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.StartCoroutine(coroutine);
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool atEndOfFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        /// <summary>Kept as given: parents carry no rotation here.</summary>
        public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }

        public Vector3 position
        {
            // World position here is the sum of local positions, without the parent rotation and
            // scale that Unity applies.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Transform FindChild(string name)
        {
            // Only direct children are searched by exact name here. Unity also reads a name with
            // slashes as a path.
            foreach (Transform child in children)
            {
                if (child.name == name) return child;
            }
            return null;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            AttachTo(newParent);
            if (worldPositionStays) position = worldPosition;
            Engine.HierarchyChanged(gameObject, wasActive);
        }

        internal void AttachTo(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.roots.Add(gameObject);
        }

        public void SetAsFirstSibling()
        {
            // A root object keeps its place here. In Unity it moves among the scene's roots.
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }
    }

    /// <summary>Every object's transform; the anchored position is the local position in the plane.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>Centred on the pivot.</summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { this.order = order; }
        public int order { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
