/*
 * Holds the app's shared paths, device-file tags and display globals, plus static helpers. Saved
 * devices live as JSON in data.txt. Every device method reads the whole file through JsonUtility
 * into a Serialization<X1Device> wrapper, searches or edits the list in memory, and writes the
 * full list back through saveDataFile, which creates MAIN_DIR first. UPDATE_DIR, THUMB_DIR and
 * DOWNLOAD_DIR stay null until initDirs runs, so it must be called before they are used.
 * sendConnectState reads the shared isOffLineMode and device fields to decide whether to send
 * anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CCGlobal {
	/// <summary>
	/// Evaluated once during static initialization, so every path below is fixed relative to the
	/// app's persistent data folder.
	/// </summary>
	public static string MAIN_DIR = Application.persistentDataPath + "/X1-DV";
	public static string DATA_FILE_PATH = MAIN_DIR + "/data.txt";
	public  static string MEDIA_DIR = MAIN_DIR + "/media";
	
	/// <summary>
	/// Null until initDirs assigns them; unlike MEDIA_DIR they are not set at declaration.
	/// </summary>
	public  static string UPDATE_DIR;
	public  static string THUMB_DIR;
	public  static string DOWNLOAD_DIR;

	public const string XTAG_DEVICE = "device";
	public const string XTAG_UID = "uid";
	public const string XTAG_SSID = "ssid";
	public const string XTAG_SSIDPWD = "ssidpwd";
	public const string XTAG_VERSION = "version";

	public 	const string DL_TMP_TAG = "_DLTMP";
	
	public static int APP_VERSION_CODE = 1;
	public static string APP_VERSION_NAME = string.Empty;

	public static int HEIGHT_PORTRAIT;
	public static int WIDTH_PORTRAIT;
	public static float DEV_DENSITY;
	public static int STATUS_BAR_HEIGHT;

	/// <summary>
	/// Starts true, so sendConnectState sends nothing until code elsewhere clears this flag and
	/// sets device.
	/// </summary>
	public static bool isOffLineMode = true;

	
	/// <summary>
	/// Target of sendConnectState; while it is null nothing is sent.
	/// </summary>
	public static X1Device device = null;


	// **get/modify X1Device 
	// get device information from DATA_FILE by SSID
	public static X1Device getDeviceFromFileBySSID(String ssid)
	{
		if(String.IsNullOrEmpty(ssid))
		{
			Debug.Log("getDeviceFromFileBySSID error ssid = null");
			return null;
		}
		Debug.Log("getDeviceFromFileBySSID() ssid:" + ssid + " path:" + DATA_FILE_PATH);
		if(File.Exists(DATA_FILE_PATH))
		{
			Serialization<X1Device> getData = JsonUtility.FromJson<Serialization<X1Device>>(File.ReadAllText(DATA_FILE_PATH));
			List<X1Device> deviceList = getData.ToList();
			for(int i = 0; i < deviceList.Count; i++)
			{
				// String == is an ordinal, case-sensitive match, and the first device with this
				// ssid is returned, so later entries with the same ssid are never reached.
				if(ssid == deviceList[i].getSsid())
				{
					Debug.Log("device ssid ==  " + deviceList[i].getSsid());
					return deviceList[i];
				}
			}
		}
		else
		{
			Debug.LogError("can't find " + DATA_FILE_PATH);
		}
		return null;
	}

	/// <summary>
	/// modify UID, SSID, SSIDPWD or firmware version by SSID
	/// </summary>
	/// <param name="ssid">ssid.</param>
	/// <param name="attrTag">XTAG_UID, XTAG_SSID, XTAG_SSIDPWD, XTAG_VERSION</param>
	/// <param name="attrValue">Value.</param>
	public static void modifyDevValueInFileBySSID(String ssid, string attrTag, string attrValue)
	{
		Debug.Log("modfyDevValueInFileBySSID()");
		if(String.IsNullOrEmpty(ssid))
		{
			Debug.LogError("modifyDevValueInFile() ssid error");
			return;
		}
		if(System.String.IsNullOrEmpty(attrTag))
		{
			Debug.LogError("modifyDevValueInFile() attrTag error");
			return;
		}

		if(File.Exists(DATA_FILE_PATH))
		{
			Serialization<X1Device> getData = JsonUtility.FromJson<Serialization<X1Device>>(File.ReadAllText(DATA_FILE_PATH));
			if(getData != null)
			{
				List<X1Device> deviceList = getData.ToList();
				for(int i = 0; i < deviceList.Count; i++)
				{
					// Only the first matching device is edited; an attrTag that equals none of the
					// four tags leaves it unchanged.
					if(ssid == deviceList[i].getSsid())
					{
						if(attrTag == XTAG_UID)
						{
							deviceList[i].setUid(attrValue);
						}
						else if(attrTag == XTAG_SSID)
						{
							deviceList[i].setSsid(attrValue);
						}
						else if(attrTag == XTAG_SSIDPWD)
						{
							deviceList[i].setSsidpwd(attrValue);
						}
						else if(attrTag == XTAG_VERSION)
						{
							deviceList[i].setFirmware_version(attrValue);
						}
						break;
					}
				}
				// Runs even when no device matched, so in that case the file is rewritten with the
				// same list.
				saveDataFile(JsonUtility.ToJson(new Serialization<X1Device>(deviceList)));
			}
		}
		else
		{
			Debug.LogError("can't find " + DATA_FILE_PATH);
		}
	}


	/// <summary>
	/// Replaces the whole file with the given text; only MAIN_DIR, the file's direct parent, is
	/// created.
	/// </summary>
	public static void saveDataFile(string document)
	{	
		if(!Directory.Exists(MAIN_DIR))
		{
			Directory.CreateDirectory(MAIN_DIR);
		}
		File.WriteAllText(DATA_FILE_PATH, document);
	}

	// add device to file
	public static void addDevices(X1Device device)
	{
		if(device == null)
		{
			Debug.LogError("addDevices() error device == null");
			return;
		}
		if(String.IsNullOrEmpty(device.getSsid()))
		{
			Debug.LogError("addDevices() error ssid IsNullOrEmpty");
			return;
		}
		// Starting from an empty list lets the first add create the file when it does not exist
		// yet.
		List<X1Device> deviceList = new List<X1Device>();
		if(File.Exists(DATA_FILE_PATH))
		{
			Serialization<X1Device> getData = JsonUtility.FromJson<Serialization<X1Device>>(File.ReadAllText(DATA_FILE_PATH));
			if(getData != null)
			{
				deviceList = getData.ToList();
			}
		}
		// Appended without checking for an existing ssid, so adding the same ssid twice stores two
		// entries and the SSID lookups then use the first one.
		deviceList.Add(device);

		Debug.Log("addDevices() " + JsonUtility.ToJson(new Serialization<X1Device>(deviceList)));
		saveDataFile(JsonUtility.ToJson(new Serialization<X1Device>(deviceList)));
	}

	/// <summary>
	/// Sends the connect state.
	/// if not in off-line mode and a device is set, the connectState cmd will be sent to the device
	/// </summary>
	public static void sendConnectState(int value)
	{
		if(!isOffLineMode && device != null)
		{
			// The session id comes from the shared device, while the payload and its size both
			// come from AW_cdr_set_cmd, with value packed into the payload.
			IOCtrlMessage ctrlMsg = new IOCtrlMessage(
				device.getSid(),
				IOTYPE.NAT_CMD_NET_CONNECT_STATE,
				UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(value),
				UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
			UNTool.getInstance().sendIOCtrlMsg(ctrlMsg);
		}
	}

	// get opposite num , default 0,return 1/0
	public static int getOppValue(int value)
	{
		// Only 0 maps to 1; any other value, such as 1, 5 or -1, maps to 0.
		if(value == 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Modifies the dev value in file.
	/// </summary>
	/// <param name="uid">Uid.</param>
	/// <param name="attrTag">XTAG_UID, XTAG_SSID, XTAG_SSIDPWD, XTAG_VERSION</param>
	/// <param name="attrValue">Value.</param>
	public static void modifyDevValueInFileByUID(string uid, string attrTag, string attrValue)
	{
		Debug.Log("modifyDevValueInFileByUID()");
		if(String.IsNullOrEmpty(uid))
		{
			Debug.LogError("modifyDevValueInFile() uid error");
			return;
		}
		if(System.String.IsNullOrEmpty(attrTag))
		{
			Debug.LogError("modifyDevValueInFile() attrTag error");
			return;
		}

		if(File.Exists(DATA_FILE_PATH))
		{
			Serialization<X1Device> getData = JsonUtility.FromJson<Serialization<X1Device>>(File.ReadAllText(DATA_FILE_PATH));
			if(getData != null)
			{
				List<X1Device> deviceList = getData.ToList();
				for(int i = 0; i < deviceList.Count; i++)
				{
					// Same flow as modifyDevValueInFileBySSID but matched on the stored UID, so a
					// call with XTAG_UID can change the very key it searched by.
					if(uid == deviceList[i].getUid())
					{
						if(attrTag == XTAG_UID)
						{
							deviceList[i].setUid(attrValue);
						}
						else if(attrTag == XTAG_SSID)
						{
							deviceList[i].setSsid(attrValue);
						}
						else if(attrTag == XTAG_SSIDPWD)
						{
							deviceList[i].setSsidpwd(attrValue);
						}
						else if(attrTag == XTAG_VERSION)
						{
							deviceList[i].setFirmware_version(attrValue);
						}
						break;
					}
				}
				saveDataFile(JsonUtility.ToJson(new Serialization<X1Device>(deviceList)));
			}
		}
		else
		{
			Debug.LogError("can't find " + DATA_FILE_PATH);
		}
	}
	//** FILE ABOUT

	// convert size in M to G
	public static string getFileSizeInM2G(long size)
	{
		string filesize = string.Empty;
		float fileGSize = 0f;
		// Input is in megabytes; for example 1536 / 1024.0 gives 1.5.
		fileGSize = (float)(size / 1024.0);
		// Keeps two decimals: 1000 MB gives 0.9765625, times 100 is 97.65625, which rounds to 98,
		// so the result is 0.98.
		fileGSize = Mathf.Round(fileGSize * 100) / 100f;
		// Float-to-string uses the current culture, so the decimal separator can differ between
		// devices; 1.5 becomes "1.5GB".
		filesize = fileGSize +"GB";
		return filesize;
	}

	// find and delete the device informattion by uid
	public static void deleteDevInfoInFileByUID(string uid)
	{
		Debug.Log("deleteDevInfoInFileByUID() uid = " + uid);
		if(String.IsNullOrEmpty(uid))
		{
			Debug.LogError("deleteDevInfoInFileByUID() uid error");
			return;
		}

		if(File.Exists(DATA_FILE_PATH))
		{
			Serialization<X1Device> getData = JsonUtility.FromJson<Serialization<X1Device>>(File.ReadAllText(DATA_FILE_PATH));
			if(getData != null)
			{
				List<X1Device> deviceList = getData.ToList();
				// -1 marks not found; only the first device with this uid is removed, and the file
				// is rewritten either way.
				int index = -1;
				for(int i = 0; i < deviceList.Count; i++)
				{
					if(uid == deviceList[i].getUid())
					{
						Debug.Log("deleteDevInfoInFileByUID() success!");
						index = i;
						break;
					}
				}
				if(index != -1)
				{
					deviceList.RemoveAt(index);
				}
				saveDataFile(JsonUtility.ToJson(new Serialization<X1Device>(deviceList)));
			}
		}
		else
		{
			Debug.LogError("can't find " + DATA_FILE_PATH);
		}	
	}

	// init needed directories
	public static void initDirs()
	{
		Debug.Log("initDirs()");
		UPDATE_DIR = MAIN_DIR + "/update";
		THUMB_DIR = MAIN_DIR + "/thumb";
		DOWNLOAD_DIR = MAIN_DIR + "/download";

		// Directory.CreateDirectory also creates missing parent folders, so MAIN_DIR is created
		// here as well.
		checkDir(MEDIA_DIR);
		checkDir(UPDATE_DIR);
		checkDir(THUMB_DIR);
		checkDir(DOWNLOAD_DIR);
	}

	// check if has this file path
	public static void checkDir(string filePath)
	{
		// A null path is only logged and execution continues: Directory.Exists returns false for
		// null, and CreateDirectory then throws ArgumentNullException.
		if(filePath == null) 
		{
			Debug.LogError("checkDir() filePath == null!");
		}

		if(!Directory.Exists(filePath))
		{
			Directory.CreateDirectory(filePath);
		}
	}

	// get extension name
	public static string getExtensionName(string filename)
	{
		if ((!String.IsNullOrEmpty(filename)) && filename.Length > 0)
		{         
			int dot = filename.LastIndexOf ('.');
			// Requires a dot that is not the last character, so "clip.mp4" gives "mp4", while
			// "clip." or "clip" fall through and return the whole name.
			if ((dot > -1) && (dot < filename.Length - 1))
			{
				return filename.Substring(dot + 1);
			}
		} else {
			return string.Empty;
		}
		return filename;
	}

	// get file name without extension name
	public static string getFileNameNoEx(string filename)
	{
		if ((filename != null) && (filename.Length > 0))
		{
			int dot = filename.LastIndexOf ('.');
			// The last dot is used, so "a.b.mp4" gives "a.b" and ".cfg" gives an empty string; a
			// name without a dot is returned unchanged, and null also returns null.
			if ((dot > -1) && (dot < filename.Length))
			{
				return filename.Substring(0, dot);
			}
		}
		return filename;
	}

	// get size in M (byte)
	public static string getFileSizeInByte2M(long size)
	{
		string filesize = string.Empty;
		float fileMSize = 0f;
		// Converts bytes to megabytes: 1572864 / 1024 / 1024 = 1.5, which is then rounded to two
		// decimals and shown as "1.5M".
		fileMSize = size / 1024f / 1024f;
		fileMSize = Mathf.Round(fileMSize * 100) / 100f;
		filesize = fileMSize +"M";
		return filesize;
	}

	// get file sizeG
	public static string FormatFileSize(long size)
	{
		string filesize = string.Empty;
		float fileGSize = 0f;
		// Converts bytes to gigabytes: 1610612736 gives 1.5, shown as "1.5G"; unlike
		// getFileSizeInM2G this takes bytes and uses the suffix "G".
		fileGSize = size / 1024f / 1024f / 1024f;
		fileGSize = Mathf.Round(fileGSize * 100) / 100f;
		filesize = fileGSize +"G";
		return filesize;
	}

	// move src's file to destination
	public static bool moveFile(string from , string to)
	{
		if(!File.Exists(from))
		{
			Debug.LogError("" +  from + " can't find!");
			return false;
		}
		// An existing destination is deleted first because File.Move does not overwrite, and the
		// destination's folder is then created if it is missing.
		FileInfo file = new FileInfo(to);
		if(file.Exists)
		{
			file.Delete();
		}

		if(!file.Directory.Exists) 
		{
			file.Directory.Create();
		}

		try
		{
			File.Move(from, to);
		}catch(Exception e)
		{
			// Any move failure is logged and reported as false instead of being thrown.
			Debug.LogException(e);
			return false;
		}
		return true;
	}

	// get saved devices ssid lists
	public static List<string> getDevicesSSIDsFromFile()
	{
		List<string> ssidList = new List<string>();
		// A missing file yields an empty list, not null; entries keep the file's order and can
		// repeat an ssid, since addDevices allows duplicates.
		if(File.Exists(DATA_FILE_PATH))
		{
			Serialization<X1Device> getData = JsonUtility.FromJson<Serialization<X1Device>>(File.ReadAllText(DATA_FILE_PATH));
			if(getData != null)
			{
				
				List<X1Device> deviceList = getData.ToList();
				for(int i = 0; i < deviceList.Count; i++)
				{
					ssidList.Add(deviceList[i].getSsid());
				}
			}
		}
		else
		{
			Debug.LogError("can't find " + DATA_FILE_PATH);
		}
		return ssidList;
	}

	/// <summary>
	/// JsonUtility cannot serialize a bare List as the top-level value, so the list is wrapped in
	/// this class and the file holds an object with one list member.
	/// </summary>
	[System.Serializable]
	public class Serialization<T>{

		/// <summary>
		/// The field name becomes the JSON key, so renaming it would stop existing data files from
		/// loading their device lists.
		/// </summary>
		[SerializeField] private List<T> target;

		public Serialization( List<T> target)
		{
			this.target = target;
		}

		public List<T> ToList()
		{ 
			return target;
		}
	}
}
