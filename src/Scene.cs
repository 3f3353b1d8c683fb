/// <summary>
/// Scene names: six are constants. LOGIN and HOME are properties that return a variant ending in C
/// when Localization.language is "AR" (for example loginC) and the plain name otherwise.
/// </summary>
public class Scene
{
    public const string ASTEROID = "AsteroidField";
    public const string SPACESTATION = "spacestation";

    public static string LOGIN
    {
        get { 
            if (Localization.language == "AR") {
                return "loginC";
            }
            return "login"; 

        }
    }

    public static string HOME
    {
        get {
            if (Localization.language == "AR") {
                return "universeC";
            } 
            return "universe";
        }
    }

    public const string HOMESCENE = "HomeScene";
    public const string BATTLESCENE = "BattleScene";
    public const string GALAXY = "Galaxy";
    public const string BATTLE = "battle";



}
