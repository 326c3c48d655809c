/*
 * Logging contract with Debug, Warn and Error levels, each taking a tag and a message.
 */
namespace SyraZo.Native
{
    #region Log
    public interface ILog
    {
        void Debug(string tag, string message);
        void Warn(string tag, string message);
        void Error(string tag, string message);
    }

    #endregion
}
