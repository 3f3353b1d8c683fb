/*
 * Byte-sized enums that identify the distribution platform and the account type, each with None as
 * 0.
 */
namespace TorleVan.Utils
{
    /// <summary>
    /// The byte base type allows at most 256 distinct values.
    /// </summary>
    public enum LoadPlatformType : byte
    {
        None,
        IOS,
        GOOGLE,
        SELF,
        IOS_NorthAmerica,
        CHINA,
        RALLETO_IOS,
        FENTARO_ANDROID,
        FENTARO_IOS,
        OBDENEX_ANDROID,
        AR_IOS,
        AR_ANDROID,
        ZIFANG_IOS,
    }

    public enum AccountType : byte
    {
        None,
        gameCenter,
        googlePlay,
        wechat,
        agame,
        fentaro,
        priteren,
    }
}
