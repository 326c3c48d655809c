/*
 * Update outcome enum; AlreadyUpToDate is 0 and the default.
 */
namespace SyraZo.Native
{
    #region Ble Service Error Code
    public enum UpdateResult
    {
        AlreadyUpToDate,
        Updated,
        Failed
    }
    #endregion
}
