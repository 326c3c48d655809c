using System;

namespace SyraZo.Native
{
    /// <summary>
    /// AirDataアップデートAPIの結果情報格納引数クラス
    /// </summary>
    public class AirDataUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// AirDataアップデート結果
        /// </summary>
        public UpdateResult UpdateResult;
    }
}
