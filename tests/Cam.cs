using System;
using System.Runtime.InteropServices;
using UnityEngine.UI;

/// <summary>Helpers of the job tests: a start with the camera at its factory settings, what the camera was sent last,
/// the stream state, and the scene's paths.</summary>
public static class Cam
{
    public const string Uid = "X1DV-000001-ABCDE";
    public const string Preview = "Canvas/MainView/PreviewView/Portrait/";
    public const string Options = Preview + "ModeRoot/ModeState/";
    public const string Counter = Preview + "PreviewRoot/Preview/";
    public const string Settings = "Canvas/MainView/SettingView/List/";

    [DllImport("ipcamera")] private static extern int ipc_last_command(byte[] data, int cap);

    /// <summary>A fresh start of the app, the camera first set to its factory settings and then to PRESET (through a
    /// session of its own), then connected as a user does unless told not to.</summary>
    public static App Start(bool card = true, bool connect = true, params (IOTYPE cmd, int value)[] preset)
    {
        var app = new App(card);
        int sid = UNJni.UnityConnectDevice(Uid, X1Device.DEFAULT_PWD);
        // Each start resets the camera first, so settings from an earlier test don't carry over.
        Send(sid, IOTYPE.NAT_CMD_FACTORY_RESET, 1);
        foreach (var p in preset) Send(sid, p.cmd, p.value);
        UNJni.UnityDisConnectDevice(sid);
        // Drains what the preset session queued, so the app doesn't take it as an answer in its
        // own session. It stops as soon as the queue is empty.
        while (Queued()) { }
        if (connect) app.Connect();
        return app;
    }

    /// <summary>True if the camera has queued a message for the app (it is taken off the queue).</summary>
    public static bool Queued()
    {
        int s = 0, ul = 0, t = 0, l = 0;
        IntPtr u = IntPtr.Zero, d = IntPtr.Zero;
        return UNJni.UnityGetMessage(ref s, ref u, ref ul, ref t, ref d, ref l);
    }

    public static void OpenSettings(App app)
    {
        App.Do("Canvas/MainView/SwitchBar/Setting click");
        app.Step(2);
    }

    public static int Send(int sid, IOTYPE cmd, int value)
    {
        // The value goes as its 4-byte form.
        return UNJni.UnitySendIOCtrl(sid, (int)cmd, UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(value), 4);
    }

    /// <summary>The last command that the camera got in a session, and its data.</summary>
    public static IOTYPE LastCommand(out byte[] data)
    {
        data = new byte[256];
        return (IOTYPE)ipc_last_command(data, data.Length);
    }

    public static IOTYPE LastCommand()
    {
        return LastCommand(out _);
    }

    /// <summary>The camera's stream state (PreviewView.VideoStreamState: 0 stopped, 2 started).</summary>
    public static int Stream()
    {
        // The native call gives a pointer to the state, and the int is read from there.
        return Marshal.ReadInt32(UNJni.UnityGetVideoStreamState());
    }

    public static bool Shown(string path)
    {
        return Scene.Find(path).activeInHierarchy;
    }

    public static string Text(string path)
    {
        return Scene.Get<Text>(path).text;
    }
}
