// Stand-in for Unity's WWW (engine not available here): a real HTTP GET on a background thread. HostMap (filled
// from env WWW_HOSTS = "host=127.0.0.1:PORT;...") points host names at this machine, the request keeping its Host
// header; any other host except a loopback address fails at once, so no request leaves this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public static Dictionary<string, string> HostMap = ParseHosts(Environment.GetEnvironmentVariable("WWW_HOSTS"));

        readonly string m_url;
        volatile bool m_isDone;
        string m_text = "";
        string m_error;
        /// <summary>
        /// Filled from the reply but never exposed, since this stub has no bytes property; Unity's
        /// WWW offers one.
        /// </summary>
        byte[] m_bytes = new byte[0];
        HttpWebRequest m_request;
        Thread m_thread;

        /// <summary>
        /// Only the GET form exists here; Unity's WWW also takes a WWWForm or post data and then
        /// sends a POST.
        /// </summary>
        public WWW(string url)
        {
            m_url = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                Finish("malformed URL");
                return;
            }
            string target;
            if (!HostMap.TryGetValue(uri.Host, out target))
            {
                if (!IsLoopback(uri.Host))
                {
                    Finish("could not resolve host: " + uri.Host);
                    return;
                }
                target = uri.Authority;
            }
            try
            {
                m_request = (HttpWebRequest)WebRequest.Create("http://" + target + uri.PathAndQuery);
                m_request.Host = uri.Authority;
                m_request.Proxy = null;
                m_request.AllowAutoRedirect = false;
                m_request.Method = "GET";
            }
            catch (Exception e)
            {
                Finish(e.Message);
                return;
            }
            m_thread = new Thread(Fetch);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        // The first look waits for the reply (game time does not follow the wall clock, so a run repeats).
        public bool isDone
        {
            // Unity's isDone never blocks and turns true on some later frame; in this stub a
            // coroutine that yields until isDone takes no frames at all.
            get
            {
                if (!m_isDone && m_thread != null)
                    m_thread.Join();
                return m_isDone;
            }
        }

        // Null on success; the reason on failure (a reply outside 2xx counts as failure: "404 Not Found").
        public string error
        {
            get { return m_isDone ? m_error : null; }
        }

        public string text
        {
            get { return m_isDone ? m_text : ""; }
        }

        public void Dispose()
        {
            HttpWebRequest request = m_request;
            if (request != null && !m_isDone)
                request.Abort();
        }

        void Fetch()
        {
            string error = null;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)m_request.GetResponse())
                    error = Read(response);
            }
            catch (WebException e)
            {
                if (e.Response != null)
                {
                    using (HttpWebResponse response = (HttpWebResponse)e.Response)
                        error = Read(response);
                }
                else
                {
                    error = e.Message;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            Finish(error);
        }

        string Read(HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                m_bytes = memory.ToArray();
            }
            m_text = Encoding.UTF8.GetString(m_bytes);
            int code = (int)response.StatusCode;
            if (code < 200 || code > 299)
                return code + " " + response.StatusDescription;
            return null;
        }

        void Finish(string error)
        {
            m_error = error;
            m_isDone = true;
        }

        static bool IsLoopback(string host)
        {
            IPAddress address;
            if (host == "localhost")
                return true;
            return IPAddress.TryParse(host.Trim('[', ']'), out address) && IPAddress.IsLoopback(address);
        }

        static Dictionary<string, string> ParseHosts(string setting)
        {
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(setting))
                return map;
            foreach (string entry in setting.Split(';'))
            {
                int eq = entry.IndexOf('=');
                if (eq > 0)
                    map[entry.Substring(0, eq).Trim()] = entry.Substring(eq + 1).Trim();
            }
            return map;
        }

        // Form encoding, UTF-8: letters, digits and -_.!*() stay, a space becomes '+', the rest %xx.
        public static string EscapeURL(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*()".IndexOf(c) >= 0)
                    sb.Append(c);
                else if (c == ' ')
                    sb.Append('+');
                else
                    sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
