/*
 * Overlay for the landscape preview. It labels the three mode switch toggles, mirrors the
 * preview's current page and the 3D view's show mode in its toggles, and shows a button panel when
 * the user taps empty screen. Mode toggles call OnShowModeChange, which writes the mode to the 3D
 * view; SetToggleOn only drives the toggles from the stored mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LandscapePanel : MonoBehaviour {

	private Vector3 mMouseButtonDownPos;

	public GameObject mButtonPanelObj;
	public GameObject mStatePanelObj;
	public Toggle[] mSwitchToggles;

	public ToggleGroup mToggleGroup;
	public Toggle mGravityToggle;
	public Toggle mCamDevDirToggle;

	public GameObject mBackButtonObj;

	public void Awake(){
		mBackButtonObj.GetComponentInChildren<Text> ().text = StringRes.GetStringByName ("back");
		// Assumes mSwitchToggles holds at least three entries, in record, capture, slow order.
		foreach (Text txt in mSwitchToggles[0].GetComponentsInChildren<Text> ()) {
			txt.text = StringRes.GetStringByName ("video_record");
		}
		foreach (Text txt in mSwitchToggles[1].GetComponentsInChildren<Text> ()) {
			txt.text = StringRes.GetStringByName ("video_capture");
		}
		foreach (Text txt in mSwitchToggles[2].GetComponentsInChildren<Text> ()) {
			txt.text = StringRes.GetStringByName ("video_slow_photography");
		}
	}
	void OnEnable () {
		mButtonPanelObj.SetActive (false);
		mStatePanelObj.SetActive (false);

		for (int i = 0; i < mSwitchToggles.Length; i++) {
			// Exactly the toggle whose index equals the preview's current page is on.
			mSwitchToggles [i].isOn = i == UIController.GetInstance ().mMainView.mPreviewView.currentIndex;
		}
		SetToggleOn ((int)UIController.GetInstance ().mThreeDView.mShowModeType);
	}
	void Update () {
		// A press only counts when it starts outside any UI element, checked for the mouse and for
		// touch 0.
		if (Input.GetMouseButtonDown (0) && !EventSystem.current.IsPointerOverGameObject () && !EventSystem.current.IsPointerOverGameObject (0)) {
			mMouseButtonDownPos = Input.mousePosition;
		} else if (Input.GetMouseButtonUp (0)) {
			// A second release within 0.25 s cancels the pending toggle, so a double tap leaves
			// the panel as it was.
			if (IsInvoking ("OpenUIObj")) {
				CancelInvoke ("OpenUIObj");
			} else if (!EventSystem.current.IsPointerOverGameObject ()) {
				// A tap is a release within 10 pixels of the press, since 10 squared is 100; a
				// move of (6, 8) gives exactly 100 and does not count.
				if ((Input.mousePosition - mMouseButtonDownPos).sqrMagnitude < 100) {
					Invoke ("OpenUIObj", 0.25f);
				}
			}
			mMouseButtonDownPos = Vector3.zero;
		}
	}
	void OpenUIObj(){
		if (mButtonPanelObj.activeSelf) {
			mButtonPanelObj.SetActive (false);
		} else {
			mButtonPanelObj.SetActive (true);
			GetComponent<Animation> ().Play ();
		}
	}

	public void showLanOptSettingView(){
		mButtonPanelObj.SetActive (false);
		mStatePanelObj.SetActive (true);
	}

	/// <summary>
	/// Mode value i selects child i - 1 of the toggle group, so 1 selects the first child; 0 or a
	/// value past the child count leaves all toggles off.
	/// </summary>
	void SetToggleOn(int i){
		mToggleGroup.SetAllTogglesOff ();
		foreach (Toggle one in mToggleGroup.GetComponentsInChildren<Toggle>()) {
			one.isOn = false;
		}
		if (i > 0 && i <= mToggleGroup.transform.childCount) {
			mToggleGroup.transform.GetChild (i - 1).GetComponent<Toggle> ().isOn = true;
		}
		UIController.GetInstance ().mThreeDView.SetGravityAndCamDirToggle (mGravityToggle, mCamDevDirToggle);
		// The back button shows only in VR mode.
		mBackButtonObj.SetActive (i == (int)ThreeDView.ShowModeType.SMT_VR);
	}

	public void OnShowModeChange(int v){
		// The none value re-syncs the toggles to the stored mode instead of changing it.
		if (v == (int)ThreeDView.ShowModeType.SMT_NONE) {
			SetToggleOn ((int)UIController.GetInstance ().mThreeDView.mShowModeType);
			return;
		}
		mBackButtonObj.SetActive (v == (int)ThreeDView.ShowModeType.SMT_VR);
		UIController.GetInstance ().mThreeDView.mShowModeType = (ThreeDView.ShowModeType)v;
		UIController.GetInstance ().mThreeDView.SetGravityAndCamDirToggle (mGravityToggle, mCamDevDirToggle);
	}
		
	public void OnClickInfoButton(){
		if (!UIController.GetInstance ().mMainView.mPreviewView.CheckIsRecordingOrCountCapture ()) {
			UIController.GetInstance ().OpenInfoView ();
		}
	}

	public void OnClickBack(){
		// Restores the previous mode: toggles first, then OnShowModeChange stores it and updates
		// the back button.
		SetToggleOn ((int)UIController.GetInstance ().mThreeDView.mLastShowModeType);
		OnShowModeChange ((int)UIController.GetInstance ().mThreeDView.mLastShowModeType);
	}
}
