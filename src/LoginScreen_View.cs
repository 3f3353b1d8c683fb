/*
 * Drives the login scene up to entering the home scene. After SetPlatform it keeps a connection to
 * a centre server, and the platform login callbacks resend a server-list request every second
 * until a successful 1026 reply. That reply's game servers are pinged, the lowest weighted time
 * wins, and the chosen server is connected with retries before player data is requested.
 * playerLoadedEvent then starts a loading queue that Update advances item by item, and once it is
 * empty the screen fades to black and the preloaded home scene is activated.
 */
using UnityEngine;
using TorleVan.Net;
using System.Collections;
using System.Collections.Generic;
using System;
using TorleVan.Utils;
using TorleVan.Effect;

/// <summary>
/// 登录场景界面表现逻辑
/// </summary>
public class LoginScreen_View : MonoBehaviour {

    /// <summary>
    /// 负载
    /// </summary>
    private const int SERVER_LOAD = 25;

    /// <summary>
    /// Handed to the model in Awake as its typeerEffect.
    /// </summary>
    [SerializeField]
    public TypewriterEffect tipsEffect = null;

    /// <summary>
    /// When set, Start opens the login popup directly with type 2 instead of asking the model to
    /// check the login.
    /// </summary>
    public bool isDebug = false;
    /// <summary>
    /// When set, getCenterServerURL ignores the language-keyed map and returns a fixed test host.
    /// </summary>
    public bool isConnectTestServer = false;

    //中心服务器地址
    private string CenterServerPort = "18888";
    /// <summary>
    /// Maps a Localization.language code to a centre host. "default" is the fallback key, so any
    /// list that SetPlatform puts here must contain a "default" entry for languages it does not
    /// name.
    /// </summary>
    private Dictionary<string, string> CenterServerUrl;

    /// <summary>
    /// 在中心服务器检验到的版本号（大版本）
    /// </summary>
    public int version_MAIN = 0;
    /// <summary>
    /// 在中心服务器检验到的版本号（小版本）
    /// </summary>
    public int version_SUB = 0;
    /// <summary>
    /// 背景声
    /// </summary>
    public AudioAdapter bgm = null;

    /// <summary>
    /// Receives the model in Awake through SetContext.
    /// </summary>
    public NguiRootContext View = null;

    /// <summary>
    /// Model created in Awake. Status text, progress, tips and login button state are set through
    /// it.
    /// </summary>
    private LoginScreen_Model context = null;

    public Warning_View popWindow = null;

    /// <summary>
    /// Parallel arrays filled from the 1026 reply. Entry i of each belongs to the same server, and
    /// getPortByURL relies on that pairing.
    /// </summary>
    private string[] gameServerURLs;
    private string[] gameServerPorts;

    /// <summary>
    /// When non-empty, each platform success callback that parses an id sends this value instead of
    /// the id the platform reported.
    /// </summary>
    public static string tmp_user = null;
    //临时账号的USER_ID

    //打字机效果
    [SerializeField]
    public TypewriterEffect typeEffect = null;
    //计数器，点击2次才知道是小语言替换

    private byte selectTimes = 0;

    /// <summary>
    /// 是否连接上中心服
    /// </summary>
    private bool isConnectCenterServer = false;

    /// <summary>
    /// 是否完成地址获取
    /// </summary>
    private static bool getServer = false;
    /// <summary>
    /// These three fields hold the best weighted ping so far and its host and port. They are
    /// written by the PingConnect coroutines and read by ConnectServerTest once its waits end.
    /// </summary>
    private static string fastServerIP;
    private static string fastServerPort;
    /// <summary>
    /// Starting at float.MaxValue makes the first successful ping always win.
    /// </summary>
    private static float fastServerPingTime = float.MaxValue;

    /// <summary>
    /// 是否连接上游戏服
    /// </summary>
    private bool isConnectGameServer = false;

    /// <summary>
    /// Loadding 异步句柄
    /// </summary>
    public AsyncOperation async;

    /// <summary>
    /// 载入项队列
    /// </summary>
    private Queue<LoadingItem> loadItems = new Queue<LoadingItem>();
    /// <summary>
    /// The item whose percent Update polls. It is null between items, so Update does nothing until
    /// loadNext dequeues the next one.
    /// </summary>
    private LoadingItem currentLoadItem;
    /// <summary>
    /// Set when the queue runs dry. It stops Update from polling again, so the fade is started only
    /// once.
    /// </summary>
    private bool isLoadOver;

