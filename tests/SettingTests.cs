/*
 * Exercises the settings list, its choice dialog, the on/off switches and the actions that ask for
 * confirmation. Each result is checked against app.CameraConfig(), the last command the camera
 * received, toasts and dialogs. Rows are addressed by two-digit names under Cam.Settings. The
 * Wi-Fi test renames the camera, so it sends a factory reset in finally. The last test calls
 * SettingView.handleDialogCallback directly on a bare X1Device.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingTests
{
    [Fact]
    public void TheListShowsTheCamerasValuesAndAChoiceIsSentShownAndAnswered()
    {
        // The presets set exposure, white balance and time-lapse size before the app reads them,
        // so the list must show +2 EV, Cloudy and 720P rather than defaults.
        using (var app = Cam.Start(preset: new[] { (IOTYPE.NAT_CMD_SET_EXPOSURE, 5), (IOTYPE.NAT_CMD_SET_WHITE_BALANCE, 2), (IOTYPE.NAT_CMD_SLOW_RECORD_VEDIO_SIZE, 1) }))
        {
            Cam.OpenSettings(app);
            Assert.Equal("720P", Cam.Text(Cam.Settings + "04/Desc"));
            Assert.Equal("+2 EV", Cam.Text(Cam.Settings + "20/Desc"));
            Assert.Equal("Cloudy", Cam.Text(Cam.Settings + "21/Desc"));
            Assert.Equal("8GB/8GB", Cam.Text(Cam.Settings + "32/Desc"));

            App.Do(Cam.Settings + "11 click");
            app.Step();
            Assert.Equal("Timed photo", Cam.Text("Canvas/SettingDialog/Items/Top/Title"));
            App.Do("Canvas/SettingDialog/Items/#3 click"); // the third choice: 5s
            app.Step();
            Assert.Equal("5s", Cam.Text(Cam.Settings + "11/Desc"));
            Assert.True(app.RunUntil(() => App.Toast() == "Set success"));
            // The third choice is stored as 2, one less than its position in the dialog.
            Assert.Equal(2, app.CameraConfig().photo_timetakephotos);

            App.Do(Cam.Settings + "04 click");
            app.Step();
            Assert.Equal("Time-lapse video size", Cam.Text("Canvas/SettingDialog/Items/Top/Title"));
            // Choice #1 is stored as 0 on the camera, the same position-minus-one mapping.
            App.Do("Canvas/SettingDialog/Items/#1 click"); // 1080P
            app.Step();
            Assert.Equal("1080P", Cam.Text(Cam.Settings + "04/Desc"));
            Assert.Equal(0, app.CameraConfig().record_slowp);
        }
    }

    [Fact]
    public void TheSwitchesSendTheirCommandsAndTheWifiSwitchTurnsTheCamerasWifiOffAndExits()
    {
        using (var app = Cam.Start())
        {
            Cam.OpenSettings(app);
            // Rows 03, 22 and 24 are set on and 28 is set off, and the checks below read
            // record_sound, image_rotation, led_on_off and watermark in that order.
            foreach (string row in new[] { "03", "22", "24" }) App.Do("set " + Cam.Settings + row + " 1");
            App.Do("set " + Cam.Settings + "28 0");
            var c = app.CameraConfig();
            Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { c.record_sound, c.image_rotation, c.led_on_off, c.watermark });

            // Turning the Wi-Fi switch off asks first. After OK the command is sent and the
            // current SSID becomes empty, and about 160 frames later the app asks to quit.
            App.Do("set " + Cam.Settings + "25 0");
            Assert.Equal("Turn off the camera WiFi? The app will exit.", App.Dialog());
            App.Do("Canvas/MidDialog/OK click");
            Assert.Equal("Turning off the camera WiFi...", App.Dialog());
            Assert.Equal(IOTYPE.NAT_CMD_TURN_OFF_WIFI, Cam.LastCommand());
            Assert.Equal("", PiMessage.getCurrentSSID());
            app.Step(160); // 5 s later
            Assert.True(EngineHost.QuitRequested);
        }
    }

    [Fact]
    public void SyncSendsTheDateFormatEmptiesTheCardAndFactoryResetForgetsTheDevice()
    {
        using (var app = Cam.Start(preset: new[] { (IOTYPE.NAT_CMD_SET_EXPOSURE, 5) }))
        {
            File.WriteAllBytes(Path.Combine(App.PhotoDir, "P1.jpg"), new byte[10]);
            Cam.OpenSettings(app);

            App.Do(Cam.Settings + "27 click");
            DateTime now = DateTime.Now;
            Assert.Equal(IOTYPE.NAT_CMD_SET_TIME, Cam.LastCommand(out byte[] t));
            // AW_cdr_set_time: sec, min, hour, day, month, year in struct tm form
            Assert.Equal(new[] { now.Day, now.Month - 1, now.Year - 1900 }, new[] { BitConverter.ToInt32(t, 12), BitConverter.ToInt32(t, 16), BitConverter.ToInt32(t, 20) });
            Assert.True(app.RunUntil(() => App.Toast() == "Time sync success"));

            App.Do(Cam.Settings + "30 click");
            Assert.Equal("Format the TF card? All files on it will be lost.", App.Dialog());
            App.Do("Canvas/MidDialog/OK click");
            Assert.Equal("Formatting the TF card...", App.Dialog());
            // After formatting, the card holds no files, but the photo folder still exists.
            Assert.Empty(Directory.GetFiles(App.CardDir, "*", SearchOption.AllDirectories));
            Assert.True(Directory.Exists(App.PhotoDir));
            app.Step(180); // the dialog closes 5 s after the camera's answer
            Assert.Null(App.Dialog());

            // The device is saved before the reset and must be gone from the data file afterwards.
            Assert.NotNull(CCGlobal.getDeviceFromFileBySSID("X1-DV"));
            App.Do(Cam.Settings + "31 click");
            Assert.Equal("Restore the camera's factory settings?", App.Dialog());
            App.Do("Canvas/MidDialog/OK click");
            Assert.Equal("Restoring factory settings...", App.Dialog());
            // Exposure drops from the preset 5 to 3 as soon as the reset is confirmed.
            Assert.Equal(3, app.CameraConfig().exposure);
            app.Step(100);
            Assert.Equal("Factory settings restored. Please restart the app.", App.Dialog());
            Assert.Null(CCGlobal.getDeviceFromFileBySSID("X1-DV"));
            app.Step(400); // past the 15 s of the "Restoring" dialog
            // The restart prompt must still be showing after the progress dialog's time has
            // passed.
            Assert.Equal("Factory settings restored. Please restart the app.", App.Dialog());
        }
    }

    [Fact]
    public void WifiSettingsSendTheNameAndPasswordsUpdateTheSavedDeviceAndAskForARestart()
    {
        using (var app = Cam.Start())
        {
            try
            {
                Cam.OpenSettings(app);
                App.Do(Cam.Settings + "26 click");
                const string v = "Canvas/WiFiSettingView/";
                // The name field starts out filled with the current SSID.
                Assert.Equal("X1-DV", Scene.Get<InputField>(v + "Ssid").text);
                App.Do("set " + v + "Ssid X1-HOME");
                App.Do("set " + v + "OldPwd 12345678");
                App.Do(v + "OK click");
                // With the new password missing, only a toast appears: no dialog opens and no
                // command is sent.
                Assert.Equal("Please fill in the name and both passwords", App.Toast());
                Assert.Null(App.Dialog());
                Assert.NotEqual(IOTYPE.NAT_CMD_SET_WIFI_PWD, Cam.LastCommand());

                App.Do("set " + v + "NewPwd abcd1234");
                App.Do(v + "OK click");
                Assert.Equal(IOTYPE.NAT_CMD_SET_WIFI_PWD, Cam.LastCommand(out byte[] sent));
                // The new password is read from a zero-padded 64-byte field at offset 128 of the
                // payload, hence the TrimEnd.
                Assert.Equal("abcd1234", Encoding.ASCII.GetString(sent, 128, 64).TrimEnd('\0'));
                Assert.Equal("X1-HOME", PiMessage.getCurrentSSID()); // the camera took the name and the old password
                X1Device saved = CCGlobal.getDeviceFromFileBySSID("X1-HOME");
                // The saved record moves to the new SSID but keeps the same UID, and it takes the
                // new password.
                Assert.Equal(new[] { Cam.Uid, "abcd1234" }, new[] { saved.getUid(), saved.getSsidpwd() });
                Assert.Equal("The camera WiFi has changed. Please restart the app.", App.Dialog());
            }
            finally
            {
                Cam.Send(CCGlobal.device.getSid(), IOTYPE.NAT_CMD_FACTORY_RESET, 1); // the camera's own name back
            }
        }
    }

    [Fact]
    public void DialogChoicesClearDurationOrDelayAndTheOtherPhotoModes()
    {
        using (new App())
        {
            // A plain X1Device is made the current device, so the callback works on its fields
            // with no camera reply.
            X1Device d = CCGlobal.device = new X1Device("X1-DV", "", "");
            var view = Scene.Get<SettingView>("Canvas/MainView/SettingView");
            // Every field starts at 2 before choice 1 is handled. A field still at 2 was left
            // alone, and a field at 0 was cleared.
            void Record(IOTYPE cmd, int duration, int delay)
            {
                d.setRecord_duration(2);
                d.setRecord_delay_tm(2);
                view.handleDialogCallback(1, cmd);
                Assert.Equal(new[] { duration, delay }, new[] { d.getRecord_duration(), d.getRecord_delay_tm() });
            }
            void Photo(IOTYPE cmd, int timing, int auto, int motion)
            {
                d.setCapture_time(2);
                d.setCapture_auto(2);
                d.setCapture_notion(2);
                view.handleDialogCallback(1, cmd);
                Assert.Equal(new[] { timing, auto, motion }, new[] { d.getCapture_time(), d.getCapture_auto(), d.getCapture_notion() });
            }
            // Duration and delay clear each other, while recorder quality touches neither. Each
            // photo mode clears the other two, and photo quality leaves all three alone.
            Record(IOTYPE.NAT_CMD_SET_RECORDER_DURATION, 1, 0);
            Record(IOTYPE.NAT_CMD_SET_RECORDER_DELAY_TIME, 0, 1);
            Record(IOTYPE.NAT_CMD_SET_RECORDER_QUALITY, 2, 2);
            Photo(IOTYPE.NAT_CMD_TIME_TAKE_PHOTO, 1, 0, 0);
            Photo(IOTYPE.NAT_CMD_AUTO_TIME_TAKE_PHOTO, 0, 1, 0);
            Photo(IOTYPE.NAT_CMD_NOTION_TAKE_PHOTO, 0, 0, 1);
            Photo(IOTYPE.NAT_CMD_SET_PHOTO_QUALITY, 2, 2, 2);
        }
    }
}
