// The start (Unity's part): the app's scene, built in code as Unity would load it: every object, component, field and
// editor-wired listener that the scripts reach. Missing art (sprites, textures, materials) is a blank placeholder.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene graph in code under Roots and lets Commands address any object by a slash
/// path. Find turns a path into an object and PathOf turns an object back into a path. Every object
/// comes from the helpers at the end: each one makes the object inactive, parents it and then
/// applies its own active flag.
/// </summary>
public static class Scene
{
    /// <summary>The scene's root objects in order: Canvas, ThreeDView, and the inactive holder of the prefabs.</summary>
    public static readonly List<GameObject> Roots = new List<GameObject>();

    /// <summary>
    /// One 4x4 sprite shared by every Image, button sprite state and sprite field that Build fills;
    /// each Build makes a new one.
    /// </summary>
    static Sprite sBlank;
    /// <summary>
    /// Read by GravityToggle and CamDirToggle while the canvas views are built, so it must be set
    /// before any of them runs.
    /// </summary>
    static ThreeDView sThreeD;

    /// <summary>Builds the scene under inactive roots, sets every field, then activates the Canvas (UIController's
    /// Awake first, then the services, then the views). Returns the Canvas. Call EngineHost.Reset() before a rebuild.</summary>
    public static GameObject Build()
    {
        // Without this a rebuild would append new roots after the old ones, and Find, which takes
        // the first root with a matching name, could resolve paths to the old scene.
        Roots.Clear();
        sBlank = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        // The canvas stays inactive until every field below is set, so no script on it wakes with
        // unset references.
        var canvas = Root("Canvas");
        // Built before any canvas view because the gravity and camera-direction toggles in those
        // views add listeners on sThreeD.
        sThreeD = BuildThreeDView(Root("ThreeDView"));
        // This root is never activated in Build, so the templates under it stay inactive even
        // though their own active flags are true.
        var prefabs = Root("Prefabs").transform; // not in the scene: assets that the scripts instantiate

        var ui = canvas.AddComponent<UIController>();
        ui.mCanvasScaler = canvas.AddComponent<CanvasScaler>();
        ui.mThreeDView = sThreeD;
        // The services object is active itself but sits under the inactive canvas, so its
        // components wake only when the canvas is activated.
        var services = Obj(canvas.transform, "Services");
        services.AddComponent<UNService>();
        services.AddComponent<UNTool>();
        services.AddComponent<UNDLTool>();
        services.AddComponent<PiMessage>();

        // Only this view and the two dialogs below are created active; the other views start
        // hidden.
        ui.mWifiConnectView = BuildConnectView(Obj(canvas.transform, "ConnectView"));
        ui.mWifiSelectView = Obj(canvas.transform, "SelectView", false).AddComponent<WifiSelectView>();
        ui.mWiFiSettingView = BuildWiFiSettingView(Obj(canvas.transform, "WiFiSettingView", false));
        // The main view's object is created here to keep its place among the canvas children,
        // which fixes its "#N" index. It is filled in later, once the dialogs it references exist.
        var main = Obj(canvas.transform, "MainView", false);
        ui.mShowPhotosView = BuildShowPhotosView(Obj(canvas.transform, "ShowPhotosView", false));
        ui.mInfoView = BuildInfoView(Obj(canvas.transform, "InfoView", false));
        // These two dialogs are not UIController fields; they reach their users only through the
        // BuildMainView call and its callees.
        var fileOpt = BuildFileOptDialog(Obj(canvas.transform, "FileOptDialog", false));
        ui.mEditorDialog = BuildEditorDialog(Obj(canvas.transform, "EditorDialog", false));
        var settingDialog = BuildSettingDialog(Obj(canvas.transform, "SettingDialog", false), prefabs);
        ui.mMidDialog = BuildMidDialog(Obj(canvas.transform, "MidDialog"));
        BuildToast(Obj(canvas.transform, "Toast"));
        ui.mMainView = BuildMainView(main, fileOpt, settingDialog, prefabs);

        // Activating the root wakes every active object below it, and by this point all fields
        // those scripts read are set.
        canvas.SetActive(true);
        // The mid dialog is saved active: its Awake (button labels from its buttons' Texts, which it finds only while
        // they are active) runs at load; then it is hidden until a script shows it.
        ui.mMidDialog.gameObject.SetActive(false);
        return canvas;
    }

    // ---------------------------------------------------------------- finding objects

    /// <summary>The object at PATH ("Canvas/MainView/GalleryView", a segment "#N" is child N), inactive ones too; null if none.</summary>
    public static GameObject Find(string path)
    {
        // A null or empty path yields null rather than a root.
        if (string.IsNullOrEmpty(path)) return null;
        // Null means the next segment is matched against Roots instead of a child list.
        GameObject cur = null;
        foreach (var seg in path.Split('/'))
        {
            // Empty segments are skipped, so "/Canvas//MainView" resolves the same as
            // "Canvas/MainView".
            if (seg.Length == 0) continue;
            // At root level destroyed roots are filtered out first, so a "#N" segment there counts
            // only live roots.
            var list = cur == null ? Roots.Where(g => g).ToList()
                : Enumerable.Range(0, cur.transform.childCount).Select(i => cur.transform.GetChild(i).gameObject).ToList();
            // "#2" under Canvas picks its third child, and an index out of range yields null. A
            // segment such as "#x" that does not parse as a number is matched as a plain name
            // instead.
            if (seg[0] == '#' && int.TryParse(seg.Substring(1), out int n)) cur = n >= 0 && n < list.Count ? list[n] : null;
            else cur = list.FirstOrDefault(g => g.name == seg);
            // Any unresolved segment ends the walk at once, so a bad prefix never falls through to
            // a later match.
            if (cur == null) return null;
        }
        return cur;
    }

