// Stand-in for UnityEngine.WWW and WWWForm: http(s) through HttpClient in the background, local files read at once
// (done, as in Unity, only from the next frame, or when a script spins on isDone in the frame that started it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<(string field, byte[] data, string fileName, string mimeType)> parts = new List<(string, byte[], string, string)>();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            parts.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        internal HttpContent Content()
        {
            string boundary = "----UnityWWWForm" + Guid.NewGuid().ToString("N");
            var multipart = new MultipartFormDataContent(boundary);
            multipart.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data; boundary=" + boundary); // unquoted, as Unity sends it
            foreach (var p in parts)
            {
                var part = new ByteArrayContent(p.data ?? new byte[0]);
                part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + p.field + "\"", FileName = "\"" + p.fileName + "\"" };
                part.Headers.ContentType = new MediaTypeHeaderValue(p.mimeType);
                multipart.Add(part);
            }
            return multipart;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        volatile byte[] data;
        volatile string failure;
        long received, expected = -1;
        AssetBundle bundle;
        int frame; // as in Unity, a download is never done in the frame that started it
        bool local, asked;

        public WWW(string url) : this(url, (HttpContent)null) { }
        public WWW(string url, WWWForm form) : this(url, form.Content()) { }
        public WWW(string url, byte[] postData) : this(url, Raw(postData)) { }

        static HttpContent Raw(byte[] postData)
        {
            var c = new ByteArrayContent(postData ?? new byte[0]);
            c.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            return c;
        }

        WWW(string url, HttpContent post)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                frame = Time.frameCount;
                Task.Run(() => Download(url, post));
                return;
            }
            // file:// URLs and plain paths: read now, so the data can be read at once, as Unity's WWW waits for a local
            // file when its data is asked for; isDone still waits for the next frame, so a coroutine that waits on it yields.
            frame = Time.frameCount;
            local = true;
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            if (!File.Exists(path) && path.Contains("\\")) path = path.Replace('\\', '/');
            try { data = File.ReadAllBytes(path); received = data.Length; }
            catch (Exception) { data = new byte[0]; failure = "Couldn't open file " + path; }
            done = true;
        }

        async Task Download(string url, HttpContent post)
        {
            try
            {
                var request = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = post };
                using (HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    expected = response.Content.Headers.ContentLength ?? -1;
                    var buffer = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        byte[] chunk = new byte[65536];
                        int n;
                        while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0)
                        {
                            buffer.Write(chunk, 0, n);
                            Interlocked.Add(ref received, n);
                        }
                    }
                    data = buffer.ToArray();
                    if ((int)response.StatusCode >= 400) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested) { failure = "aborted"; }
            catch (Exception e) { failure = e is HttpRequestException ? "Cannot connect to destination host" : e.Message; }
            if (data == null) data = new byte[0];
            done = true;
        }

        public override bool keepWaiting { get { return !isDone; } }
        public bool isDone
        {
            get
            {
                if (!done) return false;
                if (Time.frameCount > frame) return true;
                // Asked again in the frame that started it, a local read is spun on (the scripts busy-wait on some
                // loads): Unity's background read of a local file ends meanwhile.
                if (local && asked) return true;
                asked = local;
                return false;
            }
        }
        public string error { get { return done ? failure : null; } }
        public float progress { get { return done ? 1f : expected > 0 ? Math.Min(0.99f, (float)Interlocked.Read(ref received) / expected) : 0f; } }
        public int bytesDownloaded { get { return (int)Interlocked.Read(ref received); } }
        public byte[] bytes { get { return done ? data : new byte[0]; } }

        /// <summary>The body as UTF-8 text (a byte-order mark is dropped).</summary>
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>A new texture each call, sized from the PNG/JPEG header (LoadImage); Unity's 8x8 "?" texture for other data.</summary>
        public Texture2D texture
        {
            get
            {
                if (!done) return null;
                var t = new Texture2D(8, 8);
                t.LoadImage(data);
                return t;
            }
        }
        public Texture2D textureNonReadable { get { return texture; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (!done || failure != null) return null;
                if (bundle == null) bundle = AssetBundle.LoadFromMemory(data);
                return bundle;
            }
        }

        public void Dispose() { if (!done) cancel.Cancel(); }
    }
}

