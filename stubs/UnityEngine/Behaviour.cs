// Stand-in for Unity's engine (part of stubs/): Behaviour, MonoBehaviour (messages, Invoke, coroutines), yield instructions.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_Enabled = true;
        [NonSerialized] internal bool m_Awoken, m_EnableCalled, m_Started;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; RefreshState(); }
        }
        public bool isActiveAndEnabled => m_EnableCalled;

        // Engine-side hooks of the stand-in's own components (the scripts' messages are found by name).
        internal virtual void EngineOnEnable() { }
        internal virtual void EngineOnDisable() { }

        internal override void RefreshState()
        {
            if (m_Destroyed || m_GameObject == null) return;
            bool goActive = m_GameObject.activeInHierarchy;
            if (goActive && !m_Awoken)
            {
                m_Awoken = true;
                Messages.Call(this, "Awake");
                if (m_Destroyed) return;
                goActive = m_GameObject.activeInHierarchy;
            }
            bool want = goActive && m_Enabled;
            if (want && !m_EnableCalled)
            {
                m_EnableCalled = true;
                EngineOnEnable();
                Messages.Call(this, "OnEnable");
            }
            else if (!want) CallDisable();
            if (!goActive && this is MonoBehaviour mb) EngineHost.StopCoroutines(mb);
        }

        internal void CallDisable()
        {
            if (!m_EnableCalled) return;
            m_EnableCalled = false;
            EngineOnDisable();
            Messages.Call(this, "OnDisable");
        }

        internal override void DestroyComponent()
        {
            CallDisable();
            if (m_Awoken) Messages.Call(this, "OnDestroy");
            base.DestroyComponent();
            if (this is MonoBehaviour mb) EngineHost.Unregister(mb);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
        public bool IsInvoking() => EngineHost.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutine(routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly IEnumerator m_Routine;
        object m_Wait;
        float m_ResumeAt;
        int m_YieldFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Routine = routine; }

        internal bool WaitsForEndOfFrame => m_Wait is WaitForEndOfFrame;

        internal void Advance()
        {
            m_Wait = null;
            bool more;
            try { more = m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || m_Owner.m_Destroyed) { m_Done = true; return; }
            object y = m_Routine.Current;
            m_YieldFrame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w: m_ResumeAt = Time.time + w.m_Seconds; m_Wait = w; break;
                case CustomYieldInstruction _: m_Wait = y; break;
                case IEnumerator nested: m_Wait = m_Owner.StartCoroutine(nested); break;
                // WaitForFixedUpdate falls into this default case, so it resumes on a later frame
                // just as a yield of null does, because this stub runs no physics step; Unity
                // resumes it after FixedUpdate.
                default: m_Wait = y; break;
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (m_Wait)
            {
                case WaitForSeconds _: return m_YieldFrame < Time.frameCount && Time.time >= m_ResumeAt;
                case Coroutine c: return c.m_Done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return m_YieldFrame < Time.frameCount;
            }
        }
    }

    // Finds the scripts' messages by name (private ones too) on the component's type and its base types.
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, bool), MethodInfo[]> s_Cache = new ConcurrentDictionary<(Type, string, bool), MethodInfo[]>();
        static readonly Assembly s_Engine = typeof(Messages).Assembly;

        static MethodInfo[] Find(Type type, string name, bool includeEngine) => s_Cache.GetOrAdd((type, name, includeEngine), k =>
        {
            var list = new List<MethodInfo>();
            for (var t = k.Item1; t != null && t != typeof(Object); t = t.BaseType)
            {
                if (!k.Item3 && t.Assembly == s_Engine) break;
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == k.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
            }
            return list.ToArray();
        });

        public static bool Has(Component c, string name) => Find(c.GetType(), name, false).Length > 0;

        // Lifecycle message (no argument, or the one given); returns the method's result.
        public static object Call(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, false).FirstOrDefault(x => x.GetParameters().Length == args.Length);
            if (m == null) return null;
            return Invoke(c, m, args);
        }

        public static bool Send(Component c, string name, object value)
        {
            var ms = Find(c.GetType(), name, true);
            if (ms.Length == 0) return false;
            int want = value == null ? 0 : 1;
            var m = ms.FirstOrDefault(x => x.GetParameters().Length == want) ?? ms[0];
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? Array.Empty<object>() : new[] { Convert(value, ps[0].ParameterType) };
            Invoke(c, m, args);
            return true;
        }

        static object Convert(object v, Type t)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            try
            {
                if (t.IsEnum) return v is string s ? Enum.Parse(t, s) : Enum.ToObject(t, v);
                return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception) { return v; }
        }

        static object Invoke(Component c, MethodInfo m, object[] args)
        {
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
    }
}
