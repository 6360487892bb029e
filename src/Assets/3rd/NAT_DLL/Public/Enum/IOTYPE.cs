/// <summary>
/// Several groups below restart their numbering at 0, so many members share a value. Two members
/// with the same value cannot both be case labels in one switch, and Enum.ToString or Enum.GetName
/// on a shared value may return any of its names. These numbers are the codes exchanged with the
/// device, so changing one breaks the protocol.
/// </summary>
public enum IOTYPE
{
    /// <summary>
    /// This is the only negative member, so it cannot collide with any code or field value below.
    /// </summary>
    IOTYPE_NULL = -1,
    AW_IOTYPE_USER_IPCAM_START = 0x01FF,
    AW_IOTYPE_USER_IPCAM_STOP = 0x02FF,
    /// <summary>
    /// The implicit values continue from 0x02FF: AUDIOSTART is 0x300, AUDIOSTOP is 0x301 and
    /// AUDIODATA is 0x302. Inserting a member here shifts every member after it.
    /// </summary>
    AW_IOTYPE_USER_IPCAM_AUDIOSTART,
    AW_IOTYPE_USER_IPCAM_AUDIOSTOP,
    AW_IOTYPE_USER_IPCAM_AUDIODATA,
    /// <summary>
    /// SPEAKERSTOP follows as 0x351, so this pair sits just above the WiFi run that ends at 0x349.
    /// </summary>
    AW_IOTYPE_USER_IPCAM_SPEAKERSTART = 0x350,
    AW_IOTYPE_USER_IPCAM_SPEAKERSTOP,
    AW_IOTYPE_USER_IPCAM_OFF_LINE = 0x2004,                   
    /// <summary>
    /// This run goes implicitly from 0x320 to GETAUDIOOUTFORMAT_RESP at 0x329, leaving 0x32A to
    /// 0x32F free before DEVINFO_REQ at 0x330.
    /// </summary>
    AW_IOTYPE_USER_IPCAM_SETSTREAMCTRL_REQ = 0x320,
    AW_IOTYPE_USER_IPCAM_SETSTREAMCTRL_RESP,
    AW_IOTYPE_USER_IPCAM_GETSTREAMCTRL_REQ,
    AW_IOTYPE_USER_IPCAM_GETSTREAMCTRL_RESP,
    AW_IOTYPE_USER_IPCAM_SETMOTIONDETECT_REQ,
    AW_IOTYPE_USER_IPCAM_SETMOTIONDETECT_RESP,
    AW_IOTYPE_USER_IPCAM_GETMOTIONDETECT_REQ,
    AW_IOTYPE_USER_IPCAM_GETMOTIONDETECT_RESP,
    AW_IOTYPE_USER_IPCAM_GETSUPPORTSTREAM_REQ,
    AW_IOTYPE_USER_IPCAM_GETSUPPORTSTREAM_RESP,
    AW_IOTYPE_USER_IPCAM_GETAUDIOOUTFORMAT_REQ,
    AW_IOTYPE_USER_IPCAM_GETAUDIOOUTFORMAT_RESP,               
    AW_IOTYPE_USER_IPCAM_DEVINFO_REQ = 0x330,
    AW_IOTYPE_USER_IPCAM_DEVINFO_RESP,
    AW_IOTYPE_USER_IPCAM_SETPASSWORD_REQ,
    AW_IOTYPE_USER_IPCAM_SETPASSWORD_RESP,
    /// <summary>
    /// This run goes from 0x340 to TIMEOUT_RECONNECT_RESP at 0x349. Only 0x34A to 0x34F remain free
    /// before SPEAKERSTART at 0x350.
    /// </summary>
    AW_IOTYPE_USER_IPCAM_LISTWIFIAP_REQ = 0x340,
    AW_IOTYPE_USER_IPCAM_LISTWIFIAP_RESP,
    AW_IOTYPE_USER_IPCAM_SETWIFI_REQ,
    AW_IOTYPE_USER_IPCAM_SETWIFI_RESP,
    AW_IOTYPE_USER_IPCAM_GETWIFI_REQ,
    AW_IOTYPE_USER_IPCAM_GETWIFI_RESP,
    AW_IOTYPE_USER_IPCAM_SETWIFI_REQ_2,
    AW_IOTYPE_USER_IPCAM_GETWIFI_RESP_2,
    AW_IOTYPE_USER_IPCAM_LOSTVIDEOPACK_RESP,
    AW_IOTYPE_USER_IPCAM_TIMEOUT_RECONNECT_RESP,

