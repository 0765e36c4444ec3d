// Stand-in for the Unity player loop: scene loading, Awake/Start/Update order, deferred Destroy and
// the script callbacks, which log an exception and go on as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> tagged = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static string pendingScene;
        internal static bool building;
        internal static bool quit;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void LoadScene(string sceneName)
        {
            foreach (GameObject root in new List<GameObject>(roots))
            {
                MarkDestroyed(root);
            }
            roots.Clear();
            behaviours.Clear();
            tagged.Clear();
            pendingDestroy.Clear();
            building = true;
            try
            {
                scenes[sceneName]();
            }
            finally
            {
                building = false;
            }
            // Awake waits until every object of the scene exists
            foreach (MonoBehaviour b in new List<MonoBehaviour>(behaviours))
            {
                Awake(b);
            }
        }

        /// <summary>
        /// Only Start and Update are called each frame; Unity also calls LateUpdate and other
        /// messages, which this loop never calls.
        /// </summary>
        internal static void RunFrame()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.awoken && !b.started && Live(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && Live(b))
                {
                    Call(b, "Update");
                }
            }
            keysDown.Clear();
            foreach (Object obj in pendingDestroy.ToArray())
            {
                DestroyNow(obj);
            }
            pendingDestroy.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingScene != null)
            {
                string sceneName = pendingScene;
                pendingScene = null;
                LoadScene(sceneName);
                // the new scene shows once its first frame has run
                RunFrame();
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject g && !g.destroyed)
            {
                if (g.transform.parent is null)
                {
                    roots.Remove(g);
                }
                else
                {
                    g.transform.parent.Children.Remove(g.transform);
                }
                MarkDestroyed(g);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        /// <summary>
        /// Marking an object destroyed calls no OnDisable or OnDestroy on its scripts, unlike
        /// Unity, whether the object goes through Destroy or through loading a new scene.
        /// </summary>
        private static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            tagged.Remove(g);
            foreach (Component c in g.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in g.transform.Children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        private static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject.inScene && b.gameObject.activeInHierarchy;

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !building && !b.awoken && !b.destroyed && b.gameObject.inScene && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void AwakeTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                Awake(c);
            }
            foreach (Transform child in g.transform.Children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        internal static bool HasMethod(Component c, string method) => Method(c.GetType(), method) != null;

        /// <summary>
        /// A Start that returns IEnumerator is only created here and never stepped, unlike Unity,
        /// which runs such a Start as a coroutine.
        /// </summary>
        internal static void Call(Component c, string method)
        {
            MethodInfo m = Method(c.GetType(), method);
            if (m == null)
            {
                return;
            }
            Guard(() => m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        // a script's exception is logged and the frame goes on, as in Unity
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        private static MethodInfo Method(Type type, string method)
        {
            if (!methods.TryGetValue((type, method), out MethodInfo found))
            {
                for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    found = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, method)] = found;
            }
            return found;
        }
    }
}
