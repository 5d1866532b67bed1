// Stand-in for UnityEngine.YieldInstruction, Coroutine, WaitForSeconds and AsyncOperation (Unity
// engine). IYieldWait is the stand-in's own contract: a coroutine that yields one resumes on the
// first frame where KeepWaiting is false; any other yielded value waits one frame.
using System;
using System.Collections;

namespace UnityEngine
{
    internal interface IYieldWait
    {
        bool KeepWaiting { get; }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction, IYieldWait
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        private object wait;
        private int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        bool IYieldWait.KeepWaiting { get { return !done; } }

        internal bool Ready
        {
            get { return !done && Time.frame > yieldFrame && !(wait is IYieldWait w && w.KeepWaiting); }
        }

        internal void Step()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (done)
                return;
            if (!more)
            {
                Stop();
                return;
            }
            wait = routine.Current;
            if (wait is IEnumerator nested)
                wait = owner.StartCoroutine(nested);
            if (wait is WaitForSeconds seconds)
                seconds.start = Time.elapsed;
            yieldFrame = Time.frame;
        }

        internal void Stop()
        {
            done = true;
            Player.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction, IYieldWait
    {
        private readonly float seconds;
        internal double start;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
            start = Time.elapsed;
        }

        // A small tolerance, so that frames of 0.1 s end a 0.3 s wait on the third frame.
        bool IYieldWait.KeepWaiting { get { return Time.elapsed < start + seconds - 1e-5; } }
    }

    public class AsyncOperation : YieldInstruction, IYieldWait
    {
        internal bool done;

        internal AsyncOperation()
        {
        }

        internal bool isDone { get { return done; } }

        bool IYieldWait.KeepWaiting { get { return !done; } }
    }
}
