/*
 * One public, writable static float, so any script's change is seen app-wide.
 */
using UnityEngine;

public class StaticDefine {
	//3D视图正交相机的默认大小，与ShowMode.mMaxScaleSize的默认值相同
	public static float gViewOrthographicSize = 2.5f;
}
