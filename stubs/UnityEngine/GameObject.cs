// Stand-in for UnityEngine.GameObject: components, activation (Awake and OnEnable when a component
// first becomes active), SetActive and GameObject.Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; }

        public GameObject(string name) : this(name, true) { }

        public GameObject() : this("New Game Object", true) { }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelf = active;
            transform = new Transform();
            Attach(transform);
            Engine.gameObjects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            if (activeInHierarchy) (component as MonoBehaviour)?.Activate();
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (value) Activate();
            else Deactivate();
        }

        /// <summary>Runs Awake and OnEnable for every component of the tree that is now active.</summary>
        internal void Activate()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                (c as MonoBehaviour)?.Activate();
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Activate();
        }

        void Deactivate()
        {
            foreach (MonoBehaviour b in transform.GetComponentsInTree<MonoBehaviour>())
                b.Deactivate();
        }

        /// <summary>
        /// Only whole names are compared, so a name with slashes finds nothing; Unity reads such a
        /// name as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.gameObjects.ToArray())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