    /// <summary>The path that Find resolves to this object (a name that an earlier sibling also has becomes "#N").</summary>
    public static string PathOf(Transform t)
    {
        var parts = new List<string>();
        for (; t != null; t = t.parent)
        {
            // At root level the siblings are all of Roots, unfiltered, while Find filters
            // destroyed roots. A parentless object that is not in Roots gets index -1 here.
            var siblings = t.parent == null ? Roots.Select(g => g.transform).ToList()
                : Enumerable.Range(0, t.parent.childCount).Select(i => t.parent.GetChild(i)).ToList();
            int index = siblings.IndexOf(t);
            // Find by name returns the first sibling with that name, so only a later duplicate
            // needs an index. With two children named "Text" at indices 1 and 3, the first stays
            // "Text" and the second becomes "#3".
            bool first = siblings.FindIndex(s => s.name == t.name) == index;
            // An object that is not among its siblings, such as a parentless object outside Roots,
            // keeps its bare name.
            parts.Insert(0, first || index < 0 ? t.name : "#" + index);
        }
        return string.Join("/", parts);
    }

    /// <summary>The component T on the object at PATH (null if either is missing).</summary>
    public static T Get<T>(string path) where T : Component
    {
        var g = Find(path);
        // Unity's bool conversion treats a destroyed object as missing, just like null.
        return g ? g.GetComponent<T>() : null;
    }

    // ---------------------------------------------------------------- the views

    static WifiConnectView BuildConnectView(GameObject g)
    {
        var v = g.AddComponent<WifiConnectView>();
        v.mTipsText = Label(g.transform, "Tips");
        // The button must be created with a label, because LabelOf looks up the "Text" child that
        // only Btn's label flag adds.
        v.mConnectText = LabelOf(Btn(g.transform, "Connect", v.OnClickConnect, true));
        v.mOfflineText = LabelOf(Btn(g.transform, "Offline", v.OnClickOffline, true));
        return v;
    }

    static WiFiSettingView BuildWiFiSettingView(GameObject g)
    {
        var v = g.AddComponent<WiFiSettingView>();
        v.mTitle = Label(g.transform, "Title");
        v.mSsidInput = Field(g.transform, "Ssid");
        v.mOldPwdInput = Field(g.transform, "OldPwd");
        v.mNewPwdInput = Field(g.transform, "NewPwd");
        Btn(g.transform, "OK", v.OnClickOK);
        Btn(g.transform, "Back", v.OnClickBack);
        return v;
    }

    static MainView BuildMainView(GameObject g, FileOptSelectDialog fileOpt, PortraitSettingDialog settingDialog, Transform prefabs)
    {
        var v = g.AddComponent<MainView>();
        // The preview view is the only active tab, which matches the preview toggle being turned
        // on below.
        v.mPreviewView = BuildPreviewView(Obj(g.transform, "PreviewView"));
        v.mGalleryView = BuildGalleryView(Obj(g.transform, "GalleryView", false), fileOpt, prefabs);
        v.mSettingView = BuildSettingView(Obj(g.transform, "SettingView", false), settingDialog, prefabs);

        v.mSwitchBar = Obj(g.transform, "SwitchBar");
        var bar = v.mSwitchBar.AddComponent<SwitchBar>();
        // The switch-bar toggles share no ToggleGroup, so turning one on does not turn the others
        // off by itself.
        v.mPreviewToggle = Tog(v.mSwitchBar.transform, "Preview", null, true);
        v.mGalleryToggle = Tog(v.mSwitchBar.transform, "Gallery", null, true);
        v.mSettingToggle = Tog(v.mSwitchBar.transform, "Setting", null, true);
        // This is set before any ClickTrigger is added, and script changes to isOn call no click
        // handler anyway.
        v.mPreviewToggle.isOn = true;
        bar.mPreviewText = LabelOf(v.mPreviewToggle);
        bar.mGalleryText = LabelOf(v.mGalleryToggle);
        bar.mSettingText = LabelOf(v.mSettingToggle);
        // Tab handlers run only when a user click turns a toggle on, because OnClick's onOff flag
        // defaults to false.
        OnClick(v.mPreviewToggle, v, nameof(MainView.OpenPreviewView));
        OnClick(v.mGalleryToggle, v, nameof(MainView.OpenGalleryView));
        OnClick(v.mSettingToggle, v, nameof(MainView.OpenSettingView));
        return v;
    }