    /// <summary>
    /// Runs before Start, so the model, the event handlers and the loading queue exist before any
    /// login step.
    /// </summary>
    void Awake() {
        context = new LoginScreen_Model(this);
        context.typeerEffect = tipsEffect;
        // A login scene loaded again asks the centre server for the server list again.
        getServer = false;
        View.SetContext(context);

        // Centre and game server replies arrive through this static event. OnReciveData handles
        // only ids 1026 and 1117.
        GameTcpClient.onReciveData += OnReciveData;
        // Each raise calls loadNext, which starts the next load item.
        Client.playerLoadedEvent += playerLoadedEvent;

        // Queue order matters: resources are preloaded before the home scene load starts. Update
        // polls each item's percent function.
        loadItems.Enqueue(new LoadingItem("Space station connect...", ResourcesPreloader.initResources, ResourcesPreloader.GetPercent));
        loadItems.Enqueue(new LoadingItem("Commander system login...", loadScene, getSceneLoadPercent));

        // Built here with two hosts. SetPlatform may clear and refill it from its platform
        // arguments.
        CenterServerUrl = new Dictionary<string, string>();
        CenterServerUrl.Add("default", "center.gameservice.example");
        CenterServerUrl.Add("CN", "center-cn.gameservice.example");
    }

    // The scene is gone: later packets and player reloads (re-login in the home scene) are not ours.
    void OnDestroy() {
        GameTcpClient.onReciveData -= OnReciveData;
        Client.playerLoadedEvent -= playerLoadedEvent;
    }

    //GAME START
    void Start() {
        // Stops the device from dimming or sleeping while the login scene runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        bgm.stopAudio(false);
        if (isDebug) {
            popWindow.pop("login", string.Empty, 2);
        } else {
            context.checkLogin();
        }
    }

    #region 初始化选择语言

    /// <summary>
    /// A saved non-empty language preference wins over the system language. The flag icon and the
    /// tips are then refreshed for whichever language was chosen.
    /// </summary>
    public void initSelectLanguage() {
        if (PlayerPrefs.HasKey(GameSetting.LANG) && !string.IsNullOrEmpty(PlayerPrefs.GetString(GameSetting.LANG))) {
            Localization.language = PlayerPrefs.GetString(GameSetting.LANG);
        } else {
            Localization.language = GameComponent.getSystemLanguage();
        }
        context.LangIcon = LoginScreen_View.getLanguageIcon(Localization.language);
        context.refreshTips();
        Debug.Log("----initSelectLanguage--");
    }

    /// <summary>
    /// Maps a language code to a flag sprite name by exact, case-sensitive match. Any other code
    /// falls back to the US icon, and so does a lower-case "de". A null code throws, because Equals
    /// is called on it.
    /// </summary>
    public static String getLanguageIcon(String notionCode)
    {
        if (notionCode.Equals("EN"))
        {
            return "Icon_Nationality_usa";
        }
        else if (notionCode.Equals("CN"))
        {
            return "Icon_Nationality_china";
        }
        else if (notionCode.Equals("TW"))
        {
            return "Icon_Nationality_taiwan";
        }
        else if (notionCode.Equals("DE"))
        {
            return "Icon_Nationality_de";
        }
        else if (notionCode.Equals("ES"))
        {
            return "Icon_Nationality_es";
        }
        else if (notionCode.Equals("FR"))
        {
            return "Icon_Nationality_fr";
        }
        else if (notionCode.Equals("IT"))
        {
            return "Icon_Nationality_it";
        }
        else if (notionCode.Equals("JP"))
        {
            return "Icon_Nationality_japan";
        }
        else if (notionCode.Equals("KR"))
        {
            return "Icon_Nationality_Korea";
        }
        else if (notionCode.Equals("RU"))
        {
            return "Icon_Nationality_ru";
        }
        else
        {
            return "Icon_Nationality_usa";
        }
    }

    #endregion

