namespace BitBenderGames
{
    /// <summary>
    /// Plane in which the camera moves.
    /// </summary>
    public enum CameraPlaneAxes
    {
        XY_2D_SIDESCROLL,
        XZ_TOP_DOWN
    };
}
