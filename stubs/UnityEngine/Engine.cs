// Stand-in of the Unity engine: its own part, which loads a scene, runs the frames, quits, and shows the visible UI as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<GameObject> pending = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loading;

        // Builds the scene's objects, then wakes the active ones.
        public static void Load(Action build)
        {
            loading = true;
            build();
            loading = false;
            foreach (GameObject root in roots.ToList())
                if (root.live)
                    Enable(root);
        }

        // An asset: its scripts do not wake, its copies do.
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { asset = true };
        }

        public static void Step()
        {
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
                Send(behaviour, "Update");
            // Unity also stops a coroutine when its object goes inactive. Here each listed
            // coroutine is resumed in every Step whether its object is live or not, and only a
            // destroyed owner ends it.
            foreach (Coroutine coroutine in coroutines.ToList())
                coroutine.Resume();
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour behaviour in behaviours)
                Send(behaviour, "LateUpdate");
            foreach (GameObject gameObject in pending)
                DestroyNow(gameObject);
            pending.Clear();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in Behaviours())
                Send(behaviour, "OnApplicationQuit");
            foreach (GameObject root in roots.ToList())
                DestroyNow(root);
            coroutines.Clear();
            pending.Clear();
        }

        public static string Screen()
        {
            var screen = new StringBuilder();
            foreach (GameObject gameObject in Live())
            {
                foreach (Component component in gameObject.components)
                {
                    string shown = component is TextMeshProUGUI text ? text.text
                        : component is InputField field ? "[" + field.text + "]"
                        : component is Image image ? image.color.ToString() : null;
                    if (shown != null)
                        screen.AppendLine(gameObject.name + ": " + shown);
                }
            }
            return screen.ToString();
        }

        internal static void Enable(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToList())
                Enable(component);
            foreach (Transform child in gameObject.transform)
                if (child.gameObject.live)
                    Enable(child.gameObject);
        }

        // Awake once, when the object is first active, then OnEnable.
        internal static void Enable(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null || !behaviour.gameObject.live)
                return;
            if (!behaviour.awake)
            {
                behaviour.awake = true;
                Send(behaviour, "Awake");
            }
            Send(behaviour, "OnEnable");
        }

        // Finds the message by name, private or protected, in base classes too; logs what it throws.
        static void Send(MonoBehaviour behaviour, string message)
        {
            if (!behaviour || !behaviour.gameObject.live)
                return;
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                    continue;
                try
                {
                    method.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.Log(e.InnerException);
                }
                return;
            }
        }

        static List<GameObject> Live()
        {
            var live = new List<GameObject>();
            Action<GameObject> walk = null;
            walk = gameObject =>
            {
                if (!gameObject.live)
                    return;
                live.Add(gameObject);
                foreach (Transform child in gameObject.transform)
                    walk(child.gameObject);
            };
            roots.ToList().ForEach(walk);
            return live;
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>
        /// Unity sends OnDisable and OnDestroy to the scripts of a destroyed object. This stub
        /// sends neither; it only marks the tree destroyed and detaches it.
        /// </summary>
        static void DestroyNow(GameObject gameObject)
        {
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            foreach (Transform child in gameObject.transform)
                DestroyNow(child.gameObject);
            gameObject.transform.parent = null;
            roots.Remove(gameObject);
        }
    }
}
