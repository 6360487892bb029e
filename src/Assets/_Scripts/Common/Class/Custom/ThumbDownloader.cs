/*
 * Hands out thumbnail textures by URL from a shared cache, and queues each miss for a coroutine
 * that fetches the images one at a time. GetTextureFormName returns a cached texture, or queues
 * the URL and returns the gallery's default icon, so a caller sees the real image only when it
 * asks again after the fetch. The StartDownload coroutine, started in Awake, takes URLs from the
 * front of the queue. It decodes each response into a Texture2D, shrinks large images to a smaller
 * mip level and adds the result to the cache. The cache and queue are static, so every instance
 * shares them, and an insert that takes the cache past 50 entries evicts one other entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public class ThumbDownloader : MonoBehaviour {

	private  static ThumbDownloader mInstance;  
	/// <summary>
	/// Texture cache keyed by the requested URL; the key is the exact URL string, so two spellings
	/// of one address are cached separately.
	/// </summary>
	private  static Dictionary<string, Texture2D> mNameToTexture = new Dictionary<string, Texture2D> ();
	/// <summary>
	/// FIFO of URLs waiting to be fetched; entries are taken from index 0.
	/// </summary>
	private  static List<string> mDownloadList = new List<string> ();

	public  struct Downloader
	{
		public byte[] bytes;
		public string url;
	};


	private  static List<Downloader> mDownloader = new List<Downloader>();

	private static Thread mDownloadThread = new Thread (() => {
		while(true)
		{
			if(mDownloader.Count>0)
			{
     		   Downloader dl = mDownloader[0];
				mDownloader.RemoveAt(0);
                byte[] bytes = dl.bytes;
                Texture2D tex = null;
                //判断是否为真正的bmp
                if (bytes.Length > 54 && bytes[0] == 66 && bytes[1] == 77)
                {
                    byte[] bytesContent = new byte[bytes.Length - 54];
                    Array.Copy(bytes, 54, bytesContent, 0, bytesContent.Length);

                    int width = BitConverter.ToInt32(bytes, 18);
                    int height = BitConverter.ToInt32(bytes, 22);

                    tex = new Texture2D(width, height, TextureFormat.RGB24, false);
                    tex.LoadRawTextureData(bytesContent);
                    Color32[] colors = tex.GetPixels32();
                    tex.Resize(width, height, TextureFormat.RGB24, true);
                    tex.SetPixels32(colors);
                    tex.Apply(true);
                }
                else
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                }
				if(tex!=null)
				{
					int mipmapIndex=tex.mipmapCount-7;
					if(mipmapIndex>0)
					{
						int width=Mathf.Max(1,tex.width>>mipmapIndex);
						int height=Mathf.Max(1,tex.height>>mipmapIndex);
						Texture2D retTex=new Texture2D(width,height,TextureFormat.RGB24,false);
						retTex.SetPixels32(tex.GetPixels32(mipmapIndex));
						retTex.Apply(false,true);
						UnityEngine.Object.Destroy(tex);
						tex=retTex;
					}
					mNameToTexture.Add(dl.url,tex);
					if(mNameToTexture.Count>50)
					{
						foreach(KeyValuePair<string,Texture2D> pair in mNameToTexture)
						{
							if(pair.Key==dl.url)
								continue;
							UnityEngine.Object.Destroy(pair.Value);
							mNameToTexture.Remove(pair.Key);
							break;
						}
					}
				}
				
				//更新数据
				UIController.GetInstance().mMainView.mGalleryView.one.SendMessage("refreshList");
				UIController.GetInstance().mMainView.mGalleryView.two.SendMessage("refreshList");
				
			}
			if(mDownloader.Count==0)
				Thread.Sleep(50);
		}
	});

	public static ThumbDownloader getInstance()
	{
		return mInstance;
	}

	/// <summary>
	/// Sets the static instance and starts the fetch loop on this component. The loop runs only
	/// while this object is alive and active, but the queue and cache it uses outlive it.
	/// </summary>
	void Awake() 
	{
		mInstance = this;
		StartCoroutine (StartDownload ());
	}
	
	/// <summary>
	/// On a cache miss the URL is queued at most once, and the placeholder icon is returned at
	/// once; the texture for that URL appears only on a later call after the fetch completes.
	/// </summary>
	public Texture2D GetTextureFormName(string url)
	{
		Texture2D tex;
		if(mNameToTexture.TryGetValue(url,out tex))
		{
			return tex;
		}
		if(File.Exists(url))
		{
			
		}
		if(!mDownloadList.Contains(url))
			mDownloadList.Add(url);
		return UIController.GetInstance().mMainView.mGalleryView.default_icon;
	}

	// A 24-bit BMP's rows are BGR, padded to four bytes, and begin at the header's pixel offset (content starts at byte 54)
	public static byte[] BmpToRGB24(byte[] header, byte[] content)
	{
		// Byte 10 of the header holds the pixel-data offset from the file start; subtracting 54
		// makes it relative to content, which begins at byte 54.
		int offset = BitConverter.ToInt32(header, 10) - 54;
		int width = BitConverter.ToInt32(header, 18);
		int height = BitConverter.ToInt32(header, 22);
		// Rows are padded to a multiple of four bytes, e.g. width 5 gives 15 bytes of BGR, rounded
		// up to a stride of 16.
		int stride = (width * 3 + 3) & ~3;
		// The output is tightly packed RGB24 with no row padding, width*height*3 bytes, the exact
		// size LoadRawTextureData expects for an RGB24 texture without mips.
		byte[] rgb = new byte[width * height * 3];
		for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++)
				for (int c = 0; c < 3; c++)
					rgb[(y * width + x) * 3 + c] = content[offset + y * stride + x * 3 + 2 - c];
		return rgb;
	}

	 private static IEnumerator StartDownload()
	{
		while(true)
		{
			if(mDownloadList.Count>0)
			{
				string url=mDownloadList[0];
				mDownloadList.RemoveAt(0);
				if(mNameToTexture.ContainsKey(url)) // queued again while it was downloading
					continue;
				// The using block disposes the WWW once this iteration finishes, including after
				// the yield that waits for the transfer.
				using (WWW www = new WWW (url))
                {
    				yield return www;
    				// A failed fetch is only logged; the URL has already left the queue and is not
    				// cached, so the next GetTextureFormName call for it queues it again.
    				if(string.IsNullOrEmpty(www.error))
    				{
                        byte[] bytes = www.bytes;
                        Texture2D tex=null;
                        //判断是否为真正的bmp
                        if(bytes.Length > 54 && bytes[0] == 66 && bytes[1] == 77)
                        {
                            byte[] bytesContent = new byte[bytes.Length - 54];
                            Array.Copy(bytes, 54, bytesContent, 0, bytesContent.Length);

                            // The info header's width and height sit at bytes 18 and 22;
                            // BitConverter reads them in the machine's byte order.
                            int width = BitConverter.ToInt32(bytes, 18);
                            int height = BitConverter.ToInt32(bytes, 22);

                            tex = new Texture2D(width, height, TextureFormat.RGB24, false);
                            tex.LoadRawTextureData(BmpToRGB24(bytes, bytesContent));
                            // Resize reallocates the texture with a mip chain, so the pixels are
                            // saved first and written back. Apply(true) then builds the mip levels
                            // that the shrink step below reads.
                            Color32[] colors=tex.GetPixels32();
                            tex.Resize(width, height,TextureFormat.RGB24,true);
                            tex.SetPixels32(colors);
                            tex.Apply(true);
                        }
                        else
                        {
                            // Non-BMP data goes to LoadImage, which replaces the 2x2 placeholder
                            // size with the decoded image's own size.
                            tex = new Texture2D(2, 2);
                            tex.LoadImage(bytes);
                        }
                       
                        if (tex != null)
                        {
                            // Keeps seven mip levels' worth of size. For example, 1280x720 has 11
                            // levels, giving index 4 and a 80x45 copy. An image whose largest side
                            // is under 128 has at most 7 levels and is kept as is.
                            int mipmapIndex = tex.mipmapCount - 7;
                            if ( mipmapIndex>0)
                            {
                                // Mathf.Max stops a narrow side from reaching 0, e.g. a height of
                                // 8 shifted right by 4 would otherwise give 0.
                                int width = Mathf.Max(1, tex.width >> mipmapIndex);
                                int height = Mathf.Max(1, tex.height >> mipmapIndex);
                                Texture2D retTex = new Texture2D(width, height, TextureFormat.RGB24, false);
                                retTex.SetPixels32(tex.GetPixels32(mipmapIndex));
                                // Uploads without mipmaps and drops the CPU-side pixel copy, so
                                // the cached thumbnail is no longer readable from script.
                                retTex.Apply(false, true);
                                // The full-size source is destroyed so that only the reduced copy
                                // stays in memory.
                                UnityEngine.Object.Destroy(tex);
                                tex = retTex;
                            }
                            // Add throws on an existing key; the ContainsKey check at the top of
                            // the loop keeps a URL queued twice from reaching this line a second
                            // time.
                            mNameToTexture.Add(url, tex);
                            // Removes the first entry the enumeration yields other than the one
                            // just added. Dictionary order is not guaranteed to be insertion
                            // order, so this is not strictly the oldest. The break right after
                            // Remove keeps the modified dictionary from being enumerated further.
                            if (mNameToTexture.Count > 50)
                            {
                                foreach (KeyValuePair<string, Texture2D> pair in mNameToTexture)
                                {
                                    if (pair.Key == url)
                                        continue;
                                    UnityEngine.Object.Destroy(pair.Value);
                                    mNameToTexture.Remove(pair.Key);
                                    break;
                                }
                            }
                        }                  
					}
    				else
    					Debug.LogError("Download error : " + www.error);
                }
			}
			// Waits 0.05 s only when the queue is empty; with URLs pending, the loop goes straight
			// on to the next one.
			if(mDownloadList.Count==0)
				yield return new WaitForSeconds(0.05f);
		}
	}
}
