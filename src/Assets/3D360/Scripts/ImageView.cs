/*
 * A coroutine downloads an image from a URL, showing its percent progress every 0.05 seconds, then
 * loads it into a reused texture and hands it to the panorama view. A failed download is only
 * logged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class ImageView : MonoBehaviour {

	WWW mWWW;
	public GameObject mWaitingObj; 
	public Text mWaitingText;

	Texture2D mTexture;

	public int GetTextureWidth() 
	{
		if (mTexture) 
		{
			return mTexture.width;
		}

		return 0;
	}

	void Clear()
	{
		if (mWWW != null) 
		{
			mWWW.Dispose();
			mWWW = null;
		}
	}

	public IEnumerator OpenPhoto(string url)
	 {	
		 this.gameObject.SetActive(true);
		 
		 Clear();
		 mWaitingObj.SetActive(true);
		 mWWW = new WWW(url);
		while (!mWWW.isDone )
		{
			mWaitingText.text = ((int)(mWWW.progress*100)).ToString();
			yield return new WaitForSeconds(0.05f);
		}

		mWaitingObj.SetActive(false);
		
		if (string.IsNullOrEmpty(mWWW.error)) 
		{
			if (!mTexture) 
			{
		  		// A small placeholder is created once; LoadImageIntoTexture then resizes it to the
		  		// downloaded image.
		  		mTexture = new Texture2D(4,4, TextureFormat.RGB24, true);
			}

			mWWW.LoadImageIntoTexture(mTexture);
			UIController.GetInstance().mThreeDView.mPanoHPlugin.SetTexture(mTexture);
		}
		else
		{
			Debug.LogError(url +" error:" + mWWW.error);
		}
	}

	public void DestroyTexture()
	{
		if (mTexture) 
		{
			UnityEngine.Object.Destroy(mTexture);
		}
	}
}
