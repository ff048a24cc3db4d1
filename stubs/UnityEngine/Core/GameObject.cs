// Engine stand-in: UnityEngine.GameObject, an object of a scene holding components; written from its callers in src.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal SceneData sceneData;
        internal bool isPrefabAsset;

        /// <summary>A blank placeholder: it stands for content the build does not have, so it answers for any component asked of it.</summary>
        internal bool isBlank;
        private bool selfActive = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isPrefabAsset = Engine.CreatingPrefab;
            bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t)
                || Engine.RequiresComponent(t, typeof(RectTransform)));
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.gameObject = this;
            this.components.Add(transformComponent);
            if (!isPrefabAsset)
            {
                sceneData = Engine.SceneForNewObjects();
                sceneData.roots.Add(this);
            }
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any integer is kept here, whereas Unity accepts only layers 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is stored here, unlike Unity, whose tag setter throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public Scene scene
        {
            get { return new Scene(transform.root.gameObject.sceneData); }
        }

        public bool activeSelf
        {
            get { return selfActive; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || isPrefabAsset)
                {
                    return false;
                }
                Transform t = transformComponent;
                while (t != null)
                {
                    if (!t.gameObject.selfActive)
                    {
                        return false;
                    }
                    t = t.parentTransform;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores the call here, whereas Unity throws a
            // MissingReferenceException when a destroyed GameObject is used.
            if (selfActive == value || isDestroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            selfActive = value;
            Engine.OnActiveChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!Object.IsNull(c) && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            // A missing component gives null, as in Unity, except on a blank placeholder, which
            // creates and returns one; Unity's GetComponent never adds a component.
            return isBlank ? Engine.AddBlankComponent(this, type) : null;
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !Object.IsNull(c) && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return ComponentsInChildren(type, includeInactive).FirstOrDefault() ?? (isBlank ? GetComponent(type) : null);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            return ComponentsInParent(type).FirstOrDefault();
        }

        private IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isPrefabAsset)
            {
                yield break;
            }
            foreach (Component c in GetComponents(type))
            {
                yield return c;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (!includeInactive && !child.gameObject.activeSelf)
                {
                    continue;
                }
                foreach (Component c in child.gameObject.ComponentsInChildren(type, includeInactive))
                {
                    yield return c;
                }
            }
        }

        private IEnumerable<Component> ComponentsInParent(Type type)
        {
            Transform t = transform;
            while (t != null)
            {
                if (t.gameObject.activeInHierarchy || isPrefabAsset)
                {
                    foreach (Component c in t.gameObject.GetComponents(type))
                    {
                        yield return c;
                    }
                }
                t = t.parentTransform;
            }
        }
    }

}
