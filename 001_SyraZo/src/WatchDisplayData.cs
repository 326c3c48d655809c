/*
 * Pairs a display title with its contents string.
 */
namespace SyraZo
{
    public struct WatchDisplayData
    {
        public string Title;
        public string Contents;
    }
}
