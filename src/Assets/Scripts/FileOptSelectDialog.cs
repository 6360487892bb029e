/*
 * A popup offering file operations. Show activates it, shows the download button only for the
 * device list, and stores three callbacks. Each button handler hides the popup before calling its
 * stored callback, when one is set. A toggle saves a video hardware flag in PlayerPrefs as 1 or 0,
 * and Awake reads it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class FileOptSelectDialog : MonoBehaviour
{
    public enum FileOptType 
    {
        FOT_LOCALE = 0,
        FOT_DEVICE = 1,
    };

    public GameObject mDownLoadButton;
    public GameObject mShareButton;

    public delegate void OK();
    private OK mCancel;
    private OK mLeftButton;
    private OK mRightButton;

    public Text mDeleteText;
    public Text mDownloadText;
    public Text mShareText;
    public UnityEngine.UI.Toggle mVideoHardwareToggle;

    private void Awake()
    {
        mDeleteText.text = StringRes.GetStringByName("file_opt_delete");
        mDownloadText.text = StringRes.GetStringByName("file_opt_download");
        mShareText.text = StringRes.GetStringByName("file_opt_share");

        mVideoHardwareToggle.isOn = PlayerPrefs.GetInt("video_hardware", 0) == 1;
    }

    public void Show(FileOptType type, OK leftButton, OK rightButton, OK cancel)
    {
        gameObject.SetActive(true);
        // Both optional buttons are hidden first so a previous layout does not carry over; Show
        // never re-enables share.
        mDownLoadButton.SetActive(false);
        mShareButton.SetActive(false);

        if (type == FileOptType.FOT_LOCALE) {
        }
        else if (type == FileOptType.FOT_DEVICE) {
            mDownLoadButton.SetActive(true);
        }

        mLeftButton = leftButton;
        mRightButton = rightButton;
        mCancel = cancel;
    }

    public void OnLeftButtonClick()
    {
        gameObject.SetActive(false);
        if (mLeftButton != null)
        {
            mLeftButton();
        }
    }

    public void OnRightButtonClick()
    {
        gameObject.SetActive(false);
        if (mRightButton != null)
        {
            mRightButton();
        }
    }

    public void OnCancelClick()
    {
        gameObject.SetActive(false);
        if (mCancel != null)
        {
            mCancel();
        }
    }

    public void OnClickVideoHardwareToggle(bool isOn) {
        PlayerPrefs.SetInt("video_hardware", isOn ? 1 : 0);
        PlayerPrefs.Save();
    }
}
