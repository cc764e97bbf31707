// Stand-in for Unity's coroutine scheduler: coroutines run to their first yield when started and
// are resumed after Update; they wait for a frame (null), game time (WaitForSeconds,
// WaitForSecondsRealtime), another coroutine, or an async operation such as a web request.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : WaitForSeconds
    {
        /// <summary>
        /// Counted in game time, the same as WaitForSeconds. Unity's version waits in unscaled real
        /// time, so Time.timeScale doesn't affect it.
        /// </summary>
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this base class, so yielding one waits only until the coroutines next
        /// step. Unity's reports whether the operation has finished.
        /// </summary>
        public virtual bool isDone => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner?.name + "' is inactive!");
                co.done = true;
                return co;
            }
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Stop(co);
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            running.Remove(co);
        }

        internal static void Clear() => running.Clear();

        static void Advance(Coroutine co)
        {
            co.lastFrame = EngineHost.frameCount;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (System.Exception e)
            {
                Debug.LogError("Coroutine of " + co.owner.name + ": " + e);
                more = false;
            }
            if (!more) { Stop(co); return; }
            var current = co.routine.Current;
            if (current is IEnumerator nested) current = Start(co.owner, nested);
            if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
            co.waitingOn = current;
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case WaitForSeconds _: return Time.time + 1e-5f >= co.resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return co.lastFrame < EngineHost.frameCount;
            }
        }

        internal static void Step()
        {
            foreach (var co in running.ToList())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { Stop(co); continue; }
                if (Ready(co)) Advance(co);
            }
        }
    }
}
