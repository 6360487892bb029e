using UnityEngine;

/// <summary>
/// Unity-facing controller over IjkMediaPlayer. It keeps a current state and a target state, so
/// calls made before preparation finishes take effect once it does.
/// </summary>
public class IjkMediaPlayerCtrl : MonoBehaviour , IMediaPlayerCtrlBase
{
	/// <summary>
	/// Static because the static NativeMessage routes every native message to it, so only one
	/// controller's player receives messages at a time.
	/// </summary>
	static IjkMediaPlayer mMediaPlayer;
	// held so that the native player's callback is not collected
	static IjkMediaPlayer.MessageCallback mNativeMessage = NativeMessage;

	string mUri;

	private static readonly int STATE_ERROR              = -1;
	private static readonly int STATE_IDLE               = 0;
	private static readonly int STATE_PREPARING          = 1;
	private static readonly int STATE_PREPARED           = 2;
	private static readonly int STATE_PLAYING            = 3;
	private static readonly int STATE_PAUSED             = 4;
	private static readonly int STATE_PLAYBACK_COMPLETED = 5;

	// mCurrentState is a VideoView object's current state.
	// mTargetState is the state that a method caller intends to reach.
	// For instance, regardless the VideoView object's current state,
	// calling pause() intends to bring the object to a target state
	// of STATE_PAUSED.
	private int mCurrentState = STATE_IDLE;
	private int mTargetState = STATE_IDLE;

	private int mCurrentBufferPercentage;
	private int mSeekWhenPrepared;  // recording the seek position while preparing

	private bool mCanPause = true;
	private bool mCanSeekBack = true;
	private bool mCanSeekForward = true;

	/// <summary>
	/// Must run before any messages are expected. It hands over the static delegate field so the
	/// registered callback is never collected.
	/// </summary>
	public void Init()
	{
		Debug.Log("Unity_Player_Init()");
		IjkMediaPlayer.Unity_Player_Init(mNativeMessage);
	}

	// for Unity scripting
	public void Load(string path)
	{
		// Clears any pending seek, then opens and plays. Play before preparation only records the
		// target state, and the prepared listener starts playback.
		Debug.LogFormat("url:{0}", path);
		this.enabled = true;

		mUri = path;
		mSeekWhenPrepared = 0;
		openVideo();
		Play();
	}

	public void stopPlayback() 
	{
		if (mMediaPlayer != null) 
		{
			mMediaPlayer.stop();
			mMediaPlayer.release ();
			mMediaPlayer = null;
			mCurrentState = STATE_IDLE;
			mTargetState  = STATE_IDLE;
	    }
    }

	/// <summary>
	/// Listeners are attached before setDataSource and prepareAsync so that messages produced by
	/// those calls find them in place. A null URI leaves all state unchanged.
	/// </summary>
	private void openVideo() 
	{
		if (mUri == null) 
		{
			// not ready for playback just yet
			return;
        }
	    	
	    // we shouldn't clear the target state, because somebody might have
	    // called start() previously
         Debug.LogFormat("open video {0}", mUri);
    	try 
		{
			mMediaPlayer = createPlayer();
			mMediaPlayer.setOnPreparedListener(() => 
				{
					mCurrentState = STATE_PREPARED;
					int seekToPosition = mSeekWhenPrepared;  // mSeekWhenPrepared may be changed after seekTo() call
					if (seekToPosition != 0) 
					{
						seekTo(seekToPosition);
					}

					if (mTargetState == STATE_PLAYING) 
					{
						Play();
					}
				});

			mMediaPlayer.setOnCompletionListener(() => 
			{
				mCurrentState = STATE_PLAYBACK_COMPLETED;
				mTargetState = STATE_PLAYBACK_COMPLETED;
			});

			mMediaPlayer.setOnErrorListener((framework_err, impl_err) => 
				{
					Debug.LogError("Error: " + framework_err + "," + impl_err);
					mCurrentState = STATE_ERROR;
					mTargetState = STATE_ERROR;
			
				// Returning true marks the error as handled, so IjkMediaPlayer does not also fire
				// the completion listener.
				return true;
			});

			mMediaPlayer.setOnInfoListener((what, extra) => 
			{
			});

			mMediaPlayer.setOnBufferingUpdateListener((percent) => 
				{
					mCurrentBufferPercentage = percent;
				});

			mCurrentBufferPercentage = 0;

			Debug.Log("mMediaPlayer.setDataSource(mUri.ToString())");
			mMediaPlayer.setDataSource(mUri);

			Debug.Log("mMediaPlayer.prepareAsync()");
			mMediaPlayer.prepareAsync();
			// we don't set the target state here either, but preserve the
			// target state that was there before.
			mCurrentState = STATE_PREPARING;
		} 
		catch (System.Exception ex) 
		{
			Debug.Log(ex + " " + mUri);
			mCurrentState = STATE_ERROR;
		    mTargetState = STATE_ERROR;
		    return;
		}
	}