    //SD卡录像
    AW_IOTYPE_USER_IPCAM_SETRECORD_REQ = 0x310,
    AW_IOTYPE_USER_IPCAM_SETRECORD_RESP,
    AW_IOTYPE_USER_IPCAM_GETRECORD_REQ,
    AW_IOTYPE_USER_IPCAM_GETRECORD_RESP,
    AW_IOTYPE_USER_IPCAM_SETRCD_DURATION_REQ,
    AW_IOTYPE_USER_IPCAM_SETRCD_DURATION_RESP,
    AW_IOTYPE_USER_IPCAM_GETRCD_DURATION_REQ,
    AW_IOTYPE_USER_IPCAM_GETRCD_DURATION_RESP,
    AW_IOTYPE_USER_IPCAM_LISTEVENT_REQ,
    AW_IOTYPE_USER_IPCAM_LISTEVENT_RESP,
    AW_IOTYPE_USER_IPCAM_RECORD_PLAYCONTROL,
    AW_IOTYPE_USER_IPCAM_RECORD_PLAYCONTROL_RESP,

    //告警设置(包括开关/环境/灵敏/抓拍/截像)
    AW_IOTYPE_USER_IPCAM_GET_EVENTCONFIG_REQ = 0x400,
    AW_IOTYPE_USER_IPCAM_GET_EVENTCONFIG_RESP,
    AW_IOTYPE_USER_IPCAM_SET_EVENTCONFIG_REQ,
    AW_IOTYPE_USER_IPCAM_SET_EVENTCONFIG_RESP,

    //360度环境设置
    AW_IOTYPE_USER_IPCAM_SET_ENVIRONMENT_REQ = 0x360,
    AW_IOTYPE_USER_IPCAM_SET_ENVIRONMENT_RESP,
    AW_IOTYPE_USER_IPCAM_GET_ENVIRONMENT_REQ,
    AW_IOTYPE_USER_IPCAM_GET_ENVIRONMENT_RESP,

    //图像方向设置
    AW_IOTYPE_USER_IPCAM_SET_VIDEOMODE_REQ = 0x370,
    AW_IOTYPE_USER_IPCAM_SET_VIDEOMODE_RESP,
    AW_IOTYPE_USER_IPCAM_GET_VIDEOMODE_REQ,
    AW_IOTYPE_USER_IPCAM_GET_VIDEOMODE_RESP,

    //格式化外接存储
    AW_IOTYPE_USER_IPCAM_FORMATEXTSTORAGE_REQ = 0x380,
    AW_IOTYPE_USER_IPCAM_FORMATEXTSTORAGE_RESP,

    //云台控制
    AW_IOTYPE_USER_IPCAM_PTZ_COMMAND = 0x1001,

    //上报告警事件
    AW_IOTYPE_USER_IPCAM_EVENT_REPORT = 0x1FFF,


    //搜索局域网
	AW_IOTYPE_USER_IPCAM_SEARCH_DEVICE = 0x3022,

	///////////////流量监测//////////////
	AW_IOTYPE_USER_IPCAM_GET_FLOWINFO_REQ = 0x390,
	/// <summary>
	/// This is implicitly 0x391, so the explicit 0x392 on CURRENT_FLOWINFO is simply the next value
	/// in sequence.
	/// </summary>
	AW_IOTYPE_USER_IPCAM_GET_FLOWINFO_RESP,

	AW_IOTYPE_USER_IPCAM_CURRENT_FLOWINFO = 0x392,

