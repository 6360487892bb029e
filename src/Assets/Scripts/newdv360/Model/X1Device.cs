/*
 * Holds one camera device's connection details and its recorder settings as plain private fields,
 * each read and written through a get/set method pair that does no checking. Only uid, ssid and
 * ssidpwd are marked for Unity serialization. The connect password is not kept per device:
 * getPassword and toString both read the DEFAULT_PWD constant. toString builds a one-line
 * bracketed dump of most fields for logging.
 */
using System;
using UnityEngine;

[Serializable]
public class X1Device {

	/// <summary>
	/// Codes kept in state: 0 initial, -1 failed, 1 connecting, 2 connected. setState accepts any
	/// int, so nothing enforces that only these are used.
	/// </summary>
	public const int STATE_INIT = 0x00;
	public const int STATE_FAIL = -0x01;
	public const int STATE_CONNECTING = 0x01;
	public const int STATE_SUCCESS = 0x02;
	/// <summary>
	/// Shared password returned by getPassword for every instance, whatever its uid.
	/// </summary>
	public const string DEFAULT_PWD = "12345";

	/// <summary>
	/// Unity's serializer skips private fields that lack this attribute, so only these three fields
	/// are stored by it.
	/// </summary>
	[SerializeField]
	private string uid;
	/// <summary>
	/// Session id, 0 until setSid is called.
	/// </summary>
	private int sid;
	[SerializeField]
	private string ssid;
	[SerializeField]
	private string ssidpwd;
	/// <summary>
	/// Device address and port; the constructor leaves them at null and 0 until their setters run.
	/// </summary>
	private string ip;
	private int port;
	/// <summary>
	/// Holds one of the STATE_* codes and starts at STATE_INIT (0), because an int field defaults
	/// to zero.
	/// </summary>
	private int state;

	/// <summary>
	/// Settings are raw integer codes with no meaning defined here. Most start at 0, but
	/// photo_quality (2), exposure (3), boot_record (1), watermark (1) and dev_type (1) start
	/// nonzero.
	/// </summary>
	private int take_photo;
	private int record_quality;
	private int record_duration;
	private int photo_quality = 2;
	private int white_balance;
	private int exposure = 3;
	private int boot_record = 1;
	private int record_sound;
	private int language;
	private int watermark = 1;
	private int record_switch;
	private int dev_type = 1;
	private string firmware_version;

	/// <summary>
	/// Storage figures kept as longs. No unit is fixed here, and nothing checks remain against
	/// total.
	/// </summary>
	private long remain;
	private long total;

	private int slowgraphy;
	private int record_delay_tm;
	private int	slow_record_video_size;
	private int	capture_time;
	private int	capture_auto;
	private int	led_freq;
	private int	led_on_off;
	private int	screen_sleep;
	private int	image_rotation;
	private int capture_notion;

	/// <summary>
	/// Sets only the Wi-Fi credentials and the firmware string. uid starts as an empty string, not
	/// null, so getUid returns null only after setUid(null). sid, ip, port and state keep their
	/// zero or null defaults.
	/// </summary>
	public X1Device(string ssid, string ssidpwd, string firmware_version) {
		this.ssid = ssid;
		this.ssidpwd = ssidpwd;
		this.firmware_version = firmware_version;
		this.uid = string.Empty;
	}
	
	public string getSsid() {
		return ssid;
	}
	
	public void setSsid(string ssid) {
		this.ssid = ssid;
	}
	
	public string getSsidpwd() {
		return ssidpwd;
	}
	
	public void setSsidpwd(string ssidpwd) {
		this.ssidpwd = ssidpwd;
	}

	public string getUid() {
		return uid;
	}
	
	public void setUid(string uid) {
		this.uid = uid;
	}
	
	/// <summary>
	/// Ignores any stored value and always returns DEFAULT_PWD.
	/// </summary>
	public string getPassword() {
		return DEFAULT_PWD;
	}
	
	public int getSid() {
		return sid;
	}
	
	public void setSid(int sid) {
		this.sid = sid;
	}
	
	public string getIp() {
		return ip;
	}
	
	public void setIp(string ip) {
		this.ip = ip;
	}
	
	public int getPort() {
		return port;
	}
	
	public void setPort(int port) {
		this.port = port;
	}
	
	public int getState() {
		return state;
	}
	
	public void setState(int state) {
		this.state = state;
	}

	public int getTake_photo() {
		return take_photo;
	}

	public void setTake_photo(int take_photo) {
		this.take_photo = take_photo;
	}

	public int getCapture_notion() {
		return capture_notion;
	}

	public void setCapture_notion(int capture_notion) {
		this.capture_notion = capture_notion;
	}

	public int getImage_rotation() {
		return image_rotation;
	}

	public void setImage_rotation(int image_rotation) {
		this.image_rotation = image_rotation;
	}

	public int getScreen_sleep() {
		return screen_sleep;
	}

