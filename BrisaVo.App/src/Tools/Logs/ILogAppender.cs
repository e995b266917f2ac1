/*
 * Log output target: it receives each record and can be closed.
 */
namespace BrisaVo.App.Tools.Logs
{
    public interface ILogAppender
    {
        void Log(ILogRecord record);
        void Close();
    }
}
