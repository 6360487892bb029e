/*
 * Starts either a camera connection or offline mode. Connect takes the phone's current SSID,
 * reuses the saved X1Device for it or adds a new one, shows a connecting dialog and asks UNTool to
 * search. handleUNToolCallback then takes each reply. A search reply stores the chosen device's
 * UID, IP and port and requests a connect. A success reply publishes the device through CCGlobal,
 * requests the camera's config and opens the main view. A failure reply shows the timeout dialog.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 连接界面：连接相机或进入离线模式
/// </summary>
public class WifiConnectView : MonoBehaviour {
	public Text mTipsText;
	public Text mConnectText;
	public Text mOfflineText;

	//正在连接的设备
	private X1Device mDevice;

	void Awake(){
		mTipsText.text = StringRes.GetStringByName ("wifi_connect_tips");
		mConnectText.text = StringRes.GetStringByName ("wifi_connect");
		mOfflineText.text = StringRes.GetStringByName ("wifi_offline");
	}

	/// <summary>
	/// The device is cleared and offline mode set before initDirs runs, so directory setup sees
	/// offline mode. This view is then reopened.
	/// </summary>
	public void SetVideoOfflineState(){
		CCGlobal.isOffLineMode = true;
		CCGlobal.device = null;
		CCGlobal.initDirs ();
		UIController.GetInstance ().OpenWifiConnectView ();
	}

	public void OnClickConnect(){
		string ssid = PiMessage.getCurrentSSID ();
		if (string.IsNullOrEmpty (ssid)) {
			Toast.getInstance ().Show (StringRes.GetStringByName ("wifi_connect_camera_first"));
			return;
		}
		X1Device device = CCGlobal.getDeviceFromFileBySSID (ssid);
		if (device == null) {
			// A camera not yet saved is added with empty values before the search starts, so it
			// stays saved whatever the search gives.
			device = new X1Device (ssid, string.Empty, string.Empty);
			CCGlobal.addDevices (device);
		}
		mDevice = device;
		UIController.GetInstance ().mMidDialog.Show (StringRes.GetStringByName ("device_connecting"), 15);
		UNTool.getInstance ().sendSearchDevice ();
	}

	public void OnClickOffline(){
		CCGlobal.isOffLineMode = true;
		UIController.GetInstance ().OpenMainView (1);
	}

	public void handleUNToolCallback(IOCtrlReturnMsg rtnMsg){
		// Replies that arrive before any Connect press are dropped, because mDevice is only set
		// there.
		if (mDevice == null) {
			return;
		}
		switch (rtnMsg.getIOCTRLType ()) {
		case IOTYPE.AW_IOTYPE_USER_IPCAM_SEARCH_DEVICE:
			// Integer division drops trailing bytes short of a full record. For example, a length
			// of two and a half records gives a count of two.
			int count = rtnMsg.getLen () / UNIOCtrlDefs.LanSearchInfo.getTotalSize ();
			UNIOCtrlDefs.LanSearchInfo found = null;
			for (int i = 0; i < count; i++) {
				UNIOCtrlDefs.LanSearchInfo info = new UNIOCtrlDefs.LanSearchInfo (rtnMsg.getData (), i);
				// The first record is kept unless a later one carries the saved UID. A matching
				// record therefore wins over the first one, and if several match, the last of them
				// is used.
				if (found == null || getString (info.UID) == mDevice.getUid ()) {
					found = info;
				}
			}
			if (found == null) {
				showConnectFailDialog ();
				return;
			}
			string uid = getString (found.UID);
			mDevice.setUid (uid);
			mDevice.setIp (getString (found.IP));
			mDevice.setPort (found.port);
			mDevice.setState (X1Device.STATE_CONNECTING);
			CCGlobal.modifyDevValueInFileBySSID (mDevice.getSsid (), CCGlobal.XTAG_UID, uid);
			UNTool.getInstance ().sendConnectDevice (uid, mDevice.getPassword ());
			break;
		case IOTYPE.AW_IOTYPE_USER_IPCAM_CONNECT_SUCESS:
			mDevice.setSid (rtnMsg.getSid ());
			mDevice.setState (X1Device.STATE_SUCCESS);
			CCGlobal.device = mDevice;
			CCGlobal.isOffLineMode = false;
			UNTool.getInstance ().sendIOCtrlMsg (new IOCtrlMessage (mDevice.getSid (), IOTYPE.NAT_CMD_GET_CONFIG, UNIOCtrlDefs.AW_cdr_set_cmd.combindContent (1), UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize ()));
			UIController.GetInstance ().mMidDialog.Close ();
			UIController.GetInstance ().OpenMainView (0);
			break;
		case IOTYPE.AW_IOTYPE_USER_IPCAM_CONNECT_FAILED:
			mDevice.setState (X1Device.STATE_FAIL);
			showConnectFailDialog ();
			break;
		}
	}

	private void showConnectFailDialog(){
		UIController.GetInstance ().mMidDialog.Show (StringRes.GetStringByName ("device_connect_overtime"), () => {});
	}

	/// <summary>
	/// Fields are fixed-size byte arrays padded with NULs. Trailing NULs are cut first, then
	/// surrounding spaces, so "ab" followed by three zero bytes gives "ab".
	/// </summary>
	private static string getString(byte[] b){
		return Encoding.ASCII.GetString (b).TrimEnd ('\0').Trim ();
	}
}
