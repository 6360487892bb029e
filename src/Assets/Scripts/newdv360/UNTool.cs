/*
 * Singleton facade between the UI and UNService. The send methods forward straight to
 * UNService.getInstance(). respIOCtrlMsg passes every incoming message to the Wi-Fi connect view
 * and then to the main view.
 */
using UnityEngine;
using System;

public class UNTool : MonoBehaviour{
	
	/**
	 * message code
	 */
	public static readonly int RESP_DEINIT_SUCCESS = 2468 ;

	private static UNTool mInstance = null;
	/// <summary>
	/// initTool sets this and deInitTool clears it. None of the forwarding methods check it.
	/// </summary>
	private bool isInitTool = false;
	
	public static UNTool getInstance() {
		return mInstance;
	}
	
	void Awake () {
		mInstance = this;
	}
	
	public void initTool() {
		Debug.Log("initTool() context = ");
		if(!isInitTool) {
			isInitTool = true;
		}
	}
	
	public void deInitTool() {
		Debug.Log ("deinitTool() context = ");
		isInitTool = false;
	}
	
	public void sendSearchDevice() {
		UNService.getInstance ().SearchDevice();
	}
	
	/// <summary>
	/// The Wi-Fi view is called first. A null view or an exception there stops delivery to the main
	/// view.
	/// </summary>
	public void respIOCtrlMsg(IOCtrlReturnMsg rtnMsg) {
		Debug.Log (string.Format ("<========= <color=yellow>{0:g}</color>", rtnMsg.getIOCTRLType ()));
		UIController.GetInstance ().mWifiConnectView.handleUNToolCallback (rtnMsg);
		UIController.GetInstance ().mMainView.handleUNToolCallback (rtnMsg);
	}
	
	public void sendConnectDevice(string uid, string pwd) {
		UNService.getInstance ().connectDevice (uid, pwd);
	}
	
	public void sendIOCtrlMsg(IOCtrlMessage ioCtrlMessage) {
		UNService.getInstance ().sendIOCtrl (ioCtrlMessage);
	}
	
	public void sendStartVideoStream(int sid) {
		UNService.getInstance ().startVideoStream (sid);
	}
	
	public void sendStopVideoStream(int sid) {
		Debug.Log (String.Format ("stopVideoStream() sid=<color=green>{0:D}</green>", sid));
		UNService.getInstance ().stopVideoStream (sid);
	}
}
