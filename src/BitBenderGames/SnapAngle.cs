namespace BitBenderGames
{
    /// <summary>
    /// Angles at which a viewing vector can snap to.
    /// </summary>
    public enum SnapAngle
    {
        /// <summary>
        /// Straight at 0 degrees
        /// </summary>
        Straight_0_Degrees,

        /// <summary>
        /// Diagonal at 45 degrees
        /// </summary>
        Diagonal_45_Degrees
    };
}
