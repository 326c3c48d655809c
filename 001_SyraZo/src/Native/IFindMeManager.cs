/*
 * Find-me sound contract: preset and music lists, a volume, and play by url; Stop takes no url.
 */
using System.Collections.Generic;

namespace SyraZo.Native
{
    public interface IFindMeManager
    {
        FindMeInfo FindMeInfo { get; set; }
        List<FindMeInfo> PresetFindMeInfoList { get; }
        List<FindMeInfo> MusicFindMeInfoList { get; set; }
        double FindMeVolume { get; set; }

        FindMeInfo GetFindMeInfo(string url);
        void Play(string url);
        void Stop();
    }
}
