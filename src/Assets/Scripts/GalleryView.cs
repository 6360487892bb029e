/*
 * Hosts the local list (one) and the device list (two), switches between them with toggles, and
 * routes the edit workflow to whichever is active. The top-right button opens FileOptSelectDialog.
 * Its left or right choice becomes an operation index: 0 or 1 for local, 4 or 2 for device. That
 * index puts the active list into edit mode and opens the editor dialog, whose OK passes the
 * stored index to that list's onChildClickConfirm. View switches are refused during a device
 * download, and the device view is refused in offline mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalleryView : MonoBehaviour
{
    public FileLocalFragment one;
    public FileDevFragment two;
    public GameObject mFileItemPrefab;
    public GameObject mGroupItemPrefab;
    public Texture2D default_icon;
    public Toggle btnTopRight;
    public Toggle mPhoneToggle;
    public Toggle mDVToggle;
    public FileOptSelectDialog mFileOptSelectDialog;
    public Text mLocalToggleText;
    private int optIndex;

    private void Awake()
    {
        // The local tab is labelled for phone or PC depending on whether the platform is mobile.
        mLocalToggleText.text = Application.isMobilePlatform ? StringRes.GetStringByName("file_top_local") : StringRes.GetStringByName("file_top_pc");

        initData();
        // The gallery starts on the local list.
        OpenPhoneView();
    }

    private void OnEnable() {
        Screen.orientation = ScreenOrientation.Portrait;
    }

    //===================================================
    private void CloseAll()
    {
        mPhoneToggle.isOn = false;
        mDVToggle.isOn = false;
        one.gameObject.SetActive(false);
        two.gameObject.SetActive(false);
    }

    //===================================================
    public void OpenPhoneView() {

        // While a device download runs, only a toast is shown and the current view stays.
        if (FileDevFragment.isDownLoad) {
            Toast.getInstance().Show(StringRes.GetStringByName("file_download_no_opt"));
            return;
        }
        CloseAll();
        mPhoneToggle.isOn = true;
        one.gameObject.SetActive(true);
    }

    public void OpenDVView()
    {
        if (CCGlobal.isOffLineMode) {
            // In offline mode a dialog offers the Wi-Fi connection view instead; its second
            // callback does nothing.
            UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("current_is_offline"), delegate() {
                UIController.GetInstance().OpenWifiConnectView();
            }, delegate() { });
            return;
        
        }
        CloseAll();
        mDVToggle.isOn = true;
        two.gameObject.SetActive(true);
    }

    //===============================================
    private void initData() {
        checkDirs();
    }

    private void checkDirs() {
        // Both lists are rescanned only with a device that has a non-empty UID, and only outside
        // offline mode.
        if (CCGlobal.device != null && !string.IsNullOrEmpty(CCGlobal.device.getUid()) && !CCGlobal.isOffLineMode)
        {
            one.refreshValues();
            two.refreshValues();
        }
    }

    public void refreshUI(IOCtrlReturnMsg rtnMsg) {
        IOTYPE type = rtnMsg.getIOCTRLType();

        // A successful video search rescans both lists. Every message is then forwarded to the
        // device list.
        if ((int)type == Events.VIDEO_SEACH_SUCCESS) {
            checkDirs();
        }

        if(two) {
            two.refreshMsgCallBack(rtnMsg);
        }
    }

    //===============================
    public void OnClickFileTopRightButton()
    {
        if(FileDevFragment.isDownLoad)
        {
            Toast.getInstance().Show(StringRes.GetStringByName("file_download_no_opt"));
            return;
        }
        btnTopRight.isOn = true;
        showFileOptDialog();
    }

    //===============================
    private void showFileOptDialog()
    {
        // The type is fixed when the dialog opens, from whether the local list is active. The
        // callbacks below capture it.
        FileOptSelectDialog.FileOptType type = one.isActiveAndEnabled ? FileOptSelectDialog.FileOptType.FOT_LOCALE : FileOptSelectDialog.FileOptType.FOT_DEVICE;
        mFileOptSelectDialog.Show(type, delegate () {
            if (type == FileOptSelectDialog.FileOptType.FOT_LOCALE)
            {
                refreshTapTips(0);
            }
            else if (type == FileOptSelectDialog.FileOptType.FOT_DEVICE)
            {
                refreshTapTips(4);
            }

        }, delegate () {
            if (type == FileOptSelectDialog.FileOptType.FOT_LOCALE)
            {
                refreshTapTips(1);
            }
            else if (type == FileOptSelectDialog.FileOptType.FOT_DEVICE)
            {
                refreshTapTips(2);
            }

        }, delegate () {
            btnTopRight.isOn = false;
        });
    }

    //===============================
    private void refreshTapTips(int optIndex)
    {
        Debug.Log("refreshTapTips(" + optIndex + ")");
        btnTopRight.isOn = false;

        // Stored in the field because the editor callback reads this.optIndex when OK is pressed,
        // so a later call replaces it.
        this.optIndex = optIndex;
        UIController.GetInstance().mEditorDialog.setTapBottomTips(0);
        UIController.GetInstance().mEditorDialog.setTapChooseText(StringRes.GetStringByName("main_choose_all"));
        // Edit mode goes to whichever list is currently active.
        if (one.isActiveAndEnabled) {
            one.setEditMode(true);
        }
        else {
            two.setEditMode(true);
        }

        UIController.GetInstance().mEditorDialog.Show(optIndex, delegate (EditorDialog.ClickType ct) {
            switch (ct)
            {
                case EditorDialog.ClickType.CT_CANCEL:
                    dismissAllTaps();
                    break;
                case EditorDialog.ClickType.CT_OK:
                    confirmClickReturn(this.optIndex);
                    break;
                case EditorDialog.ClickType.CT_SELECT_ALL:
                    chooseAllReturn();
                    break;
                case EditorDialog.ClickType.CT_SELECT_NONE:
                    disChooseAllReturn();
                    break;
            }
        });
    }

    private void dismissAllTaps()
    {
        if (one.isActiveAndEnabled) {
            one.setEditMode(false);
        }
        else {
            two.setEditMode(false);
        }
    }

    private void chooseAllReturn()
    {
        if (one.isActiveAndEnabled) {
            one.chooseAllRtn();
        }
        else {
            two.chooseAllRtn();
        }
    }

    private void disChooseAllReturn()
    {
        if (one.isActiveAndEnabled) {
            one.disChooseAllRtn();
        }
        else {
            two.disChooseAllRtn();
        }
    }

    private void confirmClickReturn(int optIndex)
    {
        if (one.isActiveAndEnabled) {
            one.onChildClickConfirm(optIndex);
        }
        else {
            two.onChildClickConfirm(optIndex);
        }
    }

    //==============================
    public void handleRefreshCdrList()
    {
        // Also called from FileLocalFragment after a local delete.
        two.refreshValues();
    }

    public void handleRefreshLocalList()
    {
        one.refreshValues();
    }
}
