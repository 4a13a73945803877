// Stand-in for UnityEngine.WWW: a real GET of an http(s) or file address on a background task, with
// progress, isDone, error (null on success) and the bytes received.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly object gate = new object();
        long received, length = -1;
        bool done;
        string _error;
        byte[] _bytes = new byte[0];

        public WWW(string url)
        {
            Task.Run(() => Fetch(url));
        }

        async Task Fetch(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    Finish(File.ReadAllBytes(uri.LocalPath), null);
                    return;
                }
                using (HttpResponseMessage response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Finish(new byte[0], (int)response.StatusCode + " " + response.ReasonPhrase);
                        return;
                    }
                    lock (gate) length = response.Content.Headers.ContentLength ?? -1;
                    var memory = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        var buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            memory.Write(buffer, 0, read);
                            lock (gate) received += read;
                        }
                    }
                    Finish(memory.ToArray(), null);
                }
            }
            catch (Exception e)
            {
                Finish(new byte[0], e.Message);
            }
        }

        void Finish(byte[] data, string failure)
        {
            lock (gate)
            {
                _bytes = data;
                _error = failure;
                done = true;
            }
        }

        public bool isDone { get { lock (gate) return done; } }
        public string error { get { lock (gate) return _error; } }
        public byte[] bytes { get { lock (gate) return _bytes; } }

        public float progress
        {
            get
            {
                lock (gate)
                {
                    if (done) return 1;
                    return length > 0 ? Mathf.Clamp01((float)received / length) * 0.99f : 0;
                }
            }
        }

        public override bool keepWaiting { get { return !isDone; } }
    }
}
