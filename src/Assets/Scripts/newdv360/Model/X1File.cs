/*
 * Describes one media file from its path. The constructor takes the bare file name from the path
 * and classifies it as photo or video by its extension. The getters and setters then carry size,
 * remote url, thumbnail paths and the edit and download flags. The type falls back to photo when
 * the extension is missing or unrecognized.
 */
using System;

public class X1File {

	public const int TYPE_PHOTO = 0x00;
	public const int TYPE_VIDEO = 0x01;
	/// <summary>
	/// These are slash-separated lists searched with string Contains, so any substring of an entry
	/// also counts as a match.
	/// </summary>
	public const string PHOTO = "jpg/JPG/jpeg/JPEG/png/PNG";
	public const string VIDEO = "mp4/MP4";

	public const string SOS = "SOS";
	
	public const  int THUMB_WIDTH = 100;
	public const int THUMB_HEIGHT = 100;
	public const string PARAM_NAMES = "param_names";
	public const string PARAM_URLS = "param_urls";
	public const string PARAM_INDEX = "param_index";
	
	public const int STATE_IN_MEDIA_DIR = 0x02;
	public const int STATE_IN_DOWNLOAD_DIR = 0x01;
	public const int STATE_IN_INIT = 0x00;

	private string name;
	private long size;
	private string location;
	private string url;
	private int type;
	private bool isEditing;
	private bool isDownLoad;
	private string thumbUrl;
	private string thumbLocal;

	/// <summary>
	/// Order matters here: the type is read from name, so name must be set first. location must not
	/// be null, or LastIndexOfAny throws.
	/// </summary>
	public X1File(string location) {
		this.name = getFileNameByLocation (location);
		this.type = getFileTypeByFileName (name);
		this.size = 0;
		this.location = location;
		this.url = string.Empty;
		this.isEditing = false;
	}
	
	public bool getEditing() {
		return this.isEditing;
	}
	
	public string getThumbLocal() {
		return thumbLocal;
	}
	
	public void setThumbLocal(string thumbLocal) {
		this.thumbLocal = thumbLocal;
	}
	
	public string getThumbUrl() {
		return thumbUrl;
	}
	
	public void setThumbUrl(string thumbUrl) {
		this.thumbUrl = thumbUrl;
	}
	
	public void setEditing(bool isEditing) {
		this.isEditing = isEditing;
	}

	public string getName() {
		return name;
	}
	
	public void setName(string name) {
		this.name = name;
	}
	
	public long getSize() {
		return size;
	}
	
	public void setSize(long size) {
		this.size = size;
	}
	
	public string getLocation() {
		return location;
	}
	
	public void setLocation(string location) {
		this.location = location;
	}
	
	public string getUrl() {
		return url;
	}
	
	public void setUrl(string url) {
		this.url = url;
	}
	
	public int getType() {
		return type;
	}
	
	public void setType(int type) {
		this.type = type;
	}
	
	/// <summary>
	/// Returns the text after the last '/' or '\\', so "DCIM/a.jpg" gives "a.jpg". With no
	/// separator (split -1) or a trailing one ("DCIM/"), the whole location is returned unchanged.
	/// </summary>
	private string getFileNameByLocation(string location) {
		int split = location.LastIndexOfAny (new char[]{ '/', '\\' });  
		if (split >= 0 && split < location.Length-1)  
		{  
			return location.Substring(split + 1); 
		} 
		return location;
	}
	
	/// <summary>
	/// The photo list is checked first, so an extension found in both lists is a photo. An
	/// extension found in neither list also stays TYPE_PHOTO.
	/// </summary>
	private int getFileTypeByFileName(string name) {
		int rtn = TYPE_PHOTO;
		string extension = CCGlobal.getExtensionName (name);
		if (string.IsNullOrEmpty (extension)) {
			return rtn;
		}
		if (PHOTO.Contains (extension)) {
			rtn = TYPE_PHOTO;
		} else if (VIDEO.Contains (extension)) {
			rtn = TYPE_VIDEO;
		}
		return rtn;
	}
	
	/// <summary>
	/// Not an override of ToString. The thumbnail fields and the download flag are left out.
	/// </summary>
	public string toString() {
		return new System.Text.StringBuilder ()
			.Append ("CCFile [name=")
				.Append (this.name)
				.Append (", size=")
				.Append (this.size)
				.Append (", location=")
				.Append (this.location)
				.Append (", url=")
				.Append (this.url)
				.Append (", type=")
				.Append (this.type)
				.Append (", isEditing=")
				.Append (this.isEditing)
				.Append ("]").ToString ();
	}

	public bool getDownLoad() {
		return isDownLoad;
	}
	
	public void setDownLoad(bool isDownLoad) {
		this.isDownLoad = isDownLoad;
	}
}
