/*
 * Read-only identity of a watch: a string Identifier, a model enum and a model name.
 */
namespace SyraZo
{
    #region Watch
    public interface IWatch
    {
        /// <summary>
        /// Identifier
        /// </summary>
        string Identifier { get; }

        WatchConstants.WatchModel WatchModel { get; }

        string ModelName { get; }

    }
    #endregion
}
