// Plain stand-in for the Unity engine (network): WWW (local paths read at once, http(s)
// fetched in the background), WWWForm and Ping.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, byte[]>> m_files = new List<KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddBinaryData(string fieldName, byte[] contents) => m_files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));

        internal HttpContent Content()
        {
            if (m_files.Count == 0) return new FormUrlEncodedContent(m_fields);
            var body = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in m_fields) body.Add(new StringContent(f.Value ?? ""), f.Key);
            foreach (KeyValuePair<string, byte[]> f in m_files)
            {
                var part = new ByteArrayContent(f.Value ?? new byte[0]);
                part.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                body.Add(part, f.Key, "file.dat");
            }
            return body;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient();
        readonly Task<KeyValuePair<byte[], string>> m_task;
        byte[] m_bytes;
        string m_error;
        bool m_done;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
            {
                m_task = Fetch(url, form);
                return;
            }
            // The file is read here in full, so isDone is true at once, where Unity loads even
            // local files in the background.
            try { m_bytes = File.ReadAllBytes(url != null && url.StartsWith("file://") ? new Uri(url).LocalPath : url); }
            catch (Exception e) { m_error = "Couldn't open file " + url + ": " + e.Message; }
            m_done = true;
        }

        static async Task<KeyValuePair<byte[], string>> Fetch(string url, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage r = form == null ? await s_http.GetAsync(url) : await s_http.PostAsync(url, form.Content()))
                {
                    byte[] body = await r.Content.ReadAsByteArrayAsync();
                    return new KeyValuePair<byte[], string>(body, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
                }
            }
            catch (Exception e) { return new KeyValuePair<byte[], string>(null, e.Message); }
        }

        public string url { get; }
        public bool isDone
        {
            get
            {
                if (!m_done && m_task.IsCompleted) { m_bytes = m_task.Result.Key; m_error = m_task.Result.Value; m_done = true; }
                return m_done;
            }
        }
        public override bool keepWaiting => !isDone;
        public string error => isDone ? m_error : null;
        public byte[] bytes => isDone && m_bytes != null ? m_bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public void Dispose() { }
    }

    // Reports a small round-trip time shortly after it is made; the address is kept as given.
    public sealed class Ping
    {
        const float Delay = 0.02f;
        readonly float m_start;
        public Ping(string address) { ip = address; m_start = Time.realtimeSinceStartup; }
        public string ip { get; }
        public bool isDone => Time.realtimeSinceStartup - m_start >= Delay;
        /// <summary>
        /// Always 20 once done; nothing is sent to the address.
        /// </summary>
        public int time => isDone ? (int)(Delay * 1000f) : -1;
    }
}
