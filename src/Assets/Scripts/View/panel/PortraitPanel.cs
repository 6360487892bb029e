/*
 * Portrait counterpart of the landscape panel's mode toggles: keeps the show-mode toggle group and
 * the gravity and camera-direction toggles in step with the 3D view, with no back button and no
 * tap handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PortraitPanel : MonoBehaviour {
	public ToggleGroup mToggleGroup;
	public Toggle mGravityToggle;
	public Toggle mCamDevDirToggle;

	void OnEnable () {
		SetToggleOn ((int)UIController.GetInstance ().mThreeDView.mShowModeType);
	}

	void SetToggleOn(int i){
		mToggleGroup.SetAllTogglesOff ();
		foreach (Toggle one in mToggleGroup.GetComponentsInChildren<Toggle>()) {
			one.isOn = false;
		}
		// Value i selects child i - 1; 0 or out of range leaves all toggles off.
		if (i > 0 && i <= mToggleGroup.transform.childCount) {
			mToggleGroup.transform.GetChild (i - 1).GetComponent<Toggle> ().isOn = true;
		}
		UIController.GetInstance ().mThreeDView.SetGravityAndCamDirToggle (mGravityToggle, mCamDevDirToggle);
	}


	public void OnShowModeChange(int v){
		if (v == (int)ThreeDView.ShowModeType.SMT_NONE) {
			SetToggleOn ((int)UIController.GetInstance ().mThreeDView.mShowModeType);
			return;
		}
		UIController.GetInstance ().mThreeDView.mShowModeType = (ThreeDView.ShowModeType)v;
		UIController.GetInstance ().mThreeDView.SetGravityAndCamDirToggle (mGravityToggle, mCamDevDirToggle);
	}
	public void OnClickInfoButton(){
		// The info view opens only when the preview is not recording or counting down a capture.
		if (!UIController.GetInstance ().mMainView.mPreviewView.CheckIsRecordingOrCountCapture ()) {
			UIController.GetInstance ().OpenInfoView ();
		}
	}
}