    static PreviewView BuildPreviewView(GameObject g)
    {
        var v = g.AddComponent<PreviewView>();
        var t = g.transform;

        // portrait layout (the PC build's only one)
        var portrait = Obj(t, "Portrait");
        var pp = portrait.AddComponent<PortraitPanel>();
        v.mPortraitObj = portrait;
        var previewRoot = Obj(portrait.transform, "PreviewRoot").transform;
        var preview = Obj(previewRoot, "Preview").transform;
        v.mPreviewTrans = preview;
        v.mWaitingObj = Img(preview, "Waiting").gameObject;
        // The counter starts empty and hidden; the recording-time label below starts at "00:00"
        // under its hidden background.
        v.tv_counter = Label(preview, "Counter", "", false);
        v.video_record_counter_tips_bg = Img(preview, "RecordTime", false).gameObject;
        v.tv_video_counter = Label(v.video_record_counter_tips_bg.transform, "Text", "00:00");
        v.video_por_middle_tips = Label(portrait.transform, "Tips");
        // ModeToggles is shared by both layouts, so the portrait and landscape panels get the same
        // set of mode toggles and child indices.
        pp.mToggleGroup = ModeToggles(portrait.transform, pp);
        pp.mGravityToggle = GravityToggle(portrait.transform);
        pp.mCamDevDirToggle = CamDirToggle(portrait.transform);
        Btn(portrait.transform, "Info", pp.OnClickInfoButton);
        var modeRoot = Obj(portrait.transform, "ModeRoot").transform;
        var modeState = Obj(modeRoot, "ModeState");
        v.mModeStatePanelCanvasGroup = modeState.AddComponent<CanvasGroup>();
        // Only the record page starts active; the capture and slow pages start hidden.
        v.por_one = BuildRecordOptions(Obj(modeState.transform, "RecordOptions"));
        v.por_two = BuildCaptureOptions(Obj(modeState.transform, "CaptureOptions", false));
        v.por_three = BuildSlowOptions(Obj(modeState.transform, "SlowOptions", false));
        v.mSwitchPoint = Obj(modeState.transform, "SwitchPoint");
        // Three point toggles with no group; only the first starts on, and none has a click
        // handler.
        for (int i = 0; i < 3; i++) Tog(v.mSwitchPoint.transform, "Point" + i).isOn = i == 0;
        // The portrait and landscape Record, Capture and Slow buttons call the same handlers and
        // are paired in arrays at the end of this method.
        var record = Btn(portrait.transform, "Record", v.OnClickVideoPorRecord);
        var capture = Btn(portrait.transform, "Capture", v.OnClickVideoPorCapture);
        var slow = Btn(portrait.transform, "Slow", v.OnClickVideoPorSlowgraphy);

        // landscape layout (built as the scene has it; OnWindowsSizeChanged keeps it hidden on the PC)
        var landscape = Obj(t, "Landscape", false);
        var lp = landscape.AddComponent<LandscapePanel>();
        // The landscape object carries an Animation component.
        landscape.AddComponent<Animation>();
        v.mLandscapeObj = landscape;
        v.mLandscapePanel = lp;
        var lPreviewRoot = Obj(landscape.transform, "PreviewRoot").transform;
        var buttons = Obj(landscape.transform, "Buttons"); // LandscapePanel.OnEnable hides it (its Awake reads Back/Text first)
        lp.mButtonPanelObj = buttons;
        var lb = buttons.transform;
        var lRecord = Btn(lb, "Record", v.OnClickVideoPorRecord);
        var lCapture = Btn(lb, "Capture", v.OnClickVideoPorCapture);
        var lSlow = Btn(lb, "Slow", v.OnClickVideoPorSlowgraphy);
        Btn(lb, "Options", v.OnClickVideoLanOptSettingButton);
        Btn(lb, "Info", lp.OnClickInfoButton);
        // The back button is the only landscape button with a label, and its object is handed to
        // the panel.
        lp.mBackButtonObj = Btn(lb, "Back", lp.OnClickBack, true).gameObject;
        lp.mToggleGroup = ModeToggles(lb, lp);
        lp.mGravityToggle = GravityToggle(lb);
        lp.mCamDevDirToggle = CamDirToggle(lb);
        var switches = Obj(lb, "Switch").transform;
        var group = switches.gameObject.AddComponent<ToggleGroup>();
        // Array order Record, Capture, Slow matches por_one, por_two and por_three, which the
        // listeners below pair by index.
        lp.mSwitchToggles = new[] { Tog(switches, "Record", group, true), Tog(switches, "Capture", group, true), Tog(switches, "Slow", group, true) };
        // each switch shows its options page (whose OnEnable tells the PreviewView)
        lp.mSwitchToggles[0].onValueChanged.AddPersistentListener(v.por_one.gameObject.SetActive);
        // The toggle's bool goes straight to SetActive, so a switch turned off hides its page.
        // Inside the group, turning one switch on turns the previous one off and hides its page.
        lp.mSwitchToggles[1].onValueChanged.AddPersistentListener(v.por_two.gameObject.SetActive);
        lp.mSwitchToggles[2].onValueChanged.AddPersistentListener(v.por_three.gameObject.SetActive);
        var state = Obj(landscape.transform, "State");
        lp.mStatePanelObj = state;
        var lModeRoot = Obj(state.transform, "ModeRoot").transform;
        var recordModes = Obj(state.transform, "RecordModes").transform;
        var captureModes = Obj(state.transform, "CaptureModes").transform;
        // Three labels per row, Mode0 to Mode2, kept as arrays in child order.
        v.mRecordModeText = Enumerable.Range(0, 3).Select(i => Label(recordModes, "Mode" + i)).ToArray();
        v.mCaptureModeText = Enumerable.Range(0, 3).Select(i => Label(captureModes, "Mode" + i)).ToArray();

        // Every two-element array here holds the portrait entry at index 0 and the landscape entry
        // at index 1.
        v.mPreviewRootTrans = new[] { previewRoot, lPreviewRoot };
        v.mModeStatePanelRoot = new[] { modeRoot, lModeRoot };
        v.btnPorRecord = new[] { record, lRecord };
        v.btnPorCapture = new[] { capture, lCapture };
        v.btnPorSlowGraphy = new[] { slow, lSlow };
        return v;
    }

