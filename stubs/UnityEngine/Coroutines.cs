// Stand-in for Unity's coroutine types (engine not available here): Coroutine and the yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Time, EndOfFrame, Coroutine, WWW }

        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal IEnumerator m_routine;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal int m_lastStepFrame;
        internal Wait m_wait;
        internal double m_resumeAt;
        internal Coroutine m_waitFor;
        internal WWW m_www;

        internal Coroutine() { }

        internal bool Ready
        {
            get
            {
                switch (m_wait)
                {
                    case Wait.Time: return Time.s_time + 1e-6 >= m_resumeAt;
                    case Wait.Coroutine: return m_waitFor.m_done;
                    case Wait.WWW: return m_www.isDone;
                    case Wait.EndOfFrame: return false;
                    default: return true;
                }
            }
        }

        // Runs the routine (and nested IEnumerators) up to its next wait.
        internal void Step()
        {
            while (!m_done && m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    m_done = true;
                    return;
                }
                if (m_done) return;
                if (!moved)
                {
                    m_stack.Pop();
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    m_stack.Push(nested);
                    continue;
                }
                SetWait(y);
                return;
            }
            m_done = true;
        }

        void SetWait(object y)
        {
            m_wait = Wait.Frame;
            if (y is WaitForSeconds)
            {
                m_wait = Wait.Time;
                m_resumeAt = Time.s_time + ((WaitForSeconds)y).m_seconds;
            }
            else if (y is WaitForEndOfFrame) m_wait = Wait.EndOfFrame;
            else if (y is Coroutine)
            {
                m_wait = Wait.Coroutine;
                m_waitFor = (Coroutine)y;
            }
            else if (y is WWW)
            {
                m_wait = Wait.WWW;
                m_www = (WWW)y;
            }
        }
    }
}
