// Stand-in for the Android activity (com.unity3d.player.UnityPlayer.currentActivity) that the game calls
// through JNI: it answers as the phone's activity would, by sending a message back to a scene object. Its
// payments (Google Play billing, WeChat Pay) are never paid.
using System;
using UnityEngine;

namespace Host
{
    public static class Activity
    {
        public static object Call(string cls, string method, object[] args)
        {
            Settings s = App.settings;
            switch (method)
            {
                case "getPlatForm":
                    // account type, load platform, centre port, default:<host>
                    Send("LoginScreen", "SetPlatform", s.accountType + "," + s.loadPlatform + "," + s.centrePort + ",default:" + s.serverHost);
                    break;
                case "loginGoogleCenter":
                    Send("GoogleServiceHandle", "GooglePlayLoginSuccessCallBack", s.accountId + "," + s.accountName);
                    break;
                case "buyProduct":
                    // Google Play billing: the purchase sheet closes unpaid, which the store plugin reports as failed.
                    App.Print("[activity] buyProduct(" + args[0] + "): not paid");
                    App.Post(() => { if (StoreManager.purchaseFailed != null) StoreManager.purchaseFailed("Purchase Failed"); });
                    break;
                case "wechatPay":
                    // WeChat Pay closes unpaid; only the game server would report a payment (it never comes).
                    App.Print("[activity] wechatPay: payment closed unpaid");
                    break;
                default:
                    App.Print("[activity] " + method + "(" + string.Join(",", args ?? new object[0]) + ")");
                    break;
            }
            return null;
        }

        static void Send(string objectName, string method, string arg)
        {
            App.Post(() => {
                GameObject go = GameObject.Find(objectName);
                if (go != null) go.SendMessage(method, arg);
            });
        }
    }
}
