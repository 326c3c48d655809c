/*
 * Supplies an IWatch instance to code that asks through GetWatch.
 */
using SyraZo;

namespace EvtaBex
{
    public interface IWatchProvider
    {
        IWatch GetWatch();
    }
}