    //////////时区设置/////////
    AW_IOTYPE_USER_IPCAM_GET_TIMEZONE_REQ = 0x3A0,

    /// <summary>
    /// This is implicitly 0x3A1; likewise SET_TIMEZONE_RESP below is 0x3B1.
    /// </summary>
    AW_IOTYPE_USER_IPCAM_GET_TIMEZONE_RESP,

    AW_IOTYPE_USER_IPCAM_SET_TIMEZONE_REQ = 0x3B0,

    AW_IOTYPE_USER_IPCAM_SET_TIMEZONE_RESP,



    AW_IOTYPE_USER_IPCAM_CONNECT_SUCESS = 0x3001,
    /// <summary>
    /// This is implicitly 0x3002, in the same 0x30xx range as POST_FILE_RESULT and SEARCH_DEVICE.
    /// </summary>
    AW_IOTYPE_USER_IPCAM_CONNECT_FAILED,

    AW_IOTYPE_USER_IPCAM_RECEIVE_FIRST_IFRAME = 0x1002,

    /// <summary>
    /// Event values restart at 0, and every one of them, including 16 and 17, is also used by a PTZ
    /// member below. A raw int cast to IOTYPE cannot tell which group it came from.
    /// </summary>
    AW_AVIOCTRL_EVENT_ALL = 0,
    AW_AVIOCTRL_EVENT_MOTIONDECT,
    AW_AVIOCTRL_EVENT_VIDEOLOST,         
    AW_AVIOCTRL_EVENT_IOALARM,         
    AW_AVIOCTRL_EVENT_MOTIONPASS,       
    AW_AVIOCTRL_EVENT_VIDEORESUME,     
    AW_AVIOCTRL_EVENT_IOALARMPASS,
    /// <summary>
    /// The values jump to 16 here; SDFAULT follows implicitly as 17, and 7 to 15 are unused in this
    /// group.
    /// </summary>
    AW_AVIOCTRL_EVENT_EXPT_REBOOT = 16,   
    AW_AVIOCTRL_EVENT_SDFAULT,      


    //for playback operation
    AW_AVIOCTRL_RECORD_PLAY_PAUSE = 0,
    AW_AVIOCTRL_RECORD_PLAY_STOP,
    AW_AVIOCTRL_RECORD_PLAY_STEPFORWARD,
    AW_AVIOCTRL_RECORD_PLAY_STEPBACKWARD,
    AW_AVIOCTRL_RECORD_PLAY_FORWARD,
    AW_AVIOCTRL_RECORD_PLAY_BACKWARD,
    AW_AVIOCTRL_RECORD_PLAY_SEEKTIME,
    AW_AVIOCTRL_RECORD_PLAY_END,
    /// <summary>
    /// PAUSE through END run from 0 to 7; START is set apart at 16.
    /// </summary>
    AW_AVIOCTRL_RECORD_PLAY_START = 0x10,
    

    //for control command with device
    AW_AVIOCTRL_PTZ_STOP = 0,
    AW_AVIOCTRL_PTZ_UP,
    AW_AVIOCTRL_PTZ_DOWN,
    AW_AVIOCTRL_PTZ_LEFT,
    AW_AVIOCTRL_PTZ_LEFT_UP,
    AW_AVIOCTRL_PTZ_LEFT_DOWN,
    AW_AVIOCTRL_PTZ_RIGHT,
    AW_AVIOCTRL_PTZ_RIGHT_UP,
    AW_AVIOCTRL_PTZ_RIGHT_DOWN,
    AW_AVIOCTRL_PTZ_AUTO,

    AW_AVIOCTRL_PTZ_SET_POINT,
    AW_AVIOCTRL_PTZ_CLEAR_POINT,
    AW_AVIOCTRL_PTZ_GOTO_POINT,

    AW_AVIOCTRL_PTZ_SET_MODE_START,
    AW_AVIOCTRL_PTZ_SET_MODE_STOP,
    AW_AVIOCTRL_PTZ_MODE_RUN,

