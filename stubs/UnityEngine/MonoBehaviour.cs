// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) { World.Invoke(this, methodName, time); }
        public void CancelInvoke() { World.CancelInvoke(this); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal object wait;
        internal float waitUntil;
        internal int stepFrame;
        internal bool stepEof;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 before completion and 1 after, unlike Unity, which reports
        /// values in between while the operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }
}
