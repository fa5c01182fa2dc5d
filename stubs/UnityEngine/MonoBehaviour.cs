// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke on the frame clock of
// Engine.cs (messages such as Awake, Start and Update are found by name, as Unity does).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_Live;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, value == null ? new object[0] : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.m_Owner == this && c.m_Method == methodName); }

        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine); }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.m_Owner == this && c.m_Routine == routine); }

        public void StopAllCoroutines() { Engine.StopCoroutines(c => c.m_Owner == this); }

        public void Invoke(string methodName, float time) { Engine.s_Invokes.Add(new Engine.Invocation(this, methodName, Time.time + time)); }

        public void CancelInvoke() { Engine.s_Invokes.RemoveAll(i => i.owner == this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Method;
        internal bool m_Done;
        internal Engine.Wait m_Wait;
        internal float m_ResumeAt;
        internal int m_YieldFrame;
        internal long m_YieldOrder;
        internal Coroutine m_Child, m_Parent;
    }
}
