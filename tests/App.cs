using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the app in this process, as the example starts it: the scripts' statics reset (as Unity's domain reload
/// does), a fresh data folder and camera card, the scene built, frames stepped by the test.
/// </summary>
public sealed class App : IDisposable
{
    /// <summary>
    /// Each Step advances game time by this much, so Step(30) is one second of game time.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    public static readonly string CardDir = Path.Combine(Environment.CurrentDirectory, "camera_card");
    public static readonly string VideoDir = Path.Combine(CardDir, "mnt/extsd/video");
    public static readonly string PhotoDir = Path.Combine(CardDir, "mnt/extsd/photo");
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "x1dv-test-" + Environment.ProcessId);

    [DllImport("libc")] private static extern int setenv(string name, string value, int overwrite);
    [DllImport("libc")] private static extern int unsetenv(string name);

    /// <summary>Sets a variable that the camera stand-in reads with getenv (null removes it).</summary>
    public static void SetCameraEnv(string name, string value)
    {
        if (value == null) unsetenv(name); else setenv(name, value, 1);
    }

    public App(bool card = true, bool start = true)
    {
        // A test that failed midway may have left these set; they are cleared so each start sees
        // the camera's defaults.
        SetCameraEnv("X1_WLAN_SSID", null);
        SetCameraEnv("X1_SELECT_DIR", null);
        if (Directory.Exists(CardDir)) Directory.Delete(CardDir, true);
        if (card)
        {
            Directory.CreateDirectory(Path.Combine(VideoDir, ".thumb"));
            Directory.CreateDirectory(PhotoDir);
        }
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataDir);
        EngineHost.Reset();
        ResetStatics(typeof(UIController).Assembly);
        // Error output is caught from here on. The outer writer was kept in stderr when the fields
        // were set, before this line, and Dispose puts it back.
        Console.SetError(errors);
        if (start)
        {
            Scene.Build();
            Step(2);
        }
    }

    private static Dictionary<FieldInfo, object> initialStatics;

    /// <summary>
    /// Static fields back to their start values, as at a new start of the app (Unity reloads the scripts' domain):
    /// the values are noted once, before the first start; collections and other objects are made anew.
    /// </summary>
    private static void ResetStatics(Assembly assembly)
    {
        // The first call only notes the values, which then count as the start values; later calls
        // put them back.
        if (initialStatics == null)
        {
            initialStatics = new Dictionary<FieldInfo, object>();
            foreach (Type type in assembly.GetTypes())
            {
                // Open generic types have no static fields to read.
                if (type.ContainsGenericParameters) continue;
                // Runs the static initialisers now, so the noted values are theirs and not the
                // type defaults.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Constants can't be set, and .NET won't set static readonly fields by
                    // reflection, so both keep whatever an earlier test left in them.
                    if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
                }
            }
            return;
        }
        foreach (KeyValuePair<FieldInfo, object> p in initialStatics)
        {
            object v = p.Value;
            // An object with a public parameterless constructor comes back as a new, empty one of
            // its type, so a list noted with items returns empty. Strings, values, arrays and
            // objects without such a constructor come back as the very instances noted.
            if (v != null && !(v is string) && !v.GetType().IsValueType && v.GetType().GetConstructor(Type.EmptyTypes) != null)
            {
                v = Activator.CreateInstance(v.GetType());
            }
            p.Key.SetValue(null, v);
        }
    }

    /// <summary>What the app logged as errors since its start (Debug.LogError, LogException).</summary>
    public string Errors { get { return errors.ToString(); } }
    private readonly StringWriter errors = new StringWriter();
    private readonly TextWriter stderr = Console.Error;

    /// <summary>Runs one user command of the example (see Commands) and fails if its object or method isn't there.</summary>
    public static string Do(string command)
    {
        string printed = Commands.Run(command);
        // Commands reports a missing object, an inactive one or a bad command as text starting
        // like this.
        Assert.False(printed.StartsWith("no ") || printed.StartsWith("not active") || printed.StartsWith("bad "), command + ": " + printed);
        return printed;
    }

    /// <summary>The text of the last toast.</summary>
    public static string Toast()
    {
        return Scene.Get<Text>("Canvas/Toast/Bottom").text;
    }

    /// <summary>The mid dialog's title while it is shown, else null.</summary>
    public static string Dialog()
    {
        GameObject d = Scene.Find("Canvas/MidDialog");
        // A hidden dialog may still hold an old title, so only a shown one's title counts.
        return d.activeInHierarchy ? Scene.Get<Text>("Canvas/MidDialog/Title").text : null;
    }

    /// <summary>Connects to the camera as a user does, until the camera's config and card have been answered.</summary>
    public void Connect()
    {
        Do("Canvas/ConnectView/Connect click");
        // A non-empty firmware version means the config answer has been handled.
        Assert.True(RunUntil(() => CCGlobal.device != null && !string.IsNullOrEmpty(CCGlobal.device.getFirmware_version())), "no connection");
        Step(10);
    }

    /// <summary>
    /// What the camera holds now: its answer to NAT_CMD_GET_CONFIG, read from the camera's queue directly
    /// (between frames, so that the app doesn't take it).
    /// </summary>
    public UNIOCtrlDefs.AW_cdr_net_config CameraConfig()
    {
        // Lets the app take what was queued before this request.
        Step(10);
        UNJni.UnitySendIOCtrl(CCGlobal.device.getSid(), (int)IOTYPE.NAT_CMD_GET_CONFIG, new byte[4], 4);
        int sid = 0, uidLen = 0, type = 0, len = 0;
        IntPtr uid = IntPtr.Zero, data = IntPtr.Zero;
        DateTime end = DateTime.Now.AddSeconds(5);
        while (DateTime.Now < end)
        {
            // Any other message read here is taken off the queue and lost to the app.
            if (UNJni.UnityGetMessage(ref sid, ref uid, ref uidLen, ref type, ref data, ref len) && type == (int)IOTYPE.NAT_CMD_GET_CONFIG_RESP)
            {
                byte[] bytes = new byte[len];
                Marshal.Copy(data, bytes, 0, len);
                return new UNIOCtrlDefs.AW_cdr_net_config(bytes);
            }
            Thread.Sleep(5);
        }
        throw new TimeoutException("the camera did not answer NAT_CMD_GET_CONFIG");
    }

    public void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++) EngineHost.Step(FrameTime);
    }

    /// <summary>Runs frames (in real time, for the camera's threads) until the condition holds; false on time-out.</summary>
    public bool RunUntil(Func<bool> condition, float seconds = 5f)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        // The condition is checked before each frame, so one that already holds returns true
        // without a frame. The time-out is real time, so the number of frames varies with the
        // machine.
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            EngineHost.Step(FrameTime);
            Thread.Sleep(5);
        }
        return true;
    }

    /// <summary>Runs frames for this much game time (and at least as much real time for the camera).</summary>
    public void Wait(float seconds)
    {
        // The condition never holds, so this always runs the full time and returns false.
        RunUntil(() => false, seconds);
    }

    public void Dispose()
    {
        // Once the app has asked to quit, it has already deinitialised the client itself.
        if (!EngineHost.QuitRequested) UNJni.UnityDeInitNetClient();
        EngineHost.Reset();
        Console.SetError(stderr);
        SetCameraEnv("X1_WLAN_SSID", null);
        SetCameraEnv("X1_SELECT_DIR", null);
    }
}
