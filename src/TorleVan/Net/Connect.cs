/*
 * Manages one static TCP socket: it resolves IP and port into an endpoint, starts an asynchronous
 * connect, and sends a ByteBuffer's bytes once connected. Conect closes and replaces the shared
 * socket before each attempt. OnConnectResult acts only on the socket that is still current, so a
 * late result from an older attempt is dropped. ReConnect starts a new attempt only when there is
 * no socket or it is not connected.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace TorleVan.Net
{
    public class Connect
    {
        /// <summary>
        /// 连接回调
        /// </summary>
        /// <param name="con"></param>
        public delegate void OnConnect(Connect con);

        /// <summary>
        /// 断开回调
        /// </summary>
        /// <param name="con"></param>
        public delegate void OnDisconnect(Connect con);

        /// <summary>
        /// 接收到数据回调
        /// </summary>
        /// <param name="data"></param>
        public delegate void OnReciveData(ByteBuffer data);

        
        public static string IP = "127.0.0.1";
        public static int port = 8900;

        /// <summary>
        /// 连接回调
        /// </summary>
        public OnConnect onConnect;

        /// <summary>
        /// 断开回调
        /// </summary>
        public OnDisconnect onDisconnect;

        /// <summary>
        /// 接收到数据回调
        /// </summary>
        public OnReciveData onReciveData;

        /// <summary>
        /// 连接
        /// </summary>
        public static IPEndPoint tcpEndPoint;

        private static Socket socket;

        #region 解析IP
        /// <summary>
        /// The explicit port always replaces any port in the address, so "name:1" with 8900 gives
        /// port 8900.
        /// </summary>
        public static IPEndPoint ResolveEndPoint(string address, int port)
        {
            IPEndPoint iPEndPoint = ResolveEndPoint(address);

            if (iPEndPoint != null)
            {
                iPEndPoint.Port = port;
            }
            return iPEndPoint;
        }

        public static IPEndPoint ResolveEndPoint(string address)
        {
            int num = 0;

            // Splits on ':' and parses the second part as the port; a missing or unparsable port
            // stays 0, and anything after a second ':' is ignored.
            string[] array = address.Split(new char[]
    		{
    			':'
    		});

            if (array.Length > 1)
            {
                address = array[0];
                int.TryParse(array[1], out num);
            }

            IPAddress iPAddress = ResolveAddress(address);
            return (iPAddress != null) ? new IPEndPoint(iPAddress, num) : null;
        }

        public static IPAddress ResolveAddress(string address)
        {
            // Returns null for null or empty input; otherwise a literal IP is parsed directly and
            // a name goes to DNS.
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }

            IPAddress result;
            if (IPAddress.TryParse(address, out result))
            {
                return result;
            }

            try
            {
                IPAddress[] hostAddresses = Dns.GetHostAddresses(address);
                for (int i = 0; i < hostAddresses.Length; i++)
                {
                    // Takes the first non-loopback result; if every result is loopback, or the
                    // lookup throws, the method returns null.
                    if (!IPAddress.IsLoopback(hostAddresses[i]))
                    {
                        return hostAddresses[i];
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion

        #region 连接，断开，重连

        /// <summary>
        /// 开始连接
        /// </summary>
        /// <returns></returns>
        private static bool Conect()
        {
            try
            {
                tcpEndPoint = ResolveEndPoint(IP, port);
                if (tcpEndPoint == null)
                {
                    Debug.LogWarning("Cannot resolve " + IP);
                    return false;
                }

                // An attempt still pending is closed. A TCP socket of the endpoint's address family
                // is stored as the current one before the connect starts.
                DisConect();
                socket = new Socket(tcpEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                //异步连接
                socket.BeginConnect(tcpEndPoint, new AsyncCallback(OnConnectResult), socket);

                // True only means the attempt started; the outcome arrives later in
                // OnConnectResult.
                return true;
            }
            catch (SocketException e)
            {
                Debug.LogWarning(e.Message);
            }
            return false;
        }

        /// <summary>
        /// 异步连接回调函数
        /// </summary>
        /// <param name="result"></param>
        private static void OnConnectResult(IAsyncResult result)
        {
            Socket thisSocket = result.AsyncState as Socket;

            // Results for a socket that was replaced or cleared since the attempt began are
            // ignored.
            if ((thisSocket == null) || (socket == null) || thisSocket != socket) 
                return;

            try
            {
                thisSocket.EndConnect(result);

                Debug.Log("..........Connected...........");
            }
            catch (Exception e)
            {
                // On failure the current socket is cleared and closed, so ReConnect will start a
                // fresh attempt.
                if (thisSocket == socket)
                {
                    socket = null;
                }
                thisSocket.Close();
                thisSocket = null;

                Debug.LogWarning(e.Message);
            }
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public static void DisConect()
        {
            if (socket != null)
            {
                socket.Close();
            }
            socket = null;
        }

        /// <summary>
        /// 重新连接服务端
        /// </summary>
        public static void ReConnect()
        {
            if (socket == null || !socket.Connected)
            {
                Conect();
            }
        }
        #endregion

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="buffer"></param>
        public static void Send(ByteBuffer buffer)
        {
            // Sending is skipped silently while not connected; the message is then lost, not
            // queued.
            if (socket == null || !socket.Connected)
                return;

            Debug.Log("send buffer:  pos=" + buffer.position + " length=" + buffer.length + "  buffer.arry.len="+ buffer.buffer.Length);
            socket.Send(buffer.buffer, buffer.position, buffer.length, SocketFlags.None);
        }


        /// <summary>
        /// 发送数据的回调
        /// </summary>
        /// <param name="result"></param>
        public static void OnSend(IAsyncResult result)
        {
            int bytesSent;
            try
            {
                bytesSent = socket.EndSend(result);
                Debug.Log("send over = "+bytesSent);
            }
            catch (Exception e)
            {
                bytesSent = 0;
                Debug.LogWarning(e.Message);
            }
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        public static void Recive()
        {
            if (socket == null || !socket.Connected)
                return;
        }

        /// <summary>
        /// 解析数据包
        /// </summary>
        /// <param name="data"></param>
        public static void Access(ByteBuffer data)
        {
            if (socket == null || !socket.Connected)
                return;
        }
    }
}
