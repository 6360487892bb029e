/*
 * Lists the local media folder and runs operations on it. refreshValues rebuilds the inherited
 * video and photo lists from files in CCGlobal.MEDIA_DIR, updates the disk capacity bar and
 * redraws the recycled list. The folder comes from an input field, set by typing or through a
 * native directory picker, and each existing folder entered triggers a rescan. When the edit
 * dialog confirms, delete removes the selected files and schedules a rescan. Opening a file passes
 * every file of the same kind to the viewer, with the clicked file's index.
 */
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Runtime.InteropServices;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FileLocalFragment : FileFragmentBase {
    public GameObject mCapacityPanelObj;
    public GameObject mDirBrowserPanelObj;
    public InputField mDirPathInput;
    public Text mEmptyText;

    /// <summary>
    /// Both start at long.MaxValue and are replaced by platform disk figures in refreshSizeBar.
    /// size_left is static, so it is shared across instances.
    /// </summary>
    private long size_total = long.MaxValue;
    public static long size_left = long.MaxValue;

    private void Awake()
    {
        mCapacityPanelObj.SetActive(false);
        mDirBrowserPanelObj.SetActive(false);
        mEmptyText.text = StringRes.GetStringByName("empty");
        mDirBrowserPanelObj.SetActive(true);

        // Persistent listener 0 is switched off while the default path is written, so setting the
        // text does not call OnDirPathInputValueChanged during Awake. It is switched back on for
        // runtime afterwards.
        mDirPathInput.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
        mDirPathInput.text = CCGlobal.MEDIA_DIR;
        mDirPathInput.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
    }

    public void OnDirPathInputValueChanged(string path)
    {
        // Text that is not an existing folder is ignored, so partially typed paths keep the
        // previous media folder.
        if (Directory.Exists(path))
        {
            CCGlobal.MEDIA_DIR = path;
            refreshValues();
        }
    }

    private void OnEnable() {
        // Refresh Views and File Lists.
        refreshValues();
    }

    public void refreshValues() {
        Debug.Log("FileLocal refreshListView()");
        initFileList();
        refreshSizeBar();

        // The empty view stays shown until at least one non-temporary file is counted below.
        cdr_empty_view.SetActive(true);
        countAllFiles = 0;

        CCGlobal.checkDir(CCGlobal.MEDIA_DIR);

        DirectoryInfo dir = new DirectoryInfo(CCGlobal.MEDIA_DIR);
        if (dir.Exists) {
            List<FileInfo> files = new List<FileInfo>(dir.GetFiles("*.mp4"));
            files.AddRange(dir.GetFiles("*.jpg"));
            files.AddRange(dir.GetFiles("*" + CCGlobal.DL_TMP_TAG)); // the downloads' leftovers (found by "*.mp4" on Windows only)

            if (files.Count > 0) {
                // Sorting by name puts each list, videos and photos alike, in name order.
                files.Sort((FileInfo x, FileInfo y) => { return x.Name.CompareTo(y.Name); });
                for (int i = 0; i < files.Count; i++) {
                    // Temporary download files are deleted unless a device download is running.
                    // They are never added to either list.
                    if (files[i].FullName.Contains(CCGlobal.DL_TMP_TAG)) {
                        if (!FileDevFragment.isDownLoad) {
                            files[i].Delete();
                        }
                         Debug.Log("Find Tmp File in local!");
                    }
                    else {
                        X1File x1File = new X1File(files[i].FullName);
                        x1File.setSize(files[i].Length);
                        x1File.setEditing(false);
                        
                        if (x1File.getType() == X1File.TYPE_VIDEO) {
                            // A video's thumbnail is expected under THUMB_DIR as its name without
                            // extension plus .bmp; clip.mp4 maps to clip.bmp.
                            x1File.setThumbLocal(CCGlobal.THUMB_DIR + Path.DirectorySeparatorChar + CCGlobal.getFileNameNoEx(x1File.getName()) + ".bmp");
                            videoFiles.Add(x1File);
                        } else if (x1File.getType() == X1File.TYPE_PHOTO) {
                            photoFiles.Add(x1File);
                        }
                        // Counted for every non-temporary file, whichever list it joined.
                        countAllFiles++;
                    }
                }
            }
        }

        if (countAllFiles > 0) {
            cdr_empty_view.SetActive(false);
        }

        Debug.Log(" videoFiles:" + videoFiles.Count + " photoFiles:" + photoFiles.Count);
        refreshList();
    }

    protected override void refreshList() {
        refreshList(false);
    }

    //================================================================
    private void refreshSizeBar() {
        StringBuilder sb = new StringBuilder(StringRes.GetStringByName("mmsize_left")).Append(getSDAvailableSize())
            .Append(" ").Append(StringRes.GetStringByName("mmsize_total")).Append(getSDTotalSize());
        mCapacityText.text = sb.ToString();
        // Used fraction of the disk. The string above calls getSDAvailableSize and getSDTotalSize
        // first, and those calls set both fields. With 100 total and 25 left, the slider shows
        // 0.75.
        local_size_progress.value = (float)(size_total - size_left) / (float)size_total;
    }

    private string getSDTotalSize() {
        size_total = PiMessage.GetTotalDiskSpace();

        if (Application.platform == RuntimePlatform.Android) {
            // Android formats the byte count through the platform Formatter. iOS uses
            // CCGlobal.FormatFileSize. Other platforms show a fixed 0G label, while size_total
            // still holds the real value.
            return new AndroidJavaClass("android.text.format.Formatter").CallStatic<string>("formatFileSize", PiMessage.mCurrentActivity, size_total);
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            return CCGlobal.FormatFileSize(size_total);
        } else {
            return "0G";
        }
    }

    public string getSDAvailableSize() {
        size_left = PiMessage.GetFreeDiskSpace();

        if (Application.platform == RuntimePlatform.Android) {
            return new AndroidJavaClass("android.text.format.Formatter").CallStatic<string>("formatFileSize", PiMessage.mCurrentActivity, size_left);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            return CCGlobal.FormatFileSize(size_left);
        }
        else {
            return "0G";
        }
    }

    //===============================================
    public void onChildClickConfirm(int optIndex) {
        Debug.Log("onChildClickConfirm(" + optIndex + ")");
        // Edit mode ends and the list redraws before the chosen operation runs.
        isEditMode = false;
        refreshList();
        switch (optIndex) {
            // The index arrives from GalleryView's editor dialog. Only 0 and 1 act here.
            case 0: // delete
                deleteOpt();
                break;
            case 1: // share
                shareOpt();
                break;
            default:
                break;
        }
    }

    //delete----------------------------------------------------
    private void deleteOpt() {
        if ((null != selectedFiles) && (selectedFiles.Count > 0)) {
            UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("file_deleting"), 10);
            handleDeleteFiles();
        }
    }

    /// <summary>
    /// Deletes each selected file's location from disk. A missing file is logged and the loop
    /// continues.
    /// </summary>
    private void handleDeleteFiles() {
        int size = selectedFiles.Count;
        Debug.Log("handleDeleteFiles() size = " + size);
        for (int i = 0; i < size; i++) {
            FileInfo fileInfo = new FileInfo(selectedFiles[i].getLocation());
            if (fileInfo.Exists) {
                fileInfo.Delete();
            } else {
                Debug.LogError(fileInfo.FullName + " file not exist!");
            }
        }
        deleteOptEnd();
    }

    private void deleteOptEnd() {
        UIController.GetInstance().mMidDialog.Close();
        Toast.getInstance().Show(StringRes.GetStringByName("file_delete_ok"));
        // The rescan is delayed by one second. Invoke finds refreshValues by name, so renaming
        // that method breaks the call.
        Invoke("refreshValues", 1f);
        // The device list is rescanned too.
        UIController.GetInstance().mMainView.mGalleryView.handleRefreshCdrList();
    }

    //share-----------------------------------------------------
    private void shareOpt() {
        Debug.Log("shareOpt()");
        int size = selectedFiles.Count;
        if (null == selectedFiles || size <= 0) {
            return;
        }
    }

    private void shareOptEnd() {
        int size = selectedFiles.Count;
        for (int i = 0; i < size; i++) {
            selectedFiles[i].setEditing(false);
        }
        selectedFiles.Clear();
    }

    // getMIMEType util function
    private string getMIMEType(FileInfo f) {
        string result = string.Empty;
        string name = f.Name;
        string end = name.Substring(name.LastIndexOf('.') + 1).ToLower();
        if (end.Equals("m4a") || end.Equals("mp3") || end.Equals("mid")
            || end.Equals("xmf") || end.Equals("ogg") || end.Equals("wav")) {
            result = "audio";
        }
        else if (end.Equals("3gp") || end.Equals("mp4")) {
            result = "video";
        } else if (end.Equals("jpg") || end.Equals("gif") || end.Equals("png")
            || end.Equals("jpeg") || end.Equals("bmp")) {
            result = "image";
        }
        else if (end.Equals("apk")) {
            result = "application/vnd.android.package-archive";
        } else {
            result = "*";
        }

        if (end.Equals("apk")) {
            //nothing
        } else {
            result += "/*";
        }
        return result;
    }

    protected override void BrowserFile(X1File openFile) {
        string[] names = null;
        string[] paths = null;
        List<X1File> files = null;  // all Photos or all Videos
        int openIndex = 0;

        bool isPhoto = false;
        if (openFile.getType() == X1File.TYPE_PHOTO)
        {
            isPhoto = true;
            files = photoFiles;
        }
        else
        {
            // video
            isPhoto = false;
            files = videoFiles;
        }

        int fileCount = files.Count;

        names = new string[fileCount];
        paths = new string[fileCount];

        for (int i = 0; i < fileCount; i++) {
            names[i] = files[i].getName();
            if (isPhoto)
            {
                paths[i] = "file:///" + files[i].getLocation();
            }
            else
            {
                paths[i] = files[i].getLocation();
            }

            if (names[i].ToLower() == openFile.getName().ToLower()) {
                openIndex = i;
            }
        }

        // With no files of that kind the arrays are empty, and the viewer is not opened.
        if (null == paths || paths.Length <= 0) {
            return;
        }
        UIController.GetInstance().OpenShowPhotoView(isPhoto ? ThreeDView.ThreeDType.TDT_SHOW_PHOTO : ThreeDView.ThreeDType.TDT_SHOW_VIDEO, names, paths, openIndex);
    }

    public void OpenSelectDirectoryDialog()
    {
        // The native dialog receives a UTF-16 title and returns a UTF-16 string pointer. Only an
        // existing folder is written to the input field, whose change listener then switches the
        // media folder and rescans.
        string path = Marshal.PtrToStringUni(PiMessage.OpenSelectDirectoryDialog(Encoding.Unicode.GetBytes("选择媒体库位置")));
        Debug.Log("Open Directory " + path);
        if (Directory.Exists(path))
        {
            mDirPathInput.text = path;
        }
    }
}
