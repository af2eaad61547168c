// Stands in for the Unity engine so that src/ builds and runs here; no part of the game.
// The object tree: objects, components, transforms, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Equality is not overloaded in this stub, so a destroyed object still differs from null,
    /// unlike Unity, where it compares equal to null.
    /// </summary>
    public class Object {
        private static int count;
        internal readonly int id = ++count;
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, map);
            foreach(var pair in map) {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            copy.name = original.name + "(Clone)";
            // The rotation argument is ignored in this stub, unlike Unity, which applies it to the
            // copy.
            copy.transform.position = position;
            Engine.Wake(copy);
            return copy;
        }

        private static GameObject Clone(GameObject source, Dictionary<Object, Object> map) {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source.transform] = copy.transform;
            foreach(Component c in source.components.Skip(1)) {
                map[c] = copy.Add(c.GetType());
            }
            foreach(Transform child in source.transform.children) {
                Clone(child.gameObject, map).transform.Attach(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Copies the fields below Component; references into the copied tree point at the copies.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            for(Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
                foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if(f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    object value = f.GetValue(from);
                    if(value is Object o && map.TryGetValue(o, out Object mapped)) {
                        value = mapped;
                    } else if(value is Array a) {
                        value = a.Clone();
                    }
                    f.SetValue(to, value);
                }
            }
            to.Copied();
        }

        /// <summary>
        /// The components of type T on active objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live<T>().ToArray();

        /// <summary>
        /// The object and its children leave the world at once; their coroutines end.
        /// </summary>
        public static void Destroy(GameObject obj) {
            if(obj == null || obj.destroyed) return;
            // Removal happens at once in this stub, unlike Unity, which destroys the object only
            // after the current Update loop.
            obj.transform.Attach(null);
            Engine.roots.Remove(obj.transform);
            obj.destroyed = true;
            Engine.EndRoutines();
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        internal bool active = true;
        internal bool destroyed;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) {
            this.name = name;
            transform = (Transform)Add(typeof(Transform));
            Engine.roots.Add(transform);
        }

        public void SetActive(bool value) {
            active = value;
            if(value) {
                // Only Awake is called, and OnEnable and OnDisable never run in this stub, unlike
                // Unity, which calls them on activation and deactivation.
                Engine.Wake(this);
            } else {
                Engine.EndRoutines();
            }
        }

        internal Component Add(Type type) {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Component AddComponent(Type type) {
            Component c = Add(type);
            Engine.Wake(this);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>() {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Self first, then the children depth first; inactive objects are left out.
        /// </summary>
        public T[] GetComponentsInChildren<T>() {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found) {
            if(!go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach(Transform child in go.transform.children) {
                Collect(child.gameObject, found);
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        /// <summary>
        /// Called on a copy made by Instantiate, to copy what the fields only point at.
        /// </summary>
        internal virtual void Copied() {
        }
    }

    public class Transform : Component {
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 position {
            // World position is the parent's position plus the local one, so parent rotation and
            // scale are ignored, unlike Unity.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>
        /// Setting the parent keeps the world position.
        /// </summary>
        public Transform parent {
            get => parentTransform;
            set {
                Vector3 world = position;
                Attach(value);
                position = world;
            }
        }

        internal void Attach(Transform newParent) {
            (parentTransform?.children ?? Engine.roots).Remove(this);
            parentTransform = newParent;
            (newParent?.children ?? Engine.roots).Add(this);
        }

        public Transform Find(string childName) {
            // Only a direct child with that exact name matches, so a path with slashes finds
            // nothing in this stub, unlike Unity.
            return children.FirstOrDefault(c => c.name == childName);
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public void StartCoroutine(IEnumerator routine) {
            Engine.Step(new Engine.Routine { owner = this, body = routine });
        }

        /// <summary>
        /// Calls a lifecycle or message method by name, private ones too, as Unity does.
        /// </summary>
        internal void Call(string method, params object[] args) {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
