// Stand-in for the Unity engine: objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None,
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// False for null and for destroyed objects.
        /// </summary>
        public static implicit operator bool(Object exists)
        {
            return exists is not null && !exists.destroyed;
        }

        /// <summary>
        /// Destroyed at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.doomed.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj)
                return;

            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.Teardown();
                return;
            }

            GameObject go = (GameObject)obj;
            go.transform.Detach();
            go.Teardown();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A component as target fails this cast with InvalidCastException, whereas Unity
            // accepts a component and keeps its GameObject.
            GameObject root = ((GameObject)target).transform.Root.gameObject;
            root.transform.Detach();
            root.home = SceneManager.dontDestroyOnLoad;
            root.home.roots.Add(root);
        }

        /// <summary>
        /// A copy with fresh components of the same types, as a child of parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.layer = original.layer;
            copy.activeSelf = original.activeSelf;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Skip(1))
            {
                copy.AddComponent(component.GetType());
            }
            foreach (Transform child in original.transform)
            {
                // Each child copy is also named with "(Clone)", while Unity adds the suffix only
                // to the top object it instantiates.
                Instantiate(child.gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// The active objects of the loaded scenes.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            // Only GameObjects are searched, so a component type for T gives an empty array, while
            // Unity returns the matching components.
            return SceneManager.Objects().Where(go => go.activeInHierarchy).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData home;

        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform { get; }
        public Scene scene => new Scene(transform.Root.gameObject.home);

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>
        /// Made while no scene is loaded, the object belongs to none, as a prefab asset does.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            home = SceneManager.active;
            home?.roots.Add(this);
        }

        /// <summary>
        /// The first active object of the loaded scenes with this name.
        /// </summary>
        public static GameObject Find(string name)
        {
            return SceneManager.Objects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            component.Refresh();
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        /// <summary>
        /// By the type's name, as the Inspector shows it.
        /// </summary>
        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(component => component.GetType().Name == type);
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(type.IsInstanceOfType).ToArray();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;

            activeSelf = value;
            RefreshTree();
        }

        internal void RefreshTree()
        {
            foreach (Component component in components.ToArray())
            {
                component.Refresh();
            }
            foreach (Transform child in transform)
            {
                child.gameObject.RefreshTree();
            }
        }

        internal void Teardown()
        {
            destroyed = true;
            foreach (Component component in components.ToArray())
            {
                component.Teardown();
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Teardown();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return gameObject.GetComponents(type);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, while Unity's GetComponentInParent skips them
            // unless includeInactive is true.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        internal virtual void Refresh()
        {
        }

        internal void Teardown()
        {
            destroyed = true;
            Refresh();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                Refresh();
            }
        }
    }

    /// <summary>
    /// Scripts get Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate and OnDisable as the
    /// player loop reaches them.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool running;
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal override void Refresh()
        {
            if (EngineLoop.building)
                return;

            bool active = !destroyed && gameObject.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (running == (active && enabled))
                return;

            running = !running;
            Send(running ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// An exception is logged, and the frame goes on.
        /// </summary>
        internal void Send(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.GetBaseException());
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public int childCount => children.Count;
        internal Transform Root => parent == null ? this : parent.Root;

        public Vector3 position
        {
            // Only the parents' positions and scales count, with no rotation, unlike Unity's
            // Transform.
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent == null ? value : Divide(value - parent.position, parent.lossyScale);
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Keeps the world position and scale unless worldPositionStays is false.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Vector3 worldScale = lossyScale;
            SceneData scene = Root.gameObject.home;
            Detach();
            this.parent = parent;
            if (parent == null)
            {
                gameObject.home = scene;
                scene?.roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            gameObject.RefreshTree();
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal void Detach()
        {
            if (parent != null)
                parent.children.Remove(this);
            else
                gameObject.home?.roots.Remove(gameObject);
            parent = null;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped, while Unity shows it above the field in the Inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public int order { get; }

        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }
    }
}
