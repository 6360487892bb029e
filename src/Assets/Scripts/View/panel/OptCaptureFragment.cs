/*
 * Capture options page of the preview: normal, timing, lapse and auto toggles, with one slider
 * shared by the three timed modes. A toggle click sets up the slider for its mode, then resets all
 * three capture settings on the device object to 0 and sends each reset through the parent.
 * Releasing the slider clears the other two settings, stores its whole-number value under the mode
 * in cmdTag, and sends it. On enable, refreshViews picks the mode from the stored settings or from
 * the toggle already on.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptCaptureFragment : MonoBehaviour {
	public Toggle mToggleNormal;
	public Toggle mToggleTiming;
	public Toggle mToggleLapse;
	public Toggle mToggleAuto;
	public Slider mSlider;
	public Image mImageSliderBack; 

	public Sprite drawable_auto;
	public Sprite drawable_auto_lan;
	public Sprite drawable_timing;
	public Sprite drawable_timing_lan;
	public Sprite drawable_lapse;
	public Sprite drawable_lapse_lan;

	private PreviewView mParent;

	/// <summary>
	/// Which timed mode the slider edits; IOTYPE_NULL means normal capture with the slider hidden.
	/// </summary>
	private IOTYPE cmdTag=IOTYPE.IOTYPE_NULL;

	public void SetParent(PreviewView parent){
		this.mParent=parent;
	}

	void Awake(){
		mSlider.gameObject.SetActive (false);
	}
	void OnEnable(){
		if (mParent) {
			// Tells the parent this is page 1 (record is 0, slow record 2).
			mParent.refreshPagesView (1);
			refreshViews ();
		}
	}

	public void OnClickToggleNormal(){
		Debug.Log ("OnClickToggleNormal");
		setNormalCaptureView ();
		sendNormalCaptureOption ();
	}

	public void OnClickToggleTiming(){
		Debug.Log ("OnClickToggleTiming");
		setTimingView ();
		sendNormalCaptureOption ();
	}

	public void OnClickToggleLapse(){
		Debug.Log ("OnClickToggleLapse");
		setLapseView ();
		sendNormalCaptureOption ();
	}

	public void OnClickToggleAuto(){
		Debug.Log ("OnClickToggleAuto");
		setAutoView ();
		sendNormalCaptureOption ();
	}

	public void OnStopTrackingTouch(float v){
		int value = (int)v;
		Debug.Log("OnStopTrackingTouch"+v);

		// Clearing all three first keeps at most one capture setting nonzero.
		CCGlobal.device.setCapture_time (0);
		CCGlobal.device.setCapture_notion (0);
		CCGlobal.device.setCapture_auto (0);

		// Example: slider at 2.0 in timing mode stores capture_time 2 and sends
		// NAT_CMD_TIME_TAKE_PHOTO with 2.
		switch (cmdTag) {
		case IOTYPE.NAT_CMD_TIME_TAKE_PHOTO:
			CCGlobal.device.setCapture_time (value);
			break;
		case IOTYPE.NAT_CMD_AUTO_TIME_TAKE_PHOTO:
			CCGlobal.device.setCapture_auto (value);
			break;
		case IOTYPE.NAT_CMD_NOTION_TAKE_PHOTO:
			CCGlobal.device.setCapture_notion (value);
			break;
		default:
			break;
		}

		if (cmdTag != IOTYPE.IOTYPE_NULL && null!=this.mParent) {

			mParent.handleSeekBarCallBack (cmdTag, value);
		}
	}

	void setNormalCaptureView(){
		cmdTag = IOTYPE.IOTYPE_NULL;
		mSlider.gameObject.SetActive (false);
	}
	/// <summary>
	/// Needs mParent set; it runs after the view setup, so every mode switch resets the slider to 0
	/// rather than keeping the stored value.
	/// </summary>
	void sendNormalCaptureOption(){
		IOTYPE cmd = IOTYPE.NAT_CMD_TIME_TAKE_PHOTO;
		CCGlobal.device.setCapture_time (0);
		mParent.handleSeekBarCallBack (cmd, 0);

		cmd = IOTYPE.NAT_CMD_AUTO_TIME_TAKE_PHOTO;
		CCGlobal.device.setCapture_auto (0);
		mParent.handleSeekBarCallBack (cmd, 0);

		cmd = IOTYPE.NAT_CMD_NOTION_TAKE_PHOTO;
		CCGlobal.device.setCapture_notion (0);
		mParent.handleSeekBarCallBack (cmd, 0);
		mSlider.value = 0;
	}

	void setAutoView(){
		cmdTag = IOTYPE.NAT_CMD_AUTO_TIME_TAKE_PHOTO;
		mSlider.gameObject.SetActive (true);
		// Portrait screens use the first sprite, landscape ones the _lan variant.
		mImageSliderBack.sprite = Screen.height > Screen.width ? drawable_auto : drawable_auto_lan;
		// Switching the slider's first persistent listener off keeps the programmatic value change
		// below from firing it.
		mSlider.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.Off);
		// Auto allows 0 to 5, timing 0 to 4, lapse 0 to 3.
		mSlider.maxValue = 5;
		mSlider.value = CCGlobal.device.getCapture_auto ();
		mSlider.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
	}
	void setTimingView(){
		cmdTag = IOTYPE.NAT_CMD_TIME_TAKE_PHOTO;
		mSlider.gameObject.SetActive (true);
		mImageSliderBack.sprite = Screen.height > Screen.width ? drawable_timing : drawable_timing_lan;
		mSlider.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.Off);
		mSlider.maxValue = 4;
		mSlider.value = CCGlobal.device.getCapture_time ();
		mSlider.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
	}
	void setLapseView(){
		cmdTag = IOTYPE.NAT_CMD_NOTION_TAKE_PHOTO;
		mSlider.gameObject.SetActive (true);
		mImageSliderBack.sprite = Screen.height > Screen.width ? drawable_lapse : drawable_lapse_lan;
		mSlider.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.Off);
		mSlider.value = CCGlobal.device.getCapture_notion ();
		mSlider.maxValue = 3;
		mSlider.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
	}

	public void refreshViews(){
		int captureTime=CCGlobal.device.getCapture_time();
		int captureAuto=CCGlobal.device.getCapture_auto();
		int captureNotion=CCGlobal.device.getCapture_notion();
		// Priority is timing, then lapse, then auto; a mode wins if its stored value is above 0 or
		// its toggle is already on.
		if(captureTime>0 || mToggleTiming.isOn){
			mToggleNormal.isOn=false;
			mToggleTiming.isOn=true;
			mToggleLapse.isOn=false;
			mToggleAuto.isOn=false;
			setTimingView();
		}else if(captureNotion>0 || mToggleLapse.isOn){
			mToggleNormal.isOn=false;
			mToggleTiming.isOn=false;
			mToggleLapse.isOn=true;
			mToggleAuto.isOn=false;
			setLapseView();
		}else if(captureAuto>0 || mToggleAuto.isOn){
			mToggleNormal.isOn=false;
			mToggleTiming.isOn=false;
			mToggleLapse.isOn=false;
			mToggleAuto.isOn=true;
			setAutoView();
		}else{
			mToggleNormal.isOn=true;
			setNormalCaptureView();
		}
	}
}
