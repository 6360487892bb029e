/*
 * A single toast registered as the static instance on Awake; Show writes the message into every
 * label and plays a top or bottom animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
	private static Toast mSingle;

	public Text[] mTitle;

	public static Toast getInstance(){
		return mSingle;
	}

	void Awake(){
		mSingle = this;
	}

	public void Show(string str){
		foreach (Text t in mTitle) {
			t.text = str;
		}
		// Portrait (height above width) uses the top animation, anything else the bottom one.
		if (Screen.height > Screen.width) {
			GetComponent<Animation> ().Play ("TosatTop");
		} else {
			GetComponent<Animation> ().Play ("TosatButtom");
		}
	}

	public void OnWindowsSizeChanged(){
		foreach (Transform t in transform) {
			t.gameObject.SetActive (false);
		}
	}
}
