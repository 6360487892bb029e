/*
 * Integer message codes that views and handlers exchange, grouped by screen. Fields without an
 * initializer keep the default 0, so most groups start at 0 and values repeat across groups. A
 * code therefore only has a meaning together with the view that handles it. Because the codes are
 * static readonly rather than const, they cannot be used as switch case labels, so handlers must
 * compare them with equality checks.
 */
using UnityEngine;

/// <summary>
/// Events.
/// </summary>
public class Events
{

	// static events
	public static readonly int GO_LOGIN;
	/// <summary>
	/// GO_LOGIN and GET_WIFI have no initializer, so both are 0 and compare equal.
	/// </summary>
	public static readonly int GET_WIFI;
	public static readonly int GET_WIFI_DIRECT = 1;

	//video view
	public static readonly int VIDEO_START_VIDEOSTREAM;
	/// <summary>
	/// With VIDEO_START_VIDEOSTREAM at 0, the video codes run from 0 to 15 with no gaps or repeats.
	/// </summary>
	public static readonly int VIDEO_STOP_VIDEOSTREAM = 1;
	public static readonly int VIDEO_VIEW_CHANGE_POR = 2;
	public static readonly int VIDEO_VIEW_CHANGE_LAN = 3;
	public static readonly int VIDEO_VIEW_SEND_IOCT_MSG = 4;
	public static readonly int VIDEO_VIEW_REFRESH_UI = 5;
	public static readonly int VIDEO_CONNECT_OVER_TM = 6;
	public static readonly int VIDEO_SEARCH_DEVICE = 7;
	public static readonly int VIDEO_SHOW_POR_OPT_VIEW = 8;
	public static readonly int VIDEO_SHOW_SHOT_CUT = 9;
	public static readonly int VIDEO_CLEAR_SHOT_CUT = 10;
	public static readonly int VIDEO_REFRESH_COUNTER_TXT = 11;
	public static readonly int VIDEO_REFRESH_VIDEO_COUNTER_TXT = 12;
	public static readonly int VIDEO_START_VIDEO_ANIM = 13;
	public static readonly int VIDEO_STOP_VIDEO_ANIM = 14;
	public static readonly int VIDEO_SEACH_SUCCESS = 15;

	// wifi view
	public static readonly int WIFI_SCAN;
	/// <summary>
	/// With WIFI_SCAN at 0, the wifi codes run from 0 to 5.
	/// </summary>
	public static readonly int WIFI_CHECK_CONNECT = 1;
	public static readonly int WIFI_CONNECT_CHANGE_TIPS = 2;
	public static readonly int WIFI_DISMISS_AND_ENTER_MAIN = 3;
	public static readonly int WIFI_REABLE_TRUE = 4;
	public static readonly int WIFI_REABLE_FALSE = 5;

	//setting message

	public static readonly int SETTING_VIEW_REFRESH_UI;
	/// <summary>
	/// With SETTING_VIEW_REFRESH_UI at 0, the setting codes run from 0 to 8.
	/// </summary>
	public static readonly int SETTING_VIEW_SEND_IOCT_MSG = 1;
	public static readonly int SETTING_VIEW_SEND_EXIT_APP = 2;
	public static readonly int SETTING_VIEW_DISMISS_FORMAT_DIALOG = 3;
	public static readonly int SETTING_VIEW_DIALOG_CALLBACK = 4;
	public static readonly int SETTING_VIEW_REFRESH_VALUES = 5;
	public static readonly int SETTING_VIEW_DISMISS_FACTORY_DIALOG = 6;
	public static readonly int SETTING_VIEW_RESET_DEV_SUCCESS_DIALOG = 7;
	public static readonly int SETTING_VIEW_REFRESH_TFCARD_AGAIN = 8;

	// file view

	//local
	public static readonly int FILE_LOCAL_DELETE_FILE = 1;
	/// <summary>
	/// Local file codes start at 1 and overlap the device file codes 1 and 2 below.
	/// </summary>
	public static readonly int FILE_LOCAL_DELETE_FILE_END = 2;

	//dev

