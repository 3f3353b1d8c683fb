/*
 * What the platform told the game about itself: the account and install platform set by
 * SetPlatform from the Android activity's answer, and the iOS advertising id. getSystemLanguage
 * maps the device language to the codes the Localization data uses, English for any other.
 */
using UnityEngine;

namespace TorleVan.Utils
{
    public class GameComponent
    {
        public static AccountType PLATFORM_TYPE = AccountType.None;
        public static LoadPlatformType LOAD_PLATFORM_TYPE = LoadPlatformType.None;
        public static string IOS_IDFA = string.Empty;

        public static string getSystemLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    return "CN";
                case SystemLanguage.ChineseTraditional:
                    return "TW";
                case SystemLanguage.German:
                    return "DE";
                case SystemLanguage.Spanish:
                    return "ES";
                case SystemLanguage.French:
                    return "FR";
                case SystemLanguage.Italian:
                    return "IT";
                case SystemLanguage.Japanese:
                    return "JP";
                case SystemLanguage.Korean:
                    return "KR";
                case SystemLanguage.Russian:
                    return "RU";
                case SystemLanguage.Arabic:
                    return "AR";
                default:
                    return "EN";
            }
        }
    }
}
