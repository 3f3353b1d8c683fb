/*
 * Vocabulary for the assistant trigger system: events that can fire a trigger, conditions that can
 * be checked, and actions that can be run.
 */
using UnityEngine;

namespace TorleVan.Trigger
{
    /// <summary>
    /// Each member except None names a game moment. Values are implicit from 0, so inserting a
    /// member shifts the values of every member after it.
    /// </summary>
    public enum Events
    {
        None,
        WhenSelectStar,
        WhenSelectBuilding,
        WhenBuildingStartBuild,
        WhenBuildingBuildOver,
        WhenEnterUI,
        WhenMissionRefresh,
        WhenShipCountChange,
        WhenTurretAdd,
        WhenBuildShip,
        WhenDefendUnitSelected,
        WhenFormationChooseShip,
        WhenFingerGestures,
        WhenWarGameOver,
        WhenBattleReady,
        WhenBattleStart,
        WhenSelectFleet,
        WhenSelectTurret,
        WhenInstallTurret,
        WhenDefendUnitDeploy,
        WhenBattleEnd,
        WhenAllFleetJump,
        WhenSelectAmmo,
    }

    /// <summary>
    /// Effects a trigger can carry out, such as showing a gesture, NPC talk or caption, toggling
    /// triggers or objects, or switching UI.
    /// </summary>
    public enum Actions
    {
        None,
        ShowGesture,
        ShowNpcTalk,
        SetTriggerEnable,
        SetObjectActive,
        ShowCaption,
        SendColonizeShipHome,
        ColonizeShipWarGame,
        SwitchUI,
    }

    /// <summary>
    /// Each member except None names a comparison against a piece of game state, such as the
    /// current UI, ship count or battle mode.
    /// </summary>
    public enum Conditions
    {
        None,
        CurrentUIComparison,
        BuildingStateComparison,
        SelectedBuildingComparison,
        MissionStateComparison,
        ShipCountComparison,
        ShipBuildComparison,
        HomeDefendComparison,
        BattleStateComparison,
        SelectFleetComparison,
        TurretCountComparison,
        BuildingLevelComparison,
        FormationCountComparison,
        DefendUnitCountComparison,
        BattleModeComparison,
    }
}
