// Stand-in for the Unity engine: objects, components, transforms and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null || a.destroyed)
            {
                return b is null || b.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, original.transform.rotation, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Instantiate(original, position, rotation, null);

        // Copies the hierarchy; references into it point at the copy, lists and arrays are copied.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            CreateCopies(original, copies);
            foreach (KeyValuePair<object, object> pair in copies.ToList())
            {
                if (pair.Key is Component component)
                {
                    // Every field not marked NonSerialized is carried over, including private
                    // fields without SerializeField, which Unity would not copy. Objects of other
                    // classes are shared by reference, where Unity copies serializable classes.
                    foreach (FieldInfo field in Engine.Fields(component.GetType()))
                    {
                        field.SetValue(pair.Value, Remap(field.GetValue(component), copies));
                    }
                }
            }
            GameObject root = (GameObject)copies[original];
            root.name = original.name + "(Clone)";
            root.transform.Detach();
            root.transform.position = position;
            root.transform.rotation = rotation;
            root.transform.parent = parent;
            if (!Engine.held && root.activeInHierarchy)
            {
                root.Notify(true);
            }
            return root;
        }

        static void CreateCopies(GameObject original, Dictionary<object, object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.activeSelf = original.activeSelf;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => c is not Transform))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in original.transform.children)
            {
                CreateCopies(child.gameObject, copies);
            }
        }

        static object Remap(object value, Dictionary<object, object> copies)
        {
            if (value == null)
            {
                return null;
            }
            if (copies.TryGetValue(value, out object copy))
            {
                return copy;
            }
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(Remap(array.GetValue(i), copies), i);
                }
                return arrayCopy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    listCopy.Add(Remap(item, copies));
                }
                return listCopy;
            }
            return value;
        }

        /// <summary>
        /// Only a GameObject can be destroyed here; Unity's Destroy also takes a component.
        /// </summary>
        public static void Destroy(GameObject obj, float t = 0f)
        {
            Engine.doomed.Add((obj, Engine.now + t));
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }

        public static T FindAnyObjectByType<T>() where T : Component =>
            FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Component =>
            Engine.Active().SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy =>
            activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!Engine.held && wasActive != activeInHierarchy)
            {
                Notify(value);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (!components.Any(c => required.type.IsInstanceOfType(c)))
                {
                    AddComponent(required.type);
                }
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            // As Unity's serializer does, a list field is never left null.
            foreach (FieldInfo field in Engine.Fields(type))
            {
                if (field.GetValue(component) == null && field.FieldType.IsGenericType &&
                    field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
            components.Add(component);
            if (!Engine.held && activeInHierarchy && component is MonoBehaviour behaviour)
            {
                Engine.Wake(behaviour, true);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// A name containing "/" is matched as a whole name here, while Unity treats it as a path
        /// in the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(g => g.name == name);

        /// <summary>
        /// An undefined tag gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Active().FirstOrDefault(g => g.tag == tag);

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        // Awake and OnEnable, or OnDisable, for this object and its active children.
        internal void Notify(bool active)
        {
            List<Transform> children = transform.children.ToList();
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Wake(behaviour, active);
            }
            foreach (Transform child in children.Where(c => c.gameObject.activeSelf))
            {
                child.gameObject.Notify(active);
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

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour behaviour && behaviour.awoken && gameObject.activeInHierarchy)
                {
                    Engine.Send(behaviour, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        /// <summary>
        /// The routine runs to its first yield even on an inactive object. Unity logs an error and
        /// does not start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step())
            {
                Engine.coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }

    public class Transform : Component
    {
        private Vector3 localPositionValue;
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Quaternion rotation = Quaternion.identity;

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Vector3 position
        {
            // World position is only the sum of local offsets; parent rotation and scale are
            // ignored, unlike Unity.
            get => parentTransform is null ? localPositionValue : parentTransform.position + localPositionValue;
            set => localPositionValue = parentTransform is null ? value : value - parentTransform.position;
        }

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                Detach();
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        internal void Detach()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }

        /// <summary>
        /// Only direct children with the exact name are found. Unity's Transform.Find also accepts
        /// a path such as "a/b".
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // Runs to the next yield; false once the routine has ended.
        internal bool Step()
        {
            if (!routine.MoveNext())
            {
                return false;
            }
            // Any yielded value other than WaitForSeconds, including a nested coroutine, resumes
            // on the next frame. Unity waits for a nested coroutine to finish.
            resumeAt = Engine.now + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
            return true;
        }

        internal void Resume()
        {
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Engine.coroutines.Remove(this);
            }
            else if (Engine.now + 1e-6 >= resumeAt && !Step())
            {
                Engine.coroutines.Remove(this);
            }
        }
    }
}
