/*
 * Drives the video controls for the player controller chosen by ShowPhotosView. Open copies that
 * static controller and resets the spinner, play button and sliders; Update then polls the
 * controller every frame to swap play and pause sprites, show times, hide the spinner and mirror
 * seek and buffer positions. The progress slider's first persistent listener forwards user moves
 * to the player, and it is switched off around code-driven value changes so they are not sent back
 * as seeks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using System;
using UnityEngine.EventSystems;



public class VideoView : MonoBehaviour
{
    public IMediaPlayerCtrlBase mMediaPlayerCtrl;

	public Slider mProgress;

	public Slider mBufferProgress;

	public Text mEndTime;

	public Text mCurrentTime;


	private bool mShowing;

	private bool mDragging;

	private readonly bool mUseFastForward;

	private bool mFromXml;

	private bool mListenersSet;


	public Sprite mPlaySprite;

	public Sprite mPauseSprite;

	public Button mPauseButton;

	public Button mBigPlayButton;

	public GameObject mWaitingObj;

	public Button mVideoHardwareInfoBuffon;

	private string mPlayDescription;

	private string mPauseDescription;

	private static readonly int sDefaultTimeout = 3000;

	private static readonly int FADE_OUT = 1;

	private static readonly int SHOW_PROGRESS = 2;

	public void Open()
	{
		// Must run after ShowPhotosView.mMediaPlayerCtrl is set for this video.
		mMediaPlayerCtrl = ShowPhotosView.mMediaPlayerCtrl;
		gameObject.SetActive(true);
		mWaitingObj.SetActive (true);
		mBigPlayButton.gameObject.SetActive (false);
		mBufferProgress.value = 0;
		mProgress.onValueChanged.SetPersistentListenerState(0,UnityEventCallState.Off);
		mProgress.value = 0;
		mProgress.onValueChanged.SetPersistentListenerState(0,UnityEventCallState.RuntimeOnly);
		mVideoHardwareInfoBuffon.GetComponent<Text>().text = StringRes.GetStringByName("video_hardware_info");
		// The hardware info button shows only when the MediaPlayerCtrl player is in use.
		mVideoHardwareInfoBuffon.gameObject.SetActive(mMediaPlayerCtrl is MediaPlayerCtrl);
	}

	public void PauseListener()
	{
		if (mMediaPlayerCtrl.IsPlaying()) {
			mMediaPlayerCtrl.Pause();
		} else {
			mMediaPlayerCtrl.Play ();
		}
	}

	public void Update()
	{
        // A position above 0 means playback has started, so the spinner goes; the big play button
        // appears only once the spinner is gone and nothing is playing.
        if (mMediaPlayerCtrl.GetSeekPosition() > 0)
        {
            mWaitingObj.SetActive(false);
        }
        if (mMediaPlayerCtrl.IsPlaying())
        {
            mBigPlayButton.gameObject.SetActive(false);
			mPauseButton.image.sprite = mPauseSprite;
            mEndTime.text = stringForTime(mMediaPlayerCtrl.GetDuration());
            mCurrentTime.text = stringForTime(mMediaPlayerCtrl.GetSeekPosition());
        }
        else
        {
            if (!mWaitingObj.activeSelf)
            {
                mBigPlayButton.gameObject.SetActive(true);
            }
			mPauseButton.image.sprite = mPlaySprite;
        }
		// The MediaPlayerCtrl player is stopped explicitly once it reports its END state.
		if (mMediaPlayerCtrl is MediaPlayerCtrl && ((MediaPlayerCtrl)mMediaPlayerCtrl).GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END) {
			mMediaPlayerCtrl.Stop();
		}
		mProgress.onValueChanged.SetPersistentListenerState(0,UnityEventCallState.Off);
		mProgress.value = mMediaPlayerCtrl.GetSeekBarValue();
		mProgress.onValueChanged.SetPersistentListenerState(0,UnityEventCallState.RuntimeOnly);

		// Buffer progress is scaled from percent to a 0 to 1 fraction; negative values leave the
		// bar unchanged.
		float percent = mMediaPlayerCtrl.GetCurrentSeekPercent() / 100.0f;
		if (percent >= 0) {
			mBufferProgress.value = percent;
		}
	}

	private string stringForTime(int timeMs)
	{
		// Integer division drops milliseconds: 3725000 ms is 3725 s, giving 1:02:05, while 65000
		// ms gives 01:05 since hours only appear from 3600 s.
		int totalSeconds = timeMs / 1000;


		int seconds = totalSeconds % 60;
		int minutes = (totalSeconds / 60) % 60;
		int hours = totalSeconds / 3600;

		if (hours > 0)
		{
			return String.Format("{0}:{1:D2}:{2:D2}", hours, minutes, seconds);
		}
		else
		{
			return String.Format("{0:D2}:{1:D2}", minutes, seconds);
		}
	}

	public void onProgressChanged(float progress)
	{
		mMediaPlayerCtrl.SetSeekBarValue(progress);
	}

	public bool IsEndOfRecord()
	{
		// True only when the slider sits exactly at its maximum.
		return (mProgress.value == mProgress.maxValue);
	}
}
