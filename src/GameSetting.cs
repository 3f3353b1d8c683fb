/// <summary>
/// Key strings for user settings: language, music and sound on/off flags, music and sound
/// percentages, and IS_AR.
/// </summary>
public class GameSetting
{
    public static string LANG = "USER_LANGUAGE";
    public static string MUSIC_OPEN = "MUSIC_OPEN";
    public static string SOUND_OPEN = "SOUND_OPEN";

    public static string MUSIC_PERCENT = "MUSIC_PERCENT";
    public static string SOUND_PERCENT = "SOUND_PERCENT";

    public static string IS_AR = "IS_AR";

}
