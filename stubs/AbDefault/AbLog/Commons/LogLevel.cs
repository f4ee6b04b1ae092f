// Stand-in for the maker's application framework (AbLog): levels of a log entry.
namespace AbLog.Commons
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error
    }
}
