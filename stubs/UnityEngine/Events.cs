// Stand-in for Unity's engine (part of stubs/): UnityEvent with persistent and runtime listeners; EventSystem.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall
        {
            public Delegate call;
            public UnityEventCallState state = UnityEventCallState.RuntimeOnly;
        }

        internal List<PersistentCall> m_Persistent = new List<PersistentCall>();
        internal List<Delegate> m_Runtime = new List<Delegate>();

        public int GetPersistentEventCount() => m_Persistent.Count;
        public Object GetPersistentTarget(int index) => m_Persistent[index].call.Target as Object;
        public string GetPersistentMethodName(int index) => m_Persistent[index].call.Method.Name;
        public void SetPersistentListenerState(int index, UnityEventCallState state) => m_Persistent[index].state = state;
        public void RemoveAllListeners() => m_Runtime.Clear();

        protected void AddPersistent(Delegate d) => m_Persistent.Add(new PersistentCall { call = d });

        // Persistent listeners first (those not Off), then runtime listeners.
        protected Delegate[] Listeners()
        {
            var list = new List<Delegate>();
            foreach (var p in m_Persistent) if (p.state != UnityEventCallState.Off) list.Add(p.call);
            list.AddRange(m_Runtime);
            return list.ToArray();
        }

        // Object.Instantiate: persistent listeners are copied with their targets remapped; runtime ones are not copied.
        internal UnityEventBase CloneRemapped(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.m_Runtime = new List<Delegate>();
            copy.m_Persistent = new List<PersistentCall>();
            foreach (var p in m_Persistent)
            {
                var target = Object.RemapTarget(p.call.Target, map);
                var d = ReferenceEquals(target, p.call.Target) ? p.call : Delegate.CreateDelegate(p.call.GetType(), target, p.call.Method);
                copy.m_Persistent.Add(new PersistentCall { call = d, state = p.state });
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Runtime.Add(call);
        public void RemoveListener(UnityAction call) => m_Runtime.Remove(call);
        /// <summary>Stand-in only (Unity sets these in the editor).</summary>
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);
        public void Invoke() { foreach (UnityAction d in Listeners()) d(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Runtime.Remove(call);
        /// <summary>Stand-in only (Unity sets these in the editor).</summary>
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Listeners()) d(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        /// <summary>
        /// When none has been set, this getter creates a bare EventSystem on no GameObject and
        /// keeps it. Unity returns null while no EventSystem is enabled.
        /// </summary>
        public static EventSystem current { get => s_Current ??= new EventSystem(); set => s_Current = value; }
        internal override void EngineOnEnable() => s_Current = this;

        /// <summary>
        /// Both overloads always return false in this stub, so the pointer never counts as over UI.
        /// Unity reports whether the pointer is over an object that receives its events.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
