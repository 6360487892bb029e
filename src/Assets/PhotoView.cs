/*
 * Shows a list of photos or videos one at a time on top of the shared 3D view, with paging,
 * display-mode selection, saving and a tap-to-toggle control overlay. Open stores the names, URLs
 * and type before activating the object, so OnEnable can read them to either load the current
 * photo through the image view or choose a player controller and load the video. The chosen
 * controller sits in a static field that VideoView copies when it opens. OnDisable closes the 3D
 * view, frees the photo texture and stops and unloads a video.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;
using System;
using UnityEngine.EventSystems;
using System.Runtime.InteropServices;
using System.IO;

public class ShowPhotosView : MonoBehaviour {

	/// <summary>
	/// Kept within 0..mUrls.Length-1 by SetCurrnetIndex, which wraps around at both ends.
	/// </summary>
	private int mCurrnetIndex;//当前播放图片的位置

	public Text mIndexText;//当前下表位置和处理个数的显示信息

	public Text mTitle;//播放名称

	public Dropdown mShowModeDropdown;

	public GameObject mUIObj;

	public Toggle mGravityToggle;

	public Toggle mCamDevDirToggle;

	public GameObject mSaveTexButtonObj;

	/// <summary>
	/// Screen position of the last press that began off the UI; reset to zero on every release.
	/// </summary>
	private Vector3 mMouseButtonDownPos;

    public ShareDialog mShareDialog;

	private string[] mNames;

	private string[] mUrls;

	private ThreeDView.ThreeDType mThreeDType;

	public VideoView mVideoView;//视频展示板

	/// <summary>
	/// Static so VideoView.Open can pick up the controller chosen in OnEnable; it has to be
	/// assigned before mVideoView.Open runs.
	/// </summary>
	public static IMediaPlayerCtrlBase mMediaPlayerCtrl;

	public ImageView mImageView;

    public Sprite mShareSptire;

    public Image mSaveButtonImage;

	private void Awake()
	{
        // On mobile the save button shows the share sprite instead of its default.
        if (Application.isMobilePlatform)
        {
            mSaveButtonImage.sprite = mShareSptire;
        }

        if (!Application.isMobilePlatform) {
			// Option texts must parse as integers equal to ShowModeType values, or int.Parse
			// throws; the break stops after the first match, so removing inside the loop skips
			// nothing.
			for (int i = 0; i < mShowModeDropdown.options.Count; i++) {
				if (int.Parse(mShowModeDropdown.options[i].text) == (int)ThreeDView.ShowModeType.SMT_VR) {
					mShowModeDropdown.options.RemoveAt (i);
					break;
				}
			}
		}
	}

	public void Open(ThreeDView.ThreeDType threedType,string[] names,string[] urls,int index)
	{
		// These are set before SetActive(true) because activation runs OnEnable, which reads them;
		// names is indexed with positions wrapped by the length of urls, so it needs at least as
		// many entries.
		mNames = names;
		mUrls = urls;
		mThreeDType = threedType;
		SetCurrnetIndex(index);
		gameObject.SetActive(true);
	}

	private void SetShowModeDropdownValue(ThreeDView.ShowModeType showModeType)
	{
		// Selects the option whose text parses to the given mode number; with no match the value
		// is unchanged, with duplicates the last match wins.
		for (int i = 0; i < mShowModeDropdown.options.Count; i++) {
			if (int.Parse(mShowModeDropdown.options [i].text) == (int)showModeType) {
				mShowModeDropdown.value = i;
			}
		}
	}

	private void OnEnable()
	{
        Debug.Log("ShowPhotosView OnEnable()");
		Screen.orientation = ScreenOrientation.AutoRotation;
		mVideoView.gameObject.SetActive (false);
		mImageView.gameObject.SetActive (false);
        mShareDialog.gameObject.SetActive(false);
        mShowModeDropdown.Hide ();
		// Dropdown and toggles are synced with the mode stored on the shared 3D view, so the
		// choice carries over between openings.
		SetShowModeDropdownValue (UIController.GetInstance ().mThreeDView.mShowModeType);
		UIController.GetInstance ().mThreeDView.SetGravityAndCamDirToggle (mGravityToggle, mCamDevDirToggle);
		mSaveTexButtonObj.SetActive (true);
		if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_PHOTO) {
			UIController.GetInstance ().mThreeDView.Open (mThreeDType,true);
			StartCoroutine (mImageView.OpenPhoto (mUrls [mCurrnetIndex]));
			
		} else {
			string strPath = mUrls [mCurrnetIndex];
			// Windows always uses the Ijk controller and keeps the save button; other platforms
			// hide it for video.
			if (Application.platform == RuntimePlatform.WindowsPlayer||Application.platform == RuntimePlatform.WindowsEditor) {
				mMediaPlayerCtrl = GetComponent<IjkMediaPlayerCtrl> ();
			} else {
				mSaveTexButtonObj.SetActive (false);
				if (!mUrls [mCurrnetIndex].ToLower ().Contains ("http://") && PlayerPrefs.GetInt("video_hardware", 0) == 1) {
                    Debug.LogFormat("url : {0}", mUrls[mCurrnetIndex]);
                    if (!strPath.Contains("://"))
                    {
                        strPath = "file://" + mUrls[mCurrnetIndex];
                    }
                    mMediaPlayerCtrl = GetComponent<MediaPlayerCtrl> ();
				} else {
					//网络视频采用ijk播放
					mMediaPlayerCtrl = GetComponent<IjkMediaPlayerCtrl> ();
				}
			}
			
			// The controller must be chosen above before mVideoView.Open, which copies the static
			// field.
			UIController.GetInstance ().mThreeDView.Open (mThreeDType,false);
			mVideoView.Open ();
			mMediaPlayerCtrl.Init ();
			mMediaPlayerCtrl.Load (strPath);
		}
	}
	
	private void OnDisable()
	{


		// Unity objects test false once destroyed, so cleanup is skipped for objects already torn
		// down.
		if (UIController.GetInstance ().mThreeDView) {
			UIController.GetInstance ().mThreeDView.Close ();
		}
		if (mImageView) {
			mImageView.DestroyTexture ();
		}
		if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO) {
			mMediaPlayerCtrl.Stop ();
			mMediaPlayerCtrl.UnLoad ();
		}
	}

	private void Update()
	{
        // A press counts only if it starts off the UI, checked for the mouse and for the first
        // touch.
        if (Input.GetMouseButtonDown (0) &&
            !EventSystem.current.IsPointerOverGameObject() &&
            !EventSystem.current.IsPointerOverGameObject(0)) {
			mMouseButtonDownPos = Input.mousePosition;
		} else if (Input.GetMouseButtonUp (0)) {
			// A release while a toggle is still pending cancels it, so a quick double tap leaves
			// the overlay as it was.
			if (IsInvoking ("OpenUIObj")) {
				CancelInvoke ("OpenUIObj");
			} else {
				if (!EventSystem.current.IsPointerOverGameObject ()) {
					// A tap is a release off the UI that moved under 10 pixels (squared distance
					// under 100); e.g. press at (100,100), release at (106,107) gives 36+49=85, so
					// the overlay toggles after 0.25 s.
					if ((Input.mousePosition - mMouseButtonDownPos).sqrMagnitude < 100) {
						Invoke ("OpenUIObj", 0.25f);
					}
				}
			}
			mMouseButtonDownPos = Vector3.zero;
		}
	}

	private void OpenUIObj()
	{
		// When showing the overlay, the dropdown list is closed and the object's default animation
		// plays.
		if (mUIObj.activeSelf) {
			mUIObj.SetActive(false);
		} else {
			mUIObj.SetActive(true);
			mShowModeDropdown.Hide();
			GetComponent<Animation>().Play();
		}
	}

	public void OnClickBack()
	{
		UIController.GetInstance().OpenMainView();
	}

	private void SetCurrnetIndex(int index)
	{
		// Past the end wraps to 0 and below 0 to the last item: with 5 URLs, 5 becomes 0 and -1
		// becomes 4. The label is 1-based, so index 4 of 5 names shows 5/5. Both arrays must be
		// non-empty, or indexing mNames throws.
		mCurrnetIndex = index;
		if (mCurrnetIndex > mUrls.Length - 1)
		{
			mCurrnetIndex = 0;
		}
		if (mCurrnetIndex < 0)
		{
			mCurrnetIndex = mUrls.Length-1;
		}
		mTitle.text = mNames[mCurrnetIndex];
		mIndexText.text = string.Format("{0:D}/{1:D}", mCurrnetIndex + 1, mNames.Length);
	}

	public void OpenNextPhoto()
	{
		// Pre-increment passes the next index for SetCurrnetIndex to wrap; paging reloads through
		// the image view only.
		SetCurrnetIndex(++mCurrnetIndex);
		StartCoroutine(mImageView.OpenPhoto(mUrls[mCurrnetIndex]));
	}

	public void OpenLastPhoto()
	{
		SetCurrnetIndex(--mCurrnetIndex);
		StartCoroutine(mImageView.OpenPhoto(mUrls[mCurrnetIndex]));
	}

	public void OnShowModeChange(int index)
	{
		mSaveTexButtonObj.SetActive (true);
		// index is the dropdown position while the option text carries the mode number. Choosing
		// NONE changes nothing and resets the dropdown to the 3D view's current mode.
		if (int.Parse (mShowModeDropdown.options [index].text) == (int)ThreeDView.ShowModeType.SMT_NONE)
		{
			SetShowModeDropdownValue (UIController.GetInstance ().mThreeDView.mShowModeType);
			UIController.GetInstance ().mThreeDView.SetGravityAndCamDirToggle (mGravityToggle, mCamDevDirToggle);
		} else {
			// The save button was re-shown above, so only inner-sphere and VR hide it; VR also
			// hides the overlay.
			if (int.Parse (mShowModeDropdown.options [index].text) == (int)ThreeDView.ShowModeType.SMT_SPHERE_IN) {
				mSaveTexButtonObj.SetActive (false);
			}
			if (int.Parse (mShowModeDropdown.options [index].text) == (int)ThreeDView.ShowModeType.SMT_VR) {
				mSaveTexButtonObj.SetActive (false);
				mUIObj.SetActive (false);
			}
			UIController.GetInstance ().mThreeDView.mShowModeType = (ThreeDView.ShowModeType)(int.Parse (mShowModeDropdown.options [index].text));
			UIController.GetInstance ().mThreeDView.SetGravityAndCamDirToggle (mGravityToggle, mCamDevDirToggle);
		}
	}

	public void OnClickSaveButton()
	{

        string path = null;

        // The native folder picker returns a UTF-16 string pointer; a cancelled or invalid choice
        // fails Directory.Exists and shows a toast instead of saving.
        IntPtr openSelectDirectoryDialogReturnPtr = PiMessage.OpenSelectDirectoryDialog(System.Text.Encoding.Unicode.GetBytes ("选择保存位置"));
        path = Marshal.PtrToStringUni(openSelectDirectoryDialogReturnPtr);
        
        if (!Directory.Exists (path)) {
            path = null;
            Toast.getInstance().Show ("无法保存到这个位置！");
			return;
		}
		if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO) {
			// Video is paused and rewound to the start before saving.
			mMediaPlayerCtrl.Pause ();
			mMediaPlayerCtrl.SetSeekBarValue (0);
		}

		//保存图片
		int width=2048;
		// Defaults of 2048 wide and 30 fps stay when the type is neither photo nor video. For
		// video the rate is frameRate over totalTime, truncated: 900 over 30.0 gives 30.
		int frameRate = 30;
		if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_PHOTO) {
			width = mImageView.GetTextureWidth ();
		} else if (mThreeDType == ThreeDView.ThreeDType.TDT_SHOW_VIDEO) {
			//视频还需要获取视频的宽高信息
			FrameInfo unityFrameInfo=(FrameInfo)Marshal.PtrToStructure(UNJni.UnityGetUnityFrameInfo(), typeof(FrameInfo));
			width = unityFrameInfo.width;
			frameRate = (int)((unityFrameInfo.frameRate) / (unityFrameInfo.totalTime));
		}
        // Width is capped at the GPU's maximum texture size; a zero width ends the save here.
        if (width > SystemInfo.maxTextureSize)
        {
            width = SystemInfo.maxTextureSize;
        }
        if (width == 0)
        {
            return;
        }
        StartCoroutine(SaveTexture(mThreeDType, mNames[mCurrnetIndex], path, width,frameRate));
	}

	private IEnumerator SaveTexture(ThreeDView.ThreeDType type, string name, string path, int width,float frameRate)
	{
		// Waits for the 3D view's save to finish; on mobile a recorded save path then opens the
		// share dialog with the online state and the current item's URL.
		yield return StartCoroutine (UIController.GetInstance ().mThreeDView.SaveTexture (mThreeDType, mNames [mCurrnetIndex], path, width,frameRate));
        if (ThreeDView.mLastFileSavePath != null && Application.isMobilePlatform)
		{
			mShareDialog.Show (!CCGlobal.isOffLineMode, mUrls[mCurrnetIndex]);
		}
	}

	public void OnClickVideoHardwareInfoBuffon()
	{
		// Confirming returns to the main view and runs the gallery's top-right button action;
		// cancelling does nothing.
		UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("video_hardware"), delegate (){
			OnClickBack();
			UIController.GetInstance().mMainView.mGalleryView.OnClickFileTopRightButton();
		}, delegate (){
		});
	}

    /// <summary>
    /// Read from native memory with Marshal.PtrToStructure, so the field order and types must match
    /// the native struct: three ints, then a float.
    /// </summary>
    public struct FrameInfo
    {
        public int width;
        public int height;
        public int frameRate;
        public float totalTime;
    };

}
