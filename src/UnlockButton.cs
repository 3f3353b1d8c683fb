/*
 * Holds one unlock icon name as a bindable property, set once from the constructor argument;
 * BuildingUpgreade_Model creates one per entry of a building's comma-separated icon list.
 */
using UnityEngine;

public class UnlockButton : EZData.Context
{
    public UnlockButton(string unlockIcon)
    {
        UnLockIcon = unlockIcon;
    }

    private readonly EZData.Property<string> _privateUnLockIconProperty = new EZData.Property<string>();

    public EZData.Property<string> UnLockIconProperty
    {
        get
        {
            return this._privateUnLockIconProperty;
        }
    }

    public string UnLockIcon
    {
        get
        {
            return this.UnLockIconProperty.GetValue();
        }
        set
        {
            this.UnLockIconProperty.SetValue(value);
        }
    }

}
