/*
 * Checks that the byte layouts read by UNIOCtrlDefs match what the camera really sends, using
 * native calls through UNJni and the raw answers taken from its message queue. Answer waits for a
 * message of one type and copies its payload out, and Str turns fixed-size char fields into text.
 * Cam.Start provides the camera, and presets, an environment setting and files on the card set the
 * values the fields must show.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>The byte layouts of UNIOCtrlDefs and Packet against the camera's own answers (read off its queue, the app idle).</summary>
public class LayoutTests
{
    static byte[] Answer(IOTYPE type)
    {
        int sid = 0, uidLen = 0, t = 0, len = 0;
        IntPtr uid = IntPtr.Zero, data = IntPtr.Zero;
        // Polls every 5 ms for up to 5 seconds, then throws with the type's name.
        for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end; Thread.Sleep(5))
        {
            // Only a message of the requested type ends the loop.
            if (UNJni.UnityGetMessage(ref sid, ref uid, ref uidLen, ref t, ref data, ref len) && t == (int)type)
            {
                byte[] bytes = new byte[len];
                // Copies the payload out of native memory into a managed array.
                Marshal.Copy(data, bytes, 0, len);
                return bytes;
            }
        }
        throw new TimeoutException(type.ToString());
    }

    static string Str(byte[] b)
    {
        // Fixed-size char fields are zero-padded; trimming the trailing NULs leaves the text.
        return Encoding.UTF8.GetString(b).TrimEnd('\0');
    }

    [Fact]
    public void SearchConfigCapacityAndResultAnswersReadIntoTheirFields()
    {
        // These presets show up later in the config answer: exposure 5, watermark 0, led_freq 1.
        using (Cam.Start(connect: false, preset: new[] { (IOTYPE.NAT_CMD_SET_EXPOSURE, 5), (IOTYPE.NAT_CMD_SET_WATERMARK, 0), (IOTYPE.NAT_CMD_LED_FREQ, 1) }))
        {
            try
            {
                UNJni.UnitySearchDevice();
                var found = new UNIOCtrlDefs.LanSearchInfo(Answer(IOTYPE.AW_IOTYPE_USER_IPCAM_SEARCH_DEVICE), 0);
                Assert.Equal(Cam.Uid, Str(found.UID));
                Assert.Equal("127.0.0.1", Str(found.IP));
                // The reported port is the one in base_url.
                Assert.Equal(new Uri(Setting.GetString("base_url", "")).Port, found.port);

                int sid = UNJni.UnityConnectDevice(Cam.Uid, X1Device.DEFAULT_PWD);
                Cam.Send(sid, IOTYPE.NAT_CMD_GET_CONFIG, 1);
                var config = new UNIOCtrlDefs.AW_cdr_net_config(Answer(IOTYPE.NAT_CMD_GET_CONFIG_RESP));
                // photo_quality 2 and dev_type 1 come from the camera; the other three come from
                // the presets.
                Assert.Equal(new[] { 2, 5, 1, 0, 1 }, new[] { config.photo_quality, config.exposure, config.led_freq, config.watermark, config.dev_type });
                Assert.Equal("X1-DV V1.0.3", Str(config.firmware_version));

                // beyond 32 bits: 6000000000 MB, of which the 2 MB file uses 2
                File.WriteAllBytes(Path.Combine(App.VideoDir, "V1.mp4"), new byte[1024 * 1024 + 1]);
                App.SetCameraEnv("X1_CARD_MB", "6000000000");
                Cam.Send(sid, IOTYPE.NAT_CMD_CHECK_TF_CARD, 1);
                var capacity = new UNIOCtrlDefs.AW_cdr_tf_capacity(Answer(IOTYPE.NAT_CMD_CHECK_TF_CARD_RESP));
                // The 1 MB + 1 byte file counts as 2 MB, so remain is 6000000000 − 2; both fields
                // must hold values beyond 32 bits.
                Assert.Equal(new[] { 5999999998L, 6000000000L }, new[] { capacity.remain, capacity.total });

                Cam.Send(sid, IOTYPE.NAT_CMD_SET_MUTE, 1);
                Assert.Equal(0, new UNIOCtrlDefs.AW_cdr_cmd_resp(Answer(IOTYPE.NAT_CMD_SET_MUTE_RESP)).value);
                // With the card folder gone, recording answers -1, while mute answered 0 above.
                Directory.Delete(App.CardDir, true);
                Cam.Send(sid, IOTYPE.NAT_CMD_RECORD_ON_OFF, 1);
                Assert.Equal(-1, new UNIOCtrlDefs.AW_cdr_cmd_resp(Answer(IOTYPE.NAT_CMD_RECORD_ON_OFF_RESP)).value);
            }
            finally
            {
                // Clears the card-size setting even when an assertion fails, so later tests see
                // the default card.
                App.SetCameraEnv("X1_CARD_MB", null);
            }
        }
    }

    [Fact]
    public void FileListPacketsAndTheThumbnailAnswerReadIntoTheirFields()
    {
        using (Cam.Start(connect: false))
        {
            // 40 videos: their entries take more than one 992-byte packet
            for (int i = 0; i < 40; i++) File.WriteAllBytes(Path.Combine(App.VideoDir, $"VID_2024_{i:D4}.mp4"), new byte[i]);
            // A 1-byte thumbnail exists only for video 0001.
            File.WriteAllBytes(Path.Combine(App.VideoDir, ".thumb/VID_2024_0001.bmp"), new byte[1]);
            int sid = UNJni.UnityConnectDevice(Cam.Uid, X1Device.DEFAULT_PWD);
            Cam.Send(sid, IOTYPE.NAT_CMD_GET_FILE_LIST, 1);
            // The list arrives as two messages, read in order.
            var first = new UNIOCtrlDefs.AW_cdr_get_file_list(Answer(IOTYPE.NAT_CMD_GET_FILE_LIST_RESP));
            var second = new UNIOCtrlDefs.AW_cdr_get_file_list(Answer(IOTYPE.NAT_CMD_GET_FILE_LIST_RESP));
            // Both carry a total of 2, with indices 0 then 1.
            Assert.Equal(new[] { 2, 0, 2, 1 }, new[] { first.totalCnt, first.currentIndex, second.totalCnt, second.currentIndex });
            // Joining the two trimmed halves rebuilds the full list.
            string list = Str(first.filelist) + Str(second.filelist);
            Assert.StartsWith("/mnt/extsd/video/VID_2024_0000.mp4:0;/mnt/extsd/video/VID_2024_0001.mp4:1;", list);
            Assert.EndsWith("/mnt/extsd/video/VID_2024_0039.mp4:39;", list);

            byte[] path = Encoding.UTF8.GetBytes("/mnt/extsd/video/VID_2024_0001.mp4");
            // The request carries the path packed by combindContent to the struct's full size.
            UNJni.UnitySendIOCtrl(sid, (int)IOTYPE.NAT_CMD_GET_THUMBNAIL, UNIOCtrlDefs.AW_cdr_get_thumbnail.combindContent(path), UNIOCtrlDefs.AW_cdr_get_thumbnail.getTotalSize());
            var thumb = new UNIOCtrlDefs.AW_cdr_get_thumbnail(Answer(IOTYPE.NAT_CMD_GET_THUMBNAIL_RESP));
            // The answer's path has no leading slash.
            Assert.Equal("mnt/extsd/video/.thumb/VID_2024_0001.bmp", Str(thumb.path));
            Assert.Equal(2, thumb.result);
        }
    }
}
