/*
 * Checks how the camera gallery turns file-list packets into video and photo lists, and how file
 * types, names and size texts are derived. It also checks how the downloader reports each file's
 * outcome to its listener, and which picture a local row shows. The file-list test builds packets
 * in the camera's layout with Packets and passes them straight to FileDevFragment's message
 * callback through Answer, so that test needs no camera traffic. The downloader and thumbnail
 * tests instead write files into the card or media folders, then step frames through App until the
 * expected events or textures appear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FileRuleTests
{
    // The camera's answer to NAT_CMD_GET_FILE_LIST: int total, int index, char[992] a packet.
    static byte[][] Packets(string list)
    {
        // ASCII bytes of the whole list; in the last packet, any space after the text stays
        // zero-filled.
        byte[] bytes = Encoding.ASCII.GetBytes(list);
        // Ceiling division into 992-byte chunks, with at least one packet, so an empty list still
        // yields one packet with total 1 and index 0.
        int count = Math.Max(1, (bytes.Length + 991) / 992);
        return Enumerable.Range(0, count).Select(i =>
        {
            var p = new byte[1000];
            // Header: int total at offset 0 and int index at offset 4, in BitConverter's byte
            // order; the text starts at offset 8.
            BitConverter.GetBytes(count).CopyTo(p, 0);
            BitConverter.GetBytes(i).CopyTo(p, 4);
            // Math.Min trims the copy for the last packet to the bytes that remain, and copies
            // nothing for an empty list.
            Array.Copy(bytes, i * 992, p, 8, Math.Min(992, bytes.Length - i * 992));
            return p;
        }).ToArray();
    }

    static void Answer(FileDevFragment dev, byte[] packet)
    {
        // Delivers the packet as a file-list response from the connected device's session id, with
        // the packet's full length.
        dev.refreshMsgCallBack(new IOCtrlReturnMsg(CCGlobal.device.getSid(), null, IOTYPE.NAT_CMD_GET_FILE_LIST_RESP, packet, packet.Length));
    }

    [Fact]
    public void TheCameraFileListIsJoinedFromItsPacketsAndSplitIntoVideosAndPhotos()
    {
        using (var app = new App())
        {
            app.Connect();
            var dev = Scene.Get<FileDevFragment>(Media.Gallery + "Camera");
            // One video, then forty photos with two-digit numbers so names sort numerically, then
            // a '..' name, an entry with no size part and an upper-case JPG.
            var list = new StringBuilder("/mnt/extsd/video/V0.mp4:1048576;");
            for (int i = 0; i < 40; i++) list.Append("/mnt/extsd/photo/PHOTO_" + i.ToString("D2") + ".jpg:" + i + ";");
            list.Append("/mnt/extsd/photo/..:5;no-size;/mnt/extsd/photo/Q.JPG:7;");
            byte[][] packets = Packets(list.ToString());
            // The text is 1397 bytes (32 for the video, 1310 for the photos, 55 for the tail), so
            // (1397 + 991) / 992 = 2 packets.
            Assert.Equal(2, packets.Length);

            Answer(dev, packets[0]);
            // Only the first of two packets has arrived, so nothing is listed yet; the list is
            // applied once its last packet is in.
            Assert.Equal(0, dev.getCount());
            Answer(dev, packets[1]);
            // The name is the part after the last slash; size and location come from the entry.
            Assert.Equal(new[] { "V0.mp4" }, dev.videoFiles.Select(f => f.getName()));
            Assert.Equal(1048576, dev.videoFiles[0].getSize());
            Assert.Equal("/mnt/extsd/video/V0.mp4", dev.videoFiles[0].getLocation());
            // Each list is in descending name order: 'Q' sorts after 'P', so Q.JPG leads, then
            // PHOTO_39 down to PHOTO_00.
            Assert.Equal(new[] { "Q.JPG" }.Concat(Enumerable.Range(0, 40).Reverse().Select(i => "PHOTO_" + i.ToString("D2") + ".jpg")),
                dev.photoFiles.Select(f => f.getName()));
            // Each size is the number after the colon, here equal to the photo's number.
            Assert.Equal(Enumerable.Range(0, 40).Reverse().Select(i => (long)i), dev.photoFiles.Skip(1).Select(f => f.getSize()));
            // The '..' entry is refused with a logged error; the 'no-size' entry is in neither
            // list, as the exact photo list above shows.
            Assert.Contains("invalid file name: /mnt/extsd/photo/..", app.Errors);

            // a new list (index 0) starts afresh, also after a list left unfinished
            Answer(dev, packets[0]);
            // A second index 0 discards the half-received two-packet list, so only R.jpg remains
            // and the video list is cleared.
            Answer(dev, Packets("/mnt/extsd/photo/R.jpg:1;")[0]);
            Assert.Equal(new[] { "R.jpg" }, dev.photoFiles.Select(f => f.getName()));
            Assert.Empty(dev.videoFiles);
            // An empty list still arrives as one packet and empties the gallery.
            Answer(dev, Packets("")[0]);
            Assert.Equal(0, dev.getCount());
        }
    }

    [Fact]
    public void AFileTypeComesFromItsExtensionAndItsNameFromItsLocation()
    {
        using (new App(card: false, start: false))
        {
            // Only an mp4 extension, in any case, makes a video, and only the last extension
            // counts, so a.jpg.mp4 is a video.
            foreach (string v in new[] { "/mnt/extsd/video/V.mp4", "V.MP4", "a.jpg.mp4" })
                Assert.Equal(X1File.TYPE_VIDEO, new X1File(v).getType());
            // Every other extension, and a name with none, counts as a photo, so a.mp4.jpg and
            // notes.txt are photos.
            foreach (string p in new[] { "/mnt/extsd/photo/P.jpg", "P.JPG", "P.jpeg", "P.png", "a.mp4.jpg", "noext", "notes.txt" })
                Assert.Equal(X1File.TYPE_PHOTO, new X1File(p).getType());
            Assert.Equal("V.mp4", new X1File("/mnt/extsd/video/V.mp4").getName());
            // The name is cut after the last slash or backslash; a bare name is kept as it is.
            Assert.Equal("P.jpg", new X1File(@"C:\media\P.jpg").getName());
            Assert.Equal("P.jpg", new X1File("P.jpg").getName());
        }
    }

    [Fact]
    public void SizeTextsAndFileNameHelpers()
    {
        using (new App(card: false, start: false))
        {
            // getFileSizeInM2G takes megabytes and gives gigabytes with up to two decimals and no
            // trailing zeros: 1536 / 1024 = 1.5, and 8182 / 1024 = 7.990... shows as 7.99.
            Assert.Equal(new[] { "0GB", "1.5GB", "8GB", "7.99GB" }, new long[] { 0, 1536, 8192, 8182 }.Select(CCGlobal.getFileSizeInM2G));
            // getFileSizeInByte2M takes bytes: 5000 bytes is under a hundredth of a megabyte, so
            // 0M; 3 << 19 = 1572864 bytes is 1.5M; 2048 MB stays in megabytes.
            Assert.Equal(new[] { "0M", "0M", "1M", "1.5M", "2048M" },
                new long[] { 0, 5000, 1 << 20, 3 << 19, 2048L << 20 }.Select(CCGlobal.getFileSizeInByte2M));
            // FormatFileSize picks the unit: 3 << 29 = 1610612736 bytes = 1.5 × 1024³, so 1.5G.
            Assert.Equal("1.5G", CCGlobal.FormatFileSize(3L << 29));
            // The extension is what follows the last dot, case kept; with no dot, or nothing after
            // it, the whole name comes back.
            Assert.Equal(new[] { "mp4", "JPG", "noext", "", "a." }, new[] { "a.b.mp4", "P.JPG", "noext", "", "a." }.Select(CCGlobal.getExtensionName));
            // Everything from the last dot on is dropped, so a.b.mp4 gives a.b and a. gives a.
            Assert.Equal(new[] { "a.b", "V1", "noext", "a" }, new[] { "a.b.mp4", "V1.mp4", "noext", "a." }.Select(CCGlobal.getFileNameNoEx));

            string from = Media.Put(Path.Combine(App.DataDir, "download"), "A.jpg", new byte[] { 1, 2 });
            string to = Media.Put(Path.Combine(App.DataDir, "media"), "A.jpg", new byte[] { 9 });
            // The target already holds other bytes; moveFile replaces them, removes the source and
            // returns true.
            Assert.True(CCGlobal.moveFile(from, to));
            Assert.False(File.Exists(from));
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(to));
            // False once the source is gone.
            Assert.False(CCGlobal.moveFile(from, Path.Combine(App.DataDir, "new", "A.jpg")));
            // A target folder that does not exist yet is created by the move.
            Assert.True(CCGlobal.moveFile(to, Path.Combine(App.DataDir, "new", "A.jpg")));
        }
    }

    /// <summary>
    /// Records the listener calls as 'event name' strings; progress is logged once per file, so the
    /// expected sequences stay fixed however many progress calls arrive.
    /// </summary>
    class Listener : UNDLToolCallbackListener
    {
        public readonly List<string> Events = new List<string>();
        public void downloadSuccessRtn(string fileName) { Events.Add("success " + fileName); }
        public void downloadFailRtn(string fileName, string error) { Events.Add("fail " + fileName); }
        public void downloadCancelRtn(string fileName) { Events.Add("cancel " + fileName); }
        public void downloadProgressRtn(string fileName, float progress) { if (!Events.Contains("progress " + fileName)) Events.Add("progress " + fileName); }
        public void downloadStartRtn(string fileName) { Events.Add("start " + fileName); }
        public void downloadallSuccess(string fileName) { Events.Add("all " + fileName); }
    }

    [Fact]
    public void TheDownloaderReportsEachOutcomeOnceAndStartsTheNextFile()
    {
        using (var app = new App())
        {
            byte[] a = Media.Jpeg(8, 8), b = Media.Jpeg(16, 8);
            Media.Put(App.PhotoDir, "A.jpg", a);
            Media.Put(App.PhotoDir, "B.jpg", b);
            var log = new Listener();
            var tool = UNDLTool.getInstance();
            tool.setCallbackListener(log);
            // Downloads come from the photo folder under the camera's base_url and go into a
            // scratch folder.
            string dir = Path.Combine(App.DataDir, "dl"), url = Setting.GetString("base_url", "") + "/mnt/extsd/photo/";
            UNDLFile Dl(string name) => new UNDLFile(name, url + name, dir);

            // Five requests in a row: X.jpg is not on the card, Y.jpg has no usable URL, A.jpg is
            // queued twice, B.jpg is last.
            tool.downloadFile(Dl("X.jpg"));
            tool.downloadFile(new UNDLFile("Y.jpg", "not a url", dir));
            tool.downloadFile(Dl("A.jpg"));
            tool.downloadFile(Dl("A.jpg"));
            tool.downloadFile(Dl("B.jpg"));
            Assert.True(app.RunUntil(() => log.Events.Contains("success B.jpg")), string.Join(", ", log.Events));
            // The extra half second lets any late or repeated event show up in the exact list
            // below.
            app.Wait(0.5f);
            // X fails after starting, Y fails with no start, the second A.jpg is dropped, and
            // 'all' comes just before the last file's success.
            Assert.Equal(new[] { "start X.jpg", "fail X.jpg", "fail Y.jpg", "start A.jpg", "success A.jpg", "start B.jpg", "all B.jpg", "success B.jpg" }, log.Events);
            Assert.Equal(a, File.ReadAllBytes(Path.Combine(dir, "A.jpg")));
            Assert.Equal(b, File.ReadAllBytes(Path.Combine(dir, "B.jpg")));
            // Only the two good files are there; failed downloads leave nothing behind.
            Assert.Equal(2, Directory.GetFiles(dir).Length);

            log.Events.Clear();
            // 16L << 30 bytes keeps the transfer running long enough to cancel it mid-way.
            using (var big = File.Create(Path.Combine(App.PhotoDir, "C.jpg"))) big.SetLength(16L << 30); // sparse
            UNDLFile c = Dl("C.jpg");
            tool.downloadFile(c);
            Assert.True(app.RunUntil(() => log.Events.Contains("progress C.jpg")), string.Join(", ", log.Events));
            // Cancels C.jpg after its first progress report; A.jpg, downloaded once already, must
            // then start and finish again.
            tool.CancelDownload();
            tool.downloadFile(Dl("A.jpg"));
            Assert.True(app.RunUntil(() => log.Events.Contains("success A.jpg"), 3), string.Join(", ", log.Events));
            Assert.True(c.getProgress() < 1, "progress at the cancel " + c.getProgress());
            Assert.Equal(new[] { "start C.jpg", "progress C.jpg", "cancel C.jpg", "start A.jpg", "all A.jpg", "success A.jpg" }, log.Events);
            // Still two files: the cancelled C.jpg leaves no partial file, and A.jpg takes its old
            // name.
            Assert.Equal(2, Directory.GetFiles(dir).Length);
        }
    }

    [Fact]
    public void ARowShowsItsBmpThumbnailOrJpgPhotoOrTheDefaultIcon()
    {
        using (var app = new App())
        {
            byte[] bmp = Media.Bmp(5, 4); // rows of 15 bytes padded to 16
            foreach (string n in new[] { "v1.mp4", "v2.mp4", "v3.mp4" }) Media.Put(CCGlobal.MEDIA_DIR, n, new byte[10]);
            Media.Put(CCGlobal.MEDIA_DIR, "p.jpg", Media.Jpeg(8, 8));
            // Row 0 (v1) gets a valid thumbnail, row 1 (v2) a 20-byte file that is no BMP, row 2
            // (v3) none, and row 3 is the photo.
            Media.Put(CCGlobal.THUMB_DIR, "v1.bmp", bmp);
            Media.Put(CCGlobal.THUMB_DIR, "v2.bmp", new byte[20]);
            App.Do("Canvas/ConnectView/Offline click");
            app.Step(2);

            var thumb = (Texture2D)Scene.Get<RawImage>(Media.Row("Local", 0, "Image")).texture;
            Assert.Equal(5, thumb.width);
            Assert.Equal(4, thumb.height);
            Color32[] pixels = thumb.GetPixels32();
            // BMP rows are stored bottom-up as B, G, R, and texture pixels start at the
            // bottom-left, so pixel 0 is bytes 54 to 56 with red at 56.
            Assert.Equal(new[] { bmp[56], bmp[55], bmp[54] }, new[] { pixels[0].r, pixels[0].g, pixels[0].b });
            // Pixel 19 is top-right: the last row starts at 54 + 3 × 16 = 102, its fifth pixel at
            // 102 + 12 = 114, so blue 114, green 115, red 116, and pad byte 117 is skipped.
            Assert.Equal(new[] { bmp[116], bmp[115], bmp[114] }, new[] { pixels[19].r, pixels[19].g, pixels[19].b });
            var icon = UIController.GetInstance().mMainView.mGalleryView.default_icon;
            // An unreadable thumbnail and a missing one both fall back to the gallery's default
            // icon.
            Assert.Same(icon, Scene.Get<RawImage>(Media.Row("Local", 1, "Image")).texture);
            Assert.Same(icon, Scene.Get<RawImage>(Media.Row("Local", 2, "Image")).texture);
            // The photo row shows the JPEG itself, 8 pixels wide.
            Assert.Equal(8, Scene.Get<RawImage>(Media.Row("Local", 3, "Image")).texture.width);

            File.Delete(Path.Combine(CCGlobal.MEDIA_DIR, "v1.mp4"));
            File.Delete(Path.Combine(CCGlobal.MEDIA_DIR, "v2.mp4"));
            // A row reused for another file must drop the texture it showed before.
            Scene.Get<FileLocalFragment>(Media.Gallery + "Local").refreshValues();
            Assert.Same(icon, Scene.Get<RawImage>(Media.Row("Local", 0, "Image")).texture); // v3.mp4 in v1's row
        }
    }
}
