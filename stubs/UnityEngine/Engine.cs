// Stand-in for Unity's player loop (the engine is not here): scenes built in code, Awake/Start/FixedUpdate/Update found by
// name, coroutines, InvokeRepeating, the trigger and grid layout passes, the PlayFab stand-in's answers, engine time and the
// console log. A frame is one Step called by the host; there is no real clock, no rendering and no late or end-of-frame messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        const float Slack = 1e-4f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static bool building;
        static long counter;
        internal static string pendingScene;

        public static IEnumerable<GameObject> Objects => objects.ToArray();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        internal static bool HasScene(string name) => scenes.ContainsKey(name);

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered.");
            }
            Clear();
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (Behaviour b in behaviours.ToArray())
            {
                Wake(b);
            }
        }

        public static void Step(float dt = 1f / 30f)
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            Behaviour[] all = behaviours.ToArray();
            foreach (Behaviour b in all)
            {
                if (b.awoken && !b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per Step whatever dt is; Unity runs it as many times
            // as fixed time steps fit in the frame, possibly none.
            Each(all, "FixedUpdate");
            Physics2D.TriggerPass();
            PlayFab.PlayFabClientAPI.Answer();
            Each(all, "Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.done || i.owner.destroyed)
                {
                    i.done = true;
                }
                else if (i.owner.gameObject.activeInHierarchy && Time.time + Slack >= i.due)
                {
                    i.due += i.rate;
                    MethodInfo m = Find(i.owner.GetType(), i.method, 0);
                    if (m == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    }
                    else
                    {
                        Call(i.owner, m);
                    }
                }
            }
            // Coroutines of an inactive object wait here and go on when it is active again; Unity
            // stops them when the object is deactivated.
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed)
                {
                    c.done = true;
                }
                else if (!c.done && c.owner.gameObject.activeInHierarchy && Time.frameCount > c.frame
                    && Time.time + Slack >= c.resumeAt)
                {
                    c.Advance();
                }
            }
            invokes.RemoveAll(i => i.done);
            coroutines.RemoveAll(c => c.done);
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is GridLayoutGroup g && Runs(g))
                {
                    g.Layout();
                }
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 30f); i > 0; i--)
            {
                Step(1f / 30f);
            }
        }

        public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void SendApplicationQuit() => Broadcast("OnApplicationQuit");

        static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!b.destroyed)
                {
                    Send(b, message, args);
                }
            }
        }

        public static void Reset()
        {
            Clear();
            scenes.Clear();
            pendingScene = null;
            building = false;
            Time.deltaTime = 0f;
            Time.time = 0f;
            Time.frameCount = 0;
            Input.mousePosition = Vector3.zero;
            Application.Reset();
            SystemInfo.deviceUniqueIdentifier = "device";
            Screen.Reset();
            Random.InitState(Environment.TickCount);
        }

        static void Clear()
        {
            foreach (GameObject go in objects)
            {
                go.Kill();
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            Physics2D.touching.Clear();
        }

        internal static void Prune()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void Register(Behaviour b)
        {
            b.order = ++counter;
            behaviours.Add(b);
        }

        internal static void Wake(Behaviour b)
        {
            if (!building && !b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        internal static void AwakeTree(GameObject root)
        {
            if (building || !root.activeInHierarchy)
            {
                return;
            }
            var list = new List<Behaviour>();
            foreach (Behaviour b in root.GetComponentsInChildren<Behaviour>())
            {
                if (!b.awoken)
                {
                    list.Add(b);
                }
            }
            list.Sort((a, b) => a.order.CompareTo(b.order));
            foreach (Behaviour b in list)
            {
                Wake(b);
            }
        }

        static bool Runs(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void Each(Behaviour[] all, string message)
        {
            foreach (Behaviour b in all)
            {
                if (b.started && Runs(b))
                {
                    Send(b, message);
                }
            }
        }

        internal static void Send(Behaviour b, string message, params object[] args)
        {
            MethodInfo m = Find(b.GetType(), message, args.Length);
            if (m != null)
            {
                // A message method that returns IEnumerator, as Unity allows for Start, is only
                // called here, so its iterator is dropped and its body never runs, where Unity
                // runs it as a coroutine.
                Call(b, m, args);
            }
        }

        static void Call(object target, MethodInfo m, params object[] args)
        {
            try
            {
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static MethodInfo Find(Type type, string name, int argc)
        {
            if (!methods.TryGetValue((type, name, argc), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                methods[(type, name, argc)] = found;
            }
            return found;
        }
    }

    internal sealed class Invocation
    {
        internal MonoBehaviour owner;
        internal string method;
        internal float due;
        internal float rate;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The routine starts even on an inactive object; Unity logs an error and does not
            // start it.
            var c = new Coroutine(this, routine ?? throw new ArgumentNullException(nameof(routine)));
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Invocation { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
        }
    }

    public class YieldInstruction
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

    // A coroutine waits for WaitForSeconds, or for the next frame on anything else it yields
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal float resumeAt;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Advance()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
                return;
            }
            frame = Time.frameCount;
            // Yielding a Coroutine resumes on the next frame here; Unity waits until that
            // coroutine has finished.
            resumeAt = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);

        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.Out.WriteLine("Error: " + exception);
    }
}
