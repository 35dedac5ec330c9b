namespace Common
{
    /// <summary>Map view of the client (MapSettings.MapMode).</summary>
    public enum MapMode
    {
        Road,
        Aerial,
        HybridDayNight
    }
}
