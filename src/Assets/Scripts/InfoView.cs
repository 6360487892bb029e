/*
 * About screen. Awake fills the localized labels. Each time the screen is enabled, it forces
 * portrait and shows the app version with a V prefix. It also shows the connected device's
 * firmware version, or empty text when there is no device. Back returns to the main view.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoView : MonoBehaviour
{
    public Text tv_version_apk;
    public Text tv_version_firm;

    public Text mTitle;
    public Text mBackText;
    public Text mVersionDescText;
    public Text mVersionButtonText;
    public Text mDeviceDescText;

    private void Awake()
    {
        mTitle.text = StringRes.GetStringByName("about");
        mBackText.text = StringRes.GetStringByName("back");
        mVersionDescText.text = StringRes.GetStringByName("app_version");
        mVersionButtonText.text = StringRes.GetStringByName("app_version_update");
        mDeviceDescText.text = StringRes.GetStringByName("dev_version"); 
    }

    private void OnEnable() {
        Screen.orientation = ScreenOrientation.Portrait;

        Refresh();
    }

    //=====================================================
    private void Refresh() {
        // show info of version
        tv_version_apk.text = "V" + Application.version;

        if (CCGlobal.device != null) {
            tv_version_firm.text = CCGlobal.device.getFirmware_version();
        }
        else {
            tv_version_firm.text = string.Empty;
        }
    }

    public void OnClickBack() {
        UIController.GetInstance().OpenMainView();
    }
}