	public void setScreen_sleep(int screen_sleep) {
		this.screen_sleep = screen_sleep;
	}

	public int getLed_freq() {
		return led_freq;
	}

	public void setLed_freq(int led_freq) {
		this.led_freq = led_freq;
	}

	public int getLed_on_off() {
		return led_on_off;
	}

	public void setLed_on_off(int led_on_off) {
		this.led_on_off = led_on_off;
	}

	public int getCapture_time() {
		return capture_time;
	}

	public void setCapture_time(int capture_time) {
		this.capture_time = capture_time;
	}

	public int getCapture_auto() {
		return capture_auto;
	}

	public void setCapture_auto(int capture_auto) {
		this.capture_auto = capture_auto;
	}

	public int getSlow_record_video_size() {
		return slow_record_video_size;
	}

	public void setSlow_record_video_size(int slow_record_video_size) {
		this.slow_record_video_size = slow_record_video_size;
	}

	public int getRecord_delay_tm() {
		return record_delay_tm;
	}

	public void setRecord_delay_tm(int record_delay_tm) {
		this.record_delay_tm = record_delay_tm;
	}

	public int getSlowgraphy() {
		return slowgraphy;
	}

	public void setSlowgraphy(int slowgraphy) {
		this.slowgraphy = slowgraphy;
	}

	public long getRemain() {
		return remain;
	}

	public void setRemain(long remain) {
		this.remain = remain;
	}

	public long getTotal() {
		return total;
	}

	public void setTotal(long total) {
		this.total = total;
	}

	public int getRecord_quality() {
		return record_quality;
	}

	public void setRecord_quality(int record_quality) {
		this.record_quality = record_quality;
	}

	public int getRecord_duration() {
		return record_duration;
	}

	public void setRecord_duration(int record_duration) {
		this.record_duration = record_duration;
	}

	public int getPhoto_quality() {
		return photo_quality;
	}

	public void setPhoto_quality(int photo_quality) {
		this.photo_quality = photo_quality;
	}

	public int getWhite_balance() {
		return white_balance;
	}

	public void setWhite_balance(int white_balance) {
		this.white_balance = white_balance;
	}

	public int getExposure() {
		return exposure;
	}

	public void setExposure(int exposure) {
		this.exposure = exposure;
	}

	public int getBoot_record() {
		return boot_record;
	}

	public void setBoot_record(int boot_record) {
		this.boot_record = boot_record;
	}

	public int getRecord_sound() {
		return record_sound;
	}

	public void setRecord_sound(int record_sound) {
		this.record_sound = record_sound;
	}

	public int getLanguage() {
		return language;
	}

	public void setLanguage(int language) {
		this.language = language;
	}

	public int getWatermark() {
		return watermark;
	}

	public void setWatermark(int watermark) {
		this.watermark = watermark;
	}

	public int getRecord_switch() {
		return record_switch;
	}

	public void setRecord_switch(int record_switch) {
		this.record_switch = record_switch;
	}

	public int getDev_type() {
		return dev_type;
	}

	public void setDev_type(int dev_type) {
		this.dev_type = dev_type;
	}

	public string getFirmware_version() {
		return firmware_version;
	}

	public void setFirmware_version(string firmware_version) {
		this.firmware_version = firmware_version;
	}

	/// <summary>
	/// This is an ordinary method named toString, not an override of object.ToString, so
	/// Debug.Log(device) or string concatenation will not call it. It leaves out the capture, LED,
	/// screen, slow-record, rotation, remain and total fields, and the password it prints is the
	/// constant.
	/// </summary>
	public string toString() {
		return new System.Text.StringBuilder ()
			.Append ("CCDevice [uid=")
				.Append (this.uid)
				.Append (", password=")
				.Append (DEFAULT_PWD)
				.Append (", ssid=")
				.Append (this.ssid)
				.Append (", ssidpwd=")
				.Append (this.ssidpwd)
				.Append (", sid=")
				.Append (this.sid)
				.Append (", ip=")
				.Append (this.ip)
				.Append (", port=")
				.Append (this.port)
				.Append (", state=")
				.Append (this.state)
				.Append (", record_quality=")
				.Append (this.record_quality)
				.Append (", record_duration=")
				.Append (this.record_duration)
				.Append (", photo_quality=")
				.Append (this.photo_quality)
				.Append (", white_balance=")
				.Append (this.white_balance)
				.Append (", exposure=")
				.Append (this.exposure)
				.Append (", boot_record=")
				.Append (this.boot_record)
				.Append (", record_sound=")
				.Append (this.record_sound)
				.Append (", language=")
				.Append (this.language)
				.Append (", watermark=")
				.Append (this.watermark)
				.Append (", record_switch=")
				.Append (this.record_switch)
				.Append (", dev_type=")
				.Append (this.dev_type)
				.Append (", firmware_version=")
				.Append (this.firmware_version)
				.Append ("]").ToString ();
	}
}
