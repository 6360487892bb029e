using UnityEngine;
using System;
using System.Collections;
using System.Runtime.InteropServices;

public class PanoHPlugin : MonoBehaviour 
{
	public const string dllName = "ipcamera";
    public UnityEngine.Material mMaterial;
	public UnityEngine.Material mMaterialNotCull;
	public UnityEngine.Material mMaterialPhoto;
	public UnityEngine.Material mMaterialPhotoNotCull;
	public Renderer[] mRenderers;
	private int mLastWidth = 0;
	private int mLastHeight = 0;
	// Native plugin rendering events are only called if a plugin is used
	// by some script. This means we have to DllImport at least
	// one function in some active script.

	[DllImport (dllName)]
	private static extern void SetTextureFromUnity(System.IntPtr textureY, System.IntPtr textureU, System.IntPtr textureV);

	[DllImport (dllName)]
	private static extern IntPtr GetRenderEventFunc();
	
	// We'll also pass native pointer to a texture in Unity.
	// The plugin will fill texture data from native code.
	private Texture2D texY;
	private Texture2D texU;
	private Texture2D texV;
	private IntPtr mFrameInfo = System.IntPtr.Zero;

	void Awake() 
	{
		// The pointer is fetched once; the coroutine rereads the struct behind it every frame.
		mFrameInfo = UNJni.UnityGetUnityFrameInfo();
		// A placeholder size gives the materials and the plugin textures before the first real
		// frame size is read.
		CreateTextureAndPassToPlugin(64, 64);
	}

	void OnEnable()
	{
		StartCoroutine(CallPluginAtEndOfFrames());
	}

	void OnDisable()
	{
		// This stops the end-of-frame loop, and OnEnable starts a fresh one.
		StopAllCoroutines();
	}

	public void CreateTextureAndPassToPlugin(int width, int height)
	{
		// This runs every frame, so textures are rebuilt only when the size changes, and a zero
		// dimension keeps the current ones.
		if(width == mLastWidth && height == mLastHeight)
			return;
		if(width == 0 || height == 0)
			return;

		mLastWidth = width;
		mLastHeight = height;
		
		Color32[] arrColor = new Color32[width * height];
		for(int i = 0; i < arrColor.Length; ++i)
		{
			arrColor[i].a = 0;
		}

		if(texY)
		{
			GameObject.Destroy(texY);
		}
		texY = new Texture2D(width, height, TextureFormat.Alpha8, false);
		
		texY.filterMode = FilterMode.Bilinear;
		texY.wrapMode = TextureWrapMode.Clamp;
		// set the pixel values
		texY.SetPixels32(arrColor);
		// Apply the new pixel values to the texture
		texY.Apply();
		
		// The U and V planes are half size on each axis and truncate, so 1920x1080 gives 960x540
		// and a width of 5 gives 2.
		arrColor = new Color32[width / 2 * (height / 2)];
		for(int i = 0; i < arrColor.Length; ++i)
		{
			arrColor[i].a = 128;
		}
		if(texU)
		{
			GameObject.Destroy(texU);
		}
		
		texU = new Texture2D(width / 2, height / 2, TextureFormat.Alpha8, false);
		
		texU.filterMode = FilterMode.Point;
		texU.wrapMode = TextureWrapMode.Clamp;
		// set the pixel values
		texU.SetPixels32(arrColor);
		// Apply the new pixel values to the texture
		texU.Apply();
		if(texV)
		{
			GameObject.Destroy(texV);
		}
		
		texV = new Texture2D(width / 2, height / 2, TextureFormat.Alpha8, false);
		
		texV.filterMode = FilterMode.Point;
		texV.wrapMode = TextureWrapMode.Clamp;
		// set the pixel values
		texV.SetPixels32(arrColor);
		// Apply the new pixel values to the texture
		texV.Apply();
		
		mMaterial.mainTexture = texY;
		mMaterial.SetTexture("_MainTexU", texU);
		mMaterial.SetTexture("_MainTexV", texV);
		
		mMaterialNotCull.mainTexture = texY;
		mMaterialNotCull.SetTexture("_MainTexU", texU);
		mMaterialNotCull.SetTexture("_MainTexV", texV);
		
		// Each new texture has a new native pointer, so the plugin must be handed all three again
		// after every rebuild.
		SetTextureFromUnity (texY.GetNativeTexturePtr(), texU.GetNativeTexturePtr(), texV.GetNativeTexturePtr());
	}
	
	IEnumerator CallPluginAtEndOfFrames()
	{
		while (true)
		{
            yield return new WaitForEndOfFrame();

			ShowPhotosView.FrameInfo frameInfo = (ShowPhotosView.FrameInfo)Marshal.PtrToStructure(mFrameInfo, typeof(ShowPhotosView.FrameInfo));
			// Resize before the event so its id carries the new size, e.g. 1920x1080 gives (1920
			// << 16) + 1080 = 125830200.
			CreateTextureAndPassToPlugin(frameInfo.width, frameInfo.height);

			// Issue a plugin event; the identifier carries
			// the current frame width and height.
			GL.IssuePluginEvent(GetRenderEventFunc(), (mLastWidth << 16) + mLastHeight);
        }
    }

	public void SetTexture(bool isPreview)
	{
		foreach (Renderer render in mRenderers) 
		{
			// Preview and the Ijk player render through the Y/U/V materials, and other playback
			// uses the photo materials.
			if (isPreview || ShowPhotosView.mMediaPlayerCtrl is IjkMediaPlayerCtrl)
			{
				// Only "cylinderout" gets the non-culling material variant.
				if(render.name == "cylinderout")
				{
					render.sharedMaterial = mMaterialNotCull;
				}
				else
				{
					render.sharedMaterial = mMaterial;
				}
			}
			else
			{
				if(render.name == "cylinderout")
				{
					render.sharedMaterial = mMaterialPhotoNotCull;
				}
				else
				{
					render.sharedMaterial = mMaterialPhoto;
				}
			}
		}
	}

	public void SetTexture(Texture2D tex)
	{
		mMaterialPhotoNotCull.mainTexture = tex;
		mMaterialPhoto.mainTexture = tex;

		foreach (Renderer render in mRenderers)
		{
			if(render.name == "cylinderout")
			{
				render.sharedMaterial = mMaterialPhotoNotCull;
			}
			else
			{
				render.sharedMaterial = mMaterialPhoto;
			}
		}

	}
}
