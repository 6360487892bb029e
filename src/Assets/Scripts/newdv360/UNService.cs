/*
 * Unity component that owns the native network client. Awake stores the singleton and initializes
 * the client, and the public methods forward commands to UNJni. Update takes at most one native
 * message per frame, copies its buffers into managed arrays and hands it to UNTool. getInstance
 * returns null until Awake has run.
 */
using System;
using System.Runtime.InteropServices;




using UnityEngine;



public class UNService : MonoBehaviour {
	
	private static UNService mInstance = null;
	
	public static UNService getInstance() {
		return mInstance;
	}
	
	void Awake()
	{
		// A later Awake on another instance overwrites this field, so the last one to wake wins.
		mInstance = this;
		
		UNJni.UnityInitNetClient();
	}
	public void SearchDevice () {
		int result = UNJni.UnitySearchDevice();
		if(result <=0 ) {
			Debug.Log("Create Search Device Thread Failed!");
		}
	}
	
	public void Update () {
		int sid = 0;
		int ioCtrlType = 0;
		byte[] uid = null;
		byte[] data = null;
		System.IntPtr uidBuffer = System.IntPtr.Zero;
		int uidBufferLen = 0;
		System.IntPtr dataBuffer = System.IntPtr.Zero;
		int dataBufferLen = 0;
		
		// Only one message is taken per frame, so a burst of N messages needs N frames to be
		// delivered.
		if(UNJni.UnityGetMessage(ref sid, ref uidBuffer, ref uidBufferLen, ref ioCtrlType, ref dataBuffer, ref dataBufferLen)) {
			
			// A zero length leaves uid or data null, so handlers must accept null arrays.
			if(uidBufferLen != 0) {
				uid = new byte[uidBufferLen];
				Marshal.Copy(uidBuffer, uid, 0, uidBufferLen);
			}
			
			if(dataBufferLen != 0) {
				data = new byte[dataBufferLen];
				Marshal.Copy(dataBuffer, data, 0, dataBufferLen);
			}
			
			// The raw int is cast to IOTYPE with no range check.
			IOCtrlReturnMsg msg = new IOCtrlReturnMsg(sid, uid, (IOTYPE)ioCtrlType, data, dataBufferLen);
			respCallbackMsg(msg);
		}
	}
	
	private void respCallbackMsg(IOCtrlReturnMsg msg) {
		UNTool.getInstance().respIOCtrlMsg(msg);
	}

	/// <summary>
	/// A null or empty uid or pwd is logged and ignored. The sid returned by the native call is
	/// only logged, never kept.
	/// </summary>
	public void connectDevice(String uid, String pwd) {
		if(string.IsNullOrEmpty(uid)) {
			Debug.LogError("connectDevice() UID = NULL!");
			return;
		}
		if(string.IsNullOrEmpty(pwd)) {
			Debug.LogError("connectDevice() PWD = NULL!");
			return;
		}
		int sid = UNJni.UnityConnectDevice(uid, pwd);
		Debug.Log("connectDevice() sid = " + sid);
	}

	public void sendIOCtrl(IOCtrlMessage ioCtrlMessage) {
		Debug.Log (string.Format ("==========> <color=yellow>{0:g}</color>", ioCtrlMessage.getIOCtrlType()));
		UNJni.UnitySendIOCtrl(ioCtrlMessage.getSid (), (int)ioCtrlMessage.getIOCtrlType(), ioCtrlMessage.getIOCtrlData (), ioCtrlMessage.getIOCtrlDataSize ());
	}
	
	public void startVideoStream(int sid) {
		Debug.Log("startVideoStream sid = " + sid);
		// Each call runs on a new thread, so the method returns at once. Separate threads give no
		// ordering, so a stop may run before an earlier start finishes.
		new System.Threading.Thread(new System.Threading.ThreadStart(delegate {
			UNJni.UnityStartIpcamStream(sid);
		})).Start();
	}
	
	public void stopVideoStream(int sid) {
		Debug.Log("stopVideoStream sid = " + sid);
		new System.Threading.Thread(new System.Threading.ThreadStart(delegate {
			UNJni.UnityStopIpcamStream(sid);
		})).Start();
	}
	
	public void disConnectDevice(int sid) {
		Debug.Log ("disConnectDevice() sid = " + sid);
		UNJni.UnityDisConnectDevice(sid);
	}
	
	public void deInitService() {
		Debug.Log ("deInitService()");
		UNJni.UnityDeInitNetClient();
	}
}
