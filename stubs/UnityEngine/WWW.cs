// Stand-in for Unity's engine (part of stubs/): WWW (really fetches http:// and file:// URLs) and the UnityEngine.Networking namespace.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        volatile float m_Progress;
        byte[] m_Bytes = Array.Empty<byte>();
        string m_Error;

        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    // "file:" followed by any number of slashes, then an absolute path.
                    string rest = url.Substring(5).TrimStart('/');
                    string path = rest.Length > 1 && rest[1] == ':' ? rest : "/" + rest;
                    if (!File.Exists(path)) { m_Error = "Couldn't open file " + path; return; }
                    m_Bytes = await File.ReadAllBytesAsync(path, m_Cancel.Token);
                    return;
                }
                using var resp = await s_Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token);
                long? length = resp.Content.Headers.ContentLength;
                using var stream = await resp.Content.ReadAsStreamAsync(m_Cancel.Token);
                var ms = new MemoryStream();
                var buf = new byte[81920];
                int n;
                while ((n = await stream.ReadAsync(buf, 0, buf.Length, m_Cancel.Token)) > 0)
                {
                    ms.Write(buf, 0, n);
                    if (length > 0) m_Progress = Math.Min(0.99f, (float)ms.Length / length.Value);
                }
                m_Bytes = ms.ToArray();
                if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (OperationCanceledException) { m_Error = "Aborted"; }
            catch (Exception e) { m_Error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message; }
            finally { m_Progress = 1f; m_Done = true; }
        }

        public bool isDone => m_Done;
        public float progress => m_Progress;
        public override bool keepWaiting => !m_Done;
        public string error => m_Done ? m_Error : null;
        /// <summary>
        /// Reading before the download ends returns empty here without waiting or logging; Unity's
        /// WWW logs an error there, and for file URLs blocks until the read has finished.
        /// </summary>
        public byte[] bytes => m_Done ? m_Bytes : Array.Empty<byte>();
        public string text => m_Done ? System.Text.Encoding.UTF8.GetString(m_Bytes) : "";
        public int bytesDownloaded => bytes.Length;

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                LoadImageIntoTexture(t);
                return t;
            }
        }
        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (!m_Done) { Debug.LogError("WWW is not finished downloading yet"); return; }
            if (!texture.LoadImage(m_Bytes)) Debug.LogError("WWW: the downloaded data is not an image: " + url);
        }

        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }
    }
}

namespace UnityEngine.Networking
{
    // Namespace kept for the scripts' `using UnityEngine.Networking;` (they use no type from it).
    internal static class NamespaceAnchor { }
}
