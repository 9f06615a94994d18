// Stands in for the Unity engine: yield instructions, Coroutine and AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Wait;
        internal int m_LastFrame;
        internal bool m_Done;
        internal List<Coroutine> m_Waiters = new List<Coroutine>();
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true here, so a yielded operation never waits, unlike Unity's.
        /// </summary>
        public virtual bool isDone { get { return true; } }
    }
}
