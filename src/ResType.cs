/// <summary>
/// Resource kinds. Numbering starts at 1, so Metal is 1, Crystal is 2, and 0 has no name.
/// </summary>
public enum ResType
{
    Metal = 1,
    Crystal,
}
