// Stand-in server: the listeners and one session per client connection. A frame is an Int32
// little-endian length of what follows, then the Int16 message id, then the body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TorleVan.Net;

namespace Server
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class MsgAttribute : Attribute
    {
        public short id; public int sub;
        public MsgAttribute(short id, int sub = -1) { this.id = id; this.sub = sub; }
    }

    public partial class ServerHost
    {
        public readonly Config config;
        public readonly World world;
        readonly List<TcpListener> listeners = new List<TcpListener>();
        public readonly List<Session> sessions = new List<Session>();
        static Dictionary<(short, int), MethodInfo> handlers;

        public ServerHost(Config config)
        {
            this.config = config;
            world = new World(config);
            if (handlers == null)
            {
                handlers = new Dictionary<(short, int), MethodInfo>();
                foreach (MethodInfo m in typeof(Handlers).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    foreach (MsgAttribute a in m.GetCustomAttributes<MsgAttribute>())
                        handlers[(a.id, a.sub)] = m;
            }
        }

        public void Start()
        {
            Listen(config.centrePort, false);
            Listen(config.gamePort, true);
            StartMore();
        }

        void Listen(int port, bool isGame)
        {
            IPAddress addr = Dns.GetHostAddresses(config.host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            TcpListener l = new TcpListener(addr, port);
            l.Start();
            listeners.Add(l);
            new Thread(() => {
                try
                {
                    while (true)
                    {
                        Session s = new Session(this, l.AcceptTcpClient(), isGame);
                        lock (sessions) sessions.Add(s);
                        s.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        partial void StartMore();

        public void Stop()
        {
            foreach (TcpListener l in listeners) l.Stop();
            listeners.Clear();
            lock (sessions) { foreach (Session s in sessions.ToArray()) s.Close(); sessions.Clear(); }
        }

        public void Dispatch(Session s, short id, ByteBuffer data)
        {
            MethodInfo m;
            if (!handlers.TryGetValue((id, -1), out m))
            {
                int sub = data.length > data.position ? data.readByte_() : -1;
                if (!handlers.TryGetValue((id, sub), out m))
                {
                    Log("no handler for " + id + (sub >= 0 ? "/" + sub : ""));
                    return;
                }
            }
            lock (world) m.Invoke(null, new object[] { s, data });
        }

        public static void Log(string s) { Console.WriteLine("server: " + s); }

        // Typed commands: push <id> <args...>, players.
        public string Command(string line)
        {
            string[] a = line.Trim().Split(' ');
            if (a[0] == "push" && a.Length > 1) return Handlers.Push(this, a);
            if (a[0] == "players") return string.Join("\n", world.players.Values.Select(p => p.userId + " " + p.roleName));
            return "commands: push <id> <args...>, players, quit";
        }

        public void Broadcast(ByteBuffer b)
        {
            lock (sessions) foreach (Session s in sessions.Where(x => x.isGame)) s.Send(b);
        }
    }

    public class Session
    {
        readonly ServerHost server;
        readonly TcpClient client;
        readonly NetworkStream stream;
        public readonly bool isGame;
        public PlayerState player;
        public string lang = "", idfa = "";
        public ServerHost Server { get { return server; } }
        public World World { get { return server.world; } }

        public Session(ServerHost server, TcpClient client, bool isGame)
        {
            this.server = server; this.client = client; this.isGame = isGame;
            stream = client.GetStream();
        }

        public void Start()
        {
            new Thread(Loop) { IsBackground = true }.Start();
        }

        void Loop()
        {
            try
            {
                byte[] head = new byte[4];
                while (ReadAll(head))
                {
                    byte[] body = new byte[BitConverter.ToInt32(head, 0)];
                    if (!ReadAll(body)) break;
                    ByteBuffer data = new ByteBuffer(body);
                    short id = data.readShort();
                    try { server.Dispatch(this, id, data); }
                    catch (Exception e) { ServerHost.Log("error in " + id + ": " + (e.InnerException ?? e)); }
                }
            }
            catch (Exception) { }
            Close();
        }

        bool ReadAll(byte[] b)
        {
            int n = 0;
            while (n < b.Length)
            {
                int r = stream.Read(b, n, b.Length - n);
                if (r <= 0) return false;
                n += r;
            }
            return true;
        }

        // b holds the message id then the body.
        public void Send(ByteBuffer b)
        {
            byte[] bytes = b.byteArry;
            try
            {
                lock (stream)
                {
                    stream.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception) { }
        }

        public void Close()
        {
            try { client.Close(); } catch (Exception) { }
            lock (server.sessions) server.sessions.Remove(this);
        }
    }
}
