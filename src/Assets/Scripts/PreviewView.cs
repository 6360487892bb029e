/*
 * Runs a live camera preview screen for a connected device. It starts and stops the remote video
 * stream with the component's lifecycle and app focus, and reads a native stream-state integer
 * each frame to show or hide a waiting indicator. It also sends commands for recording, photo
 * capture and slow recording. Button handlers gate on the shared static flags, check card
 * capacity, change the setting in CCGlobal.device and send a command. Device replies come back
 * through refreshUI, which updates CCGlobal.device, button sprites, the mode panel lock and the
 * counters. The countdown and the recording clock reschedule themselves with Invoke and stop only
 * through CancelInvoke or a branch that does not reschedule.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PreviewView : MonoBehaviour {

    /// <summary>
    /// Members take the values 0 to 3 in declaration order, and Update casts the raw native integer
    /// straight to this enum, so reordering members changes how that integer is read.
    /// </summary>
    public enum VideoStreamState {
        VSS_STOP,
        VSS_STARTING,
        VSS_STARTED,
        VSS_STOPING
    }

    //-==================================================-
    public GameObject mPortraitObj;
    public GameObject mLandscapeObj;
    public Transform[] mPreviewRootTrans;
    public Transform mPreviewTrans;

    public GameObject mWaitingObj;
    public Text video_por_middle_tips;
    public Text tv_counter;

    /// <summary>
    /// Compared against getRemain() before a photo; the remaining amount must be strictly greater
    /// than this value.
    /// </summary>
    private const int DEV_LIMIT_SIZE = 103;
    /// <summary>
    /// Compared against getRemain() before normal or slow recording, so recording needs more free
    /// space than a photo does.
    /// </summary>
    private const int DEV_RECORD_LIMIT_SIZE = 1024;
    //parent view for button panel
    public Transform[] mModeStatePanelRoot;
    public CanvasGroup mModeStatePanelCanvasGroup;

    //rects for buttons
    public Button[] btnPorCapture, btnPorRecord,  btnPorSlowGraphy;
    //rect for switchpointgroup
    public GameObject mSwitchPoint;

    public GameObject video_record_counter_tips_bg;
    public Text tv_video_counter;

    //=========== end=======================================================
    //instance of Option Record Fragment
    public OptRecordFragment por_one;
    //instance of Option Capture Fragment
    public OptCaptureFragment por_two;
    //instance of Option Slow Record Fragment
    public OptSlowRecordFragment por_three;

    /// <summary>
    /// counter_tm is the value shown on the next countdown tick and counts down from
    /// counter_tm_max; -1 in both means no countdown is set up.
    /// </summary>
    private int counter_tm = -1, counter_tm_max = -1;
    /// <summary>
    /// Static, so it is shared by every instance; true while a timed or repeating photo countdown
    /// is running.
    /// </summary>
    public static bool isCountCapture = false;
    /// <summary>
    /// Tab index set by refreshPagesView: 0 record, 1 capture, 2 slow record, matching the cases in
    /// refreshMiddleTipsView and setPorViewPager.
    /// </summary>
    public int currentIndex;

    //landscape panel
    public LandscapePanel mLandscapePanel;
    //video mode text landscape
    public Text[] mRecordModeText, mCaptureModeText;

    /// <summary>
    /// isTimeCapture marks a countdown from the timing setting and isAutoCapture one from the auto
    /// setting; cancel paths also set isAutoCapture to route refreshTakePhoto into its reset
    /// branch.
    /// </summary>
    public static bool isTimeCapture;
    public static bool isAutoCapture;
    /// <summary>
    /// When true the countdown ends after one shot; when false it reloads and repeats.
    /// </summary>
    private bool isCountOnce = false;

    /// <summary>
    /// Address of a native integer that holds the stream state; it is read with Marshal.ReadInt32
    /// on every frame.
    /// </summary>
    private IntPtr mVideoStreamState;
    /// <summary>
    /// Set when the device reports lost video packets; this class never clears it.
    /// </summary>
    public static bool isLostVideoPackage = false;
    public static bool isCapturenotion = false;

    public static bool isRecording = false;
    public static bool isSlowRecording = false;

    /// <summary>
    /// Start time of the displayed recording clock; moved forward at each segment boundary.
    /// </summary>
    private DateTime video_counter;

    private static MidConfirmLoadingDialog.OK cw;

    private void Awake() {
        // Awake runs before OnEnable and the first Update, so the pointer is set before anything
        // reads it.
        mVideoStreamState = UNJni.UnityGetVideoStreamState();
    }

    //Use this for initialization
    private void Start () {
        // Gives each option fragment a back reference before any refresh reaches it.
        por_one.SetParent(this);
        por_two.SetParent(this);
        por_three.SetParent(this);

        // The localized string is split on ';' and assigned to labels by position; the loop stops
        // at the shorter of the two lists. For example, three parts and two labels set two labels
        // and drop the third part.
        string[] record = StringRes.GetStringByName("opt_record_strings").Split(';');
        for(int i=0,ie=mRecordModeText.Length;i<ie && i < record.Length;i++) {
            mRecordModeText[i].text = record[i];
        }
        string[] capture = StringRes.GetStringByName("opt_capture_strings").Split(';');
        for (int i = 0, ie = mCaptureModeText.Length; i < ie && i < capture.Length; i++) {
            mCaptureModeText[i].text = capture[i];
        }

        // Starts on the record fragment. currentIndex is not changed here.
        setPorViewPager(0);
    }

    //Update is called once per frame
    private void Update () {
        // Only the STARTED and STOP states change the indicator; STARTING and STOPING leave it as
        // it is.
        VideoStreamState s = (VideoStreamState)System.Runtime.InteropServices.Marshal.ReadInt32(mVideoStreamState);
        if(VideoStreamState.VSS_STARTED == s && mWaitingObj.activeSelf) {
            stopVideoAnim();
        }else if(VideoStreamState.VSS_STOP == s && !mWaitingObj.activeSelf) {
            startVideoAnim();
        }
    }

    /// <summary>
    /// mode stays 0, so the portrait object is shown, the landscape object is hidden, and the panel
    /// and preview go under the first root of each array.
    /// </summary>
    public void OnWindowsSizeChanged() {
        int mode = 0;

        mPortraitObj.SetActive(true);
        mLandscapeObj.SetActive(!mPortraitObj.activeSelf);


        // Passing false keeps the local position, rotation and scale relative to the new parent.
        mModeStatePanelCanvasGroup.transform.SetParent(mModeStatePanelRoot[mode], false);
        mPreviewTrans.SetParent(mPreviewRootTrans[mode], false);
    }

    private void OnEnable() {
        // Lets the screen rotate freely while the preview is open.
        Screen.orientation = ScreenOrientation.AutoRotation;
        startVideoStream();

        // The 3D view opens in capture mode only when the capture tab is current.
        UIController.GetInstance().mThreeDView.Open(ThreeDView.ThreeDType.TDT_PREVIEW, currentIndex == 1);
    }

    private void OnDisable() {
        // A destroyed Unity object compares as false, so Close is skipped if the view is already
        // gone during teardown.
        if (UIController.GetInstance().mThreeDView) {
            UIController.GetInstance().mThreeDView.Close();
        }
        stopVideoStream();
    }

    /// <summary>
    /// Only on mobile: losing focus stops the stream and regaining it restarts it. Elsewhere the
    /// stream keeps running.
    /// </summary>
    private void OnApplicationFocus(bool focus) {
        if (Application.isMobilePlatform) {
            if (focus) {
                startVideoStream();
            }
            else {
                stopVideoStream();
            }
        }
    }

    public void refreshUI(IOCtrlReturnMsg rtnMsg) {
        handleRefreshUI(rtnMsg);
    }

    public void refreshPagesView(int index) {
        Debug.Log("refreshPagesView index = " + index);

        // Clears every toggle, then turns on the child at index. An index past the child count
        // makes GetChild throw.
        Toggle[] toggles = mSwitchPoint.GetComponentsInChildren<Toggle>();
        foreach (Toggle tgl in toggles) {
            tgl.isOn = false;
        }
        mSwitchPoint.transform.GetChild(index).GetComponent<Toggle>().isOn = true;

        currentIndex = index;
        refreshMiddleTipsView(index);
    }

    private void handleRefreshUI(IOCtrlReturnMsg rtnMsg) {
        // Handled before the switch and returns early, so a search reply opens the Wi-Fi connect
        // view and nothing else.
        if (Events.VIDEO_SEARCH_DEVICE == (int)rtnMsg.getIOCTRLType()) {
            Debug.Log("search twice more");
            UIController.GetInstance().OpenWifiConnectView();
            return;
        }

        int result = -1;
        switch (rtnMsg.getIOCTRLType()) {
        case IOTYPE.NAT_CMD_RECORD_ON_OFF_RESP:
            //record switch resp

            UNIOCtrlDefs.AW_cdr_cmd_resp aw_rtl = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
            // A value of 0 means success; any other value is treated as failure.
            result = aw_rtl.value;
            Debug.Log("NAT_CMD_RECORD_ON_OFF_RESP -- result = " + result);
            // On success the switch value set by the click handler is already in CCGlobal.device.
            // On becomes the running clock; off stops the clock and asks for card capacity, so the
            // next storage check uses fresh numbers.
            if (result == 0) {
                refreshRecordSwitch();
                if (CCGlobal.device.getRecord_switch() == 1) {
                    Debug.Log("NAT_CMD_RECORD_ON_OFF_RESP  -- is recording!");
                    startCountingVideo();
                } else {
                    Debug.Log("NAT_CMD_RECORD_ON_OFF_RESP  -- is closing recording!");
                    stopCoutingVideo();
                    getShotCutView();
                    handleSendIOCtrlCmdToDevs(IOTYPE.NAT_CMD_CHECK_TF_CARD, 1);//CHECKT SDCARD
                }
            } else {
                // Any failure forces the switch back to 0 locally, whatever was requested, and
                // unlocks the panel through refreshRecordSwitch.
                CCGlobal.device.setRecord_switch(0);
                refreshRecordSwitch();
                Toast.getInstance().Show(StringRes.GetStringByName("record_error_check_tfcard"));
            }
            break;
        case IOTYPE.NAT_CMD_RECORD_TO_FULL_DISK:
            //dev record storage is full
            Toast.getInstance().Show(StringRes.GetStringByName("record_tfcard_full"));
            // Applies getOppValue to the current switch, stores it, sends it to the device and
            // returns to the record tab.
            CCGlobal.device.setRecord_switch(CCGlobal.getOppValue(CCGlobal.device.getRecord_switch()));
            setRecordSwitch(CCGlobal.device.getRecord_switch());
            refreshRecordSwitch();
            setPorViewPager(0);
            break;
        case IOTYPE.NAT_CMD_TAKE_PHOTO_RESP:
            aw_rtl = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
            result = aw_rtl.value;
            Debug.Log(" ------------- ONCLICK POR CAPTURE RESP-------------");
            // With motion capture off, the reply goes to refreshTakePhoto, which starts, restarts
            // or ends a countdown. With it on, only a capacity check is sent here; the loading
            // dialog closes on NAT_CMD_MOTION_TAKE_PHOTO_FINISH.
            if (result == 0 && CCGlobal.device.getCapture_notion() == 0) {
                refreshTakePhoto();
            } else if (result == 0 && CCGlobal.device.getCapture_notion() != 0) {
                handleSendIOCtrlCmdToDevs(IOTYPE.NAT_CMD_CHECK_TF_CARD, 1);//CHECK SDCARD
            } else {
                Toast.getInstance().Show(StringRes.GetStringByName("capture_error_check_tfcard"));
            }
            break;
        case IOTYPE.NAT_CMD_SET_RECORDER_QUALITY_RESP:
            //video quality resp
            refreshMiddleTipsView(currentIndex);
            break;
        case IOTYPE.NAT_CMD_SLOW_RECORD_VEDIO_SIZE_RESP:
            //vodeo size resp
            refreshMiddleTipsView(currentIndex);
            // The slow video size appears in both the top label and the slow record fragment, so
            // both are refreshed.
            refreshSlowRecordFragmentsView();
            break;
        case IOTYPE.NAT_CMD_SET_PHOTO_QUALITY_RESP:
            //photo quality resp
            refreshMiddleTipsView(currentIndex);
            break;
        case IOTYPE.NAT_CMD_SET_SLOW_GRAPHY_RESP:
            //slow graphy resp
            aw_rtl = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
            result = aw_rtl.value;
            Debug.Log("NAT_CMD_SET_SLOW_GRAPHY_RESP -- result = " + result);
            // Follows the same pattern as the record reply: on success the clock follows the slow
            // switch, and on failure the switch is forced to 0.
            if (result == 0) {
                refreshSlowGraphy();
                if (CCGlobal.device.getSlowgraphy() == 1) {
                    startCountingVideo();
                } else {
                    getShotCutView();
                    stopCoutingVideo();
                    handleSendIOCtrlCmdToDevs(IOTYPE.NAT_CMD_CHECK_TF_CARD, 1);//CHECKT SDCARD
                }
            } else {
                CCGlobal.device.setSlowgraphy(0);
                refreshSlowGraphy();
                Toast.getInstance().Show(StringRes.GetStringByName("slow_record_error_check_tfcard"));
            }
            break;
        case IOTYPE.NAT_CMD_GET_CONFIG_RESP:
            //device all configs resp
            UNIOCtrlDefs.AW_cdr_net_config config = new UNIOCtrlDefs.AW_cdr_net_config(rtnMsg.getData());
            // Replaces the whole cached device configuration and redraws from it.
            respGetAllConfig(config);
            break;
        case IOTYPE.NAT_CMD_SET_RECORDER_DELAY_TIME_RESP:
            refreshRecordFragmentsView();
            break;
        case IOTYPE.NAT_CMD_SET_RECORDER_DURATION_RESP:
            refreshRecordFragmentsView();
            break;
        case IOTYPE.NAT_CMD_AUTO_TIME_TAKE_PHOTO_RESP:
            refreshCaptureFragmentsView();
            break;
        case IOTYPE.NAT_CMD_TIME_TAKE_PHOTO_RESP:
            refreshCaptureFragmentsView();
            break;
        case IOTYPE.NAT_CMD_REMOVE_TF_CARD:
            //camera remove sd card resp
            cancelAllOpts();
            break;
        case IOTYPE.NAT_CMD_NOTION_TAKE_PHOTO_RESP:
            //capture motion resp
            refreshCaptureFragmentsView();
            break;
        case IOTYPE.NAT_CMD_INSERT_TF_CARD:
            //insert sd card resp
            break;
        case IOTYPE.NAT_CMD_CHECK_TF_CARD_RESP:
            //chekc sd card resp
            UNIOCtrlDefs.AW_cdr_tf_capacity aw_tf = new UNIOCtrlDefs.AW_cdr_tf_capacity(rtnMsg.getData());
            // These values feed checkDevStorageEnougth, checkDevRecordStorageEnougth and
            // showLimitStorageTips.
            CCGlobal.device.setRemain(aw_tf.remain);
            CCGlobal.device.setTotal(aw_tf.total);
            break;
        case IOTYPE.AW_IOTYPE_USER_IPCAM_LOSTVIDEOPACK_RESP:
            isLostVideoPackage = true;
            break;
        case IOTYPE.NAT_CMD_MOTION_TAKE_PHOTO_FINISH:
            dismissMotionCapLoadingDialog();
            break;
        }
    }

    private void handleSendIOCtrlMsgToDevs(IOCtrlMessage msg) {
        // A null message is logged and dropped instead of being passed to UNTool.
        if (msg == null) {
            Debug.LogError("sendIOCtrlMsgToDevs() error msg == null");
            return;
        }
        UNTool.getInstance().sendIOCtrlMsg(msg);
    }

    private void startVideoAnim() {
        // Rechecks the native state, so a stream already running never gets the waiting indicator.
        VideoStreamState s = (VideoStreamState)System.Runtime.InteropServices.Marshal.ReadInt32(mVideoStreamState);
        if(s == VideoStreamState.VSS_STARTED) {
            return;
        }
        mWaitingObj.SetActive(true);
    }

    private void stopVideoAnim() {
        mWaitingObj.SetActive(false);
    }
    private void startVideoStream() {
        // With no current device no command is sent; the indicator still follows the native state
        // in Update.
        if(CCGlobal.device == null) {
            Debug.Log("startVideoStream device == null");
            return;
        }
        UNTool.getInstance().sendStartVideoStream(CCGlobal.device.getSid());
    }
    public void stopVideoStream() {
        Debug.Log("stopVideoStream()");
        if (CCGlobal.device == null) {
            Debug.Log("stopVideoStream CCGlobal.device == null!");
            return;
        }
        UNTool.getInstance().sendStopVideoStream(CCGlobal.device.getSid());
    }

    private void refreshSlowGraphy() {
        Debug.Log("refreshSlowGraphy()");
        // Both buttons in the pair switch together: the disabled sprite when off, the pressed
        // sprite when on. The mode panel is locked while slow recording runs.
        if (CCGlobal.device.getSlowgraphy() == 0) {
            btnPorSlowGraphy[0].image.sprite = btnPorSlowGraphy[0].spriteState.disabledSprite;
            btnPorSlowGraphy[1].image.sprite = btnPorSlowGraphy[1].spriteState.disabledSprite;
            isSlowRecording = false;
            showPorOptSettingView();
        } else {
            btnPorSlowGraphy[0].image.sprite = btnPorSlowGraphy[0].spriteState.pressedSprite;
            btnPorSlowGraphy[1].image.sprite = btnPorSlowGraphy[1].spriteState.pressedSprite;
            isSlowRecording = true;
            hidePorOptSettingView();
        }
    }

    //refresh the text in the mid top of the screen
    private void refreshMiddleTipsView(int tag) {
        // The label becomes empty when there is no device or tag is outside 0 to 2. The device
        // value is used directly as an array index, so an out-of-range setting throws.
        string text = string.Empty;
        int index = 0;
        if (CCGlobal.device != null) {
            switch (tag) {
            case 0:
                index = CCGlobal.device.getRecord_quality();
                text = StringRes.GetArrayByName("record_quality")[index];
                break;
            case 1:
                index = CCGlobal.device.getPhoto_quality();
                text = StringRes.GetArrayByName("photo_resolutions")[index];
                break;
            case 2:
                index = CCGlobal.device.getSlow_record_video_size();
                text = StringRes.GetArrayByName("slow_record_video_sizes")[index];
                break;
            }
        }
        video_por_middle_tips.text = text;
    }
    //show video pager via index
    private void setPorViewPager(int index) {
        // At most one fragment is active; an index outside 0 to 2 hides all three.
        por_one.gameObject.SetActive(index == 0);
        por_two.gameObject.SetActive(index == 1);
        por_three.gameObject.SetActive(index == 2);
    }

    /// <summary>
    /// An inactive view returns false, so it never blocks input; a busy state shows a toast and
    /// returns true.
    /// </summary>
    public bool CheckIsRecordingOrCountCapture() {
        if(!isActiveAndEnabled) {
            return false;
        }
        //not allow doing anything
        if (isSlowRecording || isCountCapture || isRecording) {
            showOptionsNotPermittedView();
            return true;
        }
        return false;
    }

    public void OnClickVideoPorRecord() {
        // Skipping the check while recording lets the same button stop a recording. It is still
        // blocked by slow recording or a photo countdown when not recording.
        if (!isRecording && CheckIsRecordingOrCountCapture()) return;
        UIController.GetInstance().mThreeDView.OnPreviewModeChange(false);
        //必须要从3d后视切换到录制选项卡
        if (currentIndex != 0) {
            setPorViewPager(0);
            if (Screen.height > Screen.width) {
                return;
            }
        }
        // Recording starts only when a card is present and remain is above DEV_RECORD_LIMIT_SIZE.
        if (checkDevRecordStorageEnougth()) {
            // The switch changes and the sprites update before the device replies; the
            // NAT_CMD_RECORD_ON_OFF_RESP failure branch reverts it.
            CCGlobal.device.setRecord_switch(CCGlobal.getOppValue(CCGlobal.device.getRecord_switch()));
            setRecordSwitch(CCGlobal.device.getRecord_switch());
            refreshRecordSwitch();
            setPorViewPager(0);
        } else {
            showLimitStorageTips();
        }
    }

    public void OnClickVideoPorCapture() {
        // Skipping the check during a countdown lets a second press reach refreshTakePhoto through
        // the reply. That reply resets a repeating countdown or restarts a timed one from its
        // maximum.
        if (!isCountCapture && CheckIsRecordingOrCountCapture()) return;
        UIController.GetInstance().mThreeDView.OnPreviewModeChange(true);
        //必须要从3d后视切换到拍照选项卡
        if (currentIndex != 1) {
            setPorViewPager(1);
            if (Screen.height > Screen.width) {
                return;
            }
        }
        // Photos use the lower DEV_LIMIT_SIZE threshold.
        if (checkDevStorageEnougth()) {
            // The photo command always carries 0.
            CCGlobal.device.setTake_photo(0);
            setTakePhoto(CCGlobal.device.getTake_photo());

            // In motion capture mode a loading dialog is shown until the device reports the motion
            // capture finished.
            if (CCGlobal.device.getCapture_notion() != 0) {
                showMotionCapLoadingDialog();
            }
        } else {
            showLimitStorageTips();
        }
    }

    public void OnClickVideoPorSlowgraphy() {
        // This mirrors the record handler: the check is skipped while slow recording so the same
        // button can stop it.
        if (!isSlowRecording && CheckIsRecordingOrCountCapture()) return;
        UIController.GetInstance().mThreeDView.OnPreviewModeChange(false);
        //必须要从3d后视切换到录制选项卡
        if (currentIndex != 2) {
            setPorViewPager(2);
            if (Screen.height > Screen.width) {
                return;
            }
        }
        //拥有卡 并且大于1024
        if (checkDevRecordStorageEnougth()) {
            // Unlike the record handler, sprites and isSlowRecording update before the command is
            // sent; the reply refreshes them again.
            CCGlobal.device.setSlowgraphy(CCGlobal.getOppValue(CCGlobal.device.getSlowgraphy()));
            refreshSlowGraphy();
            setSlowGraphy(CCGlobal.device.getSlowgraphy());
            setPorViewPager(2);
        } else {
            showLimitStorageTips();
        }
    }


    //Show Tips When Recording Or Capturing
    public void showOptionsNotPermittedView() {
        string tips = string.Empty;
        // Recording and slow recording take precedence over a photo countdown when choosing the
        // message.
        if (isRecording || isSlowRecording) {
            tips = StringRes.GetStringByName("recording_not_allow_doing_anything");
        } else if (isCountCapture) {
            tips = StringRes.GetStringByName("capturing_not_allow_doing_anything");
        }
        Toast.getInstance().Show(tips);
    }
    //检测设备是否有卡且大于103m
    private bool checkDevStorageEnougth() {
        bool isEnougth = false;
        // A total of 0 is treated as no card. Otherwise remain must exceed 103: remain 103 gives
        // false and remain 104 gives true.
        if (CCGlobal.device.getTotal() == 0) {
            isEnougth = false;
        } else if (CCGlobal.device.getRemain() <= DEV_LIMIT_SIZE) {
            isEnougth = false;
        } else {
            isEnougth = true;
        }
        Debug.Log("checkDevStrongEncougth() isEnougth is == " + isEnougth + " Total=" + CCGlobal.device.getTotal() + " Remain=" + CCGlobal.device.getRemain());
        return isEnougth;
    }

    private bool checkDevRecordStorageEnougth() {
        bool isEnougth = false;
        // Same test with 1024: remain 1024 gives false and 1025 gives true.
        if (CCGlobal.device.getTotal() == 0) {
            isEnougth = false;
        } else if (CCGlobal.device.getRemain() <= DEV_RECORD_LIMIT_SIZE) {
            isEnougth = false;
        } else {
            isEnougth = true;
        }
        Debug.Log("checkDevStrongEncougth() isEnougth is == " + isEnougth + " Total=" + CCGlobal.device.getTotal() + " Remain=" + CCGlobal.device.getRemain());
        return isEnougth;
    }

    //检测设备存储空间不足，提示信息
    private void showLimitStorageTips() {
        string tips = string.Empty;
        // Uses the same total test as the checks, so the message tells no card apart from too
        // little space.
        if(CCGlobal.device.getTotal() == 0) {
            tips = StringRes.GetStringByName("file_dev_has_no_card");
        } else {
            tips = StringRes.GetStringByName("dev_storage_limit");
        }
        Toast.getInstance().Show(tips);
    }

    private void setRecordSwitch(int record_switch) {
        Debug.Log("setRecordSwitch(" + record_switch + ")");
        // The same command both starts and stops recording; the packed value carries the choice.
        IOCtrlMessage msg = new IOCtrlMessage(CCGlobal.device.getSid(), IOTYPE.NAT_CMD_RECORD_ON_OFF, UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(record_switch), UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
        handleSendIOCtrlMsgToDevs(msg);
    }


    private void refreshRecordSwitch() {
        Debug.Log("refreshRecordSwitch()");
        // isRecording follows the cached device switch. 0 shows disabled sprites and unlocks the
        // panel; anything else shows pressed sprites and locks it.
        if (CCGlobal.device.getRecord_switch() == 0) {
            btnPorRecord[0].image.sprite = btnPorRecord[0].spriteState.disabledSprite;
            btnPorRecord[1].image.sprite = btnPorRecord[1].spriteState.disabledSprite;
            isRecording = false;
            showPorOptSettingView();
        } else {
            btnPorRecord[0].image.sprite = btnPorRecord[0].spriteState.pressedSprite;
            btnPorRecord[1].image.sprite = btnPorRecord[1].spriteState.pressedSprite;
            hidePorOptSettingView();
            isRecording = true;
        }
    }

    private void setTakePhoto(int take_photo) {
        Debug.Log("setTakePhoto(" + take_photo + ")");
        IOCtrlMessage msg = new IOCtrlMessage(CCGlobal.device.getSid(), IOTYPE.NAT_CMD_TAKE_PHOTO, UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(take_photo), UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
        handleSendIOCtrlMsgToDevs(msg);
    }

    private void hidePorOptSettingView() {
        // Dims the panel, disables its controls and lets clicks pass through it while an operation
        // runs.
        mModeStatePanelCanvasGroup.alpha = 0.5f;
        mModeStatePanelCanvasGroup.interactable = false;
        mModeStatePanelCanvasGroup.blocksRaycasts = false;
    }

    private void showPorOptSettingView() {
        mModeStatePanelCanvasGroup.alpha = 1;
        mModeStatePanelCanvasGroup.interactable = true;
        mModeStatePanelCanvasGroup.blocksRaycasts = true;
    }

    private void respGetAllConfig(UNIOCtrlDefs.AW_cdr_net_config config) {
        Debug.Log("respGetAllConfig config = " + config.toString());
        // Copies every field of the reply into CCGlobal.device before any view refreshes, so the
        // views read one consistent state.
        CCGlobal.device.setRecord_quality(config.record_quality);
        CCGlobal.device.setRecord_duration(config.record_duration);
        CCGlobal.device.setRecord_delay_tm(config.record_delayp);
        CCGlobal.device.setSlow_record_video_size(config.record_slowp);
        CCGlobal.device.setRecord_sound(config.record_sound);
        CCGlobal.device.setPhoto_quality(config.photo_quality);
        CCGlobal.device.setCapture_time(config.photo_timetakephotos);
        CCGlobal.device.setCapture_auto(config.photo_automatictakephotos);
        CCGlobal.device.setCapture_notion(config.photo_motiontakephotos);
        CCGlobal.device.setExposure(config.exposure);

        CCGlobal.device.setWhite_balance(config.white_balance);
        CCGlobal.device.setImage_rotation(config.image_rotation);
        CCGlobal.device.setLed_freq(config.led_freq);
        CCGlobal.device.setLed_on_off(config.led_on_off);
        CCGlobal.device.setScreen_sleep(config.screen_sleep);
        CCGlobal.device.setRecord_switch(config.record_switch);

        CCGlobal.device.setSlowgraphy(config.slow_record_switch);
        CCGlobal.device.setLanguage(config.language);
        CCGlobal.device.setWatermark(config.watermark);
        CCGlobal.device.setDev_type(config.dev_type);

        string firmware_version = string.Empty;
        // The firmware bytes are decoded as UTF-8, and NUL padding is trimmed from both ends.
        firmware_version = System.Text.Encoding.UTF8.GetString(config.firmware_version).Trim('\0');
        CCGlobal.device.setFirmware_version(firmware_version);
        // Stores the firmware version under this device's uid.
        CCGlobal.modifyDevValueInFileByUID(CCGlobal.device.getUid(), CCGlobal.XTAG_VERSION, CCGlobal.device.getFirmware_version());

        // refreshRecordSwitch sets isRecording from the device's reported switch. The top label is
        // drawn for the record tab whatever tab is current.
        refreshRecordSwitch();
        refreshCaptureFragmentsView();
        refreshSlowRecordFragmentsView();
        refreshRecordFragmentsView();
        refreshMiddleTipsView(0);
        handleSendIOCtrlCmdToDevs(IOTYPE.NAT_CMD_CHECK_TF_CARD, 1);//CHECKT SDCARD
    }



    private void showConnectOverTmDialog() {
        UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("device_connect_overtime"), new MidConfirmLoadingDialog.OK(() => { }));
    }

    private void refreshRecordFragmentsView() {
        por_one.refreshViews();
    }

    private void refreshSlowRecordFragmentsView() {
        por_three.refreshViews();
    }

    private void refreshCaptureFragmentsView() {
        por_two.refreshViews();
    }

    private void showMotionCapLoadingDialog() {
        // Passes 10 along with the message to the shared middle dialog.
        UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("motion_capture_loading"), 10);
    }

    private void dismissMotionCapLoadingDialog() {
        UIController.GetInstance().mMidDialog.Close();
    }

    private void handleSendIOCtrlCmdToDevs(IOTYPE cmd, int value) {
        IOCtrlMessage msg = null;
        // Wraps one integer value in the shared command layout for the current device's session.
        msg = new IOCtrlMessage(CCGlobal.device.getSid(), cmd, UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(value), UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
        handleSendIOCtrlMsgToDevs(msg);
    }

    public void cancelAllOpts() {
        // Local reset only: the switch is set to 0 and the clock stopped, and no stop command is
        // sent.
        if (isRecording) {
            CCGlobal.device.setRecord_switch(0);
            refreshRecordSwitch();
            stopCoutingVideo();
        }
        // In motion capture mode the dialog is closed and NAT_CMD_START_NET_RECORD_PREVIEW is sent
        // with value 1.
        if (CCGlobal.device.getCapture_notion() != 0) {
            dismissMotionCapLoadingDialog();
            handleSendIOCtrlCmdToDevs(IOTYPE.NAT_CMD_START_NET_RECORD_PREVIEW, 1);
        }
        if (isCountCapture) {
            // With isCountCapture still true, setting isAutoCapture sends refreshTakePhoto into
            // its reset branch, which cancels the countdown.
            isTimeCapture = false;
            isAutoCapture = true; // refreshTakePhoto's cancel branch
            refreshTakePhoto();
        }
        if (isSlowRecording) {
            // The slow switch goes through getOppValue locally and is not sent to the device.
            CCGlobal.device.setSlowgraphy(CCGlobal.getOppValue(CCGlobal.device.getSlowgraphy()));
            refreshSlowGraphy();
            stopCoutingVideo();
        }
    }

    /// <summary>
    /// The seek bar value is sent unchanged as the command value.
    /// </summary>
    public void handleSeekBarCallBack(IOTYPE cmdTag, int value) {
        handleSendIOCtrlCmdToDevs(cmdTag, value);
    }

    private void refreshTakePhoto() {
        Debug.Log("refreshTakePhoto()");
        int photo_timings = CCGlobal.device.getCapture_time();
        int photo_count = CCGlobal.device.getCapture_auto();
        // The same method starts a countdown, restarts a timed one, or resets a repeating one,
        // depending on the flags already set.
        if (isCountCapture) {
            // Cancels any pending tick first, so two tick chains never run at once.
            CancelInvoke("handleRefreshCounterTxt");
            if (isAutoCapture) {
                btnPorCapture[0].image.sprite = btnPorCapture[0].spriteState.disabledSprite;
                btnPorCapture[1].image.sprite = btnPorCapture[1].spriteState.disabledSprite;

                tv_counter.gameObject.SetActive(false);
                showPorOptSettingView();
                counter_tm = -1;
                counter_tm_max = -1;
                isCountCapture = false;
                isAutoCapture = false;
                return;
            } else if (isTimeCapture) {
                string time = StringRes.GetArrayByName("capture_timings")[photo_timings];

                // The timing label loses its last character and the rest is parsed, so the label
                // must be digits plus one trailing character or int.Parse throws.
                time = time.Substring(0, time.Length - 1);
                counter_tm_max = int.Parse(time);
                if (counter_tm_max != -1) {
                    counter_tm = counter_tm_max;
                    startCoutingCapture();
                }
                return;
            }
        }

        // The code below starts fresh from the device settings, clearing any previous counter
        // values.
        isCountOnce = true;
        counter_tm_max = -1;
        counter_tm = -1;
        // With no timing and no auto setting there is no countdown: the photo is handled at once
        // with a capacity check.
        if (photo_timings == 0 && photo_count == 0) {
            isCountCapture = false;
            getShotCutView();//get shot cut view
            handleSendIOCtrlCmdToDevs(IOTYPE.NAT_CMD_CHECK_TF_CARD, 1);//CHECK SDCARD
            return;
        } else {
            isCountCapture = true;

            btnPorCapture[0].image.sprite = btnPorCapture[0].spriteState.pressedSprite;
            btnPorCapture[1].image.sprite = btnPorCapture[1].spriteState.pressedSprite;
            hidePorOptSettingView();
            // When both settings are nonzero, timing wins and the countdown runs once.
            if (photo_timings > 0) {
                isTimeCapture = true;
                string time = StringRes.GetArrayByName("capture_timings")[photo_timings];
                time = time.Substring(0, time.Length - 1);
                counter_tm_max = int.Parse(time);
                isCountOnce = true;
            } else if (photo_count > 0) {
                isAutoCapture = true;
                string time = StringRes.GetArrayByName("capture_autos")[photo_count];
                time = time.Substring(0, time.Length - 1);
                counter_tm_max = int.Parse(time);
                // Auto capture repeats the countdown until it is cancelled.
                isCountOnce = false;
            }

            if (counter_tm_max != -1) {
                counter_tm = counter_tm_max;
                startCoutingCapture();
            }
        }
    }

    private void startCoutingCapture() {
        //动画延迟500ms
        Invoke("handleRefreshCounterTxt", 0.5f);
    }

    private void handleRefreshCounterTxt() {
        tv_counter.gameObject.SetActive(true);
        // The value is shown and then decremented. With a maximum of 3 the ticks show 3, 2, 1 and
        // 0 at 0.5, 1.5, 2.5 and 3.5 s, and the shot fires on the tick that shows 0.
        tv_counter.text = counter_tm.ToString();
        counter_tm--;
        if (counter_tm < 0) {
            Debug.Log("counter_tm <0  + isAutoCapture   " + isCountCapture);
            // Sends NAT_CMD_TAKE_PIC_SOUND with value 1 when either flag is set.
            if (isAutoCapture || isCountCapture) {
                IOCtrlMessage msg = new IOCtrlMessage(CCGlobal.device.getSid(), IOTYPE.NAT_CMD_TAKE_PIC_SOUND, UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(1), UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
                handleSendIOCtrlMsgToDevs(msg);
            }
            getShotCutView();//get shot cut image when counter complete
            tv_counter.gameObject.SetActive(false);
            // A single countdown ends by routing refreshTakePhoto into its reset branch. A
            // repeating one reloads counter_tm from the maximum and ticks again.
            if (isCountOnce) {
                isCapturenotion = false;
                isTimeCapture = false;
                isAutoCapture = true;
                refreshTakePhoto();
            } else {
                counter_tm = counter_tm_max;
                Invoke("handleRefreshCounterTxt", 1.0f);
            }
        } else {
            Invoke("handleRefreshCounterTxt", 1.0f);
        }
    }

    private void startCountingVideo() {
        Debug.Log("startCountingVideo()");
        // The clock counts from the moment the device confirms, not from the button press.
        video_counter = DateTime.Now;
        video_record_counter_tips_bg.SetActive(true);
        Invoke("handleRefreshVideoCounterTxt", 1f);
    }

    private void stopCoutingVideo() {
        Debug.Log("stopCoutingVideo()");
        video_record_counter_tips_bg.SetActive(false);
        // Cancelling the chain is what stops the clock, because each tick reschedules itself.
        CancelInvoke("handleRefreshVideoCounterTxt");
        tv_video_counter.text = "00:00";
    }

    private string toTime(TimeSpan timeSpan) {
        // Only the minutes and seconds components are shown, so 1 h 2 min 5 s displays as 02:05.
        return string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
    }

    private void setSlowGraphy(int slow_graphy) {
        Debug.Log("setSlowGraphy(" + slow_graphy + ")");
        IOCtrlMessage msg = new IOCtrlMessage(CCGlobal.device.getSid(), IOTYPE.NAT_CMD_SET_SLOW_GRAPHY, UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(slow_graphy), UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
        handleSendIOCtrlMsgToDevs(msg);
    }

    private void handleRefreshVideoCounterTxt() {
        tv_video_counter.text = toTime(DateTime.Now - video_counter);
        // Duration codes 1, 2 and 3 become 120, 180 and 300 seconds, 0 means no reset, and any
        // other code is used as a number of seconds. For code 2, the tick at 180 s shows 03:00 and
        // resets the start, so the next tick shows 00:01.
        int record_duration = CCGlobal.device.getRecord_duration();
        if (record_duration != 0) {
            switch (record_duration) {
            case 1:
                record_duration = 2 * 60; //s
                break;
            case 2:
                record_duration = 3 * 60; //s
                break;
            case 3:
                record_duration = 5 * 60; //s
                break;
            }
            if ((DateTime.Now - video_counter).TotalSeconds >= record_duration) {
                video_counter = DateTime.Now;
            }
        }
        // Reschedules on every tick; only stopCoutingVideo ends the chain.
        Invoke("handleRefreshVideoCounterTxt", 1.0f);
    }


    private void getShotCutView() {
    }


    public void OnClickVideoLanOptSettingButton() {
        // Landscape settings cannot open while a recording or photo countdown is running.
        if (CheckIsRecordingOrCountCapture()) return;

        mLandscapePanel.showLanOptSettingView();
    }
}
