/*
 * Log levels in rising order, from Debug lowest to Error highest.
 */
namespace BrisaVo.App.Tools.Logs
{
    public enum LogSeverity
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