    /// <summary>
    /// The first two calls only count and return, so popup change events are ignored until the
    /// third one. selectTimes is a byte, so after 255 calls it wraps to 0 and the counting starts
    /// over.
    /// </summary>
    public void selectLanguage() {
        selectTimes++;
        if (selectTimes <= 2) {
            return;
        }
        // Language changes are ignored while the model hides the login button.
        if (!context.ShowLoginButton) {
            return;
        }
        // Popup values map to language codes. A value with no branch, such as "lan5", leaves the
        // language unchanged but still refreshes the icon and the tips.
        if (UIPopupList.current.value.Equals("lan1")) {
            Localization.language = "EN";
        } else if (UIPopupList.current.value.Equals("lan2")) {
            Localization.language = "CN";
        } else if (UIPopupList.current.value.Equals("lan3")) {
            Localization.language = "TW";
        } else if (UIPopupList.current.value.Equals("lan4")) {
            Localization.language = "DE";
        } else if (UIPopupList.current.value.Equals("lan6")) {
            Localization.language = "FR";
        } else if (UIPopupList.current.value.Equals("lan8")) {
            Localization.language = "JP";
        } else if (UIPopupList.current.value.Equals("lan9")) {
            Localization.language = "KR";
        } else if (UIPopupList.current.value.Equals("lan12")) {
            Localization.language = "RU";
        }
        context.LangIcon = LoginScreen_View.getLanguageIcon(Localization.language);
        Debug.Log("-----selectLanguage----language=" + Localization.language);
        // Tips are fetched again in the new language using the model's current tip index. For
        // example, tipIndex 3 reads the key "LoginTips3".
        context.Tips = Localization.Get("LoginTips" + context.tipIndex);
    }

    /// <summary>
    /// Returns the integer between the first '[' and the first ']' in msg, or 0 when either mark is
    /// missing or the text is not a number. For "err [42] x", start is 4, end is 7, sub is "42" and
    /// 42 is returned. A ']' placed before the '[' gives Substring a negative length, and Substring
    /// throws.
    /// </summary>
    private int checkHaveReplayCode(string msg) {
        int start = msg.IndexOf('[');
        int end = msg.IndexOf(']');
        Debug.Log("start=" + start + ",end=" + end);
        if (start >= 0 && end > 0) {
            int code = 0;
            string sub = msg.Substring(start + 1, end - start - 1);
            if (int.TryParse(sub, out code)) {
                code = int.Parse(sub);
            }
            return code;
        } else {
            return 0;
        }
    }

    /// <summary>
    /// 获取中心服务器地址
    /// </summary>
    /// <returns>The center server UR.</returns>
    private string getCenterServerURL() {
        // With the map built in Awake, "CN" uses its own entry and a language such as "JP" falls
        // back to the "default" entry.
        if (isConnectTestServer) {
            return "test.gameservice.example";
        } else {
            if (CenterServerUrl.ContainsKey(Localization.language)) {
                return CenterServerUrl[Localization.language];
            } else {
                return CenterServerUrl["default"];
            }
        }
    }
    //CENTER SERVER
    public IEnumerator StartConnectCenterServer() {
        // Tries again every 3 seconds while the flag is false. The loop never ends; after a
        // success it keeps waking only to find the flag set.
        isConnectCenterServer = false;
        while (true) {
            if (!isConnectCenterServer) {
                ConnectCenterServer();
            }
            yield return new WaitForSeconds(3f);
        }
    }

    //CENTER SERVER
    public void ConnectCenterServer() {
        // The static client target must be set before Client.Connect. ConnectGameServer later
        // overwrites the same fields for the game server.
        GameTcpClient.IP = getCenterServerURL();
        GameTcpClient.port = CenterServerPort;

        context.Info = Localization.Get("ConnectCenterServer");
        
        Debug.Log("GameTcpClient.IP=" + GameTcpClient.IP + ",GameTcpClient.port=" + GameTcpClient.port);
        // Connect reports failure as a non-empty error string. That string is shown in a popup,
        // and the next attempt comes 3 seconds later.
        string err = Client.Connect();
        isConnectCenterServer = string.IsNullOrEmpty(err);
        if (isConnectCenterServer) {
            // Only the first success starts holdCenterConnect, because the flag then stops further
            // attempts from the 3-second loop.
            StartCoroutine(holdCenterConnect());
        } else {
            popWindow.pop(Localization.Get("Login_sys"), err, 1);
        }
    }

