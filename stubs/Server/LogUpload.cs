// Stand-in for the error-log upload page that OutLog posts to: an HTTP listener on config.logPort that
// takes the form (fileName, content) and prints it, answering "true".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Server
{
    public partial class ServerHost
    {
        // One per port for the process: servers started again on the same port (tests) keep the first.
        static readonly Dictionary<int, HttpListener> logListeners = new Dictionary<int, HttpListener>();

        partial void StartMore()
        {
            HttpListener l = new HttpListener();
            lock (logListeners)
            {
                if (logListeners.ContainsKey(config.logPort)) return;
                l.Prefixes.Add("http://" + config.host + ":" + config.logPort + "/");
                try { l.Start(); }
                catch (Exception e) { Log("log upload port " + config.logPort + ": " + e.Message); return; }
                logListeners[config.logPort] = l;
            }
            new Thread(() => {
                try { while (true) TakeLog(l.GetContext()); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        static void TakeLog(HttpListenerContext c)
        {
            string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string type = c.Request.ContentType ?? "";
            int b = type.IndexOf("boundary=");
            string[] parts = b < 0 ? new[] { body } : body.Split("--" + type.Substring(b + 9).Trim('"'));
            StringBuilder sb = new StringBuilder("log upload:");
            foreach (string part in parts)
            {
                int head = part.IndexOf("\r\n\r\n");
                if (head < 0) continue;
                int n = part.IndexOf("name=");
                string name = n < 0 ? "?" : part.Substring(n + 5).Split(';', '\r')[0].Trim('"');
                sb.Append("\n  ").Append(name).Append(": ").Append(part.Substring(head + 4).TrimEnd('\r', '\n').Replace("\n", "\n    "));
            }
            Log(sb.ToString());
            byte[] reply = Encoding.UTF8.GetBytes("true");
            c.Response.OutputStream.Write(reply, 0, reply.Length);
            c.Response.Close();
        }
    }
}