    static OptRecordFragment BuildRecordOptions(GameObject g)
    {
        var f = g.AddComponent<OptRecordFragment>();
        // All three record toggles share one group, so turning one on turns the others off.
        var group = g.AddComponent<ToggleGroup>();
        f.mToggleNormal = Tog(g.transform, "Normal", group);
        f.mToggleLoop = Tog(g.transform, "Loop", group);
        f.mToggleSlow = Tog(g.transform, "Slow", group);
        // This is set before the handlers are wired, and script changes call none of them anyway.
        f.mToggleNormal.isOn = true;
        OnClick(f.mToggleNormal, f, nameof(OptRecordFragment.OnClickToggleNormal));
        OnClick(f.mToggleLoop, f, nameof(OptRecordFragment.OnClickToggleLoop));
        OnClick(f.mToggleSlow, f, nameof(OptRecordFragment.OnClickToggleSlow));
        // With max 6, Sld sets wholeNumbers, so the slider takes the steps 0 to 6.
        // OnStopTrackingTouch is called on every value change, including script changes.
        f.mSliderRecode = Sld(g.transform, "Slider", 6, f.OnStopTrackingTouch);
        f.mImageSliderBack = Img(f.mSliderRecode.transform, "Back");
        // All four sprite fields share the one blank sprite.
        f.drawable_duration = f.drawable_duration_lan = f.drawable_delay_tm = f.drawable_delay_tm_lan = sBlank;
        return f;
    }

    static OptCaptureFragment BuildCaptureOptions(GameObject g)
    {
        var f = g.AddComponent<OptCaptureFragment>();
        var group = g.AddComponent<ToggleGroup>();
        f.mToggleNormal = Tog(g.transform, "Normal", group);
        f.mToggleTiming = Tog(g.transform, "Timing", group);
        f.mToggleLapse = Tog(g.transform, "Lapse", group);
        f.mToggleAuto = Tog(g.transform, "Auto", group);
        f.mToggleNormal.isOn = true;
        OnClick(f.mToggleNormal, f, nameof(OptCaptureFragment.OnClickToggleNormal));
        OnClick(f.mToggleTiming, f, nameof(OptCaptureFragment.OnClickToggleTiming));
        OnClick(f.mToggleLapse, f, nameof(OptCaptureFragment.OnClickToggleLapse));
        OnClick(f.mToggleAuto, f, nameof(OptCaptureFragment.OnClickToggleAuto));
        // Max 5 with whole numbers gives the steps 0 to 5.
        f.mSlider = Sld(g.transform, "Slider", 5, f.OnStopTrackingTouch);
        f.mImageSliderBack = Img(f.mSlider.transform, "Back");
        f.drawable_auto = f.drawable_auto_lan = f.drawable_timing = f.drawable_timing_lan = f.drawable_lapse = f.drawable_lapse_lan = sBlank;
        return f;
    }

    static OptSlowRecordFragment BuildSlowOptions(GameObject g)
    {
        var f = g.AddComponent<OptSlowRecordFragment>();
        // A single toggle with no group that starts on.
        var t1080 = Tog(g.transform, "1080");
        t1080.isOn = true;
        // With onOff true the handler runs on user clicks in both directions, not only when the
        // toggle turns on.
        OnClick(t1080, f, nameof(OptSlowRecordFragment.OnClickToggle1080), true);
        return f;
    }

    // One toggle per show mode 1..9 (child index = mode - 1); a user's click that turns it on calls the panel's
    // OnShowModeChange(mode) (the panels' own SetToggleOn changes call nothing).
    static ToggleGroup ModeToggles(Transform parent, MonoBehaviour panel)
    {
        // The group is added before the toggles, so each toggle joins it as it is created.
        var g = Obj(parent, "Modes");
        var group = g.AddComponent<ToggleGroup>();
        // Each toggle is named by ModeName, and the mode is passed as a boxed int. ClickTrigger
        // therefore looks up an OnShowModeChange overload whose single parameter is Int32.
        for (var m = ThreeDView.ShowModeType.SMT_FISHEYE; m < ThreeDView.ShowModeType.SMT_MAX; m++)
            OnClick(Tog(g.transform, ModeName(m), group), panel, "OnShowModeChange", false, (int)m);
        return group;
    }

    static Toggle GravityToggle(Transform parent)
    {
        var t = Tog(parent, "Gravity");
        // Unlike OnClick, this listener sits on onValueChanged, so ThreeDView is called on every
        // change, including ones the scripts make.
        t.onValueChanged.AddPersistentListener(sThreeD.OnClickGravityToggle);
        return t;
    }

    static Toggle CamDirToggle(Transform parent)
    {
        var t = Tog(parent, "CamDir");
        t.onValueChanged.AddPersistentListener(sThreeD.OnClickCamDevDirToggle);
        return t;
    }

    static GalleryView BuildGalleryView(GameObject g, FileOptSelectDialog fileOpt, Transform prefabs)
    {
        var v = g.AddComponent<GalleryView>();
        var top = Obj(g.transform, "Top").transform;
        // Only the Local toggle has a label, which LabelOf reads just below; Camera and Edit get
        // none.
        v.mPhoneToggle = Tog(top, "Local", null, true);
        v.mDVToggle = Tog(top, "Camera");
        v.btnTopRight = Tog(top, "Edit");
        v.mLocalToggleText = LabelOf(v.mPhoneToggle);
        OnClick(v.mPhoneToggle, v, nameof(GalleryView.OpenPhoneView));
        OnClick(v.mDVToggle, v, nameof(GalleryView.OpenDVView));
        OnClick(v.btnTopRight, v, nameof(GalleryView.OnClickFileTopRightButton));

        // Fragment creates the page inactive and fills its empty view, capacity panel and rows
        // before this line.
        var local = Fragment<FileLocalFragment>(g.transform, "Local");
        // The capacity text's parent is the "Capacity" object that Fragment created.
        local.mCapacityPanelObj = local.mCapacityText.transform.parent.gameObject;
        var dir = Obj(local.transform, "DirBrowser");
        local.mDirBrowserPanelObj = dir;
        local.mDirPathInput = Field(dir.transform, "Path");
        // This handler runs on every text change, including script assignments and Commands' "set"
        // on this field.
        local.mDirPathInput.onValueChanged.AddPersistentListener(local.OnDirPathInputValueChanged);
        Btn(dir.transform, "Browse", local.OpenSelectDirectoryDialog);
        // The "Text" label that Fragment added under the empty view.
        local.mEmptyText = LabelOf(local.cdr_empty_view.transform);
        v.one = local;

        var dev = Fragment<FileDevFragment>(g.transform, "Camera");
        dev.mEmptyText = LabelOf(dev.cdr_empty_view.transform);
        v.two = dev;

        v.mFileOptSelectDialog = fileOpt;
        // The default icon is a plain 4x4 texture.
        v.default_icon = new Texture2D(4, 4);
        // The row template is built like a list row at position 0; it is active itself but sits
        // under the inactive prefabs root.
        v.mFileItemPrefab = Row(prefabs, "FileItem", 0).gameObject;
        v.mGroupItemPrefab = Obj(prefabs, "GroupItem");
        // The group template carries only a title label.
        Label(v.mGroupItemPrefab.transform, "Title");
        return v;
    }

