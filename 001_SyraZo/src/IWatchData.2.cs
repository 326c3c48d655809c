/*
 * Pairs a GattTarget identifier with the raw byte array that carries its settings.
 */
namespace SyraZo
{
    public interface IWatchData
    {
        WatchConstants.GattTarget Target { get; }
        byte[] Value { get; }
    }
}
