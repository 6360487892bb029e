using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Threading;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class ThreeDView : MonoBehaviour {
	public enum ThreeDType {
		TDT_PREVIEW,
		TDT_SHOW_PHOTO,
		TDT_SHOW_VIDEO
	}
	public enum ShowModeType {
		SMT_NONE,
		SMT_FISHEYE,//鱼眼模式
		SMT_ONED,//ONE-D全景模式
		SMT_TWOD,//TWO-D全景模式
		SMT_SPHERE_OUT,//半球模式
		SMT_SPHERE_IN,//重力感应模式
		SMT_CYLINDER_OUT,//圆柱模式
		SMT_NORMAL,//正常模式
		SMT_VR,//VR模式
		SMT_ONE_EYE_PANO,//Google全景视频模式
		SMT_MAX
    }

    public PanoHPlugin mPanoHPlugin;

	public Camera mNormalCamera;
    public GameObject mVRCameraObj;

    private bool mIsCamDevDirDown = false;
	private bool mIsGravityOn = false;

    private ShowModeType _mShowModeType = ShowModeType.SMT_NONE;
	public ShowModeType mShowModeType {
		get {
			return _mShowModeType;
		}
		set {
			if(_mShowModeType != value) {
				mLastShowModeType = _mShowModeType;
				_mShowModeType = value;
				OnShowModeTypeChange();
				SetCamDevDir(mIsCamDevDirDown);
			}
		}
	}
	public ShowModeType mLastShowModeType = ShowModeType.SMT_NONE;

	private Vector3 mLastMousePos = Vector3.zero;
	private Vector3 mDeltaPos;

	private float mLastMouseTime;
	private float mXSpeed;
	private float mYSpeed;

	private float mXRotate;
	private float mYRotate;

	private float mLastScale;
	private float mDeltaScale;

	private ShowMode mSelectShowMode;
	private Rect mCameraPixelRect = new Rect();

	private bool mIsCaptureMode = true;

	private ThreeDType mThreeDType = ThreeDType.TDT_SHOW_PHOTO;
	public static string mLastFileSavePath = null;

	private float mDoubleClickScaleSize;

	public void Open(ThreeDType type, bool isCaptureMode) {
        mThreeDType = type;
        gameObject.SetActive(true);
        OnWindowsSizeChanged();
        switch (mThreeDType) {
		case ThreeDType.TDT_PREVIEW:
                mPanoHPlugin.SetTexture(true);
                break;
            case ThreeDType.TDT_SHOW_PHOTO:
                mPanoHPlugin.SetTexture((Texture2D)null);
                break;
            case ThreeDType.TDT_SHOW_VIDEO:
                mPanoHPlugin.SetTexture(false);
                break;
        }
        OnPreviewModeChange(isCaptureMode);
        OnShowModeTypeChange();
    }
    public void Close() {
        if (mShowModeType == ShowModeType.SMT_VR)
        {
            mShowModeType = mLastShowModeType == ShowModeType.SMT_NONE ? ShowModeType.SMT_FISHEYE : mLastShowModeType;
        }
        if (this.gameObject != null)
        {
            gameObject.SetActive(false);
        }
    }
	void OnShowModeTypeChange() {
		CancelInvoke();
		foreach(Transform child in transform) {
            if (child.name.ToLower().Contains("camera"))
            {
                continue;
            }
            child.gameObject.SetActive(false);
		}
        if (mShowModeType < ShowModeType.SMT_MAX && mShowModeType > ShowModeType.SMT_NONE) {
			mSelectShowMode = transform.GetChild((int)mShowModeType - 1).GetComponent<ShowMode>();
			if(mShowModeType == ShowModeType.SMT_VR) {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                Invoke("SetVRCameraObjActivity", 0.1f);//延迟一点执行，等待Camera设置正交，否则打开VR后，设置正交不起作用
			} else {
				Screen.orientation = ScreenOrientation.AutoRotation;
                PlayerPrefs.SetInt("preview_mode", (int)mShowModeType);
				if(mShowModeType == ShowModeType.SMT_SPHERE_IN && mIsGravityOn) {
					mVRCameraObj.SetActive(true);
					mNormalCamera.gameObject.SetActive(false);
					Cardboard.SDK.VRModeEnabled = false;
					mSelectShowMode.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
				} else {
					mNormalCamera.gameObject.SetActive(true);
					mVRCameraObj.SetActive(false);
				}
			}
		}
		mSelectShowMode.gameObject.SetActive(true);
		mXRotate = 0f;
		mYRotate = 0f;
		mNormalCamera.orthographic = mSelectShowMode.mIsOrthographic;
		OnPreviewModeChange(mIsCaptureMode);
		OnCameraPixelRectChange();
	}

    void SetVRCameraObjActivity() {
        if(Screen.height > Screen.width) {
            Invoke("SetVRCameraObjActivity", 0.1f);
            return;
        }
        mVRCameraObj.SetActive(true);
        Cardboard.SDK.VRModeEnabled = true;
        mNormalCamera.gameObject.SetActive(false);
    }

	public void OnPreviewModeChange(bool isCaptureMode) {
		mIsCaptureMode = isCaptureMode;
		if(mSelectShowMode != null && mSelectShowMode.transform.childCount == 2) {
			foreach(Transform child in mSelectShowMode.transform) {
				child.gameObject.SetActive(false);
			}
			var showMode = mSelectShowMode.GetComponent<ShowMode>();
			if (isCaptureMode) {
				showMode.mAspectRatio = 1.33f;
				mSelectShowMode.transform.GetChild(0).gameObject.SetActive(true);
			} else {
				showMode.mAspectRatio = 1.77f;
				mSelectShowMode.transform.GetChild(1).gameObject.SetActive(true);
			}
			OnCameraPixelRectChange();
		}
	}

	void OnCameraPixelRectChange() {
		if(mSelectShowMode != null && Camera.main != null) {
			float aspectRatio = mSelectShowMode.mAspectRatio;
			if(aspectRatio <= 0f) {
				if(!mSelectShowMode.mIsOrthographic) {
					if (Camera.main != null) {
						Camera.main.fieldOfView = mSelectShowMode.mMinScaleSize;
					}
					mDoubleClickScaleSize = mSelectShowMode.mMinScaleSize;
				}
			} else {
				float cameraAspect = mCameraPixelRect.width / mCameraPixelRect.height;
				if(aspectRatio > cameraAspect) {
					Camera.main.orthographicSize = StaticDefine.gViewOrthographicSize * aspectRatio / cameraAspect;
					Camera.main.fieldOfView = StaticDefine.gViewOrthographicSize * aspectRatio / cameraAspect;
					mDoubleClickScaleSize = Camera.main.orthographicSize;
				} else {
					Camera.main.orthographicSize = StaticDefine.gViewOrthographicSize;
					Camera.main.fieldOfView = StaticDefine.gViewOrthographicSize;
					mDoubleClickScaleSize = Camera.main.orthographicSize;
				}
				mSelectShowMode.mMaxScaleSize = Camera.main.orthographicSize;
			}
		}
	}

	void Update () {
		if(mCameraPixelRect != mNormalCamera.pixelRect) {
			mCameraPixelRect = mNormalCamera.pixelRect;
			OnCameraPixelRectChange();
		}

		if(mSelectShowMode != null) {
			if((mSelectShowMode.mCanRotate || mSelectShowMode.mCanDrag) && ((Application.isMobilePlatform && Input.touchCount <= 1) || !Application.isMobilePlatform)) {
				if(Input.GetMouseButtonDown(0)) {
					if(Time.time - mLastMouseTime < 0.3f && !EventSystem.current.IsPointerOverGameObject()) {
						mLastMouseTime = 0f;
						if((Input.mousePosition - mLastMousePos).sqrMagnitude < 30 * 30) {
							if(!mSelectShowMode.mIsOrthographic) {
								if(Mathf.Abs(Camera.main.fieldOfView - Mathf.Min(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize)) > 0.5f) {
									mDoubleClickScaleSize = Mathf.Min(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize);
								} else {
									mDoubleClickScaleSize = Mathf.Max(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize);
								}
							} else {
								if(Mathf.Abs(Camera.main.orthographicSize - Mathf.Min(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize)) > 0.5f) {
									mDoubleClickScaleSize = Mathf.Min(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize);
								} else {
									mDoubleClickScaleSize = Mathf.Max(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize);
								}
							}
						}
					} else {
						mLastMouseTime = Time.time;
					}
					mLastMousePos = Input.mousePosition;
					mXSpeed = 0f;
					mYSpeed = 0f;
				} else if(Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject()) {
					mDeltaPos = Input.mousePosition - mLastMousePos;
					mLastMousePos = Input.mousePosition;
					if(mDeltaPos != Vector3.zero) {
						mXSpeed = mDeltaPos.x * mSelectShowMode.mSpeed;
						mYSpeed = -mDeltaPos.y * mSelectShowMode.mSpeed;
					}
				}

				if(mXSpeed != 0f || mYSpeed != 0f) {
					if(mSelectShowMode.mCanRotate) {
						if (mShowModeType == ShowModeType.SMT_SPHERE_IN && mIsGravityOn) {
							//do nothing
						} else {
							mYRotate += mYSpeed;
							if(mYRotate > mSelectShowMode.mMaxY) {
								mYRotate = mSelectShowMode.mMaxY;
							}
							if(mYRotate < mSelectShowMode.mMinY) {
								mYRotate = mSelectShowMode.mMinY;
							}
							if(mShowModeType == ShowModeType.SMT_FISHEYE) {
								mXRotate += -mXSpeed;
								mSelectShowMode.transform.localRotation = mSelectShowMode.mOrgQuaternion;
								mSelectShowMode.transform.Rotate(Vector3.forward, mXRotate, Space.Self);
							} else {
								mXRotate += mIsCamDevDirDown ? -mXSpeed : mXSpeed;
								mSelectShowMode.transform.localRotation = mIsCamDevDirDown ? mSelectShowMode.mFlipOrgQuaternion : mSelectShowMode.mOrgQuaternion;
								mSelectShowMode.transform.Rotate(Vector3.up, mXRotate, Space.Self);
								mSelectShowMode.transform.Rotate(Vector3.right, mYRotate, Space.World);
							}
						}
					} else if(mSelectShowMode.mCanDrag) {
						Vector3 localPos = mSelectShowMode.transform.localPosition;
						localPos.x += mXSpeed;
						localPos.y += -mYSpeed;
						mSelectShowMode.transform.localPosition = localPos;
						FixPosition();
					}
					mXSpeed *= 0.9f;
					mYSpeed *= 0.9f;
					if(Mathf.Abs(mXSpeed) < 0.001f) {
						mXSpeed = 0f;
					}
					if(Mathf.Abs(mYSpeed) < 0.001f) {
						mYSpeed = 0f;
					}
				}
			}
		}
		if(mSelectShowMode != null && mSelectShowMode.mCanScale && Camera.main != null) {
			if(Application.isMobilePlatform) {
				//双指拖动缩放
				if(Input.touchCount == 2) {
					if(Input.GetTouch(1).phase == TouchPhase.Began) {
						mLastScale = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
					} else if(!EventSystem.current.IsPointerOverGameObject(0) && !EventSystem.current.IsPointerOverGameObject(1)) {
						float scale = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
						mDeltaScale = scale - mLastScale;
						mLastScale = scale;
						if(mDeltaScale != 0f) {
							if(!mSelectShowMode.mIsOrthographic) {
								Camera.main.fieldOfView -= mDeltaScale * 0.5f;
								mDoubleClickScaleSize = Camera.main.fieldOfView;
							} else {
								Camera.main.orthographicSize -= mDeltaScale * 0.5f;
								mDoubleClickScaleSize = Camera.main.orthographicSize;
							}
						}
					}
				}
			} else {
				//PC上鼠标滚轮缩放
				if(Input.GetAxis("Mouse ScrollWheel") != 0f) {
					if(!mSelectShowMode.mIsOrthographic) {
						Camera.main.fieldOfView -= Input.GetAxis("Mouse ScrollWheel") * 30;
						mDoubleClickScaleSize = Camera.main.fieldOfView;
					} else {
						Camera.main.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * 30;
						mDoubleClickScaleSize = Camera.main.orthographicSize;
					}
				}
			}
			if(mSelectShowMode.mCanDrag) {
				FixPosition();
			}
			if(!mSelectShowMode.mIsOrthographic) {
				Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, mDoubleClickScaleSize, 30 * Time.deltaTime);
				if(Camera.main.fieldOfView < Mathf.Min(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize)) {
					Camera.main.fieldOfView = Mathf.Min(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize);
					mDoubleClickScaleSize = Camera.main.fieldOfView;
				} else if(Camera.main.fieldOfView > Mathf.Max(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize)) {
					Camera.main.fieldOfView = Mathf.Max(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize);
					mDoubleClickScaleSize = Camera.main.fieldOfView;
				}
			} else {
				Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, mDoubleClickScaleSize, 30 * Time.deltaTime);
				if(Camera.main.orthographicSize < Mathf.Min(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize)) {
					Camera.main.orthographicSize = Mathf.Min(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize);
					mDoubleClickScaleSize = Camera.main.orthographicSize;
				} else if(Camera.main.orthographicSize > Mathf.Max(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize)) {
					Camera.main.orthographicSize = Mathf.Max(mSelectShowMode.mMinScaleSize, mSelectShowMode.mMaxScaleSize);
					mDoubleClickScaleSize = Camera.main.orthographicSize;
				}
			}
		}
	}

	void FixPosition() {
		Vector3 localPos = mSelectShowMode.transform.localPosition;
		float w = mNormalCamera.orthographicSize * mCameraPixelRect.width / mCameraPixelRect.height;
		float cw = StaticDefine.gViewOrthographicSize * mSelectShowMode.mAspectRatio;
		if(mShowModeType == ShowModeType.SMT_ONED) {
			cw *= 2f;
		} else if(mShowModeType == ShowModeType.SMT_TWOD) {
			cw *= 4f;
		}
		float diff = cw - w;
		if(diff > 0f) {
			if(mShowModeType == ShowModeType.SMT_ONED || mShowModeType == ShowModeType.SMT_TWOD) {
				if(localPos.x > diff) {
					localPos.x -= cw;
				}
				if(localPos.x < -diff) {
					localPos.x += cw;
				}
			} else {
				if(localPos.x > diff) {
					localPos.x = diff;
				} else if(localPos.x < -diff) {
					localPos.x = -diff;
				}
			}
		} else {
			localPos.x = 0f;
		}
		diff = StaticDefine.gViewOrthographicSize - mNormalCamera.orthographicSize;
		if(diff > 0f) {
			if(localPos.y > diff) {
				localPos.y = diff;
			} else if(localPos.y < -diff) {
				localPos.y = -diff;
			}
		} else {
			localPos.y = 0f;
		}
		mSelectShowMode.transform.localPosition = localPos;
	}

	public void SetFullScreenMode(bool isFullScreen) {
		if(isFullScreen) {
            mNormalCamera.rect = new Rect(0f, 0f, 1f, 1f);
            mNormalCamera.backgroundColor = Color.black;
		} else {
			mNormalCamera.rect = new Rect(0f, 0.5f, 1f, 0.43f);
			mNormalCamera.backgroundColor = Color.white;
		}
	}

	public void OnWindowsSizeChanged() {
		if(isActiveAndEnabled) {
			switch(mThreeDType) {
				case ThreeDType.TDT_PREVIEW :
					mNormalCamera.rect = new Rect(0f, 0.5f, 1f, 0.43f);
					mNormalCamera.backgroundColor = Color.black;
					break;
				case ThreeDType.TDT_SHOW_PHOTO :
					mNormalCamera.rect = new Rect(0f, 0f, 1f, 1f);
					mNormalCamera.backgroundColor = Color.black;
					break;
				case ThreeDType.TDT_SHOW_VIDEO :
					mNormalCamera.rect = new Rect(0f, 0f, 1f, 1f);
					mNormalCamera.backgroundColor = Color.black;
					break;
			}
		}
	}
	public void SetGravityAndCamDirToggle(Toggle gravity, Toggle camDir) {
		//camdir
		camDir.gameObject.SetActive(!(mShowModeType == ShowModeType.SMT_FISHEYE || mShowModeType == ShowModeType.SMT_NORMAL));
		//gravity
		gravity.gameObject.SetActive(mShowModeType == ShowModeType.SMT_SPHERE_IN);
		//cam dir toggle
		camDir.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
		camDir.isOn = mIsCamDevDirDown;
		camDir.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);

		//gravity toggle
		gravity.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
		gravity.isOn = mIsGravityOn;
		gravity.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
	}
	public void OnClickCamDevDirToggle(bool isOn) {
		SetCamDevDir(isOn);
	}
	void SetCamDevDir(bool isDown) {
		mIsCamDevDirDown = isDown;
		if(mShowModeType != ShowModeType.SMT_FISHEYE && mShowModeType != ShowModeType.SMT_NORMAL && mSelectShowMode != null) {
			mSelectShowMode.transform.localRotation = mIsCamDevDirDown ? mSelectShowMode.mFlipOrgQuaternion : mSelectShowMode.mOrgQuaternion;
			if(mShowModeType == ShowModeType.SMT_SPHERE_IN) {
				if(mSelectShowMode.mMinY < 0f && !mIsCamDevDirDown) {
					mSelectShowMode.mMinY += 180f;
					mSelectShowMode.mMaxY += 180f;
				} else if(mSelectShowMode.mMinY > 0f && mIsCamDevDirDown) {
					mSelectShowMode.mMinY -= 180f;
					mSelectShowMode.mMaxY -= 180f;
				}
				mXRotate = 0f;
				mYRotate = mIsCamDevDirDown ? mSelectShowMode.mMaxY : mSelectShowMode.mMinY;
				mSelectShowMode.transform.Rotate(Vector3.right, mYRotate, Space.World);
			}
		}
	}

	public void OnClickGravityToggle(bool isOn) {
		mIsGravityOn = isOn;
		OnShowModeTypeChange();
	}

	public IEnumerator SaveTexture(ThreeDType type, string name, string path, int width, float frameRate) {
		Debug.Log("SaveTexture type:" + type + " path:" + path);

		ThreeDView.mLastFileSavePath = path;

		if(mSelectShowMode != null) {

			bool isCancelProcess = false;
			float bitrateMbit = 10f;
			if(type == ThreeDType.TDT_SHOW_PHOTO) {
				UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("is_expansionint_tex"), 20);
			} else {
				UIController.GetInstance().mMidDialog.Show(string.Format(StringRes.GetStringByName("is_expansionint_video"), 0), null, () => {
                    isCancelProcess = true;
				});
			}
			yield return new WaitForFixedUpdate();

			RenderTexture rt = null;
			float ratio = 1f;
			if(mShowModeType == ShowModeType.SMT_CYLINDER_OUT) {
				ratio = 1.333f;
			} else if(mShowModeType == ShowModeType.SMT_SPHERE_OUT) {
				ratio = 1f;
			} else if(mSelectShowMode.mAspectRatio > 0f) {
				ratio = mSelectShowMode.mAspectRatio;
			}
			int height = (int)(width / ratio);
            if (type == ThreeDType.TDT_SHOW_VIDEO) {
				if(height % 2 == 1) {
					height -= 1;
				}
				bitrateMbit = bitrateMbit * (width * height * frameRate / 48470400f);
			}
			rt = RenderTexture.GetTemporary(width, height, 16, RenderTextureFormat.Default, RenderTextureReadWrite.Default);

			RenderTexture prevRT = RenderTexture.active;
			RenderTexture.active = rt;
			mNormalCamera.targetTexture = rt;
			float prevOrthographicSize = mNormalCamera.orthographicSize;
			mNormalCamera.orthographicSize = StaticDefine.gViewOrthographicSize;
			mNormalCamera.enabled = false;

			Texture2D frameTex = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
			string tmpMp4FilePath = path + "/" + name.ToLower().Replace(".mp4", "_") + ((int)mShowModeType)  + ".mp4";

			if(type == ThreeDType.TDT_SHOW_PHOTO) {
				RenderTexture.active = rt;
				mNormalCamera.Render();

				frameTex.ReadPixels(new Rect(0,0, frameTex.width, frameTex.height), 0,0);
				RenderTexture.active = prevRT;
			} else if(type == ThreeDType.TDT_SHOW_VIDEO) {
				if(File.Exists(tmpMp4FilePath)) {
					File.Delete(tmpMp4FilePath);
				}
				int frameCount = 0;
				UNJni.UnitySetCurrentRecordFrameNumber(0);
				int renderedCount = 0;
				int texIndex = -1;
				byte[][] frameBuffers = new byte[2][];
				int recordStartResult = 1;
				Thread recordThread = new Thread(() => {
					recordStartResult = UNJni.StartRecord(tmpMp4FilePath, width, height, (int)frameRate, (int)(bitrateMbit * 1024f * 1024f));
					while(true) {
						if((UIController.GetInstance().mShowPhotosView.mVideoView.IsEndOfRecord() && frameBuffers[0] == null && frameBuffers[1] == null) || isCancelProcess) {
							break;
						}
						Thread.Sleep(1);
						int index = -1;
						if(frameBuffers[0] != null && frameBuffers[1] != null) {
							index = texIndex != -1 ? 1 - texIndex : 0;
						} else if(frameBuffers[0] != null) {
							index = 0;
						} else if(frameBuffers[1] != null) {
							index = 1;
						}
						if(index != -1) {
							GCHandle handle = GCHandle.Alloc(frameBuffers[index], GCHandleType.Pinned);
							try {
								UNJni.RecordFrame(handle.AddrOfPinnedObject());
							} finally {
								handle.Free();
							}
							frameBuffers[index] = null;
						}
					}
					UNJni.StopRecord();
				});
				recordThread.Start();
				while(recordStartResult == 1) {
					yield return new WaitForSeconds(0.1f);
				}
				ShowPhotosView.mMediaPlayerCtrl.Play();
				int prevTFR = Application.targetFrameRate;
				Application.targetFrameRate = -1;
				while(true) {
					if(UIController.GetInstance().mShowPhotosView.mVideoView.IsEndOfRecord() || isCancelProcess) {
						break;
					}
					int playerFrameNumber = UNJni.UnityGetCurrentFrameNumber();
					if(frameCount >= playerFrameNumber || (frameBuffers[0] != null && frameBuffers[1] != null)) {
						yield return new WaitForFixedUpdate();
						continue;
					}
					try {
						RenderTexture.active = rt;
						mNormalCamera.Render();
						frameTex.ReadPixels(new Rect(0,0, frameTex.width, frameTex.height), 0,0);
						RenderTexture.active = prevRT;
						frameCount = playerFrameNumber;
						UNJni.UnitySetCurrentRecordFrameNumber(frameCount);

						UIController.GetInstance().mMidDialog.SetTitle(string.Format(StringRes.GetStringByName("is_expansionint_video"), renderedCount));

						if(renderedCount != 0) {
							if(frameBuffers[0] == null) {
								texIndex = 0; // the index first, so that the record thread never takes this newer slot before the older one
								frameBuffers[0] = frameTex.GetRawTextureData();
							} else if(frameBuffers[1] == null) {
								texIndex = 1;
								frameBuffers[1] = frameTex.GetRawTextureData();
							}
						}
					} catch(Exception e) {
						//fix bug:在Androi Moto5s中直接播放本地视频，转码最后一帧UNJni.UnityGetCurrentFrameNumber获取的帧数不正确导致调用RenderTexture.ReadPixels报错
						//这里不需要异常中断转码，只是视频最后一次转码某一帧报错，顶多不转最后一帧
						Debug.LogException(e);
					}
					renderedCount++;
				}
                while (recordThread.IsAlive) {
                    yield return new WaitForSeconds(0.1f);
                }
				Application.targetFrameRate = prevTFR;
				ShowPhotosView.mMediaPlayerCtrl.Pause();
				ShowPhotosView.mMediaPlayerCtrl.SetSeekBarValue(0f);
				UNJni.UnitySetCurrentRecordFrameNumber(-1);
			}

			mNormalCamera.enabled = true;
			mNormalCamera.orthographicSize = prevOrthographicSize;
			mNormalCamera.targetTexture = null;
			RenderTexture.ReleaseTemporary(rt);

			if(type == ThreeDType.TDT_SHOW_PHOTO) {
				byte[] bytes = frameTex.EncodeToJPG();

				UIController.GetInstance().mMidDialog.Show(StringRes.GetStringByName("is_saving_tex"), 20);

				yield return new WaitForFixedUpdate();
				if(ThreeDView.mLastFileSavePath != null) {
					ThreeDView.mLastFileSavePath = path + "/" + name.ToLower().Replace(".jpg", "_") + ((int)mShowModeType) + ".jpg";
				} else {
					ThreeDView.mLastFileSavePath = Application.persistentDataPath + "/" + name.ToLower().Replace(".jpg", "_") + ((int)mShowModeType) + ".jpg";
				}

				if(mShowModeType == ShowModeType.SMT_ONE_EYE_PANO) {
					//full pano info for google pan info
					if(InsertXMPInfoForJpeg(ThreeDView.mLastFileSavePath, width, height, bytes) < 0) {
						Destroy(frameTex);
						yield break;
					}
				} else {
					File.WriteAllBytes(ThreeDView.mLastFileSavePath, bytes);
				}
				if(!Application.isMobilePlatform) {
					Toast.getInstance().Show(StringRes.GetStringByName("saved") + ThreeDView.mLastFileSavePath);
				}
			} else {
				Toast.getInstance().Show(isCancelProcess ? "已取消转码" : "转码完成");

				#if UNITY_STANDALONE_WIN
				if (mShowModeType == ShowModeType.SMT_ONE_EYE_PANO) {
					if(File.Exists(tmpMp4FilePath)) {
						UIController.GetInstance().mMidDialog.Show("正在添加全景信息...", 30);
						yield return new WaitForEndOfFrame();
						System.Diagnostics.Process cmd = new System.Diagnostics.Process();
						try {
							cmd.StartInfo.WorkingDirectory = Application.dataPath + "/../spatialmedia/";
							cmd.StartInfo.FileName = cmd.StartInfo.WorkingDirectory + "pythonw.exe";
							cmd.StartInfo.Arguments = "\"" + cmd.StartInfo.WorkingDirectory + "spatialmedia\" -i \"" + tmpMp4FilePath + "\" \"" + tmpMp4FilePath.Replace(".mp4", "facebook.mp4") + "\"";
							Debug.Log(cmd.StartInfo.FileName + " " + cmd.StartInfo.Arguments);
							cmd.Start();
							cmd.WaitForExit();
							Debug.Log("spatialmedia exit code:" + cmd.ExitCode);
							if(cmd.ExitCode == 0) {
								File.Delete(tmpMp4FilePath);
							} else {
								Toast.getInstance().Show("添加全景信息失败!");
							}
						} finally {
							cmd.Dispose();
						}
					} else {
						Toast.getInstance().Show("添加全景信息，但没有找到视频文件!");
					}
				}
				#endif
			}

			Destroy(frameTex);
			UIController.GetInstance().mMidDialog.Close();
		}
	}
	void OnApplicationQuit() {
		UNJni.UnitySetCurrentRecordFrameNumber(-1);
	}

	//visit http://ns.adobe.com/xap/1.0/ for spec
	int InsertXMPInfoForJpeg(string filePath, int width, int height, byte[] bytes) {
		Debug.Log("InsertXMPInfoForJpeg width:" + width + " height:" + height);
		try {
			if(File.Exists(filePath)) {
				File.Delete(filePath);
			}
			using(FileStream os = File.OpenWrite(filePath)) {
				int xw = bytes[18];
				int yw = bytes[19];
				int headLength = 20 + xw * yw;
				os.Write(bytes, 0, headLength);

				string preXMlString = "http://ns.adobe.com/xap/1.0/\0<?xpacket begin='";
				string XMLString = "' id='W5M0MpCehiHzreSzNTczkc9d'?>\r\n";
				XMLString += "<x:xmpmeta xmlns:x='adobe:ns:meta/' x:xmptk='Image::ExifTool 10.20'>\r\n";//the key thing
				XMLString += "<rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#'>\r\n";
				XMLString += "\r\n";
				XMLString += "<rdf:Description rdf:about=''\r\n";
				XMLString += "xmlns:GPano='http://ns.google.com/photos/1.0/panorama/'>\r\n";
				XMLString += "<GPano:CroppedAreaImageHeightPixels>{0:D}</GPano:CroppedAreaImageHeightPixels>\r\n";
				XMLString += "<GPano:CroppedAreaImageWidthPixels>{1:D}</GPano:CroppedAreaImageWidthPixels>\r\n";
				XMLString += "<GPano:CroppedAreaLeftPixels>0</GPano:CroppedAreaLeftPixels>\r\n";
				XMLString += "<GPano:CroppedAreaTopPixels>0</GPano:CroppedAreaTopPixels>\r\n";
				XMLString += "<GPano:FullPanoHeightPixels>{2:D}</GPano:FullPanoHeightPixels>\r\n";
				XMLString += "<GPano:FullPanoWidthPixels>{3:D}</GPano:FullPanoWidthPixels>\r\n";
				XMLString += "<GPano:ProjectionType>equirectangular</GPano:ProjectionType>\r\n";
				XMLString += "<GPano:UsePanoramaViewer>True</GPano:UsePanoramaViewer>\r\n";
				XMLString += "</rdf:Description>\r\n";
				XMLString += "</rdf:RDF>\r\n";
				XMLString += "</x:xmpmeta>\r\n";
				XMLString += "<?xpacket end='w'?>";
				os.WriteByte(0xFF);
				os.WriteByte(0xE1);
				os.WriteByte(0x04);
				os.WriteByte(0x00);

				byte[] b = System.Text.Encoding.ASCII.GetBytes(preXMlString);
				os.Write(b, 0, b.Length);

				os.WriteByte(0xEF);
				os.WriteByte(0xBB);
				os.WriteByte(0xBF);

				b = System.Text.Encoding.ASCII.GetBytes(string.Format(XMLString, height, width, height, width));
				os.Write(b, 0, b.Length);

				os.Seek(headLength + 2 + 1024, SeekOrigin.Begin);
				os.Write(bytes, headLength, bytes.Length - headLength);
				os.Close();
				return 0;
			}
		} catch(Exception e) {
            UIController.GetInstance().mMidDialog.Show("保存失败，文件可能被占用!", () => {});
			Debug.LogException(e);
			return -1;
		}
	}
}
