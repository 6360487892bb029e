/*
 * Drives the gallery screen end to end: the local list of the media folder, choosing and deleting
 * in edit mode, and the camera list with its card capacity and thumbnails. It also covers
 * downloading and deleting camera files, cancelling a running download, and keeping the
 * hardware-video setting across starts. Each test makes files on disk, opens views with App.Do
 * clicks, then steps frames until the UI, the files or FileDevFragment's static download state
 * settle. Camera tests go through Media.OpenCameraGallery, which waits until every listed file has
 * a URL. Fast steps frames without real waiting, to catch progress text that only shows for a
 * short time.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GalleryTests
{
    const string G = Media.Gallery;

    /// <summary>
    /// The edit bar's count text, such as '2 chosen'.
    /// </summary>
    static string Tips() => Scene.Get<Text>("Canvas/EditorDialog/Tips").text;

    [Fact]
    public void TheLocalGalleryListsTheMediaFolderInNameOrderAndAnotherTypedFolder()
    {
        using (var app = new App())
        {
            string media = CCGlobal.MEDIA_DIR;
            // 3 << 19 bytes is 1.5 MB and 1 << 20 bytes is 1 MB; the 10-byte files show as 0M.
            Media.Put(media, "b.jpg", new byte[3 << 19]);
            Media.Put(media, "f.mp4", new byte[1 << 20]);
            foreach (string n in new[] { "d.jpg", "a.jpg", "c.jpg", "e.mp4", "notes.txt" }) Media.Put(media, n, new byte[10]);
            // A file carrying the unfinished-download tag; opening the list removes it.
            string leftover = Media.Put(media, "d.mp4" + CCGlobal.DL_TMP_TAG, new byte[10]);

            App.Do("Canvas/ConnectView/Offline click");
            app.Step(2);
            // Only mp4 and jpg files are listed, videos first, each group in ascending name order;
            // notes.txt and the leftover are absent.
            Assert.Equal(new[] { "e.mp4", "f.mp4", "a.jpg", "b.jpg", "c.jpg", "d.jpg" }, Media.Rows("Local"));
            // Every local file is marked as downloaded after its size.
            Assert.Equal(new[] { "0M", "1M", "0M", "1.5M", "0M", "0M" }.Select(d => d + " (downloaded)"), Media.Rows("Local", "Desc"));
            // Row 1 is f.mp4 and shows the video badge; row 2 is a.jpg and does not.
            Assert.True(Scene.Find(Media.Row("Local", 1, "Video")).activeSelf);
            Assert.False(Scene.Find(Media.Row("Local", 2, "Video")).activeSelf);
            Assert.False(Scene.Find(G + "Local/Empty").activeSelf);
            Assert.False(File.Exists(leftover));

            string other = Path.Combine(App.DataDir, "other");
            Media.Put(other, "z.jpg", new byte[10]);
            // A path to a folder that does not exist leaves the list as it was.
            App.Do("set " + G + "Local/DirBrowser/Path " + other + "/missing");
            Assert.Equal(6, Media.Rows("Local").Count);
            // An existing folder replaces the list and becomes the media folder.
            App.Do("set " + G + "Local/DirBrowser/Path " + other);
            Assert.Equal(new[] { "z.jpg" }, Media.Rows("Local"));
            Assert.Equal(other, CCGlobal.MEDIA_DIR);
        }
    }

    [Fact]
    public void EditingTheLocalListCountsChosenFilesAndDeletesThem()
    {
        using (var app = new App())
        {
            string media = CCGlobal.MEDIA_DIR;
            foreach (string n in new[] { "a.jpg", "b.jpg", "c.mp4" }) Media.Put(media, n, new byte[10]);
            App.Do("Canvas/ConnectView/Offline click");
            app.Step(2);

            App.Do(G + "Top/Edit click");
            // The view was opened offline, and the file options hide Download.
            Assert.False(Scene.Find("Canvas/FileOptDialog/Download").activeSelf);
            App.Do("Canvas/FileOptDialog/Delete click");
            Assert.Equal("0 chosen", Tips());
            Assert.Equal("Delete", Scene.Get<Text>("Canvas/EditorDialog/OK/Text").text);
            // Delete mode shows the selection toggles and starts with nothing chosen.
            Assert.True(Scene.Find(Media.Row("Local", 0, "Select")).activeSelf);

            App.Do(Media.Row("Local", 0) + " click");
            Assert.Equal("1 chosen", Tips());
            Assert.True(Scene.Get<Toggle>(Media.Row("Local", 0, "Select")).isOn);
            // Choose selects every row and then reads 'Choose none'; a second tap clears them all.
            App.Do("Canvas/EditorDialog/Choose click");
            Assert.Equal("3 chosen", Tips());
            Assert.Equal("Choose none", Scene.Get<Text>("Canvas/EditorDialog/Choose/Text").text);
            App.Do("Canvas/EditorDialog/Choose click");
            Assert.Equal("0 chosen", Tips());
            Assert.False(Scene.Get<Toggle>(Media.Row("Local", 0, "Select")).isOn);

            // Rows 0 and 1 are c.mp4 and a.jpg, because videos come first.
            App.Do(Media.Row("Local", 0) + " click");
            App.Do(Media.Row("Local", 1) + " click");
            Assert.Equal("2 chosen", Tips());
            App.Do("Canvas/EditorDialog/OK click");
            Assert.False(File.Exists(Path.Combine(media, "c.mp4")));
            Assert.False(File.Exists(Path.Combine(media, "a.jpg")));
            Assert.True(File.Exists(Path.Combine(media, "b.jpg")));
            Assert.Equal("Deleted", App.Toast());
            Assert.False(Scene.Find("Canvas/EditorDialog").activeSelf);
            // Stepping 40 frames lets the list reload, after which edit mode is off.
            app.Step(40);
            Assert.Equal(new[] { "b.jpg" }, Media.Rows("Local"));
            Assert.False(Scene.Find(Media.Row("Local", 0, "Select")).activeSelf);
        }
    }

    [Fact]
    public void TheCameraGalleryShowsTheCardItsFilesAcrossPacketsAndTheVideoThumbnails()
    {
        using (var app = new App())
        {
            // A sparse 2048 MB video, so its size shows as 2048M without writing the data.
            using (var big = File.Create(Path.Combine(App.VideoDir, "V0.mp4"))) big.SetLength(2048L << 20);
            Media.Put(App.VideoDir, "V1.mp4", new byte[100]);
            byte[] thumb0 = Media.Bmp(8, 4), thumb1 = Media.Bmp(4, 4);
            Media.Put(App.VideoDir + "/.thumb", "V0.bmp", thumb0);
            Media.Put(App.VideoDir + "/.thumb", "V1.bmp", thumb1);
            // Photo sizes are 10 + i bytes, so PHOTO_39 is 49 bytes.
            for (int i = 0; i < 40; i++) Media.Put(App.PhotoDir, "PHOTO_" + i.ToString("D2") + ".jpg", new byte[10 + i]);

            // 42 files: 2 videos and 40 photos, more text than one 992-byte packet holds.
            var dev = Media.OpenCameraGallery(app, 42);
            Assert.Equal("Free 6GB Total 8GB", Scene.Get<Text>(G + "Camera/Capacity/Text").text);
            // Names come back in descending order within each type.
            Assert.Equal(new[] { "V1.mp4", "V0.mp4" }, dev.videoFiles.Select(f => f.getName()));
            Assert.Equal(Enumerable.Range(0, 40).Reverse().Select(i => "PHOTO_" + i.ToString("D2") + ".jpg"), dev.photoFiles.Select(f => f.getName()));
            Assert.Equal(49, dev.photoFiles[0].getSize());
            Assert.Equal(new[] { "V1.mp4", "V0.mp4", "PHOTO_39.jpg" }, Media.Rows("Camera").Take(3));
            // 100 bytes shows as 0M.
            Assert.Equal(new[] { "0M", "2048M", "0M" }, Media.Rows("Camera", "Desc").Take(3));

            string local0 = Path.Combine(CCGlobal.THUMB_DIR, "V0.bmp"), local1 = Path.Combine(CCGlobal.THUMB_DIR, "V1.bmp");
            // The thumbnails arrive asynchronously; wait until both are copied into THUMB_DIR and
            // row 1 (V0) shows its 8-pixel-wide bitmap.
            Assert.True(app.RunUntil(() => File.Exists(local0) && File.Exists(local1) && Scene.Get<RawImage>(Media.Row("Camera", 1, "Image")).texture.width == 8));
            // The copies match the card's bitmaps byte for byte.
            Assert.Equal(thumb0, File.ReadAllBytes(local0));
            Assert.Equal(thumb1, File.ReadAllBytes(local1));
            Assert.Equal(4, Scene.Get<RawImage>(Media.Row("Camera", 0, "Image")).texture.width);
        }
    }

    [Fact]
    public void ChosenCameraFilesDownloadIntoTheMediaFolder()
    {
        using (var app = new App())
        {
            // A 16 MB sparse video, so the download lasts long enough for its progress text to be
            // seen.
            using (var big = File.Create(Path.Combine(App.VideoDir, "V.mp4"))) big.SetLength(16L << 20);
            Media.Put(App.VideoDir + "/.thumb", "V.bmp", Media.Bmp(4, 4));
            byte[] a = Media.Jpeg(16, 8);
            Media.Put(App.PhotoDir, "A.jpg", a);
            Media.Put(App.PhotoDir, "B.jpg", Media.Jpeg(8, 8));
            // A local B.jpg with other content already exists; the download must skip it and leave
            // it as it is.
            Media.Put(CCGlobal.MEDIA_DIR, "B.jpg", new byte[5]);
            Media.OpenCameraGallery(app, 3);
            Assert.True(app.RunUntil(() => File.Exists(Path.Combine(CCGlobal.THUMB_DIR, "V.bmp"))));
            // The video first, then the photos in descending name order.
            Assert.Equal(new[] { "V.mp4", "B.jpg", "A.jpg" }, Media.Rows("Camera"));

            Media.Edit("Download");
            Assert.Equal("Download", Scene.Get<Text>("Canvas/EditorDialog/OK/Text").text);
            // Chooses all three, including the already-downloaded B.jpg.
            for (int i = 0; i < 3; i++) App.Do(Media.Row("Camera", i) + " click");
            Assert.Equal("3 chosen", Tips());
            App.Do("Canvas/EditorDialog/OK click");
            // The skipped file is reported by name while the others go ahead.
            Assert.Equal("B.jpg is already downloaded", App.Toast());
            Assert.True(FileDevFragment.isDownLoad);
            Assert.True(Scene.Find(Media.Row("Camera", 0, "Downloaded")).activeSelf);

            var desc = Scene.Get<Text>(Media.Row("Camera", 0, "Desc"));
            // Fast steps frames with no real wait, so the desc is caught while it still shows
            // progress; the second condition ends the loop if the download finishes first.
            Assert.True(Fast(() => desc.text.Contains(" downloading ") || !FileDevFragment.isDownLoad), "no progress");
            // While downloading, the desc shows the size, 'downloading' and a whole percentage.
            Assert.Matches(@"^16M downloading \d+%$", desc.text);
            // One toast for each finished file, then one when the queue is empty.
            Assert.True(app.RunUntil(() => App.Toast() == "Download success", 10));
            Assert.True(app.RunUntil(() => App.Toast() == "All files downloaded", 10));
            Assert.Equal(16L << 20, new FileInfo(Path.Combine(CCGlobal.MEDIA_DIR, "V.mp4")).Length);
            Assert.Equal(a, File.ReadAllBytes(Path.Combine(CCGlobal.MEDIA_DIR, "A.jpg")));
            // B.jpg keeps its 5 local bytes.
            Assert.Equal(5, new FileInfo(Path.Combine(CCGlobal.MEDIA_DIR, "B.jpg")).Length);
            Assert.False(FileDevFragment.isDownLoad);

            App.Do(G + "Top/Local click");
            // The local list now shows the video first and the photos in ascending order.
            Assert.Equal(new[] { "V.mp4", "A.jpg", "B.jpg" }, Media.Rows("Local"));
        }
    }

    // Frames without real waiting (many of the downloader's 0.5 s checks while a download runs).
    static bool Fast(System.Func<bool> condition)
    {
        // Up to 10 real seconds; each pass advances the engine by one frame time without sleeping.
        var end = System.DateTime.Now.AddSeconds(10);
        while (!condition())
        {
            // False on timeout, so the caller's assertion fails with its own message.
            if (System.DateTime.Now > end) return false;
            EngineHost.Step(App.FrameTime);
        }
        return true;
    }

    [Fact]
    public void DeletingOnTheCameraRemovesTheCardFilesAndTheirDownloadedCopies()
    {
        using (var app = new App())
        {
            foreach (string n in new[] { "A.jpg", "B.jpg", "C.jpg" }) Media.Put(App.PhotoDir, n, new byte[10]);
            // A copy in DOWNLOAD_DIR shows as cached, and one in MEDIA_DIR as downloaded.
            string cached = Media.Put(CCGlobal.DOWNLOAD_DIR, "A.jpg", new byte[10]);
            string kept = Media.Put(CCGlobal.MEDIA_DIR, "B.jpg", new byte[10]);
            var dev = Media.OpenCameraGallery(app, 3);
            Assert.Equal(new[] { "C.jpg", "B.jpg", "A.jpg" }, Media.Rows("Camera"));
            // Rows are C, B, A, and each desc tells which kind of local copy the file has.
            Assert.Equal(new[] { "0M", "0M (downloaded)", "0M (cached)" }, Media.Rows("Camera", "Desc"));

            Media.Edit("Delete");
            // Chooses B.jpg and A.jpg.
            App.Do(Media.Row("Camera", 1) + " click");
            App.Do(Media.Row("Camera", 2) + " click");
            App.Do("Canvas/EditorDialog/OK click");
            // A progress dialog shows while the camera deletes.
            Assert.Equal("Deleting...", App.Dialog());
            Assert.True(app.RunUntil(() => App.Toast() == "Deleted"));
            Assert.Null(App.Dialog());
            Assert.Equal(new[] { "C.jpg" }, Directory.GetFiles(App.PhotoDir).Select(Path.GetFileName));
            // Deleting removes the cached copy of A.jpg but keeps the downloaded B.jpg in the
            // media folder.
            Assert.False(File.Exists(cached));
            Assert.True(File.Exists(kept));
            // The camera list shrinks to one file some frames later.
            Assert.True(app.RunUntil(() => dev.getCount() == 1));
            Assert.Equal(new[] { "C.jpg" }, Media.Rows("Camera"));
        }
    }

    [Fact]
    public void TappingTheFileBeingDownloadedAsksAndCancelsIt()
    {
        using (var app = new App())
        {
            Media.Put(App.PhotoDir, "A.jpg", Media.Jpeg(8, 8));
            var dev = Media.OpenCameraGallery(app, 1);
            Media.Edit("Download");
            App.Do(Media.Row("Camera", 0) + " click");
            string file = Path.Combine(CCGlobal.MEDIA_DIR, "A.jpg");
            // While the socket is held, the camera server cannot serve the download, so it stays
            // in progress with its tagged temp file.
            using (Media.HoldCameraServer())
            {
                App.Do("Canvas/EditorDialog/OK click");
                app.Step(5);
                Assert.True(FileDevFragment.isDownLoad);
                Assert.True(File.Exists(file + CCGlobal.DL_TMP_TAG));

                App.Do(Media.Row("Camera", 0) + " click");
                // Tapping the row that is downloading asks for confirmation before stopping.
                Assert.Equal("文件正在下载 你确定要退出吗?", App.Dialog());
                App.Do("Canvas/MidDialog/OK click");
                // Confirming cancels the download and removes the temp file.
                Assert.True(app.RunUntil(() => !File.Exists(file + CCGlobal.DL_TMP_TAG)));
            }
            // After the server is released, one second lets any late download step run; none may
            // recreate the file.
            app.Wait(1);
            Assert.False(File.Exists(file));
            Assert.False(FileDevFragment.isDownLoad);
            // The download state and the row go back to idle: no marker, and the desc shows only
            // the size.
            Assert.Equal(string.Empty, FileDevFragment.dlName);
            Assert.False(Scene.Find(Media.Row("Camera", 0, "Downloaded")).activeSelf);
            Assert.Equal("0M", Scene.Get<Text>(Media.Row("Camera", 0, "Desc")).text);
        }
    }

    [Fact]
    public void TheHardwareVideoToggleIsRememberedAtTheNextStart()
    {
        // PlayerPrefs are kept in this JSON file; its text is saved to restore it for the second
        // App.
        string prefs = Path.Combine(App.DataDir, "PlayerPrefs.json"), saved;
        using (var app = new App())
        {
            App.Do("Canvas/ConnectView/Offline click");
            App.Do(G + "Top/Edit click");
            Assert.False(Scene.Get<Toggle>("Canvas/FileOptDialog/VideoHardware").isOn);
            // Turning the toggle on stores 1 under video_hardware at once.
            App.Do("set Canvas/FileOptDialog/VideoHardware 1");
            Assert.Equal(1, PlayerPrefs.GetInt("video_hardware", 0));
            saved = File.ReadAllText(prefs);
        }
        using (var app = new App(start: false))
        {
            // The saved prefs are written back before the engine reset and scene build, so the new
            // start reads them.
            File.WriteAllText(prefs, saved);
            EngineHost.Reset();
            Scene.Build();
            app.Step(2);
            App.Do("Canvas/ConnectView/Offline click");
            App.Do(G + "Top/Edit click");
            Assert.True(Scene.Get<Toggle>("Canvas/FileOptDialog/VideoHardware").isOn);
            App.Do("set Canvas/FileOptDialog/VideoHardware 0");
            // Turning it off stores 0; the default of 1 makes a missing key fail the check.
            Assert.Equal(0, PlayerPrefs.GetInt("video_hardware", 1));
        }
    }
}
