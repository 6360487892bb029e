/*
 * One row of the settings view, holding its layer (mGroup) and its id. Button clicks and toggle
 * changes go to the parent view with those two values, unless there is no parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingItem : MonoBehaviour
{
    public Text mTitle;
    public Image mIcon;
    public Text mDesc;
    public Button mButton;
    public Toggle mToggle;
    public Image mArrow;
    [HideInInspector]
    public int mGroup;  // 第几层
    [HideInInspector]
    public int mId;

    [HideInInspector]
    public SettingView mParent;

    /// <summary>
    /// While this is true, toggle changes are not passed on to the parent view.
    /// </summary>
    [HideInInspector]
    public bool mIgnoreToggleChange = false;
    
    public void OnClickButton()
    {
        if (mParent)
        {
            mParent.OnButtonClick(mGroup, mId);
        }
    }
    
    public void OnToggleChange(bool isOn)
    {
        if (mParent && !mIgnoreToggleChange)
        {
            mParent.OnToggleChange(mGroup, mId, isOn);
        }
    }
}