    AW_AVIOCTRL_PTZ_MENU_OPEN,
    AW_AVIOCTRL_PTZ_MENU_EXIT,
    AW_AVIOCTRL_PTZ_MENU_ENTER,

    AW_AVIOCTRL_PTZ_FLIP,
    AW_AVIOCTRL_PTZ_START,

    /// <summary>
    /// The implicit PTZ run from STOP at 0 ends with PTZ_START at 0x14, so these explicit lens
    /// values continue it with no gap or overlap. Inserting a PTZ member above would make PTZ_START
    /// collide with 0x15.
    /// </summary>
    AW_AVIOCTRL_LENS_APERTURE_OPEN = 0x15,
    AW_AVIOCTRL_LENS_APERTURE_CLOSE = 0x16,
    AW_AVIOCTRL_LENS_ZOOM_IN = 0x17,
    AW_AVIOCTRL_LENS_ZOOM_OUT = 0x18,
    AW_AVIOCTRL_LENS_FOCAL_NEAR = 0x19,
    AW_AVIOCTRL_LENS_FOCAL_FAR = 0x1A,

    AW_AVIOCTRL_AUTO_PAN_SPEED = 0x1B,
    AW_AVIOCTRL_AUTO_PAN_LIMIT = 0x1C,
    AW_AVIOCTRL_AUTO_PAN_START = 0x1D,

    AW_AVIOCTRL_PATTERN_START = 0x1E,
    AW_AVIOCTRL_PATTERN_STOP = 0x1F,
    AW_AVIOCTRL_PATTERN_RUN = 0x20,

    AW_AVIOCTRL_SET_AUX = 0x21,
    AW_AVIOCTRL_CLEAR_AUX = 0x22,

    AW_AVIOCTRL_MOTOR_RESET_POSITION = 0x23,

    AW_AVIOCTRL_QUALITY_UNKNOWN = 0x00,
    AW_AVIOCTRL_QUALITY_MAX = 0x01,
    AW_AVIOCTRL_QUALITY_HIGH = 0x02,
    AW_AVIOCTRL_QUALITY_MIDDLE = 0x03,
    AW_AVIOCTRL_QUALITY_LOW = 0x04,
    AW_AVIOCTRL_QUALITY_MIN = 0x05,

    ///////////Wifi///////////////
    /**
     * Wifi 连接模式枚举
     */
    AW_AVIOTC_WIFIAPMODE_ADHOC = 0, 
    AW_AVIOTC_WIFIAPMODE_MANAGED,

    /**
     * Wifi AP加密类型
     */
    AW_AVIOTC_WIFIAPENC_INVALID = 0,
    AW_AVIOTC_WIFIAPENC_NONE,
    AW_AVIOTC_WIFIAPENC_WEP,
    AW_AVIOTC_WIFIAPENC_WPA_TKIP,
    AW_AVIOTC_WIFIAPENC_WPA_AES,
    AW_AVIOTC_WIFIAPENC_WPA2_TKIP,
    AW_AVIOTC_WIFIAPENC_WPA2_AES,
    AW_AVIOTC_WIFIAPENC_WPA_PSK_TKIP,
    AW_AVIOTC_WIFIAPENC_WPA_PSK_AES,
    AW_AVIOTC_WIFIAPENC_WPA2_PSK_TKIP,
    AW_AVIOTC_WIFIAPENC_WPA2_PSK_AES,

    //////////SD卡录像////////
    AW_AVIOTC_RECORDTYPE_OFF = 0x00,
    AW_AVIOTC_RECORDTYPE_FULLTIME = 0x01,
    AW_AVIOTC_RECORDTYPE_ALAM = 0x02,
    AW_AVIOTC_RECORDTYPE_MANUAL = 0x03,

