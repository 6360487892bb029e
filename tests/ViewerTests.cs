/*
 * Checks the photo and video viewer and the info view by driving the scene with clicks, set
 * commands and mouse events. Local files are put in CCGlobal.MEDIA_DIR, and camera files in
 * App.PhotoDir or App.VideoDir, before the list that shows them is opened. The photo on screen is
 * read from the material texture of ThreeD's pano plugin. The save tests point X1_SELECT_DIR at a
 * folder under App.DataDir and check the written files' names, sizes and metadata.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewerTests
{
    const string V = "Canvas/ShowPhotosView/";

    static ThreeDView ThreeD => UIController.GetInstance().mThreeDView;
    /// <summary>
    /// This is null until the first photo has loaded, so the waits test it before reading its
    /// width.
    /// </summary>
    static Texture Shown => ThreeD.mPanoHPlugin.mMaterialPhoto.mainTexture;
    /// <summary>
    /// The title and the index are joined by a space, for example "b.jpg 2/3".
    /// </summary>
    static string Title => Scene.Get<Text>(V + "UI/Title").text + " " + Scene.Get<Text>(V + "UI/Index").text;

    static void ShowMode(ThreeDView.ShowModeType mode)
    {
        var options = Scene.Get<Dropdown>(V + "UI/ShowMode").options;
        // The dropdown lists modes by their numeric value as text, so the option index is looked
        // up. A mode missing from the list yields -1.
        App.Do("set " + V + "UI/ShowMode " + options.FindIndex(o => o.text == ((int)mode).ToString()));
    }

    /// <summary>
    /// A press and release at the same point with one frame between them. The ten frames after give
    /// the view time to react to the tap.
    /// </summary>
    static void Tap(App app, int x, int y)
    {
        App.Do("mouse " + x + " " + y + " down");
        app.Step();
        App.Do("mouse " + x + " " + y + " up");
        app.Step(10);
    }

    // Offline, a local file opened from the local list (row i).
    static void OpenLocal(App app, int row)
    {
        // Two frames let the offline screen build its lists before the row is clicked.
        App.Do("Canvas/ConnectView/Offline click");
        app.Step(2);
        App.Do(Media.Row("Local", row) + " click");
    }

    [Fact]
    public void LocalAndCameraPhotosOpenAndTurnOverWithTheirSizes()
    {
        using (var app = new App())
        {
            Media.Put(CCGlobal.MEDIA_DIR, "a.jpg", Media.Jpeg(64, 32));
            Media.Put(CCGlobal.MEDIA_DIR, "b.jpg", Media.Jpeg(48, 24));
            Media.Put(CCGlobal.MEDIA_DIR, "c.jpg", Media.Jpeg(32, 16));
            Media.Put(App.PhotoDir, "P.jpg", Media.Jpeg(40, 20));
            app.Connect();
            App.Do("Canvas/MainView/SwitchBar/Gallery click");
            // Row 1 of the local files a, b and c opens b.jpg as 2/3, at 48 by 24 pixels.
            App.Do(Media.Row("Local", 1) + " click");
            Assert.True(Scene.Find(V).activeInHierarchy);
            Assert.Equal("b.jpg 2/3", Title);
            Assert.True(app.RunUntil(() => Shown != null && Shown.width == 48));
            Assert.Equal(24, Shown.height);

            // Next wraps from the last file to the first, and Prev wraps back, so the order seen
            // is c, a, c.
            App.Do(V + "ImageView/Next click");
            Assert.Equal("c.jpg 3/3", Title);
            Assert.True(app.RunUntil(() => Shown.width == 32));
            App.Do(V + "ImageView/Next click");
            Assert.Equal("a.jpg 1/3", Title);
            Assert.True(app.RunUntil(() => Shown.width == 64));
            App.Do(V + "ImageView/Prev click");
            Assert.Equal("c.jpg 3/3", Title);
            Assert.True(app.RunUntil(() => Shown.width == 32));

            // The first tap hides the overlay and the second shows it again.
            Tap(app, 300, 300);
            Assert.False(Scene.Find(V + "UI").activeSelf);
            Tap(app, 300, 300);
            Assert.True(Scene.Find(V + "UI").activeSelf);

            App.Do(V + "UI/Back click");
            Assert.False(Scene.Find(V).activeSelf);
            App.Do(Media.Gallery + "Top/Camera click");
            var dev = Scene.Get<FileDevFragment>(Media.Gallery + "Camera");
            // The camera list fills over several frames, and waiting for a non-empty URL ensures
            // the row click has a file to open.
            Assert.True(app.RunUntil(() => dev.getCount() == 1 && dev.photoFiles[0].getUrl().Length > 0));
            App.Do(Media.Row("Camera", 0) + " click");
            Assert.Equal("P.jpg 1/1", Title);
            Assert.True(app.RunUntil(() => Shown != null && Shown.width == 40));
            Assert.Equal(20, Shown.height);
        }
    }

    [Fact]
    public void ACameraVideoPlaysPausesAndSeeks()
    {
        using (var app = new App())
        {
            Media.Put(App.VideoDir, "V.mp4", Media.Mp4(64, 32, 65000, 1950));
            Media.Put(App.VideoDir + "/.thumb", "V.bmp", Media.Bmp(4, 4));
            Media.OpenCameraGallery(app, 1);
            // The thumbnail in the camera's .thumb folder must appear in CCGlobal.THUMB_DIR once
            // the list opens.
            Assert.True(app.RunUntil(() => File.Exists(Path.Combine(CCGlobal.THUMB_DIR, "V.bmp"))));
            App.Do(Media.Row("Camera", 0) + " click");
            Assert.Equal("V.mp4 1/1", Title);
            Assert.False(Scene.Find(V + "ImageView/Next").activeInHierarchy); // next/previous are for photos
            var end = Scene.Get<Text>(V + "VideoView/EndTime");
            var current = Scene.Get<Text>(V + "VideoView/CurrentTime");
            Assert.True(app.RunUntil(() => end.text == "01:05" && !Scene.Find(V + "VideoView/Waiting").activeSelf));
            Assert.Equal("00:00", current.text);

            App.Do(V + "VideoView/Pause click");
            app.Step();
            Assert.False(ShowPhotosView.mMediaPlayerCtrl.IsPlaying());
            Assert.True(Scene.Find(V + "VideoView/BigPlay").activeSelf);

            App.Do("set " + V + "VideoView/Progress 0.5");
            app.Step();
            Assert.Equal(0.5f, Scene.Get<Slider>(V + "VideoView/Progress").value, 2);
            App.Do(V + "VideoView/BigPlay click");
            // Seeking to 0.5 while paused and then playing puts the time near half of 01:05. Both
            // 00:32 and 00:33 are accepted, since playback may have moved on a little.
            Assert.True(app.RunUntil(() => current.text == "00:32" || current.text == "00:33"));
            Assert.False(Scene.Find(V + "VideoView/BigPlay").activeSelf);
        }
    }

    [Fact]
    public void TheShowModesChangeTheViewAndTheMouseTurnsAndZoomsIt()
    {
        using (var app = new App())
        {
            Media.Put(CCGlobal.MEDIA_DIR, "a.jpg", Media.Jpeg(64, 32));
            OpenLocal(app, 0);
            Assert.True(app.RunUntil(() => Shown != null));
            var options = Scene.Get<Dropdown>(V + "UI/ShowMode").options.Select(o => o.text);
            // VR is not offered in the viewer's dropdown.
            Assert.DoesNotContain(((int)ThreeDView.ShowModeType.SMT_VR).ToString(), options);

            ShowMode(ThreeDView.ShowModeType.SMT_SPHERE_OUT);
            Assert.Equal(ThreeDView.ShowModeType.SMT_SPHERE_OUT, ThreeD.mShowModeType);
            Assert.True(Scene.Find("ThreeDView/SphereOut").activeSelf);
            Assert.False(Scene.Find("ThreeDView/Fisheye").activeSelf);
            // Setting index 0 must leave both the mode and the caption at sphere-out.
            App.Do("set " + V + "UI/ShowMode 0");
            Assert.Equal(ThreeDView.ShowModeType.SMT_SPHERE_OUT, ThreeD.mShowModeType);
            Assert.Equal("4", Scene.Get<Dropdown>(V + "UI/ShowMode").captionText.text);

            var sphere = Scene.Find("ThreeDView/SphereOut").transform;
            Quaternion before = sphere.localRotation;
            // Dragging from 400,300 to 460,330 must turn the sphere and, unlike a tap, keep the
            // overlay visible. One scroll step down must then give a field of view of 90 degrees.
            App.Do("mouse 400 300 down");
            app.Step();
            App.Do("mouse 460 330 move");
            app.Step(3);
            App.Do("mouse 460 330 up");
            app.Step();
            Assert.NotEqual(before, sphere.localRotation);
            Assert.True(Scene.Find(V + "UI").activeSelf);
            App.Do("scroll -1");
            app.Step(3);
            Assert.Equal(90f, Camera.main.fieldOfView, 1);

            // CamDir snaps the sphere to its flip rotation and hides Gravity. In sphere-in mode,
            // Save is hidden and Gravity swaps the normal camera for the VR camera.
            App.Do("set " + V + "UI/CamDir 1");
            Assert.Equal(sphere.GetComponent<ShowMode>().mFlipOrgQuaternion, sphere.localRotation);
            Assert.False(Scene.Find(V + "UI/Gravity").activeSelf);
            ShowMode(ThreeDView.ShowModeType.SMT_SPHERE_IN);
            Assert.False(Scene.Find(V + "UI/Save").activeSelf);
            App.Do("set " + V + "UI/Gravity 1");
            Assert.True(Scene.Find("ThreeDView/VRCamera").activeSelf);
            Assert.False(Scene.Find("ThreeDView/NormalCamera").activeSelf);
        }
    }

    [Fact]
    public void SavingAnExpandedPhotoWritesAJpegOfTheTextureWidthWithGPanoInTheOneEyePanoMode()
    {
        using (var app = new App())
        {
            Media.Put(CCGlobal.MEDIA_DIR, "A.jpg", Media.Jpeg(64, 32));
            OpenLocal(app, 0);
            Assert.True(app.RunUntil(() => Shown != null && Shown.width == 64));
            string dir = Path.Combine(App.DataDir, "saved");
            Directory.CreateDirectory(dir);
            App.SetCameraEnv("X1_SELECT_DIR", dir);

            ShowMode(ThreeDView.ShowModeType.SMT_SPHERE_OUT);
            App.Do(V + "UI/Save click");
            // The file name is the source name in lower case plus the mode's number, so sphere-out
            // gives a_4.jpg and the one-eye pano gives a_9.jpg.
            string plain = Path.Combine(dir, "a_4.jpg"), pano = Path.Combine(dir, "a_9.jpg");
            Assert.True(app.RunUntil(() => App.Toast() == "Saved to " + plain));
            var t = new Texture2D(2, 2);
            Assert.True(t.LoadImage(File.ReadAllBytes(plain)));
            // The sphere-out save is 64 by 64 with no panorama metadata. The pano save keeps the
            // texture's 64 by 32 size and carries an XMP packet with the GPano full width and
            // height.
            Assert.Equal(64, t.width);
            Assert.Equal(64, t.height);
            Assert.DoesNotContain("GPano", Encoding.ASCII.GetString(File.ReadAllBytes(plain)));

            ShowMode(ThreeDView.ShowModeType.SMT_ONE_EYE_PANO);
            App.Do(V + "UI/Save click");
            Assert.True(app.RunUntil(() => App.Toast() == "Saved to " + pano));
            byte[] bytes = File.ReadAllBytes(pano);
            Assert.True(t.LoadImage(bytes));
            Assert.Equal(64, t.width);
            Assert.Equal(32, t.height);
            string text = Encoding.ASCII.GetString(bytes);
            Assert.Contains("http://ns.adobe.com/xap/1.0/", text);
            Assert.Contains("<GPano:FullPanoWidthPixels>64</GPano:FullPanoWidthPixels>", text);
            Assert.Contains("<GPano:FullPanoHeightPixels>32</GPano:FullPanoHeightPixels>", text);
            Assert.Null(App.Dialog());
        }
    }

    [Fact]
    public void SavingAnExpandedVideoRecordsItsFramesWhileItPlaysToTheEnd()
    {
        using (var app = new App())
        {
            Media.Put(CCGlobal.MEDIA_DIR, "V.mp4", Media.Mp4(64, 32, 1000, 30));
            OpenLocal(app, 0);
            Assert.True(app.RunUntil(() => Scene.Get<Text>(V + "VideoView/EndTime").text == "00:01"));
            string dir = Path.Combine(App.DataDir, "saved");
            Directory.CreateDirectory(dir);
            App.SetCameraEnv("X1_SELECT_DIR", dir);
            ShowMode(ThreeDView.ShowModeType.SMT_SPHERE_OUT);

            App.Do(V + "UI/Save click");
            // RunUntil gets 10 as its second argument here, because the save plays the clip
            // through before the completion toast appears.
            Assert.True(app.RunUntil(() => App.Toast() == "转码完成", 10));
            long length = new FileInfo(Path.Combine(dir, "v_4.mp4")).Length;
            // The size must be a whole number of 64×64×3-byte frames, 12288 bytes each, with at
            // least two frames, so 24576 bytes is the smallest size accepted.
            Assert.True(length >= 2 * 64 * 64 * 3 && length % (64 * 64 * 3) == 0, "recorded " + length);
            app.Step();
            // After the save, the progress slider is back at 0 and no dialog is open.
            Assert.Equal(0f, Scene.Get<Slider>(V + "VideoView/Progress").value);
            Assert.Null(App.Dialog());
        }
    }

    [Fact]
    public void TheInfoViewShowsTheAppAndFirmwareVersions()
    {
        using (var app = new App())
        {
            app.Connect();
            App.Do("Canvas/MainView/PreviewView/Portrait/Info click");
            Assert.True(Scene.Find("Canvas/InfoView").activeSelf);
            Assert.False(Scene.Find("Canvas/MainView").activeSelf);
            // The app version label is Application.version prefixed with V.
            Assert.Equal("V" + Application.version, Scene.Get<Text>("Canvas/InfoView/AppVersion").text);
            Assert.Equal("X1-DV V1.0.3", Scene.Get<Text>("Canvas/InfoView/DeviceVersion").text);
            App.Do("Canvas/InfoView/Back click");
            Assert.False(Scene.Find("Canvas/InfoView").activeSelf);
            Assert.True(Scene.Find("Canvas/MainView").activeSelf);
        }
    }
}