    // A file list: empty view, capacity, and the rows that FileItemMover moves (8 on the screen at a time).
    static T Fragment<T>(Transform parent, string name) where T : FileFragmentBase
    {
        // Both file pages start hidden.
        var g = Obj(parent, name, false);
        var f = g.AddComponent<T>();
        f.cdr_empty_view = Obj(g.transform, "Empty");
        Label(f.cdr_empty_view.transform, "Text");
        var capacity = Obj(g.transform, "Capacity").transform;
        f.mCapacityText = Label(capacity, "Text");
        // With max 1 the progress slider is continuous from 0 to 1.
        f.local_size_progress = Sld(capacity, "Progress", 1, null);
        var list = Obj(g.transform, "List");
        f.mFileItemMover = list.AddComponent<FileItemMover>();
        var rows = Obj(list.transform, "Rows");
        f.mFileItemMover.mAdapterTrans = rows.AddComponent<RectTransform>(); // a plain GameObject has a Transform
        // Eight rows take positions 0 to 7. Commands.Clipped hides rows whose position times 120
        // reaches the content height; with a height of 360, rows 0 to 2 show and row 3 (360) does
        // not.
        for (int i = 0; i < 8; i++) Row(rows.transform, "Row" + i, i);
        return f;
    }

    static FileItem Row(Transform parent, string name, int position)
    {
        var g = Obj(parent, name);
        var item = g.AddComponent<FileItem>();
        // The position set here is what Clipped multiplies by 120.
        item.SetPosition(position);
        g.AddComponent<Image>();
        // The whole row is a button that calls OnClickItem.
        g.AddComponent<Button>().onClick.AddPersistentListener(item.OnClickItem);
        item.mImage = Obj(g.transform, "Image").AddComponent<RawImage>();
        item.mTitle = Label(g.transform, "Title");
        item.mDesc = Label(g.transform, "Desc");
        item.mVideoTag = Img(g.transform, "Video", false).gameObject;
        item.mDownloadImage = Img(g.transform, "Downloaded", false).gameObject;
        // The select toggle starts hidden, has no label and no group.
        item.mSelectToggle = Tog(g.transform, "Select", null, false, false);
        // No Arg is given, so ClickTrigger looks for a parameterless OnClickItem. With onOff true
        // it runs on both checking and unchecking.
        OnClick(item.mSelectToggle, item, nameof(FileItem.OnClickItem), true);
        return item;
    }

    static SettingView BuildSettingView(GameObject g, PortraitSettingDialog dialog, Transform prefabs)
    {
        var v = g.AddComponent<SettingView>();
        v.mTitle = Label(g.transform, "Title");
        v.mListRoot = Obj(g.transform, "List").transform;
        v.porSetDialog = dialog;
        // Four group icons, all the blank sprite.
        v.arrayGroupIcons = new[] { sBlank, sBlank, sBlank, sBlank };
        // The kind numbers are the ones SettingItemPrefab tests: 0 title row, 1 button row, 2
        // switch row.
        v.mStaticPrefab = SettingItemPrefab(prefabs, "SettingGroup", 0);
        v.mButtonPrefab = SettingItemPrefab(prefabs, "SettingButton", 1);
        v.mTogglePrefab = SettingItemPrefab(prefabs, "SettingToggle", 2);
        return v;
    }

    // kind 0: a group's title row, 1: a row that is a button, 2: a row with a switch.
    static GameObject SettingItemPrefab(Transform prefabs, string name, int kind)
    {
        var g = Obj(prefabs, name);
        var item = g.AddComponent<SettingItem>();
        item.mIcon = Img(g.transform, "Icon");
        item.mTitle = Label(g.transform, "Title");
        // The description and arrow start hidden; the icon and title start shown.
        item.mDesc = Label(g.transform, "Desc", "", false);
        item.mArrow = Img(g.transform, "Arrow", false);
        // A button row makes the whole row clickable through an Image and a Button on the row's
        // own object.
        if (kind == 1)
        {
            g.AddComponent<Image>();
            item.mButton = g.AddComponent<Button>();
            item.mButton.onClick.AddPersistentListener(item.OnClickButton);
        }
        // A switch row's listener is on onValueChanged, so script changes reach OnToggleChange as
        // well.
        if (kind == 2)
        {
            item.mToggle = Tog(g.transform, "Toggle");
            item.mToggle.onValueChanged.AddPersistentListener(item.OnToggleChange);
        }
        return g;
    }

