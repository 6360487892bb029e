/*
 * Builds and runs a portrait settings list for the connected camera held in CCGlobal.device.
 * initDatas loads the parallel string arrays for groups, rows, row types and displayed values.
 * refreshValues overwrites the displayed values from the device model and rebuilds the rows
 * through RefreshList and AddItem. A row click reaches OnButtonClick, which opens porSetDialog or
 * a confirmation. A chosen option comes back through handleDialogCallback, which updates the
 * device model and the displayed text and sends a set command. A switch change goes through
 * OnToggleChange, and device responses arrive in refreshUI, which shows a toast and then refreshes
 * the values again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingView : MonoBehaviour
{
    public const int WIFI_SET_REQUEST_CODE = 1001;
    public const int WIFI_SET_RESULT_CODE = 1002;
    public const int OPT_SET_REQUEST_CODE = 1003;
    /// <summary>
    /// Row prefabs that AddItem picks from by type tag: the static prefab for group headers (tag
    /// -1), the toggle prefab for tag 3, and the button prefab for any other tag. Each one must
    /// carry a SettingItem component.
    /// </summary>
    public GameObject mStaticPrefab;
    public GameObject mButtonPrefab;
    public GameObject mTogglePrefab;
    /// <summary>
    /// Parent of every row. RefreshList destroys all of its children before rebuilding, so repeated
    /// refreshes do not stack duplicate rows.
    /// </summary>
    public Transform mListRoot;
    /// <summary>
    /// One entry per group. Its Count drives the outer loop in RefreshList, so arrayGroupIcons and
    /// every list indexed by group need at least this many entries.
    /// </summary>
    private List<String> arrayGroupNames;
    public Sprite[] arrayGroupIcons;
    /// <summary>
    /// The name, tag and value lists are parallel and indexed [group][child]. The name list sets
    /// how many rows a group has, so the tag and value lists of that group must be at least as
    /// long.
    /// </summary>
    private List<List<String>> arrayItemNames;
    private List<List<String>> arrayItemTags;
    private List<List<String>> arrayItemValues;
    /// <summary>
    /// Option picker opened by OnButtonClick with a title, a list of option labels, the command tag
    /// and the current index to preselect.
    /// </summary>
    public PortraitSettingDialog porSetDialog;
    public Text mTitle;
    /// <summary>
    /// Static, so it is shared by every instance and outlives this view. It is set to true when the
    /// user confirms a factory reset.
    /// </summary>
    public static bool isFactoryReset = false;
    /// <summary>
    /// Sets the title text once, when the component is first loaded, rather than on every enable.
    /// </summary>
    private void Awake()
    {
        mTitle.text = StringRes.GetStringByName("main_setting");
    }

    /// <summary>
    /// Each time the view is shown, it forces portrait orientation and rebuilds from the current
    /// device values. initDatas must have run before this point, because refreshValues and
    /// RefreshList read the arrays it fills.
    /// </summary>
    private void OnEnable()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        refreshValues();
    }

    //初始化设置项数据
    public void initDatas()
    {
        //setting_group_names           设定_组名
        //setting_group_0               录像_组0
        //setting_group_1               拍照_组1
        //setting_group_2               画面_组2
        //setting_group_3               常规组_组3
        //setting_group_tag_0           常规组0 标记
        //setting_group_tag_1           常规组1 标记
        //setting_group_tag_2           常规组2 标记
        //setting_group_tag_3           常规组3 标记
        //setting_group_value_0         常规组0 value
        //setting_group_value_1         常规组1 value
        //setting_group_value_2         常规组2 value
        //setting_group_value_3         常规组3 value 

        arrayGroupNames = StringRes.GetArrayByName("setting_group_names");

        // The four groups have fixed positions 0 to 3. refreshValues, OnButtonClick,
        // OnToggleChange and handleDialogCallback all address rows by these hard-coded group and
        // child indexes, so changing the order of the resource arrays changes which command a row
        // sends.
        arrayItemNames = new List<List<String>>
        {
            StringRes.GetArrayByName("setting_group_0"),//录像项名字
            StringRes.GetArrayByName("setting_group_1"),//拍照
            StringRes.GetArrayByName("setting_group_2"),//画面
            StringRes.GetArrayByName("setting_group_3")     //常规组
        };
        // Each tag is parsed as an int in AddItem. 0 shows an arrow, 1 shows a value description,
        // 2 shows both, and 3 shows a toggle. -1 is never stored here; it is reserved for header
        // rows.
        arrayItemTags = new List<List<String>>
        {
            StringRes.GetArrayByName("setting_group_tag_0"),
            StringRes.GetArrayByName("setting_group_tag_1"),
            StringRes.GetArrayByName("setting_group_tag_2"),
            StringRes.GetArrayByName("setting_group_tag_3")
        };
        // These lists are mutated in place later: refreshValues, refreshTFCardResp and
        // handleDialogCallback overwrite single slots with label text or with "0"/"1" for toggle
        // rows.
        arrayItemValues = new List<List<String>>
        {
            StringRes.GetArrayByName("setting_group_value_0"),
            StringRes.GetArrayByName("setting_group_value_1"),
            StringRes.GetArrayByName("setting_group_value_2"),
            StringRes.GetArrayByName("setting_group_value_3")
        };
    }


    /// <summary>
    /// Rebuilds the whole list from the arrays, with no partial update. It is called after every
    /// value change, so a row always shows whatever is stored in arrayItemValues at that moment.
    /// </summary>
    private void RefreshList()
    {
        //清空列表
        foreach (Transform child in mListRoot)
        {
            // Unity's Destroy is deferred to the end of the frame, which is why enumerating the
            // transform while destroying its children works. For the rest of this frame the old
            // rows still exist next to the new ones appended after them.
            UnityEngine.Object.Destroy(child.gameObject);
        }

        // Each group adds one header row (id -1) followed by its child rows. For example, a group
        // whose name array has five entries produces the header, then rows 0 through 4, in that
        // order.
        for (int groupid = 0; groupid < arrayGroupNames.Count; groupid++)
        {
            AddItem(groupid, -1);//组名        
            for (int childid = 0; childid < arrayItemNames[groupid].Count; childid++)
            {
                AddItem(groupid, childid);//子项名
            }
        }
    }
    /// <summary>
    /// 新增一行的子项
    /// </summary>
    /// <param name="group">组位置</param>
    /// <param name="id">子项位置号</param>
    private void AddItem(int group, int id)
    {
        // -1 marks a header row. The same value doubles as the id that RefreshList passes for
        // headers, so a header never reads the tag or value arrays.
        int arrayType = -1;//表示标志
        String arrayTitle = String.Empty;//标题名

        if (id == -1)//if表示组名
        {
            arrayTitle = arrayGroupNames[group];
        }
        else
        {
            arrayTitle = arrayItemNames[group][id];
            // int.Parse throws if the tag string is not an integer, which stops the rest of the
            // rebuild.
            arrayType = int.Parse(arrayItemTags[group][id]);
        }

        GameObject itemObj = null;
        if (arrayType == -1)
        {
            itemObj = Instantiate(mStaticPrefab);//静态的灰色控件
        }
        else if (arrayType == 3)//带开关控件的设置项
        {
            itemObj = Instantiate(mTogglePrefab);
        }
        else
        {
            itemObj = Instantiate(mButtonPrefab);//按钮控件
        }
        // The name is the group and id concatenated as text. For example, group 2 row 5 becomes
        // "25", and the header of group 1 becomes "1-1". Nothing shown here looks rows up by this
        // name.
        itemObj.name = group+""+id;//应该是名字

        // Passing false for worldPositionStays keeps the prefab's local layout under the list root
        // instead of preserving its world position, which is what UI layout under a parent needs.
        itemObj.transform.SetParent(mListRoot, false);
        // The row receives its own group and id and a reference back to this view, so it can
        // report its coordinates when it is clicked or toggled.
        SettingItem item = itemObj.GetComponent<SettingItem>();
        item.mGroup = group;
        item.mId = id;
        item.mParent = this;
        switch (arrayType)
        {
            case -1:
                // Header rows take their icon from arrayGroupIcons at the group index.
                item.mIcon.sprite = arrayGroupIcons[group];     //标题，组名
                break;
            case 0:
                // Tag 0 shows only the arrow and no value text.
                item.mArrow.gameObject.SetActive(true);/**>进入下一层，比如register_password*/
                break;
            case 1:
                item.mDesc.gameObject.SetActive(true);
                // Tag 1 shows the stored value text without an arrow.
                item.mDesc.text = arrayItemValues[group][id];     /**选择值的分辨率，比如恢复默认*/
                break;
            case 2:
                item.mArrow.gameObject.SetActive(true);
                item.mDesc.gameObject.SetActive(true);
                item.mDesc.text = arrayItemValues[group][id];    /**含补充描述的选项，比如leds_on_off开|关*/
                break;
            case 3:
                // The flag is raised only while isOn is assigned. Assigning isOn on a Unity Toggle
                // fires its value-changed event, so the flag lets the row tell this programmatic
                // update apart from a user tap.
                item.mIgnoreToggleChange = true;
                if (String.IsNullOrEmpty(arrayItemValues[group][id]))
                {
                    item.mToggle.isOn = false;
                }
                else
                {
                    // An empty string or "0" means off; any other integer, such as "1", means on.
                    // A non-numeric value makes int.Parse throw.
                    item.mToggle.isOn = (int.Parse(arrayItemValues[group][id]) == 0 ? false : true);
                }
                item.mIgnoreToggleChange = false;//忽略togglechange
                break;
        }

        item.mTitle.text = arrayTitle;
    }

    /// <summary>
    /// Converts each device setting into display text. For list settings the device value is an
    /// index into the matching label array; for switch settings the raw number is stored as text.
    /// When no device is present, only the rebuild at the end runs, using the values already
    /// stored.
    /// </summary>
    private void refreshValues()
    {
        Debug.Log("refreshValues()");
        /*
        //setting_group_0_0           录像_质量
        //setting_group_0_1           录像_时间
        //setting_group_0_2           录像_延时
        //setting_group_0_3           录像_声音
        //setting_group_1_0           拍照_分辨率
        //setting_group_1_1           拍照_计时
        //setting_group_1_2           拍照_自动
        //setting_group_1_3           拍照_轨迹
        //setting_group_2_0           画面_曝光
        //setting_group_2_1           画面_白平衡
        //setting_group_2_2           画面_镜头
        //setting_group_2_3           画面_亮光
        //setting_group_3_0           常规_格式化
        //setting_group_3_1           常规_重置
        //setting_group_3_2           常规_关于
        //setting_group_3_3           常规_退出
        */
        if (CCGlobal.device != null)
        {
            int tempValue = 0;

            //录像_质量  
            tempValue = CCGlobal.device.getRecord_quality();
            // For example, a record quality of 2 displays the third entry of the record_quality
            // array. Each of these index lookups requires the device value to be within its array,
            // or an ArgumentOutOfRangeException is thrown.
            arrayItemValues[0][0] = StringRes.GetArrayByName("record_quality")[tempValue];  

            //录像_时间  
            tempValue = CCGlobal.device.getRecord_duration();
            arrayItemValues[0][1] = StringRes.GetArrayByName("record_durations")[tempValue];

            //录像_延时
            tempValue = CCGlobal.device.getRecord_delay_tm();
            arrayItemValues[0][2] = StringRes.GetArrayByName("record_delay_times")[tempValue];
                        
            //录像_声音
            tempValue = CCGlobal.device.getRecord_sound();
            // Switch rows keep the raw number as text. AddItem later parses it back with the tag-3
            // rule, where "0" means off.
            arrayItemValues[0][3] = tempValue + "";

            //慢动作录像尺寸
            tempValue = CCGlobal.device.getSlow_record_video_size();
            arrayItemValues[0][4] = StringRes.GetArrayByName("slow_record_video_sizes")[tempValue];
            
            //拍照_分辨率  
            tempValue = CCGlobal.device.getPhoto_quality();
            List<string> listresolutions = StringRes.GetArrayByName("photo_resolutions");
            
            // This is the one lookup guarded by a count check. When the index is too large, the
            // slot keeps its previous text instead of throwing.
            if (tempValue < listresolutions.Count)
            {
                arrayItemValues[1][0] = listresolutions[tempValue];
            }

            //拍照_计时
            tempValue = CCGlobal.device.getCapture_time();
            arrayItemValues[1][1] = StringRes.GetArrayByName("capture_timings")[tempValue];

            //拍照_自动             
            tempValue = CCGlobal.device.getCapture_auto();
            arrayItemValues[1][2] = StringRes.GetArrayByName ("capture_autos")[tempValue];
 
            //拍照_轨迹
            tempValue = CCGlobal.device.getCapture_notion();
            arrayItemValues[1][3] = StringRes.GetArrayByName("capture_trajectorys")[tempValue];
            
            //画面_曝光
            tempValue = CCGlobal.device.getExposure();
            arrayItemValues[2][0] = StringRes.GetArrayByName("exposures")[tempValue];
            
            //画面_白平衡
            tempValue = CCGlobal.device.getWhite_balance();
            arrayItemValues[2][1] = StringRes.GetArrayByName("white_balances")[tempValue];
              
            //旋转 image_rotatio180
            tempValue = CCGlobal.device.getImage_rotation();
            arrayItemValues[2][2] = tempValue + "";
            
            //画面_亮光
            tempValue = CCGlobal.device.getLed_freq();
            arrayItemValues[2][3] = StringRes.GetArrayByName("lights")[tempValue];
            
            //led灯带开关
            tempValue = CCGlobal.device.getLed_on_off();
            arrayItemValues[2][4] = tempValue + "";
     
            // 信号Wifi 信号  ========在线还是离线=====
            if (CCGlobal.isOffLineMode)
            {
                // The WiFi switch reflects the app's offline mode rather than a device setting:
                // offline shows it off and online shows it on.
                arrayItemValues[2][5] = 0 + "";//离线
            }
            else
            {
                arrayItemValues[2][5] = 1 + "";//在线
            }
            
            //画面_水印
            tempValue = CCGlobal.device.getWatermark();
            // Writing slot 8 requires group 2's value array to have at least nine entries. Slots 6
            // and 7 are the WiFi button and the time-sync button, which this method leaves
            // untouched.
            arrayItemValues[2][8] = tempValue + "";
        }
        // When the component is disabled, only the data is updated. The visible list catches up on
        // the next OnEnable, which calls refreshValues again.
        if (enabled)
            RefreshList();
    }

    //按键后发生的设备操作后，进行UI界面的响应
    public void refreshUI(IOCtrlReturnMsg rtnMsg)
    {
        // Public entry point for device responses; it simply forwards to handleRefreshUI.
        handleRefreshUI(rtnMsg);
    }

    //===按键响应
    public void handleRefreshUI(IOCtrlReturnMsg rtnMsg)
    {
        // The command type is read before the device check, but nothing further happens without a
        // device. That includes the refreshValues at the end, because the return skips it.
        IOTYPE cmd = rtnMsg.getIOCTRLType();
        
        if (CCGlobal.device == null)
        {
            return;
        }

        switch (cmd)
        {
            case IOTYPE.NAT_CMD_SET_RECORDER_QUALITY_RESP:
                {
                        // Most set responses follow this pattern: a value of 0 from
                        // AW_cdr_cmd_resp shows the set_success toast, and any other value shows
                        // set_fail.
                        UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                        int result = Info.value;
                        showCmdSetTips(result);
                        break;
                }
            case IOTYPE.NAT_CMD_SET_RECORDER_DURATION_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_SET_PHOTO_QUALITY_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_SET_RECORDER_BITRATE_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_SET_RECORDER_DELAY_TIME_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_CHECK_TF_CARD_RESP:
                {
                    
                        // The capacity values are stored on the device model first, because
                        // refreshTFCardResp reads them back from there. The formatted text appears
                        // once the refreshValues call at the end of this method rebuilds the list.
                        UNIOCtrlDefs.AW_cdr_tf_capacity capInfo = new UNIOCtrlDefs.AW_cdr_tf_capacity(rtnMsg.getData());
                        CCGlobal.device.setRemain(capInfo.remain);
                        CCGlobal.device.setTotal(capInfo.total);
                        refreshTFCardResp();

                        break;
                }
            case IOTYPE.NAT_CMD_FORMAT_TF_CARD_RESP:
                {
                        UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                        int result = Info.value;
                        
                        if(result == 0)
                        {
                            Debug.Log("NAT_CMD_FORMAT_TF_CARD_RESP  set success!");
                            // On success the formatting dialog stays open for five more seconds
                            // before it closes. Invoke finds the method by its name string, so
                            // renaming dismissLoadingFormatDialog would silently break this call.
                            Invoke("dismissLoadingFormatDialog" , 5);
                        }
                        else
                        {
                            Debug.LogError("NAT_CMD_FORMAT_TF_CARD_RESP  set fail!");
                            // On failure the formatting dialog closes at once, with no toast.
                            UIController.GetInstance().mMidDialog.Close();
                        }
                        break;
                }
            case IOTYPE.NAT_CMD_GET_CONFIG_RESP:
                {
                    // Schedules a second refreshValues half a second later, in addition to the
                    // immediate one at the end of this method.
                    Invoke("refreshValues", 0.5f);
                    // The first config response triggers one automatic time sync. The flag is
                    // cleared only when the matching SET_TIME response comes back.
                    if (isInitSyncTime)
                    {
                        syncTimetoDev();
                    }
                    break;
                }
            case IOTYPE.NAT_CMD_SET_TIME_RESP:
                {
                    // The response to that first automatic sync clears the flag and returns early.
                    // That skips both the toast and the refreshValues at the end, so only later,
                    // manual syncs report a result.
                    if (isInitSyncTime)
                    {
                        isInitSyncTime = false;
                        return;
                    }
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    if (result == 0)
                    {
                        Debug.Log("NAT_CMD_SET_TIME_RESP  set success!");
                    }
                    else
                    {
                        Debug.LogError("NAT_CMD_SET_TIME_RESP  set fail!");
                    }
                    // The message is built from set_synctime followed by either success or fail,
                    // depending on whether the result is 0.
                    string tips = StringRes.GetStringByName("set_synctime") + (result == 0 ? StringRes.GetStringByName("success") : StringRes.GetStringByName("fail"));
                    showCmdSetTips(tips, result);
                    break;
                }
            case IOTYPE.NAT_CMD_SET_MUTE_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_SET_EXPOSURE_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_SET_WHITE_BALANCE_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_SLOW_RECORD_VEDIO_SIZE_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_TIME_TAKE_PHOTO_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_AUTO_TIME_TAKE_PHOTO_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_LED_FREQ_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_LED_ON_OFF_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_SCREEN_SLEEP_RESP:
                {
                    //屏保
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_LIST_IMAGE_ROTATION_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_NOTION_TAKE_PHOTO_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            case IOTYPE.NAT_CMD_SET_WATERMARK_RESP:
                {
                    UNIOCtrlDefs.AW_cdr_cmd_resp Info = new UNIOCtrlDefs.AW_cdr_cmd_resp(rtnMsg.getData());
                    int result = Info.value;
                    showCmdSetTips(result);
                    break;
                }
            // Unmatched command types still fall through to the refreshValues below.
            default:
                break;
        }
        //数据都回来了，刷新UI
        refreshValues();
    }

    private void showCmdSetTips(int result)
    {
        // A result of 0 selects set_success; any other value selects set_fail.
        String tips = result == 0 ? StringRes.GetStringByName("set_success") : StringRes.GetStringByName("set_fail");
        showCmdSetTips(tips, result);
    }
    private void showCmdSetTips(String msg, int result)
    {
        // Shows the message as a toast.
        Toast.getInstance().Show(msg);   
    }

    //首次同步时间标志
    private bool isInitSyncTime = true;

    //摄像头的存储控件列表
    private void refreshTFCardResp()
    {
        // Builds the "remain/total" capacity text for general row 2.
        Debug.Log("refreshTFCardResp()");
        String remainsize = "--";   //总剩余
        String totalsize = "--";    //总存储
        // A total of 0 or less leaves both parts as "--", so the row reads "--/--". Otherwise both
        // byte counts are formatted by CCGlobal.getFileSizeInM2G.
        if (CCGlobal.device.getTotal() > 0)
        {
            totalsize = CCGlobal.getFileSizeInM2G(CCGlobal.device.getTotal());     
            remainsize = CCGlobal.getFileSizeInM2G(CCGlobal.device.getRemain());   
        }
        String capacity = remainsize + "/" + totalsize;    //剩余/总容量
        // Only the stored value changes here; the row shows it after the next RefreshList.
        arrayItemValues[3][2] = capacity;
    }
    //将摄像头时间同步为手机端
    private void syncTimetoDev()
    {
        // Uses the phone's local time. The fields are encoded in the C struct tm convention: years
        // counted from 1900 and months from 0, so a March timestamp is sent with month 2.
        DateTime now = DateTime.Now;
        int hour = now.Hour;
        int minute = now.Minute;
        int sec = now.Second;
        int year = now.Year - 1900;
        int month = now.Month - 1;
        int day = now.Day;
        byte[] data = UNIOCtrlDefs.AW_cdr_set_time.combindContent(year, month, day, hour, minute, sec);
        // The payload and its size both come from AW_cdr_set_time, and the message is addressed to
        // the current device sid. The method assumes CCGlobal.device is not null.
        IOCtrlMessage cmdMsg = new IOCtrlMessage(CCGlobal.device.getSid(), IOTYPE.NAT_CMD_SET_TIME, data, UNIOCtrlDefs.AW_cdr_set_time.getTotalSize());
        handleSendIOCtrlMsgToDevs(cmdMsg);
    }
    //通过UNTool的sendIOCtrlMsg向设备发送消息命令
    private void handleSendIOCtrlMsgToDevs(IOCtrlMessage msg)
    {
        // A null message is logged and dropped rather than passed to UNTool.
        if (msg == null)
        {
            Debug.LogError("sendIOCtrlMsgToDevs() error msg == null");
            return;
        }
        UNTool.getInstance().sendIOCtrlMsg(msg);
    }
    

    //===点击列表的响应事件
    public void OnButtonClick(int groupid, int childid)
    {
        // Dispatches a row click by its fixed group and child coordinates. Coordinates not listed
        // below, such as the switch rows and general row 2, do nothing.
        Debug.Log("group id = " + groupid + " child id = " + childid);
        // In offline mode only the exit row (group 3, child 3) works; every other click shows the
        // device_offline toast and stops.
        if (CCGlobal.isOffLineMode)
        {
            if (groupid != 3 || childid != 3)
            {
                Toast.getInstance().Show(StringRes.GetStringByName("device_offline"));
                return;
            }
        }
        IOTYPE cmdTag = IOTYPE.IOTYPE_NULL;
        int curvalue = -1;
        //setting_group_0_0           录像_质量
        //setting_group_0_1           录像_时间
        //setting_group_0_2           录像_延时
        //setting_group_0_3           录像_声音
        //setting_group_1_0           拍照_分辨率
        //setting_group_1_1           拍照_计时
        //setting_group_1_2           拍照_自动
        //setting_group_1_3           拍照_轨迹
        //setting_group_2_0           画面_曝光
        //setting_group_2_1           画面_白平衡
        //setting_group_2_2           画面_镜头
        //setting_group_2_3           画面_亮光
        //setting_group_3_0           常规_格式化
        //setting_group_3_1           常规_重置
        //setting_group_3_2           常规_关于
        //setting_group_3_3           常规_退出

        //--------------录像--------------
        //录像_质量     的tag为NAT_CMD_SET_RECORDER_QUALITY      得到的值当前的存储选项，后展示dialog
        if (groupid == 0 && childid == 0)
        {
            // Every picker branch passes the current device value as the index to preselect,
            // together with the label array that refreshValues also uses. The dialog's choice
            // therefore maps back to the same array in handleDialogCallback.
            curvalue = CCGlobal.device.getRecord_quality();
            cmdTag = IOTYPE.NAT_CMD_SET_RECORDER_QUALITY;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_0_0"),
                StringRes.GetArrayByName("record_quality"), cmdTag, curvalue);
        }
        //录像_时间     的tag为NAT_CMD_SET_RECORDER_DURATION
        else if (groupid == 0 && childid == 1)
        {
            curvalue = CCGlobal.device.getRecord_duration();
            cmdTag = IOTYPE.NAT_CMD_SET_RECORDER_DURATION;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_0_1"),
                StringRes.GetArrayByName("record_durations"), cmdTag, curvalue);
        }
        //录像_延时     的tag为NAT_CMD_SET_RECORDER_DELAY_TIME
        else if (groupid == 0 && childid == 2)
        {
            curvalue = CCGlobal.device.getRecord_delay_tm();
            cmdTag = IOTYPE.NAT_CMD_SET_RECORDER_DELAY_TIME;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_0_2"),
                StringRes.GetArrayByName("record_delay_times"), cmdTag, curvalue);
        }

        //慢动作录像尺寸     的tag为NAT_CMD_SLOW_RECORD_VEDIO_SIZE
        else if (groupid == 0 && childid == 4)
        {
            curvalue = CCGlobal.device.getSlow_record_video_size();
            cmdTag = IOTYPE.NAT_CMD_SLOW_RECORD_VEDIO_SIZE;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_0_4"),
                StringRes.GetArrayByName("slow_record_video_sizes"), cmdTag, curvalue);
            
        }
        //-------------拍照--------------------
        //拍照_分辨率   的tag为NAT_CMD_SET_PHOTO_QUALITY
        else if (groupid == 1 && childid == 0)
        {
            curvalue = CCGlobal.device.getPhoto_quality();
            cmdTag = IOTYPE.NAT_CMD_SET_PHOTO_QUALITY;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_1_0"),
                StringRes.GetArrayByName("photo_resolutions"), cmdTag, curvalue);
        }
        //拍照_计时     的tag为NAT_CMD_TIME_TAKE_PHOTO
        else if (groupid == 1 && childid == 1)
        {
            curvalue = CCGlobal.device.getCapture_time();
            cmdTag = IOTYPE.NAT_CMD_TIME_TAKE_PHOTO;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_1_1"),
                StringRes.GetArrayByName("capture_timings"), cmdTag, curvalue);
        }
        //拍照_自动     的tag为NAT_CMD_AUTO_TIME_TAKE_PHOTO
        else if (groupid == 1 && childid == 2)
        {
            curvalue = CCGlobal.device.getCapture_auto();
            cmdTag = IOTYPE.NAT_CMD_AUTO_TIME_TAKE_PHOTO;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_1_2"),
                StringRes.GetArrayByName("capture_autos"), cmdTag, curvalue);
        }
        //拍照_轨迹     的tag为 NAT_CMD_NOTION_TAKE_PHOTO
        else if (groupid == 1 && childid == 3)
        {
            curvalue = CCGlobal.device.getCapture_notion();
            cmdTag = IOTYPE.NAT_CMD_NOTION_TAKE_PHOTO;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_1_3"),
                StringRes.GetArrayByName("capture_trajectorys"), cmdTag, curvalue);
        }

        //------------画面------------------
        //画面_曝光     的tag为NAT_CMD_SET_EXPOSURE
        else if (groupid == 2 && childid == 0)
        {
            curvalue = CCGlobal.device.getExposure();
            cmdTag = IOTYPE.NAT_CMD_SET_EXPOSURE;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_2_0"),
                StringRes.GetArrayByName("exposures"), cmdTag, curvalue);
        }
        //画面_白平衡   的tag为 NAT_CMD_SET_WHITE_BALANCE
        else if (groupid == 2 && childid == 1)
        {
            curvalue = CCGlobal.device.getWhite_balance();
            cmdTag = IOTYPE.NAT_CMD_SET_WHITE_BALANCE;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_2_1"),
                StringRes.GetArrayByName("white_balances"), cmdTag, curvalue);
        }


        //画面_亮光     的tag为 NAT_CMD_LED_FREQ
        else if (groupid == 2 && childid == 3)
        {
            curvalue = CCGlobal.device.getLed_freq();
            cmdTag = IOTYPE.NAT_CMD_LED_FREQ;
            porSetDialog.Show(StringRes.GetStringByName("setting_group_2_3"),
                StringRes.GetArrayByName("lights"), cmdTag, curvalue);
        }
        //----=====画面==== WIFI 按钮
        else if (groupid == 2 && childid == 6)
        {
            // The WiFi row opens a separate view instead of sending a command.
            UIController.GetInstance().OpenWifiSettingView();
        }
        //----=====画面==== 将摄像头时间同步为手机端
        else if (groupid == 2 && childid == 7)
        {
            // A manual time sync uses the same path as the automatic one. If it runs before
            // isInitSyncTime has been cleared, its response is treated as the initial one and no
            // toast is shown.
            syncTimetoDev();
        }
        //常规
        //--------------常规--------------
        //常规_格式化   的tag为  NAT_CMD_FORMAT_TF_CARD
        else if (groupid == 3 && childid == 0)
        {
            // Formatting needs confirmation first; the command is sent only from the dialog's
            // confirm callback.
            showConfirmFormatCardDialog();
        }
        //常规_重置     的tag为  NAT_CMD_FACTORY_RESET
        else if (groupid == 3 && childid == 1)
        {
            showConfirmResetDevDialog();
        }
        //常规_退出
        else if (groupid == 3 && childid == 3)
        {
            String tips;
            if (CCGlobal.isOffLineMode)
            {
                // Offline and online modes use different exit warnings. The exit itself runs only
                // in the confirm callback, and the cancel callback is empty.
                tips = StringRes.GetStringByName("sure_total_exit_app");
            }
            else
            {
                tips = StringRes.GetStringByName("sure_total_exit_app_then_recive_nothing");
            }

            UIController.GetInstance().mMidDialog.Show(tips, delegate()
            {
                UIController.GetInstance().totalExit();
            }, delegate()
            {

            });
        }
    }

    //选择对话框确定后的回调
    public void handleDialogCallback(int value, IOTYPE cmdTag)
    {
        // Applies a picker choice: it updates the device model and the row text, sends the set
        // command, and rebuilds the list. value is used as an index into the same label array, so
        // an out-of-range value throws before anything is sent.
        Debug.Log("handleDialogCallback() value = " + value + " cmdTag = " + cmdTag);
        //设置UI中的值    arrayItemValues[][]
        switch (cmdTag)
        {
            //录像_质量     的tag为NAT_CMD_SET_RECORDER_QUALITY      得到的值当前的存储选项，后展示dialog
            case IOTYPE.NAT_CMD_SET_RECORDER_QUALITY:
                CCGlobal.device.setRecord_quality(value);
                arrayItemValues[0][0] = StringRes.GetArrayByName("record_quality")[value];
                break;
            //录像_时间     的tag为NAT_CMD_SET_RECORDER_DURATION
            case IOTYPE.NAT_CMD_SET_RECORDER_DURATION:
                CCGlobal.device.setRecord_duration(value);
                //录像时间为0时，延时录像才有效（延时录像的优先级为录像时间优先级的一半：<=30s),不能同时二者开启
                CCGlobal.device.setRecord_delay_tm(0);
                arrayItemValues[0][1] = StringRes.GetArrayByName("record_durations")[value];
                break;
            //录像_延时     的tag为NAT_CMD_SET_RECORDER_DELAY_TIME
            case IOTYPE.NAT_CMD_SET_RECORDER_DELAY_TIME:
                CCGlobal.device.setRecord_delay_tm(value);
                //录像时间为0时，延时录像才有效（延时录像的优先级为录像时间优先级的一半：<=30s),不能同时二者开启
                CCGlobal.device.setRecord_duration(0);
                arrayItemValues[0][2] = StringRes.GetArrayByName("record_delay_times")[value];
                 break;
            //慢动作录像尺寸     的tag为NAT_CMD_SLOW_RECORD_VEDIO_SIZE
            case IOTYPE.NAT_CMD_SLOW_RECORD_VEDIO_SIZE:
                CCGlobal.device.setSlow_record_video_size(value);
                arrayItemValues[0][4] = StringRes.GetArrayByName("slow_record_video_sizes")[value];
                break;
            //画面_曝光     的tag为NAT_CMD_SET_EXPOSURE
            case IOTYPE.NAT_CMD_SET_EXPOSURE:
                CCGlobal.device.setExposure(value);
                arrayItemValues[2][0] = StringRes.GetArrayByName("exposures")[value];
                break;
            //画面_白平衡   的tag为 NAT_CMD_SET_WHITE_BALANCE
            case IOTYPE.NAT_CMD_SET_WHITE_BALANCE:
                CCGlobal.device.setWhite_balance(value);
                arrayItemValues[2][1] = StringRes.GetArrayByName("white_balances")[value];
                break;
            //画面_亮光     的tag为 NAT_CMD_LED_FREQ
            case IOTYPE.NAT_CMD_LED_FREQ:
                CCGlobal.device.setLed_freq(value);
                arrayItemValues[2][3] = StringRes.GetArrayByName("lights")[value];
                break;
            //拍照_分辨率   的tag为 NAT_CMD_SET_PHOTO_QUALITY
            case IOTYPE.NAT_CMD_SET_PHOTO_QUALITY:
                CCGlobal.device.setPhoto_quality(value);
                arrayItemValues[1][0] = StringRes.GetArrayByName("photo_resolutions")[value];
                break;
            //拍照_计时     的tag为 NAT_CMD_TIME_TAKE_PHOTO
            case IOTYPE.NAT_CMD_TIME_TAKE_PHOTO:
                CCGlobal.device.setCapture_time(value);
                //计时拍照与自动拍照，总拍照模式有效（二者相互冲突，如果二都为有效值则是计时模式）
                CCGlobal.device.setCapture_auto(0);
                CCGlobal.device.setCapture_notion(0);
                arrayItemValues[1][1] = StringRes.GetArrayByName("capture_timings")[value];
                break;
            //拍照_自动     的tag为 NAT_CMD_AUTO_TIME_TAKE_PHOTO
            case IOTYPE.NAT_CMD_AUTO_TIME_TAKE_PHOTO:
                CCGlobal.device.setCapture_auto(value);
                //计时拍照与自动拍照，总拍照模式有效（二者相互冲突，如果二都为有效值则是计时模式）
                CCGlobal.device.setCapture_time(0);
                CCGlobal.device.setCapture_notion(0);
                arrayItemValues[1][2] = StringRes.GetArrayByName("capture_autos")[value];
                break;
            //拍照_轨迹     的tag为 NAT_CMD_NOTION_TAKE_PHOTO
            case IOTYPE.NAT_CMD_NOTION_TAKE_PHOTO:
                CCGlobal.device.setCapture_notion(value);
                //轨迹拍照与计时、自动拍照互斥
                CCGlobal.device.setCapture_auto(0);
                CCGlobal.device.setCapture_time(0);
                arrayItemValues[1][3] = StringRes.GetArrayByName("capture_trajectorys")[value];
                break;
            default:
                break;
        }
        // Only IOTYPE_NULL stops here. Any other tag is sent, including a tag that matched no case
        // above.
        if (cmdTag == IOTYPE.IOTYPE_NULL)
        {
            return;
        }
        handleSendIOCtrlMsgToDevs(cmdTag, value);//向摄像头发送设置命令
        // The rebuild happens after the send, so the list shows the value just chosen before the
        // device response arrives.
        RefreshList();
    }

    //向摄像头发送设置命令
    private void handleSendIOCtrlMsgToDevs(IOTYPE cmd, int value)
    {
        // Wraps a single integer in the AW_cdr_set_cmd payload and addresses it to the current
        // device. Without a device it logs and returns, so nothing is sent.
        if (CCGlobal.device == null)
        {
            Debug.LogError("device = null");
            return;
        }
        Debug.Log("sendIOCtrlMsgToDevs cmd = " + cmd + ", value = " + value + ")");
        IOCtrlMessage cmdMsg = new IOCtrlMessage(
            CCGlobal.device.getSid(),
            cmd,
            UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(value),
            UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
       
        handleSendIOCtrlMsgToDevs(cmdMsg);
    }
    //==============开关控件的响应
    public void OnToggleChange(int groupPosition, int childPosition, bool value)
    {
        // Handles a user change on a switch row by sending the new state as 1 or 0.
        Debug.Log("OnToggleChange(group:" + groupPosition + " id:" + childPosition + " value:" + value + ")");

        // In offline mode the change is ignored, with no toast. The switch keeps its flipped look
        // until the next RefreshList redraws it from the stored value.
        if (CCGlobal.isOffLineMode)
        {
            return;
        }
        int newValue = value == true ? 1 : 0;

        IOTYPE cmdTag = IOTYPE.IOTYPE_NULL;
        if (groupPosition == 0 && childPosition == 3)//录像的声音
        {
            cmdTag = IOTYPE.NAT_CMD_SET_MUTE;
            CCGlobal.device.setRecord_sound(newValue);
        }
        else if (groupPosition == 2 && childPosition == 2)//镜头翻转
        {
            cmdTag = IOTYPE.NAT_CMD_LIST_IMAGE_ROTATION;
            CCGlobal.device.setImage_rotation(newValue);
        }
        else if (groupPosition == 2 && childPosition == 4)//亮光开关
        {
            cmdTag = IOTYPE.NAT_CMD_LED_ON_OFF;
            CCGlobal.device.setLed_on_off(newValue);
        }
        else if (groupPosition == 2 && childPosition == 5)
        {
            // Either direction of the WiFi switch opens the close-WiFi confirmation. cmdTag stays
            // IOTYPE_NULL, so nothing is sent from this method.
            showConfirmCloseWiFiDialog();
        }
        else if (groupPosition == 2 && childPosition == 8)//设备水印
        {
            cmdTag = IOTYPE.NAT_CMD_SET_WATERMARK;
            // Like the other switches, the watermark updates the local model without touching
            // arrayItemValues. The stored text changes when refreshValues next reads the device.
            CCGlobal.device.setWatermark(newValue);
        }

        if (cmdTag != IOTYPE.IOTYPE_NULL)
        {
            handleSendIOCtrlMsgToDevs(cmdTag, newValue);//向设备发送设置命令
        }
    }

    //格式化确认界面
    private void showConfirmFormatCardDialog()
    {
        // Asks for confirmation; only on confirm, and only with a device present, does it show the
        // formatting dialog and send the format command with a value of 1. The response case in
        // handleRefreshUI closes that dialog.
        Debug.Log("showConfirmFormatCardDialog()");
        UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("setting_sure_format_card")
            , delegate()
            {
                if (CCGlobal.device != null)
                {
                    UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("setting_formating"), 15);
                    IOCtrlMessage cmdMsg = new IOCtrlMessage(
                        CCGlobal.device.getSid(),
                        IOTYPE.NAT_CMD_FORMAT_TF_CARD,
                        UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(1),
                        UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
                    handleSendIOCtrlMsgToDevs(cmdMsg);
                }
            }, delegate()
            {
                // Do nothing
            });
    }
    //重置界面
     private void showConfirmResetDevDialog()
     {
         // On confirm it sets isFactoryReset, shows the resetting dialog and sends the reset
         // command. The follow-up dialog is scheduled on a fixed three-second timer, not tied to
         // any response.
         Debug.Log("showConfirmResetDevDialog()");
         UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("setting_sure_reset_device"),
             delegate()
             {
                 if (CCGlobal.device != null)
                 {
                     isFactoryReset = true;
                     UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("reseting_device"), 15);
                     IOCtrlMessage cmdMsg = new IOCtrlMessage(
                         CCGlobal.device.getSid(),
                         IOTYPE.NAT_CMD_FACTORY_RESET,
                         UNIOCtrlDefs.AW_cdr_set_cmd.combindContent(1),
                         UNIOCtrlDefs.AW_cdr_set_cmd.getTotalSize());
                     handleSendIOCtrlMsgToDevs(cmdMsg);

                     // Invoke finds the method by its name string, so this text must match the
                     // method's name exactly.
                     Invoke("SettingViewResetDevSuccessDialog", 3);
                 }
             }, delegate()
             {
                // Do nothing
             });
     }
    //重置成功的界面
     private void SettingViewResetDevSuccessDialog()
     {
         // 删除保存设备信息
         CCGlobal.deleteDevInfoInFileByUID(CCGlobal.device.getUid());

         // Deletes the saved record for the current device UID, then shows a dialog whose only
         // callback exits the app. It needs CCGlobal.device to still be set when the timer fires.
         UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("reseting_success_restart_app"),
             delegate()
             {
                 UIController.GetInstance().totalExit();
             });
     }

     //清空了TF卡
     private void dismissLoadingFormatDialog()
     {
         // Runs only through the delayed Invoke in the format-success branch of handleRefreshUI.
         UIController.GetInstance().mMidDialog.Close();
     }

     //关闭WIFI
     private void showConfirmCloseWiFiDialog()
     {
         // Confirming starts the close-WiFi coroutine. Cancelling rebuilds the list so the switch
         // goes back to the value stored in arrayItemValues.
         UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("setting_sure_close_wifi"),
            delegate()
            {
                StartCoroutine(showLoadingCloseWiFiDialog());
            }, delegate()
            {
                RefreshList(); // the switch shows the WiFi on again
            });
     }

     /// <summary>
     /// Shows the closing-WiFi message, sends the turn-off command with a value of 1, then waits
     /// five seconds and exits the app. The exit does not depend on any device response.
     /// </summary>
     private IEnumerator showLoadingCloseWiFiDialog()
     {
         UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("setting_closing_wifi"), 6);
         handleSendIOCtrlMsgToDevs(IOTYPE.NAT_CMD_TURN_OFF_WIFI, 1);
         yield return new WaitForSeconds(5);
         UIController.GetInstance().totalExit();
     }
}
