/*
 * Callback through which IDependencyUtils.LunchMusicPicker hands back the picked items as strings.
 */
using System.Collections.Generic;

namespace EvtaBex
{
    public interface ICasioMusicPicker
    {
        void OnMusicPicked(List<string> aItem);
    }
}
