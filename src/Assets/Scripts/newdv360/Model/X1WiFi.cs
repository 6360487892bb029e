/*
 * Describes one Wi-Fi network: its name, signal strength, auth type string, and secured and saved
 * flags. The password is set separately, because the constructor takes none. Static strings give a
 * name prefix and auth labels that this class never compares against.
 */
using UnityEngine;

public class X1WiFi{

	/// <summary>
	/// Strength level codes 0 to 2. The strength field is stored as given and is not clamped to
	/// them.
	/// </summary>
	public const int LV_HIGH = 0x02;
	public const int LV_NORMAL = 0x01;
	public const int LV_LOW = 0x00;
	
	private string name;
	private string password;
	private int strength;
	private string auth;
	private bool isSecured;
	private bool saved;

	public X1WiFi(string name, bool saved, int strength, string auth, bool isSecured) {
		this.name = name;
		this.saved = saved;
		this.strength = strength;
		this.auth = auth;
		this.isSecured = isSecured;
	}

	/// <summary>
	/// These are static but not readonly, so any code can reassign the shared values.
	/// </summary>
	public static string STD_PREFIX = "SDV-"; 
	public static string WEP = "WEP";
	public static string WPA = "WPA";
	public static string WPA2 = "WPA2";
	public static string OPEN = "OPEN";
	public static string WPA_WPA2 = "WPA/WPA2";

	public string getName() {
		return name;
	}
	
	public void setName(string name) {
		this.name = name;
	}
	
	public string getPassword() {
		return password;
	}
	
	public void setPassword(string password) {
		this.password = password;
	}
	
	public int getStrength() {
		return strength;
	}
	
	public void setStrength(int strength) {
		this.strength = strength;
	}
	
	public string getAuth() {
		return auth;
	}
	
	public void setAuth(string auth) {
		this.auth = auth;
	}

	public bool getSecured() {
		return isSecured;
	}

	public void setSecured(bool isSecured) {
		this.isSecured = isSecured;
	}

	public bool isSaved() {
		return saved;
	}

	public void setSaved(bool saved) {
		this.saved = saved;
	}

	/// <summary>
	/// Unlike the other model classes, this overrides ToString, so logging the object prints it.
	/// saved is omitted, and the password is printed as stored.
	/// </summary>
	public override string ToString() {
		return new System.Text.StringBuilder ()
			.Append ("CCWiFi [name=")
				.Append (name)
				.Append (", password=")
				.Append (password)
				.Append (", strength=")
				.Append (strength)
				.Append (", auth=")
				.Append (auth)
				.Append (", isSecured=")
				.Append (isSecured)
				.Append ("]").ToString ();
	}
}
