/*
 * Loads localized strings and string arrays from XML text assets into static lookup tables. Init
 * picks a language folder from the system language and fills the string table first, then reads
 * the arrays, whose @string/ entries resolve through that table. Init must run before any lookup,
 * and a second call throws on duplicate keys from Dictionary.Add. Missing names return empty
 * values instead of throwing.
 */
using UnityEngine;
using Mono.Xml;
using System.Collections.Generic;
using System.Security;

/// <summary>
/// 字符串资源
/// </summary>
public class StringRes : MonoBehaviour {

	private static Dictionary<string,string> mNameToStringDic = new Dictionary<string, string>();

	private static Dictionary<string,List<string>> mNameToArrayDic = new Dictionary<string, List<string>>();

	public static void Init(){
		string language = "en";
		string StringsXml = string.Empty;
		string ArraysXml = Resources.Load<TextAsset> ("arrays").text;
		// Traditional Chinese uses zh-rTW, plain and simplified Chinese use zh, and any unlisted
		// language falls back to en.
		switch ((int)Application.systemLanguage) { 
		case (int)SystemLanguage.ChineseSimplified:
			language = "zh";
			break;
		case (int)SystemLanguage.ChineseTraditional:
			language = "zh-rTW";
			break;
		case (int)SystemLanguage.Chinese:
			language = "zh";
			break;
		case (int)SystemLanguage.Russian:
			language = "ru";
			break;
		case (int)SystemLanguage.German:
			language = "de";
			break;
		case (int)SystemLanguage.English:
			language = "en";
			break;
		case (int)SystemLanguage.Spanish:
			language = "es";
			break;
		case (int)SystemLanguage.French:
			language = "fr";
			break;
		case (int)SystemLanguage.Italian:
			language = "it";
			break;
		case (int)SystemLanguage.Japanese:
			language = "ja";
			break;
		case (int)SystemLanguage.Korean:
			language = "ko";
			break;
		case (int)SystemLanguage.Portuguese:
			language = "pt";
			break;
		default:
			language = "en";
			break;
		}
		StringsXml = Resources.Load<TextAsset> (language + "/strings").text;
		SecurityParser parser = new SecurityParser ();
		parser.LoadXml (StringsXml);
		SecurityElement se = parser.ToXml ();
		if(null != se){
			foreach(SecurityElement v in se.Children){
				// Only string elements are stored; a repeated name throws from Dictionary.Add.
				if (v.Tag == "string") {
					mNameToStringDic.Add (v.Attribute ("name"), v.Text);
				}
			}
		}
		parser.LoadXml (ArraysXml);
		se = parser.ToXml ();
		if(null != se){
			foreach(SecurityElement v in se.Children){
				List<string> list = new List<string> ();
				if (v.Tag == "string-array") {
					foreach (SecurityElement s in v.Children) {
						// Empty elements become empty strings; @string/ references drop the
						// 8-character prefix and look up the rest, e.g. @string/main_file reads
						// main_file, giving empty if missing.
						if (s.Text == null) {
							list.Add (string.Empty);
						} else if (s.Text.StartsWith ("@string/")) {
							list.Add (GetStringByName (s.Text.Substring (8)));
						} else {
							list.Add (s.Text);
						}
					}
				} else if (v.Tag == "integer-array") {
					foreach (SecurityElement s in v.Children) {
						list.Add (s.Text);
					}
				}
				// Every child is added under its name, so tags other than the two array kinds get
				// an empty list.
				mNameToArrayDic.Add (v.Attribute ("name"), list);
			}
		}
	}

	public static string GetStringByName(string s){
		string value;
		if (mNameToStringDic.TryGetValue (s, out value)) {
			// Turns the literal two-character \n sequence from the XML into a real newline;
			// unknown names give an empty string.
			return value.Replace("\\n","\n");
		}
		return string.Empty;
	}

	public static List<string> GetArrayByName(string s){
		List<string> value;
		if (mNameToArrayDic.TryGetValue (s, out value)) {
			// The stored list itself is returned, so edits to it persist; missing names get a new
			// empty list.
			return value;
		}
		return new List<string>();
	}
}
