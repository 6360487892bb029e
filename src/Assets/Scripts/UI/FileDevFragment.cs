/*
 * Shows and manages the media files stored on a connected device's card. It sends IO control
 * commands through UNTool and handles the replies in handleRefreshMsgCallBack. A capacity reply
 * leads to a file-list request. List replies arrive in chunks that are joined into one
 * 'name:size;' string and parsed into the photo and video lists. A base URL is then applied,
 * giving each file a URL and each video a thumbnail request. Downloads run through UNDLTool, which
 * calls back into this class, and the static isDownLoad, dlName and dlProgress fields hold the
 * download state that refreshList draws with.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

//本地文件
public class FileDevFragment : FileFragmentBase, UNDLToolCallbackListener
{
	/// <summary>
	/// True while a non-thumbnail download runs; transfers whose name contains 'bmp' set it false.
	/// While true, refreshValues skips the card query and clicks outside edit mode do not open
	/// files.
	/// </summary>
	public static bool isDownLoad;
    /// <summary>
    /// Name and progress last reported by UNDLTool; reset to empty and 0 on success, failure or
    /// cancel.
    /// </summary>
    public static string dlName;
    public static float dlProgress;

	/// <summary>
	/// Free local space, in MB, that must remain after a download; downloadOpt shifts it left by 20
	/// to compare in bytes (100 &lt;&lt; 20 = 104857600).
	/// </summary>
	public const int SIZE_LIMIT_LEFT = 100; //单位是MB
	public const int SIZE_LIMIT_MP4_PLAY = 200; //单位是MB
	/// <summary>
	/// Files clicked in edit mode whose download flag is set; setDownMode(false) clears the flag on
	/// each and empties the list.
	/// </summary>
	private List<X1File> selectDownLoadFiles = new List<X1File>();
	public Text mEmptyText;

	/// <summary>
	/// Card free and total sizes copied from CCGlobal.device in refreshTFCardResp; a total of 0 is
	/// treated as no card.
	/// </summary>
	private long size_left, size_total;
	/// <summary>
	/// Makes checkFileListState run its first refresh only once per instance.
	/// </summary>
	private bool isInitDatas;

	static MidConfirmLoadingDialog.OK ca;

	/// <summary>
	/// When set, getBaseUrl schedules handleLatestFile and clears it, and the empty-list paths
	/// cancel it through cancelHandleLatestFile.
	/// </summary>
	private bool isLoadingLatestFile;

	/// <summary>
	/// Prefix joined to each file location to form its URL; taken from the device's request-file
	/// reply or from the stored 'base_url' setting.
	/// </summary>
	private string baseUrl;
	/// <summary>
	/// A request-file reply's URL goes through getBaseUrlRtn only while this is true; getBaseUrlRtn
	/// clears it once it gets a valid URL.
	/// </summary>
	private bool isGetBaseUrl;

    /// <summary>
    /// Chunks of the current file-list reply, kept in arrival order until the chunk with the last
    /// index arrives.
    /// </summary>
    List<UNIOCtrlDefs.AW_cdr_get_file_list> tmpFileList = new List<UNIOCtrlDefs.AW_cdr_get_file_list>();

	void Awake ()
	{
		// Registers for download callbacks before any download can start; the lists start empty.
		UNDLTool.getInstance ().setCallbackListener (this);
		initFileList ();
		mEmptyText.text = StringRes.GetStringByName ("empty");
	}

    /// <summary>
    /// Running total of the selected files' sizes, computed in downloadOpt.
    /// </summary>
    long files_size;
	// ========接口调用===================
	public void checkFileListState ()
	{
		if (!isInitDatas) {
			isInitDatas = true;
			refreshList ();
			refreshValues ();
		}
	}

	void OnEnable ()
	{
		// On the first enable, checkFileListState has already called refreshValues, so capacity is
		// requested twice.
		checkFileListState ();
		refreshValues ();
	}

	public void refreshValues ()
	{
		// With no device yet, Invoke retries this every second until one is set.
		if (CCGlobal.device == null) {
			Invoke ("refreshValues", 1);
			return;
		}
        //如果正在下载 返回
        if(isDownLoad)
        {
            Debug.Log("isDownLoad=true can not refresh");
            return;
        }

        // Asks the device for card capacity; the NAT_CMD_CHECK_TF_CARD_RESP reply drives the rest
        // of the refresh chain.
        handleSendIOCtrlMsgToDevs(IOTYPE.NAT_CMD_CHECK_TF_CARD, 1);

	}

    /// <summary>
    /// 处理向设备发送数据
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="value"></param>
    private void handleSendIOCtrlMsgToDevs(IOTYPE cmd, int value)
    {
        if (CCGlobal.device == null)
        {
            Debug.LogError("sendIOCtrlMsgToDevs() device == null");
            return;
        }

        // Packs the single int into an AW_cdr_set_cmd payload addressed to the current device's
        // session id.
        IOCtrlMessage msg = new IOCtrlMessage(CCGlobal.device.getSid(), cmd, UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(value), UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
        handleSendIOCtrlMsgToDevs(msg);
    }

    /// <summary>
    /// 处理向设备发送数据
    /// </summary>
    /// <param name="msg"></param>
    private void handleSendIOCtrlMsgToDevs(IOCtrlMessage msg)
    {
        if (msg == null)
        {
            Debug.LogError("sendIOCtrlMsgToDevs() error msg == null");
            return;
        }
        UNTool.getInstance().sendIOCtrlMsg(msg);
    }



	//======设备返回消息======

    uint combineCount = 0;
    uint defaultCount = 0;

	/// <summary>
	/// Drops replies while no device is set, because several branches below dereference
	/// CCGlobal.device.
	/// </summary>
	public void refreshMsgCallBack (IOCtrlReturnMsg rtnMsg)
	{
		if (CCGlobal.device == null) {
            Debug.LogError("refreshMsgCallBack() device == null");
			return;
		}
        handleRefreshMsgCallBack(rtnMsg);

	}

    private void handleRefreshMsgCallBack(IOCtrlReturnMsg rtnMsg)
    {
        IOTYPE ioCtrlType = rtnMsg.getIOCTRLType();

        // Reply types not listed here are ignored.
        switch (ioCtrlType)
        {
            case IOTYPE.NAT_CMD_CHECK_TF_CARD_RESP:
                UNIOCtrlDefs.AW_cdr_tf_capacity capInfo = new UNIOCtrlDefs.AW_cdr_tf_capacity(rtnMsg.getData());
                CCGlobal.device.setRemain(capInfo.remain);
                CCGlobal.device.setTotal(capInfo.total);
                refreshTFCardResp();
                break;
            case IOTYPE.NAT_CMD_GET_FILE_LIST_RESP:
                UNIOCtrlDefs.AW_cdr_get_file_list mcFiles = new UNIOCtrlDefs.AW_cdr_get_file_list(rtnMsg.getData());
                handleIOCtrlRespGetFileList(mcFiles);
                break;
            case IOTYPE.NAT_CMD_REQUEST_FILE_RESP:
                UNIOCtrlDefs.AW_cdr_file_trans url = new UNIOCtrlDefs.AW_cdr_file_trans(rtnMsg.getData());
                // Trailing NUL characters are trimmed from the decoded URL before it is stored.
                baseUrl = Encoding.UTF8.GetString(url.url).Trim(new char[]{'\0'});
                // The value is always stored in baseUrl, but it is applied to the list only while
                // isGetBaseUrl is set.
                if (!string.IsNullOrEmpty(baseUrl) && isGetBaseUrl)
                {
                    getBaseUrlRtn(baseUrl);
                }
                Debug.Log("sendIOCtrlResp() NAT_CMD_REQUEST_FILE_RESP URL = " + baseUrl);
                break;
            case IOTYPE.NAT_CMD_GET_THUMBNAIL_RESP:
                UNIOCtrlDefs.AW_cdr_get_thumbnail thumbdata = new UNIOCtrlDefs.AW_cdr_get_thumbnail(rtnMsg.getData());
                string fname = Encoding.UTF8.GetString(thumbdata.path).Trim(new char[]{'\0'});
                X1File tf = new X1File(fname);
                // Names with a '..' path segment are rejected before they are used to build a URL
                // and start a download.
                if (hasParentSegment(tf.getName()))
                {
                    Debug.LogError("IOTYPE.NAT_CMD_GET_THUMBNAIL_RESP invalid name=" + fname);
                    break;
                }
                // The thumbnail is fetched from baseUrl + '/' + the file's location and saved
                // under CCGlobal.THUMB_DIR under the file's name.
                string thumb = baseUrl + "/" + tf.getLocation();
                
                string localthumb = CCGlobal.THUMB_DIR;
                
                Debug.Log("IOTYPE.NAT_CMD_GET_THUMBNAIL_RESP path=" + localthumb + " url=" + thumb);
                UNDLFile tdlf = new UNDLFile(tf.getName(), thumb, localthumb, 0);
                UNDLTool.getInstance().downloadFile(tdlf);
                break;
            case IOTYPE.NAT_CMD_REMOVE_TF_CARD:
                Toast.getInstance().Show(StringRes.GetStringByName("tfcard_removed"));
                refreshValues();
                break;
            case IOTYPE.NAT_CMD_INSERT_TF_CARD:
                Toast.getInstance().Show(StringRes.GetStringByName("tfcard_inserted"));
                //收到设备发送表卡状态 刷新界面
                refreshValues();
                break;
            case IOTYPE.AW_IOTYPE_USER_IPCAM_TIMEOUT_RECONNECT_RESP:
                Debug.LogError("AW_IOTYPE_USER_IPCAM_TIMEOUT_RECONNECT_RESP");
                // On a reconnect-timeout reply, the net connect state command is sent with value
                // 1.
                handleSendIOCtrlMsgToDevs(IOTYPE.NAT_CMD_NET_CONNECT_STATE, 1);
                break;
            case IOTYPE.AW_IOTYPE_USER_IPCAM_CONNECT_SUCESS:
                // After a successful connect, preview is restarted and any download selection is
                // reset.
                sendCmdStartPerView();
                setDownMode(false);
                break;
        }
    }
    private void sendCmdStartPerView()
    {
        Debug.Log("sendCmdStartPerView()");
        handleSendIOCtrlMsgToDevs(IOTYPE.NAT_CMD_START_NET_RECORD_PREVIEW, 1);
    }

	//更新TFCARD容量
	void refreshTFCardResp ()
	{
        Debug.Log("refreshTFCardResp()");
        size_left    = CCGlobal.device.getRemain();
        size_total = CCGlobal.device.getTotal();

		// No card (total <= 0): both sizes are zeroed, the lists are emptied, the empty view is
		// shown and any pending open-latest is cancelled. Otherwise the file list is requested.
		// The size bar is updated in both cases.
		if (size_total <= 0) {
            Debug.Log("refreshTFCardResp() has no tfcard");
            size_left = 0;
            size_total = 0;
			initFileList ();
			refreshList ();
			cdr_empty_view.SetActive (true);
			if (isLoadingLatestFile) {
				cancelHandleLatestFile ();
			}
		} else {
			cdr_empty_view.SetActive (false);
			sendCmdGetFileList ();
		}
		refreshSizeBar ();
	}
    
	void deIniLoadingLatestFile ()
	{
		isLoadingLatestFile = false;
		dismissloadingLatestDialog ();
	}

	void cancelHandleLatestFile ()
	{
		deIniLoadingLatestFile ();
	}

	void showloadingLatestDialog ()
	{
		UIController.GetInstance ().mMidDialog.Show (StringRes.GetStringByName ("file_loading"), 10);
	}

	void dismissloadingLatestDialog ()
	{
		UIController.GetInstance ().mMidDialog.Close ();
	}

    /// <summary>
    ///向红外设备发送刷新文件列表请求
    /// </summary>
    private void sendCmdGetFileList()
    {
        handleSendIOCtrlMsgToDevs(IOTYPE.NAT_CMD_GET_FILE_LIST, 1);
    }

	void refreshSizeBar ()
	{
        
		// With no card, both sizes read 0GB and the bar is empty; this also keeps the division
		// below from running with a zero total.
		if (size_total == 0) {
			mCapacityText.text = new StringBuilder (StringRes.GetStringByName ("mmsize_left")).Append ("0GB ").Append (StringRes.GetStringByName ("mmsize_total")).Append ("0GB").ToString ();
			local_size_progress.value = 0;
		} else {
			mCapacityText.text = new StringBuilder (StringRes.GetStringByName ("mmsize_left")).Append (CCGlobal.getFileSizeInM2G (size_left)).Append (" ").Append (StringRes.GetStringByName ("mmsize_total")).Append (CCGlobal.getFileSizeInM2G (size_total)).ToString ();
			// The bar shows the used fraction, for example total 32000 and left 8000 give
			// (32000-8000)/32000 = 0.75.
			local_size_progress.value = (float)(size_total - size_left) / (float)size_total;
		}
	}

    /// <summary>
    /// Chunks are numbered 0 to totalCnt-1. Index 0 starts a new collection and index totalCnt-1
    /// triggers the join. For example, with totalCnt 3, chunks 0, 1 and 2 join on 2, and with
    /// totalCnt 1 the single chunk joins at once.
    /// </summary>
    private void handleIOCtrlRespGetFileList(UNIOCtrlDefs.AW_cdr_get_file_list filelist)
    {
        if (filelist.currentIndex == 0)
        {
            Debug.Log("handleFileListRtn currentIndex = 0");
            tmpFileList.Clear();
        }
        tmpFileList.Add(filelist);

        if (filelist.currentIndex == filelist.totalCnt - 1)
        {
            handleIOCtrlRespCombineFileLists(tmpFileList);
        }
    }

    private void handleIOCtrlRespCombineFileLists(List<UNIOCtrlDefs.AW_cdr_get_file_list> tmpFile_lists)
    {
        if (tmpFile_lists == null)
        {
            Debug.LogError("combineFileList tmpFile_lists == null");
            return;
        }
        StringBuilder builder = new StringBuilder();
        int count = tmpFile_lists.Count;
        for (int i = 0; i < count; i++)
        {
            // Each chunk is decoded as UTF-8 and NUL-trimmed before it is appended, so the text
            // continues across chunk boundaries.
            builder.Append(Encoding.UTF8.GetString(tmpFile_lists[i].filelist).Trim(new char[] { '\0' }));
        }
        Debug.Log("combineFileList  fileListStr = " + builder.ToString());
        refreshFileListResp(builder.ToString());
    }

	///由于出现过SD列表当次会显示增多，需要清空列表
	void refreshFileListResp (string filelist)
	{
		initFileList ();
		refreshList ();
		if (string.IsNullOrEmpty (filelist)) {
			cdr_empty_view.SetActive (true);
			if (isLoadingLatestFile) {
				cancelHandleLatestFile ();
			}
			return;
		}
		
		// Entries are 'name:size' pairs separated by ';'. For example, 'a.mp4:2048;b.jpg:512'
		// yields two files, and empty entries or entries without ':' are skipped.
		string[] filenames = filelist.Split(';');
		countAllFiles = 0;
		if (filenames.Length <= 0) {
			cdr_empty_view.SetActive (true);
			if (isLoadingLatestFile) {
				cancelHandleLatestFile ();
			}
			return;
		}
		cdr_empty_view.SetActive(false);
		int count = filenames.Length;
		string[] filenameAndsize;
		string fileName = string.Empty;
		long fileSize = 0;
		X1File tmpFile;
		// The entries are walked from last to first, so both lists hold files in the reverse of
		// the reply order; handleLatestFile opens index 0 of each.
		for (int i = count - 1; i >= 0; i--) {
			if (!filenames[i].Contains(":") || filenames[i] == string.Empty) {
				continue;
			}

            filenameAndsize = filenames[i].Split(':');
			if (filenameAndsize.Length < 2) {
                continue;
			}

			fileName = filenameAndsize[0];
			// Only the first two ':'-separated parts are read, and the size text is parsed as a
			// long.
			fileSize = long.Parse(filenameAndsize[1]);
			tmpFile = new X1File(fileName);
			if (hasParentSegment(tmpFile.getName())) {
				Debug.LogError("refreshFileListResp() invalid file name: " + fileName);
				continue;
			}
			tmpFile.setSize(fileSize);

			// Files of any other type go into neither list but are still counted in countAllFiles,
			// which the base class compares with the selection count.
			switch (tmpFile.getType()) {
			case X1File.TYPE_PHOTO:
				photoFiles.Add(tmpFile);
				break;
			case X1File.TYPE_VIDEO:
				videoFiles.Add(tmpFile);
				break;
			}
			countAllFiles ++;
		}

		refreshList ();
		// The base URL is applied half a second later through Invoke.
		Invoke ("getBaseUrl", 0.5f);
	}

	void getBaseUrl ()
	{
        // Uses the saved 'base_url' setting, or the built-in default when none is saved.
        baseUrl = Setting.GetString("base_url", "http://192.168.100.1:80");
		refreshListUrl ();
		if (isLoadingLatestFile) {
			// The newest file is opened 1.5 s later, and the flag is cleared now so a later call
			// does not open it again.
			Invoke ("handleLatestFile", 1.5f);
			isLoadingLatestFile = false;
		}
	}

	void refreshListUrl ()
	{
		// Videos are processed before photos; refreshList then redraws the list with the new URLs.
		refreshListUrlInList (videoFiles);
		refreshListUrlInList (photoFiles);
		refreshList ();

	}

	void refreshListUrlInList (List<X1File> list)
	{
		if (!checkListIsEmpty (list)) {
			int count = list.Count;
			X1File file;
			for (int i = 0; i < count; i++) {
				file = list [i];
				// getFileUrl concatenates baseUrl and the location without adding a separator.
				file.setUrl (getFileUrl (file.getLocation ()));
				if (file.getType () == X1File.TYPE_VIDEO) {
					// The thumbnail name is the file name without its extension plus '.bmp'.
					// Remotely it sits under the card's .thumb folder and locally under THUMB_DIR,
					// so 'x.mp4' maps to '.../.thumb/x.bmp'.
					string thumburl = baseUrl + Path.DirectorySeparatorChar + "mnt/extsd/video/.thumb/" + CCGlobal.getFileNameNoEx (file.getName ()) + ".bmp";
					string thumbloc = CCGlobal.THUMB_DIR + Path.DirectorySeparatorChar +  CCGlobal.getFileNameNoEx (file.getName ()) + ".bmp";
					file.setThumbLocal (thumbloc);
					file.setThumbUrl(thumburl);
					handleSendGetThumbNail(file);
				}
			}
		}
	}
	/// <summary>
	/// Splits on '/' and '\' and reports whether any segment is exactly '..': 'a/../b' gives true,
	/// while 'a..b' and empty or null names give false.
	/// </summary>
	private static bool hasParentSegment (string name)
	{
		if (string.IsNullOrEmpty (name)) {
			return false;
		}
		string[] parts = name.Split (new char[] { '/', '\\' });
		for (int i = 0; i < parts.Length; i++) {
			if (parts [i] == "..") {
				return true;
			}
		}
		return false;
	}

	bool checkListIsEmpty (List<X1File> list)
	{
		bool isEmpty = false;
		if (list == null || list.Count <= 0) {
			isEmpty = true;
		}
		return isEmpty;
	}

	string getFileUrl (string name)
	{
		return baseUrl  + name;
	}

	void handleSendGetThumbNail (X1File file)
	{
		// A thumbnail is requested only when no local copy exists at the expected path; the reply
		// is handled under NAT_CMD_GET_THUMBNAIL_RESP.
		if (!System.IO.File.Exists (file.getThumbLocal ())) {
			byte[] path = Encoding.UTF8.GetBytes (file.getLocation());
            handleSendIOCtrlMsgToDevs(new IOCtrlMessage(CCGlobal.device.getSid(), IOTYPE.NAT_CMD_GET_THUMBNAIL, UNIOCtrlDefs.AW_cdr_get_thumbnail.combindContent(path), UNIOCtrlDefs.AW_cdr_get_thumbnail.getTotalSize()));
		}
	}

	void handleLatestFile ()
	{
		string firstVideoName = string.Empty;
		string firstCaptureName = string.Empty;
		if (videoFiles != null && videoFiles.Count > 0) {
			firstVideoName = videoFiles [0].getName ();
		}

		if (photoFiles != null && photoFiles.Count > 0) {
			firstCaptureName = photoFiles [0].getName ();
		}
		Debug.Log ("handleLatestFile() firstVideoName2=" + firstVideoName + " firstCaptureName2=" + firstCaptureName);

		// The photo is opened only if its name sorts after the video's (for example 'b.jpg'
		// against 'a.mp4'). Ties, and an empty photo name, which sorts first, choose the video.
		int comparedResult = firstCaptureName.CompareTo (firstVideoName);
		if (comparedResult > 0) {
			Debug.Log ("handleLatestFile() compared find latest capture file");
			deIniLoadingLatestFile ();
			BrowserFile (photoFiles [0]);
		} else {
			Debug.Log ("handleLatestFile() compared find latest video file");
			deIniLoadingLatestFile ();
			BrowserFile (videoFiles [0]);
		}
	}

	//设备列表下载管理
	public override void onChildClickOpt (X1File clickedFile)
	{
		Debug.Log("onChildClickOpt " + clickedFile.getName());
		// Outside edit mode during a download, clicking a file marked for download offers to
		// cancel, and clicking any other file only shows a toast.
		if ((!isEditMode) && (isDownLoad)) {
			//正在下载中 退出需要提醒将取消下载
			if (clickedFile.getDownLoad ()) {
				showDownLoadDialog ();
			} else {
				Toast.getInstance ().Show (StringRes.GetStringByName ("file_downloading"));
			}
			
		} else {
			base.onChildClickOpt (clickedFile);
			// The base toggle has just flipped the file's download flag, so selectDownLoadFiles is
			// brought in line with it.
			if (isEditMode) {
				if (clickedFile.getDownLoad () && !selectDownLoadFiles.Contains (clickedFile)) {
					selectDownLoadFiles.Add (clickedFile);
				} else if (!clickedFile.getDownLoad () && selectDownLoadFiles.Contains (clickedFile)) {
					selectDownLoadFiles.Remove (clickedFile);
				}
			}
		}
	}

	//查看设备文件列表
	override protected void BrowserFile (X1File openFile)
	{
		// Builds parallel name and path arrays for every file of the opened file's type, then
		// opens the viewer at the clicked file's index.
		string[] filePaths = null;
		string[] fileNames = null;
		List<X1File> files;
		int openIndex = 0;
		long openFileSize = openFile.getSize ();
		bool isPhoto = false;

		if (openFile.getType() == X1File.TYPE_PHOTO) {
			isPhoto = true;
			files = photoFiles;
		} else {
			isPhoto = false;
			files = videoFiles;
		}

		int fileCount = files.Count;
		filePaths = new string[fileCount];
		fileNames = new string[fileCount];

		for (int i = 0; i < fileCount; i++) {
			X1File file = files [i];
			fileNames [i] = file.getName ();

			//先查看该文件本地预览的文件是否存在
			if (isPhoto) {
				if (getFileState (file) == X1File.STATE_IN_DOWNLOAD_DIR) {
					filePaths [i] = "file:///" + CCGlobal.DOWNLOAD_DIR + "/" + file.getName ();
				} else if (getFileState (file) == X1File.STATE_IN_MEDIA_DIR) {
					filePaths [i] = "file:///" + CCGlobal.MEDIA_DIR + "/" + file.getName ();
				} else {
					filePaths [i] = file.getUrl ();
				}
			} else {
				
				filePaths [i] = file.getUrl ();
			}
			
			// The match ignores case; if no name matches, the viewer opens at index 0.
			if (file.getName ().ToLower () == openFile.getName ().ToLower ()) {
				openIndex = i;
			}
		}
		if (filePaths == null || filePaths.Length <= 0) {
			return;
		}
		int openFileState = getFileState (openFile);
		// For a video with no local copy, this only logs its size in MB against local free space
		// and blocks nothing.
		if ((openFile.getType () == X1File.TYPE_VIDEO)
			&& (openFileState == X1File.STATE_IN_INIT)) {
            long left_sd = FileLocalFragment.size_left;
			long file_size = openFileSize / 1024 / 1024;
			Debug.Log ("file_size = " + file_size + " left-size = " + left_sd / 1024 / 1024 + "   cha = " + (left_sd / 1024 / 1024 - file_size));
		}
		UIController.GetInstance ().OpenShowPhotoView (isPhoto ? ThreeDView.ThreeDType.TDT_SHOW_PHOTO : ThreeDView.ThreeDType.TDT_SHOW_VIDEO, fileNames, filePaths, openIndex);
	}

	//检查文件状态
	int getFileState (X1File file)
	{
		string tmpFileName = file.getName ();
		// The media dir is checked before the download dir, so a file present in both reports
		// STATE_IN_MEDIA_DIR.
		if (File.Exists (CCGlobal.MEDIA_DIR + "/" + tmpFileName)) {
			return X1File.STATE_IN_MEDIA_DIR;
		} else if (File.Exists (CCGlobal.DOWNLOAD_DIR + "/" + tmpFileName)) {
			return X1File.STATE_IN_DOWNLOAD_DIR;
		} else {
			return X1File.STATE_IN_INIT;
		}
	}

	public void showDownLoadDialog ()
	{

		Debug.Log ("showDownLoadDialog()");
		// Confirming cancels the transfer, clears the flag and resets the download selection; the
		// second delegate does nothing.
		UIController.GetInstance ().mMidDialog.Show ("文件正在下载 你确定要退出吗?", delegate {
			UNDLTool.getInstance ().CancelDownload ();
			isDownLoad = false;
			setDownMode (false);
		}, delegate {
		});
	}

	public void setDownMode (bool isDownMode)
	{
		Debug.Log ("setDownMode() isEdit == " + isDownMode);
		// Only leaving download mode resets the flags and also empties the base selectedFiles;
		// passing true just redraws.
		if (!isDownMode && selectDownLoadFiles != null && selectDownLoadFiles.Count > 0) {
			//handle if is multi download
			int count = selectDownLoadFiles.Count;
			for (int i = 0; i < count; i++) {
				selectDownLoadFiles [i].setDownLoad (false);
			}
			selectDownLoadFiles.Clear ();
			selectedFiles.Clear();
		}
		refreshList ();
	}

	protected override void refreshList ()
	{
		refreshList (isDownLoad);
	}

	#region inter call back
	void getBaseUrlRtn (string url)
	{
		// An empty or slash-less URL falls back to the stored setting through getBaseUrl.
		if (url == string.Empty || !url.Contains("/")) {
			Debug.LogError("getBaseUrlRtn() error  url error : " + url);
			getBaseUrl();
			return;
		}
		isGetBaseUrl = false;
		// Keeps everything before the last '/', so 'a/b/c.mp4' gives 'a/b'.
		int index = url.LastIndexOf ('/');
		baseUrl = url.Substring (0, index);
		Debug.Log("getBaseUrlRtn url:" + url + " baseUrl:" + baseUrl);
		refreshListUrl ();
	}

	public void downloadSuccessRtn (string fileName)
	{
		UIController.GetInstance ().mMidDialog.Close ();
		dlName = string.Empty;
		dlProgress = 0.0f;

        refreshList();
        UIController.GetInstance().mMainView.mGalleryView.one.refreshValues();
        // Names containing 'bmp' are thumbnail transfers and get no toast; the same test sets
        // isDownLoad in the start and progress callbacks.
        if (!fileName.Contains("bmp"))
        {
            Toast.getInstance().Show(StringRes.GetStringByName("file_download_success"));
        }
	}

	public void downloadFailRtn (string fileName, string error)
	{
		// Preview was stopped in downloadOpt, so it is restarted here before the download state is
		// reset.
		sendCmdStartPerView ();
		isDownLoad = false;
        dlName = string.Empty;
		dlProgress = 0.0f;
        refreshList();
	}

	public void downloadCancelRtn (string fileName)
	{
		sendCmdStartPerView ();
		isDownLoad = false;
        dlName = string.Empty;
        dlProgress = 0.0f;
        refreshList();
	}

	public void downloadProgressRtn (string fileName, float progress)
	{
		if (!fileName.Contains("bmp")) {
			isDownLoad = true;
        }
        else
        {
            isDownLoad = false;
        }
        dlName = fileName;
		dlProgress = progress;
        refreshList();
    }

	public void downloadStartRtn (string fileName)
	{
		if (!fileName.Contains("bmp")) {
			isDownLoad = true;
		} else {
			isDownLoad = false;
		}
        refreshList();
    }

	public void downloadallSuccess (string fileName)
	{
		handleDownLoadAllfile (fileName);
	}

	#endregion

	private void handleDownLoadAllfile (string fileName)
	{
		Debug.Log ("handleDownLoadAllfile");

		// For non-thumbnail batches, preview restarts and the success toast shows 1.5 s later.
		// Download mode is reset in every case.
		if (!fileName.Contains ("bmp")) {
			Invoke ("ShowDownLoadAllFileToast", 1.5f);
            Toast.getInstance().Show(StringRes.GetStringByName(string.Empty));
            sendCmdStartPerView ();
		}
        
        isDownLoad = false;
        setDownMode (false);
	}

	void ShowDownLoadAllFileToast ()
	{
		Toast.getInstance ().Show (StringRes.GetStringByName ("file_down_all_success"));
	}

	public void onChildClickConfirm (int optIndex)
	{
		// isEditMode is assigned directly rather than through setEditMode, so selectedFiles stays
		// intact for the download or delete below. Values other than 2 and 4 only leave edit mode.
		isEditMode = false;
        refreshList();
		switch (optIndex) {
		case 2:
			UNDLTool.getInstance ().SetDownLoadState ();
			downloadOpt ();
			break;
		case 4:
			deleteOpt ();
			break;
		}
	}

	void deleteOpt ()
	{
		if (selectedFiles != null && selectedFiles.Count > 0) {
			UIController.GetInstance ().mMidDialog.Show (StringRes.GetStringByName ("file_deleting"), 10);
			StartCoroutine (handleDeleteFiles ());
		}
	}

	/// <summary>
	/// Sends one delete command per selected file, 50 ms apart. A local copy in the download dir is
	/// removed only when there is no copy in the media dir.
	/// </summary>
	IEnumerator handleDeleteFiles ()
	{
		// The count is read once, so the loop relies on selectedFiles keeping its length until it
		// finishes.
		int size = selectedFiles.Count;
		Debug.LogFormat ("File dev handleDeleteFiles() size={0:D}", size);
		for (int i = 0; i < size; i++) {
			X1File tmpFile = selectedFiles [i];
			
			byte[] fileName = Encoding.UTF8.GetBytes (tmpFile.getLocation());
            IOCtrlMessage ioMsg = new IOCtrlMessage(CCGlobal.device.getSid(), IOTYPE.NAT_CMD_DELETE_FILE, UNIOCtrlDefs.AW_cdr_handle_file.combindContent(fileName), UNIOCtrlDefs.AW_cdr_handle_file.getTotalSize());
            handleSendIOCtrlMsgToDevs(ioMsg);

			yield return new WaitForSeconds (0.05f);
			
			string mediaPath = CCGlobal.MEDIA_DIR + "/" + tmpFile.getName ();
			FileInfo file = new FileInfo (mediaPath);
			if (!file.Exists) {
				string downloadPath = CCGlobal.DOWNLOAD_DIR + "/" + tmpFile.getName ();
				file = new FileInfo (downloadPath);
				if (file.Exists) {
					file.Delete ();
				}
			}
		}
		// The dialog closes a second after the last command, and a second later capacity is read
		// again, which then requests a fresh file list.
		Invoke("deleteOptEnd", 1f);
	}

	void deleteOptEnd ()
	{
		UIController.GetInstance ().mMidDialog.Close ();
        if (selectedFiles != null && selectedFiles.Count > 0)
        {
            selectedFiles.Clear();
        }
        Toast.getInstance().Show(StringRes.GetStringByName("file_delete_ok"));
		Invoke ("refreshValues", 1f);
	}

	void downloadOpt ()
	{
		files_size = 0;
		Debug.Log("downloadOpt()");
		// The first pass checks the running total of the selected sizes against getSDAvailableSize
		// minus a fixed margin. Any overrun aborts the whole batch and resets edit and download
		// modes.
		if (selectedFiles != null && 0 < selectedFiles.Count) {
			for (int i = 0; i < selectedFiles.Count; i++) {
				files_size += selectedFiles [i].getSize ();
				long sdAvailableSize = getSDAvailableSize ();
				// Because getSDAvailableSize returns long.MaxValue, this fails only once the total
				// exceeds long.MaxValue - 204857600.
				if (files_size >= sdAvailableSize - 204857600) {
					Debug.LogError("no more localsize");
					Toast.getInstance ().Show (StringRes.GetStringByName ("big_file_storage_notenougth_download_fail"));
					setEditMode (false);
					setDownMode (false);
					return;
				}
			}

			int count = selectedFiles.Count;
			X1File file;
			UNDLFile df;
			string downFilePath;
			string mediaFilePath;
			bool has_stop = false;
            // Local free space is reduced by each queued file, so later files in the batch account
            // for the space taken by earlier ones.
            long localSizeLeft = FileLocalFragment.size_left;
			for (int i = 0; i < count; i++) {
				file = selectedFiles [i];
				file.setEditing (false);
				file.setDownLoad (true);

				downFilePath = CCGlobal.DOWNLOAD_DIR + "/" + file.getName ();
				mediaFilePath = CCGlobal.MEDIA_DIR + "/" + file.getName ();
				// A file already in the media dir is skipped with a toast. A file in the download
				// dir is moved into the media dir instead of being downloaded again.
				if (File.Exists (mediaFilePath)) {
					Debug.Log (file.getName () + " has downloaded in media path!");
					file.setEditing (false);
					
					Toast.getInstance ().Show (file.getName () + StringRes.GetStringByName ("file_has_download"));
					file.setDownLoad (false);
				} else if (File.Exists (downFilePath)) {
					Debug.Log (file.getName () + " has downloaded in download path!");
					bool isSuccess = false;
					if (CCGlobal.moveFile (downFilePath, mediaFilePath)) {
						isSuccess = true;
					} else {
						Debug.LogError(file.getName () + " copy to media path fail!");
						isSuccess = false;
					}

					string toastText = string.Empty;
					if (!isSuccess) {
						toastText = (file.getName () + StringRes.GetStringByName ("file_download_fail"));
					} else {
						toastText = (file.getName () + StringRes.GetStringByName ("file_download_success"));
					}

					Toast.getInstance ().Show (toastText);
					refreshList ();
					UIController.GetInstance ().mMainView.mGalleryView.handleRefreshLocalList ();
					file.setDownLoad (false);
				} else {

					long file_size = file.getSize ();
					// Sizes are truncated to whole MB before subtracting, and the file is refused
					// when at most 100 MB would remain. For example, with 1000 MB left a 950 MB
					// file leaves 50 MB and is refused, while an 850 MB file leaves 150 MB and is
					// queued.
					if ((localSizeLeft / 1024 / 1024 - (file_size / 1024 / 1024))* 1024 * 1024 <= (SIZE_LIMIT_LEFT << 20)) {
						Debug.LogError("downloadfile:" + file.getName() + " TOO BIG!");
						Toast.getInstance ().Show (StringRes.GetStringByName ("big_file_storage_notenougth_download_fail"));
					} else {
						localSizeLeft -= file.getSize();
						df = new UNDLFile (file.getName (), file.getUrl (), CCGlobal.MEDIA_DIR, file.getSize ());
						UNDLTool.getInstance ().downloadFile (df);

						// Preview is stopped only once per batch, when the first download is
						// queued; the fail, cancel and all-done callbacks restart it.
						if (!has_stop) {
							sendCmdStopPreVIew ();
							has_stop = true;
						}
					}
				}
			}
			// The selection is cleared even for files that were skipped or refused.
			selectedFiles.Clear ();
			refreshList ();
		}
	}

    void sendCmdStopPreVIew()
    {
        handleSendIOCtrlMsgToDevs(IOTYPE.NAT_CMD_STOP_NET_RECORD_PREVIEW, 1);
    }

	public long getSDAvailableSize ()
	{
		return long.MaxValue; //no sd!
	}
}
