/*
 * Shows a single-choice list and reports the picked entry. Show clears the old rows, builds one
 * row per string, and gives each row its index, a link back to this dialog and the shared toggle
 * group. A row click reaches OnToggleClick, which passes that index and the stored IO type to the
 * settings view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 选择dialog
/// </summary>
public class PortraitSettingDialog : MonoBehaviour
{
    public Text mTitle;
    public Transform mItemRoot;
    public GameObject mItemPrefab;
    public ToggleGroup mToggleGroup;

    private IOTYPE mCmdTag;  // 当前事件的类型 用TCP 或者 COM

    public void Show(string title, List<string> arrayStr, IOTYPE cmdTag, int checkIndex)
    {
        gameObject.SetActive(true);
        // The child named "Top" is kept. Destroy only takes effect at the end of the frame, so the
        // old rows still exist while the new ones are added.
        foreach (Transform trans in this.mItemRoot)
        {
            if (trans.name != "Top")
            {
                Destroy(trans.gameObject);
            }
        }

        mTitle.text = title;
        // Saved here so that OnToggleClick can report which IO type the choice belongs to.
        mCmdTag = cmdTag;

        for (int i = 0; i != arrayStr.Count; ++i)
        {
            var go = GameObject.Instantiate<GameObject>(mItemPrefab);
            go.transform.SetParent(mItemRoot, false);
            
            var script = go.GetComponent<PortraitSettingItem>();
            script.mParent = this;
            script.mId = i;
            script.mTitle.text = arrayStr[i];
            script.mToggle.group = mToggleGroup;
            
            // Only the row equal to checkIndex starts switched on. An index outside the list, such
            // as -1, leaves every row off.
            if (checkIndex == i)
            {
                script.mToggle.isOn = true;
            }
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnToggleClick(int id)
    {
        // The index comes with the IO type saved by the most recent Show call.
        UIController.GetInstance().mMainView.mSettingView.handleDialogCallback(id, mCmdTag);
    }
}