    static ShowPhotosView BuildShowPhotosView(GameObject g)
    {
        var v = g.AddComponent<ShowPhotosView>();
        g.AddComponent<Animation>();
        // Both player controller components sit on the view's own object.
        g.AddComponent<IjkMediaPlayerCtrl>();
        g.AddComponent<MediaPlayerCtrl>();

        // The image panel and the video panel both start hidden.
        var image = Obj(g.transform, "ImageView", false);
        v.mImageView = image.AddComponent<ImageView>();
        v.mImageView.mWaitingObj = Img(image.transform, "Waiting").gameObject;
        v.mImageView.mWaitingText = Label(v.mImageView.mWaitingObj.transform, "Text");
        Btn(image.transform, "Prev", v.OpenLastPhoto); // the photo panel's buttons: hidden with it for a video
        Btn(image.transform, "Next", v.OpenNextPhoto);

        var video = Obj(g.transform, "VideoView", false);
        var vv = video.AddComponent<VideoView>();
        v.mVideoView = vv;
        // The progress slider runs from 0 to 1 and reports each change to the video view; the
        // buffer slider has no listener.
        vv.mProgress = Sld(video.transform, "Progress", 1, vv.onProgressChanged);
        vv.mBufferProgress = Sld(video.transform, "Buffer", 1, null);
        vv.mCurrentTime = Label(video.transform, "CurrentTime");
        vv.mEndTime = Label(video.transform, "EndTime");
        vv.mPauseButton = Btn(video.transform, "Pause", vv.PauseListener);
        // The pause button and the big play button share one handler.
        vv.mBigPlayButton = Btn(video.transform, "BigPlay", vv.PauseListener);
        vv.mWaitingObj = Img(video.transform, "Waiting").gameObject;
        var info = Obj(video.transform, "HardwareInfo"); // a text that is a button: its Text is on the button's own object
        info.AddComponent<Text>();
        vv.mVideoHardwareInfoBuffon = info.AddComponent<Button>();
        vv.mVideoHardwareInfoBuffon.onClick.AddPersistentListener(v.OnClickVideoHardwareInfoBuffon);
        // The play and pause sprites are the same blank sprite.
        vv.mPlaySprite = vv.mPauseSprite = sBlank;

        var ui = Obj(g.transform, "UI");
        v.mUIObj = ui;
        v.mTitle = Label(ui.transform, "Title");
        v.mIndexText = Label(ui.transform, "Index");
        Btn(ui.transform, "Back", v.OnClickBack);
        var save = Btn(ui.transform, "Save", v.OnClickSaveButton);
        v.mSaveTexButtonObj = save.gameObject;
        v.mSaveButtonImage = save.image;
        v.mShareSptire = sBlank;
        // The options are "0" to "9", so the selected index equals the number shown; the listener
        // receives that index.
        v.mShowModeDropdown = Drop(ui.transform, "ShowMode", Enumerable.Range(0, 10).Select(i => i.ToString()));
        v.mShowModeDropdown.onValueChanged.AddPersistentListener(v.OnShowModeChange);
        v.mGravityToggle = GravityToggle(ui.transform);
        v.mCamDevDirToggle = CamDirToggle(ui.transform);

        // The share dialog starts hidden; its platforms root is only a CanvasGroup.
        var share = Obj(g.transform, "ShareDialog", false);
        var sd = share.AddComponent<ShareDialog>();
        v.mShareDialog = sd;
        sd.mTitleObj = Obj(share.transform, "Title");
        Label(sd.mTitleObj.transform, "Text");
        sd.mButtonDownToPhone = Btn(share.transform, "DownToPhone", sd.OnClicDownToPhone);
        sd.mButtonDownToGallery = Btn(share.transform, "DownToGallery", sd.OnClickDownToGallery);
        sd.mButtonCancel = Btn(share.transform, "Cancel", sd.OnClickCancel, true);
        sd.mPlatformsRootObj = Obj(share.transform, "Platforms").AddComponent<CanvasGroup>();
        return v;
    }

    static InfoView BuildInfoView(GameObject g)
    {
        var v = g.AddComponent<InfoView>();
        v.mTitle = Label(g.transform, "Title");
        // Only labelled buttons can go through LabelOf; the Update button is created with a label
        // for the same reason.
        v.mBackText = LabelOf(Btn(g.transform, "Back", v.OnClickBack, true));
        v.mVersionDescText = Label(g.transform, "AppVersionDesc");
        v.tv_version_apk = Label(g.transform, "AppVersion");
        v.mVersionButtonText = LabelOf(Btn(g.transform, "Update", null, true));
        v.mDeviceDescText = Label(g.transform, "DeviceVersionDesc");
        v.tv_version_firm = Label(g.transform, "DeviceVersion");
        return v;
    }

    static FileOptSelectDialog BuildFileOptDialog(GameObject g)
    {
        var d = g.AddComponent<FileOptSelectDialog>();
        // Delete is the left button. Download and Share below both call OnRightButtonClick, and
        // the dialog keeps both objects.
        d.mDeleteText = LabelOf(Btn(g.transform, "Delete", d.OnLeftButtonClick, true));
        var download = Btn(g.transform, "Download", d.OnRightButtonClick, true);
        d.mDownLoadButton = download.gameObject;
        d.mDownloadText = LabelOf(download);
        var share = Btn(g.transform, "Share", d.OnRightButtonClick, true);
        d.mShareButton = share.gameObject;
        d.mShareText = LabelOf(share);
        Btn(g.transform, "Cancel", d.OnCancelClick);
        d.mVideoHardwareToggle = Tog(g.transform, "VideoHardware");
        // On onValueChanged, so script changes also call the handler.
        d.mVideoHardwareToggle.onValueChanged.AddPersistentListener(d.OnClickVideoHardwareToggle);
        return d;
    }

