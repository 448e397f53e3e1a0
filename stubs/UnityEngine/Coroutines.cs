// Stand-in for the Unity engine (UnityEngine): coroutines, their yield instructions and the scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines run as a stack of enumerators: StartCoroutine runs one at once to its first
    /// yield, a yielded IEnumerator is pushed and run in place, and any other yield becomes the
    /// wait. Each Step's RunCoroutines resumes those whose wait is met, in the frame or at its end,
    /// then drops finished ones.
    /// </summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double waitUntil;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    static partial class Engine
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner && (routine == null || co.root == routine)) co.done = true;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.ToString()); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true; // whoever waits on this one goes on now
                    foreach (Coroutine p in coroutines.ToArray()) if (p.wait == co && !p.done) Advance(p);
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine c && c.done || y is AsyncOperation a && a.isDone) continue;
                co.wait = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.waitUntil = Time.now + w.seconds - 1e-6;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation a) return a.isDone;
            if (Time.frameCount <= co.waitFrame) return false;
            return !(w is WaitForSeconds) || Time.now >= co.waitUntil;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && Ready(co, endOfFrame)) Advance(co);
            coroutines.RemoveAll(c => c.done);
        }
    }
}
