/*
 * Drives the live preview screen of a camera opened with Cam.Start. Controls are clicked by their
 * scene path, and frames are stepped with RunUntil or Step until the expected state appears. The
 * tests cover the stream start and stop, recording, timed capture, time-lapse, the record and
 * capture option panels, the display modes, TF card notices and the free-space limits. A running
 * recording shows up in the RecordTime label, in the Options canvas group refusing input, which
 * Locked reads, and in the values app.CameraConfig() reports. Tests that change X1_CARD_MB reset
 * it in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PreviewTests
{
    /// <summary>
    /// This is the elapsed-time label under the counter, and its visibility marks a recording or
    /// time-lapse in progress.
    /// </summary>
    const string RecordTime = Cam.Counter + "RecordTime";

    /// <summary>
    /// This is true while the Options canvas group refuses input, which the tests read as the
    /// options being locked.
    /// </summary>
    static bool Locked()
    {
        return !Scene.Get<CanvasGroup>(Cam.Options).interactable;
    }

    [Fact]
    public void ThePreviewStartsTheStreamHidesTheWaitingSignAndLeavingItStopsTheStream()
    {
        using (var app = Cam.Start())
        {
            // The test waits for stream state 2 before leaving, so the later wait for 0 sees a
            // real stop rather than a stream that never started.
            Assert.True(app.RunUntil(() => Cam.Stream() == 2));
            Assert.True(app.RunUntil(() => !Cam.Shown(Cam.Counter + "Waiting")));
            App.Do("Canvas/MainView/SwitchBar/Gallery click");
            Assert.True(app.RunUntil(() => Cam.Stream() == 0));
            Assert.False(Cam.Shown("Canvas/MainView/PreviewView"));
        }
    }

    [Fact]
    public void RecordTurnsRecordingOnAndOffAndAMissingCardToastsOrResetsTheSwitch()
    {
        using (var app = Cam.Start())
        {
            // The two clicks toggle recording. The first must show the timer, lock the options and
            // set record_switch to 1 on the camera, and the second must undo all three.
            App.Do(Cam.Preview + "Record click");
            Assert.True(app.RunUntil(() => Cam.Shown(RecordTime)));
            Assert.True(Locked());
            Assert.Equal(1, app.CameraConfig().record_switch);
            App.Do(Cam.Preview + "Record click");
            Assert.True(app.RunUntil(() => !Cam.Shown(RecordTime)));
            Assert.False(Locked());
            Assert.Equal(0, app.CameraConfig().record_switch);

            // the card is taken out before the app knows: the camera's failed answer resets the switch
            Directory.Delete(App.CardDir, true);
            App.Do(Cam.Preview + "Record click");
            // The options lock as soon as the click is handled, before the camera answers, and the
            // failure toast is what releases them.
            Assert.True(Locked());
            Assert.True(app.RunUntil(() => App.Toast() == "Recording failed, please check the TF card"));
            Assert.False(Locked());
            Assert.False(Cam.Shown(RecordTime));

            // once the app knows there is no card, nothing is sent
            Assert.True(app.RunUntil(() => CCGlobal.device.getTotal() == 0));
            App.Do(Cam.Preview + "Record click");
            // Only the latest command is compared, so the refusal is proved by the record command
            // not being the last one sent.
            Assert.NotEqual(IOTYPE.NAT_CMD_RECORD_ON_OFF, Cam.LastCommand());
            Assert.Equal("No TF card in the camera", App.Toast());
            Assert.False(Locked());
            Assert.Equal(0, app.CameraConfig().record_switch);
        }
    }

    [Fact]
    public void CaptureSendsThePhotoCommandAndATimedCaptureCountsDownToTheShutterSound()
    {
        // The preset sets the camera's timed-photo value to 1 before start, and the trailing note
        // ties that value to a 3 s countdown.
        using (var app = Cam.Start(preset: new[] { (IOTYPE.NAT_CMD_TIME_TAKE_PHOTO, 1) })) // timed: 3 s
        {
            App.Do(Cam.Preview + "Capture click");
            // The photo command goes out at the click itself, and the countdown that follows must
            // end with the shutter-sound command.
            Assert.Equal(IOTYPE.NAT_CMD_TAKE_PHOTO, Cam.LastCommand());
            var shown = new List<string>();
            // A counter text is kept only when it differs from the last one kept, so frames that
            // repeat a digit add nothing and the list reads 3, 2, 1 by the time the sound command
            // arrives.
            Assert.True(app.RunUntil(() =>
            {
                if (Cam.Shown(Cam.Counter + "Counter") && shown.LastOrDefault() != Cam.Text(Cam.Counter + "Counter"))
                {
                    shown.Add(Cam.Text(Cam.Counter + "Counter"));
                }
                return Cam.LastCommand() == IOTYPE.NAT_CMD_TAKE_PIC_SOUND;
            }));
            Assert.Equal(new[] { "3", "2", "1" }, shown);
            Assert.False(Cam.Shown(Cam.Counter + "Counter"));
            Assert.False(Locked());
        }
    }

    [Fact]
    public void TimeLapseTurnsOnAndOffOnTheCamera()
    {
        using (var app = Cam.Start())
        {
            // Slow is the time-lapse button. Besides the timer and the lock, it must bring up
            // SlowOptions and set slow_record_switch rather than record_switch.
            App.Do(Cam.Preview + "Slow click");
            Assert.True(app.RunUntil(() => Cam.Shown(RecordTime)));
            Assert.True(Cam.Shown(Cam.Options + "SlowOptions"));
            Assert.True(Locked());
            Assert.Equal(1, app.CameraConfig().slow_record_switch);
            App.Do(Cam.Preview + "Slow click");
            Assert.True(app.RunUntil(() => !Cam.Shown(RecordTime)));
            Assert.False(Locked());
            Assert.Equal(0, app.CameraConfig().slow_record_switch);
        }
    }

    [Fact]
    public void TheOptionPanelsSetDurationDelayTimingAutoAndMotionEachClearingTheOthers()
    {
        using (var app = Cam.Start())
        {
            X1Device d = CCGlobal.device;
            string rec = Cam.Options + "RecordOptions/", cap = Cam.Options + "CaptureOptions/";
            // Each helper clicks a toggle, sets the slider and then checks the values both in the
            // camera's config and in the app's X1Device, so the two must agree after every step.
            void Record(string toggle, int value, int duration, int delay)
            {
                App.Do(rec + toggle + " click");
                App.Do("set " + rec + "Slider " + value);
                var c = app.CameraConfig();
                Assert.Equal(new[] { duration, delay }, new[] { c.record_duration, c.record_delayp });
                Assert.Equal(new[] { duration, delay }, new[] { d.getRecord_duration(), d.getRecord_delay_tm() });
            }
            void Capture(string toggle, int value, int timing, int auto, int motion)
            {
                App.Do(cap + toggle + " click");
                App.Do("set " + cap + "Slider " + value);
                var c = app.CameraConfig();
                Assert.Equal(new[] { timing, auto, motion }, new[] { c.photo_timetakephotos, c.photo_automatictakephotos, c.photo_motiontakephotos });
                Assert.Equal(new[] { timing, auto, motion }, new[] { d.getCapture_time(), d.getCapture_auto(), d.getCapture_notion() });
            }
            // Loop at 2 gives duration 2 and delay 0. Slow at 3 then gives duration 0 and delay 3,
            // so picking one clears the other.
            Record("Loop", 2, 2, 0);
            Record("Slow", 3, 0, 3);
            // Normal clears the delay as well and hides the slider.
            App.Do(rec + "Normal click");
            Assert.Equal(0, app.CameraConfig().record_delayp);
            Assert.False(Cam.Shown(rec + "Slider"));

            App.Do(Cam.Preview + "Capture click"); // shows the capture options (and takes a photo)
            // Each capture mode takes the slider value and zeroes the other two. For example, Auto
            // at 3 leaves timing and motion at 0.
            Capture("Timing", 2, 2, 0, 0);
            Capture("Auto", 3, 0, 3, 0);
            Capture("Lapse", 1, 0, 0, 1);
            App.Do(cap + "Normal click");
            Assert.Equal(0, app.CameraConfig().photo_motiontakephotos);
            Assert.False(Cam.Shown(cap + "Slider"));
        }
    }

    [Fact]
    public void TheModePanelsSwitchTheShowModeBackFromVrReturnsAndInfoOpens()
    {
        using (var app = Cam.Start())
        {
            // Exactly one of the nine ThreeDView children #0 to #8 may be active, the one whose
            // index is the mode's numeric value minus one.
            void AssertMode(ThreeDView.ShowModeType mode)
            {
                Assert.Equal(mode, UIController.GetInstance().mThreeDView.mShowModeType);
                for (int i = 0; i < 9; i++)
                {
                    Assert.Equal(i == (int)mode - 1, Scene.Find("ThreeDView/#" + i).activeSelf);
                }
            }
            // Setting the SphereOut toggle selects that mode and stores 4 under preview_mode.
            App.Do("set " + Cam.Preview + "Modes/SphereOut 1");
            app.Step();
            AssertMode(ThreeDView.ShowModeType.SMT_SPHERE_OUT);
            Assert.Equal(4, PlayerPrefs.GetInt("preview_mode"));

            // the landscape panel (the mobile layout, which the PC build keeps hidden): VR, then its back button
            const string land = "Canvas/MainView/PreviewView/Landscape/Buttons/";
            // VR is entered through the toggle directly, and preview_mode stays 4, so VR is not
            // remembered as the preview mode. Back returns to sphere-out and hides itself again.
            Commands.UserToggle(Scene.Get<Toggle>(land + "Modes/VR"), true);
            app.Step(5);
            AssertMode(ThreeDView.ShowModeType.SMT_VR);
            Assert.True(Scene.Find(land + "Back").activeSelf);
            Assert.Equal(4, PlayerPrefs.GetInt("preview_mode"));
            Scene.Get<Button>(land + "Back").onClick.Invoke();
            app.Step();
            AssertMode(ThreeDView.ShowModeType.SMT_SPHERE_OUT);
            Assert.False(Scene.Find(land + "Back").activeSelf);

            // The info view must open with the camera's name and firmware version joined in one
            // line.
            App.Do(Cam.Preview + "Info click");
            Assert.True(Cam.Shown("Canvas/InfoView"));
            Assert.Equal("X1-DV V1.0.3", Cam.Text("Canvas/InfoView/DeviceVersion"));
        }
    }

    [Fact]
    public void CardNoticesToastAndRefreshTheCameraListAndAFullCardStopsRecording()
    {
        using (var app = Cam.Start())
        {
            try
            {
                // The camera's file list is opened first, so that its capacity line and empty
                // marker can be watched as the card goes and comes back.
                App.Do("Canvas/MainView/SwitchBar/Gallery click");
                App.Do("Canvas/MainView/GalleryView/Top/Camera click");
                const string list = "Canvas/MainView/GalleryView/Camera/";
                // With the card folder gone, the app must toast the removal, show zero capacity
                // and mark the list as empty.
                Directory.Delete(App.CardDir, true);
                Assert.True(app.RunUntil(() => App.Toast() == "TF card removed"));
                Assert.True(app.RunUntil(() => Cam.Text(list + "Capacity/Text") == "Free 0GB Total 0GB"));
                Assert.True(Cam.Shown(list + "Empty"));

                // a card with a photo goes in (made aside, then moved in at once)
                string aside = App.CardDir + ".new";
                Directory.CreateDirectory(Path.Combine(aside, "mnt/extsd/photo"));
                File.WriteAllBytes(Path.Combine(aside, "mnt/extsd/photo/P1.jpg"), new byte[10]);
                // The first check that finds the card folder therefore also finds P1.jpg, and the
                // first row must show it.
                Directory.Move(aside, App.CardDir);
                Assert.True(app.RunUntil(() => App.Toast() == "TF card inserted"));
                Assert.True(app.RunUntil(() => Commands.ScreenText().Contains(list + "List/Rows/Row0/Title: P1.jpg")));
                Assert.False(Cam.Shown(list + "Empty"));

                App.Do("Canvas/MainView/SwitchBar/Preview click");
                App.Do(Cam.Preview + "Record click");
                Assert.True(app.RunUntil(() => Cam.Shown(RecordTime)));
                App.SetCameraEnv("X1_CARD_MB", "1"); // the photo fills it
                // Shrinking the card while recording must stop the recording, unlock the options
                // and set record_switch back to 0.
                Assert.True(app.RunUntil(() => App.Toast() == "The TF card is full, recording stopped"));
                Assert.True(app.RunUntil(() => !Cam.Shown(RecordTime)));
                Assert.False(Locked());
                Assert.Equal(0, app.CameraConfig().record_switch);
            }
            finally
            {
                // The card size goes back to its default even when an assertion above fails.
                App.SetCameraEnv("X1_CARD_MB", null);
            }
        }
    }

    [Fact]
    public void PhotosNeedMoreThan103MbFreeAndRecordingsMoreThan1024()
    {
        using (var app = Cam.Start())
        {
            try
            {
                // Free sets the card size and asks the camera to check the card. It then waits
                // until getRemain() reports that size and clears the bottom toast, so the next
                // toast check reads fresh text.
                void Free(int mb)
                {
                    App.SetCameraEnv("X1_CARD_MB", mb.ToString());
                    UNTool.getInstance().sendIOCtrlMsg(new IOCtrlMessage(CCGlobal.device.getSid(), IOTYPE.NAT_CMD_CHECK_TF_CARD,
                        UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(1), 4));
                    Assert.True(app.RunUntil(() => CCGlobal.device.getRemain() == mb));
                    Scene.Get<Text>("Canvas/Toast/Bottom").text = "";
                }
                // The limits are strict. At 103 MB a photo is refused and at 104 MB it is sent; at
                // 1024 MB a recording is refused and at 1025 MB it is sent.
                Free(103);
                App.Do(Cam.Preview + "Capture click");
                Assert.NotEqual(IOTYPE.NAT_CMD_TAKE_PHOTO, Cam.LastCommand());
                Assert.Equal("Not enough space on the TF card", App.Toast());
                Free(104);
                App.Do(Cam.Preview + "Capture click");
                Assert.Equal(IOTYPE.NAT_CMD_TAKE_PHOTO, Cam.LastCommand());
                Free(1024);
                App.Do(Cam.Preview + "Record click");
                Assert.NotEqual(IOTYPE.NAT_CMD_RECORD_ON_OFF, Cam.LastCommand());
                Assert.Equal("Not enough space on the TF card", App.Toast());
                Free(1025);
                App.Do(Cam.Preview + "Record click");
                Assert.Equal(IOTYPE.NAT_CMD_RECORD_ON_OFF, Cam.LastCommand());
            }
            finally
            {
                App.SetCameraEnv("X1_CARD_MB", null);
            }
        }
    }
}