    ///////////环境设置///////////
    AW_AVIOCTRL_ENVIRONMENT_INDOOR_50HZ = 0x00,
    AW_AVIOCTRL_ENVIRONMENT_INDOOR_60HZ = 0x01,
    AW_AVIOCTRL_ENVIRONMENT_OUTDOOR = 0x02,
    AW_AVIOCTRL_ENVIRONMENT_NIGHT = 0x03,

    //////////图像设置/////////
    AW_AVIOCTRL_VIDEOMODE_NORMAL = 0x00,
    AW_AVIOCTRL_VIDEOMODE_FLIP = 0x01,
    AW_AVIOCTRL_VIDEOMODE_MIRROR = 0x02,
    AW_AVIOCTRL_VIDEOMODE_FLIP_MIRROR = 0x03,

    /// <summary>
    /// This evaluates to 0x3021, one below SEARCH_DEVICE at 0x3022.
    /// </summary>
    AW_IOTYPE_USER_IPCAM_POST_FILE_RESULT = 0x3000 | 0x21,

    /// <summary>
    /// Up to 0xA029, each request is odd and its response is the next even value.
    /// </summary>
    NAT_CMD_SET_RECORDER_QUALITY	                = 0xA001,	//设置录像质量[<0: 正常质量; 1: 高质量>]       参数：byte
    NAT_CMD_SET_RECORDER_QUALITY_RESP	            = 0xA002,	//设置录像质量 -- 回执         参数：devMsg
    NAT_CMD_SET_RECORDER_DURATION                   = 0xA003,   //设置录像时长[<0: 1分钟; 1: 3分钟; 2: 5分钟>] 参数：byte
    NAT_CMD_SET_RECORDER_DURATION_RESP              = 0xA004,   //设置录像时长 -- 回执         参数：devMsg
    NAT_CMD_SET_PHOTO_QUALITY                       = 0xA005,   //设置抓拍照片质量[<0: 正常质量; 1: 高质量>]   参数：byte   
    NAT_CMD_SET_PHOTO_QUALITY_RESP                  = 0xA006,   //设置抓拍照片质量 -- 回执     参数：devMsg
    NAT_CMD_SET_WHITE_BALANCE                       = 0xA007,   //设置自动白平衡[<0: 关闭; 1: 开>]            参数：byte
    NAT_CMD_SET_WHITE_BALANCE_RESP                  = 0xA008,   //设置自动白平衡 -- 回执       参数：devMsg
    NAT_CMD_SET_EXPOSURE                            = 0xA009,   //设置自动曝光[<0: 关闭; 1: 开>]            参数：byte
    NAT_CMD_SET_EXPOSURE_RESP                       = 0xA00A,   //设置自动曝光 -- 回执         参数：devMsg
    NAT_CMD_SET_BOOT_RECORDER                       = 0xA00B,   //设置开机自动录像[<0: 关闭; 1: 开>]       参数：byte
    NAT_CMD_SET_BOOT_RECORDER_RESP                  = 0xA00C,   //设置开机自动录像 -- 回执 参数 devMsg

    NAT_CMD_SET_MUTE                                = 0xA00D,   //设置静音[<0: 关闭; 1: 开>]               参数：byte
    NAT_CMD_SET_MUTE_RESP                           = 0xA00E,   //设置静音 -- 回执 参数 devMsg
    NAT_CMD_SET_REAR_VIEW_MIRROR                    = 0xA00F,   //设置倒车后视[<0: 关闭; 1: 开>]             参数：byte
    NAT_CMD_SET_REAR_VIEW_MIRROR_RESP               = 0xA010,   //设置倒车后视 -- 回执 参数 devMsg

    NAT_CMD_SET_TIME                                = 0xA011,   //设置系统时间                         参数：byte array NatSetTimeData
    NAT_CMD_SET_TIME_RESP                           = 0xA012,   //设置系统时间 -- 回执 参数 devMsg

    NAT_CMD_SET_LANGUAGE                            = 0xA013,   //设置语言[<0:自动; 1:中文; 2:英文; >]      参数：byte
    NAT_CMD_SET_LANGUAGE_RESP                       = 0xA014,   //设置语言 -- 回执 参数 devMsg

