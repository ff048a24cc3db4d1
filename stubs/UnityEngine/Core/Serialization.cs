// Engine stand-in: what the engine's serializer does for scenes and prefabs: copies serialized fields when
// an object is instantiated, and gives a scene's components the blank objects a scene file would have wired.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine.Host
{
    internal static class SerializedFields
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly engineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(object);
        }

        /// <summary>
        /// Fields the serializer keeps: public or [SerializeField], not static, readonly or [NonSerialized].
        /// Stand-in engine components keep all their own fields, as the engine keeps their native state.
        /// </summary>
        internal static FieldInfo[] Of(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out FieldInfo[] fields))
                {
                    return fields;
                }
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        bool engineOwn = t.Assembly == engineAssembly;
                        if (engineOwn || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                cache[type] = fields;
                return fields;
            }
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>));
        }

        internal static Type ListElement(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>An array or List of the sequence type holding the items.</summary>
        internal static object MakeSequence(Type type, Type element, List<object> items)
        {
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in items)
            {
                list.Add(item);
            }
            return list;
        }

        internal static bool IsSerializableType(Type t, bool allowList = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsValueType)
            {
                return t.Assembly == engineAssembly || t.IsDefined(typeof(SerializableAttribute), false);
            }
            Type element = ListElement(t);
            if (element != null)
            {
                return allowList && IsSerializableType(element, false);
            }
            return IsSerializableClass(t);
        }

        internal static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                return FormatterServices.GetUninitializedObject(t);
            }
        }

        /// <summary>Copies a serialized value: objects of the cloned hierarchy are mapped to their clones; lists and plain classes are copied deep.</summary>
        internal static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = null;
            if (value == null)
            {
                return true;
            }
            if (value is Object o)
            {
                copy = map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType)
            {
                copy = value;
                return true;
            }
            if (depth > 10 || !IsSerializableType(t))
            {
                return false;
            }
            Type element = ListElement(t);
            if (element != null)
            {
                var items = new List<object>();
                foreach (object item in (IEnumerable)value)
                {
                    TryCopy(item, element, map, depth + 1, out object itemCopy);
                    items.Add(itemCopy);
                }
                copy = MakeSequence(t, element, items);
                return true;
            }
            object instance = NewInstance(t);
            CopyFields(value, instance, map, depth + 1);
            copy = instance;
            return true;
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Of(source.GetType()))
            {
                if (TryCopy(f.GetValue(source), f.FieldType, map, depth, out object copy))
                {
                    f.SetValue(target, copy);
                }
            }
        }
    }

    /// <summary>Object.Instantiate: clones a hierarchy with its components; references inside it point into the clone.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object asset = (Object)SerializedFields.NewInstance(original.GetType());
                SerializedFields.CopyFields(original, asset, null, 0);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Engine.Deferred(() =>
            {
                bool wasPrefab = Engine.CreatingPrefab;
                Engine.CreatingPrefab = false;
                try
                {
                    clone = CloneTree(source, map);
                }
                finally
                {
                    Engine.CreatingPrefab = wasPrefab;
                }
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        SerializedFields.CopyFields(from, pair.Value, map, 0);
                    }
                }
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform.SetParent(parent, worldSpace);
                }
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
                else if (worldSpace && parent == null)
                {
                    clone.transform.position = source.transform.position;
                    clone.transform.rotation = source.transform.rotation;
                }
            });
            Engine.Activate(clone);
            if (original is Component component)
            {
                return map[component];
            }
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.isBlank = source.isBlank;
            map[source] = go;
            go.layer = source.layer;
            go.tag = source.tag;
            go.isStatic = source.isStatic;
            if (source.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            Transform from = source.transform, to = go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[from] = to;
            if (from is RectTransform fromRect && to is RectTransform toRect)
            {
                toRect.anchorMin = fromRect.anchorMin;
                toRect.anchorMax = fromRect.anchorMax;
                toRect.pivot = fromRect.pivot;
                toRect.sizeDelta = fromRect.sizeDelta;
                toRect.localPosition = fromRect.localPosition;
            }
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform || Object.IsNull(c))
                {
                    continue;
                }
                Component copy = go.GetComponents(c.GetType()).FirstOrDefault(x => !map.ContainsValue(x) && x.GetType() == c.GetType())
                    ?? go.AddComponent(c.GetType());
                if (copy != null)
                {
                    map[c] = copy;
                    if (c is Behaviour b && copy is Behaviour cb)
                    {
                        cb.enabled = b.enabled;
                    }
                }
            }
            foreach (Transform child in from.children.ToArray())
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(to, false);
                childClone.transform.localPosition = child.localPosition;
            }
            if (!source.activeSelf)
            {
                go.SetActive(false);
            }
            return go;
        }
    }

    /// <summary>
    /// Gives each serialized reference field of a scene's components an object of the declared type, as the scene
    /// file would have wired it: the script's own parts, a script it lies in or the scene holds once, else a blank
    /// part of its own (assets one per field of a kind of script), to a small depth. Serialized arrays and lists
    /// are empty, strings empty, plain classes created.
    /// </summary>
    internal static class SceneFill
    {
        // A blank's own references are wired in turn (a part's references back go to the script it lies in);
        // the depth bounds the walk.
        private const int MaxDepth = 12;

        internal static void Fill(SceneData scene)
        {
            var roots = scene.roots.ToList();
            var components = new List<Component>();
            foreach (GameObject root in roots)
            {
                components.AddRange(root.GetComponentsInChildren<Component>(true));
            }
            FillAll(components, new Dictionary<object, Object>(), scene);
        }

        /// <summary>Fills a component that a blank placeholder gave.</summary>
        internal static void FillBlank(Component component)
        {
            FillAll(new List<Component> { component }, new Dictionary<object, Object>(), null);
        }

        /// <summary>Fills a placeholder prefab's components (Resources loads, prefab fields).</summary>
        internal static void FillPrefab(GameObject prefab)
        {
            FillAll(prefab.GetComponentsInChildren<Component>(true).ToList(), new Dictionary<object, Object>(), null);
        }

        /// <summary>
        /// Fills a prefab the Player built: a reference to a type the prefab holds is wired to the prefab's own
        /// component (as a prefab file wires it); the rest get blanks.
        /// </summary>
        internal static void FillBuiltPrefab(GameObject prefab)
        {
            List<Component> components = prefab.GetComponentsInChildren<Component>(true).ToList();
            var shared = new Dictionary<object, Object>();
            foreach (Component c in components)
            {
                for (Type t = c.GetType(); t != null && t != typeof(Component) && !typeof(Transform).IsAssignableFrom(t); t = t.BaseType)
                {
                    if (!shared.ContainsKey(t))
                    {
                        shared[t] = c;
                    }
                }
            }
            FillAll(components, shared, null);
        }

        private static void FillAll(List<Component> start, Dictionary<object, Object> shared, SceneData scene)
        {
            var queue = new Queue<(object target, GameObject owner, int depth)>();
            foreach (Component c in start)
            {
                if (!(c is Transform))
                {
                    queue.Enqueue((c, c.gameObject, 0));
                }
            }
            var seen = new HashSet<object>();
            while (queue.Count > 0)
            {
                var (target, owner, depth) = queue.Dequeue();
                if (!seen.Add(target) || depth >= MaxDepth)
                {
                    continue;
                }
                FillFields(target, owner, depth, shared, scene, queue, 0);
            }
        }

        /// <summary>Fields a scene wires: serialized fields, and only the public ones of engine components.</summary>
        private static IEnumerable<FieldInfo> WiredFields(Type type)
        {
            foreach (FieldInfo f in SerializedFields.Of(type))
            {
                if ((f.DeclaringType.Assembly == typeof(Object).Assembly && !f.IsPublic) || f.IsDefined(typeof(HideInInspector), false))
                {
                    continue;
                }
                yield return f;
            }
        }

        /// <summary>
        /// What the serializer gives a new script's serialized fields: empty strings, empty arrays and
        /// lists, and instances of plain serializable classes.
        /// </summary>
        internal static void ApplyDefaults(object target, int nesting = 0)
        {
            foreach (FieldInfo f in WiredFields(target.GetType()))
            {
                Type type = f.FieldType;
                object value = f.GetValue(target);
                if (value == null && type == typeof(string))
                {
                    f.SetValue(target, string.Empty);
                }
                else if (value == null && SerializedFields.ListElement(type) != null && SerializedFields.IsSerializableType(type))
                {
                    f.SetValue(target, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
                }
                else if (SerializedFields.IsSerializableClass(type) && nesting < 4)
                {
                    if (value == null)
                    {
                        value = SerializedFields.NewInstance(type);
                        f.SetValue(target, value);
                    }
                    ApplyDefaults(value, nesting + 1);
                }
            }
        }

        private static bool IsArt(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)
                && !typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(RenderTexture) && !t.IsAbstract;
        }

        /// <summary>An engine component of a scene shows its art: each art reference it exposes is a blank of its type.</summary>
        private static void FillArt(Component target, Dictionary<object, Object> shared)
        {
            foreach (PropertyInfo p in target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0 || !IsArt(p.PropertyType) || p.SetMethod == null || !p.SetMethod.IsPublic)
                {
                    continue;
                }
                try
                {
                    if (!Object.IsNull(p.GetValue(target) as Object))
                    {
                        continue;
                    }
                }
                catch (Exception)
                {
                    continue;
                }
                if (!shared.TryGetValue(p.PropertyType, out Object art) || Object.IsNull(art))
                {
                    art = (Object)SerializedFields.NewInstance(p.PropertyType);
                    art.name = string.Empty;
                    shared[p.PropertyType] = art;
                }
                p.SetValue(target, art);
            }
        }

        private static void FillFields(object target, GameObject owner, int depth, Dictionary<object, Object> shared, SceneData scene,
            Queue<(object, GameObject, int)> queue, int nesting)
        {
            if (target is Component engineComponent && target.GetType().Assembly == typeof(Object).Assembly)
            {
                FillArt(engineComponent, shared);
            }
            foreach (FieldInfo f in WiredFields(target.GetType()))
            {
                Type type = f.FieldType;
                object value = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (!Object.IsNull(value as Object))
                    {
                        // An asset the scene set itself is wired like a placeholder one.
                        if (value is ScriptableObject)
                        {
                            queue.Enqueue((value, owner, depth + 1));
                        }
                        continue;
                    }
                    Object placeholder = Placeholder(type, f, target, owner, shared, scene);
                    if (placeholder == null)
                    {
                        continue;
                    }
                    f.SetValue(target, placeholder);
                    if (placeholder is Component || placeholder is ScriptableObject)
                    {
                        queue.Enqueue((placeholder, (placeholder as Component)?.gameObject ?? owner, depth + 1));
                    }
                    else if (placeholder is GameObject go)
                    {
                        foreach (Component c in go.GetComponents<Component>())
                        {
                            if (!(c is Transform))
                            {
                                queue.Enqueue((c, go, depth + 1));
                            }
                        }
                    }
                }
                else if (value != null && SerializedFields.IsSerializableClass(type) && nesting < 4)
                {
                    FillFields(value, owner, depth, shared, scene, queue, nesting + 1);
                }
            }
        }

        /// <summary>
        /// The object a field gets, as the scene and its prefabs would have wired it: a part (component or object)
        /// of that script's object alone, or the script the scene holds once (a manager, a screen); assets (prefabs,
        /// art, data) one per field of a kind of script, shared by its instances as a prefab's copies share them.
        /// </summary>
        private static Object Placeholder(Type type, FieldInfo field, object target, GameObject owner, Dictionary<object, Object> shared, SceneData scene)
        {
            string fieldName = field.Name;
            type = ConcreteEngineType(type);
            if (type.IsAbstract || type.IsInterface || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
            {
                return null;
            }
            bool prefab = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || owner.isPrefabAsset;
            // A script's reference to a component of its own object or its children is wired to that component,
            // and one to a script of an object it lies in (a panel its parts refer back to) to that script.
            if (!prefab && typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type)
                && (OwnComponent(owner, type) ?? Container(owner, type)) is Component own)
            {
                return own;
            }
            // A prefab the Player built wires references to its own components (FillBuiltPrefab).
            if (typeof(Component).IsAssignableFrom(type) && shared.TryGetValue(type, out Object built) && !Object.IsNull(built))
            {
                return built;
            }
            bool part = (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) && (!prefab || owner.isPrefabAsset);
            object key = (target.GetType(), field);
            if (!part && shared.TryGetValue(key, out Object existing) && !Object.IsNull(existing))
            {
                return existing;
            }
            Object made;
            if (typeof(Component).IsAssignableFrom(type))
            {
                // A script the scene holds once (its managers, screens ...) is found in it; the rest are blanks.
                bool gameScript = type.Assembly != typeof(Object).Assembly;
                Component found = prefab || scene == null || !gameScript ? null : FindInScene(scene, type);
                if (found != null)
                {
                    return found;
                }
                GameObject go = part ? NewChild(fieldName, owner) : Resources.MakePrefab(fieldName);
                go.isBlank = true;
                if (part)
                {
                    go.transform.SetParent(owner.transform, false);
                }
                made = typeof(Transform).IsAssignableFrom(type) ? (Object)(type == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.transform) : go.AddComponent(type);
            }
            else if (type == typeof(GameObject))
            {
                GameObject named = prefab || scene == null ? null : FindNamed(scene, fieldName);
                if (named != null)
                {
                    return named;
                }
                GameObject go = part ? NewChild(fieldName, owner) : Resources.MakePrefab(fieldName);
                go.isBlank = true;
                if (part)
                {
                    go.transform.SetParent(owner.transform, false);
                }
                made = go;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                made = ScriptableObject.CreateInstance(type);
                made.name = fieldName;
                ApplyDefaults(made);
            }
            else
            {
                made = (Object)SerializedFields.NewInstance(type);
                made.name = fieldName;
            }
            if (!part)
            {
                shared[key] = made;
            }
            return made;
        }

        /// <summary>The engine component a scene would hold for a field of an abstract engine type.</summary>
        private static Type ConcreteEngineType(Type type)
        {
            if (type == typeof(UI.Graphic) || type == typeof(UI.MaskableGraphic))
            {
                return typeof(UI.Image);
            }
            if (type == typeof(UI.LayoutGroup) || type == typeof(UI.HorizontalOrVerticalLayoutGroup))
            {
                return typeof(UI.VerticalLayoutGroup);
            }
            return type;
        }

        /// <summary>A new object for a placeholder; under a UI object it is a UI object too.</summary>
        private static GameObject NewChild(string name, GameObject owner)
        {
            var go = new GameObject(name);
            if (owner.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            return go;
        }

        /// <summary>A root object of the scene named as the field that refers to it.</summary>
        private static GameObject FindNamed(SceneData scene, string name)
        {
            return scene.roots.FirstOrDefault(root => string.Equals(root.name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The script if an object the scene names itself (not a blank placeholder) holds it, and no other does.</summary>
        private static Component FindInScene(SceneData scene, Type type)
        {
            Component[] found = scene.roots.Where(root => !root.isBlank).SelectMany(Parts)
                .Where(c => type.IsInstanceOfType(c) && !Object.IsNull(c)).Take(2).ToArray();
            return found.Length == 1 ? found[0] : null;
        }

        /// <summary>A game script of the type on an object the owner lies in.</summary>
        private static Component Container(GameObject owner, Type type)
        {
            for (Transform t = owner.transform.parentTransform; t != null && type.Assembly != typeof(Object).Assembly; t = t.parentTransform)
            {
                Component c = t.gameObject.components.FirstOrDefault(x => type.IsInstanceOfType(x) && !Object.IsNull(x));
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>A component of the type on the object or its children, without asking a blank for one.</summary>
        private static Component OwnComponent(GameObject owner, Type type)
        {
            return Parts(owner).FirstOrDefault(c => type.IsInstanceOfType(c) && !Object.IsNull(c));
        }

        /// <summary>
        /// The components of the object and its children; blank children (the placeholders of its scripts' fields)
        /// are not its parts.
        /// </summary>
        private static IEnumerable<Component> Parts(GameObject go)
        {
            return go.components.Concat(go.transform.children.Where(child => !child.gameObject.isBlank).SelectMany(child => Parts(child.gameObject)));
        }
    }
}
