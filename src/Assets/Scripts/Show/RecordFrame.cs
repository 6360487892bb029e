/*
 * Caches this object's Camera in Awake so OnPostRender, which Unity calls after that camera
 * renders, can check whether it is enabled. GetComponent gives null without a Camera, and
 * OnPostRender would then throw.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class RecordFrame : MonoBehaviour {
	private Camera mCamera;
	private System.IntPtr mPtrBuffer;
	
	[DllImport ("opengl32")]
	public static extern void glReadPixels(int x, int y,
	                                       int width, int height, int format,
	                                       int type, System.IntPtr buffer);
	
	[DllImport ("FFmpeg")]
	private static extern System.IntPtr GetBuffer(int type);
	
	[DllImport ("FFmpeg")]
	private static extern void DecodeFrame();
	// Use this for initialization
	void Awake () 
	{
		mCamera = GetComponent<Camera>();
		
	}
	
	void OnPostRender() 
	{
		if(!mCamera.enabled)
			return;
	}
}
