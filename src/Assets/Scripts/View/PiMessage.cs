/*
 * Platform helpers for the current Wi-Fi network name and for disk space. The SSID comes from the
 * native ipcamera library on Windows and iOS, and disk sizes come from it on iOS only. On Android
 * both go through Java objects, starting from the Unity player's current activity, which Awake
 * caches. On any other platform getCurrentSSID returns an empty string and both disk-space methods
 * return long.MaxValue.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using UnityEngine;

public class PiMessage : MonoBehaviour {
	public const string dllName = "ipcamera";

	[DllImport(dllName, EntryPoint = "GetWindowsSSID") ]
	private static extern IntPtr GetWindowsSSID();

	[DllImport(dllName, EntryPoint = "OpenSelectDirectoryDialog")]
	public static extern IntPtr OpenSelectDirectoryDialog(byte[] title);

	[DllImport(dllName, EntryPoint = "SaveTextureToAlbum")]
	public static extern void SaveTextureToAlbum(string path);

	[DllImport(dllName, EntryPoint = "TotalDiskSpace")]
	public static extern long TotalDiskSpace();

	[DllImport(dllName, EntryPoint = "FreeDiskSpace")]
	public static extern long FreeDiskSpace();

	/// <summary>
	/// Set only by Awake on Android; the Android branch of getCurrentSSID needs Awake to have run
	/// first.
	/// </summary>
	public static AndroidJavaObject mCurrentActivity;


	void Awake(){
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			mCurrentActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
		}
	}
	public static string getCurrentSSID(){
		string name = string.Empty;
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.IPhonePlayer) {
			// The native call returns a pointer to an ANSI string, copied here into a managed
			// string.
			name = Marshal.PtrToStringAnsi (GetWindowsSSID ());
		} else if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject wifiMgr = mCurrentActivity.Call<AndroidJavaObject> ("getSystemService", "wifi"); // Context.WIFI_SERVICE
			AndroidJavaObject info = wifiMgr.Call<AndroidJavaObject> ("getConnectionInfo");
			// getConnectionInfo may return null, in which case the empty name is returned.
			if (info != null) {
				name = info.Call<string> ("getSSID");
				// Android can report the SSID wrapped in double quotes; trimming them leaves the
				// bare network name.
				name = name.Trim (new char[1]{ '"' });
			}
		}
		return name;
	}
	public static long GetTotalDiskSpace(){
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return TotalDiskSpace ();
		} else if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass jc = new AndroidJavaClass ("android.os.Environment");
			AndroidJavaObject storageDir = jc.CallStatic<AndroidJavaObject> ("getExternalStorageDirectory");
			string path = storageDir.Call<string> ("getPath");
			AndroidJavaObject statFs = new AndroidJavaObject ("android.os.StatFs", path);
			long blockSize = statFs.Call<long> ("getBlockSizeLong");
			long blockCount = statFs.Call<long> ("getBlockCountLong");
			jc.Dispose (); storageDir.Dispose (); statFs.Dispose ();
			// Total bytes are block size times block count, e.g. 4096-byte blocks times 1,000,000
			// blocks gives 4,096,000,000 bytes.
			return blockSize * blockCount;
		}
		// Other platforms report the largest long, so a comparison against a needed size never
		// finds too little space there.
		return long.MaxValue;
	}
	public static long GetFreeDiskSpace(){
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return FreeDiskSpace ();
		} else if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass jc = new AndroidJavaClass ("android.os.Environment");
			AndroidJavaObject storageDir = jc.CallStatic<AndroidJavaObject> ("getExternalStorageDirectory");
			string path = storageDir.Call<string> ("getPath");
			AndroidJavaObject statFs = new AndroidJavaObject ("android.os.StatFs", path);
			long blockSize = statFs.Call<long> ("getBlockSizeLong");
			// Counts only the free blocks available to applications, not all free blocks.
			long availableBlocks = statFs.Call<long> ("getAvailableBlocksLong");
			jc.Dispose (); storageDir.Dispose (); statFs.Dispose ();
			return blockSize * availableBlocks;
		}
		return long.MaxValue;
	}
}
