/*
 * Holds view settings as public fields. Awake stores the starting local rotation and that rotation
 * flipped 180 degrees about the local x axis, then lowers mSpeed on mobile.
 */
using UnityEngine;

public class ShowMode : MonoBehaviour {

	public bool mCanRotate = true;
	public bool mIsOrthographic = false;
	public float mSpeed = 1;
	public float mMinY = -85;
	public float mMaxY = 85;
	public float mAspectRatio = 1.33333333f;
	public bool mCanScale = false;
	public float mMaxScaleSize = 2.5f;
	public float mMinScaleSize = 1f;
	public bool mCanDrag = false;
	[HideInInspector]
	public Quaternion mOrgQuaternion;
	[HideInInspector]
	public Quaternion mFlipOrgQuaternion;
	// Use this for initialization
	void Awake () 
	{
		mOrgQuaternion = transform.localRotation;
		// The second 180 degree turn undoes this one, so the flipped pose is only recorded and the
		// object keeps its start rotation.
		transform.Rotate(Vector3.right, 180, Space.Self);
		mFlipOrgQuaternion = transform.localRotation;
		transform.Rotate(Vector3.right, 180, Space.Self);

		// The default mSpeed of 1 becomes 0.6.
		if(Application.isMobilePlatform)
			mSpeed *= 0.6f;
	}	
}
