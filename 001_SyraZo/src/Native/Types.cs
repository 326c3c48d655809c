/*
 * Log, log header and point memory records, plus the MissionLogCommand byte enum.
 */
using System;

namespace SyraZo.Native
{
    public struct LogData
    {
        public DateTime LogHeaderDate;
        public DateTime Date;
        public double Latitude;
        public double Longitude;
        public float Altitude;
        public Int64 Pressure;
        public Int64 Temperature;
    }

    public struct LogHeaderInfo
    {
        public int DataCount;
        //信号受信日時
        public DateTime Date;
    }

    /// <summary>
    /// Shares Date, position, float Altitude and Int64 pressure and temperature with LogData, and
    /// adds IconID in place of LogHeaderDate.
    /// </summary>
    public struct PointMemoryData
    {
        public DateTime Date;
        public double Latitude;
        public double Longitude;
        public float Altitude;
        public Int64 Pressure;
        public Int64 Temperature;
        public Int64 IconID;
    }


    /// <summary>
    /// NoFunction = 0; Start, Continue and Stop follow as 1, 2 and 3.
    /// </summary>
    public enum MissionLogCommand : byte
    {
        NoFunction = 0,
        Start,
        Continue,
        Stop
    }
}
