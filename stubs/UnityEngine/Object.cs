// Stand-in for the game engine's scripting API (UnityEngine): objects, GameObjects with components, the
// Transform hierarchy and the frame loop that sends Awake, Start, Update and OnDestroy and runs coroutines.
// There is no renderer, physics or audio; the host program plays the engine's part.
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

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value;
        }

        internal Object CloneObject()
        {
            return (Object)MemberwiseClone();
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Instantiate(original);
        }

        /// <summary>
        /// Destroys the object at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null && !Engine.ToDestroy.Contains(obj))
            {
                Engine.ToDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// The root of the object survives the loading of another level.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            // A child object marks its whole root as kept here, while Unity accepts only a root
            // GameObject or a component on one and warns otherwise.
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            Transform root = go.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.persistent = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component component in Engine.ActiveComponents())
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        /// <summary>
        /// A destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            if (a is null)
            {
                return b is null || b.destroyed;
            }
            if (b is null)
            {
                return a.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Compares references only, so a destroyed object's Equals(null) is false here, while
            // Unity's Equals treats a destroyed object as equal to null, as == does.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Prints the short type name, while Unity prints the full one, as in "Cube
            // (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        internal override string GetName()
        {
            return owner.name;
        }

        internal override void SetName(string value)
        {
            owner.name = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal List<IEnumerator> coroutines = new List<IEnumerator>();

        /// <summary>
        /// Runs the routine up to its first yield now, then one step a frame; any yielded value waits a frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // The routine starts even on an inactive object here, while Unity refuses to start a
            // coroutine on an inactive GameObject and logs an error.
            if (routine.MoveNext())
            {
                coroutines.Add(routine);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        private bool active = true;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { owner = this });
            Engine.Roots.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        internal bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only Awake is sent on activation here; Unity also sends OnEnable, and OnDisable on
            // deactivation.
            active = value;
            if (activeInHierarchy)
            {
                Engine.AwakeAll(this);
            }
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T found && !component.destroyed)
                {
                    return found;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found) where T : Component
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go.components)
            {
                if (component is T match && !component.destroyed)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.owner = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Behaviours.Add(behaviour);
                if (activeInHierarchy)
                {
                    Engine.Awake(behaviour);
                }
            }
            return component;
        }

        /// <summary>
        /// The first active GameObject with this name.
        /// </summary>
        public static GameObject Find(string name)
        {
            // A name containing slashes is matched as a whole name here, while Unity treats it as
            // a path down the hierarchy.
            foreach (Component component in Engine.ActiveComponents())
            {
                if (component is Transform && component.name == name)
                {
                    return component.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls the method of that name, public or not, on every script of this object (as physics and the
        /// host deliver OnTriggerEnter and OnTriggerExit).
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            // A method name that no script has is silently ignored, and inactive objects still
            // receive the call, while Unity by default logs that the message has no receiver and
            // sends nothing to inactive objects.
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour && !component.destroyed)
                {
                    Engine.Send(component, methodName, value);
                }
            }
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                {
                    return localPosition;
                }
                return parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 local = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                Vector3 scale = parentTransform.lossyScale;
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>
        /// Setting the parent keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                SetParent(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        internal void SetParent(Transform value)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.Roots.Remove(gameObject);
            }
            parentTransform = value;
            if (value != null)
            {
                value.children.Add(this);
            }
            else
            {
                Engine.Roots.Add(gameObject);
            }
            if (gameObject.activeInHierarchy)
            {
                Engine.AwakeAll(gameObject);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// The direct child with this name, or null.
        /// </summary>
        public Transform FindChild(string name)
        {
            return children.Find(child => child.name == name);
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
        }
    }

    /// <summary>
    /// The scene's objects and the frame loop.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> ToDestroy = new List<Object>();
        internal static string LevelToLoad;
        internal static int FrameCount;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<Component> ActiveComponents()
        {
            foreach (GameObject root in Roots.ToArray())
            {
                foreach (Component component in root.GetComponentsInChildren<Component>())
                {
                    yield return component;
                }
            }
        }

        internal static void Send(Component target, string name, object argument = null)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                methods[(type, name)] = method;
            }
            if (method != null)
            {
                object[] arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        internal static void AwakeAll(GameObject go)
        {
            foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    Awake(behaviour);
                }
            }
        }

        private static bool Running(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        internal static void Frame()
        {
            FrameCount++;
            Input.BeginFrame();
            DestroyPending();
            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour behaviour in Behaviours.ToArray())
                {
                    if (behaviour.awoken && !behaviour.started && Running(behaviour))
                    {
                        behaviour.started = started = true;
                        Send(behaviour, "Start");
                    }
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (behaviour.started && Running(behaviour))
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                foreach (IEnumerator routine in behaviour.coroutines.ToArray())
                {
                    // Deactivating the object only pauses its routines here, and they resume once
                    // it is active again, while Unity stops them for good.
                    if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy && !routine.MoveNext())
                    {
                        behaviour.coroutines.Remove(routine);
                    }
                }
            }
            DestroyPending();
            if (LevelToLoad != null)
            {
                string level = LevelToLoad;
                LevelToLoad = null;
                foreach (GameObject root in Roots.ToArray())
                {
                    if (!root.persistent)
                    {
                        DestroyNow(root);
                    }
                }
                Application.LevelLoader(level);
            }
            // Game time grows by the fixed step every frame here, while Unity's Time.time grows by
            // the real duration of each frame.
            Time.time += Time.fixedDeltaTime;
        }

        private static void DestroyPending()
        {
            foreach (Object obj in ToDestroy.ToArray())
            {
                DestroyNow(obj);
            }
            ToDestroy.Clear();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in go.components.ToArray())
                {
                    DestroyComponent(component);
                }
                go.transform.SetParent(null);
                Roots.Remove(go);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
                Behaviours.Remove(behaviour);
            }
            component.destroyed = true;
        }

        /// <summary>
        /// Clones a GameObject and its children; references between the cloned objects are pointed at the
        /// copies. On a component, returns the copy of that component.
        /// </summary>
        internal static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, copies);
            clone.name = source.name + "(Clone)";
            clone.transform.position = source.transform.position;
            clone.transform.rotation = source.transform.rotation;
            foreach (Object copy in copies.Values)
            {
                if (copy is Component component)
                {
                    for (Type t = component.GetType(); t.Namespace != "UnityEngine"; t = t.BaseType)
                    {
                        foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            field.SetValue(component, Remap(field.GetValue(component), copies));
                        }
                    }
                }
            }
            if (clone.activeInHierarchy)
            {
                AwakeAll(clone);
            }
            return copies[original];
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj && copies.TryGetValue(obj, out Object copy))
            {
                return copy;
            }
            // Only single references and arrays are pointed at the copies; a List of objects keeps
            // pointing at the originals, while Unity also remaps serialized lists.
            if (value is Object[] array)
            {
                Array mapped = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    mapped.SetValue(Remap(array[i], copies), i);
                }
                return mapped;
            }
            return value;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject clone = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            clone.SetActive(source.activeSelf);
            copies[source] = clone;
            copies[source.transform] = clone.transform;
            if (parent != null)
            {
                clone.transform.SetParent(parent);
            }
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                // Every field is copied, serialized or not, while Unity's Instantiate copies only
                // serialized fields and leaves the others at their initial values.
                Component copy = (Component)component.CloneObject();
                copy.owner = clone;
                clone.components.Add(copy);
                copies[component] = copy;
                if (copy is MonoBehaviour behaviour)
                {
                    behaviour.awoken = behaviour.started = false;
                    behaviour.coroutines = new List<IEnumerator>();
                    Behaviours.Add(behaviour);
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, clone.transform, copies);
            }
            return clone;
        }
    }
}
