// Stand-in for Unity's player loop: Awake, Start, Update and OnDestroy found on the components by name, coroutines,
// and the SynchronizationContext that runs await continuations inside the frame. The host program calls Step once a
// frame; this class is the stand-in's own and not a Unity API.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly FrameContext context = new FrameContext();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int building;

        /// <summary>Runs one frame: Start for new components, Update, coroutines, await continuations, then a
        /// scene load asked for during the frame.</summary>
        public static void Step(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<Behaviour> behaviours = GameObject.Live(false).SelectMany(g => g.components).OfType<Behaviour>().ToList();
            foreach (Behaviour behaviour in behaviours.Where(b => !b.started))
            {
                if (Running(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (Behaviour behaviour in behaviours.Where(b => b.started && Running(b)))
            {
                Call(behaviour, "Update");
            }
            foreach (MonoBehaviour behaviour in behaviours.OfType<MonoBehaviour>())
            {
                if (!behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.coroutines.Clear();
                }
                foreach (Coroutine coroutine in behaviour.coroutines.ToList())
                {
                    coroutine.Step();
                    if (coroutine.done)
                    {
                        behaviour.coroutines.Remove(coroutine);
                    }
                }
            }
            context.Run();
            Input.EndFrame();
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Creates a prefab: an object in no scene, which runs nothing until Instantiate clones it.</summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        private static bool Running(Behaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        /// <summary>Awakes every component of an active object that has not been awoken, unless a scene or a clone is
        /// still being built.</summary>
        internal static void AwakePending()
        {
            if (building > 0)
            {
                return;
            }
            foreach (Component component in GameObject.Live(false).SelectMany(g => g.components).Where(c => !c.awoken).ToList())
            {
                if (!component.destroyed && component.gameObject.activeInHierarchy)
                {
                    component.awoken = true;
                    Call(component, "Awake");
                }
            }
        }

        /// <summary>Calls a message method (private, protected or public) by name; an exception is logged, as Unity does.</summary>
        internal static void Call(Component component, string methodName)
        {
            Type type = component.GetType();
            if (!methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                methods[(type, methodName)] = method;
            }
            try
            {
                method?.Invoke(component, null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
        }

        private sealed class FrameContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue((callback, state));

            /// <summary>Runs the continuations posted before this frame's turn came; later ones wait for the next frame.</summary>
            public void Run()
            {
                for (int count = queue.Count; count > 0 && queue.TryDequeue(out var work); count--)
                {
                    try
                    {
                        work.Item1(work.Item2);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }
        }
    }

    public static class Debug
    {
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }
}