    NAT_CMD_SET_SMART_DETECT                        = 0xA015,   //设置智能检测[<0: 关闭; 1: 开>]            参数：byte
    NAT_CMD_SET_SMART_DETECT_RESP                   = 0xA016,   //设置智能检测 -- 回执 参数 devMsg

    NAT_CMD_SET_LANE_LINE_CALIBRATION               = 0xA017,   //设置车道偏移校正                  参数：byte
    NAT_CMD_SET_LANE_LINE_CALIBRATION_RESP          = 0xA018,  //设置车道偏移校正 -- 回执 参数 devMsg

    NAT_CMD_SET_IMPACT_SENSITIVITY                  = 0xA019,   //设置碰撞敏感度[<0: 关闭; 1: 开>]            参数：byte
    NAT_CMD_SET_IMPACT_SENSITIVITY_RESP             = 0xA01A,    //设置碰撞敏感度 -- 回执 参数 devMsg
    NAT_CMD_SET_MOTION_DETECT                       = 0xA01B,
    NAT_CMD_SET_MOTION_DETECT_RESP                  = 0xA01C,

    NAT_CMD_SET_WATERMARK                           = 0xA01D,   //设置水印 [<0: Off; 1: On>]             参数：byte
    NAT_CMD_SET_WATERMARK_RESP                      = 0xA01E,   //设置水印 -- 回执 参数 devMsg

    NAT_CMD_FORMAT_TF_CARD                          = 0xA01F,    //格式化TF卡            参数：无
    NAT_CMD_FORMAT_TF_CARD_RESP                     = 0xA020,   //格式化TF卡 -- 回执 参数 devMsg

    NAT_CMD_SCREEN_SLEEP                            = 0xA021,   //屏幕休眠[0: Off;1: 1分钟; 2: 2分钟; >]          参数：byte
    NAT_CMD_SCREEN_SLEEP_RESP                       = 0xA022,   //屏幕休眠 -- 回执 参数 devMsg

    NAT_CMD_PLAY_RECORDER                           = 0xA023,   //播放录像                                                    参数: 结构体(路径/文件名)
    NAT_CMD_PLAY_RECORDER_RESP                      = 0xA024,   //播放录像 -- 回执 参数 devMsg

    NAT_CMD_GET_FILE_LIST                           = 0xA025,   //获取掉视频目录结构                        参数：无(无条件) 或新的结构体(条件查询：日期，只查询照片/视频)
    NAT_CMD_GET_FILE_LIST_RESP                      = 0xA026,   //获取掉视频目录结构 -- 回执    参数：文件名+大小 列表  例如 : abc.mp4 5 \r 1234.jpg 5 \r 66.mp4 222 \r \0 (代替json，子字段之间用\r 回车分隔，用\0结束)

    NAT_CMD_REQUEST_FILE                            = 0xA027,   //请求文件下载                      参数：文件路径(文件完整路径; 缩略图文件 〖文件名.mp4.jpg〗)
    NAT_CMD_REQUEST_FILE_RESP                       = 0xA028,   //请求文件下载 -- 回执 参数 devMsg
    /// <summary>
    /// FINISH takes 0xA029 without a request of its own, so from 0xA02A on, requests are even and
    /// responses odd; do not infer direction from parity.
    /// </summary>
    NAT_CMD_REQUEST_FILE_FINISH                     = 0xA029,   //请求文件下载 -- 数据传输结束 参数 devMsg
	
	NAT_CMD_CHECK_TF_CARD							= 0xA02A,	//请求手机APP查看TF卡状态    参数: 无
	NAT_CMD_CHECK_TF_CARD_RESP						= 0xA02B,	//请求手机APP查看TF卡状态 -- 回执 参数 devMsg
	
    NAT_CMD_DELETE_FILE                             = 0xA02C,  //删除文件 		    参数：文件路径(文件完整路径)
	NAT_CMD_DELETE_FILE_RESP						= 0xA02D,  //删除文件 -- 回执 参数 devMsg

