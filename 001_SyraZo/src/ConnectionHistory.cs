/*
 * Holds a connection history as a single string of dumped log text.
 */
namespace SyraZo
{
    public class ConnectionHistory
    {
        public string DumpLogs { get; set; }
    }
}
