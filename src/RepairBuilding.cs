/// <summary>
/// Building type with no stats of its own, placed at build location 2.
/// </summary>
public class RepairBuilding : Building
{
    public RepairBuilding()
    {
        this.buildLocation = 2;
    }
}