    static EditorDialog BuildEditorDialog(GameObject g)
    {
        var d = g.AddComponent<EditorDialog>();
        d.mTipsText = Label(g.transform, "Tips");
        d.mChooseText = LabelOf(Btn(g.transform, "Choose", d.OnClickChoose, true));
        d.mOkText = LabelOf(Btn(g.transform, "OK", d.OnClickOK, true));
        d.mCancelText = LabelOf(Btn(g.transform, "Cancel", d.OnClickCancel, true));
        return d;
    }

    static PortraitSettingDialog BuildSettingDialog(GameObject g, Transform prefabs)
    {
        var d = g.AddComponent<PortraitSettingDialog>();
        var items = Obj(g.transform, "Items");
        d.mItemRoot = items.transform;
        d.mToggleGroup = items.AddComponent<ToggleGroup>();
        d.mTitle = Label(Obj(items.transform, "Top").transform, "Title");
        // Close is wired directly, with no label.
        Btn(g.transform, "Close", d.Close);

        var p = Obj(prefabs, "SettingDialogItem");
        var item = p.AddComponent<PortraitSettingItem>();
        // The item's toggle is on the template's own root object, not on a child.
        item.mToggle = p.AddComponent<Toggle>();
        item.mTitle = Label(p.transform, "Title");
        // OnClick defaults to onOff false, so the item's handler runs only when a click turns it
        // on.
        OnClick(item.mToggle, item, nameof(PortraitSettingItem.OnClick));
        d.mItemPrefab = p;
        return d;
    }

    static MidConfirmLoadingDialog BuildMidDialog(GameObject g)
    {
        var d = g.AddComponent<MidConfirmLoadingDialog>();
        d.mTitle = Label(g.transform, "Title");
        d.mAniImage = Img(g.transform, "Loading").gameObject;
        // Both buttons are labelled, and the dialog keeps the buttons themselves, not their
        // labels.
        d.mButton = Btn(g.transform, "OK", d.OnClickOK, true);
        d.mButtonCancel = Btn(g.transform, "Cancel", d.OnClickCancel, true);
        return d;
    }

    static void BuildToast(GameObject g)
    {
        var toast = g.AddComponent<Toast>();
        // The toast's title array holds the hidden top label at index 0 and the shown bottom label
        // at index 1.
        g.AddComponent<Animation>();
        // "TosatTop" shows the top text (portrait), "TosatButtom" the bottom one; the stand-in plays no animation,
        // so the landscape one (the PC's window) is the one shown.
        toast.mTitle = new[] { Label(g.transform, "Top", "", false), Label(g.transform, "Bottom") };
    }

    // ---------------------------------------------------------------- the 3D view

    static string ModeName(ThreeDView.ShowModeType m) => m switch
    {
        ThreeDView.ShowModeType.SMT_FISHEYE => "Fisheye",
        ThreeDView.ShowModeType.SMT_ONED => "OneD",
        ThreeDView.ShowModeType.SMT_TWOD => "TwoD",
        ThreeDView.ShowModeType.SMT_SPHERE_OUT => "SphereOut",
        ThreeDView.ShowModeType.SMT_SPHERE_IN => "SphereIn",
        ThreeDView.ShowModeType.SMT_CYLINDER_OUT => "CylinderOut",
        ThreeDView.ShowModeType.SMT_NORMAL => "Normal",
        ThreeDView.ShowModeType.SMT_VR => "VR",
        _ => "OneEyePano",
    };

    // Children 0..8: one ShowMode per mode from SMT_FISHEYE (ThreeDView takes child mode-1), then the cameras.
    static ThreeDView BuildThreeDView(GameObject g)
    {
        var v = g.AddComponent<ThreeDView>();
        var pano = g.AddComponent<PanoHPlugin>();
        v.mPanoHPlugin = pano;
        var renderers = new List<Renderer>();
        for (var m = ThreeDView.ShowModeType.SMT_FISHEYE; m < ThreeDView.ShowModeType.SMT_MAX; m++)
        {
            // Every mode object starts hidden.
            var mode = Obj(g.transform, ModeName(m), false);
            var s = mode.AddComponent<ShowMode>();
            // flat pictures: the capture (4:3) and record (16:9) meshes that OnPreviewModeChange switches between
            bool flat = m == ThreeDView.ShowModeType.SMT_FISHEYE || m == ThreeDView.ShowModeType.SMT_ONED
                || m == ThreeDView.ShowModeType.SMT_TWOD || m == ThreeDView.ShowModeType.SMT_NORMAL;
            // The flat modes and OneEyePano are orthographic; the other modes use a perspective
            // view.
            s.mIsOrthographic = flat || m == ThreeDView.ShowModeType.SMT_ONE_EYE_PANO;
            // Fisheye is the only orthographic mode that rotates. Because drag is the opposite of
            // rotate, OneD, TwoD, Normal and OneEyePano drag instead.
            s.mCanRotate = !s.mIsOrthographic || m == ThreeDView.ShowModeType.SMT_FISHEYE;
            s.mCanDrag = !s.mCanRotate;
            s.mCanScale = true;
            // Perspective modes get aspect 0 and a scale range of 60 to 100. OneEyePano gets
            // aspect 2, and the flat modes keep their defaults.
            if (!s.mIsOrthographic) { s.mAspectRatio = 0f; s.mMinScaleSize = 60f; s.mMaxScaleSize = 100f; }
            else if (m == ThreeDView.ShowModeType.SMT_ONE_EYE_PANO) s.mAspectRatio = 2f;
            foreach (var mesh in flat ? new[] { "capture", "record" } : new[] { ModeName(m).ToLower() })
                renderers.Add(Obj(mode.transform, mesh, !flat || mesh == "capture").AddComponent<MeshRenderer>());
        }
        // Renderers are listed mode by mode in enum order. Each flat mode adds its capture then
        // its record mesh, and every other mode adds one mesh named after it. Only the capture
        // mesh of a flat mode starts active.
        pano.mRenderers = renderers.ToArray();
        // Shaders are looked up by name.
        pano.mMaterial = new Material(Shader.Find("PanoH/YUV"));
        pano.mMaterialNotCull = new Material(Shader.Find("PanoH/YUVNotCull"));
        pano.mMaterialPhoto = new Material(Shader.Find("Unlit/Texture"));
        pano.mMaterialPhotoNotCull = new Material(Shader.Find("Unlit/TextureNotCull"));

        var cam = Obj(g.transform, "NormalCamera");
        // Both cameras carry the MainCamera tag; only the normal camera starts active, so
        // Camera.main can only find that one.
        cam.tag = "MainCamera";
        v.mNormalCamera = cam.AddComponent<Camera>();
        v.mVRCameraObj = Obj(g.transform, "VRCamera", false);
        v.mVRCameraObj.tag = "MainCamera";
        v.mVRCameraObj.AddComponent<Camera>();
        return v;
    }

