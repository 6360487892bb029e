/*
 * Edits the camera's Wi-Fi name and password. On enable it switches to portrait, fills the name
 * from CCGlobal.device (empty if there is none) and clears both password fields. OK shows a toast
 * and stops if any field is empty, and silently does nothing without a device. Otherwise it sends
 * the three values as UTF-8 in one NAT_CMD_SET_WIFI_PWD message, stores them in the saved file and
 * on the device object, and shows a dialog whose button calls totalExit.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 相机wifi名称和密码设置
/// </summary>
public class WiFiSettingView : MonoBehaviour {
	public Text mTitle;
	public InputField mSsidInput;
	public InputField mOldPwdInput;
	public InputField mNewPwdInput;

	void Awake(){
		mTitle.text = StringRes.GetStringByName ("wifi_setting");
	}

	void OnEnable(){
		Screen.orientation = ScreenOrientation.Portrait;
		mSsidInput.text = CCGlobal.device != null ? CCGlobal.device.getSsid () : string.Empty;
		mOldPwdInput.text = string.Empty;
		mNewPwdInput.text = string.Empty;
	}

	public void OnClickOK(){
		string ssid = mSsidInput.text;
		string oldPwd = mOldPwdInput.text;
		string newPwd = mNewPwdInput.text;
		if (string.IsNullOrEmpty (ssid) || string.IsNullOrEmpty (oldPwd) || string.IsNullOrEmpty (newPwd)) {
			Toast.getInstance ().Show (StringRes.GetStringByName ("wifi_setting_input_empty"));
			return;
		}
		if (CCGlobal.device == null) {
			return;
		}
		byte[] data = UNIOCtrlDefs.AW_cdr_wifi_setting.combindContent (Encoding.UTF8.GetBytes (ssid), Encoding.UTF8.GetBytes (oldPwd), Encoding.UTF8.GetBytes (newPwd));
		UNTool.getInstance ().sendIOCtrlMsg (new IOCtrlMessage (CCGlobal.device.getSid (), IOTYPE.NAT_CMD_SET_WIFI_PWD, data, UNIOCtrlDefs.AW_cdr_wifi_setting.getTotalSize ()));

		// The name is read here, before setSsid below replaces it, so both file updates are keyed
		// by the name the device had before this change.
		string oldSsid = CCGlobal.device.getSsid ();
		CCGlobal.modifyDevValueInFileBySSID (oldSsid, CCGlobal.XTAG_SSIDPWD, newPwd);
		CCGlobal.modifyDevValueInFileBySSID (oldSsid, CCGlobal.XTAG_SSID, ssid);
		CCGlobal.device.setSsidpwd (newPwd);
		CCGlobal.device.setSsid (ssid);

		UIController.GetInstance ().mMidDialog.Show (StringRes.GetStringByName ("wifi_change_restart_app"), delegate() {
			UIController.GetInstance ().totalExit ();
		});
	}

	public void OnClickBack(){
		UIController.GetInstance ().OpenMainView (2);
	}
}
