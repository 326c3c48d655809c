namespace SyraZo
{
    /// <summary>
    /// One entry of a watch's world-time city history.
    /// </summary>
    public class CityHistory
    {
        public uint CityNo { get; set; }
        public bool Favorite { get; set; }
    }
}
