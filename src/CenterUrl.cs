/// <summary>
/// Holds two string constants, DEFAULT and CN, with no logic.
/// </summary>
public class CenterUrl
{
    public const string DEFAULT = "default";
    public const string CN ="CN";
}
