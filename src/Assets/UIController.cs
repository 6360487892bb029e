/*
 * Switches between the app's screens through a static instance set in Awake. Awake also starts
 * analytics on mobile, loads strings and settings, restores the preview mode and starts a
 * once-per-second Wi-Fi check. Each Open method first deactivates the six screens and closes the
 * 3D view, so only one screen shows. Update routes the Android back key to the active screen, asks
 * for a second press within 2.5 s before quitting, and forwards screen size changes to the main
 * and 3D views.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界面控制
/// </summary>
public class UIController : MonoBehaviour {

	private static UIController mInstance;

	/// <summary>
	/// 连接界面
	/// </summary>
	public WifiConnectView mWifiConnectView;

	/// <summary>
	/// 选择wifi界面
	/// </summary>
	public WifiSelectView mWifiSelectView;

	/// <summary>
	/// 相机和wifi设置
	/// </summary>
	public WiFiSettingView mWiFiSettingView;

	/// <summary>
	/// 主界面
	/// </summary>
	public MainView mMainView;

	/// <summary>
	/// 展示图片视图
	/// </summary>
	public ShowPhotosView mShowPhotosView;

	/// <summary>
	/// 信息wifi界面
	/// </summary>
	public InfoView mInfoView;

	/// <summary>
	/// 3D视图
	/// </summary>
	public ThreeDView mThreeDView;

	/// <summary>
	/// 通用提示框
	/// </summary>
	public MidConfirmLoadingDialog mMidDialog;

	/// <summary>
	/// 编辑框
	/// </summary>
	public EditorDialog mEditorDialog;

	/// <summary>
	/// The m last press back button time.
	/// </summary>
	private float mLastPressEscapeTime = float.MinValue;

	public CanvasScaler mCanvasScaler;

	private int mLastScreenWidth;

	private int mLastScreenHeight;


    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <returns>The instance.</returns>
    public static UIController GetInstance()
	{
		return mInstance;
	}

	void Awake()
	{
		// Set first so other views can call GetInstance; strings load before settings and the
		// setting view so localized text is available to them.
		mInstance = this;
		string key = string.Empty;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			key = "UMENG_IOS_APP_KEY";
		} else if (Application.platform == RuntimePlatform.Android) {
			key = "UMENG_ANDROID_APP_KEY";
		}
		// Analytics starts only on mobile; on other platforms the key stays empty and is never
		// used.
		if (Application.isMobilePlatform) {
            Umeng.Analytics.StartWithAppKeyAndChannelId (key, "null");
            Umeng.GA.StartLevel("main");
		}
		StringRes.Init ();
        Setting.Init();
		mMainView.mSettingView.initDatas ();
		// Restores the stored preview mode, defaulting to fisheye.
		mThreeDView.mShowModeType = (ThreeDView.ShowModeType)PlayerPrefs.GetInt ("preview_mode",(int)ThreeDView.ShowModeType.SMT_FISHEYE);
        mWifiConnectView.SetVideoOfflineState ();
        // Calls NotifyWifiChange every second after a one-second delay.
        InvokeRepeating("NotifyWifiChange", 1, 1);
    }
	
	private void CloseAll()
	{
		mWifiConnectView.gameObject.SetActive (false);
		mWifiSelectView.gameObject.SetActive (false);
		mMainView.gameObject.SetActive (false);
		mInfoView.gameObject.SetActive (false);
		mShowPhotosView.gameObject.SetActive (false);
		mWiFiSettingView.gameObject.SetActive (false);
		mThreeDView.Close ();
	}

	/// <summary>
	/// Opens the wifi connect view.
	/// </summary>
	public void OpenWifiConnectView()
	{
		CloseAll ();
		mWifiConnectView.gameObject.SetActive (true);
	}

	/// <summary>
	/// Opens the wifi select view.
	/// </summary>
	public  void OpenWifiSelectView()
	{
		CloseAll ();
		mWifiSelectView.gameObject.SetActive (true);
	}

	/// <summary>
	/// Opens the wifi setting view.
	/// </summary>
	public void OpenWifiSettingView()
	{
		CloseAll ();
		mWiFiSettingView.gameObject.SetActive (true);
	}

	/// <summary>
	/// Opens the main view.
	/// </summary>
	public void OpenMainView()
	{
		CloseAll ();
		mMainView.gameObject.SetActive (true);
	}

	public void OpenMainView(int page)
	{
		CloseAll ();
		mMainView.gameObject.SetActive (true);
		// Pages 0, 1 and 2 open preview, gallery and settings; any other value just shows the main
		// view.
		if (page == 0) {
			mMainView.OpenPreviewView();
		} else if (page == 1) {
			mMainView.OpenGalleryView();
		} else if (page == 2) {
			mMainView.OpenSettingView();
		}
	}

	/// <summary>
	/// Opens the info view.
	/// </summary>
	public void OpenInfoView()
	{
		CloseAll ();
		mInfoView.gameObject.SetActive (true);
	}

	public void OpenShowPhotoView(ThreeDView.ThreeDType threedType,string[] names,string[] urls,int index)
	{
		CloseAll ();
		// ShowPhotosView.Open sets its data and then activates itself, so its OnEnable sees the
		// new items.
		mShowPhotosView.Open (threedType, names, urls, index);
	}

	private void Update()
	{
		if (Application.platform == RuntimePlatform.Android) {
			// Back is ignored while recording or counting down a capture, and while the middle
			// dialog is open; otherwise the first active screen in this order handles it.
			if (Input.GetKeyDown (KeyCode.Escape)&&!GetInstance().mMainView.mPreviewView.CheckIsRecordingOrCountCapture ()) {
                if (mMidDialog.isActiveAndEnabled)
                {
                    return;
                }
				else if(mWifiSelectView.isActiveAndEnabled)
				{
					OpenWifiConnectView();
				}
                else if (mInfoView.isActiveAndEnabled)
                {
                    mInfoView.OnClickBack();
                }
                else if (mShowPhotosView.isActiveAndEnabled)
                {
                    mShowPhotosView.OnClickBack();
                }
                else if (mWiFiSettingView.isActiveAndEnabled)
                {
                    mWiFiSettingView.OnClickBack();
                }
                else if (mMainView.mPreviewView.mLandscapePanel.mBackButtonObj.activeInHierarchy)
                {
                    mMainView.mPreviewView.mLandscapePanel.OnClickBack();
                }
                //只有在第二次按下才会退出
                else if (Time.time - mLastPressEscapeTime < 2.5f)
                {
                    mLastPressEscapeTime = 0;
                    totalExit();
                }
                //第一次按下通过Toast提示
                else
                {
                    // The first press records the time and shows a toast: pressing at 10.0 s, a
                    // second press at 11.5 s (1.5 < 2.5) exits, one at 13.0 s shows the toast
                    // again. The starting MinValue means the very first press never exits.
                    mLastPressEscapeTime = Time.time;
                    Toast.getInstance().Show(StringRes.GetStringByName("main_double_click_return_desktop"));
                }
            }
        }
		// Runs on every platform each frame; the first frame always reports a change because the
		// stored size starts at 0.
		if (mLastScreenWidth != Screen.width || mLastScreenHeight != Screen.height) {
			mLastScreenWidth = Screen.width;
			mLastScreenHeight = Screen.height;
			mMainView.OnWindowsSizeChanged();
			mThreeDView.OnWindowsSizeChanged();
		}
    }

    private void enterBackgroundView(){
        // Sends connect state 0, then starts the Android HOME intent with FLAG_ACTIVITY_NEW_TASK
        // (0x10000000), putting the app in the background without quitting.
        CCGlobal.sendConnectState(0);
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.MAIN");
        intent.Call <AndroidJavaObject>("setFlags", 0x10000000);
        intent.Call<AndroidJavaObject>("addCategory", "android.intent.category.HOME");
        PiMessage.mCurrentActivity.Call("startActivity", intent);
    }

	private void OnApplicationFocus(bool focus){
		// Regaining focus rechecks Wi-Fi at once rather than waiting for the next repeat.
		if (focus)
        {
            NotifyWifiChange();
        }
    }

    private void NotifyWifiChange()
    {
        // With a device set, a phone SSID that no longer matches the device's stops all repeating
        // invokes on this component and shows a dialog whose confirm exits; a factory reset skips
        // the check.
        if (CCGlobal.device != null)
        {
            if (SettingView.isFactoryReset)
            {
                return;
            }
            if (CCGlobal.device.getSsid() != PiMessage.getCurrentSSID())
            {
                CancelInvoke();
                mMidDialog.Show(StringRes.GetStringByName("wifi_change_restart_app"),
                        delegate ()
                        {
                            totalExit();
                        });
            }
        }
    }

    public void totalExit(){
        Debug.Log("totalExit()");
        // The stream is stopped and the device disconnected only when one is set; the service is
        // deinitialized in every case before quitting.
        if (CCGlobal.device != null)
        {
            mMainView.mPreviewView.stopVideoStream();
            UNService.getInstance().disConnectDevice(CCGlobal.device.getSid());
        }
        UNService.getInstance().deInitService();
        Application.Quit();
    }
}
