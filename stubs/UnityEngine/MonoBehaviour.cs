// Stand-in for UnityEngine.MonoBehaviour and its coroutines, Invoke and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    /// <summary>
    /// isDone is fixed at true in this stub, while Unity's turns true only once the operation has
    /// finished.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public bool isDone => true; }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        // Runs the routine until its next yield; returns false once it has ended.
        internal void Step()
        {
            while (!done)
            {
                if (owner.isDestroyed || owner.owner == null || !owner.owner.activeInHierarchy) { done = true; return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineHost.Report(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y;
                if (y is WaitForSeconds ws) resumeAt = Time.time + ws.seconds;
                return;
            }
        }

        internal bool Ready(int phase)
        {
            switch (wait)
            {
                case WaitForEndOfFrame _: return phase == 2;
                case WaitForSeconds _: return phase == 1 && Time.time >= resumeAt;
                case Coroutine c: return phase == 1 && c.done;
                default: return phase == 1;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner == null || !owner.activeInHierarchy || !owner.InScene)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogWarning("Coroutine '" + methodName + "' couldn't be started"); return null; }
            var args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return StartCoroutine((IEnumerator)m.Invoke(this, args));
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines) if (ReferenceEquals(c.root, routine)) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in coroutines)
                if (c.root.GetType().Name.Contains("<" + methodName + ">")) c.done = true;
        }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; }

        public void Invoke(string methodName, float time) => invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.Key == methodName);
        public void CancelInvoke() => invokes.Clear();
    }
}
