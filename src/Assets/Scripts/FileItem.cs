/*
 * Renders one row of the file list. For the row's position it picks an X1File from the parent
 * fragment's video list, followed by its photo list, and fills the title, size, flags and status
 * text. It then chooses an image for the row. The media folder wins over the download folder when
 * deciding where a file already lives; otherwise the file's URL is used. Images come from a static
 * path-to-texture cache shared by every row. SetPosition re-runs Refresh with the last parent and
 * download flag, so recycled rows redraw themselves.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

public class FileItem : ListItem 
{
    private X1File mData;
    private FileFragmentBase mParent;

    public Text mTitle;
    public Text mDesc;
    public RawImage mImage;
    public GameObject mVideoTag;
    public GameObject mDownloadImage;
    public Toggle mSelectToggle;
    private bool mIsDownload;

    /// <summary>
    /// Shared by all rows, so recycled rows reuse loaded textures. It is keyed by full file path,
    /// and entries are destroyed only when GetTextureFormName evicts them.
    /// </summary>
    private static Dictionary<string, Texture2D> mNameToTexture = new Dictionary<string, Texture2D>();
    
    public override void SetPosition(int pos) {
        base.SetPosition(pos);
        // Skipped until Refresh has run once, because mParent is only assigned there.
        if (mParent) {
            Refresh(mParent, mIsDownload);
        }
    }

    public override void Refresh(ListAdapter parent, bool isDownload) {
        mParent = parent as FileFragmentBase;
        mIsDownload = isDownload;
        mData = null;
        // Videos come first, then photos. With 3 videos and 2 photos, position 4 maps to
        // photoFiles[1]. Position 5 or a negative position leaves mData null, and then the row's
        // widgets are not touched.
        if (mPosition >= 0) {
            if (mPosition < mParent.videoFiles.Count) {
                mData = mParent.videoFiles[mPosition];
            }
            else if (mPosition < (mParent.videoFiles.Count + mParent.photoFiles.Count)) {
                mData = mParent.photoFiles[mPosition - mParent.videoFiles.Count];
            }
        }

        if (mData != null) {
            mTitle.text = mData.getName();
            mDesc.text = CCGlobal.getFileSizeInByte2M(mData.getSize());
            // Any type other than photo shows the video tag.
            mVideoTag.SetActive(mData.getType() != X1File.TYPE_PHOTO);
            mSelectToggle.gameObject.SetActive(mParent.isEditMode);
            if (mParent.isEditMode) {
                mSelectToggle.isOn = mData.getEditing();
            }
            mDownloadImage.SetActive(mIsDownload && mData.getDownLoad());

            int has_downloaded = X1File.STATE_IN_INIT;
            string imgPath = string.Empty;
            string photoName = CCGlobal.MEDIA_DIR + Path.DirectorySeparatorChar + mData.getName();
            string photoTempName = CCGlobal.DOWNLOAD_DIR + Path.DirectorySeparatorChar + mData.getName();
            // The media folder is checked second, so it overrides the download folder when the
            // file exists in both.
            if (File.Exists(photoTempName)) {
                has_downloaded = X1File.STATE_IN_DOWNLOAD_DIR;
            }
            if (File.Exists(photoName)) {
                has_downloaded = X1File.STATE_IN_MEDIA_DIR;
            }
            if (has_downloaded == X1File.STATE_IN_MEDIA_DIR) {
                mDesc.text = mDesc.text + StringRes.GetStringByName("file_has_downloaded"); 
                imgPath = photoName;
                // A file being downloaded under this name also gets the progress percentage
                // appended; dlProgress 0.42 shows as 42.
                if (mData.getName() == FileDevFragment.dlName) {
                    mDesc.text += string.Format(StringRes.GetStringByName("file_downloading_in_progress"), (int)(FileDevFragment.dlProgress * 100.0f));
                }
            } 
            else if (has_downloaded == X1File.STATE_IN_INIT) {
                if (mData.getName() == FileDevFragment.dlName) {
                    mDesc.text += string.Format(StringRes.GetStringByName("file_downloading_in_progress"), (int)(FileDevFragment.dlProgress * 100.0f));
                }
                // Nothing is on disk, so imgPath holds the URL. The File.Exists checks below fail
                // for a URL, which leaves a photo on the default icon.
                imgPath = mData.getUrl();
            } 
            else if (has_downloaded == X1File.STATE_IN_DOWNLOAD_DIR) {
                mDesc.text = mDesc.text + StringRes.GetStringByName("file_has_cached"); 
                imgPath = photoTempName;
            }

            // Cleared first so a recycled row does not keep the previous file's image.
            mImage.texture = null;
            if (!string.IsNullOrEmpty(imgPath) && mData.getType() == X1File.TYPE_PHOTO) {
                if (File.Exists(imgPath))
                {
                    // Main Image
                    mImage.texture = GetTextureFormName(imgPath);
                }
            }

            //Video thumb image
            if (!string.IsNullOrEmpty(imgPath) && mData.getType() == X1File.TYPE_VIDEO) {
                // Videos ignore the chosen path and load the local thumbnail instead; imgPath only
                // gates this branch.
                imgPath = mData.getThumbLocal();
                if (File.Exists(imgPath)) {
                    mImage.texture = GetTextureFormName(imgPath);
                }
            }
            
            // Falls back to the gallery's default icon when nothing was loaded above.
            if (mImage.texture == null) {
                mImage.texture = UIController.GetInstance().mMainView.mGalleryView.default_icon;
            }
        }
    }

    /// <summary>
    /// Returns the cached texture for the path or loads it from disk. Files containing .bmp in
    /// their name are decoded from a 54-byte header plus pixel data through
    /// ThumbDownloader.BmpToRGB24. Other files go through Texture2D.LoadImage. Missing files and
    /// BMPs shorter than the header return the default icon, which is not cached.
    /// </summary>
    private Texture2D GetTextureFormName(string name) {
        Texture2D texture;
        if (mNameToTexture.TryGetValue(name, out texture)) {
            return texture;
        }

        if (!File.Exists(name)) {
            return UIController.GetInstance().mMainView.mGalleryView.default_icon;
        }

        // Once the cache holds more than 50 entries, the first entry the enumerator yields is
        // destroyed and removed before a new texture is loaded.
        if (mNameToTexture.Count > 50) {
            var enumerator = mNameToTexture.GetEnumerator();
            enumerator.MoveNext();
            var oldest = enumerator.Current;
            Destroy(oldest.Value);
            mNameToTexture.Remove(oldest.Key);
        }

        if (name.ToLower().Contains(".bmp")) {
            using (FileStream fileStream = File.OpenRead(name)) {
            if (fileStream.Length < 54) {
                return UIController.GetInstance().mMainView.mGalleryView.default_icon;
            }

                byte[] header = new byte[54];
                byte[] data = new byte[fileStream.Length - 54];
                fileStream.Read(header, 0, 54);
                fileStream.Read(data, 0, data.Length);
                // Width and height are read from the standard BMP header offsets 18 and 22, and
                // they size the RGB24 texture.
                int width = System.BitConverter.ToInt32(header, 18);
                int height = System.BitConverter.ToInt32(header, 22);
                texture = new Texture2D(width, height, TextureFormat.RGB24, false);
                try {
                    texture.LoadRawTextureData(ThumbDownloader.BmpToRGB24(header, data));
                } catch (System.Exception e) {
                    Debug.Log(e.ToString());
                }

                texture.Apply();
            }
        }
        else {
            // The 2x2 size is only initial; LoadImage resizes the texture to the decoded image.
            texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(name));
        }

        if (texture) {
            mNameToTexture.Add(name, texture);
        }

        return texture;
    }

    /// <summary>
    /// Forwards the click to the parent fragment only for rows bound to a file.
    /// </summary>
    public void OnClickItem() {
        if (mData != null) {
            mParent.onChildClickOpt(mData);
        }
    }
}