    //SetPlatform 登录/安装平台类型
    //第三个参数为服务器地址
    public void SetPlatform(string platformArgs) {
        // Expects comma-separated values: platform type, download platform type, then optionally a
        // centre port followed by language:host pairs. For "1,2,18888,default:a,CN:b" the port
        // becomes "18888" and the map holds the keys default and CN. A non-numeric type makes
        // int.Parse throw, a pair without ':' makes cs[1] throw, and a repeated language makes Add
        // throw.
        if (!string.IsNullOrEmpty(platformArgs)) {
            string[] args = platformArgs.Split(',');
            GameComponent.PLATFORM_TYPE = (AccountType)(byte)int.Parse(args[0]);
            GameComponent.LOAD_PLATFORM_TYPE = (LoadPlatformType)(byte)int.Parse(args[1]);
            if (args.Length > 2) {
                //有传入服务器地址
                CenterServerPort = args[2];
                CenterServerUrl.Clear();

                for (int i = 3; i < args.Length; i ++) {
                    string[] cs = args[i].Split(':');
                    CenterServerUrl.Add(cs[0], cs[1]);
                }
            }

            //android上可能有了语言读取语言选项
            initSelectLanguage();

            Debug.Log("登录平台--" + GameComponent.PLATFORM_TYPE + "  下载平台--" + GameComponent.LOAD_PLATFORM_TYPE);
            if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.IOS_NorthAmerica) {
                AppsFlyer.RegisterAppFlyer();
            } else if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.IOS) {
                TalkingManager.RegisterTalking();
            }
            // The centre connection loop starts only here, so there is no centre connection until
            // a non-empty argument string arrives.
            StartCoroutine (StartConnectCenterServer());
            context.checkLoginAD();
        }

    }

    /// <summary>
    /// Stores the identifier, then sends it at once over the connection GameTcpClient currently
    /// holds.
    /// </summary>
    public void setIDFA(string idfa) {
        GameComponent.IOS_IDFA = idfa;
        ReqIdfa();
    }

    /// <summary>
    /// Calls loginGoogleCenter on the current Android activity through the Unity player class.
    /// </summary>
    public void GooglePlayServiceLogin() {
        context.Info = "GooglePlayService Login...";
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("loginGoogleCenter");
        Debug.Log("-------unity call GooglePlayServiceLogin -----");
    }

    /// <summary>
    /// Expects "id,name"; a string without a comma makes userInfo[1] throw. Callbacks that arrive
    /// after the login scene has been left are ignored. The id and name are saved before the
    /// server-list retry loop starts.
    /// </summary>
    public void GooglePlayLoginSuccessCallBack(string userIDandName) {
        Debug.Log("-------unity GooglePlayLoginSuccessCallBack -----" + userIDandName);
        if (Application.loadedLevelName.Equals(Scene.LOGIN)) {
            if (!string.IsNullOrEmpty(userIDandName)) {
                string[] userInfo = userIDandName.Split(',');
                string userId = userInfo[0];
                string userName = userInfo[1];
                if (!string.IsNullOrEmpty(tmp_user)) {
                    userId = tmp_user;
                }
                PlayerPrefs.SetString(Tag.USER_ID, userId);
                PlayerPrefs.SetString(Tag.USER_NAME, userName);
                StartCoroutine(checkForReqServerURL(userId));
            }
        }
    }

    public void GooglePlayLoginFailedCallBack(string erroCode) {
        Debug.Log("-------unity GooglePlayLoginFailedCallBack -----erroCode＝" + erroCode);
        popWindow.pop("Google Center Login Failed", erroCode, 1);
    }

    //ios中文支持
    public void GameCenterLogin() {
        // A stored non-empty user id goes straight to authentication. Otherwise the
        // register-for-authentication call is made first.
        context.Info = "GameCenter Login...";
        Debug.Log("----GameCenterLogin----");
        if (PlayerPrefs.HasKey(Tag.USER_ID) && !string.IsNullOrEmpty(PlayerPrefs.GetString(Tag.USER_ID))) {
            TalkingManager._gameCenterAuthen();
        } else {
            TalkingManager._gameCenterRegisterForAuthen();
        }
    }

    /// <summary>
    /// With a stored id, the server-list request starts from that id without waiting for
    /// authentication. Otherwise authentication is requested.
    /// </summary>
    public void gameCenterRegisterForAuthenCallBack() {
        if (PlayerPrefs.HasKey(Tag.USER_ID) && !string.IsNullOrEmpty(PlayerPrefs.GetString(Tag.USER_ID))) {
            string userId = PlayerPrefs.GetString(Tag.USER_ID);
            StartCoroutine(checkForReqServerURL(userId));
        } else {
            TalkingManager._gameCenterAuthen();
        }
    }

    /// <summary>
    /// Uses the same "id,name" handling as the Google callback, including the tmp_user override and
    /// the login-scene check.
    /// </summary>
    public void gamecenterLoginSuccessCallBack(string userIDandName) {
        Debug.Log("-------unity WeChatLoginSuccessCallBack -----" + userIDandName);
        if (Application.loadedLevelName.Equals(Scene.LOGIN)) {
            if (!string.IsNullOrEmpty(userIDandName)) {
                string[] userInfo = userIDandName.Split(',');
                string userId = userInfo[0];
                string userName = userInfo[1];
                if (!string.IsNullOrEmpty(tmp_user)) {
                    userId = tmp_user;
                }
                PlayerPrefs.SetString(Tag.USER_ID, userId);
                PlayerPrefs.SetString(Tag.USER_NAME, userName);
                StartCoroutine(checkForReqServerURL(userId));
            }
        }
    }

    public void gameCenterLoginFiled() {
        popWindow.pop("Game Center Login Failed", Localization.Get("GameCenterLoginFailed"), 1);
    }


    /// <summary>
    /// Takes the id and name from Social.localUser rather than from a string. A false result shows
    /// the failure popup through gameCenterLoginFiled.
    /// </summary>
    public void authentication(bool success) {
        Debug.Log("----authentication----success=" + success);
        if (Application.loadedLevelName.Equals(Scene.LOGIN)) {
            if (success) {
                Debug.Log("Connect successful");

                String str = "Username: " + Social.localUser.userName + "User ID: " + Social.localUser.id;

                Debug.Log(str);
                string userId = Social.localUser.id;
                string userName = Social.localUser.userName;
                if (!string.IsNullOrEmpty(tmp_user)) {
                    userId = tmp_user;
                }
                PlayerPrefs.SetString(Tag.USER_ID, userId);
                PlayerPrefs.SetString(Tag.USER_NAME, userName);

                StartCoroutine(checkForReqServerURL(userId));
            } else {
                gameCenterLoginFiled();
            }
        }

    }
    //ios中文支持

    public void WeChatLogin() {
        // Uses the same Android activity bridge as GooglePlayServiceLogin, here calling
        // wechatLogin.
        context.Info = "微信登录中...";
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("wechatLogin");
    }

    public void WeChatLoginSuccessCallBack(string userIDandName) {
        Debug.Log("-------unity WeChatLoginSuccessCallBack -----" + userIDandName);
        if (Application.loadedLevelName.Equals(Scene.LOGIN)) {
            if (!string.IsNullOrEmpty(userIDandName)) {
                string[] userInfo = userIDandName.Split(',');
                string userId = userInfo[0];
                string userName = userInfo[1];
                if (!string.IsNullOrEmpty(tmp_user)) {
                    userId = tmp_user;
                }
                PlayerPrefs.SetString(Tag.USER_ID, userId);
                PlayerPrefs.SetString(Tag.USER_NAME, userName);
                StartCoroutine(checkForReqServerURL(userId));
            }
        }
    }

    /// <summary>
    /// Clears the status text and shows the login button again, so the user can start a new login.
    /// </summary>
    public void ExpireFailed(string message) {
        context.Info = string.Empty;
        context.ShowLoginButton = true;
    }

    public void WeChatLoginFailedCallBack(string erroCode) {
        Debug.Log("-------unity WeChatLoginFailedCallBack -----erroCode＝" + erroCode);
        popWindow.pop("WeChat Login Failed", erroCode, 1);
    }
    //ios中文支持
    public void AgameLogin() {
        context.Info = "登录中...";
        TalkingManager._loginChina();
    }

    //客户端回调登录成功方法
    public void AgameLoginSuccessCallBack(string userIDandTaken) {
        // Expects "id,token". The second part is kept in LoginScreen_Model.TakenChinaID, and
        // ReqServerURL sends it as its last field. No user name is saved on this path.
        Debug.Log("-------unity AgameLoginSuccessCallBack -----" + userIDandTaken);
        if (Application.loadedLevelName.Equals(Scene.LOGIN)) {
            if (!string.IsNullOrEmpty(userIDandTaken)) {
                string[] userInfo = userIDandTaken.Split(',');
                string userId = userInfo[0];
                string taken = userInfo[1];
                if (!string.IsNullOrEmpty(tmp_user)) {
                    userId = tmp_user;
                }
                PlayerPrefs.SetString(Tag.USER_ID, userId);
                LoginScreen_Model.TakenChinaID = taken;
                StartCoroutine(checkForReqServerURL(userId));
            }
        }
    }

    public void AgameLoginFailedCallBack(string erroCode) {
        Debug.Log("-------unity WeChatLoginFailedCallBack -----erroCode＝" + erroCode);
        popWindow.pop("AGame Login Failed", erroCode, 1);
    }
    //ios中文支持

    #region 中心服务器

    /// <summary>
    /// 保持与中心服连接
    /// </summary>
    /// <returns>The center connect.</returns>
    private IEnumerator holdCenterConnect() {
        // getServer is set only once the 1026 reply succeeds, so this reconnect loop and the
        // request retries both stop on that reply. Awake clears it when the scene is loaded again.
        while (!getServer) {
            //连接中心服务器维持链接
            Debug.Log("check Client.isConnected ?=" + Client.isConnected());
            // Reconnects to the IP and port still set on GameTcpClient and ignores the error
            // string. The check repeats every 1.5 seconds.
            if (!Client.isConnected()) {
                Client.Connect();
            }
            yield return new WaitForSeconds(1.5f);
        }
    }

    #endregion
    #region GAME SERVER

    //重试获取游戏服务器地址
    private IEnumerator checkForReqServerURL(string playerID) {
        // Sends a request every second. ReqServerURL clears getServer on each send and
        // OnReciveData sets it on a success reply, so the loop ends at the first check after that
        // reply. Each platform callback starts its own copy of this loop.
        while (!getServer) {
            ReqServerURL(playerID);
            yield return new WaitForSeconds(1f);
        }
    }

    //CENTER SERVER REQUEST LOGIN URL
    public bool ReqServerURL(string PlayerId) {
        getServer = false;
        Debug.Log("ReqServerData send PlayerId=" + PlayerId);
        // Message layout: short 9001, byte 6, the main and sub versions as shorts, then the player
        // id, the temporary id, a platform string, the language, the two platform type bytes and
        // the token. The token is written as an empty string when none is stored.
        ByteBuffer buffer = new ByteBuffer();
        buffer.writeShort(9001);
        buffer.writeByte_(6);
        buffer.writeShort((short)version_MAIN);
        buffer.writeShort((short)version_SUB);
        buffer.writeUTF(PlayerId);
        buffer.writeUTF(LoginScreen_Model.TmpUserID);
        buffer.writeUTF("ANDROID");
        buffer.writeUTF(Localization.language.ToString());
        buffer.writeByte_((byte)GameComponent.PLATFORM_TYPE);
        buffer.writeByte_((byte)GameComponent.LOAD_PLATFORM_TYPE);
        buffer.writeUTF(LoginScreen_Model.TakenChinaID == null ? string.Empty : LoginScreen_Model.TakenChinaID);
        // Returns the client's send result. checkForReqServerURL ignores it and relies only on
        // getServer.
        return GameTcpClient.Send(buffer);
    }

    /// <summary>
    /// ios
    /// </summary>
    public void ReqIdfa() {
        // Sends nothing while the IDFA equals the empty string. Otherwise it uses the same 9001
        // header with byte 7.
        if (GameComponent.IOS_IDFA != string.Empty) {
            ByteBuffer buffer = new ByteBuffer();
            buffer.writeShort(9001);
            buffer.writeByte_(7);
            buffer.writeUTF(GameComponent.IOS_IDFA);
            GameTcpClient.Send(buffer);
        }
    }

    /// <summary>
    /// Raises the recive data event.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="data">Data.</param>
    public void OnReciveData(short id, ByteBuffer data) {
        // Fields are read one after another, so each read must match the order in which the sender
        // wrote them.
        if (id == 1026) {
            //得到连接后游戏服务器的URL地址
            bool success = data.readBool();
            if (success) {
                // Set before the list is read, so both retry loops stop at their next check.
                getServer = true;
                string userId = data.readUTF(false);

                Client.LOGIN_USERID = userId;

                // The count is a single byte, which allows at most 255 servers. Both arrays are
                // sized to the count and filled in pairs.
                byte count = data.readByte_();
                gameServerURLs = new string[(int)count];
                gameServerPorts = new string[(int)count];
                Debug.Log("Server Count:" + count);

                Debug.Log("CONNECT_PORT_RSP,userId=" + userId + ",count=" + count);
                for (byte x = 0; x < (int)count; x++) {
                    string url = data.readUTF(false);
                    string port = data.readUTF(false);
                    Debug.Log("URL==>" + url + ":" + port);
                    gameServerURLs[x] = url;
                    gameServerPorts[x] = port;
                }
                // Ping testing runs as a coroutine, so the platform calls below run before any
                // game server is chosen.
                StartCoroutine(ConnectServerTest(userId, gameServerURLs, gameServerPorts));

                if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.IOS) {
                    TalkingManager._onRegisterTalking(userId);
                }

                if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.IOS|| GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.GOOGLE || GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.AR_IOS || GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.AR_ANDROID) {
                  
                    TalkingManager.initFB();
                }
            } else {
                // Error type 1 carries an app URL and a message and opens a type-3 popup. Type 2
                // reads nothing more. Type 3 carries a message shown in a type-1 popup, and other
                // types are ignored. getServer stays false, so the retry loop keeps sending.
                int erroType = data.readByte_();
                Debug.Log("OnReciveData erroType=" + erroType);
                switch (erroType) {
                    case 1:
                        Warning_Model.APPURL = data.readUTF(false);
                        string msgg = data.readUTF(false);
                        popWindow.pop(Localization.Get("Login_upapp"), msgg, 3);
                        break;
                    case 2:
                        break;
                    case 3:
                        string msg = data.readUTF(false);
                        popWindow.pop(Localization.Get("Login_sys"), msg, 1);
                        break;
                    default:
                        break;
                }
            }

        } else if (id == 1117) {
            // The temporary id is kept in the model and saved to PlayerPrefs. Later server-list
            // requests send it as their second string.
            LoginScreen_Model.TmpUserID = data.readUTF(false);
            PlayerPrefs.SetString(Tag.TMP_USER_ID, LoginScreen_Model.TmpUserID);
            Debug.Log("-------TMP_USERID_RSP-------" + LoginScreen_Model.TmpUserID);

            context.ShowTmpScreen = true;
        }

    }

    /// <summary>
    /// Searches linearly for the first matching host. It returns an empty string when nothing
    /// matches, and ConnectServerTest treats that as no fast server.
    /// </summary>
    private string getPortByURL(string url) {
        for (int i = 0; i < gameServerURLs.Length; i++) {
            if (url.Equals(gameServerURLs[i])) {
                return gameServerPorts[i];
            }
        }
        return string.Empty;
    }
    #region 游戏服务器
    /// <summary>
    /// Starts five pings per server 0.1 s apart, then waits 0.1 s before the next server. For three
    /// servers the launching takes 3 × 0.6 = 1.8 s. A further 3 s wait lets most pings finish
    /// before the best result is read.
    /// </summary>
    public IEnumerator ConnectServerTest(string userId, string[] urls, string[] ports) {
        Debug.Log("urls.Length=" + urls.Length);
        for (int i = 0; i < urls.Length; i++) {
            for (int pcount = 5; pcount > 0; pcount--) {
                StartCoroutine(PingConnect(i));
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(3f);
        Debug.Log("fastServerIP=" + fastServerIP + ",ping time=" + fastServerPingTime);
        if (!string.IsNullOrEmpty(fastServerIP) && !string.IsNullOrEmpty(fastServerPort)) {
            ConnectGameServer(userId, fastServerIP, fastServerPort);
        } else {
            // Falls back to the first listed server when no ping succeeded. With an empty list,
            // urls[0] throws.
            ConnectGameServer(userId, urls[0], ports[0]);
        }
    }


    /// <summary>
    /// Polls every 0.1 s and gives up after about 5 s. A ping that did not finish reports a
    /// negative time and is skipped by the check below.
    /// </summary>
    private IEnumerator PingConnect(int ipIndex) {
        Ping ping = new Ping(gameServerURLs[ipIndex]);
        float startPingTime = Time.realtimeSinceStartup;
        while (!ping.isDone) {
            yield return new WaitForSeconds(0.1f);
            if (Time.realtimeSinceStartup - startPingTime > 5f) {
                Debug.Log("[" + Time.timeSinceLevelLoad + "]PingConnect time out:" + ping.time);
                break;
            }
        }
        // The ping used for ranking is the round-trip time plus 25 ms for each position in the
        // list, so later servers must be clearly faster to win. For example, index 2 with a 40 ms
        // ping ranks as 40 + 2 * 25 = 90, and the best time is kept the same way.
        float pingTime = ping.time + ipIndex * SERVER_LOAD;
        Debug.Log("PingConnect[" + ping.ip + "] success:" + pingTime);
        if (ping.time >= 0 && pingTime < fastServerPingTime) {
            fastServerPingTime = pingTime;
            fastServerIP = ping.ip;
            fastServerPort = getPortByURL(fastServerIP);
        }
    }



    /// <summary>
    /// Sets the static target before the connect coroutine reaches Client.Connect.
    /// </summary>
    public void ConnectGameServer(string userId, string URL, string port) {
        GameTcpClient.IP = URL;
        GameTcpClient.port = port;
        StartCoroutine(connectServer(userId, URL, port));
    }

    /// <summary>
    /// Tries again every 3 seconds until Client.Connect returns no error. On success it saves the
    /// host, requests player data for userId and starts the music, all once.
    /// </summary>
    private IEnumerator connectServer(string userId, string URL, string port) {
        do {
            string err = Client.Connect();
            isConnectGameServer = string.IsNullOrEmpty(err);
            if (isConnectGameServer) {
                PlayerPrefs.SetString(GameTcpClient.HOST, GameTcpClient.IP);
                context.Info = Localization.Get("Commander_Authenticate");
                Client.Req_PlayerData(userId);
                bgm.playAudio(true);
                popWindow.setType(0);
            }
            //尝试连接
            
            if(!isConnectGameServer){
                yield return new WaitForSeconds(3f);
            }
        } while (!isConnectGameServer);
    }

    #endregion

    #endregion

    #region 关卡场景加载

    public IEnumerator loadScene() {
        // Starts loading the home scene but holds its activation, so the loaded scene waits until
        // loadComplete sets allowSceneActivation.
        async = Application.LoadLevelAsync(Scene.HOME);
        // 设置加载完场景后不自动跳转场景
        async.allowSceneActivation = false;
        // On phones, stores a scale based on a 960×640 layout. On a 1920×1080 screen, scaleX is
        // 0.5 and scaleY is about 0.593, giving x ≈ 0.84 and y ≈ 1.19.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            float scaleX = 960f / Screen.width;
            float scaleY = 640f / Screen.height;
            TalkingManager.scale = new Vector3(scaleX / scaleY, scaleY / scaleX, 1);
        }
        yield return async;
    }

    public float getSceneLoadPercent() {
        // While activation is held, Unity's progress stops at 0.9, so 0.1 is added to let the bar
        // reach 1.0. After loadComplete the raw value is used.
        return async.allowSceneActivation ? async.progress : (async.progress + 0.1f);
    }

    //正式开始进入游戏世界
    private void loadComplete() {
        // Called when the fade completes, so the home scene appears only after the screen has
        // turned black.
        async.allowSceneActivation = true;
    }

    #endregion

    #region 载入项管理队列

    private void playerLoadedEvent(Player player) {
        loadNext();
    }

    /// <summary>
    /// Resets the bar, shows the item's text, restarts the typewriter and runs the item's action
    /// coroutine. When the queue is empty it marks loading as over, stops the music and fades to
    /// black with loadComplete as the callback.
    /// </summary>
    private void loadNext() {
        if (loadItems.Count > 0) {
            context.Progress = 0;
            currentLoadItem = loadItems.Dequeue();
            context.Info = currentLoadItem.info;
            if (typeEffect != null) {
                typeEffect.ResetToBeginning();
            }
            StartCoroutine(currentLoadItem.action());
        } else {
            isLoadOver = true;
            bgm.stopAudio(true);
            CameraFade.StartAlphaFade(Color.black, false, 2, 1, loadComplete);
        }
    }

    /// <summary>
    /// Polls the current item's percent every frame. When the model's refreshProgress returns true,
    /// the item is dropped and the next one starts; after the last item, this same path starts the
    /// fade.
    /// </summary>
    void Update() {
        if (isLoadOver) {
            return;
        }
        if (currentLoadItem != null) {
            float per = currentLoadItem.percent();
            if (context.refreshProgress(per)) {
                currentLoadItem = null;
                loadNext();
            }
        }
    }

    #endregion

}