    // ---------------------------------------------------------------- one helper per kind of object

    static GameObject Root(string name)
    {
        var g = new GameObject(name);
        // The root starts inactive, and its position in Roots is its "#N" index at root level.
        g.SetActive(false);
        Roots.Add(g);
        return g;
    }

    static GameObject Obj(Transform parent, string name, bool active = true)
    {
        var g = new GameObject(name);
        // The object is deactivated before parenting and only then given its requested flag.
        // Components added later wake only if the object and all its parents end up active.
        g.SetActive(false);
        // worldPositionStays is false, so the object keeps its local transform values under the
        // new parent.
        g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static Text Label(Transform parent, string name, string text = "", bool active = true)
    {
        var t = Obj(parent, name, active).AddComponent<Text>();
        // An empty text is skipped by ScreenText until a script fills it in.
        t.text = text;
        return t;
    }

    /// <summary>
    /// Finds only a direct child named "Text", the one Btn and Tog add when their label flag is
    /// set.
    /// </summary>
    static Text LabelOf(Component c) => c.transform.Find("Text").GetComponent<Text>();

    static Image Img(Transform parent, string name, bool active = true)
    {
        var i = Obj(parent, name, active).AddComponent<Image>();
        i.sprite = sBlank;
        return i;
    }

    static Button Btn(Transform parent, string name, UnityAction click, bool label = false)
    {
        // Buttons are always created active, with an Image carrying the blank sprite.
        var b = Img(parent, name).gameObject.AddComponent<Button>();
        b.spriteState = new SpriteState { pressedSprite = sBlank, disabledSprite = sBlank };
        // A null handler leaves the button with no persistent listener.
        if (click != null) b.onClick.AddPersistentListener(click);
        if (label) Label(b.transform, "Text");
        return b;
    }

    static Toggle Tog(Transform parent, string name, ToggleGroup group = null, bool label = false, bool active = true)
    {
        var t = Obj(parent, name, active).AddComponent<Toggle>();
        // A null group leaves the toggle independent of the others.
        t.group = group;
        if (label) Label(t.transform, "Text");
        return t;
    }

    static Slider Sld(Transform parent, string name, float max, UnityAction<float> changed)
    {
        var s = Obj(parent, name).AddComponent<Slider>();
        s.maxValue = max;
        // Max 1 gives a continuous slider; larger maxima such as 5 or 6 step by whole numbers.
        s.wholeNumbers = max > 1;
        if (changed != null) s.onValueChanged.AddPersistentListener(changed);
        return s;
    }

    static InputField Field(Transform parent, string name) => Obj(parent, name).AddComponent<InputField>();

    static Dropdown Drop(Transform parent, string name, IEnumerable<string> options)
    {
        var d = Obj(parent, name).AddComponent<Dropdown>();
        // The caption label is created before the options are added.
        d.captionText = Label(d.transform, "Label");
        d.AddOptions(options.ToList());
        return d;
    }

    // A click handler wired in the editor (an EventTrigger on the toggle): the user's click calls method on target
    // when it turns the toggle on (or either way, onOff). Changes that the scripts make call nothing.
    static void OnClick(Toggle t, MonoBehaviour target, string method, bool onOff = false, object arg = null)
    {
        // Each call adds another ClickTrigger, and Commands.UserToggle calls every ClickTrigger on
        // the toggle.
        var c = t.gameObject.AddComponent<ClickTrigger>();
        c.Target = target;
        c.Method = method;
        c.OnOff = onOff;
        c.Arg = arg;
    }
}

/// <summary>Stands in for an EventTrigger (PointerClick) wired in the editor: Commands call it when the user clicks the toggle.</summary>
public class ClickTrigger : MonoBehaviour
{
    /// <summary>
    /// The object whose method a click calls.
    /// </summary>
    public MonoBehaviour Target;
    /// <summary>
    /// Looked up by name on Target's runtime type when the click happens.
    /// </summary>
    public string Method;
    /// <summary>
    /// True makes the handler run on both on and off; false runs it only when the toggle turns on.
    /// </summary>
    public bool OnOff;
    public object Arg; // the handler's argument set in the editor, if it has one

    public void Clicked(bool isOn)
    {
        // The overload is chosen by Arg's runtime type, or with no parameters when Arg is null.
        // GetMethod with a type list searches only public methods, and the call passes isOn only
        // to decide whether to run, never to the handler.
        if (isOn || OnOff) Target.GetType().GetMethod(Method, Arg == null ? System.Type.EmptyTypes : new[] { Arg.GetType() })
            .Invoke(Target, Arg == null ? null : new[] { Arg });
    }
}
