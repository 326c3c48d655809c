namespace SyraZo
{
    public enum AlarmCondition
    {
        Off,
        Onetime,
        Daily,
        Snooze,
    }

    /// <summary>
    /// Set time and status of one alarm (see WatchSettingForALMData).
    /// </summary>
    public class AlarmInfo
    {
        public AlarmCondition AlarmCondition { get; set; }
        public byte Hour { get; set; }
        public byte Minute { get; set; }
        public bool Signal { get; set; }
    }
}
