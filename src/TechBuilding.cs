/// <summary>
/// Tech building placed with location 1 and sort index 45; inWorking always returns false.
/// </summary>
public class TechBuilding : Building
{
    public TechBuilding()
        : base()
    {
        buildLocation = 1;
        sortIndex = 45;
    }

    public override bool inWorking()
    {
        return false;
    }
}