    NAT_CMD_RECORD_CTL                              = 0xA02E,   //录像控制[0:自动录像; 0<录像秒数< 65535]          参数：uint16（自动录像(0); 手动录像多少秒）
    NAT_CMD_RECORD_CTL_RESP                         = 0xA02F,   //录像控制 -- 回执 参数 devMsg

    /// <summary>
    /// These two have no response member; SET_SYNC_FILE resumes the pairs at 0xA032.
    /// </summary>
    NAT_CMD_TURN_OFF_WIFI                           = 0xA030,   //关闭WIFI	    	参数: (无)
    NAT_CMD_SET_WIFI_PWD                            = 0xA031,   //设置WIFI密码     参数  "new_pwd\0"(c格式的字符串)
	
    NAT_CMD_SET_SYNC_FILE                           = 0xA032,   //允许同步文件 [<0:关闭; 1:打开>]   	参数:bye
    NAT_CMD_SET_SYNC_FILE_RESP                      = 0xA033,   //允许同步文件 -- 回执 参数 devMsg

    NAT_CMD_GET_CONFIG                              = 0xA034,    //配置查询 {"buz_enable"....}	参数:(无)
    NAT_CMD_GET_CONFIG_RESP                         = 0xA035,   //配置查询 --回执 	参数 devMsg

    NAT_CMD_CHANGE_CAM                              = 0xA036,   //切换当前摄像头  1车前 2车内 3车后/** < Triger to change current camera to back camera */ 参数:byte
    NAT_CMD_CHANGE_CAM_RESP                         = 0xA037,   //切换当前摄像头 -- 回执    参数 devMsg

    NAT_CMD_TAKE_PHOTO                              = 0xA038,   //拍摄一张并保存 /** < Take a photo and save it */	参数:(无)
    NAT_CMD_TAKE_PHOTO_RESP                         = 0xA039,   //拍摄一张并保存 -- 回执	参数 devMsg

    NAT_CMD_RECORD_ON_OFF                           = 0xA03A,   //启动和关闭录像	参数:byte, [<0:关闭; 1:启动>]
    NAT_CMD_RECORD_ON_OFF_RESP                      = 0xA03B,   //启动和关闭录像 -- 回执	参数 devMsg

    NAT_CMD_SET_VIDEO_SIZE                          = 0xA03C,   //设置视频尺寸	参数:byte array 改成2个参数: uint16 正常录像视频大小; uint16 紧急录像视频大小
    /// <summary>
    /// This response uses the _ACK suffix instead of _RESP, so match it by name explicitly.
    /// </summary>
    NAT_CMD_SET_VIDEO_SIZE_ACK                      = 0xA03D,   //设置视频尺寸 -- 回执	参数 devMsg


    NAT_CMD_NET_CONNECT_STATE                       = 0xA03E,   //根据PPPP_STATUS_CALLBACK的status参数	参数:uint16 pppp status
    NAT_CMD_NET_CONNECT_STATE_RESP                  = 0xA03F,    //PPPP_STATUS_CALLBACK的status参数 -- 回执	参数 devMsg
	
	NAT_CMD_NET_SOS_RESP							= 0xA040,	//SOS发送完成（停止上报SOS视频）
	
    /// <summary>
    /// No member takes 0xA041; this pair starts at 0xA042, after the lone 0xA040.
    /// </summary>
    NAT_CMD_SET_RECORDER_BITRATE                    = 0xA042,   //设置录像比特率	参数:byte
    NAT_CMD_SET_RECORDER_BITRATE_RESP               = 0xA043,   //设置录像比特率 -- 回执	参数 devMsg

    NAT_CMD_SET_RECORDER_DELAY_TIME                 = 0xA044,    //设置录像延时	参数:byte
    NAT_CMD_SET_RECORDER_DELAY_TIME_RESP            = 0xA045,    //设置录像延时 -- 回执	参数 devMsg  

