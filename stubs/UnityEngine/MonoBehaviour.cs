// Stand-in of the Unity engine (headless): MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines run on an explicit stack of enumerators. Start steps a routine at once up to its
    /// first yield, and Player.Frame later calls Ready and Step each phase. A yielded IEnumerator
    /// is pushed and runs inside the same Coroutine, and a finished Coroutine leaves its owner's
    /// list.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        // One made by the game itself has no operation behind it: it is done, and waits one frame.
        public AsyncOperation() { done = true; }
        internal AsyncOperation(bool done) { this.done = done; }
        internal bool done;
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0f; } }
        /// <summary>
        /// progress is only 0 or 1, and allowSceneActivation is stored but never read, so the scene
        /// still loads at the end of the frame; in Unity, false holds the load at progress 0.9.
        /// </summary>
        public bool allowSceneActivation = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal string method_name;
        internal bool done;
        internal object wait;          // what the top routine yielded
        internal float resume_time;
        internal int yield_frame;

        // Is the coroutine ready to go on, in the given phase (end of frame or not)?
        internal bool Ready(bool end_of_frame)
        {
            if (wait is WaitForEndOfFrame) return end_of_frame;
            if (end_of_frame) return false;
            if (wait == null) return Time.frameCount > yield_frame;
            if (wait is WaitForSeconds) return Time.time >= resume_time;
            if (wait is Coroutine c) return c.done;
            if (wait is AsyncOperation op) return op.isDone;
            if (wait is CustomYieldInstruction y) return !y.keepWaiting;
            return Time.frameCount > yield_frame;
        }

        // Runs the routine until its next yield.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                wait = current;
                yield_frame = Time.frameCount;
                if (current is WaitForSeconds w) resume_time = Time.time + w.seconds;
                return;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();


        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1) ?? Messages.Find(GetType(), methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, args); }
            catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            return Start(routine, methodName);
        }
        Coroutine Start(IEnumerator routine, string method_name)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = this, method_name = method_name };
            co.stack.Push(routine);
            coroutines.Add(co);
            try { co.Step(); }
            finally { if (co.done) coroutines.Remove(co); }
            return co;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.method_name == methodName) Stop(co);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.stack.Contains(routine)) Stop(co);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Stop(routine); }
        public void StopAllCoroutines() { foreach (Coroutine co in coroutines.ToArray()) Stop(co); }
        void Stop(Coroutine co) { co.done = true; coroutines.Remove(co); }

    }
}
