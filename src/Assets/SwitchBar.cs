/*
 * Sets the three tab labels from localized strings on Awake, so StringRes.Init has to have run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchBar : MonoBehaviour {

	public Text mPreviewText;

	public Text mGalleryText;

	public Text mSettingText;

	// Use this for initialization
	void Awake () {
		mPreviewText.text = StringRes.GetStringByName("main_video");
		mGalleryText.text = StringRes.GetStringByName("main_file");
		mSettingText.text = StringRes.GetStringByName("main_setting");
	}
}
