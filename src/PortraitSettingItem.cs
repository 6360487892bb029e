/*
 * One option row in the selection dialog. Show sets its index and parent, and a click reports that
 * index to the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选项dialog item类
/// </summary>
public class PortraitSettingItem : MonoBehaviour
{
    public PortraitSettingDialog mParent;
    public int mId;
    public Text mTitle;
    public Toggle mToggle;
    
    public void OnClick()
    {
        if (mParent)
        {
            mParent.OnToggleClick(mId);
        }
    }
}
