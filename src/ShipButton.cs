/*
 * Holds bindable UI state for one ship entry. The constructor stores the Ship and calls `refresh`,
 * which copies type, metal cost and icon into fields and bound properties, then reads the owned
 * count from the player's ship table. The Ship passed in must be non-null, because `refresh` reads
 * it immediately.
 */
using UnityEngine;
using EZData;

public class ShipButton : EZData.Context {
    public bool IsLockSelect;
    public Ship ship;
    public byte ShipType;
    public int ShipNeedMetal;
    public ShipButton(Ship ship)
    {
        this.ship = ship;
        this.refresh();
    }

    private readonly EZData.Property<bool> _privateIsLockProperty = new EZData.Property<bool>();
    public EZData.Property<bool> IsLockProperty { get { return this._privateIsLockProperty; } }
    public bool IsLock { get { return this.IsLockProperty.GetValue(); } set { this.IsLockProperty.SetValue(value); } }
    private readonly EZData.Property<bool> _privateToggleProperty = new EZData.Property<bool>();
    public EZData.Property<bool> ToggleProperty { get { return this._privateToggleProperty; } }
    public bool Toggle { get { return this.ToggleProperty.GetValue(); } set { this.ToggleProperty.SetValue(value); } }
    private readonly EZData.Property<int> _privateShipCountProperty = new EZData.Property<int>();
    public EZData.Property<int> ShipCountProperty { get { return this._privateShipCountProperty; } }
    public int ShipCount { get { return this.ShipCountProperty.GetValue(); } set { this.ShipCountProperty.SetValue(value); } }
    private readonly EZData.Property<int> _privateSelectShipCostProperty = new EZData.Property<int>();
    public EZData.Property<int> SelectShipCostProperty { get { return this._privateSelectShipCostProperty; } }
    public int SelectShipCost { get { return this.SelectShipCostProperty.GetValue(); } set { this.SelectShipCostProperty.SetValue(value); } }
    private readonly EZData.Property<string> _privateShipIconProperty = new EZData.Property<string>();
    public EZData.Property<string> ShipIconProperty { get { return this._privateShipIconProperty; } }
    public string ShipIcon { get { return this.ShipIconProperty.GetValue(); } set { this.ShipIconProperty.SetValue(value); } }
    public void refresh()
    {
        ShipType = ship.type;
        ShipNeedMetal = ship.needMetal;
        ShipIcon = ship.buildIconPath;
        // `SelectShipCost` starts out equal to the ship's metal cost.
        SelectShipCost = ship.needMetal;
        // `ShipCount` is overwritten only when a player exists and owns this type; otherwise it
        // keeps its previous value, which is 0 on a new button.
        if (Player.player != null && Player.player.Ships.ContainsKey(ShipType))
        {
            ShipCount = Player.player.Ships[ShipType].Count;
        }
    }
}
