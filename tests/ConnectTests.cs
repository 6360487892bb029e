/*
 * Runs the app's connect flow end to end against the camera started by Cam.Start. Each test clicks
 * through the scene with App.Do, steps frames until the UI reacts, and then checks dialogs,
 * toasts, shown views and what CCGlobal and the camera hold. The camera is steered through
 * environment variables such as X1_WLAN_SSID and X1_UID. The tests run one after another, since
 * each start resets the scripts' statics and rebuilds the shared card and data folders.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class ConnectTests
{
    [Fact]
    public void ConnectFindsTheCameraSavesItWithItsUidFetchesTheConfigAndOpensThePreview()
    {
        // connect: false lets the test make the first click itself, so it can see the connecting
        // dialog before any answer arrives.
        using (var app = Cam.Start(connect: false, preset: new[] { (IOTYPE.NAT_CMD_SET_RECORDER_QUALITY, 1) }))
        {
            App.Do("Canvas/ConnectView/Connect click");
            // The dialog is read before any frame is stepped.
            Assert.Equal("Connecting to the camera...", App.Dialog());
            // the preview's tips show the camera's record quality (1: 720P) once its config has come
            Assert.True(app.RunUntil(() => Cam.Text(Cam.Preview + "Tips") == "720P"));
            Assert.Null(App.Dialog());
            Assert.True(Cam.Shown("Canvas/MainView/PreviewView"));
            Assert.False(Cam.Shown("Canvas/ConnectView"));
            Assert.False(CCGlobal.isOffLineMode);
            Assert.Equal(Cam.Uid, CCGlobal.device.getUid());
            // The device was also saved to the data file under the camera's SSID X1-DV; this reads
            // it back through a fresh lookup rather than the in-memory device.
            Assert.Equal(Cam.Uid, CCGlobal.getDeviceFromFileBySSID("X1-DV").getUid());
            Assert.Equal("X1-DV V1.0.3", CCGlobal.device.getFirmware_version());
        }
    }

    [Fact]
    public void ConnectWithoutTheCamerasWifiOnlyToastsAndAFailedConnectShowsTheDialog()
    {
        using (var app = Cam.Start(connect: false))
        {
            try
            {
                // An empty SSID means the phone is not on the camera's WiFi. The click must then
                // only toast, so the camera queues no search answer.
                App.SetCameraEnv("X1_WLAN_SSID", "");
                App.Do("Canvas/ConnectView/Connect click");
                Assert.False(Cam.Queued(), "the camera was searched");
                // Frames are stepped before the toast is read, so the UI has run its updates.
                app.Step(3);
                Assert.Equal("Please join the camera's WiFi first", App.Toast());
                Assert.Null(App.Dialog());
                // No device was saved, so the data file was never written.
                Assert.False(File.Exists(CCGlobal.DATA_FILE_PATH));

                // Removing the variable lets the camera report its own WiFi again, so this second
                // click really searches.
                App.SetCameraEnv("X1_WLAN_SSID", null);
                App.Do("Canvas/ConnectView/Connect click");
                // the camera has answered the search; now its UID differs from the one the app connects with
                App.SetCameraEnv("X1_UID", "X1DV-000002-OTHER");
                // RunUntil steps frames in real time for up to 5 seconds, giving the camera's
                // threads time to refuse the other UID.
                Assert.True(app.RunUntil(() => App.Dialog() == "Could not connect to the camera"));
                Assert.Null(CCGlobal.device);
                Assert.True(Cam.Shown("Canvas/ConnectView"));
                App.Do("Canvas/MidDialog/OK click");
                Assert.Null(App.Dialog());
            }
            finally
            {
                // App clears only X1_WLAN_SSID and X1_SELECT_DIR on start and dispose, so X1_UID
                // is removed here even when an assertion fails.
                App.SetCameraEnv("X1_UID", null);
            }
        }
    }

    [Fact]
    public void OfflineOpensTheGalleryAndThePreviewAndSettingsTabsSayItIsOffline()
    {
        // A plain App is used, with no camera reset or session, because offline mode connects to
        // nothing.
        using (var app = new App())
        {
            App.Do("Canvas/ConnectView/Offline click");
            app.Step();
            Assert.True(Cam.Shown("Canvas/MainView/GalleryView/Local"));
            // Preview comes first because its Cancel keeps the gallery open. OK on the Setting tab
            // then leaves for the connect screen, which the lines after the loop check.
            foreach (string tab in new[] { "Preview", "Setting" })
            {
                App.Do("Canvas/MainView/SwitchBar/" + tab + " click");
                app.Step();
                Assert.Equal("You are offline. Connect to the camera?", App.Dialog());
                Assert.True(Cam.Shown("Canvas/MainView/GalleryView"));
                Assert.False(Cam.Shown("Canvas/MainView/" + tab + "View"));
                App.Do("Canvas/MidDialog/" + (tab == "Preview" ? "Cancel" : "OK") + " click");
            }
            // the dialog's OK goes to the connect screen
            Assert.True(Cam.Shown("Canvas/ConnectView"));
            Assert.False(Cam.Shown("Canvas/MainView"));
        }
    }

    [Fact]
    public void ExitStopsTheStreamClosesTheSessionDeinitialisesTheClientAndEndsTheFrameLoop()
    {
        using (var app = Cam.Start())
        {
            // A stream state of 2 means started; the exit must bring it back to 0.
            Assert.True(app.RunUntil(() => Cam.Stream() == 2));
            int sid = CCGlobal.device.getSid();
            // The web server's port comes from the saved base_url setting. This connect proves the
            // server listens before the exit.
            int port = new Uri(Setting.GetString("base_url", "")).Port;
            new TcpClient("127.0.0.1", port).Dispose(); // the camera's web server is up
            Cam.OpenSettings(app);
            App.Do(Cam.Settings + "33 click");
            Assert.Equal("Exit the app? The camera will be disconnected.", App.Dialog());

            // The OK click is fed to Program.Run, the real frame loop, on its own thread, so the
            // test can see whether the loop ends by itself.
            var input = new BlockingCollection<string> { "Canvas/MidDialog/OK click" };
            var loop = new Thread(() => Program.Run(input, TextWriter.Null, false));
            loop.Start();
            bool ended = loop.Join(5000);
            // If the loop has not ended after 5 seconds, quit is sent so that the thread still
            // stops. The test then fails on the assert below rather than hanging.
            if (!ended)
            {
                input.Add("quit");
                loop.Join();
            }
            Assert.True(ended, "the frame loop goes on");
            // The stream state is polled for up to 2 seconds rather than read once.
            Assert.True(SpinWait.SpinUntil(() => Cam.Stream() == 0, 2000));
            // A send on the old sid returning -1 shows that the session is closed. The refused TCP
            // connect shows that the web server has stopped.
            Assert.Equal(-1, Cam.Send(sid, IOTYPE.NAT_CMD_GET_CONFIG, 1));
            Assert.ThrowsAny<SocketException>(() => new TcpClient("127.0.0.1", port));
        }
    }

    [Fact]
    public void AnotherWifiThanTheDevicesShowsTheRestartDialog()
    {
        using (var app = Cam.Start())
        {
            // 40 frames are about 1.33 s of game time; with the camera's own SSID, no dialog comes
            // up in that span.
            app.Step(40);
            Assert.Null(App.Dialog());
            // Reporting another network must raise the restart dialog within the next 40 frames.
            App.SetCameraEnv("X1_WLAN_SSID", "HomeNet");
            app.Step(40);
            Assert.Equal("The camera WiFi has changed. Please restart the app.", App.Dialog());
            App.Do("Canvas/MidDialog/OK click");
            // OK asks the engine to quit; App.Dispose then sees QuitRequested and skips
            // deinitialising the client.
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
