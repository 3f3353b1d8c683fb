// Stand-in for the Android activity (com.unity3d.player.UnityPlayer.currentActivity) that the game calls
// through JNI: it answers as the phone's activity would, by sending a message back to a scene object.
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
