/*
 * Runs one persistent object that pumps GameTcpClient every frame, sends heartbeats and reconnects
 * after silence. It also turns incoming messages into player data, dialogs and rewards. Awake
 * registers OnReciveData and keeps the object across scene loads, and Start launches ConnectCheck
 * and the time events' timer.
 * In the home scene, Update calls ping, which either sends message 3001 or, after 25 seconds
 * without a reply, goes through OnApplicationFocus to retry; retry reconnects and resends the
 * login request for LOGIN_USERID. Replies 1001 and 1100 both refresh lastPingRsp, which ping,
 * retry and ConnectCheck compare against lastPing and the current time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TorleVan.UI;

namespace TorleVan.Net
{
    public class Client : MonoBehaviour
    {
        public delegate void PlayerLoaded(Player player);

        /// <summary>
        /// Ten seconds. It sets the wifi warning threshold and, as pingInterval * 2 + 5, the 25
        /// seconds of silence after which ping and retry reconnect.
        /// </summary>
        const float pingInterval = 10;
        private float lastPing = 0;
        private float lastPingRsp = 0;

        private static Client instance;

        public static PlayerLoaded playerLoadedEvent;

        public static int reloadCount = 0;

        public static string LOGIN_USERID = string.Empty;

        private static int MAX_RETRY = 3;

        public static int retryCount = 0;
        
        public static string ppsUrl = null;

        public static string email = null;

        void Awake()
        {
            instance = this;

            Application.runInBackground = true;

            GameTcpClient.onReciveData += OnReciveData;
            DontDestroyOnLoad(this.transform.gameObject);
        }

        void Start()
        {
            StartCoroutine(ConnectCheck());
            StartCoroutine(TimeEventManager.timer());
        }

        void OnDestroy()
        {
            GameTcpClient.onReciveData -= OnReciveData;
        }

        void OnApplicationQuit()
        {
            GameTcpClient.DisConect();	
        }

        public static void DisConnect()
        {
            GameTcpClient.DisConect();
        }

        public static void ReConnectNow()
        {
            // Uses the instance set in Awake, so it must not be called before a Client has awoken.
            instance.StartCoroutine(instance.ReConnectImmediately());
        }

        /// <summary>
        /// Drops the link, then tries once per second until connected; the first Connect that
        /// returns no error sends the login request and ends the loop.
        /// </summary>
        IEnumerator ReConnectImmediately()
        {
            DisConnect();
            while (!isConnected())
            {
                string err = Connect();
                if (string.IsNullOrEmpty(err))
                {
                    if (!string.IsNullOrEmpty(LOGIN_USERID))
                    {
                        Req_PlayerData(LOGIN_USERID);
                    }
                    else
                    {
                        Debug.Log("retry LOGIN_USERID is null=" + LOGIN_USERID);
                    }
                    break;
                }
                yield return new WaitForSeconds(1f);
            }
        }

        public static string Connect()
        {
            return GameTcpClient.Connect();
        }

        public static bool isConnected() { 
            return GameTcpClient.isConnected(); 
        }

        //登录请求
        public static void Req_PlayerData(string PlayerId)
        {
            ByteBuffer buffer = new ByteBuffer();
            // Fields go out in this order: id 3000, the player id, the fixed platform string, then
            // the language code.
            buffer.writeShort(3000);
            buffer.writeUTF(PlayerId);
            buffer.writeUTF("ANDROID");
            buffer.writeUTF(Localization.language.ToString());
            GameTcpClient.Send(buffer);
        }

        /// <summary>
        /// Each case reads its fields in the fixed order they were written, so reading them in
        /// another order would misread the rest of the message.
        /// </summary>
        void OnReciveData(short id, ByteBuffer data)
        {
            if (id == 1001)
            {
                // A true flag counts as a heartbeat reply and clears the wifi warning before the
                // player data is read.
                bool flag = data.readBool();
                if (flag)
                {
                    //成功
                    lastPingRsp = Time.realtimeSinceStartup;
                    StatusBar_Model.WifiState = false;
                    TimeEventManager.clear();
                    // The first login builds a new Player and sends platform-specific login logs;
                    // later replies, such as after a reconnect, parse into the existing Player.
                    if (Player.player == null)
                    {
                        Player player = new Player();
                        Player.player = player.bytesRead(data);
                        if (TorleVan.Utils.GameComponent.LOAD_PLATFORM_TYPE == TorleVan.Utils.LoadPlatformType.RALLETO_IOS)
                        {
                            string _userId = PlayerPrefs.GetString(Tag.USER_ID);
                            TalkingManager._doGameServerLogComm(Player.player.UserId, Player.player.roleName, "1");
                            if (Player.player.roleName != null && Player.player.roleName.Length > 0)
                            {
                                TalkingManager._doRoleLoginComm(_userId, Player.player.UserId, Player.player.roleName, Player.player.Level.ToString());
                            }
                        }
                        else if (TorleVan.Utils.GameComponent.LOAD_PLATFORM_TYPE == TorleVan.Utils.LoadPlatformType.IOS)
                        {
                            TalkingManager._onLoginTalking(Player.player.UserId); 
                        }
                    }
                    else
                    {
                        Player.player = Player.player.bytesRead(data);
                    }
                    // reloadCount grows only while a listener is registered.
                    if (playerLoadedEvent != null)
                    {
                        reloadCount++;
                        playerLoadedEvent.Invoke(Player.player);
                    }
                }
                else
                {
                    //失败
                    
                    string str = data.readUTF();
                    Debug.LogWarning(str);
                }
            }
            else if (id == 3002)        //屏幕滑动提示
            {
                UIManager.popWarning(data.readUTF());
            }
            else if (id == 3004)       //主线提示
            {
                UIManager.popMessage(data.readUTF());
            }
            else if (id == 3003)       //异常提示
            {
                // 按钮事件类型  1 退出 2 刷新
                byte EventType = data.readByte_();
                // Type 1 shows a dialog whose buttons both quit the app, and type 2 shows one
                // without callbacks. Any other type reads no text and shows nothing.
                if (EventType == 1)
                {
                    var msg = data.readUTF();
                    UIManager.popDialog(msg, closeClientApp, closeClientApp);
                }
                else if(EventType == 2)
                {
                    var msg = data.readUTF();
                    UIManager.popDialog(msg, null, null);
                }
            }
            else if (id == 1100)
            {
                lastPingRsp = Time.realtimeSinceStartup;
            }
            else if (id == 1231)
            {
                // pps url 邮件
                string ppsu =  data.readUTF();
                // A url of six characters or fewer is ignored and the previous ppsUrl is kept; the
                // email string is read either way, keeping the message in step.
                if (ppsu != null && ppsu.Length > 6 ) {
                    ppsUrl = ppsu;
                }
                if (Localization.language.Equals("AR"))
                {
                    email = RTLService.RTL.Convert(data.readUTF(), RTLService.RTL.NumberFormat.VISUAL, true);
                } else
                {
                    email = data.readUTF();
                }
                Debug.Log(ppsUrl + "=======" + email);
            }
            else if (id == 1233)
            {
                Award award = Award.bytesRead(data);
                award.refushPlayer(Player.player);
            }
        }

        void closeClientApp() {
            Application.Quit();
        }

        void Update()
        {
            GameTcpClient.Update();
            // Outside the home scene ping does not update lastPing, so this check passes every
            // frame but sends nothing.
            if (Time.realtimeSinceStartup > lastPing + 5)
            {
                ping();
            }
        }

        IEnumerator ConnectCheck()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                if (Application.loadedLevelName.Equals(Scene.HOME))
                {
                    // An offset below -10 means the latest ping was sent more than ten seconds
                    // after the last reply. For example, a reply at 100 and a ping at 112 give -12
                    // and show the wifi warning.
                    float offset = lastPingRsp - lastPing;
                    if (offset < -pingInterval)
                    {
                        StatusBar_Model.WifiState = true;

                    }
                    else
                    {
                        StatusBar_Model.WifiState = false;
                    }
                }
            }
        }


        private void ping()
        {
            if (Application.loadedLevelName.Equals(Scene.HOME))
            {
                lastPing = Time.realtimeSinceStartup;

                // Without a live socket, or when no reply came within 25 seconds, it reconnects
                // through OnApplicationFocus instead of sending a heartbeat.
                if (GameTcpClient.ConnectState)
                {
                    if (Time.realtimeSinceStartup > lastPingRsp + (pingInterval * 2 + 5))
                    {
                        //retry当服务端主动断开网络时，客户端检测不到，这时自动重连
                        OnApplicationFocus(true);
                    }
                    else
                    {
                        ByteBuffer buffer = new ByteBuffer();
                        buffer.writeShort(3001);
                        GameTcpClient.Send(buffer);
                    }
                }
                else
                {
                    OnApplicationFocus(true);
                }
            }
        }


        void OnApplicationFocus(bool state)
        {
            // No reconnect happens during a battle or a payment, nor outside the home scene.
            if (BattleScene.InBattle || Store_Model.InPay)
            {
                return;
            }
            if (state && Application.loadedLevelName.Equals(Scene.HOME))
            {
                retry();
            }
        }

        public void retry()
        {
            // The 25-second check stops a focus regain from tearing down a link that is still
            // answering; a non-empty error from Connect is shown to the player.
            if (Time.realtimeSinceStartup >= lastPingRsp + (pingInterval * 2 + 5))
            {
                DisConnect();
                string err = Connect();
                if (string.IsNullOrEmpty(err))
                {
                    if (!string.IsNullOrEmpty(LOGIN_USERID))
                    {
                        Req_PlayerData(LOGIN_USERID);
                    }
                    else
                    {
                        Debug.Log("retry LOGIN_USERID is null=" + LOGIN_USERID);
                    }
                }
                else
                {
                    UIManager.popWarning(err + " . Please restart the game");
                }
            }
        }
    }
}
