/*
 * Base for file-list screens: it holds the photo and video lists, the multi-selection and the
 * edit-mode flag, and supplies the item count. In edit mode a click toggles a file's editing and
 * download flags together and reports the selection count to the editor dialog. Outside edit mode
 * a click hands the file to the subclass's BrowserFile. Subclasses redraw through refreshList
 * after each change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public abstract class FileFragmentBase : ListAdapter
{
	public GameObject cdr_empty_view;
	public Text mCapacityText;
    public Slider local_size_progress;
        
	/// <summary>
	/// Filled by subclasses while parsing, then compared with the selection count to tell the
	/// editor dialog whether everything is selected.
	/// </summary>
	protected int countAllFiles = 0;

	public bool isEditMode = false;

	public List<X1File> videoFiles = new List<X1File>();
	public List<X1File> photoFiles = new List<X1File>();

	/// <summary>
	/// Files chosen in edit mode; each one has its editing flag set while it is listed here.
	/// </summary>
	protected List<X1File> selectedFiles = new List<X1File>();

	//共用资源
	protected void initFileList ()
	{
		videoFiles.Clear ();
		photoFiles.Clear ();
	}

	//选择全部文件
	/** Tap CheckBox*/
	public void chooseAllRtn ()
	{
		// Cleared first so adding every file below does not duplicate files that were already
		// selected.
		selectedFiles.Clear ();
		setAllFileListChoose (true);
		UIController.GetInstance ().mEditorDialog.setTapBottomTips (selectedFiles.Count);
        refreshList();
    }

    private void setAllFileListChoose (bool isAllChoose)
	{
		setListChoose (isAllChoose, videoFiles);
		setListChoose (isAllChoose, photoFiles);
	}

	public void disChooseAllRtn ()
	{
        selectedFiles.Clear ();
		setAllFileListChoose (false);
		UIController.GetInstance ().mEditorDialog.setTapBottomTips (0);
        refreshList();
    }

    private void setListChoose (bool isAllChoose, List<X1File> list)
	{
		if (list == null || 0 >= list.Count) {
			return;
		}
		int count = list.Count;
		for (int i = 0; i < count; i++) {
			list [i].setEditing (isAllChoose);
			if (isAllChoose) {
				selectedFiles.Add (list [i]);
			}
		}
	}

	/// <summary>
	/// 设置文件列表的编辑模式 选择文件模式和文件浏览的播放模式
	/// </summary>
	/// <param name="isEdit">If set to <c>true</c> is edit.</param>
	public void setEditMode (bool isEdit)
	{
		isEditMode = isEdit;
		// Leaving edit mode unmarks each selected file and empties the selection; entering edit
		// mode keeps it.
		if (!isEdit && selectedFiles != null && selectedFiles.Count > 0) {
			//handle if is multi select mode
			int count = selectedFiles.Count;
			for (int i = 0; i < count; i++) {
				selectedFiles [i].setEditing (false);
			}
			selectedFiles.Clear ();
		}
        refreshList();
    }

	//设置和管理文件列表子View
	public virtual void onChildClickOpt (X1File clickedFile)
	{
		if (!isEditMode) {
            //普通播放模式
            BrowserFile(clickedFile);
        } else {
            //选择文件模式
            if (clickedFile.getEditing ()) {
                clickedFile.setEditing (false);
                clickedFile.setDownLoad(false);
				selectedFiles.Remove (clickedFile);
			} else {
                clickedFile.setEditing (true);
                clickedFile.setDownLoad(true);
                selectedFiles.Add (clickedFile);
			}
			// The second argument is true only when the selection covers countAllFiles.
			if (countAllFiles == selectedFiles.Count) {
				UIController.GetInstance ().mEditorDialog.setTapBottomTips (selectedFiles.Count, true);
			} else {
				UIController.GetInstance ().mEditorDialog.setTapBottomTips (selectedFiles.Count, false);
			}
            refreshList();
		}
	}

	public override int getCount ()
	{
		// The count covers both the video and photo lists.
		return videoFiles.Count + photoFiles.Count;
	}

	protected abstract void refreshList ();

	protected abstract void BrowserFile (X1File openFile);
}
