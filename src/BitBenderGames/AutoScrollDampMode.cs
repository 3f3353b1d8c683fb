namespace BitBenderGames
{
    /// <summary>
    /// How the camera slows down after an automatic scroll.
    /// </summary>
    public enum AutoScrollDampMode
    {
        DEFAULT,
        SLOW_FADE_OUT,
        CUSTOM
    };
}
