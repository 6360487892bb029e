// Stand-in for Unity's engine (part of stubs/): EngineHost is not Unity's; it is the host API that runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour target; public string name; public float time; public float repeat;
        }

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static bool s_QuitRequested, s_QuitSent, s_FocusSent;

        /// <summary>True once Application.Quit() was called.</summary>
        public static bool QuitRequested => s_QuitRequested;
        internal static void RequestQuit() => s_QuitRequested = true;

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_EnableCalled && !b.m_Started)
                {
                    b.m_Started = true;
                    if (Messages.Call(b, "Start") is IEnumerator e && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
                }
            if (!s_FocusSent) { s_FocusSent = true; SendApplicationFocus(true); }

            // Step sends Update but neither FixedUpdate nor LateUpdate, both of which Unity's
            // frame also sends to enabled scripts.
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_EnableCalled && b.m_Started) Messages.Call(b, "Update");

            RunInvokes();
            RunCoroutines(false);
            RunCoroutines(true);
            Object.ProcessPendingDestroys();

            if (s_QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                foreach (var b in s_Behaviours.ToArray())
                    if (!b.m_Destroyed && b.m_Awoken && b.gameObject.activeInHierarchy) Messages.Call(b, "OnApplicationQuit");
            }
            Input.EndFrame();
        }

        /// <summary>Sends OnApplicationFocus(focus) to every active behaviour (Unity does so with true at start, which the first Step does).</summary>
        public static void SendApplicationFocus(bool focus)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_EnableCalled) Messages.Call(b, "OnApplicationFocus", focus);
        }

        /// <summary>Destroys every object at once and clears all engine state, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.s_All.ToArray())
                if (!g.m_Destroyed && g.transform.parent == null) Object.DestroyNow(g);
            GameObject.s_All.Clear();
            s_Behaviours.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            Object.ClearPendingDestroys();
            Camera.s_Cameras.Clear();
            s_QuitRequested = s_QuitSent = s_FocusSent = false;
            Time.time = Time.deltaTime = 0f;
            Time.frameCount = 0;
            Input.ResetAll();
            Screen.ResetAll();
            Application.targetFrameRate = -1;
            RenderTexture.active = null;
            EventSystems.EventSystem.current = null;
            PlayerPrefs.Reload();
        }

        internal static void Register(MonoBehaviour b) => s_Behaviours.Add(b);
        internal static void Unregister(MonoBehaviour b)
        {
            s_Behaviours.Remove(b);
            CancelInvoke(b, null);
            StopCoroutines(b);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour b, string name, float time, float repeat)
        {
            if (b.m_Destroyed) return;
            s_Invokes.Add(new InvokeEntry { target = b, name = name, time = Time.time + Math.Max(0f, time), repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour b, string name) =>
            s_Invokes.RemoveAll(e => e.target == (object)b && (name == null || e.name == name));
        internal static bool IsInvoking(MonoBehaviour b, string name) =>
            s_Invokes.Any(e => e.target == (object)b && (name == null || e.name == name));

        static void RunInvokes()
        {
            var due = s_Invokes.Where(e => e.time <= Time.time).OrderBy(e => e.time).ToArray();
            foreach (var e in due)
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.target.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (!e.target.gameObject.activeInHierarchy) continue;
                if (e.repeat > 0f) e.time = Math.Max(e.time + e.repeat, Time.time + 0.0001f);
                else s_Invokes.Remove(e);
                if (!Messages.Has(e.target, e.name))
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.name + " couldn't be called.");
                else Messages.Call(e.target, e.name);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            co.Advance();
            if (co.m_Done) s_Coroutines.Remove(co);
            return co;
        }
        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if (s_Coroutines.Count == 0) return;
            foreach (var co in s_Coroutines) if (co.m_Owner == (object)owner) co.m_Done = true;
            s_Coroutines.RemoveAll(co => co.m_Owner == (object)owner);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            var batch = s_Coroutines.Where(c => !endOfFrame || c.WaitsForEndOfFrame).ToArray();
            foreach (var co in batch)
            {
                if (co.m_Done) { s_Coroutines.Remove(co); continue; }
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) continue;
                if (!co.Ready(endOfFrame)) continue;
                co.Advance();
                if (co.m_Done) s_Coroutines.Remove(co);
            }
        }
    }
}