	public IjkMediaPlayer createPlayer() 
	{
		Debug.Log("createPlayer()");
		return new IjkMediaPlayer();
	}

	// from MediaController
	public void Play() 
	{
		Debug.Log("Play");
		if (isInPlaybackState()) 
		{
			mMediaPlayer.start();
			mCurrentState = STATE_PLAYING;
		}
		mTargetState = STATE_PLAYING;
	}

	// from MediaController
	public void Pause() 
	{
		Debug.Log("pause");
		if (isInPlaybackState()) 
		{
			if (mMediaPlayer.isPlaying()) 
			{
				mMediaPlayer.pause();
				mCurrentState = STATE_PAUSED;
			}
		}
		mTargetState = STATE_PAUSED;
	}

	/// <summary>
	/// Playback states are PREPARED, PLAYING, PAUSED and PLAYBACK_COMPLETED. Commands sent in any
	/// other state would reach a native player that is not ready.
	/// </summary>
	private bool isInPlaybackState() 
	{
		return (mMediaPlayer != null &&
		                   mCurrentState != STATE_ERROR &&
		                   mCurrentState != STATE_IDLE &&
		                   mCurrentState != STATE_PREPARING);
	}

	// from MediaController
	public int GetDuration() 
	{
		if (isInPlaybackState()) 
		{
			return (int)mMediaPlayer.getDuration();
		}

		// -1 means "not ready". Callers dividing by it get a non-positive result, not an
		// exception.
		return -1;
	}

	// from MediaController
	public int GetSeekPosition() 
	{
		if (isInPlaybackState()) 
		{
			return (int)mMediaPlayer.getCurrentPosition();
		}
		return 0;
	}

	public float GetSeekBarValue() 
	{
		// For example, position 30000 of duration 120000 ms gives 0.25. Before preparation the
		// position is 0, so the result comes out 0.
		if (GetDuration() == 0) 
		{
			return 0;
		}
		return ((float)GetSeekPosition ()) / GetDuration();
	}

	// from MediaController
	public void seekTo(int msec)
	{
		// Before preparation the seek is stored and replayed by the prepared listener. 0 doubles
		// as "no pending seek", so a deferred seek to 0 is dropped.
		if (isInPlaybackState()) 
		{
			mMediaPlayer.seekTo(msec);
			mSeekWhenPrepared = 0;
		} 
		else 
		{
			mSeekWhenPrepared = msec;
		}
	}

	public void SetSeekBarValue(float seekBarValue) 
	{
		// For example, 0.25 × 120000 ms gives 30000. Before preparation the duration is -1, so
		// values in 0..1 truncate to 0, and no seek is stored.
		int target_pos = (int)(GetDuration() * seekBarValue);
		seekTo(target_pos);
	}

	/// <summary>
	/// Static so it can be marshalled to native code. Messages that arrive before a player exists,
	/// or after UnLoad/Stop, are dropped.
	/// </summary>
	[IjkMediaPlayer.MonoPInvokeCallback(typeof(IjkMediaPlayer.MessageCallback))]
	static void NativeMessage (int message,int arg1,int arg2) 
	{
		if (mMediaPlayer != null) 
		{
			mMediaPlayer.ProcessNativeMessage(message, arg1, arg2);
		}
	}

	// from MediaController
	public bool IsPlaying() 
	{
		return isInPlaybackState() && mMediaPlayer.isPlaying();
	}

	// from MediaController
	public int GetCurrentSeekPercent() 
	{
		// Returns the last buffering percent reported, not the playback position.
		if (mMediaPlayer != null) 
		{
			return mCurrentBufferPercentage;
		}
		return 0;
	}

	// from MediaController
	public bool canPause() 
	{
		return mCanPause;
	}

	// from MediaController
	public bool canSeekBackward() 
	{
		return mCanSeekBack;
	}

	// from MediaController
	public bool canSeekForward() 
	{
		return mCanSeekForward;
	}

	// from MediaController
	public int getAudioSessionId() 
	{
		return 0;
	}

	public void UnLoad ()
	{
		// Releases without stopping first, unlike stopPlayback. Both return the controller to IDLE
		// so a later Load starts from scratch.
		if (mMediaPlayer != null) 
		{
			mMediaPlayer.release();
			mMediaPlayer = null;
			mCurrentState = STATE_IDLE;
			mTargetState  = STATE_IDLE;
		}
	}

	public void Stop()
	{
		stopPlayback();
	}
}
