/*
 * A share dialog for the current photo. Show sets up which controls are visible, and its buttons
 * either download a remote file into CCGlobal.MEDIA_DIR, add the last saved file to the device
 * gallery, or send it to a social platform. While online, the platform buttons are disabled and a
 * notice explains that sharing needs offline mode.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;

public class ShareDialog : MonoBehaviour {

	public delegate void OK();

	public GameObject mTitleObj;
	public Button mButtonDownToPhone;
	public Button mButtonDownToGallery;
	public Button mButtonCancel;
	public CanvasGroup mPlatformsRootObj;

	OK m;
	OK mCancel;

	string mUrl;

	void Awake()
	{
		mButtonCancel.GetComponentInChildren<Text>().text = StringRes.GetStringByName("cancel");
		InitAndroidSocialSDK();
	}

	void InitAndroidSocialSDK()
	{
	}
	
	public void Show(bool isOnline, string url)
	{
		mTitleObj.SetActive(false);
		mButtonDownToPhone.gameObject.SetActive(false);
		mPlatformsRootObj.interactable = true;

		this.gameObject.SetActive(true);
		mUrl = url;

		bool isUrl = url.ToLower().Contains("http://");

		if (isUrl) 
		{
			mButtonDownToPhone.gameObject.SetActive(true); 
		}
		
		if (isOnline) 
		{
			mTitleObj.SetActive(true);

			if (isUrl) 
			{
				mTitleObj.GetComponentInChildren<Text>().text = "连接相机时无法分享，请先将照片<color=#FEC351FF>下载到手机</color>，重启App并进入离线模式分享";
			}
			else
			{
				mTitleObj.GetComponentInChildren<Text>().text = "连接相机时无法分享，该文件已下载到本地相册，请重启App并进入离线模式分享";
			}
			// This disables every platform share button under the group at once.
			mPlatformsRootObj.interactable = false;
		}
	}
	
	public void OnClickCancel()
	{
		Close();
		if (mCancel != null) 
		{
			mCancel();
		}
	}

	public void OnClicDownToPhone()
	{
		UIController.GetInstance().mMidDialog.Show("正在下载0%", 20);
		StartCoroutine(DownLoadImage());
	}

	IEnumerator DownLoadImage()
	{
		if (mUrl != null) 
		{
			// The substring keeps the leading '/', so a URL ending in "/a.jpg" is saved as
			// MEDIA_DIR + "/a.jpg".
			string downloadPath = CCGlobal.MEDIA_DIR + mUrl.Substring(mUrl.LastIndexOf('/'));
			// An existing file counts as a success and is not downloaded again. The dialog stays
			// open in this case.
			if (File.Exists(downloadPath)) 
			{
				Toast.getInstance().Show(StringRes.GetStringByName("file_download_success"));
			}
			else
			{
				Debug.Log("Download "+mUrl+" to "+downloadPath);
				using (WWW www = new WWW(mUrl))
				{
					while (!www.isDone)
					{
						UIController.GetInstance().mMidDialog.SetTitle(string.Format("正在下载{0:D}%", (int)(www.progress*100)));
						yield return new WaitForSeconds(0.1f);
					}

					if (string.IsNullOrEmpty(www.error)) 
					{
						File.WriteAllBytes(downloadPath, www.bytes);
						Toast.getInstance().Show(StringRes.GetStringByName("file_download_success"));
						Close();
					}
					else
					{
						Toast.getInstance().Show(StringRes.GetStringByName("file_download_fail"));
					}
				}
			}
			
		}
		// The progress dialog opened by OnClicDownToPhone is closed on every path, including when
		// mUrl is null.
		UIController.GetInstance().mMidDialog.Close();
	}

	public void OnClickDownToGallery()
	{
		// Nothing happens, not even the toast or the close, unless a file has been saved.
		if (ThreeDView.mLastFileSavePath != null) 
		{
			if (Application.platform == RuntimePlatform.Android) 
			{
				// On Android, the file is inserted into MediaStore and a media-scan broadcast is
				// sent so the gallery picks it up.
				AndroidJavaObject contentResolver = PiMessage.mCurrentActivity.Call<AndroidJavaObject>("getContentResolver");
				AndroidJavaClass mediaStore = new AndroidJavaClass("android.provider.MediaStore$Images$Media");
				mediaStore.CallStatic<string>("insertImage", contentResolver, ThreeDView.mLastFileSavePath, Path.GetFileNameWithoutExtension(ThreeDView.mLastFileSavePath) ,"XDV360");
				AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.MEDIA_SCANNER_SCAN_FILE");
				AndroidJavaObject uri = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("fromFile",new AndroidJavaObject("java.io.File", ThreeDView.mLastFileSavePath));
				intent.Call<AndroidJavaObject>("setData", uri);
				PiMessage.mCurrentActivity.Call ("sendBroadcast", intent); 
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer) 
			{
				PiMessage.SaveTextureToAlbum(ThreeDView.mLastFileSavePath);
			}
			
			Toast.getInstance().Show(StringRes.GetStringByName("tex_has_save"));
			Close();
		}
	}
	
	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	
	public void OnClickPlatformButton(int platform)
	{
		string act = null;
		// Only the SINA platform gets an extra text argument; every other platform passes null.
		if (platform == (int)SHARE_MEDIA.SINA) 
		{
			act = "XDV360";
		}
		// Status 200 means success and 100 means cancel, and both close the dialog through Invoke.
		// Any other code is only logged, so the dialog stays open.
		Social.DirectShare((SHARE_MEDIA)platform, act, "file://"+ThreeDView.mLastFileSavePath, (p, stCode, errorMsg) => 
		                       {
			if (stCode == 200) 
			{
				this.Invoke("Close", 0f);
				Debug.Log("share success!");
			}
			else if(stCode == 100)
			{
				this.Invoke("Close", 0f);
				Debug.Log("share cancel!");
			}
			else
			{
				Debug.LogError("share error platform:"+platform +" error:" + errorMsg);
			}
		});
	}
}
