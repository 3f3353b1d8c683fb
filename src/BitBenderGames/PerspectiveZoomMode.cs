namespace BitBenderGames
{
    /// <summary>
    /// How a perspective camera zooms.
    /// </summary>
    public enum PerspectiveZoomMode
    {
        FIELD_OF_VIEW,
        TRANSLATION
    };
}
