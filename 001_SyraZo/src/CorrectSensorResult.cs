namespace SyraZo
{
    /// <summary>
    /// Status byte of a sensor correction, as the watch reports it.
    /// </summary>
    public enum CorrectSensorResult : byte
    {
    }
}
