// The scene table: what each scene of the build holds, as the scene files would. Scene 0 ("boot") holds
// Load and what must exist before login; "login"/"loginC" the login screen and its language list;
// "universe"/"universeC" the game.
// Unset inspector fields are filled by the engine stand-in after a builder runs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        static readonly Dictionary<string, Action> table = new Dictionary<string, Action> {
            { "boot", Boot },
            { "login", Login }, { "loginC", Login },
            { "universe", Universe }, { "universeC", Universe },
            { "tests", TestScene.Build },
        };

        public static bool Build(string name)
        {
            Action build;
            if (!table.TryGetValue(name, out build)) return false;
            build();
            return true;
        }

        public static GameObject Make(string name, GameObject parent, params Type[] components)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        static void Boot()
        {
            Make("Load", null, typeof(Load));
            Make("SampleFactory", null, typeof(SampleFactory));
            Make("Client", null, typeof(TorleVan.Net.Client));
        }

        static void Login()
        {
            GameObject root = Make("UI Root", null, typeof(NguiRootContext));
            LoginScreen_View view = Make("LoginScreen", root, typeof(LoginScreen_View)).GetComponent<LoginScreen_View>();
            UIPopupList languages = Make("LanguageList", root, typeof(UIPopupList)).GetComponent<UIPopupList>();
            for (int i = 1; i <= 12; i++) languages.items.Add("lan" + i);
            languages.onChange.Add(new EventDelegate(view.selectLanguage));
            Make("GoogleServiceHandle", null, typeof(GoogleServiceHandle));
            Make("popWindow", root, typeof(Warning_View));
        }

        static void Universe()
        {
            Host.Universe.Build();
        }
    }
}
