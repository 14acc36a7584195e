/*
 * Sink for log entries; FileLogOutput writes them to a file.
 */
namespace SyvoZo
{
    public interface ILogOutput
    {
        
        void Log(LogData logData);
        
        void Close();
    }
}
