/*
 * Slow-record page with one option: the 1080 toggle stores video size 0 and sends it through the
 * parent; refreshViews does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptSlowRecordFragment : MonoBehaviour {
	private PreviewView mParent;
	private IOTYPE cmdTag = IOTYPE.NAT_CMD_SLOW_RECORD_VEDIO_SIZE;

	public void SetParent(PreviewView parent){
		this.mParent = parent;
	}

	void OnEnable(){
		if (mParent) {
			// Page index 2 of the preview.
			mParent.refreshPagesView (2);
			refreshViews ();
		}
	}

	public void OnClickToggle1080(){
		if (mParent) {
			Debug.Log ("OnClickToggle1080");
			CCGlobal.device.setSlow_record_video_size (0);
			mParent.handleSeekBarCallBack (cmdTag, 0);
		}
	}

	public void refreshViews(){
	}
}
