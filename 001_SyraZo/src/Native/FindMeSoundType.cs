/*
 * Chooses whether a find-me sound comes from a preset or from music.
 */
namespace SyraZo.Native
{
    public enum FindMeSoundType
    {
        Preset,
        Music
    }
}
