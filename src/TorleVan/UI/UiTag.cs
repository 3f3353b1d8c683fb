/*
 * Tags that identify UI screens and pop-ups. Values are implicit from 0, so None is 0 and Login is
 * 1.
 */
namespace TorleVan.UI
{
    public enum UiTag
    {
        None,
        Login,
        MainScreen,
        Shipyard,
        AmmoFactory,
        Formation,
        GameSetting,
        Base,
        Tech,
        Building,
        ColonizeShip,
        TurretFactory,

        /// <summary>
        /// Adding a member anywhere before the end shifts the numeric value of every later member,
        /// which matters wherever these values are stored or compared as numbers.
        /// </summary>
        POP_Warning,
        POP_Dialog,
        POP_Input,
        SideBar,
        DefendEdit,
        RefineCenter,
        Mission,
        Store,

        BattleMode,
        Battle,
        StarMap,

        RefineBuilding,

        BattleResult,

        ShipEdit,

        CommandCenter,
        Storage,
        hangar,

        Corps,

        BattleReplay,
        Rank,

        SLG,
        SLG_END,
        POP_Msg,
    }
}
