// Stand-in of the Unity engine: its objects, components, coroutines and their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj)
        {
            return obj != null && !obj.destroyed;
        }

        public static void Destroy(Object obj)
        {
            // Unity's Destroy also takes a component. Here the cast makes any argument that is not
            // a GameObject throw InvalidCastException.
            Engine.pending.Add((GameObject)obj);
        }

        /// <summary>
        /// This does nothing, while Unity keeps the target through later scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // Copies the whole tree; public fields that point inside it point to the copies.
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original as GameObject ?? ((Component)(Object)original).gameObject, copies);
            foreach (var pair in copies.Where(p => p.Key is Component))
            {
                // Only public fields are carried over. Unity also copies private fields marked
                // [SerializeField], which here keep their constructor values.
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(pair.Key);
                    Object target = value as Object;
                    field.SetValue(pair.Value, target != null && copies.ContainsKey(target) ? copies[target] : value);
                }
            }
            copy.transform.parent = parent;
            if (copy.live)
                Engine.Enable(copy);
            return (T)copies[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            // The copy keeps the source's name, where Unity appends "(Clone)".
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf };
            copies[source] = copy;
            foreach (Component component in source.components)
            {
                Component added = component is Transform ? copy.transform : (Component)Activator.CreateInstance(component.GetType());
                added.gameObject = copy;
                if (added != copy.transform)
                    copy.components.Add(added);
                copies[component] = added;
            }
            foreach (Transform child in source.transform)
                Copy(child.gameObject, copies).transform.parent = copy.transform;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool asset;
        public bool activeSelf { get; internal set; }
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool live
        {
            get
            {
                GameObject root = this;
                while (root.transform.parent != null)
                    root = root.transform.parent.gameObject;
                return !Engine.loading && !destroyed && !root.asset && activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // Turning an object off sends nothing here, where Unity sends OnDisable. Only the
            // change from off to on reaches Engine.Enable.
            bool was = live;
            activeSelf = value;
            if (!was && live)
                Engine.Enable(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (live)
                Engine.Enable(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this); else Engine.roots.Remove(gameObject);
                parentTransform = value;
                if (value != null) value.children.Add(this); else Engine.roots.Add(gameObject);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine, owner = this };
            Engine.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            coroutine.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitFor;
        internal bool done;

        internal void Resume()
        {
            Coroutine inner = waitFor as Coroutine;
            AsyncOperation operation = waitFor as AsyncOperation;
            done |= !owner;
            if (done || (inner != null && !inner.done) || (operation != null && !operation.isDone))
                return;
            try
            {
                done = !routine.MoveNext();
                waitFor = done ? null : routine.Current;
            }
            catch (Exception e)
            {
                done = true;
                Debug.Log(e);
            }
        }
    }
}
