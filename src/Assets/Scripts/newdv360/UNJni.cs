/*
 * Binds C# to the native ipcamera library through P/Invoke. It covers client init and teardown,
 * device search and connect, control commands, stream start and stop, frame info and a recorder.
 * Every entry point is static and bound by its EntryPoint name. If the library is absent for the
 * platform, the first call throws DllNotFoundException. The readonly ints below number the
 * outgoing message kinds.
 */
using UnityEngine;
using System.Runtime.InteropServices;


public class UNJni{

	public const string dllName = "ipcamera";
	
	//extern initnetclient
	[DllImport (dllName, EntryPoint = "UnityInitNetClient")]
	public static extern int UnityInitNetClient ();

	/// <summary>
	/// Returns true when it fills in one message. uid and data come back as native pointers with
	/// separate lengths, so callers copy the bytes out with Marshal.Copy, as UNService.Update does.
	/// </summary>
	[DllImport (dllName, EntryPoint = "UnityGetMessage")]
	public static extern bool UnityGetMessage (ref int sid,ref System.IntPtr uid,ref int uidLen, ref int cmdType, ref System.IntPtr data ,ref int dataLen);
	
	[DllImport(dllName, EntryPoint = "UnityGetVideoStreamState")]
	public static extern System.IntPtr UnityGetVideoStreamState();
	
	[DllImport (dllName, EntryPoint = "UnitySearchDevice")]
	public static extern int UnitySearchDevice();
	
	/// <summary>
	/// Both strings are marshalled as ANSI C strings (LPStr).
	/// </summary>
	[DllImport (dllName, EntryPoint = "UnityConnectDevice")]
	public static extern int UnityConnectDevice([MarshalAs(UnmanagedType.LPStr)] string uid, [MarshalAs(UnmanagedType.LPStr)] string password);
	
	/// <summary>
	/// The byte array is passed directly. nIOCtrlDataSize is separate and is not checked against
	/// the array's length here.
	/// </summary>
	[DllImport (dllName, EntryPoint = "UnitySendIOCtrl")]
	public static extern int UnitySendIOCtrl(int sid, int nIOCtrlType, byte[] cabIOCtrlData, int nIOCtrlDataSize);
	
	[DllImport (dllName, EntryPoint = "UnityStartIpcamStream")]
	public static extern int UnityStartIpcamStream(int sid);
	
	[DllImport (dllName, EntryPoint = "UnityStopIpcamStream")]
	public static extern int UnityStopIpcamStream(int sid);
	
	[DllImport(dllName, EntryPoint = "UnityGetUnityFrameInfo")]
	public static extern System.IntPtr UnityGetUnityFrameInfo();
	
	[DllImport(dllName, EntryPoint = "UnityDisConnectDevice")]
	public static extern int UnityDisConnectDevice(int sid);
	
	[DllImport(dllName, EntryPoint = "UnityDeInitNetClient")]
	public static extern int UnityDeInitNetClient();
	
	[DllImport (dllName, EntryPoint = "UnitySetCurrentRecordFrameNumber")]
	public static extern void UnitySetCurrentRecordFrameNumber(int frameNumber);
	
	[DllImport (dllName, EntryPoint = "UnityGetCurrentFrameNumber")]
	public static extern int UnityGetCurrentFrameNumber();

	/// <summary>
	/// path is marshalled as LPStr; the size, fps and bitrate values pass through unchanged.
	/// </summary>
	[DllImport (dllName, EntryPoint = "StartRecord")]
	public static extern int StartRecord([MarshalAs(UnmanagedType.LPStr)] string path, int width, int height, int fps, int bitrate);

	[DllImport (dllName, EntryPoint = "StopRecord")]
	public static extern int StopRecord();

	[DllImport (dllName, EntryPoint = "RecordFrame")]
	public static extern int RecordFrame(System.IntPtr buffer);


	
	/**
	 * net message type
	 */
	public static readonly int SEND_DEINIT_SERVICE = 1;
	/// <summary>
	/// Codes run 1 to 12 in declaration order. They are readonly statics rather than const, so they
	/// cannot serve as switch case labels.
	/// </summary>
	public static readonly int SEND_SEARCH_DEVICE = 2;
	public static readonly int SEND_CONNECT_DEVICE = 3;
	public static readonly int SEND_DISCONNECT_DEVICE = 4;
	public static readonly int SEND_SEND_IOCTRL_MSG = 5;
	public static readonly int SEND_START_VIDEO_STREAM = 6;
	public static readonly int SEND_STOP_VIDEO_STREAM = 7;
	public static readonly int SEND_START_SPEAKER = 8;
	public static readonly int SEND_STOP_SPEAKER = 9;
	public static readonly int SEND_START_AUDIO = 10;
	public static readonly int SEND_STOP_AUDIO = 11;
	public static readonly int SEND_UPLOAD_FILE = 12;
	/// <summary>
	/// Has no initializer, so it is 0, a value none of the other codes use.
	/// </summary>
	public static readonly int SEND_REGISTER_CLIENT;

}
