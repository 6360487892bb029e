/*
 * Switches between three views (preview, gallery, settings), each paired with a toggle in a switch
 * bar, so only one view shows at a time. Each Open method first re-asserts the toggle when its
 * view is already showing. It then applies guards that can refuse the switch: a running file
 * download shows a toast, offline mode shows a dialog offering the Wi-Fi connect view, and an
 * active recording or countdown capture in the preview blocks silently. Only when every guard
 * passes does CloseAll clear all toggles and views before the target is enabled. Device responses
 * are sent on to all three views.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainView : MonoBehaviour {
	public PreviewView mPreviewView;
	public GalleryView mGalleryView;
	public SettingView mSettingView;
	
	public Toggle mPreviewToggle;
	public Toggle mGalleryToggle;
	public Toggle mSettingToggle;
	public GameObject mSwitchBar;

	public MainView(){
	}
	/// <summary>
	/// Turns every toggle off and hides every view, so the caller can re-enable exactly one.
	/// </summary>
	void CloseAll(){
		mPreviewToggle.isOn = false;
		mGalleryToggle.isOn = false;
		mSettingToggle.isOn = false;

		mPreviewView.gameObject.SetActive (false);
		mGalleryView.gameObject.SetActive (false);
		mSettingView.gameObject.SetActive (false);
	}
	public void OpenPreviewView(){
		// Already open: only puts the toggle back on, leaving the view's state untouched.
		if (mPreviewView.gameObject.activeSelf) {
			mPreviewToggle.isOn = true;
			return;
		}
		if (FileDevFragment.isDownLoad==true) {
			Toast.getInstance().Show(StringRes.GetStringByName("file_download_no_opt"));
			return ;
		}
		if(CCGlobal.isOffLineMode==true){
			// Confirming opens the Wi-Fi connect view; the second, empty callback just lets the
			// dialog close.
			UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("current_is_offline"), () => {
				UIController.GetInstance().OpenWifiConnectView();
			}, () => {
			});
			return;
		}
		CloseAll ();
		mPreviewToggle.isOn = true;
		mPreviewView.gameObject.SetActive (true);
	}
	public void OpenGalleryView(){
		if (mGalleryView.gameObject.activeSelf) {
			mGalleryToggle.isOn = true;
			return;
		}
		// Unlike the other two, the gallery skips the download and offline checks and only refuses
		// during recording or countdown capture.
		if (mPreviewView.CheckIsRecordingOrCountCapture ()) {
			return;
		}
		CloseAll ();
		mGalleryToggle.isOn = true;
		mGalleryView.gameObject.SetActive (true);
	}
	public void OpenSettingView(){
		if (mSettingView.gameObject.activeSelf) {
			mSettingToggle.isOn = true;
			return;
		}
		if (FileDevFragment.isDownLoad==true) {
			Toast.getInstance().Show(StringRes.GetStringByName("file_download_no_opt"));
			return ;
		}
		if(CCGlobal.isOffLineMode==true){
			UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("current_is_offline"), () => {
				UIController.GetInstance().OpenWifiConnectView();
			}, () => {
			});
			return;
		}
		if (mPreviewView.CheckIsRecordingOrCountCapture ()) {
			return;
		}
		CloseAll ();
		mSettingToggle.isOn = true;
		mSettingView.gameObject.SetActive (true);
	}

	public void handleUNToolCallback(IOCtrlReturnMsg rtnMsg){
		if (rtnMsg.getIOCTRLType () != IOTYPE.IOTYPE_NULL) {
			// A successful deinit response is dropped here; every other non-null response type
			// reaches the views.
			if ((int)rtnMsg.getIOCTRLType() == UNTool.RESP_DEINIT_SUCCESS) {
			} else {
				RefreshUICallBack (rtnMsg);
			}
		}
	}
	private void RefreshUICallBack(IOCtrlReturnMsg rtnMsg){
		if (rtnMsg.getIOCTRLType () == IOTYPE.AW_IOTYPE_USER_IPCAM_TIMEOUT_RECONNECT_RESP) {
		}
		// Each view is null-checked, so a missing reference skips only that view.
		if(mPreviewView!=null) mPreviewView.refreshUI (rtnMsg);
		if(mGalleryView!=null) mGalleryView.refreshUI (rtnMsg);
		if(mSettingView!=null) mSettingView.refreshUI (rtnMsg);
	}
		
	public void OnWindowsSizeChanged(){
		mSwitchBar.SetActive (true);
		mPreviewView.OnWindowsSizeChanged ();
	}
}
