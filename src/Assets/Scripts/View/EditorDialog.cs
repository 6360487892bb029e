/*
 * Drives a bottom bar for picking files. Show activates the bar, stores the callback, clears the
 * select-all flag and labels the OK button by an operation index. The caller keeps the count tip
 * and the select-all label current through setTapBottomTips. Each button passes a ClickType to the
 * stored callback: cancel and OK hide the bar first, while the choose button flips between select
 * all and select none.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文件编辑模式的底部操作栏
/// </summary>
public class EditorDialog : MonoBehaviour {
	public enum ClickType {
		CT_CANCEL,
		CT_OK,
		CT_SELECT_ALL,
		CT_SELECT_NONE
	}

	public delegate void OnClick(ClickType ct);

	public Text mTipsText;
	public Text mChooseText;
	public Text mOkText;
	public Text mCancelText;

	private OnClick mCallback;
	private bool mIsAllChoose;

	void Awake(){
		mCancelText.text = StringRes.GetStringByName ("cancel");
	}

	public void Show(int optIndex, OnClick callback){
		gameObject.SetActive (true);
		mCallback = callback;
		mIsAllChoose = false;
		// Indexes 0 and 4 both label OK as delete. Any value other than 0, 1, 2 or 4 leaves the
		// label set by an earlier Show.
		if (optIndex == 0 || optIndex == 4) {
			mOkText.text = StringRes.GetStringByName ("file_opt_delete");
		} else if (optIndex == 2) {
			mOkText.text = StringRes.GetStringByName ("file_opt_download");
		} else if (optIndex == 1) {
			mOkText.text = StringRes.GetStringByName ("file_opt_share");
		}
	}

	public void setTapBottomTips(int count){
		mTipsText.text = string.Format (StringRes.GetStringByName ("main_choose_count"), count);
	}

	public void setTapBottomTips(int count, bool isAllChoose){
		setTapBottomTips (count);
		setAllChoose (isAllChoose);
	}

	//全选后选择按钮变为"全不选"
	private void setAllChoose(bool isAllChoose){
		mIsAllChoose = isAllChoose;
		setTapChooseText (StringRes.GetStringByName (isAllChoose ? "main_choose_none" : "main_choose_all"));
	}

	public void setTapChooseText(string text){
		mChooseText.text = text;
	}

	public void OnClickCancel(){
		gameObject.SetActive (false);
		if (mCallback != null) {
			mCallback (ClickType.CT_CANCEL);
		}
	}

	public void OnClickOK(){
		gameObject.SetActive (false);
		if (mCallback != null) {
			mCallback (ClickType.CT_OK);
		}
	}

	public void OnClickChoose(){
		// The type is read before the flag flips. So the first press after Show, with mIsAllChoose
		// false, reports CT_SELECT_ALL and relabels the button to select none; the next press
		// reports CT_SELECT_NONE.
		ClickType ct = mIsAllChoose ? ClickType.CT_SELECT_NONE : ClickType.CT_SELECT_ALL;
		setAllChoose (!mIsAllChoose);
		if (mCallback != null) {
			mCallback (ct);
		}
	}
}