    NAT_CMD_SET_SLOW_GRAPHY                         = 0xA046,   //设置延时摄影	参数:byte [<0:关闭; 1:10S; 2:5S>]
    NAT_CMD_SET_SLOW_GRAPHY_RESP                    = 0xA047,   //设置延时摄影	-- 回执	参数 devMsg

    NAT_CMD_GET_THUMBNAIL                           = 0xA048,   //获取缩略图	参数:无
    NAT_CMD_GET_THUMBNAIL_RESP                      = 0xA049,   //获取缩略图	-- 回执	参数 devMsg

    NAT_CMD_SLOW_RECORD_VEDIO_SIZE                  = 0xA04A,   //设置延时录像视频尺寸
    NAT_CMD_SLOW_RECORD_VEDIO_SIZE_RESP             = 0xA04B,   //设置延时录像视频尺寸 -- 回执	参数 devMsg

    NAT_CMD_TIME_TAKE_PHOTO                         = 0xA04C,    //定时拍照
    NAT_CMD_TIME_TAKE_PHOTO_RESP                    = 0xA04D,    //定时拍照 -- 回执 参数 devMsg

    NAT_CMD_AUTO_TIME_TAKE_PHOTO                    = 0xA04E,    //定时拍照自动传回手机
    NAT_CMD_AUTO_TIME_TAKE_PHOTO_RESP               = 0xA04F,    //定时拍照自动传回手机 -- 回执 参数 devMsg

    NAT_CMD_LED_FREQ                                = 0xA050,   //指示灯闪烁频率设置
    NAT_CMD_LED_FREQ_RESP                           = 0xA051,   //指示灯闪烁频率设置 -- 回执 参数 devMsg

    NAT_CMD_LED_ON_OFF                              = 0xA052,   //指示灯闪烁开关设置
    NAT_CMD_LED_ON_OFF_RESP                         = 0xA053,   //指示灯闪烁开关设置 -- 回执 参数 devMsg

	NAT_CMD_FACTORY_RESET                           = 0xA054,	//Camera恢复出厂设置
	NAT_CMD_FACTORY_RESET_RESP                      = 0xA055,	//Camera恢复出厂设置 -- 回执 参数 devMsg

	NAT_CMD_LIST_IMAGE_ROTATION						= 0xA056,	//图像旋转
	NAT_CMD_LIST_IMAGE_ROTATION_RESP                = 0xA057,   //图像旋转 -- 回执 参数 devMsg

    NAT_CMD_NOTION_TAKE_PHOTO						= 0xA058,	//通知图片传输前发送通知命令
    NAT_CMD_NOTION_TAKE_PHOTO_RESP                  = 0xA059,	// 摄像头已经准备好

    /// <summary>
    /// Insert and remove have no response members.
    /// </summary>
    NAT_CMD_INSERT_TF_CARD							= 0xA05A,	//TF卡插入
    NAT_CMD_REMOVE_TF_CARD							= 0xA05B,	//TF卡移除

    NAT_CMD_STOP_NET_RECORD_PREVIEW					= 0xA05C,	//停止录像网络预览
    NAT_CMD_STOP_NET_RECORD_PREVIEW_RESP			= 0xA05D,	//停止录像网络预览命令回复

    NAT_CMD_START_NET_RECORD_PREVIEW				= 0xA05E,	//暂停录像和拍照后恢复录像
    NAT_CMD_START_NET_RECORD_PREVIEW_RESP			= 0xA05F,	//暂停录像和拍照后恢复录像

    NAT_CMD_MOTION_TAKE_PHOTO_FINISH				= 0xA060,	//移动侦测拍照完成

    NAT_CMD_RECORD_TO_FULL_DISK						= 0xA061,	//磁盘满后录像

    NAT_CMD_UPDATE_CDR								= 0xA062,	//升级CDR
    NAT_CMD_UPDATE_CDR_RESP							= 0xA063,	//升级CDR -- 回执

	NAT_CMD_TAKE_PIC_SOUND							= 0xA064,	//拍照声音
}
