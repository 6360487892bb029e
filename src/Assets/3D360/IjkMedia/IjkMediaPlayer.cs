/*
 * Wraps a native player in the ipcamera library through static P/Invoke calls that take no player
 * handle, so every instance drives the same native player. Callers construct it, set a data
 * source, call prepareAsync, and start playback once the prepared event arrives. Native events
 * come back as integer codes passed to ProcessNativeMessage, which turns them into calls on the
 * listener delegates stored by the setters.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using UnityEngine.Events;

public class IjkMediaPlayer
{
	/// <summary>
	/// These are the top-level codes ProcessNativeMessage switches on. MEDIA_SET_VIDEO_SAR shares
	/// 10001 with an info sub-code, but the two are compared against different arguments.
	/// </summary>
	private const int MEDIA_NOP                   = 0; // interface test message
	private const int MEDIA_PREPARED              = 1;
	private const int MEDIA_PLAYBACK_COMPLETE     = 2;
	private const int MEDIA_BUFFERING_UPDATE      = 3;
	private const int MEDIA_SEEK_COMPLETE         = 4;
	private const int MEDIA_SET_VIDEO_SIZE        = 5;
	private const int MEDIA_TIMED_TEXT            = 99;
	private const int MEDIA_ERROR                 = 100;
	private const int MEDIA_INFO                  = 200;
	private const int MEDIA_SET_VIDEO_SAR         = 10001;
	
	/// <summary>
	/// These are sub-codes carried in arg1 of a MEDIA_INFO message. Only
	/// MEDIA_INFO_VIDEO_RENDERING_START is checked, and every sub-code still reaches the info
	/// listener.
	/// </summary>
	private const int MEDIA_INFO_UNKNOWN                = 1;
	private const int MEDIA_INFO_STARTED_AS_NEXT        = 2;
	private const int MEDIA_INFO_VIDEO_RENDERING_START  = 3;
	private const int MEDIA_INFO_VIDEO_TRACK_LAGGING    = 700;
	private const int MEDIA_INFO_BUFFERING_START        = 701;
	private const int MEDIA_INFO_BUFFERING_END          = 702;
	private const int MEDIA_INFO_NETWORK_BANDWIDTH      = 703;
	private const int MEDIA_INFO_BAD_INTERLEAVING       = 800;
	private const int MEDIA_INFO_NOT_SEEKABLE           = 801;
	private const int MEDIA_INFO_METADATA_UPDATE        = 802;
	private const int MEDIA_INFO_TIMED_TEXT_ERROR       = 900;
	private const int MEDIA_INFO_UNSUPPORTED_SUBTITLE   = 901;
	private const int MEDIA_INFO_SUBTITLE_TIMED_OUT     = 902;
	
	private const int MEDIA_INFO_VIDEO_ROTATION_CHANGED = 10001;
	private const int MEDIA_INFO_AUDIO_RENDERING_START  = 10002;

	public class MonoPInvokeCallbackAttribute : System.Attribute
	{
		private Type type;
		public MonoPInvokeCallbackAttribute( Type t ) {type = t; }
	}

	/// <summary>
	/// Every constructor call sets this, so it refers to the most recently created player.
	/// </summary>
	static IjkMediaPlayer mInstance = null;

	public delegate void OnPreparedListener();
	private OnPreparedListener mOnPreparedListener;

	public delegate void OnCompletionListener();
	private OnCompletionListener mOnCompletionListener;

	public delegate void OnBufferingUpdateListener(int percent);
	private OnBufferingUpdateListener mOnBufferingUpdateListener;

	public delegate void OnSeekCompleteListener();
	private OnSeekCompleteListener mOnSeekCompleteListener;

	/// <summary>
	/// Returning false makes ProcessNativeMessage also fire the completion listener after an error.
	/// Returning true treats the error as handled.
	/// </summary>
	public delegate bool OnErrorListener(int what, int extra);
	private OnErrorListener mOnErrorListener;

	public delegate void OnInfoListener(int what, int extra);
	private OnInfoListener mOnInfoListener;

	private String mDataSource;

	/// <summary>
	/// Registers the managed function that native code calls with (message, arg1, arg2). That
	/// delegate must stay referenced from managed code while native code may call it.
	/// </summary>
	[DllImport("ipcamera",  CallingConvention = CallingConvention.Cdecl)]  
	public static extern void Unity_Player_Init(MessageCallback callback);

	[UnmanagedFunctionPointer (CallingConvention.Cdecl)] 
	public delegate void MessageCallback(int message, int arg1, int arg2);

	[DllImport ("ipcamera")]  
	public static extern void IjkMediaPlayer_native_setup();

    [DllImport("ipcamera")]  
	public static extern int IjkMediaPlayer_setDataSourceAndHeaders([MarshalAs(UnmanagedType.LPStr)] string path);

    [DllImport("ipcamera")]  
    public static extern void IjkMediaPlayer_prepareAsync();

    [DllImport("ipcamera")]  
    public static extern void IjkMediaPlayer_start();

    [DllImport("ipcamera")]  
    public static extern void IjkMediaPlayer_stop();

    [DllImport("ipcamera")]  
    public static extern void IjkMediaPlayer_pause();

    [DllImport("ipcamera")]  
    public static extern void IjkMediaPlayer_seekTo(long msec);

    [DllImport("ipcamera")]  
    public static extern int IjkMediaPlayer_isPlaying();

    [DllImport("ipcamera")]  
    public static extern long IjkMediaPlayer_getCurrentPosition();

    [DllImport("ipcamera")]  
    public static extern long IjkMediaPlayer_getDuration();

    [DllImport("ipcamera")]  
    public static extern long IjkMediaPlayer_release();

    [DllImport("ipcamera")]  
    public static extern long IjkMediaPlayer_reset();

	public IjkMediaPlayer()
	{
		mInstance = this;

		initPlayer();
	}

	public void setOnPreparedListener(OnPreparedListener listener)
	{
		this.mOnPreparedListener = listener;
	}

	public void setOnCompletionListener(OnCompletionListener listener)
	{
		this.mOnCompletionListener = listener;
	}

	public void setOnBufferingUpdateListener(OnBufferingUpdateListener listener)
	{
		this.mOnBufferingUpdateListener = listener;
	}

	public void setOnSeekCompleteListener(OnSeekCompleteListener listener)
	{
		this.mOnSeekCompleteListener = listener;
	}

	public void setOnErrorListener(OnErrorListener listener)
	{
		this.mOnErrorListener = listener;
	}

	public void setOnInfoListener(OnInfoListener listener)
	{
		this.mOnInfoListener = listener;
	}

	private void initPlayer()
	{
		Debug.Log("initPlayer");
		IjkMediaPlayer_native_setup();
	}

	public void setDataSource(String path)
	{
		Debug.Log("setDataSource " + path);
		mDataSource = path;
		IjkMediaPlayer_setDataSourceAndHeaders(path);
	}
	
	/// <summary>
	/// Returns at once, and completion arrives later as MEDIA_PREPARED through
	/// ProcessNativeMessage. Start should follow that event.
	/// </summary>
	public void prepareAsync()
	{
		Debug.Log("prepareAsync");
		IjkMediaPlayer_prepareAsync();
	}

	private void stayAwake(bool awake) 
	{
    }

	public void start()
	{
		stayAwake(true);
		IjkMediaPlayer_start();
	}

	public void stop()
	{
		stayAwake(false);
		IjkMediaPlayer_stop();
	}

	public void pause()
	{
		stayAwake(false);
		IjkMediaPlayer_pause();
	}

	public void release()
	{
		stayAwake(false);
		IjkMediaPlayer_release();
	}

	public void reset()
	{
		stayAwake(false);
    	IjkMediaPlayer_reset();
	}

	/// <summary>
	/// Any nonzero native result counts as playing.
	/// </summary>
	public bool isPlaying()
	{
		return (IjkMediaPlayer_isPlaying() == 0 ? false : true);	
	}

	public long getCurrentPosition()
	{
		return IjkMediaPlayer_getCurrentPosition();
	}

	public long getDuration()
	{
		return IjkMediaPlayer_getDuration();
	}

	public void seekTo(long msec)
	{
		IjkMediaPlayer_seekTo(msec);
	}

	/// <summary>
	/// Dispatches one native event to its listener, skipping any listener that is null. MEDIA_NOP,
	/// MEDIA_SET_VIDEO_SAR and unknown codes break out of the switch rather than returning.
	/// </summary>
	public void ProcessNativeMessage (int message, int arg1, int arg2 )
	{
	    switch (message) 
		{
		case MEDIA_PREPARED:
			if (mOnPreparedListener != null) 
			{
			    mOnPreparedListener();
			}
            return;
		case MEDIA_PLAYBACK_COMPLETE:
			stayAwake(false);
			if (mOnCompletionListener != null) 
			{
			    mOnCompletionListener();
			}
			return;
		case MEDIA_BUFFERING_UPDATE:
			// arg1 is read as a buffered position in the same units as getDuration and turned into
			// a percentage clamped to 0..100. For example, arg1 30000 with duration 120000 gives
			// 30000 * 100 / 120000 = 25. A negative arg1 gives 0, and a duration of 0 or less
			// leaves percent at 0 without dividing.
			long bufferPosition = arg1;
			if (bufferPosition < 0) 
			{
			    bufferPosition = 0;
			}

			// Working in long keeps bufferPosition * 100 from overflowing int.
			long percent = 0;
			long duration = getDuration();
			if (duration > 0) 
			{
			    percent = bufferPosition * 100 / duration;
			}
			if (percent >= 100) 
			{
			    percent = 100;
			}

			if (mOnBufferingUpdateListener != null) 
			{
			    mOnBufferingUpdateListener((int)percent);
			}
            return;
		case MEDIA_SEEK_COMPLETE:
			if (mOnSeekCompleteListener != null) 
			{
			    mOnSeekCompleteListener();
			}
			return;
		case MEDIA_SET_VIDEO_SIZE:
			return;
		// The error is always logged. If the error listener returns false, the completion listener
		// also fires; with no error listener set, neither fires.
		case MEDIA_ERROR:
			Debug.LogError("Error (" + arg1 + "," +arg2 + ")");
			if (mOnErrorListener != null) 
			{
				if (!mOnErrorListener(arg1, arg2)) 
				{
	            	if (mOnCompletionListener != null) 
					{
	               		mOnCompletionListener();
	            	}
            	}
			}

			stayAwake(false);
			return;
		case MEDIA_INFO:
			switch (arg1) 
			{
				case MEDIA_INFO_VIDEO_RENDERING_START:
					Debug.Log("Info: MEDIA_INFO_VIDEO_RENDERING_START\n");
					break;
			}

			if (mOnInfoListener != null) 
			{
			    mOnInfoListener(arg1, arg2);
			}
			return;
		case MEDIA_TIMED_TEXT:
			return;

		case MEDIA_NOP: // interface test message - ignore
			break;

		case MEDIA_SET_VIDEO_SAR:
			break;

		// A code with no case is logged as an error and has no other effect.
		default:
			Debug.LogError("Unknown message type " + message);
			break;
		}	
	}
}
