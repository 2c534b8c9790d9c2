// Stand-in for the Unity engine: WWWForm and WWW, a real HTTP POST run on a background thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Fields sent as application/x-www-form-urlencoded (UTF-8).</summary>
    public class WWWForm
    {
        private readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// <summary>A new dictionary on every read, as in Unity.</summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
    }

    /// <summary>
    /// The request starts in the constructor; yield it from a coroutine to wait for it. When done,
    /// either error is set (a failed request, or an answer other than 2xx, as "404 Not Found") or
    /// bytes/text hold the answer.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        private readonly object gate = new object();
        private bool done;
        private string err;
        private byte[] body = new byte[0];

        private readonly int startFrame = PlayerLoop.frameCount;

        public WWW(string url, WWWForm form)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                Finish(null, "Invalid URL: " + url);
                return;
            }
            byte[] data = form != null ? form.data : new byte[0];
            Dictionary<string, string> headers = form != null ? form.headers : new Dictionary<string, string>();
            Thread thread = new Thread(() => Send(uri, data, headers)) { IsBackground = true, Name = "WWW " + url };
            thread.Start();
        }

        public bool isDone { get { lock (gate) return done; } }

        /// <summary>Null until done, and after a request that succeeded.</summary>
        public string error { get { lock (gate) return err; } }

        public byte[] bytes { get { lock (gate) return body; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>As in Unity, a request never completes in the frame that made it.</summary>
        public override bool keepWaiting { get { return !isDone || PlayerLoop.frameCount == startFrame; } }

        private void Send(Uri uri, byte[] data, Dictionary<string, string> headers)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.Proxy = null;                      // talk to the host named, as a phone would
                request.ServicePoint.Expect100Continue = false;
                request.Timeout = 30000;
                request.ReadWriteTimeout = 30000;
                string contentType;
                request.ContentType = headers.TryGetValue("Content-Type", out contentType) ? contentType : "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    Answer(response);
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                if (response != null)
                    using (response) Answer(response);
                else
                    Finish(null, e.Message);
            }
            catch (Exception e)
            {
                Finish(null, e.Message);
            }
        }

        private void Answer(HttpWebResponse response)
        {
            byte[] answer;
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                answer = copy.ToArray();
            }
            int code = (int)response.StatusCode;
            Finish(answer, code >= 200 && code < 300 ? null : code + " " + response.StatusDescription);
        }

        private void Finish(byte[] answer, string failure)
        {
            lock (gate)
            {
                body = answer ?? new byte[0];
                err = failure;
                done = true;
            }
        }
    }
}
