// Stand-in for the Unity engine: time, coroutines, the frame loop, and the host-side calls that
// build and reset a scene, register assets and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class Time
    {
        internal const float step = 0.02f;
        /// <summary>
        /// Every frame here advances exactly 0.02 s times timeScale, and Update sees the same step
        /// as FixedUpdate; in Unity, Update's deltaTime is measured from the real frame time.
        /// </summary>
        public static float deltaTime => step * timeScale;
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public class YieldInstruction
    {
    }

    /// <summary>
    /// Empty here, whereas Unity's CustomYieldInstruction is an IEnumerator with keepWaiting; this
    /// stub's loop recognises WaitForSecondsRealtime by its type instead.
    /// </summary>
    public class CustomYieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int frame;
        internal float until;
        internal bool realtime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    // The host's side of the engine: what a scene load and the player loop do.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(string, Object)> assets = new List<(string, Object)>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frame;
        static int loading;

        // Clears the scene, the assets, time and input, as a fresh start of the player.
        public static void Reset()
        {
            foreach (var g in objects) g.destroyed = true;
            objects.Clear();
            assets.Clear();
            doomed.Clear();
            routines.Clear();
            frame = 0;
            loading = 0;
            Time.time = 0;
            Time.realtimeSinceStartup = 0;
            Time.timeScale = 1;
            Cursor.lockState = CursorLockMode.None;
            // Every reset seeds Random with 0, so runs repeat exactly; Unity does not reset the
            // seed to a fixed value at start.
            Random.Seed(0);
            Physics.contacts.Clear();
        }

        // Objects built inside build wake together at its end, as a scene load does.
        public static void Load(Action build)
        {
            loading++;
            try
            {
                build();
            }
            finally
            {
                loading--;
            }
            foreach (var g in Scene().Where(g => g.transform.parent == null).ToList()) Wake(g);
        }

        public static void Register(string path, Object asset) => assets.Add((path, asset));

        // A prefab is an asset outside the scene: it gets no messages and Find doesn't see it.
        public static GameObject Prefab(string name) => new GameObject(name) { isPrefab = true };

        internal static IEnumerable<GameObject> Scene() => objects.Where(g => g.InScene).ToList();

        internal static void Wake(GameObject root)
        {
            // Only Awake is sent here; Unity also sends OnEnable to each enabled behaviour as it
            // wakes.
            if (loading > 0 || !root.InScene || !root.activeInHierarchy) return;
            foreach (var t in root.transform.Tree().ToList())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.awoken || !mb.gameObject.activeInHierarchy) continue;
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
            }
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                var asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            loading++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                foreach (var pair in map.Where(p => p.Key is Component).ToList())
                    Serialization.CopyFields(pair.Key, pair.Value, map, 0);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.Attach(parent);
                else
                {
                    copy.transform.position = source.transform.position;
                    copy.transform.rotation = source.transform.rotation;
                }
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally
            {
                loading--;
            }
            Wake(copy);
            return original is Component ? map[original] : copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType(), false);
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            routines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    break;
                }

                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }

                co.frame = frame;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.realtime = false;
                        co.until = Time.time + w.seconds;
                        return;
                    case WaitForSecondsRealtime r:
                        co.realtime = true;
                        co.until = Time.realtimeSinceStartup + r.seconds;
                        return;
                    // Any other yielded value, a Coroutine included, resumes on the next frame;
                    // Unity waits for a yielded Coroutine to finish.
                    default:
                        co.realtime = false;
                        co.until = 0;
                        return;
                }
            }
            co.done = true;
        }

        // One frame of 0.02 s: Start, FixedUpdate, the physics step, Update, coroutines, destroys.
        public static void Frame(int count = 1)
        {
            // Each frame runs exactly one FixedUpdate; Unity can run none or several per frame,
            // depending on the time that has passed.
            for (int n = 0; n < count; n++)
            {
                frame++;
                Time.time += Time.deltaTime;
                Time.realtimeSinceStartup += Time.step;
                foreach (var mb in Behaviours().Where(mb => !mb.started))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
                foreach (var mb in Behaviours()) Send(mb, "FixedUpdate");
                Physics.Step();
                foreach (var mb in Behaviours()) Send(mb, "Update");
                foreach (var video in Scene().SelectMany(g => g.components).OfType<VideoPlayer>()) video.Advance();
                foreach (var co in routines.ToList())
                {
                    if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
                    if (co.done || co.frame >= frame) continue;
                    if ((co.realtime ? Time.realtimeSinceStartup : Time.time) + 1e-5f < co.until) continue;
                    Step(co);
                }
                routines.RemoveAll(co => co.done);
                var dying = doomed.ToList();
                doomed.Clear();
                foreach (var o in dying) Kill(o);
            }
        }

        /// <summary>
        /// Destroying here sends no OnDisable or OnDestroy, which Unity sends before it removes an
        /// object.
        /// </summary>
        static void Kill(Object o)
        {
            switch (o)
            {
                case GameObject g:
                    foreach (var t in g.transform.Tree().ToList())
                    {
                        t.gameObject.destroyed = true;
                        objects.Remove(t.gameObject);
                    }
                    g.transform.Attach(null);
                    break;
                case Transform _:
                    break;
                case Component c:
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        // Enabled behaviours on active scene objects, each checked again as its message comes.
        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var mb in Scene().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                if (mb && mb.enabled && mb.gameObject.activeInHierarchy && mb.awoken)
                    yield return mb;
        }

        internal static void Send(Component target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                  BindingFlags.DeclaredOnly, null,
                        args.Select(a => a.GetType()).ToArray(), null);
                messages[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        // An exception in a script is printed, as the engine's console does, and the frame goes on.
        static void Report(Exception e)
        {
            var at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + " " + at);
        }
    }
}
