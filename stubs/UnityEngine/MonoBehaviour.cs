// Stand-in for Unity's MonoBehaviour (engine not available here): coroutines, Invoke and the message state the loop uses.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Loop state (never copied by Instantiate).
        internal bool m_awoken;
        internal bool m_live;          // OnEnable sent and not yet OnDisable
        internal bool m_started;
        internal bool m_startQueued;
        internal bool m_awakeQueued;
        internal Messages m_messages;
        internal Action m_update, m_lateUpdate, m_fixedUpdate, m_onGUI;

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine, null);
        }

        // ---- Invoke ----

        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
    }
}
