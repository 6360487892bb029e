/*
 * Record options page: normal, loop and slow toggles sharing one slider for duration and delay
 * time. It works like the capture page: a toggle sets up the slider, then zeroes both record
 * settings on the device object and sends each through the parent. Releasing the slider stores the
 * value under cmdTag's setting and sends it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptRecordFragment : MonoBehaviour{
	public Toggle mToggleNormal;
	public Toggle mToggleLoop;
	public Toggle mToggleSlow;
	public Slider mSliderRecode;
	public Image mImageSliderBack; 

	public Sprite drawable_duration;
	public Sprite drawable_duration_lan;
	public Sprite drawable_delay_tm;
	public Sprite drawable_delay_tm_lan;

	private PreviewView mParent;

	private IOTYPE cmdTag=IOTYPE.IOTYPE_NULL;

	public void SetParent(PreviewView parent){
		this.mParent=parent;
	}

	void Awake(){
		mSliderRecode.gameObject.SetActive (false);
	}
	void OnEnable(){
		if (mParent) {
			// Page index 0 of the preview.
			mParent.refreshPagesView (0);
			refreshViews ();
		}
	}

	public void OnClickToggleNormal(){
		Debug.Log ("OnClickToggleNormal");
		setNormalRecordView ();
		sendNormalRecordOption ();
	}

	public void OnClickToggleLoop(){
		Debug.Log ("OnClickToggleLoop");
		setDurationView ();
		sendNormalRecordOption ();
	}

	public void OnClickToggleSlow(){
		Debug.Log ("OnClickToggleSlow");
		setDelayTmView ();
		sendNormalRecordOption ();
	}
	void sendNormalRecordOption(){
		IOTYPE cmd = IOTYPE.NAT_CMD_SET_RECORDER_DURATION;
		CCGlobal.device.setRecord_duration (0);
		mParent.handleSeekBarCallBack (cmd, 0);

		cmd = IOTYPE.NAT_CMD_SET_RECORDER_DELAY_TIME;
		CCGlobal.device.setRecord_delay_tm (0);
		mParent.handleSeekBarCallBack (cmd, 0);
		mSliderRecode.value = 0;
	}

	void setNormalRecordView(){
		cmdTag = IOTYPE.IOTYPE_NULL;
		mSliderRecode.gameObject.SetActive (false);
	}
	void setDurationView(){
		cmdTag = IOTYPE.NAT_CMD_SET_RECORDER_DURATION;
		mSliderRecode.gameObject.SetActive (true);
		mImageSliderBack.sprite = Screen.height > Screen.width ? drawable_duration : drawable_duration_lan;
		// Listener 0 is off while the stored value loads, so loading does not count as a user
		// change.
		mSliderRecode.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.Off);
		// Loop mode edits record duration from 0 to 3, slow mode the delay time from 0 to 6.
		mSliderRecode.value = CCGlobal.device.getRecord_duration ();
		mSliderRecode.maxValue = 3;
		mSliderRecode.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
	}
	void setDelayTmView(){
		cmdTag = IOTYPE.NAT_CMD_SET_RECORDER_DELAY_TIME;
		mSliderRecode.gameObject.SetActive (true);
		mImageSliderBack.sprite = Screen.height > Screen.width ? drawable_delay_tm : drawable_delay_tm_lan;
		mSliderRecode.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.Off);
		mSliderRecode.maxValue = 6;
		mSliderRecode.value = CCGlobal.device.getRecord_delay_tm ();
		mSliderRecode.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
	}

	public void OnStopTrackingTouch(float v){
		int value = (int)v;
		Debug.Log("OnStopTrackingTouch"+v);

		// Both are cleared first so only the current mode's setting stays nonzero; in normal mode
		// both end at 0 and nothing is sent.
		CCGlobal.device.setRecord_duration (0);
		CCGlobal.device.setRecord_delay_tm (0);

		switch (cmdTag) {
		case IOTYPE.NAT_CMD_SET_RECORDER_DURATION:
			CCGlobal.device.setRecord_duration (value);
			break;
		case IOTYPE.NAT_CMD_SET_RECORDER_DELAY_TIME:
			CCGlobal.device.setRecord_delay_tm (value);
			break;
		default:
			break;
		}

		if (cmdTag != IOTYPE.IOTYPE_NULL && null!=this.mParent) {
			mParent.handleSeekBarCallBack (cmdTag, value);
		}
	}
		
	public void refreshViews(){
		// Does nothing when no device object exists.
		if (CCGlobal.device != null) {
			int recordDuration = CCGlobal.device.getRecord_duration ();
			int recordDelayTm = CCGlobal.device.getRecord_delay_tm ();
			// Slow mode takes priority over loop when both have values.
			if (recordDelayTm > 0 || mToggleSlow.isOn) {
				mToggleNormal.isOn = false;
				mToggleLoop.isOn = false;
				mToggleSlow.isOn = true;
				setDelayTmView ();
			} else if (recordDuration > 0 || mToggleLoop.isOn) {
				mToggleNormal.isOn = false;
				mToggleLoop.isOn = true;
				mToggleSlow.isOn = false;
				setDurationView ();
			} else {
				mToggleNormal.isOn = true;
				setNormalRecordView ();
			}
		}
	}
}