	public static readonly int FILE_DEV_SEND_IOCT_MSG = 1;
	/// <summary>
	/// Device file codes run from 1 to 11.
	/// </summary>
	public static readonly int FILE_DEV_REFRESH_MSG_CALLBACK = 2;
	public static readonly int FILE_DEV_GET_DL_URL = 3;
	public static readonly int FILE_DEV_DELETE_FILE = 4;
	public static readonly int FILE_DEV_DELETE_FILE_END = 5;
	public static readonly int FILE_DEV_GET_BASE_URL = 6;
	public static readonly int FILE_DEV_SHOW_TOAST = 7;
	public static readonly int FILE_DEV_ADAPTER_CHANGE = 8;
	public static readonly int FILE_DEV_DOWNLOAD_SOS_FILE = 9;
	public static readonly int FILE_DEV_LOADING_LATEST_FILE = 10;
	public static readonly int FILE_DEV_ALLFILE_DOWNLOAD = 11;

	//file
	public static readonly int FILE_INIT_DIRS;
	/// <summary>
	/// These two codes and FILE_INIT_DIRS above have no initializer, so all three are 0 and cannot
	/// be told apart by value.
	/// </summary>
	public static readonly int FILE_LOCAL_REFRESH_LIST;
	public static readonly int FILE_DEV_REFRESH_LIST;

	// photos view
	public static readonly int PHOTOS_DISMISS_VIEW = 1;
	public static readonly int PHOTOS_SHOW_VIEW = 2;
	/// <summary>
	/// PHOTOS_REFRESH_UI has no initializer and is 0, below the explicit 1 and 2.
	/// </summary>
	public static readonly int PHOTOS_REFRESH_UI;

	// mp4 view
	public static readonly int MP4_VIDEO_READY_PLAY = 3;
	public static readonly int MP4_VIDEO_RESET_PLAY = 4;
	/// <summary>
	/// MP4_REFRESH_PRE_SEC is 0, so together with the other MP4 codes the group covers 0 to 4,
	/// declared out of order.
	/// </summary>
	public static readonly int MP4_REFRESH_PRE_SEC;
	public static readonly int MP4_TOTAL_EXIT_VIEW = 1;
	public static readonly int MP4_PLAYEND_RESET_VIEW = 2;

	// main view
	public static readonly int MAIN_WIFI_CHANGE;
	/// <summary>
	/// With MAIN_WIFI_CHANGE above at 0, the main view codes run from 0 to 2.
	/// </summary>
	public static readonly int MAIN_RESET_BACK_CNT = 1;
	public static readonly int MAIN_SHOW_NOT_PERMITTED_VIEW = 2;

	public static readonly int WIFI_SET_DISMISS_DIALOG = 1;
	/// <summary>
	/// This code stays 0, while WIFI_SET_DISMISS_DIALOG is 1.
	/// </summary>
	public static readonly int WIFI_SET_SEND_IOCT_MSG;

	// setting view
	public static readonly  int INFO_REFRESH_LATEST_APK_MSG = 1;
	public static readonly  int INFO_REFRESH_ERROR = 2;
	public static readonly  int INFO_SHOW_TIPS_UPLOAD_FW = 3;
	public static readonly  int INFO_INSTALL_NEW_APK = 4;
	public static readonly  int INFO_HANDLE_UPLOADFILE = 5;
	public static readonly  int INFO_HANDLE_UPLOADFILE_SUCCESS = 6;
	/// <summary>
	/// This field and every one after it have no initializer, so INFO_REFRESH_LOADING_DIALOG and
	/// all the SEND_IOCT_MSG codes below share the value 0 and cannot be told apart by value.
	/// </summary>
	public static readonly  int INFO_REFRESH_LOADING_DIALOG;
	public static readonly  int RECORD_QT_SEND_IOCT_MSG;
	public static readonly  int RECORD_DUR_SEND_IOCT_MSG;
	public static readonly  int PHOTO_QT_SEND_IOCT_MSG;
	public static readonly  int LANGUAGE_SEND_IOCT_MSG;
	public static readonly  int VIDEO_SIZE_SEND_IOCT_MSG;
	public static readonly  int EXPOSURE_SEND_IOCT_MSG;
	public static readonly  int WHITEBALANCE_SEND_IOCT_MSG;
	public static readonly  int VIDEOQUALITY_SEND_IOCT_MSG;
	public static readonly  int RECORD_DEALYTIME_SEND_IOCT_MSG;
}
