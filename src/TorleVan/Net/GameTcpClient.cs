/*
 * The game's one TCP link, reached through static members. Connect closes any previous socket,
 * connects to IP:port and starts a background thread that reads whole frames: an Int32
 * little-endian length of what follows, the Int16 message id, then the body. Frames wait in a
 * queue until Update, pumped each frame by Client, hands them to onReciveData on the main thread
 * with the buffer positioned after the id. Send puts the length in front of the buffer, which the
 * callers fill with the id first. When the server closes the link, isConnected turns false.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace TorleVan.Net
{
    public class GameTcpClient
    {
        public delegate void OnReciveData(short id, ByteBuffer data);

        public static event OnReciveData onReciveData;

        public static string IP = string.Empty;
        public static string port = string.Empty;

        // PlayerPrefs key under which the last game-server host is kept.
        public static string HOST = "GAME_SERVER_HOST";

        const int CONNECT_TIMEOUT = 5000;

        private static Socket socket;
        private static readonly Queue<KeyValuePair<short, ByteBuffer>> received = new Queue<KeyValuePair<short, ByteBuffer>>();

        public static bool ConnectState
        {
            get { return isConnected(); }
        }

        public static bool isConnected()
        {
            return socket != null;
        }

        // Returns an empty string once connected, otherwise the reason it failed.
        public static string Connect()
        {
            DisConect();
            Socket s = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IAsyncResult result = s.BeginConnect(IP, int.Parse(port), null, null);
                if (!result.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT))
                {
                    s.Close();
                    return "Connect " + IP + ":" + port + " timed out";
                }
                s.EndConnect(result);
            }
            catch (Exception e)
            {
                s.Close();
                return e.Message;
            }
            lock (received)
            {
                socket = s;
            }
            Thread thread = new Thread(() => Receive(s));
            thread.IsBackground = true;
            thread.Start();
            Debug.Log("connected " + IP + ":" + port);
            return string.Empty;
        }

        public static void DisConect()
        {
            Socket s;
            lock (received)
            {
                s = socket;
                socket = null;
            }
            if (s != null)
            {
                s.Close();
            }
        }

        // False when there is no link or the write failed; nothing is queued for later.
        public static bool Send(ByteBuffer buffer)
        {
            Socket s = socket;
            if (s == null)
            {
                return false;
            }
            ByteBuffer head = new ByteBuffer();
            head.writeHead(buffer.length);
            try
            {
                s.Send(ByteBuffer.append(head, buffer).byteArry);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
                Drop(s);
                return false;
            }
        }

        // Hands every frame received so far to the subscribers, in arrival order.
        public static void Update()
        {
            while (true)
            {
                KeyValuePair<short, ByteBuffer> frame;
                lock (received)
                {
                    if (received.Count == 0)
                    {
                        return;
                    }
                    frame = received.Dequeue();
                }
                if (onReciveData != null)
                {
                    onReciveData(frame.Key, frame.Value);
                }
            }
        }

        private static void Receive(Socket s)
        {
            byte[] head = new byte[4];
            try
            {
                while (ReadAll(s, head))
                {
                    byte[] body = new byte[new ByteBuffer(head).readHead()];
                    if (!ReadAll(s, body))
                    {
                        break;
                    }
                    ByteBuffer data = new ByteBuffer(body);
                    short id = data.readShort();
                    lock (received)
                    {
                        received.Enqueue(new KeyValuePair<short, ByteBuffer>(id, data));
                    }
                }
            }
            catch (Exception)
            {
            }
            Drop(s);
        }

        private static bool ReadAll(Socket s, byte[] bytes)
        {
            int count = 0;
            while (count < bytes.Length)
            {
                int n = s.Receive(bytes, count, bytes.Length - count, SocketFlags.None);
                if (n <= 0)
                {
                    return false;
                }
                count += n;
            }
            return true;
        }

        // Forgets s if it is still the current link; a replaced one is left alone.
        private static void Drop(Socket s)
        {
            lock (received)
            {
                if (socket == s)
                {
                    socket = null;
                }
            }
            s.Close();
        }
    }
}
