// Stands in for Unity's engine: coroutines and what they yield. Engine.Frame resumes them:
// after Update for null, WaitForSeconds (scaled time) and custom instructions polled through
// keepWaiting; at the frame's end for WaitForEndOfFrame; a coroutine waiting on another resumes
// as soon as that one finishes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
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

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return keepWaiting; }
        void IEnumerator.Reset() { }
    }

    // Counts real (unscaled) simulated time.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time) { _until = Time.unscaledTime + time; }

        public override bool keepWaiting { get { return Time.unscaledTime < _until; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        private readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        private object _waitingOn;
        private int _readyFrame;
        private float _readyTime;
        private readonly List<Coroutine> _waiters = new List<Coroutine>();
        internal bool done;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        // Runs to the next yield and notes what it waits for.
        void Step()
        {
            if (done) return;
            _waitingOn = null;
            bool more;
            try
            {
                more = _routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (done) return;
            if (!more)
            {
                Finish();
                return;
            }
            object yielded = _routine.Current;
            bool phasePassed = yielded is WaitForEndOfFrame ? Engine.endOfFramePhaseStarted : Engine.coroutinePhaseStarted;
            _readyFrame = Engine.inFrame && !phasePassed ? Engine.frameCount : Engine.frameCount + 1;
            WaitForSeconds seconds = yielded as WaitForSeconds;
            _readyTime = seconds != null ? Time.time + seconds.seconds : 0f;
            Coroutine child = yielded as Coroutine;
            if (child != null && !child.done) child._waiters.Add(this);
            _waitingOn = yielded;
        }

        void Finish()
        {
            done = true;
            running.Remove(this);
            foreach (Coroutine waiter in _waiters.ToArray())
            {
                if (!waiter.done && waiter._waitingOn == this) waiter.Step();
            }
        }

        internal void Stop()
        {
            done = true;
            running.Remove(this);
        }

        bool Ready(bool endOfFrame)
        {
            if (done || (_waitingOn is Coroutine && !((Coroutine)_waitingOn).done)) return false;
            if (Engine.frameCount < _readyFrame) return false;
            if (_waitingOn is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (_waitingOn is WaitForSeconds) return Time.time >= _readyTime;
            IEnumerator custom = _waitingOn as IEnumerator;
            // A yielded IEnumerator is only polled here, with one MoveNext per check, and what it
            // yields is ignored. Its own WaitForSeconds or nested waits therefore count for
            // nothing. Unity runs a yielded IEnumerator as a nested coroutine and honours those
            // waits.
            return custom == null || !custom.MoveNext();
        }

        // Resumes every coroutine whose wait is over (after Update, or at the frame's end).
        internal static void ResumeReady(bool endOfFrame)
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.Ready(endOfFrame)) coroutine.Step();
            }
        }

        internal static void StopOwnedBy(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (ReferenceEquals(coroutine._owner, owner)) coroutine.Stop();
            }
        }
    }
}
