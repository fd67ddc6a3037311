// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient, run in the background; a
// coroutine that yields the WWW waits until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] data, string file, string type)> m_Files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add((fieldName, contents, fileName, mimeType ?? "application/octet-stream"));
        }

        internal HttpContent ToContent()
        {
            if (m_Files.Count == 0) return new FormUrlEncodedContent(m_Fields);
            var content = new MultipartFormDataContent();
            foreach (var f in m_Fields) content.Add(new StringContent(f.Value), f.Key);
            foreach (var f in m_Files)
            {
                var part = new ByteArrayContent(f.data ?? new byte[0]);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.type);
                content.Add(part, f.field, f.file ?? "file.dat");
            }
            return content;
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Texture2D m_Texture;

        readonly string m_Url;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            HttpContent content = form?.ToContent();
            Task.Run(() => Fetch(content));
        }

        async Task Fetch(HttpContent content)
        {
            string error = null;
            byte[] bytes = new byte[0];
            try
            {
                var uri = new Uri(m_Url);
                if (uri.IsFile)
                    bytes = await File.ReadAllBytesAsync(uri.LocalPath, m_Cancel.Token);
                else
                {
                    using var request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, uri) { Content = content };
                    using var response = await s_Client.SendAsync(request, m_Cancel.Token);
                    bytes = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException s)
            {
                var uri = new Uri(m_Url);
                error = s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.NoData || s.SocketErrorCode == SocketError.TryAgain
                    ? "Could not resolve host: " + uri.Host
                    : "Failed to connect to " + uri.Host + " port " + uri.Port + ": " + s.Message;
            }
            catch (OperationCanceledException) { error = m_Cancel.IsCancellationRequested ? "Request aborted" : "Request timeout"; }
            catch (Exception e) { error = e.Message; }
            m_Bytes = bytes;
            m_Error = error;
            m_Done = true;
        }

        public bool isDone { get { return m_Done; } }
        public override bool keepWaiting { get { return !m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }

        public Texture2D texture
        {
            get
            {
                // Unity's WWW makes a new Texture2D on each read of texture. This stub makes one
                // on the first read and caches it, so a texture first read before the download is
                // done stays unfilled on later reads.
                if (m_Texture == null) { m_Texture = new Texture2D(2, 2); LoadImageIntoTexture(m_Texture); }
                return m_Texture;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { if (m_Done) tex.Load(m_Bytes); }

        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }
    }
}
