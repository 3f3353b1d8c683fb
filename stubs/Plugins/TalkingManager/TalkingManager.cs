// Stand-in for the game's SDK bridge (TalkingManager): analytics events (TalkingData-style, Facebook), platform
// sign-in (Game Center, the "agame" and RALLETO SDKs) and SDK payments. Analytics events are logged. Sign-in
// answers as the platform does, with a message to the login screen's scene object "LoginScreen", for the account
// the host sets in Account ("id,name" from its settings; null: no account on the device, so sign-in fails).
// Payments are never paid: the payment sheet closes unpaid, which these SDKs do not report back to the game.
using UnityEngine;

public static class TalkingManager
{
    public static string Account;
    public static Vector3 scale = Vector3.one;
    const string Receiver = "LoginScreen";

    static void Log(string call, params string[] args)
    {
        Debug.Log("[TalkingManager] " + call + "(" + string.Join(",", args) + ")");
    }

    static void Send(string method, string arg)
    {
        GameObject go = GameObject.Find(Receiver);
        if (go == null) return;
        if (arg == null) go.SendMessage(method);
        else go.SendMessage(method, arg);
    }

    public static void RegisterTalking() { Log("RegisterTalking"); }
    public static void _onRegisterTalking(string userId) { Log("_onRegisterTalking", userId); }
    public static void _onLoginTalking(string userId) { Log("_onLoginTalking", userId); }
    public static void _doCreateRoleComm(string accountId, string userId, string roleName) { Log("_doCreateRoleComm", accountId, userId, roleName); }
    public static void _doRoleLoginComm(string accountId, string userId, string roleName, string level) { Log("_doRoleLoginComm", accountId, userId, roleName, level); }
    public static void _doGameServerLogComm(string userId, string roleName, string serverId) { Log("_doGameServerLogComm", userId, roleName, serverId); }
    public static void initFB() { Log("initFB"); }
    public static void registerRoleFB() { Log("registerRoleFB"); }

    // Game Center: registering for authentication reports back at once; authenticating signs in the account.
    public static void _gameCenterRegisterForAuthen()
    {
        Log("_gameCenterRegisterForAuthen");
        Send("gameCenterRegisterForAuthenCallBack", null);
    }

    public static void _gameCenterAuthen()
    {
        Log("_gameCenterAuthen");
        if (string.IsNullOrEmpty(Account)) Send("gameCenterLoginFiled", null);
        else Send("gamecenterLoginSuccessCallBack", Account);
    }

    // RALLETO SDK sign-in, reported like a Game Center sign-in.
    public static void _loginComm()
    {
        Log("_loginComm");
        _gameCenterAuthen();
    }

    // "agame" SDK sign-in: reports the account id and the session token it issued.
    public static void _loginChina()
    {
        Log("_loginChina");
        if (string.IsNullOrEmpty(Account)) Send("AgameLoginFailedCallBack", "no account signed in");
        else Send("AgameLoginSuccessCallBack", Account.Split(',')[0] + "," + System.Guid.NewGuid().ToString("N"));
    }

    public static void _payComm(string userId, string productId)
    {
        Log("_payComm", userId, productId);
        Debug.Log("[TalkingManager] payment closed unpaid");
    }

    public static void _payChina(string inputCharset, string notifyUrl, string partner, string outTradeNo, string sign, string subject)
    {
        Log("_payChina", partner, outTradeNo, subject);
        Debug.Log("[TalkingManager] payment closed unpaid");
    }
}
