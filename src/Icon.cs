/// <summary>
/// Icon name constants; StoreBuilding.getInfo uses RES_METAL and RES_CRYSTAL.
/// </summary>
public class Icon
{
    public const string INFO = "Icon_inform";

    public const string RES_METAL = "Icon_resources_03";
    public const string RES_CRYSTAL = "Icon_resources_04";

    public const string COIN = "Icon_resources_u_02";

}
