// Stand-in for Unity's UnityEngine.Events UnityEvent, UnityEvent<T0>, UnityAction and UnityAction<T0>.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners added while Host builds a scene or assets stand for the editor's persistent calls: Instantiate copies them.
    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> m_persistent = new List<Delegate>(), m_calls = new List<Delegate>();

        protected void Add(Delegate d) => (Host.s_building ? m_persistent : m_calls).Add(d);
        /// <summary>
        /// This also drops a matching persistent call, whereas Unity's RemoveListener leaves
        /// persistent calls in place.
        /// </summary>
        protected void Remove(Delegate d) { m_persistent.Remove(d); m_calls.Remove(d); }
        protected Delegate[] Calls => m_persistent.Concat(m_calls).ToArray();
        public void RemoveAllListeners() => m_calls.Clear();

        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in m_persistent)
                e.m_persistent.Add(d.Target is Object o && map.TryGetValue(o, out var t) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d);
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Calls) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls) a(arg0); }
    }
}
